/*
 * Modal dialog that shows generated simulation systems with check boxes inside a
 * SimulationMainSystemGroupListPanel, starting with the given ids checked. FanCode and
 * GetCheckedSystems pass straight through to that panel. Closing with OK is blocked until at least
 * one system is checked.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// スモークエリア系統グループ追加時使用
    /// </summary>
    public class SimulationSystemMultiSelectDialog : Form
    {
        private Button okButton;
        private Button cancelButton;
        private Panel groupListPanel;
        // 必要なデザイナー変数です。
        private System.ComponentModel.Container components = null;
        private SimulationMainSystemGroupListPanel systemGroupListPanel;

        /// <summary>
        /// If any step throws before ret becomes true, the finally block disposes the half-built
        /// form; the exception still reaches the caller.
        /// </summary>
        public SimulationSystemMultiSelectDialog(ValleLia.Drawing.Document document,
                                                 SimulationDocument simulationDocument,
                                                 UInt32Collection checkSystemIds,
                                                 SimulationClassification classification)
        {
            bool ret = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                // Replaces the None border style set by InitializeComponent, so the dialog can be
                // resized.
                this.FormBorderStyle = FormBorderStyle.Sizable;

                // 系統グループリスト初期化
                SimulationMainSystemGroupListPanel list = new SimulationMainSystemGroupListPanel(document, "Cmd.Facility.SimulationSystemMultiSelectDialog.", false, classification);
                this.systemGroupListPanel = list;
                this.systemGroupListPanel.Dock = DockStyle.Fill;
                SimulationMainSystemGroupListPanel systemGroupListPanel = this.systemGroupListPanel;
                this.groupListPanel.Controls.Add(systemGroupListPanel);

                // The systems are loaded first so that the check ids below can match them.
                systemGroupListPanel.SetSystemGroup(simulationDocument);
                systemGroupListPanel.SetSystemCheckIds(checkSystemIds, false);

                ret = true;
            }
            finally
            {
                if (!ret)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationSystemMultiSelectDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupListPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            //
            //okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            //
            //cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            //groupListPanel
            //
            resources.ApplyResources(this.groupListPanel, "groupListPanel");
            this.groupListPanel.Name = "groupListPanel";
            //
            //$this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.groupListPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimulationSystemMultiSelectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(SimulationSystemAddMultiSelectDialog_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// ファン形式
        /// </summary>
        public string FanCode
        {
            get
            {
                // Reads the panel each time, so it returns any edit the user made in the dialog.
                string FanCode = this.systemGroupListPanel.FanCode;
                return FanCode;
            }
            set
            {
                this.systemGroupListPanel.FanCode = value;
            }
        }

        public List<SimulationSystem> GetCheckedSystems()
        {
            // Uses the same panel query as the closing check, so an OK close always yields at
            // least one system.
            List<SimulationSystem> GetCheckedSystems = this.systemGroupListPanel.GetSystems(true);
            return GetCheckedSystems;
        }

        private void SimulationSystemAddMultiSelectDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel and other non-OK closes skip the check.
            if (this.DialogResult == DialogResult.OK)
            {
                if (this.systemGroupListPanel.GetSystems(true).Count == 0)
                {
                    MessageBox.ShowError("１個以上の系統にチェックを入れてください。");
                    e.Cancel = true;
                }
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            // The designer components are released before the base Form is disposed; the finally
            // block ensures the base disposal runs even if that release throws.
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
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
