/*
 * A WinForms panel edits the sizes of a bent solid with rounded rectangular faces, using seven
 * double-valued text boxes and a two-item combo box. Each public double property reads and writes
 * one text box directly, so the boxes are the only store of these values. AcquireParameters fills
 * the boxes from Application.Parameters, and UpdateParameters writes them back under the same
 * keys, built from cmdId. Leaving a text box, or changing the combo selection, raises ParamChanged
 * for the host.
 */
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using System;
using System.Windows.Forms;


namespace ValleLia.Commands.General
{
	public class RoundedRectangleSolidBendCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		protected TextBoxWithHeadline textBoxDeflection;
		protected TextBoxWithHeadline textBoxWidthOfUpper;
		protected TextBoxWithHeadline textBoxHeightOfUpper;
		protected TextBoxWithHeadline textBoxHeightOfLower;
		protected TextBoxWithHeadline textBoxWidthOfLower;
		protected TextBoxWithHeadline textBoxTheta;
		protected GroupBox groupBox1;
		protected GroupBox groupBox2;
		private FlatComboBox radioTypeComboBox;
		protected TextBoxWithHeadline textBoxWithHeadlineR;
		private System.ComponentModel.Container components = null;

		public virtual event EventHandler RadioChanged;
		public virtual event EventHandler ParamChanged;

		protected virtual void raise_RadioChanged(object sender, EventArgs e)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave a null delegate to invoke.
			EventHandler handler = RadioChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		protected virtual void raise_ParamChanged(object sender, EventArgs e)
		{
			EventHandler handler = ParamChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Always reads as 0, and assignments are discarded.
		/// </summary>
		public virtual int ProcessType
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}
		public virtual int ArrBasePosition
		{
			get
			{
				return arrBasePosition;
			}
			set
			{
				arrBasePosition = value;
			}
		}

		public double R
		{
			get
			{
				return textBoxWithHeadlineR.ValueDouble;
			}
			set
			{
				textBoxWithHeadlineR.ValueDouble = value;
			}
		}
		public double HeightOfUpper
		{
			get
			{
				return textBoxHeightOfUpper.ValueDouble;
			}
			set
			{
				textBoxHeightOfUpper.ValueDouble = value;
			}
		}
		public double WidthOfUpper
		{
			get
			{
				return textBoxWidthOfUpper.ValueDouble;
			}
			set
			{
				textBoxWidthOfUpper.ValueDouble = value;
			}
		}
		/// <summary>
		/// The mapping crosses names: LengthOfLower is backed by textBoxHeightOfLower and
		/// LengthOfUpper by textBoxWidthOfLower, and the stored keys use the property names.
		/// </summary>
		public double LengthOfLower
		{
			get
			{
				return textBoxHeightOfLower.ValueDouble;
			}
			set
			{
				textBoxHeightOfLower.ValueDouble = value;
			}
		}
		public double LengthOfUpper
		{
			get
			{
				return textBoxWidthOfLower.ValueDouble;
			}
			set
			{
				textBoxWidthOfLower.ValueDouble = value;
			}
		}
		public double Deflection
		{
			get
			{
				return textBoxDeflection.ValueDouble;
			}
			set
			{
				textBoxDeflection.ValueDouble = value;
			}
		}
		public double Theta
		{
			get
			{
                return textBoxTheta.ValueDouble;
			}
			set
			{
				textBoxTheta.ValueDouble = value;
			}
		}
		/// <summary>
		/// True unless the combo box's SelectedText equals the second ItemArray entry, so it is
		/// true for the first item or any other text.
		/// </summary>
		public bool InCurve
		{
			get
			{
                string inCurveString = "最大R";
                return radioTypeComboBox.SelectedText != inCurveString;
            }
		}

