/*
 * A Windows Forms options panel that edits three drag-measure settings: a paper pitch length, a
 * model pitch length and a Z-revise check box. The constructor builds the controls and fills the
 * two pitch combo boxes with preset values from named value lists. ImportSettings copies stored
 * settings into the controls through the three properties, and ExportSettings writes the same keys
 * back. MoveFocusByEnterKey adds the two pitch boxes to the Enter-key focus chain.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using static ValleLia.Application;

namespace ValleLia.Commands
{
    public class OptionDragMeasurePanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
    {
        private HelpIcon dragZReviseHelp;
        private Label label1;
        private CheckBox dragZRevise;
        private ComboBoxWithHeadline dragPaperPitch;
        private ComboBoxWithHeadline dragModelPitch;
        private Label label2;
        private GroupBox groupBox1;
        private Container components = null;

        public OptionDragMeasurePanel()
        {
            // Set to true only after every setup step completes, so the finally block can tell
            // whether construction failed part way.
            bool inInitSucceeded = false;
            try
            {
                InitializeComponent();

                //Font adjustment
                Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "メジャー";
                {
                    ValueList valueList;
                    string valueListName = "RevisePitchPaper";
                    // A missing list gives null, and the combo box then gets no preset items.
                    valueList = Application.ValueLists[valueListName];
                    if (valueList != null)
                    {
                        this.dragPaperPitch.Items.AddRange(valueList.GetValueArray());
                    }
                }
                {
                    ValueList valueList;
                    string valueListName = "RevisePitchModel";
                    valueList = Application.ValueLists[valueListName];
                    if (valueList != null)
                    {
                        this.dragModelPitch.Items.AddRange(valueList.GetValueArray());
                    }
                }
                GC.KeepAlive(this);

                inInitSucceeded = true;
            }
            finally
            {
                // When any setup step throws, the half-built control is disposed before the
                // exception reaches the caller.
                if (!inInitSucceeded) base.Dispose(true);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On the managed path the components container is disposed first, and the finally
            // still runs base disposal if that throws; the return keeps base.Dispose from being
            // called a second time.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        private void DisposeComponents()
        {
            // components starts out null, so the container is disposed only if something assigned
            // it.
            Container container = components;
            if (container != null) container.Dispose();
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Control text, positions and sizes come from the resource manager; both pitch boxes are
        /// typed as lengths.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDragMeasurePanel));
            dragZReviseHelp = new ValleLia.Forms.Controls.HelpIcon();
            label1 = new System.Windows.Forms.Label();
            dragZRevise = new System.Windows.Forms.CheckBox();
            dragPaperPitch = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            dragModelPitch = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            label2 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.Windows.Forms.Control)(this.groupBox1)).SuspendLayout();
            this.SuspendLayout();
            // 
            // dragZReviseHelp
            // 
            resources.ApplyResources(dragZReviseHelp, "dragZReviseHelp");
            ((System.Windows.Forms.Control)(this.dragZReviseHelp)).Name = "dragZReviseHelp";
            this.dragZReviseHelp.PageName = "SelectPointDragZRevise";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // dragZRevise
            // 
            resources.ApplyResources(dragZRevise, "dragZRevise");
            this.dragZRevise.Name = "dragZRevise";
            this.dragZRevise.UseVisualStyleBackColor = true;
            // 
            // dragPaperPitch
            // 
            resources.ApplyResources(dragPaperPitch, "dragPaperPitch");
            ((ValleLia.Forms.Controls.ValueBox)(this.dragPaperPitch)).Name = "dragPaperPitch";
            ((ValleLia.Forms.Controls.ValueBox)(this.dragPaperPitch)).ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // dragModelPitch
            // 
            resources.ApplyResources(dragModelPitch, "dragModelPitch");
            ((ValleLia.Forms.Controls.ValueBox)(this.dragModelPitch)).Name = "dragModelPitch";
            ((ValleLia.Forms.Controls.ValueBox)(this.dragModelPitch)).ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // groupBox1
            // 
            ((System.Windows.Forms.Control)(this.groupBox1)).Controls.Add(label1);
            ((System.Windows.Forms.Control)(this.groupBox1)).Controls.Add(((System.Windows.Forms.Control)(this.dragZReviseHelp)));
            ((System.Windows.Forms.Control)(this.groupBox1)).Controls.Add(((System.Windows.Forms.Control)(this.dragModelPitch)));
            ((System.Windows.Forms.Control)(this.groupBox1)).Controls.Add(((System.Windows.Forms.Control)(this.dragPaperPitch)));
            ((System.Windows.Forms.Control)(this.groupBox1)).Controls.Add(dragZRevise);
            ((System.Windows.Forms.Control)(this.groupBox1)).Controls.Add(label2);
            resources.ApplyResources(groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // OptionDragMeasurePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(groupBox1);
            this.Name = "OptionDragMeasurePanel";
            ((System.Windows.Forms.Control)(this.groupBox1)).ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// There is no backing field, so the value is read from and written to the combo box each
        /// time and always matches what the panel shows.
        /// </summary>
        public double DragPitchPaper
        {
            get
            {
                double result = dragPaperPitch.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                dragPaperPitch.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double DragPitchModel
        {
            get
            {
                double result = dragModelPitch.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                dragModelPitch.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Mirrors the check box state in the same direct way as the pitch properties.
        /// </summary>
        public bool DragZRevise
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = dragZRevise.Checked;
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                dragZRevise.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Passes the defaults 10.0 for paper pitch, 100.0 for model pitch and true for Z-revise
        /// along with each key.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            this.DragPitchPaper = data.LocalSettings.GetDouble("SelectPointSettings.DragPitchPaper", 10.0);
            this.DragPitchModel = data.LocalSettings.GetDouble("SelectPointSettings.DragPitchModel", 100.0);

            this.DragZRevise = data.LocalSettings.GetBoolean("SelectPointSettings.DragZRevise", true);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same three keys that ImportSettings reads, so importing and then exporting
        /// leaves the stored values unchanged.
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            data.LocalSettings.set_Double("SelectPointSettings.DragPitchPaper", this.DragPitchPaper);
            data.LocalSettings.set_Double("SelectPointSettings.DragPitchModel", this.DragPitchModel);

            data.LocalSettings.set_Boolean("SelectPointSettings.DragZRevise", this.DragZRevise);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The panel does nothing on dialog updates or action messages.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }

        /// <summary>
        /// Both pitch boxes go into group 0, with paper pitch before model pitch; the check box is
        /// not in the Enter-key chain.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(dragPaperPitch, 0);
            list.Add(dragModelPitch, 0);

            GC.KeepAlive(this);
        }
    }
}
