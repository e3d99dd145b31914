/*
 * Runs the layer settings dialog as a command and moves its edits into the drawing database.
 * OnInitialize keeps the current selection and an optional ID. OnStart fills the dialog from the
 * document and its external references through SetDialog, shows it modally, and on OK applies the
 * dialog's changes through UpdateFromDialog and flushes them; on cancel the pending updates are
 * cancelled. The public Import, Export, ImportMaster and ExportMaster methods each first push
 * pending dialog edits into the database with UpdateFromDialog, and the import paths then refill
 * the dialog with SetDialog. The deleteIDs and updatePurposeIDs fields are set in UpdateFromDialog
 * and read by the FindEntitiesCallback predicates it passes to FindEntities.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Databases;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Commands.Drawing
{
    public partial class LayersSetting : Command
    {
        /// <summary>
        /// Created in OnStart and used by nearly every other method, so those methods depend on
        /// OnStart having run first.
        /// </summary>
        private LayersSettingDialog dlg;
        /// <summary>
        /// Both are assigned in UpdateFromDialog just before FindEntities is called with the
        /// matching predicate, which reads them; outside that window they may hold stale values.
        /// </summary>
        private UInt32Collection deleteIDs, updatePurposeIDs;
        /// <summary>
        /// ID taken from the second command argument; zero means none was given, and SetDialog only
        /// activates a mask when it is non-zero.
        /// </summary>
        private uint id;
        /// <summary>
        /// The selection passed to OnInitialize; GetStartUpNames and GetStartUpExternalID read it
        /// to preselect layers, and OnStart clears and may replace it on OK.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Compared against each entity's LayerID by FindEntitiesCallback3.
        /// </summary>
        private uint searchID;
        private CopyData copyData;
        private DbEntities newEntities;

        public LayersSetting()
        {
            this.EnabledSelectExternal = true;
        }

        /// <summary>
        /// Only a second argument is parsed, e.g. args {"cmd", "12"} sets id to 12, while a single
        /// argument leaves id at 0 so no active mask is set when the dialog opens.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;

            id = 0;
            if (2 <= args.Length) {
                id = StringConvert.ToUInt32(args[1]);
            }
            ReSelectOnEnd = true;
            return true;
        }

        public override void OnStart()
        {
            // A fresh dialog is built on every run, and SetDialog must fill it before it is shown.
            dlg = new LayersSettingDialog();
            this.SetDialog();

            Application.FormManager.StartShowLayersSettingDialog();

            // EndShowLayersSettingDialog is called on both branches before any database work, so
            // the start and end calls always pair up.
            if (ModalDialog.Show(dlg, "LayersSettingDialog", true) == DialogResult.OK)
            {
                Application.FormManager.EndShowLayersSettingDialog();

                // Dialog edits are applied to the database first and then flushed; on cancel the
                // same pending updates are discarded instead.
                this.UpdateFromDialog();
                this.FlushUpdateEntities();
                // The old selection is always dropped on OK; it is replaced by the dialog's chosen
                // document and external layers only when SelectLayerEntity is set.
                this.selectEntity.Clear();
                if (dlg.SelectLayerEntity)
                {
                    LayersSettingDialog d = dlg;
                    this.selectEntity.SelectLayers(d.SelectedLayerIDs, d.SelectedExternalLayerIDs);
                }
            }
            else
            {
                Application.FormManager.EndShowLayersSettingDialog();

                this.CancelUpdateEntities();
            }

            // Checked after either outcome, so a dirty flag raised while the dialog was open is
            // kept even when the dialog is cancelled.
            if (dlg.IsSetDirty)
            {
                this.SetDirty(true, false);
            }

            // The by-layer redraw needs a layout ID, so it is skipped when the dialog has no
            // layout.
            if (dlg.UpdatedDrawEntityByLayerThumbnail)
            {
                ValleLia.Drawing.Layout la = dlg.Layout;
                if (la != null)
                {
                    this.SetUpdateDrawEntityByLayer(la.ID);
                }
            }

            // Both panel refreshes run whether the dialog was accepted or cancelled.
            this.LayersPanel.UpdateDivision();
            this.LayersPanel.UpdateHideNoEntityCheckBox();

            this. CommandEnd();
        }

        /// <summary>
        /// Predicate for FindEntities that matches each Entity lying on a layer listed in
        /// deleteIDs; DbEntity objects that are not Entity never match, and deleteIDs must be
        /// assigned beforehand.
        /// </summary>
        public bool FindEntitiesCallback(DbEntity entity)
        {
            Entity source = entity as Entity;
            if (source != null)
            {
                if (this.deleteIDs.Contains(source.LayerID))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same test as FindEntitiesCallback but against updatePurposeIDs, selecting entities on
        /// layers whose purpose has changed.
        /// </summary>
        public bool FindEntitiesCallback2(DbEntity entity)
        {
            Entity source = entity as Entity;
            if (source != null)
            {
                if (this.updatePurposeIDs.Contains(source.LayerID)) {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Matches only entities whose LayerID equals the single ID in searchID.
        /// </summary>
        public bool FindEntitiesCallback3(DbEntity entity)
        {
            Entity source = entity as Entity;
            if (source != null) {
                if (this.searchID == source.LayerID) {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// These wrappers re-expose base lookups as public members of the command; SetDialog hands
        /// this command to the dialog through dlg.Command.
        /// </summary>
        public uint GetLayerID(string layerName)
        {
            return base.GetLayerID(layerName);
        }

        public uint CreateLayer(string layerName)
        {
            return base.CreateLayer(layerName);
        }

        public ValleLia.Entities.Drawing.Layer FindLayerEntity(uint id)
        {
            return base.FindLayerEntity(id);
        }

        public ValleLia.Entities.Drawing.LayerMask FindLayerMaskEntity()
        {
            return base.GetLayerMaskEntity();
        }

        /// <summary>
        /// The cast with "as" returns null when the ID resolves to an entity that is not a Layout,
        /// and the same holds for FindViewportEntity below.
        /// </summary>
        public ValleLia.Entities.Drawing.Layout FindLayoutEntity(uint id)
        {
            return base.FindEntity(id) as ValleLia.Entities.Drawing.Layout;
        }

        public ValleLia.Entities.Drawing.Viewport FindViewportEntity(uint id)
        {
            return base.FindEntity(id) as ValleLia.Entities.Drawing.Viewport;
        }

        public ValleLia.Entities.Drawing.DocumentSettings FindDocumentSettingsEntity()
        {
            return base.GetDocumentSettingsEntity();
        }

        /// <summary>
        /// Reads every section of an opened layer set file, lets the user pick one layer set and
        /// options, and then applies it through the detailed Import overload.
        /// </summary>
        private void Import(SectionFileReader reader, string defaultLayerSetName)
        {
            LayersSettingImportDialog dialog;
            // Each section fills its own collection, so sections can appear in any order, and a
            // missing section leaves that collection empty.
            LayerCreateItems items = new LayerCreateItems();

            PurposeInfos purposes = new PurposeInfos();
            PartsSubSetInfos partsSubSets = new PartsSubSetInfos();
            ValleLia.Tools.CustomPatterns customPatterns = new ValleLia.Tools.CustomPatterns();

            while (true)
            {
                // A null section name marks the end of the file; unknown section names are not
                // read but still closed by EndSection.
                string section = reader.BeginSection();
                if (section == null)
                {
                    break;
                }
                try
                {
                    if (section == "LayerInfos")
                    {
                        items.Read(reader.Stream);
                    }
                    else if (section == "PurposeInfos")
                    {
                        purposes.Read(reader.Stream);
                    }
                    else if (section == "PartsSubSetInfos")
                    {
                        partsSubSets.Read(reader.Stream);
                    }
                    else if (section == "CustomPatterns")
                    {
                        customPatterns.Read(reader.Stream);
                    }
                }
                catch (Exception)
                {
                    // A failure in any section abandons the whole import before the selection
                    // dialog opens, so nothing from a partly read file is applied.
                    return;
                }
                reader.EndSection();
            }
            // A file holding one unnamed layer set is labelled with the file's base name, e.g. an
            // unnamed set read from "Plan.RebroLayerSet" is shown as "Plan".
            if (items.Items.Count == 1 && string.IsNullOrEmpty(items.Items[0].Name))
            {
                items.Items[0].Name = defaultLayerSetName;
            }
            dialog = new LayersSettingImportDialog();
            dialog.SetLayers(items);

            if (ModalDialog.Show(dialog) == DialogResult.OK) {

                // The options are read from the dialog before it is discarded; the seven Checked
                // flags choose which properties overwrite existing layers.
                bool overWrite = dialog.OverWrite;

                bool checkedColor = dialog.CheckedColor;
                bool checkedWidth = dialog.CheckedWidth;
                bool checkedPattern = dialog.CheckedPattern;
                bool checkedCGColor = dialog.CheckedCGColor;
                bool checkedPurpose = dialog.CheckedPurpose;
                bool checkedSubSet = dialog.CheckedSubSet;
                bool checkedGroup = dialog.CheckedGroup;

                bool deleteNoEnityLayer = dialog.DeleteNoEnityLayer;

                int selectedLayerSetIndex = dialog.SelectedLayerSetIndex;
                // A negative index, meaning no set was picked, or one past the list, imports
                // nothing even though the dialog returned OK.
                if (selectedLayerSetIndex >= 0 && selectedLayerSetIndex < items.Items.Count)
                {
                    LayerInfos layerInfos = items.Items[selectedLayerSetIndex].LayerInfos;
                    LayerGroups layerGroups = items.Items[selectedLayerSetIndex].LayerGroups;
                    this.Import(layerInfos, layerGroups, purposes, partsSubSets, customPatterns, overWrite, checkedColor, checkedWidth, checkedPattern, checkedCGColor, checkedPurpose, checkedSubSet, checkedGroup, deleteNoEnityLayer);
                    return;
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Lets the user pick a layer file, then dispatches on its extension to either the
        /// sectioned-file reader or the stream reader, and refreshes the dialog after a successful
        /// import.
        /// </summary>
        public void Import()
        {
            // Pending dialog edits are written to the database first so imported layers are
            // matched against the current layers rather than the ones the dialog opened with.
            this.UpdateFromDialog();

            OpenFileDialog dialog = new OpenFileDialog();

            string exportFolderKey = "LayersSetting.SaveFolder";
            // The same folder key is used by Export, so both open in the folder last used by
            // either of them.
            dialog.InitialDirectory = Application.Parameters.GetDirectory(exportFolderKey);

            dialog.Filter = "レイヤーセットファイル (*.RebroLayerSet)|*.RebroLayerSet;*.RebroLayer";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.Title = "レイヤーの読み込み";

            if (ModalDialog.Show(dialog) != DialogResult.OK) {

                Object obj = this;
                GC.KeepAlive(obj);

            } else {

                String exportFolderKey2 = "LayersSetting.SaveFolder";
                // The folder is remembered only after the user confirms a file.
                Application.Parameters.set_String(exportFolderKey2, Path.GetDirectoryName(dialog.FileName));

                string pathCheck = ".";
                // A file name with no valvavan has no extension to dispatch on, so nothing is read.
                if (dialog.FileName.LastIndexOf(pathCheck) == -1) {

                    GC.KeepAlive(this);

                } else {

                    // Upper-casing makes the comparison case-insensitive, so ".rebrolayerset" and
                    // ".RebroLayerSet" both match; any other extension reads nothing.
                    string text = Path.GetExtension(dialog.FileName).ToUpperInvariant();
                    if (text == ".REBROLAYERSET") {
                        SectionFileReader reader = new SectionFileReader();
                        try {
                            reader.Open(dialog.FileName);

                            // Strips the folder and the last extension for the default set name,
                            // e.g. "C:\sets\Plan.A.RebroLayerSet" gives "Plan.A".
                            string baseName = dialog.FileName;
                            int slashIndex = baseName.LastIndexOf('\\');
                            if (slashIndex >= 0) {
                                baseName = baseName.Substring(slashIndex + 1);
                            }
                            int dotIndex = baseName.LastIndexOf('.');
                            if (dotIndex >= 0) {
                                baseName = baseName.Remove(dotIndex);
                            }
                            this.Import(reader, baseName);

                            // Refilling the dialog is skipped when an exception escapes, because
                            // SetDialog sits after the import inside the same try.
                            this.SetDialog();
                        } catch (Exception ) {
                        } finally {
                            // The reader is closed only if Open got as far as creating a stream.
                            if (reader.Stream != null) {
                                reader.Close();
                            }
                        }
                    } else if (text == ".REBROLAYER") {
                        FileStream fileStream = null;
                        try {
                            fileStream = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read);
                            // Files with the other extension are passed as a raw stream to a
                            // separate Import overload rather than read as sections.
                            this.Import(fileStream);

                            this.SetDialog();
                        }
                        catch (Exception ) {
                        } finally {
                            if (fileStream != null) {
                                fileStream.Close();
                            }
                        }
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Gathers the chosen layers plus every purpose, parts subset and custom pen pattern they
        /// reference, and writes them as four sections that Import reads back.
        /// </summary>
        private void Export(SectionFileWriter writer, UInt32Collection layerIDs, bool exportAllGroups)
        {
            // ID lists record which purposes and subsets are already collected, so each one is
            // added at most once even when many layers share it.
            List<uint> purposeIDList = new List<uint>();
            List<uint> subSetIDList = new List<uint>();

            // Only this one layer set is written, so a file produced here always holds a single
            // set.
            LayerCreateItem layerCreateItem = new LayerCreateItem();

            LayerInfos layerInfos = new LayerInfos();
            LayerGroups layerGroups = new LayerGroups();
            PurposeInfos purposeInfos = new PurposeInfos();
            PartsSubSetInfos partsSubSetInfos = new PartsSubSetInfos();
            // A local pattern table, separate from the document's, gives the file its own pattern
            // indexes; layer and purpose pattern numbers are rewritten to point into it.
            ValleLia.Tools.CustomPatterns customPatterns = new ValleLia.Tools.CustomPatterns();

            foreach (uint layerID in layerIDs)
            {
                ValleLia.Entities.Drawing.Layer layer = (FindEntity(layerID) as ValleLia.Entities.Drawing.Layer);
                // IDs that do not resolve to a Layer are skipped without error.
                if (layer == null) continue;

                LayerInfo info = layer.GetLayerInfo();
                // Keyed by KeyName, so two layers with the same key leave only the later one.
                layerInfos.Infos[info.KeyName] = info;
                if (!exportAllGroups)
                {
                    // When only used groups are exported, the group names of the exported layers
                    // are gathered here and used as a filter after the loop.
                    if (!layerGroups.Contains(info.GroupName))
                    {
                        layerGroups.Add(info.GroupName, true);
                    }
                }
                if (layer.PurposeID != 0 && !purposeIDList.Contains(layer.PurposeID))
                {
                    Purpose purpose = (FindEntity(layer.PurposeID) as Purpose);
                    if (purpose != null)
                    {
                        purposeInfos.Infos.Add(purpose.Name, purpose.GetPurposeInfo());
                        purposeIDList.Add(purpose.ID);
                        // Subsets reached through a purpose share subSetIDList with subsets
                        // referenced directly by layers, so a subset used both ways is still
                        // written once.
                        if (purpose.SubSetID != 0 && !subSetIDList.Contains(purpose.SubSetID))
                        {
                            PartsSubSet subSet = (FindEntity(purpose.SubSetID) as PartsSubSet);
                            if (subSet != null)
                            {
                                // The name check also keeps two subset entities that share one
                                // name from both being added.
                                if (!partsSubSetInfos.Infos.ContainsKey(subSet.Name))
                                {
                                    partsSubSetInfos.Infos.Add(subSet.Name, subSet.GetPartsSubSetInfo());
                                }
                                subSetIDList.Add(subSet.ID);
                            }
                        }
                        if (ValleLia.Tools.CustomPatterns.IsCustomPattern(purpose.SinglePenPattern))
                        {
                            if (Patterns.CustomPatterns.Contains(purpose.SinglePenPattern))
                            {
                                short index = customPatterns.Find(Patterns[purpose.SinglePenPattern].Name);
                                // A zero from Find is taken to mean the pattern is not in the
                                // local table yet, so it is added and the returned index used; a
                                // second layer with the same pattern then finds it.
                                if (index == 0)
                                {
                                    float[] pattern = Patterns[purpose.SinglePenPattern].Pattern;
                                    index = customPatterns.Add(Patterns[purpose.SinglePenPattern].Name, pattern);
                                }
                                purposeInfos.Infos[purpose.Name].SinglePenPattern = index;
                            }
                            else
                            {
                                // A custom pattern number missing from the document's custom
                                // patterns is written as 0.
                                purposeInfos.Infos[purpose.Name].SinglePenPattern = 0;
                            }
                        }
                    }
                }
                if (layer.PartsSubSetID != 0 && !subSetIDList.Contains(layer.PartsSubSetID))
                {
                    PartsSubSet subSet = (FindEntity(layer.PartsSubSetID) as PartsSubSet);
                    if (subSet != null)
                    {
                        if (!partsSubSetInfos.Infos.ContainsKey(subSet.Name))
                        {
                            partsSubSetInfos.Infos.Add(subSet.Name, subSet.GetPartsSubSetInfo());
                        }
                        subSetIDList.Add(subSet.ID);
                    }
                }
                // The layer's pen pattern and single pen pattern are remapped separately with the
                // same find-or-add steps as the purpose pattern.
                if (ValleLia.Tools.CustomPatterns.IsCustomPattern(layer.PenPattern))
                {
                    if (Patterns.CustomPatterns.Contains(layer.PenPattern))
                    {
                        short index = customPatterns.Find(Patterns[layer.PenPattern].Name);
                        if (index == 0)
                        {
                            float[] pattern = Patterns[layer.PenPattern].Pattern;
                            index = customPatterns.Add(Patterns[layer.PenPattern].Name, pattern);
                        }
                        layerInfos.Infos[info.KeyName].PenPattern = index;
                    }
                    else
                    {
                        layerInfos.Infos[info.KeyName].PenPattern = 0;
                    }
                }
                if (ValleLia.Tools.CustomPatterns.IsCustomPattern(layer.SinglePenPattern))
                {
                    if (Patterns.CustomPatterns.Contains(layer.SinglePenPattern))
                    {
                        short index = customPatterns.Find(Patterns[layer.SinglePenPattern].Name);
                        if (index == 0)
                        {
                            float[] pattern = Patterns[layer.SinglePenPattern].Pattern;
                            index = customPatterns.Add(Patterns[layer.SinglePenPattern].Name, pattern);
                        }
                        layerInfos.Infos[info.KeyName].SinglePenPattern = index;
                    }
                    else
                    {
                        layerInfos.Infos[info.KeyName].SinglePenPattern = 0;
                    }
                }
            }
            if (exportAllGroups)
            {
                // Exporting all groups writes the dialog's whole group list, including groups no
                // exported layer uses.
                layerCreateItem.LayerGroups = dlg.LayerGroups;
            }
            else
            {
                layerCreateItem.LayerGroups = new LayerGroups();
                // Walks the dialog's groups rather than the collected names, so the written groups
                // keep the dialog's order and visibility but include only names used by exported
                // layers.
                foreach (LayerGroup group in this.dlg.LayerGroups)
                {
                    if (layerGroups.Contains(group.Name))
                    {
                        layerCreateItem.LayerGroups.Add(group.Name, group.Visible);
                    }
                }
            }
            layerCreateItem.LayerInfos = layerInfos;

            LayerCreateItems layerCreateItems = new LayerCreateItems();
            layerCreateItems.Items.Add(layerCreateItem);
            try
            {
                // Sections are written in the order LayerInfos, PurposeInfos, PartsSubSetInfos,
                // CustomPatterns, each inside its own Begin/End pair.
                writer.BeginSection("LayerInfos");
                layerCreateItems.Write(writer.Stream);
                writer.EndSection();
                writer.BeginSection("PurposeInfos");
                purposeInfos.Write(writer.Stream);
                writer.EndSection();
                writer.BeginSection("PartsSubSetInfos");
                partsSubSetInfos.Write(writer.Stream);
                writer.EndSection();
                writer.BeginSection("CustomPatterns");
                customPatterns.Write(writer.Stream);
                writer.EndSection();
            }
            catch (Exception exception)
            {
                // A write error is reported here and not rethrown, so the caller closes the writer
                // as usual.
                Application.MessageBox.ShowError(exception.Message, "レイヤーの保存");
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Asks which layers to save and where, then writes a layer set file through the
        /// sectioned-file Export.
        /// </summary>
        public void Export(UInt32Collection layerIDs)
        {
            this.UpdateFromDialog();

            SaveFileDialog saveDialog = new SaveFileDialog();

            String exportFolderKey = "LayersSetting.SaveFolder";
            saveDialog.InitialDirectory = Application.Parameters.GetDirectory(exportFolderKey);

            saveDialog.Filter = "レイヤーセットファイル (*.RebroLayerSet)|*.RebroLayerSet";
            saveDialog.RestoreDirectory = true;
            saveDialog.DefaultExt = "RebroLayerSet";
            // The default name is a fixed prefix followed by today's date as yyMMdd, then made
            // unique in the initial folder with the default extension so an existing file is not
            // proposed.
            saveDialog.FileName = "レイヤーセット" + DateTime.Today.ToString("yyMMdd");
            saveDialog.FileName = StringConvert.GetUniqueFileName(saveDialog.InitialDirectory, saveDialog.FileName, saveDialog.DefaultExt);
            saveDialog.Title = "レイヤーセットの保存";

            LayersSettingExportDialog dialog = new LayersSettingExportDialog();
            dialog.Layers = FindEntities(typeof(ValleLia.Entities.Drawing.Layer));
            dialog.SelectedLayerIDs = layerIDs;
            dialog.SaveFileDialog = saveDialog;
            // The export dialog is shown over the layer settings dialog; if it is not confirmed,
            // nothing is written and the folder setting is unchanged.
            if (ModalDialog.Show(dialog, this.dlg) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            // Export mode 0 writes every group; other modes write only groups used by the exported
            // layers.
            bool exportAllGroups = dialog.ExportMode == 0;
            // The layer list written is the one returned by the export dialog, which may differ
            // from layerIDs passed in as the initial selection.
            UInt32Collection newLayerIDs = dialog.OutputLayerIDs;

            String exportFolderKey2 = "LayersSetting.SaveFolder";
            Application.Parameters.set_String(exportFolderKey2, Path.GetDirectoryName(saveDialog.FileName));

            SectionFileWriter writer = new SectionFileWriter();
            try
            {
                string secondLine = "RebroLayerSet Ver1.0";
                // The version text is handed to Open with the file name.
                writer.Open(saveDialog.FileName, secondLine);
                this.Export(writer, newLayerIDs, exportAllGroups);
            }
            catch (Exception exception)
            {
                // Opening or writing errors are shown with the exception text wrapped in
                // full-width parentheses after a fixed message.
                string text = "レイヤーセットの保存中にエラーが発生しました。";
                text = text + "（";
                text = text + exception.Message;
                text += "）";
                Application.MessageBox.Show(text, "レイヤーセットの保存", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                GC.KeepAlive(this);
                return;
            }
            finally
            {
                // Closed only if Open created a stream, and closed on both success and failure.
                if (writer.Stream != null)
                {
                    writer.Close();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Loads master layer data through its own dialog and imports all of it, overwriting every
        /// property of matching layers when the user chose to overwrite.
        /// </summary>
        public void ImportMaster()
        {
            this.UpdateFromDialog();

            LayersSettingMasterImportDialog importDialog = new LayersSettingMasterImportDialog();

            Cursor cur = this.dlg.Cursor;
            String waitCursorKey = "WaitCursor";
            // The wait cursor covers only the master dialog's Initialize, and the previous cursor
            // is restored on both the failure and success paths.
            this.dlg.Cursor = Application.Cursors[waitCursorKey];
            if (!importDialog.Initialize())
            {
                this.dlg.Cursor = cur;
                GC.KeepAlive(this);
                return;
            }
            this.dlg.Cursor = cur;

            if (ModalDialog.Show(importDialog) != DialogResult.OK) {
                GC.KeepAlive(this);
            } else {
                bool deleteNoEntityLayer = importDialog.DeleteNoEnityLayer;

                // All seven property flags are passed as true, so the master import offers no
                // per-property choice.
                this.Import(importDialog.LayerInfos, importDialog.LayerGroups, importDialog.PurposeInfos, importDialog.PartsSubSetInfos, importDialog.CustomPatterns, importDialog.OverWrite, true, true, true, true, true, true, true, deleteNoEntityLayer);
                this.SetDialog();
            }
        }

        /// <summary>
        /// Fills the master export dialog with the document's parts subsets, purposes, layers,
        /// groups and custom patterns, and shows it only if it initializes.
        /// </summary>
        public void ExportMaster(UInt32Collection layerIDs)
        {
            this.UpdateFromDialog();

            LayersSettingMasterExportDialog dialog = new LayersSettingMasterExportDialog();
            dialog.PartsSubSets = FindEntities(typeof(PartsSubSet));
            dialog.Purposes = FindEntities(typeof(Purpose));
            dialog.Layers = FindEntities(typeof(ValleLia.Entities.Drawing.Layer));
            dialog.SelectedLayerIDs = layerIDs;
            dialog.LayerGroups = dlg.LayerGroups;
            dialog.CustomPatterns = Patterns.CustomPatterns;
            if (!dialog.Initialize())
            {
                GC.KeepAlive(this);
                return;
            }
            // The dialog result is ignored here; nothing in the command acts on it.
            ModalDialog.Show(dialog, this.dlg);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the external ID of the first selected external Entity, but only when no document
        /// entity is selected; otherwise returns 0.
        /// </summary>
        private uint GetStartUpExternalID()
        {
            if (this.selectEntity.Count == 0 && this.selectEntity.ExternalCount > 0)
            {
                foreach (SelectedEntity item in this.selectEntity.ExternalItems)
                {
                    object entity = item.Entity;
                    if (!(entity as Entity == null))
                    {
                        return ((Entity)entity).ExternalID;
                    }
                }
            }
            GC.KeepAlive(this);
            return 0u;
        }

        /// <summary>
        /// Builds the layer keys to preselect in the dialog, each formed as the layer's Filename, a
        /// backslash and its Name, or returns null when nothing is selected.
        /// </summary>
        private StringCollection GetStartUpNames()
        {
            if (selectEntity.Count == 0 && selectEntity.ExternalCount == 0)
            {
                GC.KeepAlive(this);
                return null;
            }
            StringCollection collection = new StringCollection();

            string layerKey;
            // Selected document entities take precedence; external items are used only when no
            // document entity is selected.
            if (this.selectEntity.Count > 0)
            {
                foreach (SelectedEntity item in this.selectEntity.Items)
                {
                    Entity entity = item.Entity as Entity;
                    if (entity != null)
                    {
                        ValleLia.Drawing.Layer layer = base.Layers.FindLayer(entity.LayerID);
                        if (layer != null)
                        {
                            string name = layer.Name;
                            layerKey = layer.Filename + "\\" + name;
                            if (!collection.Contains(layerKey))
                            {
                                collection.Add(layerKey);
                            }
                        }
                    }
                }
            }
            else
            {
                uint externalId = 0u;
                foreach (SelectedEntity item in this.selectEntity.ExternalItems)
                {
                    object entity2 = item.Entity;
                    if (entity2 as Entity != null)
                    {
                        // Only items from the first external ID met are used, e.g. items from
                        // external IDs 5, 5 and 7 add layers only for the two with ID 5.
                        if (externalId != 0)
                        {
                            if (externalId != ((Entity)entity2).ExternalID)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            externalId = ((Entity)entity2).ExternalID;
                        }
                        // Each external layer is looked up in the entity's own database, not in
                        // the document's layers.
                        ValleLia.Drawing.Layer layer = ((Entity)entity2).Database.Layers.FindLayer(((Entity)entity2).LayerID);
                        if (layer != null)
                        {
                            string name2 = layer.Name;
                            layerKey = layer.Filename + "\\" + name2;
                            if (!collection.Contains(layerKey))
                            {
                                collection.Add(layerKey);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return collection;
        }

        /// <summary>
        /// Fills the caller's list with a database's purposes in display order and maps purposes
        /// and parts subsets by ID; the collections are only added to, never cleared.
        /// </summary>
        public static void GetExternalItemData(Database database, List<Purpose> purposes, Dictionary<uint, Purpose> purposesDic, Dictionary<uint, PartsSubSet> partsSubSetDic)
        {
            List<string> list = new List<string>();
            foreach (PurposeCategory purposeList in Application.PurposeList)
            {
                foreach (PurposeItem item2 in purposeList)
                {
                    list.Add(item2.Name);
                }
            }
            // Ordering has three passes: names in the saved purpose order, then purpose types in
            // the application's purpose list order, then whatever is left in the order found.
            PurposeOrder purposeOrder = new PurposeOrder(Application.PurposeList);
            purposeOrder.Load(database.DocumentSettings);
            List<Purpose> remainingPurposes = new List<Purpose>();
            foreach (Purpose value2 in database.FindEntities(typeof(Purpose)).Values)
            {
                purposesDic[value2.ID] = value2;
                remainingPurposes.Add(value2);
            }
            int i;
            for (i = 0; i < purposeOrder.Count; i++)
            {
                for (int j = 0; j < remainingPurposes.Count; j++)
                {
                    // Every remaining purpose with the matching name is taken, and j-- after
                    // RemoveAt keeps the loop from skipping the element shifted into slot j.
                    if (remainingPurposes[j].Name == purposeOrder[i])
                    {
                        purposes.Add(remainingPurposes[j]);
                        remainingPurposes.RemoveAt(j--);
                    }
                }
            }
            // E.g. with saved order ["B", "A"], purpose list names ["Y"], and purposes A, B, C of
            // type Y and D of type Z, the result is B, A, C, D.
            if (remainingPurposes.Count != 0)
            {
                foreach (string item in list)
                {
                    for (int k = 0; k < remainingPurposes.Count; k++)
                    {
                        if (remainingPurposes[k].PurposeType == item)
                        {
                            purposes.Add(remainingPurposes[k]);
                            remainingPurposes.RemoveAt(k--);
                        }
                    }
                }
            }
            for (int l = 0; l < remainingPurposes.Count; l++)
            {
                purposes.Add(remainingPurposes[l]);
            }
            foreach (PartsSubSet value in database.FindEntities(typeof(PartsSubSet)).Values)
            {
                partsSubSetDic[value.ID] = value;
            }
        }

        /// <summary>
        /// Merges layer entities into the document by matching Name and Filename, and records each
        /// source layer ID against the document layer ID in replacedInfo.
        /// </summary>
        private void CreateLayerEntity(DbEntities layers, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo, bool overWrite, bool color, bool width, bool pattern, bool cgColor, bool purpose, bool subset, bool group)
        {
            foreach (DbEntity eItem in layers.Values)
            {
                ValleLia.Entities.Drawing.Layer layer = eItem as ValleLia.Entities.Drawing.Layer;
                if (layer != null)
                {
                    DbEntity entity = base.FindLayerEntity(layer.Name, layer.Filename);
                    if (entity == null)
                    {
                        // A layer with no match is created from the source and has its entity IDs
                        // and custom pattern numbers rewritten through the replacement maps.
                        entity = base.CreateEntity(eItem);
                        entity.ReplacedEntityID(replacedInfo);
                        entity.ReplacedPatternNo(replacedCustomPatternNo);
                    }
                    else if (overWrite)
                    {
                        ValleLia.Entities.Drawing.Layer layer2 = entity as ValleLia.Entities.Drawing.Layer;
                        if (layer2 != null)
                        {
                            if (color)
                            {
                                layer2.PenColor = layer.PenColor;
                            }
                            if (width)
                            {
                                layer2.PenWidth = layer.PenWidth;
                                layer2.SinglePenWidth = layer.SinglePenWidth;
                            }
                            if (pattern)
                            {
                                layer2.PenPattern = layer.PenPattern;
                                layer2.SinglePenPattern = layer.SinglePenPattern;
                            }
                            if (cgColor)
                            {
                                layer2.CGColor = layer.CGColor;
                            }
                            if (purpose)
                            {
                                uint value;
                                // Purpose and subset IDs are translated through replacedInfo, so
                                // those entities must already be recorded there; an ID with no
                                // mapping becomes 0.
                                if (replacedInfo.Dictionary.TryGetValue(layer.PurposeID, out value))
                                {
                                    layer2.PurposeID = value;
                                }
                                else
                                {
                                    layer2.PurposeID = 0;
                                }
                            }
                            if (subset)
                            {
                                uint value2;
                                if (replacedInfo.Dictionary.TryGetValue(layer.PartsSubSetID, out value2))
                                {
                                    layer2.PartsSubSetID = value2;
                                }
                                else
                                {
                                    layer2.PartsSubSetID = 0;
                                }
                            }
                            if (group)
                            {
                                layer2.GroupName = layer.GroupName;
                            }
                        }
                    }
                    // Matched layers are recorded even when not overwritten, so later references
                    // to the source layer resolve to the existing document layer.
                    if (entity != null)
                    {
                        replacedInfo.SetNewID(eItem.ID, entity.ID);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Refills every part of the dialog from the document and each external reference database;
        /// Import and ImportMaster call it again so the dialog shows imported layers.
        /// </summary>
        private void SetDialog()
        {
            // Called before any data is set on the dialog.
            this.dlg.InitializeMember();

            ValleLia.Drawing.Layout layout = base.CurrentLayout;
            this.dlg.Colors = base.Colors;
            this.dlg.Widths = base.Widths;
            this.dlg.Patterns = base.Patterns;
            this.dlg.Command = this;
            this.dlg.Layout = layout;
            // Starts with every floor name and removes each name used as an enabled base floor by
            // an entity in the document or in any external database; what remains is passed to
            // SetFloors as the unused floors.
            List<string> list = new List<string>();
            list.AddRange(base.FloorHeightSetting.GetNamesArray());
            foreach (DbEntity value in base.FindEntities().Values)
            {
                // The scan stops once every floor name has been found in use.
                if (list.Count == 0)
                {
                    break;
                }
                if (value.EnabledBaseFloor && !string.IsNullOrEmpty(value.BaseFloor) && list.Contains(value.BaseFloor))
                {
                    list.Remove(value.BaseFloor);
                }
            }
            // The dialog gets the purposes twice: as a sorted list here and as an ID map below.
            dlg.Purposes = this.GetSortedPurposes();

            dlg.StartUpExternalID = this.GetStartUpExternalID();

            dlg.StartUpNames = this.GetStartUpNames();

            Dictionary<uint, Purpose> dictionary = new Dictionary<uint, Purpose>();
            foreach (Purpose value2 in FindEntities(typeof(Purpose)).Values)
            {
                dictionary[value2.ID] = value2;
            }
            this.dlg.PurposesDic = dictionary;

            Dictionary<uint, PartsSubSet> dictionary2 = new Dictionary<uint, PartsSubSet>();
            foreach (PartsSubSet value3 in FindEntities(typeof(PartsSubSet)).Values)
            {
                dictionary2[value3.ID] = value3;
            }
            this.dlg.PartsSubSetDic = dictionary2;

            PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(base.DocumentSettings);
            this.dlg.PartsSubSetOrder = partsSubSetOrder;

            LayerGroups layerGroups = new LayerGroups();
            layerGroups.Load(base.DocumentSettings);
            this.dlg.LayerGroups = layerGroups;

            // Each configured external group is added, followed by an empty-named group with ID 0.
            for (int m = 0; m < base.ExternalReferenceSetting.GroupCount; m++)
            {
                ExternalReferenceSetting.GroupItem group = base.ExternalReferenceSetting.get_Group(m);
                this.dlg.AddExternalGroup(group.ID, group.Name);
            }
            this.dlg.AddExternalGroup(0, "");

            foreach (ExternalReferenceDatabases.Item externalReferenceDatabase in base.ExternalReferenceDatabases)
            {
                LayerGroups layerGroups2 = new LayerGroups();
                layerGroups2.Load(externalReferenceDatabase.Database.DocumentSettings);
                List<Purpose> externalPurposes = new List<Purpose>();
                Dictionary<uint, Purpose> dictionary3 = new Dictionary<uint, Purpose>();
                Dictionary<uint, PartsSubSet> dictionary4 = new Dictionary<uint, PartsSubSet>();
                PartsSubSetOrder order = new PartsSubSetOrder();
                order.Load(externalReferenceDatabase.Database.DocumentSettings);
                GetExternalItemData(externalReferenceDatabase.Database, externalPurposes, dictionary3, dictionary4);
                // The counts come from the external database itself, the same way the document's
                // own counts are gathered further down.
                UInt32Counter modelEntityCountEveryLayer = GetModelEntityCountEveryLayer(externalReferenceDatabase.Database);
                ValleLia.Drawing.Mask layerMask = null;
                ExternalReferenceSetting.Item settingItem = externalReferenceDatabase.SettingItem;
                uint referenceViewportID = settingItem.ReferenceViewportID;
                // A mask is built only when the reference uses a viewport and is set to follow its
                // layers; otherwise layerMask stays null for this item.
                if (referenceViewportID != 0)
                {
                    if (settingItem.ReferenceViewportReferLayer)
                    {
                        ValleLia.Drawing.Viewport viewport = externalReferenceDatabase.Database.Viewports[referenceViewportID];
                        if (viewport != null)
                        {
                            // The database mask is cloned so the OR with the viewport's and its
                            // layout's masks does not change the external database's own mask.
                            layerMask = externalReferenceDatabase.Database.LayerMask.Clone();
                            layerMask.Or(viewport.LayerMask);
                            ValleLia.Drawing.Layout layout2 = viewport.Layout;
                            if (layout2 != null)
                            {
                                layerMask.Or(layout2.LayerMask);
                            }
                        }
                    }
                }
                dlg.AddExternalItem(settingItem.ID, settingItem.Name, settingItem.GroupName, externalReferenceDatabase.Database.Layers, layerGroups2, externalReferenceDatabase.Database.Patterns, modelEntityCountEveryLayer, externalPurposes, dictionary3, dictionary4, order, layerMask);

                // External entities share the same floor name list, so a floor used only in an
                // external reference is not reported as unused.
                foreach (DbEntity value in externalReferenceDatabase.Database.FindEntities().Values)
                {
                    if (list.Count == 0)
                    {
                        break;
                    }
                    if (value.EnabledBaseFloor && !string.IsNullOrEmpty(value.BaseFloor) && list.Contains(value.BaseFloor))
                    {
                        list.Remove(value.BaseFloor);
                    }
                }
            }
            dlg.SetFloors(base.FloorHeightSetting.GetNamesArray(), list);

            UInt32Counter entityCountEveryLayer = base.GetEntityCountEveryLayer();

            this.dlg.SetLayer(base.Layers, entityCountEveryLayer);

            dlg.SetAllMask(base.LayerMask, base.ExternalLayerMask, base.ExternalGroupMask);
            // Layouts are added in LayoutOrder, and IDs that no longer resolve to a layout are
            // skipped.
            for (int j = 0; j < base.LayoutOrder.Length; j++)
            {
                uint id = base.LayoutOrder[j];
                ValleLia.Drawing.Layout layout3 = base.Layouts[id];
                if (layout3 != null)
                {
                    dlg.AddLayout(layout3);
                }
            }
            uint id2 = this.id;
            if (id2 != 0)
            {
                // When the command was started with an ID, that mask is made active and the tree
                // state is not saved or loaded for this session.
                dlg.SetActiveMask(id2);
                dlg.NotSaveLoadTreeState = true;
            }
            // Initializing is true only while UpdateTab runs and is reset right after.
            dlg.Initializing = true;
            dlg.UpdateTab();
            dlg.Initializing = false;
        }

        /// <summary>
        /// Applies the dialog's pending edits to the database in a fixed order: layer replacement,
        /// deletion, purpose refresh, container adjustment, then group cleanup.
        /// </summary>
        private void UpdateFromDialog()
        {
            ((Control)Application.MainForm).Update();
            // The dialog's entity updates run before the ReplaceIDs, DeleteIDs and
            // UpdatePurposeIDs lists are read below.
            this.dlg.UpdateEntities();

            UInt32Dictionary replaceIDs = this.dlg.ReplaceIDs;
            if (replaceIDs != null && replaceIDs.Count >= 1)
            {
                foreach (DbEntity value in FindEntities().Values)
                {
                    Entity entity = value as Entity;
                    if (entity == null)
                    {
                        continue;
                    }
                    uint value2;
                    // An entity on a replaced layer moves to the mapped layer and takes that
                    // layer's PurposeID as its Purpose parameter; if the mapped ID is not a Layer,
                    // the entity keeps its layer.
                    if (replaceIDs.TryGetValue(entity.LayerID, out value2))
                    {
                        ValleLia.Entities.Drawing.Layer layer = FindEntity(value2) as ValleLia.Entities.Drawing.Layer;
                        if (layer != null)
                        {
                            entity.LayerID = value2;
                            string parameterName2 = "Purpose";
                            entity.SetParameter(parameterName2, layer.PurposeID.ToString());
                        }
                    }
                }
            }
            // Entities are reassigned before deletion, so entities moved off a deleted layer are
            // no longer matched by FindEntitiesCallback and survive.
            deleteIDs = dlg.DeleteIDs;
            DbEntities obj = FindEntities(new FindEntitiesCallback(FindEntitiesCallback));
            DeleteEntities(obj);

            // Entities on the deleted layers are removed first, then each ID in the list is looked
            // up and deleted itself; IDs that no longer resolve are skipped.
            foreach (uint deleteID in deleteIDs)
            {
                DbEntity dbEntity = FindEntity(deleteID);
                if (dbEntity != null)
                {
                    dbEntity.Delete();
                }
            }
            updatePurposeIDs = dlg.UpdatePurposeIDs;
            // Every entity on a layer with a changed purpose is selected, but only FacilityEntity
            // objects get their Purpose parameter reset here.
            DbEntities dbEntities = FindEntities(new FindEntitiesCallback(FindEntitiesCallback2));
            foreach (DbEntity value3 in dbEntities.Values)
            {
                FacilityEntity facilityEntity = value3 as FacilityEntity;
                if (facilityEntity != null)
                {
                    ValleLia.Entities.Drawing.Layer layer2 = FindEntity(facilityEntity.LayerID) as ValleLia.Entities.Drawing.Layer;
                    if (layer2 != null)
                    {
                        uint purposeID2 = layer2.PurposeID;
                        string parameterName3 = "Purpose";
                        facilityEntity.SetParameter(parameterName3, purposeID2.ToString());
                    }
                }
            }
            // Containers are grouped from all entities on the changed layers, not only the
            // facility entities, and each container found is adjusted with its own group.
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(dbEntities);
            foreach (uint key in containerEntities.Keys)
            {
                Container container = FindEntity(key) as Container;
                if (container != null)
                {
                    container.AdjustmentPurposeChangeContainer(containerEntities[key]);
                }
            }
            base.CleanGroupEntity();
        }
    }
}
