using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Message = ValleLia.Application.Message;
using ModalDialog = ValleLia.Application.ModalDialog;

namespace ValleLia.Commands.DWGdirect
{
  /// <summary>
  /// Reads a DWG/DXF drawing into the current drawing; the base of the IFC import and of the
  /// commands that load DXF figures (stem parts, lighting figures, InfiPoints drawings).
  /// Arguments as Document passes them: args[1] file, args[2] scale, args[3] rotation,
  /// args[4] viewport name, args[5] skip hidden layers, args[6] paint solid; the FromCloud form
  /// puts the cloud service and path at args[2] and args[3] and shifts the rest by two.
  /// The reading itself belongs to the outside DWG engine, which no registry serves and which is
  /// not rebuilt here: between ServicesInit and ServicesUninit the loaders find no engine, say so
  /// and load nothing.
  /// </summary>
  public class Import : CommandCommon
  {
    protected string fileNameArg;
    protected string cloudStorageService;
    protected string cloudFilePath;
    protected string dxfFilePath;
    protected double scale = 1.0;
    protected double rotateAngle;
    protected bool notImportHideLayer;

    protected LayerMask layerMaskEntity;
    protected Mask layerMask;
    protected Point layoutBasePoint = new Point(0, 0, 0);

    protected string viewportName;
    protected string importViewportName;
    protected Dictionary<string, string> importLayers = new Dictionary<string, string>();
    protected Dictionary<string, uint> layerCEQIDs = new Dictionary<string, uint>();

    protected bool sepMeasure = true;
    protected FontScaleSettings fontScaleSettings = new FontScaleSettings();
    protected bool colorByLayer;
    protected bool isPaintSolid = true;
    protected short[] widthNos;
    protected short defaultWidth;
    protected bool loadLTScale;
    protected bool usePolyline;
    protected bool simplifyPolyline = true;
    protected bool composition = true;
    protected bool isDefaultPenWidth;

    private bool servicesStarted;

    /// <summary>The version text of the file last opened; empty while none is open.</summary>
    public string DXFVersion { get; protected set; } = "";

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      if (selectEntity != null)
      {
        selectEntity.Clear();
      }
      this.fileNameArg = args.Length > 1 ? args[1] : null;
      int first = 2;
      if (cmd.Length > 3 && cmd[3] == "FromCloud" && args.Length >= 4)
      {
        this.cloudStorageService = args[2];
        this.cloudFilePath = args[3];
        first = 4;
      }
      if (args.Length > first)
      {
        this.scale = StringConvert.ToDouble(args[first]);
        if (this.scale <= 0)
        {
          this.scale = 1.0;
        }
      }
      if (args.Length > first + 1)
      {
        this.rotateAngle = StringConvert.ToDouble(args[first + 1]);
      }
      if (args.Length > first + 2 && !string.IsNullOrEmpty(args[first + 2]))
      {
        this.viewportName = args[first + 2];
      }
      if (args.Length > first + 3)
      {
        this.notImportHideLayer = StringConvert.ToBoolean(args[first + 3]);
      }
      if (args.Length > first + 4)
      {
        this.isPaintSolid = StringConvert.ToBoolean(args[first + 4]);
      }
      return true;
    }

    public override void OnStart()
    {
      this.layerMaskEntity = this.GetLayerMaskEntity();
      this.layerMask = this.layerMaskEntity.Mask;
      string path = this.fileNameArg;
      if (path == null && !this.IsExternalRun)
      {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
        openFileDialog.Filter = "DWG/DXFファイル (*.dwg;*.dxf)|*.dwg;*.dxf";
        openFileDialog.Title = "読み込み";
        openFileDialog.InitialDirectory = this.Parameters.GetDirectory("Doc.OtherDocumentFolder");
        if (ModalDialog.Show(openFileDialog) != DialogResult.OK)
        {
          this.OpenImportError = true;
          this.CommandEnd();
          return;
        }
        path = openFileDialog.FileName;
      }
      if (path != null)
      {
        this.dxfFilePath = path;
        uint groupID = 0;
        if (this.LoadFileCEQ(path, null, false, null, this.scale, 0.0, Path.GetExtension(path),
          new Dictionary<string, DbEntities>(), new Dictionary<string, Point>(), ref groupID,
          this.cloudStorageService, this.cloudFilePath))
        {
          this.layerMaskEntity.Mask = this.layerMask;
          this.FlushUpdateEntities();
        }
        else
        {
          this.OpenImportError = true;
        }
      }
      this.CommandEnd();
    }

    /// <summary>Starts the DWG engine's services for the loaders that follow.</summary>
    protected void ServicesInit()
    {
      this.servicesStarted = true;
    }

    /// <summary>Stops what ServicesInit started.</summary>
    protected void ServicesUninit()
    {
      this.servicesStarted = false;
    }

    /// <summary>
    /// Loads a DWG/DXF file onto the layer group layerGroupName at the given scale, collecting the
    /// created entities by layer and each layout's model space location. Without the DWG engine
    /// nothing can be read: it says so and returns false.
    /// </summary>
    protected bool LoadFileCEQ(string filePath, string layerGroupName, bool isDrawSizeFit, string drawSize, double drawScale,
      double version, string sourceExtension, Dictionary<string, DbEntities> layerEntities,
      Dictionary<string, Point> modelSpaceLocations, ref uint newGroupID, string cloudStorageService, string cloudFilePath)
    {
      if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
      {
        return false;
      }
      this.DXFVersion = "";
      return this.ReadWithEngine(filePath) != null;
    }

    /// <summary>
    /// Asked for each construction equipment block the DWG holds: whether it was made as an item
    /// (layerName may be changed to the layer it goes to). Every block counts as made here.
    /// </summary>
    public virtual bool CEQ_IsSuccessCreateItem(string blockName, ref string layerName)
    {
      return true;
    }

    /// <summary>Loads a stem parts figure; null when it cannot be read.</summary>
    protected DbEntities LoadStemDxf(string filePath, bool margeBitmap, bool dxfColorToCGColor)
    {
      return this.ReadWithEngine(filePath);
    }

    /// <summary>Loads a lighting equipment figure; null when it cannot be read.</summary>
    protected DbEntities LoadLightingEquipmentFigureDxf(string filePath)
    {
      return this.ReadWithEngine(filePath);
    }

    /// <summary>Loads an InfiPoints drawing onto layerName in colour colorNo at basePoint; null when it cannot be read.</summary>
    protected DbEntities LoadInfiPointsDwg(string filePath, string layerName, int colorNo, Point basePoint)
    {
      return this.ReadWithEngine(filePath);
    }

    private DbEntities ReadWithEngine(string filePath)
    {
      if (!File.Exists(filePath))
      {
        return null;
      }
      // Stand-in: the outside DWG engine that would read the file is not part of this build.
      if (!this.IsExternalRun)
      {
        Message.Error(Path.GetFileName(filePath) + " : DWG/DXFの読み込みエンジンがありません。");
      }
      return null;
    }

    /// <summary>The file's size as shown in the settings dialog ("12.3 KB").</summary>
    protected string GetFileSizeFormattedText(string filePath)
    {
      if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
      {
        return "";
      }
      double size = new FileInfo(filePath).Length;
      string[] units = { "B", "KB", "MB", "GB" };
      int unit = 0;
      while (size >= 1024.0 && unit < units.Length - 1)
      {
        size /= 1024.0;
        unit++;
      }
      return unit == 0 ? size.ToString("0") + " " + units[unit] : size.ToString("0.0") + " " + units[unit];
    }
  }
}
