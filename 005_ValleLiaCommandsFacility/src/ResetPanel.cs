/*
 * Exposes three check boxes as boolean properties and saves or restores their states through
 * Parameters. AcquireParameters reads each key into its check box, and UpdateParameters writes the
 * current states back under the same keys. Calling UpdateParameters after the user edits, and
 * AcquireParameters the next time the panel is shown, therefore carries the choices across. The
 * constructor sets the panel's Text after designer setup and font setup.
 */
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	public class ResetPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.CheckBox checkBoxBendRadius;
		private System.Windows.Forms.CheckBox checkBoxPacking;
		private System.Windows.Forms.CheckBox checkBoxCutLength;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		public ResetPanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Runs after InitializeComponent, so the child controls already exist when the font
			// setup is applied.
			DpiHelper.SetupDefaultFont(this);

			this.Text = "更新内容";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResetPanel));
			this.checkBoxBendRadius = new System.Windows.Forms.CheckBox();
			this.checkBoxPacking = new System.Windows.Forms.CheckBox();
			this.checkBoxCutLength = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxBendRadius
			// 
			resources.ApplyResources(this.checkBoxBendRadius, "checkBoxBendRadius");
			this.checkBoxBendRadius.Name = "checkBoxBendRadius";
			this.checkBoxBendRadius.UseVisualStyleBackColor = true;
			// 
			// checkBoxPacking
			// 
			resources.ApplyResources(this.checkBoxPacking, "checkBoxPacking");
			this.checkBoxPacking.Name = "checkBoxPacking";
			this.checkBoxPacking.UseVisualStyleBackColor = true;
			// 
			// checkBoxCutLength
			// 
			resources.ApplyResources(this.checkBoxCutLength, "checkBoxCutLength");
			this.checkBoxCutLength.Name = "checkBoxCutLength";
			this.checkBoxCutLength.UseVisualStyleBackColor = true;
			// 
			// ResetPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxCutLength);
			this.Controls.Add(this.checkBoxPacking);
			this.Controls.Add(this.checkBoxBendRadius);
			this.Name = "ResetPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

/////////////////////////////////////////////////////////////////////////////
		public bool BendRadiusChecked
		{
			// These three properties have no backing field and read or write their check box
			// directly, so the value is always the state currently shown.
			get
			{
				return checkBoxBendRadius.Checked;
			}
			set
			{
				checkBoxBendRadius.Checked = value;
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public bool PackingChecked
		{
			get
			{
				return checkBoxPacking.Checked;
			}
			set
			{
				checkBoxPacking.Checked = value;
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public bool CutLengthChecked
		{
			get
			{
				return checkBoxCutLength.Checked;
			}
			set
			{
				checkBoxCutLength.Checked = value;
			}
		}
/////////////////////////////////////////////////////////////////////////////
		public virtual void AcquireParameters()
		{
			string BendRadiusCheckedKey;
			// UpdateParameters writes each key with the same literal, so a change to a key here
			// must be made there too, or the saved state will no longer be read back.
			BendRadiusCheckedKey = "CmdPanel.Facility.ResetPanel.BendRadiusChecked";
			BendRadiusChecked = Parameters.GetBoolean(BendRadiusCheckedKey, true);

			string PackingCheckedKey;
			PackingCheckedKey = "CmdPanel.Facility.ResetPanel.PackingChecked";
			PackingChecked = Parameters.GetBoolean(PackingCheckedKey, true);

			string CutLengthCheckedKey;
			CutLengthCheckedKey = "CmdPanel.Facility.ResetPanel.CutLengthChecked";
			CutLengthChecked = Parameters.GetBoolean(CutLengthCheckedKey, true);
		}
/////////////////////////////////////////////////////////////////////////////
		public virtual void UpdateParameters()
		{
			string BendRadiusCheckedKey;
			BendRadiusCheckedKey = "CmdPanel.Facility.ResetPanel.BendRadiusChecked";
			// Saves the check box states as they are when this is called, under the keys that
			// AcquireParameters reads.
			Parameters.set_Boolean(BendRadiusCheckedKey, BendRadiusChecked);

			string PackingCheckedKey;
			PackingCheckedKey = "CmdPanel.Facility.ResetPanel.PackingChecked";
			Parameters.set_Boolean(PackingCheckedKey, PackingChecked);

			string CutLengthCheckedKey;
			CutLengthCheckedKey = "CmdPanel.Facility.ResetPanel.CutLengthChecked";
			Parameters.set_Boolean(CutLengthCheckedKey, CutLengthChecked);
		}
	}
}
