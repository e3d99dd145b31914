/*
 * Changes one named parameter to one value across a set of drawing entities picked by ID, ID list,
 * entity type, type category or the entity tree's grid selection. OnInitialize reads the argument
 * array into the shared fields (targets, update flags, parameter name, value, and optionally a
 * per-parameter grouping of the targets), and the rest of the class reads or reshapes those
 * fields. The private helpers either widen the target set before a change (module siblings with
 * equal values, single-line members, bend-route nodes, wedge branch routes), reorder it, or carry
 * follow-up work after it (double/single switching, vertical end heights, zone setting names,
 * data-link sheet numbers, air volume, beam penetration areas). Several helpers take a parameter
 * named entities or parameter that hides the field of the same name, so inside them those names
 * mean the argument. The eyedropper handlers for LayerID take the picked entity's layer as the new
 * value, apply it and end the command.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Message = ValleLia.Application.Message;
using StaticSettings = ValleLia.Application.StaticSettings;
using ModalDialog = ValleLia.Application.ModalDialog;
using ValleLia.Commands;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
using Layer = ValleLia.Drawing.Layer;
using Layout = ValleLia.Entities.Drawing.Layout;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Common
{
    public partial class ParameterChange : Command
    {
        /// <summary>
        /// The selection handed to OnInitialize, kept so that OnEnd and ChangeDoubleSingle can
        /// clear it after the change.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Target entities built by OnInitialize; AddModlueEntities grows this set in place, and
        /// CreateEntitiesRerParameter and the zone-setting helpers read it.
        /// </summary>
        private DbEntities entities;
        /// <summary>
        /// Parameter name taken from args[4], compared against fixed names throughout the class to
        /// choose special handling.
        /// </summary>
        private string parameter;
        /// <summary>
        /// New value as text: args[5] joined with every later argument by "|"; OnSpuitedEntity
        /// replaces it with the picked layer ID.
        /// </summary>
        private string value;
        /// <summary>
        /// Set from the third flag in args[3]; when true, ChangeDoubleSingle writes through
        /// SetPointParameter instead of SetParameter.
        /// </summary>
        private bool valueIsPoint = false;
        /// <summary>
        /// Targets grouped by the parameter name each one should receive; built only when the
        /// command word has "RerParameter" in cmd[3] and the document holds per-entity property
        /// info.
        /// </summary>
        private Dictionary<string, DbEntities> entitiesRerParameter;

        public ParameterChange()
        {
        }

        /// <summary>
        /// Expects args[1] as the selector kind, args[2] as its data, args[3] as comma-separated
        /// flags, args[4] as the parameter and args[5] onward as the value; any failure returns
        /// false before the command starts. Example: {.., "ID", "42", "True,False,True", "LayerID",
        /// "3"} targets entity 42, enables auto-envelope updates, marks the value as a point and
        /// sets LayerID to "3".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // Checking the count first guarantees that args[1] through args[5] exist for every
            // branch below.
            if (args.Length < 6)
            {
                return false;
            }
            if (args[1] == "ID")
            {
                uint id = StringConvert.ToUInt32(args[2]);
                // An ID of zero is refused, and so is an ID that FindEntity cannot resolve, so
                // this branch only succeeds with exactly one real entity.
                if (id == 0)
                {
                    return false;
                }
                DbEntity entity = FindEntity(id);
                if (entity == null)
                {
                    return false;
                }
                entities = new DbEntities();
                entities.Add(entity);
            }
            else if (args[1] == "Type")
            {
                StringCollection types = new StringCollection();
                // args[2] is a comma list of type names; e.g. "Pipe,Duct" yields two names, and
                // the current selection, after ExcludeModule(true), is narrowed to those types.
                types.AddRange(args[2].Split(new char[] { ',' }));
                entities = selectEntity.GetEntities().ExcludeModule(true).NarrowedDownWithEntityTypes(types);
            }
            else if (args[1] == "Category")
            {
                // An empty category or this fixed literal means no narrowing: the whole selection,
                // after ExcludeModule(true), becomes the target set.
                if (!string.IsNullOrEmpty(args[2]) && args[2] != "現在の図面")
                {
                    string category = args[2];
                    entities = selectEntity.GetEntities().ExcludeModule(true).NarrowedDownWithEntityTypeCategory(category);
                }
                else
                {
                    entities = selectEntity.GetEntities().ExcludeModule(true);
                }
            }
            else if (args[1] == "IDs")
            {
                uint[] ids = StringConvert.ToUInt32Array(args[2]);
                // An unparsable or empty ID list refuses the command; IDs that resolve to nothing
                // are skipped silently, so the set can end up empty while initialisation still
                // succeeds.
                if (ids != null && ids.Length > 0)
                {
                    entities = new DbEntities();
                    for (int i = 0; i < ids.Length; i++)
                    {
                        uint id = ids[i];
                        DbEntity entity = FindEntity(id);
                        if (entity != null)
                        {
                            entities.Add(entity);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (args[1] == "EntityTreeSelectEntityIDs")
            {
                List<uint> ids = EntityTreePanel.GetSelectedEntitiesOnDataGridView();
                // Only a null list refuses; an empty list from the tree grid gives an empty target
                // set.
                if (ids == null)
                {
                    return false;
                }
                entities = new DbEntities();
                foreach (uint id in ids)
                {
                    DbEntity entity = FindEntity(id);
                    if (entity != null)
                    {
                        entities.Add(entity);
                    }
                }
                // Only the entity-tree path sets this, so the other selector kinds leave
                // NonEntityTreeFixColorClear at its default.
                NonEntityTreeFixColorClear = true;
            }
            else
            {
                return false;
            }
            // Each flag counts only when it is exactly "True", and missing positions keep their
            // defaults. Example: "True" alone turns on only the auto-envelope updates;
            // "False,True" turns on only the wiring hidden-line updates.
            string[] modifyFlg = args[3].Split(new char[] { ',' });
            if (modifyFlg.Length > 0 && modifyFlg[0] == "True")
            {
                EnabledUpdateAutoEnvelope = true;
                EnabledUpdateAutoEnvelopeInEdit = true;
            }
            if (modifyFlg.Length > 1 && modifyFlg[1] == "True")
            {
                EnabledUpdateAutoWiringHiddenLine = true;
                EnabledUpdateAutoWiringHiddenLineInEdit = true;
            }
            if (modifyFlg.Length > 2 && modifyFlg[2] == "True")
            {
                valueIsPoint = true;
            }
            parameter = args[4];
            value = args[5];
            // Arguments after the sixth are rejoined with "|" so a value split by the caller is
            // restored; e.g. args[5] = "A" and args[6] = "B" give "A|B".
            for (int i = 6; i < args.Length; i++)
            {
                string val = args[i];
                value = value + "|" + val;
            }

            // Requested for every parameter, so the targets are selected again when the command
            // ends.
            ReSelectOnEnd = true;
            // PropertyデータだけでShowPropertiesが正しく動くならば不要となる処理
            if (parameter == "SleeveType")
            {
                ResetProperty = true;
            }
            if (parameter == "PartsSubSetElBusduct")
            {
                ResetProperty = true;
            }
            // --- ここまで
            if ((cmd.Length >= 4 && cmd[3] == "RerParameter") &&
                Document.PropertyInfoPerEntityKey != null)
            {
                // Groups the targets by the parameter name recorded for each entity key, so one
                // command can set differently named parameters on different entity kinds.
                CreateEntitiesRerParameter(Document.PropertyInfoPerEntityKey);
            }
            return true;
        }

        /// <summary>
        /// For PaperModel and ViewportName the stored selection is cleared at the end; every other
        /// parameter leaves it as it is.
        /// </summary>
        public override void OnEnd()
        {
            if (parameter == "PaperModel" || parameter == "ViewportName")
            {
                selectEntity.Clear();
            }
        }

        /// <summary>
        /// Eyedropper filter: only the LayerID key is handled, and the picked entity is accepted as
        /// soon as any one target accepts its layer ID; any other key or no match returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            if (key == "LayerID")
            {
                uint layerID = entity.LayerID;
                foreach (DbEntity ent in entities.Values)
                {
                    if (ent.IsAvailableLayerID(layerID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The picked layer ID becomes the value as decimal text before the change runs, so the
        /// change uses the picked layer rather than the value from the arguments.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            List<uint> ids = null;
            if (key == "LayerID")
            {
                value = entity.LayerID.ToString();
                // When the first call reports failure, ChangeParameter is called again with the
                // same ids list, and the number of IDs left in that list is reported as elements
                // that could not be processed.
                if (!ChangeParameter(ref ids))
                {
                    ChangeParameter(ref ids);
                    if (ids.Count > 0)
                    {
                        int count = ids.Count;
                        Message.Error(string.Format("{0}個の要素が処理できませんでした。", count.ToString()));
                    }
                }
                // The command ends after a LayerID pick whether or not the change succeeded; other
                // keys leave it running.
                CommandEnd();
            }
        }

        public override void OnCancelSpuitEntity(string key)
        {
            if (key == "LayerID")
            {
                // Cancelling the LayerID eyedropper ends the command without changing anything.
                CommandEnd();
            }
        }

        /// <summary>
        /// The command is enabled in every mode except the entity-tree selection mode, where
        /// EnableCommandByEntityTreeSelectEntityIDs decides.
        /// </summary>
        public static void OnCommandStatus(Databases.Database database, string[] args, CommandStatus status)
        {
            if (args[1] == "EntityTreeSelectEntityIDs")
            {
                status.Enabled = EnableCommandByEntityTreeSelectEntityIDs(database, args);
                return;
            }
            status.Enabled = true;
        }

        /// <summary>
        /// Collects layout IDs when the parameter is "Name" and viewport IDs when it is
        /// "NameForProperty", each mapped to the new value; since the parameter can match only one
        /// of these, at most one dictionary gets entries. The three checks then run in order
        /// (shared-name notice, layouts, viewports) and the first false stops the rest.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ChangeViewportNameParameter()
        {
            Dictionary<uint, string> layoutNames = new Dictionary<uint, string>();
            Dictionary<uint, string> viewportNames = new Dictionary<uint, string>();
            foreach (DbEntity ent in entities.Values)
            {
                Layout layout = ent as Layout;
                // ContainsKey keeps the first entry for an ID, so an entity listed twice in the
                // targets is still added only once.
                if (layout != null && parameter == "Name" && !layoutNames.ContainsKey(layout.ID))
                {
                    string str = value;
                    layoutNames.Add(layout.ID, str);
                }
                Viewport viewport = ent as Viewport;
                if (viewport != null && parameter == "NameForProperty" && !viewportNames.ContainsKey(viewport.ID))
                {
                    string str = value;
                    viewportNames.Add(viewport.ID, str);
                }
            }
            if (!NotifyUsedShardViewportName(layoutNames, viewportNames))
            {
                return false;
            }
            if (!AdjustmentViewportName(layoutNames))
            {
                return false;
            }
            if (!AdjustmentViewportName(viewportNames))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each target goes under the ParameterName recorded for its EntityKey, or under the
        /// command's own parameter when its key is absent. Example: parameter "Width" with entity
        /// A's key mapped to "PipeWidth" and B unmapped gives {"PipeWidth": [A], "Width": [B]}.
        /// </summary>
        private void CreateEntitiesRerParameter(Dictionary<EntityKey, PropertyInfo> samePropertyInfos)
        {
            entitiesRerParameter = new Dictionary<string, DbEntities>();
            foreach (DbEntity ent in entities)
            {
                var par = parameter;
                if (samePropertyInfos.ContainsKey(ent.EntityKey))
                {
                    par = samePropertyInfos[ent.EntityKey].ParameterName;
                }
                if (!entitiesRerParameter.ContainsKey(par))
                {
                    entitiesRerParameter[par] = new DbEntities();
                }
                entitiesRerParameter[par].Add(ent);
            }
        }

        /// <summary>
        /// For each target that is a module base listed in the module dictionary, every other
        /// module in its group whose current value of the parameter equals the base's value is
        /// added to the targets. Example: base value "50" and members at "50" and "65" add only the
        /// "50" member.
        /// </summary>
        private void AddModlueEntities()
        {
            string baseValue = null;
            string moduleValue = null;
            DbEntitiesDictionary moduleDictionary = Database.GetModuleDictionary();
            DbEntities moduleEntities = new DbEntities();
            foreach (DbEntity ent in entities.Values)
            {
                // Only entities that are both a module and a module base, and whose ID keys a
                // group in the module dictionary, are expanded.
                if (!ent.IsModule || !ent.IsModuleBase || !moduleDictionary.Contains(ent.ID))
                {
                    continue;
                }
                baseValue = null;
                // A base that cannot report the parameter has nothing to compare against, so its
                // group is skipped.
                if (!ent.GetParameter(parameter, ref baseValue))
                {
                    continue;
                }
                foreach (DbEntity module in moduleDictionary[ent.ID])
                {
                    // The base appears in its own group, so it is skipped here to avoid adding it
                    // again.
                    if (module.ID == ent.ID)
                    {
                        continue;
                    }
                    moduleValue = null;
                    if (!module.GetParameter(parameter, ref moduleValue))
                    {
                        continue;
                    }
                    // The comparison is on the text values, so two values that only differ in
                    // formatting do not match.
                    if (baseValue == moduleValue)
                    {
                        moduleEntities.Add(module);
                    }
                }
            }
            // The found modules are merged only after the loop, so the loop walks the original
            // target set.
            entities.Add(moduleEntities);
        }

        /// <summary>
        /// Returns null when no selection is given; otherwise walks the selected items that are in
        /// the targets and adds each item, plus, for an item whose exact type is SingleLine, the
        /// entities its single-line IDs name in the item's own viewport.
        /// </summary>
        private DbEntities GetEntitiesWithSingleLine(SelectEntity selectEntity)
        {
            if (selectEntity == null)
            {
                return null;
            }
            DbEntities result = new DbEntities();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                if (!entities.Contains(item.Entity.ID))
                {
                    continue;
                }
                // The exact-type test means subclasses of SingleLine are added as ordinary items
                // without expansion.
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> singleLineIDs = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
                    // A single line that yields no ID list is skipped entirely, so the line itself
                    // is not added either.
                    if (singleLineIDs == null)
                    {
                        continue;
                    }
                    foreach (uint id in singleLineIDs)
                    {
                        if (!result.Contains(id))
                        {
                            DbEntity ent = FindEntity(id);
                            if (ent != null)
                            {
                                result.Add(ent);
                            }
                        }
                    }
                }
                // Single-line items are added after their members, so the result keeps the line as
                // well as the entities it stands for.
                result.Add(item.Entity);
            }
            return result;
        }

        /// <summary>
        /// Builds a new per-container dictionary in which each exact SingleLine is replaced by the
        /// entities its IDs name in the current viewport; the line itself is dropped, and it
        /// vanishes with nothing in its place when it yields no IDs. Other entities are copied
        /// unchanged, and the input dictionary is not modified.
        /// </summary>
        private Dictionary<uint, DbEntities> ReplaceSingleEntity(Dictionary<uint, DbEntities> dic)
        {
            Dictionary<uint, DbEntities> result = new Dictionary<uint, DbEntities>();
            foreach (uint containerID in dic.Keys)
            {
                DbEntities replaced = new DbEntities();
                foreach (DbEntity ent in dic[containerID].Values)
                {
                    if (ent.GetType() == typeof(SingleLine))
                    {
                        List<uint> singleLineIDs = ((SingleLine)ent).GetSingleLineIDs(CurrentViewportID);
                        if (singleLineIDs != null)
                        {
                            foreach (uint id in singleLineIDs)
                            {
                                // The Contains check keeps an entity named by two single lines in
                                // the same container from being added twice.
                                if (!replaced.Contains(id))
                                {
                                    DbEntity found = FindEntity(id);
                                    if (found != null)
                                    {
                                        replaced.Add(found);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        replaced.Add(ent);
                    }
                }
                result[containerID] = replaced;
            }
            return result;
        }

        /// <summary>
        /// Per container, asks the container for the bend-route nodes the parameter change reaches
        /// from each target, and adds the entities of those nodes, and in some cases their
        /// single-line members, to the passed set.
        /// </summary>
        private void AddBendRouteEntities(ref DbEntities entities)
        {
            // Targets are grouped by container so that each group can be checked against its own
            // container's node graph.
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(entities);
            foreach (uint containerID in containerEntities.Keys)
            {
                Container container = FindEntity(containerID) as Container;
                if (container == null)
                {
                    continue;
                }
                List<uint> addIDs = new List<uint>();
                foreach (DbEntity ent in containerEntities[containerID].Values)
                {
                    // An entity already queued by an earlier target in the same container needs no
                    // second lookup.
                    if (addIDs.Contains(ent.ID))
                    {
                        continue;
                    }
                    DbEntity target = ent;
                    bool isSingle = false;
                    // For a single line, the lookup starts from the first route facility among its
                    // member IDs that is not already in this container's group; if none is found,
                    // the single line itself stays the start.
                    if (ent.GetType() == typeof(SingleLine))
                    {
                        isSingle = true;
                        List<uint> singleLineIDs = ((SingleLine)ent).GetSingleLineIDs(CurrentViewportID);
                        if (singleLineIDs == null)
                        {
                            // A single line with no member list gives no start at all, so it adds
                            // nothing.
                            continue;
                        }
                        foreach (uint id in singleLineIDs)
                        {
                            if (containerEntities[containerID].Contains(id))
                            {
                                continue;
                            }
                            DbEntity found = FindEntity(id);
                            FacilityEntity facility = found as FacilityEntity;
                            if (facility != null && facility.IsRoute())
                            {
                                target = found;
                                break;
                            }
                        }
                    }
                    // No nodes means the parameter does not reach past this target, so nothing is
                    // added for it.
                    List<ContainerNode> nodes = container.GetBendRouteNodes(target, parameter);
                    if (nodes == null || nodes.Count == 0)
                    {
                        continue;
                    }
                    bool addSingle = false;
                    FacilityEntity targetFacility = target as FacilityEntity;
                    // A WorkFlag.None result for this parameter lets the single-line IDs on route
                    // nodes be added too.
                    if (targetFacility != null && targetFacility.GetContainerNodeWorkFlag(parameter) == ContainerNode.WorkFlag.None)
                    {
                        addSingle = true;
                    }
                    // Started from a single line: single-line IDs of route nodes are always added,
                    // and node IDs are added for non-route nodes, or for every node when addSingle
                    // is set.
                    if (isSingle)
                    {
                        foreach (ContainerNode node in nodes)
                        {
                            if (node.Movement.IsRoute() && node.SingleIDCount > 0)
                            {
                                for (int i = 0; i < node.SingleIDCount; i++)
                                {
                                    uint singleID = node.get_SingleID(i);
                                    if (singleID != 0 && !addIDs.Contains(singleID))
                                    {
                                        addIDs.Add(singleID);
                                    }
                                }
                            }
                            if ((!node.Movement.IsRoute() || addSingle) && node.ID != 0 && !addIDs.Contains(node.ID))
                            {
                                addIDs.Add(node.ID);
                            }
                        }
                    }
                    else
                    {
                        // With exactly one node, addSingle is cleared when a single line on that
                        // route node has an on-line route entity that is outside this group and
                        // not yet queued, so that single line is not pulled in.
                        if (nodes.Count == 1 && addSingle)
                        {
                            ContainerNode node = nodes[0];
                            if (node.SingleIDCount > 0 && node.Movement.IsRoute())
                            {
                                for (int i = 0; i < node.SingleIDCount; i++)
                                {
                                    uint singleID = node.get_SingleID(i);
                                    if (singleID == 0 || addIDs.Contains(singleID) || containerEntities[containerID].Contains(singleID))
                                    {
                                        continue;
                                    }
                                    // IDs already in the group or already queued are skipped
                                    // before the on-line entities are checked.
                                    SingleLine singleLine = (SingleLine)FindEntity(singleID);
                                    if (singleLine == null || singleLine.OnLineIDs == null)
                                    {
                                        continue;
                                    }
                                    foreach (uint onLineID in singleLine.OnLineIDs)
                                    {
                                        if (addIDs.Contains(onLineID) || containerEntities[containerID].Contains(onLineID))
                                        {
                                            continue;
                                        }
                                        FacilityEntity onLine = FindEntity(onLineID) as FacilityEntity;
                                        if (onLine != null && onLine.IsRoute())
                                        {
                                            addSingle = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // For SingleHide, a target that is not a single line adds no nodes at all.
                        if (parameter != "SingleHide")
                        {
                            foreach (ContainerNode node in nodes)
                            {
                                if (node.ID != 0 && !addIDs.Contains(node.ID))
                                {
                                    addIDs.Add(node.ID);
                                }
                                // The single-line IDs of a route node are added only when
                                // addSingle survived the check above.
                                if (node.Movement.IsRoute() && addSingle && node.SingleIDCount > 0)
                                {
                                    for (int i = 0; i < node.SingleIDCount; i++)
                                    {
                                        uint singleID = node.get_SingleID(i);
                                        if (singleID != 0 && !addIDs.Contains(singleID))
                                        {
                                            addIDs.Add(singleID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Queued IDs are added only when they resolve to an entity and are not already in
                // the set.
                if (addIDs.Count > 0)
                {
                    foreach (uint id in addIDs)
                    {
                        if (!entities.Contains(id))
                        {
                            DbEntity found = FindEntity(id);
                            if (found != null)
                            {
                                entities.Add(found);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the passed set the route facilities next to its non-route container items whose
        /// property for this parameter is Linked, and returns just the added routes. The property
        /// is matched by suffix: parameter "PenColor" matches an ID such as "X.PenColor".
        /// </summary>
        private DbEntities AddWedgeRoute(string parameter, ref DbEntities entities)
        {
            string suffix = "." + parameter;
            DbEntities wedgeRoutes = new DbEntities();
            foreach (DbEntity ent in entities.Values)
            {
                FacilityEntity facility = ent as FacilityEntity;
                // Only facilities inside a container whose node is not a route are used as
                // starting points.
                if (facility == null || facility.ContainerID == 0)
                {
                    continue;
                }
                ContainerNode node = facility.GetContainerNode();
                if (node == null || node.Movement.IsRoute())
                {
                    continue;
                }
                // Wedge nodes use the wedge branch route and end the iteration here; unlike the
                // non-wedge case below, this path is not limited to particular parameters.
                if (node.IsWedgeNode())
                {
                    ContainerNode branchNode = node.GetWedgeBranchRouteNode();
                    // A branch route already in the set is not added again.
                    if (branchNode == null || branchNode.ID == 0 || entities.Contains(branchNode.ID))
                    {
                        continue;
                    }
                    FacilityEntity branchRoute = FindEntity(branchNode.ID) as FacilityEntity;
                    if (branchRoute == null)
                    {
                        continue;
                    }
                    ContainerNode otherNode = branchNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                    // The branch is skipped when the node on its other side has an ID or a node
                    // count other than one, or when the branch route is a display primitive.
                    if ((otherNode != null && (otherNode.ID != 0 || otherNode.NodeCount != 1)) || branchRoute.IsDisplayPrimitive())
                    {
                        continue;
                    }
                    bool linked = false;
                    // Only the first property ID with the suffix decides; later matches are not
                    // looked at.
                    foreach (string propertyID in branchRoute.GetPropertyIDs())
                    {
                        if (propertyID.EndsWith(suffix))
                        {
                            linked = branchRoute.GetPropertyState(propertyID) == DbEntity.PropertyState.Linked;
                            break;
                        }
                    }
                    if (linked)
                    {
                        wedgeRoutes.Add(branchRoute);
                    }
                    continue;
                }
                for (int i = 0; i < node.NodeCount; i++)
                {
                    // Exactly two nodes are expected on the path to a route node, and the second
                    // one is taken as the route node; any other count skips this index.
                    List<ContainerNode> routeNodes = node.GetNodesToRouteNode(i);
                    ContainerNode routeNode = null;
                    if (routeNodes != null && routeNodes.Count == 2)
                    {
                        routeNode = routeNodes[1];
                    }
                    if (routeNode == null)
                    {
                        continue;
                    }
                    ContainerNode mainNode = routeNode.GetMainNodeOfParentSide();
                    // The main node is taken from the parent side unless that is the starting node
                    // itself, in which case the branch side is used.
                    if (ReferenceEquals(routeNode.GetMainNodeOfParentSide(), node))
                    {
                        mainNode = routeNode.GetMainNodeOfBranchSide();
                    }
                    if (mainNode == null || routeNode.ID == 0 || entities.Contains(routeNode.ID))
                    {
                        continue;
                    }
                    FacilityEntity route = FindEntity(routeNode.ID) as FacilityEntity;
                    if (route == null || route.IsDisplayPrimitive())
                    {
                        continue;
                    }
                    // Away from wedges, neighbouring routes are added only for these four
                    // parameters.
                    if (parameter == "LayerID" || parameter == "PenColor" || parameter == "CGColor" || parameter == "DoubleSingle")
                    {
                        bool linked = false;
                        foreach (string propertyID in route.GetPropertyIDs())
                        {
                            if (propertyID.EndsWith(suffix))
                            {
                                linked = route.GetPropertyState(propertyID) == DbEntity.PropertyState.Linked;
                                break;
                            }
                        }
                        if (linked)
                        {
                            wedgeRoutes.Add(route);
                        }
                    }
                }
            }
            // The routes are merged into the passed set and also returned, so the caller can tell
            // which entities were added by this step.
            entities.Add(wedgeRoutes);
            return wedgeRoutes;
        }

        /// <summary>
        /// Rebuilds the passed set container by container from AddRouteEntitiesBySizeChange and
        /// returns everything those calls reported as removed. Groups whose container cannot be
        /// found are copied as they are, and the caller's variable is replaced through ref.
        /// </summary>
        private DbEntities RemoveEntities(ref DbEntities entities)
        {
            DbEntities removed = null;
            DbEntities result = new DbEntities();
            Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(entities);
            DbEntities newEntities = new DbEntities();
            foreach (uint containerID in containerEntities.Keys)
            {
                Container container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    // removed is reset before each call so one container's result cannot leak into
                    // the next.
                    removed = null;
                    newEntities.Add(container.AddRouteEntitiesBySizeChange(containerEntities[containerID], ref removed));
                    if (removed != null && removed.Count > 0)
                    {
                        result.Add(removed);
                    }
                }
                else
                {
                    newEntities.Add(containerEntities[containerID]);
                }
            }
            entities = newEntities;
            return result;
        }

        /// <summary>
        /// Reorders the passed set in place so that route facilities come first and everything else
        /// follows, each part in its enumeration order.
        /// </summary>
        private void RemakeAttributeSortEntities(DbEntities entities)
        {
            DbEntities routes = new DbEntities();
            DbEntities others = new DbEntities();
            foreach (DbEntity ent in entities.Values)
            {
                FacilityEntity facility = ent as FacilityEntity;
                if (facility != null && facility.IsRoute())
                {
                    routes.Add(ent);
                }
                else
                {
                    others.Add(ent);
                }
            }
            // The set is cleared only after both parts are filled, since they are built by reading
            // the same set.
            entities.Clear();
            entities.Add(routes);
            entities.Add(others);
        }

        /// <summary>
        /// With value "True", each found container switches its group to single; otherwise it
        /// switches to double with CommandName set to "DoubleChange" for the duration of that call.
        /// Groups without a found container get the parameter written directly, with the error
        /// handling described below. errEntities must be a list, since it is read and written.
        /// </summary>
        private void ChangeDoubleSingle(Dictionary<uint, DbEntities> dic, bool bFirst, ref List<uint> errEntities)
        {
            StringCollection errors = new StringCollection();
            foreach (uint containerID in dic.Keys)
            {
                Container container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    if (value == "True")
                    {
                        container.ChangeSingle(dic[containerID], 0);
                    }
                    else
                    {
                        container.CommandName = "DoubleChange";
                        container.ChangeDouble(dic[containerID], 0);
                        // CommandName is reset to an empty string right after the call, so the
                        // name only applies to ChangeDouble.
                        container.CommandName = "";
                    }
                    // The selection is cleared after every container switch.
                    selectEntity.Clear();
                }
                else
                {
                    foreach (DbEntity ent in dic[containerID].Values)
                    {
                        // On the second pass (bFirst false), entities that failed on the first
                        // pass are skipped.
                        if (!bFirst && errEntities.Contains(ent.ID))
                        {
                            continue;
                        }
                        if (valueIsPoint)
                        {
                            ent.SetPointParameter(parameter, value);
                        }
                        else
                        {
                            ent.SetParameter(parameter, value);
                        }
                        // On the first pass a failing entity is only recorded; on the second pass
                        // the first failure shows the errors, cancels the pending updates and
                        // stops the group.
                        if (!ent.CheckParameters(errors))
                        {
                            if (!bFirst)
                            {
                                Message.Error(errors);
                                CancelUpdateEntities();
                                break;
                            }
                            errEntities.Add(ent.ID);
                        }
                    }
                    // errors is shared by all groups, so once any check has failed, on either
                    // pass, no later group is processed.
                    if (errors.Count > 0)
                    {
                        break;
                    }
                }
            }
            // For a double switch, box connections are updated for every found container, even
            // after an early stop above.
            if (value != "True")
            {
                foreach (uint containerID in dic.Keys)
                {
                    Container container = FindEntity(containerID) as Container;
                    if (container != null)
                    {
                        container.ChangeDoubleUpdateBoxConnect(dic[containerID]);
                    }
                }
            }
        }

        /// <summary>
        /// For each vertical route in the groups whose chosen end is connected, copies the route's
        /// attributes into its container and creates a container segment from that end up or down
        /// to the floor height. Modules, non-routes and non-vertical routes are skipped.
        /// </summary>
        private void AdjustEdgeHeight(short edgeChainNo, double height, Dictionary<uint, DbEntities> dic)
        {
            string floorName = null;
            foreach (uint containerID in dic.Keys)
            {
                Container container = FindEntity(containerID) as Container;
                if (container == null || dic[containerID].Values == null || dic[containerID].Values.Count == 0)
                {
                    continue;
                }
                foreach (DbEntity ent in dic[containerID].Values)
                {
                    short chainNo = edgeChainNo;
                    FacilityEntity route;
                    SingleLine singleLine = ent as SingleLine;
                    if (singleLine != null)
                    {
                        // For a single line, the double route taken depends on the flow direction:
                        // end 2 on a forward line, or end 1 on a reversed line, uses
                        // GetDoubleRoute(true); otherwise false.
                        if ((!singleLine.IsReverseFlowDirection() && edgeChainNo == 2) || (singleLine.IsReverseFlowDirection() && edgeChainNo == 1))
                        {
                            route = singleLine.GetDoubleRoute(true);
                        }
                        else
                        {
                            route = singleLine.GetDoubleRoute(false);
                        }
                    }
                    else
                    {
                        route = ent as FacilityEntity;
                    }
                    if (route == null || !route.IsRoute() || !route.IsVerticalRoute() || route.IsModule)
                    {
                        continue;
                    }
                    // On a forward route the end number is swapped; e.g. edgeChainNo 1 becomes
                    // chainNo 2, while a reversed route keeps the number as given.
                    if (!route.IsReverseFlowDirection())
                    {
                        if (edgeChainNo == 1)
                        {
                            chainNo = 2;
                        }
                        else if (edgeChainNo == 2)
                        {
                            chainNo = 1;
                        }
                    }
                    // Only an end that exists and is connected gets a segment.
                    if (route.get_ChainedItem(chainNo) == null || !route.get_ChainedItem(chainNo).ConnectEnd)
                    {
                        continue;
                    }
                    ContainerNode node = route.GetContainerNode();
                    if (node == null)
                    {
                        continue;
                    }
                    // CommonAttribute is created when missing and filled from the node and the
                    // route before CreateContainer, so the new segment uses the route's purpose,
                    // parts subset, layer, pen, paint and insulation.
                    if (container.CommonAttribute == null)
                    {
                        container.CommonAttribute = new FacilityCommonAttribute();
                    }
                    container.CommonAttribute.PurposeID = node.PurposeID;
                    container.CommonAttribute.PartsSubSetID = node.PartsSubSetID;
                    container.CommonAttribute.LayerID = route.LayerID;
                    container.CommonAttribute.PenColor = route.PenColor;
                    container.CommonAttribute.PenPattern = route.PenPattern;
                    container.CommonAttribute.PenWidth = route.PenWidth;
                    container.CommonAttribute.Paint = route.Paint;
                    container.CommonAttribute.Single = route.Single;
                    container.CommonAttribute.InsulationThickness = route.InsulationThickness;
                    container.CommonAttribute.BaseFloorName = route.BaseFloorName;
                    CreateContainerArg arg = GetCreateContainerArg(route, chainNo);
                    PointArray points = new PointArray();
                    Point endPoint = route.get_ChainedItem(chainNo).Point;
                    floorName = null;
                    // The end's own floor name (BaseFloorName1 or BaseFloorName2) is used when the
                    // route reports one; otherwise the route's BaseFloorName decides the height.
                    if ((chainNo == 1 && route.GetParameter("BaseFloorName1", ref floorName)) ||
                        (chainNo == 2 && route.GetParameter("BaseFloorName2", ref floorName)))
                    {
                        endPoint.Z = FloorHeightSetting.GetHeight(floorName, height);
                    }
                    else
                    {
                        endPoint.Z = FloorHeightSetting.GetHeight(route.BaseFloorName, height);
                    }
                    // The segment runs from the end's point to endPoint, whose Z is the floor
                    // height computed above.
                    points.Add(route.get_ChainedItem(chainNo).Point);
                    points.Add(endPoint);
                    // routeID and connectNo are passed by ref, and any change CreateContainer
                    // makes to them is not read afterwards.
                    uint routeID = route.ID;
                    short connectNo = chainNo;
                    container.CreateContainer(arg, points, ref routeID, ref connectNo, 0, 0, new List<uint>());
                }
            }
        }

        /// <summary>
        /// True when the size converts to zero. For ElBusductSize and RefrigerantSize only the
        /// first character is converted; e.g. "5A" converts just "5".
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsUnfixedSizeSet(string parameter, string value)
        {
            double size = StringConvert.ToDoubleFacilitySize(value);
            if (parameter == "ElBusductSize" || parameter == "RefrigerantSize")
            {
                if (!string.IsNullOrEmpty(value))
                {
                    size = StringConvert.ToDoubleFacilitySize(value.Substring(0, 1));
                }
            }
            return size == 0;
        }

        /// <summary>
        /// For each group with a found container, the group is first flagged with the Move work
        /// flag and then MoveContainer is called with Point.Empty and reversionFlag; groups without
        /// a container are skipped.
        /// </summary>
        private void UserParameterMove(Dictionary<uint, DbEntities> dic, bool reversionFlag)
        {
            foreach (uint containerID in dic.Keys)
            {
                Container container = FindEntity(containerID) as Container;
                if (container != null)
                {
                    container.SetRemakeFlagContainer(dic[containerID], ContainerNode.WorkFlag.Move, true);
                    container.MoveContainer(dic[containerID], Point.Empty, reversionFlag);
                }
            }
        }

        /// <summary>
        /// Returns null for a null pipe, an end number other than 1 or 2, an end missing from
        /// ChainedItems, or a pipe without a container node. Otherwise returns fixed settings with
        /// the end's size.
        /// </summary>
        private CreateContainerArg GetCreateContainerArg(FacilityEntity pipe, short no)
        {
            if (pipe == null || (no != 1 && no != 2) || !pipe.ChainedItems.ContainsKey(no))
            {
                return null;
            }
            if (pipe.GetContainerNode() == null)
            {
                return null;
            }
            // The size is copied into a new Size, so the arg does not hold the end's own size
            // object.
            Size size = new Size();
            size.Copy(pipe.get_ChainedItem(no).Size);
            CreateContainerArg arg = new CreateContainerArg();
            arg.Size = size;
            arg.UseSaddle = false;
            arg.AlignmentV = 0;
            arg.AlignmentH = 0;
            arg.ConnectHeight = false;
            arg.Direction = true;
            return arg;
        }

        /// <summary>
        /// Prepares the layer dialog from the document's palettes, layer group names, used layer
        /// names, parts subsets and purposes, seeds it from the first target with a known layer,
        /// and returns a new unsaved Layer on OK or null otherwise.
        /// </summary>
        private Layer ShowLayerSettingDialog(DbEntities entities)
        {
            string purposeType = null;
            LayerSettingDialog dialog = new LayerSettingDialog();
            dialog.Colors = Colors;
            dialog.Patterns = Patterns;
            dialog.Widths = Widths;
            dialog.GroupNames = GetLayerGroups().GetGroupNameList();
            dialog.UsedNames = Layers.GetLayerNames();
            dialog.IsUseNonSearchColor = StaticSettings.IsUseNonSearchColor;
            // The non-search colour list uses the same palette as the pen colours.
            dialog.NonSearchColors = Colors;
            dialog.NonSearchColor = StaticSettings.NonSearchColor;
            PartsSubSetOrder order = new PartsSubSetOrder();
            order.Load(DocumentSettings);
            dialog.SetPartsSubSetSorter(new PartsSubSet.TreeComboBoxSorter(order));
            Dictionary<uint, PartsSubSet> partsSubSets = new Dictionary<uint, PartsSubSet>();
            foreach (DbEntity ent in FindEntities(typeof(PartsSubSet)).Values)
            {
                PartsSubSet partsSubSet = (PartsSubSet)ent;
                partsSubSets[partsSubSet.ID] = partsSubSet;
            }
            dialog.PartsSubSetDic = partsSubSets;

            StringCollection purposeTypes = new StringCollection();
            // Stays true only if every target reports a non-empty PurposeType; the first one
            // without a purpose type stops the scan. With no targets it stays true and the
            // purpose-type list stays empty, so the dialog then lists no purposes.
            bool isAllPurpose = true;
            foreach (DbEntity ent in entities.Values)
            {
                purposeType = null;
                if (!ent.GetParameter("PurposeType", ref purposeType) || string.IsNullOrEmpty(purposeType))
                {
                    isAllPurpose = false;
                    break;
                }
                if (!purposeTypes.Contains(purposeType))
                {
                    purposeTypes.Add(purposeType);
                }
            }
            // When every target has a purpose type, the dialog offers only the purposes of those
            // types and its category choice is disabled.
            if (isAllPurpose)
            {
                List<Purpose> purposes = new List<Purpose>();
                foreach (Purpose purpose in GetSortedPurposes())
                {
                    if (purposeTypes.Contains(purpose.GetPurposeType()))
                    {
                        purposes.Add(purpose);
                    }
                }
                dialog.Purposes = purposes;
                dialog.DisableCategory();
            }
            else
            {
                dialog.Purposes = GetSortedPurposes();
            }

            Layer layer = null;
            // The dialog is seeded from the first target whose layer ID resolves to a layer; later
            // targets are not consulted.
            foreach (DbEntity ent in entities.Values)
            {
                Entity entity = ent as Entity;
                if (entity != null)
                {
                    layer = Layers.FindLayer(entity.LayerID);
                    if (layer != null)
                    {
                        break;
                    }
                }
            }
            // Without any known layer the dialog starts from category Facility when every target
            // has a purpose type, otherwise General, with pen colour 7, width 1 and pattern 1.
            if (layer == null)
            {
                if (isAllPurpose)
                {
                    dialog.Category = Layer.LayerCategory.Facility;
                }
                else
                {
                    dialog.Category = Layer.LayerCategory.General;
                }
                dialog.PenColor = 7;
                dialog.PenWidth = 1;
                dialog.PenPattern = 1;
                dialog.SetDefaultName();
            }
            else
            {
                dialog.Category = layer.Category;
                dialog.PurposeID = layer.PurposeID;
                dialog.PartsSubSetID = layer.PartsSubSetID;
                dialog.PenColor = layer.PenColor;
                dialog.PenWidth = layer.PenWidth;
                dialog.PenPattern = layer.PenPattern;
                dialog.CGColor = layer.CGColor;
                dialog.GroupName = layer.GroupName;
                dialog.SinglePenWidth = layer.SinglePenWidth;
                dialog.SinglePenPattern = layer.SinglePenPattern;
                dialog.SearchPoint = layer.SearchPoint;
                dialog.SetDefaultName(layer.Name);
            }

            // The returned layer is built only from the dialog's values and is not added to the
            // layer table here.
            if (ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                Layer newLayer = new Layer();
                newLayer.Name = dialog.LayerName;
                newLayer.GroupName = dialog.GroupName;
                newLayer.PurposeID = dialog.PurposeID;
                newLayer.PartsSubSetID = dialog.PartsSubSetID;
                newLayer.PenColor = dialog.PenColor;
                newLayer.PenPattern = dialog.PenPattern;
                newLayer.PenWidth = dialog.PenWidth;
                newLayer.SinglePenPattern = dialog.SinglePenPattern;
                newLayer.SinglePenWidth = dialog.SinglePenWidth;
                newLayer.CGColor = dialog.CGColor;
                newLayer.Category = dialog.Category;
                newLayer.UseNotSearchColor = dialog.IsUseNonSearchColor;
                newLayer.NotSearchColor = dialog.NonSearchColor;
                newLayer.SearchPoint = dialog.SearchPoint;
                newLayer.HideOfCreateLayout = dialog.HideOfCreateLayout;
                return newLayer;
            }
            return null;
        }

        /// <summary>
        /// Only the first entity, in ID-array order, decides the path: when it is
        /// MachineNumberLinked, the distinct linkage item IDs of all linked targets are recreated
        /// along with the list of machine-number IDs; otherwise the targets themselves are
        /// recreated with no ID list.
        /// </summary>
        private void EchoMachineNumberLinkeds(DbEntities entities, string value)
        {
            if (entities.Count == 0)
            {
                return;
            }
            uint[] ids = entities.ToIDArray();
            if (entities[ids[0]] is MachineNumberLinked)
            {
                List<uint> linkedIDs = new List<uint>();
                List<uint> machineNumberIDs = new List<uint>();
                foreach (DbEntity ent in entities)
                {
                    MachineNumberLinked linked = ent as MachineNumberLinked;
                    if (linked == null)
                    {
                        continue;
                    }
                    machineNumberIDs.Add(ent.ID);
                    int count = linked.CountLinkageItem();
                    for (int i = 0; i < count; i++)
                    {
                        LinkageItem item = linked.GetLinkageItem(i);
                        // The Contains check keeps an item shared by several linked entities from
                        // being recreated twice.
                        if (!linkedIDs.Contains(item.ID))
                        {
                            linkedIDs.Add(item.ID);
                        }
                    }
                }
                DbEntities linkedEntities = new DbEntities();
                foreach (uint id in linkedIDs)
                {
                    linkedEntities.Add(FindEntity(id));
                }
                RecreateMachineNumberLinkeds(linkedEntities, value, machineNumberIDs);
            }
            else
            {
                RecreateMachineNumberLinkeds(entities, value, null);
            }
        }

        /// <summary>
        /// For each non-route facility with a container node, DummyEdit is called on the entity of
        /// every route node attached to it; routes, facilities without a node and route nodes that
        /// do not resolve are skipped.
        /// </summary>
        private void UpdateFacilityItemSideRoutes(DbEntities entities)
        {
            foreach (DbEntity ent in entities)
            {
                FacilityEntity facility = ent as FacilityEntity;
                if (facility == null || facility.IsRoute())
                {
                    continue;
                }
                ContainerNode node = facility.ContainerNode;
                if (node == null)
                {
                    continue;
                }
                int count = node.NodeCount;
                for (int i = 0; i < count; i++)
                {
                    ContainerNode routeNode = node.GetRouteNode(i);
                    if (routeNode == null)
                    {
                        continue;
                    }
                    DbEntity route = FindEntity(routeNode.ID);
                    if (route != null)
                    {
                        route.DummyEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Edits a clone of the zone setting so that the room category holds roomName, and writes
        /// it back only when something was renamed, added or removed. An empty name does nothing.
        /// </summary>
        private void UpdateRoomSetting(string roomName)
        {
            if (string.IsNullOrEmpty(roomName))
            {
                return;
            }
            ZoneSetting zoneSetting = ZoneSetting.Clone();
            ValleLia.Tools.ZoneCategory roomCategory = zoneSetting.GetRoomCategory();
            if (roomCategory == null)
            {
                roomCategory = zoneSetting.AddRoomCategory();
            }
            ValleLia.Drawing.ZoneCategory roomZones = Zones.GetRoomCategory();
            List<string> zoneNames = new List<string>();
            // Collects the distinct names of the room zones among the targets; these names are the
            // ones that may be renamed or removed.
            foreach (DbEntity ent in entities)
            {
                ValleLia.Entities.General.Zone zone = ent as ValleLia.Entities.General.Zone;
                if (zone == null || !zone.IsRoom)
                {
                    continue;
                }
                if (!zoneNames.Contains(zone.ZoneName))
                {
                    zoneNames.Add(zone.ZoneName);
                }
            }
            List<string> unusedNames = new List<string>();
            // A name counts as unused when no room zone outside the targets carries it. When the
            // drawing has no room category, no name counts as unused.
            if (roomZones != null)
            {
                foreach (string zoneName in zoneNames)
                {
                    bool used = false;
                    foreach (ValleLia.Drawing.Zone drawingZone in roomZones)
                    {
                        if (drawingZone.ZoneName == zoneName && !entities.Contains(drawingZone.ID))
                        {
                            used = true;
                            break;
                        }
                    }
                    if (!used)
                    {
                        unusedNames.Add(zoneName);
                    }
                }
            }
            bool changed = false;
            if (!roomCategory.Contains(roomName))
            {
                ZoneData renameZone = null;
                // With exactly one old name that is unused, its entry is renamed and keeps its
                // colour. Example: targets all named "A", no other zone named "A", new name "B"
                // turns entry A into B. If another zone still uses "A", a new "B" entry is added
                // instead.
                if (zoneNames.Count == 1 && unusedNames.Count == 1)
                {
                    // The indexer may give no entry for the old name, and the code then falls
                    // through to adding a new one.
                    renameZone = roomCategory[zoneNames[0]];
                }
                if (renameZone != null)
                {
                    renameZone.Name = roomName;
                    changed = true;
                    unusedNames.Clear();
                }
                else
                {
                    ValueList zoneColors = ValleLia.Application.ValueLists["ZoneColors"];
                    // Colours cycle through the ZoneColors list by entry count; e.g. 5 entries and
                    // 4 colours pick index 1. The chosen string is parsed as hexadecimal into an
                    // ARGB colour.
                    int index = roomCategory.Count % zoneColors.Count;
                    System.Drawing.Color color = System.Drawing.Color.FromArgb(int.Parse(zoneColors.get_ValueOfIndex(index), System.Globalization.NumberStyles.AllowHexSpecifier));
                    roomCategory.Add(new ZoneData(roomName, color));
                    changed = true;
                }
            }
            // Unused old names are removed even when the new name already existed, and that alone
            // triggers the write.
            if (unusedNames.Count >= 1)
            {
                foreach (string name in unusedNames)
                {
                    roomCategory.Remove(name);
                }
            }
            else if (!changed)
            {
                return;
            }
            // The write passes CheckMode through to the zone settings entity.
            GetZoneSettingsEntity().Set(zoneSetting, CheckMode);
        }

        /// <summary>
        /// Same steps as UpdateRoomSetting, applied to the board-territory category and to zones
        /// marked as board territory.
        /// </summary>
        private void UpdateBoardTerritorySetting(string boardTerritoryName)
        {
            if (string.IsNullOrEmpty(boardTerritoryName))
            {
                return;
            }
            ZoneSetting zoneSetting = ZoneSetting.Clone();
            ValleLia.Tools.ZoneCategory territoryCategory = zoneSetting.GetBoardTerritoryCategory();
            if (territoryCategory == null)
            {
                territoryCategory = zoneSetting.AddBoardTerritoryCategory();
            }
            ValleLia.Drawing.ZoneCategory territoryZones = Zones.GetBoardTerritoryCategory();
            List<string> zoneNames = new List<string>();
            foreach (DbEntity ent in entities)
            {
                ValleLia.Entities.General.Zone zone = ent as ValleLia.Entities.General.Zone;
                if (zone == null || !zone.IsBoardTerritory)
                {
                    continue;
                }
                if (!zoneNames.Contains(zone.ZoneName))
                {
                    zoneNames.Add(zone.ZoneName);
                }
            }
            List<string> unusedNames = new List<string>();
            if (territoryZones != null)
            {
                foreach (string zoneName in zoneNames)
                {
                    bool used = false;
                    foreach (ValleLia.Drawing.Zone drawingZone in territoryZones)
                    {
                        if (drawingZone.ZoneName == zoneName && !entities.Contains(drawingZone.ID))
                        {
                            used = true;
                            break;
                        }
                    }
                    if (!used)
                    {
                        unusedNames.Add(zoneName);
                    }
                }
            }
            bool changed = false;
            if (!territoryCategory.Contains(boardTerritoryName))
            {
                ZoneData renameZone = null;
                if (zoneNames.Count == 1 && unusedNames.Count == 1)
                {
                    renameZone = territoryCategory[zoneNames[0]];
                }
                if (renameZone != null)
                {
                    renameZone.Name = boardTerritoryName;
                    changed = true;
                    unusedNames.Clear();
                }
                else
                {
                    ValueList zoneColors = ValleLia.Application.ValueLists["ZoneColors"];
                    int index = territoryCategory.Count % zoneColors.Count;
                    System.Drawing.Color color = System.Drawing.Color.FromArgb(int.Parse(zoneColors.get_ValueOfIndex(index), System.Globalization.NumberStyles.AllowHexSpecifier));
                    territoryCategory.Add(new ZoneData(boardTerritoryName, color));
                    changed = true;
                }
            }
            if (unusedNames.Count >= 1)
            {
                foreach (string name in unusedNames)
                {
                    territoryCategory.Remove(name);
                }
            }
            else if (!changed)
            {
                return;
            }
            GetZoneSettingsEntity().Set(zoneSetting, CheckMode);
        }

        /// <summary>
        /// The value is a 1-based sheet number; e.g. 2 with sheets {"S1", "S2", "S3"} selects "S2".
        /// A number below 1 shows an error and changes nothing. Charts with fewer sheets get a
        /// stocked error and are skipped, and charts without a data-link setting are skipped
        /// silently.
        /// </summary>
        private void UpdateDataLinkPageNo()
        {
            int pageNo = StringConvert.ToInt32(value);
            if (pageNo < 1)
            {
                Message.Error("シート番号に不正な値が指定されました。");
                return;
            }
            // Work is split into two passes: the first reloads each chart form from the chosen
            // sheet and records a backup, and the second rebuilds shapes and grouping after all
            // old pictures are gone.
            DataLinkChartBackUpList backUps = new DataLinkChartBackUpList();
            Dictionary<uint, DataLinkPictureDictionary> pictures = new Dictionary<uint, DataLinkPictureDictionary>();
            foreach (DbEntity ent in entities)
            {
                Chart chart = ent as Chart;
                if (chart == null)
                {
                    continue;
                }
                List<string> sheetNames = chart.GetDataLinkSheetNames();
                if (pageNo > sheetNames.Count)
                {
                    // Errors go to the message stock, so a run over many charts shows them
                    // together at the final Flush.
                    Message.Stock.Error("シート数を超えるシート番号が指定されました。");
                    continue;
                }
                string sheetName = sheetNames[pageNo - 1];
                ChartForm chartForm = chart.ChartForm;
                if (chartForm.DataLinkSetting == null)
                {
                    continue;
                }
                DataLinkKeyCategorize keyCategorize = GetReNewDataLinkKeyCategorize(chartForm.DataLinkSetting, chartForm.ElBoardClassificationID);
                // The key categorisation is sorted only when the setting saves all.
                if (chartForm.DataLinkSetting.IsSaveAll)
                {
                    SortDataLinkKeyCategorize(keyCategorize, chartForm.DataLinkSetting, chartForm.ElBoardClassificationID);
                }
                // Display scales are read before the reload so the same scales can be restored
                // afterwards.
                double scaleX = chartForm.GetDisplayScaleX();
                double scaleY = chartForm.GetDisplayScaleY();
                DataLinkSetting setting = chartForm.DataLinkSetting.Clone();
                // Each chart's picture shapes are cleared and kept by chart ID; they are deleted
                // only after every chart has been reloaded.
                pictures[chart.ID] = chartForm.ClearDataLinkPicrureShapes();
                UpdateDataLinkChartFormByExcel(chartForm, setting, keyCategorize);
                chartForm.UpdateChartByExcel(chart.Database, keyCategorize, sheetName, chartForm.ElBoardClassificationID);
                backUps.Add(new DataLinkChartBackUp(chart, chartForm, keyCategorize, scaleX, scaleY));
            }
            foreach (DataLinkPictureDictionary picture in pictures.Values)
            {
                DeleteDataLinkPictures(picture.GetAllPictureInfos());
            }
            foreach (DataLinkChartBackUp backUp in backUps)
            {
                Chart chart = backUp.Chart;
                ChartForm chartForm = backUp.ChartForm;
                DataLinkKeyCategorize keyCategorize = backUp.KeyCategorize;
                double scaleX = backUp.ScaleX;
                double scaleY = backUp.ScaleY;
                // Front-draw entities in the chart's group are deleted before new shapes are
                // created for the reloaded form.
                DbEntities groupEntities = chart.GetGroupEntities();
                if (groupEntities != null)
                {
                    DbEntities frontDrawEntities = new DbEntities();
                    foreach (DbEntity ent in groupEntities)
                    {
                        Entity entity = ent as Entity;
                        if (entity != null && entity.FrontDraw)
                        {
                            frontDrawEntities.Add(entity);
                        }
                    }
                    DeleteEntities(frontDrawEntities);
                }
                // Display text updates are suspended while every linkage is re-notified and
                // resumed afterwards.
                chart.SuspendUpdateDisplayText();
                foreach (LinkageItem item in chart.GetLinkageItems())
                {
                    chart.NotifyLinkage(item.Name, FindEntity(item.ID), item.Parameter1, item.Parameter2);
                }
                chart.ResumeUpdateDisplayText();
                DbEntities shapeEntities = DataLinkCreateShapeEntities(chartForm);
                DbEntities groupingEntities = new DbEntities();
                groupingEntities.Add(chart);
                groupingEntities.Add(shapeEntities);
                // The chart and its new shapes are grouped before the group is scaled.
                Grouping(groupingEntities);
                Point basePoint = chart.BasePoint;
                // BasePoint is set to Point.Empty during the scale and restored right after, so
                // MoveGroupEntityByScale runs with that base and the chart keeps its position.
                chart.BasePoint = Point.Empty;
                chart.MoveGroupEntityByScale(scaleX, scaleY);
                chart.BasePoint = basePoint;
                foreach (DbEntity ent in shapeEntities)
                {
                    CommonEntity shape = (CommonEntity)ent;
                    shape.LayoutID = chart.LayoutID;
                    shape.ViewportName = chart.ViewportName;
                }
                // New shapes take the chart's layout and viewport name and are then moved to the
                // chart's base point.
                DataLinkMoveEntities(shapeEntities, chart.BasePoint);
                // For model-space charts with a current viewport, the shapes are rotated with
                // ToPlane and then FromPlane of the chart's normal and vector, and then scaled by
                // the inverse viewport scale; e.g. scale 50 gives 0.02.
                if (chart.IsModel && CurrentViewport != null)
                {
                    Matrix matrix = Matrix.ToPlane(chart.Normal, chart.Vector);
                    DataLinkRotateEntities(shapeEntities, chart.BasePoint, matrix);
                    matrix = Matrix.FromPlane(chart.Normal, chart.Vector);
                    DataLinkRotateEntities(shapeEntities, chart.BasePoint, matrix);
                    DataLinkScaleEntities(shapeEntities, chart.BasePoint, 1.0 / CurrentViewport.Scale);
                }
                chartForm.SetDisplayScaleX(scaleX);
                chartForm.SetDisplayScaleY(scaleY);
                chart.ChartForm = chartForm;
                chart.UpdateAllLinkageByStringFormat();
                chart.UpdateDaraLinkElboardInfo(keyCategorize);
            }
            // Link notification is switched off only around FlushUpdateEntities, and the stocked
            // errors are shown afterwards.
            NonNotifyLink = true;
            FlushUpdateEntities();
            NonNotifyLink = false;
            Message.Stock.Flush();
        }

        /// <summary>
        /// Only diffusers that accept an air volume are passed on, and nothing is called when there
        /// are none.
        /// </summary>
        private void UpdateAirVolume(DbEntities entities)
        {
            DbEntities diffusers = new DbEntities();
            foreach (DbEntity ent in entities.Values)
            {
                Diffuser diffuser = ent as Diffuser;
                if (diffuser != null && diffuser.CanSetAirVolumeDiffuser())
                {
                    diffusers.Add(ent);
                }
            }
            if (diffusers.Count > 0)
            {
                Calc_UpdateVolumeData(1, diffusers);
            }
        }

        /// <summary>
        /// Only TopHeight and BottomHeightOfBeam are handled. The shift is the new value minus the
        /// beam's current value, so this must run before the beam itself is changed, or the shift
        /// would be zero. Example: beam TopHeight 3000 set to 3200 gives 200, and a linked area at
        /// 2800 becomes 3000. The area's TopHeight moves by that shift for either parameter, and
        /// each area is then linked to the beam.
        /// </summary>
        private void BeamParameterChangeWithBeamPenetrationArea(string parameter, string value, DbEntities entities)
        {
            if (parameter != "TopHeight" && parameter != "BottomHeightOfBeam")
            {
                return;
            }
            foreach (DbEntity ent in entities.Values)
            {
                ABeam beam = ent as ABeam;
                if (beam == null)
                {
                    continue;
                }
                double difference = StringConvert.ToDouble(value) - StringConvert.ToDouble(beam.GetParameter(parameter));
                foreach (DbEntity linked in GetLinkedEntitiesWithExternalByType(ent, typeof(BeamPenetrationArea)))
                {
                    BeamPenetrationArea area = linked as BeamPenetrationArea;
                    if (area == null)
                    {
                        continue;
                    }
                    double topHeight = StringConvert.ToDouble(linked.GetParameter("TopHeight")) + difference;
                    area.SetParameter("TopHeight", topHeight.ToString());
                    area.AddBeamLinkageItem(beam);
                }
            }
        }
    }
}
