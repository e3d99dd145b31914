/*
 * Handles several steps of the IFC import: saving DWG import dialog choices, deciding which IFC
 * entities to skip, building entities from an entity's shape items, gathering entities tied to CEQ
 * items, fitting fixtures into wall openings, and printing the import summary. IsStepEntity runs
 * ReadFile_DebugPImportSort21ID, IsKBridgeSkipEntity, the opening-relation check and the sort
 * selection in that order. All of these read the shared importSettings and ifcRelVoids state.
 * CreateIfcEntity clips each shape item before building it. If any item fails, it marks the whole
 * shape collection for automatic mesh creation instead. SetMessage reports the counters and the
 * error dictionary filled during import, grouped by key prefix.
 */
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using static ValleLia.Application;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands.IFCdirect
{
    public partial class Import : DWGdirect.Import
    {
        /// <summary>
        /// BIM取込に関する設定をダイアログの内容で更新する。
        /// </summary>
        private void UpdateDWGParameters(SettingsProvider settings, DWGdirect.ImportSettingsDialog dlg)
        {
            // Every key starts with this prefix, so each value is stored as
            // "Cmd.IFCdirect.DWGImportSettingDialog.<Name>". Changing the prefix or a suffix means
            // values saved earlier are no longer found under the new key.
            string SettingGrp = "Cmd.IFCdirect.DWGImportSettingDialog.";
            // The dialog width is cast to UInt16 before it is stored, so it must lie between 0 and
            // 65535 to read back unchanged.
            settings.set_UInt16(SettingGrp + "DefaultWidth", (UInt16)dlg.DefaultWidth);
            settings.set_Boolean(SettingGrp + "SurfaceView", dlg.SurfaceView);
            settings.set_Boolean(SettingGrp + "PlaneView", dlg.PlaneView);
            settings.set_Boolean(SettingGrp + "AllView", dlg.AllView);
            settings.set_Boolean(SettingGrp + "ColorByLayer", dlg.ColorByLayer);
            settings.set_Boolean(SettingGrp + "IsPaintSolid", dlg.IsPaintSolid);
            settings.set_Boolean(SettingGrp + "LTScale", dlg.LTScale);
            settings.set_Boolean(SettingGrp + "SepMeasure", dlg.SepMeasure);
            // The stored key is "ImpMeasure" even though the dialog property is Measure, so code
            // that reads this setting must use this key.
            settings.set_Boolean(SettingGrp + "ImpMeasure", dlg.Measure);
            settings.set_Boolean(SettingGrp + "UsePolyline", dlg.UsePolyline);
            settings.set_Boolean(SettingGrp + "SimplifyPolyline", dlg.SimplifyPolyline);
            settings.set_Boolean(SettingGrp + "Composition", dlg.Composition);
        }


        /// <summary>
        /// デバッグ用　開口部を作成しない指定が存在している場合、開口関連の要素を削除する。
        /// </summary>
        private void DebugOpeningNotMake()
        {
            // Nothing happens unless the setting asks for openings not to be made; otherwise
            // ifcRelVoids stays as it is.
            if (importSettings.DebugOpeningNotMake)
            {
                // Each dictionary value is a list of relation items. For every item, both the
                // voiding element and the filling element are deleted when present.
                foreach (var a in ifcRelVoids.Values)
                {
                    foreach (var b in a)
                    {
                        var c = b.ifcRelVoidsElement;
                        if (c != null) { c.DeleteInstance(); }
                        c = b.ifcRelFillsElement;
                        if (c != null) { c.DeleteInstance(); }
                    }
                }
                // After the clear, TryGetValueOfOpening finds nothing. IsStepEntity then skips
                // every opening element unless DebugOpeningEntityCreate is on.
                ifcRelVoids.Clear();
            }
        }

        /// <summary>
        /// 設定内容により、対象外のＩＦＣ情報を取り消す。
        /// </summary>
        private bool ReadFile_DebugPImportSort21ID(IfcEntity ifcEntity)
        {
            List<IfcRelVoidsItem> _ifcRelVoidsItems = null;

            ImportSettings _impSettings = importSettings;
            // The filter applies only when it is enabled and the ID list is non-empty. In any
            // other case the final return true keeps every entity.
            if (_impSettings.DebugSortP21IDEnabled && !String.IsNullOrEmpty(_impSettings.DebugSortP21ID))
            {
                // The ID list is searched as plain text, so each ID must have a comma on both
                // sides. For example, with ",12,34," entity 12 matches ",12," but entity 1 does
                // not. A list written as "12,34" could never match its first or last ID.
                if (importSettings.DebugSortP21ID.Contains("," + ifcEntity.P21ID + ","))
                {
                    return true;
                }
                else
                {
                    // An entity that is not listed itself can still be kept if it is an opening or
                    // a fixture and the matching include-relation option is on.
                    if ((importSettings.DebugSortP21IDIncludeOpeningRelation && ifcEntity.IsOpeningElement()) ||
                        (importSettings.DebugSortP21IDIncludeFixtureRelation && ifcEntity.IsFixture()))
                    {
                        _ifcRelVoidsItems = null;
                        if (ifcRelVoids.TryGetValueOfOpening(ifcEntity.P21ID, ref _ifcRelVoidsItems))
                        {
                            // Only the first relation item is checked. The entity is kept when the
                            // architecture entity it points to is in the list.
                            if ((_ifcRelVoidsItems.Count > 0) &&
                                (_ifcRelVoidsItems[0].ifcRelVoidsItems != null) &&
                                (_ifcRelVoidsItems[0].ifcRelVoidsItems.ifcArchitectureEntity != null))
                            {
                                IfcEntity _ifcEntity = _ifcRelVoidsItems[0].ifcRelVoidsItems.ifcArchitectureEntity;
                                if (importSettings.DebugSortP21ID.Contains("," + _ifcEntity.P21ID + ","))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    // Returning false here is what makes IsStepEntity skip the entity.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the CEQ item for a P21 ID. If the item is to be created, unioned or
        /// convert-created, is not in error, and DebugCEQNotDelete is off, the entities it stands
        /// for are appended to ceqCreateEntities. In that case createCEQ becomes true and
        /// isMachineCEQ is copied from the item. isOtherCEQ and isNotChangeCEQ are only ever set to
        /// true here, never reset, so callers must start them at false. The looked-up item is
        /// returned whether or not any entities were added.
        /// </summary>
        private CEQItem GetCEQItem(string p21ID,
            CreateEntityList ceqCreateEntities,
            ref bool createCEQ,
            ref bool isOtherCEQ,
            ref bool isNotChangeCEQ,
            ref bool isMachineCEQ)
        {
            CEQItem ceq = null;

            if (importSettings.CEQItemsP21.TryGetValue(p21ID, out ceq))
            {
                if (ceq.IsCreate || ceq.IsUnion || ceq.IsConvertCreate)
                {
                    if (!importSettings.DebugCEQNotDelete)
                    {
                        if (!ceq.IsError)
                        {
                            createCEQ = true;
                            isMachineCEQ = ceq.IsMachineItem;

                            List<CEQItem> createItems = new List<CEQItem>();
                            // A converted item adds each of its ConvertItems instead of itself, so
                            // one P21 ID can add several entities.
                            if (ceq.IsConvert)
                            {
                                foreach (var a in ceq.ConvertItems)
                                {
                                    createItems.Add(a);
                                }
                            }
                            else
                            {
                                createItems.Add(ceq);
                            }

                            foreach (var createItem in createItems)
                            {
                                // An item marked as other adds no entity; it only sets isOtherCEQ.
                                if (createItem.IsOther)
                                {
                                    isOtherCEQ = true;
                                    continue;
                                }
                                // The branches are tried in a fixed order: architecture, then
                                // diffuser, then facility. An item with an architecture part is
                                // never checked for a diffuser or facility part, even when its
                                // architecture entity is null.
                                CEQArchitectureItem architecture = createItem.Architecture;
                                if (architecture != null)
                                {
                                    if (architecture.Entity != null)
                                    {
                                        ceqCreateEntities.Add(architecture.Entity);
                                    }
                                }
                                else
                                {
                                    CEQDiffuserItem diffuser = createItem.Diffuser;
                                    if (diffuser != null)
                                    {
                                        if (diffuser.Entity != null)
                                        {
                                            ceqCreateEntities.Add(diffuser.Entity);
                                        }
                                    }
                                    else
                                    {
                                        CEQFacilityItem facility = createItem.Facility;
                                        if (facility != null)
                                        {
                                            ContainerNode _node = facility.Node;
                                            if (_node != null)
                                            {
                                                // A node listed in NotChangeDXFIDs only raises the
                                                // flag; its entity is still added below.
                                                if (ceqImportFile.NotChangeDXFIDs.Contains(_node.ID))
                                                {
                                                    isNotChangeCEQ = true;
                                                }
                                                // The BECode is read from the found ceq item, not
                                                // from the convert item, so every convert item of a
                                                // matching ceq goes through SetColorCreateEntity.
                                                if (string.Compare(ceq.BECode, "1803") == 0)
                                                {
                                                    SetColorCreateEntity(createItem, ceq.IsConvert, ceqCreateEntities);
                                                }
                                                else
                                                {
                                                    // In this branch the drawn entity is looked up by
                                                    // the facility node's ID.
                                                    Entity wallSlab = this.FindEntity(createItem.Facility.Node.ID) as Entity;
                                                    // For a flexible-divide item, a FacilityEntity is
                                                    // replaced by its bend route entities. wallSlab is
                                                    // then set to null so the entity itself is not added
                                                    // as well. An entity that is not a FacilityEntity
                                                    // falls through and is added directly.
                                                    if (ceq.IsFlexibleDivide)
                                                    {
                                                        FacilityEntity bendObject = wallSlab as FacilityEntity;
                                                        if (bendObject != null)
                                                        {
                                                            foreach (var bendEntity in bendObject.GetBendRouteEntities())
                                                            {
                                                                ceqCreateEntities.Add(bendEntity as Entity);
                                                            }
                                                            wallSlab = null;
                                                        }
                                                    }
                                                    if (wallSlab != null)
                                                    {
                                                        ceqCreateEntities.Add(wallSlab);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // When there is no node, box, then cell, then pipe
                                                // data are tried in that order. A box or cell entity
                                                // that is found ends this item through continue. A
                                                // pipe item adds its joint entity when one exists.
                                                if (createItem.IsBox)
                                                {
                                                    CEQBoxItem boxWallMould = createItem.Facility.Box;
                                                    if (boxWallMould != null)
                                                    {
                                                        Entity boxEntity = boxWallMould.Entity;
                                                        if (boxEntity != null)
                                                        {
                                                            ceqCreateEntities.Add(boxEntity);
                                                            continue;
                                                        }
                                                    }
                                                }
                                                if (createItem.IsCellCode)
                                                {
                                                    CEQCellItem cellJumlun = createItem.Facility.Cell;
                                                    if (cellJumlun != null)
                                                    {
                                                        Entity cellEntity = cellJumlun.Entity;
                                                        if (cellEntity != null)
                                                        {
                                                            ceqCreateEntities.Add(cellEntity);
                                                            continue;
                                                        }
                                                    }
                                                }
                                                if (createItem.IsPipeItem)
                                                {
                                                    if (createItem.Pipe != null)
                                                    {
                                                        FacilityEntity _jt = createItem.Pipe.EntityJoint;
                                                        if (_jt != null)
                                                        {
                                                            ceqCreateEntities.Add(_jt);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ceq;
        }

        /// <summary>
        /// Looks up the facility entity by the item's node ID; if none is found, nothing is added.
        /// An unconverted item adds that entity itself. A converted item instead adds its parent
        /// and branch entities whose PartsID passes IsDuctTCollarFolder, and the entity itself is
        /// not added.
        /// </summary>
        private void SetColorCreateEntity(CEQItem createItem, bool convertFlag, CreateEntityList ceqCreateEntities)
        {
            FacilityEntity _entity = this.FindEntity(createItem.Facility.Node.ID) as FacilityEntity;
            if (_entity != null)
            {
                if (!convertFlag)
                {
                    ceqCreateEntities.Add(_entity);
                }
                else
                {
                    // The node is taken from the found entity, not from the item's node, and the
                    // parent and branches are looked up by their IDs.
                    ContainerNode node = _entity.GetContainerNode();
                    if (node != null)
                    {
                        if (node.Parent != null)
                        {
                            FacilityEntity _parentEntity = this.FindEntity(node.Parent.ID) as FacilityEntity;
                            if (_parentEntity != null)
                            {
                                if (_parentEntity.PartsID.IsDuctTCollarFolder())
                                {
                                    ceqCreateEntities.Add(_parentEntity);
                                }
                            }
                        }
                        // Branches are read by index from 0 to BranchNodeCount-1, and empty slots
                        // are skipped. With no branches, only the parent check applies.
                        for (int i = 0; i < node.BranchNodeCount; i++)
                        {
                            if (node.get_Branch(i) != null)
                            {
                                FacilityEntity _branchEntity = this.FindEntity(node.get_Branch(i).ID) as FacilityEntity;
                                if (_branchEntity != null)
                                {
                                    if (_branchEntity.PartsID.IsDuctTCollarFolder())
                                    {
                                        ceqCreateEntities.Add(_branchEntity);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 読込スキップ指定がされている要素かを調べる
        /// </summary>
        /// <returns>true:スキップ指定あり</returns>
        private bool IsKBridgeSkipEntity(string p21id)
        {
            // The check runs only when IsExistRebroScriptFile is true; otherwise no entity is
            // marked for skipping.
            if (IsExistRebroScriptFile)
            {
                IfcPropertySets propertySets = null;
                if (importSettings.EntityProperties.TryGetValue(p21id, out propertySets))
                {
                    IfcPropertySet propertySet = null;
                    // Three lookups are chained: the entity's property sets by P21 ID, then the
                    // "Pset_KBridge2Rebro" set, then its "Reading" value. If any level is missing,
                    // the method returns false.
                    if (propertySets.TryGetValue("Pset_KBridge2Rebro", out propertySet))
                    {
                        IfcPropertySetValue readingValue = null;
                        if (propertySet.TryGetValue("Reading", out readingValue))
                        {
                            // The value is read as a list of strings, and one exact,
                            // case-sensitive "Skip" entry is enough to skip.
                            foreach (string reading in readingValue)
                            {
                                if (reading == "Skip") return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 取込はない対象かを調べる
        /// </summary>
        /// <returns>true:取込はない対象</returns>
        private bool IsStepEntity(IfcEntity ifcEntity)
        {
            List<IfcRelVoidsItem> _ifcRelVoidsItems = null;

            // The checks run in order and the first one that matches skips the entity: the P21 ID
            // filter, the skip property, the IfcZone class, the opening rules, and finally the
            // sort selection.
            if (!ReadFile_DebugPImportSort21ID(ifcEntity)) return true;

            if (IsKBridgeSkipEntity(ifcEntity.P21ID)) return true;

            if (ifcEntity.EntityClass == "IfcZone") { return true; }                //取込みが不要な要素

            if (ifcEntity.IsOpeningElement())
            {
                // With this setting, opening elements are imported as they are and skip both the
                // relation check and the sort selection below.
                if (importSettings.DebugOpeningEntityCreate) return false;          //開口要素をそのまま取込む

                _ifcRelVoidsItems = null;
                // An opening with no void relation is logged as having no target and skipped.
                if (!ifcRelVoids.TryGetValueOfOpening(ifcEntity.P21ID, ref _ifcRelVoidsItems))
                {
                    importSettings.WriteLog(ifcEntity.P21ID + "," + ifcEntity.EntityClass + ",対象なし");
                    return true;//取込情報なし
                }
                else
                {
                    if (_ifcRelVoidsItems != null)
                    {
                        // An opening is kept only when FlugLoadArchitectureOpening is on and at
                        // least one relation item has not yet created its opening. For example,
                        // items with isCreateOpening true and false are kept when the flag is on
                        // and skipped when it is off. If the lookup succeeds but returns a null
                        // list, none of this applies and the entity moves on to the sort check.
                        bool isNotCreated = false;
                        foreach (var _itm in _ifcRelVoidsItems)
                        {
                            if (_itm.isCreateOpening == false)
                            {
                                isNotCreated = true;
                                break;
                            }
                        }
                        if (!(isNotCreated && importSettings.FlugLoadArchitectureOpening))
                        {
                            importSettings.WriteLog(ifcEntity.P21ID + "," + ifcEntity.EntityClass + ",作成済み");
                            return true;//取込情報作成済
                        }
                    }
                }
            }

            // IfcSpace entities bypass the sort selection; every other class is skipped unless
            // IsSortItemSelect picks its P21 ID.
            if ((ifcEntity.EntityClass != "IfcSpace")
                && !IsSortItemSelect(ifcEntity.P21ID))
            {
                return true;
            }
            return false;
        }


        private bool CreateIfcEntity(IfcEntity ifcEntity, IfcShapeItems ifcShapeItems, IfcRelVoidsItems ifcRelVoidsItems, CreateEntityList createEntities, Dictionary<string, string> errorTexts)
        {
            // In this debug mode no entity is built. The whole collection is marked for automatic
            // mesh creation and false is returned.
            if (importSettings.DebugAutoMeshCreate)
            {
                ifcShapeItems.AutoCreateMesh = true;
                return false;
            }

            // This becomes true only when at least one non-null, not-deleted entity has been
            // added.
            bool _build = false;

            foreach (IfcShapeItem _s in ifcShapeItems)
            {
                // Each shape item receives the base floor name chosen for the entity before it is
                // clipped and built.
                _s.BaseFloorName = GetSelectBaseFloorName(ifcEntity);
                // For sweep shapes, one debug clipping drawing is created per clipping plane, all
                // sharing one new group ID. Their names combine the entity name with the entity
                // and shape classes.
                if (importSettings.DebugClipLine && _s.ShapeType == IfcShapeItem.ShapeTypes.Sweep)
                {
                    uint _group = 0;
                    _group = GetNewGroupID();
                    string _name = "Debug - " + ifcEntity.EntityName + " - " + ifcEntity.EntityClass + " - " + _s.ShapeClass;
                    string _block = ifcEntity.EntityClass + " - " + _s.EntityClass + " - " + _s.ShapeClass;
                    foreach (Plane pl in _s.Clippings)
                    {
                        CreateDebugClippings(_block, _name, 1, _group, _s, pl);
                    }
                }
                // If clipping fails, or a built item asks for an automatic mesh, the collection is
                // marked and the loop stops, so later shape items are not processed. Entities
                // already added to createEntities from earlier items stay in the list.
                if (SetClippings(ifcEntity, _s))
                {
                    Entity[] _e = CreateIfcEntityArr(ifcEntity, _s, ifcRelVoidsItems, errorTexts);

                    if (_s.AutoCreateMesh == true)
                    {
                        //形状の取り込みに失敗したら、元の形状を使い自動的にメッシュを作る。
                        ifcShapeItems.AutoCreateMesh = true;
                        // The item's face-direction fix flag is copied up to the collection so the
                        // mesh fallback can use it.
                        if (_s.IsNeedAutoFaceDirectionFixForIfcEngine)
                        {
                            //面の向きの自動修正が必要
                            ifcShapeItems.IsNeedAutoFaceDirectionFixForIfcEngine = true;
                        }
                        break;
                    }
                    else
                    {
                        for (int i = 0; i < _e.Length; i++)
                        {
                            Entity e = _e[i];
                            // Null entities and entities with delete status are left out and do
                            // not count toward the result.
                            if ((e != null) && !e.IsStatusDelete)
                            {
                                _build = true;
                                createEntities.Add(e);
                            }
                        }
                    }

                }
                else
                {
                    ifcShapeItems.AutoCreateMesh = true;
                    break;
                }
            }
            return _build;
        }


        private bool FixtureFitOpening(AWall wall, Fixture fixture, IfcEntity ifcOpeningEntity, IfcShapeItems ifcShapeOpeningItems)
        {
            // Only an opening with exactly one shape item is handled. Otherwise the method returns
            // false and the fixture is left unchanged.
            if (ifcShapeOpeningItems.Count != 1) return false;

            PointArray checkArr = null;

            // Since Count is 1 here, index Count - 1 is the only item.
            IfcShapeItem ifcShapeOpeningItem = ifcShapeOpeningItems[ifcShapeOpeningItems.Count - 1];
            switch (ifcShapeOpeningItem.ShapeType)
            {
                case IfcShapeItem.ShapeTypes.Sweep:
                    {
                        // For a sweep, the check points are the bottom outline plus the same
                        // outline moved by Normal times SweepDepth, which doubles the count. For
                        // example, a bottom point (0,0,0) with normal (0,0,1) and depth 200 also
                        // adds (0,0,200).
                        checkArr = ifcShapeOpeningItem.LinesBottom.Clone();
                        foreach (Point pt in ifcShapeOpeningItem.LinesBottom)
                        {
                            Point addPoint = ifcShapeOpeningItem.Normal * (ifcShapeOpeningItem.SweepDepth);
                            Point newPoint = pt + addPoint;
                            checkArr.Add(newPoint);
                        }
                    }
                    break;
                case IfcShapeItem.ShapeTypes.Mesh:
                    {
                        // For a mesh, every vertex of every mesh is used. Any other shape type
                        // leaves the check array empty.
                        checkArr = new PointArray();
                        foreach (PolygonMesh mesh in ifcShapeOpeningItem.MeshList)
                        {
                            foreach (PolygonMesh.Vertex vtx in mesh.Vertexs)
                            {
                                Point newPoint = vtx.Point;
                                checkArr.Add(newPoint);
                            }
                        }
                    }
                    break;
                default:
                    checkArr = new PointArray();
                    break;
            }
            //コンバート後の座標系への移動回転ベクトルを算出
            Point xvec = fixture.Vector;
            Point yvec = fixture.YVector;
            Point normal = fixture.Normal;
            double minx = 0, maxx = 0, miny = 0, maxy = 0, minz = 0, maxz = 0;
            // The minimum and maximum for each axis start from the first point. With no points,
            // all stay 0, so breadth and depth become 0 and the position is built from zero
            // offsets.
            bool isFirst = false;
            foreach (Point oppos in checkArr)
            {
                // For each point, the values Point.Valvavan returns with xvec, yvec and normal are
                // tracked as per-axis minimum and maximum.
                double xoffset = Point.Valvavan(oppos, xvec);
                double yoffset = Point.Valvavan(oppos, yvec);
                double zoffset = Point.Valvavan(oppos, normal);
                if (!isFirst)
                {
                    minx = xoffset;
                    maxx = xoffset;
                    miny = yoffset;
                    maxy = yoffset;
                    minz = zoffset;
                    maxz = zoffset;
                    isFirst = true;
                }
                else
                {
                    if (xoffset < minx) { minx = xoffset; }
                    if (xoffset > maxx) { maxx = xoffset; }
                    if (yoffset < miny) { miny = yoffset; }
                    if (yoffset > maxy) { maxy = yoffset; }
                    if (zoffset < minz) { minz = zoffset; }
                    if (zoffset > maxz) { maxz = zoffset; }
                }
            }
            // The position is centred along xvec and yvec and placed at the minimum along normal.
            // For example, x values 100 to 900 and y values -50 to 50 give 500 along xvec and 0
            // along yvec.
            Point sizeVec = normal * minz;
            Point ofsVec = yvec * (maxy + miny) * 0.5;
            Point pVec = xvec * (maxx + minx) * 0.5 + ofsVec + sizeVec;

            //コンバート後の座標系への回転マトリックスを作成
            Matrix mat = Matrix.ToPlane(normal, xvec);
            Point wpt = pVec * mat;
            Point wfx = yvec * mat;
            Point bpt = fixture.BasePoint;
            //開口が存在する位置を算出
            if ((wall.Type == AWall.WallType.Arc) && (wall.OffsetOfArc != 0.0))
            {
                Arc arc = wall.GetArc();
                arc.op_MultiplicationAssignment(mat);
                Point ept = wpt + wfx;
                PointArray crosses = arc.GetCrossPointXY(wpt, ept);
                if (crosses != null && crosses.Count > 0)
                {
                    Point crsPt = fixture.BasePoint * mat;
                    // With two crossings, the one nearer in XY to the transformed fixture base
                    // point is used; with one, that one is used. With more than two, the
                    // transformed base point itself stays in place.
                    if (crosses.Count == 2)
                    {
                        if (crosses[0].DistanceXY(crsPt) < crosses[1].DistanceXY(crsPt))
                        {
                            crsPt = crosses[0];
                        }
                        else
                        {
                            crsPt = crosses[1];
                        }
                    }
                    else if (crosses.Count == 1)
                    {
                        crsPt = crosses[0];
                    }
                    // The new base point is the position shifted along yvec by the Y gap between
                    // the crossing and wpt. If no crossing is found, the old base point is kept.
                    Point cruVec = yvec * (crsPt.Y - wpt.Y);
                    bpt = pVec + cruVec;
                }
            }
            else
            {
                Point lfPt = wall.LeftPointOfLower * mat;
                Point riPt = wall.RightPointOfLower * mat;
                Point crsPt = new Point();
                Point ept = wpt + wfx;
                if (Line.GetCrossPointXY(lfPt, riPt, wpt, ept, ref crsPt))
                {
                    Point cruVec = yvec * (crsPt.Y - wpt.Y);
                    bpt = pVec + cruVec;
                }
            }
            // Breadth is the extent along xvec and Depth the extent along normal. They are written
            // even when no wall crossing was found, and the result is what AttachToParentWall
            // reports.
            fixture.Breadth = maxx - minx;
            fixture.Depth = maxz - minz;
            fixture.BasePoint = bpt;
            if (fixture.AttachToParentWall())
            {
                return true;
            }
            return false;
        }


        private void SetMessage(Dictionary<string, string> errorTexts)
        {
            Message.Information("\n◆ＩＦＣファイルの読み込み");
            // The cloud file path is shown when a cloud storage service is set; otherwise the
            // local file name argument is shown.
            if (string.IsNullOrEmpty(cloudStorageService))
            {
                Message.Information("ファイル名：" + fileNameArg + "\n");
            }
            else
            {
                Message.Information("ファイル名：" + cloudFilePath + "\n");
            }
            foreach (var printedName in entityCounter.Keys)
            {
                // Each line shows successes over the total for that name. For example, 8 built out
                // of 10 read prints "[ 8 / 10 点 ]".
                int count = entityCounter[printedName];
                int countSuccess = 0;
                entityCounterSuccess.TryGetValue(printedName, out countSuccess);
                Message.Information(printedName + " [ " + countSuccess + " / " + count + " 点 ]");
            }

            if (importSettings.ErrMsgGrid.Count > 0)
            {
                Message.Error(" ");
                Message.Error("○同名の通り芯情報が存在したため、名前を変更しました。");
                foreach (string errmsg in importSettings.ErrMsgGrid)
                {
                    Message.Error("・ " + errmsg);
                }
            }

            // This block runs only when the application debug flag "Ifcデバッグ" is on. The number of
            // types is the sum of all list sizes in UserPartsItems, and the number of points
            // counts UserPart entities.
            if (ValleLia.Application.get_Debug("Ifcデバッグ"))
            {
                Message.Information("\n◆デバッグメッセージ");
                if (!importSettings.DebugUserPartNotCreate)
                {
                    int UserCnt = 0;
                    foreach (var key in UserPartsItems.Keys)
                    {
                        UserCnt += UserPartsItems[key].Count;
                    }
                    Message.Debug("ユーザー部材化 [" + UserCnt + " 種類 / " + FindEntities(typeof(UserPart)).Count + " 点 ]");
                }
            }


            if (errorTexts.Count > 0)
            {

                StringCollection errorString = new StringCollection();
                StringCollection exceptionString = new StringCollection();
                StringCollection debugString = new StringCollection();
                StringCollection checkString = new StringCollection();
                // Keys are grouped by prefix. "Err:" and "Check:" keys show their counts,
                // "Exception:" keys show only the message, and any other key is kept only in debug
                // mode. For example, "Err:Wall" with value "3" prints "Wall [ 3点 ]". Replace
                // removes every occurrence of the prefix text, not only the leading one.
                foreach (var i in errorTexts.Keys)
                {
                    if (i.StartsWith("Err:"))
                    {
                        errorString.Add(i.Replace("Err:", "") + " [ " + errorTexts[i] + "点 ]");
                    }
                    else if (i.StartsWith("Check:"))
                    {
                        checkString.Add(i.Replace("Check:", "") + " [" + errorTexts[i] + "点 ]");
                    }
                    else if (i.StartsWith("Exception:"))
                    {
                        string exmsg = i.Replace("Exception:", "");
                        exceptionString.Add(exmsg);
                    }
                    else
                    {
                        if (importSettings.DebugMode)
                        {
                            debugString.Add(i + " [" + errorTexts[i] + "]");
                        }
                    }
                }
                // The error heading appears only when one of the three user-facing groups has
                // entries. Debug-only keys never trigger it.
                if (errorString.Count > 0 || exceptionString.Count > 0 || checkString.Count > 0)
                {


                    Message.Information("\n◆エラーメッセージ");

                    if (errorString.Count > 0)
                    {
                        Message.Error(errorString);
                    }


                    if (checkString.Count > 0)
                    {
                        Message.Error("○要素形状が不正なため、読み込みができませんでした。");
                        Message.Error(checkString);
                    }
                    if (exceptionString.Count > 0)
                    {
                        Message.Error("○読み込みに失敗しました。");
                        Message.Error(exceptionString);
                    }
                }
                // In debug mode this heading prints even when debugString is empty; the error
                // block under it appears only when there are entries.
                if (importSettings.DebugMode)
                {
                    Message.Information("\n◆ＩＦＣファイルのデバッグメッセージ");
                    if (debugString.Count > 0)
                    {
                        Message.Error("○ＩＦＣエラー");
                        Message.Error(debugString);
                        Message.Error(" ");
                    }
                }
            }
            Message.Information("\n");
        }
    }
}
