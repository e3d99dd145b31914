/*
 * Panel that edits a solid with an upper face, a lower face, a Depth and straight-part lengths at
 * each end, using seven positive-number fields. Its properties read and write the text boxes
 * directly. AcquireParameters loads values from application parameters under one key prefix, with
 * defaults. UpdateParameters writes them back under the same keys. CheckParameters validates the
 * current values, and leaving any field raises ParamChanged so a listener can re-read them.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	public class CubeLeanCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		#region "デザイナ定義"
		private TextBoxWithHeadline textBoxWithHeightOfUpper;
		private TextBoxWithHeadline textBoxWithWidthOfUpper;
		private TextBoxWithHeadline textBoxWithHeightOfLower;
		private TextBoxWithHeadline textBoxWithDepth;
		private TextBoxWithHeadline textBoxWithWidthOfLower;
		private GroupBox groupBox1;
		private TextBoxWithHeadline textBoxWithStraightOfLower;
		private TextBoxWithHeadline textBoxWithStraightOfUpper;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Sizes and positions come from the resource file through ApplyResources. Every field is
		/// set to PLUSDOUBLE, wired to its own Enter and Leave handlers, and placed inside
		/// groupBox1.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CubeLeanCreatePanel));
			this.textBoxWithHeightOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithWidthOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeightOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithWidthOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBoxWithStraightOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithStraightOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxWithHeightOfUpper
			// 
			resources.ApplyResources(this.textBoxWithHeightOfUpper, "textBoxWithHeightOfUpper");
			this.textBoxWithHeightOfUpper.Name = "textBoxWithHeightOfUpper";
			this.textBoxWithHeightOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.PLUSDOUBLE;
			this.textBoxWithHeightOfUpper.Leave += new System.EventHandler(this.textBoxWithHeightOfUpper_Leave);
			this.textBoxWithHeightOfUpper.Enter += new System.EventHandler(this.textBoxWithHeightOfUpper_Enter);
			// 
			// textBoxWithWidthOfUpper
			// 
			resources.ApplyResources(this.textBoxWithWidthOfUpper, "textBoxWithWidthOfUpper");
			this.textBoxWithWidthOfUpper.Name = "textBoxWithWidthOfUpper";
			this.textBoxWithWidthOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.PLUSDOUBLE;
			this.textBoxWithWidthOfUpper.Leave += new System.EventHandler(this.textBoxWithWidthOfUpper_Leave);
			this.textBoxWithWidthOfUpper.Enter += new System.EventHandler(this.textBoxWithWidthOfUpper_Enter);
			// 
			// textBoxWithHeightOfLower
			// 
			resources.ApplyResources(this.textBoxWithHeightOfLower, "textBoxWithHeightOfLower");
			this.textBoxWithHeightOfLower.Name = "textBoxWithHeightOfLower";
			this.textBoxWithHeightOfLower.ValueType = ValleLia.Forms.Controls.ValueType.PLUSDOUBLE;
			this.textBoxWithHeightOfLower.Leave += new System.EventHandler(this.textBoxWithHeightOfLower_Leave);
			this.textBoxWithHeightOfLower.Enter += new System.EventHandler(this.textBoxWithHeightOfLower_Enter);
			// 
			// textBoxWithWidthOfLower
			// 
			resources.ApplyResources(this.textBoxWithWidthOfLower, "textBoxWithWidthOfLower");
			this.textBoxWithWidthOfLower.Name = "textBoxWithWidthOfLower";
			this.textBoxWithWidthOfLower.ValueType = ValleLia.Forms.Controls.ValueType.PLUSDOUBLE;
			this.textBoxWithWidthOfLower.Leave += new System.EventHandler(this.textBoxWithWidthOfLower_Leave);
			this.textBoxWithWidthOfLower.Enter += new System.EventHandler(this.textBoxWithWidthOfLower_Enter);
			// 
			// textBoxWithDepth
			// 
			resources.ApplyResources(this.textBoxWithDepth, "textBoxWithDepth");
			this.textBoxWithDepth.Name = "textBoxWithDepth";
			this.textBoxWithDepth.ValueType = ValleLia.Forms.Controls.ValueType.PLUSDOUBLE;
			this.textBoxWithDepth.Leave += new System.EventHandler(this.textBoxWithDepth_Leave);
			this.textBoxWithDepth.Enter += new System.EventHandler(this.textBoxWithDepth_Enter);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.textBoxWithHeightOfUpper);
			this.groupBox1.Controls.Add(this.textBoxWithWidthOfUpper);
			this.groupBox1.Controls.Add(this.textBoxWithHeightOfLower);
			this.groupBox1.Controls.Add(this.textBoxWithWidthOfLower);
			this.groupBox1.Controls.Add(this.textBoxWithDepth);
			this.groupBox1.Controls.Add(this.textBoxWithStraightOfUpper);
			this.groupBox1.Controls.Add(this.textBoxWithStraightOfLower);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// textBoxWithStraightOfUpper
			// 
			resources.ApplyResources(this.textBoxWithStraightOfUpper, "textBoxWithStraightOfUpper");
			this.textBoxWithStraightOfUpper.Name = "textBoxWithStraightOfUpper";
			this.textBoxWithStraightOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.PLUSDOUBLE;
			this.textBoxWithStraightOfUpper.Leave += new System.EventHandler(this.textBoxWithStraightOfUpper_Leave);
			this.textBoxWithStraightOfUpper.Enter += new System.EventHandler(this.textBoxWithStraightOfUpper_Enter);
			// 
			// textBoxWithStraightOfLower
			// 
			resources.ApplyResources(this.textBoxWithStraightOfLower, "textBoxWithStraightOfLower");
			this.textBoxWithStraightOfLower.Name = "textBoxWithStraightOfLower";
			this.textBoxWithStraightOfLower.ValueType = ValleLia.Forms.Controls.ValueType.PLUSDOUBLE;
			this.textBoxWithStraightOfLower.Leave += new System.EventHandler(this.textBoxWithStraightOfLower_Leave);
			this.textBoxWithStraightOfLower.Enter += new System.EventHandler(this.textBoxWithStraightOfLower_Enter);
			// 
			// CubeLeanCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Name = "CubeLeanCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public CubeLeanCreatePanel()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the default font reaches controls that already
			// exist.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "作図方法";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		public virtual event EventHandler RadioChanged = null;
		protected virtual void raise_RadioChanged(object sender, EventArgs e)
		{
			// Copying the delegate to a local first means a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			EventHandler handler = this.RadioChanged;
			if (handler != null)
				handler(sender, e);
		}

		public virtual event EventHandler ParamChanged = null;
		protected virtual void raise_ParamChanged(object sender, EventArgs e)
		{
			EventHandler handler = ParamChanged;
			if (handler != null)
				handler(sender, e);
		}

		private int _ArrBasePosition;

		/// <summary>
		/// Fixed at 0; the setter discards whatever is assigned.
		/// </summary>
		public virtual int ProcessType { get { return 0; } set { } }
		/// <summary>
		/// Stored only in the backing field here, and saved and restored with the other parameters.
		/// </summary>
		public virtual int ArrBasePosition
		{
			get { return _ArrBasePosition; }
			set { _ArrBasePosition = value; }
		}

		/// <summary>
		/// Each size property passes straight through to its text box's ValueDouble, so it reflects
		/// whatever the field holds at call time.
		/// </summary>
		public double HeightOfUpper
		{
			get { return textBoxWithHeightOfUpper.ValueDouble; }
			set { textBoxWithHeightOfUpper.ValueDouble = value; }
		}
		public double HeightOfLower
		{
			get { return textBoxWithHeightOfLower.ValueDouble; }
			set { textBoxWithHeightOfLower.ValueDouble = value; }
		}
		public double WidthOfUpper
		{
			get { return textBoxWithWidthOfUpper.ValueDouble; }
			set { textBoxWithWidthOfUpper.ValueDouble = value; }
		}
		public double WidthOfLower
		{
			get { return textBoxWithWidthOfLower.ValueDouble; }
			set { textBoxWithWidthOfLower.ValueDouble = value; }
		}

		public double Depth
		{
			get { return textBoxWithDepth.ValueDouble; }
			set { textBoxWithDepth.ValueDouble = value; }
		}
		public double StraightOfUpper
		{
			get { return textBoxWithStraightOfUpper.ValueDouble; }
			set
			{
				textBoxWithStraightOfUpper.ValueDouble = value;
			}
		}
		public double StraightOfLower
		{
			get { return textBoxWithStraightOfLower.ValueDouble; }
			set
			{
				textBoxWithStraightOfLower.ValueDouble = value;
			}
		}

		public virtual void AcquireParameters()
		{
			string pfx = "CmdPanel.General.Figure3DCreatePanel.CubeLean.";
			ArrBasePosition = ValleLia.Application.Parameters.GetInt32(pfx + "ArrBasePosition", 0);
			HeightOfUpper = ValleLia.Application.Parameters.GetDouble(pfx + "HeightOfUpper", 800);
			WidthOfUpper = ValleLia.Application.Parameters.GetDouble(pfx + "WidthOfUpper", 800);
			// The lower-face values use the keys "Height" and "Width" rather than names ending in
			// "OfLower"; UpdateParameters uses the same keys, so both methods must change
			// together. With the defaults (800/800 upper, 1000/1000 lower, Depth 1000, straights
			// 0), CheckParameters passes.
			HeightOfLower = ValleLia.Application.Parameters.GetDouble(pfx + "Height", 1000);
			WidthOfLower = ValleLia.Application.Parameters.GetDouble(pfx + "Width", 1000);
			Depth = ValleLia.Application.Parameters.GetDouble(pfx + "Depth", 1000);
			StraightOfUpper = ValleLia.Application.Parameters.GetDouble(pfx + "StraightOfUpper", 0);
			StraightOfLower = ValleLia.Application.Parameters.GetDouble(pfx + "StraightOfLower", 0);
		}

		/// <summary>
		/// Writes back under exactly the keys AcquireParameters reads; a key renamed in only one
		/// place would silently fall back to its default on the next load.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string pfx = "CmdPanel.General.Figure3DCreatePanel.CubeLean.";
			ValleLia.Application.Parameters.set_Int32(pfx + "ArrBasePosition", ArrBasePosition);
			ValleLia.Application.Parameters.set_Double(pfx + "HeightOfUpper", HeightOfUpper);
			ValleLia.Application.Parameters.set_Double(pfx + "WidthOfUpper", WidthOfUpper);
			ValleLia.Application.Parameters.set_Double(pfx + "Height", HeightOfLower);
			ValleLia.Application.Parameters.set_Double(pfx + "Width", WidthOfLower);
			ValleLia.Application.Parameters.set_Double(pfx + "Depth", Depth);
			ValleLia.Application.Parameters.set_Double(pfx + "StraightOfUpper", StraightOfUpper);
			ValleLia.Application.Parameters.set_Double(pfx + "StraightOfLower", StraightOfLower);
		}

		/// <summary>
		/// Every check runs even after an earlier one fails, so errs collects all messages at once;
		/// errs may be null when only the pass/fail result is wanted. Face sizes and Depth must be
		/// at least 0.01, while the straight lengths may be 0 but not negative.
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			bool bret = true;
			if (WidthOfLower < 0.01)
			{
				bret = false;
				if (errs != null)
					errs.Add("下面の横に0以下の数値は指定できません");
			}
			if (WidthOfUpper < 0.01)
			{
				bret = false;
				if (errs != null)
					errs.Add("上面の横に0以下の数値は指定できません");
			}
			if (HeightOfLower < 0.01)
			{
				bret = false;
				if (errs != null)
					errs.Add("下面の縦に0以下の数値は指定できません");
			}
			if (HeightOfUpper < 0.01)
			{
				bret = false;
				if (errs != null)
					errs.Add("上面の縦に0以下の数値は指定できません");
			}
			if (Depth < 0.01)
			{
				bret = false;
				if (errs != null)
					errs.Add("高さに0以下の数値は指定できません");
			}
			if (StraightOfUpper < 0)
			{
				bret = false;
				if (errs != null)
					errs.Add("上部側の直部長さに0未満の数値は指定できません");
			}
			if (StraightOfLower < 0)
			{
				bret = false;
				if (errs != null)
					errs.Add("下部側の直部長さに0未満の数値は指定できません");
			}
			{
				// 直線部長さが高さを超えていないかのチェック
				double t = StraightOfLower + StraightOfUpper;
				if (t > Depth)
				{
					bret = false;
					if (errs != null)
						errs.Add("高さは上部側の直部長さと下部側の直部長さの合計値以上である必要があります");
				}
			}
			return bret;
		}

		/// <summary>
		/// Registers all seven fields in group 0 in the same order as the layout, so Enter moves
		/// upper height, upper width, lower height, lower width, Depth, then the two straight
		/// lengths.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(textBoxWithHeightOfUpper, 0);
			list.Add(textBoxWithWidthOfUpper, 0);
			list.Add(textBoxWithHeightOfLower, 0);
			list.Add(textBoxWithWidthOfLower, 0);
			list.Add(textBoxWithDepth, 0);
			list.Add(textBoxWithStraightOfUpper, 0);
			list.Add(textBoxWithStraightOfLower, 0);
		}

		#region ValueChanged
		/// <summary>
		/// Holds the text of whichever field was entered most recently; each Enter handler
		/// overwrites it.
		/// </summary>
		string textBak;

		private void textBoxWithHeightOfUpper_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWithHeightOfUpper.Text;

		}

		/// <summary>
		/// Raised on every leave with the panel as sender, whether or not the text changed.
		/// </summary>
		private void textBoxWithHeightOfUpper_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void textBoxWithWidthOfUpper_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWithWidthOfUpper.Text;
		}

		private void textBoxWithWidthOfUpper_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void textBoxWithHeightOfLower_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWithHeightOfLower.Text;
		}

		private void textBoxWithHeightOfLower_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void textBoxWithWidthOfLower_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWithWidthOfLower.Text;
		}

		private void textBoxWithWidthOfLower_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void textBoxWithDepth_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWithDepth.Text;
		}

		private void textBoxWithDepth_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void textBoxWithStraightOfUpper_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWithStraightOfUpper.Text;
		}

		private void textBoxWithStraightOfUpper_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}

		private void textBoxWithStraightOfLower_Enter(object sender, EventArgs e)
		{
			textBak = textBoxWithStraightOfLower.Text;
		}

		private void textBoxWithStraightOfLower_Leave(object sender, EventArgs e)
		{
			raise_ParamChanged(this, e);
		}


		#endregion
	}
}
