/*
 * Command panel with one check box exposing ModifyMode, which is persisted through the application
 * Parameters store and can be mirrored in a context-form copy that writes its changes back to the
 * panel it was created from.
 */
using static ValleLia.Application;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    public class ModifyPointOfMeasurePanel : UserControl, ICommandChildPanel
    {
        private CheckBox checkBox_ModifyMode;
        private System.ComponentModel.Container components;
        private ModifyPointOfMeasurePanel contextRibbon;
        
        /// <summary>
        /// If InitializeComponent or the font setup throws, the finally block disposes the
        /// half-built control before the exception leaves the constructor.
        /// </summary>
        public ModifyPointOfMeasurePanel()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                base.Text = "編集方法";
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }
        
        private void InitializeComponent()
        {
            ComponentResourceManager resourceManager0 = new ComponentResourceManager(typeof(ModifyPointOfMeasurePanel));
            this.checkBox_ModifyMode = new CheckBox();
            this.SuspendLayout();
            resourceManager0.ApplyResources(this.checkBox_ModifyMode, "checkBox_ModifyMode");
            this.checkBox_ModifyMode.Name = "checkBox_ModifyMode";
            this.checkBox_ModifyMode.UseVisualStyleBackColor = true;
            this.checkBox_ModifyMode.CheckedChanged += new EventHandler(this.CheckBox_ModifyModeCheckedChanged);
            resourceManager0.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            CheckBox checkBox0 = this.checkBox_ModifyMode;
            this.Controls.Add(checkBox0);
            this.Name = "ModifyPointOfMeasurePanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        public bool ModifyMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isChecked = this.checkBox_ModifyMode.Checked;
                return isChecked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (this.checkBox_ModifyMode.Checked != value)
                {
                    this.checkBox_ModifyMode.Checked = value;
                }
            }
        }
        
        /// <summary>
        /// Reads the mode from Parameters, passing false as the default to GetBoolean;
        /// UpdateParameters writes it back under the same key.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string parameterKey = "CmdPanel.Common.ModifyPointOfMearsurePanel.ModityMode";
            this.ModifyMode = Parameters.GetBoolean(parameterKey, false);
        }

        public virtual void UpdateParameters()
        {
            string parameterKey = "CmdPanel.Common.ModifyPointOfMearsurePanel.ModityMode";
            Parameters.set_Boolean(parameterKey, this.ModifyMode);
        }

        /// <summary>
        /// Copies the source panel's state and keeps a reference to it, so later changes here are
        /// pushed back; the source panel holds no link to this copy.
        /// </summary>
        public void InitContextPanel(ModifyPointOfMeasurePanel control)
        {
            this.ModifyMode = control.ModifyMode;
            this.contextRibbon = control;
        }
        
        /// <summary>
        /// Only a linked copy has contextRibbon set; on the main panel this handler does nothing.
        /// </summary>
        public void CheckBox_ModifyModeCheckedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.ModifyMode = this.ModifyMode;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    System.ComponentModel.Container container0 = this.components;
                    if (container0 != null)
                    {
                        container0.Dispose();
                    }
                }
                finally
                {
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
