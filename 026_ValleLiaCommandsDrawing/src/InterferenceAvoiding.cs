/*
 * Moves one side of each selected interference, a movable route, out of the way of the other side
 * and then rebuilds the interference records that pointed at the split routes. Each run gathers
 * interference IDs from the selection or the interference panel and makes two passes over them.
 * The test pass divides and moves each route on pending entities only to measure the joints that
 * result, then cancels those changes. The real pass repeats the work with the measured joint
 * attributes and keeps it. For each interference the code picks a style (sideways, up or down),
 * builds an obstacle box, computes a move vector, splits the route before and after the obstacle,
 * and moves the section in between. The fields set in OnInitialize (target mode, panel mode, the
 * command's selection and the debug panel) steer every later event handler.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;

namespace ValleLia.Commands.Drawing
{
    public partial class InterferenceAvoiding : InterferenceCommand
    {
        /// <summary>パネルから回避を行う場合はTrueです。</summary>
        private bool isAvoidingByPanel;

        /// <summary>回避させるターゲットの考え方です。</summary>
        private InterferenceAvoiding.TargetMode targetMode;

        /// <summary>コマンドに渡された選択エンティティです。</summary>
        private SelectEntity cmdSelectEntity;

        /// <summary>デバッグ用のパネルです。</summary>
        private InterferenceAvoidingDebugPanel debugPanel;

        // コマンドの入力時に読み込まれます。必ず必要なメンバーです。

        /// <summary>
        /// 干渉の回避を行うための実装クラスのインスタンスを初期化します。
        /// </summary>
        public InterferenceAvoiding()
        { ; }

        /// <summary>コマンドの使用可否状態が、画面やパネルに送られる時に発生するイベントです。メニューやアイコンのイネーブル状態を設定します。</summary>
        /// <param name="cmd3">項目が属するグループへのパスです。</param>
        /// <param name="args">項目に指定された引数です。第2引数に回避方法を指定します。</param>
        /// <param name="selectEntity">選択されているエンティティです。</param>
        /// <param name="status">コマンド使用状態コンテナです。項目の使用可否などのプロパティを設定します。</param>
        public static void OnCommandStatus(string cmd3, string[] args, SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
        {
            // 既定では使用可能をTrueにします。返値のstatusに使用可否を設定してください
            status.Exists = true;

            // A non-empty cmd3 means the item is being queried through a group path. The item is
            // then enabled and every selection check below is skipped, so the later rules only
            // apply to the plain command item.
            if (string.IsNullOrEmpty(cmd3) == false) { status.Enabled = true; return; }

            // Without a second argument the mode stays Auto. With one, args[1] is converted by
            // StringConvert.ToEnum, and that mode is what each selected interference is tested
            // against in the loop.
            InterferenceAvoiding.TargetMode targetMode = TargetMode.Auto;
            if (args.Length >= 2) targetMode
                    = StringConvert.ToEnum<InterferenceAvoiding.TargetMode>(args[1]);

            // 選択に応じた制御
            if (selectEntity.Count == 0)
            {
                // With nothing selected the command stays enabled. OnInitialize then sets
                // ObjectStart to false, and the user picks interferences after the command has
                // started.
                status.Enabled = true;
                return;
            }

            // c1Count counts the avoidable interferences seen. Enabled starts false, so a
            // selection that holds no Interference entity at all leaves the item disabled even
            // though the loop runs.
            int c1Count = 0;
            status.Enabled = false;
            for (int i1 = 0; i1 < selectEntity.Count; i1++)
            {
                // Entries that are not Interference entities are skipped. They neither enable nor
                // disable the item and are not counted.
                Interference interference = selectEntity[i1].Entity as Interference;
                if (interference == null) continue;
                // One interference that cannot be avoided in the chosen mode disables the item for
                // the whole selection and stops the scan. Example: with two selected where the
                // first is avoidable and the second is not, the loop ends with Enabled false and
                // c1Count 1.
                if (InterferenceAvoiding.IsEnabledAvoidingInterference(interference, targetMode) == false)
                {
                    status.Enabled = false;
                    break;
                }
                status.Enabled = true;
                c1Count++;
            }

            // Without the debug flag only a single avoidable interference is allowed. Two or more
            // (c1Count >= 2) disable the item even when each one passed the check. With the flag
            // set, any number can stay enabled.
            if (Application.get_Debug("回避デバッグ") == false)
            {
                if (status.Enabled == true)
                {
                    if (c1Count >= 2) status.Enabled = false;
                }
            }
        }

        /// <summary>項目の挿入でコマンドが選択された時に発生するイベントです。コマンドの初期化処理を記述してください。</summary>
        /// <param name="cmd">項目で指定されたコマンドオプションです。</param>
        /// <param name="args">項目で指定された引数です。第2引数には、回避方法のフラグを代入してください。</param>
        /// <param name="selectEntity">選択されているエンティティです。</param>
        /// <returns>実行を続行する場合TRUE。中止する場合FALSE。既定の戻り値はTRUEです。</returns>
        /// <remarks>パネルを開く場合には、Me.AddPanelでパネルを追加してください。</remarks>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection passed in is kept for the whole life of the command. OnStartAvoiding
            // reads this same object, and OnEnter and OnBack clear and reassign it.
            this.cmdSelectEntity = selectEntity;

            // cmd[3] equal to "ByPanel" makes the command take interferences from the interference
            // panel's selection instead of cmdSelectEntity. A cmd array shorter than four entries
            // leaves panel mode off.
            if (cmd.Length >= 4)
            {
                if (cmd[3] == "ByPanel") this.isAvoidingByPanel = true;
            }

            // args[1] sets targetMode, which the side-choosing overload of AvoidingEntityCore
            // reads to decide which side of each interference to move. Without it the field keeps
            // its default, the first TargetMode member, Auto.
            if (args.Length >= 2)
            {
                this.targetMode = StringConvert.ToEnum<InterferenceAvoiding.TargetMode>(args[1]);
            }

            // ObjectStart records whether objects were selected before the command began. OnEnter
            // ends the command after one run only when it is true, and OnBack uses it to choose
            // between clearing the pick and ending.
            this.ObjectStart = this.cmdSelectEntity.Count >= 1;

            // Under the debug flag a panel is added. Its CheckedChanged event reruns
            // OnStartAvoiding, and its IsTestMode and IsSolidColor flags change how far Avoiding
            // and AvoidingEntityCore go.
            if (Application.get_Debug("回避デバッグ") == true)
            {
                this.debugPanel = new InterferenceAvoidingDebugPanel();
                this.AddPanel(this.debugPanel);

                this.debugPanel.CheckedChanged += new EventHandler(this.DebugPanel_CheckedChanged);
            }

            // GC.KeepAlive(this) keeps the command instance reachable up to this point of the
            // method. The same call closes most methods below and carries no logic of its own.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>コマンドが挿入された時に発生するイベントです。スクロールメニュー等ではEntryとOpenをオーバーライドしてください。</summary>
        public override void OnStart()
        {
            // In panel mode the avoid run happens at once. Without a debug panel the pending
            // updates are committed, the view is redrawn, lifting heights are recalculated and the
            // command is closed, so nothing waits for user input.
            if (this.isAvoidingByPanel == true)
            {
                this.OnStartAvoiding();

                if (this.debugPanel == null)
                {
                    this.FlushUpdateEntities();
                    this.Invalidate();
                    this.Calc_UpdateLiftingHeight();
                    this.CommandEnd(); // 途中でコマンドを終了させる
                }
            }
            else
            {
                // Outside panel mode no run starts here. The preselected interferences are set as
                // the current selection item instead.
                this.SelectItem = this.cmdSelectEntity;
            }
        }

        /// <summary>コマンドが直前のクエリやシェルの状態に戻ったときに発生するイベントです。</summary>
        public override void OnEnter()
        {
            // デバッグ中は干渉配管に戻さない
            if (this.debugPanel != null && this.ObjectStart == true)
            {
                // With the debug panel open and a preselection, an Enter that arrives while
                // SelectItem is still the command's own selection object only clears SelectItem
                // and returns. The avoided result therefore stays on screen and nothing is
                // committed yet.
                SelectEntity cmdSelectEntity = this.cmdSelectEntity;
                if (this.SelectItem == cmdSelectEntity)
                {
                    this.SelectItem = null;
                    return;
                }
            }

            // An empty selection means there is nothing to commit, so the command simply ends.
            if (this.cmdSelectEntity.Count == 0)
            {
                this.CommandEnd();
            }
            else
            {
                // Otherwise the updates left pending by the last Avoiding run are committed, the
                // view is redrawn and lifting heights are recalculated. Only after that is the
                // selection emptied, so the next pick starts from nothing.
                this.FlushUpdateEntities();
                this.Invalidate();
                this.Calc_UpdateLiftingHeight();

                this.cmdSelectEntity.Clear();

                // Only a command started with a preselection ends here. One started empty stays
                // open so the user can pick the next interference.
                if (this.ObjectStart == true) this.CommandEnd();

            }
        }

        /// <summary>右クリックで発生するイベントです。コマンド入力状態を一つ戻すときなどにオーバーライドしてください。</summary>
        public override void OnBack()
        {
            // When the command started without a preselection and the user has picked something,
            // right-click clears that pick and resets SelectItem to the emptied selection object
            // instead of ending. In every other state right-click ends the command.
            if (this.ObjectStart == false && this.cmdSelectEntity.Count != 0)
            {
                this.cmdSelectEntity.Clear();
                this.SelectItem = this.cmdSelectEntity;
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>右クリックメニューが表示される時に発生するイベントです。イネーブルやオプションを変更します。</summary>
        /// <param name="status">項目の状態です。イネーブルとチェックを設定します。</param>
        public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
        {
            // The right-click item is enabled unconditionally, so OnBack is reachable in every
            // state of the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>エンティティが選択される時に発生します。選択含むかを判定し、返値で指示してください。</summary>
        /// <param name="entity">基本コマンド状態で、画面から選択された既存のエンティティです。</param>
        /// <returns>選択する場合はTrue。既定の戻り値はTrueです。</returns>
        public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
        {
            // Only Interference entities, subclasses included because IsInstanceOfType is used,
            // can be picked while the command runs. Routes and obstacles cannot be picked
            // directly.
            bool result = typeof(Interference).IsInstanceOfType(entity);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>選択エンティティの変更時に発生します。</summary>
        public override void OnSelectChangedEntity()
        {
            // Each selection change starts a fresh run over the whole current selection. Avoiding
            // cancels pending updates before it does anything else, so a previous trial is not
            // carried into this one.
            this.OnStartAvoiding();
        }

        /// <summary>干渉マネージャのオプション設定時に発生します。</summary>
        public override void OnInterferenceSettingsChanged()
        {
            // A change in the interference manager options reruns the avoid. The ranges and
            // minimum lengths read from Application.InterferenceSettings are then applied again to
            // the same selection.
            this.OnStartAvoiding();
        }

        /// <summary>回避設定可能な干渉アイテムかを判定します。</summary>
        /// <param name="interferenceEntity">干渉アイテムです。</param>
        /// <param name="targetMode">回避方法です。</param>
        /// <returns>回避設定ができる場合はTrue。それ以外はFalse。</returns>
        public static bool IsEnabledAvoidingInterference(Interference interferenceEntity, InterferenceAvoiding.TargetMode targetMode)
        {
            // An interference whose targets do not resolve to entities is never avoidable.
            if (interferenceEntity.TargetEntity1 == null || interferenceEntity.TargetEntity2 == null) return false;
            // Both targets are classified by GetInterferenceTargetType. All checks below work on
            // these type values plus a few entity class tests, not on names.
            InterferenceCommand.InterferenceTargetEntityType targetType1 = InterferenceCommand.GetInterferenceTargetType(interferenceEntity.TargetEntity1);
            InterferenceCommand.InterferenceTargetEntityType targetType2 = InterferenceCommand.GetInterferenceTargetType(interferenceEntity.TargetEntity2);

            // A side passes only when its type is in the avoidable list and the entity is not
            // constrained, that is, not an arc beam, arc wall or vertical route. Example: a
            // straight beam against a horizontal pipe passes on both sides, while an arc wall
            // fails its side and rejects the interference.
            bool isAvoidingTarget1 = InterferenceAvoiding.IsAvoidingInterferenceTarget(targetType1);
            if (isAvoidingTarget1 == true)
            {
                isAvoidingTarget1 = !InterferenceAvoiding.IsEnabledAvoidingInterference_IsConstrainedEntity(interferenceEntity.TargetEntity1);
            }

            bool isAvoidingTarget2 = InterferenceAvoiding.IsAvoidingInterferenceTarget(targetType2);
            if (isAvoidingTarget2 == true)
            {
                isAvoidingTarget2 = !InterferenceAvoiding.IsEnabledAvoidingInterference_IsConstrainedEntity(interferenceEntity.TargetEntity2);
            }

            // Both sides must pass this check, whichever side is moved later.
            if (isAvoidingTarget1 == false || isAvoidingTarget2 == false) return false;

            // These flags tell whether each side is a route that can be moved, as
            // IsAvoidingInterferenceTargetRoute decides. The mode decides which of them must hold.
            bool isAvoidingTargetRoute1 = InterferenceAvoiding.IsAvoidingInterferenceTargetRoute(targetType1, interferenceEntity.TargetEntity1);
            bool isAvoidingRoute2 = InterferenceAvoiding.IsAvoidingInterferenceTargetRoute(targetType2, interferenceEntity.TargetEntity2);
            // Auto needs at least one movable route, and Target1 or Target2 needs the named side.
            // Any other mode value, such as None, matches no case, skips this test and goes on to
            // the wall check.
            switch (targetMode)
            {
                case TargetMode.Auto:
                    if (isAvoidingTargetRoute1 == false && isAvoidingRoute2 == false) return false;
                    break;
                case TargetMode.Target1:
                    if (isAvoidingTargetRoute1 == false) return false;
                    break;
                case TargetMode.Target2:
                    if (isAvoidingRoute2 == false) return false;
                    break;
            }

            // 回避対象が壁と垂直なルートである場合は回避しない
            if (typeof(AWall).IsInstanceOfType(interferenceEntity.TargetEntity1)
                    && typeof(FacilityEntity).IsInstanceOfType(interferenceEntity.TargetEntity2) == true)
            {
                // Only a wall paired with a FacilityEntity route is tested. The else branch
                // mirrors this one with the two targets swapped, so the order of target 1 and
                // target 2 does not matter.
                AWall aWallEntity1 = (AWall)interferenceEntity.TargetEntity1;
                FacilityEntity facilityEntity2 = (FacilityEntity)interferenceEntity.TargetEntity2;
                if (facilityEntity2.IsRoute() == true)
                {
                    Point vector1 = aWallEntity1.Vector;
                    // Point.IsVertical compares the route's vector with the wall's vector. A true
                    // result rejects the interference even though both sides passed the checks
                    // above.
                    if (Point.IsVertical(facilityEntity2.Vector, vector1) == true) return false;
                }
            }
            else if (typeof(AWall).IsInstanceOfType(interferenceEntity.TargetEntity2)
                    && typeof(FacilityEntity).IsInstanceOfType(interferenceEntity.TargetEntity1) == true)
            {
                AWall aWallEntity2 = (AWall)interferenceEntity.TargetEntity2;
                FacilityEntity facilityEntity1 = (FacilityEntity)interferenceEntity.TargetEntity1;
                if (facilityEntity1.IsRoute() == true)
                {
                    Point vector2 = aWallEntity2.Vector;
                    if (Point.IsVertical(facilityEntity1.Vector, vector2) == true) return false;
                }
            }

            // Reaching here means both sides are avoidable types, the mode's route requirement
            // holds and no wall-perpendicular case applied.
            return true;
        }

        /// <summary>回避設定可能な干渉アイテムかを判定します。</summary>
        /// <param name="interferenceEntity">干渉アイテムです。</param>
        /// <returns>回避設定ができる場合はTrue。それ以外はFalse。</returns>
        public static bool IsEnabledAvoidingInterference(Interference interferenceEntity)
        {
            // This overload fixes the mode to Auto. Avoiding uses it to filter IDs, so a command
            // set to Target1 or Target2 still lets through interferences where only the other side
            // can move. The mode is then enforced inside AvoidingEntityCore, which reports a
            // message.
            return IsEnabledAvoidingInterference(interferenceEntity, InterferenceAvoiding.TargetMode.Auto);
        }

        /// <summary>干渉対象と拘束し合っているかを判定します。</summary>
        /// <param name="entity">対象のエンティティです。</param>
        /// <returns>円弧状の梁や壁、垂直なルートの場合はTrue。それ以外はFalse。</returns>
        private static bool IsEnabledAvoidingInterference_IsConstrainedEntity(Entity entity)
        {
            // Arc-shaped beams, arc-shaped walls and vertical routes are reported as constrained.
            // IsEnabledAvoidingInterference treats such a side as not avoidable, so the whole
            // interference is rejected.
            ABeam aBeam = entity as ABeam;
            if (aBeam != null && aBeam.IsShapeArc() == true) return true;

            AWall aWall = entity as AWall;
            if (aWall != null && aWall.IsShapeArc() == true) return true;

            FacilityEntity facility = entity as FacilityEntity;
            if (facility != null && facility.IsVerticalRoute() == true) return true;

            // Any other entity is not constrained, including one that matches none of the three
            // casts.
            return false;
        }

        /// <summary>干渉回避ができる図形の種類かを判定します。</summary>
        /// <param name="targetEntityType">回避対象の図形の種類です。</param>
        /// <returns>回避ができる場合はTrue。それ以外はFalse。</returns>
        private static bool IsAvoidingInterferenceTarget(InterferenceCommand.InterferenceTargetEntityType targetEntityType)
        {
            // The list covers route, architectural and object types. Any type value not listed
            // here makes that side non-avoidable and so blocks the whole interference.
            switch (targetEntityType)
            {
                case InterferenceCommand.InterferenceTargetEntityType.ARoute:
                case InterferenceCommand.InterferenceTargetEntityType.Pipe:
                case InterferenceCommand.InterferenceTargetEntityType.PipeDuct:
                case InterferenceCommand.InterferenceTargetEntityType.DuctPipe:
                case InterferenceCommand.InterferenceTargetEntityType.Insulation3D:
                case InterferenceCommand.InterferenceTargetEntityType.Duct:
                case InterferenceCommand.InterferenceTargetEntityType.FlexDuct:
                case InterferenceCommand.InterferenceTargetEntityType.Duct3D:
                case InterferenceCommand.InterferenceTargetEntityType.Conduit:
                case InterferenceCommand.InterferenceTargetEntityType.ElCableRack:
                case InterferenceCommand.InterferenceTargetEntityType.ElArm:
                case InterferenceCommand.InterferenceTargetEntityType.ElRack:
                case InterferenceCommand.InterferenceTargetEntityType.FirePiping3D:
                case InterferenceCommand.InterferenceTargetEntityType.SprinklerArm:
                case InterferenceCommand.InterferenceTargetEntityType.AObject:
                case InterferenceCommand.InterferenceTargetEntityType.Beam:
                case InterferenceCommand.InterferenceTargetEntityType.Wall:
                case InterferenceCommand.InterferenceTargetEntityType.Pillar:
                case InterferenceCommand.InterferenceTargetEntityType.Ceiling:
                case InterferenceCommand.InterferenceTargetEntityType.Floor:
                case InterferenceCommand.InterferenceTargetEntityType.Footing:
                case InterferenceCommand.InterferenceTargetEntityType.Roof:
                case InterferenceCommand.InterferenceTargetEntityType.General3D:
                case InterferenceCommand.InterferenceTargetEntityType.UserPart:
                case InterferenceCommand.InterferenceTargetEntityType.ElBox:
                case InterferenceCommand.InterferenceTargetEntityType.ElEquip:
                case InterferenceCommand.InterferenceTargetEntityType.WaterTower:
                    return true;
            }
            return false;
        }

        /// <summary>ルートが対象の場合に、ルートの移動が回避可能か調べます。</summary>
        /// <param name="targetEntityType">回避対象の図形の種類です。</param>
        /// <param name="entity">回避対象の図形です。</param>
        /// <returns>回避ができる場合はTrue。それ以外はFalse。</returns>
        private static bool IsAvoidingInterferenceTargetRoute(InterferenceCommand.InterferenceTargetEntityType targetEntityType
                , Entity entity)
        {
            // The range test depends on the enum values. Any type below ARoute, or at or above
            // AObject, returns false here before the switch is reached.
            if (targetEntityType < InterferenceCommand.InterferenceTargetEntityType.ARoute
                    || targetEntityType >= InterferenceCommand.InterferenceTargetEntityType.AObject) return false;

            // Within that range these four types still cannot be moved as routes.
            switch (targetEntityType)
            {
                case InterferenceCommand.InterferenceTargetEntityType.PipeDuct:
                case InterferenceCommand.InterferenceTargetEntityType.DuctPipe:
                case InterferenceCommand.InterferenceTargetEntityType.Insulation3D:
                case InterferenceCommand.InterferenceTargetEntityType.ElArm:
                    return false;
            }

            // The type alone is not enough. The entity must also be a FacilityEntity that reports
            // IsRoute, so a facility item of a route type that is not itself a route returns
            // false.
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null) return false;
            return facilityEntity.IsRoute();
        }

        /// <summary>回避方法を変更できるオブジェクトかを判定します。</summary>
        /// <param name="targetEntityType">回避対象の図形の種類です。</param>
        /// <returns>回避ができる場合はTrue。それ以外はFalse。</returns>
        private static bool IsAvoidingInterferenceTargetObject(InterferenceCommand.InterferenceTargetEntityType targetEntityType)
        {
            // The test is bitwise. Any type value that shares a bit with AObject's value returns
            // true, not only AObject itself.
            if ((targetEntityType & InterferenceCommand.InterferenceTargetEntityType.AObject) == 0) return false;
            return true;
        }

        /// <summary>指定オブジェクトから回避による移動で現れる図形までの距離を取得します。</summary>
        /// <param name="targetEntityType">回避対象の図形の種類です。</param>
        /// <param name="avoidingStyle">回避スタイルです。</param>
        /// <returns>回避により考慮する距離です。</returns>
        private static double GetAvoidingRange(
                InterferenceCommand.InterferenceTargetEntityType targetEntityType
                , InterferenceAvoiding.AvoidingStyle avoidingStyle)
        {
            // The route types listed here share one Route range from
            // Application.InterferenceSettings. Each architectural type reads its own setting.
            switch (targetEntityType)
            {
                case InterferenceCommand.InterferenceTargetEntityType.ARoute:
                case InterferenceCommand.InterferenceTargetEntityType.Pipe:
                case InterferenceCommand.InterferenceTargetEntityType.PipeDuct:
                case InterferenceCommand.InterferenceTargetEntityType.DuctPipe:
                case InterferenceCommand.InterferenceTargetEntityType.Insulation3D:
                case InterferenceCommand.InterferenceTargetEntityType.Duct:
                case InterferenceCommand.InterferenceTargetEntityType.FlexDuct:
                case InterferenceCommand.InterferenceTargetEntityType.Duct3D:
                case InterferenceCommand.InterferenceTargetEntityType.Conduit:
                case InterferenceCommand.InterferenceTargetEntityType.ElCableRack:
                case InterferenceCommand.InterferenceTargetEntityType.ElArm:
                case InterferenceCommand.InterferenceTargetEntityType.ElRack:
                case InterferenceCommand.InterferenceTargetEntityType.FirePiping3D:
                case InterferenceCommand.InterferenceTargetEntityType.SprinklerArm:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Route);
                case InterferenceCommand.InterferenceTargetEntityType.Beam:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Beam);
                case InterferenceCommand.InterferenceTargetEntityType.Wall:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Wall);
                case InterferenceCommand.InterferenceTargetEntityType.Pillar:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Pillar);
                case InterferenceCommand.InterferenceTargetEntityType.Ceiling:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Ceiling);
                case InterferenceCommand.InterferenceTargetEntityType.Floor:
                    // Floors and footings have separate up and down ranges. Only VerticalUp reads
                    // the Up value, so VerticalDown and Horizon both read the Down value.
                    if (avoidingStyle == InterferenceAvoiding.AvoidingStyle.VerticalUp)
                        return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.FloorUp);
                    else
                        return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.FloorDown);
                case InterferenceCommand.InterferenceTargetEntityType.Footing:
                    if (avoidingStyle == InterferenceAvoiding.AvoidingStyle.VerticalUp)
                        return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.FootingUp);
                    else
                        return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.FootingDown);
                case InterferenceCommand.InterferenceTargetEntityType.Roof:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Roof);
                case InterferenceCommand.InterferenceTargetEntityType.ElEquip:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Equipment);
                // AObject, General3D, UserPart, ElBox and WaterTower share the Other range.
                case InterferenceCommand.InterferenceTargetEntityType.AObject:
                case InterferenceCommand.InterferenceTargetEntityType.General3D:
                case InterferenceCommand.InterferenceTargetEntityType.UserPart:
                case InterferenceCommand.InterferenceTargetEntityType.ElBox:
                case InterferenceCommand.InterferenceTargetEntityType.WaterTower:
                    return Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.Other);
            }
            // Unlisted types get range 0. CalcAvoidingVector then moves the route only as far as
            // the box edge plus the route's own half size with clearance.
            return 0;
        }

        /// <summary>指定ルートを回避させる場合の適切な最小寸法を取得します。</summary>
        /// <param name="targetRouteType">回避対象の図形の種類です。</param>
        /// <returns>回避により考慮する距離です。</returns>
        private static double GetAvoidingMinimumLength(
                InterferenceCommand.InterferenceTargetEntityType targetRouteType)
        {
            // The minimum length is looked up per route type. FlexDuct shares Duct, ElRack shares
            // CableRack, and SprinklerArm shares FirePiping.
            switch (targetRouteType)
            {
                case InterferenceCommand.InterferenceTargetEntityType.ARoute:
                    return Application.InterferenceSettings.get_AvoidingMinimumLength(ValleLia.Tools.InterferenceSettings.AvoidingMinimumLengthRouteType.Route);
                case InterferenceCommand.InterferenceTargetEntityType.Pipe:
                    return Application.InterferenceSettings.get_AvoidingMinimumLength(ValleLia.Tools.InterferenceSettings.AvoidingMinimumLengthRouteType.Pipe);
                case InterferenceCommand.InterferenceTargetEntityType.Duct:
                case InterferenceCommand.InterferenceTargetEntityType.FlexDuct:
                    return Application.InterferenceSettings.get_AvoidingMinimumLength(ValleLia.Tools.InterferenceSettings.AvoidingMinimumLengthRouteType.Duct);
                case InterferenceCommand.InterferenceTargetEntityType.Duct3D:
                    return Application.InterferenceSettings.get_AvoidingMinimumLength(ValleLia.Tools.InterferenceSettings.AvoidingMinimumLengthRouteType.Duct3D);
                case InterferenceCommand.InterferenceTargetEntityType.Conduit:
                    return Application.InterferenceSettings.get_AvoidingMinimumLength(ValleLia.Tools.InterferenceSettings.AvoidingMinimumLengthRouteType.Conduit);
                case InterferenceCommand.InterferenceTargetEntityType.ElCableRack:
                case InterferenceCommand.InterferenceTargetEntityType.ElRack:
                    return Application.InterferenceSettings.get_AvoidingMinimumLength(ValleLia.Tools.InterferenceSettings.AvoidingMinimumLengthRouteType.CableRack);
                case InterferenceCommand.InterferenceTargetEntityType.FirePiping3D:
                case InterferenceCommand.InterferenceTargetEntityType.SprinklerArm:
                    return Application.InterferenceSettings.get_AvoidingMinimumLength(ValleLia.Tools.InterferenceSettings.AvoidingMinimumLengthRouteType.FirePiping);
            }
            // Unlisted types such as PipeDuct or ElArm get 0. TryGetDividePoint then refuses a
            // divide only when the remaining length comes out below -0.001.
            return 0;
        }

        /// <summary>回避対象ルートの水平サイズの情報を取得します。</summary>
        /// <param name="interferenceEntity">対象とする干渉データです。</param>
        /// <param name="routeEntity">対象のルートです。</param>
        /// <param name="useClearance">TRUEの場合は基準面を表し、FALSEの場合は実寸法を表します。</param>
        /// <returns>ルートのサイズです。</returns>
        private static double GetRouteHalfSizeW(
                Interference interferenceEntity
                , FacilityEntity routeEntity
                , bool useClearance)
        {
            // The size is read from the route's first chained item. A route without one reports 0,
            // and later offsets then use no route size at all.
            ChainedItem point1 = routeEntity.get_ChainedItem(1);
            if (point1 == null) return 0;
            // Example: LROutsideSize 100, insulation on with thickness 20, and clearances 30 and
            // 50 give 50 + 20 + 50 = 120 with useClearance true, and 70 with it false.
            double halfSizeW = point1.LROutsideSize * 0.5;

            if (interferenceEntity.Insulation == true) halfSizeW = routeEntity.InsulationThickness + halfSizeW;
            // Only the larger of the two clearances is added, so the route keeps that distance
            // whichever side's clearance was larger.
            if (useClearance == true) halfSizeW = System.Math.Max(interferenceEntity.Clearance1, interferenceEntity.Clearance2) + halfSizeW;

            return halfSizeW;
        }

        /// <summary>回避対象ルートの垂直サイズの情報を取得します。</summary>
        /// <param name="interferenceEntity">対象とする干渉データです。</param>
        /// <param name="routeEntity">対象のルートです。</param>
        /// <param name="useClearance">TRUEの場合は基準面を表し、FALSEの場合は実寸法を表します。</param>
        /// <returns>ルートのサイズです。</returns>
        private static double GetRouteHalfSizeH(
                Interference interferenceEntity
                , FacilityEntity routeEntity
                , bool useClearance)
        {
            // Same as the width variant but built from LUOutsideSize. CalcAvoidingVector uses this
            // one for VerticalUp and VerticalDown and the width one for Horizon.
            ChainedItem point1 = routeEntity.get_ChainedItem(1);
            if (point1 == null) return 0;
            double halfSizeH = point1.LUOutsideSize * 0.5;

            if (interferenceEntity.Insulation == true) halfSizeH = routeEntity.InsulationThickness + halfSizeH;
            if (useClearance == true) halfSizeH = System.Math.Max(interferenceEntity.Clearance1, interferenceEntity.Clearance2) + halfSizeH;

            return halfSizeH;
        }

        /// <summary>図形の属性から梁として回避を行うことが可能か判定します。</summary>
        /// <param name="entity">干渉の対象の図形です。</param>
        /// <returns>梁の場合はTrue。それ以外はFalse。</returns>
        private static bool IsAvoidingGeneralBeamType(Entity entity)
        {
            // An object counts as a general beam only when it is a civil structural entity or a
            // UserPart and its IFC information says beam. GetBoundingBox then treats it like an
            // ABeam but uses its bounding box axes.
            if (entity.EntityCategoryType == ValleLia.Tools.EntityInfo.CategoryTypes.CivilStructuralSystem
                    || typeof(UserPart).IsInstanceOfType(entity)) {
                IfcInformation ifcInformation = entity.GetIfcInformation();
                if (ifcInformation != null && ifcInformation.IsIfcBeam()) return true;
            }
            return false;
        }

        /// <summary>回避対象の図形がルートであるかを判定します。</summary>
        /// <param name="entity">判定対象のルートです。</param>
        /// <param name="errorMessage">エラーメッセージが返されます。</param>
        /// <returns>回避の対象である場合はTrue。それ以外はFalse。</returns>
        private bool IsEnabledAvoidingRoute(Entity entity, ref string errorMessage)
        {
            // The entity must first pass the same route test that IsEnabledAvoidingInterference
            // uses. It must then have a Purpose entity whose type the interference settings allow
            // to move.
            InterferenceCommand.InterferenceTargetEntityType targetEntityType1 = InterferenceCommand.GetInterferenceTargetType(entity);
            bool isRoute1 = InterferenceAvoiding.IsAvoidingInterferenceTargetRoute(targetEntityType1, entity);
            if (isRoute1 == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Every return path leaves errorMessage untouched except the purpose rejection. A
            // non-route or purposeless side therefore hands the caller a null message, and
            // Avoiding reports that as an unknown error.
            FacilityEntity facilityEntity1 = entity as FacilityEntity;
            if (facilityEntity1 == null) return false;
            Purpose purpose1 = base.FindEntity(facilityEntity1.PurposeID) as Purpose;
            if (purpose1 == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The purpose type, not the route type, is what the interference settings allow or
            // refuse here.
            if (Application.InterferenceSettings.IsEnabledAvoidingRoute(purpose1.PurposeType) == false)
            {
                // The message names the purpose so the user can see which use blocked the move.
                string format = "[{0}]は、移動可能な用途ではありません。";
                errorMessage = string.Format(format, purpose1.Name);
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>回避対象の図形の属性から材質名を取得します。</summary>
        /// <param name="entity">ルートです。</param>
        /// <returns>材質名です。</returns>
        private static string GetRouteMaterialName(Entity entity)
        {
            // The material name is a segment of the parts-tree path of the route's parts folder.
            // Every failure returns the literal "Unknown", which is then passed to
            // IsAvoidingTargetRoute1 like any other name.
            string unknownMaterialName = "Unknown";

            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null) return unknownMaterialName;

            PartsID linkPartsID = facilityEntity.PartsID;
            // The sheet ID is mapped to the default parts-tree language before the lookup, and the
            // found item's Parent supplies the path.
            PartsID getPartsID = new PartsID(PartsID.GetSheetIDByLanguage(linkPartsID.SheetID, Application.SpotPartsTreeDefaultLanguage), linkPartsID.FolderID);
            SpotPartsTree spotPartsTree = Application.SpotPartsTreeSystem.FindTreeItemAll(getPartsID).Parent;
            if (spotPartsTree == null || string.IsNullOrEmpty(spotPartsTree.FullPath))
            {
                return unknownMaterialName;
            }
            // Example: a path "a\配管材料\b\c" splits into four parts, array[1] matches the first
            // branch and "b" is returned. A path with only two parts returns "Unknown".
            string[] array = spotPartsTree.FullPath.Split(new char[]
            {
                '\\'
            });
            if (array.Length <= 2)
            {
                return unknownMaterialName;
            }

            if (array[1] == "配管材料")
            {
                unknownMaterialName = array[2];
            }
            else if (array[1] == "ダクト材料")
            {
                unknownMaterialName = array[2];

            }
            else if (array[1] == "電気材料")
            {
                // In the third branch the "電気(3D)" sub-level adds one more level, so the name is
                // taken from array[3]. A path that ends at that level returns "Unknown".
                if (array[2] == "電気(3D)")
                {
                    if (array.Length <= 3)
                    {
                        return unknownMaterialName;
                    }
                    unknownMaterialName = array[3];
                }
                else
                {
                    unknownMaterialName = array[2];
                }
            }
            // A second segment that matches none of the three branches also leaves "Unknown".
            return unknownMaterialName;
        }

        /// <summary>図形から回避対象のルートとオブジェクトを求めます。</summary>
        /// <param name="interferenceEntity">選択された干渉図形です。</param>
        /// <param name="isAvoidingTarget1">ルートがターゲット１の場合はTrue。ターゲット２の場合はFalse。</param>
        /// <param name="routeEntity">回避対象のルートです。</param>
        /// <param name="objectEntity">回避対象のオブジェクトです。</param>
        /// <returns>ファンクションが成功したらTrue。それ以外はFalse。</returns>
        private bool GetRouteAndObjectEntity(Interference interferenceEntity, bool isAvoidingTarget1
                , ref FacilityEntity routeEntity, ref Entity objectEntity)
        {
            // The moved route is looked up by entity ID alone, while the other side is looked up
            // with its external ID too. The obstacle may sit in an external reference, but the
            // route must be local, and the side-choosing overload refuses external routes before
            // this point.
            if (isAvoidingTarget1 == true)
            {
                routeEntity = base.FindEntity(interferenceEntity.Target1EntityID) as FacilityEntity;
                objectEntity = base.FindEntity(interferenceEntity.Target2ExternalID, interferenceEntity.Target2EntityID) as Entity;
            }
            else
            {
                routeEntity = base.FindEntity(interferenceEntity.Target2EntityID) as FacilityEntity;
                objectEntity = base.FindEntity(interferenceEntity.Target1ExternalID, interferenceEntity.Target1EntityID) as Entity;
            }
            GC.KeepAlive(this);
            // Both lookups must resolve. A route side that is not a FacilityEntity also fails
            // here.
            return (routeEntity != null && objectEntity != null);
        }

        /// <summary>回避対象となる図形情報から回避方法を取得します。</summary>
        /// <param name="routeEntity">回避対象のルートです。</param>
        /// <param name="objectEntity">回避対象のオブジェクトです。</param>
        /// <param name="avoidingStyle">回避方法です。上下左右のいずれかになります。(返値)</param>
        /// <param name="checkDown">上への回避が確定していても下も確認する場合はTrueが代入されます。(返値)</param>
        private void GetAvoidingStyle(FacilityEntity routeEntity, Entity objectEntity
                , ref InterferenceAvoiding.AvoidingStyle avoidingStyle, ref bool checkDown)
        {
            // avoidingStyle is only overwritten, never reset here. An object that matches none of
            // the cases, such as a horizontal route parallel in XY to the moved one, keeps the
            // caller's value, which is Horizon in AvoidingEntityCore.
            checkDown = false;
            if (typeof(FacilityEntity).IsInstanceOfType(objectEntity) == true)
            {
                FacilityEntity facilityEntity = (FacilityEntity)objectEntity;
                // A crossing horizontal route sets VerticalDown. A vertical route, or one parallel
                // in XY, leaves the style unchanged.
                if (facilityEntity.IsRoute() == true && facilityEntity.IsVerticalRoute() == false)
                {
                    Point objectRouteVector = facilityEntity.Vector;
                    if (Point.IsParallelXY(routeEntity.Vector, objectRouteVector) == false)
                    {
                        avoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalDown;
                    }
                }
            }
            else if (typeof(ABeam).IsInstanceOfType(objectEntity) == true)
            {
                // Beams give VerticalDown and ceilings give VerticalUp, without any downward
                // re-check.
                avoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalDown;
            }
            else if (typeof(ACeiling).IsInstanceOfType(objectEntity) == true)
            {
                avoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalUp;
            }
            else if (typeof(AFloor).IsInstanceOfType(objectEntity) == true
                    || typeof(ARoof).IsInstanceOfType(objectEntity) == true)
            {
                // Floors and roofs start as VerticalUp with checkDown set, so AvoidingEntityCore
                // also measures a downward move and keeps the shorter of the two.
                avoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalUp;
                checkDown = true;
            }

            // IFC information can override the class-based result. An IFC beam, ceiling covering,
            // slab or roof sets the same style as ABeam, ACeiling and AFloor or ARoof, even after
            // an earlier branch set a different one.
            if (objectEntity.EntityCategoryType == ValleLia.Tools.EntityInfo.CategoryTypes.CivilStructuralSystem
                    || typeof(UserPart).IsInstanceOfType(objectEntity)) {
                IfcInformation ifcInformation = objectEntity.GetIfcInformation();
                if (ifcInformation != null) {
                    if (ifcInformation.IsIfcBeam())
                    {
                        avoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalDown;
                    }
                    else if (ifcInformation.IsIfcCoveringCeiling())
                    {
                        avoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalUp;
                    }
                    // スラブ、屋根
                    else if (ifcInformation.IsIfcSlab() || ifcInformation.IsIfcRoof())
                    {
                        avoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalUp;
                        checkDown = true;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>回避の実装を開始します。</summary>
        private void OnStartAvoiding()
        {
            // IDs are gathered into a collection without duplicates, so an interference selected
            // twice or listed twice on the panel is avoided once.
            UInt32Collection interferenceEntityIDs = new UInt32Collection();
            if (this.isAvoidingByPanel == true)
            {
                // Panel mode reads the panel's selected IDs and resolves each through FindEntity.
                // IDs that are not Interference entities are dropped.
                uint[] interferenceEntityIDArray = base.InterferencePanel.GetSelectIDInterference();
                for (int i1 = 0; i1 < interferenceEntityIDArray.Length; i1++)
                {
                    Interference interference = base.FindEntity(interferenceEntityIDArray[i1]) as Interference;
                    if (interference == null) continue;
                    if (interferenceEntityIDs.Contains(interference.ID) == true) continue;
                    interferenceEntityIDs.Add(interference.ID);
                }
            }
            else
            {
                for (int i1 = 0; i1 < this.cmdSelectEntity.Count; i1++)
                {
                    // Outside panel mode the command's own selection is read the same way,
                    // skipping non-interference entries.
                    Interference interference = this.cmdSelectEntity[i1].Entity as Interference;
                    if (interference == null) continue;
                    if (interferenceEntityIDs.Contains(interference.ID) == true) continue;
                    interferenceEntityIDs.Add(interference.ID);
                }
            }

            // Every trigger (start, selection change, settings change and debug toggle) ends in
            // this one call with the full list, so each run starts again from the current
            // selection.
            this.Avoiding(interferenceEntityIDs);
        }

        /// <summary>回避処理を行います。</summary>
        /// <param name="interferenceEntityIDs">干渉情報の図形のIDの一覧です。</param>
        private void Avoiding(UInt32Collection interferenceEntityIDs)
        {
            // Pending updates are cancelled before any work, so a previous run's changes are not
            // carried into this one.
            this.CancelUpdateEntities();
            Interference interferenceEntity;

            InterferenceAvoiding.JointAttribute resultJointAttributeParent = null;
            InterferenceAvoiding.JointAttribute resultJointAttributeBranch = null;
            string errorMessage = null;
            // tmpList keeps, per interference ID, the parent and branch joint attributes measured
            // by the test pass. The real pass below feeds them back into AvoidingEntity.
            Dictionary<uint, Tuple<InterferenceAvoiding.JointAttribute, InterferenceAvoiding.JointAttribute>> tmpList
                    = new Dictionary<uint, Tuple<InterferenceAvoiding.JointAttribute, InterferenceAvoiding.JointAttribute>>();

            // deleteList collects interferences that IsKeepInterferenceItem rejects. They are
            // removed from the panel at once but deleted only in the second loop.
            UInt32Collection deleteList = new UInt32Collection();
            foreach (uint id in interferenceEntityIDs)
            {
                interferenceEntity = base.FindEntity(id) as Interference;
                if (interferenceEntity == null) continue;
                // The one-argument check uses Auto, so any mode-specific rejection happens later
                // inside AvoidingEntityCore, where a message can be reported.
                if (InterferenceAvoiding.IsEnabledAvoidingInterference(interferenceEntity) == false) continue;

                if (IsKeepInterferenceItem(interferenceEntity.TargetEntity1
                        , interferenceEntity.TargetEntity2) == false)
                {
                    base.InterferencePanel.RemoveInterference(interferenceEntity.Target1ExternalID
                            , interferenceEntity.Target1EntityID
                            , interferenceEntity.Target2ExternalID
                            , interferenceEntity.Target2EntityID);
                    // The ID is recorded and the test is skipped. The entity itself is deleted in
                    // the real pass.
                    deleteList.Add(interferenceEntity.ID);
                    continue;
                }

                // Each test starts from null attributes and an empty message. TestAvoidingEntity
                // replaces both attributes with new objects before measuring.
                resultJointAttributeParent = null;
                resultJointAttributeBranch = null;
                errorMessage = "";
                // The test pass performs the full divide and move on pending entities to read the
                // resulting joint types and sizes. Only a successful test records an entry, so a
                // failed one is reported here and skipped in the real pass.
                if (this.TestAvoidingEntity(id
                        , ref resultJointAttributeParent, ref resultJointAttributeBranch
                        , ref errorMessage) == true)
                {
                    tmpList[id] = new Tuple<JointAttribute, JointAttribute>(resultJointAttributeParent, resultJointAttributeBranch);
                }
                else
                {
                    if (string.IsNullOrEmpty(errorMessage) == false)
                    {
                        Application.Message.Error(errorMessage);
                    }
                    else
                    {
                        Application.Message.Error("不明なエラーが発生しました。");
                    }
                }
                // After every test the pending changes are cancelled, so each interference is
                // measured against the model without the other tests' moves. The debug panel's
                // test mode skips this to leave the test geometry visible.
                if (this.debugPanel == null || this.debugPanel.IsTestMode == false) this.CancelUpdateEntities();
            }

            // In debug test mode the run stops after the test pass, so the real pass never runs.
            if (this.debugPanel != null && this.debugPanel.IsTestMode == true)
            {
                GC.KeepAlive(this);
                return;
            }

            bool isAvoidingTarget1;
            JointAttribute attributeParent;
            JointAttribute attributeBranch;
            InterferenceAvoiding.DivideNewEntityIDsInfo divideNewEntityIDsInfo = null;
            // Sleeves in the current viewport are collected once, before any real move, into two
            // lists: all sleeves, and those of beam-penetration mapping only. Each rebuilt
            // interference takes one list by its BeamPenetrationArea flag.
            List<ISleeve> sleevesOnViewAll = GetSleevesOnView(base.CurrentViewport, false);
            List<ISleeve> sleevesOnViewBeamPenetrationAreaOnly = GetSleevesOnView(base.CurrentViewport, true);
            foreach (uint id in interferenceEntityIDs)
            {
                interferenceEntity = base.FindEntity(id) as Interference;
                if (interferenceEntity == null) continue;

                // An interference already marked deleted is skipped.
                if (interferenceEntity.IsStatusDelete == true) continue;
                // Interferences marked in the test loop are deleted here, after every test has
                // run.
                if (deleteList.Contains(id) == true)
                {
                    interferenceEntity.Delete();
                    continue;
                }
                // Interferences whose test failed have no entry and are not moved.
                if (tmpList.ContainsKey(id) == false) continue;
                Tuple<JointAttribute, JointAttribute> attribute = tmpList[id];
                attributeParent = attribute.Item1;
                attributeBranch = attribute.Item2;

                // The value passed in is overwritten by AvoidingEntity with the side it chose.
                isAvoidingTarget1 = true;

                // A fresh DivideNewEntityIDsInfo receives the route IDs split while avoiding this
                // interference.
                divideNewEntityIDsInfo = new InterferenceAvoiding.DivideNewEntityIDsInfo();
                errorMessage = "";
                // Unlike in the test pass, changes here are not cancelled, so later interferences
                // in the list are avoided against the already moved model.
                if (this.AvoidingEntity(id
                        , attributeParent, attributeBranch
                        , ref isAvoidingTarget1
                        , ref divideNewEntityIDsInfo
                        , ref errorMessage) == true)
                {
                    // After a successful move, the other interferences that referenced the split
                    // routes are rebuilt so they refer to the new pieces.
                    this.Avoiding_ReCreateConcernedInterferences(interferenceEntity, isAvoidingTarget1
                            , divideNewEntityIDsInfo
                            , sleevesOnViewAll, sleevesOnViewBeamPenetrationAreaOnly);
                }
                else
                {
                    if (string.IsNullOrEmpty(errorMessage) == false)
                    {
                        Application.Message.Error(errorMessage);
                    }
                    else
                    {
                        Application.Message.Error("不明なエラーが発生しました。");
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>再検索対象の干渉を再検索します。</summary>
        /// <param name="interferenceEntity">対象となる干渉データです。</param>
        /// <param name="isAvoidingTarget1">T1とT2のどちらを回避させたかの情報です。</param>
        /// <param name="divideNewEntityIDsInfo">分断で発生したルートIDの情報です。</param>
        /// <param name="sleevesOnViewAll">ビュー上の貫通図形の情報です。</param>
        /// <param name="sleevesOnViewBeamPenetrationAreaOnly">ビュー上の梁貫通マッピングの貫通図形の情報です。</param>
        private void Avoiding_ReCreateConcernedInterferences(
                Interference interferenceEntity
                , bool isAvoidingTarget1
                , InterferenceAvoiding.DivideNewEntityIDsInfo divideNewEntityIDsInfo
                , List<ISleeve> sleevesOnViewAll
                , List<ISleeve> sleevesOnViewBeamPenetrationAreaOnly)
        {
            // All interferences are copied into a list first, because new Interference entities
            // are created inside the loop below.
            List<Interference> interferenceEntityList = new List<Interference>();
            foreach (Interference interference in base.get_Entities(typeof(Interference)))
            {
                interferenceEntityList.Add(interference);
            }

            // Only routes that were actually divided are examined. An avoid that needed no
            // division leaves this list empty, and nothing is rebuilt.
            uint[] oldRouteIDArray = divideNewEntityIDsInfo.GetOriginalRouteIDs();
            for (int i1 = 0; i1 < oldRouteIDArray.Length; i1++)
            {

                uint oldRouteID = oldRouteIDArray[i1];
                foreach (Interference interference in interferenceEntityList)
                {
                    // The interference that was just avoided is skipped. Only the others touching
                    // a split route are rebuilt.
                    if (interference.ID == interferenceEntity.ID) continue;

                    // 分割されたルートの干渉が再検索対象に含まれているか。
                    bool contains1;
                    // A side matches only when it is local (external ID 0) and its entity ID is
                    // the old route's ID, so references to external entities are never redirected.
                    if (interference.Target1ExternalID == 0 && interference.Target1EntityID == oldRouteID)
                    {
                        contains1 = true;
                    }
                    else
                    {
                        contains1 = false;
                    }

                    bool contains2;
                    if (interference.Target2ExternalID == 0 && interference.Target2EntityID == oldRouteID)
                    {
                        contains2 = true;
                    }
                    else
                    {
                        contains2 = false;
                    }
                    // An interference that touches the old route on neither side is left alone.
                    if (contains1 == false && contains2 == false) continue;

                    // 干渉のオプションをコピーして、再作成します。
                    uint layerID = interference.LayerID;
                    // The layer, number, targets, clearances and flags are read before ReCreate is
                    // tried. If ReCreate fails, they are used for the replacements.
                    int interferenceNo = interference.InterferenceNo;

                    uint target1ExternalID = interference.Target1ExternalID
                            , target1EntityID = interference.Target1EntityID
                            , target2ExternalID = interference.Target2ExternalID
                            , target2EntityID = interference.Target2EntityID;

                    bool isLackOfSeparation = interference.IsLackOfSeparation;
                    double clearance1 = interference.Clearance1;
                    double clearance2 = interference.Clearance2;
                    bool insulation = interference.Insulation;
                    bool resistCover = interference.ResistCover;
                    bool beamPenetrationArea = interference.BeamPenetrationArea;

                    List<int> removeViewportBarIndexes = new List<int>();
                    // Viewport bar indexes 0 to 9 that do not contain the old interference are
                    // recorded, so a replacement can be removed from those same bars and stays
                    // only where the old one was shown.
                    for (int i2 = 0; i2 < 10; i2++)
                    {
                        EntityKey entityKey = new EntityKey(interference.ID);
                        if (base.ContainsEntityInViewportBar(i2, entityKey) == true) continue;
                        removeViewportBarIndexes.Add(i2);
                    }

                    List<ISleeve> sleeves;
                    // Interferences flagged for beam-penetration areas are rebuilt against the
                    // mapping-only sleeves; the others are rebuilt against all sleeves in view.
                    if (interference.BeamPenetrationArea == true)
                    {
                        sleeves = sleevesOnViewBeamPenetrationAreaOnly;
                    }
                    else
                    {
                        sleeves = sleevesOnViewAll;
                    }

                    // ReCreate(true, sleeves) is tried on the existing interference first. Only
                    // when it returns false is a replacement built from each divided piece.
                    if (interference.ReCreate(true, sleeves) == false)
                    {

                        // Example: route 10 was split into pieces 21 and 22, and an interference
                        // had Target2 = 10. A new interference with Target2 = 21 is tried first,
                        // and if its ReCreate fails, a second one with Target2 = 22 is tried.
                        UInt32Collection divideRouteIDs = divideNewEntityIDsInfo.GetDivideNewEntityIDs(oldRouteID);
                        foreach (uint divideRouteID in divideRouteIDs)
                        {
                            Interference newInterferenceEntity = (Interference)base.CreateEntity(typeof(Interference));
                            newInterferenceEntity.LayerID = layerID;
                            newInterferenceEntity.InterferenceNo = interferenceNo;

                            newInterferenceEntity.Target1ExternalID = target1ExternalID;
                            // Only the side that matched is redirected to the piece. The other
                            // side keeps its original IDs, and when both sides matched, both point
                            // to the same piece.
                            uint newTarget1EntityID = contains1 == true ? divideRouteID : target1EntityID;
                            newInterferenceEntity.Target1EntityID = newTarget1EntityID;

                            newInterferenceEntity.Target2ExternalID = target2ExternalID;
                            uint newTarget2EntityID = contains2 == true ? divideRouteID : target2EntityID;
                            newInterferenceEntity.Target2EntityID = newTarget2EntityID;

                            newInterferenceEntity.IsLackOfSeparation = isLackOfSeparation;
                            newInterferenceEntity.Clearance1 = clearance1;
                            newInterferenceEntity.Clearance2 = clearance2;

                            newInterferenceEntity.Insulation = insulation;
                            newInterferenceEntity.ResistCover = resistCover;
                            newInterferenceEntity.BeamPenetrationArea = beamPenetrationArea;

                            // Linkage items are added only for local targets, under a parameter
                            // name built from the target's entity ID.
                            if (newInterferenceEntity.Target1ExternalID == 0)
                            {
                                newInterferenceEntity.AddLinkageItem
                                    (PrmName.get_InterferenceTagets((int)newInterferenceEntity.Target1EntityID)
                                    , newInterferenceEntity.TargetEntity1, null, null);
                            }

                            if (newInterferenceEntity.Target2ExternalID == 0)
                            {
                                newInterferenceEntity.AddLinkageItem
                                        (PrmName.get_InterferenceTagets((int)newInterferenceEntity.Target2EntityID)
                                        , newInterferenceEntity.TargetEntity2, null, null);
                            }

                            //  再作成
                            if (newInterferenceEntity.ReCreate(false, sleeves) == true)
                            {
                                // The first piece that gives a valid interference wins. The new
                                // interference is removed from the bars the old one was absent
                                // from, and the loop stops so no second copy is kept.
                                foreach (int index in removeViewportBarIndexes)
                                {
                                    UInt32Collection entityIDs = new UInt32Collection();
                                    entityIDs.Add(newInterferenceEntity.ID);
                                    base.RemoveEntitiesToViewportBar(index, entityIDs, null);
                                }
                                break;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>干渉回避ができるかのテストを行います。</summary>
        /// <param name="interferenceEntityID">情報を取得する干渉データのIDです。</param>
        /// <param name="resultJointAttributeParent">主管側のジョイントの情報です。</param>
        /// <param name="resultJointAttributeBranch">分岐側のジョイントの情報です。</param>
        /// <param name="errorMessage">エラーの場合のエラーのメッセージです。</param>
        /// <returns>回避ができる場合はTrue。それ以外はFalse。</returns>
        private bool TestAvoidingEntity(uint interferenceEntityID
                , ref InterferenceAvoiding.JointAttribute resultJointAttributeParent, ref InterferenceAvoiding.JointAttribute resultJointAttributeBranch
                , ref string errorMessage)
        {
            // The test pass receives throwaway divide info and new JointAttribute objects.
            // AvoidingEntityCore fills the attributes from the geometry it builds, and the caller
            // later hands them to the real run.
            InterferenceAvoiding.DivideNewEntityIDsInfo resultDivideNewEntityIDsInfo = null;
            resultDivideNewEntityIDsInfo = new InterferenceAvoiding.DivideNewEntityIDsInfo();

            resultJointAttributeParent = new JointAttribute();
            resultJointAttributeBranch = new JointAttribute();

            // The call resolves to the overload that takes the side by ref. That overload chooses
            // the side from targetMode itself, so this initial value is only a placeholder that
            // gets overwritten.
            bool isAvoidingTarget1 = true;
            return this.AvoidingEntityCore(true, interferenceEntityID
                    , ref resultJointAttributeParent, ref resultJointAttributeBranch
                    , ref isAvoidingTarget1
                    , ref resultDivideNewEntityIDsInfo
                    , ref errorMessage);
        }

        /// <summary>図形の回避による図形移動を行います。</summary>
        /// <param name="interferenceEntityID">対象となる干渉データのIDです。</param>
        /// <param name="jointAttributeParent">主管側のジョイントの情報です。</param>
        /// <param name="jointAttributeBranch">分岐側のジョイントの情報です。</param>
        /// <param name="resultIsAvoidingTarget1">Target1を回避させた場合はTrue。Target2の場合はFalse。</param>
        /// <param name="resultDivideNewEntityIDsInfo">分割されたルートIDの情報です。</param>
        /// <param name="errorMessage">エラーの場合のエラーのメッセージです。</param>
        /// <returns>回避ができる場合はTrue。それ以外はFalse。</returns>
        private bool AvoidingEntity(uint interferenceEntityID
                , InterferenceAvoiding.JointAttribute jointAttributeParent, InterferenceAvoiding.JointAttribute jointAttributeBranch
                , ref bool resultIsAvoidingTarget1
                , ref InterferenceAvoiding.DivideNewEntityIDsInfo resultDivideNewEntityIDsInfo
                , ref string errorMessage)
        {
            // Same call as in the test, but with test mode off and fed with the attributes the
            // test measured.
            return this.AvoidingEntityCore(false, interferenceEntityID
                    , ref jointAttributeParent, ref jointAttributeBranch
                    , ref resultIsAvoidingTarget1
                    , ref resultDivideNewEntityIDsInfo
                    , ref errorMessage);
        }

        /// <summary>交差回避の実行をする処理です。</summary>
        /// <param name="isTestAvoidingMode">テストモードの場合はTRUE。</param>
        /// <param name="interferenceEntityID">対象となる干渉データのIDです。</param>
        /// <param name="isAvoidingTarget1">Target1を回避させる場合はTrue。Target2の場合はFalse。</param>
        /// <param name="resultJointAttributeParent">主管側のジョイントの情報です。</param>
        /// <param name="resultJointAttributeBranch">分岐側のジョイントの情報です。</param>
        /// <param name="resultDivideNewEntityIDs">分割されたルートのIDの情報です。</param>
        /// <param name="errorMessage">エラーの場合のエラーのメッセージです。</param>
        /// <returns>回避ができる場合はTrue。それ以外はFalse。</returns>
        private bool AvoidingEntityCore(
                bool isTestAvoidingMode
                , uint interferenceEntityID
                , bool isAvoidingTarget1
                , ref InterferenceAvoiding.JointAttribute resultJointAttributeParent, ref InterferenceAvoiding.JointAttribute resultJointAttributeBranch
                , ref InterferenceAvoiding.DivideNewEntityIDsInfo resultDivideNewEntityIDs
                , ref string errorMessage)
        {
            // This overload does the geometric work once the side is known. In test mode it also
            // records joint attributes; otherwise its moves are left pending for Avoiding to keep.
            Interference interferenceEntity = base.FindEntity(interferenceEntityID) as Interference;
            if (interferenceEntity == null) return false;

            FacilityEntity routeEntity = null;

            InterferenceCommand.InterferenceTargetEntityType objectEntityType;
            IfcInformation objectIfcInformation;

            Entity objectEntity = null;
            // The method fails without a message when either side cannot be resolved.
            if (GetRouteAndObjectEntity(interferenceEntity, isAvoidingTarget1
                    , ref routeEntity, ref objectEntity) == false) return false;

            // -----------------
            // 回避条件の確認
            InterferenceAvoiding.AvoidingStyle avoidingStyle = InterferenceAvoiding.AvoidingStyle.Horizon;
            // The style starts as Horizon and checkDown as false. GetAvoidingStyle changes them
            // only for crossing routes, beams, ceilings, floors, roofs and their IFC equivalents.
            bool checkDown = false;
            this.GetAvoidingStyle(routeEntity, objectEntity, ref avoidingStyle, ref checkDown);

            // -----------------
            // 回避対象の干渉図形の種類を割り出し
            // IFCの場合はタイプで判定
            objectEntityType = InterferenceCommand.GetInterferenceTargetType(objectEntity);
            // A General3D or UserPart object is reclassified by its IFC type so the range lookup
            // uses the matching architectural setting. For example, a UserPart with IFC column
            // information is ranged as Pillar. The first IFC test that matches wins.
            if (objectEntityType == InterferenceCommand.InterferenceTargetEntityType.General3D
                    || objectEntityType == InterferenceCommand.InterferenceTargetEntityType.UserPart)
            {
                objectIfcInformation = objectEntity.GetIfcInformation();
                if (objectIfcInformation != null)
                {
                    if (objectIfcInformation.IsIfcColumn())
                    {
                        objectEntityType = InterferenceCommand.InterferenceTargetEntityType.Pillar;
                    }
                    else if (objectIfcInformation.IsIfcBeam())
                    {
                        objectEntityType = InterferenceCommand.InterferenceTargetEntityType.Beam;
                    }
                    else if (objectIfcInformation.IsIfcCoveringCeiling())
                    {
                        objectEntityType = InterferenceCommand.InterferenceTargetEntityType.Ceiling;
                    }
                    else if (objectIfcInformation.IsIfcSlab())
                    {
                        objectEntityType = InterferenceCommand.InterferenceTargetEntityType.Floor;
                    }
                    else if (objectIfcInformation.IsIfcWall())
                    {
                        objectEntityType = InterferenceCommand.InterferenceTargetEntityType.Wall;
                    }
                    else if (objectIfcInformation.IsIfcRoof())
                    {
                        objectEntityType = InterferenceCommand.InterferenceTargetEntityType.Roof;
                    }
                    else if (objectIfcInformation.IsIfcFooting())
                    {
                        objectEntityType = InterferenceCommand.InterferenceTargetEntityType.Footing;
                    }
                }
            }

            // -----------------
            // 回避値を取得
            double avoidingRange = InterferenceAvoiding.GetAvoidingRange(
                    objectEntityType
                    , avoidingStyle);

            // -----------------
            // 干渉範囲を求める
            Point avoidingVector = new Point();
            // The first box and vector are built with the beam-penetration-area range, so a
            // shorter move into a penetration area can replace the plain vector.
            Box boundingBoxForAvoiding = new Box();
            if (GetBoundingBoxAndAvoidingVector(interferenceEntity, isAvoidingTarget1
                    , avoidingStyle, avoidingRange
                    , Application.InterferenceSettings.get_AvoidingRange(ValleLia.Tools.InterferenceSettings.AvoidingRangeObjectType.BeamPenetrationArea)
                    , ref boundingBoxForAvoiding, ref avoidingVector) == false)
            {
                // Any failure to build the box or vector gives one generic message, whatever the
                // cause.
                errorMessage = "エラー発生";
                GC.KeepAlive(this);
                return false;
            }

            // -----------------
            // 上への回避が確定していても、下への回避の方が短い場合は下へ回避させる
            if (checkDown == true)
            {
                // The downward try passes 0 as the penetration-area range.
                InterferenceAvoiding.AvoidingStyle replaceAvoidingStyle = InterferenceAvoiding.AvoidingStyle.VerticalDown;
                double replaceAvoidingRange = InterferenceAvoiding.GetAvoidingRange(objectEntityType, replaceAvoidingStyle);

                Point avoidingVectorReTest = new Point();
                Box boundingBoxForAvoidingReTest = new Box();
                if (GetBoundingBoxAndAvoidingVector(interferenceEntity, isAvoidingTarget1
                        , replaceAvoidingStyle, replaceAvoidingRange, 0
                        , ref boundingBoxForAvoidingReTest, ref avoidingVectorReTest) == true)
                {
                    // Example: for a floor, an upward vector of length 600 and a downward one of
                    // 350 switch the style to VerticalDown and replace range, vector and box.
                    // Equal lengths keep the upward result.
                    if (avoidingVector.Length() > avoidingVectorReTest.Length())
                    {
                        avoidingStyle = replaceAvoidingStyle;
                        avoidingRange = replaceAvoidingRange;
                        avoidingVector = avoidingVectorReTest;
                        boundingBoxForAvoiding = boundingBoxForAvoidingReTest;
                    }
                }
            }

            // ElRackの場合は、垂直回避では45度のジョイントを使用する
            bool useElbowL45 = false;
            // Only ElRack routes moved vertically use 45-degree elbows. Horizontal moves and other
            // route types keep the joint type measured by the test.
            if (avoidingStyle == InterferenceAvoiding.AvoidingStyle.VerticalUp
                    || avoidingStyle == InterferenceAvoiding.AvoidingStyle.VerticalDown)
            {
                if (routeEntity.IsElRack() == true)
                {
                    useElbowL45 = true;
                }
            }

            // In the test pass the L45 choice is written into the attributes before dividing, so
            // the divide-point offsets follow the L45 rule.
            if (isTestAvoidingMode == true && useElbowL45 == true)
            {
                resultJointAttributeParent.SetElbowType(InterferenceAvoiding.AvoidingElbowType.ManualL45);
                resultJointAttributeBranch.SetElbowType(InterferenceAvoiding.AvoidingElbowType.ManualL45);
            }

            // -----------------
            // ルートの分割
            bool isOnlyParent = true;
            // The minimum length depends on the moved route's own type and is 0 for types without
            // a setting.
            double routeMinimumLength = InterferenceAvoiding.GetAvoidingMinimumLength(InterferenceCommand.GetInterferenceTargetType(routeEntity));

            // divideRouteIDParent starts as the route's ID and is passed by reference to both
            // divide calls. The parent divide may replace it with the ID of a piece that still
            // exists, and the branch divide then starts from that piece.
            uint divideRouteIDParent = routeEntity.ID;
            // divideTargetRouteIDParent receives the ID of the route actually divided. It can
            // differ from the interfering route, because the divide point is searched along the
            // route's whole parallel run.
            uint divideTargetRouteIDParent = 0;
            UInt32Collection divideNewEntityIDsParent = new UInt32Collection();
            ContainerNode divideRouteNodeParent = null;

            InterferenceAvoiding.DivideResult resultParent = this.AvoidingEntityCore_DivideRoute(
                        true, interferenceEntity
                        , avoidingVector, boundingBoxForAvoiding, avoidingStyle
                        , resultJointAttributeParent
                        , avoidingRange, routeMinimumLength
                        , ref divideRouteIDParent
                        , ref divideRouteNodeParent
                        , ref divideTargetRouteIDParent, ref divideNewEntityIDsParent
                        , ref errorMessage);
            // Unnecessary is accepted: that side then uses an existing node instead of a new
            // division.
            switch (resultParent)
            {
                case InterferenceAvoiding.DivideResult.UnknownError:
                case InterferenceAvoiding.DivideResult.ErrorByModule:
                    return false;
            }

            UInt32Collection divideNewEntityIDsBranch = new UInt32Collection();
            uint divideRouteIDBranch = 0;
            ContainerNode divideRouteNodeBranch = null;

            // Both calls share the same vector and box. The parent call divides on the side
            // against the route's movement direction and the branch call on the side along it, as
            // TryGetDividePoint sets up.
            InterferenceAvoiding.DivideResult resultBranch = this.AvoidingEntityCore_DivideRoute(
                        false, interferenceEntity
                        , avoidingVector, boundingBoxForAvoiding, avoidingStyle
                        , resultJointAttributeBranch
                        , avoidingRange, routeMinimumLength
                        , ref divideRouteIDParent
                        , ref divideRouteNodeBranch
                        , ref divideRouteIDBranch, ref divideNewEntityIDsBranch
                        , ref errorMessage);
            switch (resultBranch)
            {
                case InterferenceAvoiding.DivideResult.UnknownError:
                case InterferenceAvoiding.DivideResult.ErrorByModule:
                    return false;
            }

            // -----------------
            // L45回避になった場合は、ジョイントを調整して、L90回避で再計算をさせる。
            if (isTestAvoidingMode == false
                    && useElbowL45 == true)
            {
                // In the real pass, an ElRack with an Unnecessary divide on either side is redone
                // through AvoidingEntity with both attributes set to ManualL90. Because ManualL90
                // carries the L90 bit, IsElbowTypeL90 is then true on the retry, and the retry
                // cannot come back into this branch.
                if (resultParent == InterferenceAvoiding.DivideResult.Unnecessary
                        || resultBranch == InterferenceAvoiding.DivideResult.Unnecessary)
                {
                    // L45回避が使用されていた場合はジョイントがL45になっているので。
                    // L90に戻して、再検索します。
                    if (resultJointAttributeParent.IsElbowTypeL90 == false
                            || resultJointAttributeBranch.IsElbowTypeL90 == false)
                    {
                        // ManualL45 is 4096 + 2 = 4098, and 4098 & L90 (1) is 0, so the check
                        // above fails and clones are made. ManualL90 is 4097, which gives 1 and
                        // passes. Cloning leaves the test's own attribute objects unchanged.
                        InterferenceAvoiding.JointAttribute resultJointAttributeParentReTest = resultJointAttributeParent.Clone();
                        resultJointAttributeParentReTest.SetElbowType(InterferenceAvoiding.AvoidingElbowType.ManualL90);

                        InterferenceAvoiding.JointAttribute resultJointAttributeBranchReTest = resultJointAttributeBranch.Clone();
                        resultJointAttributeBranchReTest.SetElbowType(InterferenceAvoiding.AvoidingElbowType.ManualL90);

                        // The retry re-enters the side choice through AvoidingEntity. Its side
                        // result goes into the local isOnlyParent, and its return value is
                        // returned directly.
                        isOnlyParent = true;

                        GC.KeepAlive(this);
                        return this.AvoidingEntity(interferenceEntityID
                                , resultJointAttributeParentReTest, resultJointAttributeBranchReTest
                                , ref isOnlyParent
                                , ref resultDivideNewEntityIDs
                                , ref errorMessage);
                    }
                }
            }

            // -----------------
            // 回避結果を出力

            // 主管回避の結果を入れる
            if (divideTargetRouteIDParent != 0)
            {
                // Divide results are stored only for sides that actually divided, that is, those
                // with a non-zero target ID.
                resultDivideNewEntityIDs.SetParentDivideNewEntityIDs(divideTargetRouteIDParent, divideNewEntityIDsParent);
            }
            // 分岐側回避の結果を入れる
            if (divideRouteIDBranch != 0)
            {
                // When the branch divide hit one of the pieces just made by the parent divide, it
                // is recorded under the parent's original route ID. Example: route 10 is split
                // into 21 and 22 and the branch then splits 22, so GetDivideNewEntityIDs(10)
                // returns both lists and GetOriginalRouteIDs lists 10 once.
                if (divideNewEntityIDsParent.Contains(divideRouteIDBranch) == true) divideRouteIDBranch = divideTargetRouteIDParent;
                resultDivideNewEntityIDs.SetBranchDivideNewEntityIDs(divideRouteIDBranch, divideNewEntityIDsBranch);
            }

            // 回避で移動させるノードを取得する
            List<ContainerNode> betweenNodeList = divideRouteNodeParent.GetBetweenNodes(divideRouteNodeBranch, null);

            // The nodes returned by GetBetweenNodes from the parent divide node to the branch
            // divide node form the section that is moved.
            DbEntities avoidingTargetEntities = new DbEntities();
            for (int i1 = 0; i1 < betweenNodeList.Count; i1++)
            {
                FacilityEntity facilityEntity = base.FindEntity(betweenNodeList[i1].ID) as FacilityEntity;

                if (facilityEntity == null) continue;
                // A module anywhere in the section stops the whole move with a message.
                if (facilityEntity.IsModule == true)
                {
                    errorMessage = "配管モジュールは移動できません。";
                    GC.KeepAlive(this);
                    return false;
                }

                // 両端のルートは表示用の図形である場合を除き移動対象に含めない
                if ((i1 != 0 && i1 != betweenNodeList.Count - 1)
                        || facilityEntity.IsRoute() == false
                        || facilityEntity.IsDisplayPrimitive() == true)
                {
                    // Example: for the nodes [route A, elbow, route B, elbow, route C], the end
                    // routes A and C are left out, and the two elbows and B are moved. An end node
                    // that is not a route, or that is a display primitive, is still moved.
                    avoidingTargetEntities.Add(facilityEntity);
                }
            }

            if (isTestAvoidingMode == false)
            {
                // With the debug panel's solid-colour flag on, the real pass only repaints the
                // section by material and reports success without moving anything.
                if (this.debugPanel != null && this.debugPanel.IsSolidColor == true)
                {
                    foreach (DbEntity entity in avoidingTargetEntities)
                    {
                        routeEntity = entity as FacilityEntity;
                        if (routeEntity == null) continue;
                        routeEntity.Paint = ValleLia.Drawing.PaintFlags.PaintByMaterial;
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }

            // Here routeEntity is still the moved route, because the loop that reassigns it
            // returns. Its container is the one that gets moved.
            Container container = routeEntity.GetContainer();
            if (container == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The parent attribute's elbow type is the one passed; the branch attribute's type
            // does not affect the move.
            bool result = this.MoveEntities(container, avoidingTargetEntities
                    , resultJointAttributeParent.ElbowType, avoidingVector);

            // -----------------
            // 回避方法とかの取得
            if (isTestAvoidingMode == true)
            {
                // In test mode the moved container is scanned for the joints that appeared, and
                // their types and sizes are written into both attributes.
                Point routeVector = routeEntity.Vector;
                this.GetTestAvoidingElbowType(container
                        , routeVector, avoidingVector
                        , ref resultJointAttributeParent, ref resultJointAttributeBranch);
                // For an ElRack moved vertically the scanned type is replaced by ManualL45. For a
                // rectangular duct in other cases the expand size is reset to 0, so the real
                // pass's divide checks add no expand size for it.
                if (useElbowL45 == true)
                {
                    resultJointAttributeParent.SetElbowType(InterferenceAvoiding.AvoidingElbowType.ManualL45);
                    resultJointAttributeBranch.SetElbowType(InterferenceAvoiding.AvoidingElbowType.ManualL45);
                }
                else
                {
                    // ダクトの場合は押し出し量を初期化する
                    if (routeEntity.IsRectDuct() == true)
                    {
                        resultJointAttributeParent.SetExpandElbowSize(0);
                        resultJointAttributeBranch.SetExpandElbowSize(0);
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>交差回避の実行をする処理です。</summary>
        /// <param name="isTestAvoidingMode">テストモードを使用している場合はTrue。</param>
        /// <param name="interferenceEntityID">対象となる干渉データのIDです。</param>
        /// <param name="resultJointAttributeParent">主管側のジョイントの情報です。</param>
        /// <param name="resultJointAttributeBranch">分岐側のジョイントの情報です。</param>
        /// <param name="resultIsAvoidingTarget1">Target1を回避させた場合はTrue。Target2の場合はFalse。</param>
        /// <param name="resultDivideNewEntityIDsInfo">分割されたルートIDの情報です。</param>
        /// <param name="errorMessage">エラーの場合のエラーのメッセージです。</param>
        /// <returns>回避ができる場合はTrue。それ以外はFalse。</returns>
        private bool AvoidingEntityCore(
                bool isTestAvoidingMode
                , uint interferenceEntityID
                , ref InterferenceAvoiding.JointAttribute resultJointAttributeParent, ref InterferenceAvoiding.JointAttribute resultJointAttributeBranch
                , ref bool resultIsAvoidingTarget1
                , ref InterferenceAvoiding.DivideNewEntityIDsInfo resultDivideNewEntityIDsInfo
                , ref string errorMessage)
        {
            // This overload chooses the side to move and checks that it can move, then hands over
            // to the overload that does the geometry.
            Interference interferenceEntity = base.FindEntity(interferenceEntityID) as Interference;
            if (interferenceEntity == null) return false;
            string errorMessage1 = null;
            // Both sides are checked up front. Each may fill its own message, but only when its
            // purpose forbids moving.
            bool isEnabledAvoidingRoute1 = this.IsEnabledAvoidingRoute(interferenceEntity.TargetEntity1, ref errorMessage1);
            string errorMessage2 = null;
            bool isEnabledAvoidingRoute2 = this.IsEnabledAvoidingRoute(interferenceEntity.TargetEntity2, ref errorMessage2);
            bool isAvoidingTarget1 = true;

            string aTargetName
                , bTargetName;

            switch (this.targetMode)
            {
                // With Auto and both sides movable, the interference settings decide which to move
                // from the two material names. With exactly one movable side, that side moves.
                // With neither, the method fails with target 1's message.
                case TargetMode.Auto:
                    if (isEnabledAvoidingRoute1 == true && isEnabledAvoidingRoute2 == true)
                    {
                        aTargetName = InterferenceAvoiding.GetRouteMaterialName(interferenceEntity.TargetEntity1);
                        bTargetName = InterferenceAvoiding.GetRouteMaterialName(interferenceEntity.TargetEntity2);
                        isAvoidingTarget1 = Application.InterferenceSettings.IsAvoidingTargetRoute1(aTargetName, bTargetName);
                    }
                    else if (isEnabledAvoidingRoute1 != isEnabledAvoidingRoute2)
                    {
                        isAvoidingTarget1 = isEnabledAvoidingRoute1;
                    }
                    else
                    {
                        errorMessage = errorMessage1;
                        GC.KeepAlive(this);
                        return false;
                    }
                    break;
                // Target1 and Target2 force the side and fail with that side's message when it
                // cannot move; the other side is not consulted. Any other mode, such as None,
                // matches no case and keeps target 1.
                case TargetMode.Target1:
                    if (isEnabledAvoidingRoute1 == false)
                    {
                        errorMessage = errorMessage1;
                        GC.KeepAlive(this);
                        return false;
                    }
                    isAvoidingTarget1 = true;
                    break;
                case TargetMode.Target2:
                    if (isEnabledAvoidingRoute2 == false)
                    {
                        errorMessage = errorMessage2;
                        GC.KeepAlive(this);
                        return false;
                    }
                    isAvoidingTarget1 = false;
                    break;
            }

            // The chosen side is reported before the remaining checks, so a failure below still
            // tells the caller which side was tried.
            resultIsAvoidingTarget1 = isAvoidingTarget1;

            // A route on an external reference is refused with a message.
            if (isAvoidingTarget1 == true)
            {
                if (interferenceEntity.Target1ExternalID != 0)
                {
                    errorMessage = "外部参照のルートは移動できません。";
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                if (interferenceEntity.Target2ExternalID != 0)
                {
                    errorMessage = "外部参照のルートは移動できません。";
                    GC.KeepAlive(this);
                    return false;
                }
            }

            Entity avoidingTargetEntity;
            if (isAvoidingTarget1 == true)
            {
                avoidingTargetEntity = interferenceEntity.TargetEntity1;
            }
            else
            {
                avoidingTargetEntity = interferenceEntity.TargetEntity2;
            }

            // A side that is not a FacilityEntity fails without a message.
            FacilityEntity avoidingTargetRouteEntity = avoidingTargetEntity as FacilityEntity;
            if (avoidingTargetRouteEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // -----------------
            // 勾配がかかったルートは移動できない
            ContainerNode avoidingTargetRouteEntityNode = avoidingTargetRouteEntity.GetContainerNode();
            if (avoidingTargetRouteEntityNode == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The route's movement line must be level. Start and end Z values that differ beyond
            // Calc.IsNearValue's tolerance are refused with a message.
            Line movingLine = avoidingTargetRouteEntityNode.Movement.GetLine();
            if (Calc.IsNearValue(movingLine.S.Z, movingLine.E.Z) == false)
            {
                errorMessage = "勾配がかかったルートは移動できません。";
                GC.KeepAlive(this);
                return false;
            }

            // The chosen side is passed by value to the overload that does the geometry.
            bool result = this.AvoidingEntityCore(isTestAvoidingMode
                    , interferenceEntity.ID, isAvoidingTarget1
                    , ref resultJointAttributeParent
                    , ref resultJointAttributeBranch
                    , ref resultDivideNewEntityIDsInfo
                    , ref errorMessage);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>分割処理を行います。</summary>
        /// <param name="isParent">主管側の回避の場合はTrue。分岐側の場合はFalse。</param>
        /// <param name="interferenceEntity">対象の干渉データです。</param>
        /// <param name="avoidingVector">分割のベクトルです。</param>
        /// <param name="boundingBoxForAvoiding">回避の障害物のバウンディング情報です。</param>
        /// <param name="avoidingStyle">回避スタイルです。</param>
        /// <param name="jointAttribute">ジョイントの情報です。</param>
        /// <param name="divideRange">分割ベクトルから回避と感知する平面の間の距離です。</param>
        /// <param name="minimumRouteLength">回避ルートの最小寸法です。</param>
        /// <param name="routeEntityID">ルートのIDです。(返値)</param>
        /// <param name="divideRouteNode">分割後のルートです。(返値)</param>
        /// <param name="divideTargetRouteID">分割を行う対象のルートのIDです。(返値)</param>
        /// <param name="divideNewEntityIDs">分割されたルートIDの一覧です。(返値)</param>
        /// <param name="errorMessage">エラーメッセージです。(返値)</param>
        /// <returns>分割処理の成功状態を表す値を返します。</returns>
        private InterferenceAvoiding.DivideResult AvoidingEntityCore_DivideRoute(
                bool isParent
                , Interference interferenceEntity
                , Point avoidingVector
                , Box boundingBoxForAvoiding
                , AvoidingStyle avoidingStyle
                , JointAttribute jointAttribute

                , double divideRange
                , double minimumRouteLength

                , ref uint routeEntityID
                , ref ContainerNode divideRouteNode
                , ref uint divideTargetRouteID
                , ref UInt32Collection divideNewEntityIDs
                , ref string errorMessage)
        {
            // The route is looked up through the ID in the ref parameter. The branch call receives
            // that ID after the parent call may have changed it.
            FacilityEntity routeEntity = base.FindEntity(routeEntityID) as FacilityEntity;
            if (routeEntity == null) return InterferenceAvoiding.DivideResult.UnknownError;
            InterferenceAvoiding.DivideResult result = this.DivideRoute(isParent, interferenceEntity
                        , routeEntity, avoidingVector, boundingBoxForAvoiding, avoidingStyle
                        , jointAttribute
                        , divideRange, minimumRouteLength
                        , ref divideRouteNode
                        , ref divideTargetRouteID
                        , ref divideNewEntityIDs);

            // A module as divide target is turned into a message here. DivideRoute produces
            // ErrorByModule only on its success path.
            if (result == InterferenceAvoiding.DivideResult.ErrorByModule)
            {
                errorMessage = "配管モジュールは移動できません。";
                return InterferenceAvoiding.DivideResult.ErrorByModule;
            }

            // Any outcome without a node, including every UnknownError from DivideRoute, is given
            // the generic message.
            if (divideRouteNode == null)
            {
                errorMessage = "不明なエラーが発生しました。";
                return InterferenceAvoiding.DivideResult.UnknownError;
            }
            // If the route ID no longer resolves after the divide, routeEntityID is replaced by
            // the ID of the node the divide returned, so the next call finds an existing route.
            // When that node is not a FacilityEntity, the result becomes UnknownError.
            if (base.FindEntity(routeEntityID) == null)
            {
                ContainerNode divideRouteNodeParent = divideRouteNode;
                if (divideRouteNodeParent != null)
                {
                    uint id = divideRouteNodeParent.ID;
                    routeEntityID = id;
                    if ((base.FindEntity(id) as FacilityEntity) == null) return InterferenceAvoiding.DivideResult.UnknownError;
                }
            }
            return result;
        }

        /// <summary>オブジェクトの干渉空間を取得します。</summary>
        /// <param name="interferenceEntity">干渉情報です。</param>
        /// <param name="isAvoidingTarget1">回避するルートがターゲット１側のルートの場合はTrue。それ以外はFalse。</param>
        /// <param name="avoidingStyle">回避方法です。</param>
        /// <param name="avoidingRange">図形の端から回避ベクトルの検知点までの距離です。</param>
        /// <param name="avoidingRangeOfBeamPenetrationArea">梁貫通領域から回避ベクトルの検知点までの距離です。</param>
        /// <param name="boundingBoxForAvoiding">障害物の取得した干渉空間です。(返値)</param>
        /// <param name="avoidingVector">回避に必要な距離のベクトルです。(返値)</param>
        /// <returns>取得できる場合はTrue。それ以外はFalse。</returns>
        private bool GetBoundingBoxAndAvoidingVector(Interference interferenceEntity, bool isAvoidingTarget1
                , InterferenceAvoiding.AvoidingStyle avoidingStyle
                , double avoidingRange, double avoidingRangeOfBeamPenetrationArea
                , ref Box boundingBoxForAvoiding, ref Point avoidingVector)
        {
            FacilityEntity routeEntity = null;
            Entity objectEntity = null;

            // Route and object are resolved again from the interference, separately from the
            // caller's own lookup.
            if (GetRouteAndObjectEntity(interferenceEntity, isAvoidingTarget1, ref routeEntity, ref objectEntity) == false) return false;
            // The box is built first because CalcAvoidingVector measures from its center and size.
            boundingBoxForAvoiding = this.GetBoundingBox(interferenceEntity, isAvoidingTarget1);

            if (this.CalcAvoidingVector(interferenceEntity, isAvoidingTarget1, boundingBoxForAvoiding
                    , avoidingStyle
                    , avoidingRange
                    , ref avoidingVector) == false) return false;

            // -----------------
            // 梁貫通領域の情報
            IBeamPenetrationAreaTarget beamPenetrationAreaTarget = objectEntity as IBeamPenetrationAreaTarget;
            // Only objects that implement IBeamPenetrationAreaTarget and report themselves as
            // targets get the penetration-area alternative. Rectangular ducts skip it and keep the
            // plain vector.
            if (beamPenetrationAreaTarget != null
                    && beamPenetrationAreaTarget.IsBeamPenetrationAreaTarget == true)
            {
                if (routeEntity.IsRectDuct() == true)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                // Penetration areas are gathered from the model and external references, their
                // center lines are computed, and the areas related to this object are kept.
                Dictionary<uint, DbEntities> beamPenetrationExternalDicDic
                        = base.FindEntitiesWithExternal(typeof(BeamPenetrationArea), true);

                Dictionary<EntityKey, Line> beamPenetrationAreaCenterLineDic
                        = base.GetBeamPenetrationAreaCenterLineDic(beamPenetrationExternalDicDic);

                Box beamBb = new Box();
                Dictionary<uint, DbEntities> beamPenetrationEntitiesDic
                        = base.GetRelatedBeamPenetrationArea(objectEntity
                                , beamPenetrationAreaCenterLineDic, beamPenetrationExternalDicDic
                                , ref beamBb);

                // The related areas are merged into polyfaces lying on the plane through the box
                // center, with the box Vector as the normal.
                List<Polyface> beamPenetrationAreaPolyfaces = GetBeamPenetrationAreas(
                        boundingBoxForAvoiding.Center, boundingBoxForAvoiding.Vector, beamPenetrationEntitiesDic);

                Point vector = new Point();
                // Finding no fitting area is not an error: the plain vector is kept and true is
                // returned.
                if (this.GetMoveVectorToBeamPenetrationArea(interferenceEntity, isAvoidingTarget1
                        , beamPenetrationAreaPolyfaces
                        , avoidingRangeOfBeamPenetrationArea, ref vector) == false) return true;

                // Example: a plain vector of length 300 and an area vector of 250 give 299.999 >
                // 250, so the area vector replaces it. An area vector of 300 keeps the plain one,
                // because 299.999 is not greater.
                double avoidingBeamPenetrationAreaVectorLength = avoidingVector.Length() - 0.001;
                if (avoidingBeamPenetrationAreaVectorLength > vector.Length())
                {
                    avoidingVector = vector;
                }
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>オブジェクトの干渉空間を取得します。</summary>
        /// <param name="interferenceEntity">干渉情報です。</param>
        /// <param name="isAvoidingTarget1">回避するルートがターゲット１側のルートの場合はTrue。それ以外はFalse。</param>
        /// <returns>オブジェクトの場所情報を取得したBoxが返されます。</returns>
        private Box GetBoundingBox(Interference interferenceEntity, bool isAvoidingTarget1)
        {
            FacilityEntity routeEntity = null;
            Entity objectEntity = null;
            if (GetRouteAndObjectEntity(interferenceEntity, isAvoidingTarget1, ref routeEntity, ref objectEntity) == false) return new Box();

            // 判定用Boxエンティティから障害物のBoxを取得する場合
            Box boundingBox = objectEntity.GetBoundingBox();

            // オブジェクトが外部参照である場合は取得できるBoxを外部参照の原点に移動させる。
            if (objectEntity.IsExternal == true)
            {
                // The object's box is shifted by the external base point, so it lies in the same
                // coordinates as the local route.
                Point externalBasePoint = objectEntity.ExternalBasePoint;
                boundingBox.Center += externalBasePoint;
            }

            // A pillar's fire-resist cover widens both Width and Height by twice its thickness,
            // only when the interference has ResistCover set. For example, a thickness of 25 adds
            // 50 to each.
            if (interferenceEntity.ResistCover == true && typeof(APillar).IsInstanceOfType(objectEntity) == true)
            {
                APillar aPillar = (APillar)objectEntity;
                if (aPillar.IsResistCover == true)
                {
                    double addingResistCoverWidth = aPillar.ResistCoverThickness * 2;
                    boundingBox.Width += addingResistCoverWidth;

                    double addingResistCoverHeight = aPillar.ResistCoverThickness * 2;
                    boundingBox.Height += addingResistCoverHeight;
                }
            }

            // The result box is re-based: its normal is Z, its Vector is the route's direction,
            // and it grows from the object box's center to enclose all of that box's corner
            // points. TryGetDividePoint later takes its Width along the route direction.
            Point normal = Point.ZVector;

            Box retBoundingBox = new Box();
            retBoundingBox.Normal = normal;
            retBoundingBox.Vector = routeEntity.Vector;
            retBoundingBox.Center = boundingBox.Center;

            foreach (Point boundEdgePoint in boundingBox.GetEdges())
            {
                retBoundingBox.ExpandArea(boundEdgePoint);
            }

            // ルートの場合、ルートと平行している場合は、特殊処理を行う。
            if (typeof(FacilityEntity).IsInstanceOfType(objectEntity) == true)
            {
                // A route object lying parallel in XY to the moved route gets its own box from
                // GetBoundingBox_ForParallelRouteObject.
                FacilityEntity objectFacilityEntity = (FacilityEntity)objectEntity;
                if (objectFacilityEntity.IsRoute() == true)
                {
                    Point objectVector = objectFacilityEntity.Vector;
                    if (Point.IsParallelXY(routeEntity.Vector, objectVector) == true)
                    {
                        return this.GetBoundingBox_ForParallelRouteObject(interferenceEntity, isAvoidingTarget1, retBoundingBox, routeEntity, objectFacilityEntity);
                    }
                }
            }

            bool isOriginPartsRoute;
            if (typeof(FacilityEntity).IsInstanceOfType(objectEntity) == true && ((FacilityEntity)objectEntity).IsRoute() == true)
            {
                isOriginPartsRoute = true;
            }
            else
            {
                isOriginPartsRoute = false;
            }
            bool isOriginBeam = typeof(ABeam).IsInstanceOfType(objectEntity);
            bool isGeneralBeam = InterferenceAvoiding.IsAvoidingGeneralBeamType(objectEntity);
            // Only beams, IFC general beams and non-parallel routes get the refined box below.
            // Every other object keeps the enclosing box.
            if (isOriginBeam == false && isOriginPartsRoute == false && isGeneralBeam == false)
            {
                GC.KeepAlive(this);
                return retBoundingBox;
            }

            // Three things are filled per object kind: the front and rear points of a line across
            // the object, a mid plane through its width, and the object's width. The route's
            // clearance corners are then intersected with that line.
            Point actuallVectorFront = new Point();
            Point actuallVectorRear = new Point();
            Plane actuallMidPlane = new Plane();
            double objectWidth = 0;

            if (isOriginPartsRoute == true)
            {

                FacilityEntity aRoute = (FacilityEntity)objectEntity;

                // For a route object the line runs along its center line, shifted by the external
                // base point when external. It is then offset by the object's half height against
                // unitVectorH, which is first flipped so its Z is not negative.
                Line objectCenterLine = aRoute.GetContainerNode().Movement.GetLine();

                if (aRoute.IsExternal == true)
                {
                    objectCenterLine += aRoute.ExternalBasePoint;
                }

                Point unitVectorH = aRoute.get_ChainedItem(1).LUVector;
                if (unitVectorH.Z < 0.0) unitVectorH.Reverse();

                Point pipeHeightOffset = -unitVectorH * GetRouteHalfSizeH(interferenceEntity, aRoute, false);

                actuallVectorFront = objectCenterLine.S + pipeHeightOffset;
                actuallVectorRear = objectCenterLine.E + pipeHeightOffset;

                // ルート幅の中心位置
                Point unitVectorW = aRoute.get_ChainedItem(1).LRVector;
                // The mid plane passes through the object route's middle with its LR vector as the
                // normal. The width is twice its half width, without clearance.
                actuallMidPlane = new Plane(objectCenterLine.Middle, unitVectorW);

                objectWidth = GetRouteHalfSizeW(interferenceEntity, aRoute, false) * 2;

            }
            else if (isOriginBeam == true)
            {
                ABeam aBeam = (ABeam)objectEntity;

                // For an ABeam the lower left and right points give the line, and YVector gives
                // the mid plane. With resist cover on both the interference and the beam, the line
                // moves against the beam Normal by the cover thickness, and the width grows by
                // twice that thickness.
                Point center = aBeam.BasePoint;
                Point front = aBeam.LeftPointOfLower;
                Point rear = aBeam.RightPointOfLower;

                if (aBeam.IsExternal == true)
                {
                    center += aBeam.ExternalBasePoint;
                    front += aBeam.ExternalBasePoint;
                    rear += aBeam.ExternalBasePoint;
                }

                actuallVectorFront = front;
                actuallVectorRear = rear;
                actuallMidPlane = new Plane(center, aBeam.YVector);

                objectWidth = aBeam.BreadthOfBeam;

                if (interferenceEntity.ResistCover == true && aBeam.IsResistCover == true)
                {
                    double distance = aBeam.ResistCoverThickness;
                    actuallVectorFront -= aBeam.Normal * distance;
                    actuallVectorRear -= aBeam.Normal * distance;
                    objectWidth = distance * 2 + objectWidth;
                }
            }
            else if (isGeneralBeam == true)
            {
                // For an IFC general beam, the line runs through its box center along the box
                // Vector over the box Width, and the box Height is used as the object's width.
                actuallVectorFront = boundingBox.Vector * boundingBox.Width * 0.5;
                actuallVectorFront = boundingBox.Center - actuallVectorFront;

                actuallVectorRear = boundingBox.Vector * boundingBox.Width * 0.5;
                actuallVectorRear = boundingBox.Center + actuallVectorRear;

                actuallMidPlane = new Plane(boundingBox.Center, boundingBox.YVector);

                objectWidth = boundingBox.Height;
            }

            Point routeVector = routeEntity.Vector;
            Point routeBasePoint = routeEntity.BasePoint;
            // The route's base point is projected onto the mid plane along the route direction,
            // which gives the point where the route meets the object's middle.
            Point routeMidPoint = actuallMidPlane.Project(routeBasePoint, routeVector);

            // beamNormalXYUnit is horizontal and perpendicular to the route. The two corner points
            // sit at minus and plus the half width along it, and half the height above that
            // meeting point.
            Point beamNormalXY = Point.Cross(Point.ZVector, routeEntity.Vector);
            Point beamNormalXYUnit = beamNormalXY.UnitVector();

            double routeHalfSizeW = GetRouteHalfSizeW(interferenceEntity, routeEntity, false);
            double routeHalfSizeH = GetRouteHalfSizeH(interferenceEntity, routeEntity, false);

            Point belongHeaderOffset = Point.ZVector * routeHalfSizeH;
            Point belongHeaderPoint = routeMidPoint
                    - (beamNormalXYUnit * routeHalfSizeW) + belongHeaderOffset;

            Point belongTailOffset = Point.ZVector * routeHalfSizeH;
            Point belongTailPoint = routeMidPoint
                    + (beamNormalXYUnit * routeHalfSizeW) + belongTailOffset;

            // Points are mapped with Matrix.ToPlane built from the route direction and that
            // sideways vector. In that frame each corner casts a ray along YVector to meet the
            // object's line.
            Matrix convertMatrix = Matrix.ToPlane(routeEntity.Vector, beamNormalXYUnit);

            Point actuallFrontPointXY = actuallVectorFront * convertMatrix;
            Point actuallRearPointXY = actuallVectorRear * convertMatrix;

            Point belongHeaderPointXY = belongHeaderPoint * convertMatrix;

            Point crossPointBelongHeaderXY = new Point();
            Point belongHeaderPoint2Offset = Point.YVector;
            Point belongHeaderPoint2PointXY = belongHeaderPointXY + belongHeaderPoint2Offset;

            // If either corner's ray does not meet the object's line, the enclosing box is
            // returned unchanged.
            if (Line.GetCrossPointXY(actuallFrontPointXY, actuallRearPointXY, belongHeaderPointXY, belongHeaderPoint2PointXY, ref crossPointBelongHeaderXY) == false)
            {
                GC.KeepAlive(this);
                return retBoundingBox;
            }

            Point belongTailPointXY = belongTailPoint * convertMatrix;

            Point crossPointBelongTailXY = new Point();
            Point belongTailPoint2Offset = Point.YVector;
            Point belongTailPoint2PointXY = belongTailPointXY + belongTailPoint2Offset;

            if (Line.GetCrossPointXY(actuallFrontPointXY, actuallRearPointXY, belongTailPointXY, belongTailPoint2PointXY, ref crossPointBelongTailXY) == false)
            {
                GC.KeepAlive(this);
                return retBoundingBox;
            }

            double routeMovingFrontDistance;
            double routeMovingRearDistance;
            double routeMovingDistance;

            // The refined box is centered on the route's meeting point and then lifted in Z by the
            // smaller of the two corner distances plus the route's half height.
            retBoundingBox.Center = routeMidPoint;

            routeMovingFrontDistance = Point.Valvavan(crossPointBelongHeaderXY - belongHeaderPointXY, Point.YVector);
            routeMovingRearDistance = Point.Valvavan(crossPointBelongTailXY - belongTailPointXY, Point.YVector);

            routeMovingDistance = System.Math.Min(routeMovingFrontDistance, routeMovingRearDistance);
            retBoundingBox.Center.Z += routeMovingDistance + routeHalfSizeH;

            // ルートと障害物の角度から幅を求める
            double avoidingNormalDegree = routeVector.AngleXY(actuallMidPlane.Normal);
            avoidingNormalDegree = Angle.ReviseHalf(avoidingNormalDegree);
            avoidingNormalDegree = System.Math.Abs(avoidingNormalDegree);

            double avoidingNormalRadian = Angle.ToRadian(avoidingNormalDegree);
            double cosAngle = System.Math.Cos(avoidingNormalRadian);

            double tanAngle = System.Math.Tan(avoidingNormalRadian);
            retBoundingBox.Width = routeEntity.get_ChainedItem(1).LROutsideSize * tanAngle + objectWidth / cosAngle;
            GC.KeepAlive(this);

            return retBoundingBox;
        }

        /// <summary>ルートと平行しているオブジェクトの干渉空間を取得します。</summary>
        /// <param name="interferenceEntity">対象の干渉情報です。</param>
        /// <param name="isAvoidingTarget1">ターゲット１を回避する場合はTrue。</param>
        /// <param name="boundingBoxForAvoiding">回避を行う判定ボックスです。</param>
        /// <param name="routeEntity">回避を行うルートです。</param>
        /// <param name="objectRouteEntity">回避を行われる側のルートです。</param>
        /// <returns>回避時の判定用ボックスです。</returns>
        private Box GetBoundingBox_ForParallelRouteObject(
                Interference interferenceEntity, bool isAvoidingTarget1
                , Box boundingBoxForAvoiding, FacilityEntity routeEntity
                , FacilityEntity objectRouteEntity)
        {
            // The object route's edge points and joint directions at both ends come from
            // GetBoundingBox_ForParallelRouteObject_GetRouteEdge. The line between its two end
            // node points is the span later used to judge the moved route's ends.
            Point objectEdgePoint = new Point();
            Point objectJointVectorParent = new Point();
            Point objectNodePointParent = this.GetBoundingBox_ForParallelRouteObject_GetRouteEdge(true, objectRouteEntity, ref objectEdgePoint, ref objectJointVectorParent);

            Point objectEdgePoint2 = new Point();
            Point objectJointVectorBranch = new Point();
            Point objectNodePointBranch = this.GetBoundingBox_ForParallelRouteObject_GetRouteEdge(false, objectRouteEntity, ref objectEdgePoint2, ref objectJointVectorBranch);

            Line objectAvoidingLine = new Line(objectNodePointParent, objectNodePointBranch);

            Box retBoundingBox = boundingBoxForAvoiding;
            // The incoming box is reused, with its Height set to the object route's full width
            // without clearance.
            retBoundingBox.Height = GetRouteHalfSizeW(interferenceEntity, objectRouteEntity, false) * 2;
            Point ppAvoidingUnitXVector = -retBoundingBox.Vector;

            // The box is widened toward each object edge that lies beyond it, and the center moves
            // half the extra so the opposite face stays in place. Example: width 1000 with an edge
            // 700 past the center on the -Vector side gives 200 extra, so the width becomes 1200,
            // the center moves 100 toward the edge, that face reaches 700 and the other face stays
            // at 500.
            Point centralLine = objectEdgePoint - retBoundingBox.Center;
            double width = retBoundingBox.Width;
            double val = Point.Valvavan(centralLine, ppAvoidingUnitXVector) - width * 0.5;
            if (val > 0.0)
            {
                retBoundingBox.Width = width + val;
                Point point = retBoundingBox.Vector * val * 0.5;
                retBoundingBox.Center -= point;
            }

            // The same widening is applied toward the branch-end edge on the +Vector side.
            Point initialOffsetVector = objectEdgePoint2 - retBoundingBox.Center;
            width = retBoundingBox.Width;
            double val2 = Point.Valvavan(initialOffsetVector, retBoundingBox.Vector) - width * 0.5;
            if (val2 > 0.0)
            {
                retBoundingBox.Width = width + val2;
                Point value = retBoundingBox.Vector * val2 * 0.5;
                retBoundingBox.Center += value;
            }

            // The moved route's own end points and joint directions are read the same way. d2 is
            // for its parent end and d1 for its branch end, each possibly reversed by
            // GetAvoidingUnitVector.
            Point edgePoint = new Point();
            Point jointVector = new Point();
            Point nodePoint = GetBoundingBox_ForParallelRouteObject_GetRouteEdge(true, routeEntity, ref edgePoint, ref jointVector);
            Point d2 = GetBoundingBox_ForParallelRouteObject_GetAvoidingUnitVector(nodePoint, jointVector, objectAvoidingLine, objectJointVectorParent, objectJointVectorBranch);

            Point edgePoint2 = new Point();
            Point jointVector2 = new Point();
            Point nodePoint2 = GetBoundingBox_ForParallelRouteObject_GetRouteEdge(false, routeEntity, ref edgePoint2, ref jointVector2);
            Point d1 = GetBoundingBox_ForParallelRouteObject_GetAvoidingUnitVector(nodePoint2, jointVector2, objectAvoidingLine, objectJointVectorParent, objectJointVectorBranch);

            // With no joint direction at either end, or with the two pointing opposite ways by
            // Point.Valvavan, the widened box is returned as it is.
            if (d2.IsEmpty() && d1.IsEmpty())
            {
                GC.KeepAlive(this);
                return retBoundingBox;
            }

            if (Point.Valvavan(d2, d1) < 0.0)
            {
                GC.KeepAlive(this);
                return retBoundingBox;
            }

            // The side is taken from the negated parent direction, or from the negated branch
            // direction when the parent one is empty.
            Point point2;
            if (d2.IsEmpty() == true)
            {
                point2 = -d1;
            }
            else
            {
                point2 = -d2;
            }

            // The height grows by 100000 while the center shifts by half of that, 50000, along
            // plus or minus YVector, so one face stays fixed and the box reaches far only on the
            // chosen side. Example: height 200 with faces at -100 and +100 becomes 100200 centered
            // at +50000, with faces at -100 and +100100.
            double val5 = 100000;
            retBoundingBox.Height += val5;

            if (Point.Valvavan(point2, retBoundingBox.YVector) >= 0.0)
            {
                Point yVector2 = retBoundingBox.YVector * 50000;
                retBoundingBox.Center += yVector2;
            }
            else
            {
                Point yVector2 = retBoundingBox.YVector * 50000;
                retBoundingBox.Center -= yVector2;
            }

            GC.KeepAlive(this);
            return retBoundingBox;
        }

        /// <summary>回避の原点となる回避するルートの点と回避ベクトルを取得します。</summary>
        /// <param name="isParent">主管である場合はTrue。分岐側の場合はFalse。</param>
        /// <param name="routeEntity">対象とするルートです。</param>
        /// <param name="jointEdgePoint">回避の原点となる回避するルートの点です。</param>
        /// <param name="jointVector">回避ベクトルです。</param>
        /// <returns>平行ルートの端の座標です。</returns>
        private Point GetBoundingBox_ForParallelRouteObject_GetRouteEdge(
                bool isParent, FacilityEntity routeEntity
                , ref Point jointEdgePoint, ref Point jointVector)
        {
            // Both outputs start empty. The return value is the parallel run's end point unless a
            // joint port replaces it.
            jointEdgePoint = Point.Empty;
            jointVector = Point.Empty;

            uint firstNodeID = 0;
            uint lastNodeID = 0;
            // The route's parallel run supplies its S end for the parent side and its E end for
            // the branch side. Only the line is used here; the node IDs are not.
            Line parallelRouteLine = this.GetParallelRouteLine(routeEntity.ID, ref firstNodeID, ref lastNodeID);

            List<ChainedItem> chainedItems = new List<ChainedItem>();
            uint jointID = 0;
            // The method fails with empty results only when the route or its node is missing. A
            // missing joint leaves the list empty and falls through to the run's end.
            if (this.GetChainedItemsOfNeighbor(isParent, routeEntity.ID, ref jointID, ref chainedItems) == false)
            {
                GC.KeepAlive(this);
                return Point.Empty;
            }

            Point parallelRouteNodePoint;
            if (isParent == true)
            {
                parallelRouteNodePoint = parallelRouteLine.S;
            }
            else
            {
                parallelRouteNodePoint = parallelRouteLine.E;
            }

            FacilityEntity jointEntity = base.FindEntity(jointID) as FacilityEntity;
            bool isOk = false;
            // The collected ports of the joint are taken in turn. After one is accepted, a later
            // port whose vector gives a negative Point.Valvavan with the current jointVector
            // clears jointVector and is skipped; otherwise it replaces the point and the vector.
            foreach (ChainedItem chainedItem in chainedItems)
            {
                int isDirectionReverse;
                if (Point.Valvavan(jointVector, chainedItem.Vector) < 0)
                {
                    isDirectionReverse = 1;
                }
                else
                {
                    isDirectionReverse = 0;
                }

                if (isOk == true && isDirectionReverse != 0)
                {
                    jointVector = Point.Empty;
                    continue;
                }

                jointEdgePoint = chainedItem.Point;
                jointVector = chainedItem.Vector;

                parallelRouteNodePoint = chainedItem.Point;
                // When a port points across the route (IsVerticalXY), the edge point moves by half
                // the LROutsideSize of the route on that port: backward along the route for the
                // parent end, forward for the branch end. For example, a size of 150 moves it 75.
                if (jointEntity != null)
                {
                    Point pp = routeEntity.Vector;
                    if (jointVector.IsVerticalXY(pp) != false)
                    {
                        ContainerNode jointContainerNode
                                = jointEntity.GetPortNode((int)chainedItem.No);
                        if (jointContainerNode != null)
                        {
                            FacilityEntity jointRouteEntity
                                    = base.FindEntity(jointContainerNode.ID) as FacilityEntity;
                            if (jointRouteEntity != null && jointRouteEntity.get_ChainedItem(1) != null)
                            {
                                double portSurfaceToEdgeDelta
                                        = jointRouteEntity.get_ChainedItem(1).LROutsideSize;
                                Point directionMove;
                                if (isParent == true)
                                {
                                    directionMove = -routeEntity.Vector;
                                }
                                else
                                {
                                    directionMove = routeEntity.Vector;
                                }
                                Point move = directionMove * portSurfaceToEdgeDelta * 0.5;
                                jointEdgePoint += move;
                            }
                        }
                    }
                }

                isOk = true;
            }


            // With no accepted port, the edge point falls back to the run's end. The returned
            // point is the last accepted port's point, or that end.
            if (isOk == false) jointEdgePoint = parallelRouteNodePoint;
            GC.KeepAlive(this);
            return parallelRouteNodePoint;
        }

        /// <summary>回避を行われるルートの種類を判定して、回避の単位ベクトルを取得します。</summary>
        /// <param name="avoidingRoutePoint">回避を行うルートの回避の原点となる点です。</param>
        /// <param name="avoidingJointVector">回避を行うルートの回避ベクトルです。</param>
        /// <param name="objectRangeLine">回避を行われるルートの回避で見る範囲の線情報です。</param>
        /// <param name="objectJointVectorOfParent">回避を行われるルートの主管側のジョイントベクトルです。</param>
        /// <param name="objectJointVectorOfBranch">回避を行われるルートの分岐側のジョイントベクトルです。</param>
        /// <returns>回避の方向を表すベクトルです。</returns>
        private Point GetBoundingBox_ForParallelRouteObject_GetAvoidingUnitVector(
                Point avoidingRoutePoint, Point avoidingJointVector
                , Line objectRangeLine, Point objectJointVectorOfParent, Point objectJointVectorOfBranch)
        {
            // rangeBetween places the point on the object span, and values from 0 to 1 are treated
            // as lying within it.
            double rangeBetween = objectRangeLine.GetProjectInterpolaterXY(avoidingRoutePoint);

            Point retvector;
            // Inside the span the joint direction is kept. Before the start it is reversed when it
            // agrees with the object's parent joint direction (Point.Valvavan >= 0), and past the
            // end when it agrees with the branch joint direction. All other cases keep it.
            if (rangeBetween >= 0 && rangeBetween <= 1)
            {
                retvector = avoidingJointVector;
            }
            else if ((Point.Valvavan(avoidingJointVector, objectJointVectorOfParent) >= 0 && rangeBetween < 0) ||
                     (Point.Valvavan(avoidingJointVector, objectJointVectorOfBranch) >= 0 && rangeBetween > 1))
            {
                retvector = -avoidingJointVector;
            }
            else
            {
                retvector = avoidingJointVector;
            }

            GC.KeepAlive(this);
            return retvector;
        }

        /// <summary>回避ベクトルを算出します。</summary>
        /// <param name="interferenceEntity">干渉情報です。</param>
        /// <param name="isAvoidingTarget1">回避するルートがターゲット１側のルートの場合はTrue。それ以外はFalse。</param>
        /// <param name="boundingBoxForAvoiding">障害物の取得した干渉空間です。</param>
        /// <param name="avoidingStyle">回避方法です。</param>
        /// <param name="avoidingRange">図形の端から回避ベクトルの検知点までの距離です。</param>
        /// <param name="avoidingVector">回避ベクトルが返されます。(返値)</param>
        /// <returns>取得できる場合はTrue。それ以外はFalse。</returns>
        private bool CalcAvoidingVector(Interference interferenceEntity, bool isAvoidingTarget1
                , Box boundingBoxForAvoiding
                , InterferenceAvoiding.AvoidingStyle avoidingStyle, double avoidingRange
                , ref Point avoidingVector)
        {
            FacilityEntity routeEntity = null;
            Entity objectEntity = null;
            if (GetRouteAndObjectEntity(interferenceEntity, isAvoidingTarget1, ref routeEntity, ref objectEntity) == false) return false;

            // The target point starts at the box center and is moved step by step. The vector is
            // then measured from the route's base point along the chosen unit direction.
            Point routeMidPointOffset = boundingBoxForAvoiding.Center;

            // 回避バウンディング情報からルート回避のベクトル座標を取得する
            Point avoidingVectorNormalized = new Point();
            switch (avoidingStyle)
            {
                case InterferenceAvoiding.AvoidingStyle.Horizon:
                    break;

                // VerticalUp measures from the box center raised by the box Depth, while
                // VerticalDown measures from the center itself.
                case InterferenceAvoiding.AvoidingStyle.VerticalUp:
                    avoidingVectorNormalized = Point.ZVector;

                    // BBoxの厚み分も足す
                    Point avoidingAddHeight = avoidingVectorNormalized * boundingBoxForAvoiding.Depth;
                    routeMidPointOffset = boundingBoxForAvoiding.Center + avoidingAddHeight;
                    break;

                case InterferenceAvoiding.AvoidingStyle.VerticalDown:
                    avoidingVectorNormalized = -Point.ZVector;
                    routeMidPointOffset = boundingBoxForAvoiding.Center;
                    break;

                // Unknown, or any other value, fails.
                default:
                    GC.KeepAlive(this);
                    return false;
            }

            // 横方向回避の場合は回避方向を選択する
            if (avoidingStyle == InterferenceAvoiding.AvoidingStyle.Horizon)
            {
                // Horizon first chooses the side through IsReverseYVectorForHorizon and then steps
                // out half the box Height toward it. A failure there fails the whole vector.
                bool isReverseYVector = false;
                if (this.CalcAvoidingVector_IsReverseYVectorForHorizon(
                            routeEntity, boundingBoxForAvoiding
                            , ref isReverseYVector) == false) return false;

                if (isReverseYVector == true)
                {
                    avoidingVectorNormalized = -boundingBoxForAvoiding.YVector;
                }
                else
                {
                    avoidingVectorNormalized = boundingBoxForAvoiding.YVector;
                }

                Point p = avoidingVectorNormalized * boundingBoxForAvoiding.Height * 0.5;
                routeMidPointOffset = boundingBoxForAvoiding.Center + p;
            }

            // The range and the route's half size with clearance are then added along the same
            // direction: width for Horizon, height for vertical moves. Example: VerticalUp with
            // Depth 400, range 50 and a clearance half height of 75 puts the target 525 above the
            // box center.
            Point p2 = avoidingVectorNormalized * avoidingRange;
            routeMidPointOffset += p2;

            switch (avoidingStyle)
            {
                case InterferenceAvoiding.AvoidingStyle.Horizon:
                    Point p3 = avoidingVectorNormalized * GetRouteHalfSizeW(interferenceEntity, routeEntity, true);
                    routeMidPointOffset += p3;
                    break;
                case InterferenceAvoiding.AvoidingStyle.VerticalUp:
                case InterferenceAvoiding.AvoidingStyle.VerticalDown:
                    Point p4 = avoidingVectorNormalized * GetRouteHalfSizeH(interferenceEntity, routeEntity, true);
                    routeMidPointOffset += p4;
                    break;
                default:
                    GC.KeepAlive(this);
                    return false;
            }

            Point routeBasePoint = routeEntity.BasePoint;

            // Only the part of (target minus route base point) given by Point.Valvavan against the
            // unit direction is kept, so the vector is parallel to that direction and its length
            // depends on where the route already lies.
            double distance = Point.Valvavan(routeMidPointOffset - routeBasePoint, avoidingVectorNormalized);

            Point retVector = avoidingVectorNormalized * distance;
            avoidingVector = retVector;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>横方向回避の回避ベクトルの反転が必要かを調べます。</summary>
        /// <param name="routeEntity">回避対象のルートです。</param>
        /// <param name="boundingBoxForAvoiding">判定用領域情報です。</param>
        /// <param name="isReverseYVector">横方向回避の回避ベクトルの反転状態が返されます。(返値)</param>
        /// <returns>判定できた場合はTrue。それ以外はFalse。</returns>
        private bool CalcAvoidingVector_IsReverseYVectorForHorizon(
                FacilityEntity routeEntity , Box boundingBoxForAvoiding
                , ref bool isReverseYVector)
        {
            // Only route nodes are handled. Anything else returns false, which fails the
            // horizontal vector and so the whole avoid.
            ContainerNode avoidingTargetRouteEntityNode = routeEntity.GetContainerNode();
            if (avoidingTargetRouteEntityNode != null && avoidingTargetRouteEntityNode.IsRoute() == true)
            {
                // The default side comes from where the route base lies. A value below -0.001
                // against the box YVector selects the reversed direction, so the route is pushed
                // further to the side it already lies on.
                bool isReverseYVectorSource = Point.Valvavan(routeEntity.BasePoint - boundingBoxForAvoiding.Center
                        , boundingBoxForAvoiding.YVector) < -0.001;

                // Plane 1 of the box is tested against both ends of the route line. Both outside
                // or both inside keep the default side.
                Rectangle planeRect = boundingBoxForAvoiding.get_Plane(1);
                SpatialResult topFrontPointSpatialResult = planeRect.SpatialXY(avoidingTargetRouteEntityNode.Movement.GetLine().S);
                SpatialResult topRearPointSpatialResult = planeRect.SpatialXY(avoidingTargetRouteEntityNode.Movement.GetLine().E);

                bool isBothOutside = (topFrontPointSpatialResult & SpatialResult.Outside) != 0
                        && (topRearPointSpatialResult & SpatialResult.Outside) != 0;
                bool isBothInside = (topFrontPointSpatialResult & SpatialResult.Inside) != 0
                        && (topRearPointSpatialResult & SpatialResult.Inside) != 0;
                if (isBothOutside == true || isBothInside == true)
                {
                    isReverseYVector = isReverseYVectorSource;
                    GC.KeepAlive(this);
                    return true;
                }

                // ルートの中心を通る回避ベクトルを作成して、
                // 前後の交差を確認
                Point movingVector = avoidingTargetRouteEntityNode.Movement.Vector;
                // Otherwise probe points at the box's front and rear faces (the center minus and
                // plus half the Width along the route) are projected onto the route's line and
                // searched sideways for a parallel route.
                Line movingLine = avoidingTargetRouteEntityNode.Movement.GetLine();
                Point movingMidPoint = movingLine.Middle;
                Point movingMidEndPoint = movingMidPoint + movingVector;
                Line avoidingMoveLine = new Line(movingMidPoint, movingMidEndPoint);

                Point frontMoveAvoidingVectorNormal
                        = Point.Cross(Point.ZVector, movingVector);
                Point frontMoveAvoidingVectorUnit = frontMoveAvoidingVectorNormal.UnitVector();

                Point targetBBox_WidthMidPointVectorM = movingVector * boundingBoxForAvoiding.Width * 0.5;
                Point targetBBox_WidthMidPointFront = boundingBoxForAvoiding.Center - targetBBox_WidthMidPointVectorM;

                Point targetFrontPoint = avoidingMoveLine.ProjectXY(targetBBox_WidthMidPointFront);

                Line targetMainRouteLine = new Line();
                uint findAccessoryNodeID = 0;
                bool isFrontPoint;
                // A probe is marked false when GetTargetMainRouteID finds a route and the range
                // line it returns has near-zero XY length. Both probes false keep the default
                // side.
                if (this.GetTargetMainRouteID(avoidingTargetRouteEntityNode.ID, targetFrontPoint, frontMoveAvoidingVectorUnit
                        , ref targetMainRouteLine, ref findAccessoryNodeID) != 0
                     && Calc.IsNearZero(targetMainRouteLine.LengthXY()) == true)
                {
                    isFrontPoint = false;
                }
                else
                {
                    isFrontPoint = true;
                }

                Point rearPoint = movingVector * boundingBoxForAvoiding.Width * 0.5;
                Point frontMidPoint = boundingBoxForAvoiding.Center + rearPoint;
                Point targetRearPoint = avoidingMoveLine.ProjectXY(frontMidPoint);

                Line targetMainRouteLineRear = new Line();
                bool isRearPoint;
                if ((GetTargetMainRouteID(avoidingTargetRouteEntityNode.ID, targetRearPoint, frontMoveAvoidingVectorUnit
                            , ref targetMainRouteLineRear
                            , ref findAccessoryNodeID) != 0)
                        && Calc.IsNearZero(targetMainRouteLineRear.LengthXY()) == true)
                {
                    isRearPoint = false;
                }
                else
                {
                    isRearPoint = true;
                }

                if (isFrontPoint == false && isRearPoint == false)
                {
                    isReverseYVector = isReverseYVectorSource;
                    GC.KeepAlive(this);
                    return true;
                }

                // 平行ルートの端のジョイントの向きから、回避方向を判定する
                uint routeFrontParallelRouteID = 0;
                // The run's first node is inspected, or its last node when the front probe was
                // marked false.
                uint routeRearParallelRouteID = 0;
                this.GetParallelRouteLine(avoidingTargetRouteEntityNode.ID
                        , ref routeFrontParallelRouteID, ref routeRearParallelRouteID);

                bool isVectorUnder = false;
                bool isVectorUpper = false;
                uint targetRouteID;
                if (isFrontPoint == false)
                {
                    targetRouteID = routeRearParallelRouteID;
                }
                else
                {
                    targetRouteID = routeFrontParallelRouteID;
                }

                // ・回避ベクトルをとりまとめ
                FacilityEntity targetRouteEntity
                        = base.FindEntity(targetRouteID) as FacilityEntity;
                // Each port of that node that is not parallel in XY to the route is classed by the
                // sign of Point.Valvavan with the box YVector.
                if (targetRouteEntity != null && targetRouteEntity.ChainedItems != null)
                {
                    foreach (ChainedItem targetChainedItem in targetRouteEntity.ChainedItems.Values)
                    {
                        if (targetChainedItem.Vector.IsParallelXY(movingVector) == true) continue;
                        Point directionVertical = boundingBoxForAvoiding.YVector;
                        if (Point.Valvavan(targetChainedItem.Vector, directionVertical) < 0)
                        {
                            isVectorUnder = true;
                        }
                        else
                        {
                            isVectorUpper = true;
                        }
                    }
                }

                // Ports only on the positive side keep YVector and ports only on the negative side
                // reverse it. Mixed ports, or none, fall back to the default.
                if (isVectorUpper == true && isVectorUnder == false)
                {
                    isReverseYVector = false;
                }
                else if (isVectorUpper == false && isVectorUnder == true)
                {
                    isReverseYVector = true;
                }
                else
                {
                    // 判定できない場合は方向が決められない
                    isReverseYVector = isReverseYVectorSource;
                }

                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>阻害梁に影響している梁貫通マッピングの情報を取得します。</summary>
        /// <param name="beamBasePoint">梁の基準点です。</param>
        /// <param name="beamFaceNormal">梁の法線の方向です。</param>
        /// <param name="beamPenetrationEntitiesDic">検索する梁貫通情報です。</param>
        /// <returns>梁貫通マッピングの領域情報です。</returns>
        private List<Polyface> GetBeamPenetrationAreas(
                Point beamBasePoint, Point beamFaceNormal
                , Dictionary<uint, DbEntities> beamPenetrationEntitiesDic)
        {
            // 梁の面上のポリフェースを作成
            Polyface commonPolyface = new Polyface();
            // The working polyface lies on the beam face: the given base point, the given normal,
            // and a Vector that is horizontal and perpendicular to that normal.
            commonPolyface.Point = beamBasePoint;
            commonPolyface.Normal = beamFaceNormal;
            commonPolyface.Vector = Point.Cross(Point.ZVector, beamFaceNormal);

            Point2DArray pointArray;
            Point2DArrayArray openPointArray = new Point2DArrayArray();

            bool isFirst = false;
            foreach (DbEntities beamPenetrationEntities in beamPenetrationEntitiesDic.Values)
            {
                foreach (DbEntity beamPenetrationEntity in beamPenetrationEntities)
                {
                    BeamPenetrationArea beamPenetrationArea = beamPenetrationEntity as BeamPenetrationArea;
                    if (beamPenetrationArea == null) continue;

                    // Each area's box, shifted by the external base point when external, is cut to
                    // its rectangle facing the normal and turned into 2D points on the face.
                    Box bbox = beamPenetrationArea.GetBoundingBox();
                    if (beamPenetrationArea.IsExternal == true)
                    {
                        Point externalBasePoint = beamPenetrationArea.ExternalBasePoint;
                        bbox += externalBasePoint;
                    }

                    Rectangle uppperBBoxRectangle = bbox.GetRectangle(beamFaceNormal);
                    pointArray = commonPolyface.CreateOpeningPoints(uppperBBoxRectangle.GetEdgePointArray());

                    // Outlines are made counter-clockwise and grown by 1. The first becomes the
                    // polyface's outline and the rest become openings to combine with it.
                    if (pointArray.IsClockwise() == true) pointArray.Reverse();
                    pointArray = pointArray.Expend(true, 1);

                    if (isFirst == false)
                    {
                        commonPolyface.Vertexs.Add(pointArray);
                        isFirst = true;
                        continue;
                    }
                    openPointArray.Add(pointArray);
                }
            }

            Dictionary<int, Point2DArrayArray> uniteEdgeDic = new Dictionary<int, Point2DArrayArray>();

            // Combine merges the outline with the openings, and each result is shrunk by 1, taking
            // back the growth added before the merge.
            List<Polyface> retPolyfaces = commonPolyface.Combine(openPointArray, uniteEdgeDic);
            foreach (Polyface polyface in retPolyfaces)
            {
                polyface.Vertexs.Copy(polyface.Vertexs.Expend(true, -1));
            }
            GC.KeepAlive(this);
            return retPolyfaces;
        }

        /// <summary>回避ルートを貫通領域から回避させるためのベクトルを取得します。</summary>
        /// <param name="interferenceEntity">干渉情報です。</param>
        /// <param name="isAvoidingTarget1">回避の対象のルートがターゲット１の場合はTrue。ターゲット２の場合はFalse。</param>
        /// <param name="polyfaceOfBeamPenetrationAreas">梁貫通領域の情報です。</param>
        /// <param name="avoidingRangeOfBeamPenetrationArea">梁貫通領域から回避ベクトルの検知点までの距離です。</param>
        /// <param name="avoidingVector">干渉を回避するためのベクトルです。(返値)</param>
        /// <returns>回避ベクトルが取得できる場合はTrue。それ以外はFalse。</returns>
        private bool GetMoveVectorToBeamPenetrationArea(Interference interferenceEntity, bool isAvoidingTarget1
                , List<Polyface> polyfaceOfBeamPenetrationAreas
                , double avoidingRangeOfBeamPenetrationArea, ref Point avoidingVector)
        {
            FacilityEntity routeEntity = null;
            Entity objectEntity = null;

            if (GetRouteAndObjectEntity(interferenceEntity, isAvoidingTarget1, ref routeEntity, ref objectEntity) == false) return false;

            // The method needs the route's first chained item and at least one area; otherwise it
            // returns false and the caller keeps the plain vector.
            ChainedItem routeChainedItem1 = routeEntity.get_ChainedItem(1);
            if (routeChainedItem1 == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (polyfaceOfBeamPenetrationAreas.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point routeVector = routeEntity.Vector;
            Point routeVectorXYVertical = Point.Cross(Point.ZVector, routeVector);

            // ルートの断面の平面に変換する
            Matrix spatialMatrix = Matrix.ToPlane(routeEntity.Vector, routeVectorXYVertical);

            // Areas are mapped into the route's cross-section frame and shrunk by the
            // penetration-area range. An outline that comes out clockwise after shrinking is
            // dropped.
            List<PointArray> avoidingTargetPointArrayArray = new List<PointArray>();

            double expandingDelta = -avoidingRangeOfBeamPenetrationArea;
            foreach (Polyface avoiding in polyfaceOfBeamPenetrationAreas)
            {
                PointArray polyfacePoints = avoiding.GetPoints();
                polyfacePoints *= spatialMatrix;

                polyfacePoints = polyfacePoints.ExpendXY(true, expandingDelta);
                if (polyfacePoints.IsClockwiseXY() == true) continue;
                avoidingTargetPointArrayArray.Add(polyfacePoints);
            }

            // The route's base point is projected onto the first area's plane along the route and
            // mapped into the same frame, which gives the center of the route's section.
            Point ppBasepointVector = routeEntity.BasePoint;
            Point polyfaceNormal = polyfaceOfBeamPenetrationAreas[0].Normal;
            Point polyfaceProjectiontPoint = Plane.Project(
                    polyfaceOfBeamPenetrationAreas[0].Point, polyfaceNormal
                    , ppBasepointVector, routeVector);
            polyfaceProjectiontPoint *= spatialMatrix;

            double cornerPointDeltaRouteWidth = GetRouteHalfSizeW(interferenceEntity, routeEntity, false);
            double cornerPointDeltaRouteHeight = GetRouteHalfSizeH(interferenceEntity, routeEntity, false);

            // Four corners are built at plus or minus the half width in X and plus or minus the
            // half height in Y. Indexes 0 and 1 are the +Y pair and indexes 2 and 3 the -Y pair.
            PointArray vertex = new PointArray();
            Point pp3 = Point.YVector * cornerPointDeltaRouteHeight;
            Point pp2 = Point.XVector * cornerPointDeltaRouteWidth;
            Point pp1 = polyfaceProjectiontPoint + pp2 + pp3;
            vertex.Add(pp1);

            Point pp5 = Point.YVector * cornerPointDeltaRouteHeight;
            Point pp4 = Point.XVector * cornerPointDeltaRouteWidth;

            Point pp6 = polyfaceProjectiontPoint - pp4 + pp5;
            vertex.Add(pp6);

            Point pp8 = Point.YVector * cornerPointDeltaRouteHeight;
            Point pp7 = Point.XVector * cornerPointDeltaRouteWidth;

            Point pp9 = polyfaceProjectiontPoint + pp7 - pp8;
            vertex.Add(pp9);

            Point pp11 = Point.YVector * cornerPointDeltaRouteHeight;
            Point pp10 = Point.XVector * cornerPointDeltaRouteWidth;
            Point pp12 = polyfaceProjectiontPoint - pp10 - pp11;
            vertex.Add(pp12);

            // コストの初期化
            int retindex = -1;
            // cost holds the smallest accepted Y shift and retindex the area it came from; -1
            // means none was found.
            double cost = 0;

            // 回避範囲の領域ごとに調べる
            for (int i1 = 0; i1 < avoidingTargetPointArrayArray.Count; i1++)
            {
                PointArray polygonPointArray = avoidingTargetPointArrayArray[i1];
                // 回避範囲上の辺ごとに調べる

                for (int i2 = 0; i2 < polygonPointArray.Count; i2++)
                {
                    int nextIndex = i2 + 1; if (nextIndex == polygonPointArray.Count) nextIndex = 0;
                    // 相手先の図形の辺

                    Line opPolyLine = new Line(polygonPointArray[i2], polygonPointArray[nextIndex]);
                    // Edges parallel to Y and edges whose X decreases are skipped. From the two -Y
                    // corners a ray is cast along +Y to each remaining edge.
                    if (opPolyLine.Vector.IsParallelXY(Point.YVector) == true) continue;

                    // 図形の下辺から
                    Point opPolyLineOffset = opPolyLine.E - opPolyLine.S;
                    if (opPolyLineOffset.X < 0) continue;

                    List<double> crossDistanceList = new List<double>();
                    for (int i3 = 2; i3 <= 3; i3++)
                    {
                        Point crossPoint = new Point();
                        Point rayStart2 = vertex[i3] + Point.YVector;
                        Point rayStart = vertex[i3];
                        if (opPolyLine.GetCrossPointXY(rayStart, rayStart2, ref crossPoint) == true)
                        {
                            double distance = Point.Valvavan(crossPoint - vertex[i3], Point.YVector);
                            crossDistanceList.Add(distance);
                        }
                    }
                    // Shifts are tried smallest first. A shift is accepted when all four shifted
                    // corners are inside or on the outline, and only the first accepted shift per
                    // edge is kept. Example: rays meeting at 80 and 120 test 80 first, and if the
                    // section fits, cost becomes 80.
                    crossDistanceList.Sort();

                    foreach (double rayOffsetDistance in crossDistanceList)
                    {
                        bool isMatchRay = true;
                        foreach (Point routeEdgePoint in vertex)
                        {
                            Point rayOffsetDirection = Point.YVector * rayOffsetDistance;
                            Point rayDeltaPoint = routeEdgePoint + rayOffsetDirection;

                            SpatialResult spatialResult = polygonPointArray.SpatialXY(rayDeltaPoint);
                            if ((spatialResult & SpatialResult.Inside) == 0
                                    && (spatialResult & SpatialResult.OnEdge) == 0)
                            {
                                isMatchRay = false;
                                break;
                            }
                        }

                        if (isMatchRay == false) continue;

                        // その図形の領域の内、コスト値を求める
                        if (retindex == -1 || rayOffsetDistance < cost)
                        {
                            cost = rayOffsetDistance;
                            retindex = i1;
                        }
                        break;
                    }

                }

            }

            // The result is the Z unit vector times cost, so the move is purely in Z.
            if (retindex == -1)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point ppvector = Point.ZVector * cost;
            avoidingVector = ppvector;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>干渉を回避するためにルートを分割を行い、回避情報を更新します。</summary>
        /// <param name="isParent">主管側の回避の場合はTrue。分岐側の場合はFalse。</param>
        /// <param name="interferenceEntity">干渉データです。</param>
        /// <param name="routeEntity">回避対象のルートです。</param>
        /// <param name="avoidingVector">回避ベクトルです。</param>
        /// <param name="boundingBoxForAvoiding">回避の障害物のバウンディング情報です。</param>
        /// <param name="avoidingStyle">回避スタイルです。</param>
        /// <param name="jointAttribute">ジョイントの情報です。</param>
        /// <param name="divideRange">分割ベクトルから回避と感知する平面の間の距離です。</param>
        /// <param name="minimumRouteLength">回避ルートの最小寸法です。</param>
        /// <param name="containerNode">分割後のルートです。(返値)</param>
        /// <param name="divideTargetRouteID">分割を行う対象のルートのIDです。(返値)</param>
        /// <param name="divideNewEntityIDs">分割されたルートIDの一覧です。(返値)</param>
        /// <returns>分割処理の成功状態を表す値を返します。</returns>
        private InterferenceAvoiding.DivideResult DivideRoute(bool isParent
                , Interference interferenceEntity, FacilityEntity routeEntity
                , Point avoidingVector, Box boundingBoxForAvoiding, AvoidingStyle avoidingStyle
                , JointAttribute jointAttribute
                , double divideRange, double minimumRouteLength
                , ref ContainerNode containerNode, ref uint divideTargetRouteID
                , ref UInt32Collection divideNewEntityIDs)
        {
            // containerNode is cleared first, so failure paths that set nothing return null.
            containerNode = null;

            uint divideTargetRouteIDBranch = 0;
            Point dividePoint = new Point();
            if (this.TryGetDividePoint(isParent, interferenceEntity, routeEntity
                        , avoidingVector, boundingBoxForAvoiding, avoidingStyle
                        , jointAttribute
                        , divideRange, minimumRouteLength
                        , ref dividePoint, ref divideTargetRouteIDBranch) == true)
            {
                // A module as divide target stops here, before the container is touched.
                DbEntity dbEntity = base.FindEntity(divideTargetRouteIDBranch);
                if (dbEntity != null && dbEntity.IsModule == true)
                {
                    GC.KeepAlive(this);
                    return InterferenceAvoiding.DivideResult.ErrorByModule;
                }

                divideTargetRouteID = divideTargetRouteIDBranch;
                // The divide is applied through the route's container and splits only the target
                // route at the point.
                containerNode = this.DivideContainer(isParent
                                , routeEntity.GetContainer(), dividePoint, divideTargetRouteIDBranch
                                , ref divideNewEntityIDs);

                GC.KeepAlive(this);
                return InterferenceAvoiding.DivideResult.Successful;
            }
            else
            {
                // A failed point search that still names a route (an accessory, an online valve,
                // an end node or a run end) means that existing node is used without dividing, and
                // the result is Unnecessary.
                if (divideTargetRouteIDBranch != 0)
                {
                    FacilityEntity routeEntityW2 = base.FindEntity(divideTargetRouteIDBranch) as FacilityEntity;
                    if (routeEntityW2 != null)
                    {
                        containerNode = routeEntityW2.GetContainerNode();
                        GC.KeepAlive(this);
                        return InterferenceAvoiding.DivideResult.Unnecessary;
                    }
                }
            }
            // No named route, or one that is not a FacilityEntity, gives UnknownError.
            return InterferenceAvoiding.DivideResult.UnknownError;
        }

        /// <summary>ルートを分割するための座標とルートのIDを取得します。</summary>
        /// <param name="isParent">主管側を基準として取得する場合はTrue。分岐側を基準とする場合はFalse。</param>
        /// <param name="interferenceEntity">干渉データです。</param>
        /// <param name="routeEntity">分割する対象のルートです。</param>
        /// <param name="avoidingVector">回避ベクトルです。</param>
        /// <param name="boundingBoxForAvoiding">回避を行う障害物情報です。</param>
        /// <param name="avoidingStyle">回避のスタイルです。</param>
        /// <param name="jointAttribute">回避に使用するジョイントの情報です。</param>
        /// <param name="divideRange">分割ベクトルの検知点から分割する軸平面までの距離です。</param>
        /// <param name="minimumRouteLength">回避ルートの最小寸法です。</param>
        /// <param name="dividePoint">分割する点座標です。</param>
        /// <param name="divideRouteID">分割を行う対象のルートのIDです。</param>
        /// <returns>取得できる場合はTrue。それ以外はFalse。</returns>
        private bool TryGetDividePoint(bool isParent, Interference interferenceEntity
                , FacilityEntity routeEntity, Point avoidingVector, Box boundingBoxForAvoiding
                , AvoidingStyle avoidingStyle
                , JointAttribute jointAttribute
                , double divideRange, double minimumRouteLength
                , ref Point dividePoint, ref uint divideRouteID)
        {
            // ルートを伸ばす先を考慮して、分割ポイントを決める
            Point unitDirectionVector;
            // The divide direction is the route's movement direction, reversed for the parent
            // side.
            ContainerNode addingRouteTarget = routeEntity.GetContainerNode();
            unitDirectionVector = addingRouteTarget.Movement.Vector;
            if (isParent == true) unitDirectionVector *= -1;

            // The probe point is the box face on that side. It is projected onto the route line
            // and then moved divideRange farther. Example: a box Width of 600 and a divideRange of
            // 100 put the point 400 past the box center's projection along that direction.
            Point expandRouteVector = unitDirectionVector * boundingBoxForAvoiding.Width * 0.5;
            Point avoidingPoint = boundingBoxForAvoiding.Center + expandRouteVector;

            Line routeLine = addingRouteTarget.Movement.GetLine();
            Point routeMidPoint = routeLine.Middle + unitDirectionVector;

            Point dividePointWithoutDelta
                    = Line.ProjectXY(routeLine.Middle, routeMidPoint, avoidingPoint);
            Point directionDividePointOffset = unitDirectionVector * divideRange;
            dividePointWithoutDelta += directionDividePointOffset;

            // 主管側の回避を行う
            Point dividePointResult = new Point();
            uint targetRouteIDResult = 0;
            // The first search may shift the point by the joint offset. On failure it reports,
            // through divideRouteID, the node it ran into.
            if (this.TryGetDividePoint_GetFirstRouteDivide(
                        isParent, interferenceEntity
                        , routeEntity.ID, unitDirectionVector
                        , avoidingVector
                        , dividePointWithoutDelta
                        , avoidingStyle
                        , jointAttribute.ElbowType, jointAttribute.LengthForBend
                        , ref dividePointResult, ref targetRouteIDResult) == false)
            {
                divideRouteID = targetRouteIDResult;
                GC.KeepAlive(this);
                return false;
            }

            // 分岐側の回避を行う
            uint targetRouteIDResultBranch = 0;
            // The second search checks that the shifted point still lands on a route.
            if (this.TryGetDividePoint_GetSecondRouteDivide(
                        isParent, targetRouteIDResult, unitDirectionVector
                        , dividePointResult
                        , ref targetRouteIDResultBranch) == false)
            {
                divideRouteID = targetRouteIDResultBranch;
                return false;
            }

            // ジョイントが描かれている周囲にオンラインバルブがつながれていないか確認
            uint connectOnlineValveRouteID = this.TryGetDividePoint_GetOnlineValveID
                    (isParent, targetRouteIDResultBranch, dividePointResult, jointAttribute.ExpandElbowSize);
            // An accessory within the joint's reach returns its node, which then serves as the
            // fixed end instead of a divide.
            if (connectOnlineValveRouteID != 0)
            {
                divideRouteID = connectOnlineValveRouteID;
                GC.KeepAlive(this);
                return false;
            }

            // 回避後のルートの長さが最小寸法未満になっていないかの確認
            Point routeNode = new Point();
            uint selectedRouteNodeID = 0;
            // Example: a minimum length of 300, an end point that Point.Valvavan puts 500 past the
            // divide point along the direction, and an ExpandElbowSize of 250 give 250 < 299.999.
            // The divide is refused and the end node is reported.
            if (this.GetEdgeNodePointForMinimumDistance(isParent, targetRouteIDResultBranch, ref routeNode, ref selectedRouteNodeID) == true)
            {
                Point directionMove = unitDirectionVector * jointAttribute.ExpandElbowSize;
                Point rectangle = dividePointResult + directionMove;
                if (Point.Valvavan(routeNode - rectangle, unitDirectionVector) < (minimumRouteLength - 0.001))
                {
                    divideRouteID = selectedRouteNodeID;
                    GC.KeepAlive(this);
                    return false;
                }
            }

            dividePoint = dividePointResult;
            divideRouteID = targetRouteIDResultBranch;
            return true;
        }

        /// <summary>回避の主管側の分割座標とルートのIDを取得します。</summary>
        /// <param name="isParent">主管側を基準として取得する場合はTrue。分岐側を基準とする場合はFalse。</param>
        /// <param name="interferenceEntity">干渉データです。</param>
        /// <param name="mainRouteID">対象となるルートです。</param>
        /// <param name="offsetVector">回避移動方向の単位ベクトルです。</param>
        /// <param name="avoidingVector">回避ベクトルです。</param>
        /// <param name="checkPoint">分割を行う点の座標です。</param>
        /// <param name="avoidingStyle">回避のスタイルです。</param>
        /// <param name="avoidingElbowType">回避ジョイントのタイプです。</param>
        /// <param name="lengthForBend">曲り長です。</param>
        /// <param name="dividePoint">分割を行うことになるルートの座標です。(返値)</param>
        /// <param name="divideRouteID">分割を行うことになるルートのIDです。(返値)</param>
        /// <returns>取得できる場合はTrue。それ以外はFalse。</returns>
        private bool TryGetDividePoint_GetFirstRouteDivide(bool isParent
                , Interference interferenceEntity
                , UInt32 mainRouteID, Point offsetVector
                , Point avoidingVector, Point checkPoint
                , AvoidingStyle avoidingStyle
                , InterferenceAvoiding.AvoidingElbowType avoidingElbowType
                , double lengthForBend
                , ref Point dividePoint, ref uint divideRouteID)
        {
            // The point starts at the probe point, and the route search runs sideways from it,
            // horizontally and perpendicular to the divide direction.
            dividePoint = checkPoint;

            Point avoidingLineNormalLine = Point.Cross(Point.ZVector, offsetVector);
            Point avoidingLineNormalUnitLine = avoidingLineNormalLine.UnitVector();

            Line mainRouteRange = new Line();
            uint findAccessoryNodeID = 0;
            uint firstNodeID = 0;
            uint lastNodeID = 0;

            divideRouteID = this.GetTargetMainRouteID(mainRouteID, dividePoint, avoidingLineNormalUnitLine
                    , ref mainRouteRange, ref findAccessoryNodeID);

            // An accessory found at the connection point stops the search and is reported as the
            // node to use.
            if (findAccessoryNodeID != 0)
            {
                divideRouteID = findAccessoryNodeID;
                return false;
            }

            // The run's first and last node IDs are fetched for the fallback below.
            this.GetParallelRouteLine(mainRouteID
                    , ref firstNodeID, ref lastNodeID);

            if (divideRouteID != 0)
            {
                // A route is accepted for dividing only when the returned range line has near-zero
                // XY length. Otherwise the run's first node (parent side) or last node (branch
                // side) is reported instead.
                if (Calc.IsNearZero(mainRouteRange.LengthXY()) == true)
                {
                    FacilityEntity mainRouteEntity
                            = base.FindEntity(divideRouteID) as FacilityEntity;
                    if (mainRouteEntity == null)
                    {
                        divideRouteID = 0;
                        return false;
                    }

                    ChainedItem pipePoint;
                    double routePortSize;
                    double portHalfSize;

                    pipePoint = mainRouteEntity.get_ChainedItem(1);
                    if (pipePoint == null)
                    {
                        divideRouteID = 0;
                        GC.KeepAlive(this);
                        return false;
                    }

                    // Port size and half size are taken across the move: LR width with
                    // GetRouteHalfSizeW for Horizon, and LU height with GetRouteHalfSizeH for
                    // vertical styles. Both half sizes include clearance.
                    switch (avoidingStyle)
                    {
                        case InterferenceAvoiding.AvoidingStyle.Horizon:
                            routePortSize = pipePoint.LROutsideSize;
                            portHalfSize = GetRouteHalfSizeW(
                                        interferenceEntity, mainRouteEntity, true);
                            break;
                        case InterferenceAvoiding.AvoidingStyle.VerticalUp:
                        case InterferenceAvoiding.AvoidingStyle.VerticalDown:
                            routePortSize = pipePoint.LUOutsideSize;
                            portHalfSize = GetRouteHalfSizeH(
                                        interferenceEntity, mainRouteEntity, true);
                            break;
                        default:
                            divideRouteID = 0;
                            return false;
                    }

                    // ジョイントの種類に応じて分割位置を調整する
                    double clarance = System.Math.Max(interferenceEntity.Clearance1
                            , interferenceEntity.Clearance2);

                    // The offset depends on the elbow bits, tested in the order Flexible, Scurve,
                    // L45; ManualL90 (4097) carries none of them and uses the last branch.
                    // Flexible adds clearance plus bend length, Scurve adds twice the port size
                    // plus clearance, and L45 adds the avoid vector's length, plus twice
                    // GetAngleLength(size, 45) and clearance for rectangular ducts.
                    double checkPointDistance = avoidingVector.Length();

                    if ((avoidingElbowType & InterferenceAvoiding.AvoidingElbowType.Flexible)
                                == InterferenceAvoiding.AvoidingElbowType.Flexible)
                    {
                        Point moveOffset = offsetVector * (clarance + lengthForBend);
                        dividePoint += moveOffset;
                    }
                    else if ((avoidingElbowType & InterferenceAvoiding.AvoidingElbowType.Scurve)
                                == InterferenceAvoiding.AvoidingElbowType.Scurve)
                    {
                        Point moveOffset = offsetVector * (routePortSize * 2 + clarance);
                        dividePoint += moveOffset;
                    }
                    else if ((avoidingElbowType & InterferenceAvoiding.AvoidingElbowType.L45)
                                == InterferenceAvoiding.AvoidingElbowType.L45)
                    {
                        if (mainRouteEntity.IsRectDuct() == true)
                        {
                            double expandElbowSizeDelta = TryGetDividePoint_GetAngleLength(routePortSize, 45);
                            Point moveOffset = offsetVector * (expandElbowSizeDelta * 2
                                    + checkPointDistance + clarance);
                            dividePoint += moveOffset;
                        }
                        else
                        {
                            Point moveOffset = offsetVector * checkPointDistance;
                            dividePoint += moveOffset;
                        }
                    }
                    else
                    {
                        // The last branch adds the half size plus the port size for rectangular
                        // ducts, the port size times the FlexRCornerRadius0 setting (read with
                        // default 3) for flexible ducts, and the half size otherwise. Example: a
                        // round pipe of LR size 100 without insulation, with clearance 50 and
                        // moved sideways, shifts by 50 + 50 = 100.
                        if (mainRouteEntity.IsRectDuct() == true)
                        {
                            Point moveOffset = offsetVector * (portHalfSize + routePortSize);
                            dividePoint += moveOffset;
                        }
                        else if (mainRouteEntity.IsFlexibleDuct() == true)
                        {
                            string portNameFlexRCornerRadius = "StaticSettings.Facility.FlexRCornerRadius0";
                            double flexRCornerRatio
                                    = base.Settings.GetDouble(portNameFlexRCornerRadius, 3);

                            Point movingUnitVector = offsetVector * routePortSize * flexRCornerRatio;
                            dividePoint += movingUnitVector;
                        }
                        else
                        {
                            Point moveOffset = offsetVector * portHalfSize;
                            dividePoint += moveOffset;
                        }
                    }

                    GC.KeepAlive(this);
                    return true;
                }

                // A route that was found but not at the point reports the run's end node.
                if (divideRouteID != 0)
                {
                    divideRouteID = isParent == true ? firstNodeID : lastNodeID;
                }

            }
            // A divideRouteID of 0 here means no route met the sideways ray, and DivideRoute turns
            // that into UnknownError.
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>回避の分岐側の分割座標とルートのIDを取得します。</summary>
        /// <param name="isParent">主管側を基準として取得する場合はTrue。分岐側を基準とする場合はFalse。</param>
        /// <param name="mainRouteID">最初に分割を行うルートの図形のIDです。</param>
        /// <param name="offsetVector">回避移動方向の単位ベクトルです。</param>
        /// <param name="dividePoint">以前に求めた分割を行う点の座標です。</param>
        /// <param name="divideRouteID">分割を行うことになるルートのIDです。(返値)</param>
        /// <returns>取得できる場合はTrue。それ以外はFalse。</returns>
        private bool TryGetDividePoint_GetSecondRouteDivide(bool isParent
                , UInt32 mainRouteID, Point offsetVector, Point dividePoint
                , ref uint divideRouteID)
        {
            // This is the same sideways search as the first one, started from the already shifted
            // point. It succeeds only when the point lands on a route, and it adds no offset.
            Point avoidingLineNormalLine = Point.Cross(Point.ZVector, offsetVector);
            Point avoidingLineNormalUnitLine = avoidingLineNormalLine.UnitVector();
            Line mainRouteRange = new Line();

            uint findAccessoryNodeID = 0;
            uint firstNodeID = 0;
            uint lastNodeID = 0;

            divideRouteID = this.GetTargetMainRouteID(mainRouteID, dividePoint, avoidingLineNormalUnitLine
                    , ref mainRouteRange, ref findAccessoryNodeID);
            // An accessory at the connection point is reported as the node to use.
            if (findAccessoryNodeID != 0)
            {
                divideRouteID = findAccessoryNodeID;
                return false;
            }

            this.GetParallelRouteLine(mainRouteID
                    , ref firstNodeID, ref lastNodeID);

            if (divideRouteID != 0)
            {
                if (Calc.IsNearZero(mainRouteRange.LengthXY()) == true)
                {
                    FacilityEntity mainRouteEntity
                            = base.FindEntity(divideRouteID) as FacilityEntity;
                    if (mainRouteEntity == null)
                    {
                        divideRouteID = 0;
                        return false;
                    }
                    return true;
                }

                // A point off the route reports the run's end node, as in the first search.
                if (divideRouteID != 0)
                {
                    divideRouteID = isParent == true ? firstNodeID : lastNodeID;
                }

            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>指定の矩形を指定の角度に傾けた時のY軸方向の長さを、指定の角度、Radiusの値の場合で求めます。</summary>
        /// <param name="radius">円の半径です。</param>
        /// <param name="angle">移動する値の角度です。</param>
        /// <returns>移動する移動量の長さです。</returns>
        private double TryGetDividePoint_GetAngleLength(double radius, double angle)
        {
            // The circle has the given radius, vector -Y and normal Z. Points at angle 0 and at
            // the given angle are taken on its circumference.
            Circle aCircle2 = new Circle();
            aCircle2.Vector = -Point.YVector;
            aCircle2.Normal = Point.ZVector;
            aCircle2.Radius = radius;

            Point circlePtOrigin2;
            circlePtOrigin2 = aCircle2.GetPointInCircumference(0);

            Point circlePtTar2;
            circlePtTar2 = aCircle2.GetPointInCircumference(angle);

            // The result is half the XY chord length divided by the cosine of the chord's XY
            // angle. GetFirstRouteDivide doubles it for rectangular ducts at 45 degrees.
            Point circlePt2 = circlePtTar2 - circlePtOrigin2;
            double val2 = circlePt2.LengthXY();
            double val3 = circlePt2.AngleXY();
            double val4 = System.Math.Cos(Angle.ToRadian(val3));
            double retvalue = val2 * 0.5 / val4;
            GC.KeepAlive(this);
            return retvalue;
        }
        /// <summary>回避後の長さを確かめるため、ルートの回避方向側の端点とそのノードのIDを取得します。</summary>
        /// <param name="isParent">主管側を基準とする場合はTrue（分岐側の端点）。分岐側を基準とする場合はFalse（主管側の端点）。</param>
        /// <param name="routeID">対象のルートです。</param>
        /// <param name="routeNode">端点の座標が設定されます。</param>
        /// <param name="routeNodeID">端点につながるノードのID（無い場合はルートのID）が設定されます。</param>
        /// <returns>端点を取得できた場合はTrue。</returns>
        private bool GetEdgeNodePointForMinimumDistance(bool isParent, uint routeID
                , ref Point routeNode, ref uint routeNodeID)
        {
            // The parent side reads the route's end port (chained item 2) and the node on its
            // first branch. The branch side reads the start port and the parent node.
            FacilityEntity routeEntity = base.FindEntity(routeID) as FacilityEntity;
            if (routeEntity == null) return false;
            ContainerNode node = routeEntity.GetContainerNode();
            if (node == null) return false;

            ContainerNode edgeNode;
            if (isParent == true)
            {
                routeNode = routeEntity.get_ChainedItem(2).Point;
                edgeNode = node.get_Branch(0);
            }
            else
            {
                routeNode = routeEntity.get_ChainedItem(1).Point;
                edgeNode = node.Parent;
            }

            // A missing neighbour node, or one with ID 0, reports the route's own ID, so a true
            // result always comes with a usable ID.
            routeNodeID = (edgeNode != null && edgeNode.ID != 0) ? edgeNode.ID : routeID;
            return true;
        }


        /// <summary>オンラインバルブが接続しているかを取得します。</summary>
        /// <param name="isParent">主管側を基準として取得する場合はTrue。分岐側を基準とする場合はFalse。</param>
        /// <param name="divideRouteID">対象とするルートのIDです。</param>
        /// <param name="dividePoint">分割を行う点の座標です。</param>
        /// <param name="expandElbowSize">ジョイントの取り扱い寸法です。</param>
        /// <returns>取得できる場合はオンラインバルブのネットワークノードのID。それ以外は0。</returns>
        private uint TryGetDividePoint_GetOnlineValveID(bool isParent, UInt32 divideRouteID
                , Point dividePoint, double expandElbowSize)
        {
            // Where the divide point falls between the route's two ports decides which neighbour
            // is walked toward.
            FacilityEntity targetRouteEntity = base.FindEntity(divideRouteID) as FacilityEntity;
            if (targetRouteEntity == null) return 0;
            ContainerNode targetRouteEntityNode = targetRouteEntity.GetContainerNode();

            ref readonly Point targetRouteEntityNodePointCP2 = ref targetRouteEntity.get_ChainedItem(2).Point;
            ref readonly Point targetRouteEntityNodePointCP1 = ref targetRouteEntity.get_ChainedItem(1).Point;

            // 分割を行うルートが主管or分岐のどちらに相当しているかを割り出す。
            Line targetRouteSS = new Line(targetRouteEntityNodePointCP1, targetRouteEntityNodePointCP2);
            // Example: a parent-side divide at fraction 1.2, past the end port, first steps to the
            // branch-side route node and then walks from it toward its first branch.
            double targetRoutePointOverrideDistance = targetRouteSS.GetProjectInterpolaterXY(dividePoint);

            ContainerNode targetNode;
            if (isParent == true)
            {
                // 主管側を基準なのに端点に位置しているか確認する。
                if (targetRoutePointOverrideDistance >= 1 || targetRouteSS.E.IsNearXY(dividePoint))
                {
                    ContainerNode targetRouteSSNode = targetRouteEntityNode.GetRouteNodeOfBranchSide(0);
                    if (targetRouteSSNode != null)
                    {
                        targetRouteEntityNode = targetRouteSSNode;
                    }
                }
                targetNode = targetRouteEntityNode.get_Branch(0);
            }
            else
            {
                // 分岐側を基準なのに端点に位置しているか確認する。
                if (targetRoutePointOverrideDistance <= 0 || targetRouteSS.S.IsNearXY(dividePoint))
                {
                    ContainerNode targetRouteSSNode = targetRouteEntityNode.GetRouteNodeOfParentSide();
                    if (targetRouteSSNode != null)
                    {
                        targetRouteEntityNode = targetRouteSSNode;
                    }
                }
                targetNode = targetRouteEntityNode.Parent;
            }

            // No neighbour in that direction means nothing can block the divide.
            if (targetNode == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            // 次のルートまでのノードをたどり、オンラインバルブなどの付属品を主となるノードごとに記録する。
            Dictionary<uint, UInt32Collection> onlineValveVirtualNodes = new Dictionary<uint, UInt32Collection>();

            // The walk goes node by node away from the route until the next route node. Each
            // non-notch node passed becomes branchAccessoryNode, so the last one wins, and every
            // node that has a main node is filed under that main node's ID.
            ContainerNode currentNode = targetRouteEntityNode.GetNodeToBranchingNodeOfOtherNodeSide(targetNode);
            ContainerNode updateCurrentNode = targetRouteEntityNode;
            ContainerNode branchAccessoryNode = null;

            UInt32Collection accessoryEntityIDs;
            if (currentNode != null)
            {
                while (currentNode.IsRoute() == false)
                {
                    if (currentNode.ID != 0)
                    {
                        uint alternativeNodeID;
                        if (currentNode.GetMainNode() != null)
                        {
                            alternativeNodeID = currentNode.GetMainNode().ID;
                        }
                        else
                        {
                            alternativeNodeID = 0;
                        }

                        if (currentNode.Movement.IsNotch() == false)
                        {
                            branchAccessoryNode = currentNode;
                        }

                        if (alternativeNodeID != 0)
                        {
                            accessoryEntityIDs = null;

                            if (onlineValveVirtualNodes.TryGetValue(alternativeNodeID, out accessoryEntityIDs) == false)
                            {
                                accessoryEntityIDs = new UInt32Collection();
                                onlineValveVirtualNodes[alternativeNodeID] = accessoryEntityIDs;
                            }
                            if (accessoryEntityIDs.Contains(currentNode.ID) == false)
                            {
                                accessoryEntityIDs.Add(currentNode.ID);
                            }
                        }
                    }

                    var preNode = currentNode.GetNodeToBranchingNodeOfOtherNodeSide(updateCurrentNode);
                    updateCurrentNode = currentNode;
                    currentNode = preNode;
                    if (preNode == null) break;
                }
            }

            // No accessory node was met, so 0 is returned.
            if (branchAccessoryNode == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            // The accessory's span starts as a zero-length line at its origin. It grows to cover
            // the smallest and largest Point.Valvavan values of the filed parts' ports along the
            // route direction.
            Point avoidingRoutePoint = branchAccessoryNode.Movement.OrignPoint;
            Point targetRouteVector = targetRouteEntityNode.Movement.Vector;
            Line avoidingOnlineValveLine = new Line(avoidingRoutePoint, avoidingRoutePoint);

            accessoryEntityIDs = null;
            if (onlineValveVirtualNodes.TryGetValue(branchAccessoryNode.ID, out accessoryEntityIDs) == true)
            {
                foreach (uint accessoryEntityID in accessoryEntityIDs)
                {
                    FacilityEntity accessoryEntity = base.FindEntity(accessoryEntityID) as FacilityEntity;
                    if (accessoryEntity == null) continue;

                    bool isSettingValue = false;
                    double distanceMin = 0.0;
                    double distanceMax = 0.0;

                    foreach (ChainedItem chainedItem in accessoryEntity.ChainedItems.Values)
                    {
                        double projectionDistance = Point.Valvavan(chainedItem.Point - avoidingRoutePoint, targetRouteVector);

                        if (isSettingValue == false)
                        {
                            distanceMin = projectionDistance;
                            distanceMax = projectionDistance;
                            isSettingValue = true;
                        }
                        else
                        {
                            if (projectionDistance < distanceMin) distanceMin = projectionDistance;
                            if (projectionDistance > distanceMax) distanceMax = projectionDistance;
                        }
                    }

                    // 付属品の範囲まで始点側を広げる
                    Point avoidingSPVectorOffset = avoidingOnlineValveLine.S - avoidingRoutePoint;
                    if (distanceMin < Point.Valvavan(avoidingSPVectorOffset, targetRouteVector))
                    {
                        Point movingRange = targetRouteVector * distanceMin;
                        Point movingResultAvoidingSP = avoidingRoutePoint + movingRange;
                        avoidingOnlineValveLine.S = movingResultAvoidingSP;
                    }

                    // 付属品の範囲まで終点側を広げる
                    Point avoidingEPVectorOffset = avoidingOnlineValveLine.E - avoidingRoutePoint;
                    if (distanceMax > Point.Valvavan(avoidingEPVectorOffset, targetRouteVector))
                    {
                        Point movingRange = targetRouteVector * distanceMax;
                        Point movingResultAvoidingEP = avoidingRoutePoint + movingRange;
                        avoidingOnlineValveLine.E = movingResultAvoidingEP;
                    }
                }
            }

            // ジョイントの取り扱い寸法分を広げる
            if (isParent == true)
            {
                // The span is stretched by the joint's ExpandElbowSize, at its E end for the
                // parent side and at its S end for the branch side. Example: port values -80 and
                // +120 give a span from -80 to +120, and an expand size of 50 on the parent side
                // ends it at +170.
                Point expandPoint = targetRouteVector * expandElbowSize;
                avoidingOnlineValveLine.E += expandPoint;
            }
            else
            {
                Point expandPoint = targetRouteVector * expandElbowSize;
                avoidingOnlineValveLine.S -= expandPoint;
            }

            // A span of zero XY length, a divide point that projects off the span, or a point at
            // either end does not block. A point strictly inside, such as +100 in the example
            // span, returns the accessory node ID.
            if (avoidingOnlineValveLine.LengthXY() == 0)
            {
                GC.KeepAlive(this);
                return 0;
            }

            Point projectPoint = avoidingOnlineValveLine.ProjectXY(dividePoint);
            if (avoidingOnlineValveLine.IsOnLineXY(projectPoint) == false)
            {
                GC.KeepAlive(this);
                return 0;
            }
            if (avoidingOnlineValveLine.S.IsNearXY(dividePoint) == true)
            {
                GC.KeepAlive(this);
                return 0;
            }
            if (avoidingOnlineValveLine.E.IsNearXY(dividePoint) == true)
            {
                GC.KeepAlive(this);
                return 0;
            }

            uint retNodeID = branchAccessoryNode.ID;
            GC.KeepAlive(this);
            return retNodeID;
        }

        /// <summary>分断処理を図形に適用します。</summary>
        /// <param name="isParent">主管側の回避の場合はTrue。分岐側の場合はFalse。</param>
        /// <param name="container">分断を行うコンテナーです。</param>
        /// <param name="dividePoint">分割ポイントの座標です。</param>
        /// <param name="targetRouteID">分断元にして基準にする図形のIDです。</param>
        /// <param name="divideNewEntityIDs">分断後に回収した図形のIDのリストです。(返値)</param>
        /// <returns>分断を行ったノードの情報が返されます。</returns>
        private ContainerNode DivideContainer(bool isParent
                , Container container, Point dividePoint, uint targetRouteID
                , ref UInt32Collection divideNewEntityIDs)
        {
            // The target route alone is passed to Container.DivideContainer with a single point,
            // and the new entity IDs are appended to the caller's list.
            FacilityEntity targetRouteEntity = base.FindEntity(targetRouteID) as FacilityEntity;
            DbEntities addingRouteTarget = new DbEntities();
            addingRouteTarget.Add(targetRouteEntity);

            PointArray dividePoints = new PointArray();
            dividePoints.Add(dividePoint);

            container.DivideContainer(
                        addingRouteTarget
                        , new ValleLia.Drawing.ShadingDrawingSurface()
                        , dividePoints, divideNewEntityIDs);

            ContainerNode resultContainerNode = null;
            // For the parent side, the first new piece that is a route gives the node; failing
            // that, the first route node on any branch side of the original. For the branch side
            // the original entity's node is returned.
            if (isParent == true)
            {
                foreach (uint divideRouteID in divideNewEntityIDs)
                {
                    FacilityEntity divideRoute = base.FindEntity(divideRouteID) as FacilityEntity;
                    if (divideRoute != null && divideRoute.IsRoute() == true)
                    {
                        resultContainerNode = divideRoute.GetContainerNode();
                        break;
                    }
                }

                if (resultContainerNode == null)
                {
                    ContainerNode dividedContainerNode = targetRouteEntity.GetContainerNode();
                    for (int i1 = 0; i1 < dividedContainerNode.BranchNodeCount; i1++)
                    {
                        ContainerNode resultRouteNode = dividedContainerNode.GetRouteNodeOfBranchSide(i1);
                        if (resultRouteNode != null)
                        {
                            resultContainerNode = resultRouteNode;
                            break;
                        }
                    }
                }
            }
            else
            {
                resultContainerNode = targetRouteEntity.GetContainerNode();
            }

            GC.KeepAlive(this);
            return resultContainerNode;
        }

        /// <summary>コンテナを移動します。</summary>
        /// <param name="container">動かすコンテナです。</param>
        /// <param name="avoidingTargetEntities">回避するために動かすエンティティの情報です。</param>
        /// <param name="avoidingElbowType">回避に使用するジョイントのタイプです。</param>
        /// <param name="avoidingVector">回避方向のベクトルです。</param>
        /// <returns>回避に成功した場合はTrue。それ以外はFalse。</returns>
        private bool MoveEntities(Container container, DbEntities avoidingTargetEntities
                , InterferenceAvoiding.AvoidingElbowType avoidingElbowType
                , Point avoidingVector)
        {
            // Only the manual types fix the elbow angle: ManualL90 gives 90 and ManualL45 gives
            // 45. Auto and every other value pass 0.
            double elbowDegree;
            switch (avoidingElbowType)
            {
                case InterferenceAvoiding.AvoidingElbowType.ManualL90:
                    elbowDegree = 90;
                    break;
                case InterferenceAvoiding.AvoidingElbowType.ManualL45:
                    elbowDegree = 45;
                    break;
                default:
                    elbowDegree = 0;
                    break;
            }

            MoveArg args = new MoveArg();
            args.MoveVector = avoidingVector;

            // Entities that implement IMove are moved by the vector first. The container move then
            // takes the same set with the vector and the elbow angle.
            foreach (DbEntity entity in avoidingTargetEntities)
            {
                IMove moveMLEntity = entity as IMove;
                if (moveMLEntity != null) moveMLEntity.Move(args);
            }

            bool result = container.MoveContainer(avoidingTargetEntities, avoidingVector, null
                    , false
                    , false
                    , false, false, elbowDegree, false, false, false, true);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>回避を行った場合に求めるべきジョイントのタイプを求めます。</summary>
        /// <param name="container">登録対象のコンテナです。</param>
        /// <param name="routeVector">ルートのベクトルです。</param>
        /// <param name="avoidingVector">回避ベクトルです。</param>
        /// <param name="resultJointAttributeParent">主管ジョイントの属性</param>
        /// <param name="resultJointAttributeBranch">分岐ジョイントの属性</param>
        private void GetTestAvoidingElbowType(Container container
                , Point routeVector, Point avoidingVector
                , ref InterferenceAvoiding.JointAttribute resultJointAttributeParent
                , ref InterferenceAvoiding.JointAttribute resultJointAttributeBranch)
        {
            // Both attributes start at Auto and are overwritten by the last matching joint found
            // on each side.
            resultJointAttributeParent.SetElbowType(InterferenceAvoiding.AvoidingElbowType.Auto);
            resultJointAttributeBranch.SetElbowType(InterferenceAvoiding.AvoidingElbowType.Auto);

            List<Tuple<uint, short, double>> elbowParentList = new List<Tuple<uint, short, double>>();
            List<Tuple<uint, short, double>> elbowBranchList = new List<Tuple<uint, short, double>>();

            // Only nodes created during this run (IsStatusCreate) are examined, so joints that
            // already existed in the container do not count.
            foreach (ContainerNode shape in container.GetAllNodes())
            {
                FacilityEntity targetRouteEntity = base.FindEntity(shape.ID) as FacilityEntity;
                if (targetRouteEntity == null) continue;
                if (targetRouteEntity.IsStatusCreate == false) continue;
                bool isScurve = typeof(DuctJoint).IsInstanceOfType(targetRouteEntity)
                            && targetRouteEntity.IsScurve() == true;
                bool isPipeBend = targetRouteEntity.IsPipeBend();

                // The candidates are S-curve duct joints, pipe bends, and L45, L90 or X90 shapes.
                // The type is picked in that priority: pipe bend gives Flexible, S-curve gives
                // Scurve, L45 gives L45, and L90 or X90 give L90.
                if (isScurve || isPipeBend || shape.IsShapeL45() || shape.IsShapeL90() || shape.IsShapeX90())
                {
                    ChainedItem chainedItemParent = null;
                    ChainedItem chainedItemBranch = null;
                    bool isParent = false;
                    if (this.GetTestAvoidingElbowType_IsParentJoint(shape
                            , avoidingVector, ref isParent, ref chainedItemParent, ref chainedItemBranch) == false) continue;

                    InterferenceAvoiding.AvoidingElbowType retAvoidingElbowType = InterferenceAvoiding.AvoidingElbowType.Auto;
                    if (isPipeBend == true)
                    {
                        retAvoidingElbowType = InterferenceAvoiding.AvoidingElbowType.Flexible;
                    }
                    else if (isScurve == true)
                    {
                        retAvoidingElbowType = InterferenceAvoiding.AvoidingElbowType.Scurve;
                    }
                    else if (shape.IsShapeL45() == true)
                    {
                        retAvoidingElbowType = InterferenceAvoiding.AvoidingElbowType.L45;
                    }
                    else if (shape.IsShapeL90() == true || shape.IsShapeX90() == true)
                    {
                        retAvoidingElbowType = InterferenceAvoiding.AvoidingElbowType.L90;
                    }

                    // Each joint is filed as parent or branch together with its ID, the port
                    // number used and that port's Point.Valvavan value with the route vector.
                    if (isParent == true)
                    {
                        double distance = Point.Valvavan(chainedItemParent.Point, routeVector);
                        elbowParentList.Add(new Tuple<uint, short, double>
                                (shape.ID, chainedItemParent.No, distance));
                        resultJointAttributeParent.SetElbowType(retAvoidingElbowType);
                    }
                    else
                    {
                        double distance = Point.Valvavan(chainedItemBranch.Point, routeVector);
                        elbowBranchList.Add(new Tuple<uint, short, double>
                                (shape.ID, chainedItemBranch.No, distance));
                        resultJointAttributeBranch.SetElbowType(retAvoidingElbowType);
                    }
                }
            }

            // Both lists are sorted by ElbowComparer, with true for the parent list and false for
            // the branch list. The first entry after sorting is the one used below.
            elbowParentList.Sort(new ElbowComparer(true));
            elbowBranchList.Sort(new ElbowComparer(false));

            // New notch nodes of S shape that have a main node widen their main node's entry. The
            // parent entry takes the smaller of the notch's two end values if it is lower, and the
            // branch entry takes the larger if it is higher.
            foreach (ContainerNode targetRouteNode in container.GetAllNodes())
            {
                if (targetRouteNode.Movement.IsNotch() == false) continue;
                if (targetRouteNode.IsShapeS() == false) continue;

                FacilityEntity aRouteEntity = base.FindEntity(targetRouteNode.ID) as FacilityEntity;
                if (aRouteEntity == null) continue;
                if (aRouteEntity.IsStatusCreate == false) continue;
                if (targetRouteNode.GetMainNode() == null) continue;
                double distanceSS = Point.Valvavan(aRouteEntity.get_ChainedItem(1).Point, routeVector);
                double distanceSE = Point.Valvavan(aRouteEntity.get_ChainedItem(2).Point, routeVector);
                for (int i1 = 0; i1 < elbowParentList.Count; i1++)
                {
                    Tuple<uint, short, double> elbowParentInfomation = elbowParentList[i1];

                    if (targetRouteNode.GetMainNode().ID != elbowParentInfomation.Item1) continue;
                    double sValueFar = System.Math.Min(distanceSS, distanceSE);
                    if (sValueFar < elbowParentInfomation.Item3)
                    {
                        elbowParentList[i1] = new Tuple<uint, short, double>(
                                elbowParentInfomation.Item1, elbowParentInfomation.Item2, sValueFar);
                    }
                }

                for (int i1 = 0; i1 < elbowBranchList.Count; i1++)
                {
                    Tuple<uint, short, double> elbowBranchInformation = elbowBranchList[i1];

                    if (targetRouteNode.GetMainNode().ID != elbowBranchInformation.Item1) continue;
                    double eValueFar = System.Math.Max(distanceSS, distanceSE);
                    if (eValueFar > elbowBranchInformation.Item3)
                    {
                        elbowBranchList[i1] = new Tuple<uint, short, double>(
                                elbowBranchInformation.Item1, elbowBranchInformation.Item2, eValueFar);
                    }
                }
            }

            // リストの先頭を採用
            if (elbowParentList.Count >= 1)
            {
                // The parent expand size is the joint base's value minus the stored value. For
                // example, a base of 550 and a stored 400 give 150.
                FacilityEntity facilityEntity
                        = base.FindEntity(elbowParentList[0].Item1) as FacilityEntity;
                if (facilityEntity != null)
                {
                    double distance = Point.Valvavan(facilityEntity.BasePoint, routeVector);
                    // For a flexible joint with a second entry, the parent bend length is the next
                    // joint's value minus this joint's base value. The next joint's value is read
                    // from whichever of its ports is not the one stored.
                    if (resultJointAttributeParent.IsElbowTypeFlex == true && elbowParentList.Count >= 2)
                    {
                        FacilityEntity facilityEntityNext
                                = base.FindEntity(elbowParentList[1].Item1) as FacilityEntity;
                        if (facilityEntityNext != null)
                        {
                            int index = elbowParentList[1].Item2 == 1 ? 2 : 1;
                            double nextDistance = Point.Valvavan(facilityEntityNext.ChainedItems[(short)index].Point, routeVector);
                            resultJointAttributeParent.SetLengthForBend(-(distance - nextDistance));
                        }
                    }

                    double deltaExpandPipeSize = -(elbowParentList[0].Item3 - distance);
                    resultJointAttributeParent.SetExpandElbowSize(deltaExpandPipeSize);
                }
            }

            if (elbowBranchList.Count >= 1)
            {
                FacilityEntity facilityEntity
                        = base.FindEntity(elbowBranchList[0].Item1) as FacilityEntity;
                if (facilityEntity != null)
                {
                    // On the branch side the signs are mirrored: expand = stored value minus base
                    // value (for example 900 - 800 = 100), and bend length = base value minus the
                    // next joint's value.
                    double distance = Point.Valvavan(facilityEntity.BasePoint, routeVector);
                    if (resultJointAttributeBranch.IsElbowTypeFlex == true && elbowBranchList.Count >= 2)
                    {
                        FacilityEntity facilityEntityNext
                                = base.FindEntity(elbowBranchList[1].Item1) as FacilityEntity;
                        if (facilityEntityNext != null)
                        {
                            int index = elbowBranchList[1].Item2 == 1 ? 2 : 1;

                            double nextDistance = Point.Valvavan(facilityEntityNext.ChainedItems[(short)index].Point, routeVector);
                            resultJointAttributeBranch.SetLengthForBend(distance - nextDistance);
                        }
                    }
                    double deltaExpandPipeSize = elbowBranchList[0].Item3 - distance;
                    resultJointAttributeBranch.SetExpandElbowSize(deltaExpandPipeSize);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>指定のジョイントが、主管を回避するために使用されるジョイントかを判定します。</summary>
        /// <param name="jointNode">対象とするノードです。</param>
        /// <param name="avoidingVector">回避移動方向のベクトルです。</param>
        /// <param name="isParent">主管に位置している場合はTrue。分岐に位置している場合はFalse。</param>
        /// <param name="chainedItemParent">主管流末の属性です。</param>
        /// <param name="chainedItemBranch">分岐流末の属性です。</param>
        /// <returns>取得できる場合はTrue。それ以外はFalse。</returns>
        private bool GetTestAvoidingElbowType_IsParentJoint(ContainerNode jointNode, Point avoidingVector, ref bool isParent, ref ChainedItem chainedItemParent, ref ChainedItem chainedItemBranch)
        {
            // The method needs a joint with a parent and at least one branch. The ports facing the
            // parent node and the first branch node are looked up by port number.
            FacilityEntity jointEntity = base.FindEntity(jointNode.ID) as FacilityEntity;
            if (jointEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (jointNode.Parent != null && jointNode.BranchNodeCount >= 1)
            {

                chainedItemParent = jointEntity.get_ChainedItem((short)jointNode.GetPortNo(jointNode.Parent));
                if (chainedItemParent == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                chainedItemBranch = jointEntity.get_ChainedItem((short)jointNode.GetPortNo(jointNode.get_Branch(0)));
                if (chainedItemBranch == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // The joint counts as parent-side when the step from its parent port to its branch
                // port points along the avoid direction (Point.Valvavan >= 0).
                Point avoidingUnit = avoidingVector.UnitVector();
                isParent = Point.Valvavan(chainedItemBranch.Point - chainedItemParent.Point, avoidingUnit) >= 0;
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>ルートの上下に本管方向と平行していて、分割する軸平面と交差しているルートを取得します。</summary>
        /// <param name="routeID">分割を行うルートのIDです。</param>
        /// <param name="startPoint">判定時に使用する座標です。</param>
        /// <param name="connectVector">判定用の移動を行うベクトルです。</param>
        /// <param name="createRouteLine">交差したルートまでの範囲の線情報です。</param>
        /// <param name="findAccessoryNodeID">分割場所にジョイント以外のオンラインバルブなどの図形がある場合のIDです。</param>
        /// <returns>ルートが見つかった場合はルートのID。それ以外は0。</returns>
        private uint GetTargetMainRouteID(uint routeID, Point startPoint
                , Point connectVector, ref Line createRouteLine
                , ref uint findAccessoryNodeID)
        {
            // The search runs over the route's parallel nodes from
            // GetNodes_ParallelNodeWithBranchingNode, casting a ray in XY from startPoint along
            // connectVector.
            findAccessoryNodeID = 0;

            FacilityEntity facilityEntity = base.FindEntity(routeID) as FacilityEntity;
            if (facilityEntity == null) return 0;

            ContainerNode targetRouteEntityNode = facilityEntity.GetContainerNode();
            if (targetRouteEntityNode == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            List<ContainerNode> updateRouteNodes
                    = targetRouteEntityNode.GetNodes_ParallelNodeWithBranchingNode();
            if (updateRouteNodes == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            ContainerNode targetRouteNode = null;
            double targetRouteNodeDistance = 0.0;
            Point targetConnectionPoint = new Point();
            foreach (ContainerNode updateRouteNode in updateRouteNodes)
            {
                if (updateRouteNode.IsRoute() == true)
                {
                    Line updateRouteLine = updateRouteNode.Movement.GetLine();
                    Point crossPoint = new Point();
                    Point rayStart2 = startPoint + connectVector;
                    // A crossing on a route segment wins at once with distance 0. Otherwise the
                    // route whose nearer end is closest to the crossing is kept, with that end as
                    // the connection point.
                    if (updateRouteLine.GetCrossPointXY(startPoint, rayStart2, ref crossPoint) == true)
                    {
                        if (updateRouteLine.IsOnLineXY(crossPoint) == true)
                        {
                            targetRouteNode = updateRouteNode;
                            targetRouteNodeDistance = 0.0;
                            targetConnectionPoint = crossPoint;
                            break;
                        }

                        double distanceS = crossPoint.DistanceXY(updateRouteLine.S);
                        double distanceE = crossPoint.DistanceXY(updateRouteLine.E);
                        double distanceSE = System.Math.Min(distanceS, distanceE);

                        if (targetRouteNode == null || distanceSE < targetRouteNodeDistance)
                        {
                            targetRouteNode = updateRouteNode;
                            targetRouteNodeDistance = distanceSE;
                            if (distanceS <= distanceE)
                            {
                                targetConnectionPoint = updateRouteLine.S;
                            }
                            else
                            {
                                targetConnectionPoint = updateRouteLine.E;
                            }
                        }
                    }
                }
            }

            // ジョイント以外の図形があるかの判定
            foreach (ContainerNode updateRouteNode in
                    updateRouteNodes)
            {
                // Only when the chosen connection is exact (distance near zero) is a non-route,
                // non-notch node whose origin matches the connection point reported as an
                // accessory. The last such node wins.
                if (updateRouteNode.ID != 0 && updateRouteNode.IsRoute() == false
                        && updateRouteNode.Movement.IsNotch() == false
                        && Calc.IsNearZero(targetRouteNodeDistance))
                {
                    Point accessoryStart = updateRouteNode.Movement.OrignPoint;
                    if (accessoryStart.IsNearXY(targetConnectionPoint) == true)
                    {
                        findAccessoryNodeID = updateRouteNode.ID;
                    }
                }

            }

            if (targetRouteNode == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            // The returned range line lies on the searched route's own center line. S is
            // startPoint projected onto it, and E is the connection point projected onto it with
            // startPoint's Z. A near-zero XY length means the connection point projects to the
            // same place as startPoint.
            Point targetRouteNodeVector = facilityEntity.Vector;
            Point staticRouteEndPoint = facilityEntity.BasePoint + targetRouteNodeVector;
            Point staticRouteStartPoint = facilityEntity.BasePoint;
            Line cutLine = new Line(staticRouteStartPoint, staticRouteEndPoint);

            Point cutStartPoint = cutLine.ProjectXY(startPoint);
            createRouteLine.S = cutStartPoint;

            Point cutEndPoint = cutLine.ProjectXY(targetConnectionPoint);
            createRouteLine.E = cutEndPoint;
            createRouteLine.E.Z = startPoint.Z;

            uint retID = targetRouteNode.ID;
            GC.KeepAlive(this);
            return retID;
        }

        /// <summary>ルートの上下に本管方向と平行しているルートを取得します。</summary>
        /// <param name="routeID">対象とするルートのIDです。</param>
        /// <param name="firstNodeID">最初のノードのIDです。</param>
        /// <param name="lastNodeID">最後のノードのIDです。</param>
        /// <returns>取得できる場合は本管方向と平行したルートの範囲。それ以外はEmpty。</returns>
        private Line GetParallelRouteLine(uint routeID, ref uint firstNodeID, ref uint lastNodeID)
        {
            // The ID outputs are cleared first, so failure paths report 0.
            firstNodeID = 0;
            lastNodeID = 0;

            FacilityEntity routeEntity = base.FindEntity(routeID) as FacilityEntity;
            if (routeEntity == null)
            {
                GC.KeepAlive(this);
                return Line.Empty;
            }

            ContainerNode containerNode = routeEntity.GetContainerNode();
            if (containerNode == null)
            {
                GC.KeepAlive(this);
                return Line.Empty;
            }

            List<ContainerNode> updateRouteNodes = containerNode.GetNodes_ParallelNodeWithBranchingNode();
            if (updateRouteNodes == null)
            {
                GC.KeepAlive(this);
                return Line.Empty;
            }

            firstNodeID = 0;
            lastNodeID = 0;

            bool isFirst = false;
            bool isOk = false;

            Point resultSP = Point.Empty;
            Point resultEP = Point.Empty;
            // The first and last nodes with a non-zero ID give firstNodeID and lastNodeID. The S
            // of the first route node and the E of the last route node give the span.
            foreach (ContainerNode updateRouteNode in updateRouteNodes)
            {
                if (updateRouteNode.ID != 0)
                {
                    if (isFirst == false)
                    {
                        firstNodeID = updateRouteNode.ID;
                        isFirst = true;
                    }
                    lastNodeID = updateRouteNode.ID;

                    if (updateRouteNode.IsRoute() == true)
                    {
                        Line routeLine = updateRouteNode.Movement.GetLine();
                        if (isOk == false)
                        {
                            resultSP = routeLine.S;
                            isOk = true;
                        }
                        resultEP = routeLine.E;
                    }
                }

            }

            // ルートの中心線上に投影する
            Point beamGeneralVector = routeEntity.Vector;
            // Both ends are projected onto the line through the route's base point along its
            // vector, so the span lies on the route's own center line.
            Point beamGeneralPoint = routeEntity.BasePoint + beamGeneralVector;
            Point beamYVector = routeEntity.BasePoint;

            Line line = new Line(beamYVector, beamGeneralPoint);
            Point resultEPx = line.ProjectXY(resultEP);
            Point resultSPx = line.ProjectXY(resultSP);
            Line retLine = new Line(resultSPx, resultEPx);
            GC.KeepAlive(this);
            return retLine;
        }

        /// <summary>隣接するジョイントの流末の情報を取得します。</summary>
        /// <param name="isParent">主管側を基準として取得する場合はTrue。分岐側を基準とする場合はFalse。</param>
        /// <param name="routeID">起点とするルートのIDです。</param>
        /// <param name="jointID">ジョイントのIDが返されます。</param>
        /// <param name="chainedItems">流末の情報が返されます。</param>
        /// <returns>取得できる場合はTrue。それ以外はFalse。</returns>
        private bool GetChainedItemsOfNeighbor(bool isParent, uint routeID, ref UInt32 jointID
                , ref List<ChainedItem> chainedItems)
        {
            FacilityEntity facilityEntity = base.FindEntity(routeID) as FacilityEntity;
            if (facilityEntity == null) return false;

            ContainerNode containerNode = facilityEntity.GetContainerNode();
            if (containerNode == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Port 1 is used for the parent side and port 2 for the branch side. The walk starts
            // at the node on that port, with the route's own node as the node it came from.
            int portNo = isParent ? 1 : 2;
            ContainerNode containerNode2 = facilityEntity.GetPortNode(portNo);

            ContainerNode containerNode3 = facilityEntity.GetContainerNode();
            Point vector = containerNode.Movement.Vector;

            // The joint ID is 0 when no suitable joint is found, yet the method still returns
            // true.
            jointID = this.GetChainedItemsOfNeighbor_AddChainedItem(vector, containerNode2, containerNode3, ref chainedItems);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>ノードをたどって、ルートと平行でない流末を持つジョイントを探します。</summary>
        /// <param name="routeVector">起点とするルートのベクトルです。</param>
        /// <param name="nextNode">判定で使用する該当のルートに続くノードです。</param>
        /// <param name="prevNode">判定で使用する該当のルートの前に位置しているノードです。</param>
        /// <param name="chainedItems">見つかったジョイントの流末の情報が返されます。</param>
        /// <returns>見つかったジョイントのID。見つからない場合は0。</returns>
        private uint GetChainedItemsOfNeighbor_AddChainedItem(Point routeVector
                , ContainerNode nextNode, ContainerNode prevNode
                , ref List<ChainedItem> chainedItems)
        {
            // The walk steps from node to node through GetNodeToBranchingNodeOfOtherNodeSide,
            // passing the previous node so the walk keeps its direction.
            ContainerNode addingNode = prevNode;

            while (nextNode != null)
            {
                if (nextNode.IsRoute() == false)
                {
                    FacilityEntity facilityEntity = base.FindEntity(nextNode.ID) as FacilityEntity;
                    if (facilityEntity != null && facilityEntity.ChainedItems != null)
                    {
                        bool isOk = false;
                        foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values)
                        {
                            // Ports that are parallel to Z, or parallel in XY to the route, are
                            // ignored. The first non-route facility with any other port ends the
                            // walk, and its ID is returned.
                            if (Point.IsParallel(chainedItem.Vector, Point.ZVector) == false
                                    && Point.IsParallelXY(routeVector, chainedItem.Vector) == false)
                            {
                                // Found ports are appended to the caller's list, which is not
                                // cleared here.
                                chainedItems.Add(chainedItem);
                                isOk = true;
                            }
                        }
                        if (isOk == true)
                        {
                            uint id = facilityEntity.ID;
                            GC.KeepAlive(this);
                            return id;
                        }
                    }
                }

                ContainerNode prevNodeX = nextNode;
                nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(addingNode);
                addingNode = prevNodeX;

            }
            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>デバッグパネルのチェックフラグが変更された時に発生します。</summary>
        /// <param name="sender">情報を送信した対象のインスタンスです。</param>
        /// <param name="args">発生したイベントの情報です。</param>
        private void DebugPanel_CheckedChanged(object sender, System.EventArgs args)
        {
            // A toggle on the debug panel reruns the whole avoid so the new flags take effect.
            this.OnStartAvoiding();
        }

        /// <summary>分割を行った時に発生した分断したルートのIDの情報をまとめた領域を保持します。</summary>
        private class DivideNewEntityIDsInfo
        {
            /// <summary>分割を行った時に発生した主管側の回避対象となるルートのID情報です。</summary>
            private uint parentRouteID;

            /// <summary>分割を行った時に発生した主管側の回避対象となるルートに接続しているルートの分断したルートのIDのリストです。</summary>
            private UInt32Collection parentDivideNewEntityIDs = null;

            /// <summary>分割を行った時に発生した分岐側の回避対象となるルートID情報です。</summary>
            private uint branchRouteID;

            /// <summary>分割を行った時に発生した分岐側の回避対象となるルートに接続しているルートの分断したルートのIDのリストです。</summary>
            private UInt32Collection branchDivideNewEntityIDs = null;

            /// <summary>分割を行った時に発生した分断したルートのIDの情報をまとめた領域を保持するクラスのインスタンスを初期化します。</summary>
            public DivideNewEntityIDsInfo()
            { ; }

            /// <summary>主管側の回避を行った場合の分断を行った時に発生した分断したルートのIDの情報を格納します。</summary>
            /// <param name="parentRouteID">主管側の回避対象となるルートのID情報です。</param>
            /// <param name="parentDivideNewEntityIDs">主管側の回避対象となるルートに接続しているルートの分断したルートのIDのリストです。</param>
            public void SetParentDivideNewEntityIDs(uint parentRouteID, UInt32Collection parentDivideNewEntityIDs)
            {
                // The collection is stored by reference, so later additions to it show up through
                // GetDivideNewEntityIDs.
                this.parentRouteID = parentRouteID;
                this.parentDivideNewEntityIDs = parentDivideNewEntityIDs;
            }

            /// <summary>分岐側の回避を行った場合の分断を行った時に発生した分断したルートのIDの情報を格納します。</summary>
            /// <param name="branchRouteID">分岐側の回避対象となるルートのID情報です。</param>
            /// <param name="branchDivideNewEntityIDs">分岐側の回避対象となるルートに接続しているルートの分断したルートのIDのリストです。</param>
            public void SetBranchDivideNewEntityIDs(uint branchRouteID, UInt32Collection branchDivideNewEntityIDs)
            {
                this.branchRouteID = branchRouteID;
                this.branchDivideNewEntityIDs = branchDivideNewEntityIDs;
            }

            /// <summary>ルートのIDから配下のルートが返されます。</summary>
            /// <param name="routeID">対象となる分断対象となっていたルートのIDです。</param>
            /// <returns>RouteIDから分断した配下のルートの一覧が返されます。</returns>
            public UInt32Collection GetDivideNewEntityIDs(uint routeID)
            {
                // A route ID that matches both the parent and branch entries returns both lists
                // combined, parent first. An ID that matches neither returns an empty collection.
                UInt32Collection result = new UInt32Collection();

                if (this.parentRouteID == routeID)
                {
                    UInt32Collection parentDivideNewEntityIDs = this.parentDivideNewEntityIDs;
                    if (parentDivideNewEntityIDs != null)
                    {
                        result.AddRange(parentDivideNewEntityIDs);
                    }
                }

                if (this.branchRouteID == routeID)
                {
                    UInt32Collection branchDivideNewEntityIDs = this.branchDivideNewEntityIDs;
                    if (branchDivideNewEntityIDs != null)
                    {
                        result.AddRange(branchDivideNewEntityIDs);
                    }
                }
                GC.KeepAlive(this);
                return result;
            }

            /// <summary>登録されているルートのIDのリストが返却されます。</summary>
            /// <returns>主管と分岐のIDの配列を取得できます。</returns>
            public uint[] GetOriginalRouteIDs()
            {
                // IDs of 0 are left out, and a branch ID equal to the parent ID is listed once.
                List<uint> result = new List<uint>();
                uint routeID = this.parentRouteID;
                if (routeID != 0)
                {
                    result.Add(routeID);
                }
                routeID = this.branchRouteID;
                if (routeID != 0)
                {
                    if (result.Contains(routeID) == false) result.Add(this.branchRouteID);
                }
                uint[] retList = result.ToArray();
                GC.KeepAlive(this);
                return retList;
            }

            /// <summary>格納されているIDと一致するルートのIDが含まれているかを判定します。</summary>
            /// <param name="routeID">判定するルートのIDです。</param>
            /// <returns>一致する場合はTrue。しない場合はFalse。</returns>
            public bool ContainsOriginalRouteID(uint routeID)
            {
                // The route ID matches when it equals either stored ID.
                if (this.parentRouteID == routeID) return true;
                if (this.branchRouteID == routeID) return true;
                return false;
            }
        }

        /// <summary>ジョイントの情報です。</summary>
        private class JointAttribute
        {
            /// <summary>エルボの種類です。</summary>
            private InterferenceAvoiding.AvoidingElbowType elbowType;

            /// <summary>押し出し寸法です。</summary>
            private double expandElbowSize;

            /// <summary>曲り長です。</summary>
            private double lengthForBend;

            /// <summary>JointAttributeクラスのインスタンスを初期化します。</summary>
            public JointAttribute()
            { ; }

            /// <summary>エルボの種類を取得します。</summary>
            public InterferenceAvoiding.AvoidingElbowType ElbowType { get { return this.elbowType; } }

            /// <summary>押し出し寸法を取得します。</summary>
            public double ExpandElbowSize { get { return this.expandElbowSize; } }

            /// <summary>曲り長を取得します。</summary>
            public double LengthForBend { get { return this.lengthForBend; } }

            /// <summary>90度で回避するタイプかを取得します。</summary>
            public bool IsElbowTypeL90 { get { return (this.elbowType & InterferenceAvoiding.AvoidingElbowType.L90) == InterferenceAvoiding.AvoidingElbowType.L90; } }

            /// <summary>フレキ管で回避する場合はTRUEを取得します。</summary>
            public bool IsElbowTypeFlex { get { return (this.elbowType & InterferenceAvoiding.AvoidingElbowType.Flexible) == InterferenceAvoiding.AvoidingElbowType.Flexible; } }

            /// <summary>エルボの種類を設定します。</summary>
            /// <param name="elbowType">回避で使用するジョイントのタイプです。</param>
            public void SetElbowType(InterferenceAvoiding.AvoidingElbowType elbowType)
            {
                this.elbowType = elbowType;
            }

            /// <summary>押し出し寸法を設定します。</summary>
            /// <param name="expandElbowSize">設定する値です。</param>
            public void SetExpandElbowSize(double expandElbowSize)
            {
                this.expandElbowSize = expandElbowSize;
            }

            /// <summary>曲り長を設定します。</summary>
            /// <param name="lengthForBend">設定する値です。</param>
            public void SetLengthForBend(double lengthForBend)
            {
                this.lengthForBend = lengthForBend;
            }

            /// <summary>指定の属性をコピーします。</summary>
            /// <param name="source">複製する対象の属性です。</param>
            public void Copy(InterferenceAvoiding.JointAttribute source)
            {
                // All three fields are copied. Clone builds a new object and copies into it, so
                // the retry in AvoidingEntityCore can change the elbow type without touching the
                // attributes the test pass recorded.
                this.elbowType = source.elbowType;
                this.expandElbowSize = source.expandElbowSize;
                this.lengthForBend = source.lengthForBend;
            }

            /// <summary>指定の属性の複製を行います。</summary>
            /// <returns>複製された属性が返されます。</returns>
            public InterferenceAvoiding.JointAttribute Clone()
            {
                InterferenceAvoiding.JointAttribute ret = new JointAttribute();
                ret.Copy(this);
                return ret;
            }
        }

        /// <summary>エルボのタイプです。</summary>
        private enum AvoidingElbowType : ushort
        {
            /// <summary>自動</summary>
            Auto = 0x0,
            /// <summary>手動を示す整数値です。</summary>
            Manual = 4096,
            /// <summary>90度を意味する整数値です。</summary>
            L90 = 1,
            /// <summary>45度を意味する整数値です。</summary>
            L45 = 2,
            /// <summary>S字管を意味する整数値です。</summary>
            Scurve = 4,
            /// <summary>フレキ管を表す整数値です。</summary>
            Flexible = 8,
            /// <summary>90度で自動を意味する整数値です。</summary>
            AutoL90 = L90,
            /// <summary>45度で自動を意味する整数値です。</summary>
            AutoL45 = L45,
            /// <summary>S字管で自動を意味する整数値です。</summary>
            AutoScurve = Scurve,
            /// <summary>フレキ管で自動を意味する整数値です。</summary>
            AutoFlexible = Flexible,
            /// <summary>90度で手動を意味する整数値です。</summary>
            ManualL90 = Manual + L90,
            /// <summary>45度で手動を意味する整数値です。</summary>
            ManualL45 = Manual + L45,
        }

        /// <summary>何を基準に干渉回避を取るかを表す状態です。</summary>
        private enum AvoidingStyle : int
        {
            /// <summary>不明</summary>
            Unknown,
            /// <summary>水平方向に回避させる場合の整数値です。</summary>
            Horizon,
            /// <summary>主管から見て上へ回避させる場合の整数値です。</summary>
            VerticalUp,
            /// <summary>主管から見て下へ回避させる場合の整数値です。</summary>
            VerticalDown,
        }

        /// <summary>ルートの分割を行った状態の結果を示します。</summary>
        private enum DivideResult : int
        {
            /// <summary>不明。</summary>
            UnknownError,
            /// <summary>干渉回避の不要</summary>
            Unnecessary,
            /// <summary>干渉回避成功</summary>
            Successful,
            /// <summary>モジュール図形に対する干渉のため失敗</summary>
            ErrorByModule,
        }

        /// <summary>干渉回避をさせるターゲットの考え方を表す状態値です。</summary>
        public enum TargetMode : int
        {
            /// <summary>自動判定です。</summary>
            Auto,
            /// <summary>ルート１を回避させます。</summary>
            Target1,
            /// <summary>ルート２を回避させます。</summary>
            Target2,
            /// <summary>No side is named: only whether the interference can be avoided at all is judged.</summary>
            None,
        }
    }
}
