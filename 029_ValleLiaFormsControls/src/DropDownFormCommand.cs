/*
 * A fixed tool-window popup that lays out one CommandButton per command item and reports which one
 * was clicked. SetCommands places buttons left to right in rows split by Break entries.
 * SetCommandsMenuStyle stacks them top to bottom in columns split by Break entries and widens each
 * column to its longest text. Both draw Separator entries as thin Label lines and size the client
 * area to the extent of the controls, and CalcBounds then positions the sized form against a
 * screen rectangle. When shown, the form registers with Application.FormManager and refreshes each
 * button's enabled state; a button click, Return or Escape closes it, and a click first raises
 * ButtonClick.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace ValleLia.Forms.Controls
{
  /// <summary>
  /// DropDownFormCommand の概要の説明です。
  /// </summary>
  public class DropDownFormCommand : Form
  {
#region "イベント定義"
    public event DropDownFormCmdButtonClickEventHandler ButtonClick;
#endregion


#region "リソース破棄処理"
    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }
#endregion

    /// <summary>
    /// When both flags are false, the menu layout is used with no minimum width. Cell sizes are
    /// 40x40 for a large image only, 60x66 for a large image with text, and 24x22 otherwise. A
    /// nonzero ButtonWidth widens a cell only when text is shown.
    /// </summary>
    public void SetCommands( Boolean preview, CommandItem[] items, Boolean largeImage, Boolean imageOnly )
    {
      if( !largeImage && !imageOnly ) {
        SetCommandsMenuStyle( preview, items, 0 );
        return;
      }
            
      this.SuspendLayout();

      AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      ControlBox = false;

      Rectangle rect = new Rectangle();
      rect.X = 0;
      rect.Y = 0;
      if( largeImage ) {
        if( imageOnly ) {
          rect.Width = 40;
          rect.Height = 40;
        } else {
          rect.Width = 60;
          rect.Height = 66;
        }
      } else {
        rect.Width = 24;
        rect.Height = 22;
      }

      // rect holds the next cell's position; each button advances X by its actual width, so custom
      // widths shift the buttons after it.
      for( Int32 i = 0; i < items.Length; ++i ) {
        CommandItem item = items[ i ];
        if( item.Command == "Separator" ) {
          // separator の追加
          Label sep = new Label();
          sep.Name = "Separator";
          // A 1-pixel vertical line inset by 2 pixels at the top and bottom, which takes 3 pixels
          // of the row. In a 22-high row it is 18 pixels high.
          sep.Location = new Point( rect.X + 1, rect.Y + 2 );
          sep.Size = new Size( 1, rect.Height - 4 );
          sep.BackColor = SystemColors.ControlText;
          Controls.Add( sep );
          rect.X += 3;
          continue;
        }
        if( item.Command == "Break" ) {
          // 改行の追加
          Label sep = new Label();
          sep.Name = "Break";
          // Starts a new row. The marker sits 1 pixel below the current row, and the next row
          // begins 3 pixels below that row's bottom; with 66-high cells, rows start at Y=0 and
          // then Y=69, with the marker at Y=67.
          sep.Location = new Point( 2, rect.Y + rect.Height + 1 );
          sep.Size = new Size( 1, 1 );
          sep.BackColor = SystemColors.ControlText;
          Controls.Add( sep );
          rect.X = 0;
          rect.Y = rect.Y + rect.Height + 3;
          continue;
        }
        // コマンドボタンの生成
        CommandButton CmdButton = new CommandButton();
        CmdButton.PreviewMode = preview;
        CmdButton.SetCommand( item );
        CmdButton.ShowImage = true;
        CmdButton.ShowText = !imageOnly;
        CmdButton.LargeImage = largeImage;
        CmdButton.Location = rect.Location;
        if( !imageOnly && item.ButtonWidth != 0 ) {
          CmdButton.Size = new Size( item.ButtonWidth, rect.Height );
        } else {
          CmdButton.Size = rect.Size;
        }
        CmdButton.Vertical = true;
        CmdButton.ButtonClick += new System.EventHandler(this.Button_Click);
        CmdButton.Tag = item;
        Controls.Add( CmdButton );
        if( !String.IsNullOrEmpty( item.ToolTipInfoID ) ) {
          Application.ToolTip.Set( CmdButton, item.ToolTipInfoID, 1 );
        }
        CmdButton.GetButtonImage();

        rect.X = CmdButton.Width + rect.X;
      }

      // クライアント領域サイズの調整
      Size sz = new Size();
      // The client size is the furthest right edge and bottom edge of any control.
      foreach( Control ctrl in Controls ) {
        if( sz.Width < ctrl.Right ) {
          sz.Width = ctrl.Right;
        }
        if( sz.Height < ctrl.Bottom ) {
          sz.Height = ctrl.Bottom;
        }
      }
      // Break lines are stretched only now because the widest row is known only after the loop;
      // starting at X=2, each line spans the width minus 4.
      foreach( Control ctrl in Controls ) {
        if( ctrl.Name == "Break" ) {
          ctrl.Width = sz.Width - 4;
        }
      }

      ClientSize = sz;
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "DropDownFormCommand";
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
                                          
      this.ResumeLayout(false);

      Application.DpiHelper.SetupDefaultFont( this );
    }

    /// <summary>
    /// Stacks cells downward, using the client rectangle read after the setup below as the cell
    /// size. extraWidth is added to the width of each column. It starts at the amount by which
    /// minimunWidth exceeds the cell width and grows to the widest measured text. With a 28-wide
    /// cell, minimunWidth 100 gives 72; a text measuring 80 raises it to 80, so buttons become 108
    /// wide.
    /// </summary>
    public void SetCommandsMenuStyle( Boolean preview, CommandItem[] items, Int32 minimunWidth )
    {
      this.SuspendLayout();

      AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      ControlBox = false;

      ClientSize = new Size( 28, 22 );
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "DropDownFormCommand";
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
  
      this.ResumeLayout(false);

      Application.DpiHelper.SetupDefaultFont( this );

      Rectangle rect = ClientRectangle;

      Int32 extraWidth = 0;
      if( minimunWidth > rect.Width ) {
        extraWidth = minimunWidth - rect.Width;
      }

      foreach( CommandItem item in items ) {
        if( item.Command == "Separator" ) {
          // separator の追加
          Label sep = new Label();
          sep.Name = "Separator";
          sep.Location = new Point( rect.X + 2, rect.Y + 1 );
          sep.Size = new Size( rect.Width, 1 );
          sep.BackColor = SystemColors.ControlDark;
          Controls.Add( sep );
          rect.Y += 3;
          continue;
        }
        if( item.Command == "Break" ) {
          // break の追加
          foreach( Control ctrl in Controls ) {
            if( ctrl.Name == "Separator" ) {
              // separatorの幅調整
              if( ctrl.Location.X == rect.X + 2 ) {
                ctrl.Width = rect.Width + ( extraWidth - 4 );
              }
            } else {
              // command buttonの幅調整
              if( ctrl.Location.X == rect.X ) {
                ctrl.Width = rect.Width + extraWidth;
              }
            }
          }
          Label sep = new Label();
          sep.Name = "Break";
          // The marker sits 1 pixel right of the column. The next column starts at Y=0, 3 pixels
          // past the column's right edge, and extraWidth restarts from the minimum width. With X
          // 0, width 28 and extraWidth 80, the marker is at X=109 and the next column at X=111.
          sep.Location = new Point( rect.X + rect.Width + extraWidth + 1, 2 );
          sep.Size = new Size( 1, 1 );
          sep.BackColor = SystemColors.ControlDark;
          Controls.Add( sep );
          Int32 next = rect.X;
          rect.X = rect.Width + next + extraWidth + 3;
          rect.Y = 0;
          extraWidth = 0;
          if( minimunWidth > rect.Width ) {
            extraWidth = minimunWidth - rect.Width;
          }
          continue;
        }

        CommandButton CmdButton = new CommandButton();
        CmdButton.PreviewMode = preview;
        CmdButton.SetCommand( item );
        CmdButton.ShowImage = true;
        CmdButton.Location = rect.Location;
        CmdButton.Size = rect.Size;
        CmdButton.ButtonClick += new System.EventHandler( this.Button_Click );
        CmdButton.Tag = item;
        Controls.Add( CmdButton );
        if( !String.IsNullOrEmpty( item.ToolTipInfoID ) ) {
          Application.ToolTip.Set( CmdButton, item.ToolTipInfoID, 1 );
        }
        CmdButton.GetButtonImage();

        // Each button's text is measured with that button's own font, and the result can grow the
        // extra width of the current column.
        Size size = TextRenderer.MeasureText( CmdButton.GetButtonText(), CmdButton.Font );
        if( extraWidth < size.Width ) {
          extraWidth = size.Width;
        }

        rect.Y = rect.Y + rect.Height;
      }

      // 最終サイズの算出
      Size sz = new Size();
      // The last column has no Break after it, so its widths are set here in the same pass that
      // finds the client extent; each control is widened before its Right is read.
      foreach( Control ctrl in Controls ) {
        if( ctrl.Name == "Separator" ) {
          // separatorの幅調整
          if( ctrl.Location.X == rect.X + 2 ) {
            ctrl.Width = rect.Width + ( extraWidth - 4 );
          }
        } else {
          // command buttonの幅調整
          if( ctrl.Location.X == rect.X ) {
            ctrl.Width = rect.Width + extraWidth;
          }
        }
        if( sz.Width < ctrl.Right ) {
          sz.Width = ctrl.Right;
        }
        if( sz.Height < ctrl.Bottom ) {
          sz.Height = ctrl.Bottom;
        }
      }
      // Break markers become vertical lines from Y=2 that span the final height minus 4.
      foreach( Control ctrl in Controls ) {
        if( ctrl.Name == "Break" ) {
          ctrl.Height = sz.Height - 4;
        }
      }
      ClientSize = sz;
    }

    /// <summary>
    /// The dropup flag picks GetDropUpBounds or GetDropDownBounds, each given the anchor rectangle
    /// and the form's current Size, so the form has to be laid out first.
    /// </summary>
    public void CalcBounds( Rectangle cellBounds, Boolean dropup )
    {
      if( dropup ) {
        Size size = Size;
        Rectangle rect = ControlPaint.GetDropUpBounds( cellBounds, size );
        Bounds = rect;
      } else {
        Size size = Size;
        Rectangle rect = ControlPaint.GetDropDownBounds( cellBounds, size );
        Bounds = rect;
      }
    }

    public void CalcBounds( Rectangle cellBounds )
    {
      CalcBounds( cellBounds, false );
    }

#region "カーソルキー処理"
    /// <summary>
    /// Return and Escape both close the popup and are reported as handled; all other keys go to the
    /// base handling.
    /// </summary>
    protected override Boolean ProcessDialogKey( Keys keyData )
    {
      if( keyData == Keys.Return ) {
        Close();
        return true;
      }
      if( keyData == Keys.Escape ) {
        Close();
        return true;
      }

      return base.ProcessDialogKey( keyData );
    }
#endregion

#region "表示処理"
    protected override void OnShown( EventArgs e )
    {
      base.OnShown( e );

      // Added to the form manager when shown; OnClosed removes it again.
      Application.FormManager.AddDropDown( this );

      // イネーブルのチェック
      foreach( Control ctrl in Controls ) {
        CommandButton btn = ctrl as CommandButton;
        if( btn != null ) {
          btn.UpdateState();
        }
      }
    }
#endregion

#region "非表示処理"
    protected override void OnClosed( EventArgs e )
    {
      base.OnClosed( e );
      Application.FormManager.Remove( this );
    }
#endregion

    /// <summary>
    /// Raises ButtonClick only when the sender is a CommandButton tagged with a CommandItem, but
    /// closes the popup in every case.
    /// </summary>
    private void Button_Click( object sender, EventArgs e )
    {
      CommandButton button = sender as CommandButton;
      if( button != null ) {
        CommandItem item = button.Tag as CommandItem;
        if( item != null ) {
          DropDownFormCmdButtonClickEventHandler handler = ButtonClick;
          if( handler != null ) {
            handler( this, new DropDownFormCmdButtonClickEventArgs( item ) );
          }
        }
      }
      Close();
    }
  }
}
