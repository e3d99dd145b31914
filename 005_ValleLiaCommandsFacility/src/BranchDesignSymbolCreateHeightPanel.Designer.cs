using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
	public partial class BranchDesignSymbolCreateHeightPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		#region Windows
		private System.Windows.Forms.CheckBox checkBoxIsVerticalRoute;

		private TextBoxWithHeadline textBoxWithHeadlineUpDn;

		private System.Windows.Forms.RadioButton radioButtonEdge;
		private System.Windows.Forms.RadioButton radioButtonOnLine;
		private System.Windows.Forms.RadioButton radioButtonCross;

		private System.Windows.Forms.Label label1;

		private FlatButton flatButtonDn;
		private FlatButton flatButtonUp;

		private ComboBoxWithHeadline comboBoxWithHeadlineLength;
		#endregion

		#region private variant

		private Container components;

		BranchDesignSymbolCreateHeightPanel ribbonPanel;
		#endregion

		#region constructor / destuctor
		public BranchDesignSymbolCreateHeightPanel(BranchDesignSymbolCreateHeightPanel ribbonPanel)
		{
			bool succeeded = false;

			try
			{
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);


				this.ribbonPanel = ribbonPanel;

				for (double length = 1; length < 21; length += 1)
					this.comboBoxWithHeadlineLength.Items.Add(length);

				if (ribbonPanel != null)
				{
					this.checkBoxIsVerticalRoute.Checked = ribbonPanel.checkBoxIsVerticalRoute.Checked;
					this.comboBoxWithHeadlineLength.ValueDouble = ribbonPanel.comboBoxWithHeadlineLength.ValueDouble;
					this.textBoxWithHeadlineUpDn.ValueDouble = ribbonPanel.textBoxWithHeadlineUpDn.ValueDouble;

					this.flatButtonUp.Checked = ribbonPanel.flatButtonUp.Checked;
					this.flatButtonDn.Checked = ribbonPanel.flatButtonDn.Checked;

					this.radioButtonEdge.Checked = ribbonPanel.radioButtonEdge.Checked;
					this.radioButtonOnLine.Checked = ribbonPanel.radioButtonOnLine.Checked;
					this.radioButtonCross.Checked = ribbonPanel.radioButtonCross.Checked;
				}

				this.Text = "竪管";

				succeeded = true;
			}

			finally
			{
				if (!succeeded)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		void DisposeComponents()
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BranchDesignSymbolCreateHeightPanel));
			this.checkBoxIsVerticalRoute = new System.Windows.Forms.CheckBox();
			this.textBoxWithHeadlineUpDn = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.radioButtonEdge = new System.Windows.Forms.RadioButton();
			this.radioButtonOnLine = new System.Windows.Forms.RadioButton();
			this.radioButtonCross = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.flatButtonDn = new FlatButton();
			this.flatButtonUp = new FlatButton();
			this.comboBoxWithHeadlineLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// checkBoxIsVerticalRoute
			// 
			resources.ApplyResources(this.checkBoxIsVerticalRoute, "checkBoxIsVerticalRoute");
			this.checkBoxIsVerticalRoute.Name = "checkBoxIsVerticalRoute";
			this.checkBoxIsVerticalRoute.UseVisualStyleBackColor = true;
			this.checkBoxIsVerticalRoute.CheckedChanged += new System.EventHandler(this.checkBoxIsVerticalRoute_CheckedChanged);
			// 
			// textBoxWithHeadlineUpDn
			// 
			resources.ApplyResources(this.textBoxWithHeadlineUpDn, "textBoxWithHeadlineUpDn");
			this.textBoxWithHeadlineUpDn.Name = "textBoxWithHeadlineUpDn";
			this.textBoxWithHeadlineUpDn.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxWithHeadlineUpDn.TextChanged += new System.EventHandler(this.textBoxWithHeadlineUpDn_TextChanged);
			// 
			// radioButtonEdge
			// 
			resources.ApplyResources(this.radioButtonEdge, "radioButtonEdge");
			this.radioButtonEdge.Name = "radioButtonEdge";
			this.radioButtonEdge.TabStop = true;
			this.radioButtonEdge.UseVisualStyleBackColor = true;
			this.radioButtonEdge.CheckedChanged += new System.EventHandler(this.radioButtonEdge_CheckedChanged);
			// 
			// radioButtonOnLine
			// 
			resources.ApplyResources(this.radioButtonOnLine, "radioButtonOnLine");
			this.radioButtonOnLine.Name = "radioButtonOnLine";
			this.radioButtonOnLine.TabStop = true;
			this.radioButtonOnLine.UseVisualStyleBackColor = true;
			this.radioButtonOnLine.CheckedChanged += new System.EventHandler(this.radioButtonOnLine_CheckedChanged);
			// 
			// radioButtonCross
			// 
			resources.ApplyResources(this.radioButtonCross, "radioButtonCross");
			this.radioButtonCross.Name = "radioButtonCross";
			this.radioButtonCross.TabStop = true;
			this.radioButtonCross.UseVisualStyleBackColor = true;
			this.radioButtonCross.CheckedChanged += new System.EventHandler(this.radioButtonCross_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// flatButtonDn
			// 
			resources.ApplyResources(this.flatButtonDn, "flatButtonDn");
			this.flatButtonDn.ButtonImageKey = "HeightDn";
			this.flatButtonDn.FlatStyle = false;
			this.flatButtonDn.Name = "flatButtonDn";
			this.flatButtonDn.ShowImage = true;
			this.flatButtonDn.ButtonClick += new System.EventHandler(this.flatButtonDn_ButtonClick);
			// 
			// flatButtonUp
			// 
			resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
			this.flatButtonUp.ButtonImageKey = "HeightUp";
			this.flatButtonUp.FlatStyle = false;
			this.flatButtonUp.Name = "flatButtonUp";
			this.flatButtonUp.ShowImage = true;
			this.flatButtonUp.ButtonClick += new System.EventHandler(this.flatButtonUp_ButtonClick);
			// 
			// comboBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineLength, "comboBoxWithHeadlineLength");
			this.comboBoxWithHeadlineLength.Name = "comboBoxWithHeadlineLength";
			this.comboBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.comboBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineLength_TextChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlineLength);
			this.Controls.Add(this.flatButtonDn);
			this.Controls.Add(this.flatButtonUp);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.radioButtonCross);
			this.Controls.Add(this.radioButtonOnLine);
			this.Controls.Add(this.radioButtonEdge);
			this.Controls.Add(this.textBoxWithHeadlineUpDn);
			this.Controls.Add(this.checkBoxIsVerticalRoute);
			this.Name = "BranchDesignSymbolCreateHeightPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#region プロパティ

		public bool IsVerticalRoute
		{
			get
			{
				bool result = this.checkBoxIsVerticalRoute.Checked;

				return result;
			}
			set
			{
				this.checkBoxIsVerticalRoute.Checked = value;
			}
		}

		public double Length
		{
			get
			{
				double result = this.comboBoxWithHeadlineLength.ValueDouble;

				return result;
			}
			set
			{
				this.comboBoxWithHeadlineLength.ValueDouble = value;
			}
		}
		
		public bool VerticalUp
		{
			get
			{
				bool result = this.flatButtonUp.Checked;

				return result;
			}
			set
			{
				this.flatButtonUp.Checked = value;
				this.flatButtonDn.Checked = !value;
			}
		}
		
		public int VerticalPoint
		{
			get
			{
				int result;

				if (this.radioButtonEdge.Checked)
					result = 0;

				else if (this.radioButtonOnLine.Checked)
					result = 1;

				else
					result = 2;

				return result;
			}
			set
			{
				if (value == 0)
				{
					this.radioButtonEdge.Checked = true;
					this.radioButtonOnLine.Checked = false;
					this.radioButtonCross.Checked = false;
				}

				else if (value == 1)
				{
					this.radioButtonEdge.Checked = false;
					this.radioButtonOnLine.Checked = true;
					this.radioButtonCross.Checked = false;
				}

				else
				{
					this.radioButtonEdge.Checked = false;
					this.radioButtonOnLine.Checked = false;
					this.radioButtonCross.Checked = true;
				}
			}
		}

		public double UpDnHeight
		{
			get
			{
				double result = this.textBoxWithHeadlineUpDn.ValueDouble;

				return result;
			}
			set
			{
				this.textBoxWithHeadlineUpDn.ValueDouble = value;
			}
		}

		public double AddHeight
		{
			get
			{
				double result;

				if (this.VerticalUp)
					result = -this.UpDnHeight;

				else
					result = this.UpDnHeight;

				return result;
			}
		}
		#endregion

		#region イベント
		public event System.EventHandler PanelChanged;
		#endregion

		#region ICommandChildPanel

		public virtual void AcquireParameters()
		{
			string key;
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.IsVerticalRoute";
			this.IsVerticalRoute = Parameters.GetBoolean(key, false);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.Length";
			this.Length = Parameters.GetDouble(key, 5);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.VerticalUp";
			this.VerticalUp = Parameters.GetBoolean(key, true);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.UpDnHeight";
			this.UpDnHeight = Parameters.GetDouble(key, 500);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.VerticalPoint";
			this.VerticalPoint = Parameters.GetInt32(key, 0);

			this.SetEnabled();
		}

		public virtual void UpdateParameters()
		{
			string key;
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.IsVerticalRoute";
			Parameters.set_Boolean(key, this.IsVerticalRoute);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.Length";
			Parameters.set_Double(key, this.Length);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.VerticalUp";
			Parameters.set_Boolean(key, this.VerticalUp);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.UpDnHeight";
			Parameters.set_Double(key, this.UpDnHeight);
			
			key = "CmdPanel.Facility.BranchDesignSymbolCreateHeightPanel.VerticalPoint";
			Parameters.set_Int32(key, this.VerticalPoint);
		}
		#endregion

		private void SetEnabled()
		{
			this.flatButtonUp.Enabled = this.IsVerticalRoute;
			this.flatButtonDn.Enabled = this.IsVerticalRoute;
			this.textBoxWithHeadlineUpDn.Enabled = this.IsVerticalRoute;
			this.label1.Enabled = this.IsVerticalRoute;
			this.radioButtonEdge.Enabled = this.IsVerticalRoute;
			this.radioButtonOnLine.Enabled = this.IsVerticalRoute;
			this.radioButtonCross.Enabled = this.IsVerticalRoute;
			this.comboBoxWithHeadlineLength.Enabled = (this.IsVerticalRoute && this.VerticalPoint == 1) ? true : false;
		}

		
		#region event

		private void checkBoxIsVerticalRoute_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.ribbonPanel != null)
				this.ribbonPanel.IsVerticalRoute = this.IsVerticalRoute;

			this.SetEnabled();

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}

		private void comboBoxWithHeadlineLength_TextChanged(object sender, System.EventArgs e)
		{
			if (this.ribbonPanel != null)
				this.ribbonPanel.Length = this.Length;

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}

		private void textBoxWithHeadlineUpDn_TextChanged(object sender, System.EventArgs e)
		{
			if (this.ribbonPanel != null)
				this.ribbonPanel.UpDnHeight = this.UpDnHeight;

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}
		
		private void flatButtonUp_ButtonClick(object sender, System.EventArgs e)
		{
			this.VerticalUp = true;

			if (this.ribbonPanel != null)
				this.ribbonPanel.VerticalUp = this.VerticalUp;

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}

		private void flatButtonDn_ButtonClick(object sender, System.EventArgs e)
		{
			this.VerticalUp = false;

			if (this.ribbonPanel != null)
				this.ribbonPanel.VerticalUp = this.VerticalUp;

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}
		
		private void radioButtonEdge_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.ribbonPanel != null)
				this.ribbonPanel.VerticalPoint = this.VerticalPoint;

			this.SetEnabled();

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}

		private void radioButtonOnLine_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.ribbonPanel != null)
				this.ribbonPanel.VerticalPoint = this.VerticalPoint;

			this.SetEnabled();

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}

		private void radioButtonCross_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.ribbonPanel != null)
				this.ribbonPanel.VerticalPoint = this.VerticalPoint;

			this.SetEnabled();

			if (this.PanelChanged != null)
				this.PanelChanged(sender, e);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}

				finally
				{
					base.Dispose(disposing);
				}
			}

			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
