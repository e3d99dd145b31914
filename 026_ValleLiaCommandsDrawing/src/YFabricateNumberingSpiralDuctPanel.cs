/*
 * Offers a three-way scope choice for spiral duct numbering, keeps it in the shared Parameters
 * store and reports changes through RadioChanged. The host calls AcquireParameters to load the
 * saved choice, which defaults to 0, and this also turns on event raising; UpdateParameters writes
 * the current choice back under the same key.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using System.Runtime.ExceptionServices;
using System.Security;

namespace ValleLia.Commands.Drawing
{
	public class YFabricateNumberingSpiralDuctPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.RadioButton radioButtonOne;
		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.RadioButton radioButtonArea;
		private System.Windows.Forms.Panel panel1;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays false until AcquireParameters has loaded the saved value, so setting RadioNo there
		/// raises no RadioChanged.
		/// </summary>
		private bool started = false;

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingSpiralDuctPanel));
            this.radioButtonOne = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.radioButtonArea = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonOne
            // 
            resources.ApplyResources(this.radioButtonOne, "radioButtonOne");
            this.radioButtonOne.Name = "radioButtonOne";
            this.radioButtonOne.TabStop = true;
            this.radioButtonOne.UseVisualStyleBackColor = true;
            this.radioButtonOne.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonArea
            // 
            resources.ApplyResources(this.radioButtonArea, "radioButtonArea");
            this.radioButtonArea.Name = "radioButtonArea";
            this.radioButtonArea.TabStop = true;
            this.radioButtonArea.UseVisualStyleBackColor = true;
            this.radioButtonArea.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtonOne);
            this.panel1.Controls.Add(this.radioButtonAll);
            this.panel1.Controls.Add(this.radioButtonArea);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // YFabricateNumberingSpiralDuctPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Name = "YFabricateNumberingSpiralDuctPanel";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		public YFabricateNumberingSpiralDuctPanel()
		{
			// この呼び出しは Windows フォーム デザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			started = false;
			this.Text = "作図方法";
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

		/// <summary>
		/// Same encoding as the context panel: 0 One, 1 Area and 2 All, with unknown values falling
		/// back to One.
		/// </summary>
		public int RadioNo
		{
			get
			{
				if (radioButtonArea.Checked) {
					return 1;
				}
				else if (radioButtonAll.Checked) {
					return 2;
				}
				else {
					return 0;
				}
			}
			set
			{
				switch (value)
				{
					case 0:
						radioButtonOne.Checked = true;
						break;
					case 1:
						radioButtonArea.Checked = true;
						break;
					case 2:
						radioButtonAll.Checked = true;
						break;
					default:
						radioButtonOne.Checked = true;
						break;
				}
			}
		}

		public event EventHandler RadioChanged;

		public virtual void AcquireParameters()
		{
			string line;
			line = "CmdPanel.Drawing.FabricateNumberingSpiralDuctPanel.RadioNo";
			RadioNo = Parameters.GetInt32(line, 0);

			this.started = true;
		}

		public virtual void UpdateParameters()
		{
			string line;
			line = "CmdPanel.Drawing.FabricateNumberingSpiralDuctPanel.RadioNo";
			Parameters.set_Int32(line, RadioNo);
		}

		/// <summary>
		/// Reports radioButtonOne, the button that RadioNo maps to 0.
		/// </summary>
		public bool IsSingle() {
			return this.radioButtonOne.Checked;
		}

		public bool IsArea() {
			return this.radioButtonArea.Checked;
		}

		public bool IsAll() {
			return this.radioButtonAll.Checked;
		}

		/// <summary>
		/// Shared by all three buttons, so one switch raises RadioChanged twice, once for the
		/// cleared button and once for the checked one, each time with that button as sender.
		/// </summary>
		private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.started) {
				if (this.RadioChanged != null) {
					this.RadioChanged(sender, e);
				}
			}
		}
	}
}
