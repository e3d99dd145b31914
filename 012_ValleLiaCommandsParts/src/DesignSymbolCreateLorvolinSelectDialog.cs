/*
 * A dialog with six check boxes chooses which items to use, and it remembers the choices between
 * runs through Parameters. The constructor builds the controls, fixes the border style and loads
 * the stored choices into the boxes. A caller may call SetEnabled before showing the dialog so
 * that the 3D box is disabled when the data has no IfcData text. When the dialog closes with OK
 * and no item is chosen, an error is shown and the OK result is withdrawn. Any other close, Cancel
 * included, saves the current choices.
 */
using System;
using System.Data;
using System.Windows.Forms;

using ValleLia.Shading;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// DesignSymbolCreateLorvolinSelectDialog の概要の説明です。
	/// </summary>
	public class DesignSymbolCreateLorvolinSelectDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxAgg;
		private System.Windows.Forms.CheckBox checkBoxCode;
		private System.Windows.Forms.CheckBox checkBoxCapa;
		private System.Windows.Forms.CheckBox checkBoxName;
		private System.Windows.Forms.CheckBox checkBox3D;
		private System.Windows.Forms.CheckBox checkBoxLpData;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DesignSymbolCreateLorvolinSelectDialog()
		{
			// If any step fails, the half-built form is disposed before the exception is rethrown,
			// so the caller gets no form to release.
			try
			{	
				InitializeComponent();

				// This must come after InitializeComponent, because the designer code sets the
				// border style to None and this line replaces it.
				this.FormBorderStyle = FormBorderStyle.FixedDialog;

				// LoadParam writes into the check boxes, so it can only run after
				// InitializeComponent has created them.
				LoadParam();
			}
			catch
			{
				this.Dispose();
				throw;
			}

		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolCreateLorvolinSelectDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxLpData = new System.Windows.Forms.CheckBox();
			this.checkBoxAgg = new System.Windows.Forms.CheckBox();
			this.checkBoxCode = new System.Windows.Forms.CheckBox();
			this.checkBoxCapa = new System.Windows.Forms.CheckBox();
			this.checkBoxName = new System.Windows.Forms.CheckBox();
			this.checkBox3D = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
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
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.checkBoxLpData);
			this.groupBox1.Controls.Add(this.checkBoxAgg);
			this.groupBox1.Controls.Add(this.checkBoxCode);
			this.groupBox1.Controls.Add(this.checkBoxCapa);
			this.groupBox1.Controls.Add(this.checkBoxName);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// checkBoxLpData
			// 
			resources.ApplyResources(this.checkBoxLpData, "checkBoxLpData");
			this.checkBoxLpData.Name = "checkBoxLpData";
			this.checkBoxLpData.UseVisualStyleBackColor = true;
			// 
			// checkBoxAgg
			// 
			resources.ApplyResources(this.checkBoxAgg, "checkBoxAgg");
			this.checkBoxAgg.Name = "checkBoxAgg";
			this.checkBoxAgg.UseVisualStyleBackColor = true;
			// 
			// checkBoxCode
			// 
			resources.ApplyResources(this.checkBoxCode, "checkBoxCode");
			this.checkBoxCode.Name = "checkBoxCode";
			this.checkBoxCode.UseVisualStyleBackColor = true;
			// 
			// checkBoxCapa
			// 
			resources.ApplyResources(this.checkBoxCapa, "checkBoxCapa");
			this.checkBoxCapa.Name = "checkBoxCapa";
			this.checkBoxCapa.UseVisualStyleBackColor = true;
			// 
			// checkBoxName
			// 
			resources.ApplyResources(this.checkBoxName, "checkBoxName");
			this.checkBoxName.Name = "checkBoxName";
			this.checkBoxName.UseVisualStyleBackColor = true;
			// 
			// checkBox3D
			// 
			resources.ApplyResources(this.checkBox3D, "checkBox3D");
			this.checkBox3D.Name = "checkBox3D";
			this.checkBox3D.UseVisualStyleBackColor = true;
			// 
			// DesignSymbolCreateLorvolinSelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.checkBox3D);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DesignSymbolCreateLorvolinSelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DesignSymbolCreateLorvolinSelectDialog_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region プロパティ
		/// <summary>
		/// Each Use property except Use3D reads and writes its check box directly, so a value set
		/// before showing becomes the initial state of the box.
		/// </summary>
		public bool UseName
		{
			get
			{
				return this.checkBoxName.Checked;
			}
			set
			{
				this.checkBoxName.Checked = value;
			}
		}
		public bool UseCode
		{
			get
			{
				return this.checkBoxCode.Checked;
			}
			set
			{
				this.checkBoxCode.Checked = value;
			}
		}
		public bool UseAgg
		{
			get
			{
				return this.checkBoxAgg.Checked;
			}
			set
			{
				this.checkBoxAgg.Checked = value;
			}
		}
		public bool UseCapa
		{
			get
			{
				return this.checkBoxCapa.Checked;
			}
			set
			{
				this.checkBoxCapa.Checked = value;
			}
		}
		public bool Use3D
		{
			get
			{
				// Use3D is true only when the box is both enabled and checked. For example, a box
				// that is checked but disabled by SetEnabled gives false.
				return Convert.ToBoolean(this.checkBox3D.Enabled && this.checkBox3D.Checked);
			}
			set
			{
				this.checkBox3D.Checked = value;
			}
		}
		public bool UseLpData
		{
			get
			{
				return this.checkBoxLpData.Checked;
			}
			set
			{
				this.checkBoxLpData.Checked = value;
			}
		}
		#endregion
		#region 　パラメータ
		/// <summary>
		/// パラメータを読み込みます。
		/// </summary>
		public void LoadParam()
		{
			this.UseName = Parameters.GetBoolean("DesignSymbolCreateLorvolinSelectDialog.UseName", false);
			this.UseCode = Parameters.GetBoolean("DesignSymbolCreateLorvolinSelectDialog.UseCode", false);
			this.UseAgg = Parameters.GetBoolean("DesignSymbolCreateLorvolinSelectDialog.UseAgg", false);
			this.UseCapa = Parameters.GetBoolean("DesignSymbolCreateLorvolinSelectDialog.UseCapa", false);
			this.Use3D = Parameters.GetBoolean("DesignSymbolCreateLorvolinSelectDialog.Use3D", false);
			// Every item defaults to off except UseLpData, so on first use only that box starts
			// checked.
			this.UseLpData = Parameters.GetBoolean("DesignSymbolCreateLorvolinSelectDialog.UseLpData", true);
		}
		/// <summary>
		/// パラメータを保存します。
		/// </summary>
		public void SaveParam()
		{
			Parameters.set_Boolean( "DesignSymbolCreateLorvolinSelectDialog.UseName", this.UseName );
			Parameters.set_Boolean( "DesignSymbolCreateLorvolinSelectDialog.UseCode", this.UseCode );
			Parameters.set_Boolean( "DesignSymbolCreateLorvolinSelectDialog.UseAgg", this.UseAgg );
			Parameters.set_Boolean( "DesignSymbolCreateLorvolinSelectDialog.UseCapa", this.UseCapa );
			// The raw Checked state is stored here instead of Use3D. A box disabled for the
			// current data then keeps the user's saved preference rather than writing false.
			Parameters.set_Boolean( "DesignSymbolCreateLorvolinSelectDialog.Use3D", this.checkBox3D.Checked);
			Parameters.set_Boolean("DesignSymbolCreateLorvolinSelectDialog.UseLpData", this.UseLpData);
		}
		#endregion
		public void SetEnabled(LightDistributionData data)
		{
			// data must not be null. A null or empty IfcData disables the 3D box, which makes
			// Use3D read false.
			this.checkBox3D.Enabled = !string.IsNullOrEmpty(data.IfcData);
		}

		private void DesignSymbolCreateLorvolinSelectDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Use3D counts here only when the box is enabled, so a checked but disabled 3D box
			// alone does not count as a selection.
			if (DialogResult == DialogResult.OK && !UseName && !UseCode && !UseAgg && !UseCapa && !Use3D && !UseLpData)
			{
				Application.MessageBox.ShowError("使用する項目が選択されていません。", Text);
				// Setting DialogResult to None withdraws the OK result, and this branch skips
				// SaveParam.
				DialogResult = DialogResult.None;
			}
			else
			{
				SaveParam();
			}
		}
	}
}
