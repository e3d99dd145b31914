/*
 * A fixed dialog with OK and Cancel buttons and three radio buttons that lets the user pick one
 * background color mode, exposed as AutomaticShaftRouteCreateDialog.BackColorModes through
 * BackColorMode. The caller sets BackColorMode before showing the dialog and reads it back after
 * OK, since the property maps straight onto the radio buttons' checked state.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	public class AutomaticShaftRouteCreateOptionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton whiteColorRadioButton;
		private System.Windows.Forms.RadioButton applicationColorRadioButton;
		private System.Windows.Forms.RadioButton blackColorRadioButton;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AutomaticShaftRouteCreateOptionDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Both lines run after InitializeComponent, so the FixedDialog border set here
			// replaces the None border set in the designer code.
			DpiHelper.SetupDefaultFont(this);
			FormBorderStyle = FormBorderStyle.FixedDialog;
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreateOptionDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.blackColorRadioButton = new System.Windows.Forms.RadioButton();
			this.whiteColorRadioButton = new System.Windows.Forms.RadioButton();
			this.applicationColorRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.blackColorRadioButton);
			this.groupBox1.Controls.Add(this.whiteColorRadioButton);
			this.groupBox1.Controls.Add(this.applicationColorRadioButton);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// blackColorRadioButton
			// 
			resources.ApplyResources(this.blackColorRadioButton, "blackColorRadioButton");
			this.blackColorRadioButton.Name = "blackColorRadioButton";
			this.blackColorRadioButton.TabStop = true;
			this.blackColorRadioButton.UseVisualStyleBackColor = true;
			// 
			// whiteColorRadioButton
			// 
			resources.ApplyResources(this.whiteColorRadioButton, "whiteColorRadioButton");
			this.whiteColorRadioButton.Name = "whiteColorRadioButton";
			this.whiteColorRadioButton.TabStop = true;
			this.whiteColorRadioButton.UseVisualStyleBackColor = true;
			// 
			// applicationColorRadioButton
			// 
			resources.ApplyResources(this.applicationColorRadioButton, "applicationColorRadioButton");
			this.applicationColorRadioButton.Name = "applicationColorRadioButton";
			this.applicationColorRadioButton.TabStop = true;
			this.applicationColorRadioButton.UseVisualStyleBackColor = true;
			// 
			// @this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticShaftRouteCreateOptionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// 背景色
		/// </summary>
		public AutomaticShaftRouteCreateDialog.BackColorModes BackColorMode
		{
			// Paper is the fallback: it is returned when the application-color button is checked
			// and also when no button is checked at all.
			get
			{
				if (this.whiteColorRadioButton.Checked)
				{
					return AutomaticShaftRouteCreateDialog.BackColorModes.White;
				}
				else if (this.blackColorRadioButton.Checked)
				{
					return AutomaticShaftRouteCreateDialog.BackColorModes.Black;
				}
				else
				{
					return AutomaticShaftRouteCreateDialog.BackColorModes.Paper;
				}
			}
			set
			{
				// All three buttons are cleared first, so a value other than Paper, White or Black
				// leaves none checked, and the getter then reads it back as Paper.
				this.applicationColorRadioButton.Checked = false;
				this.whiteColorRadioButton.Checked = false;
				this.blackColorRadioButton.Checked = false;
				switch (value)
				{
					case AutomaticShaftRouteCreateDialog.BackColorModes.Paper:
						{
							this.applicationColorRadioButton.Checked = true;
						}
						break;
					case AutomaticShaftRouteCreateDialog.BackColorModes.White:
						{
							this.whiteColorRadioButton.Checked = true;
						}
						break;
					case AutomaticShaftRouteCreateDialog.BackColorModes.Black:
						{
							this.blackColorRadioButton.Checked = true;
						}
						break;
				}
			}
		}
	}
}