		/// <summary>
		/// The int field is narrowed on read, so a constructor value above 32767 wraps: for
		/// example, 40000 reads back as 40000 - 65536 = -25536.
		/// </summary>
		public short Type
		{
			get
			{
				return (short)type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Shared by all Enter handlers, so it only ever holds the text of the box that most
		/// recently gained focus.
		/// </summary>
		private string textBak;
		private string cmdId;
		/// <summary>
		/// cmdId is kept for building the Parameters key prefix used by AcquireParameters and
		/// UpdateParameters.
		/// </summary>
		public RoundedRectangleSolidBendCreatePanel(string cmdId, int type)
		{
			InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
			Text = "作図方法";

            this.type = type;
            this.cmdId = cmdId;			
		}
		private int arrBasePosition;
		private int type;

		/// <summary>
		/// The Text values set here only last until AcquireParameters overwrites them. Selected = 1
		/// starts the combo box on its second item, so InCurve starts false.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxDeflection = new TextBoxWithHeadline();
			this.textBoxWidthOfUpper = new TextBoxWithHeadline();
			this.textBoxHeightOfUpper = new TextBoxWithHeadline();
			this.textBoxHeightOfLower = new TextBoxWithHeadline();
			this.textBoxWidthOfLower = new TextBoxWithHeadline();
			this.textBoxTheta = new TextBoxWithHeadline();
			this.groupBox1 = new GroupBox();
			this.textBoxWithHeadlineR = new TextBoxWithHeadline();
			this.radioTypeComboBox = new FlatComboBox();
			this.groupBox2 = new GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();

			this.textBoxDeflection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxDeflection.FormatString = "{0} mm";
			this.textBoxDeflection.HeadlineWidth = 60;
			this.textBoxDeflection.LabelText = "偏差";
			this.textBoxDeflection.Location = new System.Drawing.Point(3, 15);
			this.textBoxDeflection.Name = "textBoxDeflection";
			this.textBoxDeflection.Size = new System.Drawing.Size(227, 22);
			this.textBoxDeflection.TabIndex = 0;
			this.textBoxDeflection.Text = "100";
			this.textBoxDeflection.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxDeflection.Leave += new EventHandler(this.textBoxDeflection_Leave);
			this.textBoxDeflection.Enter += new EventHandler(this.textBoxDeflection_Enter);

			this.textBoxWidthOfUpper.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxWidthOfUpper.FormatString = "{0} mm";
			this.textBoxWidthOfUpper.HeadlineWidth = 60;
			this.textBoxWidthOfUpper.LabelText = "面の幅";
			this.textBoxWidthOfUpper.Location = new System.Drawing.Point(3, 15);
			this.textBoxWidthOfUpper.Name = "textBoxWidthOfUpper";
			this.textBoxWidthOfUpper.Size = new System.Drawing.Size(227, 22);
			this.textBoxWidthOfUpper.TabIndex = 0;
			this.textBoxWidthOfUpper.Text = "100";
			this.textBoxWidthOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWidthOfUpper.Leave += new EventHandler(this.textBoxWidthOfUpper_Leave);
			this.textBoxWidthOfUpper.Enter += new EventHandler(this.textBoxWidthOfUpper_Enter);

			this.textBoxHeightOfUpper.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxHeightOfUpper.FormatString = "{0} mm";
			this.textBoxHeightOfUpper.HeadlineWidth = 60;
			this.textBoxHeightOfUpper.LabelText = "面の厚み";
			this.textBoxHeightOfUpper.Location = new System.Drawing.Point(3, 37);
			this.textBoxHeightOfUpper.Name = "textBoxHeightOfUpper";
			this.textBoxHeightOfUpper.Size = new System.Drawing.Size(227, 22);
			this.textBoxHeightOfUpper.TabIndex = 1;
			this.textBoxHeightOfUpper.Text = "100";
			this.textBoxHeightOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxHeightOfUpper.Leave += new EventHandler(this.textBoxHeightOfUpper_Leave);
			this.textBoxHeightOfUpper.Enter += new EventHandler(this.textBoxHeightOfUpper_Enter);

			this.textBoxHeightOfLower.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxHeightOfLower.FormatString = "{0} mm";
			this.textBoxHeightOfLower.HeadlineWidth = 100;
			this.textBoxHeightOfLower.LabelText = "直部(基準側)長さ";
			this.textBoxHeightOfLower.Location = new System.Drawing.Point(3, 83);
			this.textBoxHeightOfLower.Name = "textBoxHeightOfLower";
			this.textBoxHeightOfLower.Size = new System.Drawing.Size(227, 22);
			this.textBoxHeightOfLower.TabIndex = 3;
			this.textBoxHeightOfLower.Text = "0";
			this.textBoxHeightOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxHeightOfLower.Leave += new EventHandler(this.textBoxHeightOfLower_Leave);
			this.textBoxHeightOfLower.Enter += new EventHandler(this.textBoxHeightOfLower_Enter);

			this.textBoxWidthOfLower.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxWidthOfLower.HeadlineWidth = 100;
			this.textBoxWidthOfLower.LabelText = "直部長さ";
			this.textBoxWidthOfLower.Location = new System.Drawing.Point(3, 105);
			this.textBoxWidthOfLower.Name = "textBoxWidthOfLower";
			this.textBoxWidthOfLower.Size = new System.Drawing.Size(227, 22);
			this.textBoxWidthOfLower.TabIndex = 4;
			this.textBoxWidthOfLower.Text = "0";
			this.textBoxWidthOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWidthOfLower.Leave += new EventHandler(this.textBoxWidthOfLower_Leave);
			this.textBoxWidthOfLower.Enter += new EventHandler(this.textBoxWidthOfLower_Enter);

			this.textBoxTheta.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxTheta.FormatString = "{0} °";
			this.textBoxTheta.HeadlineWidth = 60;
			this.textBoxTheta.LabelText = "角度";
			this.textBoxTheta.Location = new System.Drawing.Point(3, 38);
			this.textBoxTheta.Name = "textBoxTheta";
			this.textBoxTheta.Size = new System.Drawing.Size(227, 22);
			this.textBoxTheta.TabIndex = 1;
			this.textBoxTheta.Text = "90";
			this.textBoxTheta.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxTheta.Leave += new EventHandler(this.textBoxTheta_Leave);
			this.textBoxTheta.Enter += new EventHandler(this.textBoxTheta_Enter);

			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineR);
			this.groupBox1.Controls.Add(this.radioTypeComboBox);
			this.groupBox1.Controls.Add(this.textBoxHeightOfUpper);
			this.groupBox1.Controls.Add(this.textBoxWidthOfUpper);
			this.groupBox1.Controls.Add(this.textBoxHeightOfLower);
			this.groupBox1.Controls.Add(this.textBoxWidthOfLower);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(233, 152);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "サイズ";

			this.textBoxWithHeadlineR.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxWithHeadlineR.FormatString = "{0} mm";
			this.textBoxWithHeadlineR.HeadlineWidth = 100;
			this.textBoxWithHeadlineR.LabelText = "面の角の丸め";
			this.textBoxWithHeadlineR.Location = new System.Drawing.Point(3, 59);
			this.textBoxWithHeadlineR.Name = "textBoxWithHeadlineR";
			this.textBoxWithHeadlineR.Size = new System.Drawing.Size(227, 22);
			this.textBoxWithHeadlineR.TabIndex = 2;
			this.textBoxWithHeadlineR.Text = "100";
			this.textBoxWithHeadlineR.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineR.Leave += new EventHandler(this.textBoxWithHeadlineR_Leave);
			this.textBoxWithHeadlineR.Enter += new EventHandler(this.textBoxWithHeadlineR_Enter);

			this.radioTypeComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ImeMode = ImeMode.NoControl;
			this.radioTypeComboBox.ItemArray = new string[] {
				"内R=外R",
				"最大R"};
			this.radioTypeComboBox.ItemImageKeyArray = new string[0];
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Location = new System.Drawing.Point(3, 127);
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 1;
			this.radioTypeComboBox.Size = new System.Drawing.Size(227, 22);
			this.radioTypeComboBox.TabIndex = 5;
			this.radioTypeComboBox.SelectedChanged += new EventHandler(this.radioTypeComboBox_SelectedChanged);

			this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox2.Controls.Add(this.textBoxDeflection);
			this.groupBox2.Controls.Add(this.textBoxTheta);
			this.groupBox2.Location = new System.Drawing.Point(0, 158);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(233, 64);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "形状";

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "RoundedRectangleSolidBendCreatePanel";
			this.Size = new System.Drawing.Size(233, 232);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public virtual void AcquireParameters()
		{
			string string1 = "." ;
			// The settings key is "CmdPanel.General.Figure3DCreatePanel." followed by cmdId and a
			// valvavan. Panels built with different cmdIds keep separate values, while panels sharing a
			// cmdId overwrite each other's values.
			string @string = "CmdPanel.General.Figure3DCreatePanel." + cmdId + string1;
			// Each assignment goes through a property setter into its text box, so the loaded
			// values appear on screen at once. For example, cmdId "A" reads
			// "CmdPanel.General.Figure3DCreatePanel.A.HeightOfUpper".
			HeightOfUpper = Application.Parameters.GetDouble(@string + "HeightOfUpper", 600.0);
			WidthOfUpper = Application.Parameters.GetDouble(@string + "WidthOfUpper", 800.0);
			LengthOfLower = Application.Parameters.GetDouble(@string + "LengthOfLower", 0.0);
			LengthOfUpper = Application.Parameters.GetDouble(@string + "LengthOfUpper", 0.0);
			Deflection = Application.Parameters.GetDouble(@string + "Deflection", 1000.0);
			Theta = Application.Parameters.GetDouble(@string + "Theta", 90.0);
			R = Application.Parameters.GetDouble(@string + "R", 250.0);
		}
		public virtual void UpdateParameters()
		{
			string string1 = "." ;
			// This prefix and the key suffixes must match AcquireParameters exactly, or saved
			// values will not load back. Only the seven doubles are written; the combo selection
			// and Type are not.
			string @string = "CmdPanel.General.Figure3DCreatePanel." + cmdId + string1;
			Application.Parameters.set_Double(@string + "HeightOfUpper", HeightOfUpper);
			Application.Parameters.set_Double(@string + "WidthOfUpper", WidthOfUpper);
			Application.Parameters.set_Double(@string + "LengthOfLower", LengthOfLower);
			Application.Parameters.set_Double(@string + "LengthOfUpper", LengthOfUpper);
			Application.Parameters.set_Double(@string + "Deflection", Deflection);
			Application.Parameters.set_Double(@string + "Theta", Theta);
			Application.Parameters.set_Double(@string + "R", R);
		}
		/// <summary>
		/// Reports no errors and leaves errs untouched.
		/// </summary>
		public virtual bool CheckParameters(System.Collections.Specialized.StringCollection errs)
		{
			return true;
		}
		/// <summary>
		/// The order of these Add calls sets the Enter-key traversal: face width, thickness,
		/// rounding, the two straight lengths, then deflection and angle, all in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxWidthOfUpper, 0);
			list.Add(this.textBoxHeightOfUpper, 0);
			list.Add(this.textBoxWithHeadlineR, 0);
			list.Add(this.textBoxHeightOfLower, 0);
			list.Add(this.textBoxWidthOfLower, 0);
			list.Add(this.textBoxDeflection, 0);
			list.Add(this.textBoxTheta, 0);
		}

