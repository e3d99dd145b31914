/*
 * Provides the option panel for cube creation: a method selector with four image-labelled choices
 * and three decimal boxes for height, width and depth. AcquireParameters loads the selection and
 * sizes from stored parameters, CheckParameters rejects sizes below 0.01, and UpdateParameters
 * writes them back under the same keys. Height and width are editable, and validated, only when
 * the selected method index is 2; depth is always editable and always validated. When focus leaves
 * a size box, the panel raises ParamChanged with that box as sender, and changing the method
 * raises RadioChanged.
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
	public class CubeCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey {

		#region フィールド
		private FlatComboBox radioTypeComboBox;
		private GroupBox groupBox2;
		private TextBoxWithHeadline textBoxWithHeadlineDepth;
		private TextBoxWithHeadline textBoxWithHeadlineWidth;
		private TextBoxWithHeadline textBoxWithHeadlineHeight;
		private GroupBox groupBox1;
		private Container components;
		/// <summary>
		/// Text of whichever size box last gained focus; each Enter handler overwrites it, so it
		/// reflects only the most recent box.
		/// </summary>
		private string textBak;
		/// <summary>
		/// Placement reference value with no control behind it; it is only held, loaded and saved.
		/// </summary>
		private int arrBasePosition = 0;
		#endregion

		public CubeCreatePanel() {

			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);


			this.Text = "作図方法";

			// The four image keys follow the same order as the designer's ItemImageKeyArray, so
			// index 2, the designer default, maps to "CubeCenter" in both.
			radioTypeComboBox.ImageList = SmallImages.CreateImageList( 16, 16, new string[] { "OnTwoPoints", "CubeCenterToPoint", "CubeCenter", "RectangleFourPoints" } ) ;
		}

		#region 必須コードフレームワークで生成されたコード

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CubeCreatePanel));
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxWithHeadlineDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "OnTwoPoints",
        "CubeCenterToPoint",
        "CubeCenter",
        "RectangleFourPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 2;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineDepth);
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineWidth);
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineHeight);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxWithHeadlineDepth
			// 
			resources.ApplyResources(this.textBoxWithHeadlineDepth, "textBoxWithHeadlineDepth");
			this.textBoxWithHeadlineDepth.Name = "textBoxWithHeadlineDepth";
			this.textBoxWithHeadlineDepth.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.textBoxWithHeadlineDepth.Leave += new System.EventHandler(this.textBoxWithHeadlineDepth_Leave);
			this.textBoxWithHeadlineDepth.Enter += new System.EventHandler(this.textBoxWithHeadlineDepth_Enter);
			// 
			// textBoxWithHeadlineWidth
			// 
			resources.ApplyResources(this.textBoxWithHeadlineWidth, "textBoxWithHeadlineWidth");
			this.textBoxWithHeadlineWidth.Name = "textBoxWithHeadlineWidth";
			this.textBoxWithHeadlineWidth.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.textBoxWithHeadlineWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineWidth_Leave);
			this.textBoxWithHeadlineWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineWidth_Enter);
			// 
			// textBoxWithHeadlineHeight
			// 
			resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
			this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
			this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
			this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioTypeComboBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// CubeCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Name = "CubeCreatePanel";
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		public virtual event EventHandler RadioChanged;
		protected virtual void raise_RadioChanged(object value0, EventArgs value1) {
			// The null check skips raising the event when no handler is attached, which would
			// otherwise throw.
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
				// Reads straight from the combo box, so the value always matches what is shown;
				// index 2 is the only one the panel treats specially.
				return radioTypeComboBox.Selected;
			}
			set {
				radioTypeComboBox.Selected = value;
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

		/// <summary>
		/// 高さ
		/// </summary>
		public double Height {
			get {
				return this.textBoxWithHeadlineHeight.ValueDouble;
			}
			set {
                this.textBoxWithHeadlineHeight.ValueDouble = value;
			}
		}

		/// <summary>
		/// 幅
		/// </summary>
		public double Width {
			get {
				return this.textBoxWithHeadlineWidth.ValueDouble;
			}
			set {
				this.textBoxWithHeadlineWidth.ValueDouble = value;
			}
		}

		/// <summary>
		/// 奥行き
		/// </summary>
		public double Depth {
			get {
				return this.textBoxWithHeadlineDepth.ValueDouble;
			}
			set {
				this.textBoxWithHeadlineDepth.ValueDouble = value;
			}
		}

		/// <summary>
		/// パラメータをレジストリから読み込む
		/// </summary>
		public virtual void AcquireParameters() {

			string param;

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.ProcessType";
			// The stored value defaults to 0 when absent, which overrides the designer default of
			// 2.
			this.ProcessType = Parameters.GetInt32(param, 0);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.ArrBasePosition";
			this.ArrBasePosition = Parameters.GetInt32(param, 0);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.Height";
			// Each size defaults to 1000 when no stored value exists.
			this.Height = Parameters.GetDouble(param, 1000);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.Width";
			this.Width = Parameters.GetDouble(param, 1000);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.Depth";
			this.Depth = Parameters.GetDouble(param, 1000);

			// The enabled state is set here as well as in RadioTypeComboBox_SelectedChanged, so it
			// matches the loaded method even if assigning Selected raises no change event.
			this.textBoxWithHeadlineHeight.Enabled = (this.ProcessType == 2);
			this.textBoxWithHeadlineWidth.Enabled = (this.ProcessType == 2);
			this.textBoxWithHeadlineDepth.Enabled = true;
		}

		/// <summary>
		/// パラメータをレジストリに書き込む
		/// </summary>
		public virtual void UpdateParameters() {

			string param;

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.ProcessType";
			Parameters.set_Int32(param, this.ProcessType);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.ArrBasePosition";
			Parameters.set_Int32(param, this.ArrBasePosition);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.Height";
			Parameters.set_Double(param, this.Height);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.Width";
			Parameters.set_Double(param, this.Width);

			param = "CmdPanel.General.Figure3DCreatePanel.Cube.Depth";
			Parameters.set_Double(param, this.Depth);

		}

		public virtual bool CheckParameters(StringCollection errs) {
			// Every failing check is collected before returning, so errs can receive several
			// messages at once; a null errs still yields false.
			bool ret = true;

			if (this.ProcessType == 2) {
				// The limit is strictly below 0.01: a width of 0.005 fails, while 0.01 passes.
				if (0.01 > this.Width) {
					ret = false;
					if (errs != null) {
						errs.Add("横に0以下の数値は指定できません");
					}
				}
				if (0.01 > this.Height) {
					ret = false;
					if (errs != null) {
						errs.Add("縦に0以下の数値は指定できません");
					}
				}
			}
			// Depth is checked whatever the method, matching its always-enabled box.
			if (0.01 > this.Depth) {
				ret = false;
				if (errs != null) {
					errs.Add("高さに0以下の数値は指定できません");
				}
			}
			return ret;
		}


		/// <summary>
		/// Enter KeyDown Event
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			// Boxes are registered in the order height, width, depth, all with the same second
			// argument 0.
			list.Add(this.textBoxWithHeadlineHeight, 0);
			list.Add(this.textBoxWithHeadlineWidth, 0);
			list.Add(this.textBoxWithHeadlineDepth, 0);
		}
		#region コントロールイベント

		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e) {
			this.textBoxWithHeadlineHeight.Enabled = (this.radioTypeComboBox.Selected == 2);
			this.textBoxWithHeadlineWidth.Enabled = (this.radioTypeComboBox.Selected == 2);
			this.textBoxWithHeadlineDepth.Enabled = true;
			// RadioChanged is raised after the enabled states are updated, so handlers see the new
			// state.
			this.raise_RadioChanged(this, e);
		}

		/// <remarks>変更前の値を保持する</remarks>
		private void textBoxWithHeadlineHeight_Enter(object sender, EventArgs e) {
			this.textBak = this.textBoxWithHeadlineHeight.Text;
		}

		private void textBoxWithHeadlineHeight_Leave(object sender, EventArgs e) {
			// Unlike the method change, the sender passed on is the text box itself, which lets a
			// ParamChanged handler tell which size changed.
			this.raise_ParamChanged(this.textBoxWithHeadlineHeight, e);
		}

		/// <remarks>変更前の値を保持する</remarks>
		private void textBoxWithHeadlineWidth_Enter(object sender, EventArgs e) {
			this.textBak = this.textBoxWithHeadlineWidth.Text;
		}

		private void textBoxWithHeadlineWidth_Leave(object sender, EventArgs e) {
			this.raise_ParamChanged(this.textBoxWithHeadlineWidth, e);
		}

		/// <remarks>変更前の値を保持する</remarks>
		private void textBoxWithHeadlineDepth_Enter(object sender, EventArgs e) {
			this.textBak = this.textBoxWithHeadlineDepth.Text;
		}

		private void textBoxWithHeadlineDepth_Leave(object sender, EventArgs e) {
			this.raise_ParamChanged(this.textBoxWithHeadlineDepth, e);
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
