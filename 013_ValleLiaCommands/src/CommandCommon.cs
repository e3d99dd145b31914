/*
 * Shared helpers for commands that paste, place or edit facility drawing entities. A paste runs
 * GetCreateEntityReplacedDatas first, which builds ID and pattern maps from a CopyData and creates
 * the needed records in the drawing. CreateEntity then uses those maps while it relayers, rotates,
 * moves, remaps, relinks and scales the new entities, and all of this looks entities up in the
 * drawing through FindEntity and related calls. Other groups of methods upgrade the layers of
 * older files and match sleeves to the routes that pass through them. Further groups copy GUIDs
 * onto new joints and routes from their neighbours, space supports along a route path by its
 * intervals, and connect electric wires to symbols, either at ports or by splitting a wire.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using Layer = ValleLia.Entities.Drawing.Layer;
using LayerCategory = ValleLia.Drawing.Layer.LayerCategory;
using Viewport = ValleLia.Drawing.Viewport;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;

namespace ValleLia.Commands
{
    public abstract partial class CommandCommon : Command
    {
        /// <summary>
        /// Only three values are distinct, and every alias below shares one of them. So a test
        /// against UseUBoltTitle is the same test as one against Auto or Uncontrolled, and a switch
        /// cannot list two aliases of one value as separate cases.
        /// </summary>
        protected enum SupportInsulationMode
        {
            Auto = 0,
            On = 1,
            Off = 2,
            // Names part 012's support commands use. With a U-bolt the chosen U-bolt part decides
            // (Auto); with the thickness stored in the parts every route fits insulation (On);
            // without it none does (Off).
            UseUBoltTitle = Auto,
            Uncontrolled = Auto,
            All = On,
            UsePartsThickness = On,
            Reference = On,
            None = Off,
            Manual = Off,
        }

        /// <summary>
        /// LibraryFile has the same value as Library, so the two compare equal and cannot be told
        /// apart once stored. ForceCopy takes 3, the next value after RebroFile.
        /// </summary>
        public enum PasteSourceType
        {
            Clipboard = 0,
            Library = 1,
            RebroFile = 2,
            // 012's parts arrangement loads a library file under this name.
            LibraryFile = Library,
            // A file read as a library file is, every entity a new copy (009's chart load).
            ForceCopy = 3,
        }

        public CommandCommon()
        {
        }

        /// <summary>
        /// Moves an entity onto layerID in two steps. First, when the layer carries an existing
        /// Purpose, that purpose's ID is written to the entity's "Purpose" parameter if it fits:
        /// ordinary facility entities need matching duct, pipe and electric flags, and
        /// up-purpose-layer entities need no purpose or the same purpose type. Second, the layer is
        /// assigned. Up-purpose-layer entities also need a non-empty entityLayerName and a fitting
        /// purpose, and then take their container's single lines along. Non-facility entities
        /// receive the layer through the "LayerID" parameter.
        /// </summary>
        public void SetLayer(DbEntity entity, uint layerID, string entityLayerName)
        {
            // Starts at 0 and is replaced only by the layer's PurposeID, so a layerID that names
            // no Layer leaves the later purpose lookup at ID 0.
            uint purposeID = 0;
            if (FindEntity(layerID) is Layer layer)
            {
                purposeID = (uint)layer.PurposeID;
                // A PurposeID of 0, or one that finds no Purpose, goes to the else branch, which
                // clears the purpose of ordinary facility entities.
                if (purposeID > 0 && (FindEntity(purposeID) as Purpose) != null)
                {
                    string purposeIDString = purposeID.ToString();
                    if (entity is FacilityEntity item4)
                    {
                        if (!item4.IsUpPurposeLayer())
                        {
                            // Example: a pipe fitting placed on a layer whose purpose reports
                            // IsPipe gets that purpose. A duct fitting moved to the same layer
                            // keeps its own purpose because IsDuct differs, but it still changes
                            // layer below.
                            if (((Purpose)FindEntity(purposeID)).IsDuct() == item4.IsDuct()
                                && ((Purpose)FindEntity(purposeID)).IsPipe() == item4.IsPipe()
                                && ((Purpose)FindEntity(purposeID)).IsElectric() == item4.IsElectric())
                            {
                                entity.SetParameter("Purpose", purposeIDString);
                            }
                        }
                        else
                        {
                            Purpose purposeL = item4.GetPurpose();
                            // Up-purpose-layer entities compare purpose types instead of the three
                            // flags. An entity without a purpose of its own accepts any layer
                            // purpose.
                            if (purposeL == null || ((Purpose)FindEntity(purposeID)).GetPurposeType() == purposeL.GetPurposeType())
                            {
                                entity.SetParameter("Purpose", purposeIDString);
                            }
                        }
                    }
                }
                else
                {
                    // Only ordinary facility entities lose their purpose here. Up-purpose-layer
                    // entities keep theirs when the new layer has no purpose.
                    if (entity is FacilityEntity && !((FacilityEntity)entity).IsUpPurposeLayer())
                    {
                        ((FacilityEntity)entity).PurposeID = 0;
                    }
                }
            }

            // Looked up outside the first block so that the layer step can test the target layer's
            // purpose, including for entities that skipped the parameter write.
            var purpose = FindEntity(purposeID) as Purpose;
            // A layerID of 0 changes no layer. Only the purpose step above may have run.
            if (layerID > 0)
            {
                if (entity is FacilityEntity fEntity2)
                {
                    var purpose_org = fEntity2.GetPurpose();
                    // Ordinary facility entities always take the new layer, whatever the purpose
                    // test above decided.
                    if (!fEntity2.IsUpPurposeLayer())
                    {
                        fEntity2.LayerID = layerID;
                    }
                    else if (!string.IsNullOrEmpty(entityLayerName) &&
                        purpose != null && (purpose_org == null || purpose.GetPurposeType() == purpose_org.GetPurposeType()))
                    {
                        // The layer change of an up-purpose-layer entity also reaches every single
                        // line its container node lists, center lines first and then single lines,
                        // so the drawn lines follow the part. IDs that resolve to anything other
                        // than a SingleLine are passed over.
                        fEntity2.LayerID = layerID;
                        ContainerNode containerNode = fEntity2.GetContainerNode();
                        if (containerNode != null)
                        {
                            for (int i = 0; i < containerNode.CenterIDCount; i++)
                            {
                                if (FindEntity(containerNode[i]) is SingleLine singleLine)
                                {
                                    singleLine.LayerID = layerID;
                                }
                            }
                            for (int j = 0; j < containerNode.SingleIDCount; j++)
                            {
                                if (FindEntity(containerNode.get_SingleID(j)) is SingleLine singleLine2)
                                {
                                    singleLine2.LayerID = layerID;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Entities outside the facility hierarchy receive the layer through the
                    // generic parameter as a decimal string, such as "12" for layer 12.
                    string layerIDString = layerID.ToString();
                    entity.SetParameter("LayerID", layerIDString);
                }
            }
            // GC.KeepAlive(this) only keeps this command object reachable up to this point and has
            // no effect on results. The same call closes most methods here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes the name of the entity's current layer, looked up in layers, not the name of the
        /// target layer. An entity whose current layer is not in layers gets an empty name, which
        /// stops up-purpose-layer entities from changing layer in the three-argument SetLayer.
        /// </summary>
        public void SetLayer(DbEntity entity, uint layerID, DbEntities layers)
        {
            if (layers.Find(entity.LayerID) is Layer layer1)
            {
                SetLayer(entity, layerID, layer1.Name);
            }
            else
            {
                SetLayer(entity, layerID, "");
            }
        }

        /// <summary>
        /// Decides whether ent may move onto toLayer, and false blocks the whole move in
        /// CreateEntityLayer. Only facility entities that sit in a container and use an up-purpose
        /// layer are tested, and every other entity passes. The source layer, the source purpose
        /// and its subset come from the layers and facilityEntities passed in. The target purpose
        /// comes from the current drawing.
        /// </summary>
        public bool CheckLayer(Entity ent, ValleLia.Drawing.Layer toLayer, DbEntities layers, DbEntities facilityEntities)
        {
            // A null entity or a null target layer counts as not allowed.
            if (ent != null && toLayer != null)
            {
                {
                    if (ent is FacilityEntity fEntity && fEntity.ContainerID != 0 && fEntity.IsUpPurposeLayer())
                    {
                        var fromlayer = layers.Find(ent.LayerID) as Layer;
                        // A source layer that cannot be found in layers blocks the move.
                        if (fromlayer == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        if (toLayer.ID == fromlayer.ID)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }

                        // A target that is not a purpose layer always blocks. A purpose target
                        // accepts any source that is not itself a purpose layer.
                        if (toLayer.Category == LayerCategory.Purpose)
                        {
                            if (fromlayer.Category == LayerCategory.Purpose)
                            {
                                // The two lookups use different sources: the target purpose comes
                                // from the drawing, while the source purpose and its PartsSubSet
                                // come from facilityEntities.
                                var purpose = FindEntity(toLayer.PurposeID) as Purpose;
                                var purposeL = facilityEntities.Find(fromlayer.PurposeID) as Purpose;
                                PartsSubSet partsSubSet = null;
                                if (purposeL != null)
                                {
                                    partsSubSet = facilityEntities.Find(purposeL.SubSetID) as PartsSubSet;
                                }
                                // With no target purpose, the move passes only when the source has
                                // no purpose either.
                                if (purpose == null)
                                {
                                    if (purposeL == null)
                                    {
                                        GC.KeepAlive(this);
                                        return true;
                                    }

                                    return false;
                                }

                                // Both purposes must agree on duct, on pipe and on purpose type,
                                // with the source's type computed using its own PartsSubSet. A
                                // source purpose whose subset cannot be found blocks the move.
                                // Example: a duct moved between two purpose layers whose purposes
                                // are both ducts of one type passes, but moving it onto a pipe
                                // purpose fails.
                                if (purposeL != null && partsSubSet != null
                                    && purpose.IsDuct() == purposeL.IsDuct() && purpose.IsPipe() == purposeL.IsPipe()
                                    && purpose.GetPurposeType() == purposeL.GetPurposeType(partsSubSet))
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }

                                return false;
                            }

                            GC.KeepAlive(this);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
             }

            return false;
        }

        /// <summary>
        /// Upgrades the layers of a file whose "Application.Version" setting, read through
        /// StringConvert.GetVersion, is below the number compared here. Purpose, pen and subset
        /// data that such files kept only on facility entities is copied onto their layers, and
        /// layers holding architecture get that category. ReviceNoFolderLayer then rewrites
        /// folder-style names. Files at or above the version, or without settings, are left alone.
        /// Every write goes through the _NoBackup setters.
        /// </summary>
        public void ConvertLayer(DatabaseFile databaseFile)
        {
            if (databaseFile != null)
            {
                SettingsProvider settings = databaseFile.Settings;
                if (settings != null)
                {
                    if (ValleLia.Math.StringConvert.GetVersion(settings.get_String("Application.Version")) < 16909056u)
                    {
                        // Only entities whose exact type is Layer are collected, so subclasses of
                        // Layer are neither upgraded nor renamed here.
                        DbEntities layers = new DbEntities();
                        foreach (DbEntity entity1 in databaseFile.Entities.Values)
                        {
                            if (entity1.GetType() == typeof(Layer))
                            {
                                layers.Add(entity1);
                            }
                        }
                        // Records each layer already handled, so the first facility entity with a
                        // purpose found on a layer decides that layer's data. Example: entities on
                        // layer 5 with purposes 10 and then 11 give the layer purpose 10. The
                        // second entity is skipped because 5 is already recorded.
                        Dictionary<uint, uint> hashLayers = new Dictionary<uint, uint>();
                        foreach (DbEntity item in databaseFile.Entities.Values)
                        {
                            if (item is FacilityEntity facilityEntity && facilityEntity.PurposeID != 0 && !hashLayers.ContainsKey(facilityEntity.LayerID))
                            {
                                Layer layer = layers.Find(facilityEntity.LayerID) as Layer;
                                if (layer != null)
                                {
                                    // Each value is copied only while the layer's own value is
                                    // still 0, so data already on the layer wins over the entity's
                                    // purpose.
                                    if (layer.PurposeID == 0)
                                    {
                                        layer.PurposeID_NoBackup = facilityEntity.PurposeID;
                                    }
                                    hashLayers[facilityEntity.LayerID] = facilityEntity.LayerID;
                                    var purpose = databaseFile.Entities.Find(facilityEntity.PurposeID) as Purpose;
                                    if (purpose != null)
                                    {
                                        if (layer.SinglePenPattern == 0)
                                        {
                                            layer.SinglePenPattern_NoBackup = purpose.SinglePenPattern;
                                        }
                                        if (layer.SinglePenWidth == 0)
                                        {
                                            layer.SinglePenWidth_NoBackup = purpose.SinglePenWidth;
                                        }
                                        if (layer.PartsSubSetID == 0)
                                        {
                                            layer.PartsSubSetID_NoBackup = purpose.SubSetID;
                                        }
                                    }

                                    // Checked after the copy, so a layer that already had a
                                    // purpose, or just took one, becomes a purpose layer.
                                    if (layer.PurposeID > 0)
                                    {
                                        layer.Category_NoBackup = LayerCategory.Purpose;
                                    }
                                }
                            }
                            else if (item is ArchitectureEntity architecture && !(item.GetType() == typeof(SleeveCube)) && !(item.GetType() == typeof(SleeveCylinder)))
                            {
                                // Architecture entities other than SleeveCube and SleeveCylinder,
                                // matched by exact type, turn a Standard layer into an
                                // Architecture layer. Layers of any other category, including
                                // purpose layers set above, keep their category.
                                if (databaseFile.Entities.Find(architecture.LayerID) is Layer layerL && layerL.Category == LayerCategory.Standard)
                                {
                                    layerL.Category_NoBackup = LayerCategory.Architecture;
                                }
                            }
                        }

                        // Renaming runs after all layers have been categorised, and only on the
                        // collected Layer set.
                        ReviceNoFolderLayer(layers);
                    }
                    else
                    {
                        GC.KeepAlive(this);
                    }
                }
            }
        }

        /// <summary>
        /// Splits folder-style layer names into a group and a name, and makes names unique. Every
        /// item is cast to Layer, so ents must hold only layers. "\Group\Name" gives group "Group"
        /// and name "Name", and "\Name" gives name "Name". Deeper paths put the second part in the
        /// group and join the remaining parts onto the name with "/". A name without a backslash is
        /// kept as it is. Before any change, the old name is saved in OldName.
        /// </summary>
        public void ReviceNoFolderLayer(DbEntities ents)
        {
            System.Collections.Specialized.StringCollection nameList = new System.Collections.Specialized.StringCollection();

            foreach (DbEntity item in ents.Values)
            {
                Layer layerL = (Layer)item;
                // Layers with an empty name are skipped entirely: they get no saved name, no
                // uniqueness check and no category change.
                if (!string.IsNullOrEmpty(layerL.Name))
                {
                    layerL.OldName_NoBackup = layerL.Name;
                }
                else
                {
                    continue;
                }
                // The leading backslash makes parts[0] empty, which is why the group is parts[1]
                // and the name begins at parts[2]. Example: "\Air\Supply\Main" splits into "",
                // "Air", "Supply" and "Main".
                var parts = layerL.Name.Split(new char[] { '\\' });
                var count = parts.Length;
                if (count > 2)
                {
                    layerL.GroupName_NoBackup = parts[1];
                    for (int i = 2; i < parts.Length; i++)
                    {
                        if (i == 2)
                        {
                            layerL.Name_NoBackup = parts[2];
                        }
                        else
                        {
                            layerL.Name_NoBackup = layerL.Name + "/" + parts[i];
                        }
                    }
                }
                else if (count > 1)
                {
                    layerL.Name_NoBackup = parts[1];
                }
                // A duplicate name gets the first free suffix from (1) to (99). If "Duct" and
                // "Duct(1)" are taken, the layer becomes "Duct(2)". When all 99 are taken, the
                // name stays as it is. Only layers handled earlier in this call count as taken.
                if (nameList.Contains(layerL.Name))
                {
                    for (int i = 1; i < 100; i++)
                    {
                        string name = $"{layerL.Name}({i})";
                        if (!nameList.Contains(name))
                        {
                            layerL.Name_NoBackup = name;
                            break;
                        }
                    }
                }
                nameList.Add(layerL.Name);

                // Any layer with a purpose is marked as a purpose layer here too, including layers
                // whose names needed no change.
                if (layerL.PurposeID > 0)
                {
                    layerL.Category_NoBackup = LayerCategory.Purpose;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves pasted entities onto toLayer once every one has passed CheckLayer. With no toLayer
        /// nothing changes and the result is true. At the first entity that fails, with isRedColor
        /// every pasted entity gets PenColor 1 and false is returned; without it, true is returned.
        /// In both cases no layer is changed. Only when all entities pass is SetLayer applied, and
        /// container work data is cleared afterwards.
        /// </summary>
        public bool CreateEntityLayer(ValleLia.Drawing.Layer toLayer, bool isRedColor, CopyData copyData, DbEntities newEntities, ReplacedInformation replacedInfo)
        {
            bool retVal = true;

            DbEntities newLayers = null;
            DbEntities newFacilityEntities = null;
            if (toLayer != null)
            {
                // Lookups default to the copied data, so CheckLayer judges each entity by the
                // layer and purpose it had in the source.
                newLayers = copyData.LayerEntities;
                newFacilityEntities = copyData.FacilityEntities;
                if (replacedInfo.ReplaceLayer)
                {
                    // レイヤの置き換え
                    newLayers          = FindEntities(typeof(Layer));
                    // With layer replacement, the lookups switch to the drawing's own layers and
                    // to its PartsSubSet and Purpose entities together, because CheckLayer needs
                    // both a purpose and that purpose's subset.
                    newFacilityEntities= FindEntities(typeof(PartsSubSet));
                    newFacilityEntities.Add(FindEntities(typeof(Purpose)));
                }

                DbEntities retEntities = new DbEntities();

                // ダクト拡縮時に管径や名称が変わってしまうダクトに属性を移さないように抜けて処理する
                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(newEntities);
                // Each container reports in exceptEntities the members that must keep their layer.
                // These are gathered in retEntities and left out of both the check and the
                // assignment below. The variable is reset to null before each call, so one
                // container's list is never added twice.
                DbEntities exceptEntities = null;
                foreach (uint key in containerEntities.Keys)
                {
                    Container container = FindEntity(key) as Container;
                    if (container != null)
                    {
                        exceptEntities = null;
                        container.ExceptionallyLayerChangeDuctEntities(containerEntities[key], toLayer.ID, ref exceptEntities);
                        retEntities.Add(exceptEntities);
                    }
                }

                // Only Entity instances are checked. Other DbEntity objects neither fail the check
                // nor get a layer below.
                foreach (DbEntity entity in newEntities.Values)
                {
                    if (!retEntities.Contains(entity.ID) && entity is Entity ent)
                    {
                        if (!CheckLayer(ent, toLayer, newLayers, newFacilityEntities))
                        {
                            retVal = false;
                            if (isRedColor)
                            {
                                // Every pasted entity is recoloured, not only the one that failed,
                                // so the whole paste stands out.
                                foreach (DbEntity entity2 in newEntities.Values)
                                {
                                    if (entity2 is Entity ent2)
                                    {
                                        ent2.PenColor = 1;
                                    }
                                }
                            }
                            else
                            {
                                retVal = true;
                            }
                            GC.KeepAlive(this);
                            return retVal;
                        }
                    }
                }

                // All entities are checked before any layer changes, so a paste changes the layers
                // of all eligible entities or of none.
                foreach (DbEntity entity3 in newEntities.Values)
                {
                    if (!retEntities.Contains(entity3.ID) && entity3 is Entity)
                    {
                        SetLayer(entity3, toLayer.ID, newLayers);
                    }
                }
                
                // Container membership is computed again after the layer change. The exception
                // lists gathered earlier are not reused here.
                Dictionary<uint, DbEntities>.KeyCollection containerKeys = Container.GetContainerEntities(newEntities).Keys;
                foreach (uint key in containerKeys)
                {
                    Container container = FindEntity(key) as Container;
                    if (container != null)
                    {
                        container.ClearWorkData();
                    }
                }
            }

            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// Adjusts pasted entities to the panel-view mode, then applies the billboard rotation.
        /// Mode 0 clears the viewport name of every IPrivateViewport entity. Mode 1 gives
        /// non-facility entities the current viewport's name, and mode 3 gives them a fixed name
        /// string. Any other mode, 2 included, changes no names. A negative mode or a null set
        /// skips everything, including the rotation.
        /// </summary>
        public void ReviceByPanel(DbEntities newEntities, SelectedPoint point, int panelViewMode, RotateArg billboardRotateArg)
        {
            if (newEntities != null && panelViewMode >= 0)
            {
                //---- パネル図にペースト ----
                foreach (DbEntity entity in newEntities.Values)
                {
                    if (panelViewMode == 0)
                    {
                        if (entity is IPrivateViewport ivp)
                        {
                            // Mode 0 also applies to facility entities, unlike modes 1 and 3.
                            ivp.SetViewportName("");
                        }
                    }
                    else if (panelViewMode == 1)
                    {
                        // Needs both a pick point and its viewport. Without either, mode 1 sets no
                        // names.
                        if (point != null)
                        {
                            Viewport vpCurrent = point.Viewport;
                            if (vpCurrent != null && !(entity is FacilityEntity))
                            {
                                if (entity is IPrivateViewport ivp)
                                {
                                    ivp.SetViewportName(vpCurrent.Name);
                                }
                            }
                        }
                    }
                    else if (panelViewMode == 3)
                    {
                        if (!(entity is FacilityEntity))
                        {
                            if (entity is IPrivateViewport ivp)
                            {
                                ivp.SetViewportName("#####_CommonTopPlane_$$$$$");
                            }
                        }
                    }
                }
                // The rotation runs after the name changes, and only when a billboard rotation is
                // given.
                if (billboardRotateArg != null)
                {
                    RotateEntities(newEntities, billboardRotateArg);
                }
            }
        }

        /// <summary>
        /// Rotates every IRotate entity, then lets each container rotate its members, then drops
        /// entities marked deleted and refreshes the links of electric wires. A null arg or an
        /// identity matrix does nothing. The identity test compares the ToString text of the two
        /// matrices, so a matrix counts as identity exactly when its text matches.
        /// </summary>
        public void RotateEntities(DbEntities entities, RotateArg arg)
        {
            if (arg != null)
            {
                if (arg.RotateMatrix.ToString() == ValleLia.Math.Matrix.Identity.ToString())
                {
                    GC.KeepAlive(this);
                    return;
                }
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity is IRotate rotate)
                    {
                        rotate.Rotate(arg);
                    }
                }
                var containerEntities = Container.GetContainerEntities(entities);
                foreach (uint key in containerEntities.Keys)
                {
                    Container container = FindEntity(key) as Container;
                    if (container != null)
                    {
                        // The first container whose RotateContainer returns false ends the loop,
                        // and the containers after it are not rotated.
                        if (!container.RotateContainer(containerEntities[key], arg, null, false, true))
                        {
                            break;
                        }
                    }
                }
                // ルート情報が削除されていないものがある
                ReviceEntitiesByStatusDelete(entities);
                // 配線データの処理をするに際してベクトルがZに並行にならない回転の場合は配線の再登録をしない
                DbEntities entities2 = entities;
                // vx is the Z axis after the rotation. The rotated set is passed on only when
                // IsParallel reports vx parallel to Z and leaves nearZ false. In every other case
                // each wire receives an empty set.
                ValleLia.Math.Point vx = ValleLia.Math.Point.ZVector * arg.RotateMatrix;
                bool nearZ = false;
                if (!(ValleLia.Math.Point.ZVector.IsParallel(vx, ref nearZ) && nearZ == false))
                {
                    entities2 = new DbEntities();
                }
                // Every electric wire in the set is updated with the one collection chosen above.
                foreach (DbEntity entity2 in entities.Values)
                {
                    if (entity2 is ElectricWire elw)
                    {
                        elw.UpdateDeleteLinkageItem(entities2);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Scales pasted entities about arg.BasePoint. First, every member of a container that
        /// holds a module entity is removed from the caller's collection, so those members are
        /// neither scaled nor kept in the set afterwards. Then each IScale entity scales itself and
        /// each remaining container scales its members. A null arg does nothing.
        /// </summary>
        public void ScaleEntities(DbEntities entities, ScaleArg arg)
        {
            if (arg != null)
            {
                RemoveModuleEntities(entities);
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity is IScale scale)
                    {
                        scale.Scale(arg);
                    }
                }
                var containerEntities = Container.GetContainerEntities(entities);
                foreach (uint key in containerEntities.Keys)
                {
                    Container container = FindEntity(key) as Container;
                    if (container != null)
                    {
                        container.ScaleContainer(containerEntities[key], arg);
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns null for a factor of 0 or 1, which callers read as no scaling. Example: origin
        /// (0,0,0) with factor 2 gives an arg that scales by 2 about the origin with PartsScale
        /// set, while 1 or 0 gives null.
        /// </summary>
        public ScaleArg GetScaleArg(ValleLia.Math.Point origin, double scale)
        {
            if (scale != 0 && scale != 1)
            {
                ScaleArg arg = new ScaleArg();
                arg.BasePoint = origin;
                arg.Scale = scale;
                arg.PartsScale = true;
                return arg;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// As the overload below, for elements placed without a pick: viewport is where they were
        /// placed and searchEntity the element (a wall or beam) they are put into first.
        /// </summary>
        public void PopInFixtureAndBeamPenetrationArea(DbEntities entities, Viewport viewport, DbEntity searchEntity)
        {
            SelectedPoint item = new SelectedPoint();
            item.Viewport = viewport;
            item.SearchEntity = searchEntity;
            PopInFixtureAndBeamPenetrationArea(entities, item);
        }

        /// <summary>
        /// Puts pasted fixtures into walls and links beam penetration areas to beams. The pick is
        /// copied first so that its Point can be overwritten for each fixture without touching the
        /// caller's pick. Fixtures already linked to a parent wall, and areas that already have
        /// linkage items, are left alone.
        /// </summary>
        public void PopInFixtureAndBeamPenetrationArea(DbEntities entities, SelectedPoint item)
        {
            SelectedPoint point2 = new SelectedPoint();
            point2.Copy(item);
            DbEntities entitiesOutput = null;
            foreach (DbEntity entity3 in entities.Values)
            {
                if ((entity3 is Fixture fixture) && !fixture.IsLinkedParentWall())
                {
                    // The wall search uses the fixture's own base point, with the pick's search
                    // entity as the first candidate.
                    var mxPoint = fixture.BasePoint;
                    point2.Point = mxPoint;
                    AWall wall = FindArchitectureWallEntity(point2.Viewport, fixture,item.SearchEntity);
                    if (wall != null)
                    {
                        wall.AddFixture(fixture);
                    }
                }
                if (entity3 is BeamPenetrationArea bpArea)
                {
                    var items = bpArea.GetLinkageItems();
                    // An area links to the picked search entity when it accepts that entity.
                    // Otherwise it searches for a beam in the pick's viewport. entitiesOutput is
                    // passed by ref and shared by every area in this call.
                    if (items == null || items.Count == 0)
                    {
                        if (bpArea.IsAddBeamLinkageItem(item.SearchEntity))
                        {
                            bpArea.AddBeamLinkageItem(item.SearchEntity);
                        }
                        else
                        {
                            DbEntity targetEntity = bpArea.FindArchitectureBeamEntity(point2.Viewport, ref entitiesOutput);
                            if (targetEntity != null)
                            {
                                bpArea.AddBeamLinkageItem(targetEntity);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reconciles the purposes of pasted facility entities with the purposes of their layers in
        /// the drawing. On library loads, a purpose layer without a purpose adopts the entity's
        /// purpose and pen style. An entity on a layer with a different purpose takes the layer's
        /// purpose when it is a duct, pipe or electric entity and EqualsMaterial accepts the
        /// layer's purpose. Container members go through their container; other entities are set
        /// directly. Library loads finish by resetting single-line pen values that match the layer.
        /// </summary>
        public void AddLayerPurpose(DbEntities entities, bool isLoadToLibrary)
        {
            DbEntities newLayers = FindEntities(typeof(Layer));
            foreach (DbEntity item3 in entities.Values)
            {
                if (item3 is FacilityEntity facilityEntity && facilityEntity.PurposeID != 0)
                {
                    Layer layer = newLayers.Find(facilityEntity.LayerID) as Layer;
                    // Only purpose-category layers without a purpose adopt one, and only on
                    // library loads, so the first entity met on such a layer decides. PurposeID is
                    // set through the plain setter here, the pen fields through the _NoBackup
                    // setters.
                    if (isLoadToLibrary && layer != null && layer.PurposeID == 0 && layer.Category == LayerCategory.Purpose)
                    {
                        layer.PurposeID = facilityEntity.PurposeID;
                        if (FindEntity(facilityEntity.PurposeID) is Purpose purpose2)
                        {
                            layer.SinglePenPattern_NoBackup = purpose2.SinglePenPattern;
                            layer.SinglePenWidth_NoBackup = purpose2.SinglePenWidth;
                        }
                    }
                    // Created anew for each entity, so each container call below receives only the
                    // entity just handled.
                    Dictionary<uint, DbEntities> dictionary = new Dictionary<uint, DbEntities>();
                    if (layer != null && layer.PurposeID != 0 && layer.PurposeID != facilityEntity.PurposeID)
                    {
                        // The switch is skipped when the entity's own purpose exists and reports
                        // IsNoSetting. A purpose ID that finds nothing does not stop it.
                        if (!(FindEntity(facilityEntity.PurposeID) is Purpose purpose1) || !purpose1.IsNoSetting())
                        {
                            if (facilityEntity.IsDuct() || facilityEntity.IsPipe() || facilityEntity.IsElectric())
                            {
                                var ret = facilityEntity.EqualsMaterial(FindEntity(layer.PurposeID) as Purpose);
                                if (ret)
                                {
                                    // SingleLine entities are set directly even when they are in a
                                    // container. Other container members are grouped by container
                                    // ID and passed to SetPurposeIDfromLayerContainer.
                                    if (facilityEntity.ContainerID != 0 && facilityEntity.GetType() != typeof(SingleLine))
                                    {
                                        if (!dictionary.ContainsKey(facilityEntity.ContainerID))
                                        {
                                            dictionary.Add(facilityEntity.ContainerID, new DbEntities());
                                        }
                                        dictionary[facilityEntity.ContainerID].Add(facilityEntity);
                                    }
                                    else
                                    {
                                        facilityEntity.PurposeID = layer.PurposeID;
                                    }
                                }
                            }
                        }
                    }

                    foreach (uint key in dictionary.Keys)
                    {
                        if (FindEntity(key) is Container container)
                        {
                            container.SetPurposeIDfromLayerContainer(dictionary[key]);
                        }
                    }
                }
            }
            // Runs first over every single line in the drawing and then over the pasted set, both
            // against the layer collection gathered at the start of this method.
            if (isLoadToLibrary)
            {
                SingleStyleToByLayer(newLayers, FindEntities(typeof(SingleLine)));
                SingleStyleToByLayer(newLayers, entities);
            }
        }

        /// <summary>
        /// Writes 0 to a facility entity's pen pattern or pen width where it equals its layer's
        /// value. Example: layer width 3 with entity width 3 gives entity width 0, while an entity
        /// width of 5 stays 5. Pattern and width are tested separately, and entities whose layer is
        /// not in layers are not touched.
        /// </summary>
        public void SingleStyleToByLayer(DbEntities layers, DbEntities entities)
        {
            foreach (DbEntity item in entities.Values)
            {
                if (item is FacilityEntity facilityEntity)
                {
                    short penPattern = facilityEntity.SinglePenPattern;
                    short penWidth = facilityEntity.SinglePenWidth;

                    if (layers.Find(facilityEntity.LayerID) is Layer layerL)
                    {
                        if (layerL.SinglePenPattern == penPattern)
                        {
                            facilityEntity.SinglePenPattern = 0;
                        }
                        if (layerL.SinglePenWidth == penWidth)
                        {
                            facilityEntity.SinglePenWidth = 0;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Asks every RouteInfomationText in the set to rebuild its displayed text. Other entities
        /// are skipped.
        /// </summary>
        public void UpdateRouteInfomationText(DbEntities entities)
        {
            foreach (DbEntity entity in entities)
            {
                if (!(entity is RouteInfomationText text))
                {
                    continue;
                }

                text.UpdateDisplayText();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs the version conversion for the copied data's version. The converted version that
        /// ConvertForLibraryPaste writes back is not passed on.
        /// </summary>
        public void ConvertEntities(CopyData copyData, DbEntities newEntities)
        {
            string convertedVersion = "";
            ConvertForLibraryPaste(copyData.Version, newEntities, ref convertedVersion);
        }

        /// <summary>
        /// Removes entities marked deleted from this set, not from the drawing. IDs are gathered
        /// first because removing items while enumerating Values would break the enumeration.
        /// </summary>
        public void ReviceEntitiesByStatusDelete(DbEntities ents)
        {
            List<uint> idList = new List<uint>();
            foreach (DbEntity entity in ents.Values)
            {
                if (entity.IsStatusDelete)
                {
                    idList.Add(entity.ID);
                }
            }
            for (int i = 0; i < idList.Count; i++)
            {
                ents.Remove(idList[i]);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same pattern as ReviceEntitiesByStatusDelete, but drops every entity whose
        /// IsStatusEnable is false.
        /// </summary>
        public void ReviceEntitiesByStatusEnable(DbEntities ents)
        {
            List<uint> idList = new List<uint>();
            foreach (DbEntity entity in ents.Values)
            {
                if (!entity.IsStatusEnable)
                {
                    idList.Add(entity.ID);
                }
            }
            for (int i = 0; i < idList.Count; i++)
            {
                ents.Remove(idList[i]);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the maps a paste needs before CreateEntity runs, and creates the supporting
        /// records in the drawing. Order matters. Custom patterns come first because construct
        /// divisions are created with the pattern map. Construct divisions come before article
        /// marks, whose construction IDs are remapped through the division map. Parts subsets come
        /// before purposes, and both before layers. point must not be null; its layout, its
        /// viewport name and the drawing's document settings are stored in replacedInfo as
        /// defaults.
        /// </summary>
        public void GetCreateEntityReplacedDatas(CopyData copyData, bool isOnSelected, SelectedPoint point, bool isReplaceLayer,
            bool removeFilename, ref ReplacedInformation replacedInfo, ref Int16Dictionary replacedCustomPatternNo,
            ref UInt32Dictionary replacedConstructDivisionInfoID,
            ref UInt32Dictionary replacedArticleMarkInfoID,
            ref UInt32Dictionary replacedArticleMarkGroupID,
            ref bool retAddMaterialCandidate)
        {
            retAddMaterialCandidate = false;

            replacedCustomPatternNo = new Int16Dictionary();
            Paste_CreateCustomPattern(copyData.CustomPatternList, replacedCustomPatternNo);
            replacedConstructDivisionInfoID = new UInt32Dictionary();
            Paste_CreateConstructDivision(copyData.ConstructDivisionSetting.Get(), replacedCustomPatternNo, replacedConstructDivisionInfoID);
            replacedArticleMarkInfoID = new UInt32Dictionary();
            replacedArticleMarkGroupID = new UInt32Dictionary();
            bool sameArticleMarkSetting = false;
            // CopyData holds the setting as an entity; its Get() hands the Tools setting (a copy).
            ValleLia.Tools.ArticleMarkSetting copyArticleMarkSetting = copyData.ArticleMarkSetting.Get();
            Paste_CreateArticleMark(copyArticleMarkSetting, replacedArticleMarkInfoID, replacedArticleMarkGroupID,null, ref sameArticleMarkSetting);

            // Construction IDs in the copied article mark infos still point at the source's
            // construct divisions. Each one found in the map is rewritten to the new ID, and the
            // others stay as they are.
            foreach (ArticleMarkInfo info in copyArticleMarkSetting.Infos.Values)
            {
                if (replacedConstructDivisionInfoID.ContainsKey(info.ConstructionID))
                {
                    info.ConstructionID = replacedConstructDivisionInfoID[info.ConstructionID];
                }
            }

            // Set only for a paste onto a selection whose article mark settings match and whose
            // copied settings hold no material candidates. The caller reads the flag through the
            // ref parameter.
            if (isOnSelected && sameArticleMarkSetting && copyArticleMarkSetting.MaterialCandidate.Count == 0)
            {
                retAddMaterialCandidate = true;
            }

            // Copies older than the version compared here have their ArticleMarkLists converted
            // against the drawing's construct division setting and the division map.
            if (copyData.Version < 17235968u)
            {
                foreach (DbEntity entity in copyData.Entities.Values)
                {
                    if (entity is ArticleMarkList articleList)
                    {
                        articleList.Convert(ConstructDivisionSetting, replacedConstructDivisionInfoID);
                    }
                }
            }

            // 置換情報
            replacedInfo = new ReplacedInformation();
            // Groups, layouts, private viewports and document settings are always replaced. Layers
            // are replaced only when the caller asks for it.
            replacedInfo.ReplaceLayer = isReplaceLayer;
            replacedInfo.ReplaceGroup = true;
            replacedInfo.ReplaceLayout = true;
            replacedInfo.ReplacePrivateViewport = true;
            replacedInfo.ReplaceDocumentSettings = true;

            var layout = point.Layout;
            if (layout != null)
            {
                replacedInfo.DefaultLayout = layout.ID;
            }

            replacedInfo.DefaultDocumentSettings = GetDocumentSettingsEntity().ID;

            var viewport = point.Viewport;
            if (viewport != null)
            {
                replacedInfo.PrivateViewportName = viewport.Name;
            }

            // Subsets, purposes and then layers are created in this order, all sharing the same
            // replacedInfo. The layer step runs only with layer replacement.
            Paste_CreateFacilityPartsSubSet(copyData.FacilityEntities, replacedInfo, replacedCustomPatternNo, copyData.Version);
            Paste_CreateFacilityPurpose(copyData.FacilityEntities, replacedInfo, replacedCustomPatternNo, copyData.Version);
            if (isReplaceLayer)
            {
                Paste_CreateLayerEntity(copyData.LayerEntities, copyData.FacilityEntities, "", replacedInfo, replacedCustomPatternNo, null, removeFilename);
            }
            // The flag returned here is needed at the end by
            // SetViewportIDsSameNameForCurrentViewport.
            bool levelDirectStructures = Paste_SetViewportReplacedInfo(copyData.ViewportEntities, replacedInfo);

            CachePartsSheetsCopy(copyData.CachePartsSheets);

            if (copyData.Settings != null)
            {
                // Light distribution data in the copied settings is loaded into a new set, which
                // is then merged into the drawing's data.
                LightDistributionDatas settings = new LightDistributionDatas();
                settings.Load(copyData.Settings);
                LpLightDistributionDatas.Marge(settings);
            }

            // Markers map to their own IDs, so pasted entities keep referring to the same marker
            // IDs.
            foreach (DbEntity entity3 in copyData.MarkerEntities.Values)
            {
                if (entity3 is Marker marker)
                {
                    replacedInfo.SetNewID(marker.ID, marker.ID);
                }
            }

            // Runs last, after every other entry in replacedInfo is filled, using the copy's
            // viewport ID and the pick's viewport.
            SetViewportIDsSameNameForCurrentViewport(replacedInfo, copyData.CopyViewportID, point.Viewport, levelDirectStructures);
        }
        /// <summary>
        /// Applies a paste to the already created newEntities, using the maps from
        /// GetCreateEntityReplacedDatas. The steps run in a fixed order: layers, panel names and
        /// rotation, then the move and ID remapping of each entity, then links, container moves,
        /// floors, scaling and the final fix-ups. The return value is only the layer result from
        /// CreateEntityLayer, and the rest of the paste runs even when that check fails.
        /// </summary>
        public bool CreateEntity(
            CopyData copyData,
            DbEntities newEntities,
            ReplacedInformation replacedInfo,
            Int16Dictionary replacedCustomPatternNo,
            UInt32Dictionary replacedConstructDivisionInfoID,
            UInt32Dictionary replacedArticleMarkInfoID,
            UInt32Dictionary replacedArticleMarkGroupID,
            ValleLia.Math.Point moveVector,
            RotateArg rotateArg,
            SelectedPoint point,
            string baseFloor,
            ValleLia.Drawing.Layer toLayer,
            bool isRedColor,
            int panelViewMode,
            RotateArg billboardRotateArg,
            ScaleArg scaleArg,
            bool isLoadToLibrary,
            bool isOnSelected)
        {
            // A failed layer check does not stop the paste. The result is just returned at the
            // end.
            bool retVal = CreateEntityLayer(toLayer, isRedColor, copyData, newEntities, replacedInfo);

            foreach (KeyValuePair<string, PDFDocument> pdfDoc in copyData.PDFDocuments)
            {
                AddPDFDocument(pdfDoc.Key, pdfDoc.Value);
            }

            ClearInvalidZoneProperty(newEntities);

            ReviceByPanel(newEntities, point, panelViewMode, billboardRotateArg);

            // Rotation comes before the move, so it works on the coordinates the entities had in
            // the source.
            RotateEntities(newEntities, rotateArg);

            MoveArg moveArgL = new MoveArg();
            moveArgL.MoveVector = moveVector;

            ValleLia.Entities.Facility.RefrigerantSizeSetting refrigerantSS = FindEntity(typeof(ValleLia.Entities.Facility.RefrigerantSizeSetting)) as ValleLia.Entities.Facility.RefrigerantSizeSetting;
            ValleLia.Entities.Facility.ArticleMarkSetting articleSetting = FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)) as ValleLia.Entities.Facility.ArticleMarkSetting;
            ValleLia.Entities.Facility.ConstructDivisionSetting constructDivSetting = FindEntity(typeof(ValleLia.Entities.Facility.ConstructDivisionSetting)) as ValleLia.Entities.Facility.ConstructDivisionSetting;

            DbEntities replacedEntities = new DbEntities();

            foreach (DbEntity entity1 in newEntities.Values)
            {
                // Objects of exact type Container are not moved here. Each container later moves
                // its members with the same vector through MoveContainer.
                if (!(entity1.GetType() == typeof(Container)) && entity1 is IMove toMove)
                {
                    toMove.Move(moveArgL);
                }

                // Custom pattern numbers are remapped on every entity, before any type-specific
                // handling.
                entity1.ReplacedPatternNo(replacedCustomPatternNo);

                if (entity1 is ElWire electricProperty)
                {
                    electricProperty.ArticleMarkInfoID = replacedArticleMarkInfoID[electricProperty.ArticleMarkInfoID];
                    electricProperty.ConstructDivisionID = replacedConstructDivisionInfoID[electricProperty.ConstructDivisionID];
                }
                // Wires and wire symbols keep any article mark or construct division ID that has
                // no entry in the maps.
                if (entity1 is ElectricWire wire1)
                {
                    if (replacedArticleMarkInfoID.ContainsKey(wire1.ArticleMarkInfoID))
                    {
                        wire1.ArticleMarkInfoID = replacedArticleMarkInfoID[wire1.ArticleMarkInfoID];
                    }
                    if (replacedConstructDivisionInfoID.ContainsKey(wire1.ConstructDivisionID))
                    {
                        wire1.ReplaceConstructDivisionID(replacedConstructDivisionInfoID[wire1.ConstructDivisionID]);
                    }
                }
                if (entity1 is Machine machineProperty && machineProperty.IsElectricWireSymbol())
                {
                    if (replacedArticleMarkInfoID.ContainsKey(machineProperty.ElectricWireSymbolArticleMarkInfoID))
                    {
                        machineProperty.ElectricWireSymbolArticleMarkInfoID = replacedArticleMarkInfoID[machineProperty.ElectricWireSymbolArticleMarkInfoID];
                    }
                    if (replacedConstructDivisionInfoID.ContainsKey(machineProperty.ElectricWireSymbolConstructDivisionID))
                    {
                        machineProperty.ElectricWireSymbolConstructDivisionID = replacedConstructDivisionInfoID[machineProperty.ElectricWireSymbolConstructDivisionID];
                    }
                }
                // Keeps only the rows whose article mark and construct division both map to
                // nonzero new IDs, together with their details. Example: rows (5,7), (6,8) and
                // (9,7), where 6 has no entry, leave two rows carrying the new IDs of 5/7 and 9/7.
                // The list is then relinked to the drawing's article mark and construct division
                // settings.
                if (entity1 is ArticleMarkList list1)
                {
                    List<uint> newArticleMarkIDs = new List<uint>();
                    List<ArticleMarkDetail> newArticleMarkDetails = new List<ArticleMarkDetail>();
                    List<uint> newConstructDivisionIDs = new List<uint>();
                    for (int i = 0; i < list1.ArticleMarkIDs.Count; i++)
                    {
                        uint newArticleMarkInfoID = 0;
                        uint newConstructDivisionID = 0;
                        uint oldArticleMarkID = list1.ArticleMarkIDs[i];
                        if (replacedArticleMarkInfoID.ContainsKey(oldArticleMarkID))
                        {
                            newArticleMarkInfoID = replacedArticleMarkInfoID[oldArticleMarkID];
                        }
                        uint oldConsDivisionID = list1.ConstructDivisionIDs[i];
                        if (replacedConstructDivisionInfoID.ContainsKey(oldConsDivisionID))
                        {
                            newConstructDivisionID = replacedConstructDivisionInfoID[oldConsDivisionID];
                        }

                        if (newArticleMarkInfoID != 0 && newConstructDivisionID != 0)
                        {
                            newArticleMarkIDs.Add(newArticleMarkInfoID);
                            newArticleMarkDetails.Add(list1.ArticleMarkDetails[i]);
                            newConstructDivisionIDs.Add(newConstructDivisionID);
                        }
                    }
                    list1.SetArticleMarkListIDs(newArticleMarkIDs, newArticleMarkDetails, newConstructDivisionIDs);
                    list1.DeleteLinkageItem("ArticleMarkListLink");
                    list1.AddLinkageItem("ArticleMarkListLink", articleSetting, null, null);
                    list1.DeleteLinkageItem("ArticleMarkListLink2");
                    list1.AddLinkageItem("ArticleMarkListLink2", constructDivSetting, null, null);
                }
                // When the copied refrigerant size setting equals the drawing's and the setting
                // entity exists, the list is relinked to the drawing's setting. Otherwise
                // ConvertToChartEntity is called on the list as a Chart, and the list is deleted.
                if (entity1 is RefrigerantSizeList sizelist1 && copyData.RefrigerantSizeSetting != null)
                {
                    if (copyData.RefrigerantSizeSetting.Equals(RefrigerantSizeSetting) && refrigerantSS != null)
                    {
                        sizelist1.DeleteLinkageItem("RefrigerantSizeListLink");
                        sizelist1.AddLinkageItem("RefrigerantSizeListLink", refrigerantSS, null, null);
                    }
                    else
                    {
                        List<DbEntities> chartList = new List<DbEntities>();
                        ((Chart)sizelist1).ConvertToChartEntity(chartList);
                        sizelist1.Delete();
                    }
                }
                // Only objects of exact type Chart, and only when pasting from another drawing, go
                // through ConvertDataLinkElBoardChartToGeneralChart. A non-null result joins the
                // paste.
                if (entity1.GetType() == typeof(Chart))
                {
                    if (!IsSameDrawingCopyPaste(copyData))
                    {
                        Chart chart = ConvertDataLinkElBoardChartToGeneralChart(entity1 as Chart);
                        if (chart != null)
                        {
                            replacedEntities.Add(chart);
                        }
                    }
                }
                // Linked charts from another drawing are converted to plain charts, and the linked
                // originals are deleted. Within the same drawing they are kept.
                if (entity1 is LinkedChart linkedChart)
                {
                    if (!IsSameDrawingCopyPaste(copyData))
                    {
                        List<DbEntities> newChartList = new List<DbEntities>();
                        Chart newChart = linkedChart.ConvertToChartEntity(newChartList);
                        replacedEntities.Add(newChart);
                        linkedChart.Delete();
                    }
                }
            }
            // New charts are added after the loop, because adding to newEntities while enumerating
            // it is not allowed.
            newEntities.Add(replacedEntities);

            UpdateMarkerShapeLink(newEntities);

            PopInFixtureAndBeamPenetrationArea(newEntities, point);

            // A paste onto a selection links wires to nearby symbols, and symbols to wires, in the
            // picked viewport. Any other paste only moves wire points onto the entities the wires
            // are already linked to.
            if (isOnSelected)
            {
                ConnectElectricWireToFacilityEntity(newEntities, point.Viewport);
                ConnectFacilityEntityToElectricWire(newEntities, point.Viewport, point.SearchEntity);
            }
            else
            {
                AdjustmentPointByElectricWire(newEntities);
            }

            // Deleted entities are removed from each container's member set before the container
            // moves those members by the paste vector.
            Dictionary<uint, DbEntities> cDic = Container.GetContainerEntities(newEntities);
            foreach (uint cKey in cDic.Keys)
            {
                ReviceEntitiesByStatusDelete(cDic[cKey]);
                Container c = FindEntity(cKey) as Container;
                if (c != null)
                {
                    c.MoveContainer(cDic[cKey], moveArgL.MoveVector);
                }
            }
            // Disabled entities are removed before floors, scaling and the later fix-ups see the
            // set.
            ReviceEntitiesByStatusEnable(newEntities);

            // A given baseFloor overrides the floor of every pasted entity, whether or not that
            // entity's base floor is enabled.
            if (!string.IsNullOrEmpty(baseFloor))
            {
                foreach (DbEntity entity in newEntities.Values)
                {
                    if (entity != null)
                    {
                        entity.BaseFloor = baseFloor;
                    }
                }
            }

            // A floor name unknown to the drawing's floor settings is replaced by the current
            // floor. A customised floor name on a route information text is cleared instead.
            // Example: an entity on "3F" pasted into a drawing without "3F" ends up on the current
            // floor.
            foreach (DbEntity entity in newEntities.Values)
            {
                if (entity != null && entity.EnabledBaseFloor && !string.IsNullOrEmpty(entity.BaseFloor))
                {
                    if (!FloorHeightSetting.Contains(entity.BaseFloor))
                    {
                        entity.BaseFloor = FloorHeightSetting.CurrentFloorName;
                    }
                }
                else if (entity is RouteInfomationText infomationText &&
                    !string.IsNullOrEmpty(infomationText.CustomizedBaseFloorName) &&
                    !FloorHeightSetting.Contains(infomationText.CustomizedBaseFloorName))
                {
                    infomationText.CustomizedBaseFloorName = "";
                }
            }

            CreateEntity_ExchangeDiffuserSmokeExhaustAreaIDs(copyData, newEntities);

            // The entities have already moved, so the scale origin is shifted by the same vector.
            // Example: base (100,0,0) with move (50,20,0) scales about (150,20,0).
            if (scaleArg != null)
            {
                scaleArg.BasePoint = scaleArg.BasePoint + moveVector;
                ScaleEntities(newEntities, scaleArg);
            }

            ReviceEntitiesByStatusEnable(newEntities);

            // Only objects of exact type SingleLine have their purposes rebuilt against the
            // drawing's purposes.
            DbEntities singleLines = new DbEntities();
            foreach (DbEntity entity2 in newEntities.Values)
            {
                if (entity2.GetType() == typeof(SingleLine))
                {
                    singleLines.Add(entity2);
                }
            }
            if (singleLines.Count > 0)
            {
                Container.ReplacePurposeMake(FindEntities(typeof(Purpose)), singleLines, null);
            }

            HashSet<uint> targetIDs = new HashSet<uint>();
            foreach (DbEntity entity2 in copyData.FacilityEntities)
            {
                if (!(entity2 is Purpose pp))
                {
                    continue;
                }

                var ret = replacedInfo.GetNewID(pp.ID);
                if (ret == 0)
                {
                    continue;
                }

                if (!(FindEntity(ret) is Purpose newPP))
                {
                    continue;
                }

                if (pp.JointMarkSubSet == newPP.JointMarkSubSet)
                {
                    continue;
                }
                targetIDs.Add(ret);
            }

            // Joint lengths are recomputed for Joint, DuctJoint and FreeJoint instances once all
            // moves and scaling are done.
            foreach (DbEntity entity1 in newEntities.Values)
            {
                if (entity1 is Joint joint)
                {
                    joint.SetSingleLength();
                }
                else if (entity1 is DuctJoint djoint)
                {
                    djoint.SetSingleLength();
                }
                else if (entity1 is FreeJoint fjoint)
                {
                    fjoint.SetSingleLength();
                }
            }

            // Purpose reconciliation runs after moves and scaling. Library loads also reset
            // single-line pen values that match the layer.
            AddLayerPurpose(newEntities, isLoadToLibrary);

            UpdateRouteInfomationText(newEntities);

            string convertedVersion = "";
            ConvertForLibraryPaste(copyData.Version, newEntities, ref convertedVersion);

            SubSetOutSizeToCardboardDuctOrRefrigerantPipe(copyData.Version, newEntities);

            SetSingleLineSetting(newEntities, true, true, true, true, true);

            RegisterForInterference(newEntities);

            ValleLia.Entities.Facility.ArticleMarkSetting currentArticleSetting = (ValleLia.Entities.Facility.ArticleMarkSetting)FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting));
            // ペースト時に部品種別位置に應じた配線材料を格納する
            Paste_ReflectWiringMaterialByPartsSubSet(copyData.FacilityEntities, replacedInfo, newEntities, currentArticleSetting);

            // Board management entries are carried over only for a paste onto a selection, from
            // the copy's board info built with the copy's board type setting.
            if (isOnSelected)
            {
                UpdateBoardManagementInfo(replacedInfo, newEntities, copyData.ElectricBoardManagementInfo.GetElectricBoardManagementInfo(copyData.ElectricBoardTypeSetting.Get()));
            }

            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// Clears the smoke exhaust area ID of every pasted smoke-exhaust diffuser, so none stays
        /// tied to an area ID.
        /// </summary>
        private void CreateEntity_ExchangeDiffuserSmokeExhaustAreaIDs(CopyData copyData, DbEntities newEntities)
        {
            foreach (var ent in newEntities.Values)
            {
                if (ent is ISmokeExhaustDiffuser sed)
                {
                    sed.SmokeExhaustAreaID = 0;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// True only when the copy's settings and this drawing both carry a non-empty "CopyDataID"
        /// and the two strings are equal. A copy without settings, or with either ID empty, counts
        /// as coming from another drawing.
        /// </summary>
        public bool IsSameDrawingCopyPaste(CopyData copyData)
        {
            var sourceDataID = copyData.Settings?.get_String("CopyDataID");
            var drawingID = this.Parameters.get_String("CopyDataID");
            if (!string.IsNullOrEmpty(sourceDataID) && !string.IsNullOrEmpty(drawingID))
            {
                var ret = sourceDataID == drawingID;
                GC.KeepAlive(this);
                return ret;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// True when any entity's layer is not shown on the pick's drawing surface, which is the
        /// viewport when there is one and otherwise the layout. Returns at the first hidden entity.
        /// </summary>
        public bool ContainsHiddenEntityByLayer(SelectedPoint point, DbEntities entities)
        {
            Viewport vp = point.Viewport;
            IDrawingSurface surface;
            if (vp != null)
            {
                surface = vp as IDrawingSurface;
            }
            else
            {
                surface = point.Layout as IDrawingSurface;
            }

            foreach (DbEntity entity in entities)
            {
                if (entity is Entity ent && IsLayerDisplay(ent.LayerID, surface) == false)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// True when an entity with an enabled, non-empty base floor is hidden by the viewport's
        /// floor mask. Without a viewport the result is false, and entities without a base floor
        /// never count.
        /// </summary>
        public bool ContainsHiddenEntityByFloor(SelectedPoint point, DbEntities entities)
        {
            {
                var viewport = point.Viewport;
                if (viewport == null)
                {
                    return false;
                }

                foreach (var item in entities)
                {
                    if (item is Entity ent && ent.EnabledBaseFloor && !string.IsNullOrEmpty(ent.BaseFloor) &&
                        !viewport.FloorMask.IsDisplay(ent.LayerID, ent.BaseFloor))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Widens a selection to whole modules and returns it grouped by container. Every module
        /// entity pulls in its module's entities, unless it was already gathered through another
        /// member, and the original set is added afterwards. GetContainerEntities splits the
        /// result: module entities come back through the ref parameter. Each container's share is
        /// passed to IncreaseOrDecreaseByModule before it joins the result.
        /// </summary>
        protected DbEntities FindModuleEntities(DbEntities ents)
        {
            DbEntities tempEntities = new DbEntities();
            foreach (DbEntity entity1 in ents)
            {
                if (entity1.IsModule && !tempEntities.Contains(entity1.ID))
                {
                    tempEntities.Add(entity1.GetModuleEntities());
                }
            }
            tempEntities.Add(ents);

            DbEntities moduleEntities = null;
            Dictionary<uint, DbEntities> dicEntities = Container.GetContainerEntities(tempEntities, ref moduleEntities);

            DbEntities returnEntities = new DbEntities();
            returnEntities.Add(moduleEntities);

            foreach (uint contID in dicEntities.Keys)
            {
                if (FindEntity(contID) is Container container)
                {
                    container.IncreaseOrDecreaseByModule(dicEntities[contID]);
                }
                returnEntities.Add(dicEntities[contID]);
            }
            GC.KeepAlive(this);
            return returnEntities;
        }

        /// <summary>
        /// Removes from ents every member of any container whose share holds a module entity.
        /// Example: container 7 with routes 1 and 2 and module 3 loses all three, while container 8
        /// without a module keeps its members. Containers whose ID finds no Container are left as
        /// they are.
        /// </summary>
        protected void RemoveModuleEntities(DbEntities ents)
        {
            Dictionary<uint, DbEntities> originEntities = Container.GetContainerEntities(ents);
            foreach (uint originContID in originEntities.Keys)
            {
                if (FindEntity(originContID) is Container)
                {
                    foreach (DbEntity entity in originEntities[originContID].Values)
                    {
                        if (entity.IsModule)
                        {
                            // モジュールは新規配置出来ない
                            foreach (DbEntity removeEnt in originEntities[originContID].Values)
                            {
                                ents.Remove(removeEnt.ID);
                            }
                            break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the sleeves from the list that some route in ents passes through, and records a
        /// FindSleeveInfo for each when findSleeveInfos is given. A matched sleeve leaves the
        /// working copy, so it goes to the first matching route in ents and never to a later one.
        /// The caller's list is not changed.
        /// </summary>
        protected DbEntities FindSleeveEntitiesByRoutes(List<DbEntity> sleeves, DbEntities ents, bool enableVertical, FindSleeveInfos findSleeveInfos)
        {
            List<DbEntity> tempSleeves = new List<DbEntity>();
            tempSleeves.AddRange(sleeves);
            DbEntities returnEntities = new DbEntities();
            foreach (DbEntity entity1 in ents)
            {
                if (entity1 is FacilityEntity newRoute && newRoute.IsRoute())
                {
                    ContainerNode rtNode = newRoute.GetContainerNode();

                    // Routes without a container node have no line to test and are skipped.
                    if (rtNode == null)
                    {
                        continue;
                    }

                    Line rtLine = rtNode.Movement.GetLine();
                    for (int i = 0; i < tempSleeves.Count; i++)
                    {
                        if (((IMoveSleeveWithRoute)tempSleeves[i]).SleeveContainsRoute(rtLine.S, rtLine.E) &&
                            FindSleeveEntitiesByRoute_AddSleeveInfo(tempSleeves[i], rtNode.ID, rtLine, enableVertical, findSleeveInfos))
                        {
                            returnEntities.Add(tempSleeves[i]);
                            tempSleeves.RemoveAt(i);
                            // Stepping back one index keeps the loop on the element that moved
                            // into slot i after RemoveAt.
                            i--;
                        }
                    }
                }
            }


            GC.KeepAlive(this);
            return returnEntities;
        }

        /// <summary>
        /// Tests every IMoveSleeveWithRoute entity in the drawing.
        /// </summary>
        protected DbEntities FindSleeveEntitiesByRoutes(DbEntities ents, bool enableVertical, FindSleeveInfos findSleeveInfos)
        {
            List<DbEntity> sleeves = new List<DbEntity>();
            foreach (DbEntity sleeve in get_Entities(typeof(IMoveSleeveWithRoute)))
            {
                sleeves.Add(sleeve);
            }
            GC.KeepAlive(this);
            return FindSleeveEntitiesByRoutes(sleeves, ents, enableVertical, findSleeveInfos);
        }

        /// <summary>
        /// Finds the sleeves without recording any positions.
        /// </summary>
        protected DbEntities FindSleeveEntitiesByRoutes(DbEntities ents, bool enableVertical)
        {
            return FindSleeveEntitiesByRoutes(ents, enableVertical, null);
        }

        /// <summary>
        /// Where a route crossed a sleeve at the time the sleeve was found. ID is the sleeve's ID,
        /// SleevePlane passes through the sleeve's midpoint, and RoutePoint is the route's crossing
        /// of that plane.
        /// </summary>
        public class FindSleeveInfo
        {
            public uint ID;
            public ValleLia.Math.Plane SleevePlane;
            public ValleLia.Math.Point RoutePoint;
        }

        /// <summary>
        /// FindSleeveInfo lists keyed by route ID, because one route may cross several sleeves.
        /// </summary>
        public class FindSleeveInfos : Dictionary<uint, List<FindSleeveInfo>>
        {
        }

        /// <summary>
        /// Moves each sleeve by the shift of the route's crossing with the sleeve plane. A sleeve
        /// linked to several routes moves only once. A non-empty valvavanVector limits the move to that
        /// direction.
        /// </summary>
        protected void MoveSleeveEntitiesByRoutes(FindSleeveInfos findSleeveInfos, ValleLia.Math.Point valvavanVector)
        {
            // Holds the IDs of sleeves already moved, so a sleeve shared by several routes moves
            // with the first route that the key enumeration reaches.
            UInt32Collection movedList = new UInt32Collection();
            foreach (uint id in findSleeveInfos.Keys)
            {
                List<FindSleeveInfo> infos = findSleeveInfos[id];
                // Route IDs that no longer name a route, and routes without a container node, move
                // none of their sleeves. Those sleeves stay unmarked and can still move with a
                // later route.
                if (FindEntity(id) is FacilityEntity fEntity && fEntity.IsRoute())
                {
                    ContainerNode containerNode = fEntity.GetContainerNode();
                    if (containerNode != null)
                    {
                        Line routeLine = containerNode.Movement.GetLine();
                        foreach (FindSleeveInfo info in infos)
                        {
                            if (!movedList.Contains(info.ID))
                            {
                                var vLine = routeLine.Vector;
                                // The move is the new crossing minus the recorded one. Example:
                                // the recorded crossing was (0,0,0) and the moved route now meets
                                // the plane at (0,100,0), so the sleeve moves by (0,100,0).
                                ValleLia.Math.Point newPoint = info.SleevePlane.Project(routeLine.S, vLine) - info.RoutePoint;
                                if (!valvavanVector.IsEmpty())
                                {
                                    // The move is replaced by valvavanVector multiplied by what
                                    // Point.Valvavan returns for the move and that vector, so the
                                    // result is a multiple of valvavanVector.
                                    newPoint = valvavanVector * ValleLia.Math.Point.Valvavan(newPoint, valvavanVector);
                                }
                                if (FindEntity(info.ID) is IMove move)
                                {
                                    MoveArg arg = new MoveArg();
                                    arg.MoveVector = newPoint;
                                    move.Move(arg);
                                }
                                movedList.Add(info.ID);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Decides whether a sleeve belongs to a route and records where the route crosses it. It
        /// rejects sleeves that are not IRoute or not IMoveSleeveWithRoute, vertical sleeves when
        /// enableVertical is false, and sleeves that do not contain the route line. With
        /// findSleeveInfos given, the plane and the crossing are appended to that route's list.
        /// Without it, the sleeve is accepted but nothing is recorded.
        /// </summary>
        private bool FindSleeveEntitiesByRoute_AddSleeveInfo(DbEntity sleeve, uint routeID, Line routeLine, bool enableVertical, FindSleeveInfos findSleeveInfos)
        {
            FindSleeveInfo info = null;
            if (!(sleeve is IRoute))
            {
                return false;
            }

            IRoute sleeve2 = (IRoute)sleeve;

            // A sleeve whose axis runs parallel to Z counts as vertical.
            if (!enableVertical && ValleLia.Math.Point.IsParallel(sleeve2.EndPoint - sleeve2.StartPoint, ValleLia.Math.Point.ZVector))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!(sleeve is IMoveSleeveWithRoute))
            {
                return false;
            }

            IMoveSleeveWithRoute move = (IMoveSleeveWithRoute)sleeve;

            if (!move.SleeveContainsRoute(routeLine.S, routeLine.E))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (findSleeveInfos != null)
            {
                info = new FindSleeveInfo();
                var rte = sleeve2.EndPoint;
                // The plane passes through the sleeve's midpoint. Example: start (0,0,0) and end
                // (0,0,200) give (0,0,100).
                info.SleevePlane.Point = (sleeve2.StartPoint + rte) * 0.5;

                // Sets the plane normal. Plane-shaped fire compartment parts face along the route,
                // other fire compartment shapes use their YVector, and any other sleeve faces
                // along its own axis.
                if (sleeve is ValleLia.Entities.Architecture.FireCompartmentParts parts)
                {
                    if (parts.Shape == FireCompartmentParts.ShapeType.Plane)
                    {
                        var vec = routeLine.Vector;
                        info.SleevePlane.Normal = vec;
                    }
                    else
                    {
                        var yVector = parts.YVector;
                        info.SleevePlane.Normal = yVector;
                    }
                }
                else
                {
                    var start = sleeve2.StartPoint;
                    var unitVector = (sleeve2.EndPoint - start).UnitVector();
                    info.SleevePlane.Normal = unitVector;
                }
                info.ID = sleeve.ID;

                var lVector = routeLine.Vector;
                // The route's start point is projected along the route direction onto the plane.
                // MoveSleeveEntitiesByRoutes later compares this crossing with the new one.
                ValleLia.Math.Point projectPoint = info.SleevePlane.Project(routeLine.S, lVector);
                info.RoutePoint = projectPoint;

                List<FindSleeveInfo> infos = null;
                if (!findSleeveInfos.TryGetValue(routeID, out infos))
                {
                    infos = new List<FindSleeveInfo>();
                    findSleeveInfos[routeID] = infos;
                }
                infos.Add(info);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Returns the route entities in the drawing whose line lies inside one of the sleeves
        /// found in ents. With no sleeves the result is empty and no containers are scanned.
        /// </summary>
        protected DbEntities FindRouteEntitiesBySleeves(DbEntities ents)
        {
            List<IMoveSleeveWithRoute> sleeves = new List<IMoveSleeveWithRoute>();
            foreach (DbEntity ent in ents)
            {
                if (ent is IMoveSleeveWithRoute move)
                {
                    sleeves.Add(move);
                }
            }

            DbEntities routes = new DbEntities();
            if (sleeves.Count == 0)
            {
                GC.KeepAlive(this);
                return routes;
            }

            foreach (DbEntity ent in FindEntities(typeof(Container)))
            {
                if (!(ent is Container container))
                {
                    continue;
                }

                foreach (ContainerNode node in container.GetAllNodes())
                {
                    if (!node.IsRoute())
                    {
                        continue;
                    }

                    Line route = node.Movement.GetLine();
                    foreach (IMoveSleeveWithRoute move in sleeves)
                    {
                        if (!move.SleeveContainsRoute(route.S, route.E))
                        {
                            continue;
                        }

                        // Nodes whose ID finds no entity are passed over.
                        DbEntity ent2 = FindEntity(node.ID);
                        if (ent2 != null)
                        {
                            routes.Add(ent2);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return routes;
        }

        /// <summary>
        /// Gives newly created facility entities the GUID, and the Paint, of a neighbour whose GUID
        /// is listed in guidList. It skips entities not being created, entities without GUID
        /// support, and entities that already hold a listed GUID. Parts try, in turn, the
        /// branch-side route for branch shapes, the flange across a proxy for notch flanges, bend
        /// routes for bend nodes, and then joint-node neighbours. Routes try bend routes or their
        /// nodes. Entities still unresolved are retried below.
        /// </summary>
        protected void SetAutoGenerationJointGUID(StringCollection guidList)
        {
            List<FacilityEntity> targetFEnts = new List<FacilityEntity>();
            List<DbEntity> targetEnts = new List<DbEntity>();
            foreach (DbEntity entity in Entities)
            {
                if (!entity.IsStatusCreate)
                {
                    continue;
                }
                if (!entity.EnableGUID)
                {
                    continue;
                }
                FacilityEntity fEntity = entity as FacilityEntity;
                if (fEntity == null)
                {
                    continue;
                }
                if (guidList.Contains(fEntity.GUID))
                {
                    continue;
                }
                if (!fEntity.IsRoute())
                {
                    ContainerNode containerNode = fEntity.GetContainerNode();
                    if (containerNode != null)
                    {
                        // Parts whose shape type starts with "B" take the GUID of the entity at
                        // branch side 0, even when that GUID is not in guidList.
                        if (fEntity.PartsShapeType.StartsWith("B"))
                        {
                            if (containerNode.GetRouteNodeOfBranchSide(0) != null)
                            {
                                FacilityEntity tee = FindEntity(containerNode.GetRouteNodeOfBranchSide(0).ID) as FacilityEntity;
                                if (tee != null)
                                {
                                    entity.GUID = tee.GUID;
                                    fEntity.Paint = tee.Paint;
                                    continue;
                                }
                            }
                        }
                        else if (fEntity.IsFlange() && containerNode.Movement.IsNotch())
                        {
                            // A notch flange whose main node is a proxy looks across the proxy for
                            // another notch flange that has a listed GUID.
                            ContainerNode main = containerNode.GetMainNode();
                            if (main.Movement.IsProxy())
                            {
                                ContainerNode proxy = main.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
                                if (proxy != null && proxy.Movement.IsNotch() && proxy.ID != 0)
                                {
                                    FacilityEntity nNotch = FindEntity(proxy.ID) as FacilityEntity;
                                    if (nNotch != null && nNotch.IsFlange() && guidList.Contains(nNotch.GUID))
                                    {
                                        fEntity.GUID = nNotch.GUID;
                                        fEntity.Paint = nNotch.Paint;
                                        continue;
                                    }
                                }
                            }
                        }

                        // A bend node always ends its handling here, whether or not a bend route
                        // had a listed GUID, so bend parts are never retried.
                        if (containerNode.IsBendNode())
                        {
                            foreach (DbEntity bendEntity in fEntity.GetBendRouteEntities())
                            {
                                if (guidList.Contains(bendEntity.GUID))
                                {
                                    fEntity.GUID = bendEntity.GUID;

                                    if (bendEntity is Entity parts)
                                    {
                                        fEntity.Paint = parts.Paint;
                                    }
                                    break;
                                }
                            }
                            continue;
                        }

                        // Parts that no neighbour can resolve yet wait for the retry loop.
                        if (!SetGUIDByJointNode(fEntity, containerNode, guidList))
                        {
                            targetFEnts.Add(fEntity);
                        }
                    }
                }
                else
                {
                    // A route that is part of a bend with other routes takes the first listed GUID
                    // among them, and it is not retried when none is listed. A lone route searches
                    // along its nodes and is retried if that fails.
                    var entTemps = fEntity.GetBendRouteEntities();
                    if (entTemps.Count > 1)
                    {
                        foreach (DbEntity bendEntity in entTemps)
                        {
                            if (guidList.Contains(bendEntity.GUID))
                            {
                                fEntity.GUID = bendEntity.GUID;

                                Entity fent = bendEntity as Entity;
                                if (fent == null)
                                {
                                    // The GUID is still taken when the bend entity is not an
                                    // Entity. Only the Paint copy is skipped.
                                    break;
                                }
                                fEntity.Paint = fent.Paint;
                                break;
                            }
                        }
                    }
                    else if (entTemps.Count == 1)
                    {
                        if (!SetGUIDByNode(entity, guidList))
                        {
                            targetEnts.Add(entity);
                        }
                    }
                }
            }

            // Each pass tries every pending entity. A copied GUID is by construction already in
            // guidList, so an entity resolved in one pass becomes a source for its neighbours in
            // the next. Passes continue while any attempt succeeds, up to the number of pending
            // entities plus one. Example: three pending parts in a chain get four passes, enough
            // to resolve one link per pass.
            if (targetFEnts.Count > 0 || targetEnts.Count > 0)
            {
                //１回では駄目かもしれないので再試行しても無理なら失敗
                int maxTime = targetFEnts.Count + targetEnts.Count + 1;
                int time = 0;
                bool ret;
                do
                {
                    ret = false;//すべての試行に失敗したら失敗終了。
                    foreach (FacilityEntity fEntity in targetFEnts)
                    {
                        // Entities resolved in an earlier pass are skipped.
                        if (guidList.Contains(fEntity.GUID))
                        {
                            continue;
                        }
                        ContainerNode containerNode = fEntity.GetContainerNode();
                        ret |= SetGUIDByJointNode(fEntity, containerNode, guidList);
                    }

                    foreach (DbEntity entity in targetEnts)
                    {
                        if (guidList.Contains(entity.GUID))
                        {
                            continue;
                        }
                        ret |= SetGUIDByNode(entity, guidList);
                    }

                    time++;
                    //１回も処理できなかったら失敗
                } while (ret && time < maxTime);
            }

            // In debug mode, each entity still without a listed GUID is reported with its name and
            // ID.
            if (Application.Debug)
            {
                foreach (FacilityEntity fEntity in targetFEnts)
                {
                    if (!guidList.Contains(fEntity.GUID))
                    {
                        string strState = "：";
                        Application.Message.Debug("GUIDが更新できなかった継手：" + fEntity.Appellation + strState + fEntity.ID);
                    }
                }

                foreach (DbEntity en in targetEnts)
                {
                    if (!guidList.Contains(en.GUID))
                    {
                        string strState = "：";
                        Application.Message.Debug("GUIDが更新できなかったルート：" + en.Appellation + strState + en.ID);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Searches from a route's node toward the main node on the other side, first past the
        /// node's first branch and then past its parent. In each direction it takes the first node
        /// whose entity has a listed GUID. GUIDs of non-route entities take precedence over those
        /// of routes, and when several are found the list is sorted and its first string is used.
        /// The node needs both a parent and a first branch, and entity must be a FacilityEntity.
        /// </summary>
        private bool SetGUIDByNode(DbEntity entity, StringCollection guidList)
        {
            bool ret = false;
            FacilityEntity fEntity = entity as FacilityEntity;
            ContainerNode containerNode = fEntity.GetContainerNode();
            if (containerNode != null)
            {
                List<string> singleGUIDList = new List<string>();
                List<string> steelGUIDList = new List<string>();
                List<PaintFlags> paints = new List<PaintFlags>();
                List<PaintFlags> ptmp = new List<PaintFlags>();
                if (containerNode.Parent != null && containerNode.get_Branch(0) != null)
                {
                    List<ContainerNode> nodes = containerNode.GetNodesToMainNodeOfOtherNodeSide(containerNode.get_Branch(0));
                    // Runs twice: the first pass uses the node list toward the first branch, and
                    // the list is then replaced by the one toward the parent for the second pass.
                    for (uint i = 2; i > 0; i--)
                    {
                        foreach (ContainerNode node in nodes)
                        {
                            FacilityEntity nEntity = FindEntity(node.ID) as FacilityEntity;
                            if (nEntity != null && guidList.Contains(nEntity.GUID))
                            {
                                if (!nEntity.IsRoute())
                                {
                                    singleGUIDList.Add(nEntity.GUID);
                                    paints.Add(nEntity.Paint);
                                }
                                else
                                {
                                    steelGUIDList.Add(nEntity.GUID);
                                    ptmp.Add(nEntity.Paint);
                                }
                                break;
                            }
                        }
                        nodes = containerNode.GetNodesToMainNodeOfOtherNodeSide(containerNode.Parent);
                    }
                }

                if (singleGUIDList.Count == 1)
                {
                    entity.GUID = singleGUIDList[0];
                    fEntity.Paint = paints[0];
                    ret = true;
                }
                else if (singleGUIDList.Count > 1)
                {
                    singleGUIDList.Sort();
                    entity.GUID = singleGUIDList[0];
                    fEntity.Paint = paints[0];
                    ret = true;
                }
                else if (steelGUIDList.Count > 0)
                {
                    steelGUIDList.Sort();
                    entity.GUID = steelGUIDList[0];
                    fEntity.Paint = ptmp[0];
                    ret = true;
                }
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// A notch node tries its main node's entity first. Otherwise the first route node, in
        /// index order, whose entity has a listed GUID supplies the GUID and Paint. Returns false
        /// when neither source has one.
        /// </summary>
        private bool SetGUIDByJointNode(FacilityEntity fentity, ContainerNode node, StringCollection guidList)
        {
            if (node.Movement.IsNotch())
            {
                ContainerNode main = node.GetMainNode();
                FacilityEntity nent = FindEntity(main.ID) as FacilityEntity;
                if (nent != null && guidList.Contains(nent.GUID))
                {
                    fentity.GUID = nent.GUID;
                    fentity.Paint = nent.Paint;

                    GC.KeepAlive(this);
                    return true;
                }
            }

            for (int i = 0; i < node.NodeCount; i++)
            {
                ContainerNode searchNode = node.GetRouteNode(i);
                if (searchNode != null)
                {
                    FacilityEntity nent = FindEntity(searchNode.ID) as FacilityEntity;
                    if (nent != null && guidList.Contains(nent.GUID))
                    {
                        fentity.GUID = nent.GUID;
                        fentity.Paint = nent.Paint;
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Goes through the parts in order, and each part tries ConvertPartsBetweenNearShapes
        /// against the parts kept so far. A part that converts against one of them is not kept; the
        /// others are kept for later parts to compare with. Example: for A, B and C where B
        /// converts against A, A and C are kept, and C is tested against A only.
        /// </summary>
        protected void ConvertPartsBetweenNearShapes(List<UserPart> userPartList)
        {
            List<UserPart> retUserParts = new List<UserPart>();
            List<UserPart> userParts = new List<UserPart>();
            userParts.AddRange(userPartList);
            while (userParts.Count != 0)
            {
                UserPart userParen = userParts[0];
                bool converted = false;
                for (int i = 0; i < retUserParts.Count; i++)
                {
                    UserPart userL = retUserParts[i];
                    if (userParen.ConvertPartsBetweenNearShapes((Entity)userL))
                    {
                        converted = true;
                        break;
                    }
                }
                if (!converted)
                {
                    retUserParts.Add(userParen);
                }
                userParts.RemoveAt(0);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns a route's support spacing, antiseismic or normal and vertical or horizontal, as
        /// the route itself reports it. A route ID that finds nothing gives 0, which
        /// GetSupportCreateRoutePoints reads as no spacing. The horizontal form always asks for the
        /// Route type with the fixed extra arguments -1, -1 and false.
        /// </summary>
        protected double GetRouteInterval(uint routeID, bool antiseismicSupport, bool vertical, bool isSupportOnlyOne)
        {
            double size;
            FacilityEntity route = (FacilityEntity)FindEntity(routeID);
            if (route == null)
            {
                return 0;
            }

            if (antiseismicSupport)
            {
                if (vertical)
                {
                    size = route.GetSupportIntervalV(SupportIntervalItem.SupportType.Antiseismic);
                    GC.KeepAlive(this);
                    return size;
                }
                size = route.GetSupportIntervalH(SupportIntervalItem.SupportType.Antiseismic, SupportIntervalItem.SupportHorizontalType.Route, isSupportOnlyOne, -1, -1, false);
                GC.KeepAlive(this);
                return size;
            }

            if (vertical)
            {
                size = route.GetSupportIntervalV(SupportIntervalItem.SupportType.Normal);
                GC.KeepAlive(this);
                return size;
            }
            size = route.GetSupportIntervalH(SupportIntervalItem.SupportType.Normal, SupportIntervalItem.SupportHorizontalType.Route, isSupportOnlyOne, -1, -1, false);
            GC.KeepAlive(this);
            return size;
        }

        /// <summary>
        /// Horizontal spacing measured from joints, used for the supports placed next to joints.
        /// Returns 0 when the route is missing.
        /// </summary>
        protected double GetJointInterval(uint routeID, bool antiseismicSupport, bool isSupportOnlyOne)
        {
            double size;

            FacilityEntity route = (FacilityEntity)FindEntity(routeID);
            if (route == null)
            {
                return 0;
            }

            if (antiseismicSupport)
            {
                size = route.GetSupportIntervalH(SupportIntervalItem.SupportType.Antiseismic, SupportIntervalItem.SupportHorizontalType.Joint, isSupportOnlyOne, -1, -1, false);
                GC.KeepAlive(this);
                return size;
            }

            size = route.GetSupportIntervalH(SupportIntervalItem.SupportType.Normal, SupportIntervalItem.SupportHorizontalType.Joint, isSupportOnlyOne, -1, -1, false);
            GC.KeepAlive(this);
            return size;
        }

        /// <summary>
        /// Horizontal spacing of the Edge type. Returns 0 when the route is missing.
        /// </summary>
        protected double GetEdgeInterval(uint routeID, bool antiseismicSupport, bool isSupportOnlyOne)
        {
            double size;

            FacilityEntity route = (FacilityEntity)FindEntity(routeID);
            if (route == null)
            {
                return 0;
            }

            if (antiseismicSupport)
            {
                size = route.GetSupportIntervalH(SupportIntervalItem.SupportType.Antiseismic, SupportIntervalItem.SupportHorizontalType.Edge, isSupportOnlyOne, -1, -1, false);
                GC.KeepAlive(this);
                return size;
            }

            size = route.GetSupportIntervalH(SupportIntervalItem.SupportType.Normal, SupportIntervalItem.SupportHorizontalType.Edge, isSupportOnlyOne, -1, -1, false);
            GC.KeepAlive(this);
            return size;
        }

        /// <summary>
        /// Each entity is passed to DeleteSupport. Anything that is not a Support arrives there as
        /// null and is skipped.
        /// </summary>
        protected void DeleteSupports(DbEntities supports)
        {
            foreach (DbEntity entity in supports)
            {
                DeleteSupport(entity as Support);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Deletes existing supports that stand where support stands, checking only supports linked
        /// to the routes that support is linked to. Two supports coincide when their base points
        /// project to nearly the same point on support's WidthLine. Unless support spans several
        /// routes, support's base point must also project onto the other support's HeightLine.
        /// Supports being created or deleted are never removed, and deletion waits until all
        /// matches are collected.
        /// </summary>
        protected void DeleteSupport(Support support)
        {
            if (support == null)
            {
                return;
            }

            DbEntities routes = support.GetLinkedRouteEntities();
            if (routes == null || routes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            Rectangle movePickRect = support.GetSupportRectangle();

            DbEntities dels = new DbEntities();
            foreach (DbEntity entity in routes)
            {
                List<uint> routeIDs = entity.GetLinkedList();
                if (routeIDs == null || routeIDs.Count == 0)
                {
                    continue;
                }

                foreach (uint index in routeIDs)
                {
                    if (!(FindEntity(index) is Support testSupport))
                    {
                        continue;
                    }

                    if (testSupport.IsStatusCreate || testSupport.IsStatusDelete)
                    {
                        continue;
                    }
                    bool retVal = false;
                    var testPoint = testSupport.BasePoint;
                    ValleLia.Math.Point pointS = movePickRect.WidthLine.Project(testPoint);
                    var basePoint = support.BasePoint;
                    ValleLia.Math.Point pointE = movePickRect.WidthLine.Project(basePoint);

                    if (pointE.IsNear(pointS))
                    {
                        if (!support.IsEnabledSupportMultiRoute())
                        {
                            Rectangle testRect;
                            // The other support's rectangle comes from GetSupportRectangle(true),
                            // unless that support spans several routes.
                            if (testSupport.IsEnabledSupportMultiRoute())
                            {
                                testRect = testSupport.GetSupportRectangle();
                            }
                            else
                            {
                                testRect = testSupport.GetSupportRectangle(true);
                            }
                            var basePoint2 = support.BasePoint;
                            ValleLia.Math.Point pointD = testRect.HeightLine.Project(basePoint2);
                            retVal = testRect.HeightLine.IsOnLine(pointD);
                        }
                        else
                        {
                            retVal = true;
                        }
                    }
                    if (retVal)
                    {
                        dels.Add(testSupport);
                    }
                }
            }
            foreach (DbEntity entity in dels)
            {
                entity.Delete();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates a support for a route at createPoint from a fixed parts ID, aligned to the X
        /// axis with Z up at scale 1, and links it to the route. Returns null when the route is
        /// missing, is not a route or has no size. It also returns null when the parts item is not
        /// in the cache or the created entity is not a Support.
        /// </summary>
        protected virtual Support CreateSupport(uint routeID, ValleLia.Math.Point createPoint, ValleLia.Math.Matrix rotateMatrix, SupportInsulationMode insulationMode, ref UInt32Collection supportRouteList)
        {
            Support support;

            FacilityEntity routeE = FindEntity(routeID) as FacilityEntity;
            if (routeE == null || !routeE.IsRoute() || routeE.Size == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            PartsID id = new PartsID("2-03-10-02-110", "100", "1000W");
            PartsItem item = CachePartsSheets.GetPartsItem(id.GetPartsIDByLanguage());
            if (item == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            PartsFolder pfolder2 = item.ParentFolder;
            support = CreateEntity(pfolder2.DllName, pfolder2.ClassName) as Support;
            if (support == null)
            {
                return null;
            }

            support.EntityTypeName = item.ParentFolder.EntityTypeName;
            support.SetPartsID(item.PartsID, item.SheetRevisionID);
            ValleLia.Math.Point pnt3 = ValleLia.Math.Point.ZVector;
            ValleLia.Math.Point pnt2 = ValleLia.Math.Point.XVector;
            PartsAlignmentInfo infoL = new PartsAlignmentInfo();
            infoL.Point = createPoint;
            infoL.Vector = pnt2;
            infoL.Normal = pnt3;
            infoL.Scale = 1;
            support.PartsAlignmentInfo = infoL;

            support.Single = false;

            support.NonAggregate = true;

            support.AddSupportRouteEntityLink(routeID, true);
            GC.KeepAlive(this);
            return support;
        }

        /// <summary>
        /// Same as the five-argument form, without asking for the route list.
        /// </summary>
        protected Support CreateSupport(uint routeID, ValleLia.Math.Point createPoint, ValleLia.Math.Matrix rotateMatrix, SupportInsulationMode insulationMode)
        {
            UInt32Collection dummy = null;
            return CreateSupport(routeID, createPoint, rotateMatrix, insulationMode, ref dummy);
        }

        /// <summary>
        /// Collects insert points for the span between two picked route points. It builds the
        /// support system with single-route supports, joint supports included and the insert
        /// settings, then adds the insert points of every damper met on the way. The supports built
        /// here only serve to yield points, and CancelUpdateEntities follows once the points are
        /// gathered. allInsertPoints must already exist, since points are added to it.
        /// </summary>
        protected void GetInsertPointsSystem(uint startID, ValleLia.Math.Point startPoint, uint endID, ValleLia.Math.Point endPoint, bool antiseismicSupport, bool vertical, InsertCreateSettings insertSettings, ref ValleLia.Math.PointArray allInsertPoints)
        {
            DbEntities dampers = new DbEntities();
            ValleLia.Math.Matrix rotateMatrix = ValleLia.Math.Matrix.Identity;
            CreateSupportSystem(
                startID,
                startPoint,
                endID,
                endPoint,
                rotateMatrix,
                SupportInsulationMode.Off,
                antiseismicSupport,
                vertical,
                false, true,
                null, null,
                insertSettings,
                ref allInsertPoints,
                ref dampers);
            foreach (DbEntity entity in dampers)
            {
                if (entity is Damper damper)
                {
                    var points = damper.GetInsertPoints(insertSettings);
                    if (points != null && points.Count > 0)
                    {
                        allInsertPoints.Add(points);
                    }
                }
            }
            CancelUpdateEntities();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds supports between startSupport and endSupport along the route path that links
        /// them. Horizontal paths first get supports next to joints, and then supports are spaced
        /// along the path by the route intervals. Each new support's route list goes into
        /// routeIDsOfSupports under the support's ID when that map is given. With insertSettings,
        /// the insert points of all supports, both end supports included, are added to
        /// allInsertPoints, and dampers met at joints are collected.
        /// </summary>
        protected DbEntities CreateSupportSystem(Support startSupport, Support endSupport, uint startRouteID, uint endRouteID, ValleLia.Math.Matrix rotateMatrix, SupportInsulationMode insulationMode, bool antiseismicSupport, bool vertical, bool enabledSupportMultiRoute, bool ignoreSupport, SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute, Dictionary<uint, UInt32Collection> routeIDsOfSupports, InsertCreateSettings insertSettings,
            ref ValleLia.Math.PointArray allInsertPoints, ref DbEntities dampers)
        {
            SupportNeighborTerminal supportNeighborTerminal;
            FacilityEntity route;
            DbEntities supports; 
            SupportNeighborTerminal supportNeighborTerminalReg;
            Support support;
            DbEntities entities;
            SupportNeighborTerminal supportNeighborTerminalForDumer;
            Damper damper;
            Damper damperByRouteItem;
            Support sp;

            supports = new DbEntities();

            if (!vertical)
            {
                // The path is searched forward first, and backward only when forward finds no
                // terminal. ignoreSupport here selects the Coupling collect mode.
                supportNeighborTerminal = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, false, antiseismicSupport, ignoreSupport, supportNeighborSleeveEntitiesByRoute);
                if (supportNeighborTerminal == null)
                {
                    supportNeighborTerminal = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, true, antiseismicSupport, ignoreSupport, supportNeighborSleeveEntitiesByRoute);
                }
                if (supportNeighborTerminal != null)
                {
                    foreach (KeyValuePair<uint, List<ValleLia.Math.Point>> createJointInfo in GetSupportCreateJointPoints(supportNeighborTerminal, antiseismicSupport, enabledSupportMultiRoute))
                    {
                        foreach (ValleLia.Math.Point point in createJointInfo.Value)
                        {
                            UInt32Collection createRouteList = null;
                            support = CreateSupport(createJointInfo.Key, point, rotateMatrix, insulationMode, ref createRouteList);
                            if (support != null)
                            {
                                supports.Add(support);

                                if (routeIDsOfSupports != null)
                                {
                                    routeIDsOfSupports[support.ID] = createRouteList;
                                }
                            }
                        }
                    }
                }
            }

            // The spacing path is always searched with ignoreSupport false, so it uses the normal
            // or antiseismic collect mode.
            supportNeighborTerminalReg = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, false, antiseismicSupport, false, supportNeighborSleeveEntitiesByRoute);
            if (supportNeighborTerminalReg == null)
            {
                supportNeighborTerminalReg = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, true, antiseismicSupport, false, supportNeighborSleeveEntitiesByRoute);
            }
            if (supportNeighborTerminalReg != null)
            {
                // With ignoreSupport, the joint supports just created are passed in, so spacing
                // restarts at them but runs on past other supports on the path. Otherwise every
                // support on the path ends a run.
                Dictionary<uint, List<ValleLia.Math.Point>> dictionary = (ignoreSupport ? GetSupportCreateRoutePoints(supportNeighborTerminalReg, antiseismicSupport, vertical, enabledSupportMultiRoute, supports) : GetSupportCreateRoutePoints(supportNeighborTerminalReg, antiseismicSupport, vertical, enabledSupportMultiRoute, null));
                foreach (KeyValuePair<uint, List<ValleLia.Math.Point>> createJointInfo in dictionary)
                {
                    foreach (ValleLia.Math.Point point in createJointInfo.Value)
                    {
                        UInt32Collection createRouteList = null;
                        support = CreateSupport(createJointInfo.Key, point, rotateMatrix, insulationMode, ref createRouteList);
                        if (support != null)
                        {
                            supports.Add(support);

                            if (routeIDsOfSupports != null)
                            {
                                routeIDsOfSupports[support.ID] = createRouteList;
                            }
                        }
                    }
                }
            }

            // Insert points and dampers are gathered only when insert settings are given, and each
            // support contributes once for every route it is linked to.
            if (insertSettings != null)
            {
                entities = new DbEntities();
                entities.Add(startSupport);
                entities.Add(endSupport);
                entities.Add(supports);
                foreach (DbEntity entity1 in entities)
                {
                    sp = (Support)entity1;
                    foreach (DbEntity entity2 in sp.GetLinkedRouteEntities())
                    {
                        route = entity2 as FacilityEntity;
                        if (route != null && route.IsRoute() && route.Size != null)
                        {
                            InsertTarget target = Container.GetInsertTarget(route.Size, null);
                            // Flexible ducts are skipped unless the settings allow them.
                            if (!insertSettings.IsUseFlexibleDuct)
                            {
                                if (route.IsFlexibleDuct())
                                {
                                    continue;
                                }
                            }
                            // Away from the single-line position, the support is fitted with the
                            // target's offset and all of its insert points are kept. At that
                            // position, one point midway between items "A" and "B" is used
                            // instead. Example: A at (0,0,3000) and B at (0,0,2800) give
                            // (0,0,2900). A missing item leaves its point at the default value.
                            if (!insertSettings.IsSingleLinePos(target))
                            {
                                sp.FitSupportRouteSize(insertSettings[target].Offset, 0);
                                foreach (SupportInsertItem support2 in sp.GetSupportInsertItems())
                                {
                                    var pnt1 = support2.Point;
                                    allInsertPoints.Add(pnt1);
                                }
                            }
                            else
                            {
                                SupportInsertItems items = sp.GetSupportInsertItems();
                                ValleLia.Math.Point insUpPoint = default;
                                ValleLia.Math.Point insDownPoint = default;
                                foreach (SupportInsertItem item1 in items)
                                {
                                    string itemName = "A";
                                    string itemName2 = "B";
                                    if (item1.Name == itemName)
                                    {
                                        insUpPoint = item1.Point;
                                    }
                                    else if (item1.Name == itemName2)
                                    {
                                        insDownPoint = item1.Point;
                                    }
                                }
                                ValleLia.Math.Point insMidPoint = (insUpPoint + insDownPoint) * 0.5;
                                allInsertPoints.Add(insMidPoint);
                            }
                        }
                    }
                }

                // The damper path is searched in Coupling mode. Dampers are taken from joint edges
                // at either end of each route item, and each is added only once.
                supportNeighborTerminalForDumer = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, false, antiseismicSupport, true, supportNeighborSleeveEntitiesByRoute);
                if (supportNeighborTerminalForDumer == null)
                {
                    supportNeighborTerminalForDumer = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, true, antiseismicSupport, true, supportNeighborSleeveEntitiesByRoute);
                }
                if (supportNeighborTerminalForDumer != null)
                {
                    foreach (SupportNeighborRouteItem nit in supportNeighborTerminalForDumer.PassedRouteItems)
                    {
                        if (nit.EdgeS == SupportNeighborRouteEdge.Joint && nit.EntityIDS != 0)
                        {
                            damperByRouteItem = FindEntity(nit.EntityIDS) as Damper;
                            if (damperByRouteItem != null && !dampers.Contains(damperByRouteItem.ID))
                            {
                                dampers.Add(damperByRouteItem);
                            }
                        }
                        if (nit.EdgeE == SupportNeighborRouteEdge.Joint && nit.EntityIDE != 0)
                        {
                            damper = FindEntity(nit.EntityIDE) as Damper;
                            if (damper != null && !dampers.Contains(damper.ID))
                            {
                                dampers.Add(damper);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return supports;
        }

        /// <summary>
        /// Route-to-route form without joint supports, insert points or dampers.
        /// </summary>
        protected DbEntities CreateSupportSystem(Support startSupport, Support endSupport, uint startRouteID, uint endRouteID, ValleLia.Math.Matrix rotateMatrix, SupportInsulationMode insulationMode, bool antiseismicSupport, bool vertical, bool enabledSupportMultiRoute, SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute, Dictionary<uint, UInt32Collection> routeIDsOfSupports)
        {
            ValleLia.Math.PointArray allInsertPoints;
            DbEntities dampers;

            allInsertPoints = null;
            dampers = null;
            return CreateSupportSystem(
                startSupport,
                endSupport,
                startRouteID,
                endRouteID,
                rotateMatrix,
                insulationMode,
                antiseismicSupport,
                vertical,
                enabledSupportMultiRoute,
                false,
                supportNeighborSleeveEntitiesByRoute,
                routeIDsOfSupports,
                null,
                ref allInsertPoints,
                ref dampers);
        }

        /// <summary>
        /// Single-route form. endRouteID 0 accepts any path whose first route is routeID.
        /// </summary>
        protected DbEntities CreateSupportSystem(Support startSupport, Support endSupport, uint routeID, ValleLia.Math.Matrix rotateMatrix, SupportInsulationMode insulationMode, bool antiseismicSupport, bool vertical, bool enabledSupportMultiRoute, SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute, Dictionary<uint, UInt32Collection> routeIDsOfSupports)
        {
            ValleLia.Math.PointArray allInsertPoints;
            DbEntities dampers;

            allInsertPoints = null;
            dampers = null;
            return CreateSupportSystem(
                startSupport,
                endSupport,
                routeID,
                0,
                rotateMatrix,
                insulationMode,
                antiseismicSupport,
                vertical,
                enabledSupportMultiRoute,
                false,
                supportNeighborSleeveEntitiesByRoute,
                routeIDsOfSupports,
                null,
                ref allInsertPoints,
                ref dampers);
        }

        /// <summary>
        /// Creates the start and end supports at the two points, deletes existing supports standing
        /// at those places, and then builds the system between them. Returns the two end supports
        /// followed by the built ones. When either end support cannot be created, an empty set is
        /// returned.
        /// </summary>
        protected DbEntities CreateSupportSystem(uint startID, ValleLia.Math.Point startPoint, uint endID, ValleLia.Math.Point endPoint, ValleLia.Math.Matrix rotateMatrix,
            SupportInsulationMode insulationMode, bool antiseismicSupport, bool vertical, bool enabledSupportMultiRoute, bool ignoreSupport,
            SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute, Dictionary<uint, UInt32Collection> routeIDsOfSupports, InsertCreateSettings insertSettings, ref ValleLia.Math.PointArray allInsertPoints, ref DbEntities dampers)
        {
            DbEntities entities;
            Support startSupport;
            Support endSupport;
            UInt32Collection dummy;
            DbEntities supports;

            entities = new DbEntities();
            dummy = null;
            startSupport = CreateSupport(startID, startPoint, rotateMatrix, insulationMode, ref dummy);
            if (startSupport == null)
            {
                return entities;
            }
            dummy = null;
            endSupport = CreateSupport(endID, endPoint, rotateMatrix, insulationMode, ref dummy);
            if (endSupport == null)
            {
                return entities;
            }

            entities.Add(startSupport);
            entities.Add(endSupport);
            DeleteSupports(entities);

            supports = CreateSupportSystem(
                startSupport,
                endSupport,
                startID,
                endID,
                rotateMatrix,
                insulationMode,
                antiseismicSupport,
                vertical,
                enabledSupportMultiRoute,
                ignoreSupport,
                supportNeighborSleeveEntitiesByRoute,
                routeIDsOfSupports,
                insertSettings,
                ref allInsertPoints,
                ref dampers);
            entities.Add(supports);
            GC.KeepAlive(this);
            return entities;
        }

        protected DbEntities CreateSupportSystem(uint startID, ValleLia.Math.Point startPoint, uint endID, ValleLia.Math.Point endPoint, ValleLia.Math.Matrix rotateMatrix,
            SupportInsulationMode insulationMode, bool antiseismicSupport, bool vertical, bool enabledSupportMultiRoute,
            SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute, Dictionary<uint, UInt32Collection> routeIDsOfSupports)
        {
            ValleLia.Math.PointArray allInsertPoints;
            DbEntities dampers;

            allInsertPoints = null;
            dampers = null;
            return CreateSupportSystem(
                startID,
                startPoint,
                endID,
                endPoint,
                rotateMatrix,
                insulationMode,
                antiseismicSupport,
                vertical,
                enabledSupportMultiRoute,
                false,
                supportNeighborSleeveEntitiesByRoute,
                routeIDsOfSupports,
                null,
                ref allInsertPoints,
                ref dampers);
        }

        /// <summary>
        /// Follows support links from startSupport, forward or in reverse, and returns the first
        /// terminal that ends at endSupport itself and passes at least one route. A nonzero
        /// startRouteID must be the first route passed, and a nonzero endRouteID the last. Returns
        /// null when no terminal fits.
        /// </summary>
        private SupportNeighborTerminal GetSupportNeighborTerminal(Support startSupport, Support endSupport, uint startRouteID, uint endRouteID, bool reverse, bool antiseismicSupport, bool ignoreSupport, SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute)
        {
            SupportNeighborTerminal supportNeighborTerminalReg = null;

            // ignoreSupport selects Coupling mode, overriding antiseismicSupport.
            FindSupportNeighborCollectMode mode;
            if (ignoreSupport)
            {
                mode = FindSupportNeighborCollectMode.Coupling;
            }
            else
            {
                mode = (antiseismicSupport ? FindSupportNeighborCollectMode.Antiseismic : FindSupportNeighborCollectMode.Normal);
            }
            UInt32Collection targets = new UInt32Collection();
            targets.Add(endSupport.ID);
            FindSupportNeighborArg arg = new FindSupportNeighborArg();
            arg.ExceedToEdge = true;
            arg.CollectMode = mode;
            arg.FinishEntityIDs = targets;
            arg.SleeveEntitiesByRoute = supportNeighborSleeveEntitiesByRoute;
            foreach (SupportNeighborTerminal terminal in startSupport.FindSupportNeighborInfo(reverse, arg).SupportNeighborTerminals.Values)
            {
                // A terminal that ends at an external item or at any support other than endSupport
                // is skipped.
                if (terminal.EdgeExternalID != 0 || terminal.EdgeEntityID != endSupport.ID)
                {
                    continue;
                }

                // 同じ配管ルートを通らない場合はおかしい
                if (terminal.PassedRouteItems.Count == 0)
                {
                    continue;
                }

                // 選択した最初のルートを通る事
                if (startRouteID != 0 && terminal.PassedRouteItems[0].RouteID != startRouteID)
                {
                    continue;
                }

                if (endRouteID == 0)
                {
                    supportNeighborTerminalReg = terminal;
                    break;
                }

                int index = terminal.PassedRouteItems.Count - 1;
                if (terminal.PassedRouteItems[index].RouteID == endRouteID)
                {
                    supportNeighborTerminalReg = terminal;
                    break;
                }
            }
            GC.KeepAlive(this);
            return supportNeighborTerminalReg;
        }

        /// <summary>
        /// The same search, trying forward before reverse.
        /// </summary>
        private SupportNeighborTerminal GetSupportNeighborTerminal(Support startSupport, Support endSupport, uint startRouteID, uint endRouteID, bool antiseismicSupport, bool ignoreSupport, SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute)
        {
            SupportNeighborTerminal supportNeighborTerminalReg = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, false, antiseismicSupport, ignoreSupport, supportNeighborSleeveEntitiesByRoute);
            if (supportNeighborTerminalReg == null)
            {
                supportNeighborTerminalReg = GetSupportNeighborTerminal(startSupport, endSupport, startRouteID, endRouteID, true, antiseismicSupport, ignoreSupport, supportNeighborSleeveEntitiesByRoute);
            }
            GC.KeepAlive(this);
            return supportNeighborTerminalReg;
        }

        /// <summary>
        /// Places supports along the routes of a path so that no run between supports exceeds its
        /// interval. Route lengths, in 3D for vertical paths and in XY otherwise, are queued with
        /// their intervals. Whenever the queued length passes the smallest queued interval, a point
        /// is placed at that distance and the remainder stays queued. A run carries across joint
        /// and flange edges, and, when a supports set is given, across edges at supports outside
        /// that set. Any other edge, or a route without an interval, ends the run.
        /// </summary>
        private Dictionary<uint, List<ValleLia.Math.Point>> GetSupportCreateRoutePoints(SupportNeighborTerminal supportNeighborTerminal, bool antiseismicSupport, bool vertical, bool enabledSupportMultiRoute, DbEntities supports)
        {
            Dictionary<uint, List<ValleLia.Math.Point>> retPoints = new Dictionary<uint, List<ValleLia.Math.Point>>();
            if (supportNeighborTerminal == null)
            {
                return retPoints;
            }

            double routeIntervalResiduary = 0;
            double routeIntervalMinResiduary = 0;
            List<double> removedCenterDistances = new List<double>();
            List<double> removedRouteIntervals = new List<double>();
            for (int i = 0; i < supportNeighborTerminal.PassedRouteItems.Count; i++)
            {
                SupportNeighborRouteItem routeItem = supportNeighborTerminal.PassedRouteItems[i];

                // Only the item's end edge decides whether the run continues into the next item.
                bool routeItemEdgeIsJoint = (routeItem.EdgeE == SupportNeighborRouteEdge.Joint ? true : false);
                bool routeItemEdgeIsFlange = (routeItem.EdgeE == SupportNeighborRouteEdge.Flange ? true : false);
                bool routeItemEdgeIsSupport = (routeItem.EdgeE == SupportNeighborRouteEdge.Support ? true : false);
                uint routeID = routeItem.RouteID;

                double routeLen;
                if (vertical)
                {
                    routeLen = routeItem.CenterDistance;
                }
                else
                {
                    routeLen = routeItem.CenterDistanceXY;
                }
                double routeItemLen = routeLen;

                bool isSupportOnlyOne = !enabledSupportMultiRoute;

                double routeIntervalBase = GetRouteInterval(routeID, antiseismicSupport, vertical, isSupportOnlyOne);
                // On horizontal paths, an item climbing at 45 degrees or more contributes no
                // length but still adds its interval. So a riser between two horizontal runs does
                // not count toward the spacing.
                if (!vertical)
                {
                    ValleLia.Math.Point upVec;
                    upVec = routeItem.SearchVector.UnitVectorXY();
                    double angle = routeItem.SearchVector.Angle(upVec);
                    if (angle >= 45 || ValleLia.Math.Calc.IsNearValue(angle, 45))
                    {
                        routeItemLen = 0;
                    }
                }
                if (routeIntervalBase != 0)
                {
                    removedCenterDistances.Add(routeItemLen);
                    removedRouteIntervals.Add(routeIntervalBase);
                    // The remainder carried from earlier items is added to this item's length, and
                    // the interval is the smaller of this route's and the carried one. Example:
                    // 800 carried with interval 1000, then an item 700 long with interval 1200,
                    // gives 1500 against 1000.
                    double centerDistanceSum = routeItemLen + routeIntervalResiduary;
                    double routeIntervalSum;
                    if (routeIntervalMinResiduary != 0)
                    {
                        routeIntervalSum = System.Math.Min(routeIntervalMinResiduary, routeIntervalBase);
                    }
                    else
                    {
                        routeIntervalSum = routeIntervalBase;
                    }
                    if (centerDistanceSum > routeIntervalSum)
                    {
                        // Each pass places one point. Queued lengths are summed from the front
                        // until they reach the interval, and index counts how many were used.
                        while (!ValleLia.Math.Calc.IsNearValue(centerDistanceSum, routeIntervalSum))
                        {
                            int index = 0;
                            double centerDistanceAdd = 0;
                            while (centerDistanceAdd < routeIntervalSum && !ValleLia.Math.Calc.IsNearValue(centerDistanceAdd, routeIntervalSum) && index < removedCenterDistances.Count)
                            {
                                centerDistanceAdd += removedCenterDistances[index];
                                index++;
                            }
                            // Maps the queue position back to the path. The queue holds the items
                            // that end at item i, so queue position index-1 is path item index + i
                            // - count. In the example, queue [800, 700] at i = 1 with index 2
                            // gives item 1.
                            int resiIndex = index + i - removedCenterDistances.Count;
                            SupportNeighborRouteItem removedRouteItem = supportNeighborTerminal.PassedRouteItems[resiIndex];
                            uint removedRouteID = removedRouteItem.RouteID;

                            ValleLia.Math.Point splitPoint = removedRouteItem.CenterE;
                            ValleLia.Math.Point nextSplitPoint = removedRouteItem.CenterS;
                            ValleLia.Math.Line splitLine = new ValleLia.Math.Line(nextSplitPoint, splitPoint);
                            double removedRouteLen;
                            if (vertical)
                            {
                                removedRouteLen = removedRouteItem.CenterDistance;
                            }
                            else
                            {
                                removedRouteLen = removedRouteItem.CenterDistanceXY;
                            }
                            // residuray is how far the sum overshot the interval, which is the
                            // distance from the split point to the item's CenterE, so the point
                            // lies at 1 - residuray / length along the item. In the example, 1500
                            // - 1000 = 500 and 1 - 500/700 ≈ 0.29, which is 200 into item 1 and
                            // 1000 from the last support.
                            double residuray = centerDistanceAdd - routeIntervalSum;
                            AddSupportCreatePoint(removedRouteID, splitLine, 1 - (residuray / removedRouteLen), retPoints);

                            // An exact fit drops all the used items. Otherwise the items before
                            // the split item are dropped, and the split item's queued length
                            // becomes the remainder.
                            if (ValleLia.Math.Calc.IsNearValue(centerDistanceAdd, routeIntervalSum))
                            {
                                removedCenterDistances.RemoveRange(0, index);
                                removedRouteIntervals.RemoveRange(0, index);
                            }
                            else
                            {
                                if (index >= 1)
                                {
                                    removedCenterDistances.RemoveRange(0, index - 1);
                                    removedRouteIntervals.RemoveRange(0, index - 1);
                                }
                                removedCenterDistances[0] = residuray;
                            }

                            // The sum and interval are recomputed from what is left; in the
                            // example, [500] against 1200 ends the loop. A single item 3000 long
                            // with interval 1200 instead loops twice, placing points at 0.4 and
                            // 0.8 of its length and leaving 600.
                            centerDistanceSum = 0;
                            routeIntervalSum = 0;
                            for (int removedLenCount = 0; removedLenCount < removedCenterDistances.Count; removedLenCount++)
                            {
                                centerDistanceSum += removedCenterDistances[removedLenCount];
                                if (removedRouteIntervals[removedLenCount] != 0)
                                {
                                    if (routeIntervalSum != 0)
                                    {
                                        routeIntervalSum = System.Math.Min(routeIntervalSum, removedRouteIntervals[removedLenCount]);
                                    }
                                    else
                                    {
                                        routeIntervalSum = removedRouteIntervals[removedLenCount];
                                    }
                                }
                            }
                            if (centerDistanceSum <= routeIntervalSum)
                            {
                                break;
                            }
                        }
                    }

                    // These edges carry the run into the next item. Every other case falls through
                    // and clears the queue.
                    if (routeItemEdgeIsJoint ||
                        routeItemEdgeIsFlange ||
                        (routeItemEdgeIsSupport && supports != null && !supports.Contains(routeItem.EntityIDE)))
                    {
                        routeIntervalResiduary = centerDistanceSum;
                        routeIntervalMinResiduary = routeIntervalSum;
                        continue;
                    }
                }

                // A route without an interval, or an edge that ends the run, makes the next item
                // start from zero.
                routeIntervalResiduary = 0;
                routeIntervalMinResiduary = 0;

                removedCenterDistances.Clear();
                removedRouteIntervals.Clear();
            }
            GC.KeepAlive(this);

            return retPoints;
        }

        /// <summary>
        /// Places supports next to joints on horizontal route items that touch a joint at either
        /// end. Items that climb at 45 degrees or more, have zero XY length, or have no joint
        /// interval are skipped. Points already stored for the same route suppress new ones through
        /// ContainsSupportCreatePoint.
        /// </summary>
        private Dictionary<uint, List<ValleLia.Math.Point>> GetSupportCreateJointPoints(SupportNeighborTerminal supportNeighborTerminal, bool antiseismicSupport, bool enabledSupportMultiRoute)
        {
            Dictionary<uint, List<ValleLia.Math.Point>> retPoints = new Dictionary<uint, List<ValleLia.Math.Point>>();
            if (supportNeighborTerminal == null)
            {
                return retPoints;
            }

            for (int i = 0; i < supportNeighborTerminal.PassedRouteItems.Count; i++)
            {
                SupportNeighborRouteItem routeItem = supportNeighborTerminal.PassedRouteItems[i];
                bool routeItemEdgeIsJoint = (routeItem.EdgeS == SupportNeighborRouteEdge.Joint ? true : false);
                bool routeItemEdgeIsJoint2 = (routeItem.EdgeE == SupportNeighborRouteEdge.Joint ? true : false);
                if (routeItemEdgeIsJoint || routeItemEdgeIsJoint2)
                {
                    // When one end is a support and the other a joint, the item is skipped if that
                    // support's known position on the route, as a length rate, lies outside 0 to
                    // 1.
                    bool supportAtStart = routeItem.EdgeS == SupportNeighborRouteEdge.Support && routeItemEdgeIsJoint2;
                    bool supportAtEnd = routeItemEdgeIsJoint && routeItem.EdgeE == SupportNeighborRouteEdge.Support;
                    if (supportAtStart || supportAtEnd)
                    {
                        uint supportID = supportAtStart ? routeItem.EntityIDS : routeItem.EntityIDE;
                        if (FindEntity(supportID) is Support edgeSupport)
                        {
                            double lengthRate = 0;
                            if (edgeSupport.TryGetSupportLinkRouteInterpolator(routeItem.RouteID, ref lengthRate))
                            {
                                if (lengthRate < 0 || lengthRate > 1)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    uint routeID = routeItem.RouteID;
                    // Joint spacing uses the item's XY distance, not the center distance that
                    // route spacing uses.
                    double routeItemLen = routeItem.DistanceXY;

                    bool isSupportOnlyOne = !enabledSupportMultiRoute;

                    double routeIntervalBase = GetJointInterval(routeID, antiseismicSupport, isSupportOnlyOne);
                    if (!ValleLia.Math.Calc.IsNearZero(routeItemLen) && routeIntervalBase != 0)
                    {
                        ValleLia.Math.Point upVec;
                        upVec = routeItem.SearchVector.UnitVectorXY();
                        double angle = routeItem.SearchVector.Angle(upVec);
                        if (!(angle >= 45) && !ValleLia.Math.Calc.IsNearValue(angle, 45))
                        {
                            // An item longer than the interval gets a point one interval in from
                            // each joint end. Example: an item 2000 long with joint interval 500
                            // and joints at both ends gets points 500 from S and 500 from E, at
                            // interpolator 0.25 from each end. The reversed line used for the end
                            // joint measures from E.
                            if (routeIntervalBase < routeItemLen && !ValleLia.Math.Calc.IsNearValue(routeIntervalBase, routeItemLen))
                            {
                                if (routeItemEdgeIsJoint)
                                {
                                    ValleLia.Math.Point pointS = routeItem.S;
                                    ValleLia.Math.Point pointE = routeItem.E;
                                    ValleLia.Math.Line lineU = new ValleLia.Math.Line(pointS, pointE);
                                    double interpolator = routeIntervalBase / routeItemLen;
                                    if (!ContainsSupportCreatePoint(routeID, lineU, interpolator, retPoints))
                                    {
                                        AddSupportCreatePoint(routeID, lineU, interpolator, retPoints);
                                    }
                                }

                                if (routeItemEdgeIsJoint2)
                                {
                                    ValleLia.Math.Point pointE = routeItem.S;
                                    ValleLia.Math.Point pointS = routeItem.E;
                                    ValleLia.Math.Line lineL = new ValleLia.Math.Line(pointS, pointE);
                                    double interpolator = routeIntervalBase / routeItemLen;
                                    if (!ContainsSupportCreatePoint(routeID, lineL, interpolator, retPoints))
                                    {
                                        AddSupportCreatePoint(routeID, lineL, interpolator, retPoints);
                                    }
                                }
                            }
                            else
                            {
                                // When the interval covers the whole item, one midpoint is added,
                                // but only when neither end is a support or the path's end, and no
                                // point of this route lies on the item yet.
                                bool s = routeItem.EdgeS == SupportNeighborRouteEdge.Support;
                                bool e = routeItem.EdgeE == SupportNeighborRouteEdge.Support;
                                bool edges = routeItem.EdgeS == SupportNeighborRouteEdge.End;
                                bool edgee = routeItem.EdgeE == SupportNeighborRouteEdge.End;

                                if (!s && !e && !edges && !edgee)
                                {
                                    ValleLia.Math.Point pointE = routeItem.E;
                                    ValleLia.Math.Point pointS = routeItem.S;
                                    ValleLia.Math.Line line = new ValleLia.Math.Line(pointS, pointE);
                                    if (!ContainsSupportCreatePoint(routeID, line, 1, retPoints))
                                    {
                                        AddSupportCreatePoint(routeID, line, 0.5, retPoints);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retPoints;
        }

        /// <summary>
        /// Appends a point on routeLine with the interpolator clamped to 0..1: -0.2 gives the
        /// start, 1.3 the end, and 0.25 a quarter of the way along.
        /// </summary>
        private void AddSupportCreatePoint(uint routeID, ValleLia.Math.Line routeLine, double interpolator, Dictionary<uint, List<ValleLia.Math.Point>> routePointDic)
        {
            List<ValleLia.Math.Point> points = null;
            if (!routePointDic.TryGetValue(routeID, out points))
            {
                points = new List<ValleLia.Math.Point>();
                routePointDic.Add(routeID, points);
            }
            if (interpolator < 0)
            {
                points.Add(routeLine.Lerp(0));
            }
            else if (interpolator > 1)
            {
                points.Add(routeLine.Lerp(1));
            }
            else
            {
                var line = routeLine.Lerp(interpolator);
                points.Add(line);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True when a point already stored for the route projects onto the line within 0..1 and at
        /// or before interpolator, with near values counting as equal. Example: a stored point at
        /// 0.3 matches a query of 0.5 but not one of 0.2, and a query of 1 matches any stored point
        /// on the line.
        /// </summary>
        private bool ContainsSupportCreatePoint(uint routeID, ValleLia.Math.Line routeLine, double interpolator, Dictionary<uint, List<ValleLia.Math.Point>> routePointDic)
        {
            List<ValleLia.Math.Point> points = null;
            if (!routePointDic.TryGetValue(routeID, out points))
            {
                GC.KeepAlive(this);
                return false;
            }

            foreach (ValleLia.Math.Point point in points)
            {
                double pInterpolator = routeLine.GetProjectInterpolater(point);

                if (((!(pInterpolator < 0) || ValleLia.Math.Calc.IsNearValue(pInterpolator, 0)) && (!(pInterpolator > 1) || ValleLia.Math.Calc.IsNearValue(pInterpolator, 1))) && (pInterpolator <= interpolator || ValleLia.Math.Calc.IsNearValue(pInterpolator, interpolator)))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Recreates board management entries for pasted electric boards from the source drawing's
        /// info. A board already present in the drawing's info is skipped. Otherwise its source
        /// item is found through its old ID, and if the drawing has a classification of the same
        /// name, a new item with the board's name is added there and linked to the board. The info
        /// is written back only when at least one item was added, and nothing happens when the
        /// source has no classifications or the drawing has no board management entity.
        /// </summary>
        protected void UpdateBoardManagementInfo(ReplacedInformation replacedInfo, DbEntities entities, ValleLia.Tools.ElectricBoardManagementInfo oldBoardManagementInfo)
        {
            if (oldBoardManagementInfo == null || oldBoardManagementInfo.BoardClassificationItems.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }

            if (!(Database.FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo)) is ValleLia.Entities.Facility.ElectricBoardManagementInfo boardManagementInfo))
            {
                GC.KeepAlive(this);
                return;
            }

            ValleLia.Tools.ElectricBoardManagementInfo newInfo = boardManagementInfo.GetElectricBoardManagementInfo();
            if (newInfo == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int updatedCount = 0;

            foreach (DbEntity entity in entities.Values)
            {
                if (!(entity is FacilityEntity fTarget))
                {
                    continue;
                }

                if (!fTarget.IsElBoard())
                {
                    continue;
                }

                // 既に存在していたら次へ
                EntityKey newKey = new EntityKey(fTarget.ID);
                if (newInfo.ContainsBoardItems(newKey))
                {
                    continue;
                }

                // 貼付先で同じ物がなかったら新たに作る
                uint oldID = replacedInfo.GetOldID(fTarget.ID);
                ElectricBoardManagementInfoBoardItem oldItem = null;
                ElectricBoardClassificationItem oldClassification = null;
                EntityKey oldKey = new EntityKey(oldID);
                if (oldBoardManagementInfo.TryGetBoardItemFromLinkedBoapelreBex(oldKey, ref oldItem))
                {
                    oldClassification = oldBoardManagementInfo[oldItem.BoardClassificationID];
                }

                if (oldClassification != null)
                {
                    ElectricBoardClassificationItem targetClassification = null;
                    if (newInfo.TryGetBoardClassificationItem(oldClassification.Name, ref targetClassification))
                    {
                        uint newID = newInfo.AddBoardItem(fTarget.ElBoardName);
                        ElectricBoardManagementInfoBoardItem newItem = null;
                        if (newInfo.TryGetBoardItem(newID, ref newItem))
                        {
                            newItem.BoardClassificationID = targetClassification.ID;
                            EntityKey newEntityKey = new EntityKey(fTarget.ID);
                            newItem.LinkEntity(newEntityKey);
                            updatedCount++;
                        }
                    }
                }
            }

            if (updatedCount > 0)
            {
                boardManagementInfo.SetElectricBoardManagementInfo(newInfo);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses this command's own board management info as the source.
        /// </summary>
        protected void UpdateBoardManagementInfo(ReplacedInformation replacedInfo, DbEntities entities)
        {
            UpdateBoardManagementInfo(replacedInfo, entities, this.ElectricBoardManagementInfo);
        }

        /// <summary>
        /// Replaces the points of wires that need it with their gap-free display points in
        /// viewport, and returns the original points, cloned, keyed by wire ID. Passing the result
        /// to SetElectricWireBuckupPoints restores them. With no viewport nothing changes and the
        /// list is empty.
        /// </summary>
        protected List<KeyValuePair<uint, ValleLia.Math.PointArray>> SetElectricWirePoints(DbEntities entities, Viewport viewport)
        {
            List<KeyValuePair<uint, ValleLia.Math.PointArray>> retList = new List<KeyValuePair<uint, ValleLia.Math.PointArray>>();
            if (viewport == null)
            {
                return retList;
            }

            foreach (DbEntity item in entities)
            {
                if (!(item is ElectricWire wire))
                {
                    continue;
                }

                if (wire.IsUpdateDisplayPoints(entities))
                {
                    KeyValuePair<uint, ValleLia.Math.PointArray> value = new KeyValuePair<uint, ValleLia.Math.PointArray>(wire.ID, wire.Points.Clone());
                    retList.Add(value);

                    ValleLia.Math.PointArray points = wire.GetDisplayPointsNoGap(viewport);
                    wire.Points = points;
                }
            }
            GC.KeepAlive(this);
            return retList;
        }

        /// <summary>
        /// Restores points saved by SetElectricWirePoints. Wires no longer in entities are skipped.
        /// </summary>
        protected void SetElectricWireBuckupPoints(DbEntities entities, List<KeyValuePair<uint, ValleLia.Math.PointArray>> buckupPoinsList)
        {
            foreach (KeyValuePair<uint, ValleLia.Math.PointArray> points in buckupPoinsList)
            {
                if (entities.Find(points.Key) is ElectricWire wire)
                {
                    wire.Points = points.Value;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves each pasted wire's points onto the entities it is linked to.
        /// </summary>
        protected void AdjustmentPointByElectricWire(DbEntities newEntities)
        {
            foreach (DbEntity ent in newEntities)
            {
                if (!(ent is ElectricWire wire))
                {
                    continue;
                }

                wire.AdjustmentPointByLinkedEntity(false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True when something is still left to connect: a wire with an unlinked start or end, a
        /// wire whose endpoint is linked to an entity outside the set, or a connectable facility
        /// entity with no linked wire. When isMove is true, any linked wire in the drawing counts;
        /// otherwise only wires inside the set do. A null set gives false.
        /// </summary>
        protected bool CanConnectElectricWireAndFacilityEntity(DbEntities newEntities, bool isMove)
        {
            if (newEntities == null)
            {
                return false;
            }

            foreach (DbEntity item in newEntities)
            {
                if (item is ElectricWire wire)
                {
                    if (!wire.IsLinkedSymbolS)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }

                    if (!wire.IsLinkedSymbolE)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }

                    var linkes = wire.GetLinkageItems();
                    foreach (LinkageItem linkageItem in linkes)
                    {
                        if (linkageItem.Name == "WireStartPoint" || linkageItem.Name == "WireEndPoint")
                        {
                            if (!newEntities.Contains(linkageItem.ID))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                    }
                }
                else if (item is FacilityEntity fent)
                {
                    if (IsRegistOKForElectric(fent))
                    {
                        bool isMulti = false;
                        List<uint> entityLinks = fent.GetLinkedList();
                        if (entityLinks != null)
                        {
                            foreach (uint entityLink in entityLinks)
                            {
                                ElectricWire newEntity5;
                                if (isMove)
                                {
                                    newEntity5 = FindEntity(entityLink) as ElectricWire;
                                }
                                else
                                {
                                    if (!newEntities.Contains(entityLink))
                                    {
                                        continue;
                                    }
                                    newEntity5 = newEntities[entityLink] as ElectricWire;
                                }
                                if (newEntity5 != null)
                                {
                                    isMulti = true;
                                    break;
                                }
                            }
                            if (isMulti)
                            {
                                continue;
                            }
                        }
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        protected void ConnectElectricWireToFacilityEntity(DbEntities newEntities, Viewport viewport)
        {
            // Only plan views connect. Each wire end without a linked entity is linked to the
            // nearest electric port within XY reach, and then the wire's points are adjusted. The
            // circuit number is copied from the start entity when the start was linked here,
            // otherwise from the end entity.
            if (viewport != null && viewport.IsPlaneView)
            {
                foreach (DbEntity item in newEntities)
                {
                    if (!(item is ElectricWire ew))
                    {
                        continue;
                    }

                    ElectricLinkItem linkItemS = null;
                    ElectricLinkItem linkItemE = null;
                    if (ew.GetLinkageEntity(true) == null)
                    {
                        var startPoint = ew.StartPoint;
                        linkItemS = GetNearestLinkItem(startPoint, viewport);
                    }
                    if (ew.GetLinkageEntity(false) == null)
                    {
                        var endPoint = ew.EndPoint;
                        linkItemE = GetNearestLinkItem(endPoint, viewport);
                    }
                    if (linkItemS != null)
                    {
                        ew.AddSymbolLinkageItem(true, linkItemS.Entity, linkItemS.Key, null, false);
                    }
                    if (linkItemE != null)
                    {
                        ew.AddSymbolLinkageItem(false, linkItemE.Entity, linkItemE.Key, null, false);
                    }

                    ew.AdjustmentPointByLinkedEntity(false);

                    if (linkItemS != null)
                    {
                        FacilityEntity srcEntity = ew.GetLinkageEntity(true);
                        ew.SetSameCircuitNumberFromLinkedEntity(srcEntity);
                    }
                    else if (linkItemE != null)
                    {
                        FacilityEntity srcEntity = ew.GetLinkageEntity(false);
                        ew.SetSameCircuitNumberFromLinkedEntity(srcEntity);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Searches every facility entity drawn in viewport for an electric port at p in XY, and
        /// returns the candidate closest to p in 3D, or null when there is none. Within one entity,
        /// the XY test keeps the last matching port.
        /// </summary>
        protected ElectricLinkItem GetNearestLinkItem(ValleLia.Math.Point p, Viewport viewport)
        {
            List<ElectricLinkItem> linkItems = new List<ElectricLinkItem>();
            foreach (DbEntity item in get_Entities(typeof(FacilityEntity)))
            {
                FacilityEntity fEntity = (FacilityEntity)item;
                if (!fEntity.IsDraw(viewport))
                {
                    continue;
                }

                ElectricLinkItem linkItem = GetElectricLinkItem(p, viewport, fEntity, false, true);
                if (linkItem != null)
                {
                    linkItems.Add(linkItem);
                }
            }
            if (linkItems.Count > 0)
            {
                ElectricLinkItem src = linkItems[0];
                double minLen = linkItems[0].Point.Distance(p);
                for (int i = 1; i < linkItems.Count; i++)
                {
                    double len = linkItems[i].Point.Distance(p);
                    if (len < minLen)
                    {
                        src = linkItems[i];
                        minLen = len;
                    }
                }

                GC.KeepAlive(this);
                return src;
            }
            return null;
        }

        /// <summary>
        /// Turns a pick into a link target, and key input gives null. A picked entity is used
        /// directly when its picked property is an electric port; otherwise its port nearest the
        /// pick is used. With no picked entity, the search entity's port nearest the search point
        /// is used, with Hold passed as the flag.
        /// </summary>
        protected ElectricLinkItem CreateElectricLinkItem(SelectedPoint p)
        {
            if (p == null)
            {
                return null;
            }

            ElectricLinkItem linkItem = null;
            string propertyName = p.PropertyName;
            if (p.InputKey)
            {
                return linkItem;
            }

            if (p.Entity != null)
            {
                if (IsEnableConnectToElectricWire(propertyName))
                {
                    linkItem = new ElectricLinkItem(p.Entity, propertyName, p.Point, false);
                }
                else
                {
                    FacilityEntity fEntity = p.Entity as FacilityEntity;
                    linkItem = GetElectricLinkItem(p.Point, p.Viewport, fEntity, false, false);
                }
                return linkItem;
            }
            else
            {
                DbEntity entitySearch;
                entitySearch = p.SearchEntity;
                if (entitySearch != null)
                {
                    FacilityEntity fEntity;
                    fEntity = entitySearch as FacilityEntity;
                    linkItem = GetElectricLinkItem(p.SearchPoint, p.Viewport, fEntity, p.Hold, false);
                }
                return linkItem;
            }
        }

        /// <summary>
        /// A candidate end for an electric wire: the entity, the property name of its port used as
        /// the linkage key, the port position, and a flag supplied by whoever creates it.
        /// </summary>
        protected class ElectricLinkItem
        {
            public DbEntity Entity;
            public string Key;
            public ValleLia.Math.Point Point;
            public bool isShiftKey;

            public ElectricLinkItem(DbEntity entity, string key, ValleLia.Math.Point point, bool isKey)
            {
                Entity = entity;
                Key = key;
                Point = point;
                isShiftKey = isKey;
            }

            public ElectricLinkItem(DbEntity entity, string key, ValleLia.Math.Point point)
            {
                Entity = entity;
                Key = key;
                Point = point;
                isShiftKey = false;
            }
        }

        /// <summary>
        /// Returns the port of fEntity whose property name marks an electric connection. With
        /// isNearXY it is the last port XY-near p; otherwise it is the port nearest p. Returns null
        /// when the entity is not connectable or has no search points or no such port.
        /// </summary>
        protected ElectricLinkItem GetElectricLinkItem(ValleLia.Math.Point p, Viewport viewport, FacilityEntity fEntity, bool isKey, bool isNearXY)
        {
            double minLen = 0;
            if (IsRegistOKForElectric(fEntity))
            {
                SearchPoints points = fEntity.CreateSearchPoints(viewport);
                if (points != null && points.Count > 0)
                {
                    SearchPoint target = null;
                    foreach (SearchPoint item in points.List)
                    {
                        if (IsEnableConnectToElectricWire(item.PropertyName))
                        {
                            if (isNearXY)
                            {
                                if (p.IsNearXY(item.Point))
                                {
                                    target = item;
                                }
                            }
                            else
                            {
                                double len = p.Distance(item.Point);
                                if (target == null || len < minLen)
                                {
                                    target = item;
                                    minLen = len;
                                }
                            }
                        }
                    }
                    if (target != null)
                    {
                        GC.KeepAlive(this);
                        return new ElectricLinkItem((DbEntity)fEntity, target.PropertyName, target.Point, isKey);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Links a wire's start and end to the given targets, refusing wires with fewer than two
        /// points. A height symbol takes the wire through AddLinkWire, and that call's result
        /// replaces the return value. Other entities go through AddSymbolLinkageItem, and on
        /// success a lone end-of-use symbol takes the wire's layer. The end is skipped when it
        /// targets the same entity as the start.
        /// </summary>
        protected bool SetElectricLinkItem(ElectricWire entity, ElectricLinkItem linkItemS, ElectricLinkItem linkItemE)
        {
            bool retVal = false;
            if (entity.Points.Count < 2)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (linkItemS != null)
            {
                DbEntity posItem = linkItemS.Entity;
                if (posItem is ElectricWireHeightSymbol heightSymbol)
                {
                    retVal = heightSymbol.AddLinkWire(entity, true);
                }
                else if (entity.AddSymbolLinkageItem(true, posItem, linkItemS.Key, null))
                {
                    retVal = true;
                    ResetAloneEndOfUseLayerID(entity, linkItemS.Entity);
                }
            }
            if (linkItemE != null)
            {
                if (linkItemS == null || linkItemS.Entity.ID != linkItemE.Entity.ID)
                {
                    DbEntity posItem = linkItemE.Entity;
                    if (posItem is ElectricWireHeightSymbol heightSymbol)
                    {
                        retVal = heightSymbol.AddLinkWire(entity, false);
                    }
                    else if (entity.AddSymbolLinkageItem(false, posItem, linkItemE.Key, null))
                    {
                        retVal = true;
                        ResetAloneEndOfUseLayerID(entity, linkItemE.Entity);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// A symbol or end-of-use entity takes the wire's layer only when no other existing wire is
        /// linked to it.
        /// </summary>
        protected void ResetAloneEndOfUseLayerID(ElectricWire wire, DbEntity entity)
        {
            if (entity is FacilityEntity fEntity)
            {
                if (fEntity.IsEndOfUse() || fEntity.IsElectricWireSymbol())
                {
                    List<uint> fs = fEntity.GetLinkedList();
                    if (fs != null)
                    {
                        foreach (uint id in fs)
                        {
                            DbEntity createdWire = FindEntity(id);
                            if (createdWire != null && createdWire is ElectricWire && wire.ID != id)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                    }
                    fEntity.LayerID = wire.LayerID;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Decides which entities may take electric wires. Steel parts never may, and any entity of
        /// exact type UserPart may. Machines other than exact Stem may, and otherwise only entities
        /// whose EntityType is "Facility.Chamber.ElBox" qualify. Null gives false.
        /// </summary>
        protected bool IsRegistOKForElectric(FacilityEntity fent)
        {
            if (fent != null)
            {
                if (typeof(SteelParts).IsInstanceOfType(fent))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!(fent.GetType() == typeof(UserPart)))
                {
                    if (!fent.IsMachine() || !(fent.GetType() != typeof(Stem)))
                    {
                        string strExp = "Facility.Chamber.ElBox";
                        if (!(fent.EntityType == strExp))
                        {
                            return false;
                        }
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the property name contains either electric port marker, as
        /// "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))" does. Null gives
        /// false.
        /// </summary>
        protected bool IsEnableConnectToElectricWire(string parameter)
        {
            if (parameter == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            return !(parameter.IndexOf("DesignSymbolConnectingPortElectric") < 0 && parameter.IndexOf("ConnectingPortElectricWire") < 0);
        }

        /// <summary>
        /// Places pasted symbols onto wires. A single pasted symbol is first tried on the wire
        /// under the pick. Then each connectable entity tries the drawing's wires in order of
        /// height difference, stopping at the first wire that takes it. Example: a symbol at 2500
        /// tries wires at 2400 and 2600 (difference 100) before a wire at 3000.
        /// </summary>
        protected void ConnectFacilityEntityToElectricWire(DbEntities newEntities, Viewport viewport, DbEntity searchEntity)
        {
            if (viewport == null)
            {
                return;
            }

            if (newEntities.Count == 1)
            {
                foreach (DbEntity item in newEntities)
                {
                    if (item is FacilityEntity fEntity && IsRegistOKForElectric(fEntity))
                    {
                        if (searchEntity is ElectricWire wire)
                        {
                            SpotElectricWire(fEntity, wire, viewport);
                        }
                    }
                }
            }

            foreach (DbEntity item in newEntities)
            {
                if (!(item is FacilityEntity fEntity && IsRegistOKForElectric(fEntity)))
                {
                    continue;
                }

                DbEntities newEntities3 = new DbEntities();
                // Wires with the same height difference share one SortedList entry and keep their
                // drawing order within it.
                SortedList<double, DbEntities> sortWires = new SortedList<double, DbEntities>();
                foreach (ElectricWire wire in get_Entities(typeof(ElectricWire)))
                {
                    var height1 = wire.HeightFromZero;
                    var height2 = fEntity.HeightFromZero;
                    double keyHeight = System.Math.Abs(height1 - height2);
                    if (!sortWires.ContainsKey(keyHeight))
                    {
                        DbEntities ents = new DbEntities();
                        ents.Add(wire);
                        sortWires.Add(keyHeight, ents);
                    }
                    else
                    {
                        sortWires[keyHeight].Add(wire);
                    }
                }
                foreach (double keyHeight in sortWires.Keys)
                {
                    newEntities3.Add(sortWires[keyHeight]);
                }

                foreach (ElectricWire wire in newEntities3)
                {
                    if (SpotElectricWire(fEntity, wire, viewport))
                    {
                        break;
                    }
                }

            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Puts a symbol onto a wire drawn in viewport. The symbol must not already be linked to a
        /// wire, and its base point must lie on the wire in XY. At or before the wire's start, it
        /// links there if the start is free, and at or after the end likewise. In between, the wire
        /// is divided and both parts are linked to the symbol. The symbol then moves onto the wire.
        /// </summary>
        protected bool SpotElectricWire(FacilityEntity fEntity, ElectricWire electricWire, Viewport viewport)
        {
            if (!electricWire.IsDraw(viewport))
            {
                GC.KeepAlive(this);
                return false;
            }

            List<uint> entityLinks = fEntity.GetLinkedList();
            if (entityLinks != null)
            {
                foreach (uint entityLink in entityLinks)
                {
                    if (FindEntity(entityLink) is ElectricWire)
                    {
                        return false;
                    }
                }
            }
            if (electricWire != null)
            {
                var basePoint = fEntity.BasePoint;
                double interpolatorSrc = 0;
                if (electricWire.GetPointsProjectInterpolater(viewport, basePoint, true, ref interpolatorSrc, false, true))
                {
                    ValleLia.Math.Point pointVector = default;
                    int pattern = 0;
                    ValleLia.Math.Point lerp = electricWire.PointsLerp(viewport, interpolatorSrc, true, ref pointVector, ref pattern);
                    ValleLia.Math.Point target = fEntity.BasePoint;
                    if (!lerp.IsNearXY(target))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    // An interpolator at or below 0 means the symbol sits at or before the wire's
                    // start.
                    if (interpolatorSrc <= 0)
                    {
                        if (electricWire.IsLinkedSymbolS)
                        {
                            return false;
                        }
                        // A symbol that does not move with the wire keeps its own height: base
                        // (100,200,2500) and wire point (100,200,2800) place it at (100,200,2500).
                        // A symbol that moves with the wire takes the wire's layer and floor
                        // instead.
                        if (!fEntity.IsElectricSymbolMoveWithWire())
                        {
                            var bpoint = fEntity.BasePoint;
                            lerp.Z = bpoint.Z;
                        }
                        else
                        {
                            fEntity.LayerID = electricWire.LayerID;
                            fEntity.BaseFloorName = electricWire.BaseFloorName;
                        }
                        fEntity.BasePoint = lerp;
                        electricWire.AddSymbolLinkageItem(true, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
                        if (viewport != null)
                        {
                            electricWire.StartGaps = null;
                        }
                        electricWire.SetSameCircuitNumberToLinkedEntity(fEntity, true);

                        GC.KeepAlive(this);
                        return true;
                    }

                    if (interpolatorSrc >= 1)
                    {
                        if (electricWire.IsLinkedSymbolE)
                        {
                            return false;
                        }
                        if (!fEntity.IsElectricSymbolMoveWithWire())
                        {
                            var bpoint = fEntity.BasePoint;
                            lerp.Z = bpoint.Z;
                        }
                        else
                        {
                            fEntity.LayerID = electricWire.LayerID;
                            fEntity.BaseFloorName = electricWire.BaseFloorName;
                        }
                        fEntity.BasePoint = lerp;
                        electricWire.AddSymbolLinkageItem(false, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
                        if (viewport != null)
                        {
                            electricWire.EndGaps = null;
                        }
                        electricWire.SetSameCircuitNumberToLinkedEntity(fEntity, true);

                        GC.KeepAlive(this);
                        return true;
                    }

                    // Divide splits the wire at the projected position, and the returned wire is
                    // treated as the second part. A null result means nothing was split, and false
                    // is returned.
                    ElectricWire wire = electricWire.Divide(interpolatorSrc, true);
                    if (wire != null)
                    {
                        ValleLia.Math.Point ptStart2 = electricWire.GetPlanePoint(lerp);
                        electricWire.EndPoint = ptStart2;
                        electricWire.AddSymbolLinkageItem(false, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);

                        ValleLia.Math.Point pnt3 = wire.GetPlanePoint(lerp);
                        wire.StartPoint = pnt3;
                        wire.AddSymbolLinkageItem(true, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);

                        if (!fEntity.IsElectricSymbolMoveWithWire())
                        {
                            var bpoint = fEntity.BasePoint;
                            lerp.Z = bpoint.Z;
                        }
                        else
                        {
                            fEntity.LayerID = electricWire.LayerID;
                            fEntity.BaseFloorName = electricWire.BaseFloorName;
                        }
                        fEntity.BasePoint = lerp;
                        if (viewport != null)
                        {
                            electricWire.EndGaps = null;
                            wire.StartGaps = null;
                        }
                        electricWire.SetSameCircuitNumberToLinkedEntity(fEntity, true);

                        // ルート情報ラベルの処理
                        ElectricWire.AssignRouteInfomationTexts(Database, viewport, electricWire, wire);

                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Relinks each marker shape to the marker that its "Marker" link names, when that marker
        /// exists in the drawing; links to markers that cannot be found are left alone. A Pin also
        /// gets a back link on the marker, named after the pin's ID, such as "MarkerToPin(42)".
        /// </summary>
        protected void UpdateMarkerShapeLink(DbEntities entities)
        {
            foreach (DbEntity entity in entities.Values)
            {
                if (!(entity is IMarker marker) || marker.IsMarkerShape == false)
                {
                    continue;
                }
                LinkageItem link = entity.GetLinkageItem("Marker");
                if (link == null)
                {
                    continue;
                }

                Marker markerL = FindEntity(link.ID) as Marker;
                if (markerL == null)
                {
                    continue;
                }

                entity.DeleteLinkageItem("Marker");
                entity.AddLinkageItem("Marker", markerL, null, null);
                if (entity.GetType() == typeof(Pin))
                {
                    string propertyName = string.Format("MarkerToPin" + "({0})", entity.ID);
                    markerL.AddLinkageItem(propertyName, entity, null, null);
                }
            }
            GC.KeepAlive(this);
        }
    }
}
