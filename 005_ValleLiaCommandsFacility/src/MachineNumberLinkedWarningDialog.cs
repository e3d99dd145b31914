/*
 * A fixed-border dialog showing an information icon, a parts-code text box and OK/Cancel buttons
 * whose DialogResult values close it. Escape maps to Cancel.
 */
namespace ValleLia.Commands.Facility
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using ValleLia.Forms;
	using static ValleLia.Application;
	using ValleLia.Tools;

	public class MachineNumberLinkedWarningDialog : System.Windows.Forms.Form
	{
		private Label label1;
		private Label label2;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlinePartsCode;
		private Button buttonOK;
		private Button buttonCancel;
		private PictureBox pictureBoxIcon;
		private System.ComponentModel.Container components = null;

		public MachineNumberLinkedWarningDialog()
		{
			this.InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			// The icon is set at run time from the system Information icon, converted to a bitmap.
			this.pictureBoxIcon.Image = System.Drawing.SystemIcons.Information.ToBitmap();
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing ) {
				if( this.components != null )
					this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineNumberLinkedWarningDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textBoxWithHeadlinePartsCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			System.Windows.Forms.PictureBox pictureBox1 = new PictureBox();
			this.pictureBoxIcon = pictureBox1;
			((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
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
			// textBoxWithHeadlinePartsCode
			// 
			resources.ApplyResources(this.textBoxWithHeadlinePartsCode, "textBoxWithHeadlinePartsCode");
			this.textBoxWithHeadlinePartsCode.Name = "textBoxWithHeadlinePartsCode";
			// 
			// pictureBoxIcon
			// 
			resources.ApplyResources(this.pictureBoxIcon, "pictureBoxIcon");
			this.pictureBoxIcon.Name = "pictureBoxIcon";
			this.pictureBoxIcon.TabStop = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.pictureBoxIcon);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBoxWithHeadlinePartsCode);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MachineNumberLinkedWarningDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Trims surrounding whitespace, so input that is only spaces gives an empty string.
		/// </summary>
		public string PartsCode
		{
			get {
				return this.textBoxWithHeadlinePartsCode.Text.Trim();
			}
		}
	}
}
