/*
 * Edits the lead lines and decorations of selected Text and RouteInfomationText entities through a
 * DrawoutLineChangeDialog. OnInitialize stores the current selection in a field, and OnStart hands
 * it back as SelectItem. OnSelectingEntity filters what can join the selection, and OnEnter runs
 * DrawoutLineChangeEntities, which finds the values that all eligible entities share, preloads the
 * dialog with them and, on OK, writes the choices back, flushes and clears the selection.
 * ObjectStart records whether a selection existed at initialization, and it decides whether the
 * command ends right after the dialog and whether OnEnd clears the selection. OnBack calls Undo
 * while flushed changes exist and otherwise ends the command.
 */
using System;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using static ValleLia.Primitives.Text;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using DecorationType = ValleLia.Primitives.Text.DecorationType;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 引出線編集コマンド
    /// </summary>
    public class DrawoutLineChange : Command
    {
        /// <summary>
        /// Default arrow width. It is the dialog's initial value when no eligible entity is
        /// selected, and the fallback when a line is switched on while the dialog's width is zero
        /// or negative.
        /// </summary>
        private float def_arrowW = 2f;             // デフォルトの矢印の大きさ
        /// <summary>
        /// Defaults for ArrowL and ArrowD, used in the same two places as def_arrowW.
        /// </summary>
        private float def_arrowL = 3f;             // デフォルトの矢印の大きさ
        private float def_arrowD = 1.5f;           // デフォルトの矢印の大きさ
       
        /// <summary>
        /// Default decoration size of 10. It seeds the dialog when no eligible entity is found, and
        /// it replaces a non-positive dialog size when a decoration is added to an undecorated
        /// entity.
        /// </summary>
        private double def_decorationSize = 10.0f;    // デフォルトの装飾の大きさ
        /// <summary>
        /// The selection passed to OnInitialize, exposed again as SelectItem in OnStart.
        /// DrawoutLineChangeEntities reads it, and it is cleared after an accepted edit or in
        /// OnEnd.
        /// </summary>
        private SelectEntity selectEntity;
        private DbEntities entities;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DrawoutLineChange() : base()
        {
        }

        /// <summary>
        /// CommandStatusイベントを処理する
        /// </summary>
        /// <param name="selectEntity">選択オブジェクト</param>
        /// <param name="status">statusオブジェクト</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Starts disabled; only the two cases below turn the command on.
            status.Enabled = false;

            // With a selection, the command is offered only if at least one entity is a Text or
            // RouteInfomationText. For example, with three selected entities where the second is a
            // Text, the loop enables the command at i = 1 and stops. With nothing selected it is
            // enabled, and entities are picked later through OnSelectingEntity.
            if (selectEntity.Count > 0)
            {
                int i = 0;
                for (i = 0; i < selectEntity.Count; i++)
                {
                    Text en = selectEntity[i].Entity as Text;
                    RouteInfomationText rit = selectEntity[i].Entity as RouteInfomationText;
                    if (en != null || rit != null)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// OnInitializeイベントを処理する
        /// </summary>
        /// <param name="cmd">cmd[0] = command name, cmd[1] = command alias name, cmd[2] = original command name(no alias)</param>
        /// <param name="args">command settings.</param>
        /// <param name="selectEntity">選択オブジェクト</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // True when entities were preselected. OnEnter reads it to decide whether to end after
            // the dialog, and OnEnd reads it to decide whether to clear the selection.
            ObjectStart = (selectEntity.Count > 0) ? true : false;
            this.selectEntity = selectEntity;
            return true;
        }

        /// <summary>
        /// OnStartイベントを処理する
        /// </summary>
        public override void OnStart()
        {
            // Gives the base command the selection captured in OnInitialize as its current
            // selection.
            SelectItem = this.selectEntity;
        }

        /// <summary>
        /// OnEndイベントを処理する
        /// </summary>
        public override void OnEnd()
        {
            // When the user picked entities inside the command rather than before it, the
            // selection is cleared on exit; a preselection is left as it is.
            if (ObjectStart == false)
            {
                selectEntity.Clear();
            }
            // GC.KeepAlive keeps this command instance reachable at least until this point in the
            // call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// OnModeChangedイベントを処理する
        /// </summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// OnShownContextFormイベントを処理する
        /// </summary>
        /// <param name="contextForm">ダイアログのハンドル</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// OnSelectingEntityイベントを処理する
        /// </summary>
        /// <param name="entity">選択中のエンティティ</param>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Any Text can be picked. A RouteInfomationText is accepted only when it is neither
            // circuit-number text nor blink-partition text, which is narrower than the type test
            // in OnCommandStatus. Everything else is rejected.
            if (entity is Text)
            {
                return true;
            }
            else if (entity is RouteInfomationText rit && !rit.IsCircuitNumberText() && !rit.IsBlinkPartitionText())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// OnEnterイベントを処理する
        /// </summary>
        public override void OnEnter()
        {
            // DrawoutLineChangeEntities returns true on every path. With a preselection, the
            // command therefore ends after the dialog whether it was accepted or cancelled.
            // Without one, the command stays open; an accepted dialog clears the selection, so the
            // next Enter, with nothing selected, ends the command.
            if (selectEntity.Count > 0)
            {
                if (DrawoutLineChangeEntities() == true && ObjectStart == true)
                {
                    CommandEnd();
                }
            }
            else
            {
                // 選択オブジェクトがないときは終了する
                CommandEnd();
            }
        }

        /// <summary>
        /// OnEnterStatus
        /// </summary>
        /// <param name="status">Status</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always available, even with an empty selection, in which case OnEnter ends
            // the command.
            status.Enabled = true;
            GC.KeepAlive(this);

        }

        /// <summary>
        /// OnBackイベントを処理する
        /// </summary>
        public override void OnBack()
        {
            // Each Back while FlushCount is above zero calls Undo and then OnSelectChangedEntity.
            // Only when FlushCount is zero does Back end the command, with ReSelectOnEnd set.
            if (FlushCount > 0)
            {
                Undo();
                OnSelectChangedEntity();
            }
            else
            {
                // 何も処理が行われていないときは選択状態にして終了する
                ReSelectOnEnd = true;
                CommandEnd();
            }
        }

        /// <summary>
        /// OnBackStatusイベントを処理する
        /// </summary>
        /// <param name="status">ボタンのステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available; OnBack decides between undoing and ending.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Works in three phases. It scans the selection for values shared by every eligible
        /// entity, preloads and shows the dialog, and on OK applies the chosen settings to each
        /// entity and flushes once. It returns true on every path, including cancel.
        /// </summary>
        private bool DrawoutLineChangeEntities()
        {
            // The first* variables hold the first eligible entity's values and start at the
            // command defaults. If the selection holds no Text or RouteInfomationText, the dialog
            // opens with arrow sizes 2, 3 and 1.5, Circle decoration and size 10.
            bool firstChange = true;
            bool firstHaveLine = true;
            EdgeMark.Type firstHaveArrowType = EdgeMark.Type.Arrow;
            float firstHaveArrowW = this.def_arrowW;
            float firstHaveArrowL = this.def_arrowL;
            float firstHaveArrowD = this.def_arrowD;
            bool firstBasedOnFirstLine = true;
            RouteInfomationText.DuctLeadType firstHaveDuctLead = RouteInfomationText.DuctLeadType.Center;
            DecorationType firstDecoration = DecorationType.Circle;
            double firstDecorationSize = this.def_decorationSize;
            // Each diff* flag becomes true once a later entity disagrees with the first one on
            // that property, and it then stays true. The has* and contain* flags record which
            // kinds of entity are present anywhere in the selection.
            bool diffHaveLine = false;
            bool diffHaveArrowType = false;
            bool diffHaveArrowW = false;
            bool diffHaveArrowL = false;
            bool diffHaveArrowD = false;
            bool diffBasedOnFirstLine = false;
            bool diffHaveDuctLead = false;
            bool diffDecoration = false;
            bool diffDecorationSize = false;
            bool hasText = false;
            bool hasRouteInformationText = false;
            bool hasMinKenRouteInformationText = false;
            bool hasRouteInformationTextForRoute = false;
            bool hasRouteInformationTextForPipeCircle = false;
            bool containMultiRouteInfomationText = false;
            bool containRefrigerantSizeNameInCircle = false;

            // The entities are fetched once here and reused by the apply loop, so the scan and the
            // edits see the same set.
            DbEntities el = this.selectEntity.GetEntities();

            foreach (DbEntity entity in el)
            {
                Text en = entity as Text;
                RouteInfomationText rit = entity as RouteInfomationText;

                // Entities of neither kind are skipped in the scan. In the apply loop both casts
                // fail for them, so they are left untouched.
                if (en == null && rit == null)
                {
                    continue;
                }

                // The first eligible entity supplies the reference values. A Text leaves
                // firstHaveDuctLead at Center, and a RouteInfomationText leaves
                // firstBasedOnFirstLine at true, because each kind reads only the properties it
                // has.
                if (firstChange == true)
                {
                    // 最初の文字情報
                    if (en != null)
                    {
                        firstHaveLine = en.HaveLine;
                        firstHaveArrowType = en.ArrowType;
                        firstHaveArrowW = en.ArrowW;
                        firstHaveArrowL = en.ArrowL;
                        firstHaveArrowD = en.ArrowD;
                        firstBasedOnFirstLine = en.DecorationNoneIsBasedOnFirstLine;
                        firstDecoration = en.Decoration;
                        firstDecorationSize = en.DecorationSize;
                        hasText = true;
                    }
                    else if (rit != null)
                    {
                        firstHaveLine = rit.HaveLine;
                        firstHaveArrowType = rit.ArrowType;
                        firstHaveArrowW = rit.ArrowW;
                        firstHaveArrowL = rit.ArrowL;
                        firstHaveArrowD = rit.ArrowD;
                        firstHaveDuctLead = rit.DuctLead;
                        firstDecoration = rit.Decoration;
                        firstDecorationSize = rit.DecorationSize;

                        // IsLinkedPipe splits route texts into two groups, which reach the dialog
                        // as ContainRouteInformationTextForRoute and ContainRouteInformationText.
                        if(rit.IsLinkedPipe() == true)
                        {
                            hasRouteInformationTextForRoute = true;
                        }
                        else
                        {
                            hasMinKenRouteInformationText = true;
                        }
                        if (rit.IsCellNumberText() == true)
                        {
                            hasRouteInformationTextForPipeCircle = true;
                        }
                        // More than one entry in LeadLineEntIDs marks the selection as containing
                        // a multi-lead route text; a null list counts as none.
                        if (rit.LeadLineEntIDs != null && rit.LeadLineEntIDs.Count > 1)
                        {
                            containMultiRouteInfomationText = true;
                        }
                        if (rit.ContainsRefrigerantSizeNameInCircle() == true)
                        {
                            containRefrigerantSizeNameInCircle = true;
                        }

                    }
                    firstChange = false;
                }
                else
                {
                    // Later Text entities are compared with the reference values, and each
                    // comparison is skipped once its flag is set. DuctLead is not compared for
                    // Text, so a Text never sets diffHaveDuctLead.
                    if (en != null)
                    {
                        // 2つ以上オブジェクトを選択したとき
                        if (diffHaveLine == false)
                        {
                            if (en.HaveLine != firstHaveLine)
                            {
                                diffHaveLine = true;
                            }
                        }
                        if (diffHaveArrowType == false)
                        {
                            if (en.ArrowType != firstHaveArrowType)
                            {
                                diffHaveArrowType = true;
                            }
                        }
                        if (diffHaveArrowW == false)
                        {
                            if (en.ArrowW != firstHaveArrowW)
                            {
                                diffHaveArrowW = true;
                            }
                        }
                        if (diffHaveArrowL == false)
                        {
                            if (en.ArrowL != firstHaveArrowL)
                            {
                                diffHaveArrowL = true;
                            }
                        }
                        if (diffHaveArrowD == false)
                        {
                            if (en.ArrowD != firstHaveArrowD)
                            {
                                diffHaveArrowD = true;
                            }
                        }
                        if (diffBasedOnFirstLine == false)
                        {
                            if (en.DecorationNoneIsBasedOnFirstLine != firstBasedOnFirstLine)
                            {
                                diffBasedOnFirstLine = true;
                            }
                        }
                        if (diffDecoration == false)
                        {
                            if (en.Decoration != firstDecoration)
                            {
                                diffDecoration = true;
                            }
                        }
                        if (diffDecorationSize == false)
                        {
                            if (en.DecorationSize != firstDecorationSize)
                            {
                                diffDecorationSize = true;
                            }
                        }

                        hasText = true;
                    }
                    else if (rit != null)
                    {
                        // 2つ以上オブジェクトを選択したとき
                        if (diffHaveLine == false)
                        {
                            // Later route texts are compared the same way, except that DuctLead is
                            // compared and DecorationNoneIsBasedOnFirstLine is not. For example,
                            // with a Text first and a route text second whose DuctLead is not
                            // Center, diffHaveDuctLead is set.
                            if (rit.HaveLine != firstHaveLine)
                            {
                                diffHaveLine = true;
                            }
                        }
                        if (diffHaveArrowType == false)
                        {
                            if (rit.ArrowType != firstHaveArrowType)
                            {
                                diffHaveArrowType = true;
                            }
                        }
                        if (diffHaveArrowW == false)
                        {
                            if (rit.ArrowW != firstHaveArrowW)
                            {
                                diffHaveArrowW = true;
                            }
                        }
                        if (diffHaveArrowL == false)
                        {
                            if (rit.ArrowL != firstHaveArrowL)
                            {
                                diffHaveArrowL = true;
                            }
                        }
                        if (diffHaveArrowD == false)
                        {
                            if (rit.ArrowD != firstHaveArrowD)
                            {
                                diffHaveArrowD = true;
                            }
                        }
                        if (diffHaveDuctLead == false)
                        {
                            if (rit.DuctLead != firstHaveDuctLead)
                            {
                                diffHaveDuctLead = true;
                            }
                        }
                        if (diffDecoration == false)
                        {
                            if (rit.Decoration != firstDecoration)
                            {
                                diffDecoration = true;
                            }
                        }
                        if (diffDecorationSize == false)
                        {
                            if (rit.DecorationSize != firstDecorationSize)
                            {
                                diffDecorationSize = true;
                            }
                        }
                        // The kind flags are gathered for every route text, not just the first.
                        // One cell-number text anywhere in the selection therefore sets
                        // hasRouteInformationTextForPipeCircle for the whole apply phase.
                        if (rit.IsLinkedPipe() == true)
                        {
                            hasRouteInformationTextForRoute = true;
                        }
                        else
                        {
                            hasMinKenRouteInformationText = true;
                        }
                        if (rit.IsCellNumberText() == true)
                        {
                            hasRouteInformationTextForPipeCircle = true;
                        }
                        if (rit.LeadLineEntIDs != null && rit.LeadLineEntIDs.Count > 1)
                        {
                            containMultiRouteInfomationText = true;
                        }
                        if (rit.ContainsRefrigerantSizeNameInCircle() == true)
                        {
                            containRefrigerantSizeNameInCircle = true;
                        }
                    }
                }

            }
            // Properties on which all eligible entities agree are written into the dialog. A
            // property whose diff flag is set keeps whatever value the dialog starts with.
            DrawoutLineChangeDialog dlg = new DrawoutLineChangeDialog();

            // 初期化
            if (diffHaveLine == false)
            {
                dlg.HaveLine = firstHaveLine;
            }
            if (diffHaveArrowType == false)
            {
                dlg.ArrowType = firstHaveArrowType;
            }
            if(diffHaveArrowW == false)
            {
                dlg.ArrowW = firstHaveArrowW;
            }
            if(diffHaveArrowL == false)
            {
                dlg.ArrowL = firstHaveArrowL;
            }
            if(diffHaveArrowD == false)
            {
                dlg.ArrowD = firstHaveArrowD;
            }
            if (diffBasedOnFirstLine == false)
            {
                dlg.DecorationNoneIsBasedOnFirstLine = firstBasedOnFirstLine;
            }
            if (diffHaveDuctLead == false)
            {
                dlg.DuctLead = firstHaveDuctLead;
            }
            if (diffDecoration == false)
            {
                dlg.Decoration = firstDecoration;
            }
            if (diffDecorationSize == false)
            {
                dlg.DecorationSize = firstDecorationSize;
            }
            // The line and decoration diff flags and the kind flags are passed to EnableControl
            // before the dialog is shown.
            DrawoutLineChangeDialog.EnableControlArg arg = new DrawoutLineChangeDialog.EnableControlArg();
            arg.ContainMultiRouteInfomationText = containMultiRouteInfomationText;
            arg.HaveLineDisable = diffHaveLine;
            arg.DecorationDisable = diffDecoration;
            arg.ContainText = hasText;
            arg.ContainRouteInformationText = hasMinKenRouteInformationText;
            arg.ContainRouteInformationTextForRoute = hasRouteInformationTextForRoute;
            arg.ContainRouteInformationTextForPie = hasRouteInformationTextForPipeCircle;
            arg.ContainRefrigerantSizeNameInCircle = containRefrigerantSizeNameInCircle;
            dlg.EnableControl(arg);
            // On cancel nothing is written, the selection is kept and the method still returns
            // true.
            if (ModalDialog.Show(dlg) == DialogResult.OK)
            {
                // 選択しているアイテムに格納した文字を設定する
                foreach (DbEntity en in el.Values)
                {
                    Text t = en as Text;
                    RouteInfomationText rit = en as RouteInfomationText;

                    // DrawoutLineState picks one of three branches. Checked shows lines, Unchecked
                    // hides them, and Indeterminate edits only lines that are already shown.
                    if (dlg.DrawoutLineState == CheckState.Checked)
                    {
                        // 引出線・ルート情報の表示・非表示 表示->表示
                        // 引出線を表示させる
                        if (t != null)
                        {
                            // 文字
                            if (t.HaveLine != true)
                            {
                                // 非表示->表示
                                t.HaveLine = true;

                                // 矢印を表示させる場合かつ、引出線が非表示だった場合、矢印に関するデフォルト値を設定する。
                                // RouteInfomationTextも同様。
                                t.ArrowType = dlg.ArrowType;
                                // When a hidden line is switched on, each size comes from the
                                // dialog if it is positive and from the default otherwise. For
                                // example, a dialog ArrowW of 0 gives 2, and 4 gives 4. ArrowType
                                // and DecorationNoneIsBasedOnFirstLine are copied unconditionally.
                                if (dlg.ArrowW > 0.0)
                                {
                                    t.ArrowW = dlg.ArrowW;
                                }
                                else
                                {
                                    t.ArrowW = def_arrowW;
                                }

                                if (dlg.ArrowL > 0.0)
                                {
                                    t.ArrowL = dlg.ArrowL;
                                }
                                else
                                {
                                    t.ArrowL = def_arrowL;
                                }

                                if (dlg.ArrowD > 0.0)
                                {
                                    t.ArrowD = dlg.ArrowD;
                                }
                                else
                                {
                                    t.ArrowD = def_arrowD;
                                }

                                t.DecorationNoneIsBasedOnFirstLine = dlg.DecorationNoneIsBasedOnFirstLine;
                            }
                            else
                            {
                                // 表示->表示
                                // 引出線の各プロパティを変更する。
                                if (dlg.GetArrowType() == true)
                                {
                                    // For a line that is already shown, each property changes only
                                    // when its dialog getter returns true. The three sizes change
                                    // only when they are also positive, so a zero size keeps the
                                    // entity's current value.
                                    t.ArrowType = dlg.ArrowType;
                                }
                                if (dlg.GetArrowW() == true)
                                {
                                    if (dlg.ArrowW > 0.0)
                                    {
                                        t.ArrowW = dlg.ArrowW;
                                    }
                                }
                                if (dlg.GetArrowL() == true)
                                {
                                    if (dlg.ArrowL > 0.0)
                                    {
                                        t.ArrowL = dlg.ArrowL;
                                    }
                                }
                                if (dlg.GetArrowD() == true)
                                {
                                    if (dlg.ArrowD > 0.0)
                                    {
                                        t.ArrowD = dlg.ArrowD;
                                    }
                                }
                                if (dlg.GetDecorationNoneIsBasedOnFirstLine() == true)
                                {
                                    t.DecorationNoneIsBasedOnFirstLine = dlg.DecorationNoneIsBasedOnFirstLine;
                                }
                            }
                        }
                        else if (rit != null)
                        {
                            // ルート情報文字
                            if (rit.HaveLine != true)
                            {
                                // A route text switched from hidden to shown uses the same
                                // fallback to defaults for non-positive sizes, and DuctLead is
                                // copied from the dialog.
                                rit.HaveLine = true;

                                rit.ArrowType = dlg.ArrowType;
                                if (dlg.ArrowW > 0.0 && dlg.ArrowW > 0.0)
                                {
                                    rit.ArrowW = dlg.ArrowW;
                                }
                                else
                                {
                                    rit.ArrowW = def_arrowW;
                                }

                                if (dlg.ArrowL > 0.0 && dlg.ArrowL > 0.0)
                                {
                                    rit.ArrowL = dlg.ArrowL;
                                }
                                else
                                {
                                    rit.ArrowL = def_arrowL;
                                }

                                if (dlg.ArrowD > 0.0 && dlg.ArrowD > 0.0)
                                {
                                    rit.ArrowD = dlg.ArrowD;
                                }
                                else
                                {
                                    rit.ArrowD = def_arrowD;
                                }

                                rit.DuctLead = dlg.DuctLead;
                            }
                            else
                            {
                                // For a route text whose line is already shown, sizes are copied
                                // as given whenever their getter returns true. DuctLead changes
                                // only for a text whose IsLinkedRoute returns true.
                                if (dlg.GetArrowType() == true)
                                {
                                    rit.ArrowType = dlg.ArrowType;
                                }
                                if (dlg.GetArrowW() == true)
                                {
                                    rit.ArrowW = dlg.ArrowW;
                                }
                                if (dlg.GetArrowL() == true)
                                {
                                    rit.ArrowL = dlg.ArrowL;
                                }
                                if (dlg.GetArrowD() == true)
                                {
                                    rit.ArrowD = dlg.ArrowD;
                                }
                                if (rit.IsLinkedRoute() == true && dlg.GetDuctLead() == true)
                                {
                                    rit.DuctLead = dlg.DuctLead;
                                }
                            }
                        }
                    }
                    else if (dlg.DrawoutLineState == CheckState.Unchecked)
                    {
                        // 引出線・ルート情報の表示・非表示 表示->非表示

                        if (t != null)
                        {   
                            // Hiding clears only HaveLine, and the arrow settings stay on the
                            // entity. Switching the line back on later through this dialog
                            // overwrites them with the dialog's values.
                            t.HaveLine = false;
                        }
                        else if (rit != null)
                        {
                            rit.HaveLine = false;
                        }
                    }
                    else if (dlg.DrawoutLineState == CheckState.Indeterminate)
                    {
                        // 引出線・ルート情報の表示・非表示 選択中->いじらない
                        // 既に表示されている引出線を変更する
                        if (t != null)
                        {
                            // Entities whose line is hidden are skipped, so Indeterminate never
                            // turns a line on. Sizes are copied as given whenever their getter
                            // returns true.
                            if (t.HaveLine == true)
                            {
                                if (dlg.GetArrowType() == true)
                                {
                                    t.ArrowType = dlg.ArrowType;
                                }
                                if (dlg.GetArrowW() == true)
                                {
                                    t.ArrowW = dlg.ArrowW;
                                }
                                if (dlg.GetArrowL() == true)
                                {
                                    t.ArrowL = dlg.ArrowL;
                                }
                                if (dlg.GetArrowD() == true)
                                {
                                    t.ArrowD = dlg.ArrowD;
                                }
                                if (dlg.GetDecorationNoneIsBasedOnFirstLine() == true)
                                {
                                    t.DecorationNoneIsBasedOnFirstLine = dlg.DecorationNoneIsBasedOnFirstLine;
                                }
                            }
                        }
                        else if (rit != null)
                        {
                            if (rit.HaveLine == true)
                            {
                                if (dlg.GetArrowType() == true)
                                {
                                    rit.ArrowType = dlg.ArrowType;
                                }
                                if (dlg.GetArrowW() == true)
                                {
                                    rit.ArrowW = dlg.ArrowW;
                                }
                                if (dlg.GetArrowL() == true)
                                {
                                    rit.ArrowL = dlg.ArrowL;
                                }
                                if (dlg.GetArrowD() == true)
                                {
                                    rit.ArrowD = dlg.ArrowD;
                                }
                                if (rit.IsLinkedRoute() == true && dlg.GetDuctLead() == true)
                                {
                                    rit.DuctLead = dlg.DuctLead;
                                }
                            }
                        }
                    }

                    // DecorationState follows the same three-way scheme, with DecorationType.None
                    // meaning no decoration.
                    if (dlg.DecorationState == CheckState.Checked)
                    {
                        // 装飾線の表示・非表示 表示->表示
                        if (t != null)
                        {
                            // Adding a decoration to an undecorated Text takes the dialog's type,
                            // and its size if positive or 10 otherwise; for example, a size of 0
                            // gives 10.
                            if (t.Decoration == DecorationType.None)
                            {
                                // 非表示->表示
                                t.Decoration = dlg.Decoration;

                                if (dlg.DecorationSize > 0.0)
                                {
                                    t.DecorationSize = dlg.DecorationSize;
                                }
                                else
                                {
                                    t.DecorationSize = def_decorationSize;
                                }
                            }
                            else
                            {
                                // 表示->表示
                                if (dlg.GetDecoration() == true)
                                {
                                    // An existing decoration changes type or size only where the
                                    // matching getter returns true, with no positive check on the
                                    // size.
                                    t.Decoration = dlg.Decoration;
                                }
                                if (dlg.GetDecorationSize() == true)
                                {
                                    t.DecorationSize = dlg.DecorationSize;
                                }
                            }
                        }
                        else if (rit != null)
                        {
                            // A route text gains a decoration by the same rule as a Text,
                            // including the fallback to 10.
                            if (rit.Decoration == DecorationType.None)
                            {
                                rit.Decoration = dlg.Decoration;

                                if (dlg.DecorationSize > 0.0)
                                {
                                    rit.DecorationSize = dlg.DecorationSize;
                                }
                                else
                                {
                                    rit.DecorationSize = def_decorationSize;
                                }
                            }
                            else
                            {
                                if (dlg.GetDecoration() == true)
                                {
                                    rit.Decoration = dlg.Decoration;
                                }
                                if (dlg.GetDecorationSize() == true)
                                {
                                    rit.DecorationSize = dlg.DecorationSize;
                                }
                            }
                        }
                    }
                    else if (dlg.DecorationState == CheckState.Unchecked)
                    {
                        // 装飾線の表示・非表示 表示->非表示
                        if (t != null)
                        {
                            t.Decoration = DecorationType.None;
                        }
                        else if (rit != null)
                        {
                            // These two flags cover the whole selection. If any selected route
                            // text is cell-number text or contains the refrigerant size name in a
                            // circle, no route text loses its decoration, while Text entities are
                            // still cleared.
                            if (hasRouteInformationTextForPipeCircle == false && containRefrigerantSizeNameInCircle == false)
                            {
                                rit.Decoration = DecorationType.None;
                            }
                        }
                    }
                    else if (dlg.DecorationState == CheckState.Indeterminate)
                    {
                        // 装飾線の表示・非表示 選択中->いじらない
                        // 既に表示されている装飾線を変更する
                        if (t != null)
                        {
                            // Only an already decorated Text is edited, so Indeterminate never
                            // adds a decoration.
                            if (t.Decoration != DecorationType.None)
                            {
                                if (dlg.GetDecoration() == true)
                                {
                                    t.Decoration = dlg.Decoration;
                                }
                                if (dlg.GetDecorationSize() == true)
                                {
                                    t.DecorationSize = dlg.DecorationSize;
                                }
                            }
                        }
                        else if (rit != null)
                        {
                            // Uses the same whole-selection guard as the Unchecked branch, and the
                            // entity must already have a decoration.
                            if (hasRouteInformationTextForPipeCircle == false && containRefrigerantSizeNameInCircle == false && rit.Decoration != DecorationType.None)
                            {
                                if (dlg.GetDecoration() == true)
                                {
                                    rit.Decoration = dlg.Decoration;
                                }
                                if (dlg.GetDecorationSize() == true)
                                {
                                    rit.DecorationSize = dlg.DecorationSize;
                                }
                            }
                        }
                    }
                }
                // Updates are flushed once, after every entity has been changed. Clearing the
                // selection afterwards is what lets a later Enter end a command that started
                // without a preselection.
                FlushUpdateEntities();
                selectEntity.Clear();
            }
            GC.KeepAlive(this);
            return true;
        }
    }
}
