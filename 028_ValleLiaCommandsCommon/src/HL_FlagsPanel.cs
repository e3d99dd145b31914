/*
 * A user control of seven check boxes that shows and edits bits 8 to 14 of a 16-bit flag value
 * through its HL_Flags property, one box per bit in order. Layout and texts come from the designer
 * code and its resources.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;

namespace ValleLia.Commands.Common
{
	public class HL_FlagsPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.CheckBox checkBox6;
		private System.Windows.Forms.CheckBox checkBox7;
		private System.ComponentModel.Container components = null;

		public HL_FlagsPanel()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Windows Form Designer generated code
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HL_FlagsPanel));
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.checkBox6 = new System.Windows.Forms.CheckBox();
			this.checkBox7 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// checkBox2
			// 
			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			// 
			// checkBox3
			// 
			resources.ApplyResources(this.checkBox3, "checkBox3");
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.UseVisualStyleBackColor = true;
			// 
			// checkBox4
			// 
			resources.ApplyResources(this.checkBox4, "checkBox4");
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.UseVisualStyleBackColor = true;
			// 
			// checkBox5
			// 
			resources.ApplyResources(this.checkBox5, "checkBox5");
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.UseVisualStyleBackColor = true;
			// 
			// checkBox6
			// 
			resources.ApplyResources(this.checkBox6, "checkBox6");
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.UseVisualStyleBackColor = true;
			// 
			// checkBox7
			// 
			resources.ApplyResources(this.checkBox7, "checkBox7");
			this.checkBox7.Name = "checkBox7";
			this.checkBox7.UseVisualStyleBackColor = true;
			// 
			// HL_FlagsPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBox7);
			this.Controls.Add(this.checkBox6);
			this.Controls.Add(this.checkBox5);
			this.Controls.Add(this.checkBox4);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.checkBox1);
			this.Name = "HL_FlagsPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Getter: checkBox1 to checkBox7 map to 0x0100 through 0x4000, so with only checkBox1 and
		/// checkBox3 checked it returns 0x0500. The setter tests the same bits. Bits 0–7 and 15 are
		/// ignored on set and always read back as zero.
		/// </summary>
		public ushort HL_Flags
		{
			get
			{
                ushort hlf = 0;
				hlf = checkBox1.Checked ? (ushort)0x0100 : hlf;
				if(checkBox2.Checked) hlf |= 0x0200;
				if(checkBox3.Checked) hlf |= 0x0400;
				if(checkBox4.Checked) hlf |= 0x0800;
				if(checkBox5.Checked) hlf |= 0x1000;
				if(checkBox6.Checked) hlf |= 0x2000;
				if(checkBox7.Checked) hlf |= 0x4000;
				return hlf;
			}
			set
			{
				checkBox1.Checked = ((value >> 8) & 1) == 1;
				checkBox2.Checked = ((value >> 9) & 1) == 1;
				checkBox3.Checked = ((value >> 10) & 1) == 1;
				checkBox4.Checked = ((value >> 11) & 1) == 1;
				checkBox5.Checked = ((value >> 12)& 1) == 1;
				checkBox6.Checked = ((value >> 13) & 1) == 1;
				checkBox7.Checked = ((value >> 14) & 1) == 1;
			}
		}
	}
}
