/*
 * Lets the user choose between line and arc measurement with two buttons kept mutually exclusive;
 * AcquireParameters loads the choice from the application parameters and UpdateParameters saves it
 * back.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 測定方法の選択パネル。
	/// </summary>
	public class PlanimetryPanel : UserControl, ICommandChildPanel
	{
		private FlatButton lineButton;
		private FlatButton arcButton;
		private Label label1;
		private Container components = null;

		public PlanimetryPanel()
		{
			// If setup fails, the half-built control is disposed before the exception is rethrown.
			try
			{
				InitializeComponent();

				// DPIを反映させる。
				Application.DpiHelper.SetupDefaultFont(this);

				base.Text = "測定方法";
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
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
		
		private void InitializeComponent()
		{ 
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanimetryPanel)); 
			this.lineButton = new ValleLia.Forms.Controls.FlatButton(); 
			this.arcButton = new ValleLia.Forms.Controls.FlatButton(); 
			this.label1 = new System.Windows.Forms.Label(); 
			this.SuspendLayout();
            // 
            // lineButton
            // 
            resources.ApplyResources(this.lineButton, "lineButton");
            this.lineButton.ButtonImageKey = "PlanimetryLine";
            this.lineButton.Checked = true;
            this.lineButton.FlatStyle = false;
            this.lineButton.Name = "lineButton";
            this.lineButton.ShowImage = true;
            this.lineButton.ButtonClick += new System.EventHandler(this.LineButton_ButtonClick); 
            // 
            // arcButton
            // 
            resources.ApplyResources(this.arcButton, "arcButton");
            this.arcButton.ButtonImageKey = "PlanimetryArc";
            this.arcButton.FlatStyle = false;
            this.arcButton.Name = "arcButton";
            this.arcButton.ShowImage = true;
            this.arcButton.ButtonClick += new System.EventHandler(this.ArcButton_ButtonClick); 
			// 
			// label1
			// 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
			// 
			// PlanimetryPanel
			// 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.arcButton);
            this.Controls.Add(this.lineButton);
            this.Name = "PlanimetryPanel";
            this.ResumeLayout(false);
            this.PerformLayout(); 
		}

		/// <summary>
		/// 円弧での測定かを取得または設定します。
		/// </summary>
		public bool ArcPoint
		{
			// The arc button's checked state is the value; setting it also sets the line button to
			// the opposite.
			get { return arcButton.Checked; }
			set
			{
				arcButton.Checked = value;
				lineButton.Checked = !value;
			}
		}

		/// <summary>
		/// 選択モードが変更された時に呼ばれます。
		/// </summary>
		public event System.EventHandler SelectModeChanged;

		/// <summary>
		/// 初期化を行い、パネルの表示状態などを設定します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string param = "CmdPanel.General.PlanimetryPanel.ArcPoint";
			// Defaults to false, that is line measurement, when no value is stored.
			ArcPoint = Application.Parameters.GetBoolean(param, false);
		}

		/// <summary>
		/// パネルの表示状態などの設定を保存します。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string param = "CmdPanel.General.PlanimetryPanel.ArcPoint";
			Application.Parameters.set_Boolean(param, ArcPoint);
		}

		private void LineButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Both buttons are set explicitly so exactly one stays checked whichever is clicked.
			this.arcButton.Checked = false;
			this.lineButton.Checked = true;
		}

		private void ArcButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.arcButton.Checked = true;
			this.lineButton.Checked = false;
		}
	}
}
