/*
 * Exports the layouts chosen in a dialog to a separate drawing file. OnInitialize settles which
 * layout starts out selected. OnStart then gathers each chosen layout, its own entities, its
 * viewports and their displayed entities into one DbEntities collection. A fixed series of passes
 * adds document-wide and related entities, converts or drops ones whose links would break in the
 * file, and rewrites IDs. The frame external reference and entity tree settings are switched to
 * the file's IDs only while Save runs, and are put back afterwards. The order of these passes
 * matters, because later ones test membership in the collection that earlier ones built.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using IDrawingSurface = ValleLia.Drawing.IDrawingSurface;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;
using ValleLia.Drawing;
using PrintDesigns = ValleLia.Drawing.PrintDesigns;
using EntityTreeSettings = ValleLia.Tools.EntityTreeSettings;
using FrameExternalReferenceSetting = ValleLia.Tools.FrameExternalReferenceSetting;
using ArticleMarkSetting = ValleLia.Entities.Facility.ArticleMarkSetting;
using ConstructDivisionSetting = ValleLia.Entities.Facility.ConstructDivisionSetting;
using CustomPropertySettings = ValleLia.Entities.Drawing.CustomPropertySettings;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;
using RefrigerantSizeSetting = ValleLia.Entities.Facility.RefrigerantSizeSetting;
using SingleLineSetting = ValleLia.Entities.Facility.SingleLineSetting;
using SmokeExhaustAreaSetting = ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
using WiringHiddenLineSetting = ValleLia.Entities.Facility.WiringHiddenLineSetting;
using WiringMarkSetting = ValleLia.Entities.Facility.WiringMarkSetting;
using Zone = ValleLia.Entities.General.Zone;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Command run from the layout UI; it never changes which entities the document holds, but
    /// several passes edit entity objects fetched from it before writing.
    /// </summary>
    public class LayoutSaveDocument : Command
    {
        /// <summary>
        /// Search predicate that FindEntities uses to pick every CommonEntity placed on one layout;
        /// entities of any other type never match.
        /// </summary>
        private class FindEntities_LayoutID : FindEntities
        {
            private uint layoutID = 0;

            public FindEntities_LayoutID(uint layoutID)
            {
                this.layoutID = layoutID;
            }

            public override bool IsEnable(DbEntity entity)
            {
                var e = entity as CommonEntity;
                if (e != null)
                {
                    // A direct equality test, so a predicate built with 0 would match every
                    // CommonEntity whose LayoutID is 0.
                    var v = layoutID;
                    if (e.LayoutID == v)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Layout pre-selected in the dialog; 0 means none, which OnInitialize treats as failure.
        /// </summary>
        private uint selectedLayoutID = 0;

        public LayoutSaveDocument()
            : base()
        {
        }

        /// <summary>
        /// The command is enabled only when at least one layout exists; a null or empty order
        /// leaves it disabled.
        /// </summary>
        public static void OnCommandStatus(uint[] layoutOrder, CommandStatus status)
        {
            status.Enabled = false;
            if (layoutOrder != null && layoutOrder.Length > 0)
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any entity selection is discarded, since the export works on whole layouts, not
            // picked entities.
            selectEntity.Clear();

            this.selectedLayoutID = 0;
            // args[1] may name a layout ID; a value of 0 or a missing argument falls through to
            // the fallbacks below.
            if (args.Length >= 2)
            {
                this.selectedLayoutID = StringConvert.ToUInt32(args[1]);
            }
            // Fallback chain: explicit argument, then the current layout, then the first layout in
            // tab order; e.g. args of length 1 with CurrentLayoutID 0 and LayoutOrder [7, 9]
            // selects 7.
            if (this.selectedLayoutID == 0)
            {
                this.selectedLayoutID = this.CurrentLayoutID;
            }
            if (this.selectedLayoutID == 0 && this.LayoutOrder != null && this.LayoutOrder.Length > 0)
            {
                this.selectedLayoutID = this.LayoutOrder[0];
            }

            // Returning false when every source gave 0 keeps OnStart from running with nothing to
            // pre-select.
            return this.selectedLayoutID != 0;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            LayoutSaveDocumentDialog dialog = new LayoutSaveDocumentDialog();
            dialog.SetLayoutGroups(this.LayoutGroupOrder);

            // Only IDs in LayoutOrder that still resolve to a Layout are offered, so the dialog
            // lists layouts in tab order.
            foreach (uint id in this.LayoutOrder)
            {
                Layout l = this.Layouts[id];
                if (l != null)
                {
                    dialog.AddLayout(l);
                }
            }
            dialog.SetSelect(this.selectedLayoutID);
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                List<uint> ids = dialog.GetSelectLayouts();
                // A null or empty result covers both an empty layout selection and a cancelled
                // file dialog; either way the command ends without writing.
                string filename = this.GetSavaFilename(ids);
                if (string.IsNullOrEmpty(filename) == true)
                {
                    CommandEnd();
                    return;
                }

                // The passes below run in order: collect layout content, add document-wide
                // entities, convert unlinked route texts, revise containers against what was
                // collected, pull in groups and container members, then filter by status, section
                // view targets and marker shapes; each step sees the result of the ones before it.
                DbEntities outputEntities = new DbEntities();
                foreach (uint layoutID in ids)
                {
                    this.AddEntitiesFromLayout(layoutID, outputEntities);
                }
                this.AddSystemEntity(outputEntities);
                this.ConvertNoLinkRouteInfomationTextToGeneral(outputEntities);
                this.ReviseFacilityContainer(outputEntities);
                this.AddEntitiesAndRelatedEntities(outputEntities);
                this.RestoreHiddenLines(outputEntities);
                this.ReviceEntitiesByStatus(outputEntities);
                this.ReviceEntitiesBySectionView(ids, outputEntities);
                ReviceMarkerAndShape(outputEntities);

                // After this branch, replacedInfo.Dictionary is read as a map from document IDs to
                // the IDs written to the file, by CorrectID, the frame reference loop and the
                // entity tree conversion.
                ReplacedInformation replacedInfo = new ReplacedInformation();
                // Without MaintainID, CreateEntities builds a new collection under the replacement
                // rules set here, with the current layout as the default and the document settings
                // entity as the default settings.
                if (dialog.MaintainID == false)
                {
                    replacedInfo.ReplaceLayer = true;
                    replacedInfo.ReplaceGroup = true;
                    replacedInfo.ReplaceLayout = true;
                    replacedInfo.CopyHiddenLines = true;
                    replacedInfo.DefaultLayout = this.CurrentLayoutID;
                    replacedInfo.ReplacePrivateViewport = false;
                    replacedInfo.ReplaceDocumentSettings = true;
                    replacedInfo.DefaultDocumentSettings = this.GetDocumentSettingsEntity().ID;
                    outputEntities = this.CreateEntities(outputEntities, replacedInfo);
                }
                else
                {
                    // With MaintainID, every ID maps to itself, so later lookups in the dictionary
                    // still find each saved entity under an unchanged ID.
                    foreach (DbEntity i in outputEntities)
                    {
                        replacedInfo.Dictionary[i.ID] = i.ID;
                    }
                    outputEntities.ReplacedEntityID(replacedInfo);
                }

                // CorrectID and RemoveInterferenceExclude run after replacement, so they compare
                // and rewrite IDs against the already-replaced collection.
                this.CorrectID(replacedInfo, outputEntities);
                this.RemoveInterferenceExclude(outputEntities);
                // The clone keeps the live setting so it can be restored after the save; the loop
                // below edits the live object itself.
                FrameExternalReferenceSetting frameExternalReferenceSetting = this.FrameExternalReferenceSetting.Clone();

                // For each saved layout that has a frame external reference, the same reference is
                // also stored under the layout's ID in the file, so the written setting resolves
                // by file IDs; with MaintainID the key does not change.
                foreach (Layout l in this.Layouts.Values)
                {
                    //外部レイアウトID → 図面ID
                    if (replacedInfo.Dictionary.ContainsKey(l.ID) == true)
                    {
                        if (this.FrameExternalReferenceSetting.ReferenceLayouts.ContainsKey(l.ID) == true)
                        {
                            this.FrameExternalReferenceSetting.SetReferenceLayout(replacedInfo.Dictionary[l.ID], this.FrameExternalReferenceSetting.GetReferenceLayout(l.ID));
                        }
                    }
                }

                //エンティティツリー設定の表示対象外設定エンティティIDが、図面IDになってしまうので保存前に外部レイアウトIDに直す
                EntityTreeSettings settings = ((ValleLia.Drawing.Document)this.Document).EntityTreePanel.Settings.Clone();
                // The conversion rewrites the live settings in place; res tells whether anything
                // changed and therefore whether the clone must be put back after saving.
                Boolean res = ((ValleLia.Drawing.Document)this.Document).EntityTreePanel.Settings.ConverSettings(replacedInfo.Dictionary);

                // The result of Save is not checked; the settings are restored below whether or
                // not the write succeeded.
                this.Save(filename, outputEntities);

                // Runs after the file is written and before the settings are restored; the passes
                // above edited entity objects obtained through FindEntity, such as LayoutOrder,
                // LayerMask and ZoneSetting.
                this.CancelUpdateEntities();

                //保存が終わったら、外部レイアウトIDで再セットする
                if (res) ((ValleLia.Drawing.Document)this.Document).EntityTreePanel.Settings = settings;

                // Copies the clone taken before the frame reference loop back into the live
                // setting, undoing the keys added for the save.
                this.FrameExternalReferenceSetting.Copy(frameExternalReferenceSetting);
            }
            CommandEnd();
        }

        /// <summary>
        /// Asks the user for a target path and returns it with the drawing extension ensured, or
        /// null when no layouts are given or the dialog is cancelled.
        /// </summary>
        private string GetSavaFilename(List<uint> ids)
        {
            if (ids == null || ids.Count == 0)
            {
                return null;
            }

            string ext;
            // The academic edition writes the "areb" extension and all other editions write "reb";
            // ext has no leading dot.
            if (Info.AcademicOption)
            {
                //教育用の場合
                ext = "areb";
            }
            else
            {
                ext = "reb";
            }

            string layoutName;
            string initialFilename;
            string layoutGroupName;
            string key = "SaveFolderSetting.UsePreviousSaveFolderOfRebroFile";
            string initialFolder;

            // The document's own folder is used only when the previous-folder setting is off (it
            // defaults to on) and the document has a valid file folder; otherwise the last stored
            // open folder is used.
            if (!Settings.GetBoolean(key, true) && DocumentValidFileFolder)
            {
                initialFolder = Path.GetDirectoryName(DocumentFileName);
            }
            else
            {
                initialFolder = Parameters.GetDirectory("Doc.OpenDocumentFolder");
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The file-name length check is attached to FileOk, so it runs when the user confirms,
            // before the dialog closes.
            saveFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
            saveFileDialog.InitialDirectory = initialFolder;
            // Replace changes both occurrences of "reb", so the academic filter shows and matches
            // *.areb.
            saveFileDialog.Filter = "図面ファイル (*.reb)|*.reb".Replace("reb", ext);
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "別ファイルとして保存";
            saveFileDialog.AddExtension = true;
            saveFileDialog.DefaultExt = ext;
            // Only the first selected layout names the file; if its ID no longer resolves, the
            // current layout is used instead.
            Layout layout = this.Layouts[ids[0]];
            if (layout == null)
            {
                layout = this.CurrentLayout;//分からなければカレントレイアウト
            }

            if (layout != null)
            {
                layoutName = layout.Name;
                layoutGroupName = layout.TabGroup;
                // Builds "DocumentName（Group - Layout）" with full-width parentheses;
                // GetUniqueFileName then adjusts it against the initial folder and extension.
                initialFilename = string.Format("{0}（{1} - {2}）", this.DocumentName, layoutGroupName, layoutName);
                initialFilename = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, initialFilename, saveFileDialog.DefaultExt);
            }
            else
            {
                // With no layout at all, the bare document name is used and gets the extension
                // appended below.
                initialFilename = this.DocumentName;
            }

            // The test lowercases the name first, so "Plan.REB" is accepted while "Plan" becomes
            // "Plan.reb".
            if (initialFilename.ToLower().EndsWith("." + ext) == false)
            {
                initialFilename += "." + ext;
            }
            saveFileDialog.FileName = initialFilename;
            if (ModalDialog.Show(saveFileDialog) != DialogResult.OK)
            {
                return null;
            }

            //フォルダ位置を保存
            Parameters.set_String("Doc.OpenDocumentFolder", Path.GetDirectoryName(saveFileDialog.FileName));

            string filename = saveFileDialog.FileName;
            // Checked again because the user can type a name without the extension.
            if (filename.ToLower().EndsWith("." + ext) == false)
            {
                filename += "." + ext;
            }

            return filename;
        }

        /// <summary>
        /// Adds the layout entity, every entity whose LayoutID matches, and then the content of
        /// each viewport on the layout; an ID that is not a Layout entity adds nothing.
        /// </summary>
        private void AddEntitiesFromLayout(uint layoutID, DbEntities outputEntities)
        {
            Entities.Drawing.Layout layout = this.FindEntity(layoutID) as Entities.Drawing.Layout;
            if (layout != null)
            {
                // Refreshes the layout entity from the database before it is added, so the
                // exported copy carries the stored state.
                layout.UpdateFromDatabaseNoBackup();
                outputEntities.Add(layout);
                DbEntities entities = this.FindEntities(new FindEntities_LayoutID(layoutID));
                outputEntities.Add(entities);

                // Viewports come from the drawing-side Layouts collection, not the entity, so a
                // layout without a drawing-side entry contributes only its own entities.
                if (this.Layouts != null
                    && this.Layouts[layoutID] != null
                    && this.Layouts[layoutID].ViewportList != null
                    && this.Layouts[layoutID].ViewportList.Count > 0)
                {
                    foreach (ValleLia.Drawing.Viewport viewport in this.Layouts[layoutID].ViewportList.List)
                    {
                        this.AddEntitiesFromViewport(viewport.ID, outputEntities);
                    }
                }
            }
        }

        /// <summary>
        /// Here the layoutID parameter receives a viewport ID from AddEntitiesFromLayout; the
        /// viewport entity and every entity FindEntitiesByDisplayViewport reports for it are added.
        /// </summary>
        private void AddEntitiesFromViewport(uint layoutID, DbEntities outputEntities)
        {
            Entities.Drawing.Viewport viewport = this.FindEntity(layoutID) as Entities.Drawing.Viewport;
            if (viewport != null)
            {
                viewport.UpdateFromDatabaseNoBackup();
                outputEntities.Add(viewport);
                DbEntities entities = this.FindEntities(new FindEntitiesByDisplayViewport(this.Viewports[layoutID]));
                outputEntities.Add(entities);
            }
        }

        /// <summary>
        /// Writes outputEntities to filename; each failing stage (path parsing, opening, database
        /// save) shows the exception message under the title "保存" and returns false.
        /// </summary>
        private bool Save(string filename, DbEntities outputEntities)
        {
            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(filename);
            }
            catch (Exception e)
            {
                string strTitle = "保存";
                ValleLia.Application.MessageBox.ShowError(e.Message, strTitle);
                return false;
            }

            FileStream fileStream = null;
            try
            {
                // FileMode.Create truncates an existing file, and FileShare.None blocks other
                // access while writing.
                fileStream = fileInfo.Open(FileMode.Create, FileAccess.Write, FileShare.None);
            }
            catch (Exception e)
            {
                string strTitle = "保存";
                ValleLia.Application.MessageBox.ShowError(e.Message, strTitle);
                return false;
            }

            bool result = true;
            try
            {
                try
                {
                    /*モデルの保存*/
                    this.Database.Save(fileStream, filename, null, outputEntities);
                }
                catch (Exception e)
                {
                    string strTitle = "保存";
                    ValleLia.Application.MessageBox.ShowError(e.Message, strTitle);
                    result = false;
                }
            }
            finally
            {
                // The stream is closed whether the database save succeeds or throws; the exception
                // is already turned into a message and result is false.
                fileStream.Close();
            }

            return result;
        }

        /// <summary>
        /// 出力用のエンティティに含まれるエンティティのIDが記憶しているIDと違うので補正する
        /// </summary>
        private void CorrectID(ReplacedInformation replacedInfo, DbEntities outputEntities)
        {
            // A pair list of the same old-to-new mapping, built because Viewport.ReplaceEntityIDs
            // takes this form rather than the dictionary.
            UInt32PairList idList = new UInt32PairList();
            foreach (uint i in replacedInfo.Dictionary.Keys)
            {
                idList.Add(i, replacedInfo.GetNewID(i));
            }

            foreach (DbEntity e in outputEntities.Values)
            {
                // Exact type comparison, so subclasses of Layout or Viewport are not rewritten
                // here.
                Type type = e.GetType();

                if (type == typeof(Entities.Drawing.Layout))
                {
                    Entities.Drawing.Layout layout = e as Entities.Drawing.Layout;
                    // Each mask is read, has its IDs replaced and is assigned back, so the change
                    // reaches the entity even if the property returns a copy.
                    Mask layerMask = layout.LayerMask;
                    layerMask.ReplaceIDs(replacedInfo.Dictionary);
                    layout.LayerMask = layerMask;

                    PrintDesigns layerPrintDesigns = layout.LayerPrintDesigns;
                    layerPrintDesigns.ReplaceIDs(replacedInfo.Dictionary);
                    layout.LayerPrintDesigns = layerPrintDesigns;
                }
                else if (type == typeof(Entities.Drawing.Viewport))
                {
                    Viewport viewport = e as Viewport;
                    Mask layerMask = viewport.LayerMask;
                    layerMask.ReplaceIDs(replacedInfo.Dictionary);
                    viewport.LayerMask = layerMask;

                    FloorMask floorMask = viewport.FloorMask;
                    floorMask.ReplaceIDs(replacedInfo.Dictionary);
                    viewport.FloorMask = floorMask;

                    PrintDesigns layerPrintDesigns = viewport.LayerPrintDesigns;
                    layerPrintDesigns.ReplaceIDs(replacedInfo.Dictionary);
                    viewport.LayerPrintDesigns = layerPrintDesigns;

                    // A viewport's owning layout is remapped too; an unmapped ID passes through
                    // GetNewID unchanged in meaning to this code.
                    viewport.LayoutID = replacedInfo.GetNewID(viewport.LayoutID);

                    viewport.ReplaceEntityIDs(idList, false);
                }
            }

            // The document's tab order is reduced to saved layouts: a layout whose GetNewID is 0
            // is dropped; e.g. Order [10, 11, 12] with only 10 and 12 mapped to 101 and 102
            // becomes [101, 102].
            LayoutOrder layoutOrder = this.FindEntity(typeof(LayoutOrder)) as LayoutOrder;
            if (layoutOrder != null)
            {
                List<uint> order = new List<uint>();
                List<string> groupOrder = new List<string>();
                List<string> groupOrderFinal = new List<string>();
                for (int i = 0; i < layoutOrder.Order.Length; i++)
                {
                    uint newid = replacedInfo.GetNewID(layoutOrder.Order[i]);
                    if (newid != 0)
                    {
                        // The tab group is read from the document's layout under its old ID, since
                        // the new ID may not exist in the document.
                        Entities.Drawing.Layout layout = this.FindEntity(layoutOrder.Order[i]) as Entities.Drawing.Layout;
                        if (layout != null)
                        {
                            if (!groupOrder.Contains(layout.TabGroup))
                            {
                                groupOrder.Add(layout.TabGroup);
                            }
                        }

                        order.Add(newid);
                    }
                }
                // Groups keep their original relative order but only those used by a kept layout
                // survive; e.g. GroupOrder [A, B, C] with kept layouts in A and C gives [A, C].
                for (int i = 0; i < layoutOrder.GroupOrder.Length; i++)
                {
                    if (groupOrder.Contains(layoutOrder.GroupOrder[i]))
                    {
                        groupOrderFinal.Add(layoutOrder.GroupOrder[i]);
                    }
                }

                layoutOrder.Order = order.ToArray();
                layoutOrder.GroupOrder = groupOrderFinal.ToArray();
                outputEntities.Add(layoutOrder);
            }

            // The document-wide layer mask is remapped the same way and added after the ID
            // replacement step, so it keeps its own document ID.
            Entities.Drawing.LayerMask layerMaskEntity = this.FindEntity(typeof(Entities.Drawing.LayerMask)) as Entities.Drawing.LayerMask;
            if (layerMaskEntity != null)
            {
                Mask mask = layerMaskEntity.Mask;
                mask.ReplaceIDs(replacedInfo.Dictionary);
                layerMaskEntity.Mask = mask;
                outputEntities.Add(layerMaskEntity);
            }

            // These setting entities are added as found, after replacement, so their own IDs are
            // not rewritten.
            outputEntities.Add(this.FindEntities(typeof(FloorHeight)));
            outputEntities.Add(this.FindEntities(typeof(ArchitectureBaseLine)));
            outputEntities.Add(this.FindEntities(typeof(SingleLineSetting)));
            outputEntities.Add(this.FindEntities(typeof(RefrigerantSizeSetting)));
            outputEntities.Add(this.FindEntities(typeof(DocumentSettings)));
            outputEntities.Add(this.FindEntities(typeof(CustomPatterns)));
            outputEntities.Add(this.FindEntities(typeof(ArticleMarkSetting)));
            outputEntities.Add(this.FindEntities(typeof(WiringMarkSetting)));
            outputEntities.Add(this.FindEntities(typeof(WiringHiddenLineSetting)));
            outputEntities.Add(this.FindEntities(typeof(ConstructDivisionSetting)));
            outputEntities.Add(this.FindEntities(typeof(CustomPropertySettings)));

            Entities.General.ZoneSetting zoneSetting = this.FindEntity(typeof(Entities.General.ZoneSetting)) as Entities.General.ZoneSetting;
            if (zoneSetting != null)
            {
                // Room categories are pruned to the rooms actually exported before the zone
                // setting is added.
                this.RemoveNotSaveRoom(zoneSetting, outputEntities);
                outputEntities.Add(zoneSetting);
            }
            outputEntities.Add(this.FindEntities(typeof(SmokeExhaustAreaSetting)));
            outputEntities.Add(this.FindEntities(typeof(Entities.Facility.ElectricBoardTypeSetting)));

            //ElectricBoardManagmentInfo
            Entities.Facility.ElectricBoardManagementInfo electricBoardManagementInfo = this.CreateElectricBoardManagementInfo();
            outputEntities.Add(electricBoardManagementInfo);

            //Marker Information
            MarkerManagement txtMaker = this.CreateMarkerManagement();
            outputEntities.Add(txtMaker);
        }

        /// <summary>
        /// Uses the document's management entity, or creates one if none exists, and replaces its
        /// data with board classifications taken from the current ElectricBoardTypeSetting.
        /// </summary>
        private Entities.Facility.ElectricBoardManagementInfo CreateElectricBoardManagementInfo()
        {
            Entities.Facility.ElectricBoardManagementInfo electricBoardManagementInfo = (Entities.Facility.ElectricBoardManagementInfo)this.FindEntity(typeof(Entities.Facility.ElectricBoardManagementInfo));
            if (electricBoardManagementInfo == null)
            {
                electricBoardManagementInfo = (Entities.Facility.ElectricBoardManagementInfo)this.CreateEntity(typeof(Entities.Facility.ElectricBoardManagementInfo));
            }
            ValleLia.Tools.ElectricBoardManagementInfo data = new ValleLia.Tools.ElectricBoardManagementInfo();

            data.SetReferenceBoardTypeSetting(this.ElectricBoardTypeSetting);
            // One classification item is added per type in TypeList, keyed by its name and ID, in
            // list order.
            foreach (ValleLia.Tools.ElectricBoardTypeSettingTypeInfo info in this.ElectricBoardTypeSetting.TypeList)
            {
                data.AddBoardClassificationItem(info.TypeName, info.TypeId);
            }

            string value = "6,600V";
            // The root board receives a single main line item with the value "6,600V".
            data.RootBoardItem.AddMainLineItem(value);

            electricBoardManagementInfo.SetElectricBoardManagementInfo(data);
            return electricBoardManagementInfo;
        }

        /// <summary>
        /// Uses the existing marker management entity or creates one, and resets its info list to
        /// the default settings only.
        /// </summary>
        private MarkerManagement CreateMarkerManagement()
        {
            MarkerManagement txtMaker = (MarkerManagement)this.FindEntity(typeof(MarkerManagement));
            if (txtMaker == null)
            {
                txtMaker = (MarkerManagement)this.CreateEntity(typeof(MarkerManagement));
            }
            MarkerManagementInfos infoList = new MarkerManagementInfos();
            infoList.AddDefSetting();
            txtMaker.Infos = infoList;
            return txtMaker;
        }

        /// <summary>
        /// Adds every entity of these types from the whole document, whatever layouts were chosen;
        /// RemoveInterferenceExclude later drops exclusions whose targets were not exported.
        /// </summary>
        private void AddSystemEntity(DbEntities outputEntities)
        {
            outputEntities.Add(this.FindEntities(typeof(Entities.Drawing.Layer)));
            outputEntities.Add(this.FindEntities(typeof(Purpose)));
            outputEntities.Add(this.FindEntities(typeof(PartsSubSet)));
            outputEntities.Add(this.FindEntities(typeof(InterferenceExclude)));
            outputEntities.Add(this.FindEntities(typeof(InterferenceSleeve)));
            outputEntities.Add(this.FindEntities(typeof(InterferenceBeamPenetrationArea)));
        }

        private void RestoreHiddenLines(DbEntities outputEntities)
        {
            foreach (DbEntity entity in outputEntities.Values)
            {
                // Every collected entity restores its hidden lines in External mode before status
                // filtering and ID replacement.
                entity.RestoreHiddenLines(DbEntity.CopyHiddenLinesMode.External);
            }
        }

        /// <summary>
        /// 設備コンテナの見直し
        /// </summary>
        private void ReviseFacilityContainer(DbEntities entities)
        {
            DbEntities containerEntities = null;
            DbEntities containerNeedData = null;
            DbEntities deleteEntities = null;
            List<uint> deleteList = null;
            containerEntities = new DbEntities();
            containerNeedData = new DbEntities();
            deleteEntities = new DbEntities();
            deleteList = new List<uint>();

            // Collects the containers referenced by exported facility entities; they are gathered
            // separately and not added to the output here.
            foreach (DbEntity entity in entities.Values)
            {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity != null)
                {
                    this.AddFacilityContainer(facilityEntity, containerEntities);
                }
            }

            for (int i = 0; i < deleteList.Count; i++)
            {
                entities.Remove(deleteList[i]);
            }

            // Nodes whose entity is not in the export are flagged ContainerDelete; ID 0 nodes are
            // skipped, so placeholder nodes are never flagged.
            foreach (DbEntity entity in containerEntities.Values)
            {
                Entities.Facility.Container container = entity as Entities.Facility.Container;
                if (container != null)
                {
                    foreach (ContainerNode node in container.Nodes.GetAllNodes())
                    {
                        if (entities.Contains(node.ID) == false && node.ID != 0)
                        {
                            node.FlagOr = ContainerNode.WorkFlag.ContainerDelete;
                        }
                    }
                    // ReviseContainer receives the export collection by reference and may change
                    // it; a container left with null Nodes is deleted.
                    container.ReviseContainer(ref containerNeedData, ref deleteEntities, ref entities);
                    if (container.Nodes == null)
                    {
                        container.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// 必要なエンティティを加える
        /// </summary>
        private void AddEntitiesAndRelatedEntities(DbEntities entities)
        {
            // Groups and containers are gathered in a separate collection and merged after the
            // loop, so the collection being enumerated is not changed mid-loop.
            DbEntities containerEntities = new DbEntities();

            foreach (DbEntity entity in entities.Values)
            {
                Entity e = entity as Entity;
                if (e != null)
                {
                    this.AddGroupEntity(e, containerEntities);
                }
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if (facilityEntity != null)
                {
                    this.AddFacilityContainer(facilityEntity, containerEntities);
                }
            }
            entities.Add(containerEntities);

            DbEntities needEntities = new DbEntities();
            foreach (DbEntity entity in containerEntities.Values)
            {
                Entities.Facility.Container container = entity as Entities.Facility.Container;
                if (container != null)
                {
                    // For each container, the nodes present in the export plus the node from
                    // GetAddTargetNode decide which nodes are followed further.
                    ContainerNodeCollection all = container.GetAllNodes();

                    //不要なノードを削除しておく
                    ContainerNodeCollection nodes = new ContainerNodeCollection();
                    foreach (ContainerNode n in all)
                    {
                        if (entities.Contains(n.ID))
                        {
                            nodes.Add(n);
                        }
                    }
                    nodes.Add(container.GetAddTargetNode(nodes));

                    //ノードに含まれるエンティティを追加
                    List<uint> existIDs = new List<uint>();
                    foreach (ContainerNode n in nodes)
                    {
                        if (n.ID != 0 && existIDs.Contains(n.ID) == false)
                        {
                            existIDs.Add(n.ID);
                        }
                    }

                    foreach (ContainerNode node in all)
                    {
                        if (existIDs.Contains(node.ID) == false)
                        {
                            continue;
                        }

                        // A followed node's own entity is fetched from the document when it was
                        // not exported, so the container stays complete in the file.
                        if (node.ID != 0 && entities.Contains(node.ID) == false)
                        {
                            DbEntity e = this.FindEntity(node.ID);
                            if (e != null)
                            {
                                needEntities.Add(e);
                            }
                        }
                        // Exported facility entities in a followed node are pointed at this
                        // container's ID.
                        if (entities.Contains(node.ID) == true)
                        {
                            FacilityEntity facilityEntity = entities[node.ID] as FacilityEntity;
                            if (facilityEntity != null)
                            {
                                facilityEntity.ContainerID = container.ID;
                            }
                        }

                        // Single and center IDs of a node are pulled in the same way; IDs of 0 or
                        // below and IDs already present are skipped.
                        for (int j = 0; j < node.SingleIDCount; j++)
                        {
                            if (node.get_SingleID(j) > 0 && entities.Contains(node.get_SingleID(j)) == false)
                            {
                                DbEntity e = this.FindEntity(node.get_SingleID(j));
                                if (e != null)
                                {
                                    needEntities.Add(e);
                                }
                            }
                        }
                        for (int j = 0; j < node.CenterIDCount; j++)
                        {
                            if (node[j] > 0 && entities.Contains(node[j]) == false)
                            {
                                DbEntity e = this.FindEntity(node[j]);
                                if (e != null)
                                {
                                    needEntities.Add(e);
                                }
                            }
                        }
                    }
                }
            }
            // Only one level is followed: entities pulled in here are not scanned again for their
            // own groups or containers.
            entities.Add(needEntities);
        }

        /// <summary>
        ///設備コンテナを加える
        /// </summary>
        private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
        {
            // Adds the container only when an ID is set and not already present; a container ID
            // that no longer resolves is skipped.
            if (facilityEntity.ContainerID > 0 && entities.Contains(facilityEntity.ContainerID) == false)
            {
                DbEntity container = this.FindEntity(facilityEntity.ContainerID);
                if (container != null)
                {
                    entities.Add(container);
                }
            }
        }

        /// <summary>
        ///グループエンティティを加える
        /// </summary>
        private void AddGroupEntity(Entity entity, DbEntities entities)
        {
            // Same rule for the group an entity belongs to: ID 0 or an already present group adds
            // nothing.
            if (entity.GroupID > 0 && entities.Contains(entity.GroupID) == false)
            {
                DbEntity container = this.FindEntity(entity.GroupID);
                if (container != null)
                {
                    entities.Add(container);
                }
            }
        }

        /// <summary>
        ///対象外設定を削除
        /// </summary>
        private void RemoveInterferenceExclude(DbEntities outputEntities)
        {
            if (outputEntities == null || outputEntities.Count == 0)
            {
                return;
            }

            //対象外設定を探す
            List<InterferenceExclude> excludeList = new List<InterferenceExclude>();
            foreach (DbEntity entity in outputEntities.Values)
            {
                if (entity.GetType() == typeof(InterferenceExclude))
                {
                    excludeList.Add(entity as InterferenceExclude);
                }
            }
            if (excludeList.Count == 0)
            {
                return;
            }

            foreach (InterferenceExclude setting in excludeList)
            {
                // An exclusion is kept only when both targets are local entities that are
                // exported; e.g. Target1 exported but Target2 missing, or any external ID above 0,
                // removes it.
                if (setting.Target1ExternalID > 0 ||
                    outputEntities.Contains(setting.Target1EntityID) == false ||
                    setting.Target2ExternalID > 0 ||
                    outputEntities.Contains(setting.Target2EntityID) == false)
                {
                    //保存しない
                    outputEntities.Remove(setting.ID);
                }
            }
        }

        /// <summary>
        /// エンティティのステータスで保存するなしを修正
        /// </summary>
        private void ReviceEntitiesByStatus(DbEntities ents)
        {
            // IDs are gathered first and removed afterwards, so the collection is not changed
            // while enumerated.
            List<uint> deleteIDs = new List<uint>();
            foreach (DbEntity entity in ents.Values)
            {
                if (entity.IsStatusDelete == true)
                {
                    deleteIDs.Add(entity.ID);
                }
            }
            for (int i = 0; i < deleteIDs.Count; i++)
            {
                ents.Remove(deleteIDs[i]);
            }
        }

        /// <summary>
        /// 断面図表示符号とすでに保存されているビューポートとの関連づけチェック 
        /// </summary>
        private void ReviceEntitiesBySectionView(List<uint> layoutIDs, DbEntities outputEntities)
        {
            List<uint> deleteIDs = new List<uint>();

            // Runs before ID replacement, so TargetViewportID is compared with document viewport
            // IDs.
            foreach (DbEntity entity in outputEntities)
            {
                SectionViewMark sectionViewMark = entity as SectionViewMark;
                if (sectionViewMark == null)
                    continue;
                bool isExist = false;
                // A section view mark is kept only if its target viewport belongs to one of the
                // selected layouts; e.g. a mark aimed at a viewport on an unselected layout is
                // removed.
                foreach (uint layoutID in layoutIDs)
                {
                    Layout layout = this.Layouts[layoutID];
                    if (layout != null && layout.ViewportList.Contains(sectionViewMark.TargetViewportID) == true)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (isExist == false)
                {
                    deleteIDs.Add(((DbEntity)sectionViewMark).ID);
                }
            }
            foreach (uint id in deleteIDs)
            {
                outputEntities.Remove(id);
            }
        }

        /// <summary>
        /// 採番文字の円形を削除
        /// </summary>
        private void ReviceMarkerAndShape(DbEntities outputEntities)
        {
            if (outputEntities == null || outputEntities.Count == 0)
            {
                return;
            }

            List<uint> markerEntityID = new List<uint>();
            foreach (DbEntity entity in outputEntities.Values)
            {
                // Every entity reporting IsMarkerShape through IMarker is dropped from the export.
                IMarker imarker = entity as IMarker;
                if (imarker != null && imarker.IsMarkerShape == true)
                {
                    markerEntityID.Add(entity.ID);
                }
            }

            foreach (uint id in markerEntityID)
            {
                outputEntities.Remove(id);
            }

        }

        /// <summary>
        /// 関連付け情報無しの配管情報文字は一般文字に変換する
        /// </summary>
        private void ConvertNoLinkRouteInfomationTextToGeneral(DbEntities outputEntities)
        {
            if (outputEntities == null || outputEntities.Count == 0)
            {
                return;
            }

            DbEntities generalPipeLines = new DbEntities();
            List<uint> routeInfomationTextEntityID = new List<uint>();
            // Route information texts that do not link to an external entity are checked against
            // what is exported; external links are left as they are.
            foreach (DbEntity entity in outputEntities.Values)
            {
                 Entities.Facility.RouteInfomationText pipingText = entity as Entities.Facility.RouteInfomationText;
                 if (pipingText != null)
                 {
                     if (!pipingText.IsLinkingExternalEntity())
                     {

                           // With a LinkID set, the text is converted only when the linked entity
                           // is not exported.
                           if (pipingText.LinkID != 0)
                           {
                               if (outputEntities.Contains(pipingText.LinkID) == false)
                               {
                                   routeInfomationTextEntityID.Add(pipingText.ID);
                                   // ConvertRouteInfomationTextToGeneral is given the current
                                   // viewport and generalPipeLines, whose contents are added to
                                   // the export afterwards.
                                   ConvertRouteInfomationTextToGeneral(this.CurrentViewport, pipingText, generalPipeLines);
                                }
                           }
                           else
                           {
                               // Without a LinkID, the text is converted if any lead line is
                               // missing; e.g. lead lines [5, 6, 7] with only 5 and 7 exported
                               // gives counts 3 and 2, so it is converted.
                               if (pipingText.LeadLineEntIDs != null && pipingText.LeadLineEntIDs.Count > 0)
                               {
                                   List<uint> leadLineEntIds = new List<uint>();
                                   foreach (uint currid in pipingText.LeadLineEntIDs)
                                   {
                                       if (outputEntities.Contains(currid))
                                       {
                                           leadLineEntIds.Add(currid);
                                       }
                                   }
                                   
                                   if (pipingText.LeadLineEntIDs.Count != leadLineEntIds.Count)
                                   {
                                       routeInfomationTextEntityID.Add(pipingText.ID);
                                       ConvertRouteInfomationTextToGeneral(this.CurrentViewport, pipingText, generalPipeLines);
                                   }
                               }
                           }
                     }
                 }
            }

            // Originals are removed after the loop and their replacements added last, so the
            // enumeration above is never changed mid-loop.
            foreach (uint id in routeInfomationTextEntityID)
            {
                outputEntities.Remove(id);
            }

            outputEntities.Add(generalPipeLines);
        }


        /// <summary>
        /// ゾーン設定から不要な室名派生を削除する
        /// </summary>
        /// <param name="zoneSetting">ゾーン設定</param>
        /// <param name="outputEntities">出力エンティティ</param>
        private void RemoveNotSaveRoom(Entities.General.ZoneSetting zoneSetting, DbEntities outputEntities)
        {
            //出力エンティティから室名を収集する
            StringCollection roomNames = new StringCollection();
            // Distinct names of exported zones marked as rooms; zones that are not rooms do not
            // count.
            foreach (DbEntity entity in outputEntities.Values)
            {
                Zone zone = entity as Zone;
                if (zone != null && zone.IsRoom == true)
                {
                    if (roomNames.Contains(zone.ZoneName) == false)
                    {
                        roomNames.Add(zone.ZoneName);
                    }
                }
            }

            ValleLia.Tools.ZoneSetting settingData = zoneSetting.Get();
            ZoneCategory categories = settingData.GetRoomCategory();
            // Categories without an exported room of the same name are removed; --i keeps the
            // index on the next item, e.g. [A, B, C] with rooms {A, C} removes B at i = 1 and then
            // checks C at i = 1.
            for (int i = 0; i < categories.Count; ++i)
            {
                if (roomNames.Contains(categories[i].Name) == false)
                {
                    categories.RemoveAt(i);
                    --i;
                }
            }

            // The pruned data is written back into the zone setting entity, which CorrectID then
            // adds to the export.
            zoneSetting.Set(settingData);
        }
    }
}
