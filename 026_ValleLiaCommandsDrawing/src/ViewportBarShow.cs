/*
 * Shows picked elements in an around view, or adds them to or removes them from one. OnInitialize
 * decodes the sub-command in cmd[3] and the arguments into a view direction, a target bar number
 * and a mode. OnStart hands element picking to the user. OnEnter gathers base points of the picked
 * elements from the current and external databases and passes them, with the element IDs, to
 * SetViewportEntity. A selection that exists at start makes ObjectStart true, which changes how
 * Enter behaves with nothing picked.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;

namespace ValleLia.Commands.Drawing
{
    public class ViewportBarShow : Command
    {
        /// <summary>
        /// Direction and elevation handed to ShowViewportBar. Fixed directions fill it from the
        /// View value list; otherwise it is copied from GetViewportBarView for the target bar.
        /// </summary>
        private View view;

        // 視線方向に対して仰角に足し込むか
        private bool addBaseAngle;

        /// <summary>
        /// The selection received in OnInitialize. OnEnter reads it, and OnEnd clears it unless in
        /// script mode.
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// 同じビューポートのアラウンドビューに対して、
        /// 要素を追加しているか
        /// </summary>
        private bool addEntityMode;

        /// <summary>
        /// 同じビューポートのアラウンドビューから、
        /// 要素を削除しているか
        /// </summary>
        private bool removeEntityMode;

        /// <summary>
        /// The around view being targeted. It starts as the current bar and may be replaced by
        /// args[1] in Add or Remove mode, or by the selected bar in Remove mode.
        /// </summary>
        private int viewportBarNo = 0;

        /// <summary>
        /// Set by the Script sub-command. The selection then survives OnEnd, ReSelectOnEnd is set,
        /// and the last ShowViewportBar argument becomes false.
        /// </summary>
        private bool scriptMode;

        public ViewportBarShow()
        {
            // Enables picking from external databases. OnEnter walks those picks through
            // ExternalItems.
            this.EnabledSelectExternal = true;
        }

        public static void OnCommandStatus(string[] cmd, SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = true;

            // Only with a sub-command (a fourth cmd part) does the menu need an existing
            // selection. An empty selection, counting external picks, disables it.
            if (cmd.Length > 3)
            {
                if (selectEntity.Count + selectEntity.ExternalCount <= 0)
                {
                    status.Enabled = false;
                }
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            int index = 0;
            bool axis = false;
            bool arch = false;

            // Three or more args give an explicit list index (args[1]) and arch flag (args[2]) and
            // force a fixed direction. The sub-commands below can override both.
            if (args.Length >= 3)
            {
                index = (int)StringConvert.ToUInt32(args[1]);
                arch = StringConvert.ToBoolean(args[2]);

                axis = true;
            }

            // 基点となっているビューポートのアラウンドビューの番号
            viewportBarNo = this.CurrentViewportBarNo;

            // 同じビューポートのアラウンドビュー
            if (cmd.Length > 3)
            {
                // 要素を追加
                if (cmd[3] == "Add")
                {
                    this.addEntityMode = true;
                    if (args.Length >= 2)
                    {
                        // In Add mode args[1] names the target bar. With three args, the same
                        // value is also read above as the direction index.
                        this.viewportBarNo = (int)StringConvert.ToUInt32(args[1]);
                    }
                }

                // 要素を削除
                else if (cmd[3] == "Remove")
                {
                    this.removeEntityMode = true;

                    // Remove mode takes the selected bar number when it is non-negative, and an
                    // explicit args[1] overrides both.
                    int number = this.SelectViewportBarNo;
                    if (number >= 0)
                    {
                        this.viewportBarNo = number;
                    }
                    if (args.Length >= 2)
                    {
                        this.viewportBarNo = (int)StringConvert.ToUInt32(args[1]);
                    }
                }

                // 「平面から見た方向です」
                else if (cmd[3] == "Plane" ||
                    cmd[3] == "Front" || cmd[3] == "Right" || cmd[3] == "Left" ||
                    cmd[3] == "Rear" || cmd[3] == "Bottom")
                {
                    // Orthographic names never flip for arch. Each maps to a fixed View list
                    // entry; for example, Front reads entry 1 and Bottom reads entry 5.
                    arch = false;
                    axis = true;

                    if (cmd[3] == "Plane")
                    {
                        index = 0;
                    }
                    else if (cmd[3] == "Front")
                    {
                        index = 1;
                    }
                    else if (cmd[3] == "Right")
                    {
                        index = 2;
                    }
                    else if (cmd[3] == "Left")
                    {
                        index = 3;
                    }
                    else if (cmd[3] == "Rear")
                    {
                        index = 4;
                    }
                    else if (cmd[3] == "Bottom")
                    {
                        index = 5;
                    }
                }
                else if (cmd[3] == "RightFront" || cmd[3] == "LeftFront" ||
                    cmd[3] == "RightRear" || cmd[3] == "LeftRear")
                {
                    // Diagonal names take the arch flip from a static setting. IsTrueIsometricView
                    // selects entries 10 to 13 instead of 6 to 9; for example, RightFront reads 10
                    // or 6.
                    arch = Application.StaticSettings.IsLookupInViewportBar;
                    axis = true;

                    // 右前から見た方向です
                    if (cmd[3] == "RightFront")
                    {
                        index = StaticSettings.IsTrueIsometricView ? 10 : 6;
                    }

                    // 左前から見た方向です
                    else if (cmd[3] == "LeftFront")
                    {
                        index = StaticSettings.IsTrueIsometricView ? 11 : 7;
                    }

                    // 右後ろから見た方向です
                    else if (cmd[3] == "RightRear")
                    {
                        index = StaticSettings.IsTrueIsometricView ? 12 : 8;
                    }

                    // 左後ろから見た方向です
                    else if (cmd[3] == "LeftRear")
                    {
                        index = StaticSettings.IsTrueIsometricView ? 13 : 9;
                    }
                }

                // スクリプト指定
                else if (cmd[3] == "Script")
                {
                    // ReSelectOnEnd is set alongside scriptMode, and OnEnd then keeps the
                    // selection.
                    this.scriptMode = true;
                    this.ReSelectOnEnd = true;
                }
            }

            // Records whether elements were already picked when the command began, external picks
            // included.
            this.ObjectStart = selectEntity.Count + selectEntity.ExternalCount > 0;
            this.selectEntity = selectEntity;

            // 視線方向の設定
            if (axis == true)
            {
                string value;
                // Each entry must give at least two numbers, read as direction then elevation. A
                // missing list, an empty entry or fewer numbers leaves view untouched and
                // addBaseAngle false.
                ValueList valueList = StaticSettings.ValueLists["View"];
                if (valueList != null)
                {
                    value = valueList.ValueOfIndex(index);
                    if (!string.IsNullOrEmpty(value))
                    {
                        double[] values = StringConvert.ToDoubleArray(value);
                        if (values.Length >= 2)
                        {
                            this.view.Direction = values[0];
                            this.view.Elevation = values[1];
                            // addBaseAngle becomes true only when a direction was read from the
                            // list. It is passed to ShowViewportBar unchanged.
                            this.addBaseAngle = true;

                            // 真下から見た方向からの変更と表示位置の調整
                            if (arch)
                            {
                                // The arch flip mirrors elevation as 180 minus the value, so an
                                // entry of 30 becomes 150 and 90 stays 90.
                                this.view.Elevation = 180 - this.view.Elevation;
                            }
                        }
                    }
                }
            }

            // ビューポートの視点を取得
            else
            {
                // When no fixed direction is set, the view comes from GetViewportBarView for
                // viewportBarNo, after any Add or Remove override.
                this.view = base.GetViewportBarView(viewportBarNo);
            }

            return true;
        }

        public override void OnStart()
        {
            this.SelectItem = this.selectEntity;
            this.OperationMessage = "アラウンドビューに表示する要素を指定します";
        }

        public override void OnEnd()
        {
            if (!this.scriptMode)
            {
                this.selectEntity.Clear();
            }

            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            int entityCount = this.selectEntity.ExternalCount;
            // With nothing picked, Enter ends the command only if it started without a selection.
            // Otherwise it returns and keeps waiting for picks.
            if (this.selectEntity.Count + entityCount == 0)
            {
                if (!this.ObjectStart)
                {
                    this.CommandEnd();
                }
                return;
            }

            ValleLia.Drawing.Viewport viewport = null;

            PointArray arch = new PointArray();
            PointArray point = new PointArray();
            foreach (SelectedEntity item in this.selectEntity.Items)
            {
                // The first item that has a viewport decides which viewport the around view is
                // tied to. Items with none are skipped for this.
                if (viewport == null)
                {
                    viewport = item.Viewport;
                }

                Entity entity = item.Entity as Entity;
                if (entity != null)
                {
                    // Elements flagged NotFitForViewportBar go to a separate list, which is used
                    // only when no other element supplies a point.
                    if (!entity.NotFitForViewportBar)
                    {
                        Point p = entity.BasePoint;
                        arch.Add(p);
                    }
                    else
                    {
                        Point p = entity.BasePoint;
                        point.Add(p);
                    }
                }
            }

            // 外部DBも
            foreach (SelectedEntity item in this.selectEntity.ExternalItems)
            {
                if (viewport == null)
                {
                    viewport = item.Viewport;
                }

                Entity entity = item.Entity as Entity;
                if (entity != null)
                {
                    if (!entity.NotFitForViewportBar)
                    {
                        // External elements are offset by their ExternalBasePoint before their
                        // point is collected.
                        Point p1 = entity.ExternalBasePoint;
                        Point p = entity.BasePoint + p1;
                        arch.Add(p);
                    }
                    else
                    {
                        Point p1 = entity.ExternalBasePoint;
                        Point p = entity.BasePoint + p1;
                        point.Add(p);
                    }
                }
            }

            // When no picked item carried a viewport, the command reports an error and stays
            // active.
            if (viewport == null)
            {
                Message.Error("ビューが得られなかったため、処理に失敗しました。");
                GC.KeepAlive(this);

                return;
            }

            // Fallback: if every collected point came from a NotFitForViewportBar element, those
            // points are used for the fit instead.
            if (arch.Count == 0)
            {
                arch = point;
            }

            // アラウンドビューに表示する要素を設定
            UInt32Collection entities = this.selectEntity.GetEntityIDs();
            // IDs are gathered separately for the current database and for each external database,
            // as all three bar calls take them.
            UInt32CollectionDictionary externalEntities = this.selectEntity.GetExternalEntityIDs();
            this.SetViewportEntity(viewport, arch, entities, externalEntities);

            this.CommandEnd();
        }

        /// <summary>
        /// Puts the picked elements on the around view: added to or taken off the around view's
        /// elements in the add/remove modes; otherwise the around view is set to show just them,
        /// from the command's view on the picked viewport, fitted to the given points (focus moves
        /// there unless run from a script).
        /// </summary>
        private void SetViewportEntity(ValleLia.Drawing.Viewport viewport, PointArray points, UInt32Collection entities, UInt32CollectionDictionary externalEntities)
        {
            // Add and Remove modes ignore viewport, points and the view settings; only the bar
            // number and the IDs reach them.
            if (this.addEntityMode)
            {
                this.AddEntitiesToViewportBar(this.viewportBarNo, entities, externalEntities);
            }
            else if (this.removeEntityMode)
            {
                this.RemoveEntitiesToViewportBar(this.viewportBarNo, entities, externalEntities);
            }
            else
            {
                this.ShowViewportBar(this.viewportBarNo, entities, externalEntities, viewport, this.addBaseAngle, this.view, Point.Empty, 0.02, points, !this.scriptMode);
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always enabled because OnEnter handles the empty selection itself.
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // BackSpace ends the command without applying anything to an around view.
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            // This is an exact type comparison, so only these two classes are refused and types
            // derived from them are not. Returning false stops the pick.
            if (entity.GetType() == typeof(ArchiBaseLine) ||
                entity.GetType() == typeof(ArchiBaseLineArc))
            {
                GC.KeepAlive(this);

                // 選択中断
                return false;
            }
            return true;
        }
    }
}
