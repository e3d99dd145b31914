using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

using Box = ValleLia.Math.Box;
using Point = ValleLia.Math.Point;
using Color = System.Drawing.Color;
using Message = ValleLia.Application.Message;
using ModalDialog = ValleLia.Application.ModalDialog;
using Model3D = DwgPdfWriter.Model3D;

namespace ValleLia.Commands.DWGdirect
{
  /// <summary>
  /// Writes the drawing in 3D: each entity on a layer that the settings keep becomes a mesh of its
  /// bounding box, on the layer's export name, in the layer's CG colour or pen colour. The file is
  /// written by the 3D engine (stubs/DwgPdfWriter stands in for it: DXF 3D faces, or a PDF with a
  /// 3D stream); PostProcess then runs on the written file.
  /// Arguments: args[1] the file to write (no dialogs then; the stored settings are used).
  /// </summary>
  public class Export3D : Command
  {
    private string fileName;

    public virtual bool IsPDF3D
    {
      get
      {
        return false;
      }
    }

    public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
    {
      status.Exists = true;
      status.Enabled = true;
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      if (args != null && args.Length > 1 && string.IsNullOrEmpty(args[1]) == false)
      {
        this.fileName = args[1];
      }
      return true;
    }

    public override void OnStart()
    {
      Export3DSettingsDialog dialog = new Export3DSettingsDialog();
      dialog.Text = (this.IsPDF3D ? "PDF" : "DXF") + ValleLia.LanguageText.Commands.DWGdirect.Export.Text06;
      this.GetSetSettings(dialog);
      dialog.SetLayers(this.Database.Layers, this.GetLayerComparer(3));

      string path = this.fileName;
      if (string.IsNullOrEmpty(path))
      {
        if (ModalDialog.Show(dialog) != DialogResult.OK)
        {
          this.CommandEnd();
          return;
        }
        this.SaveSettings(dialog);

        path = this.AskFileName(dialog.UseFilenameFormat);
        if (path == null)
        {
          this.CommandEnd();
          return;
        }
      }

      this.Export(path, dialog);
      this.CommandEnd();
    }

    private string CommandKey
    {
      get
      {
        return "Cmd.DWGdirect." + this.GetType().Name;
      }
    }

    private string AskFileName(bool useFilenameFormat)
    {
      string ext = this.IsPDF3D ? "pdf" : "dxf";
      string baseName;
      if (useFilenameFormat)
      {
        FilenameSettingDialog filenameDialog = new FilenameSettingDialog();
        filenameDialog.Database = this.Database;
        filenameDialog.CommandID = this.CommandKey;
        filenameDialog.SaveByLayoutMode = false;
        filenameDialog.AcquireParameters();
        filenameDialog.Initialize();
        baseName = filenameDialog.CreateFileBasename(this.CurrentLayout, true);
      }
      else
      {
        baseName = Path.GetFileNameWithoutExtension(this.DocumentTitle ?? string.Empty);
      }
      if (string.IsNullOrEmpty(baseName))
      {
        baseName = ValleLia.LanguageText.Commands.DWGdirect.Export.Text03;
      }

      SaveFileDialog saveFileDialog = new SaveFileDialog();
      string key = this.CommandKey + ".OpenFolder";
      saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(key);
      saveFileDialog.DefaultExt = ext;
      saveFileDialog.Filter = this.IsPDF3D ? "PDF (*.pdf)|*.pdf" : "DXF (*.dxf)|*.dxf";
      saveFileDialog.FileName = baseName + "." + ext;
      saveFileDialog.Title = string.Format(ValleLia.LanguageText.Commands.DWGdirect.Export.Format01, ext.ToUpperInvariant());
      if (ModalDialog.Show(saveFileDialog) != DialogResult.OK)
      {
        return null;
      }
      ValleLia.Application.Parameters.String[key] = Path.GetDirectoryName(saveFileDialog.FileName);
      return saveFileDialog.FileName;
    }

    /// <summary>
    /// Builds the meshes, has the engine write them and runs PostProcess on the file. False when
    /// writing fails (the user is told) or PostProcess fails.
    /// </summary>
    public bool Export(string path, Export3DSettingsDialog dialog)
    {
      Model3D model = this.CreateModel(this.Database, dialog.GetExportLayerNames(), dialog.ToPolyMesh, dialog.ToCGColor, dialog.DivideLevel);
      try
      {
        if (this.IsPDF3D)
          model.SavePdf(path);
        else
          model.SaveDxf(path);
      }
      catch (Exception ex)
      {
        Message.Error(ValleLia.LanguageText.Commands.DWGdirect.Export.Message08 + ex.Message + ValleLia.LanguageText.Commands.DWGdirect.Export.Message06);
        return false;
      }
      return this.PostProcess(path);
    }

