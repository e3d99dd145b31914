/*
 * A panel of four length boxes and two check boxes that edits a support part's detail parameters
 * held in a SupportCommandArg. InitPanelDesign must run first: it shows only the controls whose
 * key exists in the argument. AcquireParameters and UpdateParameters then use each control's
 * Visible flag as the gate for copying values. Acquire copies values from the argument into the
 * controls, and Update writes the controls back, so hidden keys are never read or written.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 部品作成の詳細パラメータ
	/// </summary>
	public class SupportCreatePartsDetailParameterPanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		#region コンストラクタ関係

		private ValleLia.Forms.Controls.ValueBox maxLengthValueBox;

		private System.Windows.Forms.CheckBox reverseCheckBox;
		/// <summary>
		/// Reads and writes the "UseOwnWeight" key, not a key that matches its name;
		/// reverseCheckBox uses "ReverseAxis".
		/// </summary>
		private System.Windows.Forms.CheckBox bothCheckBox;
		private ValleLia.Forms.Controls.ValueBox lengthValueBox;
		private ValleLia.Forms.Controls.ValueBox depthValueBox;
		private ValleLia.Forms.Controls.ValueBox underLengthValueBox;
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// This is the command argument shared by all three parameter methods. It is set once in
        /// the constructor and never replaced.
        /// </summary>
        private SupportCommandArg arg;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SupportCreatePartsDetailParameterPanel(SupportCommandArg arg)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// This runs after InitializeComponent so that the controls it created already exist
			// when the font is applied.
			DpiHelper.SetupDefaultFont(this);

            this.arg = arg;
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
					GC.KeepAlive(this);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion


		#region コンポーネント デザイナで生成されたコード 
		// 注意: 次のプロシージャは、コンポーネント デザイナで必要とされるものです。
		// コンポーネント デザイナを使用して変更
		// 可能性があります。  
		// コード エディタは使用しないでください。

		/// <summary>
		/// コンポーネント デザイナのサポートに必要なメソッド。
		/// この部分の内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportCreatePartsDetailParameterPanel));
			this.maxLengthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.reverseCheckBox = new System.Windows.Forms.CheckBox();
			this.bothCheckBox = new System.Windows.Forms.CheckBox();
			this.lengthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.depthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.underLengthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// maxLengthValueBox
			// 
			resources.ApplyResources(this.maxLengthValueBox, "maxLengthValueBox");
			this.maxLengthValueBox.Name = "maxLengthValueBox";
			this.maxLengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// reverseCheckBox
			// 
			resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
			this.reverseCheckBox.Name = "reverseCheckBox";
			this.reverseCheckBox.UseVisualStyleBackColor = true;
			// 
			// bothCheckBox
			// 
			resources.ApplyResources(this.bothCheckBox, "bothCheckBox");
			this.bothCheckBox.Name = "bothCheckBox";
			this.bothCheckBox.UseVisualStyleBackColor = true;
			// 
			// lengthValueBox
			// 
			resources.ApplyResources(this.lengthValueBox, "lengthValueBox");
			this.lengthValueBox.Name = "lengthValueBox";
			this.lengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// depthValueBox
			// 
			resources.ApplyResources(this.depthValueBox, "depthValueBox");
			this.depthValueBox.Name = "depthValueBox";
			this.depthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// underLengthValueBox
			// 
			resources.ApplyResources(this.underLengthValueBox, "underLengthValueBox");
			this.underLengthValueBox.Name = "underLengthValueBox";
			this.underLengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// SupportCreatePartsDetailParameterPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.underLengthValueBox);
			this.Controls.Add(this.depthValueBox);
			this.Controls.Add(this.lengthValueBox);
			this.Controls.Add(this.reverseCheckBox);
			this.Controls.Add(this.bothCheckBox);
			this.Controls.Add(this.maxLengthValueBox);
			this.Name = "SupportCreatePartsDetailParameterPanel";
			this.ResumeLayout(false);

		}
		#endregion

		#region パラメータの取得・反映

		/// <summary>
		/// Shows the controls of the parameters that the chosen support has: a parameter the
		/// support's settings hold (SupportPartsParameters) is shown, the others are hidden, as
		/// the command bar shows the reverse axis box only when that key exists.
		/// </summary>
		public void InitPanelDesign()
		{
			// This is only a ref buffer for TryGetValue, shared by all six lookups. Its content is
			// discarded, and only each boolean result sets a Visible flag.
			string value = null;
			this.lengthValueBox.Visible = this.arg.TryGetValue("Length_l", ref value);
			this.depthValueBox.Visible = this.arg.TryGetValue("Length_d", ref value);
			this.underLengthValueBox.Visible = this.arg.TryGetValue("UnderLength", ref value);
			this.maxLengthValueBox.Visible = this.arg.TryGetValue("MaxLength", ref value);
			this.bothCheckBox.Visible = this.arg.TryGetValue("UseOwnWeight", ref value);
			this.reverseCheckBox.Visible = this.arg.TryGetValue("ReverseAxis", ref value);
		}

		/// <summary>
		/// パラメータを取得して初期表示に反映します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Passes the box's current value as the second argument alongside the key, then stores
			// the result back into the same box.
			if (this.lengthValueBox.Visible)
				this.lengthValueBox.ValueDouble = this.arg.GetPartsParametersDouble("Length_l", this.lengthValueBox.ValueDouble);
			if (this.depthValueBox.Visible)
				this.depthValueBox.ValueDouble = this.arg.GetPartsParametersDouble("Length_d", this.depthValueBox.ValueDouble);
			if (this.underLengthValueBox.Visible)
				this.underLengthValueBox.ValueDouble = this.arg.GetPartsParametersDouble("UnderLength", this.underLengthValueBox.ValueDouble);
			if (this.maxLengthValueBox.Visible)
                this.maxLengthValueBox.ValueDouble = this.arg.GetPartsParametersDouble("MaxLength", this.maxLengthValueBox.ValueDouble);
            // Check boxes follow the same pattern through the Boolean getter, passing the current
            // Checked state.
            if (this.bothCheckBox.Visible)
				this.bothCheckBox.Checked = this.arg.GetPartsParametersBoolean("UseOwnWeight", this.bothCheckBox.Checked);
            if (this.reverseCheckBox.Visible)
                this.reverseCheckBox.Checked = this.arg.GetPartsParametersBoolean("ReverseAxis", this.reverseCheckBox.Checked);
            GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンドが取得したパラメータに値を反映します。
		/// </summary>
		public virtual void UpdateParameters()
		{
			// A hidden control writes nothing, so this method never adds a key the support lacked.
			// Visible reads back false while this panel or one of its parents is not shown, so
			// call this only while the panel is displayed.
			if(this.lengthValueBox.Visible)
				this.arg.SetPartsParameters("Length_l", this.lengthValueBox.ValueDouble);
			if (this.depthValueBox.Visible)
				this.arg.SetPartsParameters("Length_d", this.depthValueBox.ValueDouble);
			if (this.underLengthValueBox.Visible)
				this.arg.SetPartsParameters("UnderLength", this.underLengthValueBox.ValueDouble);
			if(this.maxLengthValueBox.Visible)
				this.arg.SetPartsParameters("MaxLength", this.maxLengthValueBox.ValueDouble);
            if (this.bothCheckBox.Visible)
                this.arg.SetPartsParameters("UseOwnWeight", this.bothCheckBox.Checked);
            if (this.reverseCheckBox.Visible)
                this.arg.SetPartsParameters("ReverseAxis", this.reverseCheckBox.Checked);
            GC.KeepAlive(this);
		}

		#endregion

		/// <summary>
		/// The body is empty, so this panel adds none of its controls to the Enter-key focus list
		/// it receives.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{

		}
	}
}
