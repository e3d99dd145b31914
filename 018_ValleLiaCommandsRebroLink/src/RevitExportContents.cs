/*
 * Builds the in-memory export model (RevitContents) from drawing entities, one entity per call.
 * Callers first run AddMEPFamily on entities that may become MEP family instances, then AddElement
 * on each entity. AddElement reads the entity-to-family mapping that only AddMEPFamily records;
 * without that mapping it falls back through the route, parts, general and space builders. Shared
 * records are created on first use and cached in keyed dictionaries so repeat entities reuse them:
 * levels, layers, categories, families, system types, systems, route types, parts geometry and
 * parameter orders. Most new records take their collection's Count + 1 as a 1-based ID, and
 * connectors are indexed so later code can resolve them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Commands.RebroLink;
using ValleLia.Commands.RebroLink.RevitEnum;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Geometries;
using RebroLinkForRevit.Elements;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using StringCollection = System.Collections.Specialized.StringCollection;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.RebroLink
{
    public partial class RevitExportContents
    {
        /// <summary>
        /// Owner command. It supplies lookups this class cannot compute itself: layers, material
        /// colors, refrigerant diameters, flexible and wedge entity lists, the aggregate-data cache
        /// and the parts cache.
        /// </summary>
        private RevitExport commandExport = null;
        /// <summary>
        /// Export options. Read for DivideLevel, EnablePartsInstance, base floor names and floor
        /// heights; its concrete type also decides whether zones become general elements or spaces.
        /// </summary>
        private RevitExportSettings exportSettings = null;
        /// <summary>
        /// Filled once from exportSettings.DivideLevel in the constructor and only passed on to
        /// AddElementExFunc for each element.
        /// </summary>
        private ValleLia.Math.DivideSetting divideSetting = null;

        /// <summary>
        /// The model being filled. Every Add method writes into its collections, and Contents hands
        /// it back to the caller.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitContents revitContents = null;

        /// <summary>
        /// Maps a base floor name to a RevitLevel ID. Levels are created on first use with
        /// elevation 0.
        /// </summary>
        private Dictionary<string, int> levelsDictionary;
        /// <summary>
        /// Next sequence number for each two-letter connector prefix, for example "PR". Both
        /// GetNewConnectorGuid overloads read and advance it.
        /// </summary>
        private Dictionary<string, int> newConnectorNumbers;

        /// <summary>
        /// Connector lookup keyed "ExternalID.EntityID.ConnectorNo". Wedge connectors use negative
        /// numbers (-1, -2, ...) in the last part so they are told apart from one another.
        /// </summary>
        private Dictionary<string, RebroLinkForRevit.Documents.RevitConnector> connectorsDictionary;

        /// <summary>
        /// MEP families keyed by folder ID, bunrui key, group key and family name joined with
        /// backslashes. Each value is the same object stored in revitContents.MEPFamilies.
        /// </summary>
        private Dictionary<string, RebroLinkForRevit.Documents.RevitMEPFamily> familiesDictionary = null;

        /// <summary>
        /// Piping or mechanical systems keyed by purpose external ID, purpose ID and container ID,
        /// so each container of one purpose gets its own system.
        /// </summary>
        private Dictionary<string, RebroLinkForRevit.Documents.RevitMEPSystem> systemsDictionary = null;
        /// <summary>
        /// System types keyed by purpose kind, then the purpose category name when it is
        /// registered, then the purpose name.
        /// </summary>
        private Dictionary<string, RebroLinkForRevit.Documents.RevitMEPSystemType> systemTypesDictionary = null;

        /// <summary>
        /// Route types keyed by the parts-subset folder key plus the subset name.
        /// </summary>
        private Dictionary<string, RebroLinkForRevit.Documents.RevitMEPRouteType> routeTypesDictionary = null;

        /// <summary>
        /// Maps external ID, then entity ID, to the 1-based RevitElement ID. Zero is never stored,
        /// so ConvertToElementID can use 0 to mean "not exported".
        /// </summary>
        private Dictionary<uint, Dictionary<uint, int>> elementsDictionary;
        /// <summary>
        /// Caches, per external ID and layer ID, the RevitLayer chosen for that layer. An entry is
        /// added only when the export command finds the layer.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, RebroLinkForRevit.Documents.RevitLayer>> layersDictionary;

        /// <summary>
        /// Family and type IDs that AddMEPFamily chose for each entity, keyed by external ID then
        /// entity ID. An entity absent here is never exported as an MEP family instance.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, MEPFamilyID>> mepFamilyOfEntities;

        /// <summary>
        /// For each property category, the first PropertyInfo met in Application.PropertyInfos. Its
        /// SortNo is the base that AddParameterOrder adds offsets to.
        /// </summary>
        private Dictionary<string, PropertyInfo> firstPropertyOfCategories = null;
        /// <summary>
        /// Last offset AddParameterOrder handed out per category. An absent entry means no offset
        /// has been used yet, so the next one is 0.
        /// </summary>
        private Dictionary<string, int> nextOrderIndexs = null;

        /// <summary>
        /// The pair of IDs AddMEPFamily stores for each entity. Both start at 0, and a TypeID of 0
        /// stays when the family has no type names.
        /// </summary>
        private class MEPFamilyID
        {
            public int FamilyID;
            public int TypeID;

            public MEPFamilyID()
            {
                FamilyID = 0;
                TypeID = 0;
            }
        }

        /// <summary>
        /// Orders (category, parameter key) pairs for display. It sorts first by the category's
        /// position in a category list, then by the key's position in that category's key list, and
        /// compares the text when positions are unknown.
        /// </summary>
        private class PropertyComparer : IComparer<Tuple<string, string>>
        {
            /// <summary>
            /// Rank given to anything missing from the order lists, so it sorts after all listed
            /// items.
            /// </summary>
            private const int NotFoundIndex = 1000000;

            private StringCollection propertyCategoryOrder;
            private Dictionary<string, StringCollection> propertyIDOrderByCategories;

            public PropertyComparer(StringCollection propertyCategoryOrder, Dictionary<string, StringCollection> propertyIDOrderByCategories)
            {
                this.propertyCategoryOrder = propertyCategoryOrder;
                this.propertyIDOrderByCategories = propertyIDOrderByCategories;
            }

            /// <summary>
            /// Returns a difference of ranks: negative means x first. Example: with categories
            /// ["Common", "Parts"], comparing ("Parts", k1) with ("Common", k2) gives 1 - 0 = 1, so
            /// Common comes first. An unlisted category gets 1000000 and sorts behind both.
            /// </summary>
            public virtual int Compare(Tuple<string, string> x, Tuple<string, string> y)
            {
                if (x.Item1 == y.Item1)
                {
                    int xIndex = NotFoundIndex;
                    StringCollection xIDs = null;
                    if (this.propertyIDOrderByCategories.TryGetValue(x.Item1, out xIDs))
                    {
                        xIndex = xIDs.IndexOf(x.Item2);
                    }

                    int yIndex = NotFoundIndex;
                    StringCollection yIDs = null;
                    if (this.propertyIDOrderByCategories.TryGetValue(y.Item1, out yIDs))
                    {
                        yIndex = yIDs.IndexOf(y.Item2);
                    }

                    // Keys are compared as strings only when neither category has a key list;
                    // otherwise the rank difference decides.
                    if (xIndex == NotFoundIndex && yIndex == NotFoundIndex)
                    {
                        return x.Item2.CompareTo(y.Item2);
                    }

                    return xIndex - yIndex;
                }

                // Different categories rank by their position in the category list, and IndexOf's
                // -1 is mapped to NotFoundIndex so unlisted categories go last.
                int xCategoryIndex = this.propertyCategoryOrder.IndexOf(x.Item1);
                if (xCategoryIndex < 0)
                {
                    xCategoryIndex = NotFoundIndex;
                }

                int yCategoryIndex = this.propertyCategoryOrder.IndexOf(y.Item1);
                if (yCategoryIndex < 0)
                {
                    yCategoryIndex = NotFoundIndex;
                }

                // Two unlisted categories are ordered by their names.
                if (xCategoryIndex == NotFoundIndex && yCategoryIndex == NotFoundIndex)
                {
                    return x.Item1.CompareTo(y.Item1);
                }

                return xCategoryIndex - yCategoryIndex;
            }
        }

        /// <summary>
        /// Maps a layer name to its RevitLayer and is shared across external IDs, so same-named
        /// layers from different sources export as one layer.
        /// </summary>
        private Dictionary<string, RebroLinkForRevit.Documents.RevitLayer> revitLayerOfNames;

        /// <summary>
        /// Used as a set of element IDs (the value is always true) whose route entity does not
        /// display primitives. RemoveZeroRouteElements drops these elements from the output.
        /// </summary>
        private Dictionary<int, bool> zeroRouteElements = null;

        /// <summary>
        /// Starts every cache empty and precomputes firstPropertyOfCategories. The caches and ID
        /// counters are never reset, so a second export through the same instance continues the
        /// numbering and reuses earlier records.
        /// </summary>
        public RevitExportContents(RevitExport commandExport, RevitExportSettings exportSettings)
        {
            this.commandExport = commandExport;
            this.exportSettings = exportSettings;

            this.divideSetting = new DivideSetting();
            // Fills divideSetting from the configured divide level. This class only forwards the
            // result and never reads it.
            ValleLia.Tools.ShadingSettings.SetDivideSetting(this.exportSettings.DivideLevel, this.divideSetting);
            this.revitContents = new RebroLinkForRevit.Documents.RevitContents();

            this.levelsDictionary = new Dictionary<string, int>();
            this.newConnectorNumbers = new Dictionary<string, int>();

            this.connectorsDictionary = new Dictionary<string, RebroLinkForRevit.Documents.RevitConnector>();

            this.familiesDictionary = new Dictionary<string, RebroLinkForRevit.Documents.RevitMEPFamily>();
            this.systemsDictionary = new Dictionary<string, RebroLinkForRevit.Documents.RevitMEPSystem>();
            this.systemTypesDictionary = new Dictionary<string, RebroLinkForRevit.Documents.RevitMEPSystemType>();
            this.routeTypesDictionary = new Dictionary<string, RebroLinkForRevit.Documents.RevitMEPRouteType>();

            this.elementsDictionary = new Dictionary<uint, Dictionary<uint, int>>();
            this.layersDictionary = new Dictionary<uint, Dictionary<uint, RebroLinkForRevit.Documents.RevitLayer>>();

            this.mepFamilyOfEntities = new Dictionary<uint, Dictionary<uint, MEPFamilyID>>();

            this.nextOrderIndexs = new Dictionary<string, int>();

            this.revitLayerOfNames = new Dictionary<string, RebroLinkForRevit.Documents.RevitLayer>();

            this.zeroRouteElements = new Dictionary<int, bool>();
            this.firstPropertyOfCategories = new Dictionary<string, PropertyInfo>();
            // Keeps only the first info for each CategoryID in enumeration order and skips later
            // infos of the same category. That order therefore decides which SortNo becomes the
            // category's base.
            foreach (PropertyInfo f in Application.PropertyInfos.Values)
            {
                if (this.firstPropertyOfCategories.ContainsKey(f.CategoryID))
                    continue;

                this.firstPropertyOfCategories[f.CategoryID] = f;
            }
        }

        /// <summary>
        /// The model built so far; it grows with every Add call.
        /// </summary>
        public RebroLinkForRevit.Documents.RevitContents Contents
        {
            get
            {
                return this.revitContents;
            }
        }

        /// <summary>
        /// Connectors indexed as in connectorsDictionary, for callers that resolve connections once
        /// all elements are added.
        /// </summary>
        public Dictionary<string, RebroLinkForRevit.Documents.RevitConnector> ConnectorsDictionary
        {
            get
            {
                return this.connectorsDictionary;
            }
        }

        /// <summary>
        /// Level name to level ID, as filled by AddElement.
        /// </summary>
        public Dictionary<string, int> LevelsDictionary
        {
            get
            {
                return this.levelsDictionary;
            }
        }

        /// <summary>
        /// Builds a connector name of the form "XY_nnnnnn". X comes from the size's service (E, D,
        /// P or U), Y from its cross-section group (R, S, O or F), and the number is a six-digit
        /// counter kept per prefix. Example: the first two calls for a pipe size give "PR_000001"
        /// and "PR_000002". Each test chain stops at its first match, so a size that passes an
        /// earlier test takes that letter.
        /// </summary>
        public string GetNewConnectorGuid(ChainedItem chainedItem)
        {
            string guid = "";

            if (chainedItem.Size.IsElCategory())
            {
                guid += "E";
            }
            else if (chainedItem.Size.IsDuctCategory())
            {
                guid += "D";
            }
            else if (chainedItem.Size.IsPipeCategory())
            {
                guid += "P";
            }
            else
            {
                guid += "U";
            }

            // Pipes, spiral, circular and vinyl ducts, and electric pipes share 'R'. The
            // refrigerant test is reached only when none of these matched.
            if (chainedItem.Size.IsPipeCategory() ||
                chainedItem.Size.IsSpiralDuctCategory() || chainedItem.Size.IsCircleDuctCategory() ||
                chainedItem.Size.IsVinylDuctCategory() ||
                chainedItem.Size.IsElPipeCategory())
            {
                guid += "R";
            }
            else if (chainedItem.Size.IsRectDuctCategory() ||
                chainedItem.Size.IsElRackCategory())
            {
                guid += "S";
            }
            else if (chainedItem.Size.IsRefrigerantPipeCategory())
            {
                guid += "O";
            }
            else
            {
                guid += "F";
            }

            // The counter starts at 1 for an unseen prefix. The stored value is always the next
            // number to hand out, so numbers never repeat within a prefix for the life of this
            // instance.
            int connectorNumber = 0;
            if (!this.newConnectorNumbers.TryGetValue(guid, out connectorNumber))
            {
                connectorNumber = 1;
                this.newConnectorNumbers[guid] = connectorNumber;
            }
            this.newConnectorNumbers[guid] = this.newConnectorNumbers[guid] + 1;

            // "D6" pads with zeros to at least six digits: 42 becomes "000042", and numbers above
            // 999999 simply get longer.
            return guid + "_" + connectorNumber.ToString("D6");
        }

        /// <summary>
        /// Same naming scheme as the ChainedItem overload, but the letters come from the
        /// PartsChainedItem flags and its SizeType. Both overloads draw on the same counters, so a
        /// prefix's numbers stay unique across both.
        /// </summary>
        public string GetNewConnectorGuid(PartsChainedItem chainedItem)
        {
            string guid = "";

            if (chainedItem.IsElectric)
            {
                guid += "E";
            }
            else if (chainedItem.IsDuct)
            {
                guid += "D";
            }
            else if (chainedItem.IsPipe)
            {
                guid += "P";
            }
            else
            {
                guid += "U";
            }

            // Nominal and associated diameters map to 'R', channel numbers to 'S', and outer and
            // flare diameters to 'O'. Any other size type gets 'F'.
            if (chainedItem.SizeType == PartsChainedItem.SizeTypes.DiameterNominal ||
                chainedItem.SizeType == PartsChainedItem.SizeTypes.DiameterAssociated)
            {
                guid += "R";
            }
            else if (chainedItem.SizeType == PartsChainedItem.SizeTypes.ChannelNO)
            {
                guid += "S";
            }
            else if (chainedItem.SizeType == PartsChainedItem.SizeTypes.DiameterOuter ||
                chainedItem.SizeType == PartsChainedItem.SizeTypes.OuterDiameterFlare)
            {
                guid += "O";
            }
            else
            {
                guid += "F";
            }

            int connectorNumber = 0;
            if (!this.newConnectorNumbers.TryGetValue(guid, out connectorNumber))
            {
                connectorNumber = 1;
                this.newConnectorNumbers[guid] = connectorNumber;
            }
            this.newConnectorNumbers[guid] = this.newConnectorNumbers[guid] + 1;

            return guid + "_" + connectorNumber.ToString("D6");
        }

        /// <summary>
        /// Maps the size category to a connector shape. Rectangular ducts and round duct kinds are
        /// told apart, and electric racks and ducts become cable tray. Categories that pass none of
        /// the tests keep the Pipe default.
        /// </summary>
        public RebroLinkForRevit.Documents.RevitConnectorTypes GetConnectorType(ChainedItem chainedItem)
        {
            RebroLinkForRevit.Documents.RevitConnectorTypes connectorType = RebroLinkForRevit.Documents.RevitConnectorTypes.Pipe;

            if (chainedItem.Size.IsPipeCategory())
            {
                connectorType = RebroLinkForRevit.Documents.RevitConnectorTypes.Pipe;
            }
            else if (chainedItem.Size.IsRectDuctCategory())
            {
                connectorType = RebroLinkForRevit.Documents.RevitConnectorTypes.RectDuct;
            }
            else if (chainedItem.Size.IsSpiralDuctCategory() || chainedItem.Size.IsCircleDuctCategory() ||
                chainedItem.Size.IsVinylDuctCategory())
            {
                connectorType = RebroLinkForRevit.Documents.RevitConnectorTypes.CircleDuct;
            }
            else if (chainedItem.Size.IsElRackCategory() ||
                chainedItem.Size.IsElDuctCategory())
            {
                connectorType = RebroLinkForRevit.Documents.RevitConnectorTypes.CableTray;
            }
            else if (chainedItem.Size.IsElPipeCategory())
            {
                connectorType = RebroLinkForRevit.Documents.RevitConnectorTypes.Conduit;
            }

            return connectorType;
        }

        /// <summary>
        /// Produces the two connector dimensions. Ordinary sizes copy Value1 and Value2.
        /// Refrigerant pipe 2 and 3 categories use one diameter for both values: the larger of
        /// Width and Height, or, when that is below 1.0, the diameter the export command derives
        /// from the size.
        /// </summary>
        public RebroLinkForRevit.Documents.RevitConnectorSize GetConnectorSize(ChainedItem chainedItem)
        {
            RebroLinkForRevit.Documents.RevitConnectorSize connectorSize = new RebroLinkForRevit.Documents.RevitConnectorSize();

            if (!chainedItem.Size.IsRefrigerantPipe2Category() && !chainedItem.Size.IsRefrigerantPipe3Category())
            {
                connectorSize.Size1 = chainedItem.Size.Value1;
                connectorSize.Size2 = chainedItem.Size.Value2;

                // Each dimension is raised to at least 1.0; for example, a Value1 of 0.5 or 0
                // exports as 1.0.
                if (connectorSize.Size1 < 1.0)
                {
                    connectorSize.Size1 = 1.0;
                }
                if (connectorSize.Size2 < 1.0)
                {
                    connectorSize.Size2 = 1.0;
                }
            }
            else
            {
                double diameter = System.Math.Max(chainedItem.Size.Width, chainedItem.Size.Height);
                if (diameter < 1.0)
                {
                    diameter = this.commandExport.GetRefrigerantPipeDiameter(chainedItem.Size);
                }
                connectorSize.Size1 = diameter;
                connectorSize.Size2 = diameter;
            }

            return connectorSize;
        }

        /// <summary>
        /// Gives parameterKey one display order number in revitContents.ParameterOrders. A key that
        /// already has an order is left alone, so the first entity that produces a key fixes its
        /// position. The ent argument is not read.
        /// </summary>
        public void AddParameterOrder(ValleLia.Databases.DbEntity ent, string parameterKey, bool isMEPFamily)
        {
            if (this.revitContents.ParameterOrders.ContainsKey(parameterKey))
                return;

            PropertyInfo firstInfo = null;
            // Keys look like "Category.Name"; a key without a valvavan gets no order.
            string[] nameAndCaption = parameterKey.Split('.');

            if (2 <= nameAndCaption.Length)
            {
                string categoryName = nameAndCaption[0];

                // For these open-ended categories the order is the category's first SortNo plus a
                // running offset. Example: with SortNo 200 for "Custom", the first new custom key
                // gets 200, the next 201 and the next 202.
                if (categoryName == "Parts" ||
                    categoryName == "HyperLink" ||
                    categoryName == "Parametric" ||
                    categoryName == "IfcInformation" ||
                    categoryName == "Custom" ||
                    categoryName == "Zone")
                {
                    firstInfo = null;
                    // A category with no registered PropertyInfo gets no order at all.
                    if (this.firstPropertyOfCategories.TryGetValue(categoryName, out firstInfo))
                    {
                        int nextOrderIndex = 0;

                        string caption = nameAndCaption[1];
                        // Parts keys outside MEP families use the fixed parts order table, looked
                        // up by the name without its unit.
                        if (categoryName == "Parts" &&
                            !isMEPFamily)
                        {
                            string parameterName = ValleLia.Entities.PartsEntity.GetParameterNameWithoutUnit(caption);

                            // A negative order from the table marks a name that has no fixed slot.
                            int order = Application.PropertyPartsOrder[parameterName];
                            if (order < 0)
                            {
                                if (!this.nextOrderIndexs.TryGetValue(categoryName, out nextOrderIndex))
                                {
                                    nextOrderIndex = 0;
                                }
                                else
                                {
                                    nextOrderIndex += 1;
                                }

                                // Parts parameters without a slot go 5000 past the base, after any
                                // slotted order below 5000. Example: with SortNo 100, the first
                                // unslotted key gets 5100 and the next 5101.
                                this.revitContents.ParameterOrders[parameterKey] = firstInfo.SortNo + nextOrderIndex + 5000;
                                // Both branches share one offset counter per category. Unslotted
                                // Parts keys and the MEP-family Parts keys handled below therefore
                                // advance the same counter.
                                this.nextOrderIndexs[categoryName] = nextOrderIndex;
                            }
                            else
                            {
                                this.revitContents.ParameterOrders[parameterKey] = firstInfo.SortNo + order;
                            }
                        }
                        else
                        {
                            if (!this.nextOrderIndexs.TryGetValue(categoryName, out nextOrderIndex))
                            {
                                nextOrderIndex = 0;
                            }
                            else
                            {
                                nextOrderIndex += 1;
                            }

                            this.revitContents.ParameterOrders[parameterKey] = firstInfo.SortNo + nextOrderIndex;
                            this.nextOrderIndexs[categoryName] = nextOrderIndex;
                        }
                    }
                }
                else if (Application.PropertyInfos.Contains(parameterKey))
                {
                    // Keys of every other category take the fixed SortNo registered for the full
                    // key; keys that are not registered get no order.
                    PropertyInfo info = Application.PropertyInfos[parameterKey];

                    this.revitContents.ParameterOrders[parameterKey] =
                        info.SortNo;
                }
            }
        }

        /// <summary>
        /// Decides whether an entity becomes an MEP family instance and, if it does, records its
        /// family and type IDs for AddElement. Returns false for non-entities and for route
        /// facility entities other than necks. It also returns false for facility entities whose
        /// default IFC2x3 class neither has IsOutputPsetCEQ set nor is IfcBuildingElementProxy, and
        /// whenever no family can be found or built.
        /// </summary>
        public bool AddMEPFamily(ValleLia.Databases.DbEntity ent)
        {
            RebroLinkForRevit.Documents.RevitMEPFamily mepFamily = null;

            Entity entity = ent as Entity;
            if (entity == null)
                return false;

            // Route facility entities other than necks are left to the route builder in
            // AddElement.
            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                ValleLia.Entities.Facility.FacilityEntity fEntity = (ValleLia.Entities.Facility.FacilityEntity)entity;
                if (fEntity.IsRoute() && !fEntity.IsNeck())
                {
                    return false;
                }

                IfcEntityClass ifcEntityClass = entity.GetIfcEntityClass("Default", ValleLia.Tools.IfcSchemaVersionInfo.Versions.IFC2x3);
                if (!ifcEntityClass.IsOutputPsetCEQ &&
                    ifcEntityClass.EntityClass != "IfcBuildingElementProxy")
                    return false;
            }

            int familyID = 0;
            int typeID = 0;
            // AddElement_MEPPartsInstance_AddFamily does the classification and the family lookup.
            // When it returns false, the entity stays an ordinary element.
            if (!this.AddElement_MEPPartsInstance_AddFamily(entity, ref familyID, ref typeID))
                return false;

            // AddFamily stores every family it returns in MEPFamilies under that ID, so this
            // lookup finds the family after a successful call.
            mepFamily = null;
            if (!this.revitContents.MEPFamilies.TryGetValue(familyID, out mepFamily))
                return false;

            // Only Parts-category parameters are collected for families. A key already on the
            // family keeps its first value, so later entities of the same family never override
            // it.
            RebroLinkForRevit.Documents.RevitParameters parameters = this.CreateRevitParameters(entity, true);
            foreach (RebroLinkForRevit.Documents.RevitParameter parameter in parameters)
            {
                string parameterKey = parameter.ParameterKey;

                if (mepFamily.Parameters.ContainsKey(parameterKey))
                    continue;

                mepFamily.Parameters.Add(parameter);
            }

            // This mapping is what AddElement and the two MEP instance builders look up. A second
            // call for the same entity replaces its entry.
            Dictionary<uint, MEPFamilyID> ids = null;
            if (!this.mepFamilyOfEntities.TryGetValue(entity.ExternalID, out ids))
            {
                ids = new Dictionary<uint, MEPFamilyID>();
                this.mepFamilyOfEntities[entity.ExternalID] = ids;
            }
            MEPFamilyID id = new MEPFamilyID();
            id.FamilyID = familyID;
            id.TypeID = typeID;
            ids[entity.ID] = id;

            return true;
        }

        /// <summary>
        /// Converts one entity to a RevitElement, appends it to revitContents.Elements and returns
        /// it, or returns null when the entity is skipped. Builders are tried in order until one
        /// returns non-null: MEP family instance when AddMEPFamily mapped the entity, MEP route
        /// instance for other facility entities, then parts instance, general element and space.
        /// The shared tail then fills category, ID, names, level, layer, parameters and connectors.
        /// </summary>
        public RebroLinkForRevit.Documents.RevitElement AddElement(ValleLia.Databases.DbEntity ent, ValleLia.Math.Box boundingBoxOfModel)
        {
            RebroLinkForRevit.Documents.RevitElement revitElement = null;

            // An entity that already maps to an element returns null, so calling AddElement twice
            // for one entity never creates a duplicate.
            if (this.ConvertToElementID((int)ent.ExternalID, (int)ent.ID) != 0)
                return null;

            Entity entity = ent as Entity;
            if (entity == null)
                return null;

            // Rack joints whose parts ID is of this no-draw type are never exported. The cast goes
            // through PartsEntity to read PartsID.
            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(ent))
            {
                if (((ValleLia.Entities.PartsEntity)(ValleLia.Entities.Facility.FacilityEntity)ent).PartsID.IsElRackJointNoDrawSType())
                {
                    return null;
                }
            }

            RebroLinkForRevit.Documents.RevitMEPFamily mepFamily = null;
            revitElement = null;
            // Same IFC class filter as in AddMEPFamily, so a facility entity rejected by that test
            // is not exported as any element here.
            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                IfcEntityClass ifcEntityClass = entity.GetIfcEntityClass("Default", ValleLia.Tools.IfcSchemaVersionInfo.Versions.IFC2x3);
                if (!ifcEntityClass.IsOutputPsetCEQ &&
                    ifcEntityClass.EntityClass != "IfcBuildingElementProxy")
                    return null;
            }

            int familyID = 0;
            // A mapping whose family is missing from MEPFamilies leaves mepFamily null, and a
            // facility entity then falls to the route branch.
            if (this.mepFamilyOfEntities.TryGetValue(entity.ExternalID, out Dictionary<uint, MEPFamilyID> ids))
            {
                MEPFamilyID id = null;
                if (ids.TryGetValue(entity.ID, out id))
                {
                    familyID = id.FamilyID;
                    if (this.revitContents.MEPFamilies.TryGetValue(familyID, out mepFamily))
                    {
                    }
                    else
                    {
                        mepFamily = null;
                    }
                }
            }
            if (mepFamily != null)
            {
                // EnablePartsInstance chooses between a full geometry instance and a RevitGeneral
                // placeholder that carries only the family's category.
                if (this.exportSettings.EnablePartsInstance)
                {
                    revitElement = this.AddElement_MEPPartsInstance(entity);
                }
                else
                {
                    revitElement = this.AddElement_GeneralMEPPartsInstance(entity);
                }
            }
            else if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                // ### 機器以外ルート
                revitElement = this.AddElement_MEPRouteInstance((ValleLia.Entities.Facility.FacilityEntity)entity);
            }
            // AddElement_General returns an element for every Entity except a Zone exported with
            // RevitExportSettingsForRebroLinkFile. So in practice only such zones reach
            // AddElement_Space.
            if (revitElement == null)
            {
                if (this.exportSettings.EnablePartsInstance)
                {
                    revitElement = this.AddElement_PartsInstance(entity);
                }
                else
                {
                    revitElement = this.AddElement_GeneralPartsInstance(entity);
                }

                if (revitElement == null)
                {
                    revitElement = this.AddElement_General(entity);

                    if (revitElement == null)
                    {
                        // ### 領域
                        revitElement = this.AddElement_Space(entity, boundingBoxOfModel);

                        if (revitElement == null)
                        {
                            // A zone with fewer than three points ends here and is not exported.
                            return null;
                        }
                    }
                }
            }

            // Builders that leave CategoryID at 0 get Generic Model. The category is then
            // registered once per ID.
            if (revitElement.CategoryID == 0)
            {
                revitElement.CategoryID = (int)BuiltInCategory.OST_GenericModel;
            }
            this.AddCategory(revitElement.CategoryID);

            // IDs are 1-based and follow insertion order, so the n-th element added gets ID n.
            // ConvertToElementID relies on 0 never being used as an ID.
            revitElement.ID = this.revitContents.Elements.Count + 1;
            revitElement.ElementClassName = "";

            // Family name, type name and unique ID stored in the entity's IFC information override
            // whatever the builder set; empty values are ignored.
            ValleLia.Entities.IfcInformation ifc = entity.GetIfcInformation();
            if (ifc != null)
            {
                if (!string.IsNullOrEmpty(ifc.RevitFamilyName))
                {
                    revitElement.FamilyName = ifc.RevitFamilyName;
                }
                if (!string.IsNullOrEmpty(ifc.RevitTypeName))
                {
                    revitElement.TypeName = ifc.RevitTypeName;
                }
                if (!string.IsNullOrEmpty(ifc.RevitUniqueID))
                {
                    revitElement.UniqueID = ifc.RevitUniqueID;
                }
            }

            // Nulls become empty strings so these exported fields are never null.
            if (string.IsNullOrEmpty(revitElement.FamilyName))
            {
                revitElement.FamilyName = "";
            }
            if (string.IsNullOrEmpty(revitElement.TypeName))
            {
                revitElement.TypeName = "";
            }
            if (string.IsNullOrEmpty(revitElement.UniqueID))
            {
                revitElement.UniqueID = "";
            }

            if (entity.EnableGUID)
            {
                revitElement.RebroGuid = entity.GUID;
            }

            revitElement.MaterialColor = this.commandExport.GetEntityMaterialColor(entity);

            // Levels are looked up by base floor name; an entity without a base floor name gets no
            // LevelID.
            string baseFloorName = this.exportSettings.GetExportEntityBaseFloorName(entity);
            if (!string.IsNullOrEmpty(baseFloorName))
            {
                int levelID = 0;
                if (!this.levelsDictionary.TryGetValue(baseFloorName, out levelID))
                {
                    // A new level takes the next 1-based ID and elevation 0; no real elevation is
                    // computed here.
                    RebroLinkForRevit.Documents.RevitLevel level = new RebroLinkForRevit.Documents.RevitLevel();
                    level.ID = this.revitContents.Levels.Count + 1;
                    level.Name = baseFloorName;
                    level.Elevation = 0;

                    this.revitContents.Levels[level.ID] = level;

                    this.levelsDictionary[baseFloorName] = level.ID;

                    levelID = level.ID;
                }

                revitElement.LevelID = levelID;
            }

            // Layers are cached per (external ID, layer ID). On a miss the export command is asked
            // for the layer, and an existing RevitLayer with the same name is reused. If FindLayer
            // returns null nothing is cached, so the lookup repeats for the next entity on that
            // layer.
            Dictionary<uint, RebroLinkForRevit.Documents.RevitLayer> layers = null;
            if (!this.layersDictionary.TryGetValue(entity.ExternalID, out layers))
            {
                layers = new Dictionary<uint, RebroLinkForRevit.Documents.RevitLayer>();
                this.layersDictionary[entity.ExternalID] = layers;
            }
            RebroLinkForRevit.Documents.RevitLayer revitLayer = null;
            if (!layers.TryGetValue(entity.LayerID, out revitLayer))
            {
                ValleLia.Drawing.Layer layer = this.commandExport.FindLayer(entity);
                if (layer != null)
                {
                    if (!this.revitLayerOfNames.TryGetValue(layer.Name, out revitLayer))
                    {
                        revitLayer = new RebroLinkForRevit.Documents.RevitLayer();
                        revitLayer.Name = layer.Name;
                        revitLayer.ID = this.revitContents.Layers.Count + 1;

                        // PenColor is set only for a valid color index, as the ARGB value of that
                        // palette color.
                        if (Application.Colors.IsEnableIndex(layer.PenColor))
                        {
                            revitLayer.PenColor = (uint)(Application.Colors[layer.PenColor].Color.ToArgb());
                        }

                        this.revitContents.Layers[revitLayer.ID] = revitLayer;

                        this.revitLayerOfNames[layer.Name] = revitLayer;
                    }
                    layers[entity.LayerID] = revitLayer;
                }
            }
            if (revitLayer != null)
            {
                revitElement.LayerID = revitLayer.ID;
            }

            // Recording the element ID here is what makes the duplicate check at the top of
            // AddElement, and ConvertToElementID, find this entity.
            Dictionary<uint, int> elements = null;
            if (!this.elementsDictionary.TryGetValue(entity.ExternalID, out elements))
            {
                elements = new Dictionary<uint, int>();
                this.elementsDictionary[entity.ExternalID] = elements;
            }
            elements[entity.ID] = revitElement.ID;

            // The element's parameters are also merged into the project parameter list of its
            // category. The first element of a category to carry a key contributes a clone, and
            // later ones are skipped.
            revitElement.Parameters.Add(this.CreateRevitParameters(entity, false));

            RebroLinkForRevit.Documents.RevitParameters projectParameters = null;
            if (!this.revitContents.ProjectParameters.TryGetValue(revitElement.CategoryID, out projectParameters))
            {
                projectParameters = new RebroLinkForRevit.Documents.RevitParameters();
                this.revitContents.ProjectParameters[revitElement.CategoryID] = projectParameters;
            }
            foreach (RebroLinkForRevit.Documents.RevitParameter revitParameter in revitElement.Parameters)
            {
                if (projectParameters.ContainsKey(revitParameter.ParameterKey))
                    continue;

                projectParameters.Add(revitParameter.Clone());
            }

            // Connectors need revitElement.ID to be set already, because the flexible duct path
            // maps its member entities to that ID.
            this.AddElement_SetConnector(entity, revitElement);

            this.commandExport.AddElementExFunc(entity, revitElement, this.divideSetting);

            // The element is added last, so it enters Elements only after its connectors and extra
            // data are set.
            this.revitContents.Elements.Add(revitElement);

            return revitElement;
        }

        /// <summary>
        /// Adds connectors to the element for facility entities that have chained items; other
        /// entities get none. A flexible duct exported as a flex route instance becomes one
        /// polyline through every entity of its run, with connectors only at the two outer ends.
        /// Every other facility entity gets one connector per chained item, and route entities also
        /// get one for each attached wedge.
        /// </summary>
        private void AddElement_SetConnector(ValleLia.Databases.DbEntity entity, RebroLinkForRevit.Documents.RevitElement revitElement)
        {
            ValleLia.Entities.Facility.FacilityEntity fEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
            if (fEntity != null && fEntity.ChainedItems != null)
            {
                if (fEntity.IsFlexibleDuct() &&
                    typeof(RebroLinkForRevit.Elements.RevitMEPFlexRouteInstance).IsInstanceOfType(revitElement))
                {
                    List<ValleLia.Entities.Facility.FacilityEntity> entities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                    Dictionary<uint, int> elements = null;
                    RebroLinkForRevit.Elements.RevitMEPFlexRouteInstance revitInstance =
                        (RebroLinkForRevit.Elements.RevitMEPFlexRouteInstance)revitElement;

                    // Only entities inside a container are expanded into a run; without one, no
                    // points or connectors are added.
                    if (fEntity.GetContainer() != null)
                    {
                        if (this.commandExport.GetFlexibleEntities(fEntity, entities) > 0)
                        {
                            int ii = 0;
                            if (0 < entities.Count)
                            {
                                do
                                {
                                    ValleLia.Entities.Facility.FacilityEntity fEntityTemp = entities[ii];

                                    elements = null;
                                    // Every member of the run maps to this one element under the
                                    // outer entity's external ID, so ConvertToElementID finds the
                                    // flex element from any member.
                                    if (!this.elementsDictionary.TryGetValue(entity.ExternalID, out elements))
                                    {
                                        elements = new Dictionary<uint, int>();
                                        this.elementsDictionary[entity.ExternalID] = elements;
                                    }
                                    int rItemID = 0;
                                    rItemID = revitElement.ID;
                                    elements[fEntityTemp.ID] = rItemID;

                                    if (fEntityTemp.IsRoute())
                                    {
                                        // For the first member, the end farther from the next
                                        // member becomes the run's start. Example: ChainedItem1 at
                                        // x=0, ChainedItem2 at x=100 and the next member at x=150
                                        // give distances 150 and 50, so ChainedItem1 stays.
                                        if (ii == 0)
                                        {
                                            ChainedItem chainedItem1 = fEntityTemp.ChainedItem1;

                                            if (2 <= entities.Count)
                                            {
                                                ValleLia.Math.Point nextPoint = entities[1].BasePoint;

                                                double distance1 = fEntityTemp.ChainedItem1.Point.Distance(nextPoint);
                                                double distance2 = fEntityTemp.ChainedItem2.Point.Distance(nextPoint);
                                                if (distance2 > distance1)
                                                {
                                                    chainedItem1 = fEntityTemp.ChainedItem2;
                                                }
                                            }

                                            if (chainedItem1 != null)
                                            {
                                                revitInstance.Points.Add(chainedItem1.Point);

                                                RebroLinkForRevit.Documents.RevitConnector revitConnector = this.CreateRevitConnector(fEntityTemp, chainedItem1, false);
                                                revitElement.Connectors.Add(revitConnector);

                                                // The key uses the outer entity's external ID with
                                                // the member's own ID, matching the element mapping
                                                // above.
                                                this.connectorsDictionary[entity.ExternalID + "." + fEntityTemp.ID + "." + chainedItem1.No] = revitConnector;
                                            }
                                        }

                                        // The last member picks its end farther from the member
                                        // before it. With a single member both branches run; with
                                        // no neighbor to compare, they take ChainedItem1 and then
                                        // ChainedItem2.
                                        if (ii == entities.Count - 1)
                                        {
                                            ChainedItem chainedItem2 = fEntityTemp.ChainedItem2;

                                            if (2 <= entities.Count)
                                            {
                                                ValleLia.Math.Point nextPoint = entities[entities.Count - 2].BasePoint;

                                                double distance1 = fEntityTemp.ChainedItem1.Point.Distance(nextPoint);
                                                double distance2 = fEntityTemp.ChainedItem2.Point.Distance(nextPoint);
                                                if (distance1 > distance2)
                                                {
                                                    chainedItem2 = fEntityTemp.ChainedItem1;
                                                }
                                            }

                                            if (chainedItem2 != null)
                                            {
                                                revitInstance.Points.Add(chainedItem2.Point);

                                                RebroLinkForRevit.Documents.RevitConnector revitConnector = this.CreateRevitConnector(fEntityTemp, chainedItem2, false);
                                                revitElement.Connectors.Add(revitConnector);

                                                this.connectorsDictionary[entity.ExternalID + "." + fEntityTemp.ID + "." + chainedItem2.No] = revitConnector;
                                            }
                                        }
                                    }
                                    else if (typeof(ValleLia.Entities.Facility.PipeBend).IsInstanceOfType(entities[ii]))
                                    {
                                        // Bends contribute their arc midpoint and other non-route
                                        // members their base point, so the polyline follows the
                                        // run between its two ends.
                                        ValleLia.Math.Arc arc = ((ValleLia.Entities.Facility.PipeBend)entities[ii]).BendArc;

                                        ValleLia.Math.Point middlePoint = arc.Middle;
                                        revitInstance.Points.Add(middlePoint);
                                    }
                                    else
                                    {
                                        ValleLia.Math.Point basePoint = entities[ii].BasePoint;

                                        revitInstance.Points.Add(basePoint);
                                    }

                                    ii += 1;
                                } while (ii < entities.Count);
                            }
                        }
                    }

                    revitInstance.Points.RemoveOnLinePoint();
                }
                else
                {
                    // Ordinary case: one connector per chained item, keyed by the chained item's
                    // own number.
                    foreach (ChainedItem chainedItem in fEntity.ChainedItems.Values)
                    {
                        RebroLinkForRevit.Documents.RevitConnector revitConnector = this.CreateRevitConnector(fEntity, chainedItem, false);
                        revitElement.Connectors.Add(revitConnector);

                        this.connectorsDictionary[fEntity.ExternalID + "." + fEntity.ID + "." + chainedItem.No] = revitConnector;
                    }

                    // Routes that do not display primitives are marked so that
                    // RemoveZeroRouteElements can drop their elements after export.
                    if (fEntity.IsRoute())
                    {
                        if (!fEntity.IsDisplayPrimitive())
                        {
                            this.zeroRouteElements[revitElement.ID] = true;
                        }

                        List<ChainedItem> wedgeChainedItems = new List<ChainedItem>();
                        List<ValleLia.Entities.Facility.FacilityEntity> wedgeEntities = new List<ValleLia.Entities.Facility.FacilityEntity>();
                        // Wedges attached to the route add connectors as well. Their key numbers
                        // start at -1 and decrease only for non-null items, so three wedges with a
                        // null middle one get -1 and -2.
                        int count = this.commandExport.GetWedgeEntities(fEntity, wedgeChainedItems, wedgeEntities);
                        if (count != 0)
                        {
                            int connectorNumber = -1;
                            int ii = 0;
                            if (0 < count)
                            {
                                do
                                {
                                    if (wedgeChainedItems[ii] != null)
                                    {
                                        RebroLinkForRevit.Documents.RevitConnector revitConnector = this.CreateRevitConnector(fEntity, wedgeChainedItems[ii], true);
                                        revitElement.Connectors.Add(revitConnector);

                                        this.connectorsDictionary[fEntity.ExternalID + "." + fEntity.ID + "." + connectorNumber] = revitConnector;

                                        connectorNumber -= 1;
                                    }
                                    ii += 1;
                                } while (ii < count);
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }

        }

        /// <summary>
        /// Returns the element ID for an entity, or 0 when either the external ID or the entity ID
        /// is unknown. Exported elements always have IDs of 1 or more.
        /// </summary>
        public int ConvertToElementID(int externalID, int entityID)
        {
            Dictionary<uint, int> dataOfEntityIDs = null;

            if (!this.elementsDictionary.TryGetValue((uint)externalID, out dataOfEntityIDs))
                return 0;

            int elementID = 0;
            if (!dataOfEntityIDs.TryGetValue((uint)entityID, out elementID))
                return 0;

            return elementID;
        }

        /// <summary>
        /// True when AddElement_SetConnector marked the element as a route without display
        /// primitives.
        /// </summary>
        public bool ContainsZeroRouteElements(int id)
        {
            return this.zeroRouteElements.ContainsKey(id);
        }
        /// <summary>
        /// Removes every marked element from the output by its element ID. The marks themselves are
        /// kept, so ContainsZeroRouteElements still answers true afterwards.
        /// </summary>
        public void RemoveZeroRouteElements()
        {
            foreach (int key in this.zeroRouteElements.Keys)
            {
                this.revitContents.Elements.Remove(key);
            }
        }

        /// <summary>
        /// Returns the entity's first aggregate data and caches it in the export command per
        /// (external ID, entity ID), null included. When the entity has none, electric pipe bends
        /// borrow the data of their route pipe, limited to that pipe's ID. Duct joints and dodge
        /// beams get a synthetic pipe/duct record in group "Duct" with its model number taken from
        /// an entity parameter, and anything else gets null.
        /// </summary>
        public static AggregateData GetAggregateData(Entity entity, RevitExport commandExport)
        {
            AggregateData aggregateData = null;
            AggregateData[] aggregateDataArray = null;

            ValleLia.Tools.EntityKey entityKey = new EntityKey(entity.ExternalID, entity.ID);

            aggregateData = null;
            if (commandExport.CacheAggregateDatas.TryGetValue(entityKey, out aggregateData))
            {
                return aggregateData;
            }

            aggregateData = null;

            AggregateArg arg = new AggregateArg();
            // External data and properties are included. The same arg object is reused for the
            // route pipe below, with the pipe's ID added to SelectIDs.
            arg.IsContainExternal= true;
            arg.IsProperty = true;
            aggregateDataArray = entity.GetAggregateData(arg);
            if (aggregateDataArray != null && 0 < aggregateDataArray.Length)
            {
                aggregateData = aggregateDataArray[0];
            }
            else
            {
                ValleLia.Databases.DbEntity pipe = null;
                if (typeof(ValleLia.Entities.Facility.ElPipeBend).IsInstanceOfType(entity))
                {
                    pipe = ((ValleLia.Entities.Facility.ElPipeBend)entity).GetRouteEntity();
                    if (pipe != null)
                    {
                        ValleLia.Entities.Facility.Pipe fPipe = pipe as ValleLia.Entities.Facility.Pipe;
                        if (fPipe != null)
                        {
                            arg.SelectIDs.Add(fPipe.ID);

                            aggregateDataArray = fPipe.GetAggregateData(arg);
                        }
                    }
                }
                else if (typeof(ValleLia.Entities.Facility.DuctJoint).IsInstanceOfType(entity) ||
                    typeof(ValleLia.Entities.Facility.DodgeBeam).IsInstanceOfType(entity))
                {
                    ValleLia.Tools.AggregateDataPipeDuct agg = new ValleLia.Tools.AggregateDataPipeDuct();
                    agg.GroupKey = "Duct";
                    agg.Item = "角ダクト役物";
                    agg.ModelNumber = ((ValleLia.Databases.DbEntity)entity).GetParameter("名称");

                    aggregateDataArray = new ValleLia.Tools.AggregateData[1] { agg };
                }

                if (aggregateDataArray != null && 0 < aggregateDataArray.Length)
                {
                    aggregateData = aggregateDataArray[0];
                }
                else
                {
                    aggregateData = null;
                }
            }

            // A null result is cached too, so later calls return null at once without retrying.
            commandExport.CacheAggregateDatas[entityKey] = aggregateData;

            return aggregateData;
        }

        /// <summary>
        /// Chooses the normal used to orient exported parts. Facility entities and vertical sleeves
        /// use their own Normal, and any other entity uses the Z axis. Horizontal sleeves use
        /// YVector turned so its Z is not negative. Example: a horizontal sleeve with YVector (0,
        /// 0, -1) gets normal (0, 0, 1).
        /// </summary>
        private static ValleLia.Math.Point GetEntityNormal(Entity entity)
        {
            ValleLia.Math.Point normal;

            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                normal = ((ValleLia.Entities.Facility.FacilityEntity)entity).Normal;
            }
            else if (typeof(ValleLia.Entities.Architecture.SleeveCylinder).IsInstanceOfType(entity))
            {
                ValleLia.Entities.Architecture.SleeveCylinder sleeveCylinder =
                    (ValleLia.Entities.Architecture.SleeveCylinder)entity;
                if (sleeveCylinder.IsVertical)
                {
                    normal = sleeveCylinder.Normal;
                }
                else
                {
                    ValleLia.Math.Point tYVector = sleeveCylinder.YVector;
                    if (tYVector.Z >= 0)
                    {
                        normal = sleeveCylinder.YVector;
                    }
                    else
                    {
                        normal = -sleeveCylinder.YVector;
                    }
                }
            }
            else if (typeof(ValleLia.Entities.Architecture.SleeveCube).IsInstanceOfType(entity))
            {
                ValleLia.Entities.Architecture.SleeveCube sleeveCube =
                    (ValleLia.Entities.Architecture.SleeveCube)entity;
                if (sleeveCube.IsVertical)
                {
                    normal = sleeveCube.Normal;
                }
                else
                {
                    ValleLia.Math.Point tYVector = sleeveCube.YVector;
                    if (tYVector.Z >= 0)
                    {
                        normal = sleeveCube.YVector;
                    }
                    else
                    {
                        normal = -sleeveCube.YVector;
                    }
                }
            }
            else
            {
                normal = ValleLia.Math.Point.ZVector;
            }

            return normal;
        }

        /// <summary>
        /// Companion to GetEntityNormal. A horizontal sleeve whose YVector points down gets its
        /// Vector negated, the same case in which the normal is flipped, so normal and vector turn
        /// together. Entities that are neither facilities nor sleeves keep the X axis.
        /// </summary>
        private static ValleLia.Math.Point GetEntityVector(Entity entity)
        {
            ValleLia.Math.Point vector = ValleLia.Math.Point.XVector;

            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                vector = ((ValleLia.Entities.Facility.FacilityEntity)entity).Vector;
            }
            else if (typeof(ValleLia.Entities.Architecture.SleeveCylinder).IsInstanceOfType(entity))
            {
                ValleLia.Entities.Architecture.SleeveCylinder sleeveCylinder =
                    (ValleLia.Entities.Architecture.SleeveCylinder)entity;
                if (sleeveCylinder.IsVertical)
                {
                    vector = sleeveCylinder.Vector;
                }
                else
                {
                    ValleLia.Math.Point tYVector = sleeveCylinder.YVector;
                    if (tYVector.Z >= 0)
                    {
                        vector = sleeveCylinder.Vector;
                    }
                    else
                    {
                        vector = -sleeveCylinder.Vector;
                    }
                }
            }
            else if (typeof(ValleLia.Entities.Architecture.SleeveCube).IsInstanceOfType(entity))
            {
                ValleLia.Entities.Architecture.SleeveCube sleeveCube =
                    (ValleLia.Entities.Architecture.SleeveCube)entity;
                if (sleeveCube.IsVertical)
                {
                    vector = sleeveCube.Vector;
                }
                else
                {
                    ValleLia.Math.Point tYVector  = sleeveCube.YVector;
                    if (tYVector.Z >= 0)
                    {
                        vector = sleeveCube.Vector;
                    }
                    else
                    {
                        vector = -sleeveCube.Vector;
                    }
                }
            }

            return vector;
        }

        /// <summary>
        /// Builds the folder ID that prefixes MEP family keys. Facility entities use their parts
        /// folder path, with a leading "GUID" and the one character after it cut off
        /// (Substring(5)), so "GUID:abc" becomes "abc". Sleeves get "SleeveOfCube" or
        /// "SleeveOfCylinder", a "V" when vertical, then a backslash and the category name, e.g.
        /// "SleeveOfCubeV\OST_MechanicalEquipment". Anything else gets "UnknownParts\Unknown".
        /// </summary>
        private static string GetEntityFolderFullID(Entity entity, RevitEnum.BuiltInCategory builtInCategory)
        {
            string tID;

            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                string partsFolderID = ((ValleLia.Entities.Facility.FacilityEntity)entity).PartsFolderFullID;
                if (partsFolderID.StartsWith("GUID"))
                {
                    partsFolderID = partsFolderID.Substring(5);
                }

                return partsFolderID;
            }

            if (typeof(ValleLia.Entities.ISleeve).IsInstanceOfType(entity))
            {
                tID = "";
                if (typeof(ValleLia.Entities.Architecture.SleeveCube).IsInstanceOfType(entity))
                {
                    tID = "SleeveOfCube";
                    if (((ValleLia.Entities.Architecture.SleeveCube)entity).IsVertical)
                    {
                        tID += "V";
                    }
                }
                else if (typeof(ValleLia.Entities.Architecture.SleeveCylinder).IsInstanceOfType(entity))
                {
                    tID = "SleeveOfCylinder";
                    if (((ValleLia.Entities.Architecture.SleeveCylinder)entity).IsVertical)
                    {
                        tID += "V";
                    }
                }

                if (!string.IsNullOrEmpty(tID))
                {
                    return tID + "\\" + builtInCategory.ToString();
                }
            }

            return "UnknownParts\\Unknown";
        }

        /// <summary>
        /// Builds an entity's parameter list from its changed properties, plus the layer name, zone
        /// dependency properties and sleeve purpose properties, and registers a display order for
        /// each key. With isMEPFamily set, only Parts-category properties are kept. Parameter keys
        /// are then ordered by category order and by each category's registered property order,
        /// using PropertyComparer.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitParameters CreateRevitParameters(ValleLia.Databases.DbEntity ent, bool isMEPFamily)
        {
            RebroLinkForRevit.Documents.RevitParameters revitParameters = new RebroLinkForRevit.Documents.RevitParameters();

            Entity entity = ent as Entity;
            if (entity == null)
                return revitParameters;

            StringCollection propertyIDs = new StringCollection();

            // Skipped here: properties in the NoChange state, the layer ID (the layer name is
            // exported instead), zone properties and boolean text-box properties.
            foreach (string propertyID in ent.GetPropertyIDs())
            {
                if (entity.GetPropertyState(propertyID) == Entity.PropertyState.NoChange)
                    continue;

                if (propertyID == "Common.LayerID")
                    continue;

                // 非表示にする。
                if (propertyID.StartsWith("Zone.ZoneProperty_"))
                    continue;


                PropertyInfo info = Application.PropertyInfos[propertyID];
                if (info != null && info.CellType == PropertyCellType.BooleanTextBox)
                    continue;

                propertyIDs.Add(propertyID);
            }

            // Common.LayerName is always requested, even when it is not among the entity's
            // property IDs. It is still exported only if GetParameter succeeds for it.
            if (!propertyIDs.Contains("Common.LayerName"))
            {
                propertyIDs.Add("Common.LayerName");
            }

            // ゾーン情報
            if (entity.EnableZoneProperty)
            {
                // When the entity takes zone properties, one dependent-zone property is added for
                // each category name in the database, external ones included.
                foreach (string categoryName in ent.Database.GetCategoryNamesWithExternal())
                {
                    propertyIDs.Add("Zone.DependZoneProperty_" + categoryName);
                }
            }

            Dictionary<string, bool> renamedPropertyIDs = new Dictionary<string, bool>();

            // Sleeves get purpose key properties added and marked hidden through
            // renamedPropertyIDs. Manual purpose properties are swapped for their computed
            // counterparts.
            if (typeof(ValleLia.Entities.ISleeve).IsInstanceOfType(entity))
            {
                string name = "";
                name = "Route.PurposeFullKey";
                propertyIDs.Add(name);
                renamedPropertyIDs[name] = true;
                name = "Route.PurposeKey";
                propertyIDs.Add(name);
                renamedPropertyIDs[name] = true;

                if (propertyIDs.Contains("Route.ManualPurposeKindProperty"))
                {
                    propertyIDs.Remove("Route.ManualPurposeKindProperty");
                    propertyIDs.Add("Route.PurposeKind");
                }
                if (propertyIDs.Contains("Route.ManualPurposeGroupNameProperty"))
                {
                    propertyIDs.Remove("Route.ManualPurposeGroupNameProperty");
                    propertyIDs.Add("Route.PurposeGroupName");
                }
                if (propertyIDs.Contains("Route.ManualPurposeNameProperty"))
                {
                    propertyIDs.Remove("Route.ManualPurposeNameProperty");
                    propertyIDs.Add("Route.PurposeName");
                }
            }

            foreach (string propertyID in propertyIDs)
            {
                // Every ID is assumed to contain a valvavan; the part before it is the category, the
                // rest the parameter name.
                string categoryName = propertyID.Substring(0, propertyID.IndexOf('.'));
                string parameterName = propertyID.Substring(propertyID.IndexOf('.') + 1);

                // For family parameters only the Parts category counts.
                if (isMEPFamily)
                {
                    if (categoryName != "Parts")
                    {
                        continue;
                    }
                }

                // A property becomes a parameter only if GetParameter succeeds for its parameter
                // name. The exported value is the CSV export text, not the GetParameter value, and
                // a null text becomes an empty string.
                string value = "";
                if (entity.GetParameter(parameterName, ref value))
                {
                    string propertyValue = entity.GetPropertyTextForCSVExport(propertyID);
                    if (string.IsNullOrEmpty(propertyValue))
                    {
                        propertyValue = "";
                    }

                    RebroLinkForRevit.Documents.RevitParameter revitParameter = CreateRevitParameter(propertyID);

                    bool isHidden = false;
                    // Only the sleeve purpose keys are in renamedPropertyIDs, and they map to
                    // true, so only they are hidden.
                    if (renamedPropertyIDs.TryGetValue(propertyID, out isHidden))
                    {
                        revitParameter.IsHidden = isHidden;
                    }

                    revitParameter.Value = propertyValue;

                    revitParameters.Add(revitParameter);

                    // The order is registered as each parameter is created, so the first entity to
                    // produce a key sets its global order.
                    this.AddParameterOrder(ent, revitParameter.ParameterKey, isMEPFamily);
                }
            }


            // The loaded external custom property names decide which categories GetCategoryList
            // returns; without a Document they stay null.
            ValleLia.Drawing.Document document = this.commandExport.Document as ValleLia.Drawing.Document;
            ValleLia.Tools.LoadedExternalPropertyNames loadedExternalPropertyNames = null;
            if (document != null)
            {
                loadedExternalPropertyNames = document.GetLoadedExternalCustomPropertyNames();
            }

            // The sort input covers every property ID with a registered PropertyInfo, whether or
            // not a parameter was created for it above. Custom IDs are reduced to the same
            // ParameterKey their parameter uses.
            List<Tuple<string, string>> propertyOrder = new List<Tuple<string, string>>();
            foreach (string propertyID in propertyIDs)
            {
                PropertyInfo info = Application.PropertyInfos[propertyID];
                if (info != null)
                {
                    RebroLinkForRevit.Documents.RevitParameter revitParameter = CreateRevitParameter(propertyID);
                    propertyOrder.Add(new Tuple<string, string>(info.Category, revitParameter.ParameterKey));
                }
            }

            // Category ranks for sorting come from the registered property infos.
            StringCollection categoryOrder = Application.PropertyInfos.GetCategoryList(loadedExternalPropertyNames);

            // For each listed category this holds the parameter keys of its infos in registered
            // order; the comparer ranks keys within a category by this list.
            Dictionary<string, StringCollection> idOrderByCategories = new Dictionary<string, StringCollection>();
            foreach (string category in categoryOrder)
            {
                ValleLia.Tools.PropertyInfo[] pis = ValleLia.Application.PropertyInfos.GetInfos(category, false);

                StringCollection ids = new StringCollection();
                foreach (ValleLia.Tools.PropertyInfo pi in pis)
                {
                    RebroLinkForRevit.Documents.RevitParameter revitParameter = CreateRevitParameter(pi.ID);
                    ids.Add(revitParameter.ParameterKey);
                }

                idOrderByCategories[category] = ids;
            }
            PropertyComparer propertyComparer = new PropertyComparer(categoryOrder, idOrderByCategories);

            // 並び変え
            propertyOrder.Sort(propertyComparer);

            List<string> parameterKeys = new List<string>();
            foreach (Tuple<string, string> name in propertyOrder)
            {
                parameterKeys.Add(name.Item2);
            }
            revitParameters.SetParametersOrder(parameterKeys);

            return revitParameters;
        }

        /// <summary>
        /// Maps a property ID to a parameter in the data group, shared. Custom properties use their
        /// own name; others use the registered name, or split the ID at the first valvavan when not
        /// registered.
        /// </summary>
        private static RebroLinkForRevit.Documents.RevitParameter CreateRevitParameter(string propertyID)
        {
            RebroLinkForRevit.Documents.RevitParameter revitParameter;

            revitParameter = new RebroLinkForRevit.Documents.RevitParameter();
            revitParameter.BuiltInParameterGroup = "PG_DATA";
            revitParameter.IsShared = true;

            PropertyInfo info = null;
            string group, name;
            // Custom properties go into one fixed group. Uncategorized ones, whose IDs start with
            // "Custom.CustomProperty_UnCategorizedKey__", get a key rebuilt from the plain
            // property name, which drops the category marker. Categorized ones keep the full ID as
            // key and show their category in parentheses after the name.
            if (propertyID.StartsWith("Custom.CustomProperty_"))
            {
                string pKey = "Custom.CustomProperty_";
                string cKey = "UnCategorizedKey";
                string endKey = "__";

                string unCategoryBreakKey = pKey + cKey + endKey;

                if (propertyID.StartsWith(unCategoryBreakKey))
                {
                    string customName = ValleLia.Tools.CustomPropertySetting.ToPropertyName(propertyID);
                    revitParameter.Name = customName;

                    revitParameter.ParameterKey = pKey + customName;
                }
                else
                {
                    string pName = ValleLia.Tools.CustomPropertySetting.ToPropertyName(propertyID);
                    string categoryName = ValleLia.Tools.CustomPropertySetting.ToCategoryName(propertyID);

                    revitParameter.Name = pName + "(" + categoryName + ")";
                    revitParameter.ParameterKey = propertyID;
                }

                revitParameter.Group = "カスタム";
            }
            else
            {
                revitParameter.ParameterKey = propertyID;

                info = Application.PropertyInfos[propertyID];
                if (info != null)
                {
                    revitParameter.Group = info.Category;
                    revitParameter.Name = info.Name;

                    if (propertyID == "Common.Appellation")
                    {
                        revitParameter.Name += " (レブロ)";
                    }
                }
                else
                {
                    group = propertyID.Substring(0, propertyID.IndexOf('.'));
                    name = propertyID.Substring(propertyID.IndexOf('.') + 1);

                    revitParameter.Group = group;
                    revitParameter.Name = name;
                }
            }

            return revitParameter;
        }

        /// <summary>
        /// Registers a model category once per ID, named after its BuiltInCategory enum member. A
        /// value with no member is named by its digits, as .NET enum formatting does.
        /// </summary>
        private void AddCategory(int categoryID)
        {
            if (this.revitContents.Categories.ContainsKey(categoryID))
                return;

            RebroLinkForRevit.Documents.RevitCategory revitCategory = new RebroLinkForRevit.Documents.RevitCategory();
            revitCategory.ID = categoryID;
            revitCategory.CategoryType = "Model";
            revitCategory.BuiltInCategory = ((RevitEnum.BuiltInCategory)(int)categoryID).ToString();
            revitCategory.Name = revitCategory.BuiltInCategory;

            this.revitContents.Categories.Add(revitCategory.ID, revitCategory);
        }


        /// <summary>
        /// Picks the category for a parts instance and says whether the entity may be one. Electric
        /// facility entities map to conduit or cable tray, as fittings when they are not routes;
        /// other facility entities keep Mechanical Equipment. Non-facility entities are accepted
        /// only for the listed steel section types, also as Mechanical Equipment.
        /// </summary>
        private bool AddElement_GetPartsInstanceBuiltInCategory(ValleLia.Databases.DbEntity ent, ref RevitEnum.BuiltInCategory builtInCategory)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return false;

            builtInCategory = RevitEnum.BuiltInCategory.OST_MechanicalEquipment;

            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                ValleLia.Entities.Facility.FacilityEntity fEntity = ((ValleLia.Entities.Facility.FacilityEntity)entity);
                if (fEntity.IsElectric())
                {
                    if (fEntity.IsElCablePipe())
                    {
                        builtInCategory = fEntity.IsRoute() == false ? RevitEnum.BuiltInCategory.OST_ConduitFitting : RevitEnum.BuiltInCategory.OST_Conduit;
                    }
                    else
                    {
                        builtInCategory = fEntity.IsRoute() == false ? RevitEnum.BuiltInCategory.OST_CableTrayFitting : RevitEnum.BuiltInCategory.OST_CableTray;
                    }

                    return true;
                }
            }
            else if (!(typeof(ValleLia.Entities.General.SteelOfHType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfCType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfLipType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfDactorType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfLType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfOType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfIType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfTType).IsInstanceOfType(entity) ||

                typeof(ValleLia.Entities.General.SteelOfCubeType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfCylinderType).IsInstanceOfType(entity) ||
                typeof(ValleLia.Entities.General.SteelOfFlatType).IsInstanceOfType(entity)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps architectural entity types to structural framing, columns, foundations, walls,
        /// floors, ceilings, roofs, areas, doors or windows; anything else is Generic Model. Only a
        /// Zone under RevitExportSettingsForRebroLinkFile is rejected, which sends it on to
        /// AddElement_Space.
        /// </summary>
        private bool AddElement_GetGeneralBuiltInCategory(ValleLia.Databases.DbEntity ent, ref RevitEnum.BuiltInCategory builtInCategory)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return false;

            builtInCategory = RevitEnum.BuiltInCategory.OST_GenericModel;

            if (typeof(ABeam).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_StructuralFraming;
            }
            else if (typeof(APillar).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_StructuralColumns;
            }
            else if (typeof(AFooting).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_StructuralFoundation;
            }
            else if (typeof(AWall).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_Walls;
            }
            else if (typeof(AFloor).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_Floors;
            }
            else if (typeof(ACeiling).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_Ceilings;
            }
            else if (typeof(ARoof).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_Roofs;
            }
            else if (typeof(FireCompartment).IsInstanceOfType(entity))
            {
                builtInCategory = RevitEnum.BuiltInCategory.OST_Areas;
            }
            else if (typeof(Fixture).IsInstanceOfType(entity))
            {
                // Common fixtures become doors; every other fixture category becomes windows.
                builtInCategory = ((Fixture)entity).FixtureCategory == Fixture.FixtureCategoryFlags.Common ? RevitEnum.BuiltInCategory.OST_Doors : RevitEnum.BuiltInCategory.OST_Windows;
            }
            else if (typeof(Zone).IsInstanceOfType(entity))
            {
                if (typeof(RevitExportSettingsForRebroLinkFile).IsInstanceOfType(this.exportSettings))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Placeholder element that carries only a category; no geometry is attached here.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitElement AddElement_General(ValleLia.Databases.DbEntity ent)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return null;

            RevitEnum.BuiltInCategory builtInCategory = 0;
            if (!this.AddElement_GetGeneralBuiltInCategory(entity, ref builtInCategory))
                return null;

            RebroLinkForRevit.Elements.RevitGeneral revitGeneral = new RebroLinkForRevit.Elements.RevitGeneral();
            revitGeneral.CategoryID = (int)builtInCategory;

            return revitGeneral;
        }

        /// <summary>
        /// Category-only counterpart of AddElement_PartsInstance, used when EnablePartsInstance is
        /// off. It accepts the same entities, since it uses the same category test.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitElement AddElement_GeneralPartsInstance(ValleLia.Databases.DbEntity ent)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return null;

            RevitEnum.BuiltInCategory builtInCategory = 0;
            if (!this.AddElement_GetPartsInstanceBuiltInCategory(entity, ref builtInCategory))
                return null;

            RebroLinkForRevit.Elements.RevitGeneral revitGeneral = new RebroLinkForRevit.Elements.RevitGeneral();
            revitGeneral.CategoryID = (int)builtInCategory;

            return revitGeneral;
        }

        /// <summary>
        /// Category-only element for an entity with a recorded MEP family. Returns null when the
        /// mapping or the family is missing.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitElement AddElement_GeneralMEPPartsInstance(ValleLia.Databases.DbEntity ent)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return null;

            RebroLinkForRevit.Documents.RevitMEPFamily mepFamily = null;

            MEPFamilyID mepFamilyID = null;
            Dictionary<uint, MEPFamilyID> ids = null;
            if (!this.mepFamilyOfEntities.TryGetValue(entity.ExternalID, out ids))
                return null;

            mepFamilyID = null;
            if (!ids.TryGetValue(entity.ID, out mepFamilyID))
                return null;

            mepFamily = null;
            int familyID = mepFamilyID.FamilyID;
            if (!this.revitContents.MEPFamilies.TryGetValue(familyID, out mepFamily))
                return null;

            RebroLinkForRevit.Elements.RevitGeneral revitGeneral = new RebroLinkForRevit.Elements.RevitGeneral();
            revitGeneral.CategoryID = mepFamily.CategoryID;

            return revitGeneral;
        }

        /// <summary>
        /// Exports an entity as a parts instance: shared parts geometry plus a placement made of
        /// base point, normal and vector. The first primitive list only decides whether the entity
        /// has any geometry; the geometry stored in the parts comes from RevitExportPartsCache.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitElement AddElement_PartsInstance(ValleLia.Databases.DbEntity ent)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return null;

            RebroLinkForRevit.Elements.RevitPartsInstance revitPartsInstance = null;

            RevitEnum.BuiltInCategory builtInCategory = 0;
            if (!this.AddElement_GetPartsInstanceBuiltInCategory(entity, ref builtInCategory))
                return null;

            RebroLinkForRevit.Documents.RevitParts revitParts = null;

            PrimitiveList primitives = null;

            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                ValleLia.Drawing.ShadingDrawingSurface shading = new ShadingDrawingSurface();
                ValleLia.Primitives.Primitives fPrimitives =
                    ((ValleLia.Entities.Facility.FacilityEntity)entity).GetPrimitives(shading);
                if (fPrimitives != null)
                {
                    primitives = fPrimitives.CreatePrimitiveList();
                }
            }
            else if (typeof(ValleLia.Entities.ICreatePrimitiveList).IsInstanceOfType(entity))
            {
                primitives = ((ValleLia.Entities.ICreatePrimitiveList)entity).CreatePrimitiveList();
            }
            if (primitives == null)
                return null;

            revitParts = new RebroLinkForRevit.Documents.RevitParts();

            revitParts.ParentCategoryName = "";
            revitParts.CategoryName = "";

            revitParts.FamilyName = "";
            revitParts.Name = "";

            string parameter = null;
            ValleLia.Math.Point normal = new ValleLia.Math.Point();
            // Normal and Vector come from entity parameters when present, parsed with Point.Parse;
            // otherwise they default to the Z and X axes.
            if (entity.GetParameter("Normal", ref parameter))
            {
                normal = ValleLia.Math.Point.Parse(parameter);
            }
            else
            {
                normal = ValleLia.Math.Point.ZVector;
            }

            ValleLia.Math.Point vector = new ValleLia.Math.Point();
            if (entity.GetParameter("Vector", ref parameter))
            {
                vector = ValleLia.Math.Point.Parse(parameter);
            }
            else
            {
                vector = ValleLia.Math.Point.XVector;
            }

            ValleLia.Primitives.Primitives tempPrimitives = RevitExportPartsCache.GetEntityPrimitives(entity, false);

            this.AddElement_GetRevitParts_CreatePrimitive(revitParts, tempPrimitives, normal, vector, false, false);

            // AddToDictionary returns the parts ID. Zero means nothing was added, so no instance
            // is made.
            int id = this.revitContents.PartsCollection.AddToDictionary(revitParts);
            if (id == 0)
                return null;

            revitPartsInstance = new RebroLinkForRevit.Elements.RevitPartsInstance();
            revitPartsInstance.CategoryID = (int)builtInCategory;
            revitPartsInstance.PartsID = id;
            revitPartsInstance.Normal = normal;
            revitPartsInstance.Vector = vector;
            revitPartsInstance.Point = entity.BasePoint;

            return revitPartsInstance;
        }

        /// <summary>
        /// Exports a zone as an MEP space: a closed profile through the zone's points, placed at
        /// the zone's base point with the zone depth as height.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitElement AddElement_Space(ValleLia.Databases.DbEntity ent, ValleLia.Math.Box boundingBoxOfModel)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return null;

            RebroLinkForRevit.Elements.RevitSpace revitSpace = null;

            ValleLia.Entities.General.Zone zone = entity as ValleLia.Entities.General.Zone;
            if (zone == null)
                return null;

            ValleLia.Math.PointArray zonePoints = zone.GetPoints();
            if (zonePoints.Count < 3)
            {
                return null;
            }

            revitSpace = new RebroLinkForRevit.Elements.RevitSpace();
            revitSpace.CategoryID = (int)RevitEnum.BuiltInCategory.OST_MEPSpaces;

            revitSpace.Name = zone.ZoneName;
            revitSpace.Point = zone.BasePoint;
            revitSpace.Height = zone.Depth;

            // A zone of near-zero depth takes the model bounding box depth and center Z. If the
            // model is flat as well, the space spans from the first to the last floor height.
            // Example: floor heights 0, 3000 and 6000 give Z 0 and height 6000.
            if (ValleLia.Math.Calc.IsNearZero(zone.Depth))
            {
                double boundingDepth = boundingBoxOfModel.Depth;
                revitSpace.Height = boundingDepth;
                revitSpace.Point.Z = boundingBoxOfModel.Center.Z;

                if (ValleLia.Math.Calc.IsNearZero(boundingDepth))
                {
                    ValleLia.Tools.FloorHeightSetting setting = this.exportSettings.GetFloorHeightSetting();
                    revitSpace.Point.Z = setting[0];
                    double floorHeight2 = setting[setting.FloorCount - 1];
                    revitSpace.Height = floorHeight2 - setting[0];
                }
            }

            int ii = 0;
            if (0 < zonePoints.Count)
            {
                do
                {
                    int jj = ii + 1;
                    if (ii + 1 == zonePoints.Count)
                    {
                        jj = 0;
                    }
                    RebroLinkForRevit.Geometries.RevitLine line = new RebroLinkForRevit.Geometries.RevitLine();
                    ValleLia.Math.Point s = zonePoints[ii];
                    line.Shape.S = s;
                    ValleLia.Math.Point e = zonePoints[jj];
                    line.Shape.E = e;
                    revitSpace.Profile.Curves.Add(line);
                    ii += 1;
                } while (ii < zonePoints.Count);
            }

            return revitSpace;
        }

        /// <summary>
        /// Fills family name and type name from entity parameters, choosing the parameter keys by
        /// entity class for pipe, duct, electric and machine facilities and for cube or cylinder
        /// sleeves. Within each service the first matching class wins, and unmatched classes leave
        /// the values unchanged. The groupKey and builtInCategory arguments are not read.
        /// </summary>
        private void AddElement_MEPPartsInstance_GetFamilyInfo_GetFamilyNameAndType(
            ValleLia.Databases.DbEntity ent,
            AggregateData aggregateData,
            string groupKey,
            RevitEnum.BuiltInCategory builtInCategory,
            ref string familyName,
            ref string familyType)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return;

            if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
            {
                ValleLia.Entities.Facility.FacilityEntity fEntity = (ValleLia.Entities.Facility.FacilityEntity)entity;

                if (fEntity.IsPipe())
                {
                    if (typeof(ValleLia.Entities.Facility.Pipe).IsInstanceOfType(fEntity))
                    {
                        // ## 管 ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("略号");
                    }
                    else if (typeof(ValleLia.Entities.Facility.PipeBend).IsInstanceOfType(fEntity))
                    {
                        // ## 曲管 ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("通称");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Joint).IsInstanceOfType(fEntity))
                    {
                        // ## 継手 ##
                        if (fEntity.IsPolyHeader())
                        {
                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("通称");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("Appellation");
                        }
                        else
                        {
                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("略号");
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.Valve).IsInstanceOfType(fEntity))
                    {
                        // ## 弁 ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("略号");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Separator).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("通称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Burring).IsInstanceOfType(fEntity))
                    {
                        // ## バーリング ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Chamber).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        if (((ValleLia.Entities.Facility.Chamber)fEntity).IsRefrigerantHeader())
                        {
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.Cell).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("CellNameText");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("種別");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Machine).IsInstanceOfType(fEntity))
                    {
                        // ## 機械設備 ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("型番");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Packing).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("型番");
                    }
                }
                else if (fEntity.IsDuct())
                {
                    if (typeof(ValleLia.Entities.Facility.Duct).IsInstanceOfType(fEntity))
                    {
                        // ## ダクト ##

                        if (fEntity.IsNeck())
                        {
                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");
                        }
                        else
                        {
                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PartsSubSetName");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.Pipe).IsInstanceOfType(fEntity))
                    {
                        // ## 管 ##
                        if (fEntity.IsNeck())
                        {
                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");
                        }
                        else
                        {
                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PartsSubSetName");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.DuctJoint).IsInstanceOfType(fEntity))
                    {
                        // ## ダクト継手 ##
                        if (fEntity.IsCircleDuctParts())
                        {
                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateItem");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateModelNumber");
                        }
                        else
                        {
                            // 角ダクト継手

                            familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PartsSubSetName");
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.Joint).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateItem");

                        if (fEntity.IsAirVolumeMeasurementPort())
                        {
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");
                        }
                        else
                        {
                            familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateModelNumber");
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.Chamber).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateItem");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");
                    }
                    else if (typeof(ValleLia.Entities.Facility.SilentElbow).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PartsSubSetName");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Silencer).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PartsSubSetName");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Damper).IsInstanceOfType(fEntity))
                    {
                        // ## ダンパー ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("EntityName");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("DamperMarkText");
                        // Dampers, and air volume parts below, append one of two suffixes
                        // depending on whether the first chained item's size is a rectangular duct
                        // type, so otherwise equal names form separate families.
                        if (((ValleLia.Entities.Facility.Damper)fEntity).ChainedItem1.Size.IsRectDuctType())
                        {
                            familyName += " (角)";
                        }
                        else
                        {
                            familyName += " (丸)";
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.AirVolume).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateItem");

                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");

                        if (((ValleLia.Entities.Facility.AirVolume)fEntity).ChainedItem1.Size.IsRectDuctType())
                        {
                            familyName += " (角)";
                        }
                        else
                        {
                            familyName += " (丸)";
                        }
                    }
                    else if (typeof(ValleLia.Entities.Facility.Canvas).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateItem");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");
                    }
                    else if (typeof(ValleLia.Entities.Facility.t16).IsInstanceOfType(fEntity) ||
                        typeof(ValleLia.Entities.Facility.ShortPipe).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateItem");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateSize");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Diffuser).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("略号");
                    }
                    else if (typeof(ValleLia.Entities.Facility.PipeBend).IsInstanceOfType(fEntity))
                    {
                        // ## 曲ダクト ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PartsSubSetName");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Valve).IsInstanceOfType(fEntity))
                    {
                        // ## バルブ ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PartsSubSetName");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                    }
                    else if (typeof(ValleLia.Entities.Facility.Gasket).IsInstanceOfType(fEntity))
                    {
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("型番");
                    }
                }
                else if (fEntity.IsElectric())
                {
                    // Electric boxes take their names from the aggregate data record; other
                    // electric parts use the purpose name and aggregate item category parameters.
                    if (fEntity.IsElBox())
                    {
                        // ## 電気ボックス ##
                        familyName = aggregateData.GetData("ItemCategory");
                        familyType = aggregateData.GetData("SizeElectric");
                    }
                    else
                    {
                        // ## ケーブルラック等 ##
                        familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("PurposeName");
                        familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("AggregateItemCategory");
                    }
                }
                else if (fEntity.IsMachine())
                {
                    // ## 機械設備 ##
                    familyName = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("名称");
                    familyType = ((ValleLia.Databases.DbEntity)fEntity).GetParameter("型番");
                }
            }
            else if (typeof(ValleLia.Entities.ISleeve).IsInstanceOfType(entity))
            {
                if (typeof(ValleLia.Entities.Architecture.SleeveCube).IsInstanceOfType(entity))
                {
                    ValleLia.Entities.Architecture.SleeveCube sleeveCube =
                        (ValleLia.Entities.Architecture.SleeveCube)entity;

                    // A sleeve's family name joins its entity name and purpose group name, with a
                    // suffix when vertical; the type is a fixed shape label for each sleeve kind.
                    familyName = sleeveCube.EntityName + " " + sleeveCube.PurposeGroupName;
                    if (sleeveCube.IsVertical)
                    {
                        familyName += " " + "(竪)";
                    }

                    familyType = "角形";
                }
                else if (typeof(ValleLia.Entities.Architecture.SleeveCylinder).IsInstanceOfType(entity))
                {
                    ValleLia.Entities.Architecture.SleeveCylinder sleeveCylinder =
                        (ValleLia.Entities.Architecture.SleeveCylinder)entity;

                    familyName = sleeveCylinder.EntityName + " " + sleeveCylinder.PurposeGroupName;
                    if (sleeveCylinder.IsVertical)
                    {
                        familyName += " " + "(竪)";
                    }

                    familyType = "丸形";
                }
            }
            // A blank result becomes a single space, so the name is never empty when this helper
            // returns.
            if (string.IsNullOrEmpty(familyName))
            {
                familyName = " ";
            }
            if (string.IsNullOrEmpty(familyType))
            {
                familyType = " ";
            }
        }

        /// <summary>
        /// Chooses category and part type for an MEP family, then gets the names from the
        /// NameAndType helper. Machine aggregate data maps by group key; facility entities take a
        /// part type from how their container node moves and a category from the aggregate data
        /// type; sleeves map by purpose group key. Returns false for non-drawn rack joints,
        /// services other than pipe or duct where those are required, and entities that are neither
        /// facilities nor sleeves.
        /// </summary>
        private bool AddElement_MEPPartsInstance_GetFamilyInfo(ValleLia.Databases.DbEntity ent, AggregateData aggregateData, string groupKey,
            ref RevitEnum.BuiltInCategory builtInCategory, ref string familyName, ref string familyType, ref string partType)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return false;

            builtInCategory = RevitEnum.BuiltInCategory.OST_MechanicalEquipment;

            // 機器
            if (typeof(ValleLia.Tools.AggregateDataMachine).IsInstanceOfType(aggregateData))
            {
                // Group keys not listed here keep Mechanical Equipment. Only the three electrical
                // equipment groups set a part type; the others keep the caller's value.
                if (groupKey == "Luminaire")
                {
                    builtInCategory = RevitEnum.BuiltInCategory.OST_LightingFixtures;
                }
                else if (groupKey == "Switchboard")
                {
                    builtInCategory = RevitEnum.BuiltInCategory.OST_ElectricalEquipment;
                    partType = "PanelBoard";
                }
                else if (groupKey == "Transformer")
                {
                    builtInCategory = RevitEnum.BuiltInCategory.OST_ElectricalEquipment;
                    partType = "Transformer";
                }
                else if (groupKey == "ElectricGenerator")
                {
                    builtInCategory = RevitEnum.BuiltInCategory.OST_ElectricalEquipment;
                    partType = "OtherPanel";
                }
                else if (groupKey == "FireAlarmSystem")
                {
                    // 自動火災報知設備 OST_FireAlarmDevices
                    builtInCategory = RevitEnum.BuiltInCategory.OST_FireAlarmDevices;
                }
                else if (groupKey == "Outlet" || groupKey == "Switch" ||
                    groupKey == "ElectricalAppliances" || groupKey == "Speaker")
                {
                    builtInCategory = RevitEnum.BuiltInCategory.OST_ElectricalFixtures;
                }
                else if (groupKey == "Sanitary" || groupKey == "DrainParts" ||
                    groupKey == "WaterParts" || groupKey == "HotWaterHeater" ||
                    groupKey == "CollectingPipe" || groupKey == "Filtration" || groupKey == "PipeTrap")
                {

                    builtInCategory = RevitEnum.BuiltInCategory.OST_PlumbingFixtures;
                }
            }
            else
            {
                if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity))
                {
                    ValleLia.Entities.Facility.FacilityEntity fEntity =
                        (ValleLia.Entities.Facility.FacilityEntity)entity;

                    if (((ValleLia.Entities.PartsEntity)fEntity).PartsID.IsElRackJointNoDrawSType())
                    {
                        return false;
                    }

                    // The type read from the property is replaced when the entity has a container
                    // node. Its movement is tested in a fixed order, the first match names the
                    // type, and the default is Node.
                    string entityType = ((ValleLia.Entities.PartsEntity)fEntity).GetPropertyValue("動作タイプ");

                    ContainerNode containerNode = fEntity.GetContainerNode();
                    if (containerNode != null)
                    {
                        if (containerNode.Movement.IsJunction())
                        {
                            entityType = "Junction";
                        }
                        else if (containerNode.Movement.IsSpot())
                        {
                            entityType = "Spot";
                        }
                        else if (containerNode.Movement.IsFlexible())
                        {
                            entityType = "FlexibleNode";
                        }
                        else if (containerNode.Movement.IsNotch())
                        {
                            entityType = "Notch";
                        }
                        else if (containerNode.Movement.IsChip())
                        {
                            entityType = "Chip";
                        }
                        else if (containerNode.Movement.IsWedge())
                        {
                            entityType = "Wedge";
                        }
                        else if (containerNode.Movement.IsRoute())
                        {
                            entityType = "Route";
                        }
                        else
                        {
                            entityType = "Node";
                        }
                    }

                    bool hiddenMapping = false;
                    bool isTapParts = false;

                    // Junctions are tap parts, with part type BreaksInto for ducts other than
                    // diffusers and Normal otherwise. Spots set hiddenMapping and take a part type
                    // chosen by how their registered entity info ID ends.
                    if (entityType == "Junction")
                    {
                        if (fEntity.IsDuct() && !fEntity.IsDiffuser())
                        {
                            partType = "BreaksInto";
                        }
                        else
                        {
                            partType = "Normal";
                        }
                        isTapParts = true;
                    }
                    else if (entityType == "Spot")
                    {
                        ValleLia.Tools.EntityInfo info = Application.EntityInfos[fEntity.EntityType];
                        if (info != null)
                        {
                            if (info.ID.EndsWith("Valve"))
                            {
                                partType = "ValveBreaksInto";
                            }
                            else if (info.ID.EndsWith("Damper"))
                            {
                                partType = "Damper";
                            }
                            else
                            {
                                partType = "BreaksInto";
                            }
                        }

                        hiddenMapping = true;
                    }
                    else if (entityType == "Node" || entityType == "FlexibleNode")
                    {
                        // Nodes pick the part type from the first letter of PartsShapeType (L, T,
                        // C, S or X); any other letter leaves it unchanged.
                        if (fEntity.PartsShapeType.StartsWith("L"))
                        {
                            // 管継手：肘
                            partType = "Elbow";
                        }
                        else if (fEntity.PartsShapeType.StartsWith("T"))
                        {
                            // 管継手：チーズ
                            partType = "Tee";
                        }
                        else if (fEntity.PartsShapeType.StartsWith("C"))
                        {
                            // 管継手：キャップ
                            partType = "Cap";
                        }
                        else if (fEntity.PartsShapeType.StartsWith("S"))
                        {
                            // S-shaped parts count as a transition when a chained item's Value1
                            // differs from the first nonzero one. Example: sizes 50 and 50 give
                            // Union, and 50 and 40 give Transition. A Value1 of 0 counts as not
                            // yet set, so the next size becomes the reference.
                            double value = 0;
                            bool isTransition = false;
                            if (fEntity.ChainedItems != null)
                            {
                                foreach (ChainedItem chainedItem in fEntity.ChainedItems.Values)
                                {
                                    if (value == 0)
                                    {
                                        value = chainedItem.Size.Value1;
                                    }
                                    else if (!ValleLia.Math.Calc.IsNearValue(value, chainedItem.Size.Value1))
                                    {
                                        isTransition = true;
                                        break;
                                    }
                                }
                            }

                            if (isTransition)
                            {
                                // 管継手：レジューサ
                                partType = "Transition";
                            }
                            else
                            {
                                // 管継手：ユニオン
                                partType = "Union";
                            }
                        }
                        else if (fEntity.PartsShapeType.StartsWith("X"))
                        {
                            partType = "Cross";
                            // 管継手：十字
                        }
                    }
                    else if (entityType == "Notch" || entityType == "Chip")
                    {
                        partType = "PipeFlange";
                    }
                    else if (entityType == "Wedge")
                    {
                        if (fEntity.IsPipe())
                        {
                            partType = "SpudAdjustable";
                        }
                        else if (fEntity.IsDuct())
                        {
                            partType = "TapAdjustable";
                        }
                        else
                        {
                            partType = "Union";
                        }
                    }
                    else if (entityType == "Route")
                    {
                        partType = "Union";
                    }

                    // For pipe/duct data, tap parts become mechanical equipment, plumbing
                    // fixtures, duct accessories or duct terminals. Hidden-mapping spots become
                    // pipe accessories, sprinklers or duct accessories and take ModelNumber as
                    // type, and all others become pipe or duct fittings. An entity that is neither
                    // pipe nor duct is rejected in each case.
                    if (typeof(ValleLia.Tools.AggregateDataPipeDuct).IsInstanceOfType(aggregateData))
                    {
                        if (isTapParts)
                        {
                            if (fEntity.IsPipe())
                            {
                                builtInCategory = fEntity.IsPipe_Cell() == false ? RevitEnum.BuiltInCategory.OST_MechanicalEquipment : RevitEnum.BuiltInCategory.OST_PlumbingFixtures;
                            }
                            else if (fEntity.IsDuct())
                            {
                                builtInCategory = fEntity.IsDiffuser() == false ? RevitEnum.BuiltInCategory.OST_DuctAccessory : RevitEnum.BuiltInCategory.OST_DuctTerminal;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (hiddenMapping)
                        {
                            familyType = aggregateData.GetData("ModelNumber");

                            if (fEntity.IsPipe())
                            {
                                builtInCategory = fEntity.IsPipe_Sprinkler() == false ? RevitEnum.BuiltInCategory.OST_PipeAccessory : RevitEnum.BuiltInCategory.OST_Sprinklers;
                            }
                            else if (fEntity.IsDuct())
                            {
                                builtInCategory = RevitEnum.BuiltInCategory.OST_DuctAccessory;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (fEntity.IsPipe())
                            {
                                builtInCategory = RevitEnum.BuiltInCategory.OST_PipeFitting;
                            }
                            else if (fEntity.IsDuct())
                            {
                                builtInCategory = RevitEnum.BuiltInCategory.OST_DuctFitting;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else if (typeof(ValleLia.Tools.AggregateDataElectric).IsInstanceOfType(aggregateData))
                    {
                        // Electric data: boxes become electrical fixtures, electric pipes conduit
                        // fittings, and other parts cable tray fittings with a Ladder or Channel
                        // prefix on the part type; for a rack, "Elbow" becomes
                        // "LadderCableTrayElbow".
                        if (fEntity.IsElBox())
                        {
                            builtInCategory = RevitEnum.BuiltInCategory.OST_ElectricalFixtures;
                        }
                        else if (fEntity.IsElPipe())
                        {
                            builtInCategory = RevitEnum.BuiltInCategory.OST_ConduitFitting;
                        }
                        else
                        {
                            // ケーブルラックなどの要素
                            builtInCategory = RevitEnum.BuiltInCategory.OST_CableTrayFitting;

                            if (fEntity.IsElRack())
                            {
                                partType = "LadderCableTray" + partType;
                            }
                            else
                            {
                                partType = "ChannelCableTray" + partType;
                            }

                            if (typeof(ValleLia.Entities.Facility.ElRackBend).IsInstanceOfType(fEntity))
                            {
                                if (fEntity.IsRackFittingElbow())
                                {
                                    ValleLia.Entities.Facility.ElRackBend elRackBend =
                                        (ValleLia.Entities.Facility.ElRackBend)fEntity;

                                    if (elRackBend.ShowVector == ValleLia.Entities.Facility.ElRackBend.ShowVectors.InsideCorner)
                                    {
                                        familyName += "(インサイド)";
                                    }
                                    else if (elRackBend.ShowVector == ValleLia.Entities.Facility.ElRackBend.ShowVectors.OutsideCorner)
                                    {
                                        familyName += "(アウトサイド)";
                                    }
                                }
                            }
                        }
                    }
                }
                else if (typeof(ValleLia.Entities.ISleeve).IsInstanceOfType(entity))
                {
                    // Sleeves default to Generic Model and move to a category chosen by their
                    // purpose group key; their part type is always Normal.
                    ValleLia.Entities.ISleeve sleeve = (ValleLia.Entities.ISleeve)entity;

                    builtInCategory = RevitEnum.BuiltInCategory.OST_GenericModel;
                    if ("空調－配管" == sleeve.PurposeGroupKey)
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_MechanicalEquipment;
                    }
                    else if ("衛生－消火" == sleeve.PurposeGroupKey)
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_MechanicalEquipment;
                    }
                    else if ("衛生－ガス" == sleeve.PurposeGroupKey)
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_MechanicalEquipment;
                    }
                    else if ("衛生－給排水" == sleeve.PurposeGroupKey)
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_PlumbingFixtures;
                    }
                    else if ("空調－ダクト" == sleeve.PurposeGroupKey)
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_DuctTerminal;
                    }
                    else if ("電気" == sleeve.PurposeGroupKey)
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_ElectricalFixtures;
                    }

                    partType = "Normal";
                }
                else
                {
                    return false;
                }
            }

            this.AddElement_MEPPartsInstance_GetFamilyInfo_GetFamilyNameAndType(
                entity,
                aggregateData,
                groupKey,
                builtInCategory,
                ref familyName,
                ref familyType);

            if (string.IsNullOrEmpty(familyName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds or creates the MEP family for an entity and picks its type ID. The entity needs
        /// aggregate data with one of four accepted bunrui keys. Machine groups such as supports
        /// and hanger bolts, and Busduct, Laceway and cable pipe purposes, are excluded. Families
        /// are shared by key, and the type ID is the position of the type name in the family's
        /// TypeNames, added when new.
        /// </summary>
        private bool AddElement_MEPPartsInstance_AddFamily(ValleLia.Databases.DbEntity ent, ref int mepFamilyID, ref int mepTypeID)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return false;

            RebroLinkForRevit.Documents.RevitMEPFamily mepFamily = null;

            string bunruiKey = null;
            string groupKey = null;
            string name = null;
            string typeName = null;
            string partType = null;

            mepTypeID = 0;

            // Cached aggregate data; an entity without any gets no family.
            AggregateData aggData = GetAggregateData(entity, this.commandExport);
            if (aggData == null)
                return false;

            bunruiKey = aggData.GetData("BunruiKey");
            groupKey = aggData.GetData("GroupKey");

            // Only pipe/duct, electric, machine and sleeve-or-insert data can become families.
            if (bunruiKey != "PipeOrDuct" && bunruiKey != "Electric" && bunruiKey != "Machine" && bunruiKey != "SleeveOrInsert")
                return false;

            if (bunruiKey == "Machine")
            {
                // Support, hanger bolt, mount, maintenance space and insert groups of machines
                // never become families.
                if (groupKey == "Support" || groupKey == "HangerBolt" || groupKey == "Mount" ||
                    groupKey == "MaintenanceSpace" || groupKey == "Insert")
                    return false;
            }

            ValleLia.Entities.Facility.FacilityEntity fEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
            if (fEntity != null)
            {
                if (fEntity.IsElBusductPurpose() ||
                    fEntity.IsElLacewayPurpose() ||
                    fEntity.IsElCablePipePurpose())
                {
                    return false;
                }
            }

            // The category stays INVALID until GetFamilyInfo chooses one; the part type starts as
            // Normal.
            RevitEnum.BuiltInCategory builtInCategory = RevitEnum.BuiltInCategory.INVALID;

            name = "";
            typeName = "";
            partType = "Normal";
            if (!this.AddElement_MEPPartsInstance_GetFamilyInfo(entity, aggData, groupKey, ref builtInCategory, ref name, ref typeName, ref partType))
                return false;

            string entityTypeFolderID = GetEntityFolderFullID(entity, builtInCategory);
            // Example key: "SleeveOfCubeV\OST_MechanicalEquipment\SleeveOrInsert\G\N" for group G
            // and name N. Entities with equal keys share one family, including the category and
            // part type of the first entity.
            string key = entityTypeFolderID + @"\" + bunruiKey + @"\" + groupKey + @"\" + name;

            mepFamily = null;
            if (!this.familiesDictionary.TryGetValue(key, out mepFamily))
            {
                mepFamily = new RebroLinkForRevit.Documents.RevitMEPFamily();
                // A new family takes the next 1-based ID; its category, folder and part type are
                // fixed by the first entity with this key.
                mepFamily.ID = this.revitContents.MEPFamilies.Count + 1;
                mepFamily.CategoryID = (int)builtInCategory;

                mepFamily.FolderFullID = entityTypeFolderID;

                mepFamily.BunruiGroupKey = bunruiKey + @"\" + groupKey;

                mepFamily.Name = name;
                mepFamily.PartType = partType;
                // Chip entities mark the family as hidden-mapping.
                mepFamily.HiddenMapping = (fEntity != null && fEntity.IsChip()) ? true : false;

                this.familiesDictionary[key] = mepFamily;

                this.revitContents.MEPFamilies[mepFamily.ID] = mepFamily;

                // Registers a display name for the bunrui/group key: the registered bunrui and
                // group names joined by a backslash when both are found, and the raw key
                // otherwise.
                if (!string.IsNullOrEmpty(mepFamily.BunruiGroupKey))
                {
                    string bunruiGroupName = mepFamily.BunruiGroupKey;
                    AggregateInfosBunrui aggBunrui = Application.AggregateInfos.get_Bunrui(bunruiKey);
                    if (aggBunrui != null)
                    {
                        AggregateInfosGroup aggGroup = aggBunrui.get_Group(groupKey);
                        if (aggGroup != null)
                        {
                            string tName = aggGroup.Name;
                            bunruiGroupName = aggBunrui.Name + @"\" + tName;
                        }
                    }

                    string bunruiGroupKey = mepFamily.BunruiGroupKey;

                    this.revitContents.BunruiGroupNames.Add(RebroLinkForRevit.Documents.BunruiGroupType.MEPFamily, bunruiGroupKey, bunruiGroupName);
                }
            }

            mepFamilyID = mepFamily.ID;

            // ### タイプ名(サイズ)情報
            if (!string.IsNullOrEmpty(typeName))
            {
                // Type IDs are 1-based per family. A type name already present reuses its ID; a
                // new one gets Count + 1 and records the current part type. Example: with
                // TypeNames {1:"A"}, "B" gives 2 and "A" again gives 1.
                int id = 0;

                foreach (int key2 in mepFamily.TypeNames.Keys)
                {
                    if (mepFamily.TypeNames[key2] == typeName)
                    {
                        id = key2;
                        break;
                    }
                }

                if (id == 0)
                {
                    id = mepFamily.TypeNames.Count + 1;
                    mepFamily.TypeNames[id] = typeName;
                    mepFamily.PartTypes[id] = partType;
                }

                mepTypeID = id;
            }
            else
            {
                // Without a type name, the first key in TypeNames is used, or 0 when the family
                // has no types yet.
                foreach (int key2 in mepFamily.TypeNames.Keys)
                {
                    mepTypeID = key2;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds or builds the RevitParts geometry for an MEP family instance and returns its ID,
        /// or 0 for non-entities. The parts cache yields a GUID, converted to a UUID, and existing
        /// parts with that UUID are reused, so identical parts are stored once. A GUID that cannot
        /// be converted gets a fresh random UUID, which matches nothing and always creates new
        /// parts.
        /// </summary>
        private int AddElement_MEPPartsInstance_AddParts(ValleLia.Databases.DbEntity ent, RebroLinkForRevit.Documents.RevitMEPFamily mepFamily, int typeID)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return 0;

            RebroLinkForRevit.Documents.RevitParts revitParts = null;

            RevitEnum.BuiltInCategory builtInCategory = (RevitEnum.BuiltInCategory)mepFamily.CategoryID;

            // Connector geometry is requested for pipe, duct, cable tray and conduit fittings and
            // accessories, and hole-filled pipe geometry only for the pipe ones. Chamber entities
            // never get connector geometry.
            bool isConnectors = false;
            bool isHoleFillPipe = false;

            // ### コネクタ情報

            if (builtInCategory == RevitEnum.BuiltInCategory.OST_PipeFitting ||
                builtInCategory == RevitEnum.BuiltInCategory.OST_PipeAccessory)
            {
                isConnectors = true;
                isHoleFillPipe = true;
            }

            if (builtInCategory == RevitEnum.BuiltInCategory.OST_DuctFitting ||
                builtInCategory == RevitEnum.BuiltInCategory.OST_DuctAccessory)
            {
                isConnectors = true;
            }

            if (builtInCategory == RevitEnum.BuiltInCategory.OST_CableTrayFitting ||
                (builtInCategory == RevitEnum.BuiltInCategory.OST_ConduitFitting))
            {
                isConnectors = true;
            }

            if (isConnectors && entity is Chamber)
            {
                isConnectors = false;
            }

            ValleLia.Primitives.Primitives primitives = RevitExportPartsCache.GetEntityPrimitives(entity, isConnectors);
            ValleLia.Entities.FacilityItems.ChainedItems chainedItems = RevitExportPartsCache.GetEntityChainedItems(entity);

            RevitExportPartsCache revitExportPartsCache = this.commandExport.FindExportPartsCache(entity, mepFamily, primitives, chainedItems);

            System.Guid uuid = new System.Guid();
            if (!ValleLia.Math.StringConvert.GuidToUuid(revitExportPartsCache.GUID, ref uuid))
            {
                uuid = System.Guid.NewGuid();
            }

            int id = 0;
            // Linear scan over all parts, so its cost grows with the number of parts already
            // exported.
            foreach (RevitParts eachParts in this.revitContents.PartsCollection)
            {
                if (eachParts.UniqueID == uuid.ToString())
                {
                    id = eachParts.ID;
                    break;
                }
            }
            if (id != 0)
            {
                return id;
            }

            revitParts = new RebroLinkForRevit.Documents.RevitParts();
            revitParts.UniqueID = uuid.ToString();

            revitParts.ParentCategoryName = "";
            revitParts.CategoryName = "";

            // An empty family name falls back to the registered aggregate group name, or to the
            // raw group key when no group is registered.
            revitParts.FamilyName = mepFamily.Name;
            if (string.IsNullOrEmpty(revitParts.FamilyName))
            {
                AggregateData aggData = GetAggregateData(entity, this.commandExport);

                if (aggData != null)
                {
                    string bunruiKey = aggData.GetData("BunruiKey");
                    string groupKey = aggData.GetData("GroupKey");

                    AggregateInfosGroup aggGroup =
                        ValleLia.Application.AggregateInfos[bunruiKey, groupKey];

                    if (aggGroup != null)
                    {
                        revitParts.FamilyName = aggGroup.Name;
                    }
                    else
                    {
                        revitParts.FamilyName = groupKey;
                    }
                }
            }
            string typeName = null;
            if (mepFamily.TypeNames.TryGetValue(typeID, out typeName))
            {
                revitParts.Name = typeName;
            }
            else
            {
                revitParts.Name = "";
            }

            ValleLia.Math.Point vector = GetEntityVector(entity);
            ValleLia.Math.Point normal = GetEntityNormal(entity);

            this.AddElement_GetRevitParts_CreatePrimitive(revitParts, primitives, normal, vector, isConnectors, isHoleFillPipe);

            ValleLia.Entities.Facility.FacilityEntity fEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
            if (fEntity != null)
            {
                // Each chained item becomes a connector stored with the parts, not in
                // connectorsDictionary; element-level connectors are added separately by
                // AddElement_SetConnector.
                foreach (ChainedItem chainedItem in chainedItems.Values)
                {
                    // ### 接続口
                    RebroLinkForRevit.Documents.RevitConnector revitConnector = this.CreateRevitConnector(fEntity, chainedItem, false);
                    revitParts.Connectors.Add(revitConnector);
                }
            }

            int key = this.revitContents.PartsCollection.AddToDictionary(revitParts, true);

            return key;
        }

        /// <summary>
        /// Builds an MEP parts instance for an entity mapped by AddMEPFamily. The instance points
        /// to the shared parts, its family and its type, and carries the entity's placement and its
        /// PartsReverse flag as mirroring.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitElement AddElement_MEPPartsInstance(ValleLia.Databases.DbEntity ent)
        {
            Entity entity = ent as Entity;
            if (entity == null)
                return null;

            RebroLinkForRevit.Documents.RevitMEPFamily mepFamily = null;

            RebroLinkForRevit.Elements.RevitMEPPartsInstance revitMepPartsInstance = null;

            MEPFamilyID mepFamilyID = null;
            Dictionary<uint, MEPFamilyID> ids = null;
            if (!this.mepFamilyOfEntities.TryGetValue(entity.ExternalID, out ids))
                return null;

            mepFamilyID = null;
            if (!ids.TryGetValue(entity.ID, out mepFamilyID))
                return null;


            mepFamily = null;
            int familyID = mepFamilyID.FamilyID;
            if (!this.revitContents.MEPFamilies.TryGetValue(familyID, out mepFamily))
                return null;

            // A parts ID of 0 means no geometry could be stored, so no instance is made.
            int id = this.AddElement_MEPPartsInstance_AddParts(entity, mepFamily, mepFamilyID.TypeID);
            if (id == 0)
                return null;

            bool isMirrored = false;
            string param = null;
            // PartsReverse is parsed as a boolean and exported as Mirrored; when it is absent the
            // instance is not mirrored.
            if (entity.GetParameter("PartsReverse", ref param))
            {
                isMirrored = StringConvert.ToBoolean(param);
            }

            revitMepPartsInstance = new RebroLinkForRevit.Elements.RevitMEPPartsInstance();
            revitMepPartsInstance.CategoryID = mepFamily.CategoryID;
            revitMepPartsInstance.PartsID = id;

            ValleLia.Math.Point normal = GetEntityNormal(entity);
            ValleLia.Math.Point vector = GetEntityVector(entity);
            revitMepPartsInstance.Normal = normal;
            revitMepPartsInstance.Vector = vector;
            revitMepPartsInstance.Point = entity.BasePoint;

            revitMepPartsInstance.MEPFamilyID = mepFamilyID.FamilyID;
            revitMepPartsInstance.MEPTypeID = mepFamilyID.TypeID;
            revitMepPartsInstance.Mirrored = isMirrored;


            // ### ダンパ ###
            if (typeof(ValleLia.Entities.Facility.Damper).IsInstanceOfType(entity))
            {
                // Dampers are placed midway between their two chained items instead of at the base
                // point: items at (0,0,0) and (200,0,0) give (100,0,0).
                ValleLia.Entities.Facility.Damper fEntity =
                    (ValleLia.Entities.Facility.Damper)entity;

                ValleLia.Math.Point p = (fEntity.ChainedItem1.Point + fEntity.ChainedItem2.Point) * 0.5;
                revitMepPartsInstance.Point = p;
            }

            return revitMepPartsInstance;
        }

        /// <summary>
        /// Finds or creates the system type for the entity's purpose. Only pipe and duct purposes
        /// get one; others return null and are not cached, so the lookup runs again each time. The
        /// system classification comes from the first item of the purpose category whose name
        /// equals the purpose type and whose BeBridgeCode is not empty.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitMEPSystemType AddElement_MEPRouteInstance_AddSystemType(
            ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            RebroLinkForRevit.Documents.RevitMEPSystemType mepSystemType = null;

            ValleLia.Entities.Facility.Purpose purpose = fEntity.GetPurpose();
            if (purpose == null)
                return null;

            // The purpose category may be unregistered; the key then holds only the purpose kind
            // and the purpose name.
            ValleLia.Tools.PurposeCategory purposeCategory = ValleLia.Application.PurposeList[purpose.Category];

            string bunruiGroupKey = purpose.Kind;
            if (purposeCategory != null)
            {
                bunruiGroupKey = bunruiGroupKey + "\\" + purposeCategory.Name;
            }

            mepSystemType = null;

            string key = bunruiGroupKey + "\\" + purpose.Name;
            if (!this.systemTypesDictionary.TryGetValue(key, out mepSystemType))
            {
                if (purpose.IsPipe())
                {
                    mepSystemType = new RebroLinkForRevit.Documents.RevitPipingSystemType();
                }
                else if (purpose.IsDuct())
                {
                    mepSystemType = new RebroLinkForRevit.Documents.RevitMechanicalSystemType();
                }

                if (mepSystemType != null)
                {
                    string systemClassification = "OtherPipe";
                    if (purposeCategory != null)
                    {
                        foreach (ValleLia.Tools.PurposeItem purposeItem in purposeCategory)
                        {
                            if (purpose.PurposeType != purposeItem.Name)
                                continue;

                            if (string.IsNullOrEmpty(purposeItem.BeBridgeCode))
                                continue;

                            if (purposeCategory.Kind == "配管")
                            {
                                // Pipe codes switch on their first letter, with special cases for
                                // particular codes: "B05" and "B06" give DomesticHotWater, and
                                // "C05" gives Vent.
                                switch (purposeItem.BeBridgeCode[0])
                                {
                                    case 'A':
                                        // Code letter A splits by flow direction: one value gives
                                        // OtherPipe, a second SupplyHydronic, and any other
                                        // ReturnHydronic.
                                        if (purposeItem.FlowDirection == "なし")
                                        {
                                            systemClassification = "OtherPipe";
                                        }
                                        else if (purposeItem.FlowDirection == "往き")
                                        {
                                            systemClassification = "SupplyHydronic";
                                        }
                                        else
                                        {
                                            systemClassification = "ReturnHydronic";
                                        }
                                        break;
                                    case 'B':
                                        if (purposeItem.BeBridgeCode == "B00")
                                        {
                                            systemClassification = "OtherPipe";
                                        }
                                        else if (purposeItem.BeBridgeCode == "B05" || purposeItem.BeBridgeCode == "B06")
                                        {
                                            systemClassification = "DomesticHotWater";
                                        }
                                        else
                                        {
                                            systemClassification = "DomesticColdWater";
                                        }
                                        break;
                                    case 'C':
                                        if (purposeItem.BeBridgeCode == "C05")
                                        {
                                            systemClassification = "Vent";
                                        }
                                        else
                                        {
                                            systemClassification = "Sanitary";
                                        }
                                        break;
                                    case 'D':
                                        systemClassification = "FireProtectOther";
                                        break;
                                    default:
                                        systemClassification = "OtherPipe";
                                        break;
                                }
                            }
                            else if (purposeCategory.Kind == "ダクト")
                            {
                                switch (ValleLia.Math.StringConvert.ToInt32(purposeItem.BeBridgeCode))
                                {
                                    case 1:
                                    case 3:
                                    case 6:
                                        systemClassification = "SupplyAir";
                                        break;
                                    case 2:
                                    case 7:
                                        systemClassification = "ReturnAir";
                                        break;
                                    case 4:
                                    case 8:
                                    case 17:
                                        systemClassification = "ExhaustAir";
                                        break;
                                    default:
                                        systemClassification = "OtherAir";
                                        break;
                                }
                            }
                            else
                            {
                                systemClassification = "CableTrayConduit";
                            }

                            break;
                        }
                    }

                    RevitEnum.BuiltInCategory builtInCategory = RevitEnum.BuiltInCategory.INVALID;
                    string bunruiGroupName = mepSystemType.BunruiGroupKey;
                    // A purpose whose category is not registered keeps the default category and
                    // name.
                    if (purposeCategory != null && purposeCategory.Kind == "配管")
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_PipingSystem;
                        bunruiGroupName = "配管";
                    }
                    else if (purposeCategory != null && purposeCategory.Kind == "ダクト")
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_DuctSystem;
                        bunruiGroupName = "ダクト";
                    }
                    if (purposeCategory != null)
                    {
                        bunruiGroupName = bunruiGroupName + "\\" + purposeCategory.DisplayName;
                    }

                    // A new system type takes the next 1-based ID and registers its category and
                    // its display name.
                    mepSystemType.ID = this.revitContents.MEPSystemTypes.Count + 1;
                    mepSystemType.CategoryID = (int)builtInCategory;
                    mepSystemType.BunruiGroupKey = bunruiGroupKey;
                    mepSystemType.Name = purpose.Name;
                    mepSystemType.SystemClassification = systemClassification;

                    this.systemTypesDictionary[key] = mepSystemType;

                    this.revitContents.MEPSystemTypes[mepSystemType.ID] = mepSystemType;

                    if (!string.IsNullOrEmpty(mepSystemType.BunruiGroupKey))
                    {
                        this.revitContents.BunruiGroupNames.Add(RebroLinkForRevit.Documents.BunruiGroupType.Purpose,
                            mepSystemType.BunruiGroupKey, bunruiGroupName);
                    }

                    this.AddCategory(mepSystemType.CategoryID);
                }
            }

            return mepSystemType;
        }

        /// <summary>
        /// Finds or creates the system for the entity's purpose and container. Both must exist and
        /// the purpose must get a system type, so purposes other than pipe or duct yield null. The
        /// name shows the purpose name and the container ID, e.g. "Supply [12]".
        /// </summary>
        private RebroLinkForRevit.Documents.RevitMEPSystem AddElement_MEPRouteInstance_AddSystem(
            ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            RebroLinkForRevit.Documents.RevitMEPSystem mepSystem = null;

            ValleLia.Entities.Facility.Purpose purpose = fEntity.GetPurpose();
            ValleLia.Entities.Facility.Container container = fEntity.GetContainer();
            if(purpose != null && container != null)
            {
                RebroLinkForRevit.Documents.RevitMEPSystemType revitMepSystemType =
                    this.AddElement_MEPRouteInstance_AddSystemType(fEntity);
                if (revitMepSystemType == null)
                    return null;

                mepSystem = null;

                // The key includes the container ID, so two containers with the same purpose get
                // separate systems.
                string key = purpose.ExternalID + @"\" + purpose.ID + @"\" + container.ID;
                if (!this.systemsDictionary.TryGetValue(key, out mepSystem))
                {
                    if (purpose.IsPipe())
                    {
                        mepSystem = new RebroLinkForRevit.Documents.RevitPipingSystem();
                    }
                    else if (purpose.IsDuct())
                    {
                        mepSystem = new RebroLinkForRevit.Documents.RevitMechanicalSystem();
                    }

                    if (mepSystem != null)
                    {
                        mepSystem.ID = this.revitContents.MEPSystems.Count + 1;
                        mepSystem.SystemTypeID = revitMepSystemType.ID;
                        string name = purpose.Name + " [" + container.ID + "]";
                        mepSystem.Name = name;

                        this.systemsDictionary[key] = mepSystem;

                        this.revitContents.MEPSystems[mepSystem.ID] = mepSystem;
                    }
                }
            }
            else
            {
                return null;
            }

            return mepSystem;
        }

        /// <summary>
        /// Finds or creates the route type from the entity's parts subset. Folder and size category
        /// come from the subset's first pipe, filled by GetDefaultFolderAndSizeCategory when either
        /// is empty. The folder key drops the folder's first character, e.g. "\X\Y" becomes "X\Y",
        /// and the type is keyed by that plus the subset name.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitMEPRouteType AddElement_MEPRouteInstance_AddType(
            ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            string defaultFolder = null;
            string sizeCategoryName = null;
            PartsSubSet fitting = fEntity.GetPartsSubSet();
            if (fitting == null)
            {
                return null;
            }

            defaultFolder = fitting.Pipes[0].PipeDefaultFolder;
            sizeCategoryName = fitting.Pipes[0].PipeSizeCategory;

            if (string.IsNullOrEmpty(defaultFolder) || string.IsNullOrEmpty(sizeCategoryName))
            {
                fitting.Pipes[0].GetDefaultFolderAndSizeCategory(ref defaultFolder, ref sizeCategoryName);
            }

            string folderKey = defaultFolder.Substring(1);
            string bunruiGroupKey = folderKey + "\\" + fitting.Name;

            RebroLinkForRevit.Documents.RevitMEPRouteType mepRouteType = null;
            if (!this.routeTypesDictionary.TryGetValue(bunruiGroupKey, out mepRouteType))
            {
                RevitEnum.BuiltInCategory builtInCategory = RevitEnum.BuiltInCategory.OST_PipeCurves;

                // The size category picks the route type class and category; flexible duct subsets
                // use the flex duct category.
                if (ValleLia.Entities.FacilityItems.Size.IsPipeCategory(sizeCategoryName))
                {
                    mepRouteType = new RebroLinkForRevit.Documents.RevitPipeRouteType();
                    builtInCategory = RevitEnum.BuiltInCategory.OST_PipeCurves;
                }
                else if (ValleLia.Entities.FacilityItems.Size.IsDuctCategory(sizeCategoryName))
                {
                    mepRouteType = new RebroLinkForRevit.Documents.RevitDuctRouteType();
                    builtInCategory = fitting.IsShapeFlexible() == false ? RevitEnum.BuiltInCategory.OST_DuctCurves : RevitEnum.BuiltInCategory.OST_FlexDuctCurves;
                }
                else if (ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeCategoryName))
                {
                    mepRouteType = new RebroLinkForRevit.Documents.RevitElectricRouteType();
                    if (ValleLia.Entities.FacilityItems.Size.IsElRackCategory(sizeCategoryName) ||
                        ValleLia.Entities.FacilityItems.Size.IsElDuctCategory(sizeCategoryName))
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_CableTray;
                    }
                    else if (ValleLia.Entities.FacilityItems.Size.IsElPipeCategory(sizeCategoryName))
                    {
                        builtInCategory = RevitEnum.BuiltInCategory.OST_Conduit;
                    }
                }

                if (mepRouteType != null)
                {
                    mepRouteType.ID = this.revitContents.MEPRouteTypes.Count + 1;
                    mepRouteType.CategoryID = (int)builtInCategory;

                    mepRouteType.BunruiGroupKey = folderKey;
                    mepRouteType.Name = fitting.Name;

                    this.routeTypesDictionary[bunruiGroupKey] = mepRouteType;

                    this.revitContents.MEPRouteTypes[mepRouteType.ID] = mepRouteType;

                    // For the display name, when the key has at least two backslash-separated
                    // parts, the first two are translated through the PartsSubSetOrder.GroupName
                    // value list and any further parts are dropped.
                    if (!string.IsNullOrEmpty(mepRouteType.BunruiGroupKey))
                    {
                        string bunruiGroupName = mepRouteType.BunruiGroupKey;
                        string[] items = bunruiGroupName.Split('\\');
                        if (2 <= items.Length)
                        {
                            ValleLia.Tools.ValueList valueList = Application.ValueLists["PartsSubSetOrder.GroupName"];
                            items[0] = valueList.get_NameOfValue(items[0]);
                            items[1] = valueList.get_NameOfValue(items[1]);

                            bunruiGroupName = items[0] + "\\" + items[1];
                        }

                        string bunruiGroupKey2 = mepRouteType.BunruiGroupKey;

                        this.revitContents.BunruiGroupNames.Add(RebroLinkForRevit.Documents.BunruiGroupType.PartsSubSetOrder,
                            bunruiGroupKey2, bunruiGroupName);
                    }
                }
            }

            return mepRouteType;
        }

        /// <summary>
        /// Builds a pipe, duct, flex duct, cable tray or conduit instance linked to its route type
        /// and, for pipes and ducts, to their system. It returns null for Laceway, Busduct and
        /// cable pipe routes, entities without a route type, pipes or ducts without a system, and
        /// entities of no listed kind. AddElement then falls back to the parts builders.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitElement AddElement_MEPRouteInstance(
            ValleLia.Entities.Facility.FacilityEntity fEntity)
        {
            if (fEntity.IsElLaceway() || fEntity.IsElBusduct() || fEntity.IsElCablePipe())
            {
                return null;
            }

            RebroLinkForRevit.Documents.RevitMEPRouteType revitMepRouteType =
                this.AddElement_MEPRouteInstance_AddType(fEntity);
            if (revitMepRouteType == null)
                return null;

            RebroLinkForRevit.Elements.RevitMEPRouteInstance revitMepRouteInstance = null;

            bool hasPurpose = true;

            // The instance class follows the entity's service; electric routes skip the purpose
            // system.
            if (fEntity.IsPipe())
            {
                revitMepRouteInstance = new RebroLinkForRevit.Elements.RevitMEPPipe();
            }
            else if (fEntity.IsDuct())
            {
                if (fEntity.IsFlexibleDuct())
                {
                    revitMepRouteInstance = new RebroLinkForRevit.Elements.RevitMEPFlexDuct();
                }
                else
                {
                    revitMepRouteInstance = new RebroLinkForRevit.Elements.RevitMEPDuct();
                }
            }
            else if (fEntity.IsElRack() || fEntity.IsElDuct())
            {
                revitMepRouteInstance = new RebroLinkForRevit.Elements.RevitMEPCableTray();

                hasPurpose = false;
            }
            else if (fEntity.IsElPipe())
            {
                revitMepRouteInstance = new RebroLinkForRevit.Elements.RevitMEPConduit();

                hasPurpose = false;
            }

            RebroLinkForRevit.Documents.RevitMEPSystem revitMepSystem = null;
            if (hasPurpose)
            {
                revitMepSystem = this.AddElement_MEPRouteInstance_AddSystem(fEntity);
                if (revitMepSystem == null)
                    return null;
            }

            if (revitMepRouteInstance != null)
            {
                revitMepRouteInstance.CategoryID = revitMepRouteType.CategoryID;

                int id = 0;

                if (revitMepSystem != null)
                {
                    id = revitMepSystem.ID;
                }
                // Cable trays and conduits carry system ID 0.
                revitMepRouteInstance.MEPSystemID = id;

                revitMepRouteInstance.MEPTypeID = revitMepRouteType.ID;
            }

            return revitMepRouteInstance;
        }
    }

}
