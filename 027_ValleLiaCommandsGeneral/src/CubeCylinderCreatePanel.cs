/*
 * Holds the input for a figure with four sizes: an upper radius entered as a radius or a diameter,
 * a lower height and width, and a depth. AcquireParameters and UpdateParameters read and write
 * these values under CubeCylinder keys, and CheckParameters rejects any of the four sizes below
 * 0.01. There is no method selector: ProcessType always reads 0 and discards assignments. When
 * focus leaves any box, the panel raises ParamChanged with the panel itself as sender.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities;

using ValleLia.Forms.Controls;
using ValleLia.Forms;

namespace ValleLia.Commands.General {
	public class CubeCylinderCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey {

		#region フィールド
		private TextBoxWithHeadline textBoxDepth;
		private TextBoxWithHeadline textBoxHBottom;
		private TextBoxWithHeadline textBoxWBottom;
		private RadiusTextBox upperRadiusTextBox;
		private GroupBox groupBox1;
		private Container components;
		/// <summary>
		/// Text of whichever decimal box last gained focus; each Enter handler overwrites it.
		/// </summary>
		private string textBak;
		/// <summary>
		/// Diameter shown by the radius box when it last gained focus, kept separately because that
		/// box is read through Diameter rather than Text.
		/// </summary>
		private double diameterBak;
		/// <summary>
		/// Placement reference value with no control behind it; it is only held, loaded and saved.
		/// </summary>
		private int arrBasePosition = 0;
		#endregion


		public CubeCylinderCreatePanel() {

			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "作図方法";
		}

		#region 必須コードフレームワークで生成されたコード

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CubeCylinderCreatePanel));
			this.textBoxWBottom = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHBottom = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.upperRadiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxWBottom
			// 
			resources.ApplyResources(this.textBoxWBottom, "textBoxWBottom");
			this.textBoxWBottom.Name = "textBoxWBottom";
			this.textBoxWBottom.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.textBoxWBottom.Leave += new System.EventHandler(this.textBoxWBottom_Leave);
			this.textBoxWBottom.Enter += new System.EventHandler(this.textBoxWBottom_Enter);
			// 
			// textBoxDepth
			// 
			resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.textBoxDepth.Leave += new System.EventHandler(this.textBoxDepth_Leave);
			this.textBoxDepth.Enter += new System.EventHandler(this.textBoxDepth_Enter);
			// 
			// textBoxHBottom
			// 
			resources.ApplyResources(this.textBoxHBottom, "textBoxHBottom");
			this.textBoxHBottom.Name = "textBoxHBottom";
			this.textBoxHBottom.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.textBoxHBottom.Leave += new System.EventHandler(this.textBoxHBottom_Leave);
			this.textBoxHBottom.Enter += new System.EventHandler(this.textBoxHBottom_Enter);
			// 
			// upperRadiusTextBox
			// 
			resources.ApplyResources(this.upperRadiusTextBox, "upperRadiusTextBox");
			this.upperRadiusTextBox.Name = "upperRadiusTextBox";
			this.upperRadiusTextBox.Radius = 100;
			this.upperRadiusTextBox.Leave += new System.EventHandler(this.upperRadiusTextBox_Leave);
			this.upperRadiusTextBox.Enter += new System.EventHandler(this.upperRadiusTextBox_Enter);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.upperRadiusTextBox);
			this.groupBox1.Controls.Add(this.textBoxHBottom);
			this.groupBox1.Controls.Add(this.textBoxDepth);
			this.groupBox1.Controls.Add(this.textBoxWBottom);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// CubeCylinderCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Name = "CubeCylinderCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		public virtual event EventHandler RadioChanged;
		protected virtual void raise_RadioChanged(object value0, EventArgs value1) {
			if (RadioChanged != null) RadioChanged(value0, value1);
		}
		public virtual event EventHandler ParamChanged;
		protected virtual void raise_ParamChanged(object value0, EventArgs value1) {
			if (ParamChanged != null) ParamChanged(value0, value1);
		}

		/// <summary>
		/// 作成方法
		/// </summary>
		public virtual int ProcessType {
			get {
				// Constant 0 for any caller, and the setter discards its value, so nothing about
				// the method is stored or persisted for this panel.
				return 0;
			}
			set {
			}
		}

		/// <summary>
		/// 配置基準点
		/// </summary>
		public virtual int ArrBasePosition {
			get {
				return this.arrBasePosition;
			}
			set {
				this.arrBasePosition = value;
			}
		}

		public bool IsDiameter {
			get {
				// The radius box itself keeps whether it works in diameter mode; the panel only
				// forwards the flag.
				return this.upperRadiusTextBox.IsDiameter;
			}
			set {
				this.upperRadiusTextBox.IsDiameter = value;
			}
		}

		public double RadiusOfUpper {
			get {
				// The Radius property is what gets persisted and validated, whatever IsDiameter is
				// set to.
				return this.upperRadiusTextBox.Radius;
			}
			set {
				this.upperRadiusTextBox.Radius = value;
			}
		}

		public double HeightOfLower {
			get {
				return this.textBoxHBottom.ValueDouble;
			}
			set {
				this.textBoxHBottom.ValueDouble = value;
			}
		}

		public double WidthOfLower {
			get {
				return this.textBoxWBottom.ValueDouble;
			}
			set {
				this.textBoxWBottom.ValueDouble = value;
			}
		}

		public double Depth {
			get {
				return this.textBoxDepth.ValueDouble;
			}
			set {
				this.textBoxDepth.ValueDouble = value;
			}
		}

		/// <summary>
		/// パラメータをレジストリから読み込む
		/// </summary>
		public virtual void AcquireParameters() {

			string param;

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.ArrBasePosition";
			ArrBasePosition = Parameters.GetInt32(param, 0);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.EllipseRadiusX";
			// The radius is stored under the EllipseRadiusX key, and UpdateParameters writes it
			// back under the same key.
			this.RadiusOfUpper = Parameters.GetDouble(param, 1000);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.Height";
			this.HeightOfLower = Parameters.GetDouble(param, 1000);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.Width";
			this.WidthOfLower = Parameters.GetDouble(param, 1000);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.Depth";
			this.Depth = Parameters.GetDouble(param, 1000);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.IsDiameter";
			// Unlike the sizes, this read passes no default, so the result for a missing key
			// depends on get_Boolean.
			this.upperRadiusTextBox.IsDiameter = Parameters.get_Boolean(param);
			
		}

		/// <summary>
		/// パラメータをレジストリに書き込む
		/// </summary>
		public virtual void UpdateParameters() {

			string param;

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.ArrBasePosition";
			Parameters.set_Int32(param, ArrBasePosition);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.EllipseRadiusX";
			Parameters.set_Double(param, this.RadiusOfUpper);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.Height";
			Parameters.set_Double(param, this.HeightOfLower);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.Width";
			Parameters.set_Double(param, this.WidthOfLower);

			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.Depth";
			Parameters.set_Double(param, this.Depth);


			param = "CmdPanel.General.Figure3DCreatePanel.CubeCylinder.IsDiameter";
			Parameters.set_Boolean(param, upperRadiusTextBox.IsDiameter);

		}

		public virtual bool CheckParameters(StringCollection errs) {
			// All four checks run before returning, so errs collects every failing message; a null
			// errs still yields false. The limit is below 0.01, so 0.005 fails and 0.01 passes.
			bool ret = true;

			if (0.01 > this.Depth) {
				ret = false;
				if (errs != null) {
					errs.Add("高さに0以下の数値は指定できません");
				}
			}
			if (0.01 > this.RadiusOfUpper) {
				ret = false;
				if (errs != null) {
					errs.Add("上面の直径、もしくは上面の半径に0以下の数値は指定できません");
				}
			}
			if (0.01 > this.HeightOfLower) {
				ret = false;
				if (errs != null) {
					errs.Add("下面の縦に0以下の数値は指定できません");
				}
			}
			if (0.01 > this.WidthOfLower) {
				ret = false;
				if (errs != null) {
					errs.Add("下面の横に0以下の数値は指定できません");
				}
			}
			return ret;
		}

		/// <summary>
		/// Enter KeyDown Event
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			// Boxes are registered as upper radius, lower height, lower width, then depth, each
			// with second argument 0.
			list.Add(this.upperRadiusTextBox, 0);
			list.Add(this.textBoxHBottom, 0);
			list.Add(this.textBoxWBottom, 0);
			list.Add(this.textBoxDepth, 0);
		}

		#region コントロールイベント
		/// <remarks>変更前の値を保持する</remarks>
		private void upperRadiusTextBox_Enter(object sender, EventArgs e) {
			diameterBak = this.upperRadiusTextBox.Diameter;
		}

		private void upperRadiusTextBox_Leave(object sender, EventArgs e) {
			// Every Leave handler passes the panel rather than the box as sender, so a
			// ParamChanged handler cannot tell from the sender which size changed.
			this.raise_ParamChanged(this, e);
		}

		/// <remarks>変更前の値を保持する</remarks>
		private void textBoxHBottom_Enter(object sender, EventArgs e) {
			this.textBak = this.textBoxHBottom.Text;
		}

		private void textBoxHBottom_Leave(object sender, EventArgs e) {
			this.raise_ParamChanged(this, e);
		}

		/// <remarks>変更前の値を保持する</remarks>
		private void textBoxWBottom_Enter(object sender, EventArgs e) {
			this.textBak = this.textBoxWBottom.Text;
		}

		private void textBoxWBottom_Leave(object sender, EventArgs e) {
			this.raise_ParamChanged(this, e);
		}

		/// <remarks>変更前の値を保持する</remarks>
		private void textBoxDepth_Enter(object sender, EventArgs e) {
			this.textBak = this.textBoxDepth.Text;
		}

		private void textBoxDepth_Leave(object sender, EventArgs e) {
			this.raise_ParamChanged(this, e);
		}
		#endregion

		#region COMPONENT DESIGNER
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					// The finally block ensures base.Dispose runs even if disposing components
					// throws.
					if (this.components != null) {
						this.components.Dispose();
					}
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else {
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
