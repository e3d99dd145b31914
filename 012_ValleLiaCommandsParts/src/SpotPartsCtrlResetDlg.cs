/*
 * Shows a dialog where the user picks which part properties to reset, one check box per property,
 * and remembers those choices separately for each reset kind. The caller must call InitResetType
 * before showing the dialog. That call loads each box from Parameters under a key ending in the
 * enum name, hides the boxes that do not apply to that kind, and shrinks the form to match. After
 * an OK close the caller reads the IsReset properties. The FormClosing handler blocks an OK with
 * nothing checked and writes the box states back under the same keys.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	public class SpotPartsCtrlResetDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// The member name chosen here becomes the key suffix, so renaming a member loses its
		/// stored states; for example, UserParts gives "Cmd.SpotPartsCtrlResetDlg.No.UserParts".
		/// None matches no case in InitResetType, so every box stays visible and the height is
		/// kept.
		/// </summary>
		public enum ResetTypes
		{
			None = 0,
			SystemParts,				//システム部材
			ParametricParts,			//パラメトリック部材
			UserParts,					//ユーザー部材
			UserPartsEdit,				//部材編集
		}

		/// <summary>
		/// Set by InitResetType and read again in FormClosing, so that states are saved under the
		/// same keys they were loaded from.
		/// </summary>
		private ResetTypes resetType;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCtrlResetDlg));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkBoxName = new System.Windows.Forms.CheckBox();
			this.buttonAllSel = new System.Windows.Forms.Button();
			this.buttonAllNotSel = new System.Windows.Forms.Button();
			this.checkBoxNo = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxProp = new System.Windows.Forms.CheckBox();
			this.checkBoxChain = new System.Windows.Forms.CheckBox();
			this.checkBoxAgg = new System.Windows.Forms.CheckBox();
			this.checkBoxPram = new System.Windows.Forms.CheckBox();
			this.checkBoxParts = new System.Windows.Forms.CheckBox();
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
			// checkBoxChain
			// 
			resources.ApplyResources(this.checkBoxChain, "checkBoxChain");
			this.checkBoxChain.Name = "checkBoxChain";
			this.checkBoxChain.UseVisualStyleBackColor = true;
			// 
			// checkBoxAgg
			// 
			resources.ApplyResources(this.checkBoxAgg, "checkBoxAgg");
			this.checkBoxAgg.Name = "checkBoxAgg";
			this.checkBoxAgg.UseVisualStyleBackColor = true;
			// 
			// checkBoxPram
			// 
			resources.ApplyResources(this.checkBoxPram, "checkBoxPram");
			this.checkBoxPram.Name = "checkBoxPram";
			this.checkBoxPram.UseVisualStyleBackColor = true;
			// 
			// checkBoxParts
			// 
			resources.ApplyResources(this.checkBoxParts, "checkBoxParts");
			this.checkBoxParts.Name = "checkBoxParts";
			this.checkBoxParts.UseVisualStyleBackColor = true;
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
			// SpotPartsCtrlResetDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.checkBoxLight);
			this.Controls.Add(this.checkBoxParts);
			this.Controls.Add(this.checkBoxProp);
			this.Controls.Add(this.checkBoxPartsCode);
			this.Controls.Add(this.checkBoxPram);
			this.Controls.Add(this.checkBoxChain);
			this.Controls.Add(this.checkBoxAgg);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonAllNotSel);
			this.Controls.Add(this.buttonAllSel);
			this.Controls.Add(this.checkBoxNo);
			this.Controls.Add(this.checkBoxName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpotPartsCtrlResetDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SpotPartsCtrlResetDlg_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonAllSel;
		private System.Windows.Forms.Button buttonAllNotSel;
		private System.Windows.Forms.CheckBox checkBoxNo;
		private System.Windows.Forms.CheckBox checkBoxName;
		private System.Windows.Forms.CheckBox checkBoxProp;
		private System.Windows.Forms.CheckBox checkBoxChain;
		private System.Windows.Forms.CheckBox checkBoxAgg;
		private System.Windows.Forms.CheckBox checkBoxPram;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckBox checkBoxParts;
		private System.Windows.Forms.CheckBox checkBoxPartsCode;
		private System.Windows.Forms.CheckBox checkBoxLight;
		private System.ComponentModel.Container components;

		/// <summary>
		/// If any setup step throws, the partly built form is disposed and the exception is
		/// rethrown to the caller.
		/// </summary>
		public SpotPartsCtrlResetDlg()
		{
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// Replaces the None border set in InitializeComponent once the default font has
				// been applied.
				this.FormBorderStyle = FormBorderStyle.FixedSingle;
			}
			catch
			{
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
		/// Each IsReset property reads its check box live, so read them after the dialog closes and
		/// before it is disposed. Boxes hidden by InitResetType read false, because that method
		/// clears them.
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

		public bool IsResetPram
		{
			get
			{
				return this.checkBoxPram.Checked;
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
		/// Stored states default to false when no key exists. They are loaded before the switch, so
		/// a hidden box ends up cleared even if its stored value was true.
		/// </summary>
		public void InitResetType(ResetTypes type)
		{
			this.resetType = type;

			string s = this.resetType.ToString();

			this.checkBoxNo.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.No." + s, false);
			this.checkBoxName.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.Name." + s, false);
			this.checkBoxPram.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.Pram." + s, false);
			this.checkBoxChain.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.Chain." + s, false);
			this.checkBoxAgg.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.Agg." + s, false);
			this.checkBoxParts.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.Parts." + s, false);
			this.checkBoxPartsCode.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.PartsCode." + s, false);
			this.checkBoxProp.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.Prop." + s, false);
			this.checkBoxLight.Checked = Parameters.GetBoolean("Cmd.SpotPartsCtrlResetDlg.Light." + s, false);

			// SystemParts and UserParts hide Pram and Parts, ParametricParts hides only Parts, and
			// UserPartsEdit hides only Pram.
			switch (this.resetType)
			{
				case ResetTypes.SystemParts:
					this.checkBoxPram.Visible = false;
					this.checkBoxPram.Enabled = false;
					this.checkBoxPram.Checked = false;
					this.checkBoxParts.Visible = false;
					this.checkBoxParts.Enabled = false;
					this.checkBoxParts.Checked = false;
					break;
				case ResetTypes.ParametricParts:
					this.checkBoxParts.Visible = false;
					this.checkBoxParts.Enabled = false;
					this.checkBoxParts.Checked = false;
					break;
				case ResetTypes.UserParts:
					this.checkBoxPram.Visible = false;
					this.checkBoxPram.Enabled = false;
					this.checkBoxPram.Checked = false;
					this.checkBoxParts.Visible = false;
					this.checkBoxParts.Enabled = false;
					this.checkBoxParts.Checked = false;
					break;
				case ResetTypes.UserPartsEdit:
					this.checkBoxPram.Visible = false;
					this.checkBoxPram.Enabled = false;
					this.checkBoxPram.Checked = false;
					break;
			}

			// The form shrinks only when Pram is hidden. It keeps the gap from Pram's top to the
			// form bottom but measures it from Light's top instead: with Height 300, Pram at Y 200
			// and Light at Y 170, the gap is 100 and the new Height is 270.
			if( !this.checkBoxPram.Enabled )
			{
				int iHeight = this.Height - this.checkBoxPram.Location.Y;

				this.Height = this.checkBoxLight.Location.Y + iHeight;
			}
		}

		/// <summary>
		/// Pram and Parts take their Enabled state, so boxes hidden for this reset kind stay
		/// unchecked.
		/// </summary>
		private void buttonAllSel_Click(object sender, EventArgs e)
		{
			this.checkBoxNo.Checked = true;
			this.checkBoxName.Checked = true;
			this.checkBoxPram.Checked = this.checkBoxPram.Enabled;
			this.checkBoxPartsCode.Checked = true;
			this.checkBoxProp.Checked = true;
			this.checkBoxChain.Checked = true;
			this.checkBoxAgg.Checked = true;
			this.checkBoxParts.Checked = this.checkBoxParts.Enabled;
			this.checkBoxLight.Checked = true;
		}

		private void buttonAllNotSel_Click(object sender, EventArgs e)
		{
			this.checkBoxNo.Checked = false;
			this.checkBoxName.Checked = false;
			this.checkBoxPram.Checked = false;
			this.checkBoxPartsCode.Checked = false;
			this.checkBoxProp.Checked = false;
			this.checkBoxChain.Checked = false;
			this.checkBoxAgg.Checked = false;
			this.checkBoxParts.Checked = false;
			this.checkBoxLight.Checked = false;
		}

		/// <summary>
		/// Runs for every close, but only an OK close validates and saves; Cancel leaves the stored
		/// states unchanged.
		/// </summary>
		private void SpotPartsCtrlResetDlg_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				// Pram and Parts count only while enabled, so a disabled box that is checked does
				// not satisfy the check.
				if (!this.checkBoxNo.Checked && !this.checkBoxName.Checked
					&& !(this.checkBoxPram.Checked && this.checkBoxPram.Enabled) && !this.checkBoxPartsCode.Checked
					&& !this.checkBoxProp.Checked && !this.checkBoxChain.Checked && !this.checkBoxAgg.Checked && !this.checkBoxLight.Checked
					&& !(this.checkBoxParts.Checked && this.checkBoxParts.Enabled))
				{
					ValleLia.Application.MessageBox.ShowError("请在要恢复的项目前打勾", this.Text);
					// Cancelling the close keeps the dialog open so the user can tick an item.
					e.Cancel = true;
				}

				// Uses the same suffix as InitResetType, so each reset kind keeps its own set of
				// remembered choices.
				string s = this.resetType.ToString();

				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.No." + s, this.checkBoxNo.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.Name." + s, this.checkBoxName.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.Pram." + s, this.checkBoxPram.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.Chain." + s, this.checkBoxChain.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.Agg." + s, this.checkBoxAgg.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.Parts." + s, this.checkBoxParts.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.PartsCode." + s, this.checkBoxPartsCode.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.Prop." + s, this.checkBoxProp.Checked);
				Parameters.set_Boolean("Cmd.SpotPartsCtrlResetDlg.Light." + s, this.checkBoxLight.Checked);
			}
		}
	}
}
