/*
 * Shows a small fixed tool window with a three-by-three grid of image-only FlatButtons, one per
 * alignment position. No click handlers are attached here; the fields are protected, so derived
 * classes can reach the buttons.
 */
using ValleLia.Forms.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	public class ElectricReplaceSymbolAlignmentDropDown : Form
	{
		protected FlatButton alignVRightBottomButton;

		protected FlatButton alignVBottomButton;

		protected FlatButton alignVLeftBottomButton;

		protected FlatButton alignVRightButton;

		protected FlatButton alignVCenterButton;

		protected FlatButton alignVLeftButton;

		protected FlatButton alignVRightTopButton;

		protected FlatButton alignVLeftTopButton;

		protected FlatButton alignVTopButton;

		protected FlatButton buttonAlignVRightBottom;

		protected FlatButton buttonAlignVBottom;

		protected FlatButton buttonAlignVLeftBottom;

		protected FlatButton buttonAlignVRight;

		protected FlatButton buttonAlignVCenter;

		protected FlatButton buttonAlignVLeft;

		protected FlatButton buttonAlignVRightTop;

		protected FlatButton buttonAlignVTop;

		protected FlatButton buttonAlignVLeftTop;

		private Container components;

		public ElectricReplaceSymbolAlignmentDropDown()
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Buttons are 24×22 at columns x = 14, 38, 62 and rows y = 16, 38, 60. Because
		/// StartPosition is Manual, the caller must set Location before showing the window.
		/// </summary>
		private void InitializeComponent()
		{
			this.alignVRightBottomButton = new FlatButton();
			this.alignVBottomButton = new FlatButton();
			this.alignVLeftBottomButton = new FlatButton();
			this.alignVRightButton = new FlatButton();
			this.alignVCenterButton = new FlatButton();
			this.alignVLeftButton = new FlatButton();
			this.alignVRightTopButton = new FlatButton();
			this.alignVTopButton = new FlatButton();
			this.alignVLeftTopButton = new FlatButton();
			this.SuspendLayout();
			this.alignVRightBottomButton.ButtonImageKey = "SteelAlignVRightBottom";
			this.alignVRightBottomButton.Location = new Point(62, 60);
			this.alignVRightBottomButton.Name = "alignVRightBottomButton";
			this.alignVRightBottomButton.ShowImage = true;
			this.alignVRightBottomButton.ShowText = false;
			this.alignVRightBottomButton.Size = new Size(24, 22);
			this.alignVRightBottomButton.TabIndex = 18;
			this.alignVBottomButton.ButtonImageKey = "SteelAlignVBottom";
			this.alignVBottomButton.Location = new Point(38, 60);
			this.alignVBottomButton.Name = "alignVBottomButton";
			this.alignVBottomButton.ShowImage = true;
			this.alignVBottomButton.ShowText = false;
			this.alignVBottomButton.Size = new Size(24, 22);
			this.alignVBottomButton.TabIndex = 17;
			this.alignVLeftBottomButton.ButtonImageKey = "SteelAlignVLeftBottom";
			this.alignVLeftBottomButton.Location = new Point(14, 60);
			this.alignVLeftBottomButton.Name = "alignVLeftBottomButton";
			this.alignVLeftBottomButton.ShowImage = true;
			this.alignVLeftBottomButton.ShowText = false;
			this.alignVLeftBottomButton.Size = new Size(24, 22);
			this.alignVLeftBottomButton.TabIndex = 16;
			this.alignVRightButton.ButtonImageKey = "SteelAlignVRight";
			this.alignVRightButton.Location = new Point(62, 38);
			this.alignVRightButton.Name = "alignVRightButton";
			this.alignVRightButton.ShowImage = true;
			this.alignVRightButton.ShowText = false;
			this.alignVRightButton.Size = new Size(24, 22);
			this.alignVRightButton.TabIndex = 15;
			this.alignVCenterButton.ButtonImageKey = "SteelAlignVCenter";
			this.alignVCenterButton.Location = new Point(38, 38);
			this.alignVCenterButton.Name = "alignVCenterButton";
			this.alignVCenterButton.ShowImage = true;
			this.alignVCenterButton.ShowText = false;
			this.alignVCenterButton.Size = new Size(24, 22);
			this.alignVCenterButton.TabIndex = 14;
			this.alignVLeftButton.ButtonImageKey = "SteelAlignVLeft";
			this.alignVLeftButton.Location = new Point(14, 38);
			this.alignVLeftButton.Name = "alignVLeftButton";
			this.alignVLeftButton.ShowImage = true;
			this.alignVLeftButton.ShowText = false;
			this.alignVLeftButton.Size = new Size(24, 22);
			this.alignVLeftButton.TabIndex = 13;
			this.alignVRightTopButton.ButtonImageKey = "SteelAlignVRightTop";
			this.alignVRightTopButton.Location = new Point(62, 16);
			this.alignVRightTopButton.Name = "alignVRightTopButton";
			this.alignVRightTopButton.ShowImage = true;
			this.alignVRightTopButton.ShowText = false;
			this.alignVRightTopButton.Size = new Size(24, 22);
			this.alignVRightTopButton.TabIndex = 12;
			this.alignVTopButton.ButtonImageKey = "SteelAlignVTop";
			this.alignVTopButton.Location = new Point(38, 16);
			this.alignVTopButton.Name = "alignVTopButton";
			this.alignVTopButton.ShowImage = true;
			this.alignVTopButton.ShowText = false;
			this.alignVTopButton.Size = new Size(24, 22);
			this.alignVTopButton.TabIndex = 11;
			this.alignVLeftTopButton.ButtonImageKey = "SteelAlignVLeftTop";
			this.alignVLeftTopButton.Location = new Point(14, 16);
			this.alignVLeftTopButton.Name = "alignVLeftTopButton";
			this.alignVLeftTopButton.ShowImage = true;
			this.alignVLeftTopButton.ShowText = false;
			this.alignVLeftTopButton.Size = new Size(24, 22);
			this.alignVLeftTopButton.TabIndex = 10;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(98, 98);
			this.ControlBox = false;
			this.Controls.Add(this.alignVRightBottomButton);
			this.Controls.Add(this.alignVBottomButton);
			this.Controls.Add(this.alignVLeftBottomButton);
			this.Controls.Add(this.alignVRightButton);
			this.Controls.Add(this.alignVCenterButton);
			this.Controls.Add(this.alignVLeftButton);
			this.Controls.Add(this.alignVRightTopButton);
			this.Controls.Add(this.alignVTopButton);
			this.Controls.Add(this.alignVLeftTopButton);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ElectricReplaceSymbolAlignmentDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
	}
}
