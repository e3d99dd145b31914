/*
 * Places access-door parts relative to one or more selected facility parts and links each new door
 * back to its source part. OnCommandStatus enables the command only for a non-empty selection of
 * spot or junction parts or air-volume measurement ports. OnInitialize builds the panels and the
 * part dialog, and OnStart opens that dialog; an OK result fills createArg, the shared placement
 * settings. As the pointer moves, CreateEntity rebuilds one preview door per selected part,
 * keeping each part's offset from the base entity; confirming a point commits the doors, adds
 * AccessDoor linkage items and ends the command. Context-form controls, line picking and
 * alignment-point trackers edit createArg and rebuild the preview through OnPanelChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    ///　点検口　配置クラス
    /// </summary>
    public partial class AccessDoorCreate : Command
    {
        /// <summary>
        ///  配置元の選択エンティティ
        /// </summary>
        private SelectEntity selectedMachineEntities;

        /// <summary>
        ///  スポット部材作成用選択点
        /// </summary>
        private SelectPoint selectSpotPoint;

        /// <summary>
        ///　作業点
        /// </summary>
        private SelectedPoint selectedPoint;

        /// <summary>
        ///　部材選択ダイアログ
        /// </summary>
        private SpotPartsCreateDialog spotDialog;

        /// <summary>
        ///　部材選択パネル
        /// </summary>
        private SpotPartsCreatePanel spotPanel;

        /// <summary>
        ///　高さ設定入力パネル
        /// </summary>
        private SpotPartsHeightPanel heightPanel;

        /// <summary>
        /// 部材配置実行用引数
        /// </summary>
        private SpotPartsCreateArg createArg;

        /// <summary>
        /// 拡張コンテキストコントロール
        /// </summary>
        private SpotPartsRotateControl contextControlRotate;

        /// <summary>
        /// 点検口部材エンティティリスト
        /// </summary>
        private List<FacilityEntity> accessDoorEntities;

        /// <summary>
        /// ダイアログ消去を要求されたため、ダイアログを再表示するかどうか
        /// </summary>
        private bool retryShowDlg;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AccessDoorCreate()
            : base()
        {
        }

        #region [静的メソッド]
        /// <summary>
        /// コマンドが起動できるかチェックする
        /// </summary>
        /// <param name="cmd">引数</param>
        /// <param name="args">引数リスト</param>
        /// <param name="database">データベース</param>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <param name="status">コマンドの状態</param>
        public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
        {
            // An empty selection disables the command. Otherwise every selected entity is checked,
            // and the first one that fails the tests below disables the command and stops the
            // loop.
            if (selectEntity.Count == 0)
            {
                // 対象物が選択されていなければ、コマンド実行不可
                status.Enabled = false;
                return;
            }
            foreach (DbEntity entity in selectEntity.GetEntities())
            {
                switch (entity.EntityType)
                {
                    // These three types are rejected outright, so an access door cannot be placed
                    // from another access door, a maintenance space or a machine foundation.
                    case "Facility.Machine.Accessdoor":
                    case "Facility.UserPart.MaintenanceSpace":
                    case "Facility.UserPart.MachineFoundation":
                        // 点検口、スペース管理部材、機器架台の場合コマンド実行不可
                        status.Enabled = false;
                        return;
                    // Measurement ports are accepted as they are, without the PartsEntity and
                    // operation-type test in the default branch.
                    case "Facility.Joint.AirVolumeMeasurementPort":
                        // 風量測定口はチェックしない
                        break;
                    default:
                        // Any other entity must be a PartsEntity whose 動作タイプ property is exactly
                        // Junction or Spot; a non-part entity, or a part with any other value,
                        // disables the command.
                        if (entity is PartsEntity pe)
                        {
                            // スポット部材以外のコマンド実行を不可
                            string operationType = pe.GetPropertyValue("動作タイプ");
                            if ((operationType != "Junction") && (operationType != "Spot"))
                            {
                                status.Enabled = false;
                                return;
                            }
                        }
                        else
                        {
                            // 部材以外はコマンド実行不可
                            status.Enabled = false;
                            return;
                        }
                        break;
                }
            }

            // Reached only when every selected entity passed the checks, so the command is
            // enabled.
            status.Enabled = true;
        }
        #endregion

        #region [ オーバーライドメソッド ]

        /// <summary>
        /// コマンドの初期化
        /// </summary>
        /// <param name="cmd">コマンド名</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <returns>処理の成否</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether the command began with a selection; without one,
            // initialization reports failure and nothing below is set up.
            ObjectStart = (selectEntity.Count > 0);
            if (!ObjectStart)
            {
                return (false);
            }

            // 配置元の選択エンティティの保持
            selectedMachineEntities = selectEntity;

            // スポット部材用選択点の初期化
            selectSpotPoint = new SelectPoint();

            // 選択点の設定
            selectSpotPoint.SelectMode = SelectPoint.SelectModeFlags.LockedPoint;
            selectSpotPoint.Panel.SetParameterKey("Cmd.Parts.SpotPartsCreate", true, true, 10, 10, "45");

            // The dialog gets its command argument before the panels are built, because the height
            // panel below reads spotDialog.Arg.SelectTreeDialog.Name as its update key.
            spotDialog = new SpotPartsCreateDialog();
            spotDialog.Arg = GetSpotPartsCommandArg();

            // レイヤパネルの登録
            AddLayerPanel(LayerPanelValueType.Kind_Doorstop, "点検口");

            // 図形作成パネルの登録
            AddDesignPanel(DesignPanelValueType.Kind_ContructParts, true, true, true, true, false);
            // 部材選択パネルをパネルに登録
            spotPanel = new SpotPartsCreatePanel();
            // The panel's open button reuses ShowDialog, the same handler that OnStart, OnRestart
            // and the context form's 部材の変更 button call.
            spotPanel.ButtonOpenClick += new EventHandler(ShowDialog);
            AddPanel(spotPanel, 10);

            // 高さ設定パネルをパネルに登録
            heightPanel = new SpotPartsHeightPanel(2, FloorHeightSetting, Settings);
            heightPanel.RoomHeightVisible = false;
            // Height changes on this panel go to OnPanelChanged, which copies the floor name into
            // createArg and rebuilds the preview once a point has been hovered.
            heightPanel.PanelChanged += OnPanelChanged;
            heightPanel.UpdateKey = spotDialog.Arg.SelectTreeDialog.Name;
            heightPanel.HeightType = "";
            AddPanel(heightPanel, 10);
            // 基準ベースの高さを取得して高さ設定パネルに記録しておく。
            Point basePoint = GetBaseEntity().GetBasePoint();
            // BaseHeight is read from the base entity (see GetBaseEntity) once here; CreateEntity
            // later uses it as the Z of each spot point when the view normal is parallel to Z.
            heightPanel.BaseHeight = basePoint.Z;

            return true;
        }

        /// <summary>
        /// コマンドの開始
        /// </summary>
        public override void OnStart()
        {
            // Point picking is armed before the dialog opens, and the selector's base point is the
            // base entity's, the same point CreateEntity measures the move vector from.
            SelectItem = selectSpotPoint;
            Point point = GetBaseEntity().GetBasePoint();
            selectSpotPoint.SetBasePoint(point);

            // The dialog's size is restored from the Cmd.Parts.SpotPartsCreateDialog. keys, which
            // ShowDialog writes back after each showing.
            Parameters.GetWindowSize("Cmd.Parts.SpotPartsCreateDialog.", spotDialog);
            spotDialog.Text = this.Name;
            spotDialog.OnInitialize();

            // ダイアログを表示する。
            ShowDialog(this, null);
        }

        /// <summary>
        /// コマンドの終了
        /// </summary>
        public override void OnEnd()
        {
            // 配置元の選択エンティティをクリアする
            selectedMachineEntities.Clear();

            // 作業をクリアする。
            selectSpotPoint.Clear();

            // Previous values are saved before the dialog is closed; any exception from either
            // call is discarded so OnEnd still completes.
            try
            {
                if (spotDialog != null)
                {
                    spotDialog.Arg.SavePreviousValues();
                    spotDialog.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// コマンドの再起動
        /// </summary>
        public override void OnRestart()
        {
            // retryShowDlg is set only by ShowDialog when the dialog was aborted for a
            // measurement; the flag is cleared before reopening so a later restart does not reopen
            // the dialog again.
            if (retryShowDlg == true)
            {
                retryShowDlg = false;
                ShowDialog(this, null);
            }
        }

        #region [ 完了関係 ]

        /// <summary>
        /// 完了
        /// </summary>
        public override void OnEnter()
        {
            // Enter and Back are both always enabled and both just end the command; only
            // OnSelectChangedPoint adds linkage items and flushes the doors.
            CommandEnd();     // コマンドを終了する。
        }

        /// <summary>
        /// 完了ボタンの状態を返す。
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        #endregion [ 完了関係 ]

        #region [ 戻る関係 ]

        /// <summary>
        /// 戻る
        /// </summary>
        public override void OnBack()
        {
            // Back behaves exactly like Enter.
            CommandEnd();     // コマンドを終了する。
        }

        /// <summary>
        /// 戻るボタンの状態を返す。
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        #endregion [ 戻る関係 ]

        #region [ コンテキスト関係 ]

        /// <summary>
        /// コンテキストフォームが表示された。
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param> 
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel relies on createArg and selectedPoint already being set, that is
            // on a part chosen in the dialog and a point hovered, since the rotate control below
            // reads both.
            ContextPanel panel = new ContextPanel();
            panel.AddButton("部材の変更", ShowDialog);

            // パネルに高さ設定コントロールを配置
            SpotPartsHeightControl2 spotPartsHeightControl = new SpotPartsHeightControl2(FloorHeightSetting, Settings);
            // The height control starts as a copy of the height panel's current values and
            // history; ContextHeightChanged copies its edits back, so the panel stays the one
            // place CreateEntity reads heights from.
            spotPartsHeightControl.SetFloorHeightSetting();
            spotPartsHeightControl.FloorHeight = heightPanel.FloorHeight;
            spotPartsHeightControl.FloorName = heightPanel.FloorName;
            spotPartsHeightControl.AlignmentHeight = heightPanel.AlignmentHeight;
            spotPartsHeightControl.IsRoomHeight = heightPanel.IsRoomHeight;
            spotPartsHeightControl.IsCeiling = heightPanel.IsCeiling;
            spotPartsHeightControl.RoomOffsetHeight = heightPanel.RoomOffsetHeight;
            spotPartsHeightControl.SetHeightHistory(heightPanel.GetHeightHistory());
            spotPartsHeightControl.RoomHeightVisible = heightPanel.RoomHeightVisible;
            //レイアウト調整
            spotPartsHeightControl.Height /= 3;
            spotPartsHeightControl.PanelChanged += ContextHeightChanged;
            panel.AddControl(spotPartsHeightControl);

            // パネルにスポット部材回転コントロールを配置
            contextControlRotate = new SpotPartsRotateControlAxis(createArg.PartsItem.IsMachineCategory, false, true);
            // The rotate control is initialized from the hovered point's viewport axes and from
            // createArg's rotation, mirror flag, scale flag and scale, so it opens showing the
            // preview's present state.
            Point vector = selectedPoint.Viewport.Vector;
            Point normal = selectedPoint.Viewport.Normal;
            contextControlRotate.SetMatrix(vector, normal, createArg.RotateMatrix, createArg.IsXReverse, createArg.IsScale, createArg.Scale);
            contextControlRotate.ExistResetEvent = true;
            contextControlRotate.ButtonClickEvent += ContextRotateClick;
            contextControlRotate.ButtonResetClickEvent += ContextRotateResetClick;
            // Rotate-by-line starts a line pick through ContextRotateByLineClick, and the picked
            // line arrives in OnSpuitedLine.
            contextControlRotate.ButtonRotateByLineClickEvent += ContextRotateByLineClick;
            panel.AddControl(contextControlRotate);

            // The two base point buttons work on the part's alignment items: OnBasePointChanged
            // shows them as trackers, and OnBasePointReset restores the part's default index.
            panel.AddSeparator();

            //基準挿入点Button
            panel.AddButton("基準点の変更", "", "basePointChangedButton", true, false, OnBasePointChanged);
            //基準挿入点リセットButton
            panel.AddButton("基準点のリセット", "", "basePointResetButton", true, false, OnBasePointReset);

            // コンテキストフォームにパネルを設定し、表示する。
            contextForm.Panel = panel;
        }

        #endregion [ コンテキスト関係 ]

        #region [ 作業点の取得 ]

        /// <summary>
        /// 作業点の移動されたら、作業点を保持し、部材エンティティを表示する。       
        /// </summary>
        /// <param name="tempItem">作業点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // selectedPoint is replaced by a new object filled through Copy on every move;
            // CreateEntity, the context controls and the trackers all read the point and viewport
            // from it.
            selectedPoint = new SelectedPoint();
            selectedPoint.Copy(tempItem);

            // 座標を取得したら、部材エンティティを生成して表示する。
            CancelUpdateEntities();
            // Pending entities are cancelled first, which discards the doors built for the
            // previous position so only the set for the current point remains.
            CreateEntity();
        }

        /// <summary>
        /// 作業点が外れたら、部材表示をキャンセルして終了する。
        /// </summary>
        public override void OnLeavePoint()
        {
            // Leaving a point drops the preview but keeps selectedPoint, so height or rotation
            // changes made afterwards still rebuild at the last position.
            CancelUpdateEntities();
        }

        /// <summary>
        /// 作業点が選択されようとしたら、作業点の妥当性を検証し妥当であるか返す。
        /// </summary>
        /// <param name="tempItem">作業点</param>
        /// <returns>選択して良いか</returns>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // 作業点から高さを取得できた場合は層がなければ警告を出す。
            if (CheckLayerIDAndFloor(heightPanel.FloorName) != 0)
            {
                // A non-zero result from CheckLayerIDAndFloor for the height panel's floor name
                // rejects the point, so no door is committed there.
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// 作業点が選択されたら、作業終了する。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // With nothing in the selector there is no confirmed point, and nothing is done.
            if (selectSpotPoint.Count < 1)
            {
                return;
            }

            // The confirmed point is taken from the selector's first entry rather than from the
            // last hover, so the committed doors match the point actually chosen.
            selectedPoint = new SelectedPoint();
            selectedPoint.Copy(selectSpotPoint[0]);
            CancelUpdateEntities();
            CreateEntity();
            // リンク動作を生成
            AddLinkageItem();

            // The order matters: the doors must exist before AddLinkageItem pairs them with their
            // sources, and they are flushed only after the links are added; then the command ends.
            FlushUpdateEntities();
            CommandEnd();
        }

        # endregion [ 作業点の取得 ]

        #region [ ペンの取得 ]

        /// <summary>
        /// ペンの移動されたら、ペン情報を変更し、部材の角度を調整する。       
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="item">選択ライン</param>
        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            // This runs after the rotate-by-line button's StartSpuitLine; with no preview doors
            // there is nothing to measure the line against.
            if (accessDoorEntities.Count == 0)
            {
                return;
            }
            ValleLia.Math.Line line = item.Line;
            Viewport viewport = item.Viewport;
            // 角度の調整
            var tranceAngle = GetRotateAngleWithEntityToLine(accessDoorEntities[0], line, viewport);
            // An angle of exactly zero means the door already lines up with the line, so nothing
            // changes.
            if (tranceAngle == 0.0)
            {
                return;
            }
            // The Z rotation is multiplied into the rotate control's matrix; ContextRotateClick
            // then copies that matrix into createArg, rebuilds the preview and saves the rotation.
            ValleLia.Math.Matrix rotMatrix = ValleLia.Math.Matrix.RotationZ(tranceAngle);
            contextControlRotate.MultipleMatrix(rotMatrix);
            ContextRotateClick(this, null);

        }

        /// <summary>
        /// ペンの取得がキャンセルされた。
        /// </summary>
        /// <param name="key">キー</param>
        public override void OnCancelSpuitLine(string key)
        {
        }

        #endregion [ ペンの取得 ]

        #endregion [ オーバーライドメソッド ]

        #region [ プライベートメソッド ]

        /// <summary>
        /// スポット部材コマンド引数を取得
        /// </summary>
        private SpotPartsCommandArg GetSpotPartsCommandArg()
        {
            // The command argument is set up in Normal mode for facility part sheets, and the tree
            // language comes from the application.
            SpotPartsCommandArg arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
            arg.Command = this;
            arg.DlgFileType = Databases.PartsSheetFileTypes.Facility;
            arg.SelectedLanguage = Application.SpotPartsTreeLanguage;
            // 選択先を、キー名IDで取得する
            string cmdID = Parameters.GetString("Cmd.Parts.AccessDoorCreate.CmdID", "Inspect");
            // The tree opens at the path found for the stored command ID, which defaults to
            // Inspect and is rewritten by ShowDialog after each OK; 建築[部材] is passed with it to
            // FindInitTreePath.
            string idPath = arg.FindInitTreePath(cmdID, "建築[部材]");
            string libPath = "";
            arg.SetDefault(idPath, libPath, libPath);
            // The tree dialog name set here is the one OnInitialize hands to the height panel as
            // its update key.
            arg.SelectTreeDialogName = arg.DefaultDialogName;

            // 置換え設定ファイルを読み込み
            arg.ExchangeNameSettings.Load(DocumentSettings);
            return arg;
        }

        /// <summary>
        /// パネルが変更された。
        /// </summary>
        /// <param name="object">オブジェクト</param>
        /// <param name="args">引数</param>
        private void OnPanelChanged(object @object, EventArgs args)
        {
            // createArg and selectedPoint stay null until a part is chosen and a point is hovered,
            // so each step is skipped on its own until then.
            if (createArg != null)
            {
                createArg.FloorName = heightPanel.FloorName;
            }
            if (selectedPoint != null)
            {
                // 高さを変更されたら、部材エンティティを生成して表示する。
                CancelUpdateEntities();
                CreateEntity();
            }
        }

        /// <summary>
        /// 部材選択ダイアログを表示する。
        /// </summary>
        /// <param name="object">オブジェクト</param>
        /// <param name="args">引数</param>
        private void ShowDialog(object @object, EventArgs args)
        {
            // On a repeat showing, the dialog is given the current rotation, so rotations made
            // through the context panel or a line pick carry into the dialog's preview.
            if (createArg != null)
            {
                spotDialog.SetRotateMatrix(createArg.RotateMatrix);
                spotDialog.OnReShow();
            }

            // ダイレクト作成エンティティを削除して、ダイアログを表示する。
            CancelUpdateEntities();
            // The preview is cancelled before the modal dialog opens, so no outdated doors remain
            // while a different part may be chosen.
            spotDialog.SetLibraryMsg();
            // ModalDialog.Show returns when the dialog closes; its size is then saved for OnStart
            // to restore next time.
            System.Windows.Forms.DialogResult result = ModalDialog.Show(spotDialog);

            // サイズの記録
            Parameters.SetWindowSize("Cmd.Parts.SpotPartsCreateDialog.", spotDialog);

            if (result == DialogResult.OK)
            {
                // 選択された部材を基に、スポット部材エンティティを生成し、表示する。
                spotPanel.MsgText = "";
                spotPanel.ButtonImage = spotDialog.GetButtonImage();
                // createArg is rebuilt from scratch on every OK, so rotation, scale and alignment
                // index start from the dialog and stored parameters rather than from the previous
                // part.
                createArg = GetSpotPartsCreateArg(spotDialog);
                // Scale comes from the Cmd.Parts.SpotPartsCreate.PartsScale parameter, defaulting
                // to 2, and replaces the dialog's value; CreateEntity applies it only when IsScale
                // is set.
                double scale = Parameters.GetDouble("Cmd.Parts.SpotPartsCreate.PartsScale", 2);
                createArg.Scale = scale;
                // A missing spot info or part item shows a message and ends the command, since
                // CreateEntity cannot build a door without them.
                if (createArg.SpotInfo == null)
                {
                    ValleLia.Application.MessageBox.Show("配置情報の呼び出しに失敗しました。", "部材配置");
                    CommandEnd();
                    return;
                }
                PartsItem partsItem = createArg.PartsItem;
                if (partsItem == null)
                {
                    ValleLia.Application.MessageBox.Show("部材の呼び出しに失敗しました。", "部材配置");
                    CommandEnd();
                    return;
                }
                spotPanel.MsgText = partsItem.GetPropertyValue("名称", "");
                OperationMessage = "配置する位置を指定します。";
                // With a rotatable preview, the dialog's rotation is saved under the part folder's
                // .Rotate key; without one, the saved rotation for this part is loaded into
                // createArg.RotateMatrix instead.
                if (spotDialog.HasRotatablePreview())
                {
                    TemporaryParameters.set_String(createArg.PartsItem.PartsID.FolderFullID + ".Rotate", createArg.RotateMatrix.ToString());
                }
                else
                {
                    spotDialog.LoadRotateMatrix(createArg.PartsItem.PartsID, ref createArg.RotateMatrix);
                }

                // The chosen tree's command ID is stored so the next run of this command opens the
                // dialog at the same place.
                string cmdID = spotDialog.Arg.SelectTreeList.CmdID;
                Parameters.set_String("Cmd.Parts.AccessDoorCreate.CmdID", cmdID);
            }
            else
            {
                // An Abort caused by a measurement interrupt does not end the command:
                // retryShowDlg is set, the measure command starts, and OnRestart reopens the
                // dialog afterwards. Any other result ends the command.
                if ((result == DialogResult.Abort) && (spotDialog.DialogCloseAction == SpotPartsCreateDialog.DialogCloseActions.MeasureInterrupt))
                {
                    retryShowDlg = true;
                    string cmd = "Cmd.Drawing.Measure";
                    Application.MainForm.OnCommand(cmd);
                }
                else
                {
                    // OKボタン以外は、コマンドを終了する。
                    CommandEnd();
                    return;
                }
            }

        }
        
        #region [ コンテキストのイベント ]

        /// <summary>
        ///　コンテキスト高さ設定パネルの値が変更された。
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">イベント引数</param>
        private void ContextHeightChanged(object sender, EventArgs e)
        {
            // Only SpotPartsHeightControl2 senders are handled; the values copied back are the
            // same set OnShownContextForm copied into the control.
            if (sender is SpotPartsHeightControl2 control)
            {
                heightPanel.FloorHeight = control.FloorHeight;
                heightPanel.FloorName = control.FloorName;
                heightPanel.AlignmentHeight = control.AlignmentHeight;
                heightPanel.IsRoomHeight = control.IsRoomHeight;
                heightPanel.IsCeiling = control.IsCeiling;
                heightPanel.RoomOffsetHeight = control.RoomOffsetHeight;
            }
        }

        /// <summary>
        /// 回転行列が変更された
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">イベント引数</param>
        private void ContextRotateClick(object sender, EventArgs e)
        {
            if (contextControlRotate != null)
            {
                // The control's plane matrix replaces the rotation outright rather than being
                // combined with it. OnPanelChanged then rebuilds the preview, and the rotation is
                // saved under the part folder's .Rotate key, the same key ShowDialog uses.
                createArg.RotateMatrix = contextControlRotate.PlaneMatrix;
                createArg.IsXReverse = contextControlRotate.IsXReverse;
                createArg.IsScale = contextControlRotate.IsScale;
                createArg.Scale = contextControlRotate.Scale;
                OnPanelChanged(this, null);

                // 回転状態の保存
                TemporaryParameters.set_String(createArg.PartsItem.PartsID.FolderFullID + ".Rotate", createArg.RotateMatrix.ToString());
            }
        }
        
        /// <summary>
        /// 回転行列リセットボタンが押された
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">イベント引数</param>
        private void ContextRotateResetClick(object sender, EventArgs e)
        {
            if (contextControlRotate != null)
            {
                // Reset replaces only the rotation with the identity; mirror and scale keep the
                // control's values.
                createArg.RotateMatrix = Matrix.Identity;
                createArg.IsXReverse = contextControlRotate.IsXReverse;
                createArg.IsScale = contextControlRotate.IsScale;
                createArg.Scale = contextControlRotate.Scale;
                OnPanelChanged(this, null);

                // 回転状態の保存
                TemporaryParameters.set_String(createArg.PartsItem.PartsID.FolderFullID + ".Rotate", createArg.RotateMatrix.ToString());

                // The control is reloaded with the identity rotation so it shows the reset state;
                // this reads selectedPoint's viewport, so a point must have been hovered.
                Point vector = selectedPoint.Viewport.Vector;
                Point normal = selectedPoint.Viewport.Normal;
                contextControlRotate.SetMatrix(vector, normal, createArg.RotateMatrix, createArg.IsXReverse, createArg.IsScale, createArg.Scale);
            }
        }

        /// <summary>
        /// 線回転ボタンが押された
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">イベント引数</param>
        private void ContextRotateByLineClick(object sender, EventArgs e)
        {
            // The key passed here is not checked by OnSpuitedLine, which handles any picked line
            // the same way.
            StartSpuitLine("Command.AccessDoorCreate.SpuitLine");
        }

        #endregion [  ]

        /// <summary>
        /// 目標点取得
        /// </summary>
        private Point GetAlignmentPoint(FacilityEntity entity)
        {
            // A default Point, meaning no shift, is returned when the entity is null or has no
            // alignment items.
            Point retPoint = new Point();
            if (entity == null)
            {
                return (retPoint);
            }
            // The alignment items depend on the viewport, on the spot info's alignment key and on
            // the alignment height that CreateEntity copies from the height panel into createArg.
            var items = entity.GetAlignmentItems(selectedPoint.Viewport, createArg.SpotInfo.AlignmentKey, createArg.AlignmentHeight);
            if (items != null)
            {
                int count = items.Length;
                if (count > 0)
                {
                    int indexMax = count;   // 最大位置
                    // The double modulo maps any stored index, including a negative one, into
                    // 0..count-1. With 4 items, index 5 gives 5 % 4 = 1, then (1 + 4) % 4 = 1;
                    // index -1 gives -1 % 4 = -1, then (-1 + 4) % 4 = 3.
                    SpotCreateAlignmentItem item = items[((createArg.AlignmentIndex % indexMax) + indexMax) % indexMax];  // 有効な基準点になる位置　%は剰余演算
                    // The vector runs from the chosen alignment point to the entity's base point;
                    // CreateEntity moves the door by it, so the chosen alignment point ends up
                    // where the base point was.
                    retPoint = entity.BasePoint - item.Point;
                    return (retPoint);
                }
            }
            return (retPoint);
        }

        /// <summary>
        /// 追従基準点の変更: the first hatch's alignment points become handles; clicking one
        /// (OnTrackerClicked) makes it the base point and turns point selection back on.
        /// </summary>
        private void OnBasePointChanged(object sender, EventArgs e)
        {
            // Nothing happens until a point has been hovered and at least one preview door exists;
            // only the first door's alignment items are offered.
            if (selectedPoint == null || accessDoorEntities == null || accessDoorEntities.Count == 0)
            {
                return;
            }
            var items = accessDoorEntities[0].GetAlignmentItems(selectedPoint.Viewport, createArg.SpotInfo.AlignmentKey, createArg.AlignmentHeight);
            if (items == null || items.Length == 0)
            {
                return;
            }
            // Clearing SelectItem stops point picking while the trackers are shown;
            // OnTrackerClicked sets it back to selectSpotPoint.
            SelectItem = null;
            ClearTracker();
            Trackers trackers = new Trackers();
            for (int i = 0; i < items.Length; i++)
            {
                Tracker tracker = new Tracker();
                tracker.LayoutID = selectedPoint.Layout.ID;
                // The item's index goes into the tracker's cursor name, and OnTrackerClicked reads
                // it back from there, so the two must keep the same format.
                tracker.CursorName = ValleLia.Entities.PrmName.get_PassPoints(i);
                tracker.Clicked += new TrackerEventHandler(this.OnTrackerClicked);
                tracker.ToolTipText = "";
                tracker.ClientColorNo = SystemColorNo.AltWireframe;
                tracker.Viewport = selectedPoint.Viewport;
                // Each tracker sits at one alignment item's point, in the hovered viewport and
                // layout.
                tracker.Point = items[i].Point;
                trackers.Add(tracker);
            }
            AddTrackers(trackers);
        }

        /// <summary>
        /// 追従基準点: リセットボタンが押されたら、デフォルト値に変更する
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">引数</param>
        private void OnBasePointReset(object sender, EventArgs e)
        {
            // The index returns to the spot info's default and the stored per-folder index is
            // removed, so GetSpotPartsCreateArg also falls back to the default next time; the
            // preview is not rebuilt here.
            createArg.AlignmentIndex = createArg.SpotInfo.AlignmentIndex;
            Parameters.Remove(createArg.PartsItem.FolderFullID + ".AlignmentIndex");
        }
        
        /// <summary>
        /// トラッカーの追従基準点が変更された
        /// </summary>
        /// <param name="tracker">トラッカー</param>
        /// <param name="e">引数</param>
        private void OnTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // The index is parsed from the tracker's cursor name, with 0 as the fallback, and
            // stored per part folder so later placements of this part start from it;
            // GetAlignmentPoint folds out-of-range values back into range. Point picking then
            // resumes.
            createArg.AlignmentIndex = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);
            Parameters.set_Int32(createArg.PartsItem.FolderFullID + ".AlignmentIndex", createArg.AlignmentIndex);
            ClearTracker();
            SelectItem = selectSpotPoint;
        }

        /// <summary>
        /// スポット部材作成用引数の生成
        /// </summary>
        /// <param name="spotDialog">選択ダイアログ</param>
        /// <returns>スポット部材作成用引数の生成</returns>
        private SpotPartsCreateArg GetSpotPartsCreateArg(SpotPartsCreateDialog spotDialog)
        {
            // The argument is filled from the dialog's current selection. Rotation comes from the
            // dialog's argument, and ViewMatrix stays the identity until CreateEntity sets it.
            SpotPartsCreateArg arg = new SpotPartsCreateArg();
            arg.ID = ID;
            arg.PartsItem = spotDialog.GetPartsItem();
            arg.SpotInfo = spotDialog.GetPartsSpotInfo();
            arg.Parameter = spotDialog.GetSpotPartsParameters();
            arg.ChainedItems = spotDialog.GetChainedItems();
            arg.Properties = spotDialog.GetProperties();
            arg.PartsCode = spotDialog.GetPartsCode();
            arg.PartsSubCode = spotDialog.GetPartsSubCode();
            arg.IsChangeSize = spotDialog.IsChangeSize();
            arg.SingleType = spotDialog.GetSingleType();
            arg.NonAggregate = spotDialog.GetNonAggregate();
            arg.DefaultMatrix = spotDialog.GetDefaultMatrix();
            arg.RotateMatrix = spotDialog.Arg.RotateMatrix;
            arg.ViewMatrix = Matrix.Identity;
            arg.IsParametric = spotDialog.IsParametric();
            arg.IsPartsRotate = spotDialog.IsPartsRotate();
            arg.IsConnectMode = spotDialog.IsConnectMode();
            arg.ConnectItemCount = spotDialog.GetConnectItemCount();
            arg.ConnectAlignmentIndex = spotDialog.GetConnectAlignmentIndex();
            arg.IsReverseLeftSide = spotDialog.IsReverseLeftSide();
            arg.UserPartsLayerName = spotDialog.GetLayerName();
            // The alignment index that OnTrackerClicked stored for this part folder is used when
            // present; otherwise the spot info's default is used.
            int index = arg.SpotInfo.AlignmentIndex;
            arg.AlignmentIndex = Parameters.GetInt32(arg.PartsItem.FolderFullID + ".AlignmentIndex", index);
            // The dialog's own GetSpotPartsCreateArg runs last, so anything it sets on arg takes
            // precedence over the values above.
            spotDialog.GetSpotPartsCreateArg(arg);
            return (arg);
        }

        /// <summary>
        /// 部材エンティティを生成する。
        /// </summary>
        private void CreateEntity()
        {
            // Building needs a chosen part, a hovered point and at least one source entity; until
            // then the earlier accessDoorEntities list is left unchanged.
            if (createArg == null)
            {
                return;
            }
            if (selectedPoint == null)
            {
                return;
            }
            if (selectedMachineEntities.Count < 1)
            {
                return;
            }
            // The list is replaced on every call. It holds one door for each source entity whose
            // creation succeeded, in source order, and AddLinkageItem pairs them by index.
            accessDoorEntities = new List<FacilityEntity>();
            createArg.FloorName = heightPanel.FloorName;
            createArg.AlignmentHeight = heightPanel.AlignmentHeight;
            createArg.IsSpot = true;
            createArg.IsSpotConnect = false;
            FacilityEntity entity = GetBaseEntity() as FacilityEntity;
            Point basePoint = entity.GetBasePoint();
            // Each door keeps its source's offset from the base entity. With the base entity at
            // (0,0,0), another source at (1000,0,0) and the point picked at (500,200,0),
            // moveVector is (500,200,0) and the spot points are (500,200,0) and (1500,200,0)
            // before BasePointRound.
            Point moveVector = selectedPoint.Point - basePoint;
            for (int index = 0; index < selectedMachineEntities.Count; index++)
            {
                Point cPoint = Point.BasePointRound((selectedMachineEntities[index].Entity.GetBasePoint()) + moveVector);
                createArg.SpotPoint = cPoint;
                // When the viewport normal is parallel to Z, the picked Z is replaced by the base
                // height stored in OnInitialize, so a plan-view pick keeps the base entity's
                // height.
                if (selectedPoint.Viewport != null)
                {
                    if (Point.ZVector.IsParallel(selectedPoint.Viewport.Normal))
                    {
                        createArg.SpotPoint.Z = heightPanel.BaseHeight;
                    }
                }

                // 基準点の生成
                PartsAlignmentInfo alignmentInfo = new PartsAlignmentInfo();
                SpotPartsCreateArg arg = createArg;
                alignmentInfo.Point = arg.SpotPoint;
                // Scale is 1 unless IsScale is set; mirroring follows IsXReverse, and the
                // alignment axes start as world X and Z.
                alignmentInfo.Scale = arg.IsScale ? arg.Scale : 1;
                alignmentInfo.ReverseX = arg.IsXReverse;
                alignmentInfo.Vector = Point.XVector;
                alignmentInfo.Normal = Point.ZVector;

                // エンティティ生成
                PartsItem partItem = createArg.PartsItem;
                PartsFolder folder = partItem.ParentFolder;
                // The entity is created from the DLL and class named by the part's folder; a
                // result that is not a FacilityEntity is skipped, which leaves fewer doors than
                // sources.
                FacilityEntity pumpEntity = CreateEntity(folder.DllName, folder.ClassName) as FacilityEntity;
                if (pumpEntity != null)
                {
                    pumpEntity.EntityTypeName = partItem.ParentFolder.EntityTypeName;
                    pumpEntity.SetPartsID(partItem.PartsID, partItem.SheetRevisionID);
                    pumpEntity.BaseFloorName = createArg.FloorName;
                    pumpEntity.PartsAlignmentInfo = alignmentInfo;
                    // The door goes on the layer from the registered layer panel. When a design
                    // panel exists, the door takes its pen colour, width and pattern, and takes
                    // its paint only when paint is visible.
                    pumpEntity.LayerID = GetLayerID();
                    if (DesignPanel != null)
                    {
                        if (DesignPanel.VisiblePaint)
                        {
                            pumpEntity.Paint = DesignPanel.Paint;
                        }
                        pumpEntity.PenColor = DesignPanel.Color;
                        pumpEntity.PenWidth = DesignPanel.Width;
                        pumpEntity.PenPattern = DesignPanel.Pattern;
                        pumpEntity.SinglePenWidth = DesignPanel.Width;
                        pumpEntity.SinglePenPattern = DesignPanel.Pattern;
                    }
                    pumpEntity.Single = createArg.SingleType == SpotPartsCommandArg.SingleTypes.Single;
                    pumpEntity.NonAggregate = createArg.NonAggregate == "TRUE";
                    pumpEntity.SetViewportData(selectedPoint.Viewport);

                    // When the picked normal is parallel to Z, ViewMatrix is built from that
                    // plane, with the normal flipped if its Z component is not positive, so views
                    // from above and below give the same upward plane. Any other view uses the
                    // identity.
                    if (Point.ZVector.IsParallel(selectedPoint.Normal))
                    {
                        if (Point.ZVector.ComponentsOfVector(selectedPoint.Normal) > 0)
                        {
                            Matrix matrix = Matrix.FromPlane(selectedPoint.Normal, selectedPoint.Vector);
                            createArg.ViewMatrix = matrix;
                        }
                        else
                        {
                            Matrix matrix = Matrix.FromPlane(-selectedPoint.Normal, selectedPoint.Vector);
                            createArg.ViewMatrix = matrix;
                        }
                    }
                    else
                    {
                        Matrix matrix = Matrix.Identity;
                        createArg.ViewMatrix = matrix;
                    }

                    // 回転
                    RotateArg rotateArg = new RotateArg();
                    arg = createArg;
                    // The three rotations are applied about the spot point in this order: the
                    // part's default matrix, then the view matrix, then the user's rotation from
                    // the dialog or the context controls.
                    rotateArg.BasePoint = arg.SpotPoint;
                    rotateArg.RotateMatrix = createArg.DefaultMatrix;
                    pumpEntity.Rotate(rotateArg);
                    rotateArg.RotateMatrix = createArg.ViewMatrix;
                    pumpEntity.Rotate(rotateArg);
                    rotateArg.RotateMatrix = createArg.RotateMatrix;
                    pumpEntity.Rotate(rotateArg);

                    // パラメータを適用
                    pumpEntity.SetSpotPartsParameters(createArg.Parameter, true);
                    // Parameters and cached properties from the dialog are applied after the
                    // rotations and before the alignment shift.
                    pumpEntity.SetPropertiesCache(createArg.Properties);

                    pumpEntity.PartsCode = createArg.PartsCode;
                    pumpEntity.PartsSubCode = createArg.PartsSubCode;

                    // 移動
                    MoveArg move = new MoveArg();
                    // The door is then moved by GetAlignmentPoint's vector, which uses the stored
                    // alignment index, and added to the list.
                    Point movePoint = GetAlignmentPoint(pumpEntity);
                    move.MoveVector = movePoint;
                    pumpEntity.Move(move);
                    accessDoorEntities.Add(pumpEntity);
                }
            }
        }

        /// <summary>
        /// リンク動作アイテムを追加する
        /// </summary>
        private void AddLinkageItem()
        {
            // Links are made only when every source produced a door, so index i in both lists
            // refers to the same pair.
            if (accessDoorEntities == null)
            {
                return;
            }
            if (selectedMachineEntities.Count != accessDoorEntities.Count)
            {
                return;
            }
            for (int index = 0; index < selectedMachineEntities.Count; index++)
            {
                //リンク元の既存紐付けを解除
                List<uint> idList = selectedMachineEntities[index].Entity.GetLinkedList();
                // The AccessDoor linkage item is removed from each entity that the source lists as
                // linked, so those earlier links are dropped before the new door is linked.
                if (idList != null)
                {
                    if (idList.Count > 0)
                    {
                        foreach (uint id in idList)
                        {
                            var entity = FindEntity(id) as FacilityEntity;
                            if (entity != null)
                            {
                                entity.DeleteLinkageItem("AccessDoor");
                            }
                        }
                    }
                }
                //リンク元との紐付け
                if (accessDoorEntities[index] != null)
                {
                    FacilityEntity accessDoorEntity = accessDoorEntities[index];
                    Point linkageBasePoint = selectedMachineEntities[index].Entity.GetBasePoint();
                    // The link stores the door's offset from the source's base point as text, with
                    // the source entity as the target under the AccessDoor key.
                    Point vector = accessDoorEntity.BasePoint - linkageBasePoint;
                    accessDoorEntity.AddLinkageItem("AccessDoor", selectedMachineEntities[index].Entity, vector.ToString(), null);
                }
            }
        }

        /// <summary>
        /// 基準のエンティティを取得する
        /// </summary>
        private DbEntity GetBaseEntity()
        {
            // The tracker parameter's entity is preferred; without one, the last selected entity
            // becomes the base, so the selection must not be empty, which OnInitialize checks.
            DbEntity baseEntity = selectedMachineEntities.TrackerParam.Entity;
            if (baseEntity == null)
            {
                int lastIndex = selectedMachineEntities.Count - 1;
                baseEntity = selectedMachineEntities[lastIndex].Entity;
            }
            return (baseEntity);
        }

        #endregion [ プライベートメソッド ]
    }
}
