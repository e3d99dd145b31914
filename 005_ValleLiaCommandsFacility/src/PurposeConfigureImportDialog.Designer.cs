using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public partial class PurposeConfigureImportDialog : Form
	{
		Button cancelButton;
		Button okButton;
		Label label1;
		CheckBox checkBoxOverWrite;
		ListView listView1;
		ColumnHeader columnHeader1;
		Container components;

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) 
		{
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
			{
				base.Dispose(false);
			}
		}

		private void DisposeComponents()
		{
			IDisposable disposable = this.components as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PurposeConfigureImportDialog));
			cancelButton = new Button();
			okButton = new Button();
			label1 = new Label();
			checkBoxOverWrite = new CheckBox();
			listView1 = new ListView();
			columnHeader1 = new ColumnHeader();
			SuspendLayout();
			componentResourceManager.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(okButton, "okButton");
			okButton.DialogResult = DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(label1, "label1");
			label1.Name = "label1";
			componentResourceManager.ApplyResources(checkBoxOverWrite, "checkBoxOverWrite");
			checkBoxOverWrite.Name = "checkBoxOverWrite";
			checkBoxOverWrite.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(listView1, "listView1");
			listView1.Columns.AddRange(new ColumnHeader[1] { columnHeader1 });
			listView1.MultiSelect = false;
			listView1.Name = "listView1";
			listView1.UseCompatibleStateImageBehavior = false;
			listView1.View = View.Details;
			componentResourceManager.ApplyResources(columnHeader1, "columnHeader1");
			componentResourceManager.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			CancelButton = cancelButton;
			Controls.Add(listView1);
			Controls.Add(checkBoxOverWrite);
			Controls.Add(label1);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PurposeConfigureImportDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosed += PurposeConfigureImportDialog_FormClosed;
			Shown += PurposeConfigureImportDialog_Shown;
			ResumeLayout(false);
			PerformLayout();
		}

		public bool OverWrite
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool @checked = checkBoxOverWrite.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxOverWrite.Checked = value;
				GC.KeepAlive(this);
			}
		}
	}
}
