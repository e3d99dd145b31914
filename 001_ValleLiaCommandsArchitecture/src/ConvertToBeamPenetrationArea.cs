/*
 * Converts selected cubes, polygon meshes, polyface solids and user parts into beam penetration
 * areas, then tries to link each new area to an architecture beam. OnInitialize builds the layer,
 * design and setting panels and restores the layer panel's manual flag. OnStart trims the preset
 * selection to accepted types. OnEnter passes every selected entity through Convert, optionally
 * deletes the sources, links the created areas per viewport and flushes. Convert reduces each
 * shape to boxes, either from a bounding box, by dividing a mesh, or through PolyfaceSolidToBoxes,
 * which pairs outline vertices that are not bounding-box corners, groups the pairs by length and
 * splits the outline into small boxes and one large box.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Box = ValleLia.Math.Box;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{    
    /// <summary>
    /// Command driven through the host's lifecycle hooks; the selection and setting panel stored by
    /// OnInitialize are the state that OnStart, OnEnter and Convert share.
    /// </summary>
    public class ConvertToBeamPenetrationArea : Command
    {
        #region MemberVariables

        /// <summary>
        /// Selection handed in at initialization; ReSelecting filters its Items in place, and
        /// OnEnter converts the entities returned by its GetTotalEntities.
        /// </summary>
        public SelectEntity selectEntity;
        /// <summary>
        /// Live setting panel whose IsDeleteMode, IsAutoDecisionMode and IsGeneralMode flags steer
        /// OnEnter and Convert, and from which the context menu copy is initialized.
        /// </summary>
        public ConvertToBeamPenetrationAreaSettingPanel settingPanel;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ConvertToBeamPenetrationArea()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize process.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // When the layer panel's manual check is on, Convert puts every area on the layer
            // named by its LayerName; otherwise each area inherits its source entity's layer.
            this.AddLayerPanel(LayerPanelValueType.Intelligent, "Beam penetration placeholder", 7, 1, 1, true);
            // The design panel's color, width, pattern and paint are copied onto each area in
            // CreateBeamPenetrationArea.
            this.AddDesignPanel(DesignPanelValueType.InstancingSense, true, true, true, true, false);

            ConvertToBeamPenetrationAreaSettingPanel settingPanel = new ConvertToBeamPenetrationAreaSettingPanel();
            // Kept in the field so Convert and OnShownContextForm read the same instance the user
            // edits.
            this.settingPanel = settingPanel;
            this.AddPanel(settingPanel);

            // Must match the key written in OnEnd, or the saved manual mode is never read back;
            // when nothing is stored yet the manual check defaults to true.
            string layerPanelKey = "Cmd.Architecture.ConvertToBeamPenetration.LayerPanelManualMode";
            this.LayerPanel.ManualChecked = Application.Parameters.GetBoolean(layerPanelKey, true);

            // Kept for OnStart, which hands it to the command as its selection, and for OnEnter,
            // which converts its entities.
            this.selectEntity = selectEntity;

            return true;
        }

        /// <summary>
        /// Start process.
        /// </summary>
        public override void OnStart()
        {
            this.OperationMessage = "Specify the elements to convert to Beam penetration placeholder, \"Decision (Enter)\" with right click.";
            // The preset selection becomes the command's selection before ReSelecting filters it.
            this.SelectItem = this.selectEntity;

            // Removes entries whose types Convert cannot handle, so a preset selection follows the
            // same rule as entities picked through OnSelectingEntity.
            this.ReSelecting();
        }

        /// <summary>
        /// Enter process.
        /// </summary>
        public override void OnEnter()
        {
            //Entityを変換
            DbEntitiesDictionary totalEntities = this.selectEntity.GetTotalEntities();
            // Sources queued by Convert; they are deleted only after every entity has been
            // converted, and only when at least one conversion succeeded and delete mode is on.
            List<DbEntity> deleteEntities = new List<DbEntity>();
            // Collects every area made during this Enter so linking runs once, after the
            // deletions.
            List<BeamPenetrationArea> createdBeamPenetrationAreas = new List<BeamPenetrationArea>();
            // Counts every selected entity, including ones Convert rejects; with three selected
            // and two converted the log reads "Converted elements [2/3]".
            int convertTargetCount = 0;
            int convertedCount = 0;
            foreach (DbEntities entities in totalEntities.Values)
            {
                foreach (DbEntity entity in entities)
                {
                    convertTargetCount++;
                    // Convert queues the entity for deletion exactly when it returns true, so the
                    // delete list always matches the success count.
                    if (this.Convert(entity, deleteEntities, createdBeamPenetrationAreas))
                    {
                        convertedCount++;
                    }
                }
            }
            //変換成功した場合のみ
            if (convertedCount > 0)
            {
                // Deletion precedes linking, so source entities are already gone when beam targets
                // are gathered below.
                if (this.settingPanel.IsDeleteMode)
                {
                    foreach (DbEntity deleteEntity in deleteEntities)
                    {
                        deleteEntity.Delete();
                    }
                }
                //ビームリンケージの紐付け
                Dictionary<ValleLia.Drawing.Viewport, DbEntities> targetDictionary = new Dictionary<Drawing.Viewport, DbEntities>();
                // Seeds the per-viewport cache with the current viewport; LinkToBeam adds any
                // other viewport on first use, so each viewport's target list is built once per
                // Enter.
                targetDictionary.Add(this.CurrentViewport, this.GetBeamPenetrationAreaTargetEntities(this.CurrentViewport));

                foreach (BeamPenetrationArea area in createdBeamPenetrationAreas)
                {
                    // An area is left unlinked when no beam entity is found for it in its
                    // viewport.
                    this.LinkToBeam(area, targetDictionary);
                }

                Message.Information(this.Name, true);
                // Logged after the command name; both counts come from the loop above.
                Message.Information(string.Format("Converted elements [{0}/{1}]", convertedCount, convertTargetCount), true);
            // Runs only on success; OnBack later reads FlushCount to choose between Undo and
            // ending the command.
            this.FlushUpdateEntities();
            }
            else if (convertTargetCount > 0)
            {
                // Shown only when something was selected but nothing converted; an empty selection
                // ends without any message.
                MessageBox.ShowWarning("There are no elements that can be converted to beam penetration placeholder.", this.Name);
            }
            // Reached on every path, so a single Enter always finishes the command.
            this.CommandEnd();
        }

        /// <summary>
        /// 決定時のステータス処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always available, even with an empty selection, which OnEnter handles by
            // ending without a message.
            status.Enabled = true;
        }

        /// <summary>
        /// 戻り動作の処理.
        /// </summary>
        public override void OnBack()
        {
            // The flush count is logged before it decides what Back does.
            int  count = this.FlushCount;
            Message.Debug(count.ToString());
            // When FlushCount is above zero Back performs Undo and the command continues; at zero
            // it ends the command.
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// コマンド戻る際のステータス処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available, so OnBack decides between Undo and ending.
            status.Enabled = true;
        }

        /// <summary>
        /// 終了時の処理.
        /// </summary>
        public override void OnEnd()
        {
            // レイヤパネルの手動モードを保存
            string layerPanelKey = "Cmd.Architecture.ConvertToBeamPenetration.LayerPanelManualMode";
            // Saves ManualMode under the key OnInitialize reads into ManualChecked, so the next
            // run starts from this state.
            Application.Parameters.set_Boolean(layerPanelKey, this.LayerPanel.ManualMode);
        }

        /// <summary>
        /// 種類により選別
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            Type entityType = entity.GetType();
            // Compares exact runtime types, so subclasses of these four are rejected; Convert uses
            // the same exact tests, so every accepted entity reaches one of its branches.
            if (entityType == typeof(ValleLia.Entities.General.Cube) || entityType == typeof(ValleLia.Entities.General.PolygonMesh) || entityType == typeof(ValleLia.Entities.General.PolyfaceSolid) || entityType == typeof(UserPart))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// コンテキストメニュー作成イベント
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // A new panel is built each time the context form opens.
            ContextPanel panel = new ContextPanel();

            //ビーム貫通エリアの配置指定
            ConvertToBeamPenetrationAreaSettingPanel clonePanel = new ConvertToBeamPenetrationAreaSettingPanel();
            // The copy is a separate instance initialized from the live panel; Convert keeps
            // reading the settingPanel field.
            clonePanel.InitContextPanel(this.settingPanel);
            panel.AddControl(clonePanel);
            
            // Adds the height controls alongside the copied settings.
            this.AddHeightPanelToContextPanel(panel);

            contextForm.Panel = panel;
        }
        #region Custom
        /// <summary>
        /// Rebuilds the selection list keeping only entities OnSelectingEntity accepts, in their
        /// original order.
        /// </summary>
        private void ReSelecting()
        {
            List<SelectedEntity> reList = new List<SelectedEntity>();
            foreach (SelectedEntity selectedEntity in this.selectEntity.Items)
            {
                if (this.OnSelectingEntity(selectedEntity.Entity))
                {
                    reList.Add(selectedEntity);
                }
                else
                {
                    DbEntity entity = selectedEntity.Entity;
                    // Rejected entities also have their database selection state reset, so the
                    // database stops treating them as selected.
                    this.Database.ResetSelected(entity);
                }
            }
            // The list is cleared and refilled from reList after the loop, so the loop above never
            // changes the collection it enumerates.
            this.selectEntity.Items.Clear();
            if (reList.Count > 0)
            {
                foreach (SelectedEntity selectedEntity in reList)
                {
                    this.selectEntity.Items.Add(selectedEntity);
                }
            }
        }

        /// <summary>
        /// Turns one entity into areas appended to createdBeamPenetrationAreas and returns true
        /// exactly when it also appends the entity to deleteEntities; unsupported types, and shapes
        /// that cannot be split, fall through to false.
        /// </summary>
        private bool Convert(DbEntity entity, List<DbEntity> deleteEntities, List<BeamPenetrationArea> createdBeamPenetrationAreas)
        {
            //自動判定モードの場合は大きい方を一般タイプ、小さい方を平面タイプとする
            bool isGeneralLargeBox;
            // In auto decision mode large boxes become general type and small boxes planar type;
            // otherwise both follow IsGeneralMode.
            if (this.settingPanel.IsAutoDecisionMode)
            {
                isGeneralLargeBox = true;
            }
            else
            {
                isGeneralLargeBox = this.settingPanel.IsGeneralMode;
            }
            // Large-box type used by the UserPart mesh and PolyfaceSolid branches; it starts as
            // the large-box type and is switched to IsGeneralMode when a split yields no small
            // boxes.
            bool isGeneralMainBox = isGeneralLargeBox;
            bool isGeneralSmallBox;
            // Example: auto on gives large true and small false; auto off with IsGeneralMode false
            // gives false for both.
            if (this.settingPanel.IsAutoDecisionMode)
            {
                isGeneralSmallBox = false;
            }
            else
            {
                isGeneralSmallBox = this.settingPanel.IsGeneralMode;
            }

            //CubeからBeamPenetrationAreaに変換
            if (entity.GetType() == typeof(ValleLia.Entities.General.Cube))
            {
                ValleLia.Entities.General.Cube cube = entity as ValleLia.Entities.General.Cube;
                if (cube != null)
                {
                    //対象のレイヤを決定する。
                    string layerName;
                    // Manual layer mode uses the panel's layer; otherwise the source entity's
                    // layer is kept.
                    if (this.LayerPanel.ManualChecked)
                    {
                        layerName = this.LayerPanel.LayerName;
                    }
                    else
                    {
                        //柔軟モードの場合はCubeのレイヤを引き継ぐ
                        layerName = entity.LayerName;
                    }

                    Point normal = Point.ZVector;
                    Box box = cube.GetBoundingBox();
                    // The bounding box is reshaped by GetSameBoxforBeamCase with the Z vector as
                    // normal, as every branch does before creating an area.
                    box = box.GetSameBoxforBeamCase(normal);

                    // Single-box conversions use IsGeneralMode directly, so auto decision mode
                    // does not affect cubes; the CG height is 0 here, as in every call.
                    BeamPenetrationArea beamPenetrationArea = this.CreateBeamPenetrationArea(entity.BaseFloor, box, layerName, this.settingPanel.IsGeneralMode, 0);
                    createdBeamPenetrationAreas.Add(beamPenetrationArea);
                    //既存Entityを削除
                    deleteEntities.Add(entity);

                    return true;
                }
            }
            //PolygonMeshからBeamPenetrationAreaに変換
            else if (entity.GetType() == typeof(ValleLia.Entities.General.PolygonMesh))
            {
                ValleLia.Entities.General.PolygonMesh polygonMesh = entity as ValleLia.Entities.General.PolygonMesh;
                if (polygonMesh != null)
                {
                    String layerName;
                    bool isConvert = false;
                    ValleLia.Math.PolygonMesh shape = polygonMesh.GetShape();
                    List<Box> resultBoxes = null;
                    List<Box> smallBoxes= null;
                    smallBoxes = new List<Box>();
                    // Each separate object in the mesh yields a box when TryGetBox succeeds;
                    // objects that give none are dropped, yet the entity still counts as converted
                    // when any box was found.
                    resultBoxes = DividePolygonMesh(shape);
                    // The primitive-by-primitive split in the else branch runs only when no object
                    // produced a box.
                    if (0 < resultBoxes.Count)
                    {
                        isConvert = true;
                        foreach (Box box in resultBoxes)
                        {
                            //対象のレイヤを決定する。
                            if (this.LayerPanel.ManualChecked)
                            {
                                layerName = this.LayerPanel.LayerName;
                            }
                            else
                            {
                                //柔軟モードの場合はCubeのレイヤを引き継ぐ
                                layerName = entity.LayerName;
                            }
                            Point normal = Point.ZVector;
                            Box sameBox = box.GetSameBoxforBeamCase(normal);

                            // Whole-object boxes use IsGeneralMode, not the large/small split
                            // types.
                            BeamPenetrationArea beamPenetrationArea =
                                    this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, this.settingPanel.IsGeneralMode, 0);
                            createdBeamPenetrationAreas.Add(beamPenetrationArea);
                        }
                    }
                    //分割できない場合はプリミティブごとに分割
                    else
                    {
                        resultBoxes = new List<Box>();
                        smallBoxes = new List<Box>();

                        List<Primitive> primitives = polygonMesh.CreatePrimitiveList();
                        // The foreach casts each primitive to the Primitives PolygonMesh type
                        // before splitting it.
                        foreach (ValleLia.Primitives.PolygonMesh polygon in primitives)
                        {
                            // On success the primitive's split is written into the two lists:
                            // smallBoxes get the small-box type, resultBoxes the large-box type.
                            if (polygon.TryGetDividedBoxes(ref resultBoxes, ref smallBoxes))
                            {
                                isConvert = true;
                                // 小さい方のボックスを配置
                                foreach (Box box in smallBoxes)
                                {
                                    //対象のレイヤを決定する。
                                    if (this.LayerPanel.ManualChecked)
                                    {
                                        layerName = this.LayerPanel.LayerName;
                                    }
                                    else
                                    {
                                        //柔軟モードの場合はCubeのレイヤを引き継ぐ
                                        layerName = entity.LayerName;
                                    }
                                    Point normal = Point.ZVector;
                                    Box sameBox = box.GetSameBoxforBeamCase(normal);

                                    BeamPenetrationArea beamPenetrationArea =
                                            this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralSmallBox, 0);
                                    createdBeamPenetrationAreas.Add(beamPenetrationArea);
                                }
                                // 大きい方のボックスを配置
                                foreach (Box box in resultBoxes)
                                {
                                    //対象のレイヤを決定する。
                                    if (this.LayerPanel.ManualChecked)
                                    {
                                        layerName = this.LayerPanel.LayerName;
                                    }
                                    else
                                    {
                                        //柔軟モードの場合はCubeのレイヤを引き継ぐ
                                        layerName = entity.LayerName;
                                    }
                                    Point normal = Point.ZVector;
                                    Box sameBox = box.GetSameBoxforBeamCase(normal);

                                    BeamPenetrationArea beamPenetrationArea =
                                            this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralLargeBox, 0);
                                    createdBeamPenetrationAreas.Add(beamPenetrationArea);
                                }
                            }
                            // Emptied after every primitive, successful or not, so boxes from one
                            // primitive are not placed again for the next one.
                            resultBoxes.Clear();
                            smallBoxes.Clear();
                        }
                        // No primitive could be split: return before queueing the entity, so the
                        // source is kept.
                        if (!isConvert)
                        {
                            return false;
                        }
                    }
                    //既存Entityを削除
                    deleteEntities.Add(entity);
                    // isConvert is true here, since the failing case returned above and the first
                    // path set it.
                    return isConvert;
                }

            }
            //UserPartからBeamPenetrationAreaに変換
            else if (entity.GetType() == typeof(UserPart))
            {
                // Each helper asks the part for its primitives separately and keeps one exact
                // type, so primitives of any other type are ignored.
                List<ValleLia.Primitives.Cube> cubes = this.UserPartToCubes(entity);
                List<ValleLia.Primitives.PolyfaceSolid> polyfaceSolids = this.UserPartToPolyfaceSolids(entity);
                List<ValleLia.Primitives.PolygonMesh> polygonMeshs = this.UserPartToPolygonMeshs(entity);

                bool isConvert = false;

                // Only cubes set isConvert in this block; an empty list leaves the outcome to the
                // other two kinds.
                if (cubes.Count > 0)
                {
                    isConvert = true;
                    foreach (ValleLia.Primitives.Cube cube in cubes)
                    {
                        //対象のレイヤを決定する。
                        string layerName;
                        if (this.LayerPanel.ManualChecked)
                        {
                            layerName = this.LayerPanel.LayerName;
                        }
                        else
                        {
                            //柔軟モードの場合はCubeのレイヤを引き継ぐ
                            layerName = entity.LayerName;
                        }

                        Point normal = Point.ZVector;
                        Box box = cube.GetBoundingBox();
                        box = box.GetSameBoxforBeamCase(normal);

                        // Cube primitives, like cube entities, use IsGeneralMode regardless of
                        // auto mode.
                        BeamPenetrationArea beamPenetrationArea = this.CreateBeamPenetrationArea(entity.BaseFloor, box, layerName, this.settingPanel.IsGeneralMode, 0);
                        createdBeamPenetrationAreas.Add(beamPenetrationArea);

                    }
                }

                if (polyfaceSolids.Count > 0)
                {
                    foreach (ValleLia.Primitives.PolyfaceSolid polyfaceSolid in polyfaceSolids)
                    {
                        List<Box> resultBoxes = null;
                        List<Box> smallBoxes = null;
                        resultBoxes = new List<Box>();
                        smallBoxes = new List<Box>();

                        Point normal = polyfaceSolid.Normal;
                        // The offset between the solid's upper and lower plane points, combined
                        // with its normal through Point.Valvavan, is passed as the depth of the
                        // boxes.
                        Point vector = polyfaceSolid.PlaneOfUpper.Point - polyfaceSolid.PlaneOfLower.Point;
                        Box boundingbox = polyfaceSolid.GetBoundingBox();
                        // Fresh lists per solid, so one solid's boxes never mix with another's;
                        // when this returns false the partly filled lists are ignored.
                        if (this.PolyfaceSolidToBoxes(polyfaceSolid.GetPolyface(), boundingbox, Point.Valvavan(vector, normal), ref resultBoxes, ref smallBoxes))
                        {
                            isConvert = true;
                            // 小さい方のボックスを配置
                            foreach (Box box in smallBoxes)
                            {
                                //対象のレイヤを決定する。
                                string layerName;
                                if (this.LayerPanel.ManualChecked)
                                {
                                    layerName = this.LayerPanel.LayerName;
                                }
                                else
                                {
                                    //柔軟モードの場合はBoxのレイヤを引き継ぐ
                                    layerName = entity.LayerName;
                                }

                                // Boxes are reshaped with the Z vector, not the solid's own
                                // normal.
                                Point boxNormal = Point.ZVector;
                                Box sameBox = box.GetSameBoxforBeamCase(boxNormal);

                                BeamPenetrationArea beamPenetrationArea =
                                    this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralSmallBox, 0);
                                createdBeamPenetrationAreas.Add(beamPenetrationArea);
                            }
                            // 大きい方のボックスを配置
                            foreach (Box box in resultBoxes)
                            {
                                //対象のレイヤを決定する。
                                string layerName;
                                if (this.LayerPanel.ManualChecked)
                                {
                                    layerName = this.LayerPanel.LayerName;
                                }
                                else
                                {
                                    //柔軟モードの場合はBoxのレイヤを引き継ぐ
                                    layerName = entity.LayerName;
                                }
                                
                                Point boxNormal = Point.ZVector;
                                Box sameBox = box.GetSameBoxforBeamCase(boxNormal);

                                BeamPenetrationArea beamPenetrationArea =
                                    this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralLargeBox, 0);
                                createdBeamPenetrationAreas.Add(beamPenetrationArea);
                            }
                        }
                    }
                }
                if (polygonMeshs.Count > 0)
                {
                    // Created once for all meshes rather than per mesh.
                    List<Box> resultBoxes = new List<Box>();
                    List<Box> smallBoxes = new List<Box>();
                    foreach (ValleLia.Primitives.PolygonMesh polygonMesh in polygonMeshs)
                    {
                        if (polygonMesh.TryGetDividedBoxes(ref resultBoxes, ref smallBoxes))
                        {
                            // With no small boxes the large boxes take IsGeneralMode instead of
                            // the auto large-box type; the variable is not reset, so later meshes
                            // of this part keep that type.
                            if (smallBoxes.Count == 0)
                            {
                                isGeneralMainBox = this.settingPanel.IsGeneralMode;
                            }
                            isConvert = true;
                            // 小さい方のボックスを配置
                            foreach (Box box in smallBoxes)
                            {
                                //対象のレイヤを決定する。
                                string layerName;
                                if (this.LayerPanel.ManualChecked)
                                {
                                    layerName = this.LayerPanel.LayerName;
                                }
                                else
                                {
                                    //柔軟モードの場合はBoxのレイヤを引き継ぐ
                                    layerName = entity.LayerName;
                                }

                                Point boxNormal = Point.ZVector;
                                Box sameBox = box.GetSameBoxforBeamCase(boxNormal);

                                BeamPenetrationArea beamPenetrationArea =
                                    this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralSmallBox, 0);
                                createdBeamPenetrationAreas.Add(beamPenetrationArea);
                            }
                            // 大きい方のボックスを配置
                            foreach (Box box in resultBoxes)
                            {
                                //対象のレイヤを決定する。
                                string layerName;
                                if (this.LayerPanel.ManualChecked)
                                {
                                    layerName = this.LayerPanel.LayerName;
                                }
                                else
                                {
                                    //柔軟モードの場合はBoxのレイヤを引き継ぐ
                                    layerName = entity.LayerName;
                                }

                                Point boxNormal = Point.ZVector;
                                Box sameBox = box.GetSameBoxforBeamCase(boxNormal);

                                BeamPenetrationArea beamPenetrationArea =
                                        this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralMainBox, 0);
                                createdBeamPenetrationAreas.Add(beamPenetrationArea);
                            }
                        }
                    }
                }

                // One kind of primitive converting is enough to queue the whole part for deletion.
                if (isConvert)
                {
                    //既存Entityを削除
                    deleteEntities.Add(entity);
                }

                return isConvert;
            }
            else if (entity.GetType() == typeof(ValleLia.Entities.General.PolyfaceSolid))
            {
                // The exact-type test above guarantees this cast yields an object.
                ValleLia.Entities.General.PolyfaceSolid polyfaceSolid = entity as ValleLia.Entities.General.PolyfaceSolid;
                List<Box> resultBoxes = null;
                List<Box> smallBoxes = null;
                resultBoxes = new List<Box>();
                smallBoxes = new List<Box>();

                Box boundingbox = polyfaceSolid.GetBoundingBox();
                // The entity's own polyface and Depth feed the split, unlike the UserPart branch,
                // which derives the depth from the plane points.
                if (this.PolyfaceSolidToBoxes(polyfaceSolid.Polyface, boundingbox, polyfaceSolid.Depth, ref resultBoxes, ref smallBoxes))
                {
                    // Same rule as in the UserPart mesh branch: without small boxes the large ones
                    // use IsGeneralMode.
                    if (smallBoxes.Count == 0)
                    {
                        isGeneralMainBox = this.settingPanel.IsGeneralMode;
                    }
                    // 小さい方のボックスを配置
                    foreach (Box box in smallBoxes)
                    {
                        //対象のレイヤを決定する。
                        string layerName;
                        if (this.LayerPanel.ManualChecked)
                        {
                            layerName = this.LayerPanel.LayerName;
                        }
                        else
                        {
                            //柔軟モードの場合はBoxのレイヤを引き継ぐ
                            layerName = entity.LayerName;
                        }

                        Point normal = Point.ZVector;
                        Box sameBox = box.GetSameBoxforBeamCase(normal);

                        BeamPenetrationArea beamPenetrationArea =
                            this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralSmallBox, 0);
                        createdBeamPenetrationAreas.Add(beamPenetrationArea);
                    }
                    // 大きい方のボックスを配置
                    foreach (Box box in resultBoxes)
                    {
                        //対象のレイヤを決定する。
                        string layerName;
                        if (this.LayerPanel.ManualChecked)
                        {
                            layerName = this.LayerPanel.LayerName;
                        }
                        else
                        {
                            //柔軟モードの場合はBoxのレイヤを引き継ぐ
                            layerName = entity.LayerName;
                        }

                        Point normal = Point.ZVector;
                        Box sameBox = box.GetSameBoxforBeamCase(normal);

                        BeamPenetrationArea beamPenetrationArea =
                            this.CreateBeamPenetrationArea(entity.BaseFloor, sameBox, layerName, isGeneralMainBox, 0);
                        createdBeamPenetrationAreas.Add(beamPenetrationArea);
                    }
                    //既存Entityを削除
                    deleteEntities.Add(entity);
                    return true;
                }
            }
            //変換失敗の場合はfalseを返す
            return false;
        }

        /// <summary>
        /// Links one area to a beam found among the drawn targets of the area's viewport, filling
        /// targetDictionary for viewports not seen yet; a null area is ignored.
        /// </summary>
        private void LinkToBeam(BeamPenetrationArea bPArea, Dictionary<ValleLia.Drawing.Viewport, DbEntities> targetDictionary)
        {
            if (bPArea != null)
            {
                //辞書に入っていない画面の場合は登録しておく。
                if (!targetDictionary.ContainsKey(bPArea.CurrentViewport))
                {
                    // Computed once per viewport and reused for later areas in the same viewport.
                    targetDictionary.Add(bPArea.CurrentViewport, this.GetBeamPenetrationAreaTargetEntities(bPArea.CurrentViewport));
                }

                //BPAとLinkさせるArchitectureBeamを見つける。
                DbEntities targetEntities = targetDictionary[bPArea.CurrentViewport];
                // targetEntities is passed by ref; if the callee assigns a new collection to it,
                // only this local changes and the dictionary keeps the earlier reference.
                DbEntity foundEntity = bPArea.FindArchitectureBeamEntity(bPArea.CurrentViewport, ref targetEntities);
                //見つけたものを紐づける。
                if (foundEntity != null)
                {
                    bPArea.AddBeamLinkageItem(foundEntity);
                }
            }
        }

        /// <summary>
        /// Creates one area from a box. Its style comes from the design panel, its placement and
        /// size from the box and its type from isGeneralType, and it is linked into the
        /// interference entity. Every call in this command passes 0 for cGHeight.
        /// </summary>
        private BeamPenetrationArea CreateBeamPenetrationArea(string floorName, Box box, string boxLayerKey, bool isGeneralType, double cGHeight)
        {
            //新規に筒を作る
            BeamPenetrationArea bPArea = (BeamPenetrationArea)this.CreateEntity(typeof(BeamPenetrationArea));
            {
                //対象のレイヤを決定する。
                string layerName = boxLayerKey;

                // The layer name is resolved to an ID by the command's GetLayerID.
                bPArea.LayerID = this.GetLayerID(layerName);
                bPArea.PenColor = this.DesignPanel.Color;
                bPArea.PenWidth = this.DesignPanel.Width;
                bPArea.PenPattern = this.DesignPanel.Pattern;
                bPArea.Paint = this.DesignPanel.Paint;
                //ハッチングは使用しない
                bPArea.HatchStyleType = (short) HatchStyleType.None;
                bPArea.HatchPitch = 0;
                bPArea.HatchWidth = 1;

                // 配置
                bPArea.Normal = box.Normal;
                bPArea.Vector = box.Vector;

                bPArea.BaseFloorName = floorName;
                // The area is anchored at the box's median point and takes the box's width, height
                // and depth.
                Point basePoint = box.Median;
                bPArea.BasePoint = basePoint;
                bPArea.Width = box.Width;
                bPArea.Height = box.Height;
                bPArea.Depth = box.Depth;
                // true gives GeneralType, false gives PlanarType.
                if (isGeneralType)
                {
                    bPArea.Type = BeamPenetrationArea.BeamPenetrationAreaType.GeneralType;
                }
                else
                {
                    bPArea.Type = BeamPenetrationArea.BeamPenetrationAreaType.PlanarType;
                }
                bPArea.CGHeight = cGHeight;

                //BPAを干渉チェックの対象にする
                //事前に存在チェック
                DbEntities entities = this.FindEntities(typeof(InterferenceBeamPenetrationArea));
                InterferenceBeamPenetrationArea ibpa = null;
                if (entities != null && entities.Count > 0)
                {
                    foreach (DbEntity dbEntity in entities.Values)
                    {
                        // Only the first enumerated entity is taken.
                        ibpa = dbEntity as InterferenceBeamPenetrationArea;
                        //最初に見つけた物を対象にする。
                        break;
                    }
                }
                else
                {
                    ibpa = (InterferenceBeamPenetrationArea)this.CreateEntity(typeof(InterferenceBeamPenetrationArea));
                }
                //Linkageを繋げる
                ibpa.AddLinkageItem(PrmName.get_InterferenceTagets((int)bPArea.ID), bPArea, null, null);
            }
            return bPArea;
        }

        /// <summary>
        /// Returns the part's primitives whose runtime type is exactly the Primitives Cube; an
        /// entity that is not a FacilityEntity gives an empty list.
        /// </summary>
        private List<ValleLia.Primitives.Cube> UserPartToCubes(DbEntity dbEntity)
        {
            FacilityEntity facilityEntity = dbEntity as FacilityEntity;
            // A new shading surface is built for each call and passed to GetPrimitives.
            IDrawingSurface drawingSurface = new ShadingDrawingSurface();
            List<ValleLia.Primitives.Cube> cubes = new List<ValleLia.Primitives.Cube>();
            if (facilityEntity != null)
            {
                ValleLia.Primitives.Primitives primitives = facilityEntity.GetPrimitives(drawingSurface);
                foreach (string key in primitives.Keys)
                {
                    if (primitives[key].GetType() == typeof(ValleLia.Primitives.Cube))
                    {
                        cubes.Add(primitives[key] as ValleLia.Primitives.Cube);
                    }
                }
            }
            return cubes;
        }

        /// <summary>
        /// Same pattern as UserPartToCubes, keeping primitives of exactly the PolyfaceSolid type.
        /// </summary>
        private List<ValleLia.Primitives.PolyfaceSolid> UserPartToPolyfaceSolids(DbEntity dbEntity)
        {
            FacilityEntity facilityEntity = dbEntity as FacilityEntity;
            IDrawingSurface drawingSurface = new ShadingDrawingSurface();
            List<ValleLia.Primitives.PolyfaceSolid> polyfaceSolids = new List<ValleLia.Primitives.PolyfaceSolid>();
            if (facilityEntity != null)
            {
                ValleLia.Primitives.Primitives primitives = facilityEntity.GetPrimitives(drawingSurface);
                foreach (string key in primitives.Keys)
                {
                    if (primitives[key].GetType() == typeof(ValleLia.Primitives.PolyfaceSolid))
                    {
                        polyfaceSolids.Add(primitives[key] as ValleLia.Primitives.PolyfaceSolid);
                    }
                }
            }
            return polyfaceSolids;
        }

        /// <summary>
        /// Same pattern again, keeping primitives of exactly the PolygonMesh type.
        /// </summary>
        private List<ValleLia.Primitives.PolygonMesh> UserPartToPolygonMeshs(DbEntity dbEntity)
        {
            FacilityEntity facilityEntity = dbEntity as FacilityEntity;
            IDrawingSurface drawingSurface = new ShadingDrawingSurface();
            List<ValleLia.Primitives.PolygonMesh> polygonMeshes = new List<ValleLia.Primitives.PolygonMesh>();
            if (facilityEntity != null)
            {
                ValleLia.Primitives.Primitives primitives = facilityEntity.GetPrimitives(drawingSurface);
                foreach (string key in primitives.Keys)
                {
                    if (primitives[key].GetType() == typeof(ValleLia.Primitives.PolygonMesh))
                    {
                        polygonMeshes.Add(primitives[key] as ValleLia.Primitives.PolygonMesh);
                    }
                }
            }
            return polygonMeshes;
        }

        /// <summary>
        /// BPA作成対象Entityを取得する。
        /// </summary>
        /// <returns></returns>
        private DbEntities GetBeamPenetrationAreaTargetEntities(ValleLia.Drawing.Viewport viewport)
        {
            // Candidates for linking in one viewport: entities implementing
            // IBeamPenetrationAreaTarget whose IsBeamPenetrationAreaTarget flag is set and which
            // are drawn there.
            DbEntities entities = new DbEntities();

            var targetEntities = this.Database.get_Entities(typeof(IBeamPenetrationAreaTarget));
            foreach (IBeamPenetrationAreaTarget targetEntity in targetEntities)
            {
                //他フロアや非表示中のEntityは除く
                if (targetEntity.IsBeamPenetrationAreaTarget)
                {
                    DbEntity dbEntity = (DbEntity)targetEntity;
                    // Entities not drawn in this viewport are skipped.
                    if (!dbEntity.IsDraw(viewport))
                    {
                        continue;
                    }
                    entities.Add(dbEntity);
                }
            }
            return entities;
        }

        /// <summary>
        /// <para> PolygonMeshをオブジェクトごとに分割し、Boxのリストを返す </para>
        /// </summary>
        /// <param name="polygonMesh"></param>
        /// <returns></returns>
        private List<Box> DividePolygonMesh(ValleLia.Math.PolygonMesh polygonMesh)
        {
            // Splits the mesh into separate objects; each object that TryGetBox can fit becomes a
            // box and the rest are skipped, so an empty list tells Convert to try the primitives.
            List<ValleLia.Math.PolygonMesh> eacObjectDividedMesh = polygonMesh.DivideEachObject();
            List<Box> resultList = new List<Box>();
            foreach (ValleLia.Math.PolygonMesh polyMesh in eacObjectDividedMesh)
            {
                Box resultBox = new Box();
                if (polyMesh.TryGetBox(ref resultBox))
                {
                    resultList.Add(resultBox);
                }
            }
            return resultList;
        }
        /// <summary>
        /// PolyfaceSolidを分析し、Boxに倒す。
        /// </summary>
        /// <param name="polyface"></param>
        /// <param name="bigBox"></param>
        /// <param name="smallBoxes"></param>
        /// <returns></returns>
        private bool PolyfaceSolidToBoxes(ValleLia.Math.Polyface polyface, Box boundingBox, double depth, ref List<Box> bigBox, ref List<Box> smallBoxes)
        {
            // Splits a polyface outline into one large box in bigBox plus small boxes, returning
            // false when the outline fits none of the handled patterns. The lists may be partly
            // filled on false, and callers read them only on true.
            PointArray points = this.GetVertexPoints(polyface);
            // Each pair runs between two vertices that are not bounding-box corners; the corner
            // vertices passed in between become its between points.
            List<PointPairWithBetween> pointPairs = this.GetPointPairFromVertexPoints(points, boundingBox);
            // Groups the pairs that have both ends by rounded length; the number of distinct
            // lengths picks the case below.
            Dictionary<double, List<PointPairWithBetween>> distances = this.CreateDistanceDictionary(pointPairs);
            //全てのポイントが同一境界上の場合（辺上をすべてすると全ポイントが取得される）
            if (pointPairs.Count == 1 && pointPairs[0].betweenPoints.Count == points.Count)
            {
                // Every vertex lay on at least two bounding-box planes, so the outline is taken as
                // its own bounding box.
                bigBox.Add(boundingBox);
                return true;
            }
            // 辞書のキーをソートする。
            double[] keys = new double[distances.Keys.Count];
            // Sorted ascending, so keys[0] and keys[1] are the shortest pair lengths.
            distances.Keys.CopyTo(keys, 0);
            Array.Sort(keys);
            //距離の辞書のキーによって処理を区分する
            int keyCount = keys.Length;
            //キーが2の場合は頂点間の距離のみ。
            if (keyCount == 2)
            {
                //短い方のポイントペア
                smallBoxes.AddRange(this.CreateBoxesFromPointPairs(distances[keys[0]], depth, polyface.Normal, polyface.Vector));
                //短い方のポイントペアを除去した状態で直方体作成
                PointArray sourcePoints = this.RemovePointPairsPoints(points, distances[keys[0]]);
                // Two lengths: all pairs of the shorter length become small boxes, their points
                // are removed, and the four points left must form the large box. For pairs of 2,
                // 2, 8 and 8 the two length-2 pairs are cut off. If no large box results, control
                // falls through to the final false.
                Box? boxWithH = this.CreateBoxFromVertexPoints(sourcePoints, depth, polyface.Normal, polyface.Vector);
                if (boxWithH != null)
                {
                    Box box = (Box)boxWithH;
                    bigBox.Add(box);
                    return true;
                }
            }
            //キーが 3,4 頂点間が異なる距離
            else if (keyCount > 2)
            {
                //キーが5以上の場合は中央の五角形以上のpolygonなので、作成できません
                if (distances.Values.Count > 4)
                {
                    // More than four distinct lengths are rejected; values and keys have the same
                    // count, so three or four lengths pass.
                    return false;
                }
                List<PointPairWithBetween> removePointPairs = new List<PointPairWithBetween>();
                // The two shortest lengths must each hold exactly one pair; for lengths 2, 3 and 8
                // the length-2 and length-3 pairs become small boxes, while two pairs at length 2
                // would give false.
                for (int i = 0; i < 2; i++)
                {
                    //複数ペア重複している箇所がある場合は作成できません
                    if (distances[keys[i]].Count != 1)
                    {
                        return false;
                    }
                    smallBoxes.AddRange(this.CreateBoxesFromPointPairs(distances[keys[i]], depth, polyface.Normal, polyface.Vector));
                    removePointPairs.AddRange(distances[keys[i]]);
                }
                // Both short pairs' points are removed together before the large box is built from
                // the points that remain.
                PointArray sourcePoints = this.RemovePointPairsPoints(points, removePointPairs);
                Box? boxWithH = this.CreateBoxFromVertexPoints(sourcePoints, depth, polyface.Normal, polyface.Vector);
                if (boxWithH != null)
                {
                    Box box = (Box)boxWithH;
                    bigBox.Add(box);
                    return true;
                }
                return false;
            }
            //キーが1以下で2つのポイントペアがある場合は下記で作成する。
            else if (pointPairs.Count == 2)
            {
                // Zero or one distinct length with exactly two pairs, as when two non-corner
                // vertices wrap into two pairs of equal length.
                PointArray sourcePoints = null;
                foreach (PointPairWithBetween pointPair in pointPairs)
                {
                    // Only pairs with exactly two between points give a small box and have their
                    // points removed.
                    if (pointPair.betweenPoints.Count == 2)
                    {
                        Box? boxWith = this.CreateBoxFromPointPair(pointPair, depth, polyface.Normal, polyface.Vector);
                        if (boxWith != null)
                        {
                            Box createdBox = (Box)boxWith;
                            smallBoxes.Add(createdBox);
                        }
                        //ペアの除去
                        sourcePoints = this.RemovePointPairsPoints(points, pointPair);
                    }
                }
                // Each removal starts from the full point list, so sourcePoints holds all points
                // minus the last qualifying pair; if no pair qualified it is null and no large box
                // is built.
                Box? boxWithB = this.CreateBoxFromVertexPoints(sourcePoints, depth, polyface.Normal, polyface.Vector);
                if (boxWithB!=null)
                {
                    Box box = (Box)boxWithB;
                    bigBox.Add(box);
                    return true;
                }
            }
            // Any other pattern, or a large box that could not be built, ends here.
            return false;
        }

        /// <summary>
        /// Works on a clone so the caller's polyface is not normalized in place; the order of the
        /// returned points is the order the pairing walks.
        /// </summary>
        private PointArray GetVertexPoints(ValleLia.Math.Polyface soucePoliface)
        {
            ValleLia.Math.Polyface clone = soucePoliface.Clone();
            clone.Normalize(true);
            PointArray pointArray = clone.GetPoints();
            pointArray.RemoveOnLinePoint(true);
            return pointArray;
        }

        /// <summary>
        /// Walks the vertices in order and splits them at non-corner vertices. Each non-corner
        /// vertex closes the open pair and opens a new one, and corners seen meanwhile become
        /// between points. With C1, N1, C2, C3, N2, C4 (N non-corner), C1 waits in tempFirstPoints
        /// and N1 opens a pair. N2 closes that pair with between points C2 and C3 and opens
        /// another, which the wrap step closes back to N1 with between points C4 and C1.
        /// </summary>
        private List<PointPairWithBetween> GetPointPairFromVertexPoints(PointArray vertexPoints, Box boundingBox)
        {
            List<PointPairWithBetween> pointPairses = new List<PointPairWithBetween>();
            List<Point> tempPoints = new List<Point>();
            List<Point> tempFirstPoints = new List<Point>();
            foreach (Point vertexPoint in vertexPoints)
            {
                //pointが矩形の辺に乗っているかチェック
                int onPlaneCount = 0;
                // A vertex counts as a corner when its projection onto at least two of the box's
                // six planes lies within 1.0 of it.
                for (int i = 0; i <= 5; i++)
                {
                    ValleLia.Math.Rectangle plane = boundingBox.get_Plane(i);
                    Point onPointOnPlane = plane.PlaneProject(vertexPoint);
                    if (onPointOnPlane.IsNear(vertexPoint, 1.0))
                    {
                        onPlaneCount++;
                        continue;
                    }
                }
                // 2面乗っていない場合は、頂点にない場合は、頂点間計算除去
                if (onPlaneCount < 2)
                {
                    if (pointPairses.Count == 0)
                    {
                        PointPairWithBetween pointPairWithBetween = new PointPairWithBetween();
                        pointPairWithBetween.point1 = vertexPoint;
                        pointPairses.Add(pointPairWithBetween);
                    }
                    else
                    {
                        // Closing the open pair moves the pending corner points into it, then a
                        // new pair starts at the same vertex.
                        pointPairses[pointPairses.Count - 1].point2 = vertexPoint;
                        pointPairses[pointPairses.Count - 1].betweenPoints.AddRange(tempPoints);
                        tempPoints.Clear();

                        PointPairWithBetween pointPairWithBetween = new PointPairWithBetween();
                        pointPairWithBetween.point1 = vertexPoint;
                        pointPairses.Add(pointPairWithBetween);
                    }
                }
                //それ以外の場合は、仮リストへ
                else
                {
                    // Corners seen before the first non-corner vertex are held aside, so the wrap
                    // step can append them to the last pair.
                    if (pointPairses.Count == 0)
                    {
                        tempFirstPoints.Add(vertexPoint);
                    }
                    else
                    {
                        tempPoints.Add(vertexPoint);
                    }
                }
            }

            //全てのポイントが同一の境界にある場合は箱にする。
            if (tempFirstPoints.Count == vertexPoints.Count)
            {
                // No non-corner vertex: a single pair without ends holds all the vertices, which
                // PolyfaceSolidToBoxes treats as the bounding-box case.
                PointPairWithBetween pointPairWithBetween = new PointPairWithBetween();
                pointPairWithBetween.betweenPoints.AddRange(vertexPoints.ToArray());
                pointPairses.Add(pointPairWithBetween);
                return pointPairses;
            }

            // With a single non-corner vertex the one pair never gets a second end, so it has no
            // length and stays out of the distance dictionary.
            if (pointPairses.Count > 1)
            {
                //端のポイントペアを結合し、1つのポイントペアで計算できるようにする。
                PointPairWithBetween first = pointPairses[0];
                PointPairWithBetween last = pointPairses[pointPairses.Count - 1];
                if (last.point2 == null)
                {
                    // The last pair wraps to the first pair's start; its between points are the
                    // trailing corners followed by the leading ones.
                    last.point2 = first.point1;
                    tempPoints.AddRange(tempFirstPoints);
                    tempFirstPoints.Clear();
                    last.betweenPoints.AddRange(tempPoints);
                    tempPoints.Clear();
                }
            }

            return pointPairses;
        }

        /// <summary>
        /// Keys are pair lengths rounded by Calc.Round, so lengths that round alike share a key;
        /// pairs without both ends are skipped, and the stored pairs are clones.
        /// </summary>
        private Dictionary<double, List<PointPairWithBetween>> CreateDistanceDictionary(List<PointPairWithBetween> pointPairs)
        {
            Dictionary<double, List<PointPairWithBetween>> dictionary = new Dictionary<double, List<PointPairWithBetween>>();
            foreach (PointPairWithBetween pairWithBetween in pointPairs)
            {
                if (pairWithBetween.IsReady)
                {
                    double key = Calc.Round(pairWithBetween.GetPairDistance());
                    if (dictionary.ContainsKey(key))
                    {
                        dictionary[key].Add(pairWithBetween.Clone());
                    }
                    else
                    {
                        dictionary.Add(key, new List<PointPairWithBetween>());
                        dictionary[key].Add(pairWithBetween.Clone());
                    }
                }
            }
            return dictionary;
        }
        /// <summary>
        /// Returns a copy of the points without the pair's ends and between points; the source
        /// array is left unchanged.
        /// </summary>
        private PointArray RemovePointPairsPoints(PointArray soucePoints, PointPairWithBetween removePoints)
        {
            PointArray modifiedPoints = soucePoints.Clone();
            if (removePoints.point1 != null)
            {
                Point removePoint1 = (Point)removePoints.point1;
                modifiedPoints.RemovePoint(removePoint1);
            }
            if (removePoints.point2 != null)
            {
                Point removePoint2 = (Point)removePoints.point2;
                modifiedPoints.RemovePoint(removePoint2);
            }
            foreach (Point point in removePoints.betweenPoints)
            {
                modifiedPoints.RemovePoint(point);
            }
            return modifiedPoints;
        }

        /// <summary>
        /// Applies the single-pair removal for each pair in turn, starting from a copy.
        /// </summary>
        private PointArray RemovePointPairsPoints(PointArray soucePoints, IEnumerable<PointPairWithBetween> removePoints)
        {
            PointArray modifiedPoints = soucePoints.Clone();
            foreach (PointPairWithBetween pointPairWithBetween in removePoints)
            {
                modifiedPoints = this.RemovePointPairsPoints(modifiedPoints, pointPairWithBetween);
            }
            return modifiedPoints;
        }
        /// <summary>
        /// Builds a box for each pair that has exactly two between points; all other pairs are
        /// skipped.
        /// </summary>
        private List<Box> CreateBoxesFromPointPairs(List<PointPairWithBetween> pointPairs, double depth, Point normal, Point vector)
        {
            List<Box> boxes = new List<Box>();
            foreach (PointPairWithBetween pointPair in pointPairs)
            {
                Box? box = this.CreateBoxFromPointPair(pointPair, depth, normal, vector);
                if (box != null)
                {
                   boxes.Add((Box)box);
                }
            }
            return boxes;
        }
        /// <summary>
        /// Builds a box from a pair with two between points, taking point1, both between points and
        /// point2 as the four corners in walk order.
        /// </summary>
        private Box? CreateBoxFromPointPair(PointPairWithBetween pointPairs, double depth, Point normal, Point vector)
        {
            if (pointPairs.betweenPoints.Count != 2)
            {
                return null;
            }
            Point point1 = pointPairs.point1.Value;
            Point point2 = pointPairs.betweenPoints[0];
            Point point3 = pointPairs.betweenPoints[1];
            Point point4 = pointPairs.point2.Value;
            // Example: point1 (0,0), between points (0,4) and (3,4), point2 (3,0) give center
            // (1.5,2), width 4 from point1 to the first between point and height 3 between the two
            // between points.
            Point center = (point1 + point2 + point3 + point4) / 4;
            Box box = new Box();
            box.Center = center;
            box.Normal = normal;
            box.Vector = vector;
            box.Width = point1.Distance(point2);
            box.Height = point2.Distance(point3);
            box.Depth = depth;
            return box;
        }

        /// <summary>
        /// Builds a box from the between points of exactly two pairs that each hold two; any other
        /// input gives null.
        /// </summary>
        private Box? CreateCenterBoxFromPointPairs(List<PointPairWithBetween> pointPairs, double depth, Point normal, Point vector)
        {
            //引数.pointPairs.Count が 3　以上は実装できません
            if (pointPairs.Count > 2)
            {
              return null;
            }

            //計算可能な場合は頂点座標を算出
            if (pointPairs.Count == 2)
            {
                if (pointPairs[0].betweenPoints.Count == 2 && pointPairs[1].betweenPoints.Count == 2)
                {
                    Point[] points = new Point[4];
                    points[0] = pointPairs[0].betweenPoints[0];
                    points[1] = pointPairs[0].betweenPoints[1];
                    points[2] = pointPairs[1].betweenPoints[0];
                    points[3] = pointPairs[1].betweenPoints[1];

                    Point center = (points[0] + points[1] + points[2] + points[3]) / 4;
                    Box box = new Box();
                    box.Center = center;
                    box.Normal = normal;
                    box.Vector = vector;
                    box.Width = points[0].Distance(points[1]);
                    box.Height = points[1].Distance(points[2]);
                    box.Depth = depth;
                    return box;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Needs exactly four points. The side whose direction matches vector by IsNear, either way
        /// round, becomes the width and the other side the height. Gives null when neither side
        /// matches or the edge check fails.
        /// </summary>
        private Box? CreateBoxFromVertexPoints(PointArray vartexPoints, double depth, Point normal, Point vector)
        {
            if (vartexPoints != null && vartexPoints.Count==4)
            {
                var vertex0 = vartexPoints[0];
                var vertex1 = vartexPoints[1];
                var vertex2 = vartexPoints[2];
                var vertex3 = vartexPoints[3];
                var center = (vertex0 + vertex1 + vertex2 + vertex3) / 4;
                Box box = new Box();
                box.Center = center;
                box.Normal = normal;
                box.Vector = vector;
                // Example: vector along +X with points (0,0), (6,0), (6,2). (0,0) minus (6,0)
                // points along -X, but the reversed difference matches, so the width is 6 and the
                // height 2.
                var compareVector = vartexPoints[0] - vartexPoints[1];
                var compareUnitVector = compareVector.UnitVector();
                bool isWidthSide = compareUnitVector.IsNear(vector);
                if (!isWidthSide)
                {
                    compareVector = vartexPoints[1] - vartexPoints[0];
                    compareUnitVector = compareVector.UnitVector();
                    isWidthSide = compareUnitVector.IsNear(vector);
                }
                if (isWidthSide)
                {
                    box.Width = vartexPoints[0].Distance(vartexPoints[1]);
                    box.Height = vartexPoints[1].Distance(vartexPoints[2]);
                }
                else
                {
                    // The first side does not lie along vector, so the second side is tried both
                    // ways; if it matches, width and height swap roles.
                    compareVector = vartexPoints[1] - vartexPoints[2];
                    compareUnitVector = compareVector.UnitVector();
                    if (!compareUnitVector.IsNear(vector))
                    {
                        compareVector = vartexPoints[2] - vartexPoints[1];
                        compareUnitVector = compareVector.UnitVector();
                        if (!compareUnitVector.IsNear(vector))
                        {
                            return null;
                        }
                    }
                    box.Width = vartexPoints[1].Distance(vartexPoints[2]);
                    box.Height = vartexPoints[0].Distance(vartexPoints[1]);
                }
                box.Depth = depth;

                //頂点が直方体の辺上にあるかチェック
                bool onEdge = false;
                foreach (Point point in vartexPoints)
                {
                    // Edges 0 through 6 are checked; one point within 1.0 of one edge is enough to
                    // keep the box.
                    for (int i = 0; i < 7; i++)
                    {
                        Point edge = box.get_Edge(i);
                        if (edge.IsNear(point, 1.0))
                        {
                            onEdge = true;
                            break;
                        }
                    }
                }
                // None of the four points lay near any checked edge, so the box is rejected.
                if (!onEdge)
                {
                    return null;
                }
                
                return box;
            }
            return null;
        }
        #endregion
        #endregion
        #region private class PointPairWithBetween
        /// <summary>
        /// 2つのPoint、間のPointを管理するクラス
        /// </summary>
        private class PointPairWithBetween
        {
            /// <summary>
            /// Nullable ends: point1 is null only in the all-corners pair, and point2 stays null
            /// while a pair is open or when no later vertex closes it.
            /// </summary>
            public Point? point1;
            public Point? point2;
            /// <summary>
            /// Corner vertices passed between point1 and point2, in walk order.
            /// </summary>
            public List<Point> betweenPoints;

            public PointPairWithBetween()
            {
                this.betweenPoints = new List<Point>();
            }

            /// <summary>
            /// Only ready pairs have a length, so only they enter the distance dictionary.
            /// </summary>
            public bool IsReady
            {
                get
                {
                    return this.point1 != null && this.point2 != null;
                }
            }
            public double GetPairDistance()
            {
                if (this.point1 != null && this.point2 != null)
                {
                    return ((Point)this.point1).Distance((Point)this.point2);
                }
                // Calling this on a pair missing an end throws.
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Copies both ends and builds a new between list, so adding to the clone's list leaves
            /// the original untouched.
            /// </summary>
            public PointPairWithBetween Clone()
            {
                PointPairWithBetween clone = new PointPairWithBetween();
                clone.point1 = this.point1;
                clone.point2 = this.point2;
                foreach (Point point in this.betweenPoints)
                {
                    clone.betweenPoints.Add(point);
                }
                return clone;
            }
        }
        #endregion
    }
}
