/*
 * Shows a small tool window with a three-by-three grid of alignment buttons and an optional auto
 * button, and reports the choice back through its two properties. Clicking a grid button calls the
 * BaseAlignment setter, which unchecks all ten buttons and checks one. Clicking the auto button
 * turns manual mode off. Every click then closes the form. Closing removes the form from
 * Application.FormManager and then raises DropDownClosed, so a listener reads BaseAlignment and
 * BaseAlignmentManualed after the new check states are set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Drawing;
using ValleLia.Drawing.Text;

using static ValleLia.Application;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ValleLia.Commands
{
	public class TextCreatePanelAlignmentDropDown : System.Windows.Forms.Form
	{
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
		protected ValleLia.Forms.Controls.FlatButton buttonAlignVAuto;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// When false, the auto button is hidden and the BaseAlignmentManualed setter does nothing,
		/// so BaseAlignmentManualed always reads true.
		/// </summary>
		private bool autoCheckEnabled;

		public TextCreatePanelAlignmentDropDown(bool autoCheckEnabled)
		{
			InitializeComponent();

			this.autoCheckEnabled = autoCheckEnabled;

			// Without the auto button, the grid is moved to new positions and the form is shrunk
			// to 92x86 before DPI conversion. Columns sit 24 apart (9, 33, 57) and rows sit 22
			// apart (9, 31, 53). Unchecking the auto button here makes BaseAlignmentManualed true
			// from the start.
			if(!autoCheckEnabled)
			{
				SuspendLayout();

				buttonAlignVAuto.Visible = false;
				buttonAlignVAuto.Checked = false;

				buttonAlignVLeftTop.Location = Application.DpiHelper.ToDevice(new Point(9  , 9));
				buttonAlignVTop.Location     = Application.DpiHelper.ToDevice(new Point(33 , 9));
				buttonAlignVRightTop.Location = Application.DpiHelper.ToDevice(new Point(57 , 9));

				buttonAlignVLeft.Location   = Application.DpiHelper.ToDevice(new Point( 9 , 31));
				buttonAlignVCenter.Location   = Application.DpiHelper.ToDevice(new Point(33 , 31));
				buttonAlignVRight.Location    = Application.DpiHelper.ToDevice(new Point(57 , 31));

				buttonAlignVLeftBottom.Location = Application.DpiHelper.ToDevice(new Point(9 , 53));
				buttonAlignVBottom.Location= Application.DpiHelper.ToDevice(new Point(33 , 53));
				buttonAlignVRightBottom.Location = Application.DpiHelper.ToDevice(new Point(57 , 53));

				Size = Application.DpiHelper.ToDevice(new Size(92 , 86));

				// Passing false applies the suspended changes without forcing an immediate layout
				// pass.
				ResumeLayout(false);
			}
		}

		// Form 重写 Dispose，以清理组件列表。
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The return inside try stops base.Dispose(false) from also running after the finally
			// block has already called base.Dispose(true).
			if (disposing)
			{
				try
				{
					if (components != null)
						components.Dispose();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		/// <summary>
		/// Each button gets its resources, an image key and its own click handler. Only the auto
		/// button leaves ShowText at its default value.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextCreatePanelAlignmentDropDown));
			this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVAuto = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// buttonAlignVLeftTop
			// 
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVRightTop
			// 
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVRight
			// 
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVLeft
			// 
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// buttonAlignVRightBottom
			// 
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVAuto
			// 
			resources.ApplyResources(this.buttonAlignVAuto, "buttonAlignVAuto");
			this.buttonAlignVAuto.ButtonImageKey = "SteelAlignVAuto";
			this.buttonAlignVAuto.Name = "buttonAlignVAuto";
			this.buttonAlignVAuto.ShowImage = true;
			this.buttonAlignVAuto.Click += new System.EventHandler(this.buttonAlignVAuto_Click);
			// 
			// TextCreatePanelAlignmentDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.buttonAlignVAuto);
			this.Controls.Add(this.buttonAlignVRightBottom);
			this.Controls.Add(this.buttonAlignVBottom);
			this.Controls.Add(this.buttonAlignVLeftBottom);
			this.Controls.Add(this.buttonAlignVRight);
			this.Controls.Add(this.buttonAlignVCenter);
			this.Controls.Add(this.buttonAlignVLeft);
			this.Controls.Add(this.buttonAlignVRightTop);
			this.Controls.Add(this.buttonAlignVTop);
			this.Controls.Add(this.buttonAlignVLeftTop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextCreatePanelAlignmentDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Raised from OnClosed after the form has left FormManager, for every close: a button
		/// click, Return or Escape.
		/// </summary>
		public event System.EventHandler DropDownClosed;

		public ValleLia.Drawing.Text.Alignment BaseAlignment
		{
			// Buttons are tested in a fixed order and the first checked one wins. VLeftTop is
			// never tested; it is the fallback when nothing is checked. For example, after
			// BaseAlignmentManualed is set to false, all grid buttons are clear and this returns
			// VLeftTop.
			get
			{
				if(buttonAlignVTop.Checked)
					return ValleLia.Drawing.Text.Alignment.VTop;
				if(buttonAlignVRightTop.Checked)
					return ValleLia.Drawing.Text.Alignment.VRightTop;
				if(buttonAlignVLeft.Checked)
					return ValleLia.Drawing.Text.Alignment.VLeft;
				if(buttonAlignVCenter.Checked)
					return ValleLia.Drawing.Text.Alignment.VCenter;
				if(buttonAlignVRight.Checked)
					return ValleLia.Drawing.Text.Alignment.VRight;
				if(buttonAlignVLeftBottom.Checked)
					return ValleLia.Drawing.Text.Alignment.VLeftBottom;
				if(buttonAlignVBottom.Checked)
					return ValleLia.Drawing.Text.Alignment.VBottom;
				if(buttonAlignVRightBottom.Checked)
					return ValleLia.Drawing.Text.Alignment.VRightBottom;

				return ValleLia.Drawing.Text.Alignment.VLeftTop;
			}
			set
			{
				// The auto button is cleared too, so assigning any alignment leaves
				// BaseAlignmentManualed true. A value outside the nine cases leaves nothing
				// checked, and the getter then reads VLeftTop.
				buttonAlignVAuto.Checked = false;
				buttonAlignVLeftTop.Checked = false;
				buttonAlignVTop.Checked = false;
				buttonAlignVRightTop.Checked = false;
				buttonAlignVLeft.Checked = false;
				buttonAlignVCenter.Checked = false;
				buttonAlignVRight.Checked = false;
				buttonAlignVLeftBottom.Checked = false;
				buttonAlignVBottom.Checked = false;
				buttonAlignVRightBottom.Checked = false;

				switch(value)
				{
					case ValleLia.Drawing.Text.Alignment.VLeftBottom:
						buttonAlignVLeftBottom.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VBottom:
						buttonAlignVBottom.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VRightBottom:
						buttonAlignVRightBottom.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VLeft:
						buttonAlignVLeft.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VCenter:
						buttonAlignVCenter.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VRight:
						buttonAlignVRight.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VLeftTop:
						buttonAlignVLeftTop.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VTop:
						buttonAlignVTop.Checked = true;
						break;
					case ValleLia.Drawing.Text.Alignment.VRightTop:
						buttonAlignVRightTop.Checked = true;
						break;
				}
			}
		}

		public bool BaseAlignmentManualed
		{
			get
			{
				// Manual mode is simply the inverse of the auto button's check state.
				return !buttonAlignVAuto.Checked;
			}
			set
			{
				// Setting false checks auto and clears the grid. Setting true only unchecks auto
				// and leaves the grid as it was, which may be empty.
				if(autoCheckEnabled)
				{
					buttonAlignVAuto.Checked = !value;

					if(!BaseAlignmentManualed)
					{
						buttonAlignVLeftTop.Checked = false;
						buttonAlignVTop.Checked = false;
						buttonAlignVRightTop.Checked = false;
						buttonAlignVLeft.Checked = false;
						buttonAlignVCenter.Checked = false;
						buttonAlignVRight.Checked = false;
						buttonAlignVLeftBottom.Checked = false;
						buttonAlignVBottom.Checked = false;
						buttonAlignVRightBottom.Checked = false;
					}
				}
			}
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			// This registration pairs with the Remove call in OnClosed.
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(System.EventArgs e)
		{
			// The base close runs first, then removal from FormManager, then the event, so
			// listeners see a deregistered form.
			base.OnClosed(e);
			Application.FormManager.Remove(this);
			if(DropDownClosed != null)
				DropDownClosed(this, e);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			// Return and Escape both close without changing the selection. Returning true marks
			// the key as handled.
			switch(keyData)
			{
				case Keys.Return:
				case Keys.Escape:
					Close();
					return true;
				default:
					return base.ProcessDialogKey(keyData);
			}
		}

		/// <summary>
		/// Each grid handler stores its alignment before closing, so DropDownClosed listeners read
		/// the new value.
		/// </summary>
		protected void buttonAlignVLeftTop_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VLeftTop;

			Close();
		}

		protected void buttonAlignVTop_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VTop;

			Close();
		}

		protected void buttonAlignVRightTop_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VRightTop;

			Close();
		}

		protected void buttonAlignVLeft_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VLeft;

			Close();
		}

		protected void buttonAlignVCenter_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VCenter;

			Close();
		}

		protected void buttonAlignVRight_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VRight;
			
			Close();
		}

		protected void buttonAlignVLeftBottom_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VLeftBottom;

			Close();
		}

		protected void buttonAlignVBottom_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VBottom;

			Close();
		}

		protected void buttonAlignVRightBottom_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = ValleLia.Drawing.Text.Alignment.VRightBottom;

			Close();
		}

		protected void buttonAlignVAuto_Click(object sender, System.EventArgs e)
		{
			// This has effect only when autoCheckEnabled is true; otherwise the button is hidden
			// and the setter ignores the value.
			BaseAlignmentManualed = false;

			Close();
		}
	}
}
