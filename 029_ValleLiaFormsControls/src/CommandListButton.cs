/*
 * A flat drop-down button that keeps an ordered list of command items and shows them when clicked,
 * either as a context menu or as a DropDownFormCommand popup of buttons, depending on
 * DropDownStyle. Items come from the Add overloads, AddSeparator and AddBreak; separator and break
 * entries are marked only by the Command strings "Separator" and "Break". UpdateState asks
 * Application.MainForm for the status of each real command and enables the button if at least one
 * of them is enabled. A menu click is sent to MainForm.OnCommand unless PreviewMode is set, and a
 * popup button click is relayed through DropDownButtonClick. A companion designer hides inherited
 * appearance members and the item accessors from the property grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
  /// <summary>
  /// CommandListButtonDesigner の概要の説明です。
  /// </summary>
  public class CommandListButtonDesigner : System.Windows.Forms.Design.ControlDesigner
  {
    /// <summary>
    /// Runs after the base filtering, so the listed names are removed from the final property set
    /// shown in the designer, including the Count and Item accessors of the list.
    /// </summary>
    protected override void PostFilterProperties( System.Collections.IDictionary Properties )
    {
      base.PostFilterProperties(Properties);
      Properties.Remove("AutoSize");
      Properties.Remove("Image");
      Properties.Remove("ImageKey");
      Properties.Remove("ImageIndex");
      Properties.Remove("ImageList");
      Properties.Remove("ImageAlign");
      Properties.Remove("Text");
      Properties.Remove("TextAlign");
      Properties.Remove("RightToLeft");
      Properties.Remove("IconColor");
      Properties.Remove("DropDownButton");
      Properties.Remove("Checked");
      Properties.Remove("Count");
      Properties.Remove("Item");
    }
  }

  /// <summary>
  /// CommandListButton の概要の説明です。
  /// </summary>
  [Designer(typeof(CommandListButtonDesigner))]
  public class CommandListButton : FlatButton, IContainsCommand
  {
    /// <summary>
    /// Chooses how OpenCheckModeTypeMenu presents the items. CenterRight is set explicitly to 5,
    /// one past MenuButton. OpenCheckModeTypeMenu has no case for it, so with that style a click
    /// opens nothing.
    /// </summary>
    public enum DropDownStyleFlags
    {
      Menu,
      Button,
      LargeImageButton,
      SmallImageButton,
      MenuButton,
      CenterRight = 5,
    }

    private DropDownStyleFlags dropDownStyle;
    /// <summary>
    /// Separators and breaks are stored here as ordinary entries and are told apart only by their
    /// Command string.
    /// </summary>
    private List<CommandItem> items;
    /// <summary>
    /// Created once in the constructor, so every menu and popup built later is given the same
    /// delegate instances.
    /// </summary>
    private EventHandler menuClickHandler;
    private DropDownFormCmdButtonClickEventHandler dropDownFormButtonClickHandler;
    private Boolean dropDownDirectionAbove;
    /// <summary>
    /// When true, menu clicks run no command, and the flag is passed on to every popup form built
    /// by OpenCheckModeTypeMenu.
    /// </summary>
    public Boolean PreviewMode;

    public CommandListButton() : base()
    {
      items = new List<CommandItem>();
      menuClickHandler = new EventHandler( MenuClick );
      dropDownFormButtonClickHandler = new DropDownFormCmdButtonClickEventHandler( DropDownForm_ButtonClick );
      // Turns on the inherited drop-down arrow; the designer hides this property from the property
      // grid.
      DropDownButton = true;
    }

#region "イベント定義"
    /// <summary>
    /// Raised when a button inside a popup DropDownFormCommand is clicked; the event args come from
    /// that form unchanged.
    /// </summary>
    public event DropDownFormCmdButtonClickEventHandler DropDownButtonClick;
#endregion

#region "プロパティ"
    [Browsable(true)]
    [DefaultValue(DropDownStyleFlags.Menu)]
    [Category("CommandListButton")]
    [Description("ドロップダウンスタイル")]
    public DropDownStyleFlags DropDownStyle
    {
      get
      {
        return dropDownStyle;
      }
      set
      {
        dropDownStyle = value;
      }
    }

    [DefaultValue(false)]
    [Category("CommandListButton")]
    [Description("コントロールの上にメニューを表示するか")]
    [Browsable(true)]
    public Boolean DropDownDirectionAbove
    {
      get
      {
        return dropDownDirectionAbove;
      }
      set
      {
        dropDownDirectionAbove = value;
      }
    }
    
    public Int32 Count
    {
      get
      {
        return items.Count;
      }
    }

    /// <summary>
    /// Read-only access to the list; like List&lt;T&gt;, it throws ArgumentOutOfRangeException for
    /// an index outside 0..Count-1.
    /// </summary>
    public CommandItem this[ Int32 index ]
    {
      get
      {
        return items[ index ];
      }
    }
#endregion

#region "メソッド"
    /// <summary>
    /// Every shorter Add forwards to this overload. Omitted strings become null,
    /// commandOnCurrentForm becomes false and buttonWidth becomes 0, which SetCommands treats as
    /// the default cell width. Duplicates are accepted.
    /// </summary>
    public void Add( String command, String argument, Boolean commandOnCurrentForm, String text, String imageKey, String toolTipInfoID, Int32 buttonWidth )
    {
      CommandItem item = new CommandItem();
      item.Command = command;
      item.Argument = argument;
      item.CommandOnCurrentForm = commandOnCurrentForm;
      item.Text = text;
      item.ImageKey = imageKey;
      item.ToolTipInfoID = toolTipInfoID;
      item.ButtonWidth = buttonWidth;
      items.Add( item );
    }
    public void Add( String command, String argument, String text, String imageKey, String toolTipInfoID, Int32 buttonWidth )
    {
      Add( command, argument, false, text, imageKey, toolTipInfoID, buttonWidth );
    }
    public void Add( String command, String argument, Boolean commandOnCurrentForm, String text, String imageKey, String toolTipInfoID )
    {
      Add( command, argument, commandOnCurrentForm, text, imageKey, toolTipInfoID, 0 );
    }
    public void Add( String command, String argument, String text, String imageKey, String toolTipInfoID )
    {
      Add( command, argument, false, text, imageKey, toolTipInfoID, 0 );
    }
    public void Add( String command, String argument, Boolean commandOnCurrentForm, String text, String imageKey )
    {
      Add( command, argument, commandOnCurrentForm, text, imageKey, null, 0 );
    }
    public void Add( String command, String argument, String text, String imageKey )
    {
      Add( command, argument, false, text, imageKey, null, 0 );
    }
    public void Add( String command, String argument, Boolean commandOnCurrentForm, String text, Int32 buttonWidth )
    {
      Add( command, argument, commandOnCurrentForm, text, null, null, buttonWidth );
    }
    public void Add( String command, String argument, String text, Int32 buttonWidth )
    {
      Add( command, argument, false, text, null, null, buttonWidth );
    }
    public void Add( String command, String argument, Boolean commandOnCurrentForm, String text )
    {
      Add( command, argument, commandOnCurrentForm, text, null, null, 0 );
    }
    public void Add( String command, String argument, String text )
    {
      Add( command, argument, false, text, null, null, 0 );
    }
    public void Add( String command, String argument, Boolean commandOnCurrentForm )
    {
      Add( command, argument, commandOnCurrentForm, null, null, null, 0 );
    }
    public void Add( String command, String argument )
    {
      Add( command, argument, false, null, null, null, 0 );
    }
    public void Add( String command, Boolean commandOnCurrentForm )
    {
      Add( command, null, commandOnCurrentForm, null, null, null, 0 );
    }
    public void Add( String command )
    {
      Add( command, null, false, null, null, null, 0 );
    }

    /// <summary>
    /// Adds a marker entry with no argument or text; UpdateState skips it, and the popup form draws
    /// a divider for it.
    /// </summary>
    public void AddSeparator()
    {
      CommandItem item = new CommandItem();
      item.Command = "Separator";
      items.Add( item );
    }

    /// <summary>
    /// Marker that starts a new row in the image layout, or a new column in the menu layout, of
    /// DropDownFormCommand.
    /// </summary>
    public void AddBreak()
    {
      CommandItem item = new CommandItem();
      item.Command = "Break";
      items.Add( item );
    }

    public void Remove( Int32 index )
    {
      items.RemoveAt( index );
    }

    public void Clear()
    {
      items.Clear();
    }
#endregion

#region "状態更新"
    /// <summary>
    /// Enables the button as soon as any non-marker item reports Enabled, and stops there. If no
    /// such item exists, including an empty list, the button ends disabled. For example, Command
    /// "Save" with Argument "A" is queried as "Save|A", and the current form is passed only when
    /// CommandOnCurrentForm is set.
    /// </summary>
    public void UpdateState()
    {
      Boolean enabled = false;
      CommandStatus status = new CommandStatus();
      foreach( CommandItem item in items ) {
        if( item.Command == "Separator" || item.Command == "Break" ) {
          continue;
        }
        // One status object is reused for every item, so it is reset before each query.
        status.Reset();
        if( String.IsNullOrEmpty( item.Argument ) ) {
          if( item.CommandOnCurrentForm ) {
            Application.MainForm.OnCommandStatus( item.Command, status, FindForm() );
          } else {
            Application.MainForm.OnCommandStatus( item.Command, status );
          }
        } else {
          if( item.CommandOnCurrentForm ) {
            Application.MainForm.OnCommandStatus( item.Command + "|" + item.Argument, status, FindForm() );
          } else {
            Application.MainForm.OnCommandStatus( item.Command + "|" + item.Argument, status );
          }
        }
        if( status.Enabled ) {
          enabled = true;
          break;
        }
      }
      if( Enabled != enabled ) {
        Enabled = enabled;
      }
    }
#endregion

#region "ドロップダウンメニュー"
    /// <summary>
    /// Does nothing for an empty list. Menu style builds a ContextMenuStrip and opens it at the
    /// button's bottom-left corner, or above the button when DropDownDirectionAbove is set. The
    /// other handled styles build a new popup form on each call, place it against the button's
    /// screen rectangle and show it owned by this control.
    /// </summary>
    public void OpenCheckModeTypeMenu()
    {
      if( items.Count == 0 ) {
        return;
      }
      switch( dropDownStyle ) {
        case DropDownStyleFlags.Menu:
          {
            ContextMenuStrip menu = CommandButton.CreateContextMenu( this, items, menuClickHandler );
            if( dropDownDirectionAbove ) {
              Application.ContextMenu.Show( menu, this, new Point( ClientRectangle.Left, ClientRectangle.Top ), System.Windows.Forms.ToolStripDropDownDirection.AboveRight );
            } else {
              Application.ContextMenu.Show( menu, this, new Point( ClientRectangle.Left, ClientRectangle.Bottom ) );
            }
          }
          break;

        case DropDownStyleFlags.Button:
        case DropDownStyleFlags.LargeImageButton:
        case DropDownStyleFlags.SmallImageButton:
        case DropDownStyleFlags.MenuButton:
          {
            Boolean textVisible = ( dropDownStyle == DropDownStyleFlags.Button || dropDownStyle == DropDownStyleFlags.LargeImageButton );
            Boolean largeImage = ( dropDownStyle == DropDownStyleFlags.LargeImageButton || dropDownStyle == DropDownStyleFlags.SmallImageButton );
            DropDownFormCommand form = new DropDownFormCommand();
            if( dropDownStyle == DropDownStyleFlags.MenuButton ) {
              // MenuButton lists the items vertically, with the button's client width as the
              // minimum width.
              form.SetCommandsMenuStyle( PreviewMode, items.ToArray(), ClientRectangle.Width );
            } else {
              form.SetCommands( PreviewMode, items.ToArray(), textVisible, largeImage );
            }
            // Subscribed before Show so that clicks in the popup reach DropDownForm_ButtonClick.
            form.ButtonClick += dropDownFormButtonClickHandler;
            // Must come after the layout call, because it uses the form size computed there.
            form.CalcBounds( RectangleToScreen( ClientRectangle ) );
            form.Show( this );
          }
          break;
      }
    }

    /// <summary>
    /// Compares only Command, so an item matches whatever its Argument is; the marker entries match
    /// "Separator" and "Break".
    /// </summary>
    public virtual Boolean ContainsCommand( String command )
    {
      foreach( CommandItem item in items ) {
        if( item.Command == command ) {
          return true;
        }
      }
      return false;
    }
#endregion

#region "ボタン押下"
    /// <summary>
    /// Runs the base click handling first, then opens the drop-down on every button click.
    /// </summary>
    protected override void OnButtonClick( EventArgs e )
    {
      base.OnButtonClick( e );
      OpenCheckModeTypeMenu();
    }
#endregion

#region "コマンド処理"
    /// <summary>
    /// Reads the command from the clicked item's Name and the current-form flag from the
    /// CommandItem in its Tag; in preview mode nothing runs.
    /// </summary>
    private void MenuClick( object sender, EventArgs e )
    {
      if( PreviewMode != true ) {
        ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
        if( ( menuItem.Tag as CommandItem ).CommandOnCurrentForm ) {
          Application.MainForm.OnCommand( menuItem.Name, FindForm() );
        } else {
          Application.MainForm.OnCommand( menuItem.Name );
        }
      }
    }

    private void DropDownForm_ButtonClick( object sender, DropDownFormCmdButtonClickEventArgs e )
    {
      // Copies the delegate to a local first, so an unsubscribe between the null check and the
      // call cannot lead to a null invocation.
      DropDownFormCmdButtonClickEventHandler handler = DropDownButtonClick;
      if( handler != null ) {
        handler( this, e );
      }
    }
#endregion
  }
}
