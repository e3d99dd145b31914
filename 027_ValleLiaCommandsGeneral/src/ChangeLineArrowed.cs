/*
 * Converts selected entities between plain Line and LineArrowed form, in a direction set by the
 * fourth command token. In ToLine mode the conversion runs when the selection changes: arrows are
 * replaced, updates are flushed and the selection is cleared. In ToArrow mode a preview is rebuilt
 * with CancelUpdateEntities followed by ChangeLinesToArrows on start, on entity selection and on
 * panel changes. OnEnter then rebuilds it once more and calls FlushUpdateEntities. The panel
 * exists only in ToArrow mode.
 */
using System;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Tools;
using Line = ValleLia.Entities.General.Line;

namespace ValleLia.Commands.General
{
    public class ChangeLineArrowed : Command
    {
        public enum ChangeMode { ToLine, ToArrow }

        private SelectEntity selectEntity;
        /// <summary>
        /// Source of the arrow options read by ChangeLinesToArrows; it stays null in ToLine mode,
        /// so code that uses it must run only in ToArrow mode.
        /// </summary>
        private LineArrowedCreatePanel panel;
        /// <summary>
        /// ToLine is the enum's default value, so the mode stays ToLine when there are three or
        /// fewer tokens or the fourth token is unrecognized.
        /// </summary>
        public ChangeMode changeMode;

        public ChangeLineArrowed()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Without a preselected entity, initialization fails here and ObjectStart is left
            // false.
            if (selectEntity.Count > 0)
            {
                ObjectStart = true;
            }
            else
            {
                ObjectStart = false;
                return false;
            }

            this.selectEntity = selectEntity;

            // Only the fourth token picks the mode; for example, tokens a, b, c, ToArrow create
            // and register the options panel.
            if (cmd.Length > 3)
            {
                string t = cmd[3];

                if (t == "ToLine")
                {
                    changeMode = ChangeMode.ToLine;
                }
                else if (t == "ToArrow")
                {
                    EnterByObjectStart = false;
                    changeMode = ChangeMode.ToArrow;
                    panel = new LineArrowedCreatePanel(ID, this);
                    AddPanel(panel);
                }
            }
            return true;
        }

        public override void OnStart()
        {
            switch (changeMode)
            {
                case ChangeMode.ToLine:
                    OperationMessage = "線に変換したい矢印を選択します";
                    SelectItem = selectEntity;
                    break;

                case ChangeMode.ToArrow:
                    // Subscribing here makes option edits rebuild the preview through the same
                    // cancel-then-convert pair.
                    panel.PanelChanged += new EventHandler(PanelChanged);
                    OperationMessage = "矢印に変換したい線を選択します";
                    SelectItem = null;
                    CancelUpdateEntities();
                    ChangeLinesToArrows();
                    break;
            }
        }

        public override void OnSelectChangedPoint()
        {
            return;
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            // In ToLine mode nothing happens here, because conversion waits for
            // OnSelectChangedEntity.
            if (changeMode == ChangeMode.ToArrow)
            {
                CancelUpdateEntities();
                ChangeLinesToArrows();
            }
            return true;
        }

        public override void OnSelectChangedEntity()
        {
            // The conversion is committed in one step, and the selection is emptied so the next
            // change does not convert the same entities again.
            if (changeMode == ChangeMode.ToLine && selectEntity.Count > 0)
            {
                CancelUpdateEntities();
                ChangeArrowsToLines();
                FlushUpdateEntities();
                selectEntity.Clear();

                if (ObjectStart == true)
                {
                    CommandEnd();
                }
            }
        }

        public override void OnEnd()
        {
            if (ObjectStart == false)
            {
                selectEntity.Clear();
            }

            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            // With nothing selected, Enter only ends the command.
            if (selectEntity.Count == 0)
            {
                CommandEnd();
                return;
            }

            if (changeMode == ChangeMode.ToArrow)
            {
                // The preview is rebuilt before flushing so the committed arrows use the current
                // panel values.
                CancelUpdateEntities();
                ChangeLinesToArrows();
                FlushUpdateEntities();
                selectEntity.Clear();

                if (ObjectStart == true)
                {
                    ClearDummySelectEntity();
                    CommandEnd();
                }
            }
            return;
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            return;
        }

