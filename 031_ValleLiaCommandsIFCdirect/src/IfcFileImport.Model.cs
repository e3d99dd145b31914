/*
 * Reads an opened model through Module1 and the hModel handle and fills importSettings and
 * FromFilderInfo with what the rest of the import needs. That covers which instances become
 * elements, their parents, openings and fills, types, property sets, layers, storeys, sheet names,
 * colours and system trees. It also gives the length and angle factors and the site placement.
 * Each reader walks the instances of one or more classes through Extent, follows their references
 * and keys its results by P21ID. Some readers depend on earlier ones: GetLayers needs the
 * refP21IDs from GetEntities and importSettings.FloorNames, and GetEntityTreeNodes needs
 * SetEntityPropertySet to have run. Every reader ends with GC.KeepAlive(this), keeping the object
 * reachable until its reading is finished.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// What the reading of an opened model finds: its elements, their relations (parents,
    /// openings, types, property sets, storeys, layers, colours), its units and site placement.
    /// </summary>
    public partial class IfcFileImport
    {
        /// <summary>The sheets of a run from FILDER (SetFilderSheetName).</summary>
        public FromFilderInfo FromFilderInfo = new FromFilderInfo();

        /// <summary>
        /// Wraps every instance of the class as an IfcEntity with an empty name. Only GetEntities
        /// gives entities a table name.
        /// </summary>
        private IfcEntities Extent(string className)
        {
            IfcEntities result = new IfcEntities();
            foreach (long handle in Module1.GetEntityExtent(hModel, className))
            {
                result.Add(new IfcEntity(hModel, handle, "", importSettings));
            }
            return result;
        }

        /// <summary>
        /// The elements the entity table knows ("IfcWall", or "IfcWall(.TYPE.)" for one predefined
        /// type), each named by its table entry, in file order; refP21IDs gets each element's
        /// representation items, which the layers are assigned to.
        /// </summary>
        private void GetEntities(IfcEntities ifcEntities, DictionarIDs refP21IDs)
        {
            // the engine takes the table's spelling of the classes a file writes in capitals
            List<string> classNames = new List<string>();
            // Only the part before "(" is passed on, so "IfcWall(.X.)" and "IfcWall" register the
            // same class name.
            foreach (string key in importSettings.EntityIDs.Keys)
            {
                classNames.Add(key.Split('(')[0]);
            }
            Module1.SetClassNames(hModel, classNames);
            foreach (long handle in Module1.GetInstances(hModel))
            {
                string entityClass = Module1.GetInstanceClass(handle);
                // A probe is built only to read PredefinedType before the table name is known.
                IfcEntity probe = new IfcEntity(hModel, handle, "", importSettings);
                string name;
                // The predefined-type key wins over the plain class key. A wall whose
                // PredefinedType reads .X. is looked up first as "IfcWall(.X.)", then as
                // "IfcWall". An instance whose class matches neither key is not read as an
                // element.
                if (!importSettings.EntityIDs.TryGetValue(entityClass + "(" + probe.GetString("PredefinedType") + ")", out name)
                    && !importSettings.EntityIDs.TryGetValue(entityClass, out name))
                {
                    continue;
                }
                IfcEntity ifcEntity = new IfcEntity(hModel, handle, name, importSettings);
                ifcEntities.Add(ifcEntity);
                IfcEntity shape = ifcEntity.GetEntity("Representation");
                if (shape != null)
                {
                    foreach (IfcEntity representation in shape.GetEntities("Representations"))
                    {
                        // Each representation and each of its items is recorded under the element,
                        // because GetLayers matches layer assignments against either.
                        refP21IDs.Add(ifcEntity.P21ID, representation.P21ID);
                        foreach (IfcEntity item in representation.GetEntities("Items"))
                        {
                            refP21IDs.Add(ifcEntity.P21ID, item.P21ID);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>The property set version the file was written with (its "pset_version" property); 0 when it names none.</summary>
        private void GetPsetVersion()
        {
            // The version is reset first, so a file without the property reports 0 rather than an
            // earlier file's version.
            importSettings.PsetVersion = 0.0;
            foreach (IfcEntity property in Extent("IfcPropertySingleValue"))
            {
                // The first property named pset_version wins, and its nominal value text is parsed
                // as a double.
                if (property.GetString("Name") == "pset_version")
                {
                    importSettings.PsetVersion = ValleLia.Math.StringConvert.ToDouble(property.GetString("NominalValue"));
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>Logs the application that wrote the file.</summary>
        private void GetApplication()
        {
            foreach (IfcEntity application in Extent("IfcApplication"))
            {
                // Writes one comma-separated log line per application instance, starting with
                // three empty fields.
                importSettings.WriteLog(",,,Application," + application.GetString("ApplicationFullName") + "," + application.GetString("Version"));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Records the parent of each element that an aggregation or nesting names (with the
        /// relation's class), and sets ParentEntity on the elements read.
        /// </summary>
        private void GetParentEntities(Dictionary<string, IfcEntity> dicEntities)
        {
            // A fresh dictionary is made on each call, so parents from an earlier file do not
            // remain.
            importSettings.ParentEntities = new ParentEntityDictionarIDs();
            foreach (string relationClass in new string[] { "IfcRelAggregates", "IfcRelNests" })
            {
                foreach (IfcEntity relation in Extent(relationClass))
                {
                    IfcEntity parent = relation.GetEntity("RelatingObject");
                    if (parent == null)
                    {
                        continue;
                    }
                    IfcEntity parentEntity;
                    // parentEntity stays null when the parent is not one of the elements read. The
                    // relation is then still recorded, but no child gets a ParentEntity.
                    dicEntities.TryGetValue(parent.P21ID, out parentEntity);
                    foreach (IfcEntity child in relation.GetEntities("RelatedObjects"))
                    {
                        importSettings.ParentEntities.Add(relationClass, parent.P21ID, child.P21ID);
                        IfcEntity childEntity;
                        // A child gets ParentEntity only when both it and its parent are elements
                        // read. A child in several relations keeps the last parent set.
                        if (parentEntity != null && dicEntities.TryGetValue(child.P21ID, out childEntity))
                        {
                            childEntity.ParentEntity = parentEntity;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The openings of each host element (IfcRelVoidsElement) and the fixture that fills each
        /// opening (IfcRelFillsElement).
        /// </summary>
        private void SetOpening(Dictionary<string, IfcEntity> dicEntities, IfcRelVoids ifcRelVoids)
        {
            // Fills are gathered first, keyed by the opening's P21ID, so the void pass can attach
            // each opening's fixture. A second fill of the same opening replaces the first.
            Dictionary<string, IfcEntity> fills = new Dictionary<string, IfcEntity>();
            Dictionary<string, IfcEntity> fillRelations = new Dictionary<string, IfcEntity>();
            foreach (IfcEntity relation in Extent("IfcRelFillsElement"))
            {
                IfcEntity opening = relation.GetEntity("RelatingOpeningElement");
                IfcEntity fixture = relation.GetEntity("RelatedBuildingElement");
                if (opening != null && fixture != null)
                {
                    IfcEntity fixtureEntity;
                    // The element read in GetEntities, which carries its table name, is preferred
                    // over the raw instance from the relation.
                    fills[opening.P21ID] = dicEntities.TryGetValue(fixture.P21ID, out fixtureEntity) ? fixtureEntity : fixture;
                    fillRelations[opening.P21ID] = relation;
                }
            }
            foreach (IfcEntity relation in Extent("IfcRelVoidsElement"))
            {
                IfcEntity host = relation.GetEntity("RelatingBuildingElement");
                IfcEntity opening = relation.GetEntity("RelatedOpeningElement");
                if (host == null || opening == null)
                {
                    continue;
                }
                IfcEntity hostEntity;
                // A host that is not among the elements read is still kept, as the raw instance.
                if (!dicEntities.TryGetValue(host.P21ID, out hostEntity))
                {
                    hostEntity = host;
                }
                IfcRelVoidsItems items = null;
                // There is one IfcRelVoidsItems per host. It is created at the host's first void
                // and reused for the host's later openings.
                if (!ifcRelVoids.TryGetValueOfFrame(hostEntity.P21ID, ref items))
                {
                    items = new IfcRelVoidsItems();
                    items.ifcArchitectureEntity = hostEntity;
                    ifcRelVoids.AddItemOfFrame(hostEntity.P21ID, items);
                }
                IfcRelVoidsItem item = new IfcRelVoidsItem();
                item.ifcRelVoidsItems = items;
                item.ifcRelVoidsElement = relation;
                IfcEntity openingEntity;
                item.ifcOpeningEntity = dicEntities.TryGetValue(opening.P21ID, out openingEntity) ? openingEntity : opening;
                IfcEntity fixture;
                if (fills.TryGetValue(opening.P21ID, out fixture))
                {
                    item.ifcFixtureEntity = fixture;
                    item.ifcRelFillsElement = fillRelations[opening.P21ID];
                    // An opening with a fixture is indexed under the fixture too, so the host and
                    // opening can be found from either the fixture or the opening.
                    ifcRelVoids.AddItemOfOpening(fixture.P21ID, item);
                }
                items.Add(item);
                ifcRelVoids.AddItemOfOpening(opening.P21ID, item);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The factors from the file's length unit to millimetres and from its plane angle unit to
        /// radians (the project's units; SI units with their prefix, conversion based units by
        /// their factor).
        /// </summary>
        private void GetUnitConvert()
        {
            // Both factors default to 1.0, which stays when there is no project or it has no unit
            // assignment.
            importSettings.UnitConvertLength = 1.0;
            importSettings.UnitConvertAngle = 1.0;
            foreach (IfcEntity project in Extent("IfcProject"))
            {
                IfcEntity assignment = project.GetEntity("UnitsInContext");
                if (assignment == null)
                {
                    continue;
                }
                foreach (IfcEntity unit in assignment.GetEntities("Units"))
                {
                    string unitType = unit.GetString("UnitType");
                    double factor = GetUnitFactor(unit);
                    if (unitType == ".LENGTHUNIT.")
                    {
                        // GetUnitFactor gives the size in metres, so ×1000 converts to
                        // millimetres: a factor of 1 (plain metres) gives 1000. When several
                        // projects or length units occur, the last one read wins.
                        importSettings.UnitConvertLength = factor * 1000.0;
                    }
                    else if (unitType == ".PLANEANGLEUNIT.")
                    {
                        // The angle factor is the unit's size in radians, so a plain radian unit
                        // gives 1.
                        importSettings.UnitConvertAngle = factor;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>A unit's size in SI base units (metres, radians).</summary>
        private double GetUnitFactor(IfcEntity unit)
        {
            // An SI unit with no prefix is the base unit, factor 1. A prefixed one takes its
            // factor from GetUnitConvertPrefix.
            if (unit.EntityClass == "IfcSIUnit")
            {
                string prefix = unit.GetString("Prefix");
                return string.IsNullOrEmpty(prefix) ? 1.0 : GetUnitConvertPrefix(prefix);
            }
            if (unit.EntityClass == "IfcConversionBasedUnit")
            {
                IfcEntity measure = unit.GetEntity("ConversionFactor");
                if (measure != null)
                {
                    IfcEntity baseUnit = measure.GetEntity("UnitComponent");
                    // A conversion-based unit multiplies its value by the size of its base unit,
                    // recursing through chains of such units. For example, a value of 2 over plain
                    // metres gives 2.
                    return measure.GetDouble("ValueComponent") * (baseUnit != null ? GetUnitFactor(baseUnit) : 1.0);
                }
            }
            // Any other unit class, or a conversion without a factor, counts as 1.
            return 1.0;
        }

        /// <summary>
        /// The site's placement: where the file's origin lies and how it is turned. The move in XY
        /// and the turn about Z are taken only where the settings say so.
        /// </summary>
        private void GetSitePlacement()
        {
            // Everything is reset first, so a file without a usable site placement keeps no offset
            // or turn from an earlier file.
            importSettings.IsSetSitePlacement = false;
            importSettings.SitePlacementPoint = new Point(0, 0, 0);
            importSettings.SitePlacementMatrix = Matrix.Identity;
            foreach (IfcEntity site in Extent("IfcSite"))
            {
                IfcEntity placement = site.GetEntity("ObjectPlacement");
                IfcEntity axis2 = placement != null ? placement.GetEntity("RelativePlacement") : null;
                if (axis2 == null)
                {
                    continue;
                }
                IfcEntity location = axis2.GetEntity("Location");
                Point point = location != null ? location.GetLocationPoint() : new Point(0, 0, 0);
                // Without the XY flag, only the Z of the site's location is kept.
                if (!importSettings.FlagSiteMoveXY)
                {
                    point.X = 0;
                    point.Y = 0;
                }
                importSettings.SitePlacementPoint = point;
                IfcEntity refDirection = axis2.GetEntity("RefDirection");
                if (importSettings.FlagSiteMoveZAngle && refDirection != null)
                {
                    Point xAxis = refDirection.GetDirectionPoint();
                    // The rotation is the angle of RefDirection in the XY plane. For example,
                    // (0,1,0) gives π/2, a quarter turn about Z. Without the flag or a
                    // RefDirection the matrix stays identity.
                    importSettings.SitePlacementMatrix = Matrix.RotationZ(System.Math.Atan2(xAxis.Y, xAxis.X));
                }
                importSettings.IsSetSitePlacement = true;
                // Only the first site that has a relative placement is used.
                break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// One sort item an element: its layer (the presentation layer its representation is
        /// assigned to, else "レイヤー未設定") and its storey; all selected until the settings
        /// dialog says otherwise. Elements are grouped by storey in SortFloor.
        /// </summary>
        private void GetLayers(Dictionary<string, IfcEntity> dicEntities, DictionarIDs refP21IDs)
        {
            // Maps each assigned item to its layer name. An item in several assignments keeps the
            // last one.
            Dictionary<string, string> itemLayers = new Dictionary<string, string>();
            foreach (IfcEntity assignment in Extent("IfcPresentationLayerAssignment"))
            {
                string layerName = assignment.GetString("Name");
                foreach (IfcEntity item in assignment.GetEntities("AssignedItems"))
                {
                    itemLayers[item.P21ID] = layerName;
                }
            }
            importSettings.SortEntity = new Dictionary<string, SortItem>();
            importSettings.SortFloor = new Dictionary<string, SortItems>();
            foreach (IfcEntity ifcEntity in dicEntities.Values)
            {
                SortItem sortItem = new SortItem();
                sortItem.EntityP21ID = ifcEntity.P21ID;
                // The fallback name stays unless one of the element's recorded representations or
                // items is on a layer with a non-empty name. The first such layer found wins.
                sortItem.LayerName = "レイヤー未設定";
                StringCollection items;
                if (refP21IDs.TryGetValue(ifcEntity.P21ID, out items))
                {
                    foreach (string item in items)
                    {
                        string layerName;
                        if (itemLayers.TryGetValue(item, out layerName) && !string.IsNullOrEmpty(layerName))
                        {
                            sortItem.LayerName = layerName;
                            break;
                        }
                    }
                }
                string floorName;
                importSettings.FloorNames.TryGetValue(ifcEntity.P21ID, out floorName);
                // Elements with no known storey get the empty floor name and are grouped together
                // under it.
                sortItem.FloorName = floorName ?? "";
                // Every element starts selected by floor, entity and layer.
                sortItem.SelFloor = true;
                sortItem.SelEntity = true;
                sortItem.SelLayer = true;
                importSettings.SortEntity[ifcEntity.P21ID] = sortItem;
                SortItems floorItems;
                if (!importSettings.SortFloor.TryGetValue(sortItem.FloorName, out floorItems))
                {
                    floorItems = new SortItems();
                    floorItems.Name = sortItem.FloorName;
                    importSettings.SortFloor[sortItem.FloorName] = floorItems;
                }
                floorItems.Add(sortItem);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The sheet each element was drawn on, where the file names one (a "シート名" property).
        /// </summary>
        private void SetTfasSheetName()
        {
            // Each element takes the first property set, in the dictionary's order, that holds a
            // non-empty "シート名" value. Elements without one get no entry.
            importSettings.TfasSheetName.Clear();
            foreach (KeyValuePair<string, IfcPropertySets> pair in GetPropertySetsOfElements())
            {
                foreach (IfcPropertySet pset in pair.Value.Values)
                {
                    string sheetName = pset.GetString("シート名", "");
                    if (!string.IsNullOrEmpty(sheetName))
                    {
                        importSettings.TfasSheetName[pair.Key] = sheetName;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The sheet and layer group of each element of a file from FILDER, from its property
        /// items SheetName and LayerGroupName.
        /// </summary>
        public void SetFilderSheetName()
        {
            // As in SetTfasSheetName, the first set with a non-empty SheetName wins. Its
            // LayerGroupName, empty when missing, is taken from that same set.
            FromFilderInfo.IfcSheetInfoDic.Clear();
            foreach (KeyValuePair<string, IfcPropertySets> pair in GetPropertySetsOfElements())
            {
                foreach (IfcPropertySet pset in pair.Value.Values)
                {
                    string sheetName = pset.GetString("SheetName", "");
                    if (string.IsNullOrEmpty(sheetName))
                    {
                        continue;
                    }
                    FromFilderPsetSheetInfo info = new FromFilderPsetSheetInfo();
                    info.SheetName = sheetName;
                    info.LayerGroupName = pset.GetString("LayerGroupName", "");
                    FromFilderInfo.IfcSheetInfoDic[pair.Key] = info;
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        private Dictionary<string, IfcPropertySets> GetPropertySetsOfElements()
        {
            Dictionary<string, IfcPropertySets> result = new Dictionary<string, IfcPropertySets>();
            foreach (IfcEntity relation in Extent("IfcRelDefinesByProperties"))
            {
                IfcEntity definition = relation.GetEntity("RelatingPropertyDefinition");
                // Only IfcPropertySet definitions are read. Other property definitions are
                // skipped.
                if (definition == null || definition.EntityClass != "IfcPropertySet")
                {
                    continue;
                }
                // Each set is built once per relation, and that one instance is shared by all the
                // relation's objects.
                IfcPropertySet propertySet = CreatePropertySet(definition);
                foreach (IfcEntity related in relation.GetEntities("RelatedObjects"))
                {
                    IfcPropertySets sets;
                    if (!result.TryGetValue(related.P21ID, out sets))
                    {
                        sets = new IfcPropertySets();
                        result[related.P21ID] = sets;
                    }
                    // A second set with the same name on the same object replaces the first.
                    sets[propertySet.PsetName] = propertySet;
                }
            }
            return result;
        }

        /// <summary>The property sets of every element and type, by the #number of the element.</summary>
        public void SetEntityPropertySet()
        {
            // Element sets come first. A type with its own sets then puts them under the type's
            // P21ID, replacing any entry there.
            importSettings.EntityProperties = GetPropertySetsOfElements();
            foreach (IfcEntity type in Extent("IfcTypeObject"))
            {
                IfcPropertySets sets = new IfcPropertySets();
                foreach (IfcEntity definition in type.GetEntities("HasPropertySets"))
                {
                    if (definition.EntityClass == "IfcPropertySet")
                    {
                        IfcPropertySet propertySet = CreatePropertySet(definition);
                        sets[propertySet.PsetName] = propertySet;
                    }
                }
                // A type without property sets adds nothing.
                if (sets.Count > 0)
                {
                    importSettings.EntityProperties[type.P21ID] = sets;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>The type of each element (IfcRelDefinesByType): its class and the type instance.</summary>
        public void SetTypeClass()
        {
            // Both maps are cleared, so each run holds only this file's types.
            importSettings.TypeClass.Clear();
            importSettings.TypeClassEntity.Clear();
            foreach (IfcEntity relation in Extent("IfcRelDefinesByType"))
            {
                IfcEntity type = relation.GetEntity("RelatingType");
                if (type == null)
                {
                    continue;
                }
                foreach (IfcEntity related in relation.GetEntities("RelatedObjects"))
                {
                    // An element named in several type relations keeps the last type read.
                    importSettings.TypeClass[related.P21ID] = type.EntityClass;
                    importSettings.TypeClassEntity[related.P21ID] = type;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>The colour of each representation item that a styled item paints, by the item's #number.</summary>
        public Dictionary<string, uint> GetShapeItemColors()
        {
            Dictionary<string, uint> colors = new Dictionary<string, uint>();
            foreach (IfcEntity styledItem in Extent("IfcStyledItem"))
            {
                IfcEntity item = styledItem.GetEntity("Item");
                if (item != null)
                {
                    // An item painted by several styled items keeps the colour of the last one
                    // read.
                    colors[item.P21ID] = GetStyledItemColor(styledItem);
                }
            }
            GC.KeepAlive(this);
            return colors;
        }

        /// <summary>
        /// The system trees the file's elements belong to, from their "System" property sets: each
        /// list value is a node path ("\" between the levels, as the export writes it); the
        /// elements made from each IFC element (idsList, by #number) go under their leaf.
        /// </summary>
        public EntityTreeNodes GetEntityTreeNodes(Dictionary<string, List<uint>> idsList)
        {
            EntityTreeNodes nodes = new EntityTreeNodes();
            foreach (KeyValuePair<string, List<uint>> pair in idsList)
            {
                IfcPropertySets sets;
                // Elements without property sets add nothing to the trees.
                if (!importSettings.EntityProperties.TryGetValue(pair.Key, out sets))
                {
                    continue;
                }
                foreach (IfcPropertySet pset in sets.Values)
                {
                    // Only sets whose name ends in "System" feed the trees.
                    if (!pset.PsetName.EndsWith("System"))
                    {
                        continue;
                    }
                    foreach (ValleLia.Entities.IfcPropertySetValue value in pset.Values)
                    {
                        EntityTreeNode root;
                        // There is one root per property item name, shared by all the elements
                        // whose sets hold that item.
                        if (!nodes.TryGetValue(value.ItemName, out root))
                        {
                            root = new EntityTreeNode(value.ItemName, value.ItemName);
                            nodes[value.ItemName] = root;
                        }
                        foreach (string path in value)
                        {
                            EntityTreeNode node = root;
                            string name = "";
                            // Node names are the path so far joined by "|", so equal levels under
                            // different parents stay distinct. For example, "A\B" makes node A
                            // (name "A") and then node B (name "A|B").
                            foreach (string level in path.Split('\\'))
                            {
                                name = name.Length == 0 ? level : name + "|" + level;
                                EntityTreeNode child = node.Nodes.Find(n => n.Name == name);
                                if (child == null)
                                {
                                    child = new EntityTreeNode(level, name);
                                    node.Nodes.Add(child);
                                }
                                node = child;
                            }
                            if (node.Ids == null)
                            {
                                node.Ids = new Dictionary<uint, List<uint>>();
                            }
                            List<uint> ids;
                            // The element's ids are appended to the leaf's list under key 0, so
                            // several elements or paths ending on the same leaf accumulate there.
                            if (!node.Ids.TryGetValue(0, out ids))
                            {
                                ids = new List<uint>();
                                node.Ids[0] = ids;
                            }
                            ids.AddRange(pair.Value);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return nodes;
        }
    }
}
