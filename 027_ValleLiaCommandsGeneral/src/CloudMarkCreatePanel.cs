/*
 * Holds the settings for drawing a cloud mark and saves them under keys that start with ParamKey.
 * The public properties read and write the controls directly. A copy of the panel on a context
 * form is linked to the command's panel by InitContextPanel, and after that every edit on the copy
 * is passed to the command's panel. Only an unlinked panel raises RadioChanged.
 */
using static ValleLia.Application;
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 雲マーク作成の作図方法パネル。作図方法(0:長方形、1:連続線、2:多角形)、円弧の大きさ、
	/// 連続線の幅、円弧の向きの反転を選ぶ。
	/// </summary>
	public class CloudMarkCreatePanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Each saved key is this prefix plus the property name, e.g.
		/// CmdPanel.General.CloudMarkCreatePanel.MarkSize.
		/// </summary>
		private const string ParamKey = "CmdPanel.General.CloudMarkCreatePanel.";

		private FlatComboBox radioTypeComboBox;
		private Label labelMarkSize;
		private ValueBox valueBoxMarkSize;
		private Label labelBreadth;
		private ValueBox valueBoxBreadth;
		private CheckBox checkBoxReverse;
		/// <summary>
		/// Null on the command's own panel; InitContextPanel sets it on the context-form copy.
		/// </summary>
		private CloudMarkCreatePanel contextRibbon;

		public event EventHandler RadioChanged;

		public CloudMarkCreatePanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "作図方法";
		}

		private void InitializeComponent()
		{
			this.radioTypeComboBox = new FlatComboBox();
			this.labelMarkSize = new Label();
			this.valueBoxMarkSize = new ValueBox();
			this.labelBreadth = new Label();
			this.valueBoxBreadth = new ValueBox();
			this.checkBoxReverse = new CheckBox();
			this.SuspendLayout();
			this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] { "CloudMarkRectangle", "CloudMarkLine", "CloudMarkPolygon" };
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Location = new System.Drawing.Point(3, 3);
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new EventHandler(this.RadioTypeComboBox_SelectedChanged);
			this.labelMarkSize.AutoSize = true;
			this.labelMarkSize.Location = new System.Drawing.Point(3, 32);
			this.labelMarkSize.Text = "円弧の大きさ";
			this.valueBoxMarkSize.Location = new System.Drawing.Point(90, 29);
			this.valueBoxMarkSize.Name = "valueBoxMarkSize";
			this.valueBoxMarkSize.Size = new System.Drawing.Size(60, 20);
			this.valueBoxMarkSize.ValueChanged += new EventHandler(this.Value_Changed);
			this.labelBreadth.AutoSize = true;
			this.labelBreadth.Location = new System.Drawing.Point(3, 58);
			this.labelBreadth.Text = "幅";
			this.valueBoxBreadth.Location = new System.Drawing.Point(90, 55);
			this.valueBoxBreadth.Name = "valueBoxBreadth";
			this.valueBoxBreadth.Size = new System.Drawing.Size(60, 20);
			this.valueBoxBreadth.ValueChanged += new EventHandler(this.Value_Changed);
			this.checkBoxReverse.AutoSize = true;
			this.checkBoxReverse.Location = new System.Drawing.Point(3, 81);
			this.checkBoxReverse.Name = "checkBoxReverse";
			this.checkBoxReverse.Text = "反転";
			this.checkBoxReverse.CheckedChanged += new EventHandler(this.Value_Changed);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.labelMarkSize);
			this.Controls.Add(this.valueBoxMarkSize);
			this.Controls.Add(this.labelBreadth);
			this.Controls.Add(this.valueBoxBreadth);
			this.Controls.Add(this.checkBoxReverse);
			this.Name = "CloudMarkCreatePanel";
			this.Size = new System.Drawing.Size(160, 106);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 作図方法。0:長方形の対角2点、1:同じ幅の連続線、2:多角形の頂点
		/// </summary>
		public int RadioType
		{
			get { return this.radioTypeComboBox.Selected; }
			set { this.radioTypeComboBox.Selected = value; }
		}

		/// <summary>
		/// 雲の円弧の大きさ
		/// </summary>
		public double MarkSize
		{
			get { return this.valueBoxMarkSize.ValueDouble; }
			set { this.valueBoxMarkSize.ValueDouble = value; }
		}

		/// <summary>
		/// 連続線で描くときの雲の幅
		/// </summary>
		public double Breadth
		{
			get { return this.valueBoxBreadth.ValueDouble; }
			set { this.valueBoxBreadth.ValueDouble = value; }
		}

		/// <summary>
		/// 円弧を外向きと逆に並べるか
		/// </summary>
		public bool IsReversed
		{
			get { return this.checkBoxReverse.Checked; }
			set { this.checkBoxReverse.Checked = value; }
		}

		/// <summary>
		/// Loads the four saved values, then sets the breadth box's enabled state, which depends on
		/// RadioType already being set.
		/// </summary>
		public virtual void AcquireParameters()
		{
			this.RadioType = Parameters.GetInt32(ParamKey + "RadioType", 0);
			this.MarkSize = Parameters.GetDouble(ParamKey + "MarkSize", 5);
			this.Breadth = Parameters.GetDouble(ParamKey + "Breadth", 10);
			this.IsReversed = Parameters.GetBoolean(ParamKey + "IsReversed", false);
			this.SetControlEnabled();
		}

		public virtual void UpdateParameters()
		{
			Parameters.set_Int32(ParamKey + "RadioType", this.RadioType);
			Parameters.set_Double(ParamKey + "MarkSize", this.MarkSize);
			Parameters.set_Double(ParamKey + "Breadth", this.Breadth);
			Parameters.set_Boolean(ParamKey + "IsReversed", this.IsReversed);
		}

		/// <summary>
		/// コンテキストフォーム上のパネルを、コマンドのパネルの値で始め、変更をそちらへ返す。
		/// </summary>
		public void InitContextPanel(CloudMarkCreatePanel control)
		{
			this.RadioType = control.RadioType;
			this.MarkSize = control.MarkSize;
			this.Breadth = control.Breadth;
			this.IsReversed = control.IsReversed;
			// The link is stored after the values are copied, so change handlers raised by these
			// assignments find no link and write nothing back.
			this.contextRibbon = control;
			this.SetControlEnabled();
		}

		/// <summary>
		/// 幅は連続線のときだけ使う。
		/// </summary>
		private void SetControlEnabled()
		{
			// For example, RadioType 1 enables the breadth box, while 0 or 2 disables it.
			this.valueBoxBreadth.Enabled = this.RadioType == 1;
		}

		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			this.SetControlEnabled();
			// A linked copy passes the new type to the command's panel instead of raising
			// RadioChanged itself.
			if (this.contextRibbon != null)
			{
				this.contextRibbon.RadioType = this.RadioType;
			}
			else
			{
				this.RadioChanged?.Invoke(this, e);
			}
		}

		private void Value_Changed(object sender, EventArgs e)
		{
			// Copies all three values whichever control changed; an unlinked panel does nothing
			// here.
			if (this.contextRibbon != null)
			{
				this.contextRibbon.MarkSize = this.MarkSize;
				this.contextRibbon.Breadth = this.Breadth;
				this.contextRibbon.IsReversed = this.IsReversed;
			}
		}
	}
}
