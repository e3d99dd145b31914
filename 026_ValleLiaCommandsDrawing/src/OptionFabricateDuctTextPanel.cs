/*
 * Lets the user edit three fabrication label format strings: for rectangular ducts, spiral duct
 * straights and spiral duct joints. Each string is shown in a read-only TextLinkBox, so it cannot
 * be typed into directly. Each box's button runs the shared textLinkBox_Click, which copies that
 * box's format into an OptionFabricateTextDialog. The edited format is written back only when the
 * dialog returns OK. ImportSettings fills the boxes from three LocalSettings string keys, each
 * with a built-in default, and ExportSettings writes the same keys back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

//------------------------------------------------------------

namespace ValleLia.Commands.Drawing
{
	public class OptionFabricateDuctTextPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button_Rectangular;
		private ValleLia.Forms.Controls.TextLinkBox textLinkBox_Rectangular;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button button_SpiralDuctStraight;
		private ValleLia.Forms.Controls.TextLinkBox textLinkBox_SpiralDuctStraight;
		private System.Windows.Forms.Button button_SpiralDuctJoint;
		private ValleLia.Forms.Controls.TextLinkBox textLinkBox_SpiralDuctJoint;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.IContainer components = null;
		private string connectNameType = "";
		private bool buttonClick = true;

		public OptionFabricateDuctTextPanel()
		{
			try
			{
				InitializeComponent();
				// This is set after InitializeComponent so it takes precedence over any Text
				// applied from the resources.
				this.Text = "加工编号"; 
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary> 
		/// 使用されているリソースに後始末をします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateDuctTextPanel));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button_Rectangular = new System.Windows.Forms.Button();
			this.textLinkBox_Rectangular = new ValleLia.Forms.Controls.TextLinkBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.button_SpiralDuctStraight = new System.Windows.Forms.Button();
			this.textLinkBox_SpiralDuctStraight = new ValleLia.Forms.Controls.TextLinkBox();
			this.button_SpiralDuctJoint = new System.Windows.Forms.Button();
			this.textLinkBox_SpiralDuctJoint = new ValleLia.Forms.Controls.TextLinkBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.button_Rectangular);
			this.groupBox1.Controls.Add(this.textLinkBox_Rectangular);
			this.groupBox1.Controls.Add(this.label1);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// button_Rectangular
			// 
			resources.ApplyResources(this.button_Rectangular, "button_Rectangular");
			this.button_Rectangular.Name = "button_Rectangular";
			this.button_Rectangular.UseVisualStyleBackColor = true;
			this.button_Rectangular.Click += new System.EventHandler(this.textLinkBox_Click);
			// 
			// textLinkBox_Rectangular
			// 
			this.textLinkBox_Rectangular.AddBrace = false;
			resources.ApplyResources(this.textLinkBox_Rectangular, "textLinkBox_Rectangular");
			this.textLinkBox_Rectangular.DetectUrls = false;
			this.textLinkBox_Rectangular.Name = "textLinkBox_Rectangular";
			this.textLinkBox_Rectangular.NonAltEnter = false;
			this.textLinkBox_Rectangular.NotLink = false;
			this.textLinkBox_Rectangular.ReadOnly = true;
			this.textLinkBox_Rectangular.StringFormat = "";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.button_SpiralDuctStraight);
			this.groupBox2.Controls.Add(this.textLinkBox_SpiralDuctStraight);
			this.groupBox2.Controls.Add(this.button_SpiralDuctJoint);
			this.groupBox2.Controls.Add(this.textLinkBox_SpiralDuctJoint);
			this.groupBox2.Controls.Add(this.label2);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// button_SpiralDuctStraight
			// 
			resources.ApplyResources(this.button_SpiralDuctStraight, "button_SpiralDuctStraight");
			this.button_SpiralDuctStraight.Name = "button_SpiralDuctStraight";
			this.button_SpiralDuctStraight.UseVisualStyleBackColor = true;
			this.button_SpiralDuctStraight.Click += new System.EventHandler(this.textLinkBox_Click);
			// 
			// textLinkBox_SpiralDuctStraight
			// 
			this.textLinkBox_SpiralDuctStraight.AddBrace = false;
			resources.ApplyResources(this.textLinkBox_SpiralDuctStraight, "textLinkBox_SpiralDuctStraight");
			this.textLinkBox_SpiralDuctStraight.DetectUrls = false;
			this.textLinkBox_SpiralDuctStraight.Name = "textLinkBox_SpiralDuctStraight";
			this.textLinkBox_SpiralDuctStraight.NonAltEnter = false;
			this.textLinkBox_SpiralDuctStraight.NotLink = false;
			this.textLinkBox_SpiralDuctStraight.ReadOnly = true;
			this.textLinkBox_SpiralDuctStraight.StringFormat = "";
			// 
			// button_SpiralDuctJoint
			// 
			resources.ApplyResources(this.button_SpiralDuctJoint, "button_SpiralDuctJoint");
			this.button_SpiralDuctJoint.Name = "button_SpiralDuctJoint";
			this.button_SpiralDuctJoint.UseVisualStyleBackColor = true;
			this.button_SpiralDuctJoint.Click += new System.EventHandler(this.textLinkBox_Click);
			// 
			// textLinkBox_SpiralDuctJoint
			// 
			this.textLinkBox_SpiralDuctJoint.AddBrace = false;
			resources.ApplyResources(this.textLinkBox_SpiralDuctJoint, "textLinkBox_SpiralDuctJoint");
			this.textLinkBox_SpiralDuctJoint.DetectUrls = false;
			this.textLinkBox_SpiralDuctJoint.Name = "textLinkBox_SpiralDuctJoint";
			this.textLinkBox_SpiralDuctJoint.NonAltEnter = false;
			this.textLinkBox_SpiralDuctJoint.NotLink = false;
			this.textLinkBox_SpiralDuctJoint.ReadOnly = true;
			this.textLinkBox_SpiralDuctJoint.StringFormat = "";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// OptionFabricateDuctTextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionFabricateDuctTextPanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Each default is a chain of link tokens of the form
			// {#Link#}:{#EntityID/#}:propertyID:formatCode:displayName{#/Link#}, the same shape
			// OptionFabricateTextDialog.GetLinkText builds. Here the format code is empty, which
			// leaves the double colon. The joint default adds a third link for
			// Fabricate.SystematicJointNumber.
			this.textLinkBox_Rectangular.StringFormat = data.LocalSettings.GetString("StaticSettings.Drawing.FabricateDuctText", "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::系统名{#/Link#}-{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::系统编号{#/Link#}");
			this.textLinkBox_SpiralDuctStraight.StringFormat = data.LocalSettings.GetString("StaticSettings.Drawing.FabricateSpiralDuctStraightText", "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::系统名{#/Link#}-{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::系统编号{#/Link#}");
			this.textLinkBox_SpiralDuctJoint.StringFormat = data.LocalSettings.GetString("StaticSettings.Drawing.FabricateSpiralDuctJointText", "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::系统名{#/Link#}-{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::系统编号{#/Link#}-{#Link#}:{#EntityID/#}:Fabricate.SystematicJointNumber::管件编号{#/Link#}");
		}
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.LocalSettings.set_String("StaticSettings.Drawing.FabricateDuctText", this.textLinkBox_Rectangular.StringFormat);
			data.LocalSettings.set_String("StaticSettings.Drawing.FabricateSpiralDuctStraightText", this.textLinkBox_SpiralDuctStraight.StringFormat);
			data.LocalSettings.set_String("StaticSettings.Drawing.FabricateSpiralDuctJointText", this.textLinkBox_SpiralDuctJoint.StringFormat);
		}
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		private void textLinkBox_Click(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.TextLinkBox textLinkBox;

			Button button = (Button)sender;

			OptionFabricateTextDialog optionFabricateTextDialog = new OptionFabricateTextDialog();

			// The box is picked by comparing the sender's Name with each button's Name; any button
			// other than the two spiral ones falls through to the rectangular box.
			if (button.Name == this.button_SpiralDuctJoint.Name)
			{
				// 継手のときは継手番号も選択できるようにする
				textLinkBox = this.textLinkBox_SpiralDuctJoint;
				// This item is added before the dialog is shown, so only the joint format offers
				// the joint number alongside the two properties the dialog's constructor lists.
				optionFabricateTextDialog.AddComboBoxItem("Fabricate.SystematicJointNumber");
			}
			else if (button.Name == this.button_SpiralDuctStraight.Name)
			{
				textLinkBox = this.textLinkBox_SpiralDuctStraight;
			}
			else
			{
				textLinkBox = this.textLinkBox_Rectangular;
			}

			optionFabricateTextDialog.Format = textLinkBox.StringFormat;

			// On Cancel the box keeps its previous format, since the dialog's Format is copied
			// back only on OK.
			if (ValleLia.Application.ModalDialog.Show(optionFabricateTextDialog, textLinkBox) == System.Windows.Forms.DialogResult.OK)
			{
				textLinkBox.StringFormat = optionFabricateTextDialog.Format;
			}
		}
	}
}
