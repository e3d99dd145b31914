/*
 * A WinForms panel that collects a steel bracket's dimensions: two steel heights, two thicknesses,
 * an overall width and height, and a reverse-axis flag. Each public property reads or writes the
 * matching input box directly, so the boxes hold the only copy of these values. AcquireParameters
 * fills the boxes from the shared Parameters store, and UpdateParameters writes them back under
 * the same keys. Leaving a value box or toggling the check box raises ParamChanged with that
 * control as the sender.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	public class SteelBracketCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private string textBak;

		private string cmdId;

		private int arrBasePosition;

		private int type;

		protected GroupBox groupBox1;

		private ValleLia.Forms.Controls.ValueBox textBoxSteelThicknessA;

		private ValleLia.Forms.Controls.ValueBox textBoxWidth;

		private ValleLia.Forms.Controls.ValueBox textBoxHeight;

		protected GroupBox groupBox2;

		private ValleLia.Forms.Controls.ValueBox textBoxSteelThicknessB;

		private ValleLia.Forms.Controls.ValueBox textBoxSteelHeightB;

		private ValleLia.Forms.Controls.ValueBox textBoxSteelHeightA;

		private CheckBox checkBoxReverseAxis;

		private Container components;

		public virtual event EventHandler RadioChanged;

		public virtual event EventHandler ParamChanged;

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

		/// <summary>
		/// The value is stored as an int but read back cast to short. A constructor value outside
		/// the short range comes back truncated: 40000 reads as -25536.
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

		public double SteelHeightA
		{
			get
			{
				return textBoxSteelHeightA.ValueDouble;
			}
			set
			{
				textBoxSteelHeightA.ValueDouble = value;
			}
		}

		public double SteelHeightB
		{
			get
			{
				return textBoxSteelHeightB.ValueDouble;
			}
			set
			{
				textBoxSteelHeightB.ValueDouble = value;
			}
		}

		public double SteelThicknessA
		{
			get
			{
				return textBoxSteelThicknessA.ValueDouble;
			}
			set
			{
				textBoxSteelThicknessA.ValueDouble = value;
			}
		}

		public double SteelThicknessB
		{
			get
			{
				return textBoxSteelThicknessB.ValueDouble;
			}
			set
			{
				textBoxSteelThicknessB.ValueDouble = value;
			}
		}

		public double Width
		{
			get
			{
				return textBoxWidth.ValueDouble;
			}
			set
			{
				textBoxWidth.ValueDouble = value;
			}
		}

		public double Height
		{
			get
			{
				return textBoxHeight.ValueDouble;
			}
			set
			{
				textBoxHeight.ValueDouble = value;
			}
		}

		public bool ReverseAxis
		{
			get
			{
				return checkBoxReverseAxis.Checked;
			}
			set
			{
				checkBoxReverseAxis.Checked = value;
			}
		}

		/// <summary>
		/// If InitializeComponent or the font setup throws, initialized stays false and the finally
		/// block disposes the partly built control before the exception propagates.
		/// </summary>
		public SteelBracketCreatePanel(string cmdId, int type)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				((UserControl)this).Text = "作図方法";
				this.type = type;
				this.cmdId = cmdId;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Child components are disposed first. base.Dispose(true) sits in a finally block so it
		/// still runs if that step throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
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
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// When components is null, nothing is disposed here.
		/// </summary>
		private void DisposeComponents()
		{
			Container container = components;
			if (container != null)
			{
				((IDisposable)container).Dispose();
			}
		}

		/// <summary>
		/// Layout is suspended while resources supply each control's placement and text, then
		/// resumed once. Every value box is set to the Double type and gets an Enter and a Leave
		/// handler. groupBox1 holds the four steel boxes, and groupBox2 holds width, height and the
		/// check box.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SteelBracketCreatePanel));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBoxSteelHeightB = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxSteelHeightA = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxSteelThicknessB = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxSteelThicknessA = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWidth = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxHeight = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxReverseAxis = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.textBoxSteelHeightB);
			this.groupBox1.Controls.Add(this.textBoxSteelHeightA);
			this.groupBox1.Controls.Add(this.textBoxSteelThicknessB);
			this.groupBox1.Controls.Add(this.textBoxSteelThicknessA);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			resources.ApplyResources(this.textBoxSteelHeightB, "textBoxSteelHeightB");
			this.textBoxSteelHeightB.Name = "textBoxSteelHeightB";
			this.textBoxSteelHeightB.Enter += new System.EventHandler(this.textBoxHeightB_Enter);
			this.textBoxSteelHeightB.Leave += new System.EventHandler(this.textBoxHeightB_Leave);
			this.textBoxSteelHeightB.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.textBoxSteelHeightA, "textBoxSteelHeightA");
			this.textBoxSteelHeightA.Name = "textBoxSteelHeightA";
			this.textBoxSteelHeightA.Enter += new System.EventHandler(this.textBoxHeightA_Enter);
			this.textBoxSteelHeightA.Leave += new System.EventHandler(this.textBoxHeightA_Leave);
			this.textBoxSteelHeightA.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.textBoxSteelThicknessB, "textBoxSteelThicknessB");
			this.textBoxSteelThicknessB.Name = "textBoxSteelThicknessB";
			this.textBoxSteelThicknessB.Enter += new System.EventHandler(this.textBoxThicknessB_Enter);
			this.textBoxSteelThicknessB.Leave += new System.EventHandler(this.textBoxThicknessB_Leave);
			this.textBoxSteelThicknessB.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.textBoxSteelThicknessA, "textBoxSteelThicknessA");
			this.textBoxSteelThicknessA.Name = "textBoxSteelThicknessA";
			this.textBoxSteelThicknessA.Enter += new System.EventHandler(this.textBoxThicknessA_Enter);
			this.textBoxSteelThicknessA.Leave += new System.EventHandler(this.textBoxThicknessA_Leave);
			this.textBoxSteelThicknessA.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
			this.textBoxWidth.Name = "textBoxWidth";
			this.textBoxWidth.Enter += new System.EventHandler(this.textBoxWidth_Enter);
			this.textBoxWidth.Leave += new System.EventHandler(this.textBoxWidth_Leave);
			this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.Enter += new System.EventHandler(this.textBoxHeight_Enter);
			this.textBoxHeight.Leave += new System.EventHandler(this.textBoxHeight_Leave);
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.checkBoxReverseAxis);
			this.groupBox2.Controls.Add(this.textBoxWidth);
			this.groupBox2.Controls.Add(this.textBoxHeight);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			resources.ApplyResources(this.checkBoxReverseAxis, "checkBoxReverseAxis");
			this.checkBoxReverseAxis.Name = "checkBoxReverseAxis";
			this.checkBoxReverseAxis.CheckedChanged += new System.EventHandler(this.checkBoxReverseAxis_CheckedChanged);
			this.checkBoxReverseAxis.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "SteelBracketCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		protected virtual void raise_RadioChanged(object value0, EventArgs value1)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave a null delegate to invoke.
			EventHandler radioChanged = this.RadioChanged;
			radioChanged?.Invoke(value0, value1);
		}

		protected virtual void raise_ParamChanged(object value0, EventArgs value1)
		{
			EventHandler paramChanged = this.ParamChanged;
			paramChanged?.Invoke(value0, value1);
		}

		public virtual void AcquireParameters()
		{
			// Keys are the prefix plus the property name; for cmdId "X" the first key is
			// "CmdPanel.General.Figure3DCreatePanel.X.SteelHeightA". The second argument of each
			// call is 20, 3, 500 or false.
			string text = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
			SteelHeightA = Parameters.GetDouble(text + "SteelHeightA", 20.0);
			SteelHeightB = Parameters.GetDouble(text + "SteelHeightB", 20.0);
			SteelThicknessA = Parameters.GetDouble(text + "SteelThicknessA", 3.0);
			SteelThicknessB = Parameters.GetDouble(text + "SteelThicknessB", 3.0);
			Width = Parameters.GetDouble(text + "Width", 500.0);
			Height = Parameters.GetDouble(text + "Height", 500.0);
			ReverseAxis = Parameters.GetBoolean(text + "ReverseAxis", false);
		}

		public virtual void UpdateParameters()
		{
			// The prefix must match AcquireParameters exactly, or saved values would be written to
			// keys that are never read back.
			string text = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
			Parameters.Double[text + "SteelHeightA"] = SteelHeightA;
			Parameters.Double[text + "SteelHeightB"] = SteelHeightB;
			Parameters.Double[text + "SteelThicknessA"] = SteelThicknessA;
			Parameters.Double[text + "SteelThicknessB"] = SteelThicknessB;
			Parameters.Double[text + "Width"] = Width;
			Parameters.Double[text + "Height"] = Height;
			Parameters.Boolean[text + "ReverseAxis"] = ReverseAxis;
		}

		/// <summary>
		/// Any input is accepted, and errs is left unchanged.
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			return true;
		}

		/// <summary>
		/// The order of the Add calls sets the Enter-key focus sequence. The check box is not in
		/// the list.
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			list.Add(textBoxSteelHeightA);
			list.Add(textBoxSteelHeightB);
			list.Add(textBoxSteelThicknessA);
			list.Add(textBoxSteelThicknessB);
			list.Add(textBoxWidth);
			list.Add(textBoxHeight);
		}

		private void textBoxHeightA_Enter(object sender, EventArgs e)
		{
			textBak = textBoxSteelHeightA.Value;
		}

		private void textBoxHeightA_Leave(object sender, EventArgs e)
		{
			// The event fires on every leave, whether or not the text changed. Its sender is the
			// box itself rather than the incoming sender.
			raise_ParamChanged(textBoxSteelHeightA, e);
		}

		private void textBoxHeightB_Enter(object sender, EventArgs e)
		{
			textBak = textBoxSteelHeightB.Value;
		}

		private void textBoxHeightB_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(textBoxSteelHeightB, e);
		}

		private void textBoxThicknessA_Enter(object sender, EventArgs e)
		{
			textBak = textBoxSteelThicknessA.Value;
		}

		private void textBoxThicknessA_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(textBoxSteelThicknessA, e);
		}

		private void textBoxThicknessB_Enter(object sender, EventArgs e)
		{
			textBak = textBoxSteelThicknessB.Value;
		}

		private void textBoxThicknessB_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(textBoxSteelThicknessB, e);
		}

		private void textBoxWidth_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWidth.Value;
		}

		private void textBoxWidth_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(textBoxWidth, e);
		}

		private void textBoxHeight_Enter(object sender, EventArgs e)
		{
			textBak = textBoxHeight.Value;
		}

		private void textBoxHeight_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(textBoxHeight, e);
		}

		private void checkBoxReverseAxis_CheckedChanged(object sender, EventArgs e)
		{
			// This also fires when code sets ReverseAxis to a different value, such as during
			// AcquireParameters.
			raise_ParamChanged(checkBoxReverseAxis, e);
		}
	}
}
