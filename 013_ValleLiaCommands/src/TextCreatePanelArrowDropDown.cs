/*
 * A small modeless tool window for editing arrow width, length and diameter, plus an optional
 * first-line-base check box. The owner fills its properties, shows it, and reads the values back
 * when DropDownClosed fires. Enter and Escape both close the window. While it is shown, the window
 * is registered with the application's form manager.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands
{
	public class TextCreatePanelArrowDropDown : Form, ValleLia.Forms.IMoveFocusByEnterKey
	{
		public event EventHandler DropDownClosed;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxArrowWidth;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxArrowLength;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxArrowDiameter;
		private CheckBox checkBoxFirstLineBase;
		private System.ComponentModel.Container components = null;

		public TextCreatePanelArrowDropDown()
		{
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				// Starts hidden, so the form shrinks to leave the check box out; an owner that
				// wants it sets this property back to true.
				this.ShowFirstLineBaseCheckBox = false;
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextCreatePanelArrowDropDown));
			this.textBoxArrowLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxArrowWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxArrowDiameter = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxFirstLineBase = new CheckBox();
			this.SuspendLayout();
			// 
			// textBoxArrowLength
			// 
			resources.ApplyResources(this.textBoxArrowLength, "textBoxArrowLength");
			this.textBoxArrowLength.Name = "textBoxArrowLength";
			this.textBoxArrowLength.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// textBoxArrowWidth
			// 
			resources.ApplyResources(this.textBoxArrowWidth, "textBoxArrowWidth");
			this.textBoxArrowWidth.Name = "textBoxArrowWidth";
			this.textBoxArrowWidth.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// textBoxArrowDiameter
			// 
			resources.ApplyResources(this.textBoxArrowDiameter, "textBoxArrowDiameter");
			this.textBoxArrowDiameter.Name = "textBoxArrowDiameter";
			this.textBoxArrowDiameter.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// checkBoxFirstLineBase
			// 
			resources.ApplyResources(this.checkBoxFirstLineBase, "checkBoxFirstLineBase");
			this.checkBoxFirstLineBase.Name = "checkBoxFirstLineBase";
			this.checkBoxFirstLineBase.UseVisualStyleBackColor = true;
			// 
			// TextCreatePanelArrowDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.checkBoxFirstLineBase);
			this.Controls.Add(this.textBoxArrowDiameter);
			this.Controls.Add(this.textBoxArrowLength);
			this.Controls.Add(this.textBoxArrowWidth);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "TextCreatePanelArrowDropDown";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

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

		public double ArrowWidth
		{
			get { return this.textBoxArrowWidth.ValueDouble; }
			set { this.textBoxArrowWidth.ValueDouble = value; }
		}

		public double ArrowLength
		{
			get { return this.textBoxArrowLength.ValueDouble; }
			set { this.textBoxArrowLength.ValueDouble = value; }
		}

		public double ArrowDiameter
		{
			get { return this.textBoxArrowDiameter.ValueDouble; }
			set { this.textBoxArrowDiameter.ValueDouble = value; }
		}

		/// <summary>
		/// 表示時、幅、長さ、直径文本ボックスの有効、無効属性
		/// </summary>
		public ValleLia.Drawing.EdgeMark.Type ArrowType
		{
			set
			{
				// NONE disables all sizes, CIRCLE and FillSquare use only the diameter, every other
				// type uses width and length.
				switch (value)
				{
					case ValleLia.Drawing.EdgeMark.Type.None:
						this.textBoxArrowWidth.Enabled = false;
						this.textBoxArrowLength.Enabled = false;
						this.textBoxArrowDiameter.Enabled = false;
						break;
					case ValleLia.Drawing.EdgeMark.Type.CIRCLE:
					case ValleLia.Drawing.EdgeMark.Type.FillSquare:
						this.textBoxArrowWidth.Enabled = false;
						this.textBoxArrowLength.Enabled = false;
						this.textBoxArrowDiameter.Enabled = true;
						break;
					default:
						this.textBoxArrowWidth.Enabled = true;
						this.textBoxArrowLength.Enabled = true;
						this.textBoxArrowDiameter.Enabled = false;
						break;
				}
			}
		}

		public bool ShowFirstLineBaseCheckBox
		{
			get { return this.checkBoxFirstLineBase.Visible; }
			set
			{
				this.checkBoxFirstLineBase.Visible = value;
				// For example, with Top 80, Height 20 and a form height of 90, the bottom is 100,
				// so showing the box grows the form to 110. Hiding it then finds 100 < 110 and
				// shrinks the form back to 90.
				int bottom = checkBoxFirstLineBase.Top + checkBoxFirstLineBase.Height;
				if (value)
				{
					// 表示
					if (bottom > this.Height)
					{
						this.Height += checkBoxFirstLineBase.Height;
					}
				}
				else
				{
					// 非表示
					if (bottom < this.Height)
					{
						this.Height -= checkBoxFirstLineBase.Height;
					}
				}
			}
		}

		public bool CheckedFirstLineBaseCheckBox
		{
			get { return this.checkBoxFirstLineBase.Checked; }
			set { this.checkBoxFirstLineBase.Checked = value; }
		}

		public bool EnabledFirstLineBaseCheckBox
		{
			get { return this.checkBoxFirstLineBase.Enabled; }
			set { this.checkBoxFirstLineBase.Enabled = value; }
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
				// Both keys only close the form and nothing is discarded, because the owner reads
				// the box values when DropDownClosed fires.
				case Keys.Return:
				case Keys.Escape:
					Close();
					return true;
				default:
					return base.ProcessDialogKey(keyData);
			}
		}

		// event
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Registered only once the form is actually shown, and removed again in OnClosed.
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Unregisters before raising the event, so handlers see the form already removed.
			Application.FormManager.Remove(this);
			// 最後にイベントを出してClose処理を通知する
			if (DropDownClosed != null)
				DropDownClosed(null, null);
		}

		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			// The three size boxes join group 0 in width, length, diameter order; the check box is
			// not part of the group.
			list.Add(this.textBoxArrowWidth, 0);
			list.Add(this.textBoxArrowLength, 0);
			list.Add(this.textBoxArrowDiameter, 0);
		}
	}
}
