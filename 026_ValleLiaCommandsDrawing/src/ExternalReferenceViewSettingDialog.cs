/*
 * Dialog of placement options for an external reference, with five check boxes for clip, layer,
 * design, CG use and emergency light range. OK and Cancel buttons carry the matching DialogResult.
 * Each bool property reads and writes its check box directly, so values set before the dialog is
 * shown become the initial ticks, and values read afterwards are the user's choices.
 */
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 外部参照配置条件を指定ダイアログです。
	/// </summary>
	public class ExternalReferenceViewSettingDialog : Form
	{
		private Button cancelButton;
		private Button okButton;

		private CheckBox clipCheckBox;
		private CheckBox layerCheckBox;
		private CheckBox designCheckBox;
		private CheckBox cgCheckBox;
		private CheckBox emergencyCheckBox;

		/// <summary>
		/// コンポーネント デザイナー変数
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// ExternalReferenceViewSettingDialog のコンストラクタ。
		/// </summary>
		public ExternalReferenceViewSettingDialog()
		{
			// If InitializeComponent or the font setup throws, scc stays false and the finally
			// block disposes the half-built form before the exception propagates.
			bool scc = false;
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont( this );

				// This overrides the None border set in InitializeComponent and gives the form a
				// fixed dialog frame.
				FormBorderStyle = FormBorderStyle.FixedDialog;
				scc = true;
			} finally {
				if (!scc) {
					Dispose(true);
				}
			}
		}


		/// <summary>
		/// 型に関連付けられたアンマネージ型の  アンマネージ リソースの解放
		/// </summary>
		/// <param name="managedResources">マネージ・リソースを解放するには <b>true</b>、マネージ・リソースまたはアンマネージ・リソースの解放に絞るには <b>false</b></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool managedResources )
		{
			if( managedResources ) {
				// base.Dispose runs in finally, so the form itself is still released even if
				// disposing components throws.
				try {
					if( components != null )
						components.Dispose();
				} finally {
					base.Dispose( true );
				}
			} else {
				// On the finalizer path only the base class is disposed, and components is left
				// alone.
				base.Dispose( false );
			}
		}

		#region デザイナ生成コード

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalReferenceViewSettingDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.clipCheckBox = new System.Windows.Forms.CheckBox();
			this.layerCheckBox = new System.Windows.Forms.CheckBox();
			this.designCheckBox = new System.Windows.Forms.CheckBox();
			this.cgCheckBox = new System.Windows.Forms.CheckBox();
			this.emergencyCheckBox = new System.Windows.Forms.CheckBox();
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
			// clipCheckBox
			//
			resources.ApplyResources(this.clipCheckBox, "clipCheckBox");
			this.clipCheckBox.Name = "clipCheckBox";
			this.clipCheckBox.UseVisualStyleBackColor = true;
			//
			// layerCheckBox
			//
			resources.ApplyResources(this.layerCheckBox, "layerCheckBox");
			this.layerCheckBox.Name = "layerCheckBox";
			this.layerCheckBox.UseVisualStyleBackColor = true;
			//
			// designCheckBox
			//
			resources.ApplyResources(this.designCheckBox, "designCheckBox");
			this.designCheckBox.Name = "designCheckBox";
			this.designCheckBox.UseVisualStyleBackColor = true;
			//
			// cgCheckBox
			//
			resources.ApplyResources(this.cgCheckBox, "cgCheckBox");
			this.cgCheckBox.Name = "cgCheckBox";
			this.cgCheckBox.UseVisualStyleBackColor = true;
			//
			// emergencyCheckBox
			//
			resources.ApplyResources(this.emergencyCheckBox, "emergencyCheckBox");
			this.emergencyCheckBox.Name = "emergencyCheckBox";
			this.emergencyCheckBox.UseVisualStyleBackColor = true;
			//
			// ExternalReferenceViewSettingDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.emergencyCheckBox);
			this.Controls.Add(this.cgCheckBox);
			this.Controls.Add(this.designCheckBox);
			this.Controls.Add(this.layerCheckBox);
			this.Controls.Add(this.clipCheckBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExternalReferenceViewSettingDialog";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// 外部参照を配置する際の外枠(クリップ)
		/// </summary>
		public bool UseOriginalClip
		{
			// No separate value is stored, so the property always reflects the check box as it is
			// at that moment.
			get { return clipCheckBox.Checked;}
			set { clipCheckBox.Checked = value;}
		}

		/// <summary>
		/// 外部参照時にレイヤを参照するかどうか
		/// </summary>
		public bool ReferLayer
		{
			get { return layerCheckBox.Checked;}
			set { layerCheckBox.Checked = value;}
		}

		/// <summary>
		/// 外部参照時にデザインを参照するかどうか
		/// </summary>
		public bool ReferDesign
		{
			get { return designCheckBox.Checked;}
			set { designCheckBox.Checked = value;}
		}

		/// <summary>
		/// CG連携時に使用するかどうか
		/// </summary>
		public bool UsedInCG
		{
			get { return cgCheckBox.Checked; }
			set { cgCheckBox.Checked = value; }
		}

		/// <summary>
		/// 非常用照明の照射範囲を表示
		/// </summary>
		public bool ShowEmergencyLightRange
		{
			get { return emergencyCheckBox.Checked; }
			set { emergencyCheckBox.Checked = value; }
		}
	}
}
