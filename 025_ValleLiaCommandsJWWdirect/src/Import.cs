/*
 * Imports a JWW drawing file, chosen by argument or by an open-file dialog, into the current
 * document. OnInitialize reads the command arguments into scale, rotation, viewport and layer
 * options, and OnStart saves the default layer mask before starting a load. LoadFile restores that
 * mask, remembers the folder, fits the views and flushes the entities only when clickFlag is 0.
 * clickFlag becomes 1 when the settings dialog's origin button hands control to selectPoint, and
 * OnSelectChangedPoint then copies the picked point into the dialog and loads again. Helper
 * methods turn the file's color, width, line type, text alignment and elliptical arc values into
 * ValleLia values, and per-file dialog settings persist in a CSV of at most 50 entries.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Tools;
using System.IO;
using System.Text;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Layout = ValleLia.Drawing.Layout;
using Calc = ValleLia.Math.Calc;

namespace ValleLia.Commands.JWWdirect
{
    public partial class Import : ValleLia.Commands.Command
    {

        /// <summary>
        /// Holds the tables the converters read, such as PrintColors, DisplayColors, Patterns,
        /// LayerGroups, LayerNames, UseLayers, MaxWidth and Dpi.
        /// </summary>
        private JWWSystemServices jss;
        /// <summary>
        /// OnSelectChangedPoint writes the picked point into its Origin, and buttonOrigin_Click
        /// hides it while a point is being picked.
        /// </summary>
        private ImportSettingsDialog importSettingsDialog;
        /// <summary>
        /// Created in OnInitialize in PromptOriginPoint mode, but it only takes input once
        /// buttonOrigin_Click makes it the SelectItem.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Scales about (0,0,0), starting at 1:1; a scale argument of zero or less is replaced by
        /// 1.
        /// </summary>
        private ScaleArg scaleArg;
        /// <summary>
        /// The raw angle argument, passed unchanged to Matrix.RotationZ; a value of 0 leaves
        /// rotateArg at the identity matrix.
        /// </summary>
        private double rotateAngle;
        private RotateArg rotateArg;

        /// <summary>
        /// Is 1 while the user picks an origin point and 0 otherwise. Every load path finishes the
        /// import and calls CommandEnd only when it is 0, so the command stays alive while a pick
        /// is pending.
        /// </summary>
        private int clickFlag;
        private int layerFlag;
        /// <summary>
        /// The second argument (args[1]), or null when fewer than two arguments are given; null
        /// makes OnStart show the open-file dialog.
        /// </summary>
        private string fileNameArg;
        /// <summary>
        /// Set in OnStart to true when a file name was passed in and the cloud arguments did not
        /// force import mode.
        /// </summary>
        private bool openMode;
        /// <summary>
        /// Becomes true only in the cloud form of the arguments, when args[4] is exactly
        /// "ImportMode"; args[4] is then not read as a scale.
        /// </summary>
        private bool forceImportMode;
        private StringCollection errorBuffer;
        private StringCounter parameterErrorMessege;
        private int parameterErrorCount;

        /// <summary>
        /// クラウドストレージのサービス
        /// </summary>
        private string cloudStorageService;

        /// <summary>
        /// クラウドストレージとの連携対象のファイルパス(フルパス)
        /// </summary>
        private string cloudFilePath;

        private Dictionary<uint, uint> layerIDs = new Dictionary<uint, uint>();
        /// <summary>
        /// Caches the pattern number that ConvertPattern resolves for each line-type index, so
        /// every index is built and registered at most once per command instance.
        /// </summary>
        private Dictionary<int, short> patternIDs = new Dictionary<int, short>();

        private string filePath;
        private string fileFullName;
        private string directoryName;
        private string layerFileFullName;
        /// <summary>
        /// Captured in OnStart and written back after a successful load, so the default layer mask
        /// matches its state before the import.
        /// </summary>
        private LayerMask layerMaskEntity;
        private Mask layerMask;
        private Point layoutBasePoint;

        /// <summary>
        /// 1 by default; set to 0 when a non-empty viewport name is passed in the arguments.
        /// </summary>
        private int spaceFlag;
        private string importViewportName;
        private string viewportName;
        private bool layerOn;
        /// <summary>
        /// When true, LoadFile fits every viewport of the current layout after a successful load.
        /// </summary>
        private bool viewFit;
        /// <summary>
        /// When true, ConvertColor returns 0 for every color index, whatever colorByPrint says.
        /// </summary>
        private bool colorByLayer;
        /// <summary>
        /// Makes ConvertColor read PrintColors instead of DisplayColors.
        /// </summary>
        private bool colorByPrint;
        private bool isPaintSolid;
        private bool usePolyline;          //ポリラインを使用

        private bool simplifyPolyline;                     // 極小化プログラムを使用
        private int simplifyPolylineCount;              // 極小化の対象になった回数(印あり含む)
        private int simplifyPolylinePointBeforeCount;   // 極小化前の頂点数の総数
        private int simplifyPolylinePointAfterCount;    // 極小化後の頂点数の総数

        private bool simplePolyline;       //簡易ポリラインを使用
        /// <summary>
        /// When true, IsNotImportLayer drops entities whose layer group or layer is off in the
        /// file.
        /// </summary>
        private bool notImportHideLayer;
        private Dictionary<string, string> importLayers = new Dictionary<string, string>();

        /// <summary>
        /// Filled from the CSV in GetSetSettings and written back by SaveSettings, keeping at most
        /// 50 entries.
        /// </summary>
        private RecentlyInfos recentlyInfos = new RecentlyInfos();

        /// <summary>
        /// The defaults give a 1:1 scale and no rotation, both based at the origin. Polylines,
        /// polyline simplification and view fitting start on, and hidden layers are imported.
        /// </summary>
        public Import()
        {
            forceImportMode = false;
            this.jss = new JWWSystemServices();
            this.scaleArg = new ScaleArg();
            this.scaleArg.BasePoint = new Point(0, 0, 0);
            this.scaleArg.Scale = 1;
            this.rotateAngle = 0;
            this.rotateArg = new RotateArg();
            this.rotateArg.BasePoint = new Point(0, 0, 0);
            this.rotateArg.RotateMatrix = Matrix.Identity;

            this.clickFlag = 0;
            this.layerFlag = 0;

            this.spaceFlag = 1;
            this.layerOn = false;
            this.viewFit = true;
            this.colorByLayer = false;
            this.colorByPrint = false;
            this.isPaintSolid = false;
            this.usePolyline = true;
            this.simplifyPolyline = true;
            this.simplePolyline = true;
            this.notImportHideLayer = false;

            this.errorBuffer = new StringCollection();
            this.parameterErrorMessege = new StringCounter();
        }

        /// <summary>
        /// Reads two argument layouts. Normally args[1] is the file, [2] the scale, [3] the angle,
        /// [4] the viewport, [5] the hide-layer flag and [6] the paint-solid flag. The cloud form
        /// puts the service and the path at [2] and [3], which moves the others two places on. For
        /// example, {"x","a.jww","100","90"} gives scale 100 and RotationZ(90). Always returns
        /// true.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // A null selectEntity is allowed; otherwise any current selection is cleared.
            if (selectEntity != null)
            {
                selectEntity.Clear();
            }

            fileNameArg = null;
            if (args.Length > 1)
            {
                fileNameArg = args[1];
            }

            // All three tests must hold; with fewer than four arguments, even a "FromCloud"
            // command is parsed with the normal layout.
            if (cmd.Length > 3 && cmd[3] == "FromCloud" && args.Length >= 4)
            {
                cloudStorageService = args[2];
                cloudFilePath = args[3];

                if (args.Length > 4)
                {
                    forceImportMode = (args[4] == "ImportMode");
                }

                // In forced import mode args[4] is only a marker, so the scale stays at the
                // constructor's 1.
                if (!forceImportMode)
                {
                    if (args.Length > 4)
                    {
                        double d = StringConvert.ToDouble(args[4]);
                        scaleArg.Scale = d;
                        // An argument of "0" or "-5" gives a 1:1 scale.
                        if (scaleArg.Scale <= 0)       //おかしな値だったら、1 : 1
                            scaleArg.Scale = 1;
                    }
                }
                if (args.Length > 5)
                {
                    double d = StringConvert.ToDouble(args[5]);
                    rotateAngle = d;
                    // A zero angle keeps the identity matrix set in the constructor.
                    if (d != 0)
                    {
                        Matrix m = Matrix.RotationZ(d);
                        rotateArg.RotateMatrix = m;
                    }
                }
                // An empty viewport argument is ignored, so spaceFlag stays 1.
                if (args.Length > 6 && string.IsNullOrEmpty(args[6]) == false)
                {
                    spaceFlag = 0;
                    viewportName = args[6];
                }
                if (args.Length > 7)
                {
                    notImportHideLayer = StringConvert.ToBoolean(args[7]);
                }
                if (args.Length > 8)
                {
                    isPaintSolid = StringConvert.ToBoolean(args[8]);
                }
            }
            else
            {
                if (args.Length > 2)
                {
                    double d = StringConvert.ToDouble(args[2]);
                    scaleArg.Scale = d;
                    if (scaleArg.Scale <= 0)       //おかしな値だったら、1 : 1
                        scaleArg.Scale = 1;
                }
                if (args.Length > 3)
                {
                    double d = StringConvert.ToDouble(args[3]);
                    rotateAngle = d;
                    if (d != 0)
                    {
                        Matrix m = Matrix.RotationZ(d);
                        rotateArg.RotateMatrix = m;
                    }
                }
                if (args.Length > 4 && string.IsNullOrEmpty(args[4]) == false)
                {
                    spaceFlag = 0;
                    viewportName = args[4];
                }
                if (args.Length > 5)
                {
                    notImportHideLayer = StringConvert.ToBoolean(args[5]);
                }
                if (args.Length > 6)
                {
                    isPaintSolid = StringConvert.ToBoolean(args[6]);
                }
            }

            // 点取得クラスの初期化
            this.selectPoint = new SelectPoint();
            // Point picking starts later, when buttonOrigin_Click assigns this object to
            // SelectItem.
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.PromptOriginPoint;
            // Keeps this command object reachable at least up to this point.
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// An external run only opens fileNameArg directly and never ends the command here. An
        /// interactive run takes the path from the argument or from a dialog, loads it, and ends
        /// the command unless an origin pick is pending.
        /// </summary>
        public override void OnStart()
        {
            // デフォルトレイヤのマスク情報を取得
            layerMaskEntity = GetLayerMaskEntity();
            // Saved here so that LoadFile and the external path can put the mask back after the
            // file has been read.
            layerMask = layerMaskEntity.Mask;

            // コマンドラインのオペレーションメッセージ
            this.OperationMessage = "基準座標を指定します";

            // With no file name, an external run does nothing; the mask is restored and the
            // entities flushed only when OpenFile succeeds.
            if (IsExternalRun)
            {
                if (fileNameArg != null)
                {
                    if (OpenFile(fileNameArg))
                    {
                        layerMaskEntity.Mask = layerMask;
                        FlushUpdateEntities();
                    }
                }
            }
            else
            {
                if (fileNameArg != null)
                {
                    this.filePath = fileNameArg;
                    // A path passed in selects open mode unless the cloud arguments forced import
                    // mode.
                    this.openMode = (forceImportMode == false);
                }
                else
                {
                    System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                    // The FileOk handler checks the chosen name's length before the dialog can
                    // close.
                    openFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
                    openFileDialog.Filter = "JWWファイル (*.jww)|*.jww";
                    openFileDialog.RestoreDirectory = false;
                    openFileDialog.Title = "読み込み";
                    // LoadFile stores the folder of each file it loads successfully under this
                    // key, so the next dialog starts there.
                    openFileDialog.InitialDirectory = Parameters.GetDirectory("Doc.OtherDocumentFolder");

                    // Cancelling marks an open/import error and ends the command before any load.
                    if (ModalDialog.Show(openFileDialog) != System.Windows.Forms.DialogResult.OK)
                    {
                        OpenImportError = true;
                        CommandEnd();
                        return;                         // cancel
                    }
                    this.filePath = openFileDialog.FileName;
                }

                // A failed load only sets the error flag; control still reaches the clickFlag
                // check below.
                if (LoadFile() == false)
                {
                    OpenImportError = true;
                }

                // When clickFlag is 1 the origin button was used, so the command keeps running
                // until a point arrives or the dialog closes.
                if (clickFlag == 0)
                {
                    CommandEnd();
                }
            }
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
        }

        /// <summary>
        /// Enter is disabled for this command.
        /// </summary>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops any picked point and point selection, then loads again; the command ends unless
        /// another origin pick was started.
        /// </summary>
        public override void OnBack()
        {
            selectPoint.Clear();
            SelectItem = null;
            LoadFile();
            if (clickFlag == 0)
            {
                CommandEnd();
            }
        }

        public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// With at least one point, the first one becomes the dialog's origin and the file is
        /// loaded again; an empty selection ends the command. importSettingsDialog must be set
        /// before a point can arrive.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (selectPoint.Count >= 1)
            {
                Point point = selectPoint[0].Point;

                importSettingsDialog.Origin = point;

                // Clearing the points and the SelectItem stops point input before the reload shows
                // the dialog again.
                selectPoint.Clear();
                SelectItem = null;
                LoadFile();
                if (clickFlag == 0)
                {
                    CommandEnd();
                }
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// Returns the result of LoadFile(filePath). While a pick is pending it returns true but
        /// skips the restore, flush and view fit, which run only on the load that leaves clickFlag
        /// at 0.
        /// </summary>
        private bool LoadFile()
        {
            if (LoadFile(filePath))
            {
                if (clickFlag == 0)
                {
                    layerMaskEntity.Mask = layerMask;
                    // The folder saved here becomes the open-file dialog's starting folder on the
                    // next run.
                    Parameters.set_String("Doc.OtherDocumentFolder", Path.GetDirectoryName(filePath));
                    if (viewFit)
                    {
                        // Runs before SetUpdateDrawEntity and FlushUpdateEntities, so the new
                        // viewport ranges are part of the flushed update.
                        SetViewFit();
                    }
                    this.SetUpdateDrawEntity();
                    FlushUpdateEntities();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops entities on hidden layers first, then dispatches on the exact typeName string to
        /// the matching typed overload. Unknown names create nothing, and pBlockInfo is passed on
        /// unchanged.
        /// </summary>
        private unsafe void CreateEntity(JWWEntity jwwEntity, DbEntities entities, BlockInfo* pBlockInfo)
        {
            if (IsNotImportLayer(jwwEntity))
            {
                return;
            }
            if (jwwEntity.typeName == "JWWLine")
            {
                CreateEntity((JWWLine)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWArc")
            {
                CreateEntity((JWWArc)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWPoint")
            {
                CreateEntity((JWWPoint)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWText")
            {
                CreateEntity((JWWText)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWSolid")
            {
                CreateEntity((JWWSolid)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWCircleSolid")
            {
                CreateEntity((JWWCircleSolid)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWCirRingSolid")
            {
                CreateEntity((JWWCirRingSolid)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWEllRingSolid")
            {
                CreateEntity((JWWEllRingSolid)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWCirEdgeSolid")
            {
                CreateEntity((JWWCirEdgeSolid)jwwEntity, entities, pBlockInfo);
            }
            else if (jwwEntity.typeName == "JWWBlock")
            {
                CreateEntity((JWWBlock)jwwEntity, entities, pBlockInfo);
            }
        }

        /// <summary>
        /// Takes one new group ID and gives it to each value that is an Entity; other DbEntity
        /// values are skipped. An empty collection still uses up a group ID.
        /// </summary>
        private void Grouping(DbEntities entities)
        {
            uint groupID = GetNewGroupID();

            foreach (DbEntity dbEntity1 in entities.Values)
            {
                Entity entity = dbEntity1 as Entity;
                if (entity != null)
                {
                    entity.GroupID = groupID;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns 0 when colorByLayer is set or colorID lies outside the chosen table. Otherwise
        /// it returns that entry's PenColor cast to short, e.g. colorID 3 with colorByPrint false
        /// gives DisplayColors[3].PenColor.
        /// </summary>
        private short ConvertColor(int colorID)
        {
            short color = 0;

            if (colorByPrint)
            {
                if (colorByLayer == false)
                {
                    if ((colorID >= 0) && (colorID < jss.PrintColors.Count))
                        color = (short)jss.PrintColors[colorID].PenColor;
                }
            }
            else
            {
                if (colorByLayer == false)
                {
                    if ((colorID >= 0) && (colorID < jss.DisplayColors.Count))
                        color = (short)jss.DisplayColors[colorID].PenColor;
                }
            }

            GC.KeepAlive(this);
            return color;
        }

        /// <summary>
        /// Picks a source width and maps it to the nearest index in Widths. When SenHaba100 is
        /// false and colorID is below 100, the print pen width is divided by -MaxWidth if MaxWidth
        /// is between -100 and -1, or by 10 otherwise. In every other case a non-zero lineWeight is
        /// divided by 100, and a zero one falls back to the pen width divided by 100. An
        /// out-of-range colorID on a pen-width path gives 0.
        /// </summary>
        private short ConvertWidth(int lineWeight, int colorID)
        {
            short width = 0;
            JWWSystemServices a_jss = this.jss;
            if (a_jss.SenHaba100 == false && colorID < 100)
            {
                if ((a_jss.MaxWidth >= -100) && (a_jss.MaxWidth <= -1))
                {
                    if ((colorID >= 0) && (colorID < a_jss.PrintColors.Count))
                    {
                        // For example, PenWidth 10 with MaxWidth -5 gives 10 / 5 = 2.0 before the
                        // nearest-index lookup.
                        double penWidth = (float)jss.PrintColors[colorID].PenWidth;
                        float jwwWidth = (float)(penWidth / -jss.MaxWidth);
                        width = (short)Widths.NearIndexOf(jwwWidth);
                    }
                }
                else
                {
                    if ((colorID >= 0) && (colorID < a_jss.PrintColors.Count))
                    {
                        float dWidth = ((float)a_jss.PrintColors[colorID].PenWidth / 10);
                        width = (short)Widths.NearIndexOf(dWidth);
                    }
                }
            }
            else
            {
                if (lineWeight == 0)
                {
                    if ((colorID >= 0) && (colorID < a_jss.PrintColors.Count))
                    {
                        float dWidth = ((float)a_jss.PrintColors[colorID].PenWidth / 100);
                        width = (short)Widths.NearIndexOf(dWidth);
                    }
                }
                else
                {
                    // For example, lineWeight 35 is looked up as 0.35.
                    width = (short)Widths.NearIndexOf((float)lineWeight / 100);
                }
            }

            GC.KeepAlive(this);
            return width;
        }

        /// <summary>
        /// Builds a dash pattern from the file's 32-bit line-type mask and registers it under a
        /// name; the result is cached in patternIDs. An index outside Patterns returns 0, which is
        /// not cached. Indices 0, 1 and 30 always return 1.
        /// </summary>
        private short ConvertPattern(int linetypeID)
        {
            if ((linetypeID >= 0) && (linetypeID < jss.Patterns.Count))
            {
                switch (linetypeID)
                {
                    case 0:
                    case 1:
                    case 30:
                        return 1;
                }

                if (patternIDs.ContainsKey(linetypeID))
                {
                    short fromDict = patternIDs[linetypeID];
                    GC.KeepAlive(this);
                    return fromDict;
                }

                float pitch;
                List<float> parameter;
                float dashLength;
                string name;
                float d;
                float rate;
                bool lineFlag;
                int lengthCount;
                short patternID;

                // The scale from one bit of the mask to a length. The two DPI values replace it
                // only for indices below 30 when MaxWidth is not negative.
                rate = 0.033333335f;
                if (linetypeID < 30 && jss.MaxWidth >= 0)
                {
                    switch (jss.Dpi)
                    {
                        case 300:
                            rate = 0.08466666f;
                            break;
                        case 600:
                            rate = 0.04233333f;
                            break;
                    }
                }

                parameter = new List<float>();

                uint hex = (uint)jss.Patterns[linetypeID].LType;
                // d is the length of one bit: the pattern's print pitch times the rate.
                d = (float)(jss.Patterns[linetypeID].PrtPich * rate);

                int index;

                // Scans the bits from the highest down. Runs of set bits add up into dashes and
                // runs of clear bits into gaps, and each change of bit value stores the finished
                // run. With d = 1, 0xFF00FF00 gives [8, 8, 8, 8]. When the top bit is clear, the
                // first stored value is 0, because pitch starts at 0.
                uint bitMask = 0x80000000;
                index = 0x20;
                lineFlag = true;
                pitch = 0;

                do
                {
                    if ((bitMask & hex) != 0)
                    {
                        if (lineFlag)
                        {
                            pitch += d;
                        }
                        else
                        {
                            parameter.Add(pitch);
                            pitch = d;
                            lineFlag = true;
                        }
                    }
                    else
                    {
                        if (lineFlag == false)
                        {
                            pitch += d;
                        }
                        else
                        {
                            parameter.Add(pitch);
                            pitch = d;
                            lineFlag = false;
                        }
                    }
                    bitMask >>= 1;
                    index--;
                } while (index > 0);

                // Stores the last run, which no change of bit value ended.
                if (pitch > 0)
                {
                    parameter.Add(pitch);
                }

                // Patterns that end with fewer than two values keep the default number 1.
                patternID = 1;

                PatternsEx.NormalizePattern(parameter, d + 0.001f);

                if (parameter.Count >= 2)
                {
                    dashLength = 0f;
                    lengthCount = 0;
                    while (lengthCount < parameter.Count)
                    {
                        dashLength = parameter[lengthCount] + dashLength;
                        lengthCount++;
                    }

                    // Grouped indices get a generated name that contains the summed length of one
                    // repeat, e.g. dashes of 1, 1, 1, 1 give 4; other indices use the pattern name
                    // from the file.
                    switch (linetypeID)
                    {
                        case 2:
                        case 3:
                        case 4:
                            name = String.Format("点線({0}mm)", dashLength);
                            break;
                        case 5:
                        case 6:
                            name = String.Format("一点鎖線({0}mm)", dashLength);
                            break;
                        case 7:
                        case 8:
                            name = String.Format("二点鎖線({0}mm)", dashLength);
                            break;
                        case 9:
                            name = String.Format("補助線種({0}mm)", dashLength);
                            break;
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                            name = String.Format("倍長線種({0}mm)", dashLength);
                            break;
                        default:
                            name = jss.Patterns[linetypeID].name;
                            break;
                    }

                    // A missing or empty name keeps patternID at 1 instead of registering the
                    // pattern.
                    if (string.IsNullOrEmpty(name) == false)
                    {
                        patternID = base.GetPatternNo(name, parameter.ToArray());
                    }
                }

                patternIDs[linetypeID] = patternID;
                GC.KeepAlive(this);
                return patternID;
            }

            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// Returns the ARGB of the shading palette entry when penColor is a valid index, else 0;
        /// the cast to uint keeps the bit pattern of the signed ARGB.
        /// </summary>
        private uint ConvertCGColor(short penColor)
        {
            int argb;

            argb = 0;

            if (ColorSettings.ShadingColors.IsEnableIndex(penColor))
            {
                argb = ColorSettings.ShadingColors[penColor].Color.ToArgb();
            }

            GC.KeepAlive(this);
            return (uint)argb;
        }

        /// <summary>
        /// Values 1 to 9 map onto a 3x3 grid read row by row from the top left (1 is LeftTop, 5 is
        /// Center, 9 is RightBottom). Any other value, 0 included, gives LeftTop.
        /// </summary>
        private Alignment SetTextBaseAlignment(int baseSit)
        {
            Alignment pt;
            if (baseSit == 1)
            {
                pt = Alignment.LeftTop;
            }
            else if (baseSit == 2)
            {
                pt = Alignment.Top;
            }
            else if (baseSit == 3)
            {
                pt = Alignment.RightTop;
            }
            else if (baseSit == 4)
            {
                pt = Alignment.Left;
            }
            else if (baseSit == 5)
            {
                pt = Alignment.Center;
            }
            else if (baseSit == 6)
            {
                pt = Alignment.Right;
            }
            else if (baseSit == 7)
            {
                pt = Alignment.LeftBottom;
            }
            else if (baseSit == 8)
            {
                pt = Alignment.Bottom;
            }
            else
            {
                pt = (baseSit != 9) ? Alignment.LeftTop : Alignment.RightBottom;
            }
            return pt;
        }

        /// <summary>
        /// 楕円弧のJW_CADの形式を円弧と楕円弧の角度に変換する
        /// </summary>
        private ValleLia.Math.Arc ConvertEllipseArc(
            ref ValleLia.Math.EllipseArc ellipseArc, double jwwStartAngle, double jwwSweepAngle)
        {
            // The returned arc lies on the circle of radius XRadius with the ellipse's center and
            // vector, and its angles are in degrees.
            ValleLia.Math.Arc arc;
            ValleLia.Math.Ellipse elli;
            double iAngle;

            arc = new ValleLia.Math.Arc();
            arc.Normal = new ValleLia.Math.Point(0, 0, 1);
            arc.Vector = ellipseArc.Vector;
            arc.Center = ellipseArc.Center;
            arc.Radius = ellipseArc.XRadius;

            double d;
            d = System.Math.Abs(ValleLia.Math.Angle.ToDegree(jwwSweepAngle));
            // A negative sweep is turned into a positive one that starts at the other end, e.g.
            // start π/2 with sweep -π/2 becomes start 0° and sweep 90°.
            if (jwwSweepAngle < 0)
            {
                arc.StartAngle = ValleLia.Math.Angle.ToDegree(jwwStartAngle + jwwSweepAngle);
                arc.SweepAngle = d;
            }
            else
            {
                arc.StartAngle = ValleLia.Math.Angle.ToDegree(jwwStartAngle);
                arc.SweepAngle = d;
            }

            elli = new ValleLia.Math.Ellipse();
            elli.Normal = new ValleLia.Math.Point(0, 0, 1);
            elli.Vector = ellipseArc.Vector;
            elli.Center = ellipseArc.Center;
            elli.XRadius = ellipseArc.XRadius;
            elli.YRadius = ellipseArc.YRadius;

            // 実際の楕円の角度に変換する
            iAngle = arc.StartAngle;
            // Both ends of the circle arc are moved onto the ellipse, and ellipseArc is updated
            // through ref while the returned arc keeps the circle angles.
            ellipseArc.StartAngle = this.EllipseArcAngle(elli, iAngle);
            double exAngle;
            exAngle = this.EllipseArcAngle(elli, iAngle + d);

            double iAngleNow = ellipseArc.StartAngle;
            // A mapped end below the start wraps past 0°, e.g. start 350 and end 10 give a sweep
            // of 360 - 350 + 10 = 20.
            if (exAngle >= iAngleNow)
            {
                ellipseArc.SweepAngle = exAngle - iAngleNow;
            }
            else
            {
                ellipseArc.SweepAngle = 360 - iAngleNow + exAngle;
            }

            return arc;
        }

        /// <summary>
        /// 火の玉点から楕円上の実際の角度を返す
        /// </summary>
        private double EllipseArcAngle(ValleLia.Math.Ellipse ellipse, double Angle)
        {
            // Takes the point at Angle on the circle of radius XRadius and measures its distance
            // dDist to the major axis. It then moves the point toward the axis by dDist - dDist2,
            // where dDist2 is dDist scaled by YRadius / XRadius. For XRadius 10, YRadius 5 and a
            // point 10 above the axis, the point moves 5 toward the axis. The result is the
            // ellipse point whose angle is returned, normalized by Revise360.
            ValleLia.Math.Point firepoint;
            ValleLia.Math.Point ellipsePoint;
            ValleLia.Math.Point straightLinepoint, straightLinepoint2;

            double dDist;   // ある点から火の玉点までの距離
            double dDist2;  // ある点から楕円の距離

            Point point;

            double angle;


            // 火の玉点を通る弧の上の火の玉点
            ValleLia.Math.Circle circle = new ValleLia.Math.Circle();
            circle.Normal = ellipse.Normal;
            circle.Vector = ellipse.Vector;
            circle.Center = ellipse.Center;
            circle.Radius = ellipse.XRadius;
            firepoint = circle.GetPointInCircumference(Angle);

            straightLinepoint = ellipse.Center + ellipse.Vector;    // 直線の終点
            dDist = ValleLia.Math.Line.Distance(ellipse.Center, straightLinepoint, firepoint);    // 直径線上の火の玉の真下の点までの距離
            dDist2 = ellipse.YRadius / ellipse.XRadius * dDist;                         // 実際の楕円半径の距離

            // 楕円と直線の交点を出す
            straightLinepoint2 = ellipse.Center + ellipse.Vector;
            point = ValleLia.Math.Line.Project(ellipse.Center, straightLinepoint2, firepoint);

            // A point on the axis has no perpendicular direction, so it is used as it is.
            if (firepoint.IsNear(point))
            {
                ellipsePoint = firepoint;
            }
            else
            {
                Point u = (firepoint - point).UnitVector();
                Point v = u * (dDist - dDist2);
                ellipsePoint = firepoint - v;
            }

            // 出した点から、実際の楕円の角度を出す
            angle = ValleLia.Math.Angle.Revise360(ellipse.GetAngle(ellipsePoint));

            GC.KeepAlive(this);
            return angle;
        }

        private void SetImportSettingsDialog(ImportSettingsDialog dialog)
        {
            JWWLayerGroup jwwLayerGroup;
            int glayerID;
            int layerID;

            // Shows the file name, layer folder text, size, paper size, the scale of layer group
            // 0, the version and the used layers. It then fills the view and scale controls from
            // the saved settings.
            dialog.FileName = fileFullName;

            dialog.LayerFolder = string.Format("{0} になります。", this.layerFileFullName);

            FileInfo fileInfo = new FileInfo(filePath);
            long fileSize = fileInfo.Length;
            // Files under 1048576 bytes are shown in KB and larger ones in MB, each rounded to two
            // places, e.g. 1536 bytes show "1.5 KB" and 2097152 bytes show "2 MB".
            if (fileSize < 1048576)
            {
                if (fileSize != 0L)
                {
                    double d = Calc.Round((double)fileSize / 1024.0, 2);
                    dialog.FileSize = d.ToString() + " KB";
                }
                else
                {
                    double d = Calc.Round((double)fileSize / 1024.0, 2);
                    dialog.FileSize = d.ToString() + " KB";
                }
            }
            else
            {
                double d = Calc.Round((double)fileSize / 1048576.0, 2);
                dialog.FileSize = d.ToString() + " MB";
            }

            dialog.PaperSize = jss.ZumenSize;

            jwwLayerGroup = jss.LayerGroups[0];
            double ds = jwwLayerGroup.Scale;
            string ss = "1/";
            // Only layer group 0's scale is shown, e.g. scale 100 appears as "1/100".
            dialog.JwwScale = ss + ds.ToString();

            dialog.FileVersion = ConvertVersion(jss.Version);

            Dictionary<string, string> layerCollection = new Dictionary<string, string>();

            int i = 0;
            // Goes through each used layer group and each of its layer IDs; the count checks skip
            // empty lists, which a do-while would otherwise still enter.
            if (0 < jss.UseLayers.Count)
            {
                do
                {
                    int jwwLayerGroupNo = jss.UseLayers[i].GLayerID;
                    string str2 = jss.LayerGroupNames[jwwLayerGroupNo];

                    int j = 0;
                    if (0 < jss.UseLayers[i].layerIDs.Count)
                    {
                        do
                        {
                            glayerID = jss.UseLayers[i].GLayerID;
                            layerID = jss.UseLayers[i].layerIDs[j];

                            // Out-of-range IDs fall back to 0 only for the layer name lookup; the
                            // group name part uses the group ID as read.
                            if (glayerID < 0 || glayerID >= 16)
                                glayerID = 0;

                            if (layerID < 0 || layerID >= 16)
                                layerID = 0;

                            string jwwLayerFullName = str2 + "-" + jss.LayerNames[glayerID][layerID];
                            string dwgLayerFullName = StringConvert.ConvertYenToSpace(jwwLayerFullName);

                            // A name that appears in more than one used entry is listed once; the
                            // shown value is the same name after ConvertYenToSpace.
                            if (layerCollection.ContainsKey(jwwLayerFullName) == false)
                            {
                                layerCollection.Add(jwwLayerFullName, dwgLayerFullName);
                            }

                            j++;
                        } while (j < jss.UseLayers[i].layerIDs.Count);
                    }
                    i++;
                } while (i < jss.UseLayers.Count);
            }
            dialog.ImportLayers = layerCollection;

            dialog.FileLastName = "jww";

            dialog.Colors = Colors;

            dialog.Comparer = base.GetLayerComparer(3);

            List<string> viewportNames = this.GetViewportNames(false);

            StringCollection stringCollection = new StringCollection();
            stringCollection.AddRange(viewportNames.ToArray());

            string defaultViewportName = this.GetImportDefaultViewportName();
            // These view and scale calls go to the importSettingsDialog field, not to dialog, so
            // the dialog is only filled in one piece when both refer to the same object.
            importSettingsDialog.SetViewNames(stringCollection, defaultViewportName);

            // Must run before the two calls below, because they read SurfaceView and CheckScale,
            // which this call sets.
            this.GetSetSettings(dialog);

            importSettingsDialog.SetViewNameBox(importSettingsDialog.SurfaceView);

            importSettingsDialog.SetScaleComBox(importSettingsDialog.CheckScale);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// For each viewport of the current layout that has a fit range and a matching Viewport
        /// entity, fits that entity to the range; without a current layout nothing happens.
        /// </summary>
        private void SetViewFit()
        {
            DbEntity entity;
            Layout layout = CurrentLayout;
            if (layout != null)
            {
                System.Drawing.RectangleF fitRect;

                foreach (ValleLia.Drawing.Viewport id in layout.ViewportList.List)
                {
                    fitRect = new System.Drawing.RectangleF();

                    if (base.GetFitRange(id, ref fitRect))
                    {
                        entity = FindEntity(id.ViewportID) as ValleLia.Entities.Drawing.Viewport;
                        if (entity != null)
                        {
                            ((ValleLia.Entities.Drawing.Viewport)entity).Fit(fitRect, true);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Adds each line of the Shift_JIS CSV to recentlyInfos. A read error is shown in a message
        /// box and the defaults below are used.
        /// </summary>
        private void GetSetSettings(ImportSettingsDialog dialog)
        {
            RecentlyInfo recentlyInfo;

            try
            {
                string fileName = "RecentlyImportedJWW.CSV";
                string filePath;

                filePath = Directories.Temporary + fileName;
                if (File.Exists(filePath))
                {
                    Encoding enc = Encoding.GetEncoding("shift_jis");
                    StreamReader source = new StreamReader(filePath, enc);
                    try
                    {
                        while (source.Peek() >= 0)
                        {
                            this.recentlyInfos.Add(source.ReadLine());
                        }
                    }
                    finally
                    {
                        source.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // A file with a saved entry gets its scale check, scale and origin back; any other
            // file starts with no scale check, scale 50 and origin (0,0,0).
            recentlyInfo = this.recentlyInfos.Find(this.fileFullName);
            if (recentlyInfo != null)
            {
                dialog.CheckScale = recentlyInfo.CheckScale;
                dialog.Scale = recentlyInfo.Scale;
                dialog.Origin = recentlyInfo.Origin;
            }
            else
            {
                dialog.CheckScale = false;
                dialog.Scale = 50;
                dialog.Origin = new Point(0, 0, 0);
            }

            // These options come from the application parameters, each with its default;
            // CheckScale comes from the recent-file entry instead.
            dialog.SurfaceView = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.SurfaceView", true);
            dialog.PlaneView = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.PlaneView", false);
            dialog.AllView = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.AllView", false);
            dialog.CreateNewLayout = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.CreateNewLayout", true);
            dialog.LayerOn = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.LayerOn", false);
            dialog.ViewFit = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.ViewFit", true);
            dialog.ColorByLayer = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.ColorByLayer", false);
            dialog.ColorByPrint = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.ColorByPrint", false);
            dialog.IsPaintSolid = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.IsPaintSolid", false);
            dialog.UsePolyline = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.UsePolyline", false);
            dialog.SimplifyPolyline = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.SimplifyPolyline", true);
            dialog.Composition = Parameters.GetBoolean("Cmd.JWWImportSettingDialog.Composition", true);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces this file's entry with the dialog's current values and drops the oldest entries
        /// from the front until 50 remain, so a 51st entry removes index 0. The whole list is then
        /// rewritten to the CSV, and the dialog flags are stored as parameters.
        /// </summary>
        private void SaveSettings(ImportSettingsDialog dialog)
        {
            this.recentlyInfos.Remove(this.fileFullName);
            RecentlyInfo recentlyInfo = new RecentlyInfo();
            recentlyInfo.Name = this.fileFullName;
            recentlyInfo.CheckScale = dialog.CheckScale;
            recentlyInfo.Scale = dialog.Scale;
            Point origin = dialog.Origin;
            recentlyInfo.Origin = origin;
            this.recentlyInfos.Add(recentlyInfo);
            if (this.recentlyInfos.Count > 50)
            {
                while (this.recentlyInfos.Count > 50)
                {
                    this.recentlyInfos.RemoveAt(0);
                }
            }

            try
            {
                string fileName = "RecentlyImportedJWW.CSV";
                string filePath = Directories.Temporary + fileName;
                Encoding enc = Encoding.GetEncoding("shift_jis");
                // The false argument overwrites the file, so the CSV always holds exactly the list
                // in memory.
                StreamWriter streamWriter = new StreamWriter(filePath, false, enc);
                try
                {
                    foreach (RecentlyInfo recentlyInfo2 in this.recentlyInfos)
                    {
                        streamWriter.WriteLine(recentlyInfo2.ToCSV());
                    }
                }
                finally
                {
                    streamWriter.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.Composition", dialog.Composition);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.SurfaceView", dialog.SurfaceView);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.PlaneView", dialog.PlaneView);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.AllView", dialog.AllView);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.CreateNewLayout", dialog.CreateNewLayout);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.LayerOn", dialog.LayerOn);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.ViewFit", dialog.ViewFit);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.ColorByLayer", dialog.ColorByLayer);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.ColorByPrint", dialog.ColorByPrint);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.IsPaintSolid", dialog.IsPaintSolid);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.CheckScale", dialog.CheckScale);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.UsePolyline", dialog.UsePolyline);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.SimplifyPolyline", dialog.SimplifyPolyline);
            Parameters.set_Boolean("Cmd.JWWImportSettingDialog.Composition", dialog.Composition);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Known version codes map to fixed labels; any other code becomes "V", then the code
        /// divided by 100 with two decimals, then "-", e.g. 810 gives "V8.10-".
        /// </summary>
        private string ConvertVersion(uint version)
        {
            string str;
            switch (version)
            {
                case 223:
                    str = "V2.23-V2.24a";
                    break;
                case 225:
                    str = "V2.25-V2.25e";
                    break;
                case 230:
                    str = "V2.30-V2.51";
                    break;
                case 300:
                    str = "V3.00-V3.50a";
                    break;
                case 351:
                    str = "V3.51-V4.10a";
                    break;
                case 420:
                    str = "V4.20-V5.22";
                    break;
                case 600:
                    str = "V6.00-V6.21a";
                    break;
                case 700:
                    str = "V7.00-V10.01.8";
                    break;
                default:
                    str = "V" + Calc.Round((double)version / 100.0, 2).ToString("0.00") + "-";
                    break;
            }
            GC.KeepAlive(this);
            return str;
        }

        /// <summary>
        /// 文字列から制御記号を削除する
        /// </summary>
        /// <param name="text"></param>
        /// <returns>属性取得用</returns>
        private int DeleteMark(ref string text)
        {
            // A null text is left as it is and the method returns 0.
            int attribute = 0;

            //JW_CADで使われている制御記号を削除する
            if (text != null)
            {
                // The replacements run in this order on the running result, so removing one
                // sequence can expose another that a later line removes. For example, "^^!/"
                // becomes "^/" after the first line and "" after the second.
                text = text.Replace("^!", "");
                text = text.Replace("^/", "");
                text = text.Replace("^_", "");
                text = text.Replace("^-", "");
                text = text.Replace("^$1", "");
                text = text.Replace("^$2", "");
                text = text.Replace("^$3", "");
                text = text.Replace("^$4", "");
                text = text.Replace("^$5", "");
                text = text.Replace("^$6", "");
                text = text.Replace("^$7", "");
                text = text.Replace("^$8", "");
                text = text.Replace("^$9", "");
                text = text.Replace("^#", "");

                text = text.Replace("^\\", "");
                text = text.Replace("^&", "");
                text = text.Replace("^%", "");
                text = text.Replace("^*", "");
                text = text.Replace("^u", "");
                text = text.Replace("^d", "");
                text = text.Replace("^c", "");
                text = text.Replace("^o", "");
                text = text.Replace("^w", "");
                text = text.Replace("^b", "");
                text = text.Replace("^B", "");
                text = text.Replace("^n", "");

                // A trailing ^1..^9 is removed and returned as an attribute flag, and a trailing
                // ^m is removed with attribute 0. Only text of at least three characters is checked, so
                // a bare "^1" is kept as it is.
                if (text.Length >= 3)
                {
                    if (text.EndsWith("^1"))
                    {
                        attribute = 1;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^2"))
                    {
                        attribute = 2;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^3"))
                    {
                        attribute = 3;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^4"))
                    {
                        attribute = 4;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^5"))
                    {
                        attribute = 5;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^6"))
                    {
                        attribute = 6;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^7"))
                    {
                        attribute = 7;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^8"))
                    {
                        attribute = 8;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^9"))
                    {
                        attribute = 9;
                        text = text.Remove(text.Length - 2, 2);
                    }
                    else if (text.EndsWith("^m"))
                    {
                        text = text.Remove(text.Length - 2, 2);
                    }
                }
            }

            GC.KeepAlive(this);
            return attribute;
        }

        /// <summary>
        /// Reports true only when hidden layers are skipped and the entity's layer group has GState
        /// 0 or its layer has State 0. IDs outside 0 to 15 are imported rather than indexed.
        /// </summary>
        private bool IsNotImportLayer(JWWEntity entity)
        {
            if (notImportHideLayer)
            {
                int glayerID = entity.GLayerID;
                int layerID = entity.LayerID;
                if (glayerID < 0 || glayerID >= 16 || layerID < 0 || layerID >= 16)
                    return false;

                if (0u == jss.LayerGroups[glayerID].GState || 0u == jss.LayerGroups[glayerID].Layers[layerID].State)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hides the dialog, makes selectPoint the active input and sets clickFlag. Loads then skip
        /// the finishing steps and CommandEnd until a point arrives.
        /// </summary>
        private void buttonOrigin_Click(object sender, EventArgs e)
        {
            importSettingsDialog.Visible = false;
            SelectItem = selectPoint;
            clickFlag = 1;
        }

        /// <summary>
        /// Closing the dialog clears the pending pick, so the next load finishes the import and
        /// ends the command.
        /// </summary>
        private void ImportSettingsDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            clickFlag = 0;
        }
    }
}
