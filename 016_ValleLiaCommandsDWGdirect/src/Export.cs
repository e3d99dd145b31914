using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Message = ValleLia.Application.Message;
using ModalDialog = ValleLia.Application.ModalDialog;

namespace ValleLia.Commands.DWGdirect
{
  /// <summary>
  /// Writes the drawing as a DWG/DXF (or PDF) file: args[1] the file, else one is picked. The
  /// export's settings are the version (ceqDXFVersion), base point, scale, divide level, paint and
  /// the viewport written; images of the drawing go beside the file as "name_DWGImg*" (see
  /// IsImageFile). The writing belongs to the outside DWG engine, which no registry serves and
  /// which is not rebuilt here: SaveFile finds no engine, says so and writes nothing.
  /// </summary>
  public class Export : Command
  {
    protected string fileNameArg;
    protected string ceqDXFVersion = "";
    protected Point ceqBasePoint = Point.Empty;
    protected double ceqScale = 1.0;
    protected int ceqDivideLevel = 2;
    protected bool ceqPaint;
    /// <summary>The viewport written (0: the model as a whole).</summary>
    protected uint ceqActiveViewportID;
    /// <summary>The layout a PDF export writes (its paper and what lies on it).</summary>
    protected ValleLia.Drawing.Layout pdfLayout;
    /// <summary>Where the frame's external reference lies in the layout written.</summary>
    protected Point frameExternalReferenceOffset = Point.Empty;
    /// <summary>The image files a PDF export wrote beside it.</summary>
    protected List<string> pdfImageFileNames = new List<string>();
    /// <summary>The layout the estimate-link DXF writes (set by the subclass before SaveFile).</summary>
    protected ValleLia.Drawing.Layout rmcLayout;
    /// <summary>Per external ID, the viewports whose elements the estimate-link DXF writes.</summary>
    protected Dictionary<uint, Dictionary<uint, ValleLia.Drawing.Viewport>> rmcViewportInfo;
    /// <summary>The progress bar's text while the estimate-link DXF is written.</summary>
    protected string rmcProgressMessage;
    /// <summary>The part (0..100) of the progress bar this file fills: from.</summary>
    protected int rmcProgressStartValue;
    /// <summary>The part (0..100) of the progress bar this file fills: to.</summary>
    protected int rmcProgressEndValue = 100;

    /// <summary>Solid fills are written painted.</summary>
    public bool Paint { get; set; }

    /// <summary>Flow direction marks are written.</summary>
    public bool IsDrawFlowDirection { get; set; }

    /// <summary>
    /// Whether path (a file name) is one of the image files an export to drawingPath writes beside
    /// it: "name_DWGImg..." with an image extension, name being the drawing's file name.
    /// </summary>
    public static bool IsImageFile(string drawingPath, string path)
    {
      string header = Path.GetFileNameWithoutExtension(drawingPath) + "_DWGImg";
      if (!path.StartsWith(header, StringComparison.OrdinalIgnoreCase))
      {
        return false;
      }
      switch (Path.GetExtension(path).ToLowerInvariant())
      {
        case ".bmp":
        case ".png":
        case ".jpg":
        case ".jpeg":
        case ".tif":
          return true;
        default:
          return false;
      }
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      if (selectEntity != null)
      {
        selectEntity.Clear();
      }
      this.fileNameArg = args.Length > 1 ? args[1] : null;
      return true;
    }

    public override void OnStart()
    {
      string fileName = this.fileNameArg;
      if (string.IsNullOrEmpty(fileName) && !this.IsExternalRun)
      {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
        saveFileDialog.Filter = "DWGファイル (*.dwg)|*.dwg|DXFファイル (*.dxf)|*.dxf";
        saveFileDialog.Title = "書き出し";
        saveFileDialog.InitialDirectory = this.Parameters.GetDirectory("Doc.OtherDocumentFolder");
        if (ModalDialog.Show(saveFileDialog) != DialogResult.OK)
        {
          this.CommandEnd();
          return;
        }
        fileName = saveFileDialog.FileName;
      }
      if (!string.IsNullOrEmpty(fileName) && !this.SaveFile(fileName))
      {
        this.BatchError = -1;
      }
      this.CommandEnd();
    }

    /// <summary>
    /// Writes the drawing to fileName with the export's settings; false when nothing was
    /// written. Without the DWG engine nothing can be: it says so.
    /// </summary>
    protected bool SaveFile(string fileName)
    {
      this.pdfImageFileNames.Clear();
      // Stand-in: the outside DWG/PDF engine that would write the file is not part of this build.
      if (!this.IsExternalRun)
      {
        Message.Error(Path.GetFileName(fileName) + " : DWG/DXFの書き出しエンジンがありません。");
      }
      return false;
    }
  }
}
