/*
 * Gathers numbered duct routes from the current drawing and lets the user pick routes, a template
 * and field values in a dialog. It then saves a drawing file copied from the chosen template, and
 * writes the selected duct entities, plus everything they refer to, to a temporary database file
 * before asking the main form to open the saved path. OnStart drives the whole flow: it builds and
 * sorts the route collection, shows the dialogs, and on OK stores order, settings and paths, then
 * calls DoCopy. The inputData map is shared state: TemplateChanged refills it from the template,
 * OnStart persists it, and CreateSetting copies it into the written file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing;

public partial class YUnitChartDuctSave : Command
{
    /// <summary>
    /// Field name to value map filled by InputData from the template's marker texts; keys carry no
    /// prefix, which is added as "UnitChartDuctSave." when persisted and "UnitChartDuct." when
    /// written by CreateSetting.
    /// </summary>
    private Dictionary<string, string> inputData;

    /// <summary>
    /// Kept as a field so TemplateChanged can read CurrentTemplate and push values back into the
    /// grid.
    /// </summary>
    private YUnitChartDuctSaveDialog dlg;

    /// <summary>
    /// Route collection built in OnStart; CreateSetting reads it too, so it must not run before
    /// OnStart assigns this field.
    /// </summary>
    private YSystematicsDuct datas;

    public YUnitChartDuctSave()
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
        // Allocated here because InputData calls Clear on it, and InputData can run from OnStart's
        // first TemplateChanged call.
        inputData = new Dictionary<string, string>();
        return true;
    }

    public override void OnStart()
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        // Creates the collection and stores it in the field in one step; the callback handed to
        // FindEntities belongs to this new instance and picks the entities it treats as numbered.
        YSystematicsDuct ySystematicsDuct2 = (datas = new YSystematicsDuct());
        DbEntities dbEntities = FindEntities(ySystematicsDuct2.FindEntitiesCallbackNumberinged);
        DbEntities dbEntities2 = new DbEntities();
        // Wedge entities are left out here; GetSystematicEntities adds them back per duct through
        // GetWedgeEntities when output is built.
        foreach (DbEntity item in dbEntities)
        {
            if (!((FacilityEntity)item).IsWedge())
            {
                dbEntities2.Add(item);
            }
        }

        datas.Add(dbEntities2);
        datas.LoadOutputSettings(Settings);
        // With no routes the error message is shown, but the method carries on and the dialog
        // still opens.
        if (datas.SystematicsDic.Count == 0)
        {
            Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
        }

        SystematicOrder systematicOrder = null;
        // The first SystematicOrder found is used; when the drawing has none, a new one is
        // created, so the sort below always has a DuctOrder to read.
        DbEntities dbEntities3 = FindEntities(typeof(SystematicOrder));
        if (dbEntities3 != null && dbEntities3.Count > 0)
        {
            foreach (DbEntity value in dbEntities3.Values)
            {
                systematicOrder = (SystematicOrder)value;
                break;
            }
        }

        if (systematicOrder == null)
        {
            systematicOrder = (SystematicOrder)CreateEntity(typeof(SystematicOrder));
        }

        // Applies the stored route order before the dialog opens; the order the user leaves in the
        // dialog is read back with GetOrder after OK.
        datas.Sort(systematicOrder.DuctOrder);
        dlg = new YUnitChartDuctSaveDialog(datas, null);
        dlg.TemplateChanged += TemplateChanged;
        // Called once by hand so the grid shows the initial template's fields before the dialog
        // opens; later template switches arrive through the event.
        TemplateChanged(null, null);
        if (Application.ModalDialog.Show(dlg) != DialogResult.OK)
        {
            // Cancel ends the command without changing the order, the settings or any file.
            CommandEnd();
        }
        else
        {
            systematicOrder.DuctOrder = datas.GetOrder();
            // Commits the new DuctOrder before DoCopy, which ends by calling CancelUpdateEntities
            // on the edits it makes.
            FlushUpdateEntities();
            foreach (string item in inputData.Keys)
            {
                // Each value is stored as "UnitChartDuctSave." plus its key; InputData reads the
                // same keys back as defaults next time.
                Application.Settings.set_String("UnitChartDuctSave." + item, inputData[item]);
            }

            string text;
            // The chosen extension is "areb" with the academic option and "reb" otherwise; it is
            // used for the filter, the default extension and the suffix check.
            if (Application.Info.AcademicOption)
            {
                text = "areb";
            }
            else
            {
                text = "reb";
            }

            saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("UnitChartDuctSave.SaveFolder");
            // Replace is case-sensitive, so only the lowercase "reb" parts change; with "areb" the
            // filter ends "(*.areb)|*.areb" while the word starting with "Reb" is kept.
            saveFileDialog.Filter = "Rebro図面ファイル (*.reb)|*.reb".Replace("reb", text);
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = text;
            // The default name joins the document name with a six-digit yyMMdd stamp of today's
            // date.
            saveFileDialog.FileName = "ダクト部材図" + "（" + base.DocumentName + "）- " + DateTime.Today.ToString("yyMMdd");
            // The default name is then passed through GetUniqueFileName with the target folder and
            // extension before the dialog shows it.
            saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);

            ValleLia.Math.Point basePoint;
            string cSVFilename;
            // Repeats the save dialog until a name is accepted or the user cancels. The loop exits
            // at once when CSV output is off, when the CSV file does not exist, or when the chosen
            // drawing file already exists; otherwise it asks before overwriting the CSV. Example:
            // CSV on, "plan.csv" present, "plan.reb" absent gives the warning, and No shows the
            // save dialog again.
            while (true)
            {
                if (Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
                {
                    CommandEnd();
                    return;
                }

                cSVFilename = GetCSVFilename(saveFileDialog.FileName);
                if (!dlg.OutputCSV || !File.Exists(cSVFilename) || File.Exists(saveFileDialog.FileName))
                {
                    break;
                }
                if (Application.MessageBox.ShowWarningYesNo(string.Format("{0}はすでに存在します。上書きしますか？", cSVFilename), "ダクト部材図") == System.Windows.Forms.DialogResult.Yes)
                    break;
            }

            Application.Parameters.set_String("UnitChartDuctSave.SaveFolder", Path.GetDirectoryName(saveFileDialog.FileName));
            string savePath = saveFileDialog.FileName;
            // The check ignores case: "Chart.REB" is kept as is, while "Chart" becomes
            // "Chart.reb".
            if (!savePath.ToLowerInvariant().EndsWith("." + text))
            {
                savePath += "." + text;
            }

            if (dlg.OutputCSV)
            {
                // The CSV is written before the template copy, so it is kept even if the copy
                // below fails.
                datas.OutputCSV(cSVFilename, dlg.IsShiftJIS);
            }

            try
            {
                // Overwrites any existing file; setting Normal attributes afterwards clears
                // attributes such as read-only on the new file.
                File.Copy(dlg.CurrentTemplate.FullPath, savePath, true);
                File.SetAttributes(savePath, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                Application.MessageBox.Show("テンプレートの複写が出来ませんでした。" + "(" + ex.Message + ")", "ダクト部材図");
                CommandEnd();
                return;
            }

            // Only routes whose Output flag is set contribute entities; the SystematicOrder is
            // added afterwards so the order travels with the copy.
            DbEntities dbEntities4 = new DbEntities();
            foreach (YSystematicDuct value2 in datas.SystematicsDic.Values)
            {
                if (value2.Output)
                {
                    dbEntities4.Add(GetSystematicEntities(value2));
                }
            }

            dbEntities4.Add(systematicOrder);
            // An empty base point is passed with the base point flag off.
            basePoint = ValleLia.Math.Point.Empty;
            DoCopy(dbEntities4, basePoint, false);
            // The command string passes the saved path after the "|" separator.
            Application.MainForm.OnCommand("Main.OpenDocument.YUnitChartDuct" + "|" + savePath);
            // Dialog output settings are saved to the command's Settings only after the copy has
            // been written.
            datas.SaveOutputSettings(Settings);
            CommandEnd();
        }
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
        // Paper or model mode follows the current drawing mode.
        copyData.Mode = this.DrawingMode == ValleLia.Drawing.DrawingMode.Paper ? CopyData.ModeFlags.Paper : CopyData.ModeFlags.Model;
        copyData.EnabledBasePoint = enabledBasePoint;
        copyData.BasePoint = point;
        // Revision runs first because it can delete containers. The second pass then removes every
        // entity marked deleted.
        this.ReviseFacilityContainer(entities);
        List<uint> deleted = new List<uint>();
        // IDs are collected before removal so the collection is not changed while it is being
        // enumerated.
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
        // The order matters: related entities are gathered into copyData before patterns and
        // viewports, and all of them are merged into one file below.
        this.AddEntitiesAndRelatedEntities(entities, copyData);
        this.AddCustomPattern(copyData);
        this.AddViewports(copyData);
        try
        {
            using (FileStream stream = new FileStream(Application.Directories.Temporary + "DuctUnitChart.reb", FileMode.Create))
            {
                DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)ValleLia.Application.ProtectedClassManager).NewDatabaseFile();
                // The main entity set becomes the file's entities, and the layer, facility and
                // viewport sets are merged into it.
                databaseFile.Entities = copyData.Entities;
                databaseFile.Entities.Add(copyData.LayerEntities);
                databaseFile.Entities.Add(copyData.FacilityEntities);
                databaseFile.Entities.Add(copyData.ViewportEntities);
                databaseFile.Settings = this.CreateSetting();
                databaseFile.Write(stream, false, null, false);
            }
        }
        catch (Exception e)
        {
            // A write failure only shows an error; CancelUpdateEntities below still runs, so the
            // temporary edits are dropped either way.
            Application.MessageBox.ShowError("保存用のファイル作成に失敗しました。(" + e.Message + ") " + Application.Directories.Temporary + "DuctUnitChart.reb", "ユニット図");
        }
        this.CancelUpdateEntities();
    }

    /// <summary>
    /// Collects the containers of the given facility entities and trims them to the set. Node IDs
    /// outside the set are flagged for disconnection, ReviseContainer applies the changes against
    /// the set, and a container left with no nodes is deleted.
    /// </summary>
    private void ReviseFacilityContainer(DbEntities entities)
    {
        DbEntities dbEntities = new DbEntities();
        DbEntities dbEntities2 = new DbEntities();
        DbEntities dbEntities3 = new DbEntities();
        foreach (DbEntity value in entities.Values)
        {
            FacilityEntity facilityEntity2 = value as FacilityEntity;
            if (facilityEntity2 != null)
            {
                AddFacilityContainer(facilityEntity2, dbEntities);
            }
        }

        foreach (DbEntity value2 in dbEntities.Values)
        {
            Container container = value2 as Container;
            if (container != null)
            {
                foreach (ContainerNode allNode in container.Nodes.GetAllNodes())
                {
                    // Node ID zero is skipped, so only real entities missing from the set are
                    // flagged.
                    if (!entities.Contains(allNode.ID) && allNode.ID != 0)
                    {
                        allNode.FlagOr = ContainerNode.WorkFlag.DisConnection;
                    }
                }

                container.ReviseContainer(ref dbEntities2, ref dbEntities3, ref entities);
                if (container.Nodes == null)
                {
                    ((DbEntity)container).Delete();
                }
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Builds the copy set in two passes. The first adds each entity with its layer, group,
    /// container and purpose. The second walks every container now in the set, including those just
    /// added, and pulls in the node, single and center entities that the set's nodes refer to.
    /// </summary>
    private void AddEntitiesAndRelatedEntities(DbEntities entities, CopyData copyData)
    {
        foreach (DbEntity value in entities.Values)
        {
            copyData.Entities.Add(value);
            Entity entity = value as Entity;
            if (entity != null)
            {
                AddLayerEntity(entity, copyData.LayerEntities, copyData.FacilityEntities);
                AddGroupEntity(entity, copyData.Entities);
            }

            FacilityEntity facilityEntity = value as FacilityEntity;
            if (facilityEntity != null)
            {
                AddFacilityContainer(facilityEntity, copyData.Entities);
                if (facilityEntity.PurposeID != 0)
                {
                    AddFacilityPurposeAndPartsSubSet(facilityEntity.PurposeID, copyData.FacilityEntities);
                }

                // Called on every facility entity as it is added to the copy.
                facilityEntity.SetDouble(0u);
            }
        }

        // New finds go into a separate list because copyData.Entities is being enumerated; they
        // are merged after the loop.
        DbEntities dbEntities = new DbEntities();
        foreach (DbEntity value2 in copyData.Entities.Values)
        {
            Container container = value2 as Container;
            if (container != null)
            {
                AddFacilityPurposeAndPartsSubSet(container, copyData.FacilityEntities);
                ContainerNodeCollection allNodes = container.GetAllNodes();
                ContainerNodeCollection containerNodeCollection = new ContainerNodeCollection();
                foreach (ContainerNode item in allNodes)
                {
                    if (entities.Contains(item.ID))
                    {
                        containerNodeCollection.Add(item);
                    }
                }

                // The node returned by GetAddTargetNode is added to the nodes whose entities are
                // in the set before IDs are taken.
                containerNodeCollection.Add(container.GetAddTargetNode(containerNodeCollection));
                // Unique non-zero IDs of the kept nodes: nodes with IDs 5, 5 and 0 give the list
                // [5].
                List<uint> list = new List<uint>();
                foreach (ContainerNode item2 in containerNodeCollection)
                {
                    if (item2.ID != 0 && !list.Contains(item2.ID))
                    {
                        list.Add(item2.ID);
                    }
                }

                foreach (ContainerNode item3 in allNodes)
                {
                    if (!list.Contains(item3.ID))
                    {
                        continue;
                    }

                    if (item3.ID != 0 && !entities.Contains(item3.ID))
                    {
                        DbEntity dbEntity = FindEntity(item3.ID);
                        if (dbEntity != null)
                        {
                            dbEntities.Add(dbEntity);
                        }
                    }

                    // Entities in the set are pointed at this container by ID.
                    if (entities.Contains(item3.ID) && entities[item3.ID] is FacilityEntity facilityEntity2)
                    {
                        facilityEntity2.ContainerID = container.ID;
                    }

                    // Zero single or center IDs and IDs already in the set are skipped; the others
                    // are looked up and queued if found.
                    for (int i = 0; i < item3.SingleIDCount; i++)
                    {
                        if (item3.get_SingleID(i) > 0 && !entities.Contains(item3.get_SingleID(i)))
                        {
                            DbEntity dbEntity2 = FindEntity(item3.get_SingleID(i));
                            if (dbEntity2 != null)
                            {
                                dbEntities.Add(dbEntity2);
                            }
                        }
                    }

                    for (int j = 0; j < item3.CenterIDCount; j++)
                    {
                        if (item3[j] > 0 && !entities.Contains(item3[j]))
                        {
                            DbEntity dbEntity3 = FindEntity(item3[j]);
                            if (dbEntity3 != null)
                            {
                                dbEntities.Add(dbEntity3);
                            }
                        }
                    }
                }
            }
        }

        foreach (DbEntity value3 in dbEntities.Values)
        {
            copyData.Entities.Add(value3);
        }

        GC.KeepAlive(this);
    }

    private void AddCustomPattern(CopyData copyData)
    {
        DbEntities dbEntities = FindEntities(typeof(CustomPatterns));
        copyData.Entities.Add(dbEntities);
        GC.KeepAlive(this);
    }

    private void AddViewports(CopyData copyData)
    {
        DbEntities dbEntities = FindEntities(typeof(ValleLia.Entities.Drawing.Viewport));
        copyData.ViewportEntities.Add(dbEntities);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds the purpose with this ID and, when it is a Purpose with a non-zero subset ID, that
    /// subset too. It returns at once if the purpose is already present, and ignores IDs that
    /// resolve to no entity or to a non-Purpose.
    /// </summary>
    private void AddFacilityPurposeAndPartsSubSet(uint purposeID, DbEntities entities)
    {
        if (entities.Contains(purposeID))
        {
            GC.KeepAlive(this);
            return;
        }

        DbEntity dbEntity = FindEntity(purposeID);
        if (dbEntity != null)
        {
            if (dbEntity is Purpose purpose)
            {
                entities.Add(purpose);
                if (purpose.SubSetID > 0 && !entities.Contains(purpose.SubSetID))
                {
                    DbEntity dbEntity2 = FindEntity(purpose.SubSetID);
                    if (dbEntity2 != null)
                    {
                        entities.Add(dbEntity2);
                    }
                }
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Walks every node of the container and adds each node's purpose, through the ID overload, and
    /// its parts subset; a container with null Nodes adds nothing.
    /// </summary>
    private void AddFacilityPurposeAndPartsSubSet(Container containerEntity, DbEntities entities)
    {
        if (containerEntity.Nodes == null)
        {
            GC.KeepAlive(this);
            return;
        }

        foreach (ContainerNode allNode in containerEntity.Nodes.GetAllNodes())
        {
            if (allNode.PurposeID > 0 && !entities.Contains(allNode.PurposeID))
            {
                AddFacilityPurposeAndPartsSubSet(allNode.PurposeID, entities);
            }

            if (allNode.PartsSubSetID > 0 && !entities.Contains(allNode.PartsSubSetID))
            {
                DbEntity dbEntity = FindEntity(allNode.PartsSubSetID);
                if (dbEntity != null)
                {
                    entities.Add(dbEntity);
                }
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// A ContainerID of zero means no container, and a container already in the set is not added
    /// twice.
    /// </summary>
    private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
    {
        if (facilityEntity.ContainerID > 0 && !entities.Contains(facilityEntity.ContainerID))
        {
            DbEntity dbEntity = FindEntity(facilityEntity.ContainerID);
            if (dbEntity != null)
            {
                entities.Add(dbEntity);
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// The layer goes into the layer set, while its purpose and parts subset go into the facility
    /// set. A layer already present ends the call, so those references are added once per layer.
    /// </summary>
    private void AddLayerEntity(Entity entity, DbEntities entities, DbEntities facilityEntities)
    {
        if (entities.Contains(entity.LayerID))
        {
            return;
        }

        DbEntity dbEntity = FindEntity(entity.LayerID);
        if (dbEntity == null)
        {
            return;
        }

        entities.Add(dbEntity);
        // The entity at LayerID is cast to Layer without a type check.
        ValleLia.Entities.Drawing.Layer layer = (ValleLia.Entities.Drawing.Layer)dbEntity;
        if (layer.PurposeID != 0 && !facilityEntities.Contains(layer.PurposeID))
        {
            DbEntity dbEntity2 = FindEntity(layer.PurposeID);
            facilityEntities.Add(dbEntity2);
        }

        DbEntity dbEntity3;
        if (layer.PartsSubSetID != 0 && !facilityEntities.Contains(layer.PartsSubSetID))
        {
            dbEntity3 = FindEntity(layer.PartsSubSetID);
            facilityEntities.Add(dbEntity3);
        }

        GC.KeepAlive(this);
    }

    private void AddGroupEntity(Entity entity, DbEntities entities)
    {
        if (entity.GroupID > 0 && !entities.Contains(entity.GroupID))
        {
            DbEntity dbEntity = FindEntity(entity.GroupID);
            if (dbEntity != null)
            {
                entities.Add(dbEntity);
            }
        }

        GC.KeepAlive(this);
    }

    private ValleLia.Drawing.Viewport GetSelectedViewport()
    {
        return null;
    }

    /// <summary>
    /// Expands one route into the entities to copy. Ducts bring their wedge entities. Entities
    /// whose exact type is Chamber bring the main entities of their connected nodes, and for a neck
    /// also the entity past the branching node on the other side. A null or empty route yields
    /// null.
    /// </summary>
    private DbEntities GetSystematicEntities(YSystematicDuct systematic)
    {
        if (systematic != null && systematic.Count != 0)
        {
            DbEntities dbEntities = new DbEntities();
            // Iterates a copy of the route's list.
            foreach (YFabricateDuct item in new List<YFabricateDuct>((IEnumerable<YFabricateDuct>)systematic.GetList()))
            {
                foreach (FacilityEntity entity in item.Entities)
                {
                    dbEntities.Add(entity);
                    if (entity is ValleLia.Entities.Facility.Duct duct)
                    {
                        foreach (FacilityEntity wedgeEntity in duct.GetWedgeEntities(true))
                        {
                            dbEntities.Add(wedgeEntity);
                        }

                        continue;
                    }

                    if (entity.GetType() != typeof(Chamber))
                    {
                        continue;
                    }

                    ContainerNode containerNode = entity.GetContainerNode();
                    if (containerNode == null)
                    {
                        continue;
                    }

                    for (int i = 0; i < containerNode.NodeCount; i++)
                    {
                        // A main-node ID that is zero, already gathered, or not a facility entity
                        // is skipped.
                        if (containerNode.get_Node(i).GetMainNode().ID != 0 && !dbEntities.Contains(containerNode.get_Node(i).GetMainNode().ID) && FindEntity(containerNode.get_Node(i).GetMainNode().ID) is FacilityEntity facilityEntity)
                        {
                            dbEntities.Add(facilityEntity);
                            if (facilityEntity.IsNeck())
                            {
                                ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode.get_Node(i).GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                                if (nodeToBranchingNodeOfOtherNodeSide != null && FindEntity(nodeToBranchingNodeOfOtherNodeSide.GetMainNode().ID) is FacilityEntity facilityEntity2)
                                {
                                    dbEntities.Add(facilityEntity2);
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return dbEntities;
        }

        GC.KeepAlive(this);
        return null;
    }

    /// <summary>
    /// Builds the settings written into the temporary file: the document name, every inputData
    /// value under "UnitChartDuct.", then the route output settings from datas.
    /// </summary>
    private SettingsProvider CreateSetting()
    {
        SettingsProvider settingsProvider = new SettingsProvider();
        settingsProvider.SetValue("UnitChartDuct.DocumentName", base.DocumentName);
        if (inputData != null && inputData.Count > 0)
        {
            foreach (string key in inputData.Keys)
            {
                settingsProvider["UnitChartDuct." + key] = inputData[key];
            }
        }

        datas.SaveOutputSettings(settingsProvider);
        GC.KeepAlive(this);
        return settingsProvider;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool InputData(string filePath)
    {
        inputData.Clear();

        Database database = LoadDatabase(filePath);
        if (database == null)
        {
            return false;
        }

        DbEntities dbEntities = database.FindEntities(typeof(Text));
        // Each text whose format starts with the marker yields a field name, which is the rest of
        // the format after the marker's length.
        int length = "***".Length;
        foreach (DbEntity value in dbEntities.Values)
        {
            Text text = (Text)value;
            string s = "***";
            if (!text.StringFormat.StartsWith(s))
            {
                continue;
            }

            string s2 = "***";
            if (!text.StringFormat.StartsWith(s2))
            {
                continue;
            }

            string fieldName = text.StringFormat.Substring(length);
            if (!string.IsNullOrEmpty(fieldName))
            {
                string keyPrefix;
                // This field's stored value defaults to "ボタン"; other fields default to an empty
                // string. Texts with the same field name write to the same key.
                if (fieldName == "ハゼ代")
                {
                    string defaultValue = "ボタン";
                    keyPrefix = "UnitChartDuctSave.";
                    inputData[fieldName] = Application.Settings.GetString(keyPrefix + fieldName, defaultValue);
                }
                else
                {
                    string defaultValue = "";
                    keyPrefix = "UnitChartDuctSave.";
                    inputData[fieldName] = Application.Settings.GetString(keyPrefix + fieldName, defaultValue);
                }
            }
        }

        // The loaded database is closed here, once all texts have been read.
        database.Close();
        GC.KeepAlive(this);
        return true;
    }

    private void TemplateChanged(object sender, EventArgs e)
    {
        if (dlg != null)
        {
            // A null template leaves inputData and the grid as they were.
            YFabricateTemplate currentTemplate = dlg.CurrentTemplate;
            if (currentTemplate == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (InputData(currentTemplate.FullPath))
            {
                dlg.SetDataGridData(inputData);
            }

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Opens the file for shared reading and loads it with CompositeLoad. It returns null when the
    /// file does not exist, the load reports failure, or an exception is thrown; the exception text
    /// is shown only in debug mode. The stream is closed in finally on every path.
    /// </summary>
    private Database LoadDatabase(string fileName)
    {
        FileStream fileStream = null;
        Database result = null;
        try
        {
            if (File.Exists(fileName))
            {
                fileStream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                if (null != fileStream)
                {
                    result = new Database(null);
                    if (!result.CompositeLoad(fileStream, "合成図面の読み込み"))
                    {
                        result = null;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            result = null;
            if (Application.Debug)
            {
                Application.Message.Error(ex.Message);
            }
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Close();
            }
        }

        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Gives the CSV path next to the drawing: "D:\work\plan.reb" becomes "D:\work\plan.csv". A
    /// null or empty name gives an empty string.
    /// </summary>
    private string GetCSVFilename(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            GC.KeepAlive(this);
            return "";
        }

        string text = ".csv";
        string separator = "\\";
        string result = Path.GetDirectoryName(filename) + separator + Path.GetFileNameWithoutExtension(filename) + text;
        GC.KeepAlive(this);
        return result;
    }
}
