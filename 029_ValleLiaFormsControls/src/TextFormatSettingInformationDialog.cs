/*
 * Yes/no information dialog with a system information icon, a second icon from
 * Application.SmallImages, and a checkbox whose state callers read or set through IsNext. The
 * constructor builds the controls from localized resources and then applies the font and images.
 * Enter triggers Yes and Escape triggers No.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ValleLia.Forms.Controls
{
	public class TextFormatSettingInformationDialog : Form
	{
		public TextFormatSettingInformationDialog()
		{
			// On any failure, the partially built form is disposed before the exception leaves the
			// constructor.
			bool initializeComponentSucceed = false;
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.pictureBox1.Image = SystemIcons.Information.ToBitmap();
				string iconKey = "TextFormatDetail";
				this.pictureBox2.Image = Application.SmallImages[iconKey];
				initializeComponentSucceed = true;
			}
			finally
			{
				if (!initializeComponentSucceed)
				{
					base.Dispose(true);
				}
			}
		}

		public bool IsNext
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.checkBoxNext.Checked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.checkBoxNext.Checked = value;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The finally block makes sure the base form is disposed even if disposing the
			// component container throws.
			try
			{
				if (disposing)
				{
					Container container = this.components;
					if (container != null)
					{
						container.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(TextFormatSettingInformationDialog));
			this.pictureBox1 = new PictureBox();
			this.checkBoxNext = new CheckBox();
			this.labelWarning2 = new Label();
			this.labelWarning1 = new Label();
			this.buttonYES = new Button();
			this.buttonNO = new Button();
			this.pictureBox2 = new PictureBox();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label1 = new Label();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			((ISupportInitialize)this.pictureBox2).BeginInit();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			componentResourceManager.ApplyResources(this.checkBoxNext, "checkBoxNext");
			this.checkBoxNext.Name = "checkBoxNext";
			this.checkBoxNext.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.labelWarning2, "labelWarning2");
			this.labelWarning2.Name = "labelWarning2";
			componentResourceManager.ApplyResources(this.labelWarning1, "labelWarning1");
			this.labelWarning1.Name = "labelWarning1";
			componentResourceManager.ApplyResources(this.buttonYES, "buttonYES");
			this.buttonYES.DialogResult = DialogResult.Yes;
			this.buttonYES.Name = "buttonYES";
			this.buttonYES.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.buttonNO, "buttonNO");
			this.buttonNO.DialogResult = DialogResult.No;
			this.buttonNO.Name = "buttonNO";
			this.buttonNO.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.AcceptButton = this.buttonYES;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonNO;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonNO);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.checkBoxNext);
			this.Controls.Add(this.labelWarning2);
			this.Controls.Add(this.labelWarning1);
			this.Controls.Add(this.buttonYES);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextFormatSettingInformationDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((ISupportInitialize)this.pictureBox1).EndInit();
			((ISupportInitialize)this.pictureBox2).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private PictureBox pictureBox1;

		private CheckBox checkBoxNext;

		private Label labelWarning2;

		private Label labelWarning1;

		private Button buttonYES;

		private Button buttonNO;

		private PictureBox pictureBox2;

		private Label label2;

		private Label label3;

		private Label label1;

		private Container components;
	}
}
