/*
 * Lets the user pick an alignment index from 0 to 9 on a tool-window form holding nine position
 * buttons plus an optional Auto button. A click maps the sending button to its index, checks only
 * that button through SelectedIndex, marks the form as selected and closes it. OnClosed then
 * raises Selected once, with the index read back from the buttons. Return or Escape close the form
 * with no selection, so Selected does not fire. The form registers with Application.FormManager
 * when shown and removes itself when closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls;

public class DropDownFormAlignment : Form
{
    protected FlatButton leftTopButton;

    protected FlatButton topButton;

    protected FlatButton rightTopButton;

    protected FlatButton rightButton;

    protected FlatButton centerButton;

    protected FlatButton leftButton;

    protected FlatButton rightBottomButton;

    protected FlatButton bottomButton;

    protected FlatButton leftBottomButton;

    protected FlatButton autoButton;

    private Container? components;

    /// <summary>
    /// Set on the first OnClosed so that Selected can be raised at most once.
    /// </summary>
    private bool closed;

    /// <summary>
    /// Set only by a button click; OnClosed raises Selected only when this is true.
    /// </summary>
    private bool selected;

    private DropDownFormAlignmentSelectedEventHandler? selectedEventHandler;

    public event DropDownFormAlignmentSelectedEventHandler? Selected
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            selectedEventHandler = (DropDownFormAlignmentSelectedEventHandler)Delegate.Combine(selectedEventHandler, value);
            GC.KeepAlive(this);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            selectedEventHandler = (DropDownFormAlignmentSelectedEventHandler)Delegate.Remove(selectedEventHandler, value);
            GC.KeepAlive(this);
        }
    }

    [SpecialName]
    protected void raise_Selected(int value0)
    {
        selectedEventHandler?.Invoke(value0);
    }

    /// <summary>
    /// Indices run by rows from bottom to top and left to right within a row: 0 is left-bottom, 4
    /// is center, 8 is right-top and 9 is Auto. If several buttons are checked the lowest index
    /// wins; if none is checked the result is -1.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            int alignmentIndex = -1;
            if (leftBottomButton.Checked)
            {
                alignmentIndex = 0;
            }
            else if (bottomButton.Checked)
            {
                alignmentIndex = 1;
            }
            else if (rightBottomButton.Checked)
            {
                alignmentIndex = 2;
            }
            else if (leftButton.Checked)
            {
                alignmentIndex = 3;
            }
            else if (centerButton.Checked)
            {
                alignmentIndex = 4;
            }
            else if (rightButton.Checked)
            {
                alignmentIndex = 5;
            }
            else if (leftTopButton.Checked)
            {
                alignmentIndex = 6;
            }
            else if (topButton.Checked)
            {
                alignmentIndex = 7;
            }
            else if (rightTopButton.Checked)
            {
                alignmentIndex = 8;
            }
            else 
            {
                alignmentIndex = autoButton.Checked ? 9 : alignmentIndex;
            }

            GC.KeepAlive(this);
            return alignmentIndex;
        }

        set
        {
            // Each button is checked exactly when value equals its index, so any value outside
            // 0..9, such as -1, unchecks all ten.
            byte direction = (byte)((value == 0) ? 1 : 0);
            leftBottomButton.Checked = direction != 0;
            byte b = (byte)((value == 1) ? 1 : 0);
            bottomButton.Checked = b != 0;
            byte b2 = (byte)((value == 2) ? 1 : 0);
            rightBottomButton.Checked = b2 != 0;
            byte b3 = (byte)((value == 3) ? 1 : 0);
            leftButton.Checked = b3 != 0;
            byte b4 = (byte)((value == 4) ? 1 : 0);
            centerButton.Checked = b4 != 0;
            byte b5 = (byte)((value == 5) ? 1 : 0);
            rightButton.Checked = b5 != 0;
            byte b6 = (byte)((value == 6) ? 1 : 0);
            leftTopButton.Checked = b6 != 0;
            byte b7 = (byte)((value == 7) ? 1 : 0);
            topButton.Checked = b7 != 0;
            byte b8 = (byte)((value == 8) ? 1 : 0);
            rightTopButton.Checked = b8 != 0;
            byte b9 = (byte)((value == 9) ? 1 : 0);
            autoButton.Checked = b9 != 0;
            GC.KeepAlive(this);
        }
    }

    public DropDownFormAlignment([MarshalAs(UnmanagedType.U1)] bool enabledAuto)
    {
        bool constructed = false;
        try
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            // Hiding Auto shrinks the form by that button's height; for example, a form 120 high
            // with a 24-high Auto button becomes 96 high. If anything here throws, the finally
            // block disposes the form.
            if (!enabledAuto)
            {
                autoButton.Visible = false;
                int height = autoButton.Height;
                Height -= height;
            }

            GC.KeepAlive(this);
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Dispose(true);
            }
        }
    }

    private void DisposeComponents()
    {
        // components may be null, in which case nothing is disposed.
        Container? container = components;
        container?.Dispose();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Resources are applied to each button before its image key, name and click handler are set,
    /// so those code values win over the resource values. All ten buttons share Button_ButtonClick,
    /// and only autoButton leaves ShowText at its resource value.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormAlignment));
        leftTopButton = new FlatButton();
        topButton = new FlatButton();
        rightTopButton = new FlatButton();
        rightButton = new FlatButton();
        centerButton = new FlatButton();
        leftButton = new FlatButton();
        rightBottomButton = new FlatButton();
        bottomButton = new FlatButton();
        leftBottomButton = new FlatButton();
        autoButton = new FlatButton();
        SuspendLayout();
        componentResourceManager.ApplyResources(leftTopButton, "leftTopButton");
        leftTopButton.ButtonImageKey = "SteelAlignVLeftTop";
        leftTopButton.Name = "leftTopButton";
        leftTopButton.ShowImage = true;
        leftTopButton.ShowText = false;
        leftTopButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(topButton, "topButton");
        topButton.ButtonImageKey = "SteelAlignVTop";
        topButton.Name = "topButton";
        topButton.ShowImage = true;
        topButton.ShowText = false;
        topButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(rightTopButton, "rightTopButton");
        rightTopButton.ButtonImageKey = "SteelAlignVRightTop";
        rightTopButton.Name = "rightTopButton";
        rightTopButton.ShowImage = true;
        rightTopButton.ShowText = false;
        rightTopButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(rightButton, "rightButton");
        rightButton.ButtonImageKey = "SteelAlignVRight";
        rightButton.Name = "rightButton";
        rightButton.ShowImage = true;
        rightButton.ShowText = false;
        rightButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(centerButton, "centerButton");
        centerButton.ButtonImageKey = "SteelAlignVCenter";
        centerButton.Name = "centerButton";
        centerButton.ShowImage = true;
        centerButton.ShowText = false;
        centerButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(leftButton, "leftButton");
        leftButton.ButtonImageKey = "SteelAlignVLeft";
        leftButton.Name = "leftButton";
        leftButton.ShowImage = true;
        leftButton.ShowText = false;
        leftButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(rightBottomButton, "rightBottomButton");
        rightBottomButton.ButtonImageKey = "SteelAlignVRightBottom";
        rightBottomButton.Name = "rightBottomButton";
        rightBottomButton.ShowImage = true;
        rightBottomButton.ShowText = false;
        rightBottomButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(bottomButton, "bottomButton");
        bottomButton.ButtonImageKey = "SteelAlignVBottom";
        bottomButton.Name = "bottomButton";
        bottomButton.ShowImage = true;
        bottomButton.ShowText = false;
        bottomButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(leftBottomButton, "leftBottomButton");
        leftBottomButton.ButtonImageKey = "SteelAlignVLeftBottom";
        leftBottomButton.Name = "leftBottomButton";
        leftBottomButton.ShowImage = true;
        leftBottomButton.ShowText = false;
        leftBottomButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(autoButton, "autoButton");
        autoButton.ButtonImageKey = "SteelAlignVAuto";
        autoButton.Name = "autoButton";
        autoButton.ShowImage = true;
        autoButton.ButtonClick += Button_ButtonClick;
        componentResourceManager.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        ControlBox = false;
        Controls.Add(autoButton);
        Controls.Add(rightBottomButton);
        Controls.Add(bottomButton);
        Controls.Add(leftBottomButton);
        Controls.Add(rightButton);
        Controls.Add(centerButton);
        Controls.Add(leftButton);
        Controls.Add(rightTopButton);
        Controls.Add(topButton);
        Controls.Add(leftTopButton);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "DropDownFormAlignment";
        ShowIcon = false;
        ShowInTaskbar = false;
        ResumeLayout(false);
    }

    public void CalcBounds(Rectangle cellBounds)
    {
        // Placement is computed by ControlPaint.GetDropDownBounds from the cell rectangle and the
        // form's current size, then applied as the new Bounds.
        Rectangle dropDownBounds = ControlPaint.GetDropDownBounds(cellBounds, Size);
        Bounds = dropDownBounds;
        GC.KeepAlive(this);
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        switch (keyData)
        {
            // Return and Escape both close the form; selected stays false, so OnClosed raises no
            // Selected event.
            case Keys.Return:
            case Keys.Escape:
                Close();
                return true;
            default:
                return base.ProcessDialogKey(keyData);
        }
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // Registers the form with FormManager as a drop-down only after base.OnShown has run.
        Application.FormManager.AddDropDown(this);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Unregistering runs on every call, before the closed guard; the guard only limits
        // Selected to a single raise.
        Application.FormManager.Remove(this);
        if (closed)
        {
            return;
        }

        closed = true;
        if (selected)
        {
            raise_Selected(SelectedIndex);
        }
    }

    /// <summary>
    /// A sender that matches no button leaves -1, which unchecks every button through the setter.
    /// The form still marks itself selected and closes, so Selected fires with -1.
    /// </summary>
    private void Button_ButtonClick(object? sender, EventArgs e)
    {
        int selectedIndex = -1;
        if (sender == leftBottomButton)
        {
            selectedIndex = 0;
        }
        else if (sender == bottomButton)
        {
            selectedIndex = 1;
        }
        else if (sender == rightBottomButton)
        {
            selectedIndex = 2;
        }
        else if (sender == leftButton)
        {
            selectedIndex = 3;
        }
        else if (sender == centerButton)
        {
            selectedIndex = 4;
        }
        else if (sender == rightButton)
        {
            selectedIndex = 5;
        }
        else if (sender == leftTopButton)
        {
            selectedIndex = 6;
        }
        else if (sender == topButton)
        {
            selectedIndex = 7;
        }
        else if (sender == rightTopButton)
        {
            selectedIndex = 8;
        }
        else
        {
            selectedIndex = sender == autoButton ? 9 : selectedIndex;
        }

        SelectedIndex = selectedIndex;
        selected = true;
        Close();
    }

    /// <summary>
    /// On the disposing path the components go first, and base.Dispose(true) runs in finally so the
    /// form is torn down even if that throws. The other path only calls base.Dispose(false).
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
}
