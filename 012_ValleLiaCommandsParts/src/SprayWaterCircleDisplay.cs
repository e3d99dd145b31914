/*
 * Toggles the sprinkler spray-circle display flag on sprinkler-head valves, one viewport at a
 * time. OnInitialize reads Show or Hide from the fourth command token. OnSelectingEntity admits
 * only valves whose IsPipe_Sprinkler is true. OnSelectChangedEntity writes the flag for every
 * selected sprinkler head. Enter commits the pending changes and clears the selection. Back calls
 * Undo when something has been flushed, and otherwise ends the command.
 */
using System;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Parts
{
    // 放水円表示切替コマンド
    public class SprayWaterCircleDisplay : Command
    {
        private SelectEntity selectEntity;
        private string command;

        // コンストラクタ
        public SprayWaterCircleDisplay()
        {
        }

        // 初期状態
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // With a preselection, the command is enabled only if at least one selected entity is
            // a sprinkler valve; with nothing selected it stays enabled so heads can be picked
            // afterwards.
            if (selectEntity.Count > 0)
            {
                status.Enabled = false;

                for (Int32 i = 0; i < selectEntity.Count; i++)
                {
                    Valve valve = selectEntity[i].Entity as Valve;

                    if (valve != null)
                    {
                        if (valve.IsPipe_Sprinkler())
                        {
                            status.Enabled = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (cmd.Length < 4)
            {
                return false;
            }

            // Only "Show" or "Hide" set an operation message; for any other token, isShow in
            // OnSelectChangedEntity is false, so the flag is written as false.
            command = cmd[3];

            this.selectEntity = selectEntity;
            selectEntity.SelectMode = SelectEntity.SelectModeFlags.Select;

            // ObjectStart records whether a preselection existed; OnEnter uses it to end the
            // command after the first commit instead of waiting for another selection.
            ObjectStart = 0 < selectEntity.Count;

            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            SelectItem = this.selectEntity;
            if (command == "Hide")
            {
                OperationMessage = "放水円を非表示にするスプリンクラーヘッドを選択します";
            }
            else if (command == "Show")
            {
                OperationMessage = "放水円を表示するスプリンクラーヘッドを選択します";
            }
        }

        public override void OnEnd()
        {
            selectEntity.Clear();

            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            if (selectEntity.Count == 0)
            {
                CommandEnd();
            }
            else
            {
                selectEntity.Clear();
                FlushUpdateEntities();

                // Without a preselection the command stays open after committing, so further
                // batches of heads can be selected and committed.
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // A FlushCount of zero means no batch has been committed yet, so there is nothing to
            // undo.
            if (FlushCount == 0)
            {
                CommandEnd();
            }
            else
            {
                Undo();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            Valve valve = entity as Valve;

            if (valve != null)
            {
                if (valve.IsPipe_Sprinkler())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        public override void OnSelectChangedEntity()
        {
            Boolean isShow = command == "Show";

            // Pending updates are dropped first, then the flag is written again for the whole
            // current selection, so each selection change rebuilds the pending set from the
            // selection as it now stands.
            CancelUpdateEntities();

            for (Int32 i = 0; i < selectEntity.Count; i++)
            {
                SelectedEntity selectedEntity = selectEntity[i];

                Valve valve = selectedEntity.Entity as Valve;

                if (valve != null)
                {
                    if (valve.IsPipe_Sprinkler())
                    {
                        Viewport viewport = selectedEntity.Viewport;

                        if (viewport != null)
                        {
                            // The flag is indexed by viewport ID, so only the entry for the
                            // viewport the head was picked in is written; selections without a
                            // viewport are skipped.
                            valve[viewport.ID] = isShow;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
    }
}
