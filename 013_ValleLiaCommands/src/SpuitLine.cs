using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands
{
  /// <summary>
  /// SpuitLine
  /// </summary>
  public class SpuitLine : SelectLine
  {
    public DrawingMode DrawingMode;
    public string ToolTipText, OperationMessage;
    public string Key;

    /// <summary>
    /// SpuitLine - constructor
    /// </summary>
    public SpuitLine ()
      : base()
    {
    }

    /// <summary>
    /// This method is called when the selected Item is updated.
    /// </summary>
    protected override void OnSelectedItemsChanged ()
    {
      // An empty list comes from the Clear below re-raising this callback, or from nothing being
      // picked; nothing is passed back then.
      if (Items.Count == 0)
      {
        GC.KeepAlive (this);
        return;
      }

      Command.SpuitedLine (Items [0]);

      // Clearing lets the same line be picked again and keeps the command from receiving this pick
      // twice.
      Items.Clear ();

      GC.KeepAlive (this);
    }

    /// <summary>
    /// This method is called when the Item being searched for has been updated.
    /// </summary>
    /// <param name="last"> The position of the item discovered so far. </param>
    protected override void OnSearchItemChanged (SelectedLine last)
    {
    }

    protected override string GetToolTipText ()
    {
      string tip_text;

      tip_text = ToolTipText;
      // The base tip text is added only while a line is under the cursor; otherwise only the
      // configured tip shows.
      if (GetSearchItem () != null)
      {
        // A newline separates the two parts only when the configured tip is non-empty, so no blank
        // first line appears.
        if (!string.IsNullOrEmpty(tip_text))
        {
          tip_text += "\n";
        }
        tip_text += base.GetToolTipText ();
      }

      GC.KeepAlive (this);

      return tip_text;
    }

    /// <summary>
    /// Determines whether to allow changing the drawing mode.
    /// </summary>
    /// <returns>the drawing mode change is enable? </returns>
    [ return: MarshalAs (UnmanagedType.U1) ]
    internal override bool IsEnableDrawingModeChange ()
    {
      // The mode is fixed to the DrawingMode field for the whole pick.
      return false;
    }

    /// <summary>
    /// Get the drawing mode to be changed to when selecting it.
    /// </summary>
    /// <returns> The set drawing mode. </returns>
    internal override DrawingMode GetSelectDrawingMode ()
    {
      return DrawingMode;
    }

    /// <summary>
    /// Gets the operation message.
    /// </summary>
    /// <returns>The operation message.</returns>
    internal override string GetOperationMessage ()
    {
      return OperationMessage;
    }


    /// <summary>
    /// Enters the status.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <returns>It returns true when it succeeds in entering the state</returns>
    [ return: MarshalAs (UnmanagedType.U1) ]
    internal override bool EnterStatus (CommandStatus status)
    {
      // The command's status button stays disabled while picking, yet entering the state still
      // succeeds.
      status.Enabled = false;

      GC.KeepAlive (this);

      return true;
    }
  }
}
