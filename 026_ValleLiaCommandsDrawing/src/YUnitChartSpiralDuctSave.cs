/*
 * Exports the numbered spiral duct routes of the current drawing as a prefab list. OnStart gathers
 * the numbered systems and shows the dialog, then copies a template to a new drawing file or
 * targets a list the user picked. TemplateChanged and InputDataForRebro read the '***' keyword
 * texts of the chosen template into inputData, which the dialog, the user settings and
 * CreateSetting all share. The route entities are gathered from the joint and pipe IDs of each
 * system pipe, widened with their layers, groups, containers, purposes and parts subsets, and
 * written with the settings to a fixed temporary drawing file. A CSV row per output pipe can be
 * written too, and a final command opens the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands.Drawing
{
    public partial class YUnitChartSpiralDuctSave : YFabricateCommand
    {
        /// <summary>
        /// Template keyword to entered value, without the "UnitChartSpiralDuct." prefix. It is
        /// refilled on each template change, saved to the settings on OK and copied into the
        /// exported file's settings.
        /// </summary>
        private Dictionary<string, string> inputData;

        /// <summary>
        /// Row count and row height read from the template's own settings and pushed into the
        /// dialog; SaveTemplate writes the dialog's values back to the template.
        /// </summary>
        private int unitChartRowCount;
        private double unitChartRowHeight;

        /// <summary>
        /// Kept as a field because the event handlers and CreateSetting read the dialog's state
        /// after it closes.
        /// </summary>
        private YUnitChartSpiralDuctSaveDialog dlg;

        /// <summary>
        /// Numbered systems found in the drawing; their order is sorted, edited in the dialog and
        /// stored back into the SystematicOrder entity.
        /// </summary>
        private YSystematics systematics;

        /// <summary>
        /// True only from the start of OnStart until the first TemplateChanged call has filled the
        /// dialog, so that first call skips pushing the dialog's entries into inputData.
        /// </summary>
        private bool init;

        public YUnitChartSpiralDuctSave()
            : base()
        {
        }

        /// <summary>
        /// Creates inputData before OnStart runs, because TemplateChanged and InputDataForRebro use
        /// it without a null check.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.inputData = new Dictionary<string, string>();

            return true;
        }

        public override void OnStart()
        {
            // The educational edition first shows its limits: at most three systems, at most eight
            // rows per sheet, lengths shown as placeholders and no dimension lines.
            if (ValleLia.Application.Info.AcademicOption == true)
            {
                string message = "教育用レブロのプレハブリストコマンドはは、下記の制限があります。\n";
                message += "・系統出力の上限が3件\n";
                message += "・帳票出力時の行数の上限が8行\n";
                message += "・長さの値を「×××」で表示" + "\n";
                message += "・寸法線は非表示";
                ValleLia.Application.MessageBox.ShowInformation(message);
            }

            init = true;
            // Every entity of the drawing is passed to the system collection between the buffering
            // calls; only routes already numbered yield systems.
            this.systematics = new YSystematics(true);
            this.BeginBufferingOfEntities();
            this.systematics.Add(this.FindEntities(), false, true);
            this.EndBufferingOfEntities();

            // With no numbered route, the numbering command is named in the message so the user
            // can number the routes first.
            if (this.systematics.SystematicsDic.Count == 0)
            {
                ValleLia.Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
            }
            
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> systematicNames = null;
            // Lists the keywords and viewport names of each open document that has a "Template"
            // layout. systematicNames stays null when no document is open.
            Dictionary<string, List<string>> unitDatabases = GetUnitDatabases(ref systematicNames);

            SystematicOrder systematicOrder = null;
            // The first existing SystematicOrder entity is reused, and one is created only when
            // the drawing has none. Its stored order sorts the systems now and receives the edited
            // order on OK.
            DbEntities systematicOrders = this.FindEntities(typeof(SystematicOrder));
            if (systematicOrders != null && systematicOrders.Count > 0)
            {
                foreach (DbEntity systematicOrderEntity in systematicOrders.Values)
                {
                    systematicOrder = systematicOrderEntity as SystematicOrder;
                    break;
                }
            }
            if (systematicOrder == null)
            {
                systematicOrder = this.CreateEntity(typeof(SystematicOrder)) as SystematicOrder;
            }
            YSystematics.Sort(this.systematics, systematicOrder.SpiralDuctOrderForPrefabList);

            string filePath = "";
            string tempFileName = "";
            this.dlg = new YUnitChartSpiralDuctSaveDialog(this.systematics,
                                                       unitDatabases,
                                                       systematicNames,
                                                       YFabricateCommand.ExportModesForSpiralDuct.PrefabList);
            this.dlg.TemplateChanged += new EventHandler(this.TemplateChanged);
            this.dlg.UnitChartLineInfoChanged += new EventHandler(SaveTemplate);
            // Called directly, before the dialog is shown, so the grid and row settings of the
            // initial template are filled. init is cleared afterwards, so later template switches
            // keep what was typed.
            this.TemplateChanged(null, null);
            this.init = false;
            if (ValleLia.Application.ModalDialog.Show(this.dlg) == DialogResult.OK)
            {
                // The new order is written back to the order entity, and FlushUpdateEntities
                // commits that change before the export work starts.
                systematicOrder.SpiralDuctOrderForPrefabList = this.systematics.GetOrder();
                this.FlushUpdateEntities();
                // Entered values are stored under "UnitChartSpiralDuct.<keyword>", where
                // InputDataForRebro reads them as defaults on the next run.
                foreach (string key in this.inputData.Keys)
                {
                    Settings.set_String("UnitChartSpiralDuct." + key, this.inputData[key]);
                }

                // Without an added list, a new drawing file is made from the template. With one,
                // the CSV that belongs to the picked list is the target.
                if (this.dlg.AddOtherDB == false) // 無
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    string extension;
                    if (ValleLia.Application.Info.AcademicOption == true)
                    {
                        extension = "areb";
                    }
                    else
                    {
                        extension = "reb";
                    }
                    saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("UnitChartSpiralDuctSave.SaveFolder");
                    
                    // The extension is swapped in both places of the filter, so the educational
                    // edition lists "*.areb" files and the normal one "*.reb".
                    saveFileDialog.Filter = "Rebro図面ファイル (*.reb)|*.reb".Replace(@"reb", extension);
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.DefaultExt = extension;
                    // The default name is the prefab list label, the document name in full-width
                    // brackets and today's date as six digits (yyMMdd). It is then made unique
                    // within the start folder.
                    saveFileDialog.FileName = "プレハブリスト" + "（" + this.DocumentName + "）- " + DateTime.Today.ToString("yyMMdd");

                    saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);

                    // Repeats until a name is accepted; cancelling the save dialog ends the
                    // command without writing anything.
                    while (true)
                    {
                        if (ValleLia.Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
                        {
                            this.CommandEnd();
                            GC.KeepAlive(this);
                            return;
                        }

                        tempFileName = StringConvert.GetCSVFilename(saveFileDialog.FileName);
                        // No extra prompt is needed when no CSV is written, when the CSV beside
                        // the chosen file does not exist yet, or when the drawing file itself
                        // exists. In that last case the save dialog, whose overwrite prompt is on
                        // by default, has already asked.
                        if (this.dlg.OutputCSV == false || File.Exists(tempFileName) == false || File.Exists(saveFileDialog.FileName))
                        {
                            break;
                        }

                        // Only the CSV needs its own overwrite question, since the save dialog
                        // knows nothing about it. Answering No shows the save dialog again.
                        if (ValleLia.Application.MessageBox.ShowWarningYesNo(String.Format("{0}はすでに存在します。上書きしますか？", tempFileName), "プレハブリスト") == System.Windows.Forms.DialogResult.Yes)
                        {
                            break;
                        }
                    }

                    // The chosen folder is remembered as the start folder for the next export.
                    ValleLia.Application.Parameters.set_String("UnitChartSpiralDuctSave.SaveFolder", Path.GetDirectoryName(saveFileDialog.FileName));
                    filePath = saveFileDialog.FileName;
                    if (string.IsNullOrEmpty(extension) == false)
                    {
                        // The check ignores case, so "List.REB" is kept as it is, while a name
                        // typed as "List" becomes "List.reb".
                        if (filePath.ToLowerInvariant().EndsWith("." + extension) == false)
                        {
                            filePath += "." + extension;
                        }
                    }

                    try
                    {
                        // The list document starts as a copy of the template, overwriting any file
                        // with that name. Its attributes are reset to Normal so that a read-only
                        // template does not yield a read-only list.
                        System.IO.File.Copy(this.dlg.CurrentTemplate.FullPath, filePath, true);
                        System.IO.File.SetAttributes(filePath, System.IO.FileAttributes.Normal);
                    }
                    catch (Exception ex)
                    {
                        // A failed copy shows the reason and ends the command, because no list
                        // file exists to open.
                        ValleLia.Application.MessageBox.Show("テンプレートの複写が出来ませんでした。" + "(" + ex.Message + ")" , "プレハブリスト");
                        CommandEnd();
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else	// 有
                {
                    // The CSV path is derived from the picked list's file name, and the CSV export
                    // later appends to that file.
                    tempFileName = StringConvert.GetCSVFilename(this.dlg.OtherDBFilename);
                }

                // Collects every entity used by the spiral duct pipes of all numbered systems.
                // Systems and pipes of other kinds are passed over.
                DbEntities entities = new DbEntities();
                foreach (YSystematic systematic in this.systematics.SystematicsDic.Values)
                {
                    YSystematicForSpiralDuct sd = systematic as YSystematicForSpiralDuct;
                    if (sd != null)
                    {
                        foreach (YSystematicPipe systematicPipe in sd.Pipes)
                        {
                            YSystematicPipeForSpiralDuct systematicPipeForSpiralDuct = systematicPipe as YSystematicPipeForSpiralDuct;
                            if (systematicPipeForSpiralDuct != null)
                            {
                                this.CollectSystematicEntities(systematicPipeForSpiralDuct, entities);
                            }
                        }
                    }
                }

                if (this.dlg.OutputCSV)
                {
                    // 出力用CSVにプレハブリストを書き込む
                    if (!this.ExportCSV(this.systematics, ValleLia.Application.Directories.Templates + @"YCSVTemplateForSpiralDuct.csv", tempFileName, this.dlg.CharacterCodeForCSV, this.dlg.AddOtherDB))
                    {
                        ValleLia.Application.MessageBox.ShowError("保存用のファイル作成に失敗しました。", "ユニット図");
                    }
                }

                // The order entity travels with the copied entities, so the list keeps the edited
                // system order.
                entities.Add(systematicOrder);
                Point basePoint = Point.Empty;
                // The point is empty and the base point is disabled, so the entities are copied
                // without a chosen base point.
                DoCopy(entities, basePoint, false);

                // 帳票を開く
                if (this.dlg.AddOtherDB == false)	// 無
                {
                    // The open-document command receives the new list's path after a '|'
                    // separator.
                    ValleLia.Application.MainForm.OnCommand("Main.OpenDocument.YUnitChartSpiralDuct" + "|" + filePath);
                }
                else	// 有
                {
                    // The load command is asked to read the temporary file into the picked list;
                    // the "NoSave" part of the command is passed as it stands.
                    ValleLia.Application.MainForm.OnCommand("Cmd.Drawing.YUnitChartSpiralDuctLoad|NoSave", this.dlg.OtherDBFilename);
                }
            }
            // Reached on OK and on cancel alike; the early return paths call CommandEnd
            // themselves.
            this.CommandEnd();

        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// Writes the entities, with the layers, containers, patterns and viewports they refer to, to the
        /// temporary file that the unit chart load command reads, then drops the edits made on the live
        /// entities while preparing them.
        /// </summary>
        private void DoCopy(DbEntities entities, Point point, bool enabledBasePoint)
        {
            CopyData copyData = new CopyData();
            // The copy mode follows whether the drawing is in paper or model mode.
            copyData.Mode = this.DrawingMode == ValleLia.Drawing.DrawingMode.Paper ? CopyData.ModeFlags.Paper : CopyData.ModeFlags.Model;
            copyData.EnabledBasePoint = enabledBasePoint;
            copyData.BasePoint = point;
            // Containers are revised before deleted entities are filtered out, so entities in
            // delete status at that point are dropped as well.
            this.ReviseFacilityContainer(entities);
            List<uint> deleted = new List<uint>();
            // IDs are gathered first and removed in a second pass, so the collection is not
            // changed while its Values are being enumerated.
            foreach (DbEntity entity in entities.Values)
            {
                if (entity.IsStatusDelete)
                {
                    deleted.Add(entity.ID);
                }
            }
            foreach (uint id in deleted)
            {
                entities.Remove(id);
            }
            // Layers, groups, containers, purposes and parts subsets are pulled in before the
            // patterns and viewports, so the file holds everything the copied entities refer to.
            this.AddEntitiesAndRelatedEntities(entities, copyData);
            this.AddCustomPattern(copyData);
            this.AddViewports(copyData);
            try
            {
                // Always the same temporary path; FileMode.Create replaces the file written by any
                // earlier run.
                using (FileStream stream = new FileStream(ValleLia.Application.Directories.Temporary + "UnitChartSpiralDuct.reb", FileMode.Create))
                {
                    DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)ValleLia.Application.ProtectedClassManager).NewDatabaseFile();
                    // The layer, facility and viewport entities are added into copyData.Entities
                    // itself, so one collection holds everything that is written.
                    databaseFile.Entities = copyData.Entities;
                    databaseFile.Entities.Add(copyData.LayerEntities);
                    databaseFile.Entities.Add(copyData.FacilityEntities);
                    databaseFile.Entities.Add(copyData.ViewportEntities);
                    // The file's settings carry the dialog options, the keyword values and the
                    // output system names built by CreateSetting.
                    databaseFile.Settings = this.CreateSetting();
                    databaseFile.Write(stream, false, null, false);
                }
            }
            catch (Exception e)
            {
                ValleLia.Application.MessageBox.ShowError("保存用のファイル作成に失敗しました。(" + e.Message + ") " + ValleLia.Application.Directories.Temporary + "UnitChartSpiralDuct.reb", "ユニット図");
            }
            // Runs after both a successful write and a failed one.
            this.CancelUpdateEntities();
        }

        /// <summary>
        /// 設備コンテナノードに接続しているが
        /// entities配列にキーがないものが出た場合の対策
        /// </summary>
        /// <param name="entities"></param>
        private void ReviseFacilityContainer(DbEntities entities)
        {
            DbEntities removedDic = null;
            DbEntities workDic = null;
            // Containers referred to by the facility entities being exported, each looked up once
            // by ID.
            DbEntities containerDic = new DbEntities();
            workDic = new DbEntities();
            removedDic = new DbEntities();
            List<uint> TESTcontainerNodeList = new List<uint>();
            foreach (DbEntity dbEntity in entities.Values)
            {
                FacilityEntity facilityEntity = dbEntity as FacilityEntity;
                if (facilityEntity != null)
                {
                    this.AddFacilityContainer(facilityEntity, containerDic);
                }
            }

            for (int containerIndex = 0; containerIndex < TESTcontainerNodeList.Count; containerIndex++)
            {
                entities.Remove(TESTcontainerNodeList[containerIndex]);
            }

            foreach (DbEntity dbEntity in containerDic.Values)
            {
                Container container = dbEntity as Container;
                if (container == null)
                {
                    continue;
                }
                // Nodes whose entity is not being exported are flagged NotContainerLine before the
                // revision runs, so the revision can tell kept nodes from outside ones.
                foreach (ContainerNode containerNode in container.Nodes.GetAllNodes())
                {
                    if (!entities.Contains(containerNode.ID))
                    {
                        containerNode.FlagOr = ContainerNode.WorkFlag.NotContainerLine;
                    }
                }
                // The revision receives the export collection by reference, together with two
                // scratch collections that are thrown away afterwards.
                container.ReviseContainer(ref workDic, ref removedDic, ref entities);
                // A container left with no nodes after the revision is deleted.
                if (container.Nodes == null)
                {
                    container.Delete();
                }
            }
        }

        private void AddEntitiesAndRelatedEntities(DbEntities entities, CopyData copyData)
        {
            // First pass: each entity is copied along with its layer (and that layer's purpose and
            // parts subset), its group, its container and its facility purpose. Layers and
            // facility types go into their own collections, while groups and containers go among
            // the entities.
            foreach (DbEntity dbEntity in entities.Values)
            {
                copyData.Entities.Add(dbEntity);
                Entity entity = dbEntity as Entity;
                if (entity != null)
                {
                    this.AddLayerEntity(entity, copyData.LayerEntities, copyData.FacilityEntities);
                    this.AddGroupEntity(entity, copyData.Entities);
                }
                FacilityEntity facilityEntity = dbEntity as FacilityEntity;
                if (facilityEntity != null)
                {
                    this.AddFacilityContainer(facilityEntity, copyData.Entities);
                    if (facilityEntity.PurposeID != 0)
                    {
                        this.AddFacilityPurposeAndPartsSubSet(facilityEntity.PurposeID, copyData.FacilityEntities);
                    }
                    facilityEntity.SetDouble(0);
                }
            }

            DbEntities dbEntities = new DbEntities();

            // 設備タイプの用途識別番号、部品セット識別番号を設定
            foreach (DbEntity copyEntity in copyData.Entities.Values)
            {
                Container container = copyEntity as Container;
                if (container != null)
                {
                    this.AddFacilityPurposeAndPartsSubSet(container, copyData.FacilityEntities);

                    ContainerNodeCollection containerNodeCollection = container.GetAllNodes();
                    ContainerNodeCollection containerNodeCollection2 = new ContainerNodeCollection();
                    foreach (object containerNodeForeach in containerNodeCollection)
                    {
                        ContainerNode containerNode = (ContainerNode)containerNodeForeach;
                        // Example: a container has nodes A, B and C and only A and B are exported.
                        // If GetAddTargetNode returns C, the ID list becomes A, B and C, so C's
                        // entity is fetched and added.
                        if (entities.Contains(containerNode.ID))
                        {
                            containerNodeCollection2.Add(containerNode);
                        }
                    }

                    containerNodeCollection2.Add(container.GetAddTargetNode(containerNodeCollection2));

                    List<uint> containerNodeIDList = new List<uint>();
                    foreach (object containerNodeForeach in containerNodeCollection2)
                    {
                        ContainerNode containerNode = (ContainerNode)containerNodeForeach;
                        // ID 0 is skipped and repeated IDs collapse, so each node ID is checked
                        // once.
                        if (containerNode.ID != 0 && !containerNodeIDList.Contains(containerNode.ID))
                        {
                            containerNodeIDList.Add(containerNode.ID);
                        }
                    }

                    foreach (object containerNodeForeach in containerNodeCollection)
                    {
                        ContainerNode containerNode = (ContainerNode)containerNodeForeach;
                        if (!containerNodeIDList.Contains(containerNode.ID))
                        {
                            continue;
                        }
                        if (containerNode.ID != 0 && !entities.Contains(containerNode.ID))
                        {
                            DbEntity dbEntity = this.FindEntity(containerNode.ID);
                            if (dbEntity != null)
                            {
                                dbEntities.Add(dbEntity);
                            }
                        }

                        // Exported facility entities have their container ID set to the container
                        // that holds their node.
                        if (entities.Contains(containerNode.ID))
                        {
                            FacilityEntity entity = entities[containerNode.ID] as FacilityEntity;
                            if (entity != null)
                            {
                                entity.ContainerID = container.ID;
                            }
                        }

                        // The single IDs and center IDs of each counted node are also pulled in
                        // when they are positive and not yet exported.
                        for (int noIndex = 0; noIndex < containerNode.SingleIDCount; noIndex++)
                        {
                            if ((containerNode.get_SingleID(noIndex) > 0) && (!entities.Contains(containerNode.get_SingleID(noIndex))))
                            {
                                DbEntity dbEntity = this.FindEntity(containerNode.get_SingleID(noIndex));
                                if (dbEntity != null)
                                {
                                    dbEntities.Add(dbEntity);
                                }
                            }
                        }

                        for (int noIndex = 0; noIndex < containerNode.CenterIDCount; noIndex++)
                        {
                            if (containerNode[noIndex] > 0 && !entities.Contains(containerNode[noIndex]))
                            {
                                DbEntity dbEntity = this.FindEntity(containerNode[noIndex]);
                                if (dbEntity != null)
                                {
                                    dbEntities.Add(dbEntity);
                                }
                            }
                        }
                    }
                }
            }

            // Queued entities are added only after the loop, since the loop enumerates
            // copyData.Entities itself.
            foreach (DbEntity dbEntity in dbEntities.Values)
            {
                copyData.Entities.Add(dbEntity);
            }
        }

        private void AddCustomPattern(CopyData copyData)
        {
            // Every custom pattern of the drawing is copied, whether or not an exported entity
            // uses it.
            DbEntities entities = this.FindEntities(typeof(CustomPatterns));
            copyData.Entities.Add(entities);
        }

        private void AddViewports(CopyData copyData)
        {
            // All viewports are copied into their own collection, not only the current one.
            copyData.ViewportEntities.Add(this.FindEntities(typeof(Viewport)));
        }

        /// <summary>
        /// Adds the purpose with this ID and, when its SubSetID is positive, that parts subset. An
        /// ID already present, an unknown ID or one that is not a Purpose adds nothing.
        /// </summary>
        private void AddFacilityPurposeAndPartsSubSet(uint purposeID, DbEntities entities)
        {
            if (entities.Contains(purposeID))
            {
                return;
            }

            DbEntity dbEntity = this.FindEntity(purposeID);
            if (dbEntity != null)
            {
                Purpose purpose = dbEntity as Purpose;
                if (purpose != null)
                {
                    entities.Add(purpose);
                    if (purpose.SubSetID > 0 && !entities.Contains(purpose.SubSetID))
                    {
                        DbEntity dbEntity2 = this.FindEntity(purpose.SubSetID);
                        if (dbEntity2 != null)
                        {
                            entities.Add(dbEntity2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Brings in the purpose and the parts subset of each node of the container. A purpose
        /// found this way also brings its own subset through the other overload.
        /// </summary>
        private void AddFacilityPurposeAndPartsSubSet(Container containerEntity, DbEntities entities)
        {
            if (containerEntity.Nodes == null)
            {
                return;
            }

            foreach (object containerNodeForeach in containerEntity.Nodes.GetAllNodes())
            {
                ContainerNode containerNode = (ContainerNode)containerNodeForeach;
                if (containerNode.PurposeID > 0 && !entities.Contains(containerNode.PurposeID))
                {
                    this.AddFacilityPurposeAndPartsSubSet(containerNode.PurposeID, entities);
                }

                if (containerNode.PartsSubSetID > 0 && !entities.Contains(containerNode.PartsSubSetID))
                {
                    DbEntity dbEntity = this.FindEntity(containerNode.PartsSubSetID);
                    if (dbEntity != null)
                    {
                        entities.Add(dbEntity);
                    }
                }
            }
        }

        /// <summary>
        /// A container ID of 0 means no container. An ID already present, or one that no longer
        /// resolves to an entity, is left out.
        /// </summary>
        private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
        {
            if (facilityEntity.ContainerID > 0 && !entities.Contains(facilityEntity.ContainerID))
            {
                DbEntity dbEntity = this.FindEntity(facilityEntity.ContainerID);
                if (dbEntity != null)
                {
                    entities.Add(dbEntity);
                }
            }
        }

        /// <summary>
        /// Each layer is added once. Its LayerID must resolve to a Layer, because the direct cast
        /// throws otherwise. A non-zero purpose or parts subset of the layer goes into the facility
        /// collection.
        /// </summary>
        private void AddLayerEntity(Entity entity, DbEntities entities, DbEntities facilityEntities)
        {
            if (!entities.Contains(entity.LayerID))
            {
                DbEntity dbEntity = this.FindEntity(entity.LayerID);
                if (dbEntity != null)
                {
                    entities.Add(dbEntity);
                    Layer layer = (Layer)dbEntity;
                    if (layer.PurposeID != 0 && !facilityEntities.Contains(layer.PurposeID))
                    {
                        DbEntity dbEntity2 = this.FindEntity(layer.PurposeID);
                        facilityEntities.Add(dbEntity2);
                    }

                    if (layer.PartsSubSetID != 0 && !facilityEntities.Contains(layer.PartsSubSetID))
                    {
                        DbEntity dbEntity2 = this.FindEntity(layer.PartsSubSetID);
                        facilityEntities.Add(dbEntity2);
                    }
                }
            }
        }

        /// <summary>
        /// A group ID of 0 means no group; an existing group is added once.
        /// </summary>
        private void AddGroupEntity(Entity entity, DbEntities entities)
        {
            if (entity.GroupID > 0 && !entities.Contains(entity.GroupID))
            {
                DbEntity dbEntity = this.FindEntity(entity.GroupID);
                if (dbEntity != null)
                {
                    entities.Add(dbEntity);
                }
            }
        }

        private ValleLia.Drawing.Viewport GetSelectedViewport()
        {
            return null;
        }

        private PartsSheets CreatePartsSheet(DbEntities entities)
        {
            PartsSheets sheets = new PartsSheets();
            if (this.CachePartsSheets != null)
            {
                foreach (DbEntity dbEntity in entities.Values)
                {
                    FacilityEntity facilityEntity = dbEntity as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        PartsEntity partsEntity = facilityEntity;
                        PartsID id = null;
                        PartsItem item = null;

                        id = partsEntity.PartsID;
                        item = partsEntity.GetPartsItem();
                        for (int i = 0; i < 2; i++)
                        {
                            if (i == 1)
                            {
                                if (!facilityEntity.IsDesignSymbol())
                                {
                                    break;
                                }

                                item = facilityEntity.GetDesignSymbolPartsItem();
                                if (item == null)
                                {
                                    break;
                                }
                                id = item.PartsID;
                            }
                            else if (!facilityEntity.IsLibraryCache)
                            {
                                continue;
                            }
                            if (item != null)
                            {
                                PartsSheet sheet;
                                if (item.IsNeedRevision())
                                {
                                    // 改訂版を調べる
                                    if (sheets.ContainsSheet(item.SheetID, item.SheetRevisionID))	// 存在した
                                    {
                                        continue;
                                    }
                                    else	// 存在しない
                                    {
                                        sheet = new PartsSheet();
                                        sheet.Copy(item.ParentSheet, false);
                                        sheets.Add(sheet, true);
                                    }
                                }
                                else
                                {
                                    // シートが存在するかどうかを調べる
                                    if (sheets.ContainsSheet(id.SheetID))		// 存在した
                                    {
                                        sheet = sheets.GetPartsSheet(id.SheetID);
                                    }
                                    else	// 存在しない
                                    {
                                        sheet = new PartsSheet();
                                        sheet.Copy(item.ParentSheet, false);
                                        sheets.Add(sheet);
                                    }
                                }

                                // フォルダが存在するかどうかを調べる
                                PartsFolder folder;
                                if (sheet.ContainsFolder(id.FolderID))	// 存在した
                                {
                                    folder = sheet.GetPartsFolder(id.FolderID);
                                }
                                else	// 存在しない
                                {
                                    folder = new PartsFolder();
                                    folder.Copy(item.ParentFolder, false);
                                    sheet.Add(folder);
                                }

                                // フォルダにアイテムがあるかどうかを調べる
                                if (!folder.IsSetItem(id.ItemID))
                                {
                                    PartsItem newItem = new PartsItem();
                                    newItem.Copy(item);
                                    folder.Add(newItem);
                                }
                            }

                        }
                    }
                }
            }
            return sheets;
        }

        /// <summary>
        /// Adds the entity with this ID; an ID of 0 or one that does not resolve is skipped. A
        /// facility entity also contributes its route, expanded both upward and downward within the
        /// current viewport.
        /// </summary>
        private void CollectSystematicEntities(uint id, DbEntities entities)
        {
            if (id != 0)
            {
                DbEntity dbEntity = this.FindEntity(id);
                if (dbEntity != null)
                {
                    FacilityEntity facilityEntity = dbEntity as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        ExpandRouteArg expandRouteArg = new ExpandRouteArg();
                        expandRouteArg.Mode = ExpandRouteMode.SelectEntity;
                        expandRouteArg.Upper = true;		// 伸ばすとき上
                        expandRouteArg.Lower = true;		// 伸ばすとき下
                        expandRouteArg.Viewport = this.CurrentViewport;

                        // Routeを伸ばした後のRouteを受け取る
                        DbEntities selectedViewportRouteEntities = facilityEntity.GetExpandRoute(expandRouteArg);
                        if (selectedViewportRouteEntities != null)
                        {
                            entities.Add(selectedViewportRouteEntities);
                        }
                    }

                    Pipe pipe = dbEntity as Pipe;
                    // A flexible duct contributes its bend route entities instead of itself; any
                    // other entity is added as it is.
                    if (pipe != null && pipe.IsFlexibleDuct())
                    {
                        entities.Add(pipe.GetBendRouteEntities());
                    }
                    else
                    {
                        entities.Add(dbEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the fabrication data of one system pipe. For each entry, the joint before it, the
        /// joint after it and the follow and over joints of each are collected, and then the pipe
        /// itself. Entries or joints of other kinds are passed over.
        /// </summary>
        private void CollectSystematicEntities(YSystematicPipeForSpiralDuct systematicPipeForSpiralDuct, DbEntities entities)
        {
            Dictionary<uint, YFabricateData>.Enumerator enumerator = systematicPipeForSpiralDuct.IDs.GetEnumerator();
            while (enumerator.MoveNext())
            {
                YFabricateDataForSpiralDuct fabricateData = enumerator.Current.Value as YFabricateDataForSpiralDuct;
                if (fabricateData != null)
                {
                    if (fabricateData.BeforeJointForSpiralDuct != null)
                    {
                        this.CollectSystematicEntities(fabricateData.BeforeJointForSpiralDuct.ID, entities);

                        if (fabricateData.BeforeJointForSpiralDuct.FollowJoints != null)
                        {
                            foreach (object fabricateJoint in fabricateData.BeforeJointForSpiralDuct.FollowJoints)
                            {
                                YFabricateJointForSpiralDuct followJoint = fabricateJoint as YFabricateJointForSpiralDuct;
                                if (followJoint != null)
                                {
                                    this.CollectSystematicEntities(followJoint.ID, entities);
                                }
                            }
                        }

                        if (fabricateData.BeforeJointForSpiralDuct.OverJoints != null)
                        {
                            foreach (object fabricateJoint in fabricateData.BeforeJointForSpiralDuct.OverJoints)
                            {
                                YFabricateJointForSpiralDuct overJoint = fabricateJoint as YFabricateJointForSpiralDuct;
                                if (overJoint != null)
                                {
                                    this.CollectSystematicEntities(overJoint.ID, entities);
                                }
                            }
                        }
                    }

                    if (fabricateData.NextJointForSpiralDuct != null)
                    {
                        this.CollectSystematicEntities(fabricateData.NextJointForSpiralDuct.ID, entities);

                        if (fabricateData.NextJointForSpiralDuct.FollowJoints != null)
                        {
                            foreach (object fabricateJoint in fabricateData.NextJointForSpiralDuct.FollowJoints)
                            {
                                YFabricateJointForSpiralDuct followJoint = fabricateJoint as YFabricateJointForSpiralDuct;
                                if (followJoint != null)
                                {
                                    this.CollectSystematicEntities(followJoint.ID, entities);
                                }
                            }
                        }

                        if (fabricateData.NextJointForSpiralDuct.OverJoints != null)
                        {
                            foreach (object fabricateJoint in fabricateData.NextJointForSpiralDuct.OverJoints)
                            {
                                YFabricateJointForSpiralDuct overJoint = fabricateJoint as YFabricateJointForSpiralDuct;
                                if (overJoint != null)
                                {
                                    this.CollectSystematicEntities(overJoint.ID, entities);
                                }
                            }
                        }
                    }

                    YFabricatePipeForSpiralDuct pipeForSpiralDuct = fabricateData.Pipe as YFabricatePipeForSpiralDuct;
                    if (pipeForSpiralDuct != null)
                    {
                        this.CollectSystematicEntities(pipeForSpiralDuct.ID, entities);
                    }
                }
            }
        }

        private SettingsProvider CreateSetting()
        {
            SettingsProvider settings = new SettingsProvider();
            // Dialog display options are stored as booleans under the "UnitChartSpiralDuct."
            // prefix, and the keyword values under the same prefix.
            settings.SetValue("UnitChartSpiralDuct.DocumentName", this.DocumentName);
            settings.set_Boolean("UnitChartSpiralDuct.IsListMode", this.dlg.IsListMode);
            settings.set_Boolean("UnitChartSpiralDuct.Overlap", this.dlg.Overlap);
            settings.set_Boolean("UnitChartSpiralDuct.UserPartsDisplay", this.dlg.UserPartsDisplay);
            settings.set_Boolean("UnitChartSpiralDuct.NumberText", this.dlg.NumberText);
            settings.set_Boolean("UnitChartSpiralDuct.Joint", this.dlg.Joint);
            settings.set_Boolean("UnitChartSpiralDuct.Measure", this.dlg.Measure);
            if (this.inputData != null && this.inputData.Count > 0)
            {
                foreach (string key in this.inputData.Keys)
                {
                    settings["UnitChartSpiralDuct." + key] = this.inputData[key];
                }
            }

            List<string> systematicNames = new List<string>();
            foreach (YSystematic systematicItem in this.systematics.SystematicsDic.Values)
            {
                YSystematicForSpiralDuct systematic = systematicItem as YSystematicForSpiralDuct;
                if (systematic == null)
                {
                    continue;
                }

                // A system with a sub code is listed once by name and sub code when it is set to
                // output.
                if (!String.IsNullOrEmpty(systematic.SubCode))
                {
                    if (systematic.Output == true)
                    {
                        systematicNames.Add(systematic.NameAndSubCode);
                    }
                }
                else	// 枝系
                {
                    // Without a sub code, each output pipe is listed as name, '-' and number. For
                    // example, system "SA" with pipes 2 and 3 set to output yields "SA-2" and
                    // "SA-3".
                    foreach (YSystematicPipe systematicPipe in systematic.Pipes)
                    {
                        YSystematicPipeForSpiralDuct pipe = systematicPipe as YSystematicPipeForSpiralDuct;
                        if (pipe != null && pipe.Output == true)
                        {
                            systematicNames.Add(systematic.Name + "-" + pipe.Number);
                        }
                    }

                }
            }
            // Stored as a count plus indexed keys, "UnitChartSpiralDuct.Systematics.0" up to count
            // minus one.
            settings.set_Int32("UnitChartSpiralDuct.Systematics.Count", systematicNames.Count);
            for (int systematicNamesIndex = 0; systematicNamesIndex < systematicNames.Count; systematicNamesIndex++)
            {
                settings.set_String("UnitChartSpiralDuct.Systematics." + systematicNamesIndex, systematicNames[systematicNamesIndex]);
            }
            return settings;
        }

        // 単位図の図面テンプレートが変更された
        private void TemplateChanged(object sender, EventArgs e)
        {
            // テンプレート図面に記載されている単位図（YSystematic）の情報を取得する
            if (this.dlg == null)
            {
                return;
            }
            YFabricateTemplate template = this.dlg.CurrentTemplate;
            if (template == null)
            {
                return;
            }

            if (this.init == false)
            {
                // Skipped during the first call from OnStart, while init is still true; later
                // calls hand inputData to the dialog before the new template is read.
                this.dlg.SetInputData(this.inputData);
            }

            // The grid and row settings are updated only when the template could be loaded. If
            // loading fails, inputData has already been emptied and the dialog is left unchanged.
            if (this.InputDataForRebro(template.FullPath))
            {
                this.dlg.SetDataGridData(this.inputData);
                this.dlg.UnitChartRowCount = this.unitChartRowCount;
                this.dlg.UnitChartRowHeight = this.unitChartRowHeight;
            }
        }

        private bool InputDataForRebro(string filePath)
        {
            // Emptied first, so keywords of the previous template never carry over, even when the
            // new one fails to load.
            inputData.Clear();

            Database database = this.LoadDatabase(filePath);
            if (database == null)
            {
                return false;
            }

            DbEntities DBEntitiesDic = database.FindEntities(typeof(Text));
            string keyword = String.Empty;
            int tokenLength = "***".Length;
            foreach (Text textEntity in DBEntitiesDic.Values)
            {
                // A text such as "***Title" yields the keyword "Title", whose default comes from
                // the setting "UnitChartSpiralDuct.Title". A text of just "***" gives an empty
                // keyword and is ignored, and a repeated keyword keeps one entry.
                if (textEntity.StringFormat.StartsWith("***"))
                {
                    if (textEntity.StringFormat.StartsWith("***"))
                    {
                        keyword = textEntity.StringFormat.Substring(tokenLength);
                        if (String.IsNullOrEmpty(keyword) == false)
                        {
                            this.inputData[keyword] = this.Settings.GetString("UnitChartSpiralDuct." + keyword, "");
                        }
                    }
                }
            }

            // Missing values fall back to 0 rows and a row height of 6.0.
            this.unitChartRowCount = database.Settings.GetInt32("UnitChartBlockRowCount", 0);
            this.unitChartRowHeight = database.Settings.GetDouble("UnitChartRowHeight", 6.0);

            // The database is closed here, because it is only needed to read the keywords and row
            // settings.
            database.Close();

            return true;
        }

        /// <summary>
        /// オブジェクトをロードしてデータベースに渡す
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>データベースオブジェクト</returns>
        private Database LoadDatabase(string fileName)
        {
            FileStream stream;
            Database database = null;
            stream = null;
            try
            {
                if (File.Exists(fileName))
                {
                    // Opened read-only with shared reading, so the template can stay open
                    // elsewhere for reading.
                    stream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (null != stream)
                    {
                        database = new Database((Document)null);
                        // A failed composite load yields null, as does a missing file or any
                        // exception. The exception text is shown only in debug mode.
                        if (!database.CompositeLoad(stream, "合成図面の読み込み"))
                        {
                            database = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                database = null;
                if (ValleLia.Application.Debug)
                {
                    ValleLia.Application.Message.Error(ex.Message);
                }
            }
            finally
            {
                // The stream is closed whether or not the load succeeded, so the returned database
                // must not depend on it.
                if (stream != null)
                {
                    stream.Close();
                }
            }

            GC.KeepAlive(this);
            return database;
        }

        /// <summary>
        /// Runs when the dialog's row info changes. It writes the row count and height into the
        /// template file itself, where InputDataForRebro reads them the next time that template is
        /// chosen.
        /// </summary>
        private void SaveTemplate( object sender, EventArgs e )
        {
            if ( this.dlg == null )
            {
                return;
            }

            YFabricateTemplate template = this.dlg.CurrentTemplate;
            if ( template == null )
            {
                GC.KeepAlive( this );
                return;
            }

            Database database = this.LoadDatabase( template.FullPath );
            if ( database == null )
            {
                GC.KeepAlive( this );
                return;
            }

            database.Settings.set_Int32( "UnitChartBlockRowCount", this.dlg.UnitChartRowCount );
            database.Settings.set_Double( "UnitChartRowHeight", this.dlg.UnitChartRowHeight );
            try
            {
                // FileMode.Truncate needs the file to exist; the template was just loaded from
                // this path. A failure is reported with the path and leaves the template as it
                // was.
                FileStream stream = new FileStream( template.FullPath, FileMode.Truncate );
                database.Save( stream, template.FullPath, null );

                stream.Close();
            }
            catch ( Exception ex )
            {
                ValleLia.Application.Message.Error( "基となるテンプレートをコピーすることができませんでした。" + "(" + ex.Message + ")" + " " + template.FullPath );
            }
            GC.KeepAlive( this );

        }
        private Dictionary<string, List<string>> GetUnitDatabases(ref Dictionary<string, Dictionary<string, string>> systematicNames)
        {
            Dictionary<string, List<string>> unitCharDic = new Dictionary<string, List<string>>();

            // When no document is open, an empty map is returned and systematicNames keeps the
            // caller's value.
            List<string> docmentFileNameList = ValleLia.Application.MainForm.GetDocumentFileNames();
            if (docmentFileNameList.Count == 0)
            {
                GC.KeepAlive(this);
                return unitCharDic;
            }
            systematicNames = new Dictionary<string, Dictionary<string, string>>();

            foreach (string documentFileName in docmentFileNameList)
            {
                Database database = ValleLia.Application.MainForm.GetDatabase(documentFileName) as Database;
                if (database != null)
                {
                    Layout layout = null;
                    DbEntities DBEntitesDic = database.FindEntities(typeof(Layout));
                    if (DBEntitesDic != null && DBEntitesDic.Count != 0)
                    {
                        foreach (Layout tmpLayout in DBEntitesDic.Values)
                        {
                            // Only documents with a layout named "Template" count as lists; others
                            // get neither a keyword entry nor a name entry.
                            if (tmpLayout.Name == "Template")
                            {
                                layout = tmpLayout;
                                break;
                            }
                        }
                    }

                    if (layout != null)
                    {
                        {
                            List<string> records = new List<string>();
                            unitCharDic[documentFileName] = records;

                            DbEntities dbEntities = database.FindEntities(typeof(Text));
                            int tokenLength = "***".Length;
                            Text textEntity;
                            string keyword;
                            foreach (DbEntity dbEntity in dbEntities.Values)
                            {
                                textEntity = dbEntity as Text;
                                // Same "***" keyword rule as InputDataForRebro, but keywords are
                                // kept in text order and repeats are kept too.
                                if (textEntity.StringFormat.StartsWith("***"))
                                {
                                    if (textEntity.StringFormat.StartsWith("***"))
                                    {
                                        keyword = textEntity.StringFormat.Substring(tokenLength);
                                        if (String.IsNullOrEmpty(keyword) == false)
                                        {
                                            records.Add(keyword);
                                        }
                                    }
                                }
                            }
                        }

                        {
                            Dictionary<string, string> systematics = new Dictionary<string, string>();
                            DbEntities dbEntities = database.FindEntities(typeof(Viewport));
                            if (dbEntities != null && dbEntities.Count != 0)
                            {
                                Viewport viewport;
                                foreach (DbEntity dbEntity in dbEntities.Values)
                                {
                                    viewport = dbEntity as Viewport;
                                    if (String.IsNullOrEmpty(viewport.Name) == false)
                                    {
                                        // Named viewports other than "Template" are the system
                                        // pages of that list; each name maps to itself and is
                                        // stored once.
                                        if (viewport.Name != "Template" && !systematics.ContainsKey(viewport.Name))
                                        {
                                            systematics[viewport.Name] = viewport.Name;
                                        }
                                    }
                                }
                            }
                            systematicNames[documentFileName] = systematics;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return unitCharDic;
        }

        /// <summary>
        /// tempFileName is the template CSV whose first line supplies the header. exportFilePath is
        /// the CSV that gets written. Returns false when the target name is not a CSV name, the
        /// template cannot be loaded or any exception occurs.
        /// </summary>
        private bool ExportCSV(YSystematics systematics, string tempFileName, string exportFilePath, Encoding encoding, bool isAddOtherDB)
        {
            // csvを所定の位置に書き込む
            if (systematics == null && !File.Exists(tempFileName) && String.IsNullOrEmpty(exportFilePath))
            {
                GC.KeepAlive(this);
                return false;
            }

            try
            {
                CSVDocument nouse = new CSVDocument();
                if (CSVDocument.IsCSVFileName(exportFilePath) == false)
                {
                    return false;
                }

                if (nouse.Load(tempFileName, false) == false)
                {
                    return false;
                }

                CSVDocument document = new CSVDocument();
                List<string> titleStringList = nouse[0];
                document.AddLine(titleStringList);

                // 追加する場合は、元になったCSVを取り込む
                if (isAddOtherDB)
                {
                    // When adding to a list, the rows of the existing CSV are kept from index 1
                    // on, so its header is replaced by the template's. If that CSV cannot be
                    // loaded, only the header and the new rows are written.
                    CSVDocument oldDocument = new CSVDocument();
                    if (oldDocument.Load(exportFilePath, false))
                    {
                        for (int documentIndex = 1; documentIndex < oldDocument.LineCount; documentIndex++)
                        {
                            List<string> tmpStringList = oldDocument[documentIndex];
                            document.AddLine(tmpStringList);
                        }
                    }
                }

                //---- 単位図ページ ----//
                foreach (YSystematic systematic in systematics.SystematicsDic.Values)
                {
                    YSystematicForSpiralDuct sd = systematic as YSystematicForSpiralDuct;
                    if (sd == null)
                    {
                        continue;
                    }

                    // A system with a sub code is exported as a whole or not at all, depending on
                    // its Output flag.
                    if (!String.IsNullOrEmpty(sd.SubCode) && sd.Output == false)
                    {
                        continue;
                    }

                    for (int pipesCount = 0; pipesCount < systematic.Pipes.Count; pipesCount++)
                    {
                        YSystematicPipeForSpiralDuct sdpipe = sd.Pipes[pipesCount] as YSystematicPipeForSpiralDuct;
                        if (sdpipe == null)
                        {
                            continue;
                        }
                        // Without a sub code, the Output flag of each pipe decides instead.
                        if (String.IsNullOrEmpty(sd.SubCode) && sdpipe.Output == false)
                        {
                            continue;
                        }
                        // Pipes with a negative number, or whose data pipe has ID 0, get no row.
                        if (systematic.Pipes[pipesCount].Number < 0)
                        {
                            continue;
                        }

                        if (systematic.Pipes[pipesCount].Data.Pipe.ID == 0)
                        {
                            continue;
                        }

                        List<string> stringList = this.ExportCSVCommon(titleStringList, sd.NameAndSubCode, (YSystematicPipe)systematic.Pipes[pipesCount]);
                        document.AddLine(stringList);
                    }
                }
                // The document is written to the target path with the chosen encoding, so the file
                // holds exactly the header, any kept rows and the new rows.
                document.Save(exportFilePath, encoding);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
