/*
 * Implements an interactive drawing command that assigns fabrication numbers (a system name plus a
 * number) to piping or spiral-duct entities. It records every assignment in a shared `Systematics`
 * aggregate. The fourth command token picks pipe mode or spiral-duct mode, and that choice decides
 * which option panels are built. Picks from the user arrive through `OnSelectingEntity` and
 * `OnSelectChangedEntity`, and the panel options decide between single, range and whole-system
 * numbering, per-unit numbering and valve-joint numbering. In pipe per-unit single mode, picks are
 * gathered and numbered on Enter; every other mode numbers as soon as the selection changes. Each
 * pass either commits with `FlushUpdateEntities` or rolls back with `CancelUpdateEntities`, then
 * redraws the rubber labels (`rubberItems`) and the dummy marks (`dummyEnts`, `addPackings`). Back
 * undoes the last commit and rebuilds the aggregate from the drawing.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 施工番号付けコマンドクラスです。
  /// </summary>
  public class FabricateNumbering : Command
  {
    #region "列挙体"


    /// <summary>
    /// 編番のモードを指定します。
    /// </summary>
    private enum NumberingMode
    {
      /// <summary>
      /// ダクト以外。
      /// </summary>
      Pipe,
      /// <summary>
      /// スパイラルダクト。
      ///</summary>
      Spiral,
    }
    #endregion "列挙体"

    #region "フィールド"

    /// <summary>
    /// Set once in `OnInitialize`. In Spiral mode `panel2` stays null, and in Pipe mode `panel4`
    /// stays null. Every read of either panel is therefore guarded by a mode test, by a null test,
    /// or by `panel.UnitMode` being false.
    /// </summary>
    private NumberingMode mode = NumberingMode.Pipe;

    /// <summary>
    /// 施工番号付けパネルを設定します。
    /// </summary>
    private FabricateNumberingPanel panel;

    /// <summary>
    /// 対象モードパネルを設定します。
    /// </summary>
    private FabricateNumberingPanel2 panel2;

    /// <summary>
    /// 付加モードパネルを設定します。
    /// </summary>
    private FabricateNumberingPanel3 panel3;

    /// <summary>
    /// 施工番号付けパネルを設定します。
    /// </summary>
    private FabricateNumberingSpiralDuctPanel panel4;

    /// <summary>
    /// 選択したエンティティ一覧を設定します。
    /// </summary>
    private SelectEntity selectEntity;

    /// <summary>
    /// 選択したエンティティのID一覧を設定します。
    /// </summary>
    private UInt32Collection selectedEntityIDs = null;

    /// <summary>
    /// 編番集計を設定します。
    /// </summary>
    private Systematics systematics = null;

    /// <summary>
    /// ラバー一覧を設定します。
    /// </summary>
    private List<RubberOfRouteText> rubberItems;

    /// <summary>
    /// ダミーエンティティ一覧を設定します。
    /// </summary>
    private DbEntities dummyEnts = null;

    /// <summary>
    /// 一時的に編番を付ける梱包のエンティティ一覧を設定します。
    /// </summary>
    private DbEntities addPackings = null;
    #endregion "フィールド"

    #region "コンストラクタ"

    /// <summary>
    /// コマンドオブジェクトを初期化します。
    /// </summary>
    public FabricateNumbering() : base() { }
    #endregion "コンストラクタ"

    #region "イベント"

    /// <summary>
    /// コマンドプロパティを初期化します。
    /// </summary>
    /// <param name="cmd">コマンド文字列。</param>
    /// <param name="args">コマンド引数。</param>
    /// <param name="selectEntity">入力フィルター。</param>
    /// <returns>初期化に成功すればtrueを戻します。</returns>
    public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
    {
      // The parameter hides the field of the same name, so this clears the framework's filter. The
      // command's own `SelectEntity` is assigned to the field further down.
      selectEntity.Clear();
      // Only an exact "SpiralDuct" in the fourth token selects spiral mode. A shorter command
      // array, or any other token, falls back to Pipe. For example, a three-element `cmd` always
      // gives Pipe.
      if (cmd.Length > 3 && cmd[3] == "SpiralDuct")
      {
        this.mode = NumberingMode.Spiral;
      }
      else
      {
        this.mode = NumberingMode.Pipe;
      }
      // Each initializer builds a fresh `Systematics` from every entity in the drawing and
      // registers its panels. This must happen before `OnStart`, because labels and dummy marks
      // are computed from that aggregate.
      switch (this.mode)
      {
        case NumberingMode.Pipe:
          this.InitializePipe();
          break;
        default:
          this.InitializeSpiral();
          break;
      }
      // Range, group, mini-bar and module selection are turned off. Entities therefore reach the
      // command one pick at a time, through `OnSelectingEntity` and `OnSelectChangedEntity`.
      this.selectEntity = new SelectEntity();
      this.selectEntity.EnabledSelectRange = false;
      this.selectEntity.EnabledSelectGroup = false;
      this.selectEntity.EnabledMiniBar = false;
      this.selectEntity.EnabledSelectModule = false;

      // Snapshot of the selected IDs. `OnSelectChangedEntity` compares it with the live selection
      // to tell whether a pick was added or removed.
      selectedEntityIDs = new UInt32Collection();

      //ラバー初期化
      rubberItems = new List<RubberOfRouteText>();
      // Initialization has no failure path; the command always starts.
      return true;
    }

    /// <summary>
    /// コマンドを開始する時に実行される処理。
    /// </summary>
    public override void OnStart()
    {
      // Labels for already numbered entities are drawn and the dummy marks computed before the
      // command's selection object is handed to the framework as the active selection.
      ShowRubber();
      UpdateDummySelectEntity();
      OperationMessage = "指定要编号的管";
      SelectItem = this.selectEntity;
    }

    /// <summary>
    /// コマンド終了時に呼ばれます。
    /// </summary>
    public override void OnEnd()
    {
      // Removes every label this command added and all dummy marks, then empties the selection, so
      // nothing drawn by the command stays on screen after it ends.
      DeleteRubber();
      ClearDummySelectEntity();
      selectEntity.Clear();
    }

    /// <summary>
    /// コマンドが開始する前にモードが変更されると呼ばれます。
    /// </summary>
    public override void OnModeChanged()
    {
      // A mode switch invalidates the current picks, so the selection is emptied and the dummy
      // marks are recomputed for the new panel state.
      selectEntity.Clear();
      UpdateDummySelectEntity();
    }

    /// <summary>
    /// [Enter]キーを押したときに呼ばれます。
    /// </summary>
    public override void OnEnter()
    {
      Int32 i;  //カウンタ
      Boolean judge;
      DbEntities errorEntities;
      DbEntities belongingIDs;
      // Enter does real work only in Pipe mode, with per-unit numbering, in single selection.
      // Every other combination either ends the command or just resets the selection.
      switch (this.mode)
      {
        case NumberingMode.Pipe:
          // Without per-unit numbering, each pick is numbered immediately in
          // `OnSelectChangedEntity`, so Enter here simply closes the command.
          if (panel2.IsUnit() == false)
          {
            this.CommandEnd();
            break;
          }
          // An empty selection means there is nothing left to number, so Enter finishes the
          // command.
          if (selectEntity.Count == 0)
          {
            this.CommandEnd();
            break;
          }
          Message.Stock.Clear();

          // In per-unit range mode, numbering runs when the second pick arrives in
          // `OnSelectChangedEntity`, so Enter leaves the selection as it is.
          if (panel2.IsArea())
          {
            //何もしない。
          }
          else
          {
            // In per-unit all mode the numbering already ran on selection. Enter discards pending
            // entity updates and clears the picks.
            if (this.panel2.IsAll())
            {
              //全編付け
              Message.Stock.Flush();
              this.CancelUpdateEntities();

              this.selectEntity.Clear();
              this.UpdateDummySelectEntity();
              break;
            }
            // With divide-point selection, each pick was expanded to its whole unit. Bend-route
            // siblings are dropped first, so a bent run is numbered through one representative
            // piece.
            if (panel.SelectDividePoint)
            {
              RemoveExpandBendRoute();
            }
            //単独
            judge = false;
            // `errorEntities` goes into `SetNumberSingle`'s visited-set slot and is shared by all
            // picks, so an entity reached from an earlier pick is skipped. `belongingIDs` goes
            // into the error slot and collects entities rejected because of a joint conflict.
            errorEntities = new DbEntities();
            belongingIDs = new DbEntities();
            for (i = 0; i < selectEntity.Count; i++)
            {
              // `countUp` is `!IsUnit()`, which is false in this branch. No single call therefore
              // advances the number, and the one `Increment` after the loop gives the whole
              // selection a single number.
              if (this.SetNumberSingle(selectEntity[i].Entity, errorEntities, !panel2.IsUnit(), panel3.BeforeJoint, panel3.NextJoint, belongingIDs))
              {
                judge = true;
              }
            }
            // The rest of each rejected entity's unit loses its numbering. The snapshot is reset
            // because the selection is cleared below.
            if (panel.SelectDividePoint)
            {
              ClearNumber(belongingIDs);
              selectedEntityIDs.Clear();
            }
            // The panel number advances once per Enter, and the combo box is refreshed to list the
            // system names now present.
            panel.Increment();

            panel.SetComboBox();

            Message.Stock.Flush();
            // If at least one pick was numbered, the updates are committed and the labels redrawn.
            // Otherwise every pending change, including partial ones from failed calls, is rolled
            // back.
            if (judge)
            {
              this.FlushUpdateEntities();
              ShowRubber();
            }
            else
            {
              this.CancelUpdateEntities();
            }

            this.selectEntity.Clear();
            this.UpdateDummySelectEntity();
          }
          break;
        default:
          this.CommandEnd();
          break;
      }
    }

    /// <summary>
    /// [Enter]キーを押したときの状態を確認します。
    /// </summary>
    /// <param name="status">コマンドの状態。</param>
    public override void OnEnterStatus(CommandStatus status)
    {
      // Enter is always available, so it can also be used to end the command.
      status.Enabled = true;
    }

    /// <summary>
    /// [<-]キーを押したときに呼ばれます。
    /// </summary>
    public override void OnBack()
    {
      // While earlier commits exist, Back undoes the most recent one. It then rebuilds the
      // aggregate from the drawing, because the undo changed entities behind its back, and passes
      // the new aggregate to the panel. With no commits left, Back ends the command and asks for
      // the selection to be restored.
      if (this.FlushCount > 0)
      {
        this.Undo();
        Invalidate();
        ShowRubber();
        this.CreateSystematics();
        this.panel.SetSystematics(this.systematics);
        UpdateDummySelectEntity();
      }
      else
      {
        ReSelectOnEnd = true;
        CommandEnd();
      }
    }

    /// <summary>
    /// [<-]キーを押したときの状態を確認します。
    /// </summary>
    /// <param name="status">コマンドの状態。</param>
    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
    }

    /// <summary>
    /// マウス右クリックによるコンテキストメニュー配置イベント。
    /// </summary>
    /// <param name="contextForm"></param>
    public override void OnShownContextForm(ContextForm contextForm)
    {
      // The context panel receives the live panel instances, so settings changed through the
      // right-click menu affect the same state that numbering reads.
      if (this.mode == NumberingMode.Pipe)
      {
        FabricateNumberingContextPanel cp = new FabricateNumberingContextPanel(this.panel, panel2, this.panel3);
        contextForm.Panel = cp;
      }
      else
      {
        FabricateNumberingForSpiralDuctContextPanel cp = new FabricateNumberingForSpiralDuctContextPanel(this.panel, panel4, this.panel3);
        contextForm.Panel = cp;
      }

    }

    /// <summary>
    /// エンティティを選択する時に呼び出されます。
    /// </summary>
    /// <param name="entity">フィルタリングされたエンティティ。</param>
    /// <returns>選択するエンティティならtrueを、それ以外はfalse。</returns>
    public override Boolean OnSelectingEntity(DbEntity entity)
    {
      // With the valve option on in Pipe mode, the wider valve-joint filter is used, which accepts
      // any valve-joint entity. Otherwise the mode-aware filter decides.
      if (this.mode == NumberingMode.Pipe && panel.CheckBoxValve)
      {
        return this.IsNumberingEnableForValveJoint(entity);
      }
      else
      {
        return this.IsNumberingEnable(entity);
      }
    }

    /// <summary>
    /// In Pipe per-unit single mode, picking a pipe also selects the wedge-branch entities on its
    /// bend route that are not burrings. Returning null adds nothing in every other mode.
    /// </summary>
    public override DbEntities OnSelectTogetherEntity(DbEntity entity, bool cancel)
    {
      //単数選択系統番号別
      if (this.mode == NumberingMode.Pipe && panel2.IsUnit() && panel2.IsSingle())
      {
        DbEntities buringIDs = this.GetFabricateJoints(entity as FacilityEntity);
        return buringIDs;
      }
      return null;
    }

    /// <summary>
    /// エンティティの選択情報が変わると呼ばれます。
    /// </summary>
    public override void OnSelectChangedEntity()
    {
      // Splits into two paths. Per-unit single selection in Pipe mode only maintains the selection
      // here. Every other mode numbers the picks at once and then clears them.
      Boolean judge;
      Boolean selectDividePoint;
      //選択ポイント
      if (this.mode == NumberingMode.Pipe && panel2.IsUnit() && panel2.IsSingle())
      {
        // Divide-point selection grows each new pick into its unit and shrinks the selection again
        // when a pick is removed.
        if (panel.SelectDividePoint)
        {
          if (selectEntity.Count > 0)
          {
            // A count larger than the snapshot means something was added, and the newest pick is
            // the last element. For example, snapshot 3 and count 4 gives `selectEntity[3]`.
            if (selectEntity.Count > selectedEntityIDs.Count)
            {
              SelectedEntity se = selectEntity[selectEntity.Count - 1];
              // `GetExpandEntities` returns the unit around the pick. A null result leaves the
              // selection and the snapshot as they are.
              List<FacilityEntity> el = GetExpandEntities(se.Entity as FacilityEntity);
              int selectNo = se.SelectNo;
              if (el == null)
              {
                return;
              }
              //ラバーを一時選択します。
              foreach (FacilityEntity item in el)
              {
                // Unit members not yet selected are added with the pick's `SelectNo` so they group
                // with it. They get empty port points and normals because they were not picked in
                // a view.
                if (!selectEntity.ContainsEntity(item.ID)
                  && !item.Selected)
                {
                  Point portPoint = Point.Empty;
                  Point normal = Point.Empty;
                  selectEntity.Add(item, null, null, portPoint, normal, SelectedEntity.SelectMethod.Undefined, selectNo);
                }
              }
            }
            else
            {
              // Removed IDs are the snapshot minus the current selection. Each removed entity's
              // bend-route pieces are also dropped, so a bent pipe leaves the selection as a
              // whole.
              UInt32Collection remove = this.selectedEntityIDs.Clone();
              remove.RemoveRange(selectEntity.GetEntityIDs());
              UInt32Collection sendIDs = new UInt32Collection();
              //選択から外れたエンティティの曲がりルートも選択から外します。
              foreach (uint id in remove)
              {
                FacilityEntity fent = FindEntity(id) as FacilityEntity;
                if (fent == null)
                {
                  continue;
                }
                DbEntities ent = fent.GetBendRouteEntities();
                if (ent == null)
                {
                  continue;
                }
                sendIDs.AddRange(ent.ToIDArray());
              }
              selectEntity.Remove(sendIDs);
            }
          }
          // The snapshot is refreshed after every change, so the next event compares against the
          // current state.
          selectedEntityIDs = selectEntity.GetEntityIDs();
        }
        UpdateDummySelectEntity();
      }
      else
      {
        // Immediate mode: numbering happens now, and the selection is emptied at the end for the
        // next pick.
        judge = false;
        if (selectEntity.Count > 0)
        {
          Message.Stock.Clear();
          // This local means the valve option, not the panel's divide-point setting of the same
          // name.
          if (this.mode == NumberingMode.Pipe && panel.CheckBoxValve)
          {
            selectDividePoint = true;
          }
          else
          {
            selectDividePoint = false;
          }
          if ((this.mode == NumberingMode.Pipe && panel2.IsArea())
            || (this.mode == NumberingMode.Spiral && panel4.IsArea()))
          //範囲
          {
            // A range needs two picks. After the first pick the method returns early, before
            // messages are flushed and before the selection is cleared, so the first pick stays
            // selected.
            if (selectEntity.Count <= 1)
            {
              return;
            }
            bool ret;
            // With the valve option, the valve variant runs. Otherwise per-unit Pipe mode uses the
            // unit variant, and all remaining cases use the plain range. Each variant uses the
            // second pick's viewport.
            if (selectDividePoint)
            {
              ret = this.SetNumberRangeForValveJoint(selectEntity[0].Entity, selectEntity[1].Entity, selectEntity[1].Viewport);
            }
            else
            {
              if (this.mode == NumberingMode.Pipe && panel2.IsUnit())
              {
                ret = this.SetNumberRangeForUnit(selectEntity[0].Entity, selectEntity[1].Entity, selectEntity[1].Viewport);
              }
              else
              {
                ret = this.SetNumberRange(selectEntity[0].Entity, selectEntity[1].Entity, selectEntity[1].Viewport);
              }
            }
            if (ret)
            {
              panel.SetComboBox();
              judge = true;
            }
          }
          else if ((this.mode == NumberingMode.Pipe && panel2.IsSingle()) || (this.mode == NumberingMode.Spiral && panel4.IsSingle()))
          //単数
          {
            bool ret;
            // The valve single path applies only when the pick implements
            // `IFabricateListUpForValveJoint`. A route picked with the valve option on goes
            // through ordinary single numbering.
            if (selectDividePoint && selectEntity[0].Entity is IFabricateListUpForValveJoint)
            {
              ret = this.SetNumberSingleForValveJoint(selectEntity[0].Entity);
            }
            else
            {
              // `countUp` works out to true here: per-unit Pipe single mode never reaches this
              // branch, and Spiral mode negates to true. Each single pick therefore advances the
              // panel number.
              DbEntities belongingIDs = new DbEntities();
              ret = this.SetNumberSingle(selectEntity[0].Entity, belongingIDs, !(this.mode == NumberingMode.Pipe && panel2.IsUnit()), panel3.BeforeJoint, panel3.NextJoint, null);
            }
            if (ret)
            {
              panel.SetComboBox();
              judge = true;
            }
          }
          else
          //全て
          {
            // All mode numbers the whole connected system reached from the first pick.
            Boolean res;
            res = this.SetNumberAll(selectEntity[0].Entity);
            if (res)
            {
              panel.SetComboBox();
              judge = true;
            }
          }
        }
        // Messages collected during numbering are shown, then the pass is committed or rolled back
        // as a whole.
        Message.Stock.Flush();
        if (judge)
        {
          this.FlushUpdateEntities();
          ShowRubber();
        }
        else
        {
          this.CancelUpdateEntities();
        }
        // Dummy marks are recomputed while the picks are still selected, and the selection is
        // emptied afterwards for the next pick.
        UpdateDummySelectEntity();
        selectEntity.Clear();
      }
    }

    #endregion "イベント"

    #region "メソッド"

    #region "共通"

    #region "初期化"
    /// <summary>
    /// Pipe-mode aggregate and panels. The joint option panel and divide-point selection are
    /// enabled only for per-unit single numbering; `RadioChanged` and `ModeChanged` keep that in
    /// sync.
    /// </summary>
    private void InitializePipe()
    {
      this.systematics = new Systematics(false);
      this.CreateSystematics();
      this.panel = new FabricateNumberingPanel(this.systematics, true);
      this.panel.UpdateSystematics += new FabricateNumberingPanel.UpdateSystematicsEventHandler(this.UpdateSystematics);
      this.panel3 = new FabricateNumberingPanel3(true);
      this.panel3.CheckedChanged += new EventHandler(CheckedChanged);
      this.panel2 = new FabricateNumberingPanel2();
      this.panel2.RadioChanged += new EventHandler(RadioChanged);
      this.panel2.ModeChanged += new EventHandler(ModeChanged);
      this.AddPanel(this.panel2, 10);
      this.AddPanel(this.panel, 10);
      this.AddPanel(this.panel3, 10);
      this.panel.UnitMode = this.panel2.IsUnit();
      this.panel.SelectDividePointEnabled = (this.panel2.IsUnit() && this.panel2.IsSingle());
      this.panel3.Enabled = (this.panel2.IsUnit() && this.panel2.IsSingle());
    }

    /// <summary>
    /// Spiral mode builds a spiral-aware aggregate and a different target panel. No per-unit switch
    /// is registered here.
    /// </summary>
    private void InitializeSpiral()
    {
      this.systematics = new Systematics(true);
      this.CreateSystematics();
      this.panel = new FabricateNumberingPanel(this.systematics, false);
      this.panel.UpdateSystematics += new FabricateNumberingPanel.UpdateSystematicsEventHandler(this.UpdateSystematics);
      this.panel3 = new FabricateNumberingPanel3(false);
      this.panel3.CheckedChanged += new EventHandler(CheckedChanged);
      this.panel4 = new FabricateNumberingSpiralDuctPanel();
      this.panel4.RadioChanged += new EventHandler(RadioChanged);
      this.AddPanel(this.panel4, 10);
      this.AddPanel(this.panel, 10);
      this.AddPanel(this.panel3, 10);
      // `UnitMode` stays false in spiral mode, so `UpdateDummySelectEntity` shows no dummy marks
      // and labels show full name-number text.
      this.panel.UnitMode = false;
      if (panel4.IsSingle())
      {
        this.panel3.Enabled = true;
      }
      else
      {
        this.panel3.Enabled = false;
      }
    }
    #endregion "初期化"
    #region "判定"
    /// <summary>
    /// エンティティが編番可能か判定をします。
    /// </summary>
    /// <param name="entity">エンティティ。</param>
    /// <returns>可能ならtrue。</returns>
    private Boolean IsNumberingEnable(DbEntity entity)
    {
      // Filter used while picking: only facility entities qualify, and the target kind depends on
      // the mode and on per-unit numbering.
      FacilityEntity fent = entity as FacilityEntity;
      if (fent == null)
      {
        return false;
      }
      // Without overwrite, anything already carrying a valve-joint value or a system name is
      // refused.
      if (!this.panel.OverWrite)
      {
        IFabricateListUpForValveJoint vjent = fent as IFabricateListUpForValveJoint;
        if (vjent != null && vjent.IsExistSystematicValue())
        {
          return false;
        }
        if (!string.IsNullOrEmpty(fent.SystematicName))
        {
          return false;
        }
        // Dummy-marked entities are refused unless already in the selection. This lets the
        // framework recheck a current pick without rejecting it.
        if (this.dummyEnts != null && this.dummyEnts.Contains(fent.ID))
        {
          Boolean selected = false;
          if (selectEntity.Count > 0)
          {
            for (Int32 j = 0; j < selectEntity.Count; j++)
            {
              if (selectEntity[j].Entity.ID == fent.ID)
              {
                selected = true;
                break;
              }
            }
          }
          if (!selected)
          {
            return false;
          }
        }
      }
      //なに番を付けようとしているのか。
      if (this.mode == NumberingMode.Spiral)//スパイラルダクト
      {
        // Spiral mode accepts numberable routes that are not pipes.
        if (fent.IsPipe())
        {
          return false;
        }
        else
        {
          return Systematics.CanNumberingRoute(fent);
        }
      }
      else if (this.mode == NumberingMode.Pipe)//ダクト以外
      {
        // Pipe mode never accepts ducts.
        if (fent.IsDuct())
        {
          return false;
        }
        // Per-unit numbering also accepts joints and valves that `CanNumberingJointValveForUnit`
        // allows. Plain numbering accepts routes only.
        if (panel2.IsUnit())//系統番号別
        {
          if (Systematics.CanNumberingRoute(fent))
          {
            return true;
          }
          else
          {
            //管継手の系統番号可能判定
            if (Systematics.CanNumberingJointValveForUnit(fent))
            {
              // A joint or valve qualifies when there is no current viewport, or when it cannot be
              // drawn on its own in that viewport.
              if (CurrentViewport == null || !fent.canSingleDepiction(CurrentViewport))
              {
                return true;
              }
            }
          }
        }
        else
        {
          if (Systematics.CanNumberingRoute(fent))
          {
            return true;
          }
        }
      }

      return false;
    }
    #endregion "判定"
    #region "編番内容設定"
    /// <summary>
    /// エンティティを単数で番号を設定します。
    /// </summary>
    /// <param name="entity">エンティティ。</param>
    /// <returns>編番できればTrue。</returns>
    private Boolean SetNumberSingle(DbEntity entity, DbEntities setNumberEntities, Boolean countUp, Boolean useBeforeJoint, Boolean useNextJoint, DbEntities errorEntities)
    {
      // Core numbering step. `setNumberEntities` is the visited set shared across recursion and
      // caller loops; a null set makes the call fail without doing anything.
      if (setNumberEntities == null)
      {
        return false;
      }
      // An entity already visited counts as success. This stops recursion through burrings and
      // packings that lead back to an earlier entity.
      if (setNumberEntities.Contains(entity.ID))
      {
        return true;
      }
      // The entity is marked visited before any check, so an entity that fails is not retried
      // within the same pass.
      setNumberEntities.Add(entity);
      if (string.IsNullOrEmpty(this.panel.SystematicName))
      {
        Message.Stock.Error("请输入系统名。");
        return false;
      }
      FacilityEntity fent = entity as FacilityEntity;
      if (fent == null)
      {
        return false;
      }
      // Without overwrite, an entity that already has a name and a nonzero number is refused. The
      // error message is only stocked for routes.
      if (!this.panel.OverWrite && !string.IsNullOrEmpty(fent.SystematicName) && fent.SystematicNumber != 0)
      {
        if (fent.IsRoute())
        {
          Message.Stock.Error("指定了编过号的配管，无法覆盖。");
        }
        return false;
      }
      // With overwrite, the old record is removed from the aggregate first, so the re-add below
      // does not meet the entity's previous name and number.
      if (this.panel.OverWrite && !string.IsNullOrEmpty(fent.SystematicName))
      {
        this.systematics.Remove(fent.SystematicName, fent.SystematicNumber, fent.ID);
      }

      // The target name-number pair may already hold a pipe. In that case the new entity's
      // fabrication data must equal it, otherwise the pick is refused; two different contents
      // never share one number.
      if (this.mode == NumberingMode.Spiral)
      {
        SystematicPipeForSpiralDuct sps = this.systematics[this.panel.SystematicName, this.panel.SystematicNumber] as SystematicPipeForSpiralDuct;
        if (sps != null)
        {
          FabricateDataForSpiralDuct newd = new FabricateDataForSpiralDuct();
          newd.Set(fent, false);
          if (sps.Equals(newd) == false)
          {
            Message.Stock.Error("相同系统中存在编号内容不同的配管，请指定其他编号。");
            return false;
          }
        }
      }
      else
      {
        // The same consistency rule for pipe mode, using plain `FabricateData`.
        SystematicPipe sp = this.systematics[this.panel.SystematicName, this.panel.SystematicNumber];
        if (sp != null)
        {
          FabricateData newd = new FabricateData();
          newd.Set(fent, false);
          if (sp.Equals(newd) == false)
          {
            Message.Stock.Error("相同系统中存在编号内容不同的配管，请指定其他编号。");
            return false;
          }
        }
      }

      //単独系統番号付けで入り口に単独制御あり付けされているエンティティが対象ならば、先に入り口の梱包を付ける
      if (this.mode == NumberingMode.Pipe && panel2.IsUnit())
      {
        // In per-unit Pipe mode, burrings on this pipe's bend route and pending packings from
        // `SetDummyEntities` are numbered first, by recursion with the same settings. Members of
        // an expanded selection are skipped because the caller's loop numbers them.
        DbEntities burings = GetBurrings(fent);
        if (burings != null && burings.Count > 0)
        {
          foreach (DbEntity buring in burings.Values)
          {
            if (IsExistExpandEntityByUnitSingleSelect(buring.ID) == false)
            {
              SetNumberSingle(buring, setNumberEntities, countUp, useBeforeJoint, useNextJoint, errorEntities);
            }
          }
        }
        DbEntities packings = addPackings;
        if (packings != null && packings.Count > 0)
        {
          foreach (DbEntity packing in addPackings.Values)
          {
            if (IsExistExpandEntityByUnitSingleSelect(packing.ID) == false)
            {
              SetNumberSingle(packing, setNumberEntities, countUp, useBeforeJoint, useNextJoint, errorEntities);
            }
          }
        }
      }

      Int32 sn = panel.SystematicNumber;
      DbEntities belongingIDs;

      // `FabricateUpdateEntities` writes the name and number onto the entity and returns the
      // entities belonging to it. Spiral mode passes the caller's joint flags; Pipe mode always
      // uses the joint option panel.
      if (mode == NumberingMode.Spiral)//スパイラルダクト
      {
        belongingIDs = Systematics.FabricateUpdateEntities(fent, this.panel.SystematicName, (Int16)sn, useBeforeJoint, useNextJoint, CurrentViewport, true);
      }
      else
      {
        belongingIDs = Systematics.FabricateUpdateEntities(fent, this.panel.SystematicName, (Int16)sn, panel3.BeforeJoint, panel3.NextJoint, CurrentViewport, false);
      }

      //単独系統番号付けで制御ありやねじれ挿入がある場合は、他系統で付けた管接続の制御ありを強制的に他系統を付け解除します。
      if (this.mode == NumberingMode.Pipe && panel2.IsUnit())
      {
        // Only when joints are included: `ids` holds the joints used by every recorded pipe.
        // `ids3` holds the joints this entity would use, minus packings and expanded selected
        // members.
        if (panel3.NextJoint || panel3.BeforeJoint)
        {
          HashSet<UInt32> ids = systematics.GetAllUsedJointsID();
          Systematic s = new Systematic();
          s.Add(fent, false);
          HashSet<UInt32> ids2 = s.GetAllUsedJointsIDHashSet();
          HashSet<UInt32> ids3 = new HashSet<UInt32>();
          //梱包と単独選択の展開対象を除いた管継手を調査対象にします。
          foreach (UInt32 jointID in ids2)
          {
            FacilityEntity joint = FindEntity(jointID) as FacilityEntity;
            if (joint != null && !joint.IsPacking() && !IsExistExpandEntityByUnitSingleSelect(joint.ID))
            {
              ids3.Add(joint.ID);
            }
          }

          //管継手確定
          if (ids.Overlaps(ids3))
          {
            // With overwrite, every other pipe that claims a conflicting joint gives it up, so the
            // joint goes to this entity.
            if (panel.OverWrite)
            {
              ids3.IntersectWith(ids);
              foreach (UInt32 id in ids3)
              {
                Boolean fb;//前
                Boolean fn;//後
                // For each conflicting joint, each recorded pipe using it as its before joint or
                // next joint stops using that side, and the owning pipe keeps its flag for the
                // untouched side. Example: a pipe uses before joint J and next joint K, and J
                // conflicts; it becomes `SetUnitChartUse(false, UnitChartUseNextJoint)`.
                foreach (SystematicPipe sp in systematics.GetAllPipes())
                {
                  UInt32 pipeID = 0;
                  Boolean brings = false;
                  Boolean padkings = false;
                  if (sp.Data.Pipe != null)
                  {
                    pipeID = sp.Data.Pipe.ID;
                  }
                  if (sp.UseBeforeJoint)
                  {
                    if (sp.Data.BeforeJoint != null)
                    {
                      if (sp.Data.BeforeJoint.ID == id)
                      {
                        brings = true;
                        sp.UseBeforeJoint = false;
                        // A before-joint record with a negative number is marked for deletion, and
                        // `Clean` below drops it.
                        if (sp.Number < 0)
                        {
                          sp.Delete = true;
                        }
                      }
                    }
                  }
                  if (sp.UseNextJoint)
                  {
                    if (sp.Data.NextJoint != null)
                    {
                      if (sp.Data.NextJoint.ID == id)
                      {
                        padkings = true;
                        sp.UseNextJoint = false;
                      }
                    }
                  }
                  if (brings || padkings)
                  {
                    if (pipeID != 0)
                    {
                      FacilityEntity pipe = FindEntity(pipeID) as FacilityEntity;
                      if (pipe != null)
                      {
                        if (brings)
                        {
                          fb = false;
                        }
                        else
                        {
                          fb = pipe.UnitChartUseBeforeJoint;
                        }
                        if (padkings)
                        {
                          fn = false;
                        }
                        else
                        {
                          fn = pipe.UnitChartUseNextJoint;
                        }
                        pipe.SetUnitChartUse(fb, fn);
                      }
                    }
                  }
                }
              }
              systematics.Clean();
            }
            else
            {
              // Without overwrite, a joint conflict undoes this entity's numbering, reports it
              // through `errorEntities` and fails.
              fent.ClearFabricate();
              if (errorEntities != null)
              {
                errorEntities.Add(fent);
              }
              Message.Stock.Error("指定了编过号的管件，无法覆盖。");
              return false;
            }
          }
        }
      }

      // Belonging entities other than the entity itself join the visited set, so later iterations
      // in the caller's loop skip them.
      if (belongingIDs != null)
      {
        belongingIDs.Remove(fent.ID);
        foreach (DbEntity ent in belongingIDs.Values)
        {
          if (!setNumberEntities.Contains(ent.ID))
          {
            setNumberEntities.Add(ent);
          }
        }
      }
      this.AddRubber(fent);
      // In spiral mode only non-flexible routes enter the aggregate here; joints are added later
      // through `AddSpiralDuctJoint`. A rejected add fails the call.
      if (this.mode == NumberingMode.Pipe || (fent.IsRoute() && !fent.IsFlexibleDuct()))
      {
        if (!this.systematics.Add(fent, this.panel.Overlap))
        {
          return false;
        }
      }
      if (fent.IsRoute() && this.mode == NumberingMode.Spiral)
      {
        // A number of -1 after the add marks the zero-length-pipe case, whose joints are found
        // through the neighbouring routes.
        if (fent.SystematicNumber == -1)
        {
          //配管長ゼロの場合の、管継手取得対応
          SetZeroLengthNumberingJointForSpiralDuct(fent, setNumberEntities, useBeforeJoint, useNextJoint);
        }
        else
        {
          SetNumberingJointForSpiralDuct(fent, setNumberEntities, useBeforeJoint, useNextJoint);
        }
      }

      if (this.mode == NumberingMode.Pipe)
      {
        //梱包の付け解除判定は、見つけた開始ノードの入口に梱包が存在している場合は、その開始ノードの梱包付け解除で出口側には梱包はありません。
        if (fent.IsRoute() || fent.IsNipple())
        {
          //梱包付け解除処理
          SystematicPipe sp = this.systematics[fent.SystematicName, fent.SystematicNumber];
          // For a numbered route or nipple in Pipe mode, every non-route, non-nipple entity used
          // by its record may be released as a packing.
          if (sp != null)
          {
            if (sp.IDs != null && sp.IDs.Count > 0)
            {
              foreach (FabricateData fd in sp.IDs.Values)
              {
                // The IDs include the record's before and next joints according to its stored
                // flags.
                List<UInt32> ids = fd.GetAllEntityIDs(sp.UseBeforeJoint, sp.UseNextJoint);
                if (ids != null)
                {
                  for (int i = 0; i < ids.Count; i++)
                  {
                    FacilityEntity fsource = FindEntity(ids[i]) as FacilityEntity;
                    if (fsource == null || fsource.IsRoute() || fsource.IsNipple())
                    {
                      continue;
                    }

                    // Outside per-unit numbering, entities whose container node's parent is a
                    // junction are passed over.
                    if (!this.panel2.IsUnit())
                    {
                      ContainerNode pnode = fsource.ContainerNode;
                      if (pnode != null)
                      {
                        if (pnode.ParentNode.Movement.IsJunction())
                        {
                          continue;
                        }
                      }
                    }

                    // Only unnamed entities, or any entity under overwrite, are touched, and
                    // writing happens only in per-unit mode.
                    if (string.IsNullOrEmpty(fsource.SystematicName) || this.panel.OverWrite)
                    {
                      //梱包の付け解除：パネルが系統番号別でのみ解除します。
                      if (this.panel2.IsUnit())
                      {
                        // The packing gets the panel's system name with number -1 and joint number
                        // -1. It is recorded in the aggregate and the visited set.
                        fsource.ClearFabricate();
                        fsource.SystematicName = this.panel.SystematicName;
                        fsource.SystematicNumber = -1;
                        fsource.SystematicJointNumber = -1;
                        this.systematics.Add(fsource, false);
                        setNumberEntities.Add(fsource);
                      }
                    }

                  }
                }
              }
            }
          }
        }
      }

      //連番更新
      if (countUp)
      {
        // `Add` with overlap may have given the entity an existing number. If so, an information
        // message is stocked and the panel keeps its number. Otherwise the number advances.
        // Example: panel 5, an identical pipe already numbered 2 gives the entity 2, and the next
        // pick still gets 5.
        if (fent.SystematicNumber != panel.SystematicNumber
          && (this.mode != NumberingMode.Spiral || fent.SystematicNumber != StringConvert.ToInt16(this.panel.SystematicNumberText)))
        {
          if (this.panel.Overlap)
          {
            Message.Stock.Information("系统中发现了加工内容相同的对象，修改成相同编号。");
          }
        }
        else
        {
          this.panel.Increment();
        }
      }
      return true;
    }

    /// <summary>
    /// エンティティを範囲選択で番号を設定します。
    /// </summary>
    /// <param name="entityS">開始エンティティ。</param>
    /// <param name="entityE">終了エンティティ。</param>
    /// <returns>編番できればTrue。</returns>
    private Boolean SetNumberRange(DbEntity entityS, DbEntity entityE, Viewport viewport)
    {
      // Numbers everything on the route between two picks. It stops at the first failure, and the
      // caller then rolls back the whole pass.
      if (string.IsNullOrEmpty(this.panel.SystematicName))
      {
        Message.Stock.Error("请输入系统名。");
        return false;
      }
      FacilityEntity fentS = entityS as FacilityEntity;
      FacilityEntity fentE = entityE as FacilityEntity;
      if (fentS != null && fentE != null)
      {
        HashSet<UInt32> belongingIDs = new HashSet<UInt32>();
        // The start and end picks are handled separately before and after this list of entities
        // between them.
        DbEntities entities = fentS.GetRouteBetween(fentE, viewport);
        DbEntities setNumberEntities = new DbEntities();
        // With overwrite, every numberable entity in the span is cleared and the aggregate rebuilt
        // first. The consistency check and `Add` in `SetNumberSingle` then do not meet stale
        // records.
        if (this.panel.OverWrite)
        {
          //上書きの場合は、あらかじめ計算に含む全てのエンティティの施工情報を全部クリアします。
          foreach (DbEntity ent in entities.Values)
          {
            if (IsNumberingEnable(ent))
            {
              FacilityEntity fent = ent as FacilityEntity;
              if (fent != null)
              {
                fent.ClearFabricate();
              }
            }
          }
          if (IsNumberingEnable(fentS))
          {
            fentS.ClearFabricate();
          }
          if (IsNumberingEnable(fentE))
          {
            fentE.ClearFabricate();
          }

          CreateSystematics();
          UpdateDummySelectEntity();
        }
        //開始エンティティを先に番号付けします。
        if (this.IsNumberingEnable(fentS))
        {
          // Bend-route siblings of the start, counted only when there are more than one, are
          // remembered so the loop below does not number them again.
          List<UInt32> ids = fentS.GetBendRouteIDs();
          if (ids != null && ids.Count > 1)
          {
            foreach (UInt32 id in ids)
            {
              belongingIDs.Add(id);
            }
          }

          // In Pipe mode, the number advances per entity only outside per-unit numbering. The
          // start uses only its next joint, while the middle entities use both joints.
          if (this.mode == NumberingMode.Pipe)
          {
            Boolean flg = !panel2.IsUnit();
            // A failed start aborts the range.
            if (!this.SetNumberSingle(fentS, setNumberEntities, flg, false, true, null))
            {
              return false;
            }
          }
          else
          {
            if (!this.SetNumberSingle(fentS, setNumberEntities, true, false, true, null))
            {
              //先頭のエンティティで失敗した場合は番号をクリアして、処理を中断します。
              fentS.ClearFabricate();
              return false;
            }
          }
        }
        //開始から終端へ
        if (entities != null)
        {
          //先にエンティティ一覧から、番号付けの順序を決めます。
          List<DbEntity> list = new List<DbEntity>();
          // `findConnect` is only evaluated on the first entity. If that entity's node is not a
          // branch or parent of the start's node, every entity is prepended, which reverses the
          // list. For example, e1, e2, e3 becomes e3, e2, e1; otherwise the order is kept.
          Boolean findConnect = false;
          foreach (DbEntity entity in entities.Values)
          {
            if (list.Count == 0)
            {
              FacilityEntity fent = entity as FacilityEntity;
              if (fent != null)
              {
                ContainerNode gep = fent.ContainerNode;
                ContainerNode gens = fentS.ContainerNode;
                if (gep != null && gens != null && !gep.IsBranchOrParentNode(gens))
                {
                  findConnect = true;
                }
              }
            }
            if (findConnect)
            {
              list.Insert(0, entity);
            }
            else
            {
              list.Add(entity);
            }
          }
          // Entities belonging to the start's bend route are skipped.
          foreach (DbEntity entity in list)
          {
            if (!belongingIDs.Contains(entity.ID))
            {
              List<UInt32> ids = fentS.GetBendRouteIDs();
              if (ids != null && ids.Count > 1)
              {
                foreach (UInt32 id in ids)
                {
                  belongingIDs.Add(id);
                }
              }
              // Middle entities in Pipe mode use both joints, and the number advances only outside
              // per-unit numbering.
              if (this.IsNumberingEnable(entity))
              {
                if (this.mode == NumberingMode.Pipe)
                {
                  Boolean flg = !panel2.IsUnit();
                  if (!this.SetNumberSingle(entity, setNumberEntities, flg, true, true, null))
                  {
                    return false;
                  }
                }
                else
                {
                  // In spiral mode a failure clears that entity's partial numbering and aborts.
                  // Entities numbered earlier are rolled back by the caller.
                  if (!this.SetNumberSingle(entity, setNumberEntities, true, true, true, null))
                  {
                    FacilityEntity ent = entity as FacilityEntity;
                    if (ent != null)
                    {
                      ent.ClearFabricate();
                    }
                    return false;
                  }
                }
              }
            }
          }
        }
        //終端
        if (this.IsNumberingEnable(fentE))
        {
          // The end pick is skipped when it is a piece of the start's bend route.
          if (!belongingIDs.Contains(fentE.ID))
          {
            if (this.mode == NumberingMode.Pipe)
            {
              Boolean flg = !panel2.IsUnit();
              if (!this.SetNumberSingle(fentE, setNumberEntities, flg, false, true, null))
              {
                return false;
              }
            }
            else
            {
              if (!this.SetNumberSingle(fentE, setNumberEntities, true, true, true, null))
              {
                fentE.ClearFabricate();
                return false;
              }
            }
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// エンティティを系統番号範囲選択で番号を設定します。
    /// </summary>
    /// <param name="entityS">開始エンティティ。</param>
    /// <param name="entityE">終了エンティティ。</param>
    /// <returns>編番できればTrue。</returns>
    private Boolean SetNumberRangeForUnit(DbEntity entityS, DbEntity entityE, Viewport viewport)
    {
      // Per-unit range: both picks must sit in a container. Nodes are numbered group by group,
      // then notches and packings between groups are reconciled.
      if (string.IsNullOrEmpty(this.panel.SystematicName))
      {
        Message.Stock.Error("请输入系统名。");
        return false;
      }
      FacilityEntity fentS = entityS as FacilityEntity;
      FacilityEntity fentE = entityE as FacilityEntity;
      if (fentS != null && fentE != null && fentS.ContainerID != 0 && fentE.ContainerID != 0)
      {
        // Nodes for the start, the entities between and the end, in that order.
        List<ContainerNode> tagetNodes = GetTagetNodesForUnitRange(fentS, fentE, viewport);

        // With overwrite, each numberable entity in the span is cleared and the aggregate rebuilt
        // before numbering.
        if (this.panel.OverWrite)
        {
          //上書きの場合は、あらかじめ計算に含む全てのエンティティの施工情報を全部クリアします。
          foreach (ContainerNode node in tagetNodes)
          {
            DbEntity ent = FindEntity(node.ID);
            if (ent != null && IsNumberingEnable(ent))
            {
              FacilityEntity fent = ent as FacilityEntity;
              if (fent != null)
              {
                fent.ClearFabricate();
              }
            }
          }

          CreateSystematics();
          UpdateDummySelectEntity();
        }

        // The first pass returns the nodes it numbered, which the second pass uses to move notches
        // and packings onto their neighbouring route's number.
        List<ContainerNode> setFirstNodes = SetFirstNumberingForUnitRange(tagetNodes);
        if (setFirstNodes == null)
        {
          return false;
        }
        SetSecondNumberingForUnitRange(setFirstNodes);
        return true;
      }
      return false;
    }

    /// <summary>
    /// エンティティを全ての範囲で番号を設定します。
    /// </summary>
    /// <param name="entity">エンティティ。</param>
    /// <returns>編番できればTrue。</returns>
    private Boolean SetNumberAll(DbEntity entity)
    {
      // Numbers the whole system reachable from one pick. `Container.NumberingAll` builds the node
      // order, and a mode-specific routine walks it.
      FacilityEntity fent;
      List<ContainerNode> numberingList = null;

      if (string.IsNullOrEmpty(this.panel.SystematicName))
      {
        Message.Stock.Error("请输入系统名。");
        return false;
      }
      if (entity == null)
      {
        return false;
      }
      fent = entity as FacilityEntity;
      // The pick must belong to a container that actually lists its node. Otherwise nothing is
      // numbered.
      if (fent != null && fent.ContainerID != 0)
      {
        Container c = FindEntity(fent.ContainerID) as Container;
        if (c != null && c.Nodes.Find(fent.ID) != null)
        {
          //あった

          Boolean flg = false;
          GetRouteArg arg = new GetRouteArg();
          // Route search flags per mode: Pipe mode also follows boxes and treats non-cell parts as
          // junctions.
          if (this.mode == NumberingMode.Spiral)
          {
            arg.JunctionFlag = false;
            arg.LowerFlag = true;
            arg.UpperFlag = true;
            arg.BoxFlag = false;
          }
          else
          {
            arg.JunctionFlag = false;
            arg.LowerFlag = true;
            arg.UpperFlag = true;
            arg.BoxFlag = true;
            arg.NonCellPartsJudgmentJunction = true;
          }
          DbEntities routes = fent.GetRouteWithParameter(CurrentViewport, arg);

          // With overwrite, every numberable named entity on the reached routes is cleared. The
          // aggregate is rebuilt only if something was cleared.
          if (this.panel.OverWrite)
          {
            foreach (DbEntity ent in routes.Values)
            {
              if (IsNumberingEnable(ent))
              {
                FacilityEntity rent = ent as FacilityEntity;
                if (rent != null)
                {
                  if (!string.IsNullOrEmpty(rent.SystematicName))
                  {
                    rent.ClearFabricate();
                    flg = true;
                  }
                }
              }
            }
            if (flg)
            {
              this.CreateSystematics();
              this.UpdateDummySelectEntity();
            }
          }

          numberingList = null;
          Boolean newVlaue;
          if (this.mode == NumberingMode.Spiral)
          {
            newVlaue = true;
          }
          else
          {
            newVlaue = false;
          }
          int unitMode;
          if (this.mode == NumberingMode.Pipe && panel2.IsUnit())
          {
            unitMode = 1;
          }
          else
          {
            unitMode = 0;
          }
          // `NumberingAll` fills `numberingList` and reports whether numbering may start. Spiral
          // mode asks for new values, and Pipe per-unit mode asks for unit handling.
          if (c.NumberingAll(fent, ref numberingList, newVlaue, unitMode != 0))
          {
            //番号があるので、編番追加開始
            if (this.mode == NumberingMode.Pipe)
            {
              // In Pipe mode the valve option wins over per-unit numbering.
              if (panel.CheckBoxValve)
              {
                SetNumberAllForValveJoint(numberingList);
              }
              else if (!this.panel2.IsUnit())
              {
                SetNumberAll_Normal(numberingList);
              }
              else
              {
                SetNumberAll_Unit(numberingList);
              }
            }
            else
            {
              SetNumberAll_SpiralDuct(numberingList);
            }
            return true;
          }
          //非番号工事対象OR編番開始済み
          return false;
        }
        else
        {
          return false;
        }
      }
      return false;
    }

    /// <summary>
    /// 通常の全編付け。
    /// </summary>
    /// <param name="numberingList">編番対象のノードデータ一覧</param>
    /// <returns></returns>
    private Boolean SetNumberAll_Normal(List<ContainerNode> numberingList)
    {
      // Walks the node list and numbers each numberable entity once, with `countUp` true, so every
      // success takes the next panel number.
      if (numberingList == null)
      {
        return false;
      }
      DbEntity ent;
      List<UInt32> ids;
      ContainerNode node;//ノード格納用　
      // Visited IDs include bend-route pieces, so a bent pipe reached through any piece is
      // numbered once.
      HashSet<UInt32> numberingIDs = new HashSet<UInt32>();//エンティティ抜けを防ぐために、通した物件は記憶しておく。
      FacilityEntity fEnt;
      DbEntities belongingIDs = new DbEntities();
      for (int i = 0; i < numberingList.Count; i++)
      {
        node = numberingList[i];
        // Nodes with ID 0 carry no entity and are skipped.
        if (node.ID == 0)
        {
          continue;
        }

        if (numberingIDs.Contains(node.ID))
        {
          continue;
        }

        ent = this.FindEntity(node.ID);
        if (ent != null && this.IsNumberingEnable(ent))
        {
          numberingIDs.Add(ent.ID);

          fEnt = ent as FacilityEntity;
          if (fEnt != null)
          {
            ids = fEnt.GetBendRouteIDs();
            if (ids != null && ids.Count > 1)
            {
              foreach (UInt32 bendRouteID in ids)
              {
                numberingIDs.Add(bendRouteID);
              }
            }
          }
          // Individual failures are ignored, and the method returns true once the list is walked.
          this.SetNumberSingle(ent, belongingIDs, true, panel3.BeforeJoint, panel3.NextJoint, null);
        }
      }
      return true;
    }

    /// <summary>
    /// 系統番号別の全編付け。
    /// </summary>
    /// <param name="numberingList">編番対象のノードデータ一覧</param>
    private Boolean SetNumberAll_Unit(List<ContainerNode> numberingList)
    {
      // Numbers one unit at a time. Every entity in a unit gets the same number, and the panel
      // advances once per unit that numbered something. Example: starting at 7, unit U1 gets 7 and
      // unit U2 gets 8.
      if (numberingList == null)
      {
        return false;
      }
      DbEntity ent;
      ContainerNode node;//ノード格納用　
      Dictionary<UInt32, Boolean> numberingIDs = new Dictionary<UInt32, bool>();//エンティティ抜けを防ぐために、通した物件は記憶しておく。
      DbEntities belongingIDs = new DbEntities();
      for (int i = 0; i < numberingList.Count; i++)
      {
        node = numberingList[i];
        if (node.ID == 0)
        {
          continue;
        }

        if (numberingIDs.ContainsKey(node.ID))
        {
          continue;
        }
        // Chip nodes never start a unit.
        if (node.Movement.IsChip())
        {
          continue;
        }
        // `GetOneUnit` returns the entities between division points around this node. A null or
        // empty result skips the node.
        List<FacilityEntity> unitEnts = GetOneUnit(node, false);
        if (unitEnts == null)
        {
          continue;
        }
        if (unitEnts.Count == 0)
        {
          continue;
        }
        Boolean judge = false;
        for (int j = 0; j < unitEnts.Count; j++)
        {
          ent = unitEnts[j];
          if (numberingIDs.ContainsKey(ent.ID))
          {
            continue;
          }
          if (IsNumberingEnable(ent))
          {
            numberingIDs[unitEnts[j].ID] = true;
            FacilityEntity fEnt = ent as FacilityEntity;
            if (fEnt != null)
            {
              List<UInt32> ids = fEnt.GetBendRouteIDs();
              if (ids != null && ids.Count > 1)
              {
                foreach (UInt32 bendRouteID in ids)
                {
                  numberingIDs[bendRouteID] = true;
                }
              }
            }
            // `countUp` is false, so the number stays fixed within the unit.
            this.SetNumberSingle(ent, belongingIDs, false, panel3.BeforeJoint, panel3.NextJoint, null);
            //番号付けしたエンティティを記憶
            foreach (DbEntity bent in belongingIDs)
            {
              // The visited set grows across all units, and re-marking entities from earlier units
              // has no effect.
              numberingIDs[bent.ID] = true;
            }
            judge = true;
          }
        }
        if (judge)
        {
          this.panel.Increment();
        }
      }
      return true;
    }

    /// <summary>
    /// Same walk as the per-unit variant, but each entity is marked visited before the filter.
    /// `countUp` is true, so each numbered entity advances the number, with no per-unit increment.
    /// </summary>
    private Boolean SetNumberAll_SpiralDuct(List<ContainerNode> numberingList)
    {
      if (numberingList == null)
      {
        return false;
      }
      DbEntity ent;
      ContainerNode node;//ノード格納用　
      Dictionary<UInt32, Boolean> numberingIDs = new Dictionary<UInt32, bool>();//エンティティ抜けを防ぐために、通した物件は記憶しておく。
      DbEntities setNumberEntities = new DbEntities();
      List<FacilityEntity> unitEnts;
      for (int i = 0; i < numberingList.Count; i++)
      {
        node = numberingList[i];
        if (node.ID == 0)
        {
          continue;
        }

        if (numberingIDs.ContainsKey(node.ID))
        {
          continue;
        }

        if (node.Movement.IsChip())
        {
          continue;
        }
        unitEnts = GetOneUnit(node, true);
        if (unitEnts == null)
        {
          continue;
        }
        if (unitEnts.Count == 0)
        {
          continue;
        }
        for (int j = 0; j < unitEnts.Count; j++)
        {
          ent = unitEnts[j];
          if (numberingIDs.ContainsKey(ent.ID))
          {
            continue;
          }
          // Marking before the filter means an entity refused here is not retried for a later
          // node.
          numberingIDs[unitEnts[j].ID] = true;
          FacilityEntity fEnt = ent as FacilityEntity;
          if (fEnt != null)
          {
            List<UInt32> ids = fEnt.GetBendRouteIDs();
            if (ids != null && ids.Count > 1)
            {
              foreach (UInt32 bendRouteID in ids)
              {
                numberingIDs[bendRouteID] = true;
              }
            }
          }
          // The joint flags are fixed to true, so each spiral pipe takes both of its joints.
          if (IsNumberingEnable(ent))
          {
            SetNumberSingle(ent, setNumberEntities, true, true, true, null);
            foreach (DbEntity bent in setNumberEntities)
            {
              numberingIDs[bent.ID] = true;
            }
          }
        }
      }
      return true;
    }


    #endregion "編番内容設定"

    #region "編番内容設定（管継手付け）"

    /// <summary>
    /// A pipe counts as zero length when its bend length is near zero and its two connection points
    /// coincide. Both ends having the insert type "オス" excludes it. Connection items are indexed
    /// from 1.
    /// </summary>
    private Boolean IsZeroLengthPipeForValveJoint(Pipe pipe)
    {
      if (Calc.IsNearZero(pipe.BendLengthRealLines)
        && pipe.ChainedItems[1].Point.IsNear(pipe.ChainedItems[2].Point))
      {
        if (pipe.ChainedItems[1].InsertTypeName != "オス" || pipe.ChainedItems[2].InsertTypeName != "オス")
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Filter used with the valve option. It applies the same overwrite and dummy rules as
    /// `IsNumberingEnable`, but does not depend on mode or per-unit numbering.
    /// </summary>
    private Boolean IsNumberingEnableForValveJoint(DbEntity entity)
    {
      FacilityEntity fent = entity as FacilityEntity;
      if (fent == null)
      {
        return false;
      }
      if (fent.IsDuct())
      {
        return false;
      }
      if (!this.panel.OverWrite)
      {
        IFabricateListUpForValveJoint vjent = fent as IFabricateListUpForValveJoint;
        if (vjent != null && vjent.IsExistSystematicValue())
        {
          return false;
        }
        if (!string.IsNullOrEmpty(fent.SystematicName))
        {
          return false;
        }
        if (this.dummyEnts != null && this.dummyEnts.Contains(fent.ID))
        {
          Boolean selected = false;
          if (selectEntity.Count > 0)
          {
            for (Int32 j = 0; j < selectEntity.Count; j++)
            {
              if (selectEntity[j].Entity.ID == fent.ID)
              {
                selected = true;
                break;
              }
            }
          }
          if (!selected)
          {
            return false;
          }
        }
      }
      //何番を付けようとしているのか、まずは先に配管を取るため管継手判定は後。
      if (Systematics.CanNumberingRoute(fent))
      {
        // Routes are accepted first. Any valve-joint entity then qualifies when it cannot be drawn
        // on its own in the current viewport, or when there is no viewport.
        return true;
      }
      else if (fent is IFabricateListUpForValveJoint)
      {
        //管継手の系統番号可能判定
        if (CurrentViewport == null || !fent.canSingleDepiction(CurrentViewport))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// エンティティを単数で番号を設定します。
    /// </summary>
    /// <param name="entity">エンティティ。</param>
    /// <returns>編番できればTrue。</returns>
    private Boolean SetNumberSingleForValveJoint(DbEntity entity)
    {
      // Writes the panel's name and number into the valve-joint fields only. The panel number is
      // not advanced and the aggregate is not updated.
      if (string.IsNullOrEmpty(this.panel.SystematicName))
      {
        Message.Stock.Error("请输入系统名。");
        return false;
      }
      IFabricateListUpForValveJoint vjent = entity as IFabricateListUpForValveJoint;
      if (vjent == null)
      {
        return false;
      }
      if (!this.panel.OverWrite && vjent.IsExistSystematicValue())
      {
        Message.Stock.Error("指定了编过号的对象，无法覆盖。");
        return false;
      }

      // Without overwrite, an entity that already has a valve-joint value was refused above, so
      // only empty or overwritten values reach this point.
      vjent.SystematicNameForValveJoint = panel.SystematicName;
      vjent.SystematicNumberForValveJoint = panel.SystematicNumber;
      FacilityEntity fentValueJoint = (FacilityEntity)vjent;
      // Unit-chart joint use is switched off. The ordinary name is emptied below, so the label
      // falls back to the valve-joint value in `GetFacilityRubberItem`.
      fentValueJoint.SetUnitChartUse(false, false);
      //単独用
      fentValueJoint.SystematicName = string.Empty;
      return true;
    }

    /// <summary>
    /// エンティティを範囲選択で番号を設定します。
    /// </summary>
    /// <param name="entityS">開始エンティティ。</param>
    /// <param name="entityE">終了エンティティ。</param>
    /// <returns>編番できればTrue。</returns>
    private Boolean SetNumberRangeForValveJoint(DbEntity entityS, DbEntity entityE, Viewport viewport)
    {
      // Valve-joint range: numbers the routes through `SetNumberRange`, then gives the joints on
      // the span the numbers of their routes.
      List<DbEntity> list;
      List<ContainerNode> tagetNodes;
      FacilityEntity pent, jvPipeEnt;
      ContainerNode node;
      List<ContainerNode> addNumberNodes = null;
      if (string.IsNullOrEmpty(this.panel.SystematicName))
      {
        Message.Stock.Error("请输入系统名。");
        return false;
      }
      // If route numbering fails, no joint is touched.
      if (!this.SetNumberRange(entityS, entityE, this.selectEntity[1].Viewport))
      {
        return false;
      }
      //開始エンティティから終了エンティティまでの配管一覧
      pent = entityS as FacilityEntity;
      jvPipeEnt = entityE as FacilityEntity;
      if (pent != null && jvPipeEnt != null)
      {
        HashSet<UInt32> addedIDs = new HashSet<UInt32>();
        // The list is the start, then the entities between, then the end, with duplicates removed
        // below.
        DbEntities entities = pent.GetRouteBetween(jvPipeEnt, viewport);
        list = new List<DbEntity>();
        foreach (DbEntity entity in entities.Values)
        {
          list.Add(entity);
        }
        list.Insert(0, pent);
        list.Add(jvPipeEnt);
        tagetNodes = new List<ContainerNode>();
        // Only entities with a container node contribute, so the node list follows route order.
        foreach (DbEntity element in list)
        {
          //先に登録
          if (!addedIDs.Contains(element.ID))
          {
            addedIDs.Add(element.ID);
            jvPipeEnt = element as FacilityEntity;
            if (jvPipeEnt != null)
            {
              node = jvPipeEnt.ContainerNode;
              if (node != null)
              {
                tagetNodes.Add(node);
              }
            }
          }
        }
        //先に工事番号と単独系統付与
        addNumberNodes = null;
        // A null restart list turns off restart tracking in the first pass.
        List<ContainerNode> firstNodes = SetNumberFirstForValveJoint(tagetNodes, ref addNumberNodes);
        if (firstNodes == null)
        {
          return false;
        }
        // An empty result means the span held no usable route, and the joints were given single
        // valve numbering from the panel instead.
        if (firstNodes.Count == 0)
        {
          return true;
        }

        // Split joints are corrected by the third pass. The second pass is not used for ranges.
        SetNumberThirdForValveJoint(firstNodes);
        return true;
      }
      return false;
    }

    /// <summary>
    /// エンティティを全ての範囲で番号を設定します。
    /// </summary>
    /// <param name="numberingList">編番対象のノード一覧。</param>
    /// <returns>編番できればTrue。</returns>
    private Boolean SetNumberAllForValveJoint(List<ContainerNode> numberingList)
    {
      // Valve-joint whole-system numbering: routes first, then the joints by segment, then restart
      // joints, then split handling along the parent chain, then split joints.
      List<ContainerNode> joinUnitNodes;
      List<ContainerNode> reStartNodes = null;
      // Routes must be numbered first, because the later passes copy route numbers onto joints.
      SetNumberAll_Normal(numberingList);
      //切り開始先の番号付け開始
      reStartNodes = new List<ContainerNode>();
      // A non-null restart list turns on restart tracking in the first pass.
      joinUnitNodes = SetNumberFirstForValveJoint(numberingList, ref reStartNodes);
      if (joinUnitNodes == null)
      {
        return false;
      }
      // An empty result means no route was found, and the joints already have single numbering.
      if (joinUnitNodes.Count == 0)
      {
        return true;
      }
      //切り開始先の系統の置きかえのみ
      this.SetNumberReStartNodesForValveJoint(reStartNodes);
      //管継手から管を探索、お尻を揃え
      List<ContainerNode> thirdNumberingNodes = this.SetNumberSecondForValveJoint(joinUnitNodes);
      //割れ確認
      this.SetNumberThirdForValveJoint(thirdNumberingNodes);
      return true;
    }

    /// <summary>
    /// Decides whether a node splits a numbering segment. Junctions and wedges always do, and
    /// routes and chips never do. A joint splits when any connection has a controlled type, or when
    /// `IsConnectEndForValveJoint` holds.
    /// </summary>
    private Boolean IsDivideForValveJoint(ContainerNode node)
    {
      if (node == null)
      {
        return false;
      }
      // Junctions are tested before the ID check, so junction nodes without an entity still count
      // as splits.
      if (node.Movement.IsJunction())
      {
        return true;
      }
      if (node.ID == 0)
      {
        return false;
      }
      //管継手
      FacilityEntity fent = FindEntity(node.ID) as FacilityEntity;
      if (fent == null)
      {
        return false;
      }
      //ウエッジ
      if (node.IsWedgeNode())
      {
        return true;
      }
      //チップ
      if (node.Movement.IsChip())
      {
        return false;
      }
      //配管ならば、分岐無し
      if (Systematics.CanNumberingRoute(fent))
      {
        return false;
      }
      //結線に制御有りならば、分岐
      for (Int16 i = 1; i < fent.ChainedItems.Count + 1; i++)
      {
        // Connection items are keyed from 1 to Count, hence the shifted loop bounds.
        if (fent.ChainedItems[i] != null)
        {
          if (fent.ChainedItems[i].IsFlangeConnectType() ||
            fent.ChainedItems[i].IsHousingConnectType() ||
            fent.ChainedItems[i].IsConstrictionConnectType() ||
            fent.ChainedItems[i].IsMechanicalGJConnectType())
          {
            return true;
          }
        }
      }
      //両方の結線に対象接続の物件有りならば、分岐
      if (IsConnectEndForValveJoint(node))
      {
        // A node whose branches all end in C shapes or junctions is also a split.
        return true;
      }
      return false;
    }

    /// <summary>
    /// True for a C-shaped node, or when every non-null branch is C shaped or a junction. A node
    /// with no non-null branches gives 0 == 0, which is true.
    /// </summary>
    private Boolean IsConnectEndForValveJoint(ContainerNode node)
    {
      if (node == null)
      {
        return false;
      }
      FacilityEntity fent = FindEntity(node.ID) as FacilityEntity;
      if (fent == null)
      {
        return false;
      }
      // The C-shape test precedes the branch scan, so such nodes never look at their branches.
      if (node.IsShapeC())
      {
        return true;
      }
      Int32 count = 0;
      Int32 tempCount = 0;
      for (Int32 j = 0; j < node.BranchCount; j++)
      {
        if (node.Branches[j] != null)
        {
          if (node.Branches[j].IsShapeC() || node.Branches[j].IsJunction())
          {
            count++;
          }
          tempCount++;
        }
      }
      // Example: three non-null branches of which two are junctions gives 3 against 2, which is
      // false.
      if (tempCount != count)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// 最初に見つかった配管の系統番号を、一覧の管継手に設定します。
    /// </summary>
    /// <param name="addNumberNodes">対象ノード一覧。</param>
    /// <returns>設定したノード一覧。</returns>
    private List<ContainerNode> SetNumberlingNodesForValveJoint(List<ContainerNode> addNumberNodes)
    {
      // Gives every valve-joint entity in a segment the name and number of the segment's first
      // route.
      DbEntity fentex;
      FacilityEntity pent;
      IFabricateListUpForValveJoint vjent;
      List<ContainerNode> jvNodes;
      String systematicName;
      Int16 systematicNumber;
      FacilityEntity ffent;
      //管が見つかるまでループ
      foreach (ContainerNode node in addNumberNodes)
      {
        // Only the first route found is used.
        pent = this.FindEntity(node.ID) as FacilityEntity;
        if (pent != null && Systematics.CanNumberingRoute(pent))
        {
          systematicName = pent.SystematicName;
          systematicNumber = pent.SystematicNumber;
          // If that route has number -1, the segment is left unnumbered and null is returned; so
          // is a segment with no route at all.
          if (systematicNumber != -1)
          {
            jvNodes = new List<ContainerNode>();
            foreach (ContainerNode jvn in addNumberNodes)
            {
              fentex = this.FindEntity(jvn.ID);
              if (fentex != null)
              {
                // Routes in the segment only get labels. Valve joints get the route's values and
                // have their unit-chart joint use switched off.
                if (Systematics.CanNumberingRoute(fentex))
                {
                  this.AddRubber(fentex);
                  jvNodes.Add(jvn);
                }
                else
                {
                  vjent = fentex as IFabricateListUpForValveJoint;
                  if (vjent != null)
                  {
                    vjent.SystematicNameForValveJoint = systematicName;
                    vjent.SystematicNumberForValveJoint = systematicNumber;
                    ffent = (FacilityEntity)fentex;
                    ffent.SetUnitChartUse(false, false);
                    this.AddRubber(ffent);
                    jvNodes.Add(jvn);
                  }
                }
              }
            }
            return jvNodes;
          }
          // Returned nodes are those labelled or numbered, in segment order.
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// 親方向の配管ノードを戻します。見つからなければNullが戻されます。
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private ContainerNode GetParentRouteNodeForValveJoint(ContainerNode node)
    {
      // Walks toward the root, skipping non-route nodes and zero-length pipes, and returns the
      // first real route node or null at the root.
      Pipe pipe;
      FacilityEntity ent = this.FindEntity(node.ID) as FacilityEntity;
      if (ent != null && Systematics.CanNumberingRoute(ent))
      {
        pipe = this.FindEntity(node.ID) as Pipe;
        if (pipe != null)
        {
          //管の場合は、配管長ゼロのみ探索を続ける。
          if (IsZeroLengthPipeForValveJoint(pipe))
          {
            // A zero-length pipe cannot give its number, so the search continues past it.
            if (node.Parent == null)
            {
              return null;
            }
            return GetParentRouteNodeForValveJoint(node.Parent);
          }
          else
          {
            return node;
          }
        }
        else
        {
          return node;
        }
      }
      else
      {
        if (node.Parent == null)
        {
          return null;
        }
        return GetParentRouteNodeForValveJoint(node.Parent);
      }
    }

    /// <summary>
    /// 不可個所を記憶必要。
    /// </summary>
    /// <param name="numberingList"></param>
    /// <param name="reStartNodes"></param>
    /// <returns></returns>
    private List<ContainerNode> SetNumberFirstForValveJoint(List<ContainerNode> numberingList, ref List<ContainerNode> reStartNodes)
    {
      // Splits the node list into segments, each a run of nodes up to the next real route, and
      // numbers each segment from its route. With restart tracking, joints right after a
      // connect-end node are recorded for a later pass.
      Boolean flg = reStartNodes != null;
      List<ContainerNode> jvnodes = new List<ContainerNode>();
      FacilityEntity ent;
      List<ContainerNode> resultNodes;
      Boolean startFlg = false;
      Boolean wayFlg = false;
      List<ContainerNode> accessList = new List<ContainerNode>();
      HashSet<UInt32> accessIDs = new HashSet<uint>();
      List<ContainerNode> wayNodes = new List<ContainerNode>();

      foreach (ContainerNode node in numberingList)
      {
        if (node.ID == 0)
        {
          continue;
        }
        // Visited IDs include bend-route pieces, so each bent pipe is handled once.
        if (accessIDs.Contains(node.ID))
        {
          continue;
        }
        accessIDs.Add(node.ID);
        ent = this.FindEntity(node.ID) as FacilityEntity;
        if (ent == null)
        {
          continue;
        }
        accessIDs.Add(node.ID);
        List<UInt32> ids = ent.GetBendRouteIDs();
        if (ids != null && ids.Count > 1)
        {
          foreach (UInt32 id in ids)
          {
            accessIDs.Add(id);
          }
        }
        // Without overwrite, any entity already carrying a valve-joint value aborts the whole pass
        // with null.
        if (!panel.OverWrite)
        {
          IFabricateListUpForValveJoint vjent = ent as IFabricateListUpForValveJoint;
          if (vjent != null && vjent.IsExistSystematicValue())
          {
            ValleLia.Application.Message.Stock.Error("指定了编过号的对象，无法覆盖。");
            return null;
          }
        }

        // `flex3` marks a real route. Zero-length pipes and pipes that cannot be numbered are left
        // out of every segment.
        Boolean flex3 = false;
        //管のゼロ検索用       
        Pipe pipe = ent as Pipe;
        if (pipe != null)
        {
          if (IsZeroLengthPipeForValveJoint(pipe) || !Systematics.CanNumberingRoute(ent))
          {
            continue;
          }
          flex3 = true;
        }
        else
        {
          if (Systematics.CanNumberingRoute(ent))
          {
            flex3 = true;
          }
        }
        // `wayFlg` turns true at the first real route and stays true.
        if (!wayFlg)
        {
          wayFlg = flex3;
        }
        // The node after a connect-end node is recorded as a restart point when it is a valve
        // joint rather than a route.
        if (flg && startFlg)
        {
          if (!flex3)
          {
            if (ent is IFabricateListUpForValveJoint)
            {
              reStartNodes.Add(node);
            }
          }
          startFlg = false;
        }
        // The restart marker is set fresh from each node, so it only ever applies to the node that
        // follows.
        if (flg)
        {
          Boolean flex = this.IsConnectEndForValveJoint(node);
          if (flex)
          {
            startFlg = true;
          }
          else
          {
            startFlg = false;
          }
        }
        // Before the first route, valve joints are kept aside as leading joints and are not
        // numbered yet.
        if (wayFlg == false)
        {
          //途中でも開始でもないズレ対応番は、形鋼管継手扱い
          if (ent is IFabricateListUpForValveJoint)
          {
            jvnodes.Add(node);
          }
          continue;
        }
        else
        {
          // A new route closes the segment collected so far, and that segment is numbered with its
          // own first route.
          if (flex3 && wayNodes.Count > 0)
          {
            // Leading joints join only the first segment. With restart tracking, only the last
            // leading joint is added, and only if it is a notch with a controlled connection.
            if (accessList.Count == 0 && jvnodes.Count > 0)
            {
              //最後が欠き込み応答
              if (flg)
              {
                ContainerNode checkNode = jvnodes[jvnodes.Count - 1];
                if (checkNode.Movement.IsNotch())
                {
                  FacilityEntity bentEnt = (FacilityEntity)FindEntity(checkNode.ID);
                  for (Int16 c = 1; c < bentEnt.ChainedItems.Count + 1; c++)
                  {
                    if (bentEnt.ChainedItems[c] != null)
                    {
                      if (bentEnt.ChainedItems[c].IsFlangeConnectType() ||
                        bentEnt.ChainedItems[c].IsHousingConnectType() ||
                        bentEnt.ChainedItems[c].IsConstrictionConnectType() ||
                        bentEnt.ChainedItems[c].IsMechanicalGJConnectType())
                      {
                        wayNodes.Insert(0, checkNode);
                        break;
                      }
                    }
                  }
                }
              }
              else
              {
                wayNodes.InsertRange(0, jvnodes);
              }
              jvnodes.Clear();
            }
            // The closed segment is numbered, and the nodes that received values are kept for the
            // later passes.
            resultNodes = this.SetNumberlingNodesForValveJoint(wayNodes);
            wayNodes.Clear();
            if (resultNodes != null && resultNodes.Count > 0)
            {
              accessList.AddRange(resultNodes);
            }
          }
          // The current node opens the next segment, so each segment begins with its route.
          wayNodes.Add(node);
        }
      }
      // The final open segment is numbered the same way, with the same rule for leading joints.
      if (wayNodes.Count > 0)
      {
        if (jvnodes.Count > 0)
        {
          if (flg)
          {
            ContainerNode checkNode = jvnodes[jvnodes.Count - 1];
            if (checkNode.Movement.IsNotch())
            {
              FacilityEntity bentEnt2 = (FacilityEntity)FindEntity(checkNode.ID);
              for (Int16 c = 1; c < bentEnt2.ChainedItems.Count + 1; c++)
              {
                if (bentEnt2.ChainedItems[c] != null)
                {
                  if (bentEnt2.ChainedItems[c].IsFlangeConnectType() ||
                    bentEnt2.ChainedItems[c].IsHousingConnectType() ||
                    bentEnt2.ChainedItems[c].IsConstrictionConnectType() ||
                    bentEnt2.ChainedItems[c].IsMechanicalGJConnectType())
                  {
                    wayNodes.Insert(0, checkNode);
                    break;
                  }
                }
              }
            }
          }
          else
          {
            wayNodes.InsertRange(0, jvnodes);
          }
        }
        resultNodes = this.SetNumberlingNodesForValveJoint(wayNodes);
        if (resultNodes != null && resultNodes.Count > 0)
        {
          accessList.AddRange(resultNodes);
        }
      }
      else if (jvnodes.Count > 0)
      {
        //番号に変換できなかったものは、単独付けの物件として設定しておく
        foreach (ContainerNode jvNode in jvnodes)
        {
          // With no route in the list at all, each leading joint falls back to the panel's own
          // name and number and gets a label.
          DbEntity fentex = this.FindEntity(jvNode.ID);
          this.SetNumberSingleForValveJoint(fentex);
          this.AddRubber(fentex);
        }
        // The empty list tells callers that no segment was numbered.
        return new List<ContainerNode>();
      }
      return accessList;
    }


    /// <summary>
    /// キャッシュに付けられなかった中継を再度確認をし、ヒットしたら何かしら付ける。
    /// </summary>
    /// <param name="reStartNodes"></param>
    private void SetNumberReStartNodesForValveJoint(List<ContainerNode> reStartNodes)
    {
      // Each restart joint takes the name and number of the nearest real route toward the root.
      // Joints with no such route are left as they are.
      HashSet<UInt32> accessIDs = new HashSet<UInt32>();
      foreach (ContainerNode node in reStartNodes)
      {
        if (accessIDs.Contains(node.ID))
        {
          continue;
        }
        accessIDs.Add(node.ID);
        ContainerNode pnode = GetParentRouteNodeForValveJoint(node);
        if (pnode != null)
        {
          FacilityEntity pnodeEnt = FindEntity(pnode.ID) as FacilityEntity;
          if (pnodeEnt != null)
          {
            FacilityEntity nodeEnt = FindEntity(node.ID) as FacilityEntity;
            // These casts hold because nodes were only recorded when the entity implemented
            // `IFabricateListUpForValveJoint`.
            IFabricateListUpForValveJoint vjent = (IFabricateListUpForValveJoint)FindEntity(node.ID);
            nodeEnt.SetUnitChartUse(false, false);
            vjent.SystematicNameForValveJoint = pnodeEnt.SystematicName;
            vjent.SystematicNumberForValveJoint = pnodeEnt.SystematicNumber;
          }
        }
      }
    }

    /// <summary>
    /// 形鋼配管管継手を見つけてたから探索、工事番号を決定します
    /// </summary>
    /// <param name="firstNumberingNodes"></param>
    /// <returns></returns>
    private List<ContainerNode> SetNumberSecondForValveJoint(List<ContainerNode> firstNumberingNodes)
    {
      // For each route node, walks up the parent chain through valve joints to the next real route
      // and divides those joints between the two routes.
      List<ContainerNode> thirdEnableNodes = null;
      Int32 i, j;
      IFabricateListUpForValveJoint end;
      FacilityEntity fsourceEnd;
      FacilityEntity fsource;
      List<ContainerNode> searchs = new List<ContainerNode>();
      UInt32 divID;
      foreach (ContainerNode node in firstNumberingNodes)
      {
        searchs.Add(node);

        fsource = FindEntity(node.ID) as FacilityEntity;
        if (fsource == null)
        {
          continue;
        }
        // Only routes with a parent start a walk. Every node is still returned for the third pass.
        if (Systematics.CanNumberingRoute(fsource))
        {
          if (node.Parent != null)
          {
            thirdEnableNodes = new List<ContainerNode>();
            // Collects the joints met on the way up, nearest first, and returns the route reached,
            // or `MaxValue` at the root.
            divID = GetJointUnitForValveJoint(node.Parent, ref thirdEnableNodes);
            if (divID != uint.MaxValue)
            {
              if (thirdEnableNodes.Count >= 1)
              {
                fsourceEnd = FindEntity(divID) as FacilityEntity;
                fsource = FindEntity(node.ID) as FacilityEntity;
                if (fsourceEnd != null && fsource != null)
                {
                  // First, every collected joint takes the number of the route higher up the
                  // chain.
                  foreach (ContainerNode esn in thirdEnableNodes)
                  {
                    end = FindEntity(esn.ID) as IFabricateListUpForValveJoint;
                    if (end != null)
                    {
                      //途中管継手の系統番号置きかえ
                      FacilityEntity ffEnt = (FacilityEntity)FindEntity(esn.ID);
                      ffEnt.SetUnitChartUse(false, false);
                      end.SystematicNameForValveJoint = fsourceEnd.SystematicName;
                      end.SystematicNumberForValveJoint = fsourceEnd.SystematicNumber;
                    }
                  }
                  // `i` becomes the index of the first split joint. If no joint splits, the loop
                  // runs to the end and the upper route's number stands.
                  for (i = 0; i < thirdEnableNodes.Count; i++)
                  {
                    if (IsDivideForValveJoint(thirdEnableNodes[i]))
                    {
                      break;
                    }
                  }
                  // Joints up to and including the split take the starting route's number instead.
                  // Example: route R1, then J1, J2 (split), J3, then R0 gives J1 and J2 R1's
                  // number and J3 R0's number.
                  if (i >= thirdEnableNodes.Count)//管継手が割れていなければなにもしない
                  {
                    continue;
                  }
                  else
                  {
                    //途中管継手の系統番号置きかえ
                    for (j = 0; j <= i; j++)
                    {
                      end = FindEntity(thirdEnableNodes[j].ID) as IFabricateListUpForValveJoint;
                      if (end != null)
                      {
                        FacilityEntity ffEnt = (FacilityEntity)FindEntity(thirdEnableNodes[j].ID);
                        ffEnt.SetUnitChartUse(false, false);
                        end.SystematicNameForValveJoint = fsource.SystematicName;
                        end.SystematicNumberForValveJoint = fsource.SystematicNumber;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return searchs;
    }

    /// <summary>
    /// 割れのある管継手を調べて、割れる位置関係の管継手か判定し、割れ拡張をします。
    /// </summary>
    /// <param name="secondNumberingNodes"></param>
    private List<ContainerNode> SetNumberThirdForValveJoint(List<ContainerNode> secondNumberingNodes)
    {
      // Reconciles split joints (notches, wedges, C shapes) with the route they belong to. It
      // returns the nodes that changed.
      List<ContainerNode> third = new List<ContainerNode>();
      foreach (ContainerNode node in secondNumberingNodes)
      {
        //切り替わり部（切り替わってまだ値が残っているもの）さかのぼり
        if (node.Movement.IsNotch() || node.Movement.IsWedge() || node.IsShapeC())
        {
          if (IsDivideForValveJoint(node))
          {
            UInt32 relationshipID = UInt32.MaxValue;

            // A wedge belongs to the first route node in the list whose wedge route matches it. If
            // none matches, it is left unchanged.
            if (node.Movement.IsWedge())
            {
              foreach (ContainerNode child in secondNumberingNodes)
              {
                //ノードに合ったルートを記憶します。
                if (child.Movement.IsRoute() && child.IsWedgeRouteNode(node))
                {
                  relationshipID = child.ID;
                  break;
                }
              }
            }
            else if (node.Movement.IsNotch())
            {
              // A notch belongs to its parent route, or else to its first route branch, and that
              // route must be in the list.
              if (node.Parent != null && node.Parent.ID != 0 && node.Parent.Movement.IsRoute())
              {
                relationshipID = node.Parent.ID;
              }
              else
              {
                foreach (ContainerNode element in node.Branches)
                {
                  if (element != null)
                  {
                    if (element.ID != 0 && element.IsRoute())
                    {
                      relationshipID = element.ID;
                      break;
                    }
                  }
                }
              }
              if (relationshipID == UInt32.MaxValue)
              {
                continue;
              }
              else
              {
                Boolean access = false;
                foreach (ContainerNode addn in secondNumberingNodes)
                {
                  if (addn.Movement.IsRoute())
                  {
                    if (relationshipID == addn.ID)
                    {
                      access = true;
                      break;
                    }
                  }
                }
                if (access == false)
                {
                  continue;
                }
              }
            }
            else
            {
              // Other split shapes take the nearest real route toward the root.
              ContainerNode pnode = GetParentRouteNodeForValveJoint(node);
              if (pnode == null || pnode.ID == 0)
              {
                continue;
              }
              relationshipID = pnode.ID;
            }

            // The joint takes the related route's name and number, and its unit-chart joint use is
            // switched off.
            if (relationshipID != UInt32.MaxValue)
            {
              IFabricateListUpForValveJoint divJvEnt = FindEntity(node.ID) as IFabricateListUpForValveJoint;
              if (divJvEnt != null)
              {
                FacilityEntity ffEnt = FindEntity(node.ID) as FacilityEntity;
                FacilityEntity relationshipEnt = FindEntity(relationshipID) as FacilityEntity;
                if (ffEnt != null && relationshipEnt != null)
                {
                  //置きかえ開始
                  ffEnt.SetUnitChartUse(false, false);
                  divJvEnt.SystematicNameForValveJoint = relationshipEnt.SystematicName;
                  divJvEnt.SystematicNumberForValveJoint = relationshipEnt.SystematicNumber;
                  third.Add(node);
                }
              }
            }
          }
        }
      }
      return third;
    }


    /// <summary>
    /// Recursive walk toward the root. Valve joints are collected into `jointUnitNodes` until a
    /// real route is reached, and zero-length pipes are passed through.
    /// </summary>
    private uint GetJointUnitForValveJoint(ContainerNode node, ref List<ContainerNode> jointUnitNodes)
    {
      FacilityEntity fent = FindEntity(node.ID) as FacilityEntity;
      if (fent != null)
      {
        if (Systematics.CanNumberingRoute(fent))
        {
          Pipe pipe = fent as Pipe;
          if (pipe != null)
          {
            //管で配管長ゼロならば、さらに親をたどる。
            if (IsZeroLengthPipeForValveJoint(pipe))
            {
              // Reaching the root without a route gives `UInt32.MaxValue`.
              if (node.Parent == null)
              {
                return UInt32.MaxValue;
              }
              return GetJointUnitForValveJoint(node.Parent, ref jointUnitNodes);
            }
          }
          // A real route ends the walk, and its ID is returned.
          return node.ID;
        }
        if (fent is IFabricateListUpForValveJoint)
        {
          jointUnitNodes.Add(node);
        }
      }
      if (node.Parent == null)
      {
        return UInt32.MaxValue;
      }
      return GetJointUnitForValveJoint(node.Parent, ref jointUnitNodes);
    }

    #endregion "編番内容設定（管継手付け）"

    #region "編番内容設定（系統番号別）"
    /// <summary>
    /// 編付け範囲内のエンティティをノードリストにして戻す。
    /// </summary>
    /// <param name="fentS"></param>
    /// <param name="fentE"></param>
    /// <param name="viewport"></param>
    /// <returns></returns>
    private List<ContainerNode> GetTagetNodesForUnitRange(FacilityEntity fentS, FacilityEntity fentE, Viewport viewport)
    {
      // Nodes for the start, the entities between and the end, in that order. Entities without a
      // container node are dropped.
      DbEntities entities = fentS.GetRouteBetween(fentE, viewport);
      //編番対象物件
      DbEntities numberingEntities = new DbEntities();
      numberingEntities.Add(fentS);
      numberingEntities.Add(entities);
      numberingEntities.Add(fentE);

      List<ContainerNode> numberingNodes = new List<ContainerNode>();
      foreach (DbEntity ent in numberingEntities)
      {
        FacilityEntity fent = ent as FacilityEntity;
        if (fent == null)
        {
          continue;
        }
        ContainerNode node = fent.GetContainerNode();
        if (node == null)
        {
          continue;
        }
        numberingNodes.Add(node);
      }
      return numberingNodes;
    }

    /// <summary>
    /// 一つ目の位置づけ終了部と同事に再配置して終了したノード一覧を記憶して戻す。
    /// </summary>
    /// <param name="tagetNodes"></param>
    /// <returns></returns>
    private List<ContainerNode> SetFirstNumberingForUnitRange(List<ContainerNode> tagetNodes)
    {
      // Walks the span and groups consecutive nodes. Each group is numbered with the current panel
      // number when a module or a split is met, and the panel advances between groups. `existsIDs`
      // prevents a node from being numbered twice.
      List<ContainerNode> setUnitNodes;
      HashSet<uint> existsIDs = new HashSet<uint>();

      List<ContainerNode> returnUnitNodes = new List<ContainerNode>();
      setUnitNodes = new List<ContainerNode>();
      Boolean isDiv = false;
      Boolean isDivide = false;
      Boolean newIncrement = false;
      // The method reads the first node, and the second node as well when the first is a packing,
      // so the list must hold those entries. A leading packing is numbered at once.
      if (FindEntity(tagetNodes[0].ID) as Packing != null)
      {
        existsIDs.Add(tagetNodes[0].ID);
        returnUnitNodes.AddRange(this.SetNumberlingNodesForUnitRange(tagetNodes[0], panel.SystematicName, panel.SystematicNumber, existsIDs));
        isDiv = IsDivideForValveJoint(tagetNodes[1]);
      }
      else
      {
        isDiv = IsDivideForValveJoint(tagetNodes[0]);
      }

      FacilityEntity fent;
      List<UInt32> ids;
      // `isDiv` records whether the span begins at a split. If it does, the first split-triggered
      // flush does not advance the number.
      foreach (ContainerNode addNode in tagetNodes)
      {
        if (addNode.ID == 0)
        {
          continue;
        }
        fent = FindEntity(addNode.ID) as FacilityEntity;
        if (fent == null)
        {
          continue;
        }
        //すでに編番済み
        if (existsIDs.Contains(addNode.ID))
        {
          //1つ前の系統番号を処理
          if (fent.IsModule)
          {
            // An already processed module still closes the pending group, which is numbered before
            // the panel advances.
            if (setUnitNodes.Count > 0)
            {
              foreach (ContainerNode sendn in setUnitNodes)
              {
                returnUnitNodes.AddRange(this.SetNumberlingNodesForUnitRange(sendn, panel.SystematicName, panel.SystematicNumber, existsIDs));
              }
              setUnitNodes.Clear();
              this.panel.Increment();
              isDivide = false;
            }
          }
        }
        else
        {
          //2回目は追加しない。
          existsIDs.Add(addNode.ID);
          //存在チェック
          ids = fent.GetBendRouteIDs();
          // Bend-route pieces are marked processed, so a bent pipe is handled once.
          if (ids != null && ids.Count > 1)
          {
            foreach (UInt32 bendRouteID in ids)
            {
              existsIDs.Add(bendRouteID);
            }
          }

          // A module always gets a number of its own. The pending group is flushed first, then the
          // module and its member entities are numbered together.
          if (fent.IsModule)
          {
            //1つ前の系統番号を処理
            if (setUnitNodes.Count > 0)
            {
              foreach (ContainerNode sendn in setUnitNodes)
              {
                returnUnitNodes.AddRange(this.SetNumberlingNodesForUnitRange(sendn, panel.SystematicName, panel.SystematicNumber, existsIDs));
              }
              setUnitNodes.Clear();
              this.panel.Increment();
              isDivide = false;
            }

            DbEntities mEnts = new DbEntities();
            mEnts.Add(fent);
            mEnts.Add(fent.GetModuleEntities());
            foreach (DbEntity mf in mEnts)
            {
              existsIDs.Add(mf.ID);
              FacilityEntity mfent = mf as FacilityEntity;
              if (mfent == null)
              {
                continue;
              }
              ContainerNode mfnode = mfent.GetContainerNode();
              if (mfnode == null)
              {
                continue;
              }
              returnUnitNodes.AddRange(this.SetNumberlingNodesForUnitRange(mfnode, panel.SystematicName, panel.SystematicNumber, existsIDs));
            }
            // `newIncrement` records that the number was just advanced for a module.
            this.panel.Increment();
            newIncrement = true;
          }
          else
          {
            //切り替わりかどうかを調べます。
            if (IsDivideForValveJoint(addNode))
            {
              // Once a split is seen, the next numberable route closes the group.
              isDivide = true;
            }
            Boolean chk = false;
            // A zero-length pipe joins the group without closing it, and a pipe that cannot be
            // numbered is left out entirely.
            Pipe pipe = fent as Pipe;
            if (pipe == null)
            {
              chk = Systematics.CanNumberingRoute(fent);
            }
            else
            {
              if (!IsZeroLengthPipeForValveJoint(pipe))
              {
                if (!Systematics.CanNumberingRoute(fent))
                {
                  continue;
                }
                chk = true;
              }
            }

            // The pending group takes the current number when a real route arrives after a split.
            if (setUnitNodes.Count > 0 && chk && isDivide)
            {
              foreach (ContainerNode sendn in setUnitNodes)
              {
                returnUnitNodes.AddRange(this.SetNumberlingNodesForUnitRange(sendn, panel.SystematicName, panel.SystematicNumber, existsIDs));
              }
              // If the span started at a split, the first flush keeps the number, provided the
              // group had one node or no module advance is pending.
              if (isDiv && (setUnitNodes.Count == 1 || !newIncrement))
              {
                isDiv = false;
              }
              else if (newIncrement)
              {
                // Right after a module took a number, the panel advances only if the group held
                // something other than notches and chips.
                foreach (ContainerNode sendn in setUnitNodes)
                {
                  //切り替わりとチップ以外があれば次の番号へ
                  if (!sendn.Movement.IsNotch() && !sendn.Movement.IsChip())
                  {
                    this.panel.Increment();
                    newIncrement = false;
                    break;
                  }
                }
              }
              else
              {
                // In the ordinary case each closed group moves the number on by one.
                this.panel.Increment();
              }
              setUnitNodes.Clear();
              isDivide = false;
            }
            // The current node opens the next group.
            setUnitNodes.Add(addNode);
          }
        }

      }
      // The last group is numbered without advancing the panel.
      if (setUnitNodes.Count > 0)
      {
        foreach (ContainerNode sendn in setUnitNodes)
        {
          returnUnitNodes.AddRange(this.SetNumberlingNodesForUnitRange(sendn, panel.SystematicName, panel.SystematicNumber, existsIDs));
        }
      }
      return returnUnitNodes;
    }

    /// <summary>
    /// 余りの梱包処理
    /// </summary>
    /// <param name="setFirstNodes"></param>
    /// <returns></returns>
    private List<ContainerNode> SetSecondNumberingForUnitRange(List<ContainerNode> setFirstNodes)
    {
      // Moves each numbered notch onto the number of its neighbouring route. The packing beyond
      // the notch then follows the notch's new number. Only neighbours numbered in the first pass
      // are used.
      ContainerNode checkRouteNode;
      FacilityEntity routeEnt;
      FacilityEntity fent;
      Packing packing;
      UInt32 id;
      ContainerNode nextNode;
      List<ContainerNode> setUnitNodes = new List<ContainerNode>();
      foreach (ContainerNode addNode in setFirstNodes)
      {
        // Only notches that are not modules are reconciled.
        if (addNode.Movement.IsNotch())
        {
          fent = FindEntity(addNode.ID) as FacilityEntity;
          if (fent == null)
          {
            continue;
          }
          if (fent.IsModule)
          {
            continue;
          }
          //まずは隣の配管IDを取得
          id = UInt32.MaxValue;
          // The neighbour is the parent route, or else the first route branch.
          if (addNode.Parent != null && addNode.Parent.ID != 0 && addNode.Parent.Movement.IsRoute())
          {
            id = addNode.Parent.ID;
          }
          else
          {
            foreach (ContainerNode element in addNode.Branches)
            {
              if (element != null)
              {
                if (element.ID != 0 && element.IsRoute())
                {
                  id = element.ID;
                  break;
                }
              }
            }
          }
          if (id == UInt32.MaxValue)
          {
            continue;
          }
          //ID確保して、かつ配管が対象ノードに含まれていれば探索開始
          Boolean found = false;
          // The neighbouring route must itself have been numbered in this range.
          foreach (ContainerNode checkNode in setFirstNodes)
          {
            if (checkNode.Movement.IsRoute())
            {
              if (id == checkNode.ID)
              {
                found = true;
                break;
              }
            }
          }
          if (!found)
          {
            continue;
          }
          routeEnt = FindEntity(id) as FacilityEntity;
          if (routeEnt != null)
          {
            // Modules keep their own numbers. For other routes, the notch's old record is replaced
            // by one carrying the route's name and number.
            if (routeEnt.IsModule == false)
            {
              //チェックしたノードに入っていれば、編番の置きかえ実施します。
              this.systematics.Remove(fent.SystematicName, fent.SystematicNumber, fent.ID);
              Systematics.FabricateUpdateEntities(fent, routeEnt.SystematicName, routeEnt.SystematicNumber, false, false, CurrentViewport, false);
              if (this.systematics.Add(fent, this.panel.Overlap))
              {
                setUnitNodes.Add(addNode);
              }
              else
              {
                continue;
              }
            }
            checkRouteNode = routeEnt.GetContainerNode();
            if (checkRouteNode == null)
            {
              break;
            }
            // The node on the far side of the notch from the route is looked at once, without
            // recursion.
            nextNode = addNode.GetNextNode(checkRouteNode);
            if (nextNode == null)
            {
              continue;
            }
            //非再帰でOK
            packing = FindEntity(nextNode.ID) as Packing;
            // A packing there, if it is not a module and was numbered in this range, takes the
            // notch's name and number.
            if (packing != null)
            {
              if (packing.IsModule == false)
              {
                Boolean exists = false;
                foreach (ContainerNode checkNode in setFirstNodes)
                {
                  if (nextNode.ID == checkNode.ID)
                  {
                    exists = true;
                    break;
                  }
                }
                if (exists)
                {
                  this.systematics.Remove(packing.SystematicName, packing.SystematicNumber, packing.ID);
                  Systematics.FabricateUpdateEntities(packing, fent.SystematicName, fent.SystematicNumber, false, false, CurrentViewport, false);
                  if (this.systematics.Add(packing, this.panel.Overlap))
                  {
                    setUnitNodes.Add(nextNode);
                  }
                }
              }
            }
          }
        }
      }
      return setUnitNodes;
    }

    /// <summary>
    /// 系統番号別の編番設定
    /// </summary>
    /// <param name="addNode">エンティティ。</param>
    /// <param name="systematicName">系統名。</param>
    /// <param name="systematicNumber">系統番号。</param>
    /// <param name="exists">処理済みのID一覧。</param>
    /// <returns>番号を設定したノード一覧を戻す</returns>
    private List<ContainerNode> SetNumberlingNodesForUnitRange(ContainerNode addNode, String systematicName, Int16 systematicNumber, HashSet<UInt32> exists)
    {
      //繋がるエンティティを探索
      FacilityEntity ent = FindEntity(addNode.ID) as FacilityEntity;
      // Numbers one node's entity with the given name and number, and returns the nodes that
      // received numbers.
      if (ent == null)
      {
        return new List<ContainerNode>();
      }
      // A named entity is skipped unless overwrite is on, in which case its old record is dropped
      // first.
      if (string.IsNullOrEmpty(ent.SystematicName) == false)
      {
        if (panel.OverWrite)
        {
          this.systematics.Remove(ent.SystematicName, ent.SystematicNumber, ent.ID);
        }
        else
        {
          return new List<ContainerNode>();
        }
      }
      // Only routes, and joints or valves allowed for unit numbering, are numbered.
      if (!Systematics.CanNumberingRoute(ent) && !Systematics.CanNumberingJointValveForUnit(ent))
      {
        return new List<ContainerNode>();
      }
      List<ContainerNode> setUnitNodes = new List<ContainerNode>();
      // `FabricateUpdateEntities` is called with no joints, so only the entity itself is written.
      Systematics.FabricateUpdateEntities(ent, systematicName, systematicNumber, false, false, CurrentViewport, false);
      if (this.systematics.Add(ent, this.panel.Overlap) == false)
      {
        return new List<ContainerNode>();
      }

      setUnitNodes.Add(addNode);
      Pipe pipe = ent as Pipe;
      // For a pipe with both ends connected, every wedge on it is marked processed and given the
      // same name and number. The overwrite rule applies to each wedge.
      if (pipe != null && pipe.ChainedItems[1] != null && pipe.ChainedItems[2] != null)
      {
        DbEntities wedges = pipe.GetWedges();
        if (wedges.Count > 0)
        {
          foreach (DbEntity ent2 in wedges)
          {
            exists.Add(ent2.ID);
            FacilityEntity wentCheck = ent2 as FacilityEntity;
            if (wentCheck == null)
            {
              continue;
            }
            //系統付判定
            if (string.IsNullOrEmpty(wentCheck.SystematicName) == false)
            {
              if (panel.OverWrite)
              {
                this.systematics.Remove(wentCheck.SystematicName, wentCheck.SystematicNumber, wentCheck.ID);
              }
              else
              {
                continue;
              }
            }
            DbEntities wedgeEnts = Systematics.FabricateUpdateEntities(wentCheck, systematicName, systematicNumber, false, false, CurrentViewport, false);
            // Wedges rejected by the aggregate keep their written values but are not returned.
            if (this.systematics.Add(wentCheck, this.panel.Overlap))
            {
              ContainerNode sendNode = wentCheck.GetContainerNode();
              if (sendNode != null)
              {
                setUnitNodes.Add(sendNode);
              }
            }
          }
        }
      }
      return setUnitNodes;
    }

    #endregion "編番内容設定（系統番号別）"

    #region "ダミーエンティティ収集"

    /// <summary>
    /// 範囲での際に、一時的に編番作業をしたダミーエンティティを集めます。
    /// </summary>
    private void SetDummyEntitiesForUnitRange()
    {

      // In per-unit range mode, dummy marks are every entity recorded in any pipe of the
      // aggregate, expanded to whole bend routes. `addPackings` is left empty.
      dummyEnts = new DbEntities();
      addPackings = new DbEntities();
      //全ダミー管系一覧を調べる
      List<UInt32> ids = new List<uint>();
      // Only the record keys are taken, without the before and next joints that `SetDummyEntities`
      // adds.
      foreach (SystematicPipe sp in systematics.GetAllPipes())
      {
        if (sp.IDs != null && sp.IDs.Count > 0)
        {
          ids.AddRange(sp.IDs.Keys);
        }
      }
      //エンティティ一覧として登録。
      foreach (UInt32 id in ids)
      {
        if (dummyEnts.Contains(id) == false)
        {
          FacilityEntity fent = FindEntity(id) as FacilityEntity;
          if (fent != null)
          {
            // Adding a whole bend route at once means later pieces of the same route are found
            // already present.
            dummyEnts.Add(fent.GetBendRouteEntities());
          }
        }
      }
    }

    /// <summary>
    /// 系統番号無しの単位区間を取得
    /// </summary>
    /// <param name="node"></param>
    /// <param name="isSpiralDuct"></param>
    /// <returns></returns>
    private List<FacilityEntity> GetOneUnit(ContainerNode node, Boolean isSpiralDuct)
    {
      // Returns the entities of the unit that contains `node`. The unit is the stretch bounded by
      // junctions, modules and controlled-connection splits. A null node, or a node with no child
      // nodes, gives null.
      ContainerNode checknode;
      FacilityEntity fentEnd = null;
      if (node != null)
      {
        if (node.NodeCount != 0)
        {
          List<FacilityEntity> fents = new List<FacilityEntity>();
          // A module is its own unit: the module entity plus its member entities.
          if (IsModule(node))
          {
            FacilityEntity item = FindEntity(node.ID) as FacilityEntity;
            if (item != null)
            {
              fents.Add(item);
            }
            foreach (DbEntity element in item.GetModuleEntities())
            {
              FacilityEntity fsource = element as FacilityEntity;
              if (fsource != null)
              {
                fents.Add(fsource);
              }
            }
            return fents;
          }
          // Guards the upward walk against revisiting a node.
          Dictionary<ContainerNode, Boolean> checkNodes = new Dictionary<ContainerNode, Boolean>();

          //parent側探索
          checknode = node;
          fentEnd = null;
          // Climbs from `node` toward the root to find the first node of the unit, then collects
          // downward from there.
          if (node.Parent != null)
          {
            //1個前判定
            while (IsModule(checknode.Parent) == false)
            {
              // Junctions stop the climb. Spiral mode always stops at them; pipe mode stops at a
              // chamber, or at any entity that is not a poly header.
              if (checknode.Parent.Movement.IsJunction())
              {
                if (isSpiralDuct)
                {
                  break;
                }
                FacilityEntity chamber = FindEntity(checknode.Parent.ID) as FacilityEntity;
                if (chamber is Chamber || chamber != null && !chamber.IsPolyHeader())
                {
                  break;
                }
              }
              // Each visited node is remembered so the climb cannot loop.
              checkNodes[checknode] = true;

              // A split between this node and its parent normally ends the climb.
              if (IsDivideUnitNode(checknode, checknode.Parent, ref fentEnd))
              {
                // A split at a chip is passed only when the chip has a parent and the link beyond
                // it is also a split or the root. Otherwise the climb stops.
                if (fentEnd == null || !fentEnd.IsChip() || checknode.Parent == null || (checknode.Parent.Parent != null && !IsDivideUnitNode(checknode.Parent, checknode.Parent.Parent, ref fentEnd)))
                {
                  break;
                }
              }
              // A parent already visited ends the climb.
              if (checknode.Parent != null && checkNodes.ContainsKey(checknode.Parent))
              {
                break;
              }
              checknode = checknode.Parent;
              if (checknode.Parent == null)
              {
                break;
              }
            }
          }
          checkNodes.Clear();

          List<ContainerNode> unitNodes = new List<ContainerNode>();
          // Collects the unit downward from the topmost node reached.
          GetNumberingNodes(checknode, unitNodes);

          //一覧作成
          for (Int32 i = 0; i < unitNodes.Count; i++)
          {
            if (unitNodes[i].ID != 0)
            {
              FacilityEntity fent = FindEntity(unitNodes[i].ID) as FacilityEntity;
              if (fent != null)
              {
                fents.Add(fent);
              }
            }
          }
          return fents;
        }
      }
      return null;
    }

    /// <summary>
    /// 単位系の区間が切れているかどうかを調べます
    /// </summary>
    /// <param name="node">調べるノード。</param>
    /// <param name="beforenode">一つ前のノード。</param>
    /// <param name="fent">ノードのエンティティ。</param>
    /// <returns></returns>
    private Boolean IsDivideUnitNode(ContainerNode node, ContainerNode beforenode, ref FacilityEntity fent)
    {
      // Reports whether the link between `node` and `beforenode` splits a unit. It returns
      // `node`'s entity through `fent`, or null when there is none.
      fent = null;
      if (node == null)
      {
        return true;
      }
      // A null node or a junction always splits. A node with no entity never splits.
      if (node.Movement.IsJunction())
      {
        return true;
      }
      if (node.ID == 0)
      {
        return false;
      }
      FacilityEntity ent = FindEntity(node.ID) as FacilityEntity;
      fent = ent;
      if (ent == null)
      {
        return false;
      }
      //BurringがDivideなら、そこを終わりとしてほかの形鋼から前後を編番してよいです。
      if (fent.GetType() == typeof(Burring))
      {
        // Burrings never split, whatever their connections.
        return false;
      }
      // Wedge nodes split, and so does a node with no previous node.
      if (node.IsWedgeNode())
      {
        return true;
      }
      if (beforenode == null)
      {
        return true;
      }
      // Chips never split.
      if (fent.IsChip())
      {
        return false;
      }

      // For a route, the previous node's connection on the port facing this node decides. A
      // flange, housing, constriction or mechanical GJ type splits.
      if (node.Movement.IsRoute())
      {
        FacilityEntity rent = FindEntity(beforenode.ID) as FacilityEntity;
        Int32 pnum = beforenode.GetPortNo(node);
        if (rent != null && rent.ChainedItems[(Int16)pnum] != null)
        {
          if (rent.ChainedItems[(Int16)pnum].IsFlangeConnectType() ||
            rent.ChainedItems[(Int16)pnum].IsHousingConnectType() ||
            rent.ChainedItems[(Int16)pnum].IsConstrictionConnectType() ||
            rent.ChainedItems[(Int16)pnum].IsMechanicalGJConnectType())
          {
            return true;
          }
        }
      }
      else
      {
        // For any other node, its own connection on the port facing the previous node decides,
        // using the same four types.
        Int32 pn = node.GetPortNo(beforenode);
        if (fent.ChainedItems[(Int16)pn] != null)
        {
          if (fent.ChainedItems[(Int16)pn].IsFlangeConnectType() ||
            fent.ChainedItems[(Int16)pn].IsHousingConnectType() ||
            fent.ChainedItems[(Int16)pn].IsConstrictionConnectType() ||
            fent.ChainedItems[(Int16)pn].IsMechanicalGJConnectType())
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// 系統番号無しの単位区間を取得
    /// </summary>
    /// <param name="startNode"></param>
    /// <param name="numberingList"></param>
    private void GetNumberingNodes(ContainerNode startNode, List<ContainerNode> numberingList)
    {
      // Collects a unit starting at `startNode`. It follows the main branch first, then side
      // branches breadth first, and stops at junctions, modules, nodes already collected and
      // splits that cannot be appended.
      ContainerNode tempNode, backNode, checkNode, pnode;
      List<ContainerNode> checkNodes;
      Int32 i;
      FacilityEntity fent = null;
      pnode = startNode;
      // A start node already collected leaves the list unchanged.
      if (numberingList.Contains(startNode))
      {
        return;
      }
      numberingList.Add(startNode);
      checkNodes = new List<ContainerNode>();

      // Without a parent the walk starts at branch 0. With a parent it follows the main branch
      // away from it, and side branches met on the way are queued in `checkNodes`.
      tempNode = startNode.get_Branch(0);
      if (startNode.Parent != null)
      {
        tempNode = startNode.GetNextMainBranchNode(startNode.Parent, checkNodes);
      }
      if (tempNode != null)
      {
        // The walk stops at a junction, a node already collected or a module.
        while (tempNode.Movement.IsJunction() == false && numberingList.Contains(tempNode) == false && IsModule(tempNode) == false)
        {
          Boolean flg = false;
          if (IsDivideUnitNode(tempNode, pnode, ref fent))
          {
            // A split ends the walk before the node, unless it can be appended, or the list holds
            // exactly two nodes and the previous node is a chip. In those cases the split node is
            // taken in and the walk stops after it.
            if ((numberingList.Count != 2 || !pnode.Movement.IsChip()) && !IsAppendUnit(tempNode, fent))
            {
              break;
            }
            flg = true;
          }
          numberingList.Add(tempNode);
          if (flg)
          {
            break;
          }
          else
          {
            backNode = tempNode;
            // `pnode` trails one step behind, so each split test sees the link just crossed.
            tempNode = tempNode.GetNextMainBranchNode(pnode, checkNodes);
            pnode = backNode;
          }
          if (tempNode == null)
          {
            break;
          }
        }
      }
      // Queued side branches are processed level by level. Each one can queue further branches.
      if (checkNodes.Count > 0)
      {
        do
        {
          List<ContainerNode> newCheckNodes = new List<ContainerNode>();
          foreach (ContainerNode checknode in checkNodes)
          {
            pnode = checknode;
            // A side node already collected, or one that is a module, is skipped.
            if (numberingList.Contains(checknode) || IsModule(checknode))
            {
              continue;
            }
            // A side node that splits from its parent is added only if it can be appended, and it
            // is never walked beyond.
            if (IsDivideUnitNode(checknode, checknode.Parent, ref fent))
            {
              if (IsAppendUnit(checknode, fent))
              {
                numberingList.Add(checknode);
              }
              continue;
            }
            numberingList.Add(checknode);
            checkNode = checknode.get_Branch(0);
            // Branches other than the first are queued for the next level, and the first branch is
            // walked now.
            for (i = 1; i < checknode.BranchCount; i++)
            {
              newCheckNodes.Add(checknode.get_Branch(i));
            }
            if (checkNode != null)
            {
              while (checkNode.Movement.IsJunction() == false && numberingList.Contains(checkNode) == false && IsModule(checkNode) == false)
              {
                //切り替わりで付けられない場合は終わり
                if (IsDivideUnitNode(checkNode, pnode, ref fent) && !IsAppendUnit(checkNode, fent))
                {
                  break;
                }
                numberingList.Add(checkNode);
                backNode = checkNode;
                checkNode = checkNode.GetNextMainBranchNode(pnode, newCheckNodes);
                pnode = backNode;
                if (checkNode == null)
                {
                  break;
                }
              }
            }
          }
          // The next level replaces the current one until no branches remain.
          checkNodes = newCheckNodes;
        }
        while (checkNodes.Count > 0);
      }
    }

    /// <summary>
    /// 編番可能な形状かどうかを調べます。
    /// </summary>
    /// <param name="node">ノード</param>
    /// <param name="fent">エンティティ</param>
    /// <returns>編番可能ならばtrue、不可能ならばfalse。</returns>
    private Boolean IsAppendUnit(ContainerNode node, FacilityEntity fent)
    {
      // Decides whether a split node may still be included at a unit's edge. A null entity never
      // can.
      if (fent == null)
      {
        return false;
      }
      // A wedge that is not a burring is always appendable. A burring falls through to the shape
      // checks.
      if (node.IsWedgeNode())
      {
        if (fent.GetType() != typeof(Burring))
        {
          return true;
        }
      }

      // A notch is appendable only when every one of its connections has a controlled type.
      if (node.Movement.IsNotch())
      {
        foreach (ChainedItem item in fent.ChainedItems.Dictionary.Values)
        {
          if (!(item.IsFlangeConnectType() || item.IsHousingConnectType() || item.IsConstrictionConnectType() || item.IsMechanicalGJConnectType()))
          {
            return false;
          }
        }
      }
      else
      {
        // Any other node must have shape type "S" and no mechanical GJ connection.
        if (node.Movement.ShapeType != "S")
        {
          return false;
        }
        foreach (ChainedItem item in fent.ChainedItems.Dictionary.Values)
        {
          if (item.IsMechanicalGJConnectType())
          {
            return false;
          }
        }
      }
      return true;
    }
    #endregion "ダミーエンティティ収集"

    #region "選択にかかわる事項"

    /// <summary>
    /// ラジオボタンで変わった時のイベントです。
    /// </summary>
    /// <param name="sender">送信元。</param>
    /// <param name="e">イベント。</param>
    private void RadioChanged(object sender, EventArgs e)
    {
      // Keeps the joint option panel and the divide-point option in step with the radio buttons.
      // In Pipe mode both need per-unit single numbering; in spiral mode the joint panel follows
      // single selection.
      switch (this.mode)
      {
        case NumberingMode.Pipe:
          Boolean flg = panel2.IsUnit() && (panel2.IsSingle());
          panel3.Enabled = flg;
          panel.SelectDividePointEnabled = flg;
          break;
        default:
          if (panel4.IsSingle())
          {
            this.panel3.Enabled = true;
          }
          else
          {
            this.panel3.Enabled = false;
          }
          break;
      }
      // Changing the selection style invalidates the current picks.
      selectEntity.Clear();
      UpdateDummySelectEntity();
    }

    /// <summary>
    /// Switching per-unit numbering on or off changes the label text, so labels are rebuilt after
    /// the panel's `UnitMode` is updated.
    /// </summary>
    private void ModeChanged(object sender, EventArgs e)
    {
      panel3.Enabled = panel2.IsUnit() && (panel2.IsSingle());
      panel.SelectDividePointEnabled = panel2.IsUnit() && (panel2.IsSingle());

      selectEntity.Clear();
      this.panel.UnitMode = panel2.IsUnit();
      UpdateDummySelectEntity();
      this.ShowRubber();
      this.Invalidate();
    }

    /// <summary>
    /// Joint flags change which entities a pick would use, so the dummy marks are recomputed.
    /// </summary>
    private void CheckedChanged(object sender, EventArgs e)
    {
      UpdateDummySelectEntity();
    }

    /// <summary>
    /// 選択した時点でのダミーエンティティを設定します。
    /// </summary>
    private void SetDummyEntities()
    {
      // Computes the dummy marks for per-unit single mode. It also fills `addPackings`, which
      // `SetNumberSingle` numbers before the picked entity.
      dummyEnts = new DbEntities();
      addPackings = new DbEntities();
      //現在の系統で使われている管継手一覧
      Dictionary<UInt32, Boolean> ids3 = new Dictionary<UInt32, Boolean>();
      // `ids3` starts as the joints used by the system named on the panel, and current picks are
      // added to it below.
      if (systematics.SystematicsDic.ContainsKey(panel.SystematicName))
      {
        ids3 = systematics.SystematicsDic[panel.SystematicName].GetAllJointsID();
      }

      //全ダミー管系一覧を調べる
      List<UInt32> ids = new List<uint>();
      // Every entity used by every recorded pipe is marked, including the before and next joints
      // its stored flags select.
      foreach (SystematicPipe sp in systematics.GetAllPipes())
      {
        if (sp.IDs != null && sp.IDs.Count > 0)
        {
          foreach (FabricateData fd in sp.IDs.Values)
          {
            ids.AddRange(fd.GetAllEntityIDs(sp.UseBeforeJoint, sp.UseNextJoint));
          }
        }
      }
      //現在選択中の物件がダミーに含まれているか調べる。

      List<UInt32> ids2 = new List<UInt32>();
      if (selectEntity.Count > 0)
      {
        for (Int32 i = 0; i < selectEntity.Count; i++)
        {
          FacilityEntity fent = selectEntity[i].Entity as FacilityEntity;
          // Picked routes add the entities they would use under the current joint flags. Picks
          // that are not routes go straight into `ids3`.
          if (fent != null && Systematics.CanNumberingRoute(fent))
          {
            switch (this.mode)
            {
              case NumberingMode.Pipe:
                // Pipe mode skips spiral ducts and also adds the burrings on the pick's bend
                // route.
                if (fent.EntityType != "Facility.Pipe.SpiralDuct")
                {
                  FabricateData fd = new FabricateData();
                  fd.Set(fent, false);
                  ids2.AddRange(fd.GetAllEntityIDs(panel3.BeforeJoint, panel3.NextJoint));
                  DbEntities burings = GetBurrings(fent);
                  if (burings != null && burings.Count > 0)
                  {
                    foreach (UInt32 id2 in burings.Keys)
                    {
                      ids2.Add(id2);
                    }
                  }
                }
                break;
              case NumberingMode.Spiral:
                // Spiral mode considers spiral ducts only.
                if (fent.EntityType == "Facility.Pipe.SpiralDuct")
                {
                  FabricateDataForSpiralDuct newd = new FabricateDataForSpiralDuct();
                  newd.Set(fent, false);
                  ids2.AddRange(newd.GetAllEntityIDs(panel3.BeforeJoint, panel3.NextJoint));
                }
                break;
            }
          }
          else
          {
            ids3[selectEntity[i].Entity.ID] = true;
          }
        }
        // The would-be entities of the picks count as part of the system for the packing test
        // below.
        foreach (UInt32 id in ids2)
        {
          ids3[id] = true;
        }
        ids.AddRange(ids2);
      }


      //梱包確認
      DbEntities packings = FindEntities(typeof(Packing));
      // An unnamed packing is marked and queued when both of its two neighbours belong to the
      // system.
      if (packings.Count > 0)
      {
        foreach (DbEntity ent in packings.Values)
        {
          Packing packing = (Packing)ent;
          if (String.IsNullOrEmpty(packing.SystematicName) && packing.IsPacking())
          {
            ContainerNode node = packing.GetContainerNode();
            if (node != null)
            {
              // Only packings with exactly two child nodes are tested.
              if (node.NodeCount == 2)
              {
                Int32 systemCount = 0;
                for (Int32 i = 0; i < node.NodeCount; i++)
                {
                  ContainerNode child = node.get_Node(i);
                  // When a neighbour is a route, the node beyond it is tested instead. Example:
                  // packing, pipe, joint tests the joint.
                  if (child.Movement.IsRoute())
                  {
                    child = child.GetNextNode(node);
                  }
                  if (child != null)
                  {
                    if (child.ID != 0)
                    {
                      if (ids3.ContainsKey(child.ID))
                      {
                        systemCount++;
                      }
                    }
                  }
                }
                // Both sides must be in the system. A packing with one side outside stays
                // unmarked.
                if (systemCount == 2)
                {
                  addPackings.Add(ent);
                  dummyEnts.Add(ent);
                }
              }
            }
          }
        }
      }

      //エンティティ一覧作成。
      foreach (UInt32 id in ids)
      {
        // Each ID is widened to its whole bend route, so marking one piece marks the entire bent
        // pipe.
        if (dummyEnts.Contains(id) == false)
        {
          FacilityEntity fent = FindEntity(id) as FacilityEntity;
          if (fent != null)
          {
            dummyEnts.Add(fent.GetBendRouteEntities());
          }
        }
      }
    }

    /// <summary>
    /// スパイラルダクトで編番できるエンティティかどうかを調べます。
    /// </summary>
    /// <param name="entity">エンティティ。</param>
    /// <returns>編番できるならTrue。</returns>
    private Boolean IsNumberingEnableForSpiralDuct(DbEntity entity)
    {
      // Decides whether a joint or accessory next to a spiral duct may take the duct's number.
      // Pipes and electrical entities are never accepted.
      FacilityEntity fent = entity as FacilityEntity;
      if (fent != null)
      {
        // The overwrite and dummy-mark rules match `IsNumberingEnable`.
        if (!fent.IsPipe() && !fent.IsElectric())
        {
          if (!this.panel.OverWrite)
          {
            if (string.IsNullOrEmpty(fent.SystematicName) == false)
            {
              return false;
            }
            if (this.dummyEnts != null && this.dummyEnts.Contains(fent.ID))
            {
              Boolean selected = false;
              if (selectEntity.Count > 0)
              {
                for (Int32 j = 0; j < selectEntity.Count; j++)
                {
                  if (selectEntity[j].Entity.ID == entity.ID)
                  {
                    selected = true;
                    break;
                  }
                }
              }
              if (!selected)
              {
                return false;
              }
            }
          }
          //どれを対象にするのか
          if (Systematics.CanNumberingRoute(fent))
          {
            // Routes are always accepted.
            return true;
          }
          if (this.mode == NumberingMode.Spiral)//スパイラルダクト
          {
            // In spiral mode only the listed joint, accessory, flexible duct and wire-joint types
            // can qualify.
            if (fent.GetType() == typeof(ValleLia.Entities.Facility.Joint) ||
                fent.GetType() == typeof(ValleLia.Entities.Facility.SilentElbow) ||
                fent.GetType() == typeof(ValleLia.Entities.Facility.Silencer) ||
                fent.GetType() == typeof(ValleLia.Entities.Facility.Damper) ||
                fent.GetType() == typeof(ValleLia.Entities.Facility.AirVolume) ||
                fent.GetType() == typeof(ValleLia.Entities.Facility.ShortPipe) ||
                fent.IsFlexibleDuct() ||
                fent.EntityType == "Facility.PipeBend.FlexibleDuctBend" ||
                fent.GetType() == typeof(ValleLia.Entities.Facility.Canvas) ||
                fent.EntityType == "Facility.DuctJoint.EdgeWovenWire")   //エンドワイヤー継手は対象外としない
            {
              // The edge-flange duct joint type is refused even though it passes the type test.
              if (fent.EntityType == "Facility.DuctJoint.EdgeFlange")   //エッジフランジは対象外
              {
                return false;
              }
              // When both connections exist, both sizes must fall in the spiral-duct category.
              // With either connection missing, the size test is skipped.
              if (fent.ChainedItems[1] != null && fent.ChainedItems[2] != null)
              {
                if (!(fent.ChainedItems[1].Size.IsSpiralDuctCategory() && fent.ChainedItems[2].Size.IsSpiralDuctCategory()))
                {
                  return false;
                }
              }
              // The entity must not be drawable on its own in the current viewport; with no
              // viewport it passes.
              if (CurrentViewport == null || !fent.canSingleDepiction(CurrentViewport))
              {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// 編番集計クラスを生成します。
    /// </summary>
    private void CreateSystematics()
    {
      // Rebuilds the aggregate from every entity in the drawing, then sorts it.
      this.systematics.Clear();
      this.BeginBufferingOfEntities();
      // The bulk add runs between `BeginBufferingOfEntities` and `EndBufferingOfEntities`.
      this.systematics.Add(this.FindEntities(), false);
      this.EndBufferingOfEntities();
      // The first `SystematicOrder` entity found supplies the sort order. With none, `Sort(null)`
      // is used.
      DbEntities sos = this.FindEntities(typeof(ValleLia.Entities.Drawing.SystematicOrder));
      ValleLia.Entities.Drawing.SystematicOrder order = null;
      if (sos != null && sos.Count>0)
      {
        foreach (DbEntity so in sos.Values)
        {
          order = (ValleLia.Entities.Drawing.SystematicOrder)so;
          break;
        }
      }
      // The number of `SystematicOrder` entities beyond the first does not affect the order.
      if (order != null)
      {
        this.systematics.Sort(order.Order);
      }
      else
      {
        this.systematics.Sort(null);
      }

    }

    /// <summary>
    /// 編番集計編集完了後に呼ばれます。
    /// </summary>
    /// <param name="sms"></param>
    private void UpdateSystematics(Systematics sms)
    {
      // Applies an edited copy of the aggregate that the panel returns. Entities are rewritten to
      // match, and the copy replaces the field only if some entity changed.
      if (sms != null)
      {
        Boolean editSystematics = false;
        foreach (Systematic sm in sms.SystematicsDic.Values)
        {
          // Deleting a system resets every valve-joint value with that name to empty and -1, and
          // clears every entity carrying that name.
          if (sm.Update && sm.DeleteFlag)
          {
            foreach (DbEntity ent in FindEntities())
            {
              IFabricateListUpForValveJoint vjent = ent as IFabricateListUpForValveJoint;
              if (vjent != null)
              {
                if (vjent.SystematicNameForValveJoint == sm.Name)
                {
                  vjent.SystematicNameForValveJoint = string.Empty;
                  vjent.SystematicNumberForValveJoint = -1;
                }
              }
              FacilityEntity fent = ent as FacilityEntity;
              if (fent != null && !string.IsNullOrEmpty(fent.SystematicName) && fent.SystematicName == sm.Name)
              {
                fent.ClearFabricate();
              }
            }
          }
          // For an updated system or pipe, each recorded entity is rewritten or stripped according
          // to the edited record.
          foreach (SystematicPipe sp in sm.Pipes)
          {
            if (sm.Update || sp.Update)
            {
              foreach (UInt32 id in sp.IDs.Keys)
              {
                FacilityEntity fent = FindEntity(id) as FacilityEntity;
                if (fent != null)
                {
                  // Surviving records with a real number rewrite the entity with the record's
                  // joint flags. The spiral flag follows the command's mode.
                  if (sp.Delete == false && sm.DeleteFlag == false)
                  {
                    if (sp.Number != -1)
                    {
                      Byte modeMethod;
                      if (this.mode == NumberingMode.Spiral)
                      {
                        modeMethod = 1;
                      }
                      else
                      {
                        modeMethod = 0;
                      }
                      Boolean bj = sp.UseBeforeJoint;
                      Boolean nj = sp.UseNextJoint;
                      Systematics.FabricateUpdateEntities(fent, sm.Name, sp.Number, bj, nj, CurrentViewport ,modeMethod != 0);
                    }
                    else
                    {
                      // A record numbered -1 only copies the name, plus the number from its before
                      // joint, and only when that joint is a spiral-duct joint record.
                      FabricateJointForSpiralDuct newd = sp.Data.BeforeJoint as FabricateJointForSpiralDuct;
                      if (newd != null)
                      {
                        fent.SystematicName = sm.Name;
                        fent.SystematicNumber = (Int16)newd.SystematicNumber;
                      }
                    }
                  }
                  else
                  {
                    // Deleted records, or records of deleted systems, strip the entity's
                    // numbering.
                    Systematics.FabricateDeleteEntities(fent);
                  }
                  editSystematics = true;
                }
              }
            }
          }
        }
        // Nothing changed means nothing is committed and the old aggregate stays.
        if (editSystematics)
        {
          this.FlushUpdateEntities();
          sms.Clean();
          // The edited copy becomes the command's aggregate and is handed back to the panel.
          this.systematics = sms;
          this.panel.SetSystematics(sms);
          this.UpdateDummySelectEntity();
          this.ShowRubber();
        }
      }
    }
    #endregion "選択にかかわる事項"

    #region "ラバー"

    /// <summary>
    /// ラバーを表示します。
    /// </summary>
    private void ShowRubber()
    {
      // Removes every label, then rebuilds them for the entities numbered in the current mode.
      // With no viewport, labels are only removed.
      foreach (RubberOfRouteText item in rubberItems)
      {
        this.RemoveRubberItem(item);
      }
      this.rubberItems.Clear();
      if (this.CurrentViewport != null)
      {
        DbEntities results = null;
        if (this.mode == NumberingMode.Pipe)
        {
          results = FindEntities(systematics.FindEntitiesCallbackNumberinged);
        }
        else
        {
          results = FindEntities(systematics.FindEntitiesCallbackNumberingedForSpiralDuct);
        }
        // Each bend route keeps only its longest pipe, so a bent run carries one label.
        Systematics.RemoveBendRouteWithoutLongestPipe(ref results, CurrentViewport);
        foreach (DbEntity ent2 in results.Values)
        {
          // Only entities drawn in the current viewport get labels.
          if (ent2.IsDraw(CurrentViewport))
          {
            AddRubber((DbEntity)ent2);
          }
        }
        // In Pipe mode, valve-joint entities holding a value are labelled as well.
        if (this.mode == NumberingMode.Pipe)
        {
          results = FindEntities(typeof(IFabricateListUpForValveJoint));
          foreach (DbEntity fent2 in results.Values)
          {
            if (fent2.IsDraw(CurrentViewport) == false)
            {
              continue;
            }

            IFabricateListUpForValveJoint jv = (IFabricateListUpForValveJoint)fent2;

            if (jv.IsExistSystematicValue())
            {
              AddRubber(fent2);
            }
          }
        }
      }
    }

    /// <summary>
    /// ラバーを追加します。
    /// </summary>
    /// <param name="ent">エンティティ。</param>
    private void AddRubber(DbEntity ent)
    {
      // Adds a label for one entity and tracks it in `rubberItems`, so `ShowRubber` and
      // `DeleteRubber` can remove it later.
      if (ent != null)
      {
        RubberOfRouteText rubberItem = null;

        // Flexible pipe bends and flexible duct bends never get labels.
        if (!(ent.EntityType == "Facility.PipeBend.FlexiblePipeBend" || ent.EntityType == "Facility.PipeBend.FlexibleDuctBend"))
        {
          // Only the exact `Pipe` type, excluding flexible ducts, uses the pipe label. Derived
          // types use the facility label.
          if (ent.GetType() == typeof(Pipe) && ent.EntityType != "Facility.Pipe.FlexibleDuct")
          {
            Pipe pipe = ent as Pipe;
            Boolean skip = false;
            if (pipe != null)
            {
              Point ep = pipe.EndPoint;
              Point sp = pipe.StartPoint;
              // Pipes whose end points coincide, or that are not drawn as primitives and are
              // connected at both ends, get no label.
              if (sp.IsNear(ep) || (!pipe.IsDisplayPrimitive() && pipe.IsBothConnect()))
              {
                skip = true;
              }
            }
            if (!skip)
            {
              rubberItem = this.GetPipeRubberItem(ent);
            }
          }
          else
          {
            rubberItem = this.GetFacilityRubberItem(ent);
          }
        }
        // Entities for which no label could be built are not tracked.
        if (rubberItem != null)
        {
          this.AddRubberItem(rubberItem);
          this.rubberItems.Add(rubberItem);
        }
      }
    }

    /// <summary>
    /// ラバーを削除します。
    /// </summary>
    private void DeleteRubber()
    {
      // Removes and forgets every tracked label.
      foreach (RubberOfRouteText item in this.rubberItems)
      {
        this.RemoveRubberItem(item);
      }
      this.rubberItems.Clear();
    }

    /// <summary>
    /// 配管ラバー部品を戻します。
    /// </summary>
    /// <param name="ent">エンティティ。</param>
    /// <returns>配管ラバー部品。</returns>
    private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
    {
      // Labels a named pipe along its own start-end segment. Unnamed pipes, a missing viewport and
      // pipes in hide areas give null.
      Pipe pipe = ent as Pipe;

      if (pipe != null)
      {
        if (!string.IsNullOrEmpty(pipe.SystematicName))
        {
          if (CurrentViewport == null || pipe.ContainsHideAreas(CurrentViewport))
          {
            return null;
          }
          Point sp = pipe.StartPoint;
          Point ep = pipe.EndPoint;
          RubberOfRouteText rubberItem = null;

          // Per-unit mode shows the name only. Otherwise the text is name-number, for example name
          // A with number 4 gives "A-4".
          if (this.panel.UnitMode)
          {
            rubberItem = new RubberOfRouteText(sp, ep, pipe.SystematicName);
          }
          else
          {
            // A degenerate pipe gets no label outside per-unit mode.
            if (sp.IsNear(ep) == false)
            {
              rubberItem = new RubberOfRouteText(sp, ep, pipe.SystematicName + "-" + pipe.SystematicNumber);
            }
          }
          if (rubberItem != null)
          {
            rubberItem.DuctMode = true;
            rubberItem.TargetID = ent.ID;
            rubberItem.DrawingTargetIDOnly = true;
            rubberItem.DispTriangle = true;
          }
          return rubberItem;
        }
      }
      return null;
    }

    private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
    {
      // Labels a non-pipe facility entity with a short segment through its route base point.
      FacilityEntity fpipe = ent as FacilityEntity;
      if (fpipe != null)
      {
        // Entities flagged as duct units are never labelled here.
        if (fpipe.FablicateDuctUnit == false)
        {
          Point sp;
          Point ep;
          Boolean useOrg = false;
          // A valve-joint value takes priority. Otherwise an entity without a system name gets no
          // label.
          IFabricateListUpForValveJoint vjent = ent as IFabricateListUpForValveJoint;
          if (vjent != null)
          {
            if (vjent.IsExistSystematicValue())
            {
              useOrg = true;
            }
          }
          if (!useOrg)
          {
            if (string.IsNullOrEmpty(fpipe.SystematicName))
            {
              return null;
            }
          }
          if (CurrentViewport != null)
          {
            if (fpipe.ContainsHideAreas(CurrentViewport))
            {
              return null;
            }
          }
          // `ep` starts equal to `sp`, so the rebuild below always runs, and the segment is placed
          // around the route base point.
          sp = fpipe.BasePoint;
          ep = sp;
          Point op;
          // The direction is the reverse of the first connection's vector. If the second
          // connection is not parallel to it, the viewport's X axis is used, transformed back
          // through the viewport's reverse matrix.
          if (fpipe.ChainedItems[1] != null)
          {
            op = -fpipe.ChainedItems[1].Vector;

            if (fpipe.ChainedItems[2] != null && fpipe.ChainedItems[2].Vector.IsParallel(op) == false)
            {
              op = Point.XVector;
              if (CurrentViewport != null)
              {
                Matrix matrix = this.CurrentViewport.TransformReverseMatrix;
                op *= matrix;
              }
            }
          }
          else
          {
            op = fpipe.Vector;
          }
          if (sp.IsNear(ep))
          {
            Point basePoint = fpipe.GetRouteInfomationBasePoint(true);
            Double length = 500;
            // The half-length is the mean distance from the base point to the two connections, or
            // a fixed 500 if either is missing. Example: 200 and 300 gives 250, so the segment is
            // 500 long.
            if (fpipe.ChainedItems[1] != null && fpipe.ChainedItems[2] != null)
            {
              length = (basePoint.Distance(fpipe.ChainedItems[2].Point) + basePoint.Distance(fpipe.ChainedItems[1].Point)) * 0.5;
            }
            Point p2 = op * length;
            sp = basePoint - p2;
            Point p3 = op * length;
            ep = basePoint + p3;
          }
          RubberOfRouteText rubberItem;
          // Spiral-duct numbered entities show name-number-joint number, and get no label while
          // their number is -1 or their joint number is 0.
          if (fpipe.FablicateSpiralDuctUnit)
          {
            if (fpipe.SystematicNumber == -1 || fpipe.SystematicJointNumber == 0)
            {
              return null;
            }
            rubberItem = new RubberOfRouteText(sp, ep, fpipe.SystematicName + "-" + fpipe.SystematicNumber + "-" + fpipe.SystematicJointNumber);
          }
          else
          {
            // Valve joints show their valve-joint name and number.
            if (useOrg)
            {
              rubberItem = new RubberOfRouteText(sp, ep, vjent.SystematicNameForValveJoint + "-" + vjent.SystematicNumberForValveJoint);
            }
            else
            {
              // Nipples show the name alone in per-unit mode or when unnumbered, and name-number
              // otherwise. Every other entity shows its name.
              if (fpipe.IsNipple())
              {
                if (this.panel.UnitMode)
                {
                  rubberItem = new RubberOfRouteText(sp, ep, fpipe.SystematicName);
                }
                else
                {
                  if (fpipe.SystematicNumber != -1)
                  {
                    rubberItem = new RubberOfRouteText(sp, ep, fpipe.SystematicName + "-" + fpipe.SystematicNumber);
                  }
                  else
                  {
                    rubberItem = new RubberOfRouteText(sp, ep, fpipe.SystematicName);
                  }
                }
              }
              else
              {
                rubberItem = new RubberOfRouteText(sp, ep, fpipe.SystematicName);
              }
            }
          }
          rubberItem.DuctMode = true;
          rubberItem.TargetID = ent.ID;
          rubberItem.DrawingTargetIDOnly = true;
          rubberItem.DispTriangle = true;
          return rubberItem;
        }
      }
      return null;
    }
    #endregion "ラバー"

    /// <summary>
    /// ダミーエンティティを更新します。
    /// </summary>
    private void UpdateDummySelectEntity()
    {
      // Clears the dummy marks, then recomputes them only in per-unit mode, where they show
      // entities already claimed by the system.
      base.ClearDummySelectEntity();
      if (panel.UnitMode)
      {
        // Range selection uses the aggregate's records only. Other selections also consider the
        // current picks and queue packings.
        if (panel2.IsArea())
        {
          SetDummyEntitiesForUnitRange();

        }
        else
        {
          SetDummyEntities();
        }
        base.AddDummySelectEntity(dummyEnts);
      }
    }

    /// <summary>
    /// 梱包と思われるエンティティを一覧にして戻します。
    /// </summary>
    private DbEntities GetBurrings(FacilityEntity fent)
    {
      // Returns the burrings hanging as wedge nodes off the pipe pieces of `fent`'s bend route. It
      // gives null for non-pipes or a missing bend route, and an empty set when there are none.
      if (fent == null)
      {
        return null;
      }
      if (!fent.IsPipe())
      {
        return null;
      }
      DbEntities buringIDs = new DbEntities();
      // Every piece of the bend route is searched, so a burring attached anywhere on a bent pipe
      // is found.
      DbEntities pipes = fent.GetBendRouteEntities();
      if (pipes == null)
      {
        return null;
      }
      foreach (DbEntity entP in pipes.Values)
      {
        FacilityEntity pipe = entP as FacilityEntity;
        if (pipe != null && pipe.IsPipe())
        {
          ContainerNode gn = pipe.GetContainerNode();
          if (gn != null)
          {
            for (Int32 i = 0; i < gn.NodeCount; i++)
            {
              if (gn.get_Node(i).IsWedgeNode())
              {
                DbEntity buring = FindEntity(gn.get_Node(i).ID);
                if (buring != null)
                {
                  // Only the exact `Burring` type counts.
                  if (buring.GetType() == typeof(Burring))
                  {
                    buringIDs.Add(buring);
                  }
                }
              }
            }
          }
        }
      }
      return buringIDs;

    }

    /// <summary>
    /// 管継手と思われらエンティティを一覧にして戻します
    /// </summary>
    private DbEntities GetFabricateJoints(FacilityEntity fent)
    {
      // Counterpart of `GetBurrings` for the other wedge entities. It scans branches from index 1
      // and keeps wedges that are not burrings.
      if (fent == null)
      {
        return null;
      }
      if (!fent.IsPipe())
      {
        return null;
      }
      DbEntities buringIDs = new DbEntities();
      DbEntities pipes = fent.GetBendRouteEntities();
      if (pipes == null)
      {
        return null;
      }
      foreach (DbEntity entP in pipes.Values)
      {
        FacilityEntity pipe = entP as FacilityEntity;
        if (pipe != null && pipe.IsPipe())
        {
          ContainerNode gn = pipe.GetContainerNode();
          if (gn != null)
          {
            for (Int32 i = 1; i < gn.BranchCount; i++)
            {
              if (gn.Branches[i].IsWedgeNode())
              {
                DbEntity buring = FindEntity(gn.Branches[i].ID);
                if (buring != null)
                {
                  if (buring.GetType() != typeof(Burring))
                  {
                    buringIDs.Add(buring);
                  }
                }
              }
            }
          }
        }
      }
      return buringIDs;

    }

    /// <summary>
    /// 管と梱包がつながっているエンティティ一覧を作成します。
    /// </summary>
    private DbEntities GetPackings(FacilityEntity fent)
    {
      if (fent == null)
      {
        return null;
      }
      ContainerNode node = fent.GetContainerNode();
      if (node == null)
      {
        return null;
      }
      DbEntities packingIDs = new DbEntities();
      for (Int32 i = 0; i < node.NodeCount; i++)
      {
        ContainerNode nd = node.get_Node(i).GetNextNode(node);
        if (nd != null)
        {
          if (nd.ID == 0 || node.get_Node(i).ID == 0)
          {
            nd = nd.GetNextNode(node.get_Node(i));
          }
          if (nd != null && nd.ID != 0)
          {
            if (systematics.SystematicsDic.ContainsKey(panel.SystematicName))
            {
              //既に配置されている物件のみ対象
              Dictionary<UInt32, Boolean> set = systematics.SystematicsDic[panel.SystematicName].GetAllJointsID();
              if (set != null && set.ContainsKey(nd.ID))
              {
                DbEntity ent = FindEntity(node.get_Node(i).ID);
                if (ent != null)
                {
                  if (ent.GetType() == typeof(Packing))
                  {
                    packingIDs.Add(ent);
                  }
                }
              }
            }
          }
        }
      }
      return packingIDs;
    }

    /// <summary>
    /// スパイラルダクトの関連管継手の番号付けを管の番号付け時の設定を参照して設定を行う
    /// </summary>
    /// <param name="numberingMainEntity"></param>
    /// <param name="setNumberEntities"></param>
    /// <param name="useBeforeJoint"></param>
    /// <param name="useNextJoint"></param>
    private void SetNumberingJointForSpiralDuct(FacilityEntity numberingMainEntity, DbEntities setNumberEntities, Boolean useBeforeJoint, Boolean useNextJoint)
    {
      // Numbers the joints around each pipe of the route's spiral record with the route's name,
      // number and the record's maximum joint number.
      SystematicPipeForSpiralDuct sys = this.systematics[numberingMainEntity.SystematicName, numberingMainEntity.SystematicNumber] as SystematicPipeForSpiralDuct;
      if (sys != null && sys.IDs != null)
      {
        FabricateDataForSpiralDuct fd;
        // The loop body adds to the aggregate, so iterating a copy keeps the enumeration
        // independent of the record's dictionary.
        Dictionary<UInt32, FabricateData> copyIds = new Dictionary<UInt32, FabricateData>();
        foreach (UInt32 copyID in sys.IDs.Keys)
        {
          copyIds[copyID] = sys.IDs[copyID];
        }

        foreach (FabricateData newd in copyIds.Values)
        {
          fd = (FabricateDataForSpiralDuct)newd;
          // Candidate joints are the pipe's lower and upper neighbours, with their flexible ducts
          // and over joints.
          List<UInt32> setIDs = GetJointHasPipeFrontAndBack(fd, useBeforeJoint, useNextJoint);
          for (Int32 i = 0; i < setIDs.Count; i++)
          {
            FacilityEntity fent = FindEntity(setIDs[i]) as FacilityEntity;
            if (fent == null)
            {
              continue;
            }
            //付ける対象
            if (IsNumberingEnableForSpiralDuct(fent))
            {
              // Joints visited earlier in this pass are skipped.
              if (setNumberEntities.Contains(fent.ID))
              {
                //前回の編番処理で回った所であればスルー
                continue;
              }
              //付ける内容
              if (string.IsNullOrEmpty(fent.SystematicName) || fent.SystematicNumber == -1 || this.panel.OverWrite)
              {
                // Only unnamed joints, joints numbered -1, or any joint under overwrite are
                // numbered. `SetNumberingEntity` also flags them as spiral-duct units.
                this.SetNumberingEntity(fent, numberingMainEntity.SystematicName, numberingMainEntity.SystematicNumber, sys.MaxJointNo);
                FabricateJointForSpiralDuct copyjoint = null;
                // The matching before or next joint record gets the same numbers, so the record
                // stays in step with the entity.
                if (fd.BeforeJointForSpiralDuct.ID == fent.ID)
                {
                  copyjoint = fd.BeforeJointForSpiralDuct;
                }
                else if (fd.NextJointForSpiralDuct.ID == fent.ID)
                {
                  copyjoint = fd.NextJointForSpiralDuct;
                }
                if (copyjoint != null)
                {
                  copyjoint.SystematicNumber = fent.SystematicNumber;
                  copyjoint.SystematicJointNumber = (UInt32)fent.SystematicJointNumber;
                }
                //編番集計
                this.systematics.AddSpiralDuctJoint(fent, numberingMainEntity, this.panel.Overlap);
                //登録した編番内容送り
                if (fent.IsFlexibleDuct())
                {
                  // A flexible duct brings its whole bend route into the visited set.
                  foreach (DbEntity flexibleEnt in fent.GetBendRouteEntities())
                  {
                    setNumberEntities.Add(flexibleEnt);
                  }
                }
                else
                {
                  setNumberEntities.Add(fent);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// スパイラルダクトで配管長ゼロの際に必要な管継手取理を行う
    /// (SetNumberingJointForSpiralDuct()から配管長ゼロのものだけ切り出し）
    /// </summary>
    /// <param name="numberingMainEntity">管</param>
    /// <param name="setNumberEntities"></param>
    /// <param name="useBeforeJoint"></param>
    /// <param name="useNextJoint"></param>
    private void SetZeroLengthNumberingJointForSpiralDuct(FacilityEntity numberingMainEntity, DbEntities setNumberEntities, Boolean useBeforeJoint, Boolean useNextJoint)
    {
      // Joint numbering for a zero-length spiral pipe. Name and number may be borrowed from a
      // neighbouring route that has already been numbered.
      String systematicName = numberingMainEntity.SystematicName;
      Int16 systematicNumber = numberingMainEntity.SystematicNumber;
      // An unnamed pipe, or one numbered -1, borrows from its upper route neighbour if visited,
      // else from its lower one. With neither, it returns without numbering.
      if (string.IsNullOrEmpty(numberingMainEntity.SystematicName) || numberingMainEntity.SystematicNumber == -1)
      {
        ContainerNode cNode = numberingMainEntity.GetContainerNode();
        if (cNode == null)
        {
          return;
        }
        if (cNode.RouteUpperNode != null && cNode.RouteUpperNode.ID != 0 && setNumberEntities.Contains(cNode.RouteUpperNode.ID))
        {
          FacilityEntity fsource = setNumberEntities[cNode.RouteUpperNode.ID] as FacilityEntity;
          if (fsource != null)
          {
            systematicName = fsource.SystematicName;
            systematicNumber = fsource.SystematicNumber;
          }
        }
        else
        {
          if (cNode.RouteLowerNode != null && cNode.RouteLowerNode.ID != 0 && setNumberEntities.Contains(cNode.RouteLowerNode.ID))
          {
            FacilityEntity fsource = setNumberEntities[cNode.RouteLowerNode.ID] as FacilityEntity;
            if (fsource != null)
            {
              systematicName = fsource.SystematicName;
              systematicNumber = fsource.SystematicNumber;
            }
          }
          else
          {
            return;
          }
        }
      }
      FabricateDataForSpiralDuct fd = null;
      // Finds this pipe's own record: the spiral record under the chosen name whose number equals
      // the pipe's number and whose pipe is this entity.
      if (systematics.SystematicsDic.ContainsKey(systematicName))
      {
        SystematicForSpiralDuct sysD = systematics.SystematicsDic[systematicName] as SystematicForSpiralDuct;
        if (sysD != null)
        {
          for (int j = 0; j < sysD.Pipes.Count; j++)
          {
            SystematicPipeForSpiralDuct outSysPipe = sysD.Pipes[j] as SystematicPipeForSpiralDuct;
            if (outSysPipe != null)
            {
              // The search uses the pipe's own number, not the borrowed one.
              if (outSysPipe.Number == numberingMainEntity.SystematicNumber)
              {
                if (outSysPipe.DataForSpiralDcut.Pipe.ID == numberingMainEntity.ID)
                {
                  fd = outSysPipe.DataForSpiralDcut;
                  break;
                }
              }
            }
          }
        }
      }
      if (fd != null)
      {
        UInt32 sendID = 0;
        List<UInt32> checkJoints = new List<uint>();
        // In the source record, the first entry sharing a joint with this pipe gives `sendID`. The
        // pipe's opposite joint, its flexible ducts and its over joints are queued in
        // `checkJoints`.
        SystematicPipeForSpiralDuct spsSource = this.systematics[systematicName, systematicNumber] as SystematicPipeForSpiralDuct;
        if (spsSource != null && spsSource.IDs != null)
        {
          Boolean flg = false;
          foreach (FabricateDataForSpiralDuct spsd in spsSource.IDs.Values)
          {
            // Example: the entry's before joint equals this pipe's before joint, so this pipe's
            // next joint and everything around it is queued.
            if (spsd.BeforeJointForSpiralDuct.ID != 0)
            {
              if (spsd.BeforeJointForSpiralDuct.ID == fd.BeforeJointForSpiralDuct.ID)
              {
                checkJoints.Add(fd.NextJointForSpiralDuct.ID);
                UInt32[] idss = GetIDsJointFlexibleDuct(fd.NextJointForSpiralDuct.ID);
                checkJoints.AddRange(idss);
                if (fd.NextJointForSpiralDuct.OverJoints != null)
                {
                  for (Int32 i = 0; i < fd.NextJointForSpiralDuct.OverJoints.Count; i++)
                  {
                    checkJoints.Add(fd.NextJointForSpiralDuct.OverJoints[i].ID);
                  }
                }
                flg = true;
              }
              else if (spsd.BeforeJointForSpiralDuct.ID == fd.NextJointForSpiralDuct.ID)
              {
                checkJoints.Add(fd.BeforeJointForSpiralDuct.ID);
                UInt32[] idss = GetIDsJointFlexibleDuct(fd.BeforeJointForSpiralDuct.ID);
                checkJoints.AddRange(idss);
                if (fd.BeforeJointForSpiralDuct.OverJoints != null)
                {
                  for (Int32 i = 0; i < fd.BeforeJointForSpiralDuct.OverJoints.Count; i++)
                  {
                    checkJoints.Add(fd.BeforeJointForSpiralDuct.OverJoints[i].ID);
                  }
                }
                flg = true;
              }
            }
            // The same matching is applied to the entry's next joint.
            if (spsd.NextJointForSpiralDuct.ID != 0)
            {
              if (spsd.NextJointForSpiralDuct.ID == fd.BeforeJointForSpiralDuct.ID)
              {
                checkJoints.Add(fd.NextJointForSpiralDuct.ID);
                UInt32[] idss = GetIDsJointFlexibleDuct(fd.NextJointForSpiralDuct.ID);
                checkJoints.AddRange(idss);
                if (fd.NextJointForSpiralDuct.OverJoints != null)
                {
                  for (Int32 i = 0; i < fd.NextJointForSpiralDuct.OverJoints.Count; i++)
                  {
                    checkJoints.Add(fd.NextJointForSpiralDuct.OverJoints[i].ID);
                  }
                }
                flg = true;
              }
              else if (spsd.NextJointForSpiralDuct.ID == fd.NextJointForSpiralDuct.ID)
              {
                checkJoints.Add(fd.BeforeJointForSpiralDuct.ID);
                UInt32[] idss = GetIDsJointFlexibleDuct(fd.BeforeJointForSpiralDuct.ID);
                checkJoints.AddRange(idss);
                if (fd.BeforeJointForSpiralDuct.OverJoints != null)
                {
                  for (Int32 i = 0; i < fd.BeforeJointForSpiralDuct.OverJoints.Count; i++)
                  {
                    checkJoints.Add(fd.BeforeJointForSpiralDuct.OverJoints[i].ID);
                  }
                }
                flg = true;
              }
            }
            // Only the first matching entry is used.
            if (flg)
            {
              sendID = spsd.Pipe.ID;
              break;
            }
          }
        }
        List<UInt32> setIDs;
        foreach (FabricateDataForSpiralDuct spsd in spsSource.IDs.Values)
        {
          setIDs = GetJointHasPipeFrontAndBack(spsd, useBeforeJoint, useNextJoint);
          // The matched entry also receives the queued joints of the zero-length pipe.
          if (sendID == spsd.Pipe.ID)
          {
            //配管長ゼロの同一配管の部分
            if (checkJoints.Count > 0)
            {
              setIDs.AddRange(checkJoints);
            }
          }
          for (Int32 i = 0; i < setIDs.Count; i++)
          {
            FacilityEntity fent = FindEntity(setIDs[i]) as FacilityEntity;
            if (fent == null)
            {
              continue;
            }
            //付ける対象
            if (IsNumberingEnableForSpiralDuct(fent))
            {
              if (setNumberEntities.Contains(fent.ID))
              {
                //前回の編番処理で回った所であればスルー
                continue;
              }
              //付ける内容
              if (string.IsNullOrEmpty(fent.SystematicName) || fent.SystematicNumber == -1 || this.panel.OverWrite)
              {
                // Joints take the source system's name and number and its maximum joint number.
                // Each is recorded against its entry's pipe.
                this.SetNumberingEntity(fent, systematicName, systematicNumber, spsSource.MaxJointNo);
                FacilityEntity spsdOrg = FindEntity(spsd.Pipe.ID) as FacilityEntity;
                if (spsdOrg != null)
                {
                  FabricateJointForSpiralDuct copyjoint = null;
                  if (spsd.BeforeJointForSpiralDuct.ID == fent.ID)
                  {
                    copyjoint = spsd.BeforeJointForSpiralDuct;
                  }
                  else if (spsd.NextJointForSpiralDuct.ID == fent.ID)
                  {
                    copyjoint = spsd.NextJointForSpiralDuct;
                  }
                  if (copyjoint != null)
                  {
                    copyjoint.SystematicNumber = fent.SystematicNumber;
                    copyjoint.SystematicJointNumber = (UInt32)fent.SystematicJointNumber;
                  }
                  //編番集計
                  this.systematics.AddSpiralDuctJoint(fent, spsdOrg, this.panel.Overlap);
                  //登録した編番内容送り
                  setNumberEntities.Add(fent);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes spiral-duct numbering onto an entity after clearing its old data. Number and joint
    /// number are narrowed to `Int16`.
    /// </summary>
    private void SetNumberingEntity(FacilityEntity setEntity, String systematicName, Int32 systematicNumber, UInt32 systematicJointNumber)
    {
      setEntity.ClearFabricate();
      setEntity.SystematicName = systematicName;
      setEntity.SystematicNumber = (Int16)systematicNumber;
      setEntity.SystematicJointNumber = (Int16)systematicJointNumber;
      // This flag selects the three-part label in `GetFacilityRubberItem`.
      setEntity.FablicateSpiralDuctUnit = true;
    }

    /// <summary>
    /// Lists the joints around a spiral pipe that `data` uses under the given flags, adding the
    /// flexible ducts and over joints connected to them.
    /// </summary>
    private List<UInt32> GetJointHasPipeFrontAndBack(FabricateData data, Boolean useBeforeJoint, Boolean useNextJoint)
    {
      List<UInt32> ids = new List<uint>();
      // Only neighbours that appear in this list are expanded.
      List<UInt32> target = data.GetAllEntityIDs(useBeforeJoint, useNextJoint);
      FacilityEntity tEnt = FindEntity(data.Pipe.ID) as FacilityEntity;
      if (tEnt != null)
      {
        ContainerNode node = tEnt.GetContainerNode();
        // The lower route neighbour is added after its flexible ducts and over joints.
        if (node.RouteLowerNode != null)
        {
          if (target.Contains(node.RouteLowerNode.ID) == true)
          {
            // For a `Joint`, each other route node that is a flexible duct adds itself. It also
            // adds the first piece of its bend route that is neither flexible nor the duct itself.
            Joint jo = FindEntity(node.RouteLowerNode.ID) as Joint;
            if (jo != null)
            {
              FacilityEntity fentS = jo as FacilityEntity;
              List<ContainerNode> ffr = ((FacilityEntity)jo).GetContainerNode().GetRouteNodes();
              for (Int32 i = 0; i < ffr.Count; i++)
              {
                if (ffr[i].ID != node.ID)
                {
                  FacilityEntity ottm = FindEntity(ffr[i].ID) as FacilityEntity;
                  //非ダクト施工物件
                  if (ottm != null && ottm.IsFlexibleDuct())
                  {
                    DbEntities flexs = ottm.GetBendRouteEntitiesWithNipple(fentS.ID);
                    UInt32 sendID = 0;
                    foreach (DbEntity ent in flexs)
                    {
                      UInt32 id = ent.ID;
                      FacilityEntity fent = ent as FacilityEntity;
                      if (fent != null)
                      {
                        if (fent.IsFlexibleDuct() || fent.EntityType == "Facility.PipeBend.FlexibleDuctBend")
                        {
                          continue;
                        }
                        if (id == ffr[i].ID)
                        {
                          continue;
                        }
                        sendID = id;
                        break;
                      }
                    }
                    if (sendID != 0)
                    {
                      ids.Add(sendID);
                    }
                    ids.Add(ottm.ID);
                  }
                }
              }
            }
            // Over joints of both the before and next joints, and their own over joints, are added
            // once each.
            if (data.BeforeJoint.OverJoints != null && data.BeforeJoint.OverJoints.Count > 0)
            {
              foreach (FabricateJoint join in data.BeforeJoint.OverJoints)
              {
                UInt32 id = join.ID;
                if (id != 0)
                {
                  if (ids.Contains(id) == false)
                  {
                    ids.Add(join.ID);
                  }
                }
                if (join.OverJoints != null)
                {
                  for (Int32 i = 0; i < join.OverJoints.Count; i++)
                  {
                    if (ids.Contains(join.OverJoints[i].ID) == false)
                    {
                      ids.Add(join.OverJoints[i].ID);
                    }
                  }
                }
              }
            }
            if (data.NextJoint.OverJoints != null && data.NextJoint.OverJoints.Count > 0)
            {
              foreach (FabricateJoint join in data.NextJoint.OverJoints)
              {
                UInt32 id = join.ID;
                if (id != 0)
                {
                  if (ids.Contains(id) == false)
                  {
                    ids.Add(join.ID);
                  }
                }
                if (join.OverJoints != null)
                {
                  for (Int32 i = 0; i < join.OverJoints.Count; i++)
                  {
                    if (ids.Contains(join.OverJoints[i].ID) == false)
                    {
                      ids.Add(join.OverJoints[i].ID);
                    }
                  }
                }
              }
            }
            ids.Add(node.RouteLowerNode.ID);
          }
        }
        // The upper neighbour is handled the same way, but it is added before its extras.
        if (node.RouteUpperNode != null)
        {
          if (target.Contains(node.RouteUpperNode.ID) == true)
          {
            ids.Add(node.RouteUpperNode.ID);
            Joint upperJoint = FindEntity(node.RouteUpperNode.ID) as Joint;
            if (upperJoint != null)
            {
              FacilityEntity fent = (FacilityEntity)upperJoint;
              List<ContainerNode> ffr = ((FacilityEntity)fent).GetContainerNode().GetRouteNodes();
              for (Int32 i = 0; i < ffr.Count; i++)
              {
                if (ffr[i].ID != node.ID)
                {
                  FacilityEntity ottm = FindEntity(ffr[i].ID) as FacilityEntity;
                  //非ダクト施工物件
                  if (ottm != null && ottm.IsFlexibleDuct())
                  {
                    ids.Add(ottm.ID);
                    DbEntities flexs = ottm.GetBendRouteEntitiesWithNipple(fent.ID);
                    UInt32 sendID = 0;
                    foreach (DbEntity ent in flexs)
                    {
                      UInt32 id = ent.ID;
                      FacilityEntity fent2 = ent as FacilityEntity;
                      if (fent2 != null)
                      {
                        if (fent2.IsFlexibleDuct() || fent2.EntityType == "Facility.PipeBend.FlexibleDuctBend")
                        {
                          continue;
                        }
                        if (id == ffr[i].ID)
                        {
                          continue;
                        }
                        sendID = id;
                        break;
                      }
                    }
                    if (sendID != 0)
                    {
                      ids.Add(sendID);
                    }
                  }
                }
              }
            }
            if (data.BeforeJoint.OverJoints != null && data.BeforeJoint.OverJoints.Count > 0)
            {
              foreach (FabricateJoint join in data.BeforeJoint.OverJoints)
              {
                UInt32 id = join.ID;
                if (id != 0)
                {
                  if (ids.Contains(id) == false)
                  {
                    ids.Add(join.ID);
                  }
                }
                if (join.OverJoints != null)
                {
                  for (Int32 i = 0; i < join.OverJoints.Count; i++)
                  {
                    if (ids.Contains(join.OverJoints[i].ID) == false)
                    {
                      ids.Add(join.OverJoints[i].ID);
                    }
                  }
                }
              }
            }
            if (data.NextJoint.OverJoints != null && data.NextJoint.OverJoints.Count > 0)
            {
              foreach (FabricateJoint join in data.NextJoint.OverJoints)
              {
                UInt32 id = join.ID;
                if (id != 0)
                {
                  if (ids.Contains(id) == false)
                  {
                    ids.Add(join.ID);
                  }
                }
                if (join.OverJoints != null)
                {
                  for (Int32 i = 0; i < join.OverJoints.Count; i++)
                  {
                    if (ids.Contains(join.OverJoints[i].ID) == false)
                    {
                      ids.Add(join.OverJoints[i].ID);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return ids;
    }

    /// <summary>
    /// Returns the flexible ducts attached to a joint, on its parent side and on its branches. Each
    /// comes with the nipple at the far end of its bend route.
    /// </summary>
    private UInt32[] GetIDsJointFlexibleDuct(UInt32 baseEntityID)
    {
      UInt32Collection results = new UInt32Collection();
      FacilityEntity fEntity = FindEntity(baseEntityID) as FacilityEntity;
      if (fEntity != null)
      {
        ContainerNode node = fEntity.GetContainerNode();
        // The parent side is checked only when the parent has an entity.
        if (node.Parent != null && node.Parent.ID != 0)
        {
          FacilityEntity ent = FindEntity(node.Parent.ID) as FacilityEntity;
          if (ent != null && ent.IsFlexibleDuct())
          {
            if (!results.Contains(ent.ID))
            {
              results.Add(ent.ID);
            }
            // The far end is taken as the last element of the duct's bend route with nipples. It
            // is kept only when it is a nipple.
            UInt32[] bendEntitiesIDs = ent.GetBendRouteEntitiesWithNipple(baseEntityID).ToIDArray();
            FacilityEntity ed = FindEntity(bendEntitiesIDs[bendEntitiesIDs.Length - 1]) as FacilityEntity;
            if (ed != null && ed.IsNipple())
            {
              if (!results.Contains(ed.ID))
              {
                results.Add(ed.ID);
              }
            }
          }
        }
        // All branches are checked the same way, and duplicates are skipped.
        for (Int32 i = 0; i < node.BranchCount; i++)
        {
          FacilityEntity bent = FindEntity(node.Branches[i].ID) as FacilityEntity;
          if (bent != null && bent.IsFlexibleDuct())
          {
            if (!results.Contains(bent.ID))
            {
              results.Add(bent.ID);
            }
            UInt32[] bendEntitiesIDs = bent.GetBendRouteEntitiesWithNipple(baseEntityID).ToIDArray();
            FacilityEntity ed = FindEntity(bendEntitiesIDs[bendEntitiesIDs.Length - 1]) as FacilityEntity;
            if (ed != null && ed.IsNipple())
            {
              if (!results.Contains(ed.ID))
              {
                results.Add(ed.ID);
              }
            }
          }
        }
      }
      return results.ToArray();
    }

    /// <summary>
    /// The unit around `fent`, in non-spiral rules. A null entity or a missing container node gives
    /// null.
    /// </summary>
    private List<FacilityEntity> GetExpandEntities(FacilityEntity fent)
    {
      if (fent == null)
      {
        return null;
      }
      ContainerNode node = fent.GetContainerNode();
      if (node == null)
      {
        return null;
      }
      List<FacilityEntity> results = GetOneUnit(node, false);
      return results;

    }

    /// <summary>
    /// 単独選択の展開対象として選択されているかどうかを調べます。
    /// </summary>
    private Boolean IsExistExpandEntityByUnitSingleSelect(UInt32 checkEntityID)
    {
      // True only in per-unit single mode with divide-point selection, and only when the ID is in
      // the current selection. In spiral mode `panel2` is null, so the answer is false.
      if (panel2 != null)
      {
        if (panel2.IsUnit() && panel2.IsSingle())
        {
          // Without divide-point selection, picks are not expanded, so nothing counts as expanded.
          if (panel.SelectDividePoint == false)
          {
            return false;
          }
          return selectEntity.GetEntityIDs().Contains(checkEntityID);
        }
      }
      return false;
    }

    /// <summary>
    /// 展開対象物件一覧を取り除きます。
    /// </summary>
    private void RemoveExpandBendRoute()
    {
      // Keeps one piece per bent pipe in the selection. The first piece processed stays, and its
      // bend-route siblings are removed.
      UInt32Collection notices = new UInt32Collection();
      UInt32Collection ids = new UInt32Collection();
      for (Int32 i = 0; i < selectEntity.Count; i++)
      {
        FacilityEntity fent = selectEntity[i].Entity as FacilityEntity;
        if (fent != null)
        {
          DbEntities ents = fent.GetBendRouteEntities();
          if (ents != null)
          {
            // Example: pieces P1, P2 and P3 all selected. P1 queues P2 and P3 for removal and is
            // kept; P2 and P3 add nothing new, so only P1 remains.
            ents.Remove(fent.ID);
            foreach (DbEntity ent in ents)
            {
              if (ids.Contains(ent.ID) == false && notices.Contains(ent.ID) == false)
              {
                notices.Add(ent.ID);
              }
            }
            // An entity already queued for removal is not kept.
            if (ids.Contains(fent.ID) == false && notices.Contains(fent.ID) == false)
            {
              ids.Add(fent.ID);
            }
          }
        }
      }
      // All queued siblings leave the selection in one call.
      selectEntity.Remove(notices);
    }

    /// <summary>
    /// エラーを起こした物件の編付け記入を取り除きます
    /// </summary>
    /// <param name="errorEntities"></param>
    private void ClearNumber(DbEntities errorEntities)
    {
      // For each rejected entity, every other named member of its unit loses its aggregate record
      // and its fabrication data.
      if (errorEntities == null || errorEntities.Count == 0)
      {
        return;
      }
      foreach (DbEntity ent in errorEntities)
      {
        FacilityEntity errorEnt = ent as FacilityEntity;
        if (errorEnt == null)
        {
          continue;
        }
        // Units are found with non-spiral rules. An entity without a unit is skipped.
        List<FacilityEntity> fents = GetExpandEntities(errorEnt);
        if (fents == null)
        {
          continue;
        }
        // The rejected entity itself is left to `SetNumberSingle`, which already cleared it.
        fents.Remove(errorEnt);
        foreach (FacilityEntity fent in fents)
        {
          if (string.IsNullOrEmpty(fent.SystematicName))
          {
            continue;
          }
          systematics.Remove(fent.SystematicName, fent.SystematicNumber, fent.ID);
          fent.ClearFabricate();
        }
      }
    }

    /// <summary>
    /// A node counts as a module when its entity's module flag is set. A node without an entity
    /// does not.
    /// </summary>
    private Boolean IsModule(ContainerNode node)
    {
      DbEntity ent = FindEntity(node.ID);
      if (ent != null)
      {
        if (ent.IsModule)
        {
          return true;
        }
      }
      return false;
    }
    #endregion
    #endregion "メソッド"
  }
}
