/*
 * Modal three-choice prompt whose caption and message are set by the caller. Overwrite and Ignore
 * both close the dialog with OK, so the caller reads OverWrite to tell them apart; Cancel and the
 * Esc key close it with Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Electric
{
	public class ElectricFileReadCheckDialog : System.Windows.Forms.Form
	{
        /// <summary>
        /// Starts false and is set only by the Overwrite and Ignore click handlers, before the form
        /// closes with OK.
        /// </summary>
        public bool OverWrite;
        private System.Windows.Forms.Button buttonOverWrite;
        private System.Windows.Forms.Button buttonIgnore;
        private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Label label1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components=null;

        public ElectricFileReadCheckDialog(string dialogName, string displayText)
		{
            // If setup fails, the form is disposed and the exception rethrown.
            try
            {
                // Windows フォーム デザイナ サポートに必要です。
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.Text = dialogName;
                this.label1.Text = displayText;

                GC.KeepAlive(this);
            }
            catch
            {
                this.Dispose();
                throw;
            }
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricFileReadCheckDialog));
			this.buttonOverWrite = new System.Windows.Forms.Button();
			this.buttonIgnore = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOverWrite
			// 
			resources.ApplyResources(this.buttonOverWrite, "buttonOverWrite");
			this.buttonOverWrite.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOverWrite.Name = "buttonOverWrite";
			this.buttonOverWrite.UseVisualStyleBackColor = true;
			this.buttonOverWrite.Click += new System.EventHandler(this.buttonOverWrite_Click);
			// 
			// buttonIgnore
			// 
			resources.ApplyResources(this.buttonIgnore, "buttonIgnore");
			this.buttonIgnore.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonIgnore.Name = "buttonIgnore";
			this.buttonIgnore.UseVisualStyleBackColor = true;
			this.buttonIgnore.Click += new System.EventHandler(this.buttonIgnore_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ElectricFileReadCheckDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonIgnore);
			this.Controls.Add(this.buttonOverWrite);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ElectricFileReadCheckDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();		
		}
		#endregion

        private void buttonOverWrite_Click(object sender, EventArgs e)
        {
            this.OverWrite = true;
        }

        private void buttonIgnore_Click(object sender, EventArgs e)
        {
            this.OverWrite = false;
        }
    }
}
