using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Layer = ValleLia.Entities.Drawing.Layer;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// The IFC import command: opens an .ifc/.ifczip file (args[1], or picked), reads its
    /// instances with the import settings, shows the import settings dialog (unless run from
    /// outside), then builds the drawing's entities (ReadFile), its layouts and the DWG overlay.
    /// OpenFileMode opens the file as a drawing of its own instead of importing into this one.
    /// </summary>
    public partial class Import : DWGdirect.Import
    {
        private DWGdirect.ImportSettingsDialog dwgSettingDlg;
        private CEQImportFile ceqImportFile;
        private IfcFileImport ifcFile;
        private IfcEntities ifcEntities;
        private IfcRelVoids ifcRelVoids;
        private string ifcZipExpandDir;
        private string rebroScriptFileName;
        private string infiPointsLayerFileName = "";
        private UnusedSizeTable unuseSizeTable;

        private int indexOfZoneColor;
        private Dictionary<string, int> entityCounter;
        private Dictionary<string, int> entityCounterSuccess;
        private Dictionary<string, uint> UnitEntityGroupsP21;
        private Dictionary<string, List<UserPartsItem>> UserPartsItems;

        /// <summary>In user parts creation mode the file's elements become user parts (isCreateSharingParts: shared ones).</summary>
        private bool isCreateUserParts;
        private bool isCreateSharingParts;
        private bool lpHistoryNoUpdate;
        /// <summary>The key of the light distribution data that user parts creation takes.</summary>
        private string lpUniqueKey;
        /// <summary>The temporary folder of user parts creation, deleted when it is done.</summary>
        private string tempPath;

        /// <summary>Opens the file as a drawing of its own rather than importing into this one.</summary>
        public bool OpenFileMode;

        public string FileNameArg
        {
            get { return this.fileNameArg; }
            set { this.fileNameArg = value; }
        }

        /// <summary>Whether the .ifczip held a script file beside the model.</summary>
        private bool IsExistRebroScriptFile
        {
            get { return !string.IsNullOrEmpty(this.rebroScriptFileName) && File.Exists(this.rebroScriptFileName); }
        }

        /// <summary>The sheets of a run from FILDER, which the file's elements name.</summary>
        private FromFilderInfo FromFilderInfo
        {
            get { return this.ifcFile.FromFilderInfo; }
        }

        private string[] LayoutGroupOrder
        {
            get { return this.Database.LayoutGroupOrder; }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (!base.OnInitialize(cmd, args, selectEntity))
            {
                return false;
            }
            this.importSettings = new ImportSettings();
            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            this.PrepareOpenFile();
            if (this.fileNameArg == null && !this.IsExternalRun)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
                openFileDialog.Filter = "IFCファイル (*.ifc;*.ifczip)|*.ifc;*.ifczip";
                openFileDialog.Title = "読み込み";
                openFileDialog.InitialDirectory = this.Parameters.GetDirectory("Doc.OtherDocumentFolder");
                if (ValleLia.Application.ModalDialog.Show(openFileDialog) != DialogResult.OK)
                {
                    this.OpenImportError = true;
                    this.CommandEnd();
                    return;
                }
                this.fileNameArg = openFileDialog.FileName;
                this.Parameters.set_String("Doc.OtherDocumentFolder", Path.GetDirectoryName(this.fileNameArg));
            }
            if (this.OpenFile())
            {
                this.ShowDialog(!this.IsExternalRun);
            }
            else
            {
                this.OpenImportError = true;
            }
            this.CommandEnd();
        }

        /// <summary>Fresh settings and the drawing's layer mask, before a file is opened.</summary>
        public void PrepareOpenFile()
        {
            if (this.importSettings == null)
            {
                this.importSettings = new ImportSettings();
            }
            this.importSettings.OpenMode = this.OpenFileMode ? ImportSettings.OpenModes.OpenFile : ImportSettings.OpenModes.Manual;
            this.layerMaskEntity = this.GetLayerMaskEntity();
            this.layerMask = this.layerMaskEntity.Mask;
            this.dxfFilePath = null;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens fileNameArg and reads its instances with the stored settings; false (nothing read)
        /// when the file cannot be opened.
        /// </summary>
        public bool OpenFile()
        {
            if (string.IsNullOrEmpty(this.fileNameArg))
            {
                return false;
            }
            this.LoadImportSettings(ValleLia.Application.Parameters);
            this.ifcFile = new IfcFileImport(this.importSettings);
            if (!IfcFileImport.Open(this.fileNameArg, ref this.ifcFile, ref this.ifcZipExpandDir, ref this.rebroScriptFileName))
            {
                return false;
            }
            StringCollection usedFloorNames = new StringCollection();
            foreach (FloorHeightSetting.FloorData floor in this.FloorHeightSetting)
            {
                usedFloorNames.Add(floor.Name);
            }
            IfcFileImport.SetImportSettings(this.ifcFile, this.FloorHeightSetting, usedFloorNames, ref this.ifcEntities, ref this.ifcRelVoids);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Shows the import settings (when showDialog) and, unless cancelled, builds the drawing
        /// from the file: entities, layouts, the DWG overlay; then closes the file.
        /// </summary>
        public void ShowDialog(bool showDialog)
        {
            try
            {
                if (showDialog)
                {
                    ImportSettingsDialog dialog = new ImportSettingsDialog(this);
                    dialog.LoadSettings(this.importSettings, false);
                    this.InitializeDWGSettingDialog(dialog);
                    if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
                    {
                        return;
                    }
                    dialog.SaveSettings();
                    this.SaveImportSettings();
                }
                this.ReadFile();
                if (this.importSettings.FlagLoadDWG)
                {
                    this.ImportDWG();
                }
                this.layerMaskEntity.Mask = this.layerMask;
                this.FlushUpdateEntities();
            }
            finally
            {
                this.ifcFile.Close();
                if (!string.IsNullOrEmpty(this.ifcZipExpandDir))
                {
                    ValleLia.Application.Temporary.DeleteFolder(this.ifcZipExpandDir);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The construction equipment data that came with the file. Only a .ifczip's script file
        /// could hold it, and no reader of that file stands in this build, so none is read and the
        /// elements are built from their shapes.
        /// </summary>
        private void ReadCEQFile()
        {
            this.ceqImportFile = null;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// An IfcSpace becomes a zone of the drawing: the outline of what was built for it (its
        /// bounding box seen from above, from the bottom to the top), named by the space's long
        /// name (else its name), in the next zone colour. The shapes built for it are deleted.
        /// </summary>
        private void CreateIfcSpace(IfcEntity ifcEntity, CreateEntityList ents)
        {
            double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
            for (int i = 0; i < ents.Count; i++)
            {
                Entity entity = ents[i];
                if (entity == null || entity.IsStatusDelete)
                {
                    continue;
                }
                foreach (ValleLia.Math.Point p in entity.GetBoundingBox().GetEdges())
                {
                    minX = System.Math.Min(minX, p.X); minY = System.Math.Min(minY, p.Y); minZ = System.Math.Min(minZ, p.Z);
                    maxX = System.Math.Max(maxX, p.X); maxY = System.Math.Max(maxY, p.Y); maxZ = System.Math.Max(maxZ, p.Z);
                }
            }
            if (minX > maxX)
            {
                return;
            }
            ValleLia.Math.Point min = new ValleLia.Math.Point(minX, minY, minZ);
            ValleLia.Math.Point max = new ValleLia.Math.Point(maxX, maxY, maxZ);
            ValleLia.Math.PointArray points = new ValleLia.Math.PointArray();
            points.Add(new ValleLia.Math.Point(min.X, min.Y, min.Z));
            points.Add(new ValleLia.Math.Point(max.X, min.Y, min.Z));
            points.Add(new ValleLia.Math.Point(max.X, max.Y, min.Z));
            points.Add(new ValleLia.Math.Point(min.X, max.Y, min.Z));

            ValleLia.Entities.General.Zone zone = (ValleLia.Entities.General.Zone)this.CreateEntity(typeof(ValleLia.Entities.General.Zone));
            zone.LayerID = ents[0].LayerID;
            string name = ifcEntity.GetString("LongName");
            zone.ZoneName = string.IsNullOrEmpty(name) ? ifcEntity.GetString("Name") : name;
            zone.ZoneRubberColor = this.GetNextZoneColor(true);
            zone.Height = min.Z;
            zone.Depth = max.Z - min.Z;
            zone.SetPoints(points);
            zone.GUID = ifcEntity.GUID;
            for (int i = 0; i < ents.Count; i++)
            {
                if (ents[i] != null && ents[i].IsStatusEnable)
                {
                    ents[i].Delete();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Puts the doors (windows, openings) of a layer that holds other elements too on a layer
        /// of their own, the layer's name with suffix, which is drawn half transparent.
        /// layerCount holds how many imported architecture elements each layer has.
        /// </summary>
        private void SetLayerOpacities(List<Entity> entities, string suffix, Dictionary<uint, int> layerCount)
        {
            Dictionary<uint, List<Entity>> byLayer = new Dictionary<uint, List<Entity>>();
            foreach (Entity entity in entities)
            {
                if (entity.IsStatusDelete)
                {
                    continue;
                }
                List<Entity> list;
                if (!byLayer.TryGetValue(entity.LayerID, out list))
                {
                    list = new List<Entity>();
                    byLayer[entity.LayerID] = list;
                }
                list.Add(entity);
            }
            foreach (KeyValuePair<uint, List<Entity>> pair in byLayer)
            {
                int count;
                layerCount.TryGetValue(pair.Key, out count);
                Layer layer = this.FindLayerEntity(pair.Key);
                if (layer == null || count <= pair.Value.Count)
                {
                    continue;
                }
                uint layerID = this.GetLayerID(layer.Category, layer.Name + suffix, layer.Filename, layer.PenColor, layer.PenWidth, layer.PenPattern, 0, 0, layer.CGColor, layer.Filename);
                foreach (Entity entity in pair.Value)
                {
                    entity.LayerID = layerID;
                }
                Opacities opacities = this.layerMaskEntity.Opacities;
                opacities[layerID] = 50;
                this.layerMaskEntity.Opacities = opacities;
            }
            GC.KeepAlive(this);
        }
    }
}
