/*
 * A ValueBox set up as a list combo box over a fixed set of edge-mark names, owner-drawn so that
 * each item shows its mark. SelectedEdgeMarkName maps between a name and its index. Reverse and
 * MarkVisible only change how items are drawn. With MarkVisible set, each item is drawn using the
 * name the "EdgeMark" value list gives for it. Without it, the font height sizes the mark.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls;

[Designer(typeof(EdgeMarkComboBoxDesigner))]
public class EdgeMarkComboBox : ValueBox
{
  private bool reverse;
  private bool markVisible;

  public EdgeMarkComboBox()
    : base()
  {
    try
    {
      BoxOnly = true;
      Style = ValueBoxStyle.ListComboBox;
      Size = new Size(120, 20);
      // Item order defines the indexes that SelectedIndex and SelectedEdgeMarkName map between.
      Items.AddRange(new string[] {
        "None",
        "Arrow",
        "OutsideArrow",
        "Circle",
        "FillCircle",
        "Triangle",
        "FillTriangle",
        "Slash",
        "ReverseSlash",
        "Cross",
        "HalfArrow",
        "HalfTriangle"
        });
    }
    catch
    {
      Dispose(true);
      throw;
    }
  }

  /// <summary>
  /// 記号表示の反転フラグ
  /// </summary>
  [Browsable(true)]
  [Description("記号表示の反転を設定します")]
  [DefaultValue(false)]
  [Category("3.スタイル")]
  public bool Reverse
  {
    get => reverse;
    set => reverse = value;
  }

  /// <summary>
  /// 記号表示フラグ
  /// </summary>
  [Browsable(true)]
  [Description("コンボボックスに記号を表示します")]
  [DefaultValue(false)]
  [Category("3.スタイル")]
  public bool MarkVisible
  {
    get => markVisible;
    set => markVisible = value;
  }

  public string SelectedEdgeMarkName
  {
    get
    {
      // Returns an empty string when nothing is selected, such as at SelectedIndex -1.
      if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
      {
        return Items[SelectedIndex].ToString();
      }
      return string.Empty;
    }
    set
    {
      // A name that matches no item, null included, leaves -1 and clears the selection. When
      // several items match, the first one wins because of the break.
      int index = -1;
      for (int i = 0; i < Items.Count; ++i)
      {
        // Case aside: a mark with two names differing in case (Circle, CIRCLE) may print as either.
        if (string.Equals(Items[i].ToString(), value, StringComparison.OrdinalIgnoreCase))
        {
          index = i;
          break;
        }
      }
      SelectedIndex = index;
    }
  }

  protected override void OnMeasureItem(MeasureItemEventArgs e)
  {
    // Only valid indexes are touched. Their width is set to zero, and any other index keeps what
    // the event supplied.
    if (e.Index >= 0 && e.Index < Items.Count)
    {
      e.ItemWidth = 0;
    }
  }

  protected override void OnDrawItem(DrawItemEventArgs e)
  {
    if (e.Index >= 0 && e.Index < Items.Count)
    {
      string name = Items[e.Index].ToString();

      if (markVisible)
      {
        string system = "EdgeMark";
        ValueList valueList = Application.ValueLists[system];
        // If the "EdgeMark" list is absent, this item paints nothing, not even its background.
        if (valueList is not null)
        {
          string columnName = valueList.get_NameOfValue(name);
          Color backColor = e.BackColor;
          Color foreColor = e.ForeColor;
          Rectangle bounds = e.Bounds;
          ControlPaint.DrawEdgeMarkItem(e.Graphics, name, Reverse, columnName, e.Font, bounds, foreColor, backColor);
        }
      }
      else
      {
        Color backColor = e.BackColor;
        Color foreColor = e.ForeColor;
        Rectangle bounds = e.Bounds;
        // In this mode the mark is sized from the font height, with no value-list lookup.
        ControlPaint.DrawEdgeMarkItem(e.Graphics, name, Reverse, e.Font.Height, bounds, foreColor, backColor);
      }
    }
    else
    {
      e.DrawBackground();
    }

    // The focus rectangle is drawn only for the edit portion of the combo box, not for the
    // dropped-down rows.
    if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
    {
      e.DrawFocusRectangle();
    }

  }
}
