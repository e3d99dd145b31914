/*
 * A view-picker panel with ten view buttons, a look-down/look-up radio pair and an isometric
 * checkbox. It can sit inside a context menu or a viewport bar. A button click turns the pressed
 * button and the current options into ValueListsIndex and IsLookUp, then raises ViewButtonClicked.
 * The radio and checkbox changes are written straight to StaticSettings. The constructor flag
 * picks which settings the panel reads and writes, and whether the isometric checkbox is shown.
 * CreateContextMenuStrip builds a menu around the panel and turns each click into a command
 * string.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Forms;

public class ViewportBarMenuPanel : UserControl
{
	private FlatButton buttonLeftRear;

	private FlatButton buttonRear;

	private FlatButton buttonRightRear;

	private FlatButton buttonRight;

	private FlatButton buttonPlane;

	private FlatButton buttonLeft;

	private FlatButton buttonRightFront;

	private FlatButton buttonFront;

	private FlatButton buttonLeftFront;

	private FlatButton buttonBottom;

	private CheckBox checkBoxIsometric;

	private RadioButton radioLookDown;

	private RadioButton radioLookUp;

	private Label labelTitle;

	private Container components = null;

	public ContextMenuStrip ContextMenu;

	/// <summary>
	/// Re-entrancy guard. Each radio handler sets the other radio, and without this flag that
	/// change would re-enter the first handler.
	/// </summary>
	private bool isStopRadioEvent;

	private bool isViewportBar;

	private ToolStripControlHost hostMenuItem;

	/// <summary>
	/// Set by Button_Click to a value from 0 to 13. Values 10 to 13 are chosen only when the
	/// isometric checkbox is visible and checked.
	/// </summary>
	public int ValueListsIndex;

	/// <summary>
	/// Only the four diagonal buttons can set this to true; every other button leaves it false.
	/// </summary>
	public bool IsLookUp;

	public bool ShowIsometricCheckBox
	{
		set
		{
			if (checkBoxIsometric.Visible != value)
			{
				// For example, a 90-pixel checkbox and a 60-pixel radio give 30, so the panel
				// widens by 30 when the checkbox is shown. The Visible check above stops repeated
				// sets from changing the width twice.
				int widthChange = checkBoxIsometric.Width - radioLookDown.Width;
				if (value)
				{
					base.Width += widthChange;
					checkBoxIsometric.Visible = true;
				}
				else
				{
					checkBoxIsometric.Visible = false;
					base.Width -= widthChange;
				}
			}
		}
	}

	public ToolStripControlHost HostMenuItem
	{
		set
		{
			hostMenuItem = value;
			if (value != null)
			{
				// The child controls receive the mouse-enter events, not the panel. Each one is
				// therefore wired to select the hosting menu item.
				foreach (Control control in Controls)
				{
					control.MouseEnter += ViewportBarMenuPanel_MouseEnter;
				}
			}
		}
	}

	public string Title
	{
		set
		{
			// This is the vertical space the title takes up. The other controls are shifted by it
			// and the panel is resized by it, so hiding and showing the title cancel each other
			// out.
			int titleHeight = labelTitle.Margin.Bottom + labelTitle.Size.Height;
			if (string.IsNullOrEmpty(value))
			{
				// If the title is already hidden, return here. Otherwise a second empty title
				// would shift the controls up again.
				if (!labelTitle.Visible)
				{
					return;
				}
				labelTitle.Visible = false;
				foreach (Control control in Controls)
				{
					if (control != labelTitle)
					{
						control.Top -= titleHeight;
					}
				}
				base.Height -= titleHeight;
			}
			else
			{
				if (!labelTitle.Visible)
				{
					base.Height += titleHeight;
					foreach (Control control2 in Controls)
					{
						if (control2 != labelTitle)
						{
							control2.Top += titleHeight;
						}
					}
					labelTitle.Visible = true;
				}
				labelTitle.Text = value;
			}
		}
	}

	public event EventHandler ViewButtonClicked;

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	public ViewportBarMenuPanel(bool isViewportBar)
	{
		try
		{
			InitializeComponent();
			((Label)buttonLeftRear).BorderStyle = BorderStyle.FixedSingle;
			((Label)buttonRightRear).BorderStyle = BorderStyle.FixedSingle;
			((Label)buttonRightFront).BorderStyle = BorderStyle.FixedSingle;
			((Label)buttonLeftFront).BorderStyle = BorderStyle.FixedSingle;
			// Applies the default font after InitializeComponent, so it overrides the font loaded
			// from resources.
			DpiHelper.SetupDefaultFont(this);
			this.isViewportBar = isViewportBar;
			// A viewport-bar panel uses its own look-up setting and offers the isometric option.
			// Any other panel uses the shading setting and hides the checkbox.
			if (isViewportBar)
			{
				radioLookUp.Checked = StaticSettings.IsLookupInViewportBar;
				ShowIsometricCheckBox = true;
				checkBoxIsometric.Checked = StaticSettings.IsTrueIsometricView;
			}
			else
			{
				radioLookUp.Checked = StaticSettings.IsLookupInShading;
				ShowIsometricCheckBox = false;
			}
		}
		catch
		{
			// Releases the partly built control before rethrowing, so a failed constructor does
			// not leave window handles behind.
			base.Dispose(true);
			throw;
		}
	}

	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ViewportBarMenuPanel));
		buttonLeftRear = new FlatButton();
		buttonRear = new FlatButton();
		buttonRightRear = new FlatButton();
		buttonRight = new FlatButton();
		buttonPlane = new FlatButton();
		buttonLeft = new FlatButton();
		buttonRightFront = new FlatButton();
		buttonFront = new FlatButton();
		buttonLeftFront = new FlatButton();
		buttonBottom = new FlatButton();
		radioLookDown = new RadioButton();
		radioLookUp = new RadioButton();
		checkBoxIsometric = new CheckBox();
		labelTitle = new Label();
		SuspendLayout();
		componentResourceManager.ApplyResources(buttonLeftRear, "buttonLeftRear");
		buttonLeftRear.Name = "buttonLeftRear";
		buttonLeftRear.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonLeftRear.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonLeftRear.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonRear, "buttonRear");
		buttonRear.FlatStyle = false;
		buttonRear.Name = "buttonRear";
		buttonRear.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonRear.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonRear.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonRightRear, "buttonRightRear");
		buttonRightRear.Name = "buttonRightRear";
		buttonRightRear.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonRightRear.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonRightRear.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonRight, "buttonRight");
		buttonRight.FlatStyle = false;
		buttonRight.Name = "buttonRight";
		buttonRight.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonRight.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonRight.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonPlane, "buttonPlane");
		buttonPlane.FlatStyle = false;
		buttonPlane.Name = "buttonPlane";
		buttonPlane.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonPlane.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonPlane.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonLeft, "buttonLeft");
		buttonLeft.FlatStyle = false;
		buttonLeft.Name = "buttonLeft";
		buttonLeft.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonLeft.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonLeft.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonRightFront, "buttonRightFront");
		buttonRightFront.Name = "buttonRightFront";
		buttonRightFront.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonRightFront.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonRightFront.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonFront, "buttonFront");
		buttonFront.FlatStyle = false;
		buttonFront.Name = "buttonFront";
		buttonFront.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonFront.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonFront.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonLeftFront, "buttonLeftFront");
		buttonLeftFront.Name = "buttonLeftFront";
		buttonLeftFront.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonLeftFront.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonLeftFront.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(buttonBottom, "buttonBottom");
		buttonBottom.FlatStyle = false;
		buttonBottom.Name = "buttonBottom";
		buttonBottom.TextHorizontalAlignment = FlatButton.TextAlignment.far;
		buttonBottom.TextVerticalAlignment = FlatButton.TextAlignment.far;
		buttonBottom.ButtonClick += Button_Click;
		componentResourceManager.ApplyResources(radioLookDown, "radioLookDown");
		radioLookDown.Checked = true;
		radioLookDown.Name = "radioLookDown";
		radioLookDown.TabStop = true;
		radioLookDown.UseVisualStyleBackColor = true;
		radioLookDown.CheckedChanged += RadioLookDown_CheckedChanged;
		componentResourceManager.ApplyResources(radioLookUp, "radioLookUp");
		radioLookUp.Name = "radioLookUp";
		radioLookUp.UseVisualStyleBackColor = true;
		radioLookUp.CheckedChanged += RadioLookUp_CheckedChanged;
		componentResourceManager.ApplyResources(checkBoxIsometric, "checkBoxIsometric");
		checkBoxIsometric.Name = "checkBoxIsometric";
		checkBoxIsometric.UseVisualStyleBackColor = true;
		checkBoxIsometric.CheckedChanged += CheckBoxIsometric_CheckedChanged;
		componentResourceManager.ApplyResources(labelTitle, "labelTitle");
		labelTitle.Name = "labelTitle";
		componentResourceManager.ApplyResources(this, "$this");
		base.AutoScaleMode = AutoScaleMode.Dpi;
		base.Controls.Add(labelTitle);
		base.Controls.Add(checkBoxIsometric);
		base.Controls.Add(radioLookUp);
		base.Controls.Add(radioLookDown);
		base.Controls.Add(buttonBottom);
		base.Controls.Add(buttonRightFront);
		base.Controls.Add(buttonFront);
		base.Controls.Add(buttonLeftFront);
		base.Controls.Add(buttonRight);
		base.Controls.Add(buttonPlane);
		base.Controls.Add(buttonLeft);
		base.Controls.Add(buttonRightRear);
		base.Controls.Add(buttonRear);
		base.Controls.Add(buttonLeftRear);
		base.Name = "ViewportBarMenuPanel";
		ResumeLayout(performLayout: false);
		PerformLayout();
	}

	public static ContextMenuStrip CreateContextMenuStrip(bool isViewportBar)
	{
		ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
		ToolStripMenuItem toolStripMenuItem = MainForm.CreateCommandMenuItem("Cmd.Drawing.ViewportBarShow.Add", null, "追加表示");
		// CreateCommandMenuItem may return null; in that case the entry is left out and the rest
		// of the menu is still built.
		if (toolStripMenuItem != null)
		{
			contextMenuStrip.Items.Add(toolStripMenuItem);
		}
		ToolStripMenuItem toolStripMenuItem2 = MainForm.CreateCommandMenuItem("Cmd.Drawing.ViewportBarShow.Remove", null, "非表示");
		if (toolStripMenuItem2 != null)
		{
			contextMenuStrip.Items.Add(toolStripMenuItem2);
		}
		contextMenuStrip.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
		ViewportBarMenuPanel viewportBarMenuPanel = new ViewportBarMenuPanel(isViewportBar);
		ToolStripControlHost toolStripControlHost = new ToolStripControlHost(viewportBarMenuPanel);
		// An empty title hides the label and shrinks the panel by the title's height.
		viewportBarMenuPanel.Title = "";
		viewportBarMenuPanel.BackColor = Color.Transparent;
		// The menu is stored on the panel so the click handler can close it.
		viewportBarMenuPanel.ContextMenu = contextMenuStrip;
		viewportBarMenuPanel.HostMenuItem = toolStripControlHost;
		viewportBarMenuPanel.ViewButtonClicked += ContextMenuStrip_ButtonClicked;
		contextMenuStrip.Items.Add(toolStripControlHost);
		return contextMenuStrip;
	}

	private static void ContextMenuStrip_ButtonClicked(object @object, EventArgs e)
	{
		((ViewportBarMenuPanel)@object).ContextMenu.Close();
		// For example, pressing the right-front button with look-up and isometric both on sends
		// "Cmd.Drawing.ViewportBarShow|10|True".
		MainForm.OnCommand(string.Format("Cmd.Drawing.ViewportBarShow|{0}|{1}", ((ViewportBarMenuPanel)@object).ValueListsIndex, ((ViewportBarMenuPanel)@object).IsLookUp));
	}

	private void Button_Click(object sender, EventArgs e)
	{
		// The checkbox counts only while it is visible, so a panel that is not a viewport bar
		// never yields 10 to 13.
		bool isometric = ((checkBoxIsometric.Visible && checkBoxIsometric.Checked) ? true : false);
		IsLookUp = false;
		if (sender == buttonPlane)
		{
			ValueListsIndex = 0;
		}
		else if (sender == buttonFront)
		{
			ValueListsIndex = 1;
		}
		else if (sender == buttonRight)
		{
			ValueListsIndex = 2;
		}
		else if (sender == buttonLeft)
		{
			ValueListsIndex = 3;
		}
		else if (sender == buttonRear)
		{
			ValueListsIndex = 4;
		}
		else if (sender == buttonBottom)
		{
			ValueListsIndex = 5;
		}
		else if (sender == buttonRightFront)
		{
			IsLookUp = radioLookUp.Checked;
			if (isometric)
			{
				ValueListsIndex = 10;
			}
			else
			{
				ValueListsIndex = 6;
			}
		}
		else if (sender == buttonLeftFront)
		{
			IsLookUp = radioLookUp.Checked;
			if (isometric)
			{
				ValueListsIndex = 11;
			}
			else
			{
				ValueListsIndex = 7;
			}
		}
		else if (sender == buttonRightRear)
		{
			IsLookUp = radioLookUp.Checked;
			if (isometric)
			{
				ValueListsIndex = 12;
			}
			else
			{
				ValueListsIndex = 8;
			}
		}
		else if (sender == buttonLeftRear)
		{
			IsLookUp = radioLookUp.Checked;
			if (isometric)
			{
				ValueListsIndex = 13;
			}
			else
			{
				ValueListsIndex = 9;
			}
		}
		else
		{
			// Any other sender falls back to 0, the same index as buttonPlane.
			ValueListsIndex = 0;
		}
		// Raises the event with null event arguments.
		this.ViewButtonClicked?.Invoke(this, null);
	}

	private void RadioLookDown_CheckedChanged(object sender, EventArgs e)
	{
		if (!isStopRadioEvent)
		{
			isStopRadioEvent = true;
			radioLookUp.Checked = !radioLookDown.Checked;
			isStopRadioEvent = false;
		}
	}

	private void RadioLookUp_CheckedChanged(object sender, EventArgs e)
	{
		if (isStopRadioEvent)
		{
			return;
		}
		isStopRadioEvent = true;
		// The flag is set first, so this assignment does not trigger the handler again. The new
		// state is then saved to the setting that matches this panel's kind.
		radioLookDown.Checked = !radioLookUp.Checked;
		if (isViewportBar)
		{
			StaticSettings.IsLookupInViewportBar = radioLookUp.Checked;
		}
		else
		{
			StaticSettings.IsLookupInShading = radioLookUp.Checked;
		}
		isStopRadioEvent = false;
	}

	private void CheckBoxIsometric_CheckedChanged(object sender, EventArgs e)
	{
		StaticSettings.IsTrueIsometricView = checkBoxIsometric.Checked;
	}

	private void ViewportBarMenuPanel_MouseEnter(object sender, EventArgs e)
	{
		// Selecting the host item keeps the menu's highlight on the panel while the mouse is over
		// it.
		hostMenuItem?.Select();
	}

	protected override void OnMouseEnter(EventArgs e)
	{
		base.OnMouseEnter(e);
		ViewportBarMenuPanel_MouseEnter(this, e);
	}
}
