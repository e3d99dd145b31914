/*
 * Modeless top-level window hosting one DumpObjectPanel that fills its client area and shows one
 * object, or a comparison of two. Every static ShowObject overload ends in the six-argument one.
 * That overload shows the dialog owned by the main form, picks a screen, and applies the saved
 * bounds or docks the dialog to a screen edge before passing the objects to the panel. Closing
 * writes the final bounds back to the same four parameter keys, so the next undocked dialog opens
 * where the last one closed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
  /// オブジェクトの中身をダンプするフォーム
	/// </summary>
	public class DumpObjectDialog : Form
  {
    #region Private

    private System.ComponentModel.Container components;

    #endregion

    #region Lifecycle

    /// <summary>
    /// フォーム生成
    /// </summary>
    public DumpObjectDialog()
    {
      // On failure the partly built form is disposed before the exception reaches the caller.
      try
      {
        // フォーム初期化
        InitializeComponent();

        // 子コントロール作成
        DumpObjectPanel panel = new DumpObjectPanel(true);
        // Fill docking lets the panel resize with the dialog; ShowObject later finds it by
        // scanning Controls.
        panel.Dock = DockStyle.Fill;
        Controls.Add(panel);
      }
      catch
      {
        // オブジェクト削除
        Dispose(true);

        throw;
      }
    }

    /// <summary>
    /// 使用中のリソースを解放します
    /// </summary>
    /// <param name="disposing">マネージリソースを解放するなら true</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Initialize

    /// <summary>
    /// フォーム初期化
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // DumpObjectDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(493, 585);
      this.MinimizeBox = false;
      this.Name = "DumpObjectDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "オブジェクト ルックアップ";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DumpObjectDialog_FormClosed);
      this.ResumeLayout(false);
    }
		#endregion

    #region Public Functions

    /// <summary>
    /// 2つのオブジェクトを比較して、結果をダイアログ表示する。
    /// </summary>
    /// <param name="object1">オブジェクト1</param>
    /// <param name="object2">オブジェクト2</param>
    /// <param name="compareFlags">比較旗</param>
    /// <returns>ダイアログ</returns>
    public static DumpObjectDialog ShowObjects(object object1, object object2, DumpObjectPanel.CompareFlags compareFlags)
    {
      // DockStyle.None with screen -1 applies the saved bounds on whichever screen the dialog
      // opened on.
      return ShowObject(object1, object2, null, compareFlags, DockStyle.None, -1);
    }

    /// <summary>
    /// 指定したオブジェクトの中身をダンプしてダイアログ表示する。
    /// </summary>
    /// <param name="object1">オブジェクト</param>
    /// <param name="object2">オブジェクト</param>
    /// <param name="name">表示用の名前</param>
    /// <param name="compareFlags">比較旗</param>
    /// <param name="dock">ドッキングする場所</param>
    /// <param name="screenNo">画面番号 0=プライマリスクリーン 1～N=サブスクリーン -1またはその他=何もしない</param>
    /// <returns>ダイアログ</returns>
    public static DumpObjectDialog ShowObject(object object1, object object2, string name, 
      DumpObjectPanel.CompareFlags compareFlags, DockStyle dock, int screenNo)
    {
      // 表示画面を決定する
      DumpObjectDialog dlg = new DumpObjectDialog();
      // The dialog is already visible and owned by the main form when the screen is resolved and
      // its bounds are changed below.
      dlg.Show(Application.MainForm);
      Screen screen = null;
      if (screenNo == -1)
      {
        screen = Screen.FromControl(dlg);
      }
      else if (screenNo == 0)
      {
        screen = Screen.PrimaryScreen;
      }
      else
      {
        // Non-primary screens are numbered from 1 in Screen.AllScreens order: with [primary, A,
        // B], screenNo 2 picks B. A number past the count, or any negative other than -1, leaves
        // screen null.
        int num = 1;
        foreach (Screen candidate in Screen.AllScreens)
        {
          if (!candidate.Primary)
          {
            if (num == screenNo)
            {
              screen = candidate;
              break;
            }
            num++;
          }
        }
      }
      
      // With no screen, the saved bounds are skipped and the dialog keeps the centered position
      // and 493x585 client size from InitializeComponent.
      if (screen != null)
      {
        Point loc;
        // width and height receive the saved Left and Top, and left and top the saved Width and
        // Height; each defaults to the dialog's current value.
        int width = Application.Parameters.GetDots("DumpObjectDialog.Left", dlg.Left, false);
        int height = Application.Parameters.GetDots("DumpObjectDialog.Top", dlg.Top, false);
        int left = Application.Parameters.GetDots("DumpObjectDialog.Width", dlg.Width, false);
        int top = Application.Parameters.GetDots("DumpObjectDialog.Height", dlg.Height, false);
        switch (dock)
        {
          case DockStyle.None:
            // Undocked: the saved position is used as desktop coordinates and the saved size is
            // applied unchanged.
            dlg.Location = new Point(width, height);
            dlg.Width = left;
            dlg.Height = top;
            break;

          // Edge docking keeps the saved extent across the edge and stretches the other to the
          // working area; positions stay relative to the working area until the offset below.
          case DockStyle.Top:
            dlg.Location = new Point(0, 0);
            dlg.Width = screen.WorkingArea.Width;
            dlg.Height = top;
            break;

          case DockStyle.Bottom:
            // y is working-area height minus the saved height, e.g. 1040 - 300 = 740 before the
            // offset.
            dlg.Location = new Point(0, screen.WorkingArea.Height - top);
            dlg.Width = screen.WorkingArea.Width;
            dlg.Height = top;
            break;

          case DockStyle.Left:
            dlg.Location = new Point(0, 0);
            dlg.Width = left;
            dlg.Height = screen.WorkingArea.Height;
            break;

          case DockStyle.Right:
            // x is working-area width minus the saved width, e.g. 1920 - 493 = 1427 before the
            // offset.
            dlg.Location = new Point(screen.WorkingArea.Width - left, 0);
            dlg.Width = left;
            dlg.Height = screen.WorkingArea.Height;
            break;

          case DockStyle.Fill:
            dlg.Location = new Point(0, 0);
            dlg.Width = screen.WorkingArea.Width;
            dlg.Height = screen.WorkingArea.Height;
            break;
        }

        // 配置位置にスクリーンオフセットを加えます
        loc = dlg.Location;
        // The working-area origin is added only when docked: on a screen whose working area starts
        // at (1920,0), a Right-docked x of 1427 becomes 3347.
        if (dock != DockStyle.None)
        {
          loc.Offset(screen.WorkingArea.Location);
          dlg.Location = loc;
        }
      }
      dlg.Invalidate();
      // Only the first DumpObjectPanel among the children receives the objects; a non-null object2
      // switches it to comparison.
      foreach(Control item in dlg.Controls)
      {
        DumpObjectPanel panel = item as DumpObjectPanel;
        if (panel == null)
        {
          continue;
        }

        // リストの内容を作成
        if (object2 != null)
        {
          panel.SetObject(object1, object2, compareFlags);
        }
        else
        {
          panel.SetObject(object1);
        }
        break;
      }
      // The dialog is returned already visible.
      return dlg;
    }

    /// <summary>
    /// 指定したオブジェクトの中身をダンプしてダイアログ表示する。
    /// </summary>
    /// <param name="object">オブジェクト</param>
    /// <param name="dock">ドッキングの位置</param>
    /// <param name="screenNo">画面番号 0=プライマリスクリーン 1～N=サブスクリーン -1またはその他=何もしない</param>
    /// <returns>ダイアログ</returns>
    public static DumpObjectDialog ShowObject(object @object, DockStyle dock, int screenNo)
    {
      // No second object is passed, so the panel shows the object alone.
      return ShowObject(@object, null, null, DumpObjectPanel.CompareFlags.None, dock, screenNo);
    }

    /// <summary>
    /// 指定したオブジェクトの中身をダンプしてダイアログ表示する。
    /// </summary>
    /// <param name="object">オブジェクト</param>
    /// <param name="name">表示用の名前</param>
    /// <returns>ダイアログ</returns>
    public static DumpObjectDialog ShowObject(object @object, string name)
    {
      return ShowObject(@object, null, name, DumpObjectPanel.CompareFlags.None, DockStyle.None, -1);
    }

    /// <summary>
    /// 指定したオブジェクトの中身をダンプしてダイアログ表示する。
    /// </summary>
    /// <param name="object">オブジェクト</param>
    /// <returns>ダイアログ</returns>
    public static DumpObjectDialog ShowObject(object @object)
    {
      // Goes through the (object, string) overload with no name, ending in undocked placement on
      // the dialog's own screen.
      return ShowObject(@object, (string)null);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// フォームが閉じた
    /// </summary>
    /// <param name="sender">イベント送信者</param>
    /// <param name="e">変数</param>
    private void DumpObjectDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
      // サイズと位置を記録します
      Application.Parameters.SetDots("DumpObjectDialog.Left", Left);
      // Bounds are written on every close whatever docking was used, so a docked dialog's
      // stretched size becomes the next saved size.
      Application.Parameters.SetDots("DumpObjectDialog.Top", Top);
      Application.Parameters.SetDots("DumpObjectDialog.Width", Width);
      Application.Parameters.SetDots("DumpObjectDialog.Height", Height);
    }

    #endregion
  }
}
