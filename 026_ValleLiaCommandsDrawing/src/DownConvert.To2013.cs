/*
 * Rewrites a drawing database into a form an older format can hold. It deletes entity kinds and
 * states that format lacks, moves references off entities before they are removed, and reshapes
 * data such as single offsets, cell lists and multi-box viewport clips. Most methods first scan
 * entities with FindEntities and collect targets into one DbEntities batch, then pass the whole
 * batch to DeleteEntities, so nothing is deleted while a scan is still running. Purpose and Layer
 * entities that point at parts subsets are redirected or cleared before those subsets go. Besides
 * the command's entity lookup, the methods use its Viewports collection and its create, delete,
 * group and type-change methods.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using Layer = ValleLia.Entities.Drawing.Layer;
using Luminaire = ValleLia.Entities.General.Luminaire;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using CustomPropertySettings = ValleLia.Entities.Drawing.CustomPropertySettings;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Point = ValleLia.Math.Point;
using WiringHiddenLineSetting = ValleLia.Entities.Facility.WiringHiddenLineSetting;
using Zone = ValleLia.Entities.General.Zone;
using ZoneSetting = ValleLia.Entities.General.ZoneSetting;


namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 過去バージョンに変換するコマンドの基底クラスです。
    /// </summary>
    public partial class DownConvert : Command
    {
        #region プライベートメソッド

        //設備材料集計階層を削除する。
        private void DeleteNewPipePartsSubSet()
        {
            // First pass: collect the pipes whose parts ID is a 2015 copper refrigerant or DCipK
            // material. A 2015 subset is deleted later only if none of these pipes shares its
            // folder.
            var poly_pipes = FindEntities(typeof(Pipe));

            DbEntities target_pipes = new DbEntities();

            foreach (DbEntity pipe_entity in poly_pipes)
            {
                var poly_pipe = pipe_entity as Pipe;
                if (poly_pipe == null)
                    continue;

                if (poly_pipe.PartsID.IsDownConvertCopperRefrigerantPipePartsID2015()
                    || poly_pipe.PartsID.IsDownConvertDCipKPipePartsID2015())
                {
                    target_pipes.Add(pipe_entity);
                }
            }

            // These hold the first existing subset whose folder qualifies as a replacement target
            // for each kind. They stay null until one is found here, or until one is created on
            // first need below.
            PartsSubSet copper_set = null;
            PartsSubSet DCip_set = null;

            DbEntities del_subsets = new DbEntities();
            var dbeSubsets = FindEntities(typeof(PartsSubSet));
            PartsSubSet subset;
            foreach (DbEntity subset_entity in dbeSubsets)
            {
                subset = subset_entity as PartsSubSet;
                // A subset is classified only by the parts folder of its first pipe. A subset with
                // no pipes, a null first pipe or no folder is neither deleted nor chosen as a
                // target.
                if (subset != null && subset.Pipes != null && subset.Pipes.Count != 0 && subset.Pipes[0] != null)
                {
                    var parts_folder = subset.Pipes[0].GetPartsFolder();
                    if (parts_folder == null)
                        continue;

                    var parts_folder_id = parts_folder.FolderID;
                    PartsID id = new PartsID(parts_folder.SheetID, parts_folder_id);

                    // A subset on a 2015 folder is marked for deletion only when no pipe from the
                    // first pass has an equal folder (IsEqualFolder). If any pipe still matches,
                    // the subset is kept.
                    if (id.IsDownConvertCopperRefrigerantPipePartsID2015() || id.IsDownConvertDCipKPipePartsID2015())
                    {
                        bool is_unused = true;
                        foreach (DbEntity pipe_entity in target_pipes)
                        {
                            var pipe = pipe_entity as Pipe;
                            if (id.IsEqualFolder(pipe.PartsID))
                            {
                                is_unused = false;
                                break;
                            }
                        }
                        if (is_unused)
                        {
                            del_subsets.Add(subset_entity);
                        }
                    }
                    else
                    {
                        // The two checks are independent, so one subset could fill both slots.
                        // Only the first match of each kind is kept.
                        if (id.IsDownConvertToCopperRefrigerantPipePartsID2015())
                        {
                            if (copper_set == null) copper_set = subset;
                        }
                        if (id.IsDownConvertToDCipKPipePartsID2015())
                        { 
                            if (DCip_set == null) DCip_set = subset;
                        }
                    }
                }
            }

            // Marked subsets are taken out of dbeSubsets, so the list later passed to
            // CreatePartsSubSet holds only subsets that remain.
            foreach (DbEntity del_subset in del_subsets)
            {
                dbeSubsets.Remove(del_subset.ID);
            }

            // Each Purpose pointing at a subset marked for deletion is redirected. A copper 2015
            // folder goes to copper_set, and any other marked subset goes to DCip_set. The
            // continue statements inside only move on to the next marked subset, leaving that
            // purpose unchanged.
            foreach (DbEntity purpose_entity in FindEntities(typeof(Purpose)))
            {
                var purpose = purpose_entity as Purpose;
                if (purpose == null)
                    continue;

                foreach (DbEntity del_subset in del_subsets)
                {
                    if (purpose.SubSetID == del_subset.ID)
                    {
                        subset = del_subset as PartsSubSet;
                        if (subset != null
                            && subset.Pipes != null
                            && subset.Pipes.Count > 0
                            && subset.Pipes[0] != null)
                        {
                            var parts_folder = subset.Pipes[0].GetPartsFolder();
                            if (parts_folder == null)
                                continue;

                            var parts_folder_id = parts_folder.FolderID;
                            // The else branch takes every marked subset that is not a copper one.
                            // Given the filter above, that means the DCipK ones.
                            if (new PartsID(parts_folder.SheetID, parts_folder_id).IsDownConvertCopperRefrigerantPipePartsID2015())
                            {
                                if (copper_set == null)
                                {
                                    // The replacement subset is created only when a reference
                                    // actually needs it, and it is reused for later purposes and
                                    // layers. If creation yields null, the reference keeps its old
                                    // ID.
                                    copper_set = CreatePartsSubSet(PartsID.GetCupPipeFolderPartsID(), PartsID.GetCupElbowJointFolderPartsID(), dbeSubsets);
                                    if (copper_set == null)
                                        continue;
                                }
                                purpose.SubSetID = copper_set.ID;
                            }
                            else
                            {
                                if (DCip_set == null)
                                {
                                    DCip_set = CreatePartsSubSet(PartsID.GetDCipGXPipeFolderPartsID(), PartsID.GetDCipGXJointPackingFolderPartsID(), dbeSubsets);
                                    if (DCip_set == null)
                                        continue;
                                }
                                purpose.SubSetID = DCip_set.ID;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }

            // The same redirection is repeated for each layer's PartsSubSetID. Subsets created for
            // purposes are reused here, so purposes and layers end up on the same replacement.
            foreach (DbEntity layer_entity in FindEntities(typeof(Layer)))
            {
                var layer = layer_entity as Layer;
                if (layer == null)
                    continue;

                foreach (DbEntity del_subset in del_subsets)
                {
                    if (layer.PartsSubSetID == del_subset.ID)
                    {
                        subset = del_subset as PartsSubSet;
                        if (subset != null
                            && subset.Pipes != null
                            && subset.Pipes.Count > 0
                            && subset.Pipes[0] != null)
                        {
                            var parts_folder = subset.Pipes[0].GetPartsFolder();
                            if (parts_folder == null)
                                continue;

                            var parts_folder_id = parts_folder.FolderID;
                            if (new PartsID(parts_folder.SheetID, parts_folder_id).IsDownConvertCopperRefrigerantPipePartsID2015())
                            {
                                if (copper_set == null)
                                {
                                    copper_set = CreatePartsSubSet(PartsID.GetCupPipeFolderPartsID(), PartsID.GetCupElbowJointFolderPartsID(), dbeSubsets);
                                    if (copper_set == null)
                                        continue;
                                }
                                layer.PartsSubSetID = copper_set.ID;
                            }
                            else
                            {
                                if (DCip_set == null)
                                {
                                    DCip_set = CreatePartsSubSet(PartsID.GetDCipGXPipeFolderPartsID(), PartsID.GetDCipGXJointPackingFolderPartsID(), dbeSubsets);
                                    if (DCip_set == null)
                                        continue;
                                }
                                layer.PartsSubSetID = DCip_set.ID;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }

            // Deletion comes last, after every purpose and layer reference to these subsets has
            // been moved.
            base.DeleteEntities(del_subsets);
        }

        //設備材料集計階層を作成する。
        private PartsSubSet CreatePartsSubSet(PartsID routeID, PartsID jointID, DbEntities subsets)
        {
            // Creates a new subset entity and fills it from the route and joint folder IDs.
            PartsSubSet subset = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
            subset.CreatePartsSubSet(routeID, jointID);

            // This is the fallback name, used when the new subset has no pipes or its first pipe
            // has an empty name. The final name comes from GetPartsSubSetName, checked against the
            // given subsets.
            string name = "新しい材料";
            if (subset.Pipes != null && subset.Pipes.Count > 0)
            {
                if (!string.IsNullOrEmpty(subset.Pipes[0].Name))
                {
                    name = subset.Pipes[0].Name;
                }
            }
            subset.Name = subset.GetPartsSubSetName(name, subsets);
            // Keeps this command reachable until this point, so it cannot be collected while the
            // calls above are running.
            GC.KeepAlive(this);

            return subset;
        }

        //片落ち状態を削除する。
        private void ConvertSingleOffset()
        {
            foreach (DbEntity dbe in FindEntities())
            {
                var entity = dbe as FacilityEntity;
                if (entity != null)
                {
                    // Moves a non-empty default single offset into per-viewport values. The
                    // default is set to Point.Empty, and each viewport without its own single
                    // offset gets the old default. For example, with default (1,0,0) and viewports
                    // A (has its own) and B (has none), B gets (1,0,0), A is unchanged and the
                    // default becomes empty.
                    Point singleOffset = entity.DefaultSingleOffset;
                    if (!singleOffset.IsEmpty())
                    {
                        singleOffset = entity.DefaultSingleOffset;
                        entity.DefaultSingleOffset = Point.Empty;
                        foreach (ValleLia.Drawing.Viewport viewport in Viewports.Values)
                        {
                            if (!entity.IsSingleOffset(viewport.ID))
                            {
                                entity.set_SingleOffset(viewport.ID, singleOffset);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        //過去バージョンでサポートされないエンティティを削除
        private void DeleteCellSizeText()
        {
            DbEntities dbes = new DbEntities();
            // For each Cell, a linked entity is collected when it is a RouteInfomationText that is
            // not a cell-number text. A link that resolves to null or to another type fails the as
            // test and is skipped.
            foreach (DbEntity entity in FindEntities(typeof(Cell)))
            {
                List<uint> dbes_list = entity.GetLinkedList();
                if (dbes_list != null)
                {
                    foreach (uint dbe_id in dbes_list)
                    {
                        DbEntity dbe = FindEntity(dbe_id);
                        RouteInfomationText text = dbe as RouteInfomationText;
                        //セル寸法のテキスト削除
                        if (text != null && (!text.IsCellNumberText()))
                        {
                            dbes.Add(dbe);
                        }
                    }
                }
            }
            // All collected texts from every cell are deleted in one batch after the scan.
            base.DeleteEntities(dbes);
        }

        //材料カテゴリ削除
        private void DeleteCopperRefrigerantCategory()
        {
            DbEntities dbes = new DbEntities();
            // The whole facility entity is deleted when any of its chained items has a size in the
            // copper refrigerant category. The break stops the scan at the first match, so the
            // entity is added only once.
            foreach (DbEntity dbe in FindEntities())
            {
                var e = dbe as FacilityEntity;
                if (e == null)
                    continue;

                foreach (var chainedItem in e.ChainedItems.Values)
                {
                    if (chainedItem.Size.IsCopperRefrigerantPipeCategory())
                    {
                        dbes.Add(dbe);
                        break;
                    }
                }
            }
            base.DeleteEntities(dbes);
        }

        //設備表をグループにする
        private void ConvertCellListTo2013()
        {
            CellList cellList;
            DbEntities dbeCellLists = new DbEntities();
            foreach (DbEntity dbe in FindEntities(typeof(CellList)))
            {
                List<DbEntities> withoutList = new List<DbEntities>();
                cellList = (CellList)dbe;
                // Only cell lists that have parts cells are converted; the others are left
                // untouched. ConvertToChartEntity fills withoutList with entity groups, each
                // non-null group is rebuilt as a group, and then the cell list itself is queued
                // for deletion.
                if (cellList.HavePartsCell())
                {
                    Chart chart = cellList.ConvertToChartEntity(withoutList);
                    //設備のみ属性変更はグループに戻す
                    foreach (DbEntities dbes in withoutList)
                    {
                        if (dbes != null)
                        {
                            Grouping(dbes);
                        }
                    }
                    dbeCellLists.Add(cellList);
                }
            }
            // DeleteEntities is called only when at least one cell list was converted.
            if (dbeCellLists.Count > 0)
            {
                DeleteEntities(dbeCellLists);
            }
        }

        //新設対象エンティティを削除
        private void DeleteNewEntitiesTo2013()
        {
            // Collects every entity of six whole types. It also collects each facility entity that
            // is end-of-use, is a pipe parts cell, or has a luminaire primitive in a parts item.
            DbEntities dbes = new DbEntities();

            DbEntities customProperties = FindEntities(typeof(CustomPropertySettings));
            if (customProperties.Count > 0)
            {
                dbes.Add(customProperties);
            }

            DbEntities zones = FindEntities(typeof(Zone));
            if (zones.Count > 0)
            {
                dbes.Add(zones);
            }

            DbEntities zoneSettings = FindEntities(typeof(ZoneSetting));
            if (zoneSettings.Count > 0)
            {
                dbes.Add(zoneSettings);
            }

            DbEntities luminaires = FindEntities(typeof(Luminaire));
            if (luminaires.Count > 0)
            {
                dbes.Add(luminaires);
            }

            DbEntities electricWires = FindEntities(typeof(ElectricWire));
            if (electricWires.Count > 0)
            {
                dbes.Add(electricWires);
            }

            DbEntities WiringHiddenLineSettings = FindEntities(typeof(WiringHiddenLineSetting));
            if (WiringHiddenLineSettings.Count > 0)
            {
                dbes.Add(WiringHiddenLineSettings);
            }

            foreach (DbEntity dbe in FindEntities())
            {
                var entity = dbe as FacilityEntity;
                if (entity == null)
                    continue;

                // The continue statements stop checking once one condition matches, so this loop
                // adds each entity at most once.
                if (entity.IsEndOfUse())
                {
                    dbes.Add(entity);
                    continue;
                }

                if (entity.IsPipe_PartsCell())
                {
                    dbes.Add(entity);
                    continue;
                }

                // This is the primitive Luminaire type, not the General.Luminaire entity type that
                // the Luminaire alias names above.
                if (entity.ContainsPrimitiveInPartsItem(typeof(ValleLia.Primitives.Luminaire)))
                {
                    dbes.Add(entity);
                    continue;
                }
            }
            if (dbes.Count > 0)
            {
                DeleteEntities(dbes);
            }
        }

        // 電設機器リネーム対象エンティティを矩形マスターに戻す。
        private void ChangeEntityTypeNameTo2013()
        {
            // Maps the fire alarm and generator types under Machine, UserPart and Stem onto the
            // ElectricalAppliances machine type. The third argument is true only for the Machine
            // sources, and the fourth is true in all six calls.
            ChangeEntityType("Facility.Machine.FireAlarmSystem", "Facility.Machine.ElectricalAppliances", true, true);
            ChangeEntityType("Facility.UserPart.FireAlarmSystem", "Facility.Machine.ElectricalAppliances", false, true);
            ChangeEntityType("Facility.Stem.FireAlarmSystem", "Facility.Machine.ElectricalAppliances", false, true);
            ChangeEntityType("Facility.Machine.ElectricGenerator", "Facility.Machine.ElectricalAppliances", true, true);
            ChangeEntityType("Facility.UserPart.ElectricGenerator", "Facility.Machine.ElectricalAppliances", false, true);
            ChangeEntityType("Facility.Stem.ElectricGenerator", "Facility.Machine.ElectricalAppliances", false, true);
        }

        //電設機器の配線材料削除
        private void DeleteElectricWirePartsSubSetTo2013()
        {
            PartsSubSet subset;
            Layer layer;

            DbEntities dbes = new DbEntities();
            HashSet<uint> electrics = new HashSet<uint>();
            // The foreach casts each found entity to PartsSubSet. A subset is treated as
            // electrical when its first pipe is an electric wire or an electric machine.
            foreach (PartsSubSet entity in FindEntities(typeof(PartsSubSet)))
            {
                subset = (PartsSubSet)entity;
                if (subset.Pipes != null && subset.Pipes.Count > 0)
                {
                    if (subset.Pipes[0].IsElWire() || subset.Pipes[0].IsElMachine())
                    {
                        dbes.Add(subset);
                        electrics.Add(subset.ID);
                    }
                }
            }

            // When there are no electrical subsets, the method returns before touching purposes or
            // layers.
            if (electrics.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // Purposes that use an electrical subset are deleted too. Their IDs are recorded so
            // layers tied to them can be found next.
            HashSet<uint> purposes = new HashSet<uint>();
            foreach (Purpose entity in FindEntities(typeof(Purpose)))
            {
                if (electrics.Contains(entity.SubSetID))
                {
                    dbes.Add(entity);
                    purposes.Add(entity.ID);
                }
            }

            foreach (DbEntity entity in FindEntities(typeof(Layer)))
            {
                layer = (Layer)entity;
                // A layer tied to a removed subset or purpose is detached. Both IDs are set to 0
                // and its category is set to None, so no layer keeps a reference to a deleted
                // entity.
                if (electrics.Contains(layer.PartsSubSetID) || purposes.Contains(layer.PurposeID))
                {
                    layer.PartsSubSetID = 0;
                    layer.PurposeID = 0;
                    layer.Category = ValleLia.Drawing.Layer.LayerCategory.None;
                }
            }
            if (dbes.Count > 0)
            {
                DeleteEntities(dbes);
            }
        }

        //ポリ管新設4エンティティを削除。
        private void DeletePolyPipeNewEntitiesTo2013()
        {
            // Each pipe downgrades its own cover list. Nothing is deleted here.
            foreach (Pipe pipe in FindEntities(typeof(Pipe)))
            {
                pipe.DownConvertCoverList();
            }

            GC.KeepAlive(this);
        }

        // クリップをボックスで設定したものからメンバーで設定へ変更する
        private void ConvertViewportClipTo2013()
        {
            Viewport viewport;
            ValleLia.Drawing.Viewport dbViewport;
            PointArray element;
            int no;
            Point normalPoint, vectorPoint, pickpoint;
            double top, bottom, left, right, high, low;
            Matrix matrix;
            Point point;
            Box box;
            List<ViewportClip.BoxItem> boxList;
            bool isVectorSetted;
            bool isVerrificationError;

            // Merges a clip made of several boxes into one box. The edge points of all boxes are
            // moved into a plane frame, an axis-aligned bounding box is taken there, and that box
            // is mapped back to world coordinates. The result replaces the box list with a single
            // item.
            foreach (DbEntity dbe in FindEntities(typeof(Viewport)))
            {
                viewport = (Viewport)dbe;
                if (viewport.Clip == null)
                {
                    continue;
                }
                boxList = viewport.Clip.GetBoxItems();
                //前のbox定義だったら帰納するが、1box以下だったら対象外
                if (boxList.Count <= 1)
                { continue; }

                // Viewports missing from Viewports are skipped, because the base plane normal and
                // vector come from there.
                if (!Viewports.Contains(viewport.ID))
                { continue; }
                dbViewport = Viewports[viewport.ID];
                normalPoint = dbViewport.BasePlaneNormal;
                vectorPoint = dbViewport.BasePlaneVector;
                isVectorSetted = false;
                isVerrificationError = false;
                element = new PointArray();
                foreach (Box eachBox in boxList.Select(x => x.Box))
                {
                    // Only boxes with zero depth decide the plane. The first such box fixes it,
                    // and its normal and vector are used unless its normal is parallel to the
                    // viewport's base normal, in which case the base plane is kept.
                    if (eachBox.Depth == 0)
                    {
                        //法線無しの場合のみ先にクリップされたもの法線、ベクトルとして取得する
                        if (!isVectorSetted)
                        {
                            //最初に法線のあるクリップを法線、ユーザーベクトルにする、Z軸平行だったら変更しない
                            isVectorSetted = true;
                            if (!eachBox.Normal.IsParallel(dbViewport.BasePlaneNormal))
                            {
                                normalPoint = eachBox.Normal;
                                vectorPoint = eachBox.Vector;
                            }
                        }
                        else
                        {
                            // A later zero-depth box must have a normal parallel to the chosen
                            // one, or the whole clip is dropped. When it is parallel and its
                            // vector is parallel to the base X or Y vector, that vector becomes
                            // the plane vector.
                            if (normalPoint.IsParallel(eachBox.Normal))
                            {
                                //次以降にZ軸平行か、他と同じユーザーベクトルを持っていなければ、法線なしとする
                                if (eachBox.Vector.IsParallel(dbViewport.BasePlaneVector) || eachBox.Vector.IsParallel(dbViewport.BasePlaneYVector))
                                {
                                    vectorPoint = eachBox.Vector;
                                }
                            }
                            else
                            {
                                //2つ目以降に法線が無さすそうとわかった場合はクリップしない
                                isVerrificationError = true;
                                break;
                            }
                        }
                    }
                    //クリップするものをAdd
                    element.Add(eachBox.GetEdges());
                }
                if (isVerrificationError)
                {
                    // On a verification error the viewport loses its clipping entirely instead of
                    // getting a merged box.
                    viewport.Clip = null;
                }
                else
                {
                    //変換行列生成
                    matrix = Matrix.ToPlane(normalPoint, vectorPoint);

                    //変換
                    element.op_MultiplicationAssignment(matrix);
                    //エレメント作成
                    top = element[0].X;
                    bottom = element[0].X;
                    left = element[0].Y;
                    right = element[0].Y;
                    high = element[0].Z;
                    low = element[0].Z;
                    for (no = 1; no < element.Count; no++)
                    {
                        if (top < element[no].X)
                        {
                            top = element[no].X;
                        }
                        if (bottom > element[no].X)
                        {
                            bottom = element[no].X;
                        }
                        if (left < element[no].Y)
                        {
                            left = element[no].Y;
                        }
                        if (right > element[no].Y)
                        {
                            right = element[no].Y;
                        }
                        if (high < element[no].Z)
                        {
                            high = element[no].Z;
                        }
                        if (low > element[no].Z)
                        {
                            low = element[no].Z;
                        }
                    }
                    //逆行列を生成し、ローカル座標に変換
                    Matrix mirror_matrix = Matrix.FromPlane(normalPoint, vectorPoint);
                    box = new Box();
                    box.Normal = normalPoint;
                    box.Vector = vectorPoint;
                    // Each size is the span along one axis. For Y from -3 to 1, the height is 4
                    // and the pick point's Y is -1. The pick point sits at the middle of the X and
                    // Y spans but at the minimum Z, so it lies on the bottom face before
                    // mirror_matrix maps it back.
                    box.Width = top - bottom;
                    box.Height = left - right;
                    box.Depth = high - low;
                    pickpoint = new Point((bottom + top) * 0.5, (right + left) * 0.5, low);
                    point = pickpoint * mirror_matrix;
                    box.Center = point;
                    // When a zero-depth box fixed the plane, the merged box is also flat, with
                    // depth 0.
                    if (isVectorSetted)
                    {
                        box.Depth = 0;
                    }
                    //ボックス一覧に追加し、クリップに追加
                    ViewportClip tempclip = viewport.Clip;
                    ViewportClip.BoxItem tempBoxItem = boxList[0];
                    tempBoxItem.Box = box;
                    List<ViewportClip.BoxItem> tempBoxList = new List<ViewportClip.BoxItem>();
                    tempBoxList.Add(tempBoxItem);
                    tempclip.SetBoxItems(tempBoxList);
                    viewport.Clip = tempclip;
                }
            }

            GC.KeepAlive(this);
        }

        #endregion
    }
}
