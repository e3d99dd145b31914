/*
 * Runs an interactive mirror command on the selected drawing entities, and can copy them first
 * when copy mode is on. OnInitialize sets up the axis line rubber, the box rubber, the panel and
 * the point picker. OnStart asks for entities, OnEnter gathers them with GetEntities and switches
 * to point picking, OnMovePoint previews the result and OnSelectChangedPoint commits it. A panel
 * RadioType other than 2 mirrors about one picked point, while 2 mirrors about the line through
 * two picked points. Both ReverseEntities overloads get their transforms from GetReverseArg and
 * then either move only the box rubber (when outsideBox is non-empty) or edit the entities and
 * repair their wires, fixtures and measure links. The entities field holds the working set between
 * OnEnter and the final pick; in copy mode the edits go to newEntities produced by DoCopy.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using Geo = ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
using Cube = ValleLia.Primitives.Cube;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Measure = ValleLia.Entities.General.Measure;
using Xline = ValleLia.Primitives.Xline;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 反転のクラスです。
	/// </summary>
	public class Reverse : Reproduce
	{
		/// <summary>
		/// The selection handed to OnInitialize; it is the active picker during the entity stage
		/// and is cleared between repeated runs when the command continues.
		/// </summary>
		private SelectEntity selectEntity;
		/// <summary>
		/// Collects the mirror points: index 0 is the single mirror point, or the first point of
		/// the mirror line when RadioType is 2, and index 1 is that line's second point.
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// Read on every preview and commit for RadioType and PartsReverse, so a panel change takes
		/// effect on the next mouse move.
		/// </summary>
		private ReversePanel reversePanel;
		/// <summary>
		/// Holds xline, which draws the mirror axis; ReverseEntities sets its start, direction and
		/// layout at the end of each call.
		/// </summary>
		private RubberOfPrimitive rubber;
		private Xline xline;
        /// <summary>
        /// Becomes true only when a fourth command token equals "Copy"; it makes every preview and
        /// commit reverse the copies in newEntities instead of the originals.
        /// </summary>
        private bool copyMode = false;

        public Reverse()
		{
			EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoWiringHiddenLine = true;
		}

		//ステータス設定
		public static void OnCommandStatus(
			SelectEntity selectEntity, CommandStatus status)
		{
			// The command is enabled only while at least one entity is selected.
			status.Enabled = false;

			if (selectEntity.Count > 0)
			{
				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records whether entities were preselected; later it decides whether a
			// commit ends the command or loops back to entity selection. With nothing selected,
			// initialization fails here.
			ObjectStart = (selectEntity.Count > 0);

			if (!ObjectStart)
			{
				return false;
			}

            // The length check comes before the index, so commands with three or fewer tokens keep
            // copyMode false.
            if (cmd.Length > 3)
            {
                if (cmd[3] == "Copy")
                {
                    copyMode = true;
                }
            }
            
            //全体初期化
            this.selectEntity = selectEntity;

			//ラバー初期化
			rubber = new RubberOfPrimitive();
			System.Drawing.Color color = Application.SystemColors.Rubber;
			rubber.SetFixColor(color);
			// The axis line starts with no geometry; ReverseEntities fills in StartPoint and
			// Vector once a point exists.
			rubber.Add(xline = new Xline());
			xline.IsBoth = true;
			AddRubberItem(rubber);

			//コンテキストパネル
			AddPanel(reversePanel = new ReversePanel(copyMode), 10);
			// Panel edits reset point picking through PanelValueChanged.
			reversePanel.ValueChanged += PanelValueChanged;

			//選択ポイント初期化設定
			selectPoint = new SelectPoint();
			// On paper, points are picked in layout space; otherwise they are picked through
			// viewports, which is what gives SelectedPoint a Viewport for GetReverseArg.
			if (DrawingMode == DrawingMode.Paper)
			{
				selectPoint.SelectMode = SelectPoint.SelectModeFlags.Layout;
			}
			else
			{
				selectPoint.SelectMode = SelectPoint.SelectModeFlags.Viewport;
			}

			//外枠ラバー初期化設定
			rubberOutSideItem = new RubberOfPrimitive();
			color = Application.SystemColors.Rubber;
			rubberOutSideItem.SetFixColor(color);
			// The box rubber gets a layout only in model mode: it uses the selection's tracker
			// layout when there is one, and the current layout otherwise.
			if (DrawingMode == DrawingMode.Model)
			{
				//選択要素があればその要素のレイアウトID
				if (selectEntity.TrackerParam.Layout != null)
				{
					Layout layout = selectEntity.TrackerParam.Layout;
					rubberOutSideItem.LayoutID = layout.ID;
				}
				else //停車場ツールなど
				{
					rubberOutSideItem.LayoutID = CurrentLayoutID;
				}
			}
			AddRubberItem(rubberOutSideItem);

			// The preview box is drawn with this cube, and it stays hidden until a preview copies
			// outsideBox into it.
			rubberCube = new Cube();
			rubberCube.PenColor = 7;
			rubberCube.PenWidth = 1;
			rubberCube.PenPattern = 1;

			rubberOutSideItem.Add(rubberCube);
			rubberOutSideItem.Visible = false;

			return true;
		}

		public override void OnStart()
		{
			// With the debug switch on, rubber entities are drawn in rubber colour.
			if (Application.get_Debug("ラバー色表示"))
			{
				RubberColorInRubberEntities = true;
			}

			// There is no working set until OnEnter builds one from the selection.
			entities = null;
			OperationMessage = "反転する要素を指定します";

			// Append mode lets each pick add to the selection instead of replacing it.
			selectEntity.AppendMode = true;
			SelectItem = selectEntity;
		}

		public override void OnEnd()
		{
			// A selection that was preselected is left in place; otherwise the leftover picks are
			// cleared.
			if (!ObjectStart)
			{
				selectEntity.Clear();
			}

			selectPoint.Clear();
			rubberOutSideItem.Clear();
			// GC.KeepAlive only keeps this instance reachable up to this point; it has no other
			// effect.
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			// Enter acts only during the entity stage: it expands the selection through
			// GetEntities, stores it and records its original bounding box, then moves on to
			// picking points.
			if (selectEntity.Count > 0)
			{
				if (SelectItem == selectEntity)
				{
					DbEntities entities = GetEntities(selectEntity);
					this.entities = entities;

                    SetOriginalOutsideBox(entities, true);

                    OperationMessage = "反転の基準となる位置を指定します";

					selectPoint.Clear();
					SelectItem = selectPoint;
				}
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作り掛けのもののみ「戻る」コマンドを受け付ける
		/// 完成している物はキャンセルとして処理
		/// </summary>
		public override void OnBack()
		{
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
                ReSelectOnEnd	= true;
                CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
            //右クリックコンテキストパネル
            ReversePanel panel = new ReversePanel(false);
            panel.InitContextPanel(reversePanel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
		}

        public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Each move first discards the previous preview's pending changes and hides the box,
			// so previews never stack up.
			CancelUpdateEntities();
			rubberOutSideItem.Visible = false;

			// This prepares outsideBox from the working set. Because it is non-empty,
			// ReverseEntities takes its preview branch and only transforms the box rubber.
			SetOutsideBox(entities);

			//Selectポイント0で左右反転の場合
			if (selectPoint.Count == 0 && reversePanel.RadioType != 2)
			{
                if (copyMode)
                {
                    // In copy mode the copy is made at the cursor first and the preview reverses
                    // newEntities, so the originals are left untouched.
                    DoCopy(entities, tempItem.Point, null, null);
                    ReverseEntities(newEntities, tempItem);
                }
                else {
                    ReverseEntities(entities, tempItem);
                }
			}
            //Selectポイント1の場合 平面反転の場合
            else if (selectPoint.Count == 1 && reversePanel.RadioType == 2)
			{
                if (copyMode)
                {
                    DoCopy(entities, tempItem.Point, null, null);
                    ReverseEntities(newEntities, selectPoint[0], tempItem);
                }
                else
                {
                    ReverseEntities(entities, selectPoint[0], tempItem);
                }
			}
			else
			{
				rubber.Visible = false;
				SetRedrawRubber();
			}
		}

		public override void OnLeavePoint()
		{
			// Leaving the drawing area undoes the preview and hides both rubbers.
			CancelUpdateEntities();
			rubberOutSideItem.Visible = false;
			rubber.Visible = false;
			SetRedrawRubber();
		}

		public override void OnSelectChangedPoint()
		{
			// A committed pick first drops any preview changes, so only the final transform is
			// flushed.
			CancelUpdateEntities();
			rubberOutSideItem.Visible = false;

			// A point that has not been picked comes back as null and is tested below.
			SelectedPoint p1 = selectPoint[0];
			SelectedPoint p2 = selectPoint[1];

			// Called with null here, where OnMovePoint passes entities; ReverseEntities then edits
			// the entities instead of only moving the box rubber.
			SetOutsideBox(null);

			//Selectポイント0で左右反転の場合
			if (reversePanel.RadioType != 2)
            {
                if (p1 != null)
                {

                    if (copyMode)
                    {
                        DoCopy(entities, p1.Point, null, null);
                        ReverseEntities(newEntities, p1);
                        Message.Stock.Flush();
                    }
                    else
                    {
                        ReverseEntities(entities, p1);
                    }
                    // Commits the pending entity updates made by ReverseEntities.
                    FlushUpdateEntities();

                    //単発か継続か
                    if (ObjectStart)
                    {
                        CommandEnd();
                    }
                    else //継続時
                    {
                        selectEntity.Clear();
                        entities = null;
                        rubber.Visible = false;
                        OperationMessage = "反転する要素を指定します";
                        SelectItem = selectEntity;
                    }
                }
            }
			//Selectポイント1の場合 平面反転の場合
			else if (reversePanel.RadioType == 2)
			{
				// In mode 2 the first point becomes the base of the picker, so the second pick is
				// taken relative to it; without a first point the base is cleared.
				if (p1 != null)
				{
					selectPoint.SetBasePoint(p1.Point);
				}
				else
				{
					selectPoint.SetBasePoint();
				}

				// The mirror is applied only after the second point is picked; the base point is
				// then cleared for the next run.
				if (p2 != null)
				{
                    if (copyMode)
                    {
                        DoCopy(entities, p1.Point, null, null);
                        ReverseEntities(newEntities, p1, p2);
                        Message.Stock.Flush();
                    }
                    else
                    {
                        ReverseEntities(entities, p1, p2);
                    }
                    FlushUpdateEntities();

					selectPoint.SetBasePoint();

					//単発か継続か
					if (ObjectStart)
					{
						CommandEnd();
					}
					else //継続時
					{
                        selectEntity.Clear();
                        entities = null;
                        rubber.Visible = false;
						OperationMessage = "反転する要素を指定します";
						SelectItem = selectEntity;
					}
				}
			}
		}

		/// <summary>
		/// (選択ポイント0と選択ポイント1)  で(左右もしくは上下もしくは面)反転
		/// </summary>
		private void ReverseEntities(DbEntities entities, SelectedPoint p1, SelectedPoint p2)
        {
            //反転の情報
            ReverseArg arg = null;
            RotateArg rotateArgBase0 = null;
            RotateArg rotateArgBase1 = null;
            RotateArg rotateArgToModel = null;
            RotateArg rotateArgToPaper = null;
            // Mirroring about an arbitrary line becomes rotate, axis reverse, rotate back.
            // GetReverseArg supplies the arguments, and the Base0/Base1 ones are null or identity
            // when the line is already axis-aligned.
            GetReverseArg(p1,p2, ref arg, ref rotateArgBase0, ref rotateArgBase1, ref rotateArgToModel, ref rotateArgToPaper);

			//2021.11.06 矩形ラバー表示
			if (!outsideBox.IsEmpty())
			{
				//Z回転移動
				if (rotateArgBase0 != null)
				{
					// Each rotation is taken about its BasePoint: the box is shifted so the base
					// point sits at the origin, rotated, then shifted back. The steps run in the
					// same order as the entity edits below, so the preview matches the result.
					var moveV = -rotateArgBase0.BasePoint;
					outsideBox.Move(moveV);
					outsideBox.Rotate(rotateArgBase0.RotateMatrix);
					outsideBox.Move(rotateArgBase0.BasePoint);
				}

				//ToPaper回転移動
				if (rotateArgToPaper != null)
				{
					var moveV = -rotateArgToPaper.BasePoint;
					outsideBox.Move(moveV);
					outsideBox.Rotate(rotateArgToPaper.RotateMatrix);
					outsideBox.Move(rotateArgToPaper.BasePoint);
				}

				// Example: a box centred at (10,0), base (5,0), ReverseX: moving by (-5,0) gives
				// (5,0), reversing gives (-5,0), and moving back gives (0,0).
				var baseBoxMoveV = -arg.BasePoint;
				outsideBox.Move(baseBoxMoveV);
				//反転結果
				outsideBox.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				outsideBox.Move(arg.BasePoint);

				//ToModel回転移動
				if (rotateArgToModel != null)
				{
					var moveV = -rotateArgToModel.BasePoint;
					outsideBox.Move(moveV);
					outsideBox.Rotate(rotateArgToModel.RotateMatrix);
					outsideBox.Move(rotateArgToModel.BasePoint);
				}

				//X回転移動
				if (rotateArgBase1 != null)
				{
					var moveV = -rotateArgBase1.BasePoint;
					outsideBox.Move(moveV);
					outsideBox.Rotate(rotateArgBase1.RotateMatrix);
					outsideBox.Move(rotateArgBase1.BasePoint);
				}

				//ラバー反映
				rubberCube.ShapeOfLower.Normal = outsideBox.Normal;
				rubberCube.ShapeOfLower.Vector = outsideBox.Vector;
				rubberCube.ShapeOfLower.Center = outsideBox.Center;
				rubberCube.ShapeOfLower.Width = outsideBox.Width;
				rubberCube.ShapeOfLower.Height = outsideBox.Height;
				rubberCube.Depth = outsideBox.Depth;
                rubberOutSideItem.Visible = true;
            }
            else
            {
                // Maintenance spaces whose linked owner is also being reversed are excluded, so
                // they are not reversed a second time on their own.
                var skipReverseEntityIDs = CreateSkipReverseEntityIDs(entities, arg);
                //管路要素が含まれている場合への対応
                if (rotateArgToModel != null && rotateArgToPaper != null)
                {
                    // The ToModel/ToPaper arguments exist only when the first point was picked in
                    // a viewport. Entities are then regrouped by container, each Container adds
                    // its route entities through AddRouteEntitiesByReverse, and the wall
                    // collection from GetContainerEntities is added too.
                    DbEntities wall = null;
                    var containerEntities = Container.GetContainerEntities(entities, ref wall);
                    DbEntities reverseEntities = new DbEntities();
                    foreach (var key in containerEntities.Keys)
                    {
                        if (FindEntity(key) is Container c)
                        {
                            reverseEntities.Add(c.AddRouteEntitiesByReverse(containerEntities[key]));
                        }
                        else
                        {
                            reverseEntities.Add(containerEntities[key]);
                        }
                    }
                    // From here on, entities refers to the expanded set, so the wire, fixture and
                    // measure passes below also cover the added route entities and the wall.
                    entities = reverseEntities;
                    reverseEntities.Add(wall);
                    //回転
                    foreach (var e in reverseEntities.Values)
                    {
                        // Only enabled entities that can both rotate and reverse are changed. The
                        // order is the line rotation, then into paper orientation, then the axis
                        // flip, then back to model, then the line rotation undone.
                        if (e.IsStatusEnable && !skipReverseEntityIDs.Contains(e.ID))
                        {
                            IRotate rotateEntity = e as IRotate;
                            IReverse reverseEntity = e as IReverse;
                            if (rotateEntity != null && reverseEntity != null)
                            {
                                rotateEntity.Rotate(rotateArgBase0);
                                rotateEntity.Rotate(rotateArgToPaper);
                                reverseEntity.Reverse(arg);
                                rotateEntity.Rotate(rotateArgToModel);
                                rotateEntity.Rotate(rotateArgBase1);
                            }
                        }
                    }

                    // The line rotations are folded into the paper and model matrices before the
                    // containers are handed to ReverseContainer. The matrices are changed only
                    // after the entity loop, which has already used them separately.
                    rotateArgToPaper.RotateMatrix *= rotateArgBase0.RotateMatrix;
                    rotateArgToModel.RotateMatrix = rotateArgBase1.RotateMatrix * rotateArgToModel.RotateMatrix;
                    var routeEntities = Container.GetContainerEntities(reverseEntities);
                    foreach (var id in routeEntities.Keys) {
                        if (FindEntity(id) is Container c) {
                            // If any container cannot be reversed, all pending updates of this
                            // call are discarded.
                            if (!c.ReverseContainer(routeEntities[id], arg, rotateArgToPaper, rotateArgToModel)) {
                                CancelUpdateEntities();
                            }
                        }
                    }
                }
                else
                {
                    // Without a viewport there are no paper/model steps: each entity is rotated
                    // onto the axis, flipped and rotated back.
                    foreach (var e in entities.Values)
                    {
                        if (!skipReverseEntityIDs.Contains(e.ID))
                        {
                            IRotate rotateEntity = e as IRotate;
                            IReverse reverseEntity = e as IReverse;
                            if (rotateEntity != null && reverseEntity != null)
                            {
                                rotateEntity.Rotate(rotateArgBase0);
                                reverseEntity.Reverse(arg);
                                rotateEntity.Rotate(rotateArgBase1);
                            }
                        }
                    }
                }
                // With PartsReverse on, polyface solids are linked again to maintenance spaces
                // that are in the same set.
                if (arg.PartsReverse)
                {
                    AddLinkageItemForMaintenanceSpacePolyfaceSolid(entities);
                }

                var enties = entities;
                if (arg.ReverseZ) {
                    //Z反転の場合、管路要素は反転できない
                    enties = new DbEntities();
                }
                //反転終了時の処理
                foreach (DbEntity e in entities.Values)
                {
                    // Wires redo their hidden-line marks after moving. Electric wires also drop
                    // linkage items based on the set passed to them.
                    ElWire elwire = e as ElWire;
                    if (elwire != null)
                    {
                        elwire.UpdateHiddenLineMarks();
                    }
                    ElectricWire elWire = e as ElectricWire;
                    if (elWire != null)
                    {
                        elWire.UpdateHiddenLineMarks();
                        elWire.UpdateDeleteLinkageItem(enties);
                    }
                }

                //建具の収まり線の対応
                foreach (var entity in entities.Values)
                {
                    // Fixtures are attached again to their parent wall, so their fitting lines
                    // follow the mirrored wall.
                    if (entity is Fixture f)
                    {
                        f.AttachToParentWall();
                    }
                }

                //リンケージアイテムが削除されている場合の対応
                foreach (var entity in entities.Values)
                {
                    // A measure keeps a drag-point link only if the linked entity is also in the
                    // set. Otherwise the link is deleted and its width/height information is
                    // recomputed.
                    if (entity is Measure m)
                    {
                        var item = m.GetLinkageItem("DragPoint0");
                        if (item != null && !entities.Contains(item.ID))
                        {
                            m.DeleteLinkageItem("DragPoint0");
                            m.UpdateWHInformation();
                        }
                        item = m.GetLinkageItem("DragPoint1");
                        if (item != null && !entities.Contains(item.ID))
                        {
                            m.DeleteLinkageItem("DragPoint1");
                            m.UpdateWHInformation();
                        }
                    }
                }
            }

            // The axis rubber runs through p1 along the direction between the two points. On paper
            // the full 3D direction is used and the rubber has layout 0; in a model, p1's layout
            // is used and the direction is flattened to XY.
            xline.StartPoint = p1.Point;
			if (DrawingMode == DrawingMode.Paper)
			{
				rubber.LayoutID = 0;
				var v = p1.Point - p2.Point;
				var lookV = v.UnitVector();
				xline.Vector = lookV;
			}
			else
			{
				rubber.LayoutID = p1.Layout.ID;
				var v = p1.Point - p2.Point;
				var lookV = v.UnitVectorXY();
				xline.Vector = lookV;
			}
			rubber.Visible = true;
			SetRedrawRubber();
		}

		/// <summary>
		/// (選択ポイント0)  で(左右もしくは上下)反転
		/// </summary>
		private void ReverseEntities(DbEntities entities, SelectedPoint p1)
        {
            // With one point, GetReverseArg leaves both line rotations null. Only the viewport
            // case adds paper/model rotations around the flip.
            ReverseArg arg = null;
            RotateArg rotateArg0 = null;
            RotateArg rotateArg1 = null;
            RotateArg rotateArgToModel = null;
            RotateArg rotateArgToPaper = null;
            GetReverseArg(p1, null, ref arg, ref rotateArg0, ref rotateArg1, ref rotateArgToModel, ref rotateArgToPaper);

            //2020.12.25 ラバー表示
            if (!outsideBox.IsEmpty())
			{
				//ToPaper回転移動
				if (rotateArgToPaper != null)
				{
					// The box preview rotates into paper orientation, flips about arg.BasePoint
					// and rotates back, each step taken about its base point, as in the two-point
					// overload.
					var moveV = -rotateArgToPaper.BasePoint;
					outsideBox.Move(moveV);
					outsideBox.Rotate(rotateArgToPaper.RotateMatrix);
					outsideBox.Move(rotateArgToPaper.BasePoint);
				}

				var baseBoxMoveV = -arg.BasePoint;
				outsideBox.Move(baseBoxMoveV);
				//反転結果
				outsideBox.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				outsideBox.Move(arg.BasePoint);

				//ToModel回転移動
				if (rotateArgToModel != null)
				{
					var moveV = -rotateArgToModel.BasePoint;
					outsideBox.Move(moveV);
					outsideBox.Rotate(rotateArgToModel.RotateMatrix);
					outsideBox.Move(rotateArgToModel.BasePoint);
				}

				//ラバー反映
				rubberCube.ShapeOfLower.Normal = outsideBox.Normal;
				rubberCube.ShapeOfLower.Vector = outsideBox.Vector;
				rubberCube.ShapeOfLower.Center = outsideBox.Center;
				rubberCube.ShapeOfLower.Width = outsideBox.Width;
				rubberCube.ShapeOfLower.Height = outsideBox.Height;
				rubberCube.Depth = outsideBox.Depth;
                rubberOutSideItem.Visible = true;
            }
            else
            {
                // The same skip set and container regrouping as in the two-point overload, but
                // without the line rotations.
                var skipReverseEntityIDs = CreateSkipReverseEntityIDs(entities, arg);
                //管路要素が含まれている場合への対応
                if (rotateArgToModel != null && rotateArgToPaper != null)
                {
                    DbEntities wall = null;
                    var containerEntities = Container.GetContainerEntities(entities, ref wall);
                    DbEntities reverseEntities = new DbEntities();
                    foreach (var id in containerEntities.Keys)
                    {
                        if (FindEntity(id) is Container c)
                        {
                            reverseEntities.Add(c.AddRouteEntitiesByReverse(containerEntities[id]));
                        }
                        else
                        {
                            reverseEntities.Add(containerEntities[id]);
                        }
                    }
                    entities = reverseEntities;
                    reverseEntities.Add(wall);
                    //回転
                    foreach (var e in reverseEntities.Values)
                    {
                        if (e.IsStatusEnable && !skipReverseEntityIDs.Contains(e.ID))
                        {
                            IRotate rotateEntity = e as IRotate;
                            IReverse reverseEntity = e as IReverse;
                            if (rotateEntity != null && reverseEntity != null)
                            {
                                rotateEntity.Rotate(rotateArgToPaper);
                                reverseEntity.Reverse(arg);
                                rotateEntity.Rotate(rotateArgToModel);
                            }
                        }
                    }
                    //回転移動
                    var routeEntities = Container.GetContainerEntities(reverseEntities);
                    foreach (var id in routeEntities.Keys) {
                        if (FindEntity(id) is Container c) {
                            if (!c.ReverseContainer(routeEntities[id], arg, rotateArgToPaper, rotateArgToModel)) {
                                CancelUpdateEntities();
                            }
                        }
                    }
                }
                else
                {
                    // Outside a viewport the entities are only flipped, so they need IReverse but
                    // not IRotate here.
                    foreach (var e in entities.Values)
                    {
                        if (!skipReverseEntityIDs.Contains(e.ID))
                        {
                            IReverse reverseEntity = e as IReverse;
                            if (reverseEntity != null)
                            {
                                reverseEntity.Reverse(arg);
                            }
                        }
                    }
                }
                if (arg.PartsReverse)
                {
                    AddLinkageItemForMaintenanceSpacePolyfaceSolid(entities);
                }

                var enties = entities;
                if (arg.ReverseZ) {
                    //Z反転の場合、管路要素は反転できない
                    enties = new DbEntities();
                }
                //反転終了時の処理
                foreach (DbEntity e in entities.Values)
                {
                    ElWire elwire = e as ElWire;
                    if (elwire != null)
                    {
                        elwire.UpdateHiddenLineMarks();
                    }
                    ElectricWire elWire = e as ElectricWire;
                    if (elWire != null)
                    {
                        elWire.UpdateHiddenLineMarks();
                        elWire.UpdateDeleteLinkageItem(enties);
                    }
                }

                //建具の収まり線の対応
                foreach (var entity in entities.Values)
                {
                    if (entity is Fixture f)
                    {
                        f.AttachToParentWall();
                    }
                }

                //リンケージアイテムが削除されている場合の対応
                foreach (var entity in entities.Values)
                {
                    if (entity is Measure m)
                    {
                        var item = m.GetLinkageItem("DragPoint0");
                        if (item != null && !entities.Contains(item.ID))
                        {
                            m.DeleteLinkageItem("DragPoint0");
                            m.UpdateWHInformation();
                        }
                        item = m.GetLinkageItem("DragPoint1");
                        if (item != null && !entities.Contains(item.ID))
                        {
                            m.DeleteLinkageItem("DragPoint1");
                            m.UpdateWHInformation();
                        }
                    }
                }
            }

            xline.StartPoint = p1.Point;
            // RadioType 0 flips X, so the axis drawn is vertical; the other one-point mode flips
            // Y, so the axis is horizontal.
            if (reversePanel.RadioType == 0)
            {
            	Geo.Point v = Geo.Point.YVector;
            	xline.Vector = v;
            }
            else
            {
            	Geo.Point v = Geo.Point.XVector;
            	xline.Vector = v;
            }
            if (DrawingMode == DrawingMode.Paper)
            {
            	rubber.LayoutID = 0;
            	// On paper the axis direction is carried through the viewport's model matrix, to
            	// match the rotation the entities received.
            	Geo.Matrix mat = p1.Viewport.ToModelMatrix;
            	xline.Vector *= mat;
            }
            else
            {
            	rubber.LayoutID = p1.Layout.ID;
            }
            rubber.Visible = true;
            SetRedrawRubber();
		}

		/// <summary>
		/// 反転の情報を取得します（ビューポート内で反転時は水平方向の向きを取得して反転させる）
		/// </summary>
		private void GetReverseArg(SelectedPoint p1, SelectedPoint p2, 
			                       ref ReverseArg arg, 
			                       ref RotateArg rotateArg0, 
			                       ref RotateArg rotateArg1,
			                       ref RotateArg rotateArgToModel,
			                       ref RotateArg rotateArgToPaper)
		{
			//左右反転の場合
			if (p2 == null)
			{
				//左右反転
				arg = new ReverseArg();
				// One point: arg flips X when RadioType is 0 and Y otherwise, never Z, keeping
				// text orientation locked.
				arg.BasePoint = p1.Point;
				arg.ReverseX = (reversePanel.RadioType == 0);
				arg.ReverseY = !arg.ReverseX;
				arg.ReverseZ = false;
				arg.TextLock = true;
				arg.PartsReverse = reversePanel.PartsReverse;
				rotateArg0 = null;
				rotateArg1 = null;

				rotateArgToModel = null;
				rotateArgToPaper = null;
				// When the point came from a viewport, the flip is wrapped in ToPaper and ToModel
				// rotations about p1, so it follows the viewport's horizontal rather than the
				// model axes.
				if (p1.Viewport != null)
				{
					rotateArgToModel = new RotateArg();
					rotateArgToModel.BasePoint = p1.Point;
					rotateArgToModel.RotateMatrix = p1.Viewport.ToModelMatrix;
	
					rotateArgToPaper = new RotateArg();
					rotateArgToPaper.BasePoint = p1.Point;
					rotateArgToPaper.RotateMatrix = p1.Viewport.ToPaperMatrix;
				}
			}
			else
			{
				//平面反転
				arg = new ReverseArg();
				// Two points: the default is a Y flip, which mirrors about the horizontal line
				// through p1. The branches below keep it, swap it to an X flip for a vertical
				// line, or add rotations for a slanted line.
				arg.BasePoint = p1.Point;
				arg.ReverseX = false;
				arg.ReverseY = true;
				arg.ReverseZ = false;
				arg.TextLock = true;
				arg.PartsReverse = reversePanel.PartsReverse;

				if (p1.Viewport != null)
				{
					// In a viewport, the line direction is measured in paper coordinates, so the
					// angle is the one seen on the sheet.
					Geo.Matrix paperMatrix = p1.Viewport.ToPaperMatrix;
					Geo.Point pa = p1.Point * paperMatrix;
					paperMatrix = p1.Viewport.ToPaperMatrix;
					Geo.Point v = p2.Point * paperMatrix - pa;
					v = v.UnitVectorXY();
					Geo.Point base_v = Geo.Point.XVector;
					// rot is the XY angle from the X axis to the line direction. The two line
					// rotations start as identity, so lines at 0 or 180 degrees need only the Y
					// flip.
					double rot = base_v.AngleXY(v);

					rotateArgToModel = new RotateArg();
					rotateArgToModel.BasePoint = p1.Point;
					rotateArgToModel.RotateMatrix = p1.Viewport.ToModelMatrix;
	
					rotateArgToPaper = new RotateArg();
					rotateArgToPaper.BasePoint = p1.Point;
					rotateArgToPaper.RotateMatrix = p1.Viewport.ToPaperMatrix;
	
					rotateArg0 = new RotateArg();
					rotateArg0.BasePoint = p1.Point;
					rotateArg0.RotateMatrix = Geo.Matrix.Identity;

					rotateArg1 = new RotateArg();
					rotateArg1.BasePoint = p1.Point;
					rotateArg1.RotateMatrix = Geo.Matrix.Identity;

                    // Lines at 90 or 270 degrees use an X flip directly. Any other angle uses
                    // rotate by -rot, Y flip, rotate by rot, all about p1.
                    if (!Geo.Angle.IsNear(rot, 0d) && !Geo.Angle.IsNear(rot, 180d))
					{
                        if (!Geo.Angle.IsNear(rot, 90d) && !Geo.Angle.IsNear(rot, 270d))
						{
                            var mat = Geo.Matrix.RotationZ(rot);
                            var v2 = Geo.Point.XVector * mat;
							bool aflag = false;
                            // The sign check rotates the X axis by rot and negates rot when the
                            // result isn't parallel to v or the flag is set. For example, if
                            // AngleXY returns 45 for a direction of (1,-1), the rotated axis
                            // (0.707,0.707) is not parallel, so rot becomes -45.
                            if (!v.IsParallelXY(v2, ref aflag) || aflag)
							{
								rot = -rot;
							}
							
							//回転2
							var rotMat1 =  Geo.Matrix.RotationV(p1.Normal, -rot);
							rotateArg0.RotateMatrix = rotMat1;
							rotateArg0.TextLock = true;
							rotateArg0.TextNormal = p1.Normal;
							rotateArg0.TextVector = p1.Vector;
							
							// The inverse rotation, applied after the flip, puts the mirrored
							// geometry back around the original line.
							Geo.Matrix mat2 = Geo.Matrix.RotationV(p1.Normal, rot);
							rotateArg1.RotateMatrix = mat2;
							rotateArg1.TextLock = true;
							rotateArg1.TextNormal = p1.Normal;
							rotateArg1.TextVector = p1.Vector;
						}
						else
						{
							arg.ReverseX = true;
							arg.ReverseY = false;
						}
					}
				}
				else
				{
					// Without a viewport the same angle logic is used on the model XY direction,
					// and no paper/model rotations are made.
					rotateArgToModel = null;
					rotateArgToPaper = null;
					Geo.Point v1 = p2.Point - p1.Point;
					v1 = v1.UnitVectorXY();
					Geo.Point base_v = Geo.Point.XVector;
					double rot = base_v.AngleXY(v1);

					rotateArg0 = new RotateArg();
					rotateArg0.BasePoint = p1.Point;
					rotateArg0.RotateMatrix = Geo.Matrix.Identity;

					rotateArg1 = new RotateArg();
					rotateArg1.BasePoint = p1.Point;
					rotateArg1.RotateMatrix = Geo.Matrix.Identity;

                    if (!Geo.Angle.IsNear(rot, 0d) && !Geo.Angle.IsNear(rot, 180d))
					{
                        if (!Geo.Angle.IsNear(rot, 90d) && !Geo.Angle.IsNear(rot, 270d))
						{
                            var mat = Geo.Matrix.RotationZ(rot);
                            var v2 = Geo.Point.XVector * mat;
							bool aflag = false;
                            if (!v1.IsParallelXY(v2, ref aflag) || aflag)
							{
								rot = -rot;
							}
							
							//回転2
							Geo.Matrix mat1 = Geo.Matrix.RotationV(p1.Normal, -rot);
							rotateArg0.RotateMatrix = mat1;
							rotateArg0.TextLock = true;
							rotateArg0.TextNormal = p1.Normal;
							rotateArg0.TextVector = p1.Vector;
							
							Geo.Matrix mat2 = Geo.Matrix.RotationV(p1.Normal, rot);
							rotateArg1.RotateMatrix = mat2;
							rotateArg1.TextLock = true;
							rotateArg1.TextNormal = p1.Normal;
							rotateArg1.TextVector = p1.Vector;
						}
						else
						{
							arg.ReverseX = true;
							arg.ReverseY = false;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 要素が要素番号から取得できないケースに対応する回避策
		/// </summary>
		private DbEntities GetEntities(SelectEntity selectEntity)
		{
			// Builds the working set from the selection. The picked items are expanded with
			// single-line members, wall fixtures and linked beam penetration areas.
			DbEntities entities = new DbEntities();
            foreach (SelectedEntity item in selectEntity.Items) {

                //信号てこの単線の場合
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    // Only exact SingleLine instances are expanded, into all line IDs for the
                    // item's viewport. IDs already present are skipped, and IDs that don't resolve
                    // are ignored.
                    var singleLineIDs = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
                    if (singleLineIDs != null) {
                        foreach (var id in singleLineIDs) {
                            if (!entities.Contains(id))
                            {
                                DbEntity AddEnt = FindEntity(id);
                                if (AddEnt != null)
                                {
                                    entities.Add(AddEnt);
                                }
                            }
                        }
                    }
				}
                else
                {
                    entities.Add(item.Entity);
                }
            }

            //建具IDを追加
            List<uint> fixtureIDs = new List<uint>();
			// Fixture IDs are collected first and added after the loop, so entities is not
			// modified while its Values are being enumerated.
			foreach (DbEntity e in entities.Values)
			{
				if (e is AWall w)
				{
					DbEntities fixtureEntities = w.GetFixtureEntities();
					if (fixtureEntities != null)
					{
						foreach (DbEntity fe in fixtureEntities.Values)
						{
							if (!entities.Contains(fe.ID))
							{
								fixtureIDs.Add(fe.ID);
							}
						}
					}
				}
			}
			foreach (var id in fixtureIDs)
			{
				entities.Add(FindEntity(id));
			}

            //面積をグループとして追加
            AddLinkedEntitiesByType(entities,typeof(BeamPenetrationArea));

			GC.KeepAlive(this);
			return entities;
		}

        private HashSet<uint> CreateSkipReverseEntityIDs(DbEntities entities, ReverseArg arg)
        {
            // Returns the IDs of maintenance spaces that have a "MaintenanceSpace" link to another
            // member of the same set; the reverse loops leave these unchanged.
            HashSet<uint> ids = new HashSet<uint>();
            foreach (DbEntity entity in entities)
            {
                var e = entity as Entity;
                // Entities that are not maintenance spaces are never skipped.
                if (e == null || FacilityEntity.IsMaintenanceSpace(e) == false)
                {
                    continue;
                }

                // With PartsReverse, polyface-solid maintenance spaces are always reversed
                // themselves; AddLinkageItemForMaintenanceSpacePolyfaceSolid then links them again
                // afterwards.
                if (arg.PartsReverse)
                {
                    string type = "General.MaintenanceSpacePolyfaceSolid.MaintenanceSpacePolyfaceSolid";
                    if (entity.EntityType == type)
                    {
                        continue;
                    }
                }

                var items = entity.GetLinkageItems();
                foreach (var item in items)
                {
                    if(item.Name == "MaintenanceSpace" && entities.Contains(item.ID)) {
                        ids.Add(entity.ID);
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return ids;
        }

        private void AddLinkageItemForMaintenanceSpacePolyfaceSolid(DbEntities entities)
        {
            // Each polyface solid whose "MaintenanceSpace" link points inside the set is linked
            // again to that entity; links to entities outside the set are left as they are.
            foreach (var entity in entities.Values)
            {
                if (entity is MaintenanceSpacePolyfaceSolid mptry)
                {
                    var item = entity.GetLinkageItem("MaintenanceSpace");
                    if (item != null && entities.Contains(item.ID))
                    {
                        var space = entities[item.ID] as Entity;
                        if(space != null)
                        {
                            mptry.AddLinkForMaintenanceSpace(space);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

		private void PanelValueChanged(object sender, EventArgs e)
		{
			// Switching to a one-point mode clears the base point and any picked point, so a first
			// point picked for mode 2 isn't taken as the mirror point.
			if (reversePanel.RadioType != 2)
			{
				selectPoint.SetBasePoint();
                if (selectPoint.Count > 0)
                {
                    selectPoint.Clear();
                }
			}
			// The preview is rebuilt with the new panel settings.
			RepeatTemp();
		}
	}
}
