/*
 * Counts entities per layer under several filters, orders parts subsets and purposes from saved
 * settings, and builds, places and regroups machine number labels (MachineNumberLinked) linked to
 * facility parts. Each counter walks db.Entities once and tallies LayerID into a UInt32Counter,
 * and each instance overload simply passes the command's own database to the static form. The
 * ordering helpers read saved orders from the document settings and fall back to the application's
 * purpose list. The label code creates a label from saved panel settings, document settings and
 * application parameters, positions it against a base entity, and can split an existing label so
 * that some of its linked parts move to a new label carrying a new parts code.
 */
using System;
using System.Linq;
using System.Text;
using System.Resources;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Viewport = ValleLia.Drawing.Viewport;
using StringCollection = System.Collections.Specialized.StringCollection;
using Layout = ValleLia.Drawing.Layout;
using PointF = ValleLia.Math.PointF;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region void function (static)
        //get partsSubSets id & order
        public static Dictionary<UInt32, int> GetPartsSubSetOrders(Database db)
        {
            // Maps each PartsSubSet entity ID to its position in the saved order; when the
            // database holds no such entities the map comes back empty.
            Dictionary<UInt32, int> orders = new Dictionary<UInt32, int>();
            DbEntities psEnts = db.FindEntities(typeof(PartsSubSet));
            if (psEnts != null && psEnts.Count != 0)
            {
                //list save order
                PartsSubSetOrder sortedPartsSubSet = new PartsSubSetOrder();
                // The order is read from the document settings, so the position of each name is
                // whatever PartsSubSetOrder.IndexOf reports for it.
                sortedPartsSubSet.Load(db.DocumentSettings);

                foreach (DbEntity ent in psEnts.Values)
                {
                    // Dictionary.Add throws on a duplicate key, so an ID already present is
                    // skipped instead.
                    if (orders.ContainsKey(ent.ID))
                    {
                        continue;
                    }
                    PartsSubSet ps = ent as PartsSubSet;
                    if (ps == null) { continue; }
                    orders.Add(ent.ID, sortedPartsSubSet.IndexOf(ps.Name));
                }

            }
            return orders;
        }
        /// <summary>
        /// Orders purposes in three tiers: first those whose names appear in the saved
        /// PurposeOrder, in that order; then the rest grouped by PurposeType in the order of item
        /// names in Application.PurposeList; then any still left, in enumeration order. Example:
        /// saved order [B], purposes A (type t2), B, C (type t1), type order t1, t2 gives B, C, A.
        /// </summary>
        public static List<Purpose> GetSortedPurposes(SettingsProvider dovumentSettings, DbEntities purposeEnts)
        {
            List<Purpose> sortedPurposes = new List<Purpose>();
            int i, j, k;
            PurposeOrder orderList;
            // The order list is seeded from the application purpose list and then loaded from the
            // document settings.
            orderList = new PurposeOrder(Application.PurposeList); orderList.Load(dovumentSettings);
            List<Purpose> orignalPurposes = new List<Purpose>();
            // get original order
            foreach (DbEntity purposeEnt in purposeEnts.Values)
            {
                Purpose pur = purposeEnt as Purpose;
                if (pur == null) { continue; }
                orignalPurposes.Add(pur);

            }
            //orderListにあるもの

            for (i = 0; i < orderList.Count; i++)
            {
                for (j = 0; j < orignalPurposes.Count; j++)
                {
                    if (orignalPurposes[j].Name == orderList[i])
                    {
                        sortedPurposes.Add(orignalPurposes[j]);
                        orignalPurposes.RemoveAt(j);
                        // RemoveAt shifts the next element into index j, so j is stepped back;
                        // without this the element after a match would be skipped.
                        j--;
                    }
                }
            }
            //orderListに存在しないものをソートする 
            if (orignalPurposes.Count != 0)
            {
                // Type names are flattened category by category, which gives the second-tier
                // order.
                List<string> purposeTypeOrderList = new List<string>();
                foreach (PurposeCategory cat in Application.PurposeList)
                { foreach (PurposeItem ptype in cat) { purposeTypeOrderList.Add(ptype.Name); } }

                foreach (string type in purposeTypeOrderList)
                {
                    for (k = 0; k < orignalPurposes.Count; k++)
                    {
                        if (orignalPurposes[k].PurposeType == type)
                        {
                            sortedPurposes.Add(orignalPurposes[k]);
                            orignalPurposes.RemoveAt(k);
                            // Same index step-back as in the name pass, for the same reason.
                            k--;
                        }
                    }
                }
                //Add if there are still remains.
                for (i = 0; i < orignalPurposes.Count; i++)
                {
                    sortedPurposes.Add(orignalPurposes[i]);
                }
            }
            return sortedPurposes;
        }
        #endregion
        #region List<Purpose> function
        //sort Purposes!:
        public List<Purpose> GetSortedPurposes()
        {
            // Collects the Purpose entities of the command's database and orders them with that
            // database's document settings.
            DbEntities purposeEnts;
            Type t = typeof(Purpose);
            purposeEnts = database.FindEntities(t);
            List<Purpose> sortedPls = GetSortedPurposes(database.DocumentSettings, purposeEnts);
            return sortedPls;
        }
        #endregion

        #region UInt32Counter function

        /// <summary>
        /// get shading entities count every layer
        /// <para> get shading viewport if external database.</para>
        /// </summary>
        /// <param name="db"></param>
        /// <param name="viewport"></param>
        /// <returns></returns>
        public UInt32Counter GetShadingEntityCountEveryLayer(Database db, Viewport viewport)
        {
            // Counts, per layer ID, the entities for which IsShading(viewport) holds; a null
            // database yields an empty counter.
            UInt32Counter counter = new UInt32Counter();
            if (db == null) { return counter; }

            ExternalReferenceSetting.Item resItem;
            DbEntity ent;

            //Shading
            bool extBegin = false;
            UInt32 extviewID;
            // For an external database that has a reference setting, the viewport is switched into
            // external mode with the external database's reference viewport before testing, so
            // shading is judged in that reference view. This needs a non-null viewport.
            if (viewport != null)
            {
                if (db.IsExternal) {
                    resItem = db.ExternalReferenceSettingItem;
                    if (resItem != null)
                    {
                        extviewID = resItem.ReferenceViewportID;
                        viewport.BeginExternal(db.Viewports[extviewID], resItem);
                        extBegin = true;
                    }
                }
                
            }
            foreach (DbEntity dbEnt in db.Entities)
            {
                ent = dbEnt;
                if (ent.IsShading(viewport)) {
                    counter.Increment(ent.LayerID);
                }
            }
            // The flag pairs EndExternal with BeginExternal, so external mode is left only when it
            // was actually entered.
            if (extBegin) { viewport.EndExternal(); }

            return counter;
        }

        /// <summary>
        /// get shading entities count every layer.
        /// </summary>
        /// <param name="viewport"></param>
        /// <returns></returns>
        public UInt32Counter GetShadingEntityCountEveryLayer(Viewport viewport)
        {
            // Uses the command's own database, so external mode is entered only when that database
            // is itself external.
            var counter = GetShadingEntityCountEveryLayer(database, viewport);
            return counter;
        }
        #region model & paper
        /// <summary>
        /// get model entities count every layer.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static UInt32Counter GetModelEntityCountEveryLayer(Database db)
        {
            // CommonEntity instances are counted only when IsModel is set; any other Entity is
            // counted unconditionally; DbEntities that are not Entity are ignored.
            UInt32Counter counter = new UInt32Counter();
            if (db != null)
            {
                foreach (DbEntity dbEnt in db.Entities)
                {
                    Entity ent = dbEnt as Entity;
                    if (ent == null) { continue; }


                    CommonEntity comEnt = ent as CommonEntity;
                    if (comEnt != null)
                    {
                        if (!comEnt.IsModel) { continue; }
                        counter.Increment(comEnt.LayerID);
                    }
                    else
                    {
                        // Entities that are not CommonEntity carry no model/paper flag here and
                        // are therefore counted as model.
                        counter.Increment(ent.LayerID);
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// get model entities count every layer.
        /// </summary>
        /// <returns></returns>
        public UInt32Counter GetModelEntityCountEveryLayer()
        {
            var counter = GetModelEntityCountEveryLayer(database);
            return counter;
        }

        /// <summary>
        /// get paper entities count every layer.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static UInt32Counter GetPaperEntityCountEveryLayer(Database db)
        {
            // Only CommonEntity instances with IsModel false are counted. Unlike the model
            // counter, other Entity types are left out, so model plus paper counts need not equal
            // the total of all entities.
            UInt32Counter counter = new UInt32Counter();
            if (db != null)
            {
                foreach (DbEntity dbEnt in db.Entities)
                {
                    Entity ent = dbEnt as Entity;
                    if (ent == null) { continue; }

                    CommonEntity comEnt = ent as CommonEntity;
                    if (comEnt != null)
                    {
                        if (comEnt.IsModel) { continue; }
                        counter.Increment(comEnt.LayerID);
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// get paper entities count every layer
        /// </summary>
        /// <returns></returns>
        public UInt32Counter GetPaperEntityCountEveryLayer()
        {
            var counter = GetPaperEntityCountEveryLayer(database);
            return counter;
        }
        #endregion
        /// <summary>
        /// get entities count (without marker shapes) every layer.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static UInt32Counter GetEntityCountEveryLayerWithoutMarkerShape(Database db)
        {
            // Counts every Entity per layer except those implementing IMarker whose IsMarkerShape
            // is true; DbEntities that are not Entity are skipped.
            UInt32Counter counter = new UInt32Counter();
            if (db != null)
            {
                foreach (DbEntity dbEnt in db.Entities)
                {
                    DbEntity ent = dbEnt;
                    // The as-cast gives null for entities that are not markers, so those are
                    // always counted.
                    IMarker m = ent as IMarker;

                    if (ent is Entity)
                    {
                        if (m != null)
                        {
                            if (m.IsMarkerShape) { continue; }
                        }


                        counter.Increment(ent.LayerID);
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// get entities count (without marker shapes) every layer.
        /// </summary>
        /// <returns></returns>
        public UInt32Counter GetEntityCountEveryLayerWithoutMarkerShape()
        {
            var counter = GetEntityCountEveryLayerWithoutMarkerShape(database);
            return counter;
        }

        /// <summary>
        /// get the layer ids in visible entities.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="drawingMode"></param>
        /// <param name="layoutID"></param>
        /// <returns></returns>
        public static UInt32Collection GetLayerIDsInVisibleEntity(Database db, DrawingMode drawingMode, UInt32 layoutID)
        {
            // Collects the distinct layer IDs of entities drawn on at least one surface of the
            // layout; a null database or an unknown layoutID returns an empty collection.
            UInt32Collection layerids = new UInt32Collection();
            if (db == null) { return layerids; }
            Layout layout = db.Layouts[layoutID];
            if (layout == null) { return layerids; }

            List<IDrawingSurface> drawingSurfaces = new List<IDrawingSurface>();

            // In Multiple drawing mode the surfaces are the layout's viewports; otherwise the
            // layout itself is the only surface.
            if (drawingMode == DrawingMode.Multiple)
            {
                // 図面面
                foreach (Viewport viewport in layout.ViewportList.List)
                {
                    drawingSurfaces.Add(viewport);
                }

            }
            else
            {
                drawingSurfaces.Add(layout);
            }
            UInt32 layerID;
            foreach (DbEntity ent in db.Entities)
            {
                foreach (IDrawingSurface drawingSurface in drawingSurfaces)
                {
                    // An entity's layer is recorded at the first surface it is drawn on, and the
                    // break skips the remaining surfaces; the Contains check keeps the IDs unique
                    // across entities.
                    if (!ent.IsDraw(drawingSurface)) { continue; }

                    layerID = ent.LayerID;
                    if (layerids.Contains(layerID)) { continue; }

                    layerids.Add(layerID);
                    break;
                }
            }
            return layerids;
        }

        /// <summary>
        /// get the layer ids in visible entities.
        /// </summary>
        /// <param name="layoutID"></param>
        /// <returns></returns>
        public UInt32Collection GetLayerIDsInVisibleEntity(UInt32 layoutID)
        {
            // Takes the drawing mode currently set on the database.
            DrawingMode drawingMode = database.DrawingMode;
            UInt32Collection layerids = GetLayerIDsInVisibleEntity(database, drawingMode, layoutID);
            return layerids;
        }
        #endregion
        #region protected void function
        /// <summary>
        /// 指定したファイルとして図面データを保存する。
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="version"></param>
        /// <param name="title"></param>
        /// <param name="embeddedDirPath"></param>
        /// <returns></returns>
        protected bool SaveDownConvert(string filename, string version, string title, string embeddedDirPath)
        {
            // Hands the save to the database and returns its success flag unchanged.
            bool boolValue = database.SaveDownConvert(filename, version, title, embeddedDirPath);
            return boolValue;
        }

        /// <summary>
        /// 設備符号図形([主に記号形])を分割して作成しなおす
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="partsCode"></param>
        /// <param name="excludedMnlIDs"></param>
        /// <param name="margin"></param>
        protected void RecreateMachineNumberLinkeds(DbEntities entities, string partsCode, List<UInt32> excludedMnlIDs, double margin)
        {
            // For each non-external entity, finds the labels it links to that are not excluded. A
            // label whose links all point into the given entities just takes the new parts code. A
            // label that is also linked elsewhere loses its PartsEntity links to the given
            // entities, and those links move to a copy of the label shifted outward by the margin.
            double spaceUnit = margin;
            // Label ID to that label's other link targets that are not, so far, among the given
            // entities.
            Dictionary<UInt32, EntityKeys> totalMnlIDs = new Dictionary<UInt32, EntityKeys>();

            // The parts code is normalized once, so every label updated or created below gets the
            // same value.
            partsCode = MachineNumberLinked.NormalizePartsCode(partsCode);
            // Label ID to the link items under key 0 that point at one of the given entities,
            // paired with that key.
            Dictionary<UInt32, List<System.Tuple<UInt32, LinkageItem>>> foundMnls = new Dictionary<UInt32, List<System.Tuple<UInt32, LinkageItem>>>();

            foreach (DbEntity dbEnt in entities)
            {
                // External entities are not processed.
                if (dbEnt.IsExternal) { continue; }

                var linkeds = dbEnt.GetLinkedList();
                if (linkeds == null) { continue; }
                foreach (UInt32 key in linkeds)
                {
                    var mnl = FindEntity(key) as MachineNumberLinked;
                    if (mnl != null)
                    {
                        {
                            //--------------------
                            // 重複リンク項目処理
                            //--------------------
                            if (excludedMnlIDs == null || !excludedMnlIDs.Contains(key))
                            {
                                EntityKeys mnlIDs = null;
                                // The first time a label is met, a fresh set is filled with all of
                                // its other links; on later visits from another given entity, only
                                // that entity is taken out of the set built earlier.
                                if (totalMnlIDs.ContainsKey(key))
                                {
                                    if (totalMnlIDs[key].IndexOf(dbEnt.ID) >= 0) { totalMnlIDs[key].Remove(dbEnt.ID); }
                                }
                                else
                                {
                                    mnlIDs = new EntityKeys();
                                }

                                var linkageItems = mnl.GetLinkageItemsWithExternal();
                                foreach (UInt32 en in linkageItems.Keys)
                                {
                                    foreach (LinkageItem item in linkageItems[en])
                                    {
                                        if (en == 0 && item.ID == dbEnt.ID)
                                        {
                                            if (!foundMnls.ContainsKey(key)) { foundMnls[key] = new List<System.Tuple<uint, LinkageItem>>(); }
                                            foundMnls[key].Add(new System.Tuple<uint, LinkageItem>(0, item));
                                            // On later visits nothing more needs collecting, so
                                            // the scan of that link group stops at the match.
                                            if (mnlIDs == null)
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (mnlIDs != null)
                                            {
                                                mnlIDs.Add(en, item.ID);
                                            }
                                        }
                                    }
                                }
                                if (mnlIDs != null)
                                {
                                    totalMnlIDs.Add(key, mnlIDs);
                                }
                            }
                        }
                    }
                }
            }
            MachineNumberLinked newMachineNumberLinked;
            UInt32 mnlID;
            List<UInt32> deleteMnlIDs = new List<uint>();
            foreach (UInt32 key in totalMnlIDs.Keys)
            {
                // An empty leftover set means every link of the label is among the given entities,
                // so the label is kept and only its parts code changes.
                if (totalMnlIDs[key].Count == 0)
                {
                    ((MachineNumberLinked)database.FindEntity(key)).PartsCode = partsCode;
                }
                else
                {
                    // Labels with links outside the given entities are split below.
                    deleteMnlIDs.Add(key);
                }
            }
            string partsFullID = null;
            List<UInt32> deleteItemIDs;
            foreach (UInt32 key in deleteMnlIDs)
            {
                DbEntity machineNumberLinkEntity = database.FindEntity(key);

                deleteItemIDs = new List<UInt32>();
                partsFullID = null;

                foreach (System.Tuple<UInt32, LinkageItem> tpleItem in foundMnls[key])
                {
                    UInt32 exnum = tpleItem.Item1;
                    LinkageItem item = tpleItem.Item2;

                    if (exnum == 0)
                    {
                        mnlID = item.ID;

                        // Only PartsEntity targets move: their linkage item is deleted from the
                        // old label by name, their ID is collected, and the first parts full ID
                        // found becomes the new label's.
                        PartsEntity ppe = database.FindEntity(mnlID) as PartsEntity;
                        if (ppe != null)
                        {
                            machineNumberLinkEntity.DeleteLinkageItem(item.Name);
                            deleteItemIDs.Add(item.ID);
                            if (string.IsNullOrEmpty(partsFullID)) { partsFullID = ppe.PartsID.FullID; }
                        }
                    }
                }

                // When no PartsEntity moved, no new label is created. Example: label L links P1,
                // P2 and P3, and the entities are P1 and P2; the leftover set for L is {P3}, so L
                // keeps P3 and a shifted copy links P1 and P2 with the new code.
                if (!string.IsNullOrEmpty(partsFullID))
                {
                    newMachineNumberLinked = (MachineNumberLinked)database.CreateEntity(machineNumberLinkEntity);
                    // The copy is offset from the original's base point by the margin in the
                    // original's current viewport.
                    newMachineNumberLinked.MoveBasePoint(machineNumberLinkEntity.CurrentViewport, spaceUnit, 1, MachineNumberLinked.Direction.Out);
                    newMachineNumberLinked.PartsCode = partsCode;
                    newMachineNumberLinked.PartsFullID = partsFullID;
                    newMachineNumberLinked.LinkParts(new EntityKeys(deleteItemIDs));
                }
            }
        }
        protected void RecreateMachineNumberLinkeds(DbEntities entities, string partsCode, List<UInt32> excludedMnlIDs)
        {
            // Uses the default margin from MachineNumberLinked.GetMargin.
            RecreateMachineNumberLinkeds(entities, partsCode, excludedMnlIDs, MachineNumberLinked.GetMargin());
        }
        protected void RecreateMachineNumberLinkeds(DbEntities entities, string partsCode, UInt32 excludedMnlID)
        {
            // Wraps the single excluded label ID in a list and uses the default margin.
            List<UInt32> excludedMnlIDs = new List<uint>();
            excludedMnlIDs.Add(excludedMnlID);
            RecreateMachineNumberLinkeds(entities, partsCode, excludedMnlIDs, MachineNumberLinked.GetMargin());
        }

        /// <summary>
        /// 設備符号図形を基点に、カーソル位置を移動する
        /// </summary>
        /// <param name="machineNumberSelectedPoint"></param>
        /// <param name="machineNumberEntity"></param>
        protected void MoveCursorPositionToMachineNumberLinked(SelectedPoint machineNumberSelectedPoint, MachineNumberLinked machineNumberEntity)
        {
            // Moves the mouse pointer onto the label's base point, converting it with the
            // viewport's PointToPaper, then to panel window coordinates, then to screen
            // coordinates. It falls back to the database's current drawing panel when the selected
            // point's panel is missing or hidden. A null label does nothing.
            if (machineNumberEntity != null)
            {
                Point basePointInPaper = machineNumberEntity.BasePoint;
                Point pointInView = machineNumberSelectedPoint.Viewport.PointToPaper(basePointInPaper);
                DrawingPanel drawingPanel = machineNumberSelectedPoint.DrawingPanel;
                if (drawingPanel == null || !drawingPanel.Visible)
                {
                    drawingPanel = database.CurrentDrawingPanel;
                }
                // Relies on the conversion from Point to PointF before the window mapping.
                PointF pointInPanelF = pointInView;
                System.Drawing.Point pointInPanel = drawingPanel.PointToWindow(pointInPanelF);
                Cursor.Position = drawingPanel.PointToScreen(pointInPanel);
            }
        }

        /// <summary>
        /// 前回の機器番号パネルの設定（マークの形と大きさ）を機器番号に設定する
        /// <para>
        /// The values are those the machine number panel keeps under panelPath, with the panel's
        /// defaults (a circle; diameters and heights 10, widths 20).
        /// </para>
        /// </summary>
        protected void SetPreviousMachineNumberLinkedParam(string panelPath, MachineNumberLinked machineNumberLinked)
        {
            // Every value is read from the document settings under panelPath plus the property
            // name; MarkType is stored as an integer and cast to the enum.
            SettingsProvider settings = database.Settings;
            machineNumberLinked.MarkType = (MachineNumberLinked.MarkTypes)settings.GetInt32(panelPath + "MarkType", 0);
            machineNumberLinked.CircleDiameter = settings.GetDouble(panelPath + "CircleDiameter", 10);
            machineNumberLinked.EllipseWidth = settings.GetDouble(panelPath + "EllipseWidth", 20);
            machineNumberLinked.EllipseHeight = settings.GetDouble(panelPath + "EllipseHeight", 10);
            machineNumberLinked.CapsuleWidth = settings.GetDouble(panelPath + "CapsuleWidth", 20);
            machineNumberLinked.CapsuleHeight = settings.GetDouble(panelPath + "CapsuleHeight", 10);
            machineNumberLinked.CubeWidth = settings.GetDouble(panelPath + "CubeWidth", 20);
            machineNumberLinked.CubeHeight = settings.GetDouble(panelPath + "CubeHeight", 10);
            machineNumberLinked.HexagonalDiameter = settings.GetDouble(panelPath + "HexagonalDiameter", 10);
            // GC.KeepAlive keeps this command object reachable until this point.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 前回設定レイヤID取得
        /// </summary>
        /// <param name="baseEntity"></param>
        /// <returns></returns>
        protected UInt32 GetPreviousLayerForPartsCode(FacilityEntity baseEntity)
        {
            // The layer defaults to the base entity's layer. Only when the layer panel's manual
            // flag for the machine default layer name is set is the saved layer name looked up; if
            // no layer has that name, the base entity's layer stays.
            string defaultLayerName = "図形";
            Layer lay;
            UInt32 layerID = baseEntity.LayerID; //設備符号図形は基準図形(パーツエンティティ)と同じレイヤ！（前回と同じじゃない）

            if (database.Settings.GetBoolean(string.Format(@"{0}{1}", "LayerPanel.LayerManualChecked.Machine.", defaultLayerName), false))
            {
                defaultLayerName = database.Settings.GetString(string.Format(@"{0}{1}", "LayerPanel.Layer.Machine.", defaultLayerName), defaultLayerName);
                lay = database.Layers.FindLayer(defaultLayerName);
                if (lay != null) { layerID = lay.ID; }
            }
            return layerID;
        }
        /// <summary>
        /// 設備符号図形を作成する
        /// </summary>
        /// <param name="tempItem"></param>
        /// <param name="isValidPartsCode"></param>
        /// <param name="partsCode"></param>
        /// <param name="baseEntity"></param>
        /// <param name="isPlacingMachineNumberLinkedMode"></param>
        /// <param name="errs"></param>
        /// <returns></returns>
        protected MachineNumberLinked CreateMachineNumberLinked(SelectedPoint tempItem, bool isValidPartsCode, string partsCode, FacilityEntity baseEntity, bool isPlacingMachineNumberLinkedMode, StringCollection errs)
        {
            // Returns null without a viewport or a base entity; otherwise it creates the label in
            // the database, fills it from settings, positions it, and validates it.
            Viewport viewport = tempItem.Viewport;
            if (viewport == null)
            {
                return null;
            }
            if (baseEntity == null)
            {
                return null;
            }

            //※　パーツラベルに倣って作成する。これは　各コマンドごとの「マイ・デフォルト値」を作るためである。　;　　参照モードは以前としてこの実装を使う（＝以前のまま）。
            const string mnParamPanelPath = @"CmdPanel.Facility.MachineNumberCreatePanel.";
            const string textDefaultPath = @"Cmd.TextCreatePanelFormat.MachineNumber.";
            const string designPath = @"DesignPanel.MachineNumber.";

            // The entity exists in the database before validation, which is why the failure path
            // below deletes it.
            MachineNumberLinked machineNumberLinke = (MachineNumberLinked)database.CreateEntity(typeof(MachineNumberLinked));

            if (isValidPartsCode)
            {
                machineNumberLinke.PartsCode = partsCode;
                // With a valid parts code the base entity is cast to PartsEntity, so the cast
                // throws for any other facility entity.
                machineNumberLinke.PartsFullID = ((PartsEntity)baseEntity).PartsID.FullID;
            }

            machineNumberLinke.LayerID = GetPreviousLayerForPartsCode(baseEntity);

            // The model mode comes from application parameters, default SetByLayout, and decides
            // how SetCommonMode binds the label to the layout and viewport.
            var modelMode = Application.Parameters.GetEnum<ModelMode>(designPath + "ModelMode", ModelMode.SetByLayout);

            machineNumberLinke.SetCommonMode(tempItem.Layout, viewport, modelMode);

            machineNumberLinke.PenColor = Application.Parameters.GetInt16(designPath + "PenColor", 0);
            machineNumberLinke.PenWidth = Application.Parameters.GetInt16(designPath + "PenWidth", 0);
            machineNumberLinke.PenPattern = Application.Parameters.GetInt16(designPath + "PenPattern", 0);
            // The CG color is fixed to opaque black whatever the settings hold.
            var color = Color.FromArgb(255, 0, 0, 0);
            machineNumberLinke.CGColor = (uint)color.ToArgb();

            var format = new TextFormatSetting();
            // The text format is read from the document settings first; if that load fails, the
            // application default format at the saved index (default 0) is used.
            if (!format.Load(textDefaultPath, database.Settings))
            {
                var index = Application.Settings.GetInt32(@"Default.TextFormatSettings.Index.MachineNumber", 0);
                format.Load(@"Default.TextFormatSettings." + index + ".", Application.Settings);
            }

            machineNumberLinke.SetTextFormat(format);
            // Background comes from the document settings, while AttachSize and IsTextFit come
            // from the application settings under the same key prefix.
            machineNumberLinke.Background = database.Settings.GetBoolean(textDefaultPath + "Background", false);
            machineNumberLinke.AttachSize = Application.Settings.GetDouble(textDefaultPath + "AttachSize", 4.0);
            machineNumberLinke.IsTextFit = Application.Settings.GetBoolean(textDefaultPath + "LIsTextFit", true);

            //パラメータ設定
            SetPreviousMachineNumberLinkedParam(mnParamPanelPath, machineNumberLinke);

            // RowCount is set one higher than the saved count, so the default of 1 gives 2;
            // indices 0 and 1 take the saved row delimiters.
            int rowCount = database.Settings.GetInt32(mnParamPanelPath + "RowCount", 1);
            machineNumberLinke.RowCount = (rowCount + 1);
            machineNumberLinke[0] = database.Settings.GetInt32(mnParamPanelPath + "RowDelimiter1st", 1);
            machineNumberLinke[1] = database.Settings.GetInt32(mnParamPanelPath + "RowDelimiter2nd", 1);

            // A negative scale, including the default of -1 when nothing is saved, means derive
            // it: the inverse of the viewport's transform scale (0.01 gives 100), else the inverse
            // of the owner surface's scale, else 1.0.
            double machineNumberStandardScale = database.Settings.GetDouble(textDefaultPath + "StandardScale", -1.0);
            if (machineNumberStandardScale < 0.0)
            {
                if (viewport.TransformScale != 0.0)
                {
                    machineNumberLinke.StandardScale = 1 / viewport.TransformScale;
                }
                else
                {
                    if (machineNumberLinke.OwnerDrawingSurface != null && machineNumberLinke.OwnerDrawingSurface.TransformScale != 0.0)
                    {
                        machineNumberLinke.StandardScale = 1 / machineNumberLinke.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        machineNumberLinke.StandardScale = 1.0;
                    }
                }
            }
            else
            {
                machineNumberLinke.StandardScale = machineNumberStandardScale;
            }
            // Must run after the panel parameters are applied, so the saved CubeHeight drives the
            // vertical offset.
            Point basePoint = GetMachineNumberLinkedBasePoint(tempItem, baseEntity, viewport, machineNumberLinke.CubeHeight, isPlacingMachineNumberLinkedMode);
            machineNumberLinke.BasePoint = basePoint;

            // Validation messages go into errs; an invalid label is removed from the database and
            // null is returned.
            if (!machineNumberLinke.CheckParameters(errs))
            {
                machineNumberLinke.Delete();
                return null;
            }
            return machineNumberLinke;
        }
        /// <summary>
        /// 設備符号図形の配置位置
        /// Insert または　カーソル位置に配置する場合は　カーソル位置なので、　選択された場合のラベルの位置に配置する場合の位置。
        /// </summary>
        /// <param name="tempItem"></param>
        /// <param name="baseEntity"></param>
        /// <param name="viewport"></param>
        /// <param name="machineNumberLinkedCubeHeight"></param>
        /// <param name="isPlacingMachineNumberLinkedMode"></param>
        /// <returns></returns>
        protected Point GetMachineNumberLinkedBasePoint(SelectedPoint tempItem, FacilityEntity baseEntity, Viewport viewport, double machineNumberLinkedCubeHeight, bool isPlacingMachineNumberLinkedMode)
        {
            // In placing mode the picked point is used, and a null tempItem returns Point.Empty.
            // When the pick normal is parallel to the Z axis and the base is a PartsEntity, Z is
            // replaced by the part's base point Z.
            Point basePoint = Point.Empty;
            if (isPlacingMachineNumberLinkedMode)
            {
                if (tempItem == null) { return basePoint; }

                basePoint = tempItem.Point;

                Point zVector = Point.ZVector;
                if (tempItem.Normal.IsParallel(zVector) && baseEntity is PartsEntity)
                {
                    Point pp = ((PartsEntity)baseEntity).BasePoint;
                    basePoint.Z = pp.Z;
                }
            }
            else
            {
                // Otherwise the label goes above the base entity: its bounding box is taken in the
                // viewport's orientation and projected to a rectangle on the viewport normal.
                Point vector = viewport.Vector;
                Point normal = viewport.Normal;
                Box box = baseEntity.GetBoundingBox(viewport, normal, vector);
                Rectangle rect = box.GetRectangle(viewport.Normal);

                double rectHeight = rect.Height * 0.5;

                Point yVector = viewport.YVector;
                Point rectYVector = rect.YVector;

                Point viewYVextor = viewport.YVector;
                // If the rectangle's Y axis aligns less with the view's Y axis than its X axis
                // does, the rectangle is turned relative to the view, and half its width is used
                // as the vertical extent.
                if (System.Math.Abs(rectYVector.ComponentsOfVector(yVector)) < System.Math.Abs(rect.Vector.ComponentsOfVector(viewYVextor)))
                {
                    rectHeight = rect.Width * 0.5;
                }

                // Example: a CubeHeight of 10 gives deltaY 6; a transform scale of 0.01 gives rate
                // 600; with a half-height of 250 the base point sits 850 along the view Y axis
                // from the box median.
                double deltaY = machineNumberLinkedCubeHeight * 0.5 + 1.0;
                double rate = deltaY / viewport.TransformScale;

                Point d = viewport.YVector * (rate + rectHeight);
                basePoint = box.Median + d;
            }
            return basePoint;
        }

        /// <summary>
        /// 連続作成した機器に設備符号を連動させる
        /// <para>
        /// The parts placed one after another (machineNumberLinkedList) take the parts code and sub
        /// code given, and the machine number label is linked to them (LinkParts keeps those whose
        /// code and part match the label).
        /// </para>
        /// </summary>
        protected void SetLinkMachineNumber(MachineNumberLinked machineNumberLinked, List<UInt32> machineNumberLinkedList, string partsCode, string partsSubCode)
        {
            // Null inputs leave everything unchanged.
            if (machineNumberLinked == null || machineNumberLinkedList == null)
            {
                GC.KeepAlive(this);
                return;
            }
            EntityKeys keys = new EntityKeys();
            // IDs that do not resolve to a FacilityEntity are skipped; the others take the codes
            // and are keyed under 0 for linking.
            foreach (uint id in machineNumberLinkedList)
            {
                FacilityEntity entity = FindEntity(id) as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }
                entity.PartsCode = partsCode;
                entity.PartsSubCode = partsSubCode;
                keys.Add(new EntityKey(0, entity.ID));
            }
            machineNumberLinked.LinkParts(keys);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 連続作成中の設備符号図形取得
        /// </summary>
        /// <param name="machineNumberLinkedList"></param>
        /// <returns></returns>
        protected FacilityEntity GetBaseEntityForMachineNumberLinkedCreate(List<UInt32> machineNumberLinkedList)
        {
            // Takes the last ID in the list as the base entity; returns null when the list is null
            // or empty or when that entity is not a FacilityEntity.
            FacilityEntity baseEntity = null;
            if (machineNumberLinkedList != null && machineNumberLinkedList.Count > 0)
            {
                var tid = machineNumberLinkedList[machineNumberLinkedList.Count - 1];
                var ent = database.FindEntity(tid);
                baseEntity = ent as FacilityEntity;
            }
            return baseEntity;
        }
        #endregion

    }
}
