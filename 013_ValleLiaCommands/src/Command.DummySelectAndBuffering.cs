/*
 * Thin helpers let a command work on its drawing's database. Most of them forward dummy selection,
 * buffering, dirty flags, PDF and embedded image records, parts sheet caching, reload and save
 * straight to the database object, and a few walk the database's entities themselves. Dummy
 * selection calls go to the host database or, given a nonzero external ID, to a matching external
 * reference database. The parts subset flow snapshots each subset's duct thickness list before the
 * subset dialog, compares afterwards, and passes the changed subset IDs to the database's
 * Container entities so their out sizes follow.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Zone = ValleLia.Entities.General.Zone;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Forwards a batch of entities to the host database's dummy selection. Unlike the external
        /// overload, it requests no redraw.
        /// </summary>
        protected void AddDummySelectEntity(ValleLia.Databases.DbEntities entities)
        {
            database.AddDummySelectEntity(entities);
            // GC.KeepAlive(this) keeps this command reachable by the garbage collector until after
            // the database call returns. The same call follows the other forwarding helpers below.
            GC.KeepAlive(this);
        }

        protected void AddDummySelectEntity(ValleLia.Tools.UInt32Collection ids)
        {
            database.AddDummySelectEntity(ids);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// An externalID of 0 selects the host database; any other value is looked up among the
        /// external reference databases. Only the external branch calls SetRedrawSelect.
        /// </summary>
        protected void AddDummySelectEntity(uint externalID, uint id)
        {
            if (externalID == 0)
            {
                database.AddDummySelectEntity(id);
                GC.KeepAlive(this);
            }
            else
            {
                var items = database.ExternalReferenceDatabases;
                GC.KeepAlive(this);
                var item = items.Find(externalID);
                // An unknown external ID is ignored silently: nothing is added and no redraw is
                // requested.
                if (item == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                item.Database.AddDummySelectEntity(id);
                SetRedrawSelect();
            }
        }

        /// <summary>
        /// Targets the host database only, with no redraw requested.
        /// </summary>
        protected void AddDummySelectEntity(uint id)
        {
            database.AddDummySelectEntity(id);
            GC.KeepAlive(this);
        }

        protected void RemoveDummySelectEntity(ValleLia.Databases.DbEntities entities)
        {
            database.RemoveDummySelectEntity(entities);
            GC.KeepAlive(this);
        }

        protected void RemoveDummySelectEntity(ValleLia.Tools.UInt32Collection ids)
        {
            database.RemoveDummySelectEntity(ids);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors the external AddDummySelectEntity overload: 0 means the host database, an
        /// unknown external ID does nothing, and only a found external database triggers
        /// SetRedrawSelect.
        /// </summary>
        protected void RemoveDummySelectEntity(uint externalID, uint id)
        {
            if (externalID == 0)
            {
                database.RemoveDummySelectEntity(id);
                GC.KeepAlive(this);
            }
            else
            {
                var items = database.ExternalReferenceDatabases;
                GC.KeepAlive(this);
                var item = items.Find(externalID);
                if (item == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                item.Database.RemoveDummySelectEntity(id);
                SetRedrawSelect();
            }
        }

        protected void RemoveDummySelectEntity(uint id)
        {
            database.RemoveDummySelectEntity(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears only the host database, so dummy selections in external reference databases stay
        /// in place.
        /// </summary>
        protected void ClearDummySelectEntity()
        {
            database.ClearDummySelectEntity();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears the host dummy selection first, then the one in each external reference database,
        /// and requests a single redraw at the end.
        /// </summary>
        protected void ClearDummySelectEntityWithExternal()
        {
            database.ClearDummySelectEntity();
            GC.KeepAlive(this);
            var items = database.ExternalReferenceDatabases;
            GC.KeepAlive(this);
            foreach (ValleLia.Databases.ExternalReferenceDatabases.Item item in items)
                item.Database.ClearDummySelectEntity();
            SetRedrawSelect();
        }

        /// <summary>
        /// Builds a ReferenceParameter from the two keys and fills it through
        /// SetReferenceParameter. Returns null instead of a half-filled object when that fails.
        /// </summary>
        protected ReferenceParameter CreateReferenceParameter(DbEntity entity, string key0, string key1, bool nullCheck)
        {
            var rParam = new ReferenceParameter(key0, key1);
            return SetReferenceParameter(entity, rParam, nullCheck) ? rParam : null;
        }

        /// <summary>
        /// Same as the overload above, but it always treats an empty value as failure because it
        /// calls the two-argument SetReferenceParameter.
        /// </summary>
        protected ReferenceParameter CreateReferenceParameter(DbEntity entity, string key0, string key1)
        {
            var rParam = new ReferenceParameter(key0, key1);
            return SetReferenceParameter(entity, rParam) ? rParam : null;
        }

        /// <summary>
        /// Fills rParam from entity in steps, and each step can fail: the entity must be non-null,
        /// Key non-empty, a property info registered for Key, and GetParameter on Key1 must
        /// succeed. Name and ParamValue are written before the later checks, so rParam can be
        /// changed even when false is returned.
        /// </summary>
        protected bool SetReferenceParameter(DbEntity entity, ReferenceParameter rParam, bool nullCheck)
        {
            if (entity == null) return false;
            if (rParam != null && !string.IsNullOrEmpty(rParam.Key))
            {
                var pInfo = Application.PropertyInfos[rParam.Key];
                if (pInfo == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                rParam.Name = pInfo.Name;
                if (!entity.GetParameter(rParam.Key1, ref rParam.ParamValue))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // The layer ID property is shown as the layer's name rather than as property text.
                // If the entity is not an Entity or its layer is not found, Value keeps whatever
                // it held before.
                var layerIDString = "Common.LayerID";
                if (rParam.Key == layerIDString)
                {
                    Layer layer;
                    var e = entity as Entity;
                    if (e != null)
                    {
                        var drawingLayers = database.Layers;
                        GC.KeepAlive(this);
                        layer = drawingLayers.FindLayer(e.LayerID);
                        if (layer != null)
                            rParam.Value = layer.Name;
                    }
                }
                else
                    rParam.Value = entity.GetPropertyText(rParam.Key);
                // With nullCheck false an empty display value is accepted, so a parameter whose
                // property text is empty still returns true.
                if (nullCheck && string.IsNullOrEmpty(rParam.Value))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Same steps as the overload above, with the empty-value check always on. For example, a
        /// layer ID on an entity whose layer is missing from database.Layers leaves Value unset; if
        /// it started empty, the method returns false.
        /// </summary>
        protected bool SetReferenceParameter(DbEntity entity, ReferenceParameter rParam)
        {
            if (entity == null) return false;
            if (rParam != null && !string.IsNullOrEmpty(rParam.Key))
            {
                var pInfo = Application.PropertyInfos[rParam.Key];
                if (pInfo == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                rParam.Name = pInfo.Name;
                if (!entity.GetParameter(rParam.Key1, ref rParam.ParamValue))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                var layerIDString = "Common.LayerID";
                if (rParam.Key == layerIDString)
                {
                    Layer layer;
                    var e = entity as Entity;
                    if (e != null)
                    {
                        var drawingLayers = database.Layers;
                        GC.KeepAlive(this);
                        layer = drawingLayers.FindLayer(e.LayerID);
                        if (layer != null)
                            rParam.Value = layer.Name;
                    }
                }
                else
                    rParam.Value = entity.GetPropertyText(rParam.Key);
                if (string.IsNullOrEmpty(rParam.Value))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Begin and End calls wrap a batch of edits and should be paired. The Entities and
        /// Container variants below forward to the same container node buffering.
        /// </summary>
        protected void BeginBufferingContainerNode()
        {
            database.BeginBufferingContainerNode();
            GC.KeepAlive(this);
        }

        protected void EndBufferingContainerNode()
        {
            database.EndBufferingContainerNode();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Makes the same database call as BeginBufferingContainerNode, so its effect matches that
        /// method.
        /// </summary>
        protected void BeginBufferingOfEntities()
        {
            database.BeginBufferingContainerNode();
            GC.KeepAlive(this);
        }

        protected void EndBufferingOfEntities()
        {
            database.EndBufferingContainerNode();
            GC.KeepAlive(this);
        }

        protected void BeginBufferingOfContainer()
        {
            database.BeginBufferingContainerNode();
            GC.KeepAlive(this);
        }

        protected void EndBufferingOfContainer()
        {
            database.EndBufferingContainerNode();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Walks every entity in the database and starts revised 2D point buffering on each Zone,
        /// skipping other types. EndBufferingOfZone must follow to close it.
        /// </summary>
        protected void BeginBufferingOfZone()
        {
            var entities = database.Entities;
            GC.KeepAlive(this);
            foreach (var obj in entities)
            {
                var zone = obj as Zone;
                if (zone != null)
                    zone.BeginRevisedPoints2DBuffering();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Ends buffering on each Zone present at this moment, which includes a Zone added after
        /// BeginBufferingOfZone.
        /// </summary>
        protected void EndBufferingOfZone()
        {
            var entities = database.Entities;
            GC.KeepAlive(this);
            foreach (var obj in entities)
            {
                var zone = obj as Zone;
                if (zone != null)
                    zone.EndRevisedPoints2DBuffering();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Weighs the entity count, adding 4 for each FacilityEntity held in a container
        /// (ContainerID above 0), and reports simple mode above 100000. Example: 99000 entities
        /// with 300 such facility entities give 99000 + 1200 = 100200, so the result is true. A
        /// null collection gives false.
        /// </summary>
        protected bool IsSimpleRubberMode(ValleLia.Databases.DbEntities entities)
        {
            if (entities != null)
            {
                var eCount = entities.Count;
                foreach (var entity in entities.Values)
                {
                    var fEntity = entity as FacilityEntity;
                    if (fEntity != null && fEntity.ContainerID > 0)
                        eCount += 4;
                }
                if (eCount > 100000)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the wait cursor while the document recomputes auto hidden lines for the viewport
        /// in scrolling mode, then restores the cursor that was current before.
        /// </summary>
        protected void UpdateAutoHiddenLinesByScrolling(uint viewportID)
        {
            var cursor = System.Windows.Forms.Cursor.Current;
            var wCursor = "WaitCursor";
            System.Windows.Forms.Cursor.Current = Application.Cursors[wCursor];
            document.UpdateAutoHiddenLines(viewportID, UpdateAutoHiddenLinesMode.Scrolling);
            System.Windows.Forms.Cursor.Current = cursor;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Recomputes in export mode without any cursor change.
        /// </summary>
        protected void UpdateAutoHiddenLinesByExport(uint viewportID)
        {
            document.UpdateAutoHiddenLines(viewportID, UpdateAutoHiddenLinesMode.Export);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// For each entity the database reports for update, a Duct that is a neck gets its next
        /// diffuser's drawing rebuilt. Ducts that are not necks, necks with no next diffuser, and
        /// other entity types are skipped.
        /// </summary>
        protected void UpdateDrawEnityOfDiffuser()
        {
            foreach (DbEntity entity in database.FindUpdateEntities())
            {
                var subDuct = entity as Duct;
                if (subDuct != null && subDuct.IsNeck())
                {
                    var diffuser = ((FacilityEntity)subDuct).GetNextDiffuser();
                    if (diffuser != null)
                        diffuser.UpdateDrawEntity();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes settings and externalReferenceSetting to the database unchanged.
        /// </summary>
        protected void SetDirty(bool settings, bool externalReferenceSetting)
        {
            database.SetDirty(settings, externalReferenceSetting);
            GC.KeepAlive(this);
        }

        protected void SetDirty()
        {
            database.SetDirty();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Registers the PDF under pdfID in the database; GetPDFDocument below reads it back by the
        /// same ID.
        /// </summary>
        protected void AddPDFDocument(string pdfID, PDFDocument pdfDocument)
        {
            database.AddPDFDocument(pdfID, pdfDocument);
            GC.KeepAlive(this);
        }

        protected PDFDocument GetPDFDocument(string pdfID)
        {
            var retPDFDocument = database.GetPDFDocument(pdfID);
            GC.KeepAlive(this);
            return retPDFDocument;
        }

        /// <summary>
        /// Returns the image ID the database gives back. This overload passes newID along, while
        /// the next one passes only the path.
        /// </summary>
        protected string AddEmbeddedImageInfo(string baseFilePath, string newID)
        {
            var retID = database.AddEmbeddedImageInfo(baseFilePath, newID);
            GC.KeepAlive(this);
            return retID;
        }

        protected string AddEmbeddedImageInfo(string baseFilePath)
        {
            var retID = database.AddEmbeddedImageInfo(baseFilePath);
            GC.KeepAlive(this);
            return retID;
        }

        /// <summary>
        /// Returns the database's flag for releasing imageID with newFilePath.
        /// </summary>
        protected bool ReleaseEmbeddedImageInfo(string imageID, string newFilePath)
        {
            var retFlag = database.ReleaseEmbeddedImageInfo(imageID, newFilePath);
            GC.KeepAlive(this);
            return retFlag;
        }

        protected EmbeddedImageInfo GetEmbeddedImageInfo(string imageID)
        {
            var info = database.GetEmbeddedImageInfo(imageID);
            GC.KeepAlive(this);
            return info;
        }

        /// <summary>
        /// A null sheets object is ignored; otherwise it is handed to the database's cache with the
        /// flag true.
        /// </summary>
        protected void CachePartsSheetsCopy(PartsSheets partsSheetsBase)
        {
            if (partsSheetsBase != null)
            {
                database.AddCachePartsSheets(partsSheetsBase, true);
                GC.KeepAlive(this);
            }
        }

        protected void ClearCachePartsSheets()
        {
            database.ClearCachePartsSheets();
            GC.KeepAlive(this);
        }

        protected void AddPartsItemToTemporary(string partsFullID)
        {
            database.AddPartsItemToTemporary(partsFullID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the database's result for reloading from filename.
        /// </summary>
        protected bool Reload(string filename)
        {
            var rFlag = database.Reload(filename);
            GC.KeepAlive(this);
            return rFlag;
        }
        /// <summary>
        /// Saves to the open stream, passing the stream's Name as the path and null as the last
        /// argument.
        /// </summary>
        protected void Save(FileStream fileStream)
        {
            database.Save(fileStream, fileStream.Name, null);
            GC.KeepAlive(this);
        }

        protected void UpdateTabPanel()
        {
            database.UpdateTabPanel();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a dummy FacilityEntity for partsItem from its folder's DLL and class names.
        /// Returns null when partsItem or its ParentFolder is null, or when the created object is
        /// not a FacilityEntity.
        /// </summary>
        public PartsEntity CreateDummyPartsEntity(PartsItem partsItem, bool single, SettingsProvider @params, Matrix matrix)
        {
            if (partsItem != null)
            {
                var partsFolder = partsItem.ParentFolder;
                if (partsFolder != null)
                {
                    var dllName = partsFolder.DllName;
                    var className = partsFolder.ClassName;
                    FacilityEntity fEntity = database.CreateDummyEntity(dllName, className) as FacilityEntity;
                    if (fEntity != null)
                    {
                        fEntity.SetPartsSheets(partsItem.ParentSheets);
                        var className2 = partsFolder.EntityName;
                        var x = ".";
                        // EntityTypeName joins the DLL, class and entity names with dots; for
                        // names A, B and C it becomes "A.B.C".
                        fEntity.EntityTypeName = dllName + x + className + x + className2;
                        fEntity.Single = single;
                        // Only an entity whose exact type is UserPart gets the parts ID together
                        // with the sheet revision. Any other type, subclasses of UserPart
                        // included, only gets PartsID.
                        if (fEntity.GetType() == typeof(UserPart))
                            fEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
                        else
                            fEntity.PartsID = partsItem.PartsID;
                        // Alignment uses scale 1, the X axis transformed by matrix as the
                        // direction and the Z axis transformed by matrix as the normal. With the
                        // identity matrix they stay the X and Z axes.
                        PartsAlignmentInfo pInfo = new PartsAlignmentInfo();
                        {
                            pInfo.Scale = 1.0;
                            var v = Point.XVector * matrix;
                            pInfo.Vector = v;
                            var n = Point.ZVector * matrix;
                            pInfo.Normal = n;
                        }
                        fEntity.PartsAlignmentInfo = pInfo;

                        // Symbol subscripts are initialized when a design symbol parts ID is
                        // given, when no params are given, or when CreateIconMode is false or
                        // missing. Only icon mode without a design symbol skips them.
                        if (@params != null)
                        {
                            if (@params.ContainsKey("DesignSymbolPartsID"))
                            {
                                fEntity.DesignSymbolPartsID = @params.get_String("DesignSymbolPartsID");
                                // The revision is read only together with the design symbol parts
                                // ID; without the ID, the revision key is not looked at.
                                if (@params.ContainsKey("DesignSymbolPartsRevID"))
                                    fEntity.DesignSymbolPartsRevID = @params.get_String("DesignSymbolPartsRevID");
                                fEntity.InitializeSymbolSubScriptsForDummyEntity();
                            }
                            else
                            {
                                if (!@params.GetBoolean("CreateIconMode", false))
                                    fEntity.InitializeSymbolSubScriptsForDummyEntity();
                            }
                            fEntity.SetSpotPartsParameters(@params, false);
                        }
                        else
                            fEntity.InitializeSymbolSubScriptsForDummyEntity();
                    }
                    GC.KeepAlive(this);
                    return fEntity;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the identity matrix, single false and no params, so the entity gets axis-aligned
        /// placement and its symbol subscripts initialized.
        /// </summary>
        public PartsEntity CreateDummyPartsEntity(PartsItem partsItem)
        {
            var matrix = Matrix.Identity;
            var retEntity = CreateDummyPartsEntity(partsItem, false, null, matrix);
            GC.KeepAlive(this);
            return retEntity;
        }

        /// <summary>
        /// Snapshots every PartsSubSet's duct thickness list before the dialog, because the
        /// comparison afterwards needs the old state. Returns false on cancel with subsetID
        /// unchanged; on OK, subsetID receives the dialog's selection.
        /// </summary>
        protected bool PartsSubSetConfigure(Control parent, ref uint subsetID)
        {
            var type = typeof(PartsSubSet);
            var oldEntities = database.FindEntities(type);
            GC.KeepAlive(this);
            var bakDict = GetCheckforChangeDuctThicknessList(oldEntities);
            var subSetDialog = new PartsSubsetDialog(database);
            subSetDialog.SelectPartsSubSetID = subsetID;
            if (Application.ModalDialog.Show(subSetDialog, parent, "Cmd.PartsSubsetDialog.FormSize") != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return false;
            }
            subsetID = subSetDialog.SelectPartsSubSetID;
            var errMsg = subSetDialog.GetImportMessage();
            // An import message from the dialog is shown as an error, but it does not stop the
            // update that follows.
            if (!string.IsNullOrEmpty(errMsg))
                Application.Message.Error(errMsg);

            // Subsets are fetched again after the dialog, so Optimize and the comparison work on
            // them as they are now.
            type = typeof(PartsSubSet);
            var newEntities = database.FindEntities(type);
            GC.KeepAlive(this);
            PartsSubSetOptimize(newEntities);
            var ids = GetDifferentThicknessSubSetIDs(newEntities, bakDict);
            type = typeof(Container);
            var containerEntities = database.FindEntities(type);
            GC.KeepAlive(this);
            SetCardboardDuctOrRefrigerantPipeOutSize(ids, containerEntities);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Calls Optimize on each PartsSubSet in the collection; a null or empty collection does
        /// nothing.
        /// </summary>
        protected void PartsSubSetOptimize(ValleLia.Databases.DbEntities entities)
        {
            if (entities!=null&&entities.Count>0)
            {
                foreach (var entity in entities.Values)
                {
                    var pSubSet = entity as PartsSubSet;
                    if (pSubSet != null)
                    {
                        pSubSet.Optimize();
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps each subset ID to its thickness list, keeping only subsets whose list is non-null
        /// and non-empty. Dictionary.Add throws if the same ID appears twice.
        /// </summary>
        protected Dictionary<uint, DuctThicknessList> GetCheckforChangeDuctThicknessList(ValleLia.Databases.DbEntities subSetEntities)
        {
            var bakDict = new Dictionary<uint, DuctThicknessList>();
            if (subSetEntities != null && subSetEntities.Count > 0)
            {
                foreach (var entity in subSetEntities.Values)
                {
                    var pSubSet = entity as PartsSubSet;
                    if (pSubSet != null)
                    {
                        var bakThicknessList = pSubSet.GetCheckforChangeDuctThicknessList();
                        if (bakThicknessList != null && bakThicknessList.Count > 0)
                            bakDict.Add(pSubSet.ID, bakThicknessList);
                    }
                }
            }
            GC.KeepAlive(this);
            return bakDict;
        }

        /// <summary>
        /// Reports a subset only if it was in the snapshot and its current list differs. Subsets
        /// that are missing from the snapshot, such as those with an empty list before, are never
        /// reported.
        /// </summary>
        protected HashSet<uint> GetDifferentThicknessSubSetIDs(ValleLia.Databases.DbEntities subSetEntities, Dictionary<uint, DuctThicknessList> bakList)
        {
            var ids = new HashSet<uint>();
            if (subSetEntities != null && subSetEntities.Count > 0)
            {
                foreach (var entity in subSetEntities.Values)
                {
                    if (bakList.ContainsKey(entity.ID))
                    {
                        var pSubSet = entity as PartsSubSet;
                        if (pSubSet != null)
                        {
                            if (!pSubSet.IsEqualsDuctThicknessList(bakList[entity.ID]))
                                ids.Add(entity.ID);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return ids;
        }

        /// <summary>
        /// Passes the changed subset IDs to each Container. Does nothing when there are no IDs or
        /// no containers.
        /// </summary>
        protected void SetCardboardDuctOrRefrigerantPipeOutSize(HashSet<uint> subSetIDs, ValleLia.Databases.DbEntities containerEntities)
        {
            if (subSetIDs != null && subSetIDs.Count > 0)
            {
                if (containerEntities != null && containerEntities.Count > 0)
                {
                    foreach (var entity in containerEntities.Values)
                    {
                        var container = entity as Container;
                        if (container != null)
                        {
                            container.SetCardboardDuctOrRefrigerantPipeOutSizeContainer(subSetIDs);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Collects every subset whose check list, computed with containerNodeRevisionUp false, is
        /// non-empty, without comparing it to any earlier state. Returns early when no subset
        /// qualifies.
        /// </summary>
        protected void SubSetOutSizeToCardboardDuctOrRefrigerantPipe(uint version, ValleLia.Databases.DbEntities newEntities)
        {
            bool containerNodeRevisionUp = false;
            var ids = new HashSet<uint>();
            var type = typeof(PartsSubSet);
            var subSetEntities = database.FindEntities(type);
            GC.KeepAlive(this);
            foreach (DbEntity entity in subSetEntities)
            {
                var pSubSet = entity as PartsSubSet;
                if (pSubSet == null)
                    continue;
                var bakThicknessList = pSubSet.GetCheckforChangeDuctThicknessList(containerNodeRevisionUp);
                if (bakThicknessList != null && bakThicknessList.Count > 0)
                    ids.Add(pSubSet.ID);
            }
            if (ids.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // Container IDs come from newEntities; each one is fetched again from the database and
            // skipped unless it resolves to a Container.
            var containers = Container.GetContainerEntities(newEntities);
            foreach (var containerEntityID in containers.Keys)
            {
                DbEntity entity = database.FindEntity(containerEntityID);
                GC.KeepAlive(this);
                var container = entity as Container;
                if (container != null)
                {
                    container.SetCardboardDuctOrRefrigerantPipeOutSizeContainer(ids);
                }
            }
            GC.KeepAlive(this);
        }
    }
}
