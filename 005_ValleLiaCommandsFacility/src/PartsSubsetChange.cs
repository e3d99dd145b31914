/*
 * Lets the user give selected pipe entities a different parts subset, layer, nominal size and
 * insulation thickness, then writes those changes back through their containers. OnInitialize
 * builds the panel and wires its events, and OnStart restores the last-used subset. The user then
 * picks pipes, which CanSelection filters, and OnEnter calls PartsSubsetChangeEntity and flushes
 * the result. The panel's Mode picks how far the change goes: Mode 2 stops after the layer and
 * subset, Mode 1 recomputes refrigerant pipe sizes from outer diameters, and Mode 0 writes panel
 * sizes and zero insulation. The panel and the selection are shared by every handler, and OnEnd
 * stores the chosen subset ID for the next run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
  /// <summary>
  /// 材料
  /// </summary>
  /// <remarks>
  /// ・インターフェース
  ///   選択はCancel時には破棄され変更も行わない
  ///   パーツサブセットコンボボックスの選択を行ない、選択したパーツサブセットを配管オブジェクトへ設定を行う
  ///   寸法ボタン、寸法の設定を行う
  /// </remarks>
  public class PartsSubsetChange : Command
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PartsSubsetChange()
    {
    }
    /// <summary>
    /// 確認
    /// </summary>
    /// <param name="selectEntity">選択</param>
    /// <param name="status">状態</param>
    public static void OnCommandStatus(
      SelectEntity selectEntity,
      CommandStatus status)
    {
      // The command always shows, but it is enabled only when nothing is selected yet or at least
      // one selected entity passes CanSelection.
      status.Exists = true;
      status.Enabled = false;
      if (selectEntity.Count > 0)
      {
        for (int i = 0; i < selectEntity.Count; i++)
        {
          if (CanSelection(selectEntity[i].Entity))
          {
            status.Enabled = true;
            break;
          }
        }
      }
      else
      {
        // With an empty selection the command starts enabled so the user can pick pipes after it
        // starts.
        status.Enabled = true;
      }
    }
    /// <summary>
    /// 確認
    /// </summary>
    /// <param name="cmd">コマンド</param>
    /// <param name="args">引数</param>
    /// <param name="selectEntity">選択</param>
    /// <returns>true=継続、false=中止</returns>
    public override bool OnInitialize(
      string[] cmd, string[] args, SelectEntity selectEntity)
    {
      System.Diagnostics.Debug.Assert(cmd.Length > 1);
      // ObjectStart records whether pipes were already selected when the command began; OnEnter
      // and OnBack use it to decide whether one apply or cancel ends the command.
      ObjectStart = selectEntity.Count > 0;
      this.selectEntity = selectEntity;
      EnterByObjectStart = false;
      HvacMeasurePanel.IsShowFlowMeasureTab = true;
      PartsSubSetOrder order = new PartsSubSetOrder();
      order.Load(DocumentSettings);
      panel = new PartsSubsetChangePanel();
      // The combo box is filled with every PartsSubSet entity, and the order loaded from
      // DocumentSettings is applied after it.
      panel.AddPartsSubSetComboBox(FindEntities(typeof(PartsSubSet)));
      panel.SetPartsSubSetOrder(order);
      // These handlers are attached to the main panel; OnShownContextForm attaches
      // DuctulatorButtonClick to the context panel as well.
      panel.PartsSubSetConfigureButtonClick += new EventHandler(PartsSubSetConfigureButtonClick);
      panel.PartsSubSetSelectedChanged += new EventHandler(PartsSubSetSelectedChanged);
      panel.DuctulatorButtonClick += new EventHandler(DuctulatorButtonClick);
      AddPanel(panel, 20);
      AddFacilityLayerPanel(0, "");
      // The unused-size table is loaded once here and later passed to Pipes[0].Find, so that sizes
      // it lists are not offered when a refrigerant size is snapped.
      unuseSizeTable = new UnusedSizeTable();
      unuseSizeTable.Load(Application.Settings);
      GC.KeepAlive(this);
      return true;
    }
    /// <summary>
    /// 開始処理
    /// </summary>
    public override void OnStart()
    {
      // ラバー色を変える
      if (Application.get_Debug("ラバー色表示")) RubberColorInRubberEntities = true;
      // The key is the same one OnEnd writes, so the subset used last time wins; the current
      // layer's subset is only the default when nothing is stored.
      string parameterKey = "PartsSubsetChange.PartsSubSetID";
      SetPartsSubSetID(Parameters.GetUInt32(parameterKey, GetPartsSubSetID()));
      OperationMessage = "材料を変更する配管を指定します。";
      SelectItem = selectEntity;
    }
    /// <summary>
    /// 終了処理
    /// </summary>
    public override void OnEnd()
    {
      string parameterKey = "PartsSubsetChange.PartsSubSetID";
      // The panel's current subset is saved here so the next OnStart can restore it.
      Parameters.set_UInt32(parameterKey, panel.PartsSubSetID);
      selectEntity.Clear();
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 層の変更時に呼び出される
    /// </summary>
    public override void OnLayerChanged()
    {
      uint partsSubSetID = GetPartsSubSetID();
      // A layer ID of 0 is treated as a layer with no subset, so the panel keeps its current
      // choice.
      if (partsSubSetID != 0)
      {
        SetPartsSubSetID(partsSubSetID);
      }
    }
    /// <summary>
    /// [Enter]キー処理
    /// </summary>
    public override void OnEnter()
    {
      if (selectEntity.Count > 0)
      {
        // Changes are applied only when CheckLayerIDAndFloor returns 0; otherwise Enter does
        // nothing and the selection stays.
        if (CheckLayerIDAndFloor(null) == 0)
        {
          PartsSubsetChangeEntity();
          FlushUpdateEntities();
          // The order matters: the entities are changed, then flushed, and only after that are
          // lifting heights recalculated on the stored data.
          Calc_UpdateLiftingHeight();
          selectEntity.Clear();
          // When the command started with a preselection, one apply ends it; otherwise it stays
          // open for the next set of pipes.
          if (ObjectStart)
          {
            CommandEnd();
          }
        }
      }
      else
      {
        // Enter with nothing selected ends the command.
        CommandEnd();
      }
    }
    /// <summary>
    /// [Enter]キー状態の取得
    /// </summary>
    /// <param name="status">状態</param>
    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// [Esc]キー処理
    /// </summary>
    public override void OnBack()
    {
      // Pending updates are always dropped first, so Esc never commits the panel's current edits.
      CancelUpdateEntities();
      if (ObjectStart)
      {
        // In the preselection case the original selection is restored when the command ends.
        ReSelectOnEnd = true;
        CommandEnd();
      }
      else
      {
        // Otherwise Esc steps back through earlier applies one Undo at a time and ends the command
        // only once nothing flushed is left.
        if (FlushCount > 0)
        {
          Undo();
        }
        else
        {
          CommandEnd();
        }
      }
    }
    /// <summary>
    /// [Esc]キー状態の取得
    /// </summary>
    /// <param name="status">状態</param>
    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// [ContextForm]キー処理
    /// </summary>
    /// <param name="contextForm">項目にパネルの設定を行う</param>
    public override void OnShownContextForm(ContextForm contextForm)
    {
      // The context panel wraps the main panel, so a subset or size chosen there applies to the
      // same settings PartsSubsetChangeEntity reads.
      PartsSubsetChangeContextPanel panel = new PartsSubsetChangeContextPanel(this.panel);
      panel.DuctulatorButtonClick += new EventHandler(DuctulatorButtonClick);
      contextForm.Panel = panel;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// [SelectingEntity]処理
    /// </summary>
    /// <param name="entity">選択の対象となるエンティティ</param>
    /// <returns>選択エンティティとして適格</returns>
    public override bool OnSelectingEntity(DbEntity entity)
    {
      // The same rule as OnCommandStatus: only facility entities that report IsPipe can be picked.
      bool result = CanSelection(entity);
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// [SelectChangedEntity]処理
    /// </summary>
    public override void OnSelectChangedEntity()
    {
    }
    /// <summary>
    /// [SetHvacSize]処理
    /// </summary>
    /// <param name="args">寸法</param>
    public override void OnSetHvacSize(string[] args)
    {
      // Size input from outside is ignored while the panel's ductulator button is disabled.
      if (!panel.IsDuctulatorButtonEnabled())
      {
        GC.KeepAlive(this);
        return;
      }
      // args[1] names the kind ("Pipe" or "Duct") and args[2] the first size, and args[0] is not
      // read; for example {x, "Duct", "300", "200"} with a duct size type sets Size1 = 300 and
      // Size2 = 200.
      if (args.Length > 2)
      {
        bool isPipe = Size.IsPipeType(Size.GetSizeType(panel.SizeType));
        // A kind that does not match the panel's current size type is dropped. A pipe takes only
        // one size, while a duct may also take a second size from args[3].
        if (args[1] == "Pipe" && isPipe)
          panel.Size1 = StringConvert.ToDouble(args[2]);
        else if (args[1] == "Duct" && !isPipe)
        {
          panel.Size1 = StringConvert.ToDouble(args[2]);
          if (args.Length > 3) panel.Size2 = StringConvert.ToDouble(args[3]);
        }
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// [SetHvacSize]状態の取得
    /// </summary>
    /// <param name="status">状態</param>
    public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// パーツサブセットの構成
    /// </summary>
    private void PartsSubSetConfigureButtonClick(object sender, EventArgs e)
    {
      // Pending updates are dropped before the configure dialog opens. The ID is passed by ref, so
      // the dialog can return a different subset to select.
      CancelUpdateEntities();
      uint partsSubSetID = panel.PartsSubSetID;
      if (PartsSubSetConfigure(Application.MainForm, ref partsSubSetID))
      {
        // When the dialog succeeds its changes are flushed first, then the combo box is rebuilt
        // from the current PartsSubSet entities and reselects the returned ID before the stored
        // order is reapplied.
        FlushUpdateEntities();
        DbEntities entities = FindEntities(typeof(PartsSubSet));
        panel.AddPartsSubSetComboBox(entities);
        panel.PartsSubSetID = partsSubSetID;
        PartsSubSetOrder order = new PartsSubSetOrder();
        order.Load(DocumentSettings);
        panel.SetPartsSubSetOrder(order);
      }
      else if (partsSubSetID != 0)
      {
        CancelUpdateEntities();
      }
    }
    /// <summary>
    /// パーツサブセットの選択変更
    /// </summary>
    private void PartsSubSetSelectedChanged(object sender, EventArgs e)
    {
      // The size lists are rebuilt from the newly chosen subset. sizeCategory stays empty when the
      // subset is missing or reports no category.
      string sizeCategory = null;
      PartsSubSet partsSubSet = FindEntity(panel.PartsSubSetID) as PartsSubSet;
      bool isUseMeasurement = false;
      bool isUseLabel2 = false;
      List<string> sizes = null;
      sizeCategory = string.Empty;
      if (partsSubSet != null && partsSubSet.GetSizeCategory(ref sizeCategory) && !string.IsNullOrEmpty(sizeCategory))
      {
        try
        {
          // A Label5 caption marks a size category that has measured values, and a Label2 caption
          // marks one with a second size label. Any exception from the lookup is swallowed and
          // leaves both flags false.
          SizeList sizeLists = Application.SizeTable.get_SizeLists(sizeCategory);
          if (sizeLists != null)
          {
            if (!string.IsNullOrEmpty(sizeLists.Label5)) isUseMeasurement = true;
            if (!string.IsNullOrEmpty(sizeLists.Label2)) isUseLabel2 = true;
          }
        }
        catch (Exception)
        {
          // do nothing.
        }
        // Only pipe-type categories supply a size list from the subset; duct categories fall
        // through with no list.
        if (Size.IsPipeType(Size.GetSizeType(sizeCategory)))
        {
          sizes = partsSubSet.GetSizeAll();
        }
        // For subsets that are not electric, the parent folder of the subset's tree item is sent
        // to the measure panel as the pipe or duct path, with the root name removed from the
        // folder's full path.
        if (!partsSubSet.IsElectric())
        {
          // 機械系か
          SpotPartsTreeItem item = partsSubSet.GetPipeTreeItem();
          if (item != null)
          {
            if (partsSubSet.IsPipe())
            {
              const string rootPath = "材料";
              HvacMeasurePanel.PartsSubsetPathPipe = item.Parent.FullPath.Replace(rootPath, string.Empty);
            }
            else if (partsSubSet.IsDuct())
            {
              const string rootPath = "材料";
              HvacMeasurePanel.PartsSubsetPathDuct = item.Parent.FullPath.Replace(rootPath, string.Empty);
            }
          }
        }
      }
      // A missing or empty list becomes {"0"}, so the panel always gets at least one entry.
      if (sizes == null) sizes = new List<string>();
      if (sizes.Count == 0) sizes.Add("0");
      // The three list slots are filled by these flags: with no measured values all three get the
      // sizes, with measured values but no Label2 only the first two do, and with both only the
      // first does.
      if (!isUseMeasurement)//　計測値が定義されていなければ。
      {
        panel.SetSizeList(sizes, sizes, sizes, sizeCategory);
      }
      else if (!isUseLabel2)
      {
        panel.SetSizeList(sizes, sizes, null, sizeCategory);
      }
      else
      {
        panel.SetSizeList(sizes, null, null, sizeCategory);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 選択のチェック
    /// </summary>
    /// <param name="entity">対象のDbEntity</param>
    /// <returns>true=選択可、false=選択不可</returns>
    private static bool CanSelection(DbEntity entity)
    {
      // Null or non-facility entities give false, because the as-cast yields null.
      FacilityEntity facilityEntity = entity as FacilityEntity;
      bool result = false;
      if (facilityEntity != null)
      {
        result = facilityEntity.IsPipe();
      }
      return result;
    }
    /// <summary>
    /// 設定
    /// </summary>
    private void PartsSubsetChangeEntity()
    {
      // The first pass runs only in Mode 1, for route pipes that are not SingleLine. It keeps each
      // pipe's insulation before the sizes change below.
      DbEntities entities = selectEntity.GetEntities();
      //冷媒配管の場合
      if (panel.Mode == 1)
      {
        foreach (DbEntity entity in entities)
        {
          FacilityEntity facilityEntity = entity as FacilityEntity;
          if (facilityEntity != null)
          {
            if (facilityEntity.GetType() != typeof(SingleLine) && facilityEntity.IsPipe() && facilityEntity.IsRoute())
            {
              // With the debug switch every such pipe gets the panel's thickness. Otherwise auto
              // insulation is turned off and the current thickness is written back, so it stays
              // fixed.
              if (Application.get_Debug("冷媒配管の保温厚を一律"))
              {                 
                //一律の保温厚を設定
                double insulationThickness = panel.InsulationThickness;
                facilityEntity.InsulationThickness = insulationThickness;
              }
              else
              {
                //自動保温を解除し、現在の保温厚を保持する
                double insulationThickness = facilityEntity.InsulationThickness;
                facilityEntity.IsAutoInsulation = false;
                facilityEntity.InsulationThickness = insulationThickness;
              }              
            }
          }
        }
      }
      uint layerID = GetLayerID();
      // value carries the insulation thickness for the rest of the method. Mode 0 lowers it to 0
      // below, and it then stays 0 for all later entities.
      double value = panel.InsulationThickness;
      // The entity list is passed to IncludeSynonymousEntity before layers are set, and every
      // later step works on the list as it is after this call.
      IncludeSynonymousEntity(entities);
      foreach (DbEntity entity in entities)
      {
        SetLayer(entity, layerID);
      }
      // Entities are grouped by container ID; each container then adjusts its purpose for its own
      // group of entities.
      Dictionary<uint, DbEntities> collection1 = Container.GetContainerEntities(entities);
      foreach (uint id in collection1.Keys)
      {
        Container container = FindEntity(id) as Container;
        if (container != null)
        {
          container.AdjustmentPurposeChangeContainer(collection1[id]);
        }
      }
      uint partsSubSetID = panel.PartsSubSetID;
      PartsSubSet partsSubSet = FindEntity(partsSubSetID) as PartsSubSet;
      SizeTable sizeTable = Size.GetSizeTable(DocumentSettings);
      // The grouping is taken again after the layer and purpose changes. Each entity gets the new
      // subset through its container, and the container's start, end and notch points are then
      // rebuilt.
      Dictionary<uint, DbEntities> containierCollection = Container.GetContainerEntities(entities);
      foreach (uint id in containierCollection.Keys)
      {
        Container container = FindEntity(id) as Container;
        if (container != null)
        {
          foreach (DbEntity entity in containierCollection[id])
          {
            container.SetPartsSubSetID(partsSubSetID, entity as FacilityEntity);
          }
          container.ReplacePointContainer(containierCollection[id], ContainerNode.WorkFlag.ContainerStart
            | ContainerNode.WorkFlag.ContainerEnd | ContainerNode.WorkFlag.NotchStart | ContainerNode.WorkFlag.NotchEnd,
            true, false, true, true);
        }
      }
      // Mode 2 changes only the layer and the parts subset; sizes and insulation are left as they
      // were.
      if (panel.Mode == 2)
      {
        GC.KeepAlive(this);
        return;
      }
      OutsideSizeTable outsideSizeTable = null;
      // Only Mode 1 needs the outside-size table, which is read from the application's files
      // directory.
      if (panel.Mode == 1)
      {
        outsideSizeTable = new OutsideSizeTable();
        const string filePath = "OutsideSizeTable.xml";
        outsideSizeTable.Load(Application.Directories.Files + filePath);
      }
      foreach (DbEntity entity in entities)
      {
        // Disabled entities are skipped; the rest start from the panel's three sizes.
        if (!entity.IsStatusEnable)
        {
          continue;
        }
        // 呼び径を設定する
        double size1 = panel.Size1;
        double size2 = panel.Size2;
        double size3 = panel.Size3;
        double outDiameter = 0;
        FacilityEntity facilityEntity = entity as FacilityEntity;
        if (facilityEntity != null && facilityEntity.GetType() != typeof(SingleLine))
        {
          // 冷媒現調配管の場合保温なしの外径から判断しサイズを変更する。
          if (panel.Mode == 1 && facilityEntity.IsRoute())
          {
            // The target size comes from the old outer diameter. The current insulation is added
            // on both sides, and the panel's insulation is taken off on both sides. For example,
            // OutDiameter 9.52 with insulation 10 and a panel thickness of 8 gives 9.52 + 20 - 16
            // = 13.52 as the diameter looked up.
            double insulationThickness = facilityEntity.InsulationThickness * 2;
            outDiameter = facilityEntity.Size.OutDiameter + insulationThickness;
            size1 = outsideSizeTable.GetSize(outDiameter - panel.InsulationThickness * 2, 2);
            //材質によってはサイズの範囲が異なるモノもある、そのためにその排除する
            if (partsSubSet != null)
            {
              string materialType = null;
              if (partsSubSet.GetSizeCategory(ref materialType))
              {
                // The looked-up size is converted from the "鋼管系" category into the new subset's
                // category. It is then snapped to a size that the subset's first pipe part can
                // resolve, and that part's ItemID becomes the size when one is found.
                size1 = sizeTable.ExchangeSizeCategory(size1, "鋼管系", materialType);
                //冷媒現調時は新設定のパーツサブセットの可能なサイズにする
                Size newSize = facilityEntity.Size.Clone();
                newSize.Value1 = size1;
                if (partsSubSet.Pipes[0] != null)
                {
                  PartsID infor = partsSubSet.Pipes[0].Find(sizeTable, unuseSizeTable, newSize, 0);
                  if (infor != null)
                  {
                    size1 = StringConvert.ToDouble(infor.ItemID);
                  }
                }
              }
            }
          }
          // Sizes are written in Mode 0, and in Mode 1 only for route entities. The parameter
          // names depend on the size type: two refrigerant sizes use Gas/Liquid, three use
          // InGas/3Liquid/OutGas, and all other types use PipeSize.
          if (panel.Mode == 0 || panel.Mode == 1 && facilityEntity.IsRoute())
          {
            //冷媒配管場合
            if (Size.IsRefrigerantPipe2Category(panel.SizeType))
            {
              entity.SetParameter("Pipe_Gas", size1.ToString());
              entity.SetParameter("Pipe_Liquid", size2.ToString());
            }
            else if (Size.IsRefrigerantPipe3Category(panel.SizeType))
            {
              entity.SetParameter("Pipe_InGas", size1.ToString());
              entity.SetParameter("Pipe_3Liquid", size2.ToString());
              entity.SetParameter("Pipe_OutGas", size3.ToString());
            }
            else
            {
              entity.SetParameter("PipeSize", size1.ToString());
            }
            ContainerNode container = facilityEntity.GetContainerNode();
            if (container != null)
            {
              //呼び径寸法が変更されたので、
              //設定により自動的に定義される(できた)、コネクタ、フランジ、配管(配管付属物)の附属物寸法検査を行う
              //ことを容認する
              container.FlagOr = ContainerNode.WorkFlag.NotchKajo;
            }
          }
          // In Mode 0 insulation is cleared both on this entity and, through value, on the route
          // pipes handled below.
          if (panel.Mode == 0)
          {
            //保温なしの場合は保温厚0
            value = 0;
            facilityEntity.InsulationThickness = 0;
          }
          //配管の場合は配管保温厚を設定
          if (facilityEntity.IsPipe() && facilityEntity.IsRoute())
          {
            facilityEntity.InsulationThickness = value;
            IEnumerator enumerator = facilityEntity.GetBendRouteEntities().GetEnumerator();
            while (enumerator.MoveNext())
            {
              FacilityEntity pipe = enumerator.Current as FacilityEntity;
              if (pipe != null && pipe.IsStatusEnable && !entities.Contains(pipe.ID))
              {
                pipe.InsulationThickness = value;
              }
            }
            ContainerNode node = facilityEntity.GetContainerNode();
            if (node != null)
            {
              // Neighbouring notch nodes are handled only if they are in the selection. In Mode 1
              // they get the same sizes, and every neighbour except a flange is flagged for the
              // fitting check.
              foreach (ContainerNode aroundNode in node.GetAroundNotchNodes())
              {
                if (entities.Contains(aroundNode.ID))
                {
                  FacilityEntity aroundFacilityEntity = entities.Find(aroundNode.ID) as FacilityEntity;
                  //冷媒配管の場合
                  if (panel.Mode != 0)
                  {
                    if (Size.IsRefrigerantPipe2Category(panel.SizeType))
                    {
                      aroundFacilityEntity.SetParameter("Pipe_Gas", size1.ToString());
                      aroundFacilityEntity.SetParameter("Pipe_Liquid", size2.ToString());
                    }
                    else if (Size.IsRefrigerantPipe3Category(panel.SizeType))
                    {
                      aroundFacilityEntity.SetParameter("Pipe_InGas", size1.ToString());
                      aroundFacilityEntity.SetParameter("Pipe_3Liquid", size2.ToString());
                      aroundFacilityEntity.SetParameter("Pipe_OutGas", size3.ToString());
                    }
                    else
                    {
                      aroundFacilityEntity.SetParameter("PipeSize", size1.ToString());
                    }
                    // フランジ以外は附属物寸法検査の対象とする
                    if (!aroundFacilityEntity.IsFlange())
                    {
                      aroundNode.FlagOr = ContainerNode.WorkFlag.NotchKajo;
                    }
                  }

                  // Each selected neighbour is given the same insulation as the pipe, in every
                  // mode that gets this far.
                  aroundFacilityEntity.InsulationThickness = value;
                }
              }
            }
          }
        }
      }
      // A final rebuild of each affected container with NotchKajo applies the flags set above.
      Dictionary<uint, DbEntities> ductEntities
        = Container.GetContainerEntities(entities);
      if (ductEntities != null && ductEntities.Count > 0)
      {
        foreach (uint id in ductEntities.Keys)
        {
          Container container = FindEntity(id) as Container;
          if (container != null)
          {
            container.ReplacePointContainer(ductEntities[id], ContainerNode.WorkFlag.NotchKajo,
              true, true, true, true);
          }
        }
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// PartsSubSetIDの取得
    /// </summary>
    /// <returns>PartsSubSetID</returns>
    private uint GetPartsSubSetID()
    {
      // The default subset is the one on the current layer.
      return GetLayerPartsSubSetID();
    }
    /// <summary>
    /// PartsSubSetIDの設定
    /// </summary>
    /// <param name="id">PartsSubSetID</param>
    private void SetPartsSubSetID(uint id)
    {
      // The panel is left alone when the ID is unchanged, when no PartsSubSet has that ID, or when
      // the subset is a refrigerant pipe.
      if (panel.PartsSubSetID == id)
      {
        GC.KeepAlive(this);
        return;
      }
      PartsSubSet partsSubSet = this.FindEntity(id) as PartsSubSet;
      if (partsSubSet != null && !partsSubSet.IsRefrigerantPipe())
      {
        panel.PartsSubSetID = id;
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// エンティティにレイヤを設定する
    /// </summary>
    /// <param name="entity">エンティティ</param>
    /// <param name="layerID">レイヤID</param>
    private void SetLayer(DbEntity entity, uint layerID)
    {
      // Route information is moved from the entity's old layer to the new one before any purpose
      // or layer field changes.
      UpdateRouteInfomationLayerID(entity, entity.LayerID, layerID);
      uint purposeID = 0;
      ValleLia.Entities.Drawing.Layer layer = FindEntity(layerID) as ValleLia.Entities.Drawing.Layer;
      if (layer != null)
      {
        // When the target layer carries a purpose, the "Purpose" parameter is written only if the
        // entity has none or its purpose has the same type and the same duct-or-pipe kind, so a
        // layer change never turns a pipe into a duct.
        purposeID = layer.PurposeID;
        Purpose purpose2 = FindEntity(purposeID) as Purpose;
        if (purposeID > 0 && purpose2 != null)
        {
          uint pID = purposeID;
          string value = pID.ToString();
          FacilityEntity ent = entity as FacilityEntity;
          if (ent != null)
          {
            Purpose purpose
              = ent.GetPurpose();
            //配管種別が変わらない場合
            if (purpose == null || (purpose2.GetPurposeType() == purpose.GetPurposeType() 
              && purpose2.IsDuct() == purpose.IsDuct()))
            {
              entity.SetParameter("Purpose", value);
            }
          }
        }
        else
        {
          //レイヤが配管種別を持たないなら
          FacilityEntity facilityEntity = entity as FacilityEntity;
      
          // If the layer has no purpose ID, or that ID finds no Purpose, entities that are not
          // IsUpPurposeLayer lose their purpose ID.
          if (facilityEntity != null && !facilityEntity.IsUpPurposeLayer())
            facilityEntity.PurposeID = 0;
        }
      }
      Purpose purpose1 = FindEntity(purposeID) as Purpose;
      // A layer ID of 0 leaves every layer assignment untouched.
      if (layerID > 0)
      {
        FacilityEntity facilityEntity = entity as FacilityEntity;
        if (facilityEntity != null)
        {
          // tubePurpose is read after the purpose step above, so it may already be the new layer's
          // purpose; parentPurpose comes from the layer the entity is on now.
          Purpose tubePurpose = facilityEntity.GetPurpose();
          ValleLia.Drawing.Layer equippedLayer = Layers.FindLayer(facilityEntity.LayerID);
          Purpose parentPurpose = null;
          if (equippedLayer != null)
          {
            uint parentPurposeID = equippedLayer.PurposeID;
            if (parentPurposeID != 0)
              parentPurpose = FindEntity(parentPurposeID) as Purpose;
          }

          if (!facilityEntity.IsUpPurposeLayer())
          {            
            // For ordinary entities the layer moves unless all four purposes exist and the new
            // layer's duct-or-pipe kind differs from the entity's.
            if (purpose1 == null || tubePurpose == null ||
              purpose1.IsDuct() == tubePurpose.IsDuct() || parentPurpose == null)
              facilityEntity.LayerID = layerID;
          }
          else
          {
            // Entities that are IsUpPurposeLayer move only when their current layer has a name,
            // the new layer has a purpose and the kinds agree. Their container's center lines and
            // single lines move with them.
            if (equippedLayer != null && !string.IsNullOrEmpty(equippedLayer.Name)
              && purpose1 != null && (tubePurpose == null || purpose1.IsDuct() == tubePurpose.IsDuct()))
            {
              facilityEntity.LayerID = layerID;
              ContainerNode container = facilityEntity.GetContainerNode();
              if (container != null)
              {
                for (int i = 0; i < container.CenterIDCount; i++)
                {
                  SingleLine singleLine = FindEntity(container[i]) as SingleLine;
                  if (singleLine != null)
                  {
                    singleLine.LayerID = layerID;
                  }
                }
                for (int i = 0; i < container.SingleIDCount; i++)
                {
                  SingleLine singleLine = FindEntity(container.get_SingleID(i)) as SingleLine;
                  if (singleLine != null)
                  {
                    singleLine.LayerID = layerID;
                  }
                }
              }
            }
          }
        }
        else
        {
          // Entities that are not facility entities get their layer through the "LayerID"
          // parameter.
          string key = "LayerID";
          string value = layerID.ToString();
          entity.SetParameter(key, value);
        }
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// ダクチュレータボタンのクリック
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    private void DuctulatorButtonClick(object sender, EventArgs e)
    {
      // A duct size type opens the ductulator tab of the measure bar, and a pipe type opens the
      // flow-measure tab.
      if (!Size.IsPipeType(Size.GetSizeType(panel.SizeType)))
      {
        const string action = "Main.HvacMeasureBar|Show|Ductulator";
        Application.MainForm.OnCommand(action);
      }
      else
      {
        const string action = "Main.HvacMeasureBar|Show|FlowMeasure";
        Application.MainForm.OnCommand(action);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// パーツサブセットコンボボックス、寸法1コンボボックス、寸法2コンボボックス
    /// </summary>
    private PartsSubsetChangePanel panel = null;
    /// <summary>
    /// SelectEntity
    /// </summary>
    private SelectEntity selectEntity = null;
    /// <summary>
    /// 設定しない寸法を記述したファイル
    /// </summary>
    private UnusedSizeTable unuseSizeTable = null;
  }
}
