/*
 * Creates electrical board control areas as Zone entities in the board-territory category. Panel
 * mode 0 builds a rectangle from two diagonal points, and mode 1 builds a polygon from picked
 * vertices. Point picks flow through the selecting, moving and changed-point callbacks into
 * SetEntity, which rebuilds the one shared entity field as a rubber-band preview. Committing
 * cancels that preview, stores the board color in the zone settings, rebuilds the entity without
 * rubber color and flushes it. The ribbon setting panel, and a linked copy in the context form,
 * supply the board name and color and drive the eyedropper, list dialog and preview refreshes.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Zone = ValleLia.Entities.General.Zone;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 盤領域を作成するコマンド
    /// </summary>
    public class BoardTerritoryCreate : Command
    {
        #region コマンドの一連の操作

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BoardTerritoryCreate()
        {
            // アトリビュートの解決中にエンティティ関連の操作を行うのを避けるため遅延を行う。
            DelayUpdateEntityTree = true;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any prior selection is dropped, because the command works only from the points it
            // picks itself.
            selectEntity.Clear();
            // The point selector is created with the Temp flag and becomes the active SelectItem
            // in OnStart.
            selectPoint = new SelectPoint
            {
                SelectMode = SelectPoint.SelectModeFlags.Temp
            };

            // 共通パネル
            settingPanel = new BoardTerritoryCreateSettingPanel();
            // Both panels live in fields that later callbacks read without null checks.
            panel = new BoardTerritoryCreatePanel(FloorHeightSetting);

            // Colors are loaded before SetBoardTerritoryParameter so that it can find the stored
            // color of the current board name instead of falling back to a default.
            settingPanel.SetColorsFromZoneSetting(ZoneSetting.Clone());
            settingPanel.SetBoardTerritoryParameter();
            // The initial list comes from GetElectricBoardNames, and names created while the
            // command runs are added later by AddBoardNameComboBox.
            settingPanel.BoardNameList = GetElectricBoardNames();
            AddLayerPanel(LayerPanelValueType.ColorWithBorder, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.WidthPatternPaint, false, true, true, true, false);
            AddPanel(settingPanel, 20);
            AddPanel(panel, 20);

            //　イベント設定
            settingPanel.BoardTerritoryColorChanged += BoardTerritoryColorChanged;
            settingPanel.SpuitClicked += SpuitClicked;
            settingPanel.BoardTerritoryListClicked += BoardTerritoryListClicked;

            // ModeChanged is subscribed only on the ribbon panel, not on the context-form copy.
            panel.ModeChanged += ModeChanged;
            return true;
        }

        /// <summary>
        /// コマンド開始時に呼ばれる。
        /// <para>初期化の最後と同時にお呼ばれる。</para>
        /// </summary>
        public override void OnStart()
        {
            // レイヤーの初期値を設定
            SetLayerInitial(LayerInitialKey);

            // Sets the prompt and angle pitch for the current mode before any point is picked.
            SetSelectionMode();
            SelectItem = selectPoint;
        }
        /// <summary>
        /// コマンド終了時に呼ばれる。
        /// </summary>
        public override void OnEnd()
        {
            selectPoint.Clear();
        }
        /// <summary>
        /// モードの切り替わり
        /// </summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// 確定可能時に呼ばれる
        /// </summary>
        public override void OnEnter()
        {
            // In practice this is reached with zero points or with three or more in polygon mode,
            // because OnEnterStatus disables Enter in every other case.
            if (selectPoint.Count >= 3)
            {
                // An empty name stops the commit but keeps the picked points, so the user can type
                // a name and press Enter again.
                if (string.IsNullOrEmpty(settingPanel.BoardName))
                {
                    Application.Message.Error("Please specify board name");
                    return;
                }

                // When IsCrossArea is true, only the preview is cancelled and nothing is stored,
                // though the points are still cleared below.
                if (entity.IsCrossArea())
                {
                    Application.Message.Error("Cannot create control area of the board cross to another side.");
                    CancelUpdateEntities();
                }
                else
                {
                    // The preview is cancelled and the field cleared so that SetEntity builds a
                    // fresh entity with Color.Empty as its rubber color. UpdateZoneSetting stores
                    // the color first, then FlushUpdateEntities commits the result, and that flush
                    // is what lets OnBack undo it.
                    CancelUpdateEntities();
                    entity = null;
                    UpdateZoneSetting();
                    SetEntity(null, false);
                    FlushUpdateEntities();
                    // After the commit, the name joins the combo list and the color table is
                    // rebuilt so later lookups include this board.
                    settingPanel.AddBoardNameComboBox();

                    settingPanel.SetColorsFromZoneSetting(ZoneSetting.Clone());
                }
                // Points are reset in both branches so the next area starts from nothing.
                selectPoint.Clear();
                selectPoint.SetBasePoint();
                entity = null;
            }
            else
            {
                // Only zero points lead here, so pressing Enter with an empty selection finishes
                // the command.
                CommandEnd();
            }
        }

        /// <summary>
        /// 確定のステータス設定
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // With no points, Enter is enabled and acts as finishing the command.
            if (selectPoint.Count == 0)
            {
                status.Enabled = true;
            }
            else if (panel.Mode == 1 && selectPoint.Count >= 3)
            {
                // Vertices are filtered with RemoveNearPoint(true), the same call SetEntity
                // applies, and at least three must remain for Enter to be enabled.
                PointArray points = selectPoint.GetPoints();
                points.RemoveNearPoint(true);
                status.Enabled = points.Count >= 3 ? true : false;
            }else status.Enabled = false;
        }

        /// <summary>
        /// 選択点の戻す　設定起動
        /// </summary>
        public override void OnBack()
        {
            // Back undoes a committed area while this command has flushed anything; otherwise it
            // ends the command.
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// 戻す起動状態を更新時に呼ばれる
        /// <para>OnEnterStatus,OnBackStatus,OnEndStatus参照</para>
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        /// <summary>
        /// コンテキストフォームが表示された時に呼ばれる
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets fresh copies of both panels, linked to the ribbon panels
            // through InitContextPanel.
            ContextPanel contextPanel = new ContextPanel();
           
            var settingControl = new BoardTerritoryCreateSettingPanel();
            settingControl.InitContextPanel(settingPanel);
            settingControl.SetColorsFromZoneSetting(ZoneSetting.Clone());
            //　イベント設定
            settingControl.SpuitClicked += SpuitClicked;
            // BoardTerritoryColorChanged is not wired on the copy, because the copy pushes its
            // color to the ribbon panel instead of raising that event.
            settingControl.BoardTerritoryListClicked += BoardTerritoryListClicked;
            contextPanel.AddControl(settingControl);

            contextPanel.AddSeparator();

            BoardTerritoryCreatePanel control = new BoardTerritoryCreatePanel(FloorHeightSetting);
            control.InitContextPanel(panel);
            contextPanel.AddControl(control);
            contextForm.Panel = contextPanel;
        }
        #endregion
        #region ポイント設定

        /// <summary>
        /// 点の選択中
        /// </summary>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // A pick whose surface normal is at 90 degrees to Z lies on a vertical face, as in a
            // section view, and is rejected.
            double angle = Point.Angle(tempItem.Normal, Point.ZVector);
            // 平面以外は飛ばし
            if (Angle.IsNear(angle, 90))
            {
                return false;
            }

            // The floor of the lower height is checked, with ties going to floor 1, matching the
            // base floor that SetEntity assigns. For example, Height1 = 0 and Height2 = 3000
            // checks FloorName1.
            string floorName = panel.FloorName2;
            if (panel.Height1 <= panel.Height2)
            {
                floorName = panel.FloorName1;
            }

            // The pick is accepted only when CheckLayerIDAndFloor returns 0.
            return CheckLayerIDAndFloor(floorName) == 0;
        }

        /// <summary>
        /// 点の場所移動時に呼ばれる
        /// <para>オーバーで呼ばれる。</para>
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The preview needs a first point, so moving the cursor before any pick draws nothing.
            if (selectPoint.Count >= 1)
            {
                SetEntity(tempItem, true);
            }
        }

        /// <summary>
        /// ベースポイントの場所から離れたと通知される
        /// </summary>
        public override void OnLeavePoint()
        {
            // When the cursor leaves, the preview is redrawn from committed points only.
            if (selectPoint.Count >= 1)
            {
                SetEntity(null, true);
            }
        }

        /// <summary>
        /// ベースポイントが変化確定した時に呼ばれる。
        /// <para>ベースポイントの変化がない場合は呼ばれない。</para>
        /// <para>選択点の操作を行った場合はかならず呼ばれる</para>
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // An empty selection also cancels any preview still held and resets the base point.
            if (selectPoint.Count == 0)
            {
                if (entity != null)
                {
                    CancelUpdateEntities();
                    entity = null;
                }
                selectPoint.SetBasePoint();
                return;
            }

            // In rectangle mode the second point commits the area at once, without Enter.
            if (panel.Mode == 0)
            {
                if (selectPoint.Count < 2) return;

                var p1 = selectPoint[0].Point;
                var dp = selectPoint[1].Point - p1;
                var vector1 = selectPoint[1].Vector;
                // The axes come from the second pick's Vector and the cross product of its Normal
                // with it. The rectangle therefore follows the pick's local orientation rather
                // than the world axes.
                var vector2 = Point.Cross(selectPoint[1].Normal, vector1);

                // A diagonal with no extent along either axis would give a flat rectangle, so the
                // second point is withdrawn. For example, with axes X and Y, a diagonal of (5, 0)
                // fails on the Y component.
                if (Calc.IsNearZero(dp.ComponentsOfVector(vector1)) || Calc.IsNearZero(dp.ComponentsOfVector(vector2)))
                {
                    selectPoint.Back();
                    return;
                }

                // Without a name, the second point is withdrawn so the user can name the board and
                // pick it again.
                if (string.IsNullOrEmpty(settingPanel.BoardName))
                {
                    Application.Message.Error("Please specify board name");
                    selectPoint.Back();
                    return;
                }

                // This is the same commit sequence as OnEnter: drop the preview, store the color,
                // rebuild without rubber color and flush.
                CancelUpdateEntities();
                entity = null;
                UpdateZoneSetting();
                SetEntity(null, false);
                FlushUpdateEntities();
                settingPanel.AddBoardNameComboBox();

                settingPanel.SetColorsFromZoneSetting(ZoneSetting.Clone());


                entity = null;
                selectPoint.Clear();
                selectPoint.SetBasePoint();
            }
            else
            {
                // In polygon mode the preview is redrawn and the base point moves to the last
                // vertex, so the rubber line starts there.
                SetEntity(null, true);
                var index = selectPoint.Count - 1;
                var p = selectPoint[index].Point;
                selectPoint.SetBasePoint(p);
            }
        }

        /// <summary>
        /// スポイトの対象を決定する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="entity"></param>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // Eyedropper targets are limited to electrical board facilities and existing
            // board-territory zones.
            FacilityEntity facility = entity as FacilityEntity;
            if (facility != null && facility.IsElBoard()) return true;

            Zone zone = entity as Zone;
            if (zone != null && zone.IsBoardTerritory) return true;

            return false;
        }

        /// <summary>
        /// スポイトした結果のエンティティに応じて設定を行う
        /// </summary>
        /// <param name="key"></param>
        /// <param name="entity"></param>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            // Only the name is copied: a board facility's ElBoardName or a zone's ZoneName.
            FacilityEntity facility = entity as FacilityEntity;
            if (facility != null && facility.IsElBoard())
            {
                settingPanel.BoardName = facility.ElBoardName;
                return;
            }
            Zone zone = entity as Zone;
            if (zone != null && zone.IsBoardTerritory)
            {
                settingPanel.BoardName = zone.ZoneName;
                return;
            }
        }
        #endregion

        #region Eventハンドラ
        /// <summary>
        /// モード切り替え時に呼ばれる
        /// </summary>
        void ModeChanged(object sender, EventArgs e)
        {
            // A mode switch abandons the preview and all picked points, then resets the prompt and
            // angle pitch for the new mode.
            CancelUpdateEntities();
            entity = null;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SetSelectionMode();
            // When RepeatTemp returns false, the preview is rebuilt directly through SetEntity.
            if (!RepeatTemp()) SetEntity(null, true);
        }
        /// <summary>
        /// 盤領域色が変わった時に呼ばれる
        /// </summary>
        void BoardTerritoryColorChanged(object sender, EventArgs e)
        {
            // Only the preview reacts here; the color is stored in the settings at commit time by
            // UpdateZoneSetting.
            RepeatTemp();
        }
        /// <summary>
        /// 盤色吸出し操作
        /// </summary>
        void SpuitClicked(object sender, EventArgs e)
        {
            // OnSpuitingEntity filters the candidates and OnSpuitedEntity applies the chosen one.
            StartSpuit("Choose a board to refer to", SpuitEntity.TooltipTextTypes.ZeroColor);
        }
        /// <summary>
        /// 盤領域色一覧操作
        /// </summary>
        void BoardTerritoryListClicked(object sender, EventArgs e)
        {
            // The dialog edits a clone, so the live settings change only after OK.
            BoardTerritoryListDialog dialog = new BoardTerritoryListDialog(ZoneSetting.Clone());
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                ZoneSetting setting = dialog.GetZoneSetting();
                // Settings are written, in their own flush, only when the edited copy differs from
                // the current ones.
                if (!ZoneSetting.Equals(setting))
                {
                    CancelUpdateEntities();
                    GetZoneSettingsEntity().Set(setting);
                    FlushUpdateEntities();
                }
                // Panel colors and board name follow the dialog even when no setting changed.
                settingPanel.SetColorsFromZoneSetting(setting);
                settingPanel.BoardName = dialog.SelectedBoardName;
            }
        }
        #endregion

        #region プライベート
        /// <summary>
        /// レイヤの初期値
        /// </summary>
        const string LayerInitialKey = "電気\\盤の管理範囲\\";

        /// <summary>
        /// 点の選択操作
        /// </summary>
        SelectPoint selectPoint;

        /// <summary>
        /// パネル
        /// </summary>
        BoardTerritoryCreatePanel panel;

        /// <summary>
        /// パネル
        /// </summary>
        BoardTerritoryCreateSettingPanel settingPanel;

        /// <summary>
        /// 命令で作成しているエンティティ
        /// </summary>
        Zone entity = null;

        // エンティティに各要素を設定する
        #region エンティティに対する操作

        /// <summary>
        /// モードに応じた操作メッセージと角度ピッチを設定する。
        /// </summary>
        void SetSelectionMode()
        {
            // Mode 0 sets the angle pitch to "X,Y", and mode 1 sets a pitch of 15.
            if (panel.Mode == 0)
            {
                OperationMessage = "Specify two positions to be diagonal points of control area of the board. Specify vertex of rectangle viewed from plane. (Cannot specify from section plan view)";
                string value = "X,Y";
                selectPoint.Panel.AnglePitch = value;
            }
            else
            {
                OperationMessage = "Specify vertex of control area of the board (Cannot specify from section plan view)";
                string value = "15";
                selectPoint.Panel.AnglePitch = value;
            }
        }
        /// <summary>
        /// 作成するエンティティに値を設定する
        /// </summary>
        /// <param name="tempPoint">一時点(未確定点)</param>
        /// <param name="isTemp">一時表示かどうか</param>
        void SetEntity(SelectedPoint tempPoint, bool isTemp)
        {
            // When nothing has been picked, no entity is created or changed.
            var p = selectPoint[0];

            if (p == null) return;

            // The entity is created once and reused by each later call until a caller clears the
            // field.
            if (entity == null) entity = (Zone)CreateEntity(typeof(Zone));

            entity.SetCommonMode(p.Layout, p.Viewport, ModelMode.All);
            entity.LayerID = GetLayerID();
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;
            entity.ZoneCategory = "___BOARDTERRITORY___";
            entity.ZoneName = settingPanel.BoardName;
            // A rubber color marks the preview; committed entities get Color.Empty.
            entity.ZoneRubberColor = isTemp ? Color.FromArgb(settingPanel.BoardTerritoryColor) : Color.Empty;

            PointArray points;
            // Rectangle corners are added in this order: the first point, the first point moved
            // along vector1, the opposite corner, and the first point moved along vector2. For
            // example, (0,0,0) and (3,2,0) with vector1 X and normal Z give vector2 Y and corners
            // (0,0), (3,0), (3,2), (0,2).
            if (panel.Mode == 0)
            {
                points = new PointArray();

                SelectedPoint p2;
                // Once two points are committed the second one is used; before that, the cursor
                // point is.
                if (selectPoint.Count >= 2)
                {
                    p2 = selectPoint[1];
                }
                else
                {
                    p2 = tempPoint;
                }

                // With neither a second pick nor a cursor point, the method returns after setting
                // only the common properties.
                if (p2 == null) return;

                var dp = p2.Point - p.Point;
                var vector1 = p2.Vector;
                var vector2 = Point.Cross(p2.Normal, vector1);

                points.Add(p.Point);
                var v1 = vector1 * dp.ComponentsOfVector(vector1);
                var p3 = p.Point + v1;
                points.Add(p3);
                points.Add(p2.Point);
                var v2 = vector2 * dp.ComponentsOfVector(vector2);
                var p4 = p.Point + v2;
                points.Add(p4);

            }
            else
            {
                // Polygon vertices are the committed points plus the cursor point when one is
                // given.
                points = selectPoint.GetPoints();
                if (tempPoint != null) points.Add(tempPoint.Point);
            }
            points.RemoveNearPoint(true);

            // The lower height becomes the base floor and elevation, with ties going to floor 1,
            // and the gap becomes Depth. For example, Height1 3000 and Height2 0 give FloorName2,
            // height 0 and depth 3000.
            if (panel.Height1 <= panel.Height2)
            {
                entity.BaseFloorName = panel.FloorName1;
                entity.FloorHeight = panel.Height1;
                entity.Height = panel.Height1;
            }
            else
            {
                entity.BaseFloorName = panel.FloorName2;
                entity.FloorHeight = panel.Height2;
                entity.Height = panel.Height2;
            }
            double depth = System.Math.Abs(panel.Height1 - panel.Height2);
            entity.Depth = depth;
            entity.SetPoints(points);
        }
        #endregion


        #region Zone設定更新
        /// <summary>
        /// 盤の管理範囲色の設定を更新する
        /// </summary>
        void UpdateZoneSetting()
        {
            // Records the current board's color under its name in the board-territory category,
            // creating the category if it is absent.
            string boardName = settingPanel.BoardName;
            Color boardTerritoryColor = Color.FromArgb(settingPanel.BoardTerritoryColor);

            var zoneSetting = ZoneSetting;
            var category = zoneSetting.GetBoardTerritoryCategory();
            if (category == null) category = zoneSetting.AddBoardTerritoryCategory();
            ZoneData data = category[boardName];
            if (data == null)
            {
                ZoneData temp = new ZoneData(boardName, boardTerritoryColor);
                category.Add(temp);
            }
            else
            {
                // If the stored color already matches, nothing is written or redrawn.
                if (data.Color == boardTerritoryColor) return;
                data.Color = boardTerritoryColor;
            }
            // The check-mode flag is passed to Set; outside check mode, existing zones with this
            // name are redrawn so they show the new color.
            GetZoneSettingsEntity().Set(zoneSetting, CheckModeSetting.IsBoardTerritoryCheckMode());
            if (!CheckModeSetting.IsBoardTerritoryCheckMode())
            {
                var c = Zones.GetBoardTerritoryCategory();
                if (c != null)
                {
                    foreach (var v in c)
                    {
                        // Only zones with ExternalID 0 are redrawn.
                        if (v.ZoneName == boardName && v.ExternalID == 0)
                        {
                            var e = FindEntity(v.ID) as Zone;
                            if (e != null) e.UpdateDrawEntity();
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
