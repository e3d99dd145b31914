/*
 * Provides the input panel for creating a cylinder: a combo box picks one of five drawing modes
 * (indices 0 to 4), and two text boxes hold the radius or diameter and the height. Changing the
 * mode enables only the inputs that mode uses and raises RadioChanged, while leaving either text
 * box raises ParamChanged with that box as sender. AcquireParameters loads mode, base position,
 * radius, height and the diameter flag from the application's Parameters store, UpdateParameters
 * writes the same keys back, and CheckParameters validates the current values against the selected
 * mode.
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
	/// 円柱生成コマンドのパネルです。
	/// </summary>
	public class CylinderCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		#region Fields
		//********************************************************************************
		// Fields
		//--------------------------------------------------------------------------------
		//********************************************************************************
		private TextBoxWithHeadline heightTextBox;
		/// <summary>
		/// Its Selected index is the drawing mode exposed as RadioType and ProcessType, and the
		/// designer starts it at 1.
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
		/// Base position is saved and restored through the parameter keys, but no control shows it,
		/// so it changes only through ArrBasePosition.
		/// </summary>
		int arrBasePosition = 0;
		#endregion

		#region Ctor/Dtor
		//********************************************************************************
		// Ctor/Dtor
		//--------------------------------------------------------------------------------
		//********************************************************************************
		public CylinderCreatePanel() : base()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			
			Text = "作図方法";
			// The five image keys are in the same order as ItemImageKeyArray, so image n belongs
			// to mode n, and adding a mode means extending both lists together.
			radioTypeComboBox.ImageList = SmallImages.CreateImageList(16, 16, 
				new string[] {"CircleCenterToPoint", "CircleCenter", "CirclePointToPoint", "CylinderUpDownCenter", "CylinderUpDownCenterToPoint"});
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Child components are released only when disposing is true, while the base call runs
			// in both cases.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderCreatePanel));
			this.heightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// heightTextBox
			// 
			resources.ApplyResources(this.heightTextBox, "heightTextBox");
			this.heightTextBox.Name = "heightTextBox";
			this.heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.heightTextBox.Leave += new System.EventHandler(this.heightTextBox_Leave);
			this.heightTextBox.Enter += new System.EventHandler(this.heightTextBox_Enter);
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "CircleCenterToPoint",
        "CircleCenter",
        "CirclePointToPoint",
        "CylinderUpDownCenter",
        "CylinderUpDownCenterToPoint"};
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
			this.groupBox2.Controls.Add(this.heightTextBox);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// CylinderCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "CylinderCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Events
		public virtual event EventHandler RadioChanged;

		/// <summary>
		/// Copies the delegate to a local before the null test, so the test and the call see the
		/// same subscriber list.
		/// </summary>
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
			// ProcessType is another name for RadioType, so stored mode numbers are combo box
			// indices 0 to 4.
			get {return this.RadioType;}
			set
			{
				this.RadioType = value;
			}
		}

		public virtual int ArrBasePosition
		{
			get {return this.arrBasePosition;}
			set
			{
				arrBasePosition = value;
			}
		}

		public int RadioType
		{
			get {return radioTypeComboBox.Selected;}
			set {radioTypeComboBox.Selected = value;}
		}

		public bool IsDiameter
		{
			get{return radiusTextBox.IsDiameter;}
			set{radiusTextBox.IsDiameter = value;}
		}

		public double Radius
		{
			// Read straight from the control, so the value is whatever the box holds when the
			// property is read.
			get {return radiusTextBox.Radius;}
			set {radiusTextBox.Radius = value;}
		}
		public double Height
		{
			get{return heightTextBox.ValueDouble;}
			set{heightTextBox.ValueDouble = value;}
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

			// Each read passes a second argument: 0 for base position and mode, 1000 for radius
			// and height, and true for the diameter flag.
			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.ArrBasePosition";
			this.ArrBasePosition = ValleLia.Application.Parameters.GetInt32(key, 0);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.ProcessType";
			// Setting ProcessType sets the combo box's Selected index, so a stored number goes
			// straight to the control.
			this.ProcessType = ValleLia.Application.Parameters.GetInt32(key, 0);

			// The radius is stored under the EllipseRadiusX key, which CylinderHalfCreatePanel
			// also reads and writes, so both panels share one radius.
			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.EllipseRadiusX";
			this.Radius = ValleLia.Application.Parameters.GetDouble(key, 1000);

			// Height is stored under the Depth key, which is also shared with the half-cylinder
			// panel.
			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.Depth";
			this.Height = ValleLia.Application.Parameters.GetDouble(key, 1000);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.IsDiameter";
			this.radiusTextBox.IsDiameter = ValleLia.Application.Parameters.GetBoolean(key, true);
		}
		#endregion

		#region ParameterUpdate
		public virtual void UpdateParameters()
		{
			string key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.ArrBasePosition";
			// Writes the same five keys AcquireParameters reads, so saving and then loading
			// restores the panel, base position included.
			ValleLia.Application.Parameters.set_Int32(key, ArrBasePosition);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.ProcessType";
			ValleLia.Application.Parameters.set_Int32(key, ProcessType);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.EllipseRadiusX";
			ValleLia.Application.Parameters.set_Double(key, (double)Radius);

			key = "CmdPanel.General.Figure3DCreatePanel.Cylinder.Depth";
			ValleLia.Application.Parameters.set_Double(key, (double)Height);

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
			// Each failed rule sets result to false and, when errs is non-null, adds one message;
			// checking does not stop at the first failure, so one call can collect both messages.
			bool result = true;

			// Radius is checked only in modes 1 and 3, the modes in which the radius box is
			// enabled. For example, mode 1 with radius 0.005 fails, while mode 0 with the same
			// radius passes this rule.
			if((this.ProcessType == 1)||(this.ProcessType == 3))
			{
				if(this.Radius < (double)0.01)
				{
					result = false;
					if (errs != null) errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}

			// Height is checked in every mode except 3. Mode 0 with height 0 fails, mode 3 with
			// height 0 passes, and because the limit is 0.01, a height of exactly 0.01 is
			// accepted.
			if(this.ProcessType != 3)
			{
				if(this.Height < (double)0.01)
				{
					result = false;
					if (errs != null) errs.Add("高さに0以下の数値は指定できません");
				}
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Adds radius and then height, both with group 0, to the list used for moving focus with
		/// the Enter key.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(radiusTextBox, 0);
			list.Add(heightTextBox, 0);
		}

		#endregion

		#region Commands
		//********************************************************************************
		// Commands
		//--------------------------------------------------------------------------------
		//********************************************************************************
		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// Both boxes are reset before the mode tests, so radius ends up on only for modes 1
			// and 3 and height off only for modes 3 and 4. Mode 3 gives radius on and height off;
			// mode 0 gives radius off and height on.
			radiusTextBox.Enabled = false;
			if (radioTypeComboBox.Selected == 1 || radioTypeComboBox.Selected == 3) 
			{
				radiusTextBox.Enabled = true;
			}
			heightTextBox.Enabled = true;
			if (radioTypeComboBox.Selected == 3 || radioTypeComboBox.Selected == 4) 		
			{
				heightTextBox.Enabled = false;
			}
			// Listeners receive the panel as sender, not the combo box.
			OnRadioChanged( this, e);
		}
		private void radiusTextBox_Enter(object sender, System.EventArgs e)
		{
			this.diameterBak = radiusTextBox.Diameter;
		}

		private void radiusTextBox_Leave(object sender, System.EventArgs e)
		{
			// Raised when focus leaves the box rather than on each keystroke, with the text box
			// itself as sender.
			OnParamChanged( radiusTextBox, e);
		}

		private void heightTextBox_Enter(object sender, System.EventArgs e)
		{
			this.textBak = heightTextBox.Text;
		}

		private void heightTextBox_Leave(object sender, System.EventArgs e)
		{
			OnParamChanged( heightTextBox, e);
		}

		#endregion
	}
}
