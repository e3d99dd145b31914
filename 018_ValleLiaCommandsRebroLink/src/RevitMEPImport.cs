/*
 * Converts imported MEP elements (RevitElement and its subclasses) into CEQItem records and
 * replaces mapped machine entities with database parts placed to fit the source geometry.
 * SetReverseConnectorElements runs first and flips connector order for elements whose mapped
 * purpose reverses flow. CreateCEQItem then numbers each route or part and files the element in
 * two dictionaries keyed by element ID and by CEQ number, which ReplacementMappingMachine later
 * reads back. Replacement measures the source part and the replacement part as boxes with
 * alignment tags, each cached per part and handed out as clones. It then rotates and moves the new
 * entity, can add a chamber box, reconnects routes and deletes the old entity.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Math.PolygonMesh;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// RevitのMEP読み込み
    /// </summary>
    public partial class RevitMEPImport
    {
        private const int roundDigits = 2;
        private const string chainNumbers = "０①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
        private RevitImport revitImport;
        private RevitImportSettingsDialog importSettingsDialog;
        private Databases.Database database;
        private LoadPartsCache partsCache;
        private RevitMEPMappings mepMappings;
        private RevitMEPRGFMappings mepRgfMappings;
        private Dictionary<string, Entities.Facility.Purpose> purposeDictionary;
        private Dictionary<string, Entities.Facility.PartsSubSet> subsetDictionary;
        private RevitContents contents;
        private Dictionary<string, CEQConnectItem> connectItemDictionary;
        private Dictionary<int, CEQItem> ceqItemOfElements;
        private Dictionary<string, RevitElement> elementsOfCEQNo;
        private Dictionary<int, bool> reverseConnectorElements;
        /// <summary>
        /// Geometry summary of one source part in that part's local frame. It holds an overall box,
        /// a chamber box and a diffuser box, plus the three alignments worked out from the overall
        /// box. ReplacementMappingMachine rotates and moves a clone of it into world space beside
        /// the entity being replaced.
        /// </summary>
        public class TagRevitPartsBoundingInfo
        {
            public Math.Box BoundingBox;
            /// <summary>
            /// GetRevitPartsBoundingInfo starts both of these boxes equal to BoundingBox. They only
            /// change for a diffuser when a chamber mesh is found, or for a hood whose mapping has
            /// Taper off.
            /// </summary>
            public Math.Box ChamberBoundingBox;
            public Math.Box DiffuserBoundingBox;
            /// <summary>
            /// These alignments record where the local origin lies on the box (left, centre or
            /// right, and so on). Move and Rotate leave them alone, so they stay relative to the
            /// box's own axes.
            /// </summary>
            public Drawing.Text.Alignment XAlignment;
            public Drawing.Text.Alignment YAlignment;
            public Drawing.Text.Alignment ZAlignment;

            /// <summary>
            /// 複製する
            /// </summary>
            public TagRevitPartsBoundingInfo Clone()
            {
                // Builds a new holder with the same field values. Move and Rotate reassign the
                // fields of whichever holder they are called on, so changing a clone leaves the
                // cached holder's fields as they were.
                TagRevitPartsBoundingInfo result = new TagRevitPartsBoundingInfo();
                result.BoundingBox = BoundingBox;
                result.ChamberBoundingBox = ChamberBoundingBox;
                result.DiffuserBoundingBox = DiffuserBoundingBox;
                result.XAlignment = XAlignment;
                result.YAlignment = YAlignment;
                result.ZAlignment = ZAlignment;
                return result;
            }
            /// <summary>
            /// 平行移動する
            /// </summary>
            public void Move(Point vector)
            {
                // All three boxes get the same offset so they stay in one frame. Only the boxes
                // are touched, never the alignments.
                BoundingBox += vector;
                ChamberBoundingBox += vector;
                DiffuserBoundingBox += vector;
            }
            /// <summary>
            /// 回転する
            /// </summary>
            public void Rotate(Math.Matrix matrix)
            {
                // The matrix is applied about the origin, so callers rotate while the box is still
                // local and move it to a base point afterwards. ReplacementMappingMachine follows
                // this order.
                BoundingBox *= matrix;
                ChamberBoundingBox *= matrix;
                DiffuserBoundingBox *= matrix;
            }
        }

        /// <summary>
        /// Geometry summary of a replacement part taken from its parts item. It has one box and the
        /// alignments of its local origin. It is cached per parts item FullID in
        /// GetRebroPartsBoundingInfo.
        /// </summary>
        public class TagRebroPartsBoundingInfo
        {
            public Math.Box BoundingBox;
            public Drawing.Text.Alignment XAlignment;
            public Drawing.Text.Alignment YAlignment;
            public Drawing.Text.Alignment ZAlignment;

            /// <summary>
            /// 複製する
            /// </summary>
            public TagRebroPartsBoundingInfo Clone()
            {
                // As in TagRevitPartsBoundingInfo.Clone, the copy's fields can be moved or rotated
                // without reassigning the cached holder's fields.
                TagRebroPartsBoundingInfo result = new TagRebroPartsBoundingInfo();
                result.BoundingBox = BoundingBox;
                result.XAlignment = XAlignment;
                result.YAlignment = YAlignment;
                result.ZAlignment = ZAlignment;
                return result;
            }
            /// <summary>
            /// 平行移動する
            /// </summary>
            public void Move(Point vector)
            {
                // Only the box moves; the alignments describe the box's own sides and stay valid.
                BoundingBox += vector;
            }
            /// <summary>
            /// 回転する
            /// </summary>
            public void Rotate(Math.Matrix matrix)
            {
                // Rotates about the origin, so call it before moving the box to a base point.
                BoundingBox *= matrix;
            }
        }
        /// <summary>
        /// Stores the shared import services and creates empty per-instance lookup tables. A new
        /// RevitMEPImport therefore starts with no numbered elements and no recorded connector
        /// reversals.
        /// </summary>
        public RevitMEPImport(RevitImport revitImport, Databases.Database database, LoadPartsCache partsCache,
            RevitContents contents, RevitMEPMappings mepMappings, RevitMEPRGFMappings mepRgfMappings, RevitImportSettingsDialog importSettingsDialog)
        {
            this.revitImport = revitImport;
            this.database = database;
            this.partsCache = partsCache;
            this.contents = contents;
            this.mepMappings = mepMappings;
            this.mepRgfMappings = mepRgfMappings;
            this.importSettingsDialog = importSettingsDialog;
            // Starts empty here and is exposed through ConnectItemDictionary.
            connectItemDictionary = new Dictionary<string, CEQConnectItem>();
            // Filled by CreateCEQItem, keyed by the element ID, and exposed through
            // CeqItemOfElements.
            ceqItemOfElements = new Dictionary<int, CEQItem>();
            // Filled by CreateCEQItem with the CEQ number text as key. ReplacementMappingMachine
            // needs it to get from a CEQItem back to its source element, so items not produced by
            // CreateCEQItem cannot be replaced.
            elementsOfCEQNo = new Dictionary<string, RevitElement>();
            // Element ID mapped to the purpose's IsFlowReverse result. Only the first result per
            // element is kept.
            reverseConnectorElements = new Dictionary<int, bool>();
        }
        /// <summary>
        /// These properties return the live fields, not copies, so callers that change them change
        /// the state this class reads.
        /// </summary>
        public Dictionary<string, CEQConnectItem> ConnectItemDictionary { get { return connectItemDictionary; } }
        public Dictionary<int, CEQItem> CeqItemOfElements { get { return ceqItemOfElements; } }
        public Databases.Database Database { get { return database; } }
        public Dictionary<string, Purpose> PurposeDictionary { get { return purposeDictionary; } }
        public Dictionary<string, PartsSubSet> SubsetDictionary { get { return subsetDictionary; } }
        /// <summary>
        /// 配線を上系統として扱っていいかの判定
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool IsUpPurposeLayer(ContainerNode node)
        {
            // The checks return false in order: no node; no FacilityEntity for the node ID; a
            // junction node whose entity type is exactly neither Joint nor Chamber; an entity that
            // passes IsInpreMachine. Anything else counts unless it is a sprinkler pipe.
            if (node == null)
            {
                return false;
            }

            Entities.Facility.FacilityEntity entity = database.FindEntity(node.ID) as Entities.Facility.FacilityEntity;
            if (entity == null)
            {
                return false;
            }
            // GetType().Equals compares exact types, so a subclass of Joint or Chamber sitting on
            // a junction is still rejected here.
            if (node.Movement.IsJunction() && !entity.GetType().Equals(typeof(Joint))
                && !entity.GetType().Equals(typeof(Chamber)))
            {
                return false;
            }
            if (entity.IsInpreMachine())
            {
                return false;
            }

            return entity.IsPipe_Sprinkler() == false;
        }
        /// <summary>
        /// ルート方向を反転するべきコネクタ要素の設定
        /// </summary>
        public void SetReverseConnectorElements()
        {
            // Decides, per element, whether its mapped system's purpose reverses flow, then calls
            // ReverseConnectorElements to apply every recorded reversal. Elements whose category
            // is not in contents.Categories are skipped.
            foreach (RevitElement element in contents.Elements)
            {
                RevitCategory category = null;
                if (contents.Categories.TryGetValue(element.CategoryID, out category) == false)
                {
                    continue;
                }

                bool reverse = true;
                int mepSystemID = 0;
                // Route instances carry their own MEPSystemID. Parts instances have none, so for
                // them the system is inferred from their connectors below.
                if (typeof(RevitMEPRouteInstance).IsInstanceOfType(element))
                {
                    mepSystemID = ((RevitMEPRouteInstance)element).MEPSystemID;
                }
                else if (typeof(RevitMEPPartsInstance).IsInstanceOfType(element))
                {
                    RevitMEPPartsInstance mepPartsInstance = (RevitMEPPartsInstance)element;
                    RevitMEPFamilyMapping familyMapping = null;
                    // A parts instance mapped to a strainer folder is skipped with continue and
                    // never recorded, so its connector order is never flipped. The folder comes
                    // from the mapping's PartsID directly or, failing that, from the parent folder
                    // of a parts item with that ID.
                    if (mepMappings.TryGetFamilyMappingInfo(contents, mepPartsInstance, ref familyMapping))
                    {
                        Databases.PartsFolder partsFolder
                            = partsCache.GetPartsFolder(database, familyMapping.PartsID);
                        if (partsFolder == null)
                        {
                            Databases.PartsItem partsItem
                                = partsCache.GetPartsItem(database, familyMapping.PartsID);
                            if (partsItem != null)
                            {
                                partsFolder = partsItem.ParentFolder;
                            }
                        }
                        if (partsFolder != null)
                        {
                            Tools.PartsID id = new Tools.PartsID(partsFolder.FolderFullID);
                            if ((id != null) && (id.IsStrainer() == true))
                            {
                                reverse = false;
                                continue;
                            }
                        }
                    }

                    // Counts connectors per MEPSystemID so the system that most connectors belong
                    // to can be chosen. For example, connectors in systems 7, 7 and 9 give counts
                    // {7:2, 9:1}, so 7 is picked.
                    Dictionary<int, int> mepSystemIDCountDictionary = new Dictionary<int, int>();
                    foreach (RevitConnector connector in element.Connectors)
                    {
                        if (mepSystemIDCountDictionary.ContainsKey(connector.MEPSystemID))
                        {
                            int count = mepSystemIDCountDictionary[connector.MEPSystemID];
                            count++;
                            mepSystemIDCountDictionary[connector.MEPSystemID] = count;
                        }
                        else
                        {
                            mepSystemIDCountDictionary[connector.MEPSystemID] = 1;
                        }
                    }

                    int maxCount = 0;
                    int maxSystemID = 0;
                    foreach (int key in mepSystemIDCountDictionary.Keys)
                    {
                        int count = mepSystemIDCountDictionary[key];
                        // The strict greater-than keeps the first key reached among equal counts.
                        // The tie result therefore follows the dictionary's enumeration order.
                        if (count > maxCount)
                        {
                            maxCount = count;
                            maxSystemID = key;
                        }
                    }

                    mepSystemID = maxSystemID;
                }
                // An ID of 0 means no system was found (for example a parts instance with no
                // connectors), and such elements are not recorded.
                if (mepSystemID != 0)
                {
                    if (reverse == true)
                    {
                        RevitMEPSystemMapping systemMapping = null;
                        if (mepMappings.TryGetSystemMappingInfo(contents, mepSystemID, ref systemMapping))
                        {
                            Purpose purpose = database.FindEntity(systemMapping.PurposeID) as Purpose;
                            // The ContainsKey guard keeps the first recorded value. A later pass
                            // over the same element does not overwrite its flag.
                            if ((purpose != null) && (reverseConnectorElements.ContainsKey(element.ID) == false))
                            {
                                reverseConnectorElements[element.ID] = purpose.IsFlowReverse();
                            }
                        }
                    }
                    continue;
                }
            }
            // Runs only after the loop, so every decision is taken from the original connector
            // order before anything is flipped.
            ReverseConnectorElements();
        }
        /// <summary>
        /// コネクタ要素のリストを反転する
        /// </summary>
        public void ReverseConnectorElements()
        {
            // Reverses the Connectors list, and for flex routes the Points list, of every element
            // flagged true. Each call flips again, so a second call on the same flags restores the
            // original order.
            foreach (int elementID in reverseConnectorElements.Keys)
            {
                if (reverseConnectorElements[elementID] == true)
                {
                    // Elements are looked up by ID through the Elements indexer, and a null result
                    // is skipped.
                    RevitElement element = contents.Elements[elementID];
                    if (element != null)
                    {
                        element.Connectors.Reverse();
                        RevitMEPFlexRouteInstance flexRouteInstance = element as RevitMEPFlexRouteInstance;
                        if (flexRouteInstance != null)
                        {
                            flexRouteInstance.Points.Reverse();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// CEQItemを作成する
        /// </summary>
        /// <param name="revitElement">要素</param>
        /// <param name="ceqNo">CEQの番号</param>
        /// <returns></returns>
        public CEQItem CreateCEQItem(RevitElement revitElement, int ceqNo)
        {
            // Only route and parts instances can be numbered; any other element returns null and
            // is not recorded.
            if ((typeof(RevitMEPRouteInstance).IsInstanceOfType(revitElement) == false)
                && (typeof(RevitMEPPartsInstance).IsInstanceOfType(revitElement) == false))
            {
                return null;
            }

            CEQItem ceqItem = new CEQItem();
            // Every item produced here carries these fixed version numbers and the IsRevitLoad
            // flag.
            ceqItem.Version = 6.1;
            ceqItem.PsetVersion = 1.2;
            ceqItem.IsRevitLoad = true;
            ceqItem.Facility = new CEQFacilityItem();

            // The SetCEQItem_* helpers return whether the element was numbered. Only a true result
            // leads to recording the item and returning it; otherwise the method returns null.
            bool numberingSuccess = false;
            int mepSystemID = 0;
            // Route types are tested one by one. A route instance of none of these six types
            // leaves numberingSuccess false, so the method returns null.
            if (typeof(RevitMEPRouteInstance).IsInstanceOfType(revitElement))
            {
                if (typeof(RevitMEPPipe).IsInstanceOfType(revitElement))
                {
                    numberingSuccess = SetCEQItem_Pipe((RevitMEPPipe)revitElement, ceqItem);
                }
                else if (typeof(RevitMEPFlexPipe).IsInstanceOfType(revitElement))
                {
                    numberingSuccess = SetCEQItem_FlexPipe((RevitMEPFlexPipe)revitElement, ceqItem);
                }
                else if (typeof(RevitMEPDuct).IsInstanceOfType(revitElement))
                {
                    numberingSuccess = SetCEQItem_Duct((RevitMEPDuct)revitElement, ceqItem);
                }
                else if (typeof(RevitMEPFlexDuct).IsInstanceOfType(revitElement))
                {
                    numberingSuccess = SetCEQItem_FlexDuct((RevitMEPFlexDuct)revitElement, ceqItem);
                }
                else if (typeof(RevitMEPCableTray).IsInstanceOfType(revitElement))
                {
                    numberingSuccess = SetCEQItem_CableTray((RevitMEPCableTray)revitElement, ceqItem);
                }
                else if (typeof(RevitMEPConduit).IsInstanceOfType(revitElement))
                {
                    numberingSuccess = SetCEQItem_Conduit((RevitMEPConduit)revitElement, ceqItem);
                }
                if (numberingSuccess == true)
                {
                    RevitMEPRouteInstance routeInstance = (RevitMEPRouteInstance)revitElement;
                    mepSystemID = routeInstance.MEPSystemID;
                }
            }
            else if (typeof(RevitMEPPartsInstance).IsInstanceOfType(revitElement))
            {
                RevitMEPPartsInstance mepPartsInstance = (RevitMEPPartsInstance)revitElement;
                RevitMEPFamilyMapping familyMapping = null;
                mepMappings.TryGetFamilyMappingInfo(contents, mepPartsInstance, ref familyMapping);
                // Parts instances are split by built-in category. The four fitting categories get
                // fitting items and are marked as non-machine. Other categories go through the
                // mapped parts folder to find valve or duct-accessory handling, and anything still
                // unnumbered becomes a machine item.
                RevitCategory category = contents.Categories[revitElement.CategoryID];
                bool machineMappingFlag = true;
                if (category != null)
                {
                    if (category.BuiltInCategory == "OST_PipeFitting")
                    {
                        numberingSuccess = SetCEQItem_PipeFitting(mepPartsInstance, ceqItem);
                        machineMappingFlag = false;
                    }
                    else if (category.BuiltInCategory == "OST_DuctFitting")
                    {
                        numberingSuccess = SetCEQItem_DuctFitting(mepPartsInstance, ceqItem);
                        machineMappingFlag = false;
                    }
                    else if (category.BuiltInCategory == "OST_CableTrayFitting")
                    {
                        numberingSuccess = SetCEQItem_CableTrayFitting(mepPartsInstance, ceqItem);
                        machineMappingFlag = false;
                    }
                    else if (category.BuiltInCategory == "OST_ConduitFitting")
                    {
                        numberingSuccess = SetCEQItem_ConduitFitting(mepPartsInstance, ceqItem);
                        machineMappingFlag = false;
                    }
                    else
                    {
                        // The folder comes from the mapping's PartsID as a folder or, failing
                        // that, from the parent folder of the parts item with that ID, the same
                        // lookup order as in SetReverseConnectorElements.
                        Databases.PartsFolder partsFolder = null;
                        if (familyMapping != null)
                        {
                            partsFolder = partsCache.GetPartsFolder(database, familyMapping.PartsID);
                            if (partsFolder == null)
                            {
                                Databases.PartsItem partsItem = partsCache.GetPartsItem(database, familyMapping.PartsID);
                                if (partsItem != null)
                                {
                                    partsFolder = partsItem.ParentFolder;
                                }
                            }
                        }
                        if (partsFolder != null)
                        {
                            // Valve-class folders are pipe accessories unless their entity name is
                            // Sprinkler. Sprinkler folders, and folders whose ID is none of the
                            // duct accessory kinds below, stay unnumbered here and fall through to
                            // SetCEQItem_Machine.
                            if (partsFolder.ClassName == "Valve" && partsFolder.EntityName != "Sprinkler")
                            {
                                numberingSuccess = SetCEQItem_PipeAccessory(mepPartsInstance, ceqItem, partsFolder);
                            }
                            else
                            {
                                Tools.PartsID id = new Tools.PartsID(partsFolder.FolderFullID);
                                if (id != null && (id.IsDamper() == true || id.IsVAV() == true || id.IsCAV() == true || id.IsSilentElbow() == true)) 
                                {
                                    // familyMapping is non-null here because partsFolder can only
                                    // be set when a mapping was found.
                                    numberingSuccess = SetCEQItem_DuctAccessory(mepPartsInstance, ceqItem, partsFolder, familyMapping.Parameters);
                                }
                            }
                        }
                    }
                    if (numberingSuccess == true)
                    {
                        // Items of data class E get no system here. Their system name and number
                        // are cleared further down instead.
                        if (ceqItem.DataClass != "E")
                        {
                            //コネクタ数の最も多いmepSystemIDを設定する
                            Dictionary<int, int> mepSystemIDCountDictionary = new Dictionary<int, int>();
                            foreach (RevitConnector connector in revitElement.Connectors)
                            {
                                if (mepSystemIDCountDictionary.ContainsKey(connector.MEPSystemID))
                                {
                                    int count = mepSystemIDCountDictionary[connector.MEPSystemID];
                                    count++;
                                    mepSystemIDCountDictionary[connector.MEPSystemID] = count;
                                }
                                else
                                {
                                    mepSystemIDCountDictionary[connector.MEPSystemID] = 1;
                                }
                            }

                            int maxCount = 0;
                            int maxSystemID = 0;
                            foreach (int key in mepSystemIDCountDictionary.Keys)
                            {
                                int count = mepSystemIDCountDictionary[key];
                                if (count > maxCount)
                                {
                                    maxCount = count;
                                    maxSystemID = key;
                                }
                            }

                            mepSystemID = maxSystemID;
                        }
                    }
                }
                if (numberingSuccess == true)
                {
                    // Only one mapped part is recorded, and only when a family mapping exists.
                    if (familyMapping != null)
                    {
                        CEQPartsList ceqPartsList = new CEQPartsList();
                        ceqItem.MappingPartsList = ceqPartsList;
                        CEQParts parts = new CEQParts();
                        parts.PartsID = familyMapping.PartsID;
                        ceqPartsList.Add(parts);
                    }
                    // Fittings lose the mapped parts list again unless the AllFamilyMapping debug
                    // flag is on. Machines, valves and accessories keep it.
                    if (!machineMappingFlag && !importSettingsDialog.get_DebugFlag("AllFamilyMapping"))
                    {
                        ceqItem.MappingPartsList = null;
                    }
                }
                else
                {
                    // Fallback for parts instances that no earlier branch numbered, including
                    // every category other than the four fittings that had no mapping or an
                    // unhandled folder.
                    numberingSuccess = SetCEQItem_Machine(mepPartsInstance, ceqItem);
                }
            }
            if (numberingSuccess == true)
            {
                // Data class E items get an empty system name and system number 0. Other items
                // take the name of the chosen MEP system, or an empty purpose code if the system
                // ID is not in contents.MEPSystems.
                if (ceqItem.DataClass == "E")
                {
                    ceqItem.Facility.SystemName = "";
                    ceqItem.Facility.SystemNo = "0";
                }                
                else
                {
                    RevitMEPSystem mepSystem = null;
                    if (contents.MEPSystems.TryGetValue(mepSystemID, out mepSystem))
                    {
                        ceqItem.Facility.SystemName = mepSystem.Name;
                        ceqItem.Facility.SystemNo = "0";
                        RevitMEPSystemType mepSystemType = null;
                        // The system type name becomes IfcLayerName. The system mapping is applied
                        // only when the type is also known and a mapping exists for the system.
                        if (contents.MEPSystemTypes.TryGetValue(mepSystem.SystemTypeID, out mepSystemType))
                        {
                            ceqItem.IfcLayerName = mepSystemType.Name;
                            RevitMEPSystemMapping mepSystemMapping = null;

                            if (mepMappings.TryGetSystemMappingInfo(contents, mepSystemID, ref mepSystemMapping))
                            {
                                SetSystemMappingToCEQItem(revitElement, mepSystemMapping, ceqItem);
                            }
                        }
                    }
                    else
                    {
                        ceqItem.Facility.PurposeCode = "";
                    }
                }
                // The CEQ number is the data class followed by ceqNo padded to five digits, so
                // class E with ceqNo 42 gives E00042. Numbers of six or more digits are not cut.
                string ceqNoText = ceqItem.DataClass + string.Format("{0:D" + 5 + "}", ceqNo);
                ceqItem.CEQNo = ceqNoText;
                // Both lookups are overwritten if a number or element ID repeats, so the last item
                // created wins.
                elementsOfCEQNo[ceqNoText] = revitElement;
                ceqItemOfElements[revitElement.ID] = ceqItem;
                return ceqItem;
            }
            return null;
        }
        /// <summary>
        /// Rebroの部品のBoundingBox情報
        /// </summary>
        /// <param name="mepPartsInstance">REVITの配管要素</param>
        /// <param name="partsItem">Rebroの部品</param>
        /// <param name="newEntity">Rebroの部品から作成したエンティティ</param>
        /// <returns></returns>
        public TagRebroPartsBoundingInfo GetRebroPartsBoundingInfo(
            RevitMEPPartsInstance mepPartsInstance
            , Databases.PartsItem partsItem
            , Entities.Facility.FacilityEntity newEntity
            , Dictionary<string, TagRebroPartsBoundingInfo> rebroPartsBoundingInfoDic)
        {
            TagRebroPartsBoundingInfo boundingInfo = null;
            // A cached box for this parts item is reused only for UserPart or Machine entities.
            // For any other entity type the box is rebuilt and overwrites the cache entry each
            // time.
            if (!rebroPartsBoundingInfoDic.TryGetValue(partsItem.FullID, out boundingInfo)
              || (!typeof(UserPart).IsInstanceOfType(newEntity)
              && !typeof(Machine).IsInstanceOfType(newEntity)))
            {
                Math.Box boundingBox = new Math.Box();
                Math.Point upVector = Math.Point.XVector;
                Drawing.Text.Alignment xAlignment = Drawing.Text.Alignment.Center;
                Drawing.Text.Alignment yAlignment = Drawing.Text.Alignment.Center;
                Drawing.Text.Alignment zAlignment = Drawing.Text.Alignment.Center;
                // First tries the parts item's own primitives across all views. Meshed primitives
                // give all their vertices, and point primitives give their location.
                Primitives.Primitives partsPritimives = partsItem.GetPrimitives(Databases.Part.ViewMaskFlags.All);
                //パーツのメッシュから求める
                if (partsPritimives.Count > 0)
                {
                    PointArray pointArray = new PointArray();
                    foreach (Primitives.Primitive primitive in partsPritimives.Values)
                    {
                        Math.Mesh mesh = primitive.CreateMesh(Math.Calc.DefaultDivideSetting);
                        if (mesh != null)
                        {
                            foreach (Math.Mesh.Vertex vertex in mesh.Vertexs)
                            {
                                Math.Point p = vertex.Point;
                                pointArray.Add(p);
                            }
                        }
                        else if (typeof(Primitives.Point).IsInstanceOfType(primitive))
                        {
                            pointArray.Add(((Primitives.Point)primitive).Location);
                        }
                    }

                    Math.Point max = pointArray.Maximum();
                    Math.Point min = pointArray.Minimum();
                    // The box is axis-aligned in the part's frame: Vector is X and Normal is Z.
                    // Width, Height and Depth are the X, Y and Z extents, and the centre sits in
                    // the middle in X and Y but at the bottom in Z. For example, X from -100 to
                    // 300 and Z from 0 to 50 give width 400, centre X 100, depth 50 and centre Z
                    // 0.
                    boundingBox.Vector = upVector;
                    Math.Point normal = Math.Point.ZVector;
                    boundingBox.Normal = normal;
                    double xMax = max.X;
                    double xMin = min.X;
                    boundingBox.Width = Math.Calc.RoundEntity(xMax - xMin);
                    double yMax = max.Y;
                    double yMin = min.Y;
                    boundingBox.Height = Math.Calc.RoundEntity(yMax - yMin);
                    double zMin = min.Z;
                    boundingBox.Depth = Math.Calc.RoundEntity(max.Z - zMin);
                    // Each sum is rounded by RoundEntity before it is halved, so centre
                    // coordinates can carry half of the rounding step.
                    Math.Point center = new Math.Point(
                            Math.Calc.RoundEntity(xMin + xMax) * 0.5
                            , Math.Calc.RoundEntity(yMin + yMax) * 0.5
                            , Math.Calc.RoundEntity(zMin));
                    boundingBox.Center = center; 
                }
                //パーツのメッシュを取得できる条件は少ないのでnewEntityから求める
                else
                {
                    // Without primitives, the entity's world bounding box is brought back to the
                    // entity's local frame. It is shifted by minus the base point, then rotated by
                    // ToPlane from the entity's normal and vector, which puts it in the same frame
                    // the primitive branch uses.
                    boundingBox = newEntity.GetBoundingBox();
                    Math.Point basePoint = -((PartsEntity)newEntity).BasePoint;
                    boundingBox.Move(basePoint);
                    Math.Point vector = ((PartsEntity)newEntity).Vector;
                    Math.Matrix matrix = Math.Matrix.ToPlane(((PartsEntity)newEntity).Normal, vector);
                    boundingBox.Rotate(matrix);
                }
                //アライメント情報を設定する
                CalcAlignmentOfBoundingBox(boundingBox, ref xAlignment, ref yAlignment, ref zAlignment);

                boundingInfo = new TagRebroPartsBoundingInfo();
                boundingInfo.BoundingBox = boundingBox;
                boundingInfo.XAlignment = xAlignment;
                boundingInfo.YAlignment = yAlignment;
                boundingInfo.ZAlignment = zAlignment;

                rebroPartsBoundingInfoDic[partsItem.FullID] = boundingInfo;
            }
            // The cached holder stays inside the dictionary, and callers get a copy they can
            // rotate and move into world space.
            return boundingInfo.Clone();
        }
        /// <summary>
        /// Revitの配管要素の情報を取得する
        /// </summary>
        /// <param name="mepPartsInstance">REVITの配管要素</param>
        /// <returns></returns>
        public TagRevitPartsBoundingInfo GetRevitPartsBoundingInfo(
            RevitMEPPartsInstance mepPartsInstance
            , Entities.Facility.FacilityEntity fEntity
            , Dictionary<int, TagRevitPartsBoundingInfo> revitPartsBoundingInfoDic)
        {
            TagRevitPartsBoundingInfo boundingInfo = null;
            // The cache is keyed by the source instance's PartsID, so instances sharing one part
            // share one result. The fEntity passed on the first call decides the diffuser-specific
            // boxes for all of them. A null result is returned without being cached, so it is
            // worked out again on the next call.
            if (!revitPartsBoundingInfoDic.TryGetValue(mepPartsInstance.PartsID, out boundingInfo))
            {
                RevitMEPFamilyMapping familyMapping = null;
                if (!mepMappings.TryGetFamilyMappingInfo(contents, mepPartsInstance, ref familyMapping))
                {
                    return null;
                }

                Diffuser diffuser = fEntity as Diffuser;

                //インスタンスが持っているパーツを使う
                var part = contents.get_Parts(mepPartsInstance.PartsID);
                if (part == null)
                    return null;
                // The part's own geometry is turned into polygon meshes. Missing mapping, missing
                // part, or no meshes all return null, and ReplacementMappingMachine then deletes
                // the new entity and gives up.
                List<Primitives.PolygonMesh> polyMeshList = revitImport.CreatePolygonMesh(part.Geometries, false);
                if (polyMeshList.Count == 0)
                {
                    return null;
                }
                //パーツからメッシュと頂点を取得する
                List<Math.PointArray> partsVertexs = new List<Math.PointArray>();
                int chamberPolyMeshIndex = -1;
                Math.Box chamberBoundingBox = new Math.Box();
                double chamberVolume = 0;
                for (int index = 0; index < polyMeshList.Count; index++)
                {
                    Primitives.PolygonMesh polyMesh = polyMeshList[index];

                    // Only for these diffuser kinds is a chamber searched for. The chamber is the
                    // box-shaped mesh (TryGetBox with tolerance 1) of largest Width×Height×Depth,
                    // and the first mesh wins a volume tie.
                    if (diffuser != null 
                        && (diffuser.IsRegister() 
                        || diffuser.IsRegister2()
                        || diffuser.IsLinear()
                        || diffuser.IsLinear2()
                        || diffuser.IsAnemo()
                        || diffuser.IsAnemo2()
                        || diffuser.IsPan()
                        || diffuser.IsPan2()))
                    {
                        Math.Box box = new Math.Box();
                        if (polyMesh.Shape.TryGetBox(ref box, 1))
                        {
                            double volume = box.Height * box.Width * box.Depth;
                            if (chamberPolyMeshIndex == -1 || (chamberVolume < volume))
                            {
                                chamberBoundingBox = box;
                                chamberPolyMeshIndex = index;
                                chamberVolume = volume;
                            }
                        }
                    }

                    // Vertices are kept per mesh so that both the whole-part box and the boxes
                    // that leave out the chamber mesh can be built from the same lists.
                    Math.PointArray vertexs = new Math.PointArray();
                    foreach (Math.PolygonMesh.Vertex vertex in polyMesh.Shape.Vertexs)
                    {
                        Math.Point p = vertex.Point;
                        vertexs.Add(p);
                    }
                    partsVertexs.Add(vertexs);
                }
                bool checkChamber = false;
                // Chamber handling needs a chamber plus at least one other mesh. This also
                // guarantees that the diffuser search below finds a non-chamber mesh.
                if (chamberPolyMeshIndex != -1 && 2 <= partsVertexs.Count)
                {
                    checkChamber = true;
                }
                //チャンバー箇所とチャンバー以外の箇所の点の座標を取得する
                Math.PointArray boundingPoints = new Math.PointArray();
                Math.PointArray nonBoxBoundingPoints = new Math.PointArray();
                Math.PointArray startPoints = new Math.PointArray();
                Math.PointArray startNonBoxPoints = new Math.PointArray();
                // Each mesh adds only its own maximum and minimum corner. The overall box is then
                // the maximum of maxima and minimum of minima, which matches a box over all
                // vertices.
                for (int index = 0; index < partsVertexs.Count; index++)
                {
                    Math.PointArray vertexs = partsVertexs[index];
                    Math.Point max = vertexs.Maximum();
                    Math.Point min = vertexs.Minimum();
                    if (index != chamberPolyMeshIndex)
                    {
                        nonBoxBoundingPoints.Add(max);
                        startNonBoxPoints.Add(min);
                    }
                    boundingPoints.Add(max);
                    startPoints.Add(min);
                }

                Math.Point max2 = boundingPoints.Maximum();
                Math.Point min2 = startPoints.Minimum();
                // Built like the parts-item box in GetRebroPartsBoundingInfo: axis-aligned, with
                // the centre at the bottom in Z and every value rounded with RoundEntity.
                Math.Box boundingBox = new Math.Box();
                {
                    Math.Point upVector = Math.Point.XVector;
                    boundingBox.Vector = upVector;
                    Math.Point normal = Math.Point.ZVector;
                    boundingBox.Normal = normal;
                    double xMax = max2.X;
                    double xMin2 = min2.X;
                    boundingBox.Width = Math.Calc.RoundEntity(xMax - xMin2);
                    double yMax = max2.Y;
                    double yMin2 = min2.Y;
                    boundingBox.Height = Math.Calc.RoundEntity(yMax - yMin2);
                    double zMin = min2.Z;
                    boundingBox.Depth = Math.Calc.RoundEntity(max2.Z - zMin);
                    Math.Point center = new Math.Point(
                            Math.Calc.RoundEntity(xMin2 + xMax) * 0.5
                            , Math.Calc.RoundEntity(yMin2 + yMax) * 0.5
                            , Math.Calc.RoundEntity(zMin));
                    boundingBox.Center = center;
                }

                boundingInfo = new TagRevitPartsBoundingInfo();
                boundingInfo.BoundingBox = boundingBox;

                //アライメント情報を設定する
                Drawing.Text.Alignment xAlignment = Drawing.Text.Alignment.Center;
                Drawing.Text.Alignment yAlignment = Drawing.Text.Alignment.Center;
                Drawing.Text.Alignment zAlignment = Drawing.Text.Alignment.Center;
                CalcAlignmentOfBoundingBox(boundingBox, ref xAlignment, ref yAlignment, ref zAlignment);
                boundingInfo.XAlignment = xAlignment;
                boundingInfo.YAlignment = yAlignment;
                boundingInfo.ZAlignment = zAlignment;

                // Defaults keep all three boxes equal for parts with no chamber and no hood depth,
                // so later code can always read ChamberBoundingBox and DiffuserBoundingBox.
                boundingInfo.ChamberBoundingBox = boundingBox;
                boundingInfo.DiffuserBoundingBox = boundingBox;
                // For hoods without Taper, the diffuser depth becomes the height (above the box
                // bottom) of the up-facing faces with the largest total area.
                if (diffuser != null && diffuser.IsHood() && familyMapping.Parameters.GetBoolean("Taper", false) == false)
                {
                    //面積の最も大きい上向きの面の高さを奥行きにする
                    Dictionary<double, double> areaOfDepth = new Dictionary<double, double>();
                    for (int i = 0; i < polyMeshList.Count; i++)
                    {
                        foreach (PolygonMesh.Face face in polyMeshList[i].Shape.Faces)
                        {
                            Point p = face.Normal;
                            // Only faces whose normal is near the box normal, +Z, are counted.
                            if (p.IsNear(boundingInfo.BoundingBox.Normal) == false)
                            {
                                continue;
                            }
                            ValleLia.Math.PointF center = face.CenterPoint;
                            // Heights are rounded to three digits so faces at the same level share
                            // a key and their areas add up. For example, faces at 120 with areas
                            // 300 and 200 and a face at 0 with area 400 give {120:500, 0:400}, so
                            // the depth becomes 120.
                            double depthKey = Math.Calc.Round(center.Z - boundingInfo.BoundingBox.Center.Z, 3);
                            double currentArea = 0;
                            if (areaOfDepth.TryGetValue(depthKey, out currentArea) == false)
                            {
                                currentArea = 0;
                            }
                            double area = 0;
                            double[] areas = face.GetSizes();
                            for (int j = 0; j < areas.Length; j++)
                            {
                                area += areas[j];
                            }
                            areaOfDepth[depthKey] = area + currentArea;
                        }
                    }
                    double largestDepth_Hood = 0;
                    double largestArea_Hood = -1;
                    foreach (double depthKey in areaOfDepth.Keys)
                    {
                        double area = areaOfDepth[depthKey];
                        // The first height seen is always taken, and afterwards only a strictly
                        // larger area replaces it, so an area tie keeps the earlier height.
                        if ((largestArea_Hood < 0) || (largestArea_Hood < area))
                        {
                            largestArea_Hood = area;
                            largestDepth_Hood = depthKey;
                        }
                    }
                    boundingInfo.DiffuserBoundingBox.Depth = largestDepth_Hood;
                }
                // With a chamber, the remaining meshes form a separate box. The direction from
                // that box to the chamber is then used to re-base the chamber box and to build the
                // diffuser box.
                if (checkChamber == true)
                {
                    //チャンバー以外の箇所のBoundingBox
                    Math.Point nonMax = nonBoxBoundingPoints.Maximum();
                    Math.Point nonMin = startNonBoxPoints.Minimum();
                    Math.Box nonBoundingBox = new Math.Box();
                    {
                        Math.Point nonVector = Math.Point.XVector;
                        nonBoundingBox.Vector = nonVector;
                        Math.Point nonNormal = Math.Point.ZVector;
                        nonBoundingBox.Normal = nonNormal;
                        double nonXMax = nonMax.X;
                        double nonXMin = nonMin.X;
                        nonBoundingBox.Width = Math.Calc.RoundEntity(nonXMax - nonXMin);
                        double nonYMax = nonMax.Y;
                        double nonYMin = nonMin.Y;
                        nonBoundingBox.Height = Math.Calc.RoundEntity(nonYMax - nonYMin);
                        double nonZMin = nonMin.Z;
                        nonBoundingBox.Depth = Math.Calc.RoundEntity(nonMax.Z - nonZMin);
                        Math.Point nonCenter = new Math.Point(
                                Math.Calc.RoundEntity(nonXMin + nonXMax) * 0.5
                                , Math.Calc.RoundEntity(nonYMin + nonYMax) * 0.5
                                , Math.Calc.RoundEntity(nonZMin));
                        nonBoundingBox.Center = nonCenter;
                    }
                    //チャンバー以外の箇所からチャンバー箇所への向きを求める
                    Math.Matrix matrix = Math.Matrix.ToPlane(chamberBoundingBox.Normal, chamberBoundingBox.Vector);
                    Math.Matrix inverseMatrix = Math.Matrix.FromPlane(chamberBoundingBox.Normal, chamberBoundingBox.Vector);
                    chamberBoundingBox *= matrix;
                    nonBoundingBox *= matrix;
                    Math.Point median = nonBoundingBox.Median;
                    Math.Point vector = (chamberBoundingBox.Median - median);
                    double vectorZ = vector.Z;
                    double absVectorZ = System.Math.Abs(vectorZ);
                    double vectorX = vector.X;
                    double absVectorX = System.Math.Abs(vectorX);
                    double vectorY = vector.Y;
                    double absVectorY = System.Math.Abs(vectorY);
                    Math.Point direction = new Math.Point();
                    // The axis with the largest component of the median difference wins, with Z
                    // tested first and X before Y on ties, and the sign keeps the orientation. For
                    // example, a difference of (10, -5, -40) picks Z and reverses it to -Z.
                    if (absVectorZ >= System.Math.Max(absVectorX, absVectorY))
                    {
                        direction = Math.Point.ZVector;
                        if (vectorZ < 0)
                        {
                            direction.Reverse();
                        }
                    }
                    else if (absVectorX >= System.Math.Max(absVectorY, absVectorZ))
                    {
                        direction = Math.Point.XVector;
                        if (vectorX < 0)
                        {
                            direction.Reverse();
                        }
                    }
                    else if (absVectorY >= System.Math.Max(absVectorX, absVectorZ))
                    {
                        direction = Math.Point.YVector;
                        if (vectorY < 0)
                        {
                            direction.Reverse();
                        }
                    }
                    direction *= inverseMatrix;
                    chamberBoundingBox *= inverseMatrix;
                    nonBoundingBox *= inverseMatrix;
                    //チャンバーのBoundingBoxを向きから縮める
                    Math.Rectangle reverceBoundingBoxRectangle = chamberBoundingBox.GetRectangle(-direction);
                    Math.Rectangle boundingBoxRectangle = chamberBoundingBox.GetRectangle(direction);
                    chamberBoundingBox.Center = reverceBoundingBoxRectangle.Center;
                    chamberBoundingBox.Vector = boundingBoxRectangle.Vector;
                    chamberBoundingBox.Normal = boundingBoxRectangle.Normal;
                    chamberBoundingBox.Width = boundingBoxRectangle.Width;
                    chamberBoundingBox.Height = boundingBoxRectangle.Height;
                    chamberBoundingBox.Depth = Math.Point.Valvavan(boundingBoxRectangle.Center - reverceBoundingBoxRectangle.Center, direction);
                    boundingInfo.ChamberBoundingBox = chamberBoundingBox;
                    //チャンバー以外の箇所のBoundingBoxも同じ向きにする
                    Math.Rectangle reverceNonBoxRectangle = nonBoundingBox.GetRectangle(-direction);
                    Math.Rectangle nonBoxRectangle = nonBoundingBox.GetRectangle(direction);
                    nonBoundingBox.Center = reverceNonBoxRectangle.Center;
                    nonBoundingBox.Vector = nonBoxRectangle.Vector;
                    nonBoundingBox.Normal = nonBoxRectangle.Normal;
                    nonBoundingBox.Width = nonBoxRectangle.Width;
                    nonBoundingBox.Height = nonBoxRectangle.Height;
                    nonBoundingBox.Depth = Math.Point.Valvavan(nonBoxRectangle.Center - reverceNonBoxRectangle.Center, direction);
                    //ディフューザーのBoundingBoxはチャンバー箇所以外のメッシュから求める
                    {
                        Math.Matrix headMatrix = Math.Matrix.ToPlane(nonBoundingBox.Normal, nonBoundingBox.Vector);
                        //始点になるメッシュを求める
                        double diffuserSort = 0;
                        int diffuserIndex = -1;
                        // Vertex lists of the non-chamber meshes are rewritten into the head frame
                        // in place. The mesh with the lowest Z there becomes the diffuser mesh,
                        // and the first one wins a tie.
                        for (int index = 0; index < partsVertexs.Count; index++)
                        {
                            if (index != chamberPolyMeshIndex)
                            {
                                Math.PointArray vertexs = partsVertexs[index];
                                vertexs *= headMatrix;
                                partsVertexs[index] = vertexs;
                                Math.Point minSort = vertexs.Minimum();
                                if ((diffuserIndex == -1) || (minSort.Z < diffuserSort))
                                {
                                    diffuserSort = minSort.Z;
                                    diffuserIndex = index;
                                }
                            }
                        }
                        Math.Box diffuserBox = new Math.Box();
                        //向きの逆側に最も近い箱形状のメッシュを求める
                        double maxChamberDepth = 0;
                        int maxChamberIndex = -1;
                        // All box-shaped meshes, the chamber included, are tested. The one whose
                        // -direction face centre has the smallest Valvavan value with the
                        // direction is picked, and its box axes and sizes override the diffuser
                        // box below.
                        for (int index = 0; index < polyMeshList.Count; index++)
                        {
                            Primitives.PolygonMesh polyMesh = polyMeshList[index];
                            Math.Box box = new Math.Box();
                            if (polyMesh.Shape.TryGetBox(ref box, 1))
                            {
                                Math.Point reverceVector = -direction;
                                Math.Rectangle reverseRectangleForMax = box.GetRectangle(reverceVector);
                                double depth = Math.Point.Valvavan(reverseRectangleForMax.Center, direction);
                                if ((maxChamberIndex == -1) || (depth < maxChamberDepth))
                                {
                                    maxChamberDepth = depth;
                                    maxChamberIndex = index;
                                    diffuserBox = box;
                                }
                            }
                        }
                        // The diffuser box is built from the chosen mesh in the head frame, with
                        // the centre at the bottom in Z, and then taken back to the part frame by
                        // the inverse of headMatrix.
                        Math.Point max4 = partsVertexs[diffuserIndex].Maximum();
                        Math.Point min4 = partsVertexs[diffuserIndex].Minimum();
                        Math.Box partsBoundingBox = new Math.Box();
                        {
                            Math.Point partsVector = Math.Point.XVector;
                            partsBoundingBox.Vector = partsVector;
                            Math.Point partsNormal = Math.Point.ZVector;
                            partsBoundingBox.Normal = partsNormal;
                            double partsXMax = max4.X;
                            double partsXMin = min4.X;
                            partsBoundingBox.Width = Math.Calc.RoundEntity(partsXMax - partsXMin);
                            double partsYMax = max4.Y;
                            double partsYMin = min4.Y;
                            partsBoundingBox.Height = Math.Calc.RoundEntity(partsYMax - partsYMin);
                            Math.Point partsCenter = new Math.Point(
                                    Math.Calc.RoundEntity(partsXMin + partsXMax) * 0.5
                                    , Math.Calc.RoundEntity(partsYMin + partsYMax) * 0.5
                                    , Math.Calc.RoundEntity(min4.Z));
                            partsBoundingBox.Center = partsCenter;
                        }
                        Math.Matrix headMatrixInverse = headMatrix.Inverse();
                        partsBoundingBox *= headMatrixInverse;
                        // When a box mesh was found, its faces replace the axes, width, height and
                        // depth, but the centre from the vertex box stays.
                        if (maxChamberIndex != -1)
                        {
                            Math.Point vectorForRectangle = -direction;
                            Math.Rectangle reverceBoundingBoxRectangleForDiffuser = diffuserBox.GetRectangle(vectorForRectangle);
                            Math.Rectangle boundingBoxRectangleForDiffuser = diffuserBox.GetRectangle(direction);
                            partsBoundingBox.Vector = boundingBoxRectangleForDiffuser.Vector;
                            partsBoundingBox.Normal = boundingBoxRectangleForDiffuser.Normal;
                            partsBoundingBox.Width = reverceBoundingBoxRectangleForDiffuser.Width;
                            partsBoundingBox.Height = reverceBoundingBoxRectangleForDiffuser.Height;
                            partsBoundingBox.Depth = Math.Point.Valvavan(boundingBoxRectangleForDiffuser.Center - reverceBoundingBoxRectangleForDiffuser.Center, direction);
                        }
                        boundingInfo.DiffuserBoundingBox = partsBoundingBox;
                    }
                }
                // Only fully built results are cached. Every return path before this one returns
                // null without caching.
                revitPartsBoundingInfoDic[mepPartsInstance.PartsID] = boundingInfo;
            }
            return boundingInfo.Clone();
        }
        /// <summary>
        /// 頂点からBoundingBoxのアライメント情報を取得する
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="xAlignment"></param>
        /// <param name="yAlignment"></param>
        /// <param name="zAlignment"></param>
        private void CalcAlignmentOfBoundingBox(
            Math.Box boundingBox
            , ref Drawing.Text.Alignment xAlignment
            , ref Drawing.Text.Alignment yAlignment
            , ref Drawing.Text.Alignment zAlignment)
        {
            // Builds 27 candidate points: the nine points of the box's top outline (four corners,
            // four edge midpoints, centre) at offsets of 0, half and full depth along the normal.
            // The candidate nearest the coordinate origin tells where the local origin sits on the
            // box.
            xAlignment = Drawing.Text.Alignment.Center;
            yAlignment = Drawing.Text.Alignment.Center;
            zAlignment = Drawing.Text.Alignment.Center;
            Math.PointArray centers = new Math.PointArray();
            // Candidate index = layer × 9 + position. Positions 0 to 8 are get_Edge(0), the
            // midpoint of edges 0 and 1, get_Edge(1), the midpoint of 1 and 2, get_Edge(2), the
            // midpoint of 2 and 3, get_Edge(3), the midpoint of 3 and 0, and the centre.
            for (int index = 0; index < 3; index++)
            {
                Math.Point center = boundingBox.Normal * boundingBox.Depth * index * 0.5;
                //上の辺の点
                centers.Add(boundingBox.get_Edge(0) + center);
                centers.Add((boundingBox.get_Edge(0) + boundingBox.get_Edge(1)) * 0.5 + center);
                centers.Add(boundingBox.get_Edge(1) + center);
                //右の辺の点
                centers.Add((boundingBox.get_Edge(1) + boundingBox.get_Edge(2)) * 0.5 + center);
                centers.Add(boundingBox.get_Edge(2) + center);
                //下の辺の点
                centers.Add((boundingBox.get_Edge(2) + boundingBox.get_Edge(3)) * 0.5 + center);
                centers.Add(boundingBox.get_Edge(3) + center);
                //左の辺の点
                centers.Add((boundingBox.get_Edge(3) + boundingBox.get_Edge(0)) * 0.5 + center);
                //中心の点
                centers.Add(boundingBox.Center + center);
            }
            int minIndex = -1;
            double minLength = 0;
            for (int index = 0; index < centers.Count; index++)
            {
                double length = centers[index].Length();
                // The first point reached wins a distance tie because the test is strictly less
                // than.
                if ((minIndex == -1) || (length < minLength))
                {
                    minIndex = index;
                    minLength = length;
                }
            }
            int id = minIndex;
            // Takes the position within the layer, so minIndex 13 gives id 4 (get_Edge(2)).
            if (minIndex >= 9)
            {
                id -= (minIndex / 9) * 9;
            }
            //XアライメントはLeft=5、Center=4、Right=3
            switch (id)
            {
                case 0:
                case 6:
                case 7:
                    xAlignment = Drawing.Text.Alignment.Right;
                    break;
                case 1:
                case 5:
                case 8:
                    xAlignment = Drawing.Text.Alignment.Center;
                    break;
                case 2:
                case 3:
                case 4:
                    xAlignment = Drawing.Text.Alignment.Left;
                    break;
            }
            //YアライメントはTop=7、Middle=4、Bottom=1
            switch (id)
            {
                case 0:
                case 1:
                case 2:
                    yAlignment = Drawing.Text.Alignment.Bottom;
                    break;
                case 3:
                case 7:
                case 8:
                    yAlignment = Drawing.Text.Alignment.Center;
                    break;
                case 4:
                case 5:
                case 6:
                    yAlignment = Drawing.Text.Alignment.Top;
                    break;
            }
            //ZアライメントはWallTop=7、WallCenter=4、WallBottom=1
            zAlignment = minIndex >= 18
                ? Drawing.Text.Alignment.Bottom
                : minIndex < 9
                    ? Drawing.Text.Alignment.Top
                    : Drawing.Text.Alignment.Center;
        }
        /// <summary>
        /// Revitの要素からパラメータをエンティティに設定する
        /// </summary>
        /// <param name="mepPartsInstance"></param>
        public void SetParametersToFacilityEntity(RevitMEPPartsInstance mepPartsInstance, Entities.Facility.FacilityEntity fEntity
            , TagRevitPartsBoundingInfo boundingInfo, ref Databases.PartsItem partsItem)
        {
            // Copies data from the source instance and its mapping onto the new entity. For
            // AirVolume it can also change the parts item and hand it back through partsItem. It
            // does nothing when the instance has no family mapping.
            RevitMEPFamilyMapping familyMapping = null;
            if (mepMappings.TryGetFamilyMappingInfo(contents, mepPartsInstance, ref familyMapping))
            {
                if (fEntity.EnablePartsCode == true)
                {
                    // The parameter name is the text between the first { and the } after it. For
                    // example, Code{Mark} gives Mark, and text without braces is used whole.
                    string partsCode = familyMapping.PartsCode;
                    int partsCodeStart = partsCode.IndexOf("{");
                    if (partsCodeStart != -1)
                    {
                        partsCode = partsCode.Substring(partsCodeStart + 1);
                    }
                    int partsCodeEnd = partsCode.IndexOf("}");
                    if (partsCodeEnd != -1)
                    {
                        partsCode = partsCode.Substring(0, partsCodeEnd);
                    }
                    // The first instance parameter with that exact name supplies PartsCode. With
                    // no match, PartsCode is left unchanged.
                    foreach (RevitParameter revitParameter in mepPartsInstance.Parameters)
                    {
                        if (revitParameter.Name == partsCode)
                        {
                            fEntity.PartsCode = revitParameter.Value;
                            break;
                        }
                    }
                }
                RevitCategory category = contents.Categories[mepPartsInstance.CategoryID];
                // For categories enabled in the mapping dialog, every instance parameter is stored
                // as an entry-label property named Name(Group), for example Width(Dimensions).
                if ((category != null) && RevitImportSettingsMappingDialog.IsEnabledPartsCodeCategory(category.BuiltInCategory))
                {
                    Databases.PartsDatas partsDatas = new Databases.PartsDatas();
                    foreach (RevitParameter revitParameter in mepPartsInstance.Parameters)
                    {
                        fEntity.SetPropertyValue(revitParameter.Name + "(" + revitParameter.Group + ")",
                            revitParameter.Value, "", Databases.PartsDataTypes.EntryLabel);
                    }
                }
                if (typeof(Damper).IsInstanceOfType(fEntity))
                {
                    Damper damper = (Damper)fEntity;
                    damper.Code = familyMapping.Parameters.GetString("DisplayType", "");
                    damper.DisplayType = familyMapping.Parameters.GetString("DisplayType", "");
                    damper.UsersCode = familyMapping.Parameters.GetString("UsersCode", "");
                    damper.Lines = familyMapping.Parameters.GetString("Lines", "");
                }
                else if (typeof(AirVolume).IsInstanceOfType(fEntity))
                {
                    AirVolume airVolume = (AirVolume)fEntity;
                    // With SizeManual set, both sizes come from mapping parameters. Otherwise they
                    // are the box depth and height rounded to two digits.
                    if (familyMapping.Parameters.GetBoolean("SizeManual", false) == true)
                    {
                        airVolume.Width = familyMapping.Parameters.GetDouble("Thickness", 0);
                        airVolume.Thickness = familyMapping.Parameters.GetDouble("Width", 0);
                    }
                    else
                    {
                        airVolume.Width = Math.Calc.Round(boundingInfo.BoundingBox.Depth, 2);
                        airVolume.Thickness = Math.Calc.Round(boundingInfo.BoundingBox.Height, 2);
                    }
                    // パーツIDが変更されない場合は再設定を行わない
                    Databases.PartsFolder partsFolder = fEntity.GetPartsFolder();
                    if (partsFolder != null)
                    {
                        double[] parameters = new double[2] { airVolume.Width, airVolume.Thickness };
                        Databases.PartsItem newPartsItem = MappingPartsControl.GetPartsItem(partsFolder, parameters);
                        if (newPartsItem != null)
                        {
                            if (partsItem.PartsID != newPartsItem.PartsID)
                            {
                                fEntity.SetPartsID(newPartsItem.PartsID, newPartsItem.SheetRevisionID);
                                partsItem = newPartsItem;
                            }
                        }
                    }
                }
                else if (typeof(Diffuser).IsInstanceOfType(fEntity))
                {
                    Diffuser diffuser = (Diffuser)fEntity;
                    // Only the first connector is read because of the break. Its Flow times a
                    // fixed factor sets AirVolumeInput, and with no connectors the value is left
                    // unchanged.
                    foreach (RevitConnector connectors in mepPartsInstance.Connectors)
                    {
                        diffuser.AirVolumeInput = connectors.Flow * 101.9406477312d;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// パラメータ名から置換に使う値を取得する
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="isRebroValue">Rebroのエンティティから取得するか</param>
        /// <param name="returnValue">取得した値</param>
        /// <returns></returns>
        private bool ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(
            Entities.Facility.FacilityEntity entity
            , RevitMEPPartsInstance mepPartsInstance
            , RevitMEPFamily mepFamily
            , Databases.PartsFolder partsFolder
            , Databases.PartsItem partsItem
            , string name
            , bool isRebroValue
            , ref double returnValue)
        {
            RevitParts parts = contents.get_Parts(mepPartsInstance.PartsID);
            // returnValue is zeroed first, so every false return leaves it at 0.
            returnValue = 0;
            string valueText = "0";
            // Rebro: names first go through the folder's parametric name table to the entity's
            // parametric value. Failing that they use an entity property of that name, and with
            // neither the lookup fails.
            if (isRebroValue)
            {
                string parametricName = null;
                if (partsFolder.ParametricDatas.TryGetValue(name, ref parametricName))
                {
                    valueText = entity.GetParametricValue(parametricName);
                }
                else if (entity.ContainsProperty(name))
                {
                    valueText = entity.GetPropertyValue(name);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Family parameters are searched first and then the part's parameters. A match in
                // the part's parameters overwrites a family match, and instance parameters are
                // read only when neither had the name.
                bool found = false;
                if (mepFamily != null)
                {
                    foreach (RevitParameter revitParameter in mepFamily.Parameters)
                    {
                        if (name == revitParameter.Name)
                        {
                            valueText = revitParameter.Value;
                            found = true;
                            break;
                        }
                    }
                }
                if (parts != null)
                {
                    foreach (RevitParameter revitParameter in parts.Parameters)
                    {
                        if (name == revitParameter.Name)
                        {
                            valueText = revitParameter.Value;
                            found = true;
                            break;
                        }
                    }
                }
                if (found == false)
                {
                    foreach (RevitParameter revitParameter in mepPartsInstance.Parameters)
                    {
                        if (name == revitParameter.Name)
                        {
                            valueText = revitParameter.Value;
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        return false;
                    }
                }
            }
            double value;
            // Parsing uses double.TryParse with the current culture. Text with a unit keeps its
            // first space-separated token, so "150 mm" gives 150, while "150mm" or a single
            // unparsable token fails.
            if (!double.TryParse(valueText, out value))
            {
                //単位付きの値は先頭の数値を使う
                string[] values = valueText.Split(' ');
                if (values.Length <= 1)
                {
                    return false;
                }
                if (!double.TryParse(values[0], out value))
                {
                    return false;
                }
            }
            returnValue = value;
            return true;
        }
        /// <summary>
        /// [パラメータ名]を含む式から置換に使う値を計算する
        /// </summary>
        /// <param name="parameterText">式</param>
        /// <param name="returnValue">計算結果</param>
        /// <returns></returns>
        private bool ReplacementMappingMachine_GetMappingValue(
            Entities.Facility.FacilityEntity entity
            , RevitMEPPartsInstance mepPartsInstance
            , Databases.PartsFolder partsFolder
            , Databases.PartsItem partsItem
            , string parameterText
            , ref double returnValue)
        {
            // Computes a number from a mapping expression. Each [name] is replaced by its
            // looked-up value, and the resulting text is evaluated by StringConvert.Calculate.
            RevitMEPFamily mepFamily = null;
            if (!contents.MEPFamilies.TryGetValue(mepPartsInstance.MEPFamilyID, out mepFamily))
            {
                mepFamily = null;
            }
            string name = "";
            string expression = "";
            bool inBracket = false;
            // Characters outside brackets are copied into the expression, and characters inside
            // are collected as the name. For example, with W = 300, "[Rebro:W]/2+10" becomes
            // "300/2+10" and evaluates to 160.
            for (int index = 0; index < parameterText.Length; index++)
            {
                char c = parameterText[index];
                if (inBracket == false)
                {
                    if (c == '[')
                    {
                        inBracket = true;
                    }
                    else
                    {
                        expression += c;
                    }
                }
                else if (c == ']')
                {
                    name = name.Trim();
                    bool isRebroValue = false;
                    // Rebro: reads the value from the new entity, REVIT: is only stripped, and a
                    // name with no prefix also reads from the source. Both prefixes are six
                    // characters long.
                    if (name.StartsWith("Rebro:"))
                    {
                        name = name.Substring(6);
                        isRebroValue = true;
                    }
                    else if (name.StartsWith("REVIT:"))
                    {
                        name = name.Substring(6);
                    }
                    double value = 0;
                    // One missing or unparsable parameter makes the whole expression fail.
                    if (!ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(entity, mepPartsInstance, mepFamily, partsFolder, partsItem, name, isRebroValue, ref value))
                    {
                        return false;
                    }
                    name = "";
                    expression += value.ToString();
                    inBracket = false;
                }
                else
                {
                    name += c;
                }
            }
            // An expression that ends inside a bracket drops the unclosed name. Input with nothing
            // outside brackets and no replaced values gives an empty expression and fails.
            if (string.IsNullOrEmpty(expression))
            {
                return false;
            }
            bool error = false;
            returnValue = Math.StringConvert.Calculate(expression, ref error);
            return error == false;
        }
        /// <summary>
        /// 置換設定の回転と位置をエンティティに反映する
        /// </summary>
        private void ReplacementMappingMachine_SetCoordinateValueToEntity(
            Entities.Facility.FacilityEntity newEntity
            , RevitMEPPartsInstance mepPartsInstance
            , RevitMEPFamilyMapping mapping
            , Databases.PartsFolder partsFolder
            , Databases.PartsItem partsItem)
        {
            // The frame is captured before any rotation, so offsets below are in the entity's
            // original orientation, not the rotated one.
            Math.Point vector = newEntity.Vector;
            Math.Matrix matrix = Math.Matrix.FromPlane(newEntity.Normal, vector);
            RotateArg rotateArg = new RotateArg();
            Math.Point basePoint = newEntity.BasePoint;
            rotateArg.BasePoint = basePoint;
            // Three rotations run in order about BasePoint: Z about the normal, then X about the
            // Vector as it stands after the Z turn, then Y about the current YVector. Changing the
            // order changes the final orientation.
            double angleZ = mapping.Parameters.GetDouble("Axis.Z軸", 0);
            rotateArg.RotateMatrix = Math.Matrix.RotationV(newEntity.Normal, angleZ);
            newEntity.Rotate(rotateArg);
            double angleX = mapping.Parameters.GetDouble("Axis.X軸", 0);
            rotateArg.RotateMatrix = Math.Matrix.RotationV(newEntity.Vector, angleX);
            newEntity.Rotate(rotateArg);
            double angleY = mapping.Parameters.GetDouble("Axis.Y軸", 0);
            rotateArg.RotateMatrix = Math.Matrix.RotationV(newEntity.YVector, angleY);
            newEntity.Rotate(rotateArg);

            // Each offset is an expression, 0 by default. A component whose expression fails stays
            // 0 and does not stop the others.
            Math.Point offset = Math.Point.Empty;
            string pointX = mapping.Parameters.GetString("Point.X", "0");
            double x = 0;
            if (ReplacementMappingMachine_GetMappingValue(newEntity, mepPartsInstance, partsFolder, partsItem, pointX, ref x))
            {
                offset.X = x;
            }
            string pointY = mapping.Parameters.GetString("Point.Y", "0");
            double y = 0;
            if (ReplacementMappingMachine_GetMappingValue(newEntity, mepPartsInstance, partsFolder, partsItem, pointY, ref y))
            {
                offset.Y = y;
            }
            string pointZ = mapping.Parameters.GetString("Point.Z", "0");
            double z = 0;
            if (ReplacementMappingMachine_GetMappingValue(newEntity, mepPartsInstance, partsFolder, partsItem, pointZ, ref z))
            {
                offset.Z = z;
            }
            offset *= matrix;
            MoveArg moveArg = new MoveArg();
            moveArg.MoveVector = offset;
            newEntity.Move(moveArg);
        }
        /// <summary>
        /// 置換設定のパラメトリック値をエンティティに反映する
        /// </summary>
        private void ReplacementMappingMachine_SetParametricValueToEntity(
            Entities.Facility.FacilityEntity newEntity
            , RevitMEPPartsInstance mepPartsInstance
            , RevitMEPFamilyMapping mapping
            , Databases.PartsFolder partsFolder
            , Databases.PartsItem partsItem)
        {
            // Handles each mapping key of the form Parametric.A,B. The evaluated value is split
            // among the listed parametric values in the ratio of their values in the parts item.
            foreach (string key in mapping.Parameters.Keys)
            {
                if (key.StartsWith("Parametric.") == false)
                {
                    continue;
                }
                string[] names = key.Substring(key.IndexOf('.') + 1).Split(',');
                //現在の値の比率で配分する
                List<Tuple<string, double>> values = new List<Tuple<string, double>>();
                double total = 0;
                for (int index = 0; index < names.Length; index++)
                {
                    string name = names[index].Trim();
                    string parametricName = null;
                    string parametricValue = null;
                    // Names are resolved through the folder's parametric table to the parts item's
                    // default values. Names that fail to resolve are left out of both the total
                    // and the split.
                    if (partsFolder.ParametricDatas.TryGetValue(name, ref parametricName)
                        && partsItem.ParametricValues.TryGetValue(parametricName, ref parametricValue))
                    {
                        double value = Math.StringConvert.ToDouble(parametricValue);
                        total += value;
                        values.Add(new Tuple<string, double>(parametricName, value));
                    }
                }
                List<Tuple<string, double>> ratios = new List<Tuple<string, double>>();
                foreach (Tuple<string, double> value in values)
                {
                    // For example, A = 200 and B = 100 give ratios 2/3 and 1/3, so an expression
                    // value of 600 sets A to 400 and B to 200.
                    ratios.Add(new Tuple<string, double>(value.Item1, value.Item2 / total));
                }
                string parameterText = mapping.Parameters[key];
                double mappingValue = 0;
                // If the expression fails, none of the names in that key are changed.
                if (ReplacementMappingMachine_GetMappingValue(newEntity, mepPartsInstance, partsFolder, partsItem, parameterText, ref mappingValue))
                {
                    foreach (Tuple<string, double> ratio in ratios)
                    {
                        double parametricValue = ratio.Item2 * mappingValue;
                        newEntity.SetParametricValue(ratio.Item1, parametricValue.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// モデル置換の設定を反映したRebroのエンティティを作成する
        /// </summary>
        /// <param name="ceqItem">置換元のCEQItem</param>
        /// <param name="boundingBoxEntities">確認用のBoundingBoxを追加する先</param>
        /// <param name="replacedEntities">置換後のエンティティを追加する先</param>
        /// <returns></returns>
        public bool ReplacementMappingMachine(CEQItem ceqItem
                                              , Dictionary<int, TagRevitPartsBoundingInfo> revitPartsBoundingInfoDic
                                              , Dictionary<string, TagRebroPartsBoundingInfo> rebroPartsBoundingInfoDic
                                              , Databases.DbEntities boundingBoxEntities
                                              , Databases.DbEntities replacedEntities)
        {
            // Replaces one machine item's entity with a new entity from the mapped parts item. It
            // returns true only when the replacement was built. Early false returns before the new
            // entity exists leave the old entity unchanged, and later failures delete the new
            // entity.
            RevitMEPFamilyMapping familyMapping = null;
            Databases.PartsItem partsItem = null;
            if (ceqItem.IsMachineItem && (ceqItem.Machine.Entity != null))
            {
                RevitElement element = null;
                // The CEQ number must have been registered by CreateCEQItem in this instance, and
                // the element must be a parts instance with a mapping that names a parts item with
                // a parent folder.
                if (!elementsOfCEQNo.TryGetValue(ceqItem.CEQNo, out element))
                {
                    return false;
                }
                RevitMEPPartsInstance mepPartsInstance = element as RevitMEPPartsInstance;
                if (mepPartsInstance == null)
                {
                    return false;
                }

                if (!mepMappings.TryGetFamilyMappingInfo(contents, mepPartsInstance, ref familyMapping))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(familyMapping.PartsID))
                {
                    return false;
                }
                partsItem = partsCache.GetPartsItem(database, familyMapping.PartsID);
                if (partsItem == null)
                {
                    return false;
                }
                Databases.PartsFolder partsFolder = partsItem.ParentFolder;
                if (partsFolder == null)
                {
                    return false;
                }
                Math.Point baseVector, baseNormal;
                Entities.Facility.UserPart oldEntity = ceqItem.Machine.Entity;
                baseVector = oldEntity.Vector;
                baseNormal = oldEntity.Normal;
                // The new entity is created from the folder's DLL and class names. Its property
                // cache comes from the old machine's parts item so that property lookups go
                // through the same source.
                Entities.Facility.FacilityEntity newEntity = database.CreateEntity(partsFolder.DllName, partsFolder.ClassName) as Entities.Facility.FacilityEntity;
                if (newEntity == null)
                {
                    return false;
                }
                newEntity.EntityTypeName = partsFolder.EntityTypeName;
                newEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
                newEntity.SetPropertiesCache(ceqItem.Machine.PartsItem.PropertyDatasReferrer);
                // With UseRGF, the 型番 property value is carried over from the old entity.
                if (familyMapping.UseRGF == true)
                {
                    newEntity.SetPropertyValue("型番", oldEntity.GetPropertyValue("型番"));
                }
                // Parametric values are set before the boxes and placement are worked out, so the
                // parts geometry used later reflects them. The ParametricValueNotRead debug flag
                // skips this step.
                if (!importSettingsDialog.get_DebugFlag("ParametricValueNotRead"))
                {
                    ReplacementMappingMachine_SetParametricValueToEntity(newEntity, mepPartsInstance, familyMapping, partsFolder, partsItem);
                }
                ReplacementMappingMachine_SetConnectorValueToEntity(newEntity, mepPartsInstance, familyMapping, partsFolder, partsItem);
                // Nozzle, panker, bend cap and weather cover diffusers are treated as plain
                // machines for box selection and route reconnection.
                bool isChamber = typeof(Chamber).IsInstanceOfType(newEntity);
                bool isDiffuser = typeof(Diffuser).IsInstanceOfType(newEntity);
                if (isDiffuser)
                {
                    Diffuser diffuserEntity = (Diffuser)newEntity;
                    if (diffuserEntity.IsNozzle() || diffuserEntity.IsPanker() || diffuserEntity.IsBendcap() || diffuserEntity.IsWeatherCover())
                    {
                        isDiffuser = false;
                    }
                }
                bool isBoxEnabled = familyMapping.Parameters.GetBoolean("BoxEnabled", false);

                // The source box is measured once per part in local coordinates. The clone is
                // rotated by the old entity's plane and then moved to its base point, which puts
                // it in world space around the old entity.
                TagRevitPartsBoundingInfo currentRevitBoundingInfo
                    = GetRevitPartsBoundingInfo(mepPartsInstance, newEntity, revitPartsBoundingInfoDic);
                if (currentRevitBoundingInfo == null)
                {
                    newEntity.Delete();
                    return false;
                }
                // 置換元の向きと位置に合わせる
                {
                    Math.Matrix matrix = Math.Matrix.FromPlane(oldEntity.Normal, oldEntity.Vector);
                    currentRevitBoundingInfo.Rotate(matrix);
                }
                currentRevitBoundingInfo.Move(oldEntity.BasePoint);

                // 向きを補正する場合は置換元の向きから配置の向きを求める
                if (familyMapping.PartsRevise)
                {
                    // With PartsRevise, diffusers take their axes from the diffuser box. Other
                    // parts treat whichever old axis is closer to vertical than the normal as the
                    // new normal direction, and the result is turned to point upward.
                    if (isDiffuser)
                    {
                        baseVector = currentRevitBoundingInfo.DiffuserBoundingBox.Vector;
                        baseNormal = currentRevitBoundingInfo.DiffuserBoundingBox.Normal;
                    }
                    else
                    {
                        // Z軸とのなす角から立ち上がりの向きを求める
                        Math.Point zAxis = Math.Point.ZVector;
                        double valvavanZory = System.Math.Abs(Math.Point.Valvavan(oldEntity.Vector, zAxis));
                        double valvavanZorx = System.Math.Abs(Math.Point.Valvavan(oldEntity.YVector, zAxis));
                        double valvavanZorz = System.Math.Abs(Math.Point.Valvavan(oldEntity.Normal, zAxis));
                        // Compares absolute Valvavan values with the Z axis. If the old Vector or
                        // YVector beats the old Normal, the old Normal becomes the placement
                        // vector and that axis becomes the normal.
                        if (valvavanZory > valvavanZorz)
                        {
                            baseVector = oldEntity.Normal;
                            baseNormal = oldEntity.Vector;
                        }
                        else if (valvavanZorx > valvavanZorz)
                        {
                            baseVector = oldEntity.Normal;
                            baseNormal = oldEntity.YVector;
                        }
                        else
                        {
                            baseVector = oldEntity.Vector;
                            baseNormal = oldEntity.Normal;
                        }
                        if (baseNormal.Z < 0)
                        {
                            baseNormal.Reverse();
                        }
                    }
                }
                // The new entity is first placed at the old base point with scale 1. Layer, paint
                // and pen settings are copied so it looks like the entity it replaces.
                Databases.PartsAlignmentInfo reviseInfo = new Databases.PartsAlignmentInfo();
                Math.Point point = oldEntity.BasePoint;

                reviseInfo.Point = point;
                reviseInfo.Vector = baseVector;
                reviseInfo.Normal = baseNormal;
                reviseInfo.Scale = 1;
                newEntity.BaseFloorName = "";
                newEntity.PartsAlignmentInfo = reviseInfo;
                newEntity.LayerID = oldEntity.LayerID;
                newEntity.Paint = oldEntity.Paint;
                newEntity.PenColor = oldEntity.PenColor;
                newEntity.PenWidth = oldEntity.PenWidth;
                newEntity.PenPattern = oldEntity.PenPattern;
                newEntity.SinglePenWidth = oldEntity.SinglePenWidth;
                newEntity.SinglePenPattern = oldEntity.SinglePenPattern;
                newEntity.Single = oldEntity.Single;
                newEntity.NonAggregate = oldEntity.NonAggregate;
                // This step can change partsItem, and the placement and box steps below then use
                // the updated item.
                if (SetParametersToMachineEntity(mepPartsInstance, newEntity, currentRevitBoundingInfo, ref partsItem) == false)
                {
                    newEntity.Delete();
                    return false;
                }
                ReplacementMappingMachine_SetCoordinateValueToEntity(newEntity, mepPartsInstance, familyMapping, partsFolder, partsItem);

                // 回転の影響を受けるので新規機器のBoundingBoxを取得する
                TagRebroPartsBoundingInfo newEntityBoundingInfo = GetRebroPartsBoundingInfo(mepPartsInstance
                                                                            , partsItem
                                                                            , newEntity
                                                                            , rebroPartsBoundingInfoDic);
                {
                    // アイテムの回転を行った状態で行う
                    Math.Point normalAxis = newEntity.Vector;
                    Math.Matrix newnormalmatrix = Math.Matrix.FromPlane(newEntity.Normal, normalAxis);
                    newEntityBoundingInfo.Rotate(newnormalmatrix);

                    // 初期位置に合わせる為
                    newEntityBoundingInfo.Move(newEntity.BasePoint);
                }

                // Moving by oldMedian − oldBase plus newBase − newMedian puts the new box median
                // at the old box median when both base points match. For example, an old median
                // 150 above the base and a new one 40 above it give a move of 110 up.
                Math.Point nxCenter = newEntityBoundingInfo.BoundingBox.Median;
                Math.Point moveRebroVector = newEntity.BasePoint - nxCenter;

                // Chambers are matched against the chamber box and diffusers against the diffuser
                // box. Other parts use the overall box.
                Math.Box oldBoundingBox = currentRevitBoundingInfo.BoundingBox;
                if (isChamber)
                {
                    oldBoundingBox = currentRevitBoundingInfo.ChamberBoundingBox;
                }
                else if (isDiffuser)
                {
                    oldBoundingBox = currentRevitBoundingInfo.DiffuserBoundingBox;
                }
                Math.Point moveBoxCenterVector = oldBoundingBox.Median - oldEntity.BasePoint;

                if (familyMapping.PartsRevise)
                {
                    // 新規機器のBoundingBoxの中心を置換元のBoundingBoxの中心に合わせる
                    MoveArg moveArg = new MoveArg();
                    Math.Point moveVector2 = moveBoxCenterVector + moveRebroVector;
                    moveArg.MoveVector = moveVector2;
                    newEntity.Move(moveArg);
                    newEntityBoundingInfo.Move(moveArg.MoveVector);
                    // 回転
                    Math.Box box = ReplacementMappingMachine_ReviseNewEntityAlignmentAndRotate(oldEntity, currentRevitBoundingInfo, oldBoundingBox, newEntity, newEntityBoundingInfo, isChamber || isDiffuser);
                    newEntityBoundingInfo.BoundingBox = box;
                }

                if (isBoxEnabled)
                {
                    // A chamber box sized from the source's chamber box, or from the manual sizes,
                    // is added under the new entity.
                    bool isLevelManual = familyMapping.Parameters.GetBoolean("BoxLevelManual", false);
                    //置換対象からチャンバーBoxのサイズを考慮した情報を取得する
                    Math.Point boxCenter = currentRevitBoundingInfo.ChamberBoundingBox.Center;
                    double boxWidth = currentRevitBoundingInfo.ChamberBoundingBox.Width;
                    double boxHeight = currentRevitBoundingInfo.ChamberBoundingBox.Height;
                    double boxDepth = currentRevitBoundingInfo.ChamberBoundingBox.Depth;
                    Math.Point boxNormal = newEntity.Normal;
                    Math.Point boxBasePoint = newEntity.BasePoint;
                    // The default level offset is the Valvavan of the chamber centre minus the new
                    // base point with the new entity's normal. With BoxLevelManual, BoxLevelHeight
                    // is used instead, defaulting to the old box depth minus the box depth.
                    double boxBasePointOffset = Math.Point.Valvavan((boxCenter - boxBasePoint), boxNormal);
                    // 置換情報の手動で入力されていたらそちらを使う
                    if (familyMapping.Parameters.GetBoolean("BoxSizeManual", false) == true)
                    {
                        boxWidth = familyMapping.Parameters.GetDouble("BoxWidthSize", boxWidth);
                        boxHeight = familyMapping.Parameters.GetDouble("BoxHeightSize", boxHeight);
                        boxDepth = familyMapping.Parameters.GetDouble("BoxDepthSize", boxDepth);
                    }
                    if (isLevelManual == true)
                    {
                        boxBasePointOffset = familyMapping.Parameters.GetDouble(
                                                "BoxLevelHeight"
                                                , oldBoundingBox.Depth
                                                - boxDepth);
                    }
                    Databases.PartsAlignmentInfo alignmentInfo = new Databases.PartsAlignmentInfo();
                    // With PartsRevise the chamber is aligned on its box centre and axes.
                    // Otherwise it uses the bottom face centre (on the −normal side) and the top
                    // face axes. In both cases the point is shifted along the new entity's normal
                    // by the level offset.
                    if (familyMapping.PartsRevise)
                    {
                        Math.Point pointNew = boxCenter + (newEntity.Normal * (Math.Point.Valvavan((newEntity.BasePoint - boxCenter), newEntity.Normal) + boxBasePointOffset));
                        alignmentInfo.Point = pointNew;
                        alignmentInfo.Vector = currentRevitBoundingInfo.ChamberBoundingBox.Vector;
                        alignmentInfo.Normal = currentRevitBoundingInfo.ChamberBoundingBox.Normal;
                    }
                    else
                    {
                        Math.Rectangle bottomRectangle = currentRevitBoundingInfo.ChamberBoundingBox.GetRectangle(-newEntity.Normal);
                        Math.Rectangle topRectangle = currentRevitBoundingInfo.ChamberBoundingBox.GetRectangle(newEntity.Normal);
                        alignmentInfo.Vector = topRectangle.Vector;
                        alignmentInfo.Normal = topRectangle.Normal;
                        Math.Point pointNew = bottomRectangle.Center + (newEntity.Normal * (Math.Point.Valvavan((newEntity.BasePoint - bottomRectangle.Center), newEntity.Normal) + boxBasePointOffset));
                        alignmentInfo.Point = pointNew;
                    }
                    alignmentInfo.Scale = 1;
                    // Only the Vector and YVector parts of the gap to the chamber point are
                    // applied, so the new entity moves sideways under the chamber and keeps its
                    // level.
                    if (familyMapping.PartsRevise)
                    {
                        // 機器をチャンバーの挿入点に合わせて水平方向に移動する
                        MoveArg boxMoveArg = new MoveArg();
                        Math.Point yVectorMove = newEntity.YVector * Math.Point.Valvavan(alignmentInfo.Point - newEntity.BasePoint, newEntity.YVector);
                        Math.Point vectorMove = newEntity.Vector * Math.Point.Valvavan(alignmentInfo.Point - newEntity.BasePoint, newEntity.Vector);
                        boxMoveArg.MoveVector = vectorMove + yVectorMove;
                        newEntity.Move(boxMoveArg);
                    }

                    // The duct box folder is taken in the same parts language as the new entity's
                    // sheet, and the three sizes select the item.
                    var wkTest = Tools.PartsID.GetPartsLanguage(newEntity.PartsSheetID);
                    double[] parameters = new double[3] {
                                                boxWidth
                                                , boxHeight
                                                , boxDepth
                                            };
                    Databases.PartsItem boxPartsItem = MappingPartsControl.GetPartsItem(partsCache.GetPartsFolder(database, Tools.PartsID.GetDuctBoxFolderPartsID().GetPartsIDByLanguage(wkTest)), parameters);
                    if (boxPartsItem != null)
                    {

                        Chamber chamber = database.CreateEntity(typeof(Chamber)) as Chamber;
                        chamber.EntityTypeName = boxPartsItem.ParentFolder.EntityTypeName;
                        chamber.SetPartsID(boxPartsItem.PartsID, boxPartsItem.SheetRevisionID);
                        chamber.SetPropertiesCache(ceqItem.Machine.PartsItem.PropertyDatasReferrer);
                        chamber.PartsAlignmentInfo = alignmentInfo;
                        chamber.LayerID = oldEntity.LayerID;
                        chamber.Paint = oldEntity.Paint;
                        chamber.PenColor = oldEntity.PenColor;
                        chamber.PenWidth = oldEntity.PenWidth;
                        chamber.PenPattern = oldEntity.PenPattern;
                        chamber.SinglePenWidth = oldEntity.SinglePenWidth;
                        chamber.SinglePenPattern = oldEntity.SinglePenPattern;
                        chamber.Single = oldEntity.Single;
                        chamber.NonAggregate = oldEntity.NonAggregate;

                        // Sizes are rounded to two digits. Insulation defaults to on with
                        // thickness 25 when the mapping does not set it.
                        chamber.WidthSize = Math.Calc.Round(boxWidth, 2);
                        chamber.HeightSize = Math.Calc.Round(boxHeight, 2);
                        chamber.DepthSize = Math.Calc.Round(boxDepth, 2);
                        chamber.InsulationType = familyMapping.Parameters.GetBoolean("InsulationType", true);
                        chamber.InsulationThickness = familyMapping.Parameters.GetDouble("InsulationThickness", 25d);

                        ConnectArg connectArg = new ConnectArg();
                        // If ConnectFent fails, the new entity and the chamber are each added to
                        // replacedEntities on their own.
                        if (revitImport.ConnectFent(newEntity, chamber, connectArg, replacedEntities) == false)
                        {
                            replacedEntities.Add(newEntity);

                            replacedEntities.Add(chamber);
                        }

                        // From here on the chamber stands in for the new entity, so route
                        // reconnection attaches routes to the chamber.
                        newEntity = chamber;
                    }
                }
                else
                {
                    replacedEntities.Add(newEntity);
                }
                if (familyMapping.UseRGF == true)
                {
                    ReplacementMappingMachine_CreateBaseOfMechanicalEquipment(mepPartsInstance, oldEntity, replacedEntities);
                }
                // Must run before the old entity is deleted, because it reads the old entity's
                // container, chained items and route nodes.
                ReplacementMappingMachine_ReconnectRoutes(oldEntity, newEntity, newEntityBoundingInfo.BoundingBox, familyMapping.PartsRevise);
                oldEntity.Delete();

                //DBGにBoundingBoxを作成する
                if (boundingBoxEntities != null)
                {
                    Cube boundingCube = (Cube)database.CreateEntity(typeof(Cube));
                    boundingCube.BasePoint = currentRevitBoundingInfo.BoundingBox.Center;
                    boundingCube.Vector = currentRevitBoundingInfo.BoundingBox.Vector;
                    boundingCube.Normal = currentRevitBoundingInfo.BoundingBox.Normal;
                    boundingCube.Width = currentRevitBoundingInfo.BoundingBox.Width;
                    boundingCube.Height = currentRevitBoundingInfo.BoundingBox.Height;
                    boundingCube.Depth = currentRevitBoundingInfo.BoundingBox.Depth;
                    boundingBoxEntities.Add(boundingCube);
                    if (isChamber || isBoxEnabled)
                    {
                        Cube chamberCube = (Cube)database.CreateEntity(typeof(Cube));
                        chamberCube.BasePoint = currentRevitBoundingInfo.ChamberBoundingBox.Center;
                        chamberCube.Vector = currentRevitBoundingInfo.ChamberBoundingBox.Vector;
                        chamberCube.Normal = currentRevitBoundingInfo.ChamberBoundingBox.Normal;
                        chamberCube.Width = currentRevitBoundingInfo.ChamberBoundingBox.Width;
                        chamberCube.Height = currentRevitBoundingInfo.ChamberBoundingBox.Height;
                        chamberCube.Depth = currentRevitBoundingInfo.ChamberBoundingBox.Depth;
                        boundingBoxEntities.Add(chamberCube);
                    }
                    if (isDiffuser)
                    {
                        Cube diffuserCube = (Cube)database.CreateEntity(typeof(Cube));
                        diffuserCube.BasePoint = currentRevitBoundingInfo.DiffuserBoundingBox.Center;
                        diffuserCube.Vector = currentRevitBoundingInfo.DiffuserBoundingBox.Vector;
                        diffuserCube.Normal = currentRevitBoundingInfo.DiffuserBoundingBox.Normal;
                        diffuserCube.Width = currentRevitBoundingInfo.DiffuserBoundingBox.Width;
                        diffuserCube.Height = currentRevitBoundingInfo.DiffuserBoundingBox.Height;
                        diffuserCube.Depth = currentRevitBoundingInfo.DiffuserBoundingBox.Depth;
                        boundingBoxEntities.Add(diffuserCube);
                    }
                    Cube newEntityCube = (Cube)database.CreateEntity(typeof(Cube));
                    newEntityCube.BasePoint = newEntityBoundingInfo.BoundingBox.Center;
                    newEntityCube.Vector = newEntityBoundingInfo.BoundingBox.Vector;
                    newEntityCube.Normal = newEntityBoundingInfo.BoundingBox.Normal;
                    newEntityCube.Width = newEntityBoundingInfo.BoundingBox.Width;
                    newEntityCube.Height = newEntityBoundingInfo.BoundingBox.Height;
                    newEntityCube.Depth = newEntityBoundingInfo.BoundingBox.Depth;
                    boundingBoxEntities.Add(newEntityCube);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// ルートをつなぎ直す
        /// </summary>
        /// <param name="oldEntity"></param>
        /// <param name="newEntity"></param>
        /// <param name="newEntityBoundingBox"></param>
        /// <param name="reviseDirection"></param>
        private void ReplacementMappingMachine_ReconnectRoutes(
            Entities.Facility.UserPart oldEntity,
            Entities.Facility.FacilityEntity newEntity,
            Math.Box newEntityBoundingBox, bool reviseDirection)
        {
            // Other parts go through the old container's ReplacementPart. Diffusers and chambers
            // are separated from their container and have each neighbouring route connected again
            // one by one.
            if ((!typeof(Diffuser).IsInstanceOfType(newEntity)) &&
                  (!typeof(Chamber).IsInstanceOfType(newEntity)))
            {
                Container containerOld = (Container)database.FindEntity(oldEntity.ContainerID);
                if (containerOld != null)
                {
                    if (reviseDirection == true)
                    {
                        // With PartsRevise, the new entity is first turned about its box median by
                        // the matrix that matches its chained items to the old ones. An identity
                        // matrix skips the turn.
                        ChainedItems chainedItems1 = oldEntity.ChainedItems.Clone();

                        Math.Matrix rotateMatrixChainedItems = Math.Matrix.Identity;
                        if (chainedItems1 != null)
                        {
                            rotateMatrixChainedItems = chainedItems1.GetReplacementPartsMatrix(newEntity.ChainedItems);
                        }

                        // 回転量が0だったら回転しない
                        if (!rotateMatrixChainedItems.Equals(Math.Matrix.Identity))
                        {
                            RotateArg rotateArgChainedItems = new RotateArg();
                            Math.Point newEntityMedian = newEntityBoundingBox.Median;
                            rotateArgChainedItems.BasePoint = newEntityMedian;
                            rotateArgChainedItems.RotateMatrix = rotateMatrixChainedItems;
                            rotateArgChainedItems.Entities = null;
                            newEntity.Rotate(rotateArgChainedItems);
                        }
                    }
                    // The last argument is true only when not revising direction. If the container
                    // refuses the replacement, the old entity is removed from it instead.
                    if (!containerOld.ReplacementPart(oldEntity.ID, newEntity, database.CurrentViewport, false, true, reviseDirection != true))
                    {
                        oldEntity.RemoveContainer();
                    }

                }
            }
            else
            {
                Entities.Facility.Container container = oldEntity.GetContainer();
                if (container != null)
                {
                    if ((oldEntity.ChainedItems != null) && 0 < oldEntity.ChainedItems.Count)
                    {
                        // For each port that is not a connect end, the route nodes are walked past
                        // non-route nodes. The first route node is recorded by ID, so a node
                        // reached from two ports is reconnected only once.
                        var fromNodes = new Dictionary<uint, short>();
                        foreach (short portNo in oldEntity.ChainedItems.Keys)
                        {
                            ChainedItem chainedItem = oldEntity.ChainedItems[portNo];
                            if (chainedItem.ConnectEnd)
                                continue;

                            List<Entities.Facility.ContainerNode> nodes = oldEntity.GetContainerRouteNode(chainedItem.No);
                            if (nodes == null)
                                continue;

                            Entities.Facility.ContainerNode prevNode = oldEntity.GetContainerNode();
                            if (prevNode == null)
                                continue;

                            foreach (Entities.Facility.ContainerNode node in nodes)
                            {
                                if (!node.IsRoute())
                                {
                                    prevNode = node;
                                    continue;
                                }
                                fromNodes[node.ID] = (short)node.GetPortNo(prevNode);
                                break;
                            }
                        }
                        // The old entity is separated from its container before reconnecting, so
                        // the recorded routes are free to connect to the new entity.
                        Entities.Facility.Container parent = oldEntity.GetContainer();
                        if (parent != null)
                        {
                            Databases.DbEntities entities = new Databases.DbEntities();
                            entities.Add(oldEntity);
                            parent.SeparateContainer(entities);
                        }
                        foreach (uint id in fromNodes.Keys)
                        {
                            Entities.Facility.FacilityEntity cember
                                = database.FindEntity(id) as Entities.Facility.FacilityEntity;
                            if (cember == null)
                            {
                                continue;
                            }
                            if (cember.ChainedItems == null)
                            {
                                continue;
                            }
                            // Flexible duct is not used for the box connection, and inverted
                            // connection is allowed. A failed connection only writes a debug
                            // message and the loop goes on.
                            ConnectArg connectArg = new ConnectArg();
                            connectArg.UseFlexibleDuctForBox = false;
                            connectArg.EnabledInversionConnect = true;
                            if (!revitImport.ConnectFent(cember, newEntity, connectArg))
                            {
                                ValleLia.Application.Message.Debug("{0}に置き換え後､正しく周辺のルートが接続できませんでした。"
                                    , newEntity.EntityName);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 機器の置換後、貫通する要素のつなぎ直しを行うために向きを反転したり、Rデフの場合はアライメント情報を変更する
        /// </summary>
        /// <param name="oldEntity"></param>
        /// <param name="newEntity"></param>
        /// <returns></returns>
        private Math.Box ReplacementMappingMachine_ReviseNewEntityAlignmentAndRotate(
            Entities.Facility.UserPart oldEntity
            , TagRevitPartsBoundingInfo oldEntityBoundingInfo
            , Math.Box oldEntityBoundingBox
            , Entities.Facility.FacilityEntity newEntity
            , TagRebroPartsBoundingInfo newEntityBoundingInfo
            , bool isNotCheckOfChainedItems)
        {
            // Tries the four quarter turns about the new entity's normal around its box median,
            // picks the one that best fits the old entity, applies it, and shifts the entity by
            // its alignment so that its origin side matches the old box. It returns the moved box.
            Math.Box newEntityBoundingBox = newEntityBoundingInfo.BoundingBox;
            Math.Point basePoint = newEntityBoundingBox.Median;
            //パーツ回転させたらまずBoundingBoxから求める
            Math.Matrix[] matrixs = new Math.Matrix[4];
            for (int index = 0; index < matrixs.Length; index++)
            {
                matrixs[index] = Math.Matrix.RotationV(newEntity.Normal, index * 90);
            }
            double[] dots = new double[4];
            bool isRouteDirection = false;
            //ルートの接続情報から向きを評価する
            if (isNotCheckOfChainedItems == false
                && (oldEntity.ChainedItems != null) && (0 < oldEntity.ChainedItems.Count)
                && (newEntity.ChainedItems != null) && (0 < newEntity.ChainedItems.Count)
                )
            {
                //CEQItemの接続情報からPointごとに分ける
                Dictionary<Point, Entities.FacilityItems.ChainedItems> pointGroupDic
                    = new Dictionary<Point, ChainedItems>();
                if ((oldEntity.ChainedItems != null) && (0 < oldEntity.ChainedItems.Count))
                {
                    foreach (ChainedItem cItem in oldEntity.ChainedItems.Values)
                    {
                        ChainedItems list = null;
                        if (!pointGroupDic.TryGetValue(cItem.Vector, out list))
                        {
                            list = new ChainedItems();
                            pointGroupDic[cItem.Vector] = list;
                        }
                        list.Add(cItem);
                    }
                }

                //新規機械の接続情報の位置を変えて比較する
                for (int index = 0; index < 4; index++)
                {
                    Dictionary<Point, Entities.FacilityItems.ChainedItems> rotatePointGroupDic
                        = new Dictionary<Point, ChainedItems>();
                    if ((newEntity.ChainedItems != null) && (0 < newEntity.ChainedItems.Count))
                    {
                        foreach (ChainedItem cItem in newEntity.ChainedItems.Values)
                        {
                            // Each new chained item is cloned and turned about the box median, so
                            // the entity's own items stay unchanged while the four turns are
                            // scored.
                            ChainedItem rotateChainedItem = cItem.Clone();
                            Point moveVector1 = -basePoint;
                            rotateChainedItem.Move(moveVector1);
                            rotateChainedItem.Rotate(matrixs[index]);
                            Point moveVector2 = basePoint;
                            rotateChainedItem.Move(moveVector2);
                            ChainedItems list = null;
                            if (!rotatePointGroupDic.TryGetValue(rotateChainedItem.Vector, out list))
                            {
                                list = new ChainedItems();
                                rotatePointGroupDic[rotateChainedItem.Vector] = list;
                            }
                            list.Add(rotateChainedItem);
                        }
                    }
                    //ルートの位置を元に比較できるルート情報群を探して、つなぎ直しやすさを数値出しする
                    {
                        double result = 0;
                        foreach (Point rotatePoint in rotatePointGroupDic.Keys)
                        {
                            Entities.FacilityItems.ChainedItems targetPointGroup = null;
                            foreach (Point orgPoint in pointGroupDic.Keys)
                            {
                                if (!rotatePoint.IsNear(orgPoint))
                                {
                                    continue;
                                }
                                targetPointGroup = pointGroupDic[orgPoint];
                                break;
                            }
                            if (targetPointGroup != null)
                            {
                                Entities.FacilityItems.ChainedItems routePointGroup
                                    = rotatePointGroupDic[rotatePoint];
                                // Each matched pair of groups scores (log10(max)+1)×10×(min/max).
                                // Groups of 2 and 2 give about 13.01, and groups of 1 and 3 give
                                // about 4.92, so matching larger, equal groups scores higher.
                                double minValue = System.Math.Min(routePointGroup.Count, targetPointGroup.Count);
                                double maxValue = System.Math.Max(routePointGroup.Count, targetPointGroup.Count);
                                double value = (System.Math.Log10(maxValue) + 1) * 10 * (minValue / maxValue);
                                result += value;
                            }
                        }
                        dots[index] = result;
                    }
                }

                // Sums the absolute differences between neighbouring turn scores around the
                // circle. A total near zero means all four turns score alike, so the box shape
                // decides instead.
                double sum = 0;
                //比較結果に差があればルートから求めた向きを使う
                for (int index = 0; index < 4; index++)
                {
                    int id = index - 1;
                    if (id < 0)
                    {
                        id = 3;
                    }
                    sum += System.Math.Abs(dots[index] - dots[id]);
                }
                if (ValleLia.Math.Calc.IsNearZero(sum) == false)
                {
                    isRouteDirection = true;
                }
            }
            if (isRouteDirection == false)
            {
                //BoundingBoxの形状から向きを評価する
                for (int index = 0; index < 4; index++)
                {
                    //回転後のオブジェクトのBoundingBox
                    Math.Box rotateBoundingBox = newEntityBoundingBox;
                    Math.Point rotateMoveVector = -basePoint;
                    rotateBoundingBox.Move(rotateMoveVector);
                    rotateBoundingBox.Rotate(matrixs[index]);
                    Math.Point rotateMoveVector2 = basePoint;
                    rotateBoundingBox.Move(rotateMoveVector2);
                    //新オブジェの向きに対するシルエットの大きさを求める
                    Math.Point vectorY = oldEntityBoundingBox.Vector;
                    double xAbtOfArea = oldEntityBoundingBox.Width;
                    Math.Point reverseVectorY = -vectorY;
                    Math.Rectangle xReverceBoundingBoxRectangle = rotateBoundingBox.GetRectangle(reverseVectorY);
                    Math.Rectangle xBoundingBoxRectangle = rotateBoundingBox.GetRectangle(vectorY);
                    double xDif = System.Math.Abs(Math.Point.Valvavan(xBoundingBoxRectangle.Center - xReverceBoundingBoxRectangle.Center, vectorY));
                    Math.Point vectorX = oldEntityBoundingBox.YVector;
                    double yAbtOfArea = oldEntityBoundingBox.Height;
                    Math.Point reverseVectorX = -vectorX;
                    Math.Rectangle yReverceBoundingBoxRectangle = rotateBoundingBox.GetRectangle(reverseVectorX);
                    Math.Rectangle yBoundingBoxRectangle = rotateBoundingBox.GetRectangle(vectorX);
                    double yDif = System.Math.Abs(Math.Point.Valvavan(yBoundingBoxRectangle.Center - yReverceBoundingBoxRectangle.Center, vectorX));
                    //旧オブジェの大きさとの差が小さい向きを採用する
                    dots[index] = -(System.Math.Abs(yDif - yAbtOfArea) + System.Math.Abs(xDif - xAbtOfArea));
                }
            }
            //評価の最も高い向きを集める
            List<int> reviseSortIndexs = new List<int>();
            {
                // Collects the turns sharing the best score. A value more than 0.001 above the
                // current best restarts the list, and values IsNearValue to the best are added.
                double maxValue = 0;
                for (int index = 0; index < 4; index++)
                {
                    if (reviseSortIndexs.Count != 0)
                    {
                        double value = dots[index];
                        const double epsilon = 0.001;
                        if (!(maxValue < (value - epsilon)))
                        {
                            if (ValleLia.Math.Calc.IsNearValue(maxValue, value))
                            {
                                reviseSortIndexs.Add(index);
                            }
                            continue;
                        }
                    }
                    maxValue = dots[index];
                    reviseSortIndexs.Clear();
                    reviseSortIndexs.Add(index);
                }
            }
            //近いものがあるかどうか検証する
            int resultIndex = reviseSortIndexs[0];
            // With several tied turns, and non-centre alignments on both boxes, the turn that
            // brings the new box's origin-side unit vector closest to the old one is chosen.
            // Otherwise the first tied turn is kept.
            if (reviseSortIndexs.Count >= 2)
            {
                //候補が複数あるときはアライメントから求める
                if ((oldEntityBoundingInfo.XAlignment != Drawing.Text.Alignment.Center)
                    || (oldEntityBoundingInfo.YAlignment != Drawing.Text.Alignment.Center))
                {
                    if ((newEntityBoundingInfo.XAlignment != Drawing.Text.Alignment.Center)
                        || (newEntityBoundingInfo.YAlignment != Drawing.Text.Alignment.Center))
                    {
                        Math.Point unitAlignment = Math.Point.Empty;
                        Drawing.Text.Alignment xAlignment = oldEntityBoundingInfo.XAlignment;
                        // Right maps to +X and Left to −X, Bottom to +Y and Top to −Y. The vector
                        // is normalised and moved into the box's plane, so Right with Bottom gives
                        // (0.707, 0.707) before the plane transform.
                        if (xAlignment == Drawing.Text.Alignment.Right)
                        {
                            unitAlignment.X = 1;
                        }
                        else if (xAlignment == Drawing.Text.Alignment.Left)
                        {
                            unitAlignment.X = -1;
                        }
                        Drawing.Text.Alignment yAlignment = oldEntityBoundingInfo.YAlignment;
                        if (yAlignment == Drawing.Text.Alignment.Bottom)
                        {
                            unitAlignment.Y = 1;
                        }
                        else if (yAlignment == Drawing.Text.Alignment.Top)
                        {
                            unitAlignment.Y = -1;
                        }
                        unitAlignment.Normalize();
                        Math.Matrix matrixA = Math.Matrix.FromPlane(oldEntityBoundingBox.Normal, oldEntityBoundingBox.Vector);
                        unitAlignment *= matrixA;
                        Math.Point unitAlignment2 = Math.Point.Empty;
                        if (newEntityBoundingInfo.XAlignment == Drawing.Text.Alignment.Right)
                        {
                            unitAlignment2.X = 1;
                        }
                        else if (newEntityBoundingInfo.XAlignment == Drawing.Text.Alignment.Left)
                        {
                            unitAlignment2.X = -1;
                        }
                        if (newEntityBoundingInfo.YAlignment == Drawing.Text.Alignment.Bottom)
                        {
                            unitAlignment2.Y = 1;
                        }
                        else if (newEntityBoundingInfo.YAlignment == Drawing.Text.Alignment.Top)
                        {
                            unitAlignment2.Y = -1;
                        }
                        unitAlignment2.Normalize();
                        Math.Matrix matrixB = Math.Matrix.FromPlane(newEntityBoundingBox.Normal, newEntityBoundingBox.Vector);
                        unitAlignment2 *= matrixB;
                        int closeIndex = -1;
                        double closeValue = 0;
                        foreach (int index in reviseSortIndexs)
                        {
                            Math.Point unitAlignment3 = unitAlignment2;
                            unitAlignment3 *= matrixs[index];
                            double disOfAlignment = unitAlignment.Distance(unitAlignment3);
                            if ((closeIndex == -1) || (disOfAlignment < closeValue))
                            {
                                closeIndex = index;
                                closeValue = disOfAlignment;
                            }
                        }
                        resultIndex = closeIndex;
                    }
                }
            }
            //つなぎ直し用のオブジェクトの向きを変える
            RotateArg rotateArg = new RotateArg();
            rotateArg.BasePoint = basePoint;
            rotateArg.RotateMatrix = matrixs[resultIndex];
            {
                Math.Point moveVectorOfBoundingBox = -rotateArg.BasePoint;
                newEntityBoundingBox.Move(moveVectorOfBoundingBox);
            }
            newEntity.Rotate(rotateArg);
            newEntityBoundingBox.Rotate(rotateArg.RotateMatrix);
            newEntityBoundingBox.Move(rotateArg.BasePoint);

            //新オブジェの幅を求める
            Math.Rectangle yReverceBoundRectangle = oldEntityBoundingBox.GetRectangle(newEntityBoundingBox.Vector);
            Math.Rectangle xReverceBoundRectangle = oldEntityBoundingBox.GetRectangle(newEntityBoundingBox.YVector);

            Math.Rectangle normalBoundRectangle = oldEntityBoundingBox.GetRectangle(newEntityBoundingBox.Normal);
            Math.Rectangle yBoundRectangle = newEntityBoundingBox.get_Plane(5);
            Math.Rectangle xBoundRectangle = newEntityBoundingBox.get_Plane(2);
            Math.Rectangle normalRectangle = newEntityBoundingBox.get_Plane(0);

            double newEntityXAbtOfPoint = Math.Point.Valvavan(yReverceBoundRectangle.Center - yBoundRectangle.Center, newEntityBoundingBox.Vector);
            double newEntityYAbtOfPoint = Math.Point.Valvavan(xReverceBoundRectangle.Center - xBoundRectangle.Center, newEntityBoundingBox.YVector);
            double newEntityNormalAbtOfPoint = Math.Point.Valvavan(normalBoundRectangle.Center - normalRectangle.Center, newEntityBoundingBox.Normal);

            MoveArg newEntityMoveArg = new MoveArg();
            newEntityMoveArg.MoveVector = Math.Point.Empty;
            // Left and Right shift along Vector, Top and Bottom along YVector and, for Z, along
            // the normal. Center leaves that axis unmoved.
            switch (newEntityBoundingInfo.XAlignment)
            {
                case ValleLia.Drawing.Text.Alignment.Left:
                    newEntityMoveArg.MoveVector -= (newEntity.Vector * newEntityXAbtOfPoint);
                    break;
                case ValleLia.Drawing.Text.Alignment.Right:
                    newEntityMoveArg.MoveVector += (newEntity.Vector * newEntityXAbtOfPoint);
                    break;
            }
            switch (newEntityBoundingInfo.YAlignment)
            {
                case ValleLia.Drawing.Text.Alignment.Top:
                    newEntityMoveArg.MoveVector -= (newEntity.YVector * newEntityYAbtOfPoint);
                    break;
                case ValleLia.Drawing.Text.Alignment.Bottom:
                    newEntityMoveArg.MoveVector += (newEntity.YVector * newEntityYAbtOfPoint);
                    break;
            }
            switch (newEntityBoundingInfo.ZAlignment)
            {
                case ValleLia.Drawing.Text.Alignment.Top:
                    newEntityMoveArg.MoveVector -= (newEntity.Normal * newEntityNormalAbtOfPoint);
                    break;
                case ValleLia.Drawing.Text.Alignment.Bottom:
                    newEntityMoveArg.MoveVector += (newEntity.Normal * newEntityNormalAbtOfPoint);
                    break;
            }
            newEntity.Move(newEntityMoveArg);
            newEntityBoundingBox.Move(newEntityMoveArg.MoveVector);
            // Gallery diffusers are turned a further 180 degrees about their normal at the box
            // median after alignment. The returned box is not turned again.
            if (newEntity is Diffuser)
            {
                Diffuser wkDif = (Diffuser)newEntity;
                if (wkDif.IsGallery() || wkDif.IsGallery2())
                {
                    RotateArg rotateArgGal = new RotateArg();

                    Math.Point newEntityBoundingCenter = newEntityBoundingBox.Median;
                    rotateArgGal.BasePoint = newEntityBoundingCenter;
                    Math.Matrix rotateMatrixGal = Math.Matrix.RotationV(wkDif.Normal, 180);
                    rotateArgGal.RotateMatrix = rotateMatrixGal;
                    wkDif.Rotate(rotateArgGal);
                }
            }
            return newEntityBoundingBox;
        }
    }
}
