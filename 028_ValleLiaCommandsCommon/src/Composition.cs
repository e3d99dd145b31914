/*
 * Command that turns lines, points and faces into composite figures, either for the user's
 * selection or for the whole drawing. OnInitialize keeps the incoming selection and builds a
 * CompositionPanel. OnStart then wires the panel's start button and radio buttons to this command.
 * The framework callbacks keep the panel button, the operation message and the selection in step.
 * The panel button, the context menu and Enter all start the conversion through
 * OnButtonStartClick.
 */
namespace ValleLia.Commands.Common
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Entities.General;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class Composition : Command
    {
        private CompositionPanel panel;
        private SelectEntity cmdSelectEntity;

        public Composition()
        {
        }

        /// <summary>
        /// Enabled when nothing is selected, or when the selection holds at least one Line, Point
        /// or Face; the loop stops at the first such entity. A selection made up only of other
        /// types leaves it disabled. Types are compared exactly, so subclasses of the three do not
        /// count.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = selectEntity.Count == 0;
            Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = selectEntity.GetEntities().Values.GetEnumerator();
            if (enumerator.MoveNext())
            {
                while (true)
                {
                    DbEntity dbEntity = enumerator.Current;
                    if ((dbEntity.GetType() == typeof(Line)) || (dbEntity.GetType() == typeof(Point)))
                    {
                        break;
                    }
                    if (!(dbEntity.GetType() == typeof(Face)))
                    {
                        if (enumerator.MoveNext())
                        {
                            continue;
                        }
                        return;
                    }
                    break;
                }
                status.Enabled = true;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // A non-empty selection at start sets ObjectStart, and in that case the panel is not
            // added. It is still created because OnStart and the other handlers use it.
            bool flag = selectEntity.Count > 0;
            base.ObjectStart = flag;
            this.cmdSelectEntity = selectEntity;
            CompositionPanel control = new CompositionPanel();
            this.panel = control;
            if (!base.ObjectStart)
            {
                base.AddPanel(control, 20);
            }
            return true;
        }

        public override void OnStart()
        {
            // The start click is wired before the selection is assigned, and OnSelectChangedEntity
            // is then called directly so the panel button matches the initial selection count.
            this.panel.ButtonStartClick += new EventHandler(this.OnButtonStartClick);
            base.SelectItem = this.cmdSelectEntity;
            this.OnSelectChangedEntity();
            this.panel.RadioButtonCheckedChanged += new EventHandler(this.OnRadioButtonCheckedChanged);
            // Called once by hand with null arguments to set the operation message for the panel's
            // initial radio state.
            this.OnRadioButtonCheckedChanged(null, null);
        }

        public override void OnEnd()
        {
            // OnEnd and OnModeChanged both clear the kept selection and cancel pending entity
            // updates.
            this.cmdSelectEntity.Clear();
            base.CancelUpdateEntities();
        }

        public override void OnModeChanged()
        {
            this.cmdSelectEntity.Clear();
            base.CancelUpdateEntities();
        }

        public override void OnSelectChangedEntity()
        {
            base.CancelUpdateEntities();
            // Passes only whether anything is selected; the panel decides how that affects its
            // button and radio state.
            this.panel.SetButtonEnable(0 < this.cmdSelectEntity.Count);
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        public void ClickContextMenuItem(object sender, EventArgs e)
        {
            this.OnButtonStartClick(this, null);
        }

        public override void OnEnter()
        {
            // Enter with nothing selected ends the command; otherwise it starts the conversion
            // just as the panel button does.
            if (this.cmdSelectEntity.Count == 0)
            {
                base.CommandEnd();
            }
            else
            {
                this.OnButtonStartClick(this, null);
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered with zero entities, which ends the command, or with two or more;
            // exactly one selected entity disables it.
            status.Enabled = (this.cmdSelectEntity.Count == 0) || (2 <= this.cmdSelectEntity.Count);
        }

        public override void OnBack()
        {
            // Back undoes the last flushed step while FlushCount is above zero, and ends the
            // command once it reaches zero.
            if (0 < base.FlushCount)
            {
                base.Undo();
            }
            else
            {
                base.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only the exact Line, Point and Face types can be picked, the same types
            // OnCommandStatus looks for.
            if ((entity.GetType() == typeof(Line)) || ((entity.GetType() == typeof(Point)) || (entity.GetType() == typeof(Face))))
            {
                return true;
            }
            return false;
        }

        public void OnRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            // Whole-drawing mode drops any selection and prompts the user to press start;
            // selection mode prompts the user to pick lines, points or faces first.
            if (this.panel.IsAll)
            {
                this.cmdSelectEntity.Clear();
                base.OperationMessage = "[開始する]ボタンを押して､図面全体の線・点・面を複合図形に変換します";
            }
            else
            {
                base.OperationMessage = "線・点・面を選択し､[開始する]ボタンを押します。選択した線・点・面を複合図形に変換します";
            }
        }
    }
}