		private void textBoxHeightOfUpper_Enter(object sender, EventArgs e)
		{
			// Records the text on entry; the Leave handlers raise ParamChanged whether or not the
			// text changed.
			textBak = this.textBoxHeightOfUpper.Text;
		}
		private void textBoxHeightOfUpper_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this.textBoxHeightOfUpper, e);
		}

		private void textBoxWidthOfUpper_Enter(object sender, EventArgs e)
		{
            textBak = this.textBoxWidthOfUpper.Text;
		}
		private void textBoxWidthOfUpper_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this.textBoxWidthOfUpper, e);
		}
		private void textBoxHeightOfLower_Enter(object sender, EventArgs e)
		{
			textBak = this.textBoxHeightOfLower.Text;
		}
		private void textBoxHeightOfLower_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this.textBoxHeightOfLower, e);
		}
		private void textBoxWidthOfLower_Enter(object sender, EventArgs e)
		{
			textBak = this.textBoxWidthOfLower.Text;
		}
		private void textBoxWidthOfLower_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this.textBoxWidthOfLower, e);
		}
		private void textBoxDeflection_Enter(object sender, EventArgs e)
		{
			textBak = this.textBoxDeflection.Text;
		}
		private void textBoxDeflection_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this.textBoxDeflection, e);
		}

		private void textBoxTheta_Enter(object sender, EventArgs e)
		{
            textBak = this.textBoxTheta.Text;
		}
		private void textBoxTheta_Leave(object sender, EventArgs e)
		{
			this.raise_ParamChanged(textBoxTheta, e);
		}
		private void textBoxWithHeadlineR_Enter(object sender, EventArgs e)
		{
            textBak = this.textBoxWithHeadlineR.Text;
		}
		private void textBoxWithHeadlineR_Leave(object sender, EventArgs e)
		{
			this.raise_ParamChanged(textBoxTheta, e);
		}

		/// <summary>
		/// A selection change is reported through ParamChanged as well, so subscribers to that one
		/// event hear about both combo and text edits.
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
            this.raise_ParamChanged(textBoxTheta, e);
        }

		protected override void Dispose(bool disposing)
		{
			// components is only non-null if something assigns it; otherwise only base.Dispose
			// runs, which disposes the child controls.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
    }
}
