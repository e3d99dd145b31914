/*
 * Shows a dialog for choosing which user-part properties to reset, one check box per property, and
 * remembers the choices under fixed Parameters keys. The constructor loads each box from its key,
 * defaulting to false, so no separate init call is needed. After an OK close the caller reads the
 * IsReset properties. The FormClosing handler blocks an OK with nothing checked and writes every
 * box state back under the same keys.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	public class UserPartsResetDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsResetDlg));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkBoxName = new System.Windows.Forms.CheckBox();
			this.buttonAllSel = new System.Windows.Forms.Button();
			this.buttonAllNotSel = new System.Windows.Forms.Button();
			this.checkBoxNo = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxProp = new System.Windows.Forms.CheckBox();
			this.checkBoxParts = new System.Windows.Forms.CheckBox();
			this.checkBoxAgg = new System.Windows.Forms.CheckBox();
			this.checkBoxChain = new System.Windows.Forms.CheckBox();
			this.checkBoxPartsCode = new System.Windows.Forms.CheckBox();
			this.checkBoxLight = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// checkBoxName
			// 
			resources.ApplyResources(this.checkBoxName, "checkBoxName");
			this.checkBoxName.Name = "checkBoxName";
			this.checkBoxName.UseVisualStyleBackColor = true;
			// 
			// buttonAllSel
			// 
			resources.ApplyResources(this.buttonAllSel, "buttonAllSel");
			this.buttonAllSel.Name = "buttonAllSel";
			this.buttonAllSel.UseVisualStyleBackColor = true;
			this.buttonAllSel.Click += new System.EventHandler(this.buttonAllSel_Click);
			// 
			// buttonAllNotSel
			// 
			resources.ApplyResources(this.buttonAllNotSel, "buttonAllNotSel");
			this.buttonAllNotSel.Name = "buttonAllNotSel";
			this.buttonAllNotSel.UseVisualStyleBackColor = true;
			this.buttonAllNotSel.Click += new System.EventHandler(this.buttonAllNotSel_Click);
			// 
			// checkBoxNo
			// 
			resources.ApplyResources(this.checkBoxNo, "checkBoxNo");
			this.checkBoxNo.Name = "checkBoxNo";
			this.checkBoxNo.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkBoxProp
			// 
			resources.ApplyResources(this.checkBoxProp, "checkBoxProp");
			this.checkBoxProp.Name = "checkBoxProp";
			this.checkBoxProp.UseVisualStyleBackColor = true;
			// 
			// checkBoxParts
			// 
			resources.ApplyResources(this.checkBoxParts, "checkBoxParts");
			this.checkBoxParts.Name = "checkBoxParts";
			this.checkBoxParts.UseVisualStyleBackColor = true;
			// 
			// checkBoxAgg
			// 
			resources.ApplyResources(this.checkBoxAgg, "checkBoxAgg");
			this.checkBoxAgg.Name = "checkBoxAgg";
			this.checkBoxAgg.UseVisualStyleBackColor = true;
			// 
			// checkBoxChain
			// 
			resources.ApplyResources(this.checkBoxChain, "checkBoxChain");
			this.checkBoxChain.Name = "checkBoxChain";
			this.checkBoxChain.UseVisualStyleBackColor = true;
			// 
			// checkBoxPartsCode
			// 
			resources.ApplyResources(this.checkBoxPartsCode, "checkBoxPartsCode");
			this.checkBoxPartsCode.Name = "checkBoxPartsCode";
			this.checkBoxPartsCode.UseVisualStyleBackColor = true;
			// 
			// checkBoxLight
			// 
			resources.ApplyResources(this.checkBoxLight, "checkBoxLight");
			this.checkBoxLight.Name = "checkBoxLight";
			this.checkBoxLight.UseVisualStyleBackColor = true;
			// 
			// UserPartsResetDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.checkBoxLight);
			this.Controls.Add(this.checkBoxPartsCode);
			this.Controls.Add(this.checkBoxParts);
			this.Controls.Add(this.checkBoxChain);
			this.Controls.Add(this.checkBoxProp);
			this.Controls.Add(this.checkBoxAgg);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonAllNotSel);
			this.Controls.Add(this.buttonAllSel);
			this.Controls.Add(this.checkBoxNo);
			this.Controls.Add(this.checkBoxName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserPartsResetDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPartsResetDlg_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonAllSel;
		private System.Windows.Forms.Button buttonAllNotSel;
		private System.Windows.Forms.CheckBox checkBoxNo;
		private System.Windows.Forms.CheckBox checkBoxName;
		private System.Windows.Forms.CheckBox checkBoxProp;
		private System.Windows.Forms.CheckBox checkBoxParts;
		private System.Windows.Forms.CheckBox checkBoxAgg;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckBox checkBoxChain;
		private System.Windows.Forms.CheckBox checkBoxPartsCode;
		private System.Windows.Forms.CheckBox checkBoxLight;
		private System.ComponentModel.Container components;

		/// <summary>
		/// The keys carry no suffix, so every use of this dialog shares one set of remembered
		/// states.
		/// </summary>
		public UserPartsResetDlg()
		{
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				this.checkBoxNo.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.No", false);
				this.checkBoxName.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.Name", false);
				this.checkBoxChain.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.Chain", false);
				this.checkBoxAgg.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.Agg", false);
				this.checkBoxParts.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.Parts", false);
				this.checkBoxPartsCode.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.PartsCode", false);
				this.checkBoxProp.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.Prop", false);
				this.checkBoxLight.Checked = Parameters.GetBoolean("Cmd.UserPartsResetDlg.Light", false);
			}
			catch
			{
				// Releases the partly built form before the exception passes to the caller.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// The container is disposed inside try so that base disposal in finally still runs if it
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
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

		/// <summary>
		/// Each IsReset property reads its check box live, so read them after an OK close and
		/// before the form is disposed.
		/// </summary>
		public bool IsResetNo
		{
			get
			{
				return this.checkBoxNo.Checked;
			}
		}

		public bool IsResetName
		{
			get
			{
				return this.checkBoxName.Checked;
			}
		}

		public bool IsResetPartsCode
		{
			get
			{
				return this.checkBoxPartsCode.Checked;
			}
		}

		public bool IsResetProp
		{
			get
			{
				return this.checkBoxProp.Checked;
			}
		}

		public bool IsResetChain
		{
			get
			{
				return this.checkBoxChain.Checked;
			}
		}

		public bool IsResetAgg
		{
			get
			{
				return this.checkBoxAgg.Checked;
			}
		}

		public bool IsResetParts
		{
			get
			{
				return this.checkBoxParts.Checked;
			}
		}

		public bool IsResetLight
		{
			get
			{
				return this.checkBoxLight.Checked;
			}
		}

		/// <summary>
		/// Parts follows its Enabled state rather than always being checked, so a disabled Parts
		/// box stays clear.
		/// </summary>
		private void buttonAllSel_Click(object sender, EventArgs e)
		{
			this.checkBoxNo.Checked = true;
			this.checkBoxName.Checked = true;
			this.checkBoxPartsCode.Checked = true;
			this.checkBoxProp.Checked = true;
			this.checkBoxChain.Checked = true;
			this.checkBoxAgg.Checked = true;
			this.checkBoxLight.Checked = true;
			this.checkBoxParts.Checked = this.checkBoxParts.Enabled;
		}

		private void buttonAllNotSel_Click(object sender, EventArgs e)
		{
			this.checkBoxNo.Checked = false;
			this.checkBoxName.Checked = false;
			this.checkBoxPartsCode.Checked = false;
			this.checkBoxProp.Checked = false;
			this.checkBoxChain.Checked = false;
			this.checkBoxAgg.Checked = false;
			this.checkBoxParts.Checked = false;
			this.checkBoxLight.Checked = false;
		}

		/// <summary>
		/// Only an OK close validates and saves; closing with Cancel or the window border leaves
		/// stored states unchanged.
		/// </summary>
		private void UserPartsResetDlg_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				// Parts counts only while enabled; any other single checked box is enough to pass.
				if (!this.checkBoxNo.Checked && !this.checkBoxName.Checked
					&& !this.checkBoxPartsCode.Checked
					&& !this.checkBoxProp.Checked && !this.checkBoxAgg.Checked && !this.checkBoxChain.Checked && !this.checkBoxLight.Checked
					&& !(this.checkBoxParts.Checked && this.checkBoxParts.Enabled))
				{
					ValleLia.Application.MessageBox.ShowError("请在要恢复的项目前打勾", this.Text);
					// Setting Cancel keeps the dialog open after the error is shown.
					e.Cancel = true;
				}

				// Writes to the same keys the constructor reads, so the next dialog opens with
				// these choices.
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.No", this.checkBoxNo.Checked);
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.Name", this.checkBoxName.Checked);
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.Chain", this.checkBoxChain.Checked);
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.Agg", this.checkBoxAgg.Checked);
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.Parts", this.checkBoxParts.Checked);
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.PartsCode", this.checkBoxPartsCode.Checked);
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.Prop", this.checkBoxProp.Checked);
				Parameters.set_Boolean("Cmd.UserPartsResetDlg.Light", this.checkBoxLight.Checked);
			}
		}
	}
}
