/*
 * Implements an interactive command that changes the radius of circles in the selected entities,
 * either by dragging or by typing a value into a ribbon panel. OnInitialize parses the tracker
 * arguments and builds three selectors. OnStart and the panel handlers then make one of them the
 * active SelectItem. Each drag or panel edit first discards the previous preview with
 * CancelUpdateEntities, then sends a fresh ModifyRadiusOfCircleArg to every entity that implements
 * IModifyRadiusOfCircle. A selection, or Enter while the panel is in input mode, commits the
 * pending change with FlushUpdateEntities and ends the command. The panel's InputMode and
 * IsBaseOppositePoint flags decide which selector is active.
 */
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Forms;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    public class ModifyRadiusOfCircle : Command
    {
        /// <summary>
        /// Only one of these three selectors is active at a time: a drag on the plane through
        /// basePoint, a drag along the axis from basePoint, or a drag along the same axis from
        /// oppositePoint.
        /// </summary>
        private SelectVectorOnPlane selectVectorOnPlane;
        private SelectVectorOnAxis selectVectorOnAxis;

        private SelectVectorOnAxis selectVectorOnAxisOpposite;
        private SelectEntity selectEntity;

        private DbEntities entities;

        private string name;

        /// <summary>
        /// oppositePoint lies baseValue units back along vector from basePoint and stays fixed for
        /// the whole command.
        /// </summary>
        private Point oppositePoint;
        private Point basePoint;
        private Point normal;
        private Point vector;
        /// <summary>
        /// Starting radius taken from args[6]; the panel falls back to it whenever the pointer
        /// leaves a selector.
        /// </summary>
        private double baseValue;


        private ModifyRadiusOfCirclePanel panel;

        /// <summary>
        /// enableOpposite comes from args[7] and defaults to true; it is only handed to the panel
        /// constructors. moveOnPlane comes from args[8], also defaults to true, and chooses plane
        /// dragging over axis dragging when the opposite point is not in use.
        /// </summary>
        private bool enableOpposite;
        private bool moveOnPlane;

        public ModifyRadiusOfCircle()
            : base()
        {
            this.EnabledUpdateAutoEnvelope = true;
            this.EnabledUpdateAutoEnvelopeInEdit = true;
        }

        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;

            // With no selected entities there is nothing to modify, so initialization fails and
            // the command does not start.
            entities = selectEntity.GetEntities();
            if (entities.Count <= 0)
            {
                return false;
            }

            // Expected layout: args[1] is the "TrackerInfo" tag, args[2] the name, args[3] to
            // args[5] the base point, normal and direction as parseable points, args[6] the
            // starting radius, then the optional flags args[7] and args[8].
            if (args.Length < 7)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                return false;
            }

            this.name = args[2];

            basePoint = Point.Parse(args[3]);
            normal = Point.Parse(args[4]);
            vector = Point.Parse(args[5]);
            baseValue = 0.0;
            if (args.Length >= 7)
            {
                baseValue = StringConvert.ToDouble(args[6]);
            }

            // Example: basePoint (0,0,0), vector (1,0,0) and baseValue 5 give vec (5,0,0), so
            // oppositePoint is (-5,0,0).
            Point vec = this.vector * baseValue;

            oppositePoint = basePoint - vec;
            enableOpposite = true;
            if (args.Length >= 8)
            {
                enableOpposite = StringConvert.ToBoolean(args[7]);
            }

            moveOnPlane = true;
            if (args.Length >= 9)
            {
                moveOnPlane = StringConvert.ToBoolean(args[8]);
            }


            panel = new ModifyRadiusOfCirclePanel(this.enableOpposite);

            panel.Radius = baseValue;

            selectVectorOnAxisOpposite = new SelectVectorOnAxis();
            selectVectorOnAxis = new SelectVectorOnAxis();
            selectVectorOnPlane = new SelectVectorOnPlane();

            this.AddPanel(panel, 10);

            // These handlers turn typed radii, input-mode toggles and base/opposite switches into
            // previews and selector changes.
            panel.InputModeChanged += new EventHandler(PanelInputModeChanged);
            panel.RadiusChanged += new EventHandler(PanelRadiusChanged);
            panel.BaseOppositePointChanged += new EventHandler(PanelBaseOppositePointChanged);
            return true;
        }

        public override void OnStart()
        {
            // All three selectors are configured here so the handlers can later switch SelectItem
            // without reconfiguring them. The opposite selector shares the direction but starts
            // from oppositePoint.
            selectVectorOnAxisOpposite.SetAxis(this.DrawingMode, oppositePoint, vector);
            selectVectorOnAxis.SetAxis(this.DrawingMode, basePoint, vector);
            selectVectorOnPlane.SetPlane(this.DrawingMode, basePoint, normal, vector);
            // The same choice is repeated in OnBack and in the panel handlers: use the opposite
            // axis when the panel uses the opposite point, otherwise use the plane or the axis
            // according to moveOnPlane.
            if (panel.IsBaseOppositePoint)
            {
                SelectItem = selectVectorOnAxisOpposite;
            }
            else
            {
                if (moveOnPlane)
                {
                    SelectItem = selectVectorOnPlane;
                }
                else
                {
                    SelectItem = selectVectorOnAxis;
                }
            }
            SetOperationMessage();
        }
        public override void OnEnd()
        {
        }

        /// <summary>
        /// ENTERが押された
        /// </summary>
        public override void OnEnter()
        {
            // Enter commits only in input mode, matching OnEnterStatus. In drag mode the commit
            // comes from a selection event instead.
            if (panel.InputMode == true)
            {
                FlushUpdateEntities();
                this.CommandEnd();
            }
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = panel.InputMode;
        }
        public override void OnBack()
        {
            // In input mode, Back leaves input mode and restores the proper drag selector.
            // Otherwise it sets ReSelectOnEnd and ends the command.
            if (panel.InputMode == true)
            {
                panel.InputMode = false;
                if (panel.IsBaseOppositePoint)
                {
                    SelectItem = selectVectorOnAxisOpposite;
                }
                else
                {
                    if (moveOnPlane)
                    {
                        SelectItem = selectVectorOnPlane;
                    }
                    else
                    {
                        SelectItem = selectVectorOnAxis;
                    }
                }
                SetOperationMessage();
            }
            else
            {
                this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        #region SelectVectorOnAxis移動
        /// <summary>
        ///  移動（移動先の仮表示を行う）
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // Dropping the previous preview first keeps each move from stacking onto the changes
            // of the last one.
            CancelUpdateEntities();

            ModifyRadiusOfCircleArg arg = new ModifyRadiusOfCircleArg();
            arg.Name = name;
            // Measured from the opposite point, the axis value is halved and treated as a
            // diameter. For example, a value of -12.4 becomes Abs(RoundEntity(-6.2)). Measured
            // from the base point, the value is used as the radius directly.
            if (SelectItem == selectVectorOnAxisOpposite)
            {
                arg.Radius = System.Math.Abs(Calc.RoundEntity(tempItem.Value * 0.5));
            }
            else
            {
                arg.Radius = System.Math.Abs(Calc.RoundEntity(tempItem.Value));
            }
            arg.Diameter = (arg.Radius * 2);

            arg.Vector = this.vector;
            arg.IsBaseOppositePoint = panel.IsBaseOppositePoint;

            Modify(entities, arg);

            // The panel mirrors the previewed radius while the pointer moves.
            panel.Radius = arg.Radius;

        }
        /// <summary>
        /// 移動（移動先から外した）
        /// </summary>
        public override void OnLeaveVectorOnAxis()
        {
            CancelUpdateEntities();
            // Leaving the axis drops the preview and resets the panel to the starting radius.
            panel.Radius = baseValue;
        }
        /// <summary>
        /// 決定（ユーザが移動先を選択した）
        /// </summary>
        /// <param name="item"></param>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            // Commits whatever the last move previewed; the selected item itself is not read
            // again.
            this.FlushUpdateEntities();
            this.CommandEnd();
        }
        #endregion

        #region SelectVectorOnPlane移動

        /// <summary>
        /// 移動（移動先の仮表示を行う）
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMoveVectorOnPlane(SelectedVectorOnPlane tempItem)
        {
            CancelUpdateEntities();

            ModifyRadiusOfCircleArg arg = new ModifyRadiusOfCircleArg();
            arg.Name = name;
            {
                // d is the cross product normal × vector scaled by YValue, and p is vector scaled
                // by XValue. Example: normal (0,0,1) and vector (1,0,0) give a cross product of
                // (0,1,0). With XValue 3 and YValue 4, p2 is basePoint+(3,4,0), so the radius is
                // 5.
                Point v = this.vector;
                Point d = new Point(
                    normal.Y * v.Z - normal.Z * v.Y,
                    normal.Z * v.X - normal.X * v.Z,
                    normal.X * v.Y - normal.Y * v.X);
                d *= tempItem.YValue;

                Point p = v * tempItem.XValue;
                Point p2= basePoint+ p + d;
                double radius = System.Math.Abs(Calc.RoundEntity(this.basePoint.Distance(p2)));
                arg.Radius = radius;
            }
            arg.Diameter = (arg.Radius * 2);

            arg.Vector = this.vector;
            arg.IsBaseOppositePoint = panel.IsBaseOppositePoint;

            Modify(entities, arg);

            panel.Radius = arg.Radius;

        }
        /// <summary>
        /// 移動（移動先から外した）
        /// </summary>
        public override void OnLeaveVectorOnPlane()
        {
            CancelUpdateEntities();
            panel.Radius = baseValue;
        }
        /// <summary>
        /// 決定（ユーザが移動先を選択した）
        /// </summary>
        /// <param name="item"></param>
        public override void OnSelectVectorOnPlane(SelectedVectorOnPlane item)
        {
            // Same commit as the axis case: the last preview is flushed and the command ends.
            this.FlushUpdateEntities();
            this.CommandEnd();
        }
        #endregion

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets its own panel instance, initialized from the ribbon panel.
            ModifyRadiusOfCirclePanel p = new ModifyRadiusOfCirclePanel(this.enableOpposite);
            p.InitContextPanel(panel);
            contextForm.Panel = p;
        }

        /// <summary>
        /// 対象とするエンティティに変更を通知する
        /// </summary>
        /// <param name="arg"></param>
        private void Modify(DbEntities entities, ModifyRadiusOfCircleArg arg)
        {
            // Every selected entity receives the same arg object. Entities that do not implement
            // IModifyRadiusOfCircle are skipped without error.
            foreach (DbEntity entity in entities.Values)
            {
                IModifyRadiusOfCircle entityArcOfArrow = entity as IModifyRadiusOfCircle;
                if (entityArcOfArrow != null)
                {
                    entityArcOfArrow.ModifyRadiusOfCircle(arg);
                }
            }
        }

        private void SetOperationMessage()
        {
            // The message tells the user to type and confirm in input mode, and to pick a position
            // otherwise.
            if (panel.InputMode)
            {
                this.OperationMessage = "リボンの[半径]を入力し確定(Enter)します";
            }
            else
            {
                this.OperationMessage = "変更先の位置を指定します。半径を数値で指定する場合はリボンの[半径]を入力します";
            }
        }

        #region Panelイベント
        /// <summary>
        /// リボンの入力モードが変更された
        /// </summary>
        private void PanelInputModeChanged(object sender, EventArgs e)
        {
            if (panel.InputMode)
            {
                // Clearing SelectItem stops pointer dragging while a radius is being typed.
                this.SelectItem = null;
                SetOperationMessage();
            }
            else
            {
                if (panel.IsBaseOppositePoint)
                {
                    SelectItem = selectVectorOnAxisOpposite;
                }
                else
                {
                    if (moveOnPlane)
                    {
                        SelectItem = selectVectorOnPlane;
                    }
                    else
                    {
                        SelectItem = selectVectorOnAxis;
                    }
                }

                SetOperationMessage();
            }
        }

        /// <summary> 
        /// 半径値がパネルから変更された
        /// </summary>
        private void PanelRadiusChanged(object sender, EventArgs e)
        {
            CancelUpdateEntities();

            // The typed radius is rounded like the drag values, and Diameter is always twice that
            // rounded radius.
            double r = Calc.RoundEntity(panel.Radius);
            ModifyRadiusOfCircleArg arg = new ModifyRadiusOfCircleArg();
            arg.Name = name;
            arg.Radius = r;
            arg.Diameter = (arg.Radius * 2);
            arg.Vector = this.vector;
            arg.IsBaseOppositePoint = panel.IsBaseOppositePoint;

            Modify(entities, arg);
        }

        /// <summary>
        /// 基準点/反対点が変更された
        /// </summary>
        private void PanelBaseOppositePointChanged(object sender, EventArgs e)
        {
            CancelUpdateEntities();

            // Selectors are switched only outside input mode, because input mode keeps SelectItem
            // null.
            if (!panel.InputMode)
            {
                if (panel.IsBaseOppositePoint)
                {
                    SelectItem = selectVectorOnAxisOpposite;
                }
                else
                {
                    if (moveOnPlane)
                    {
                        SelectItem = selectVectorOnPlane;
                    }
                    else
                    {
                        SelectItem = selectVectorOnAxis;
                    }
                }
            }

            // The current panel radius is sent again with the new IsBaseOppositePoint so the
            // preview reflects the switch; then input mode is turned off.
            PanelRadiusChanged(this, null);
            panel.InputMode = false;
        }
        #endregion

    }
}
