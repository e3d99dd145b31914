/*
 * Works like the single/double control, but as a command child panel that titles itself and keeps
 * its two choices between uses. AcquireParameters loads the stored booleans into the radio pairs,
 * and UpdateParameters writes the current checks back under the same keys, so the key strings in
 * both methods must match. Selecting single or double rewrites the view-scope captions, and any
 * new selection raises PanelChanged.
 */
namespace ValleLia.Commands.Parts
{
	using System;
	using System.Windows.Forms;

	using static ValleLia.Application;

	/// <summary>
	/// SpotPartsSingleDoublePanelクラスの概要説明です。
	/// </summary>
	public class SpotPartsSingleDoublePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.RadioButton radioButtonDouble;
		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.RadioButton radioButtonTopPlaneOnly;
		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SpotPartsSingleDoublePanel()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont( this );

			// Sets the panel caption after font setup, replacing any Text the resources applied to
			// $this.
			this.Text = "単線/複線";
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsSingleDoublePanel));
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.radioButtonTopPlaneOnly = new System.Windows.Forms.RadioButton();
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButtonDouble
			// 
			resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
			this.radioButtonDouble.Name = "radioButtonDouble";
			this.radioButtonDouble.UseVisualStyleBackColor = true;
			this.radioButtonDouble.CheckedChanged += new System.EventHandler(this.SingleDoubleChanged);
			// 
			// radioButtonSingle
			// 
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.SingleDoubleChanged);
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
			// panel1
			// 
			this.panel1.Controls.Add(this.radioButtonSingle);
			this.panel1.Controls.Add(this.radioButtonDouble);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.radioButtonTopPlaneOnly);
			this.panel2.Controls.Add(this.radioButtonAll);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// SpotPartsSingleDoublePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Name = "SpotPartsSingleDoublePanel";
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




		///-------------------------------------------------------------------
		/// <summary>
		///		保存されている前回の値を取得し、コントロールに表示します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string s = "Cmd.SpotPartsSingleDoublePanel.IsDouble";
			// The second argument to GetBoolean is true here and false for the view scope below.
			// Each pair is written as complements, so exactly one button ends up checked. The
			// Checked assignments raise the change handlers, so loading can rewrite captions and
			// fire PanelChanged. Example: with IsDouble stored true and IsTopPlaneOnly false,
			// Double and All end up checked.
			radioButtonDouble.Checked = Parameters.GetBoolean(s, true);
			radioButtonSingle.Checked = !radioButtonDouble.Checked;

			 s = "Cmd.SpotPartsSingleDoublePanel.IsTopPlaneOnly";
			radioButtonTopPlaneOnly.Checked = Parameters.GetBoolean(s, false );
			radioButtonAll.Checked = !radioButtonTopPlaneOnly.Checked;
		}
		///-------------------------------------------------------------------
		/// <summary>
		///		コントロールの現在の状態を保存します。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string s;
			s = "Cmd.SpotPartsSingleDoublePanel.IsDouble";
			// Only the first button of each pair is stored; AcquireParameters gets the other
			// button's state by negation.
			Parameters.set_Boolean(s, radioButtonDouble.Checked);

			s = "Cmd.SpotPartsSingleDoublePanel.IsTopPlaneOnly";
			Parameters.set_Boolean(s, radioButtonTopPlaneOnly.Checked);
		}

		private void SingleDoubleChanged(object sender, System.EventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			if (rb != null )
			{
				// Both buttons of the pair report CheckedChanged, so returning for the one being
				// cleared keeps PanelChanged to one raise per switch.
				if( !rb.Checked ) return;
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

		/// <summary>
		/// Captions are left alone here, because only the single/double choice changes their
		/// wording.
		/// </summary>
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
