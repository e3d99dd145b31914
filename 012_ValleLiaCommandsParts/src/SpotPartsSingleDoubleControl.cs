/*
 * Offers two pairs of radio buttons, single versus double line and all views versus the plan view
 * only. Each pair sits in its own panel, so the two pairs check independently. Choosing single or
 * double rewrites the captions of the second pair to match, and any new selection in either pair
 * raises PanelChanged. The settable properties write both buttons of a pair, so a pair never shows
 * both buttons checked.
 */
namespace ValleLia.Commands.Parts
{
	using System;
	using System.Windows.Forms;

	using static ValleLia.Application;

	/// <summary>
	/// SpotPartsSingleDoubleControlクラスの概要説明です。
	/// </summary>
	public class SpotPartsSingleDoubleControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.RadioButton radioButtonDouble;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton radioButtonTopPlaneOnly;
		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SpotPartsSingleDoubleControl()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont( this );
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

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsSingleDoubleControl));
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioButtonTopPlaneOnly = new System.Windows.Forms.RadioButton();
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.radioButtonSingle);
			this.panel1.Controls.Add(this.radioButtonDouble);
			this.panel1.Name = "panel1";
			// 
			// radioButtonSingle
			// 
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.SingleDoubleChanged);
			// 
			// radioButtonDouble
			// 
			resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
			this.radioButtonDouble.Name = "radioButtonDouble";
			this.radioButtonDouble.UseVisualStyleBackColor = true;
			this.radioButtonDouble.CheckedChanged += new System.EventHandler(this.SingleDoubleChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.radioButtonTopPlaneOnly);
			this.panel2.Controls.Add(this.radioButtonAll);
			this.panel2.Name = "panel2";
			// 
			// radioButtonTopPlaneOnly
			// 
			resources.ApplyResources(this.radioButtonTopPlaneOnly, "radioButtonTopPlaneOnly");
			this.radioButtonTopPlaneOnly.Name = "radioButtonTopPlaneOnly";
			this.radioButtonTopPlaneOnly.UseVisualStyleBackColor = true;
			this.radioButtonTopPlaneOnly.CheckedChanged += new System.EventHandler(this.TargetViewportChanged);
			// 
			// radioButtonAll
			// 
			resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new System.EventHandler(this.TargetViewportChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
			// 
			// SpotPartsSingleDoubleControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panel1);
			this.Name = "SpotPartsSingleDoubleControl";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// 複線のときTrueを返します。
		/// </summary>
		public bool IsDouble
		{
			// Only a real change of Checked raises CheckedChanged, so setting the current value
			// neither rewrites captions nor raises PanelChanged.
			set
			{
				radioButtonDouble.Checked = value;
				radioButtonSingle.Checked = !value;
			}
			get { return radioButtonDouble.Checked; }
		}


		/// <summary>
		/// 単線のときTrueを返します。
		/// </summary>
		public bool IsSingle
		{
			set
			{
				radioButtonDouble.Checked = !value;
				radioButtonSingle.Checked = value;
			}
			get { return radioButtonSingle.Checked; }
		}
		/// <summary>
		/// 対象範囲が平面図のみの時trueを返します。
		/// </summary>
		public bool IsTopPlaneViewportOnly
		{
			set
			{
				radioButtonAll.Checked = !value;
				radioButtonTopPlaneOnly.Checked = value;
			}
			get { return radioButtonTopPlaneOnly.Checked; }
		}

		public event EventHandler PanelChanged;

		private void SingleDoubleChanged(object sender, System.EventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			if (rb != null )
			{
				// Each switch raises CheckedChanged on both buttons of the pair. Returning for the
				// button being cleared means the captions update and PanelChanged fires only once
				// per switch.
				if( !rb.Checked ) return;
				// Example: clicking Double while Single was checked reaches here from
				// radioButtonDouble with IsDouble true, so both captions switch to the double-line
				// wording. Until the first switch, the captions keep their resource text.
				if( this.IsDouble )
				{
					radioButtonAll.Text = "すべてのビューで複線にする";
					radioButtonTopPlaneOnly.Text =  "平面ビューで複線にする";
				}
				else
				{
					radioButtonAll.Text = "すべてのビューで単線にする";
					radioButtonTopPlaneOnly.Text =  "平面ビューで単線にする";
				}
				this.PanelChanged?.Invoke(this, EventArgs.Empty);
			}
		}

	
		private void TargetViewportChanged(object sender, System.EventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			if (rb != null )
			{
				if( !rb.Checked ) return;
				this.PanelChanged?.Invoke(this, EventArgs.Empty);
			}
		}

	}
}