        public override void OnBack()
        {
            return;
        }

        public override void OnBackStatus(CommandStatus status)
        {
            return;
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            if (changeMode == ChangeMode.ToArrow)
            {
                // The context form gets a new panel initialized from the command's panel rather
                // than the registered instance.
                var panel = new LineArrowedCreatePanel(ID, this);
                panel.InitContextPanel(this.panel);
                contextForm.Panel = panel;
            }
            GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
            // The panel exists only in ToArrow mode.
            panel?.OnModeChanged();
            GC.KeepAlive(this);
        }

        public void ChangeArrowsToLines()
        {
            var count = selectEntity.Count;

            if (count > 0)
            {
                // The loop bound rereads selectEntity.Count, and count only guards entry; entities
                // that are not LineArrowed get no replacement and stay in place.
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    var inEntity = selectEntity[i].Entity as LineArrowed;

                    // A Line is created only when the selected entity is a LineArrowed; only
                    // matching entities are copied and deleted.
                    Line outEntity = inEntity != null ? CreateEntity(typeof(Line)) as Line : null;

                    if (inEntity != null)
                    {
                        // Common members and both endpoints are copied before the source arrow is
                        // deleted.
                        outEntity.CopyCommonMember(inEntity);
                        var sp = inEntity.StartPoint;
                        outEntity.StartPoint = sp;
                        var ep = inEntity.EndPoint;
                        outEntity.EndPoint = ep;
                        inEntity.Delete();
                    }
                }
            }
            GC.KeepAlive(this);
        }

        public void ChangeLinesToArrows()
        {
            // Dummy selections from the previous preview are cleared, so only arrows created in
            // this pass are tracked by AddDummySelectEntity below.
            ClearDummySelectEntity();
            var count = selectEntity.Count;

            if (count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    var inEntity = selectEntity[i].Entity as Line;

                    // An arrow is created only for selected Lines, which are filled in and
                    // replace their originals.
                    var outEntity = inEntity != null ? CreateEntity(typeof(LineArrowed)) as LineArrowed : null;

                    if (inEntity != null)
                    {
                        outEntity.CopyCommonMember(inEntity);
                        var sp = inEntity.StartPoint;
                        outEntity.StartPoint = sp;
                        var ep = inEntity.EndPoint;
                        outEntity.EndPoint = ep;

                        // A negative panel scale means the scale is derived from the drawing
                        // surface: a TransformScale of 0.5 gives a StandardScale of 2. A missing
                        // surface or a TransformScale of zero falls back to 1, which avoids
                        // dividing by zero.
                        if (panel.StandardScale < 0)
                        {
                            if (outEntity.OwnerDrawingSurface != null && outEntity.OwnerDrawingSurface.TransformScale != 0)
                            {
                                outEntity.StandardScale = 1 / outEntity.OwnerDrawingSurface.TransformScale;
                            }
                            else
                            {
                                outEntity.StandardScale = 1;
                            }
                        }
                        else
                        {
                            outEntity.StandardScale = panel.StandardScale;
                        }

                        // Both end types and the three size values come from the panel, so every
                        // new arrow matches the current options.
                        outEntity.ArrowTypeE = panel.ArrowTypeE;
                        outEntity.ArrowTypeS = panel.ArrowTypeS;
                        outEntity.ArrowD = panel.ArrowD;
                        outEntity.ArrowW = panel.ArrowW;
                        outEntity.ArrowL = panel.ArrowL;

                        AddDummySelectEntity(outEntity.ID);
                        inEntity.Delete();
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets the panel use the same commit path as Enter.
        /// </summary>
        public void Panel_Enter(object sender, EventArgs e)
        {
            OnEnter();
        }

        /// <summary>
        /// Rebuilds the preview with the changed options without flushing it.
        /// </summary>
        public void PanelChanged(object sender, EventArgs e)
        {
            CancelUpdateEntities();
            ChangeLinesToArrows();
        }
    }
}