    /// <summary>
    /// One mesh an entity whose layer has an export name. Each face of the entity's box is split
    /// into divideLevel x divideLevel quads of two triangles; as a poly mesh the faces share their
    /// vertices, else every triangle has its own three.
    /// </summary>
    public Model3D CreateModel(Database database, Dictionary<uint, string> layerNames, bool toPolyMesh, bool toCGColor, int divideLevel)
    {
      Model3D model = new Model3D();
      int n = System.Math.Max(1, divideLevel);

      foreach (DbEntity entity in database.Entities)
      {
        string layerName;
        if (layerNames.TryGetValue(entity.LayerID, out layerName) == false)
          continue;

        Box box = entity.GetBoundingBox();
        if (box.IsEmpty() || box.IsInvalid())
          continue;

        Layer layer = database.Layers.FindLayer(entity.LayerID);
        Color color;
        if (toCGColor)
        {
          color = Color.FromArgb((int)layer.CGColor);
        }
        else
        {
          color = database.Colors[layer.PenColor != 0 ? layer.PenColor : 7].Color;
        }

        Model3D.Mesh mesh = model.AddMesh(layerName, color);
        Dictionary<string, int> shared = new Dictionary<string, int>();

        // The six faces by box corners (0-3 the base, 4-7 the same corners Depth along Normal).
        int[][] faces = {
          new int[] { 0, 1, 2, 3 }, new int[] { 4, 7, 6, 5 }, new int[] { 0, 4, 5, 1 },
          new int[] { 1, 5, 6, 2 }, new int[] { 2, 6, 7, 3 }, new int[] { 3, 7, 4, 0 } };
        foreach (int[] face in faces)
        {
          Point p0 = box.GetEdge(face[0]);
          Point p1 = box.GetEdge(face[1]);
          Point p3 = box.GetEdge(face[3]);
          Point u = (p1 - p0) * (1.0 / n);
          Point v = (p3 - p0) * (1.0 / n);
          for (int i = 0; i < n; i++)
          {
            for (int j = 0; j < n; j++)
            {
              int a = Vertex(mesh, shared, toPolyMesh, p0 + u * i + v * j);
              int b = Vertex(mesh, shared, toPolyMesh, p0 + u * (i + 1) + v * j);
              int c = Vertex(mesh, shared, toPolyMesh, p0 + u * (i + 1) + v * (j + 1));
              mesh.Triangles.Add(new int[] { a, b, c });
              a = toPolyMesh ? a : Vertex(mesh, shared, false, p0 + u * i + v * j);
              c = toPolyMesh ? c : Vertex(mesh, shared, false, p0 + u * (i + 1) + v * (j + 1));
              int d = Vertex(mesh, shared, toPolyMesh, p0 + u * i + v * (j + 1));
              mesh.Triangles.Add(new int[] { a, c, d });
            }
          }
        }
      }
      return model;
    }

    private static int Vertex(Model3D.Mesh mesh, Dictionary<string, int> shared, bool share, Point p)
    {
      string key = null;
      int index;
      if (share)
      {
        key = p.X.ToString("R") + " " + p.Y.ToString("R") + " " + p.Z.ToString("R");
        if (shared.TryGetValue(key, out index))
          return index;
      }
      index = mesh.Vertices.Count;
      mesh.Vertices.Add(new double[] { p.X, p.Y, p.Z });
      if (share)
        shared[key] = index;
      return index;
    }

    /// <summary>
    /// Runs on the written file; false marks the export failed.
    /// </summary>
    protected virtual bool PostProcess(string fileName)
    {
      return true;
    }

    protected virtual void GetSetSettings(Export3DSettingsDialog dialog)
    {
      dialog.ToPolyMesh = ValleLia.Application.Parameters.GetBoolean("Cmd.ExportSettingDialog.Export3D.ToPolyMesh", true);
      dialog.ToCGColor = ValleLia.Application.Parameters.GetBoolean("Cmd.ExportSettingDialog.Export3D.ToCGColor", true);
      dialog.DivideLevel = ValleLia.Application.Parameters.GetInt32("Cmd.ExportSettingDialog.Export3D.DivideLevel", 3);
      dialog.UseFilenameFormat = ValleLia.Application.Parameters.GetBoolean("Cmd.ExportSettingDialog.Export3D.UseFilenameFormat", false);
    }

    protected virtual void SaveSettings(Export3DSettingsDialog dialog)
    {
      ValleLia.Application.Parameters.set_Boolean("Cmd.ExportSettingDialog.Export3D.ToPolyMesh", dialog.ToPolyMesh);
      ValleLia.Application.Parameters.set_Boolean("Cmd.ExportSettingDialog.Export3D.ToCGColor", dialog.ToCGColor);
      ValleLia.Application.Parameters.set_Int32("Cmd.ExportSettingDialog.Export3D.DivideLevel", dialog.DivideLevel);
      ValleLia.Application.Parameters.set_Boolean("Cmd.ExportSettingDialog.Export3D.UseFilenameFormat", dialog.UseFilenameFormat);
    }
  }
}
