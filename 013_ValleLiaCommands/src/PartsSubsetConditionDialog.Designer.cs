using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Application = ValleLia.Application;

namespace ValleLia.Commands
{
    public class PartsSubsetConditionDialog : System.Windows.Forms.Form
    {
	    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineSize;
        private System.Windows.Forms.RadioButton radioButtonLower;
        private System.Windows.Forms.RadioButton radioButtonUpper;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		private System.ComponentModel.Container components = null;

		public PartsSubsetConditionDialog()
		{
			try
			{
			InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
                base.Dispose(true);
				throw;
			}
		}

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing) { try { DisposeComponents(); } finally { base.Dispose(true); } }
            else { base.Dispose(false); }
        }

        private void DisposeComponents()
        {
            if (this.components != null) { this.components.Dispose(); }
            GC.KeepAlive(this);
        }


		private void InitializeComponent()
		{

			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.PartsSubsetConditionDialog));
			this.radioButtonLower = new System.Windows.Forms.RadioButton();
			this.radioButtonUpper = new System.Windows.Forms.RadioButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// radioButtonLower
			// 
			resources.ApplyResources(this.radioButtonLower, "radioButtonLower");
			this.radioButtonLower.Checked = true;
			this.radioButtonLower.Name = "radioButtonLower";
			this.radioButtonLower.TabStop = true;
			this.radioButtonLower.UseVisualStyleBackColor = true;
			// 
			// radioButtonUpper
			// 
			resources.ApplyResources(this.radioButtonUpper, "radioButtonUpper");
			this.radioButtonUpper.Name = "radioButtonUpper";
			this.radioButtonUpper.TabStop = true;
			this.radioButtonUpper.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// comboBoxWithHeadlineSize
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineSize, "comboBoxWithHeadlineSize");
            this.comboBoxWithHeadlineSize.Name = "comboBoxWithHeadlineSize";
            this.comboBoxWithHeadlineSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
			// PartsSubsetConditionDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.radioButtonUpper);
			this.Controls.Add(this.radioButtonLower);
			this.Controls.Add(this.comboBoxWithHeadlineSize);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PartsSubsetConditionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
        /// <summary>
        /// 配管サイズ値
        /// </summary>
        public Double PipeSize
        {
            get { double pipesize = this.comboBoxWithHeadlineSize.ValueDouble; GC.KeepAlive(this); return pipesize; }
            set { this.comboBoxWithHeadlineSize.ValueDouble = value; GC.KeepAlive(this); }
        }

        /// <summary>
        /// 下寸法
        /// </summary>
        public bool Lower
        {
            get { bool lower = this.radioButtonLower.Checked; GC.KeepAlive(this); return lower; }
            set { this.radioButtonLower.Checked = value; this.radioButtonUpper.Checked = value ? false : true; GC.KeepAlive(this); }
        }

        public void AddComboBox(List<string> sizes, string unit)
        {
            foreach (string size in sizes)
            {
                this.comboBoxWithHeadlineSize.Items.Add(size);
            }

            this.comboBoxWithHeadlineSize.FormatString = "{0}" + unit;
            GC.KeepAlive(this);
        }

        public void AddComboBox(string size)
        {
            this.comboBoxWithHeadlineSize.Items.Add(size);
            GC.KeepAlive(this);
        }
    }
}
