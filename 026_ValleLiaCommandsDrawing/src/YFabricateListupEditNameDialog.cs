/*
 * Modal dialog that collects a template name in one value box and refuses OK when the name is
 * empty or equals an entry of the caller-supplied list of names. The OK button's preset OK result
 * closes the dialog unless the click handler resets DialogResult to None, which keeps it open
 * after the error message. Callers read the entered name through NewName.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public class YFabricateListupEditNameDialog : System.Windows.Forms.Form
	{
		public YFabricateListupEditNameDialog(System.Collections.Generic.List<string> ignoreNames)
		{
			this.InitializeComponent();
			// Fixing the minimum at the designed size and the maximum height at the same height
			// lets the user only widen the dialog, up to the width DpiHelper.ToDevice gives for
			// 1280.
			this.MinimumSize = this.Size;
			this.MaximumSize = new System.Drawing.Size(ValleLia.Application.DpiHelper.ToDevice(1280), this.Height);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.ignoreNames = ignoreNames;
		}
		[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			try
			{
				if (disposing)
				{
					this.DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			GC.KeepAlive(this);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateListupEditNameDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.ValueBox();
			base.SuspendLayout();
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
			this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			base.Controls.Add(this.textBoxWithHeadline1);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "YFabricateListupEditNameDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.ResumeLayout(false);
		}
		public string NewName
		{
			get
			{
				string text = this.textBoxWithHeadline1.Text;
				GC.KeepAlive(this);
				return text;
			}
			set
			{
				this.textBoxWithHeadline1.Text = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The comparison is exact and case-sensitive: with ignoreNames {"A", "B"}, typing "b" is
		/// accepted and "B" is rejected. An empty text or a match sets DialogResult to None so the
		/// form stays open; otherwise the OK result set by the button closes it.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(this.textBoxWithHeadline1.Text))
			{
				base.DialogResult = System.Windows.Forms.DialogResult.None;
				ValleLia.Application.MessageBox.ShowError("テンプレート名を入力してください。");
				GC.KeepAlive(this);
			}
			else
			{
				System.Collections.Generic.List<string>.Enumerator enumerator = this.ignoreNames.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (enumerator.Current == this.textBoxWithHeadline1.Text)
					{
						base.DialogResult = System.Windows.Forms.DialogResult.None;
						ValleLia.Application.MessageBox.ShowError("すでに、このテンプレート名は使用されています。");
						GC.KeepAlive(this);
						return;
					}
				}
			}
		}
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadline1;
		private System.ComponentModel.Container components;
		private System.Collections.Generic.List<string> ignoreNames;
	}
}
