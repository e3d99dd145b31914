/*
 * Turns selected drawing entities by exactly ±90° about the X, Y or Z axis, either all about one
 * shared centre or each about its own base point and axes. The command needs a selection made
 * before it starts. OnEnter widens that selection with GetEntities, backs up each entity and
 * stores the average of their BasePoint parameters as the rotation centre in @base. Each call to
 * Rotate applies one 90° turn, then updates wires, fixtures and measures and flushes the changes.
 * The tracker and SelectPoint let the user move the shared centre, and SetRubber switches the
 * on-screen axis preview between the two modes.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Measure = ValleLia.Entities.General.Measure;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Rotate90クラス
    /// </summary>
    public class Rotate90 : Command
    {
        /// <summary>
        /// 回転軸のタグ: an even tag turns +90°, an odd one -90° (Rotate reads it so).
        /// </summary>
        public enum Axis
        {
            /// <summary>
            /// Rotate compares plain int tags, so these values must stay 0 to 5. Tags 0/1 pick X,
            /// 2/3 pick Y and 4/5 pick Z; for example YMinus (3) turns -90° about Y.
            /// </summary>
            XPlus = 0,
            XMinus = 1,
            YPlus = 2,
            YMinus = 3,
            ZPlus = 4,
            ZMinus = 5,
        }

        #region 変数
        /// <summary>
        /// 移動する図形を含んだオブジェクト
        /// </summary>
        private SelectEntity	selectEntity;

        /// <summary>
        /// 移動する図形の配列
        /// </summary>
        private DbEntities		entities;

        /// <summary>
        /// 基準点を選択するオブジェクト
        /// </summary>
        private SelectPoint		selectPoint;

        /// <summary>
        /// 回転の基準点(要素の基準点を含む図形全体を含んだ外接図形の中心点）
        /// </summary>
        private Point			basePoint;

        /// <summary>
        /// 回転の基準点（モデル座標)
        /// </summary>
        private Point			@base;

        /// <summary>
        /// 基準点を変更するトラッカー
        /// </summary>
        private Tracker			basePointTracker;

        /// <summary>
        /// コマンドパネル
        /// </summary>
        private Rotate90Panel	panel;

        /// <summary>
        /// ゴム線オブジェクト
        /// </summary>
        private RubberOfPrimitive	rubber;

        /// <summary>
        /// ゴム線図形のXYZ軸
        /// </summary>
        private XYZAxis			xyzAxis;
        #endregion

        //*** コマンドの使用状態 ***//
        #region コマンドの使用状態を制御する -- OnCommandStatus(selectEntity, status)
        /// <summary>
        /// コマンドの使用状態を制御する
        /// </summary>
        /// <param name="selectEntity">選択された要素</param>
        /// <param name="status">コマンドの使用状態</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command starts disabled and is enabled by the first selected item that
            // qualifies. An item qualifies if it is not an Interference and is either not a
            // facility entity or a facility entity whose ContainerID is 0. With an empty selection
            // it stays disabled.
            status.Enabled = false;
            for(int index = 0; index < selectEntity.Count; index++)
            {
                var facilityEntity = selectEntity[index].Entity as FacilityEntity;
                if((facilityEntity == null || facilityEntity.ContainerID == 0)
                    && !(selectEntity[index].Entity is Interference))
                {
                    status.Enabled = true;
                    break;
                }
            }
        }
        #endregion

        //*** 初期処理 ***//
        #region コマンドの初期化を行う -- OnInitialize(cmd, args, selectEntity)
        /// <summary>
        /// コマンドの初期化を行う
        /// </summary>
        /// <param name="cmd">PrimaryButtonのメニュー階層</param>
        /// <param name="args">SecondaryButtonのメニュー階層</param>
        /// <param name="selectEntity">コマンドの入力要素</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The command runs only on a selection made beforehand: ObjectStart records that one
            // exists, and with nothing selected initialization returns false.
            ObjectStart = selectEntity.Count > 0;
            if(!ObjectStart)
            {
                return false;
            }
            this.selectEntity = selectEntity;

            # region パネルを作る
            this.panel = new Rotate90Panel();
            this.AddPanel(this.panel, 20);
            #endregion

            #region 基準点を変更するトラッカーを作る
            this.basePointTracker = new Tracker();
            basePointTracker.ClientColorNo	= SystemColorNo.TrackerGrip; // 基準点を変更するトラッカーカラー
            basePointTracker.CursorName		= "MoveBasePoint"; //カーソル名
            basePointTracker.ToolTipText	= "回転の中心位置を変更します。";   // ヒント
            // Clicking the grip starts picking a new rotation centre (see TrackerClickedEvent).
            basePointTracker.Clicked		+= new TrackerEventHandler(this.TrackerClickedEvent);  // クリックイベントの登録 
            this.AddTracker(this.basePointTracker);
            #endregion

            #region ゴム線オブジェクトの初期化を行う
            // The rubber only ever holds the XYZ axis preview; each refresh clears it and re-adds
            // the same xyzAxis object.
            this.rubber = new RubberOfPrimitive();

            // XYZ軸の作成  

            this.xyzAxis = new XYZAxis();
            this.xyzAxis.Length = 8;      // XYZ軸の長さ

            // The rubber is bound to a layout only in model drawing mode. It uses the first
            // selected item's layout if that item has one, otherwise the current layout.
            if(this.DrawingMode == DrawingMode.Model)
            {
                if(this.selectEntity[0].Layout != null)
                {
                    var layout		=	this.selectEntity[0].Layout;
                    this.rubber.LayoutID		=	layout.ID;
                }
                else
                {
                    this.rubber.LayoutID		=	this.CurrentLayoutID;
                }
            }
            this.AddRubberItem(this.rubber);
            #endregion

            #region 基準点を選択するオブジェクトを作る
            this.selectPoint = new SelectPoint();
            this.selectPoint.CursorName = "SelectPointMoveBasePoint";    // カーソル名
            // The picking space is the opposite of the drawing mode: paper coordinates in model
            // mode, model coordinates otherwise. OnLeavePoint reads this flag to decide whether
            // the tracker's paper point must be converted.
            if(this.DrawingMode == DrawingMode.Model)
            {
                this.selectPoint.SelectMode	= SelectPoint.SelectModeFlags.Paper;  // 用紙座標を入力
            }
            else
            {
                this.selectPoint.SelectMode	= SelectPoint.SelectModeFlags.Model;  // モデル座標を入力
            }
            #endregion

            GC.KeepAlive(this);
            return true;
        }
        #endregion

        #region 初期モードに入ったとき -- OnStart()
        /// <summary>
        /// 初期モードに入ったとき
        /// </summary>
        public override void OnStart()
        {
            this.panel.Rotate90Command	=	this;		// コマンドオブジェクトのセット

            this.OperationMessage	= "回転する要素を指定します";	// 操作メッセージ

            // Pointing SelectItem at the selection puts the command in its entity-selection step.
            // OnEnter tells the steps apart by whether SelectItem is selectEntity, null or the
            // point picker.
            this.SelectItem = this.selectEntity;  // 処理中に選択する図形のセット
        }
        #endregion

        //*** 終了処理 ***//
        #region コマンドを終了する -- OnEnd()
        /// <summary>
        /// コマンドを終了する
        /// </summary>
        public override void OnEnd()
        {
            // Pending, unflushed entity updates are cancelled on exit.
            this.CancelUpdateEntities();
            if(!ObjectStart)
            {
                this.selectEntity.Clear();
            }
            GC.KeepAlive(this);
        }
        #endregion

        //*** 処理中の選択 ***//
        #region 仮の選択点が移動した -- OnMovePoint(tempItem)
        /// <summary>
        /// 仮の選択点が移動した
        /// </summary>
        /// <param name="tempItem">仮に選択された点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // XYZ軸 
            this.rubber.Clear();

            // While the pointer moves during centre picking, the axis preview follows it and is
            // drawn with the world X, Y and Z directions.
            this.xyzAxis.BasePoint	= tempItem.Point;

            var xVector = Point.XVector;
            this.xyzAxis.XVector	= xVector;

            var yVector = Point.YVector;
            this.xyzAxis.YVector	= yVector;

            var zVector = Point.ZVector;
            this.xyzAxis.ZVector	= zVector;

            this.rubber.Add(this.xyzAxis);
            GC.KeepAlive(this);
        }

        public override void OnLeavePoint()
        {
            // When the pointer leaves, the preview goes back to the tracker's position. In paper
            // mode the tracker's paper point is used as it is; otherwise it is converted to model
            // coordinates through the first selected item's viewport.
            this.rubber.Clear();

            if(this.selectPoint.SelectMode == SelectPoint.SelectModeFlags.Paper)
            {
                this.xyzAxis.BasePoint	=	(Point)this.basePointTracker.PaperPoint;
            }
            else
            {
                var point		=	(Point)this.basePointTracker.PaperPoint;
                var modelPoint	=	this.selectEntity[0].Viewport.PointToModel(point);
                this.xyzAxis.BasePoint	=	modelPoint;
            }

            var xVector				= Point.XVector;
            this.xyzAxis.XVector	= xVector;

            var yVector				= Point.YVector;
            this.xyzAxis.YVector	= yVector;

            var zVector				= Point.ZVector;
            this.xyzAxis.ZVector	= zVector;

            this.rubber.Add(this.xyzAxis);
            GC.KeepAlive(this);
        }
        #endregion

        #region 仮の選択点が変更された -- OnSelectChangedPoint()
        /// <summary>
        /// 仮の選択点が変更された
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Only a single picked point is accepted. It becomes the new centre shown by the
            // tracker and preview, SelectItem = null ends picking, and the picker is cleared for
            // the next pick. Only basePoint changes here, not @base, so SetRubber's shared mode
            // later restores the averaged centre.
            if(this.selectPoint.Count == 1)
            {
                var selectedPoint = this.selectPoint[0];
                this.basePointTracker.LayoutID		=	selectedPoint.Layout.ID; 
                this.basePointTracker.Viewport		=	selectedPoint.Viewport;
                this.basePointTracker.Point			=	selectedPoint.Point;
                this.basePointTracker.Visible		=	true;

                this.rubber.Clear();
                
                this.xyzAxis.BasePoint	=	selectedPoint.Point;

                var xVector				= Point.XVector;
                this.xyzAxis.XVector	= xVector;

                var yVector				= Point.YVector;
                this.xyzAxis.YVector	= yVector;

                var zVector				= Point.ZVector;
                this.xyzAxis.ZVector	= zVector;

                this.rubber.Add(this.xyzAxis);

                this.basePoint		= selectedPoint.Point;
                this.SelectItem		= null;

                this.selectPoint.SetBasePoint();
                this.selectPoint.Clear();
            }
            GC.KeepAlive(this);
        }
        #endregion

        //*** 戻る／次へ ***//
        #region 「次へ」を実行する -- OnEnter()
        /// <summary>
        /// 「次へ」を実行する
        /// </summary>
        public override void OnEnter()
        {
            // OnEnter acts on SelectItem. While it is the entity selection, the selection becomes
            // the rotation set. While it is null (waiting for axis buttons), the command either
            // ends or starts over. While it is the point picker, nothing happens.
            if(this.selectEntity.Count > 0)
            {
                if(this.SelectItem == this.selectEntity) 
                {
                    this.OperationMessage = "Ｘ､Ｙ､Ｚ軸回りで90ﾟ回転します。" +	
"リボンの[回転軸]ボタンを押してください。[個別に回転する]がONのとき､要素それぞれの位置で回転します";

                    // Entities are backed up once here, before any Rotate call. The averaged base
                    // point is kept in @base so SetRubber can restore it whenever shared mode is
                    // chosen again.
                    this.entities	= this.GetEntities(this.selectEntity);			// 移動する要素の取り出し

                    foreach(var entity in this.entities.Values)
                    {
                        entity.Backup();
                    }
                    this.@base = this.GetBasePoint(this.entities);		// 基準点＝基準点の平均点

                    // The preview starts in the mode shown by the panel's check box: individual
                    // when checked, shared centre otherwise.
                    this.SetRubber(this.panel.IsChecked);

                    // SelectItem = null moves to the waiting-for-axis step, so the next Rotate
                    // call does not run OnEnter again.
                    this.SelectItem = null;
                }
                else if(this.SelectItem == null) 
                {
                    // When the command started from a selection, Enter ends it only after at least
                    // one flushed rotation; before that it does nothing.
                    if(this.ObjectStart)
                    {
                        if(this.FlushCount > 0)
                        {
                            this.CommandEnd();
                        }
                    }
                    else
                    {
                        // When the command did not start from a selection, it clears its state and
                        // returns to entity selection for another round.
                        this.rubber.Clear();
                        this.basePointTracker.Visible = false;

                        this.selectEntity.Clear();
                        this.entities		=	null;
                        this.OperationMessage		= "移動する要素を指定します";
                        this.SelectItem    = this.selectEntity;
                    }
                }
            }
        }
        #endregion

        #region 「次へ」のボタン表示を制御する -- OnEnterStatus(status)
        /// <summary>
        /// 「次へ」のボタン表示を制御する
        /// </summary>
        /// <param name="status">「次へ」のボタンの使用状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Next is offered only when FlushCount is above zero, the same condition OnEnter uses
            // to end a command that started from a selection.
            status.Enabled		= (this.FlushCount > 0);
            GC.KeepAlive(this);
        }
        #endregion

        #region 「戻る」を実行する -- OnBack()
        /// <summary>
        /// 「戻る」を実行する
        /// </summary>
        public override void OnBack()
        {
            // Back undoes when FlushCount is above zero. Otherwise it ends the command with
            // ReSelectOnEnd set.
            if(this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
        }
        #endregion

        #region 「戻る」のボタン表示を制御する -- OnBackStatus(status)
        /// <summary>
        /// 「戻る」のボタン表示を制御する
        /// </summary>
        /// <param name="status">「戻る」のボタンの使用状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled		= true;
            GC.KeepAlive(this);
        }
        #endregion

        //*** 文脈メニュー ***//
        #region 文脈メニューに表示するフォームのパネルを作る -- OnShownContextForm(contextForm)
        /// <summary>
        /// 文脈メニューに表示するフォームのパネルを作る
        /// </summary>
        /// <param name="contextForm">文脈メニュー用フォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // A new context panel is built each time the context form opens, and it is given both
            // this command and the main panel.
            Rotate90ContextPanel contextPanel  = new Rotate90ContextPanel(this, this.panel);
            contextForm.Panel			= contextPanel;
            GC.KeepAlive(this);
        }
        #endregion

        #region 要素を回転する -- Rotate(vectorType, isIndividual)
        /// <summary>
        /// 要素を回転する
        /// </summary>
        /// <param name="vectorType">回転軸のタグ</param>
        /// <param name="isIndividual">回転軸が個別の場合true</param>
        public void Rotate(int vectorType, bool isIndividual)
        {
            string	vectorName = null;
            bool	isParallel = false;

            // Pending updates are cancelled first, so each call starts without leftover pending
            // changes.
            this.CancelUpdateEntities();

            // If an axis button is pressed while still in the selection step, OnEnter runs first
            // to build the entity set. One click then both confirms the selection and rotates.
            if(this.SelectItem != null)
            {
                this.OnEnter();
            }

            if(this.entities != null)
            {
                RotateArg arg	=	new RotateArg();
                // Even tags give +90° and odd tags -90°; for example, tag 4 gives 90 and tag 5
                // gives -90.
                arg.RotateAngle	=	(vectorType == 0 || vectorType == 2 || vectorType == 4) ? 90d : -90d;	// 回転角度を±90°にする

                if(isIndividual)            // 個別のXYZ軸で回転する
                {
                    // In individual mode each entity supplies its own axes as string parameters:
                    // "Vector" serves as X, "YVector" as Y and "Normal" as Z.
                    switch(vectorType)
                    {
                        case 0:
                        case 1:
                            vectorName		=	"Vector";	// X軸を選択
                            break;
                        case 2:
                        case 3:
                            vectorName		=	"YVector";	// Y軸を選択
                            break;
                        case 4:
                        case 5:
                            vectorName		=	"Normal";	// Z軸を選択
                            break;
                    }

                    #region 回転するエンティティ全部の回転を行う
                    // Each IRotate entity whose ContainerID is 0 (or that is not a facility
                    // entity) turns about its own BasePoint around its own normalized axis. An
                    // entity missing either parameter is left as it is. The single arg object is
                    // reused, so its matrix and base point are overwritten for each entity.
                    foreach(var entity in this.entities.Values)
                    {
                        var rEntity		=	entity as IRotate;
                        var ffEntity	=	entity as FacilityEntity;
                        if(rEntity != null)
                        {
                            if(ffEntity == null || ffEntity.ContainerID == 0)	// 配線要素でない、配線の親要素でない
                            {
                                var basePointString	=	null as string;
                                var vectorString	=	null as string;
                                if(entity.GetParameter(vectorName, ref vectorString) 
                                    && entity.GetParameter("BasePoint", ref basePointString))
                                {
                                    var bPoint			=	Point.Parse(basePointString);
                                    var bVector			=	Point.Parse(vectorString);
                                    bVector.Normalize();
                                    var matrix			=	Matrix.RotationV(bVector, arg.RotateAngle);

                                    arg.RotateMatrix	=	matrix;
                                    arg.BasePoint		=	bPoint;

                                    rEntity.Rotate(arg);
                                }
                            }
                        }
                    }
                    #endregion

                    #region 会線集合に対して回転を実行する
                    // GetContainerEntities returns groups keyed by container ID. Each container
                    // found by FindEntity rotates its group with arg as it was last set above. A
                    // false return cancels the pending updates, and the loop then moves on to the
                    // next container.
                    var containerEntities	=	Container.GetContainerEntities(this.entities);
                    foreach(var containerID in containerEntities.Keys)
                    {
                        var container	=	this.FindEntity(containerID) as Container;
                        if(container != null)	// 会線の親のとき
                        {
                            if(container.RotateContainer(containerEntities[containerID], arg) == false)
                            {
                               this.CancelUpdateEntities();	// 図形の更新処理を取り消す
                            }
                        }
                    }
                    #endregion
                }
                else                        // すべてを指定したXYZ軸で回転する
                {
                    // XYZ軸を選択
                    var rVector	=	new Point();

                    // In shared mode one world axis and one centre serve every entity. The centre
                    // is the current basePoint, which is @base unless the user moved it with the
                    // tracker.
                    switch(vectorType)
                    {
                        case 0:	 //X軸回りで90°
                        case 1:	 //X軸回りで-90°
                            rVector		=	Point.XVector;						
                            break;
                        case 2:		 //Y軸回りで90°
                        case 3:		 //Y軸回りで-90°
                            rVector		=	Point.YVector;
                            break;
                        case 4:	 //Z軸回りで90°
                        case 5:	 //Z軸回りで-90°
                            rVector		=	Point.ZVector;
                            break;
                        default:
                            break;
                    }

                    #region 引数に回転行列の作成
                    var matrix			=	Matrix.RotationV(rVector, arg.RotateAngle);
                    arg.RotateMatrix	=	matrix;
                    arg.BasePoint		=	this.basePoint;																// 回転の中心点
                    #endregion

                    #region エンティティの回転
                    // Unlike the individual branch, every IRotate entity is rotated here, whatever
                    // its ContainerID.
                    foreach(var entity in this.entities.Values)
                    {
                        var entity1		=	entity as IRotate;
                        if(entity1 != null)
                        {
                            entity1.Rotate(arg);								// 図形を回転する
                        }
                    }
                    #endregion

                    #region 会線集合に対して回転を実行する
                    var containerEntities	=	Container.GetContainerEntities(this.entities);
                    foreach(var containerID in containerEntities.Keys)
                    {
                        if(this.FindEntity(containerID) is Container container)	// 会線の親のとき
                        {
                            if(container.RotateContainer(containerEntities[containerID], arg) == false)
                            {
                               this.CancelUpdateEntities();					// 図形の更新処理を取り消す
                            }
                        }
                    }
                    #endregion
                }

                #region 移動量で図形のハイドンマークを更新するか判定する
                // The rotated Z direction decides which set UpdateDeleteLinkageItem receives
                // below; arg.RotateMatrix is the matrix last assigned above. A turn about Z keeps
                // Z parallel to itself, so the empty set is passed. A 90° turn about X or Y moves
                // Z onto a horizontal axis, so the rotated entities are passed. A failed parallel
                // check also picks the empty set.
                var dbEntities	=	this.entities;
                {
                    var zVector2				=	Point.ZVector;
                    Point normalVector			=	zVector2 * arg.RotateMatrix;                    // 左の直交行列を掛けて、回転ベクトルを算出

                    var zVector					=	Point.ZVector;
                    if(zVector.IsParallel(normalVector, ref isParallel) == false || isParallel)
                    {
                        dbEntities			=	new DbEntities();	// 引数を空で作って強制的にハイドンマークを更新を呼び出す
                    }
                }
                #endregion

                // Wires in the rotated set refresh their hidden-line marks. ElectricWire also
                // updates its linkage items against dbEntities as chosen above.
                foreach(var entity in this.entities.Values)
                {
                    var elWire			=	entity as ElWire;
                    if(elWire != null)							// 配線が一緒に回転したとき
                    {
                        elWire.UpdateHiddenLineMarks();
                    }

                    var electricWire	= entity as ElectricWire;
                    if(electricWire != null)					// 配線が一緒に回転したとき
                    {
                        electricWire.UpdateHiddenLineMarks();

                        electricWire.UpdateDeleteLinkageItem(dbEntities);
                    }
                }

                // Fixtures are reattached to their parent wall only after all rotations, including
                // fixtures that GetEntities added from selected walls.
                foreach(var entity in this.entities.Values)
                {
                    var fixture	=	entity as Fixture;
                    if(fixture != null)   // 器具が一緒に回転したとき
                    {
                        fixture.AttachToParentWall();  
                    }
                }

                #region 回転したエンティティの寸法に対して寸法値の更新を行う
                // A measure keeps a drag-point link only when the linked entity was rotated with
                // it. A link to an entity outside the set is deleted and the measure's WH
                // information is recomputed, once per deleted link.
                foreach(var entity in this.entities.Values)
                {
                    var measure		=	entity as Measure;
                    if(measure != null)
                    {
                        // 寸法の始点が選択回転した図形に含まれていなければ、寸法のリンケッジ情報を削除する
                        var dragPoint0	=	((DbEntity)measure).GetLinkageItem("DragPoint0");
                        if(dragPoint0 != null &&
                           this.entities.Contains(dragPoint0.ID) == false)
                        {
                            ((DbEntity)measure).DeleteLinkageItem("DragPoint0");

                            measure.UpdateWHInformation();
                        }

                        // 寸法の終点が選択回転した図形に含まれていなければ、寸法のリンケッジ情報を削除する
                        var dragPoint1	= ((DbEntity)measure).GetLinkageItem("DragPoint1");
                        if(dragPoint1 != null &&
                           this.entities.Contains(dragPoint1.ID) == false)
                        {
                            ((DbEntity)measure).DeleteLinkageItem("DragPoint1");

                            measure.UpdateWHInformation();
                        }
                    }
                }
                #endregion

                #region 図形の更新処理を行う
                // All changes above, including the wire, fixture and measure updates, are flushed
                // together here, so one Rotate call ends in one flush.
                this.SetRedrawRubber();		// ゴム線の再描画を指示する
                
                this.FlushUpdateEntities();	// 図形の更新処理を行う
                #endregion
            }
        }
        #endregion

        //*** その他 ***//
        #region ゴム線を再描画する -- SetRubber(IsIndividual)
        /// <summary>
        /// ゴム線を再描画する
        /// </summary>
        /// <param name="isIndividual">回転軸が個別の場合true</param>
        public void SetRubber(bool isIndividual)
        {
            this.selectPoint.SetBasePoint();

            // Individual mode hides the shared-centre preview and tracker and shows each entity's
            // own axes instead. It also drops any centre pick in progress by clearing the picker
            // and setting SelectItem to null.
            if(isIndividual)	// 個別に回転
            {
                this.ShowAxisInRubberEntities	= true;

                this.rubber.Visible				= false;
                this.basePointTracker.Visible	= false;

                if(this.selectPoint.Count != 0) 
                {
                    this.selectPoint.Clear();		// 選択した基準点を解除する
                }

                if(this.SelectItem != null) 
                {
                    this.SelectItem = null;			// 基準点選択オブジェクトを用紙へ戻す
                }
            }
            else				// 全体を回転
            {
                // Shared mode always restarts from @base, the averaged base point, so a centre
                // moved with the tracker is dropped when the mode is toggled. The preview and
                // tracker are then placed there, on the first selected item's viewport and on its
                // layout, or on the current layout if it has none.
                this.basePoint		=	this.@base;	// 保存した回転の基準点を戻す

                #region ゴム線の作成
                this.rubber.Clear();

                // XYZ軸 
                this.xyzAxis.BasePoint		= this.basePoint;
                {
                    var axis			= Point.XVector;
                    this.xyzAxis.XVector		= axis;

                    var yAxis				= Point.YVector;
                    this.xyzAxis.YVector		=  yAxis;

                    var zAxis				= Point.ZVector;
                    this.xyzAxis.ZVector		=  zAxis;
                }
                this.rubber	.Add(this.xyzAxis);

                this.rubber					.Visible			=		true;
                this.ShowAxisInRubberEntities	= false;
                #endregion

                #region トラッカーを設定する
                if(this.selectEntity.Count > 0)
                {
                    var layout							=	this.selectEntity[0].Layout;
                    this.basePointTracker.LayoutID		=	(layout != null) ? layout.ID : this.CurrentLayoutID;

                    var viewPort						=	this.selectEntity[0].Viewport;
                    this.basePointTracker.Viewport		=	viewPort;

                    this.basePointTracker.Point			=	this.basePoint;
                }
                this.basePointTracker.Visible			=	true;
                #endregion
            }

            this.SetRedrawRubber();	// ゴム線の再描画を指示する
        }
        #endregion

        #region 90°回転を終了する -- RotateEnd()
        /// <summary>
        /// 90°回転を終了する
        /// </summary>
        public void RotateEnd()
        {
            this.CommandEnd();
        }
        #endregion

        //*** イベント ***//
        #region 基準点を変更するトラッカーがクリックされた -- TrackerClickedEvent(tracker, e)
        /// <summary>
        /// 基準点の位置を変更するトラッカーがクリックされた
        /// </summary>
        /// <param name="tracker">変更するトラッカー</param>
        /// <param name="e">PaperPointにクリックされた座標が格納されている</param>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Clicking the tracker starts centre picking with the current centre as the picker's
            // reference point. The tracker stays hidden until OnSelectChangedPoint accepts a new
            // point.
            this.SelectItem			=	this.selectPoint;										// 処理中に選択する図形のセット
            this.selectPoint.SetBasePoint(this.basePoint);											// 基準点のセット
            this.OperationMessage	=	"回転の中心位置を変更します。";									// 操作メッセージ
            this.basePointTracker.Visible	=	false;												// トラッカーを非表示にする
        }
        #endregion

        //*** 移動に使用する関数 ***//
        #region 移動する図形を含んだオブジェクトから配列要素を取り出す -- GetEntities(selectEntity)
        /// <summary>
        /// 移動する図形を含んだオブジェクトから配列要素を取り出す
        /// </summary>
        /// <param name="selectEntity">移動する図形を含んだオブジェクト</param>
        /// <returns>移動する図形の配列</returns>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            // Builds the rotation set in three passes: the selected items, then fixtures embedded
            // in selected walls, then linked BeamPenetrationArea entities.
            DbEntities	selectEntities = new DbEntities();

            foreach(var item in selectEntity.Items)
            {
                #region 単線図形の配管、空調配管、ダクトの場合は、関連する単線部を含めて選択する
                // Only the exact SingleLine type is expanded; subclasses fall through to the plain
                // add. Such an item is replaced by the single-line IDs that GetSingleLineIDs
                // returns for its viewport, each added once and only if FindEntity finds it. A
                // null ID list adds nothing for that item.
                if(item.Entity.GetType() == typeof(SingleLine))           // 単線図形の配管、空調配管、ダクトの場合
                {
                    var ids = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
                    if(ids != null)
                    {
                        foreach(uint id in ids)
                        {
                            if(selectEntities.Contains(id) == false)
                            {
                                var dbEntity = this.FindEntity(id);
                                if(dbEntity != null)
                                {
                                    selectEntities	.Add(dbEntity);
                                }
                            }
                        }
                    }
                }
                #endregion
                else
                {
                    selectEntities.Add(item.Entity);
                }
            }

            // Fixture IDs are collected first and added after the wall loop, so selectEntities is
            // not changed while it is being enumerated. A fixture already in the set is skipped.
            var ids1 = new List<uint>();

            #region 選択した壁図形に器具が埋め込んであれば器具を追加する
            foreach(var entity in selectEntities.Values)
            {
                var wall = entity as AWall;
                if(wall != null)
                {
                    var fixtureEntities = wall.GetFixtureEntities();
                    if(fixtureEntities != null)
                    {
                        foreach(var fixture in fixtureEntities.Values)
                        {
                            if(selectEntities.Contains(fixture.ID) == false)
                            {
                                ids1.Add(fixture.ID);
                            }
                        }
                    }
                }
            }

            // 追加する図形を選択対象の要素に追加する
            foreach(var id in ids1)
            {
                selectEntities.Add(this.FindEntity(id));
            }
            #endregion

            // 選択した図形にリンクした梁貫通口を追加する
            this.AddLinkedEntitiesByType(selectEntities, typeof(BeamPenetrationArea));

            GC.KeepAlive(this);
            return selectEntities;
        }
        #endregion

        #region 図形の配列からおよその基準点を算出する -- GetBasePoint(entities)
        /// <summary>
        /// 図形の配列からおよその基準点を算出する
        /// </summary>
        /// <param name="entities">図形の配列</param>
        /// <returns>およその基準点</returns>
        private Point GetBasePoint(DbEntities entities)
        {
            // The centre is the plain average of each entity's BasePoint parameter, and entities
            // without one are ignored. For example, (0,0,0) and (4,2,6) give (2,1,3). A null set,
            // or one with no BasePoint at all, yields the origin and avoids dividing by a zero
            // count.
            Point	bp = new Point( 0, 0, 0);
            if(entities == null)
            {
                GC.KeepAlive(this);
                return bp;
            }

            PointArray pointArray	=	new PointArray();
            #region 回転の基準点を取得する
            foreach(DbEntity entity in entities.Values)
            {
                var baseP	=	null as string;
                if(entity.GetParameter("BasePoint", ref baseP))
                {
                    var point	=	Point.Parse(baseP);
                    pointArray.Add(point);
                }
            }
            #endregion

            #region およその基準点を取得する
            {
                var totalX		=	0d;
                var totalY		=	0d;
                var totalZ		=	0d;
                var index		=	0;
                if(0 < pointArray.Count)
                {
                    for(; index < pointArray.Count; index++)
                    {
                        totalX	+=	pointArray[index].X;
                        totalY	+=	pointArray[index].Y;
                        totalZ	+=	pointArray[index].Z;
                    }
                }

                if(0 < pointArray.Count)
                {
                    bp.X			=	totalX / pointArray.Count;
                    bp.Y			=	totalY / pointArray.Count;
                    bp.Z			=	totalZ / pointArray.Count;
                }
            }
            #endregion

            GC.KeepAlive(this);
            return bp;
        }
        #endregion
    }
}
