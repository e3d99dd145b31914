/*
 * Provides the input panel for creating a half cylinder, with a two-mode combo box (indices 0 and
 * 1), a radius-or-diameter box and a depth box. Choosing a mode enables the radius box only for
 * mode 1 and raises both RadioChanged and ParamChanged, while leaving either text box raises
 * ParamChanged. Mode and base position use "CylinderHalf" parameter keys, but radius, depth and
 * the diameter flag use the same "Cylinder" keys as CylinderCreatePanel, so changing them here
 * changes what that panel loads next. CheckParameters validates the values for the selected mode.
 */
#region Imports

using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Primitives;
using System.Collections.Specialized;
#endregion

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 半円柱生成コマンドのパネルです。
	/// </summary>
	public class CylinderHalfCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		#region Fields
		//********************************************************************************
		// Fields
		//--------------------------------------------------------------------------------
		//********************************************************************************
		private TextBoxWithHeadline textBoxDepth;
		/// <summary>
		/// The designer gives it two entries, so valid modes are 0 and 1, and Selected starts at 1.
		/// </summary>
		private FlatComboBox radioTypeComboBox;
		private RadiusTextBox radiusTextBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		private string textBak = "";
		private double diameterBak = 0.0;

		/// <summary>
		/// Saved and restored with the parameters, but no control shows it.
		/// </summary>
		int arrBasePosition = 0;
		#endregion

		#region Ctor/Dtor
		//********************************************************************************
		// Ctor/Dtor
		//--------------------------------------------------------------------------------
		//********************************************************************************
		public CylinderHalfCreatePanel() : base()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			
			Text = "作図方法";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Designer generated code
		#region InitializeComponent
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderHalfCreatePanel));
			this.textBoxDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxDepth
			// 
			resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxDepth.Leave += new System.EventHandler(this.textBoxDepth_Leave);
			this.textBoxDepth.Enter += new System.EventHandler(this.textBoxDepth_Enter);
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "CylinderHalfCenterToPoint",
        "CylinderHalfCenter"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 1;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
			// 
			// radiusTextBox
			// 
			resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
			this.radiusTextBox.Name = "radiusTextBox";
			this.radiusTextBox.Radius = 100;
			this.radiusTextBox.Leave += new System.EventHandler(this.radiusTextBox_Leave);
			this.radiusTextBox.Enter += new System.EventHandler(this.radiusTextBox_Enter);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioTypeComboBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.radiusTextBox);
			this.groupBox2.Controls.Add(this.textBoxDepth);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// CylinderHalfCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "CylinderHalfCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Events
		public virtual event EventHandler RadioChanged;

		protected virtual void OnRadioChanged(System.Object sender, EventArgs e)
		{
			EventHandler handler = RadioChanged;
			if (null != handler) handler(sender, e);
		}

		public virtual event EventHandler ParamChanged;

		protected virtual void OnParamChanged(System.Object sender, EventArgs e)
		{
			EventHandler handler = ParamChanged;
			if (null != handler) handler(sender, e);
		}
		#endregion

		#region Properties
		//********************************************************************************
		// Properties
		//--------------------------------------------------------------------------------
		//********************************************************************************
		public virtual int ProcessType
		{
			get {return this.RadioType;}
			set
			{
				this.RadioType = value;
			}
		}

		public virtual int ArrBasePosition
		{
			get {return this.arrBasePosition;}
			set{arrBasePosition = value;}
		}

		public int RadioType
		{
			get {return radioTypeComboBox.Selected;}
			set {radioTypeComboBox.Selected = value;}
		}

		public double Radius
		{
			get {return radiusTextBox.Radius;}
			set {radiusTextBox.Radius = value;}
		}

		public double Depth
		{
			get{return textBoxDepth.ValueDouble;}
			// The setter writes value.ToString() into the text, while the getter reads
			// ValueDouble, so a round trip goes through the control's text parsing.
			set{textBoxDepth.Text = value.ToString();}
		}

		#endregion

		#region Methods
		//********************************************************************************
		// Methods
		//--------------------------------------------------------------------------------
		//********************************************************************************
		
		#region ParameterAcquisition
		public virtual void AcquireParameters()
		{
			string key;

			key = "CmdPanel.General.Figure3DCreatePanel.CylinderHalf.ArrBasePosition";
			this.ArrBasePosition = ValleLia.Application.Parameters.GetInt32(key, 0);

			key = "CmdPanel.General.Figure3DCreatePanel.CylinderHalf.ProcessType";
			this.ProcessType = ValleLia.Application.Parameters.GetInt32(key, 0);

			// This key and the next two are shared with CylinderCreatePanel, and the depth here is
			// the value that panel calls Height.
			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.EllipseRadiusX";
			this.Radius = ValleLia.Application.Parameters.GetDouble(key, 1000);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.Depth";
			this.Depth = ValleLia.Application.Parameters.GetDouble(key, 1000);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.IsDiameter";
			// Read with get_Boolean and no second argument, whereas the full cylinder panel uses
			// GetBoolean with true for the same key.
			this.radiusTextBox.IsDiameter = ValleLia.Application.Parameters.get_Boolean(key);
		}
		#endregion

		#region ParameterUpdate
		public virtual void UpdateParameters()
		{
			string key = "CmdPanel.General.Figure3DCreatePanel.CylinderHalf.ArrBasePosition";
			// Writes back the same keys AcquireParameters reads, including the shared "Cylinder"
			// ones.
			ValleLia.Application.Parameters.set_Int32(key, this.ArrBasePosition);

			key = "CmdPanel.General.Figure3DCreatePanel.CylinderHalf.ProcessType";
			ValleLia.Application.Parameters.set_Int32(key, this.ProcessType);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.EllipseRadiusX";
			ValleLia.Application.Parameters.set_Double(key, (double)this.Radius);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.Depth";
			ValleLia.Application.Parameters.set_Double(key, (double)Depth);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.IsDiameter";
			ValleLia.Application.Parameters.set_Boolean(key, (bool)radiusTextBox.IsDiameter);
		}
		#endregion

		#region ParameterCheck
		//※	概　要	＝	パラメータとしてあり得ない値が代入されていないかするかチェックする。。
		//※	戻り値	：	true=チェックOK、false=チェック　NG、
		//※	引　数	：	errs=エラーメッセージの追加先（null 可）
		public virtual bool CheckParameters(StringCollection errs)
		{
			// Failures accumulate: result only turns false and messages are appended, so one call
			// can report both errors when errs is non-null.
			bool result = true;
			// Radius is validated only in mode 1, where its box is enabled, so in mode 0 a radius
			// of 0 still passes.
			if(this.ProcessType == 1)
			{
				if(this.Radius < (double)0.01)
				{
					result = false;
					if (errs != null) errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}

			// Depth is validated in both modes: for example, 0.005 fails and 0.01 passes.
			if(this.Depth < (double)0.01)
			{
				result = false;
				if (errs != null) errs.Add("高さに0以下の数値は指定できません");
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Adds radius and then depth, both with group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(radiusTextBox, 0);
			list.Add(textBoxDepth, 0);
		}

		#endregion

		#region Commands
		//********************************************************************************
		// Commands
		//--------------------------------------------------------------------------------
		//********************************************************************************
		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// The radius box is disabled first and re-enabled only for mode 1, so any other index
			// leaves it off.
			radiusTextBox.Enabled = false;
			if (radioTypeComboBox.Selected == 1) 
			{
				radiusTextBox.Enabled = true;
			}
			// Unlike the full cylinder panel, a mode change here also raises ParamChanged, and
			// both events get the panel as sender.
			OnRadioChanged( this, e);
			OnParamChanged( this, e);
		}
		private void radiusTextBox_Enter(object sender, System.EventArgs e)
		{
			this.diameterBak = radiusTextBox.Diameter;
		}

		private void radiusTextBox_Leave(object sender, System.EventArgs e)
		{
			// The sender is the radius box, so a ParamChanged listener can tell which input
			// changed.
			OnParamChanged( radiusTextBox, e);
		}

		private void textBoxDepth_Enter(object sender, System.EventArgs e)
		{
			this.textBak = textBoxDepth.Text;
		}

		private void textBoxDepth_Leave(object sender, System.EventArgs e)
		{
			OnParamChanged( textBoxDepth, e);
		}

		#endregion
	}

}
