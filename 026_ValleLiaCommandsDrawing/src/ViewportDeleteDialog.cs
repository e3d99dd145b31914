/*
 * Modal warning dialog shown before view-private entities are deleted. Its label states how many
 * such entities exist. The first radio button, checked by default, means delete them, and the
 * second means keep them. OK and Cancel set the DialogResult that the caller checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Resources;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public class ViewportDeleteDialog : Form
	{
		private PictureBox pictureBox;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private Label label2;
		private Label label3;
		private Button okButton;
		private Button cancelButton;
		private Label label1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// If initialization throws, the partly built form is disposed before the exception leaves
		/// the constructor.
		/// </summary>
		public ViewportDeleteDialog()
		{
			bool success = false;
			try
			{
				this.InitializeComponent();

				DpiHelper.SetupDefaultFont(this);
				this.pictureBox.Image = SystemIcons.Warning.ToBitmap();

				GC.KeepAlive(this);
				success = true;
			}
			finally
			{
				if (!success) base.Dispose(true);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				((IDisposable)container).Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewportDeleteDialog));
			this.pictureBox = new PictureBox();
			this.radioButton1 = new RadioButton();
			this.radioButton2 = new RadioButton();
			this.label2 = new Label();
			this.label3 = new Label();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.label1 = new Label();
			((ISupportInitialize)this.pictureBox).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this.pictureBox, "pictureBox");
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Checked = true;
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewportDeleteDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((ISupportInitialize)this.pictureBox).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// True when the first radio button is checked. Because it starts checked, pressing OK
		/// without changes chooses deletion.
		/// </summary>
		public bool IsDelete
		{
			get
			{
				bool result = this.radioButton1.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// layout chooses between wording for one layout and wording for one view, and count is
		/// inserted into the text.
		/// </summary>
		public void SetMessage(bool layout, int count)
		{
			bool isLayout = layout;
			if (isLayout)
			{
				this.label1.Text = string.Format("このレイアウトでのみ使用されているビュー専用の要素が {0}個存在します。", count);
			}
			else
			{
				this.label1.Text = string.Format("このビューでのみ使用されているビュー専用の要素が {0}個存在します。", count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same message, worded for several selected layouts.
		/// </summary>
		public void SetMessageLayouts(int count)
		{
			this.label1.Text = string.Format("選択されたレイアウトでのみ使用されているビュー専用の要素が {0}個存在します。", count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Plays the exclamation sound once the dialog has been shown.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			SystemSounds.Exclamation.Play();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Disposes the designer components only when disposing is true. Base disposal still runs
		/// even if that step throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			bool isDisposing = disposing;
			if (isDisposing)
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
	}
}
