/*
 * Keeps the settings of an opening-creation panel object in sync with this child control: the
 * constructor copies the panel's radio type, height, width and position into the controls, and the
 * event handlers then write each user change back to it. The field bStarted stays false while the
 * controls are being filled, so change events raised during that copy are not written back.
 * SetControlEnabled ties the width, height and alignment controls to the selected combo item, and
 * the nine alignment buttons behave as one group in which each click checks its own button and
 * clears the other eight.
 */
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Commands;
using Alignment = ValleLia.Drawing.Text.Alignment;

namespace ValleLia.Commands.General
{
	public partial class OpeningCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		#region Constructor

		/// <summary>
		/// The panel argument may be null; the controls then keep their designer defaults and every
		/// handler skips writing back.
		/// </summary>
		public OpeningCreateContextPanel(OpeningCreatePanel panel)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			// Must be false before InitParam runs, because filling the controls can raise their
			// change handlers.
			bStarted = false;
			this.panel = panel;
			InitParam();
		}

		#endregion

		/// <summary>
		/// Registers the height box and then the width box, both in group 0, for Enter-key focus
		/// movement.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(textBoxHeight, 0);
			list.Add(textBoxWidth, 0);
		}

		/// <summary> 
		/// 使用中の
		///  リソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				// components is only set if the designer adds components that need it, so it can
				// still be null here.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/////////////////////////////////////////////////////////////////////////
		#region Handler
		private OpeningCreatePanel panel;
		/// <summary>
		/// False from construction until InitParam finishes; every handler that writes to panel
		/// checks it first.
		/// </summary>
		private bool bStarted;
		#endregion

		/// <summary>
		/// Loads the panel's current values into the controls and then sets bStarted, so handlers
		/// act only on later user edits.
		/// </summary>
		private void InitParam()
		{
			if (panel != null)
			{
				radioTypeComboBox.Selected = panel.RadioType;
				textBoxHeight.ValueDouble = panel.Height;
				textBoxWidth.ValueDouble = panel.Width;

				// All nine buttons are cleared first, so exactly one is left checked after the
				// switch below.
				buttonAlignVLeftTop.Checked = false;
				buttonAlignVTop.Checked = false;
				buttonAlignVRightTop.Checked = false;
				buttonAlignVLeft.Checked = false;
				buttonAlignVCenter.Checked = false;
				buttonAlignVRight.Checked = false;
				buttonAlignVLeftBottom.Checked = false;
				buttonAlignVBottom.Checked = false;
				buttonAlignVRightBottom.Checked = false;
				switch (panel.Position)
				{
				case Alignment.LeftTop:
				// Any Position outside the nine listed values is shown as LeftTop, but
				// panel.Position itself is not changed here.
				default:
					buttonAlignVLeftTop.Checked = true;
					break;
				case Alignment.Top:
					buttonAlignVTop.Checked = true;
					break;
				case Alignment.RightTop:
					buttonAlignVRightTop.Checked = true;
					break;
				case Alignment.Left:
					buttonAlignVLeft.Checked = true;
					break;
				case Alignment.Center:
					buttonAlignVCenter.Checked = true;
					break;
				case Alignment.Right:
					buttonAlignVRight.Checked = true;
					break;
				case Alignment.LeftBottom:
					buttonAlignVLeftBottom.Checked = true;
					break;
				case Alignment.Bottom:
					buttonAlignVBottom.Checked = true;
					break;
				case Alignment.RightBottom:
					buttonAlignVRightBottom.Checked = true;
					break;
				}

				// Runs only when panel is present; with no panel the controls keep their designer
				// enabled state.
				SetControlEnabled();
			}
			// Set even when panel is null, since the handlers test panel separately.
			bStarted = true;
		}

		/// <summary>
		/// Item 0 disables the width, height and alignment group and item 1 enables them; any other
		/// index leaves their state as it is.
		/// </summary>
		private void SetControlEnabled()
		{
			switch (radioTypeComboBox.Selected)
			{
			case 0:
				textBoxHeight.Enabled = false;
				textBoxWidth.Enabled = false;
				groupBox1.Enabled = false;
				break;
			case 1:
				textBoxHeight.Enabled = true;
				textBoxWidth.Enabled = true;
				groupBox1.Enabled = true;
				break;
			}
		}

		/// <summary>
		/// Stores the new index in panel.RadioType first, then updates which controls are enabled.
		/// Before start or with no panel, neither happens.
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (bStarted && panel != null)
			{
				panel.RadioType = radioTypeComboBox.Selected;
				SetControlEnabled();
			}
		}

		/// <summary>
		/// Copies the parsed length into panel.Height on every text change, so the panel always has
		/// the latest value without any separate apply step.
		/// </summary>
		private void textBoxHeight_TextChanged(object sender, EventArgs e)
		{
			if (bStarted && panel != null)
			{
				panel.Height = textBoxHeight.ValueDouble;
			}
		}

		private void textBoxWidth_TextChanged(object sender, EventArgs e)
		{
			if (bStarted && panel != null)
			{
				panel.Width = textBoxWidth.ValueDouble;
			}
		}

		/// <summary>
		/// This and the eight handlers below all follow one pattern: set their own button and clear
		/// the rest, then, once started, store the matching Alignment in panel.Position. The
		/// buttons change state even when there is no panel.
		/// </summary>
		private void buttonAlignVLeftTop_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = true;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.LeftTop;
		}

		private void buttonAlignVTop_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = true;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.Top;
		}

		private void buttonAlignVRightTop_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = true;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.RightTop;
		}

		private void buttonAlignVLeft_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = true;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.Left;
		}

		private void buttonAlignVCenter_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = true;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.Center;
		}

		private void buttonAlignVRight_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = true;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.Right;
		}

		private void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = true;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.LeftBottom;
		}

		private void buttonAlignVBottom_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = true;
			buttonAlignVRightBottom.Checked = false;
			if (bStarted && panel != null) panel.Position = Alignment.Bottom;
		}

		private void buttonAlignVRightBottom_Click(object sender, EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = true;
			if (bStarted && panel != null) panel.Position = Alignment.RightBottom;
		}
	}
}
