/*
 * A WinForms user control that edits the parameters for creating an elliptic cylinder: a
 * drawing-method selector, the horizontal and vertical radii, a slope angle and a height.
 * AcquireParameters loads these from the application's parameter store into the controls, and
 * UpdateParameters writes them back under the same keys. CheckParameters validates them before
 * use. The method selector turns the radius and angle inputs on or off and raises RadioChanged.
 * Leaving any value box raises ParamChanged so a host command can react to edits.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	public class EllipticCylinderCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel,  IMoveFocusByEnterKey
	{
		private FlatComboBox radioTypeComboBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private TextBoxWithHeadline textBoxWithHeadline1;
		private TextBoxWithHeadline textBoxWithHeadline2;
		private ComboBoxWithHeadline comboBoxAngle;
		private ValleLia.Forms.Controls.TextBoxWithHeadline heightTextBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private static int radioTypeBackup = 0;
		private int arrBasePosition = 0;
		public virtual event EventHandler RadioChanged;

		/// <summary>
		/// Raises RadioChanged only when a handler is attached, passing the given sender through
		/// unchanged.
		/// </summary>
		protected virtual void OnRadioChanged(System.Object sender, EventArgs e)
		{
			if (this.RadioChanged != null)
				this.RadioChanged(sender, e);
		}

		public virtual event EventHandler ParamChanged;

		/// <summary>
		/// Raises ParamChanged only when a handler is attached; the Leave handlers pass the edited
		/// control as sender, not this panel.
		/// </summary>
		protected virtual void OnParamChanged(System.Object sender, EventArgs e)
		{
			if (ParamChanged != null)
				ParamChanged(sender, e);
		}

		private string textBak;

		public EllipticCylinderCreatePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			Text = "作図方法";

			ValueList list;
			//コンボボックスの項目

			string key = "Angle";
			// The "Angle" list may be absent, in which case the angle combo keeps no preset items
			// and only accepts typed values.
			list = Application.ValueLists[key];
			if (list != null)
			{
				this.comboBoxAngle.Items.AddRange(list.GetValueArray());
			}

			// The four image keys mirror ItemImageKeyArray set in InitializeComponent, so their
			// order must stay aligned with the selector's item indices.
			this.radioTypeComboBox.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, new string[] { "EllipseCenterToPoint", "EllipseCenter", "OnTwoPoints", "OnTwoPoints" });
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EllipticCylinderCreatePanel));
            this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.heightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxWithHeadline1
            // 
            resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
            this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
            this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadline1.Leave += new System.EventHandler(this.textBoxWithHeadline1_Leave);
            this.textBoxWithHeadline1.Enter += new System.EventHandler(this.textBoxWithHeadline1_Enter);
            // 
            // textBoxWithHeadline2
            // 
            resources.ApplyResources(this.textBoxWithHeadline2, "textBoxWithHeadline2");
            this.textBoxWithHeadline2.Name = "textBoxWithHeadline2";
            this.textBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadline2.Leave += new System.EventHandler(this.textBoxWithHeadline2_Leave);
            this.textBoxWithHeadline2.Enter += new System.EventHandler(this.textBoxWithHeadline2_Enter);
            // 
            // comboBoxAngle
            // 
            resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxAngle.Leave += new System.EventHandler(this.comboBoxAngle_Leave);
            this.comboBoxAngle.Enter += new System.EventHandler(this.comboBoxAngle_Enter);
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "EllipseCenterToPoint",
        "EllipseCenter",
        "OnTwoPoints",
        "OnTwoPoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 1;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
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
            this.groupBox2.Controls.Add(this.heightTextBox);
            this.groupBox2.Controls.Add(this.comboBoxAngle);
            this.groupBox2.Controls.Add(this.textBoxWithHeadline2);
            this.groupBox2.Controls.Add(this.textBoxWithHeadline1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // heightTextBox
            // 
            resources.ApplyResources(this.heightTextBox, "heightTextBox");
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.heightTextBox.Leave += new System.EventHandler(this.heightTextBox_Leave);
            this.heightTextBox.Enter += new System.EventHandler(this.heightTextBox_Enter);
            // 
            // EllipticCylinderCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "EllipticCylinderCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#region プロパティ

		/// <summary>
		/// 方法のタイプ
		/// @since 2010/10/01
		/// </summary>
		public int RadioType
		{
			// Selected is the zero-based method index; 1 is the method whose radii and angle are
			// typed in, as RadioTypeComboBox_SelectedChanged and CheckParameters show.
			get { return this.radioTypeComboBox.Selected; }
			set { this.radioTypeComboBox.Selected = value; }
		}

		public double RadiusX
		{
			get { return this.textBoxWithHeadline1.ValueDouble; }
			set { this.textBoxWithHeadline1.ValueDouble = value; }
		}

		public double RadiusY
		{
			get { return this.textBoxWithHeadline2.ValueDouble; }
			set { this.textBoxWithHeadline2.ValueDouble = value; }
		}

		public double Slope
		{
			get { return this.comboBoxAngle.ValueDouble; }
			set { this.comboBoxAngle.ValueDouble = value; }
		}

		public double Height
		{
			get { return this.heightTextBox.ValueDouble; }
			set { this.heightTextBox.ValueDouble = value; }
		}

		/// <summary>
		/// Alias of RadioType, so the stored ProcessType value drives the selector directly.
		/// </summary>
		public virtual int ProcessType
		{
			get { return RadioType; }
			set { RadioType = value; }
		}

		public virtual int ArrBasePosition
		{
			get { return arrBasePosition; }
			set { arrBasePosition = value; }
		}
		#endregion
		#region 汎用メソッド

		/// <summary>
		/// Defaults apply when a key is missing: position 0, method 1, radii 1000 and 800, slope 0
		/// and height 1000. Height is stored under the "Depth" key, and these keys must match
		/// UpdateParameters for values to round-trip.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key = "CmdPanel.General.EllipticCylinderCreatePanel.ArrBasePosition";
			this.ArrBasePosition = ValleLia.Application.Parameters.GetInt32(key, 0);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.ProcessType";
			//新規にデフォルト値を登録時は楕円の中心をクリックする方法をデフォルトにする
			this.ProcessType = ValleLia.Application.Parameters.GetInt32(key, 1);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.EllipseRadiusX";
			this.textBoxWithHeadline1.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 1000);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.EllipseRadiusY";
			this.textBoxWithHeadline2.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 800);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.EllipseSlope";
			this.comboBoxAngle.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 0.0);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.Depth";
			this.heightTextBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(key, 1000);
		}

		/// <summary>
		/// Reads each value back from its control, so unvalidated input is saved as well; call
		/// CheckParameters first if that matters.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key = "CmdPanel.General.EllipticCylinderCreatePanel.ArrBasePosition";
			ValleLia.Application.Parameters.set_Int32(key, this.ArrBasePosition);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.ProcessType";
			ValleLia.Application.Parameters.set_Int32(key, this.ProcessType);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.EllipseRadiusX";
			ValleLia.Application.Parameters.set_Double(key, this.textBoxWithHeadline1.ValueDouble);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.EllipseRadiusY";
			ValleLia.Application.Parameters.set_Double(key, this.textBoxWithHeadline2.ValueDouble);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.EllipseSlope";
			ValleLia.Application.Parameters.set_Double(key, this.comboBoxAngle.ValueDouble);

			key = "CmdPanel.General.EllipticCylinderCreatePanel.Depth";
			ValleLia.Application.Parameters.set_Double(key, this.heightTextBox.ValueDouble);
		}

		/// <summary>
		/// Collects every failure rather than stopping at the first, and errs may be null to get
		/// only the result. For example, method 1 with RadiusX 0.005 and Height 0 adds two messages
		/// and returns false. Method 0 with RadiusX 0 and Height 500 returns true, because the
		/// radii are checked only for method 1.
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			bool validated;
			validated = true;
			if (this.ProcessType == 1)
			{
				//外接する矩形の幅が選択された場合には幅と高さをチェックする。
				//数値チェック
				if (this.RadiusX < 0.01)
				{
					validated = false;
					if (errs != null)
						errs.Add("横半径に0以下の数値は指定できません　横半径は直径の半分の値になります");
				}

				if (this.RadiusY < 0.01)
				{
					validated = false;
					if (errs != null)
						errs.Add("縦半径に0以下の数値は指定できません　縦半径は扁平率を乗じた値になります");
				}
			}
			// Height is checked for every method, since it stays enabled whatever the selector
			// shows.
			if (this.Height < 0.01)
			{
				validated = false;
				if (errs != null)
					errs.Add("高さに0以下の数値は指定できません");
			}
			return validated;
		}

		#endregion
		#region メソッド

		/// <summary>
		/// Registers the vertical radius, then the horizontal radius, then the height, all in group
		/// 0; the angle combo is not added.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxWithHeadline2, 0);
			list.Add(this.textBoxWithHeadline1, 0);
			list.Add(this.heightTextBox, 0);
		}
		#endregion
		#region ハンドルイベント
		/// <summary>
		/// Index 1 enables the radius and angle inputs and every other index disables them, then
		/// notifies listeners with this panel as sender.
		/// </summary>
		private void RadioTypeComboBox_SelectedChanged(System.Object sender, System.EventArgs e)
		{
			//centerToPointタイプならば XY近傍のコントロールを有効にする他のコントロールを無効にする

			this.textBoxWithHeadline1.Enabled = (this.radioTypeComboBox.Selected == 1) ? true : false;

			this.textBoxWithHeadline2.Enabled = (this.radioTypeComboBox.Selected == 1) ? true : false;

			this.comboBoxAngle.Enabled = (this.radioTypeComboBox.Selected == 1) ? true : false;

			OnRadioChanged(this, e);

		}

		private void textBoxWithHeadline2_Enter(System.Object sender, System.EventArgs e)
		{
			//このコントロールから他のコントロールに移動したときのみ有効にするため
			this.textBak = this.textBoxWithHeadline2.Text;
		}

		private void textBoxWithHeadline2_Leave(System.Object sender, System.EventArgs e)
		{
			OnParamChanged(this.textBoxWithHeadline2, e);
		}

		private void textBoxWithHeadline1_Enter(System.Object sender, System.EventArgs e)
		{
			//このコントロールから他のコントロールに移動したときのみ有効にするため
			this.textBak = this.textBoxWithHeadline1.Text;
		}

		private void textBoxWithHeadline1_Leave(System.Object sender, System.EventArgs e)
		{
			OnParamChanged(this.textBoxWithHeadline1, e);
		}

		private void comboBoxAngle_Enter(System.Object sender, System.EventArgs e)
		{
			//このコントロールから他のコントロールに移動したときのみ有効にするため
			this.textBak = this.comboBoxAngle.Text;
		}

		private void comboBoxAngle_Leave(System.Object sender, System.EventArgs e)
		{
			OnParamChanged(this.comboBoxAngle, e);
		}

		private void heightTextBox_Enter(System.Object sender, System.EventArgs e)
		{
			//このコントロールから他のコントロールに移動したときのみ有効にするため
			this.textBak = this.heightTextBox.Text;
		}

		private void heightTextBox_Leave(System.Object sender, System.EventArgs e)
		{
			this.OnParamChanged(this.heightTextBox, e);
		}
		#endregion
		#region Dispose

		/// <summary>
		/// The finally block ensures the base control is disposed even if disposing the designer
		/// components throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
