/*
 * Shows a list of zones as a column of flat buttons, one per ZoneData, and reports the chosen row
 * through Selected. The caller sets the form width, then calls SetItems, which sizes the client
 * area, then CalcBounds, which reads that size to place the form against a cell. A click raises
 * Selected with the button's row and closes the form. Return or Escape closes it without raising
 * Selected. While shown, the form is registered with Application.FormManager as a drop-down.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls;

public partial class DropDownFormZone : Form
{
  public DropDownFormZone()
  {
    try
    {
      SuspendLayout();
      SizeF scale = new(96f, 96f);
      AutoScaleDimensions = scale;

      AutoScaleMode = AutoScaleMode.Dpi;
      ControlBox = false;
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "DropDownFormZone";
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;

      ResumeLayout(false);
      Application.DpiHelper.SetupDefaultFont(this);
    }
    catch
    {
      Dispose(true);
      throw;
    }
  }

  public void SetItems(ZoneCategory zoneCategory, int selected)
  {
    // Each row spans the current form width, so Width must be set before this call. Y moves down
    // by one row height per item.
    Rectangle rect = new()
    {
      X = 0,
      Y = 0,
      Width = Width,
      Height = Application.DpiHelper.ToDevice(44)
    };
    EventHandler onButtonClick = Button_Click;

    // プルダウン表示用
    FlatButton comboBox;
    int num = 0;
    foreach (ZoneData datum in zoneCategory)
    {
      // TabIndex holds the row number that Button_Click reports. A selected value outside 0 to
      // count-1 leaves every button unchecked.
      comboBox = new FlatButton
      {
        UseMnemonic = false,
        ButtonText = datum.Name,
        IconColor = datum.Color,
        ShowText = true,
        ShowImage = false,
        ShowColorIcon = true,
        LargeImage = false,
        Bounds = rect,
        Vertical = false,
        Checked = (num == selected),
        TabIndex = num
      };

      comboBox.ButtonClick += onButtonClick;

      Controls.Add(comboBox);
      rect.Y += rect.Height;
      num++;
    }

    Size size = new() { Width = rect.Width };
    // Height follows the rows up to a cap of 440 units, which is about ten 44-unit rows. Past that
    // it stays at the cap and scrolling is switched on.
    if (rect.Y <= Application.DpiHelper.ToDevice(440))
    {
      size.Height = rect.Y;
    }
    else
    {
      size.Height = Application.DpiHelper.ToDevice(440);
      AutoScroll = true;
    }

    ClientSize = size;
  }

  /// <summary>
  /// セルにあわせて表示位置を調整する
  /// </summary>
  /// <param name="cellBounds">セルの位置</param>
  public void CalcBounds(Rectangle cellBounds)
  {
    Size dropSize = Size;
    Bounds = ControlPaint.GetDropDownBounds(cellBounds, dropSize);
  }

  protected override bool ProcessDialogKey(Keys keyData)
  {
    if (keyData is Keys.Return or Keys.Escape)
    {
      Close();
      return true;
    }

    return base.ProcessDialogKey(keyData);
  }

  protected override void OnShown(EventArgs e)
  {
    base.OnShown(e);
    Application.FormManager.AddDropDown(this);
  }

  protected override void OnClosed(EventArgs e)
  {
    base.OnClosed(e);
    Application.FormManager.Remove(this);
  }

  private void Button_Click(object sender, EventArgs e)
  {
    if (sender is FlatButton { } button)
    {
      Selected?.Invoke(button.TabIndex);
    }

    // Closes even when the sender is not a FlatButton.
    Close();
  }
}
