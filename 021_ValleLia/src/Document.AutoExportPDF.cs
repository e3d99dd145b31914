/*
 * Builds the PDF auto-export for the open drawing, plus helpers that rebuild check-mode floor
 * colours, collect custom-property names and keys across this database and its external
 * references, select entities for the entity tree, and order layers by group. AutoExportPDF reads
 * PdfAutoExportSetting, picks a local folder and base name, and filters layouts by visibility,
 * print mark and paper size. It joins every export option into one '|'-separated command string
 * and runs the "Cmd.Drawing.ExportPDF" batch command once per layout or once for all of them. It
 * talks to that command through Application.TemporaryParameters: a running flag and progress
 * counters go in, and generated file names come back out. When a cloud service is given and the
 * automatic folder is on, it then uploads each produced file to the cloud folder of the source
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Text;
using System.Text.Json;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Data.OleDb;

using ValleLia;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Commands.Facility;
using ValleLia.Commands.Fabricate;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web.CloudStorage;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
    {
        /// <summary>
        /// When service is non-empty, path is treated as a location in that cloud service: the PDF
        /// is written locally first and uploaded at the end. The settings are reloaded from
        /// Application.Settings on every call, so the latest saved options apply.
        /// </summary>
        private void AutoExportPDF(String path, String service)
        {
            bool isMulti;
            string directory;
            string fileName;
            int i;

            PdfAutoExportSetting setting = new PdfAutoExportSetting();
            setting.Load(Application.Settings);

            if (!setting.Enabled)
            {
                // Every exit path calls GC.KeepAlive(this), which keeps the document reachable
                // until that point; the same pattern repeats in each method below.
                GC.KeepAlive(this);
                return;
            }

            // With the automatic folder on, the PDF goes next to the drawing. For a cloud path
            // that local folder does not exist, so the temporary directory is used and the
            // drawing's folder is kept only as the upload target.
            if (setting.AutoFolder)
            {
                if (String.IsNullOrEmpty(service))
                {
                    directory = System.IO.Path.GetDirectoryName(path);
                    fileName = System.IO.Path.GetFileNameWithoutExtension(path);
                }
                else
                {
                    directory = Application.Directories.Temporary;
                    fileName = System.IO.Path.GetFileNameWithoutExtension(path);
                }
            }
            else
            {
                // A configured folder is used as is. An empty setting falls back to the
                // RebroDocuments directory, and a missing folder is created here; if creation
                // throws, an error is shown and nothing is exported.
                directory = setting.FolderPath;
                fileName = System.IO.Path.GetFileNameWithoutExtension(path);

                if (String.IsNullOrEmpty(directory))
                {
                    directory = Application.Directories.RebroDocuments;
                }

                if (!System.IO.Directory.Exists(directory))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }
                    catch (Exception)
                    {
                        Application.MessageBox.ShowError("PDFファイルの自動保存フォルダが作成できません。");
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            isMulti = setting.MultiFile;

            float width = 0;
            float height = 0;

            // The size filter text is parsed into floats, taking width first and height second. If
            // it yields fewer than two numbers, width and height stay 0 while the filter is still
            // enabled, so only layouts whose size is near 0 x 0 pass the check below.
            if (setting.SizeFilterEnabled &&
                !String.IsNullOrEmpty(setting.SizeFilter))
            {
                var size = StringConvert.ToSingleArray(setting.SizeFilter);
                if (size != null && size.Length >= 2)
                {
                    width = size[0];
                    height = size[1];
                }
            }

            List<ValleLia.Drawing.Layout> targets = new List<ValleLia.Drawing.Layout>();
            // Layouts are visited in LayoutOrder, so the PDF pages and per-layout files follow tab
            // order. IDs with no layout and hidden tabs are skipped.
            uint[] ids = Database.LayoutOrder;

            for (i = 0; i < ids.Length; i++)
            {
                ValleLia.Drawing.Layout l = Database.Layouts[ids[i]];

                if (l == null || l.TabHide)
                {
                    continue;
                }

                // Print marks 0 to 3 map to the Mark1 to Mark4 switches, and a cleared switch
                // drops the layout. Any other mark value falls through to the default case and is
                // kept.
                switch (l.PrintMark)
                {
                    case 0:
                        if (!setting.Mark1)
                        {
                            continue;
                        }
                        break;
                    case 1:
                        if (!setting.Mark2)
                        {
                            continue;
                        }
                        break;

                    case 2:
                        if (!setting.Mark3)
                        {
                            continue;
                        }
                        break;

                    case 3:
                        if (!setting.Mark4)
                        {
                            continue;
                        }
                        break;
                    default:
                        break;
                }

                // With the filter on, both dimensions must be near the parsed values by
                // Calc.IsNearValue. Width and height are compared separately, so a rotated sheet
                // (for example 297 x 210 against a filter of 210,297) does not match.
                if (!setting.SizeFilterEnabled ||
                    (Calc.IsNearValue(l.Size.Height, height) &&
                    Calc.IsNearValue(l.Size.Width, width)))
                {
                    targets.Add(l);
                }
            }

            // If nothing qualifies, the method returns before any temporary parameters are
            // touched, and nothing is written or uploaded.
            if (targets.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            String filenameOption = "";
            if (setting.UseFilenameFormat &&
                !String.IsNullOrEmpty(setting.FilenameFormatName))
            {
                // The whole option list is joined with '|' below, so any '|' in the format name is
                // turned into a newline. Otherwise it would split the format name into extra
                // option fields.
                filenameOption = "FFmtName:" + setting.FilenameFormatName.Replace("|", "\n");
            }

            // The batch command reads these twenty values by position, so their order must not
            // change. The first field carries three comma-separated values. A null password is
            // joined as an empty field, and booleans become "True" or "False".
            object[] optionParameters = new object[] {
                        setting.ColorType + ",false,false",
                        setting.Paint ,
                        setting.NotUseNonSearchLayerColor ,
                        setting.NotUseExternalColor ,
                        setting.DivideLevel ,
                        setting.ShapeLevel ,
                        setting.ImageLevel ,
                        setting.MicroShape ,
                        setting.EmbedFont ,
                        (setting.UsePassword) ? setting.Password : null ,
                        setting.Permission ,
                        setting.IsDrawFlowDirection ,
                        setting.ScalePen ,
                        setting.PaperSize.Width ,
                        setting.PaperSize.Height ,
                        setting.MultiFile , //MultiFile
                        setting.DailyFileName , //DailyFileName
                        filenameOption , // FilenameFormat
                        true , // ApiMode
                        setting.IsPrintFloating  // UseFloatingObject
                    };
            String option = String.Join("|", optionParameters);

            // The clock is read once, so every daily file name from one run carries the same
            // yyyyMMdd date, even if the export runs past midnight.
            DateTime now = DateTime.Now;

            List<string> newFilenames = new List<string>();
            // The Running flag marks the export as automatic for as long as it runs. Clearing
            // every NewFilename.* key first stops names left over from an earlier run from being
            // read back as this run's output.
            Application.TemporaryParameters.set_Boolean("ExportPDF.AutoExport.Running", true);
            Application.TemporaryParameters.RemoveStartsWith("ExportPDF.AutoExport.NewFilename.");

            // In multi-file mode, each target layout is exported by its own batch command call,
            // and ProgressCount counts up from 1 to the number of targets.
            if (isMulti)
            {
                Application.TemporaryParameters.set_Int32("ExportPDF.ProgressCountMax", targets.Count);
                for (i = 0; i < targets.Count; i++)
                {
                    ValleLia.Drawing.Layout l = targets[i];

                    string fileName2 = "";
                    // When a filename format is used, every layout is given the same base path,
                    // fileName + ".pdf". The names actually written are read back from the
                    // NewFilename.* parameters after the call.
                    if (setting.UseFilenameFormat)
                    {
                        fileName2 = System.IO.Path.Combine(directory, fileName) + ".pdf";
                    }
                    else if (setting.DailyFileName)
                    {
                        // A daily name adds the tab group, the layout name and the date inside
                        // full-width parentheses; for base "Plan", group "G" and layout "L1" it
                        // reads "Plan（G - L1 - yyyyMMdd）" before ConvertFileName and ".pdf" are
                        // applied.
                        fileName2 = StringConvert.ConvertFileName(
                            String.Format("{0}（{1} - {2} - {3:yyyyMMdd}）",
                            fileName,
                            l.TabGroup,
                            l.Name,
                            now
                            )
                            );
                        fileName2 = System.IO.Path.Combine(directory, fileName2 + ".pdf");
                    }
                    else
                    {
                        fileName2 = StringConvert.ConvertFileName(
                            String.Format("{0}（{1} - {2}）",
                            fileName,
                            l.TabGroup,
                            l.Name
                            )
                            );
                        fileName2 = System.IO.Path.Combine(directory, fileName2 + ".pdf");
                    }

                    Application.TemporaryParameters.set_Int32("ExportPDF.ProgressCount", i + 1);
                    // The command line is "Cmd.Drawing.ExportPDF|file|layoutID|options". A
                    // non-zero result stops the loop, so layouts after a failed one are not
                    // exported, but names already collected are still uploaded.
                    if (OnBatchCommand("Cmd.Drawing.ExportPDF|" + fileName2 + "|" + l.ID + "|" + option) != 0)
                    {
                        break;
                    }

                    // With a filename format, the command reports its output through
                    // NewFilename.Count and NewFilename.0 to NewFilename.(Count-1). Empty entries
                    // are skipped; otherwise the computed path is recorded directly.
                    if (setting.UseFilenameFormat)
                    {
                        int filenameCount;
                        filenameCount = Application.TemporaryParameters.GetInt32("ExportPDF.AutoExport.NewFilename.Count", 0);
                        for (int j = 0; j < filenameCount; j++)
                        {
                            String newFilename = Application.TemporaryParameters.GetString("ExportPDF.AutoExport.NewFilename." + j, "");
                            if (!String.IsNullOrEmpty(newFilename))
                            {
                                newFilenames.Add(newFilename);
                            }
                        }
                    }
                    else
                    {
                        newFilenames.Add(fileName2);
                    }
                }
            }
            else
            {
                // In single-file mode all target layout IDs go to one call as a comma list (for
                // example "3,7,12"), so there is one file and the progress maximum is 1.
                Application.TemporaryParameters.set_Int32("ExportPDF.ProgressCountMax", 1);

                var ids2 = new List<uint>(targets.Count);
                foreach (var l in targets)
                {
                    ids2.Add(l.ID);
                }

                String idsString = String.Join(",", ids2);

                String fileName2;
                if (setting.UseFilenameFormat)
                {
                    fileName2 = System.IO.Path.Combine(directory, fileName) + ".pdf";
                }
                else if (setting.DailyFileName)
                {
                    fileName2 = StringConvert.ConvertFileName(
                        String.Format("{0}（{1:yyyyMMdd}）",
                        fileName,
                        now
                        )
                        );
                    fileName2 = System.IO.Path.Combine(directory, fileName2 + ".pdf");
                }
                else
                {
                    fileName2 = StringConvert.ConvertFileName(
                        String.Format("{0}",
                        fileName
                        )
                        );
                    fileName2 = System.IO.Path.Combine(directory, fileName2 + ".pdf");
                }

                Application.TemporaryParameters.set_Int32("ExportPDF.ProgressCount", 1);

                // Unlike the multi-file loop, the return value here is not checked. The names
                // recorded below are therefore collected whatever the command returned.
                OnBatchCommand("Cmd.Drawing.ExportPDF|" + fileName2 + "|" + idsString + "|" + option);

                if (setting.UseFilenameFormat)
                {
                    int filenameCount;
                    filenameCount = Application.TemporaryParameters.GetInt32("ExportPDF.AutoExport.NewFilename.Count", 0);
                    for (int j = 0; j < filenameCount; j++)
                    {
                        String newFilename = Application.TemporaryParameters.GetString("ExportPDF.AutoExport.NewFilename." + j, "");
                        if (!String.IsNullOrEmpty(newFilename))
                        {
                            newFilenames.Add(newFilename);
                        }
                    }
                }
                else
                {
                    newFilenames.Add(fileName2);
                }
            }

            // The progress counters are reset to 0 and the Running flag is removed once all
            // exports are done, including after an early break in multi-file mode.
            Application.TemporaryParameters.set_Int32("ExportPDF.ProgressCount", 0);
            Application.TemporaryParameters.set_Int32("ExportPDF.ProgressCountMax", 0);


            Application.TemporaryParameters.Remove("ExportPDF.AutoExport.Running");

            // Uploading happens only when both a service and the automatic folder are set, which
            // is exactly the case where the files were written to the temporary directory.
            if (!String.IsNullOrEmpty(service) &&
                setting.AutoFolder)
            {
                // ----- クラウド上のフォルダの定義 -----
                String remoteDirectory = System.IO.Path.GetDirectoryName(path);

                // fileName already has no extension, and GetFileNameWithoutExtension strips only
                // the last dot-separated part of it. Replace then swaps that head for the base
                // name of path in each local file name.
                String remoteFilenameHead = System.IO.Path.GetFileNameWithoutExtension(fileName);
                String remoteFilenameSuffix = System.IO.Path.GetFileNameWithoutExtension(path);

                foreach (String newFilename in newFilenames)
                {
                    String remoteFilename;
                    if (setting.UseFilenameFormat)
                    {
                        // Files named by a format keep their local name unchanged in the cloud.
                        remoteFilename = System.IO.Path.GetFileName(newFilename);
                    }
                    else
                    {
                        remoteFilename = System.IO.Path.GetFileName(newFilename).Replace(remoteFilenameHead, remoteFilenameSuffix);
                    }

                    // Each file goes into the cloud folder of the original path; the third
                    // argument is passed as false on every upload.
                    this.CloudStorageFileManager.UploadFile(
                           service,
                           System.IO.Path.Combine(remoteDirectory, remoteFilename),
                           false,
                           newFilename
                           );
                }
            }

            GC.KeepAlive(this);
        }

        //====================================================
        // チェックモードフロア設定の再読み込み
        //====================================================
        private bool ReloadCheckModeFloorSetting(ref CheckModeSetting checkModeSetting)
        {
            // Returns true when a floor entry had to be created or a colour filled in, so the
            // caller can tell whether the setting changed.
            bool changed = false;

            ValueList colorValueList = Application.ValueLists["ZoneColors"];
            CheckFloorColorSettings newSettings = new CheckFloorColorSettings();

            // Floors are walked from the highest index down to 0, so the new collection lists
            // floors in reverse index order. Only names of current floors are carried over;
            // settings for other floor names are dropped when the collection is replaced.
            for (int i = FloorHeightSetting.FloorCount - 1; i >= 0; i--)
            {
                if (checkModeSetting.CheckFloorColorSettings.Contains(FloorHeightSetting.get_FloorName(i)))
                {
                    // Existing entries are cloned, so the new collection does not share objects
                    // with the one it replaces.
                    newSettings.Add(checkModeSetting.CheckFloorColorSettings[FloorHeightSetting.get_FloorName(i)].Clone());
                }
                else
                {
                    newSettings.Add(new CheckFloorColorSetting() { FloorName = FloorHeightSetting.get_FloorName(i) });
                    changed = true;
                }
            }

            foreach (CheckFloorColorSetting setting in newSettings)
            {
                // Only entries whose colour is still Color.Empty, whether new or loaded that way,
                // get a default from the ZoneColors value list through the collection's
                // GetDefaultColor.
                if (setting.Color == Color.Empty)
                {
                    var color = newSettings.GetDefaultColor(colorValueList);
                    setting.Color = color;
                    changed = true;
                }
            }

            checkModeSetting.CheckFloorColorSettings = newSettings;

            GC.KeepAlive(this);
            return changed;
        }

        /// <summary>
        /// The index wraps with a modulo, so colours repeat once no passes the list length; with 8
        /// colours, no = 10 uses entry 2. Each entry's name is parsed as a hexadecimal integer and
        /// passed to Color.FromArgb. A null or empty list returns Color.Empty.
        /// </summary>
        private Color GetDefaultColor(ValueList colorList, int no)
        {
            if (colorList == null || colorList.Count == 0)
            {
                GC.KeepAlive(this);
                return Color.Empty;
            }
            int i = no % colorList.Count;
            Color color = Color.FromArgb(Int32.Parse(colorList.get_NameOfIndex(i), System.Globalization.NumberStyles.AllowHexSpecifier));

            GC.KeepAlive(this);
            return color;
        }

        private Dictionary<String, StringCollection> GetCustomPropertyUsedNamesByCategory()
        {
            // Maps each custom-property category key to the property names in use for it, starting
            // with this database.
            Dictionary<string, StringCollection> usedNamesByCategorry = new Dictionary<string, StringCollection>();

            foreach (String key in database.CustomPropertySettings.Keys)
            {
                usedNamesByCategorry.Add(key, database.CustomPropertySettings.GetUsedPropertyNamesForCategory(key));
            }

            // Only a host database, not one that is itself external, merges its external
            // references. A reference without custom property settings or without a check-mode
            // setting is skipped.
            if (!database.IsExternal &&
                database.ExternalReferenceDatabases != null &&
                database.ExternalReferenceDatabases.Count > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (item.Database.CustomPropertySettings == null ||
                        item.Database.CheckModeSetting == null)
                    {
                        continue;
                    }

                    foreach (String key in item.Database.CustomPropertySettings.Keys)
                    {
                        // Names from external databases are appended to an existing category's
                        // collection without checking for duplicates, so the same name can appear
                        // more than once.
                        if (usedNamesByCategorry.ContainsKey(key))
                        {
                            usedNamesByCategorry[key].AddRange(item.Database.CustomPropertySettings.GetUsedPropertyNamesForCategory(key));
                        }
                        else
                        {
                            usedNamesByCategorry.Add(key, item.Database.CustomPropertySettings.GetUsedPropertyNamesForCategory(key));
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return usedNamesByCategorry;
        }

        private StringCollection GetCustomPropertyUsedParameterList()
        {
            // Collects the UniqueKey of each custom property that has a property name, from this
            // database first and then from its external references.
            StringCollection usedParameterList = new StringCollection();

            foreach (CustomPropertySetting setting in database.CustomPropertySettings)
            {
                if (String.IsNullOrEmpty(setting.PropertyName))
                {
                    continue;
                }
                usedParameterList.Add(setting.UniqueKey);
            }

            if (!database.IsExternal &&
                database.ExternalReferenceDatabases != null &&
                database.ExternalReferenceDatabases.Count > 0)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    if (item.Database.CustomPropertySettings == null ||
                        item.Database.CheckModeSetting == null)
                    {
                        continue;
                    }

                    foreach (CustomPropertySetting setting in item.Database.CustomPropertySettings)
                    {
                        if (String.IsNullOrEmpty(setting.PropertyName))
                        {
                            continue;
                        }

                        // Unlike the per-category name map above, keys from external databases are
                        // de-duplicated, so each UniqueKey appears once.
                        if (usedParameterList.Contains(setting.UniqueKey))
                        {
                            continue;
                        }

                        usedParameterList.Add(setting.UniqueKey);
                    }
                }
            }

            GC.KeepAlive(this);
            return usedParameterList;
        }

        private void PreprocessingForEntityTreeParallel(UInt32Collection externalIDs)
        {
            // ID 0 selects this document's own database; any other ID is matched against each
            // external reference's SettingItem.ID. Only the selected databases load their cached
            // light distribution data, presumably before entity-tree work runs in parallel.
            if (externalIDs.Contains(0))
            {
                database.LoadCacheLightDistributionDatas();
            }

            foreach (ExternalReferenceDatabases.Item dbitem in database.ExternalReferenceDatabases)
            {
                if (!externalIDs.Contains(dbitem.SettingItem.ID))
                {
                    continue;
                }
                dbitem.Database.LoadCacheLightDistributionDatas();
            }

            GC.KeepAlive(this);
        }

        private DbEntities GetEntityTreeTargetEntities(IEnumerable<DbEntity> entities, EntityTreeSetting entityTreeSetting)
        {
            DbEntities retval = new DbEntities();
            // The list of entity types not covered by the entity tree is fetched once, outside the
            // loop, and passed to each IsEntityTreeTargetEntity check.
            StringCollection notCoveredIDs = Application.EntityInfos.GetIDsOfNotCoveredEntityTreeKey();

            foreach (var item in entities)
            {
                if (IsEntityTreeTargetEntity(item, entityTreeSetting, notCoveredIDs))
                {
                    retval.Add(item);
                }
            }

            GC.KeepAlive(this);
            return retval;
        }

        private bool IsEntityTreeTargetEntity(DbEntity entity, EntityTreeSetting entityTreeSetting, StringCollection notCoveredIDs)
        {
            // The checks run in order and the first failing one rejects the entity. Module members
            // that are not the module base are excluded, so a module appears once, through its
            // base.
            if (entity.IsModule &&
                            !entity.IsModuleBase)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (notCoveredIDs.Contains(entity.TargetEntityType))
            {
                GC.KeepAlive(this);
                return false;
            }

            // This compares exact types, so only SingleLine itself is excluded; a type derived
            // from it would continue to the later checks.
            if (typeof(ValleLia.Entities.Facility.SingleLine) == entity.GetType())
            {
                GC.KeepAlive(this);
                return false;
            }

            CommonEntity commonEntity;
            // Common entities must be model entities. Private-viewport entities are also rejected
            // unless the setting includes them. Other entities are checked for a private viewport
            // only when they are Symbols.
            if ((commonEntity = entity as CommonEntity) != null)
            {
                if (!commonEntity.IsModel)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (entityTreeSetting.IncludePrivateViewportEntity == false &&
                    commonEntity.IsPrivateViewport)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                if (entityTreeSetting.IncludePrivateViewportEntity == false)
                {
                    Symbol symbol;
                    if ((symbol = entity as Symbol) != null &&
                        symbol.IsPrivateViewport
                        )
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            // An entity type with no registered EntityInfo is never shown in the tree.
            EntityInfo info = Application.EntityInfos[entity.TargetEntityType];

            if (info == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            String checkKey = info.FullKey;
            // Outside model space, a key with three or more dot-separated parts is cut back to its
            // first two, so "A.B.C" is checked as "A.B". Model-space keys, and keys with two
            // parts, are checked in full against DisableEntity.
            String[] tmpKeys = info.FullKey.Split(new char[] { '.' });
            //{'A', 'B', 'C'}  or {'A', 'B'}
            if (tmpKeys.Length > 2 &&
                info.CategoryType != EntityInfo.CategoryTypes.ModelSpace)
            {
                String tmpKey = tmpKeys[1];
                checkKey = tmpKeys[0] + "." + tmpKey;
            }

            if (entityTreeSetting.DisableEntity != null &&
                entityTreeSetting.DisableEntity.Contains(checkKey))
            {
                GC.KeepAlive(this);
                return false;
            }

            // Layers are disabled per database, so the key joins the external ID and the layer ID,
            // for example "0.12" for layer 12 of database 0.
            String layerKey =
                entity.ExternalID + "." + entity.LayerID;

            if (entityTreeSetting.DisableLayer != null &&
                entityTreeSetting.DisableLayer.Contains(layerKey))
            {
                GC.KeepAlive(this);
                return false;
            }

            // The floor filter applies only to entities with EnabledBaseFloor set; others pass
            // whatever DisableFloor holds.
            if (entity != null &&
                entity.EnabledBaseFloor &&
                entityTreeSetting.DisableFloor != null &&
                entityTreeSetting.DisableFloor.Contains(entity.BaseFloor))
            {
                GC.KeepAlive(this);
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }

        private List<ValleLia.Drawing.Layer> GetSortedLayers(Database db, LayerComparer layerComparer)
        {
            List<ValleLia.Drawing.Layer> retval = new List<ValleLia.Drawing.Layer>();
            if (db != null)
            {
                // Layers are bucketed by GroupName and, when a comparer is given, each bucket is
                // sorted with it.
                Dictionary<String, List<ValleLia.Drawing.Layer>> layersByGroup = new Dictionary<string, List<ValleLia.Drawing.Layer>>();


                foreach (ValleLia.Drawing.Layer layer in db.Layers.LayerCollection)
                {
                    String groupName = layer.GroupName;
                    List<ValleLia.Drawing.Layer> layers;
                    if (layersByGroup.ContainsKey(groupName))
                    {
                        layers = layersByGroup[groupName];
                    }
                    else
                    {
                        layers = new List<ValleLia.Drawing.Layer>();
                        layersByGroup[groupName] = layers;
                    }
                    layers.Add(layer);
                }
                if (layerComparer != null)
                {
                    foreach (List<ValleLia.Drawing.Layer> layers in layersByGroup.Values)
                    {
                        layers.Sort(layerComparer);
                    }
                }

                // Buckets are then concatenated in the order GetLayerGroups returns for this
                // database. The literal group name checked below is appended last. Layers whose
                // group name is in neither are not in the result.
                LayerGroups layerGroups = Command.GetLayerGroups(db);

                foreach (LayerGroup layerGroup in layerGroups)
                {
                    if (layersByGroup.ContainsKey(layerGroup.Name))
                    {
                        retval.AddRange(layersByGroup[layerGroup.Name]);
                    }
                }

                if (layersByGroup.ContainsKey("グループ未設定"))
                {
                    retval.AddRange(layersByGroup["グループ未設定"]);
                }
                // SortReverse reverses the entire concatenated list, so the group order is
                // reversed as well as the order within each group. A null db yields an empty list.
                if (layerComparer != null && layerComparer.SortReverse == true)
                {
                    retval.Reverse();
                }
            }

            GC.KeepAlive(this);
            return retval;
        }

        /// <summary>
        /// Returns true as soon as any affected entity is room-specification related. Added and
        /// backup IDs are looked up among current entities with FindEntity; removed IDs are looked
        /// up with FindBackupEntity. IDs that find no entity are ignored.
        /// </summary>
        private Boolean ContainsRoomSpecificationTarget(UInt32[] addEntityIDs, UInt32[] removeEntityIDs, UInt32[] backupEntityIDs)
        {
            for (int i = 0; i < addEntityIDs.Length; i++)
            {
                UInt32 id = addEntityIDs[i];
                var entity = Database.FindEntity(id);
                if (entity != null)
                {
                    if (IsRoomSpecificationTarget(entity))
                    {
                        return true;
                    }
                }
            }

            for (int i = 0; i < backupEntityIDs.Length; i++)
            {
                UInt32 id = backupEntityIDs[i];
                var entity = Database.FindEntity(id);
                if (entity != null)
                {
                    if (IsRoomSpecificationTarget(entity))
                    {
                        return true;
                    }
                }
            }

            for (int i = 0; i < removeEntityIDs.Length; i++)
            {
                UInt32 id = removeEntityIDs[i];
                var entity = Database.FindBackupEntity(id);
                if (entity != null)
                {
                    if (IsRoomSpecificationTarget(entity))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private Boolean IsRoomSpecificationTarget(DbEntity entity)
        {
            // Counts as a target: a RoomSpecification itself, a Zone flagged as a room, or any
            // Entity that IsRoomSpecificationEquipment accepts.
            if (entity is RoomSpecification)
            {
                return true;
            }

            Zone zone;
            Entity e;
            if ((zone = entity as Zone) != null && zone.IsRoom)
            {
                GC.KeepAlive(this);
                return true;
            }
            else if ((e = entity as Entity) != null)
            {
                if (IsRoomSpecificationEquipment(e))
                {
                    return true;
                }
            }

            return false;
        }


    }
}
