/*
 * Command handlers for a drawing document, each called with the split command name (`cmd`) and the
 * split argument list (`args`, where `args[1]` is the first real argument). Most actions have a
 * matching `*Status` method that fills a `CommandStatus` (Enabled, Checked, Value) so the menu or
 * toolbar item can be shown correctly. The handlers cover the redo dropdown, undo-history purging,
 * model/paper mode switching, settings dialogs, marker and parts search, and the viewport-bar
 * ("around view") operations. Those operations include orbit/view updates, shading, hidden-line
 * toggling and image capture to clipboard, file, mail or hub panel. They share the `database`,
 * `activeCommand`, `viewportPanels` and `mainForm` state of the partial `Document` class.
 */
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Layout = ValleLia.Drawing.Layout;
using Marker = ValleLia.Entities.Drawing.Marker;
using Rectangle = System.Drawing.Rectangle;
using View = ValleLia.Math.View;

namespace ValleLia
{
  /// <summary>
  /// 図面参照クラス。
  /// </summary>
  public partial class Document : Databases.Document
  {
    /// <summary>
    /// やり直し候補のドロップダウン表示。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="bounds">表示位置。</param>
    /// <param name="owner">ドロップダウン表示フォーム。</param>
    public void OnRedoDropDown(string[] cmd, string[] args, Rectangle bounds, Form owner)
    {
      // The current command is deleted and the main form activated before the redo list is read
      // from the database and the dropdown opens.
      DeleteCommand(true);
      mainForm.Activate();

      StackSelectDropDown redoDropDown = new StackSelectDropDown();
      redoDropDown.Name = "Doc.Redo";
      // The `{0:d}` slot is filled with the number of operations chosen in the dropdown, for
      // example 3 gives "やり直し: 3 操作".
      redoDropDown.CounterFormat = "やり直し" + ": {0:d} " + "操作";
      redoDropDown.VisibleLinkLabel = false;
      redoDropDown.List = Database.GetRedoList();
      // A selection is not handled here; it is forwarded to the main form's `ClickEventHandler`.
      redoDropDown.Selected += mainForm.ClickEventHandler;
      // The dropdown opens at the bottom-left corner of the button bounds, directly below the
      // button.
      redoDropDown.Show(bounds.Left, bounds.Bottom);
      // `GC.KeepAlive(this)` keeps this document reachable until this point; the same call ends
      // most handlers in this class.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 履歴の削除。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnPurge(string[] cmd, string[] args)
    {
      DeleteCommand(true);
      // The dirty flag is reset only when the second argument is exactly "ResetDirty". For example
      // `{"x","ResetDirty"}` gives true, while a missing or different argument gives false.
      bool resetDirty = false;
      if (args.Length >= 2)
      {
        if (args[1] == "ResetDirty")
        {
          resetDirty = true;
        }
      }
      database.Purge(resetDirty);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 履歴の削除表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnPurgeStatus(string[] cmd, string[] args, CommandStatus status)
    {
      // The item is disabled only when both the redo and undo counts are zero or below. For
      // example undo 2 and redo 0 leaves it enabled.
      status.Enabled = !(database.RedoCount <= 0 && database.UndoCount <= 0);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 確認付きの履歴の削除。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnPurge2(string[] cmd, string[] args)
    {
      string name = "Doc.Purge.Ignore";
      // Once the "Doc.Purge.Ignore" parameter is true, the confirmation is skipped and the purge
      // runs directly.
      if (!Application.Parameters.GetBoolean(name, false))
      {
        InfomationYesNoDialog dlg = new InfomationYesNoDialog();
        dlg.Text = "履歴の削除";
        dlg.Message = "[元に戻す]の履歴情報を削除するとメモリが解放され、\nＰＣの負荷が軽減されます。履歴情報を削除しますか？";
        DialogResult result = Application.ModalDialog.Show(dlg);
        // The ignore checkbox is saved whatever button was pressed, so even a "No" answer can turn
        // off future confirmations.
        if (dlg.Ignore)
        {
          name = "Doc.Purge.Ignore";
          Application.Parameters.SetBoolean(name, true);
        }
        // Any result other than Yes cancels the purge.
        if (result != DialogResult.Yes)
        {
          GC.KeepAlive(this);
          return;
        }
      }
      // The same `cmd` and `args` are passed on, so a "ResetDirty" argument still reaches
      // `database.Purge`.
      OnPurge(cmd, args);
    }

    /// <summary>
    /// 確認付きの履歴の削除表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnPurge2Status(string[] cmd, string[] args, CommandStatus status)
    {
      // The confirmed purge uses exactly the same enable rule as the plain purge.
      OnPurgeStatus(cmd, args, status);
    }

    /// <summary>
    /// 作図モードの変更。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnModeChange(string[] cmd, string[] args)
    {
      // Nothing happens with fewer than two arguments or while mode changes are disabled. The
      // value "Model" selects model space, and any other value selects paper space.
      if (args.Length >= 2 && EnableDrawingModeChange)
      {
        if (args[1] == "Model")//モデル空間。
        {
          // The update runs only on an actual change, so asking for the current mode again does
          // nothing.
          if (drawingMode != DrawingMode.Model)
          {
            drawingMode = DrawingMode.Model;
            if (activeCommand != null)
            {
              // The active command is told about the new mode before focus moves, the status bar
              // refreshes and entities are marked for redraw.
              activeCommand.ModeChanged();
            }
            mainForm.FocusToActiveDrawingPanel(false);
            mainForm.UpdateStatusBar();
            SetUpdateDrawEntity();
          }
        }
        else//ペーパー空間。
        {
          if (drawingMode != DrawingMode.Paper)
          {
            drawingMode = DrawingMode.Paper;
            if (activeCommand != null)
            {
              activeCommand.ModeChanged();
            }
            mainForm.FocusToActiveDrawingPanel(false);
            mainForm.UpdateStatusBar();
            SetUpdateDrawEntity();
          }
        }
      }
    }

    /// <summary>
    /// 作図モードの変更表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnModeChangeStatus(string[] cmd, string[] args, CommandStatus status)
    {
      status.Enabled = EnableDrawingModeChange;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 自動エンベロープの変更。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnAutoEnvelope(string[] cmd, string[] args)
    {
      // Each call flips the database flag, so two calls restore the original value.
      bool state = !database.AutoEnvelope;
      database.AutoEnvelope = state;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 自動エンベロープの変更表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnAutoEnvelopeStatus(string[] cmd, string[] args, CommandStatus status)
    {
      status.Enabled = true;
      // The check mark mirrors the current flag, so the menu shows the state that the next click
      // will turn off.
      status.Checked = database.AutoEnvelope;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 設定の表示。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnSettings(string[] cmd, string[] args)
    {
      SettingsProviderDialog dlg = new SettingsProviderDialog();
      dlg.Text = "図面設定（Database->DocumentSettings）";
      dlg.SetData(database.Settings);
      // Only an OK result touches the settings. They are cleared first so that entries deleted in
      // the dialog do not survive, and then refilled from the dialog.
      if (Application.ModalDialog.Show(dlg) == DialogResult.OK)
      {
        database.Settings.Clear();
        dlg.GetData(database.Settings);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 設定の表示表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnSettingsStatus(string[] cmd, string[] args, CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 図面設定の表示。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnDocumentSettings(string[] cmd, string[] args)
    {
      SettingsProviderDialog dlg = new SettingsProviderDialog();
      dlg.Text = "図面設定（Database->DocumentSettings）";
      dlg.SetData(database.DocumentSettings);
      // As with `OnSettings`, Cancel leaves the document settings untouched, and OK replaces them
      // completely.
      if (Application.ModalDialog.Show(dlg) == DialogResult.OK)
      {
        database.DocumentSettings.Clear();
        dlg.GetData(database.DocumentSettings);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 図面設定の表示表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnDocumentSettingsStatus(string[] cmd, string[] args, CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// パースペクティブバー処理。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnViewportBar(string[] cmd, string[] args)
    {
      // The bar number comes from `args[1]`. A missing value or one outside the panel array falls
      // back to 0, so with 5 panels the value "7" selects bar 0.
      int barNo = 0;
      if (args.Length >= 2)
      {
        barNo = StringConvert.ToInt32(args[1]);
        if (barNo < 0 || viewportPanels.Length <= barNo)
        {
          barNo = 0;
        }
      }

      // `cmd[2]` selects the sub-action; a command with fewer than three parts does nothing here.
      if (cmd.Length >= 3)
      {
        if (cmd[2] == "UpdateViewport")
        {
          // Roll is taken from `args[2]` and elevation from `args[3]`, each defaulting to 0.0 when
          // absent.
          double roll = 0.0;
          if (args.Length >= 3)
          {
            roll = StringConvert.ToDouble(args[2]);
          }
          double elevation = 0.0;
          if (args.Length >= 4)
          {
            elevation = StringConvert.ToDouble(args[3]);
          }
          ViewportPanel vp = viewportPanels[barNo];
          if (vp != null)
          {
            // `GetOrbitRotatePoint` may clear this flag through `ref`. The flag then controls both
            // the viewport-bar update and the scroll below.
            bool updateOrbitRotaitePoint = true;
            vp.OrbitRotatePoint = GetOrbitRotatePoint(vp.OrbitOrigin, barNo, ref updateOrbitRotaitePoint);
            // The rotate point's window position is recorded before the view changes, so it can be
            // compared with its new paper position afterward.
            vp.OrbitStartOrigin = vp.DrawingPanel.PointToWindow((System.Drawing.PointF)vp.Viewport.PointToPaper(vp.OrbitRotatePoint));
            View view = new View(roll, elevation, 0.0);
            vp.Viewport.View = view;
            // The new view is built from roll and elevation with a third component of 0.0 and then
            // handed to the database, which updates the bar.
            database.UpdateViewportBar(barNo, updateOrbitRotaitePoint, false);
            // When the flag was cleared, the panel scrolls between the recorded window position
            // and the rotate point's paper position under the new view.
            if (!updateOrbitRotaitePoint)
            {
              vp.DrawingPanel.Scroll(vp.OrbitStartOrigin, (System.Drawing.PointF)vp.Viewport.PointToPaper(vp.OrbitRotatePoint));
            }
            //レイアウト１１にくっついたダイアログを再作成。
            ReCreateTracker(Layout.ToViewportBarID(barNo));
          }
        }
        else if (cmd[2] == "Spuit")
        {
          if (activeCommand != null)
          {
            // Picking a base angle from a line needs an active command; without one this
            // sub-action does nothing.
            activeCommand.StartSpuitViewportBaseAngleByLine(viewportPanels[barNo].Viewport);
          }
        }
        else if (cmd[2] == "Spuited")
        {
          // After the pick, the view takes the viewport's `ViewButtonBaseAngle` as its first
          // component and keeps the current elevation.
          View viewportView = viewportPanels[barNo].Viewport.View;
          View view = new View(viewportPanels[barNo].Viewport.ViewButtonBaseAngle, viewportView.Elevation, 0.0);
          ViewportBarRotate(barNo, view);
        }
        else if (cmd[2] == "Shading")
        {
          // The shading panel is created on first use. If creation fails, an error is shown and
          // the handler returns without toggling shading.
          if (ShadingImageCreator.ShadingPanel == null)
          {
            if (!ShadingImageCreator.InitializeShadingPanel())
            {
              string errMessage = "ＣＧウィンドウの作成でエラーが発生しました。" + "\n" +
                                  "Direct3Dが無効になっているか、グラフィックボードが対応していない可能性があります。";
              // Under DirectX12 the user may switch the stored version to DirectX9, and "No"
              // writes DirectX12 explicitly. Per the message, the choice applies only after a
              // restart.
              if (DirectX.IsDirectX12)
              {
                errMessage += "\n" + "現在、DirectX12が選択されています。DirectX9に設定を切り替えますか？\n※DirectX9に設定を切り替える場合はレブロビューアを再起動してください。次回起動時に設定が有効になります。";
                if (Application.MessageBox.Show(errMessage, Application.Info.Description, MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
                {
                  Application.Settings.SetString("Shading.DirectX.Version", "DirectX9");
                }
                else
                {
                  Application.Settings.SetString("Shading.DirectX.Version", "DirectX12");
                }
              }
              else
              {
                Application.MessageBox.ShowError(errMessage, Application.Info.Description);
              }

              GC.KeepAlive(this);
              return;
            }
          }
          // This toggles shading: an existing shading document for the bar is removed, and
          // otherwise one is obtained through `GetShadingDocumentOfViewportBar`.
          if (ViewportBarIsShading(barNo))
          {
            database.RemoveShadingDocumentOfViewportBar(barNo);
          }
          else
          {
            database.GetShadingDocumentOfViewportBar(barNo);
          }
        }
        else if (cmd[2] == "AutoHiddenLine")
        {
          // Hidden lines are toggled only for unshaded bars. Cached hidden entities are cleared
          // and the viewport is marked so its layout redraws with the new setting.
          if (ViewportBarIsShading(barNo) == false)
          {
            Drawing.Viewport viewport = viewportPanels[barNo].Viewport;
            viewport.AutoHiddenLine = !viewport.AutoHiddenLine;
            viewport.ClearAutoHiddenEntities();
            viewport.UpdateDrawEntity = true;
            SetRedrawLayout(viewport.LayoutID);
          }
        }
        else if (cmd[2] == "Copy")
        {
          ViewportPanel curPanel = viewportPanels[barNo];
          if (curPanel != null)
          {
            // Every bar except number 9 is locked before the copy.
            if (barNo != 9)
            {
              curPanel.Lock = true;
            }
            int no = CurrentViewportBarNo;
            // The copy runs only when there is a current viewport bar (index 0 or more); it goes
            // from that bar to `barNo`.
            if (no >= 0)
            {
              propertyCommand.ShowViewportBar(no, barNo);
            }
          }
        }
        else if (cmd[2] == "Capture")
        {
          // `args[2]` picks the destination ("File", "Mail", "CatendaHub"), and any other value or
          // none means clipboard. `args[3]` may request "PDF" or "3DPDF".
          CapturePanel.CaptureTypes captureType = CapturePanel.CaptureTypes.Clipboard;
          ExportPDFFromAroundView.PDFType pdfType = ExportPDFFromAroundView.PDFType.None;
          if (args.Length >= 3)
          {
            if (args[2] == "File")
            {
              captureType = CapturePanel.CaptureTypes.SaveFile;
            }
            else if (args[2] == "Mail")
            {
              captureType = CapturePanel.CaptureTypes.Mail;
            }
            else if (args[2] == "CatendaHub")
            {
              captureType = CapturePanel.CaptureTypes.CatendaHub;
            }
          }
          if (args.Length >= 4)
          {
            if (args[3] == "PDF")
            {
              pdfType = ExportPDFFromAroundView.PDFType.PDF2D;
            }
            else if (args[3] == "3DPDF")
            {
              pdfType = ExportPDFFromAroundView.PDFType.PDF3D;
            }
          }

          string name = "Drawing.ViewportBarResolutionDialog.Ratio";
          // The stored ratio multiplies the panel size in pixels and defaults to 1.
          int defaultRatio = Application.Parameters.GetInt32(name, 1);
          int destRatio = defaultRatio;

          Bitmap image = null;
          // This `Graphics` object is used only to read the horizontal DPI and is disposed after
          // the capture loop.
          Graphics g = viewportPanels[barNo].DrawingPanel.CreateGraphics();
          float destDpiX = g.DpiX;
          // Capture is retried with smaller ratios until one succeeds; any exception counts as
          // failure. For example, an 800×600 panel at ratio 3 tries 2400×1800, then 1600×1200,
          // then 800×600.
          while (defaultRatio > 0 && image == null)
          {
            try
            {
              System.Drawing.Size bitMapSize = new System.Drawing.Size();
              bitMapSize.Width = viewportPanels[barNo].DrawingPanel.Width * defaultRatio;
              bitMapSize.Height = viewportPanels[barNo].DrawingPanel.Height * defaultRatio;
              RectangleF partScreenDrawRectangle = (RectangleF)viewportPanels[barNo].DrawingPanel.ClientRectangle;
              RectangleF partPaperDrawRectangle = viewportPanels[barNo].DrawingPanel.RectangleToPaperF(partScreenDrawRectangle);
              image = Capture(viewportPanels[barNo].DrawingPanel, partPaperDrawRectangle, bitMapSize);
            }
            catch (Exception)
            {
              image = null;
            }
            if (image != null)
            {
              image.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            }
            else
            {
              --defaultRatio;
            }
          }
          if (g != null)
          {
            g.Dispose();
          }
          // If every ratio failed, or the stored ratio was 0 or below so the loop never ran, an
          // error is shown and nothing is output.
          if (image == null)
          {
            Application.MessageBox.ShowError("画像の作成に失敗しました。", "アラウンドビュー");
            GC.KeepAlive(this);
            return;
          }

          // When the ratio had to be lowered, the DPI values shown are screen DPI times ratio, for
          // example 96×3=288 dropping to 96×2=192. The lower ratio is stored for the next capture.
          if (destRatio != defaultRatio)
          {
            int defaultDpiX = (int)destDpiX;
            Application.MessageBox.ShowInformation(string.Format("現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。", defaultDpiX * destRatio, defaultDpiX * defaultRatio), "アラウンドビュー");
            name = "Drawing.ViewportBarResolutionDialog.Ratio";
            Application.Parameters.SetInt32(name, defaultRatio);
          }

          if (captureType == CapturePanel.CaptureTypes.SaveFile)
          {
            SaveFileDialog dlg = new SaveFileDialog();
            name = "Capture.SaveFolder";
            dlg.InitialDirectory = Application.Parameters.GetDirectory(name);

            // The order of this list fixes the dialog's 1-based `FilterIndex`: 1 bmp, 2 jpg, 3
            // gif, 4 tif, 5 png, 6 PDF, 7 3D PDF.
            List<string> filter = new List<string>();
            filter.Add("ビットマップ ファイル (*.bmp)|*.bmp");
            filter.Add("JPEGファイル (*.jpg)|*.jpg");
            filter.Add("GIFファイル (*.gif)|*.gif");
            filter.Add("TIFFファイル (*.tif)|*.tif");
            filter.Add("PNGファイル (*.png)|*.png");
            filter.Add("PDFファイル (*.pdf)|*.pdf");
            filter.Add("PDF(3D)ファイル (*.pdf)|*.pdf");
            dlg.Filter = string.Join("|", filter);
            // A PDF request forces its own filter. Otherwise the last used index is restored,
            // defaulting to JPEG's index 2.
            if (pdfType == ExportPDFFromAroundView.PDFType.PDF2D)
            {
              dlg.FilterIndex = filter.IndexOf("PDFファイル (*.pdf)|*.pdf") + 1;
            }
            else if (pdfType == ExportPDFFromAroundView.PDFType.PDF3D)
            {
              dlg.FilterIndex = filter.IndexOf("PDF(3D)ファイル (*.pdf)|*.pdf") + 1;
            }
            else
            {
              int pngIndex = filter.IndexOf("JPEGファイル (*.jpg)|*.jpg") + 1;
              name = "Capture.FilterIndex";
              dlg.FilterIndex = Application.Parameters.GetInt32(name, pngIndex);
            }

            // A stored index outside 1..7 is reset to JPEG.
            if (dlg.FilterIndex > filter.Count || dlg.FilterIndex < 1)
            {
              dlg.FilterIndex = filter.IndexOf("JPEGファイル (*.jpg)|*.jpg") + 1;
            }
            string extend = "|";
            // Adding 3 to the position of "|" skips "|*.", so "JPEGファイル (*.jpg)|*.jpg" yields
            // "jpg". This extension is used to build a unique default file name from the document
            // name.
            int index = filter[dlg.FilterIndex - 1].IndexOf(extend) + 3;
            string str = filter[dlg.FilterIndex - 1].Substring(index);
            dlg.FileName = StringConvert.GetUniqueFileName(dlg.InitialDirectory, System.IO.Path.GetFileNameWithoutExtension(Name), str);
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = "bmp";
            if (Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
              name = "Capture.SaveFolder";
              Application.Parameters.SetString(name, System.IO.Path.GetDirectoryName(dlg.FileName));
              // The filter index is remembered only for non-PDF requests, so a forced PDF choice
              // does not overwrite the stored image format.
              if (pdfType != ExportPDFFromAroundView.PDFType.PDF2D && pdfType != ExportPDFFromAroundView.PDFType.PDF3D)
              {
                name = "Capture.FilterIndex";
                Application.Parameters.SetInt32(name, dlg.FilterIndex);
              }
              // Both PDF filters share the ".pdf" extension, so the chosen filter index is what
              // tells 2D and 3D apart.
              ExportPDFFromAroundView.PDFType setType = ExportPDFFromAroundView.PDFType.None;
              if (dlg.FilterIndex == filter.IndexOf("PDFファイル (*.pdf)|*.pdf") + 1)
              {
                setType = ExportPDFFromAroundView.PDFType.PDF2D;
              }
              else if (dlg.FilterIndex == filter.IndexOf("PDF(3D)ファイル (*.pdf)|*.pdf") + 1)
              {
                setType = ExportPDFFromAroundView.PDFType.PDF3D;
              }

              string path = dlg.FileName;
              string extName = System.IO.Path.GetExtension(path).ToLowerInvariant();
              // The image format follows the extension; ".bmp" and any extension not listed here
              // save as BMP.
              System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Bmp;
              if (extName == ".png")
              {
                format = System.Drawing.Imaging.ImageFormat.Png;
              }
              else if (extName == ".gif")
              {
                format = System.Drawing.Imaging.ImageFormat.Gif;
              }
              else if (extName == ".tif")
              {
                format = System.Drawing.Imaging.ImageFormat.Tiff;
              }
              else if (extName == ".jpg")
              {
                format = System.Drawing.Imaging.ImageFormat.Jpeg;
              }
              // PDF output does not use the bitmap but runs an export command with the path and
              // bar number. The 3D command puts an empty field between the path and the bar
              // number, while the 2D command does not.
              if (extName == ".pdf")
              {
                if (setType == ExportPDFFromAroundView.PDFType.PDF3D)
                {
                  string extend2 = "||";
                  OnCommand("Cmd.DWGdirect.ExportPDF3D.FromAroundView" + "|" + path + extend2 + barNo);
                }
                else
                {
                  string extend3 = "|";
                  OnCommand("Cmd.Drawing.ExportPDFFromAroundView" + "|" + path + extend3 + barNo);
                }
              }
              else
              {
                // Any exception while saving is caught and ignored, with no message.
                try
                {
                  image.Save(path, format);
                }
                catch (Exception)
                {
                }
              }
            }
          }
          else if (captureType == CapturePanel.CaptureTypes.Clipboard)
          {
            // With `copy` set to true, the bitmap stays on the clipboard after the application
            // exits.
            Clipboard.SetDataObject(image, true);
          }
          else if (captureType == CapturePanel.CaptureTypes.Mail)
          {
            MailSenderSetting setting = new MailSenderSetting();
            // Mail settings are read from parameters under the "CaptureImage." prefix before the
            // image is sent.
            name = "CaptureImage.";
            setting.Load(Application.Parameters, name);
            Application.MailSender.SendImage(Application.MainForm, setting, image);
          }
          else if (captureType == CapturePanel.CaptureTypes.CatendaHub)
          {
            // The hub panel gets a clone, because the original bitmap is disposed at the end of
            // this branch.
            Bitmap image2 = image.Clone() as Bitmap;
            if(this.MainForm.CatendaHubPanel != null && image2 != null)
            {
              this.MainForm.CatendaHubPanel.AddPicture(image2);
            }
          }
          // The captured bitmap is disposed after every destination, including a cancelled save
          // dialog.
          if (image != null)
          {
            image.Dispose();
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// アラウンドビュー処理表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnViewportBarStatus(string[] cmd, string[] args, CommandStatus status)
    {
      // The bar number is chosen the same way as in `OnViewportBar`, with a fallback to 0.
      int barNo = 0;
      if (args.Length >= 2)
      {
        barNo = StringConvert.ToInt32(args[1]);
        if (barNo < 0 || viewportPanels.Length <= barNo)
        {
          barNo = 0;
        }
      }

      if (cmd.Length >= 3)
      {
        if (cmd[2] == "UpdateViewport")
        {
          status.Enabled = true;
        }
        else if (cmd[2] == "Spuit")
        {
          // Spuit is shown checked only while the active command is picking a base angle for this
          // viewport's ID.
          status.Enabled = true;
          status.Checked = false;
          if (activeCommand != null)
          {
            uint id = viewportPanels[barNo].Viewport.ID;
            status.Checked = activeCommand.IsSpuitingViewportBaseAngle(id);
          }
        }
        else if (cmd[2] == "Spuited")
        {
          status.Enabled = true;
        }
        else if (cmd[2] == "Shading")
        {
          status.Enabled = true;
          status.Checked = ViewportBarIsShading(barNo);
        }
        else if (cmd[2] == "AutoHiddenLine")
        {
          // Hidden-line toggling is disabled for shaded bars, matching the guard in the action.
          bool state = ViewportBarIsShading(barNo) == false;
          status.Enabled = state;
          status.Checked = viewportPanels[barNo].Viewport.AutoHiddenLine;
        }
        else if (cmd[2] == "Copy")
        {
          // Copy is enabled if any other panel is unlocked. If all other panels are locked,
          // `Enabled` is left as it was.
          int i = 0;
          foreach (ViewportPanel panel in viewportPanels)
          {
            if (i != barNo && panel.Lock == false)
            {
              status.Enabled = true;
              break;
            }
            ++i;
          }
        }
        else if (cmd[2] == "Capture")
        {
          status.Enabled = true;
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 視点とスナップのドロップダウン表示。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="bounds">表示位置。</param>
    /// <param name="owner">ドロップダウン表示フォーム。</param>
    public void OnSelectPointViewportSettingDropDown(string[] cmd, string[] args, Rectangle bounds, Form owner)
    {
      // Without a current viewport no dropdown opens.
      Drawing.Viewport vp = database.CurrentViewport;
      if(vp == null)
      {
        GC.KeepAlive(this);
        return;
      }

      SelectPointViewportSettingDialog dlg = new SelectPointViewportSettingDialog();
      // The dialog bounds are derived from the button bounds and the dialog's own size.
      Rectangle bounds2 = Forms.ControlPaint.GetDropDownBounds(bounds, dlg.Size);
      dlg.Bounds = bounds2;
      // The on-paper value is copied only when that option is enabled, but the base angle is
      // copied either way. The dialog's results are not read here; they are left to the Closed
      // handler attached below.
      dlg.EnabledPointReviseOnPaper = vp.EnabledPointReviseOnPaper;
      if (dlg.EnabledPointReviseOnPaper)
      {
        dlg.PointReviseOnPaper = vp.PointReviseOnPaper;
      }
      dlg.EnabledPointReviseBaseAngle = vp.EnabledPointReviseBaseAngle;
      dlg.PointReviseBaseAngle = vp.PointReviseBaseAngle;
      dlg.Closed += new System.EventHandler(DropDownSelectPointViewportSettingDialog_Closed);
      dlg.Show(owner);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 視点とスナップのドロップダウン表示表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnSelectPointViewportSettingStatus(string[] cmd, string[] args, CommandStatus status)
    {
      Drawing.Viewport viewport = database.CurrentViewport;
      if (viewport != null)
      {
        status.Enabled = true;
        // The angle shown is 0 unless base-angle revision is enabled, so 45 shows as "45 °".
        // Without a current viewport the status is left unchanged.
        double angle = 0;
        if (viewport.EnabledPointReviseBaseAngle)
        {
          angle = viewport.PointReviseBaseAngle;
        }
        status.Value = angle + " °";
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 部品検索。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnPartsSearch(string[] cmd, string[] args)
    {
      // With a third command part "CG", the shading form is opened through a command and searched
      // for `args[1]`. Any other third part does nothing, and a shorter command searches the parts
      // panel instead.
      if (cmd.Length >= 3)
      {
        if (cmd[2] == "CG")
        {
          if (args.Length >= 2)
          {
            string name = "Main.ShadingForm";
            string filename = args[1];
            MainForm.OnCommand(name);
            MainForm.ShadingForm.PartsSearch(filename);
          }
        }
      }
      else
      {
        if (args.Length >= 2)
        {
          // The parts search bar is made visible before searching, so the results can be seen.
          if (MainForm.PartsSearchBar.IsShowSelected == false)
          {
            MainForm.PartsSearchBar.IsShowSelected = true;
          }
          partsSearchPanel.Search(args[1]);
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 部品検索表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnPartsSearchStatus(string[] cmd, string[] args, CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// マーカー選択状態の変更。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    public void OnMarkerSelect(string[] cmd, string[] args)
    {
      // The marker bar is made visible first, even when no marker is found afterward.
      if (MainForm.MarkerBar.IsShowSelected == false)
      {
        MainForm.MarkerBar.IsShowSelected = true;
      }

      Marker foundEntity = null;
      uint entityId = StringConvert.ToUInt32(args[1]);
      // A parsed ID of 0 makes `args[1]` be compared with each managed marker's GUID. Any other
      // value is looked up directly as an entity ID.
      if (entityId == 0)
      {
        foreach (EntityKey key in MarkerPanel.MarkerManagementInfos.GetAllMarker())
        {
          Databases.DbEntity entity = database.FindEntity(key.EntityID);
          Marker marker = entity as Marker;
          if (marker != null)
          {
            if (marker.GUID == args[1])
            {
              foundEntity = marker;
              break;
            }
          }
        }
      }
      else
      {
        foundEntity = database.FindEntity(entityId) as Marker;
      }

      if (foundEntity == null)
      {
        GC.KeepAlive(this);
        return;
      }

      // A marker whose classification is not in the management data is ignored.
      MarkerManagementClassification curMarkeClassification = MarkerPanel.MarkerManagementInfos[foundEntity.Classification];
      if (curMarkeClassification == null)
      {
        GC.KeepAlive(this);
        return;
      }
      // The panel switches to the marker's classification and tab, unticks the display checkbox,
      // and selects only this marker before its action command runs.
      MarkerPanel.ClassificationSelectedIndex = MarkerPanel.MarkerManagementInfos.GetClassificationList().IndexOf(foundEntity.Classification);
      MarkerPanel.TabSelectedIndex = curMarkeClassification.GetTabList().IndexOf(foundEntity.Tab);
      MarkerPanel.DispMarkerCheckBoxChecked = false;
      List<uint> ids = new List<uint>();
      ids.Add(foundEntity.ID);
      MarkerPanel.SelectList(ids);

      OnCommand("Cmd.Drawing.Marker.Action" + "|" + foundEntity.ID);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// マーカー選択状態の変更表示更新。
    /// </summary>
    /// <param name="cmd">コマンド名。</param>
    /// <param name="args">引数情報。</param>
    /// <param name="status">表示状態情報。</param>
    public void OnMarkerSelectStatus(string[] cmd, string[] args, CommandStatus status)
    {
      // Marker selection is always enabled; a missing marker is handled inside `OnMarkerSelect`.
      status.Enabled = true;
      GC.KeepAlive(this);
    }
  }
}
