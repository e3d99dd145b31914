/*
 * Merges a second drawing file into the open document. The command loads the chosen file into its
 * own Database, fills a modal dialog with that file's floors, layers, layouts and base lines, and
 * on OK copies the content across, moves it by the chosen offset and repoints layer, layout,
 * viewport, floor and smoke-exhaust references to the new IDs. OnInitialize takes the file name
 * and mode from the command arguments. OnStart runs CompositeDrawingStart, which opens the dialog
 * through ShowDlg. A Retry result from the dialog starts point picking, and OnSelectChangedPoint
 * reopens the dialog with the picked offset. When route combining is chosen, ContainerConnected
 * joins routes and electric wires from the new content to existing ones whose ends meet.
 */
namespace ValleLia.Commands.Common
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using ValleLia.Databases;
  using ValleLia.Drawing;
  using ValleLia.Entities;
  using ValleLia.Entities.Architecture;
  using ValleLia.Entities.Drawing;
  using ValleLia.Entities.Facility;
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Math;
  using ValleLia.Tools;
  using ElectricBoardTypeSetting = ValleLia.Entities.Facility.ElectricBoardTypeSetting;
  using ElectricWireManagementInfos = ValleLia.Entities.Facility.ElectricWireManagementInfos;
  using Layer = ValleLia.Entities.Drawing.Layer;
  using Layout = ValleLia.Entities.Drawing.Layout;
  using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;
  using Point = ValleLia.Math.Point;
  using SmokeExhaustAreaSetting = ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
  using Viewport = ValleLia.Entities.Drawing.Viewport;
  using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
  using Document = ValleLia.Databases.Document;

  public partial class CompositeDrawing : Command
  {
    /// <summary>
    /// Written into ContainerConnectedData.ErrorSw to drop a candidate connection in favour of a
    /// better one. ReplaceDataCanConnectByDeleteZeroRoute skips entries that hold exactly this
    /// value, and ContainerConnected joins only entries whose ErrorSw is zero.
    /// </summary>
    private const ContainerConnectedErrorSw RemovedErrorSw = (ContainerConnectedErrorSw)0x8000;
    /// <summary>
    /// Set by ReplaceDataCanConnectByDeleteZeroRoute when a route end's removable zero-length piece
    /// ends in a flange that does not meet the other side in point and facing direction. Any
    /// nonzero value keeps the pair from being joined.
    /// </summary>
    private const ContainerConnectedErrorSw MismatchErrorSw = (ContainerConnectedErrorSw)0x10;

    /// <summary>
    /// Created in CompositeDrawingStart. ShowDlg and nearly every helper below read options from
    /// it, so none of them may run before CompositeDrawingStart has built it.
    /// </summary>
    private CompositeDrawingDlg dlg;
    /// <summary>
    /// Created only when the dialog returns Retry. OnBack and OnSelectChangedPoint use it, so they
    /// rely on that path having run first.
    /// </summary>
    private SelectPoint cmdSelectPoint;
    /// <summary>
    /// Path the data is read from. It comes from args[1] or, when that is missing, from the file
    /// dialog in SelectFile.
    /// </summary>
    private string fileName;
    /// <summary>
    /// When set, this name replaces fileName in error messages, the default layout group name and
    /// the name passed to CompositeProc. The data itself is still read from fileName.
    /// </summary>
    private string cloudFileName;
    /// <summary>
    /// Source database. It stays open across dialog round trips, because ShowDlg reads it again
    /// after each Retry, and OnEnd closes it.
    /// </summary>
    private Database loadDatabase;
    /// <summary>
    /// Added to the document at the end of a successful import when it is non-null.
    /// </summary>
    private FrameExternalReferenceSetting frameExternalReferenceSetting;
    /// <summary>
    /// Passed to the dialog and to the conversion step. SectionViewMark entities are loaded only
    /// when this is true.
    /// </summary>
    private bool layoutMode;

    public CompositeDrawing()
    {
      // Both flags are set on the base command in the constructor, so they are in effect before
      // OnStart creates or updates any entity.
      this.EnabledUpdateAutoWiringHiddenLine = true;
      this.EnabledUpdateAutoWiringHiddenLineInCreate = true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // The fourth command token selects layout mode. The length check keeps cmd[3] from being
      // read past the end of a shorter array.
      if (cmd.Length > 3 && cmd[3] == "Layout")
      {
        this.layoutMode = true;
      }
      // A cloud import is marked by "FromCloud" as the last command token and needs a third
      // argument holding the display name. For example, args {x, localPath, "a.reb"} gives
      // fileName = localPath and cloudFileName = "a.reb".
      if (cmd[cmd.Length - 1] == "FromCloud" && args.Length >= 3)
      {
        this.cloudFileName = args[2];
      }
      // When args[1] is absent, fileName stays null and CompositeDrawingStart asks for a file
      // instead.
      if (args.Length >= 2)
      {
        this.fileName = args[1];
      }

      // Always returns true so the command starts. Load and cancel failures are handled later, in
      // OnStart.
      return true;
    }

    public override void OnStart()
    {
      base.OperationMessage = "基準座標を指定します";
      // On a false result (cancelled file choice, failed load or old format), pending entity
      // changes are dropped, the view is redrawn and the command ends. On success the modal dialog
      // has already run, and ShowDlg has either ended the command or left it waiting for point
      // picking.
      if (!this.CompositeDrawingStart())
      {
        base.CancelUpdateEntities();
        this.Invalidate();
        base.CommandEnd();
      }
    }

    public override void OnEnd()
    {
      // loadDatabase is null when file selection was cancelled or loading failed, so Close is
      // skipped in those cases.
      if (this.loadDatabase != null)
      {
        this.loadDatabase.Close();
      }
      // GC.KeepAlive(this) keeps this command object reachable up to this point. Most methods
      // below end with the same call.
      GC.KeepAlive(this);
    }

    public override void OnEnter()
    { 
    }

    public override void OnEnterStatus(CommandStatus status)
    {
      // Enter stays disabled. The command moves on only through the dialog buttons and point
      // picking.
      status.Enabled = false;
      GC.KeepAlive(this);
    }

    public override void OnBack()
    {
      // During point picking, Back drops the picked points and reopens the dialog without
      // repeating the floor messages. The previous MoveVector is kept.
      this.cmdSelectPoint.Clear();
      this.ShowDlg();
    }

    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }

    public override void OnSelectChangedPoint()
    {
      // Only the first picked point matters. It becomes dlg.MoveVector, the offset ShowDlg later
      // applies to the imported entities, and the dialog reopens so the user can confirm or pick
      // again.
      if (this.cmdSelectPoint.Count >= 1)
      {
        ref readonly var point = ref this.cmdSelectPoint[0].Point;
        this.dlg.MoveVector = point;
        this.ShowDlg();
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool CompositeDrawingStart()
    {
      // The second check is needed because SelectFile returns null when the user cancels; in that
      // case the command stops without a message.
      if (string.IsNullOrEmpty(this.fileName))
      {
        this.fileName = this.SelectFile();
      }
      if (string.IsNullOrEmpty(this.fileName))
      {
        GC.KeepAlive(this);
        return false;
      }

      // The result is stored in the field before the null check so that OnEnd can close whatever
      // was opened. A null result (missing file or failed CompositeLoad) returns false here
      // without any message.
      Database loadDatabase = LoadDatabase(this.fileName);
      this.loadDatabase = loadDatabase;
      if (loadDatabase == null)
      {
        return false;
      }
      // Files in the old layer format are refused. The error message names cloudFileName when it
      // is set, otherwise the local path.
      if (DatabaseFile.IsOldLayerVersion(loadDatabase.Settings))
      {
        if (string.IsNullOrEmpty(this.cloudFileName))
        {
          ValleLia.Application.MessageBox.ShowError("図面のバージョンが「Rebro 2008 SP3」より古い場合は読み込むことができません。\r\n現在のRebroで保存しなおしてから読み込んでください。\r\n" + this.fileName);
        }
        else
        {
          ValleLia.Application.MessageBox.ShowError("図面のバージョンが「Rebro 2008 SP3」より古い場合は読み込むことができません。\r\n現在のRebroで保存しなおしてから読み込んでください。\r\n" + this.cloudFileName);
        }
        GC.KeepAlive(this);
        return false;
      }

      // The layers are copied into a separate list so they can be sorted for the dialog's tree
      // without reordering the loaded collection.
      List<Drawing.Layer> list = new List<Drawing.Layer>();
      LayerComparer layerComparer = base.GetLayerComparer(4);
      foreach (Drawing.Layer layer in loadDatabase.Layers.LayerCollection)
      {
        list.Add(layer);
      }
      // When the base supplies a comparer, entry 0 is set to an empty string and the comparer is
      // given the loaded file's own purpose categories and purpose order. The dialog tree then
      // follows the source file's ordering.
      if (layerComparer != null)
      {
        layerComparer[0] = "";
        DbEntities purposes = loadDatabase.FindEntities(typeof(Purpose));
        layerComparer.PurposeCategories = GetPurposeCategories(purposes);
        layerComparer.PurposeOrder = GetPurposeOrders(loadDatabase.DocumentSettings, purposes);
        list.Sort(layerComparer);
      }
      // Floors missing from the current document are added now, before the dialog opens. Same-name
      // floors whose levels differ come back as message lines, which ShowDlg shows only after OK.
      StringCollection floorErrors = SetLoadFloor(loadDatabase.FloorHeightSetting);
      this.dlg = new CompositeDrawingDlg(this.layoutMode)
      {
        Colors = base.Colors
      };
      Database database = loadDatabase;
      // Both floor settings go to the dialog so it can offer a floor mapping. That mapping is read
      // later as FloorExchangeSetting.
      this.dlg.SetFloorHeight(base.FloorHeightSetting, database.FloorHeightSetting);
      this.dlg.SetLayouts(GetDocumentInformationLayoutArray(), base.CurrentViewportID);
      string key = "Application.Version";
      // Files whose Application.Version is below 0x1050300 take their base line from an
      // ArchitectureBaseLine entity, when one exists. Newer files supply list 0 directly. Either
      // way, the base line is paired with the current document's list 0.
      uint version = StringConvert.GetVersion(loadDatabase.Settings.get_String(key));
      if (version < 0x1050300)
      {
        ArchitectureBaseLine architectureBaseLine = loadDatabase.FindEntity(typeof(ArchitectureBaseLine)) as ArchitectureBaseLine;
        if (architectureBaseLine != null)
        {
          this.dlg.SetArchitectureBaseLine(base.get_ArchiBaseLineList(0), architectureBaseLine.GetSetting());
        }
      }
      else
      {
        Database database2 = loadDatabase;
        this.dlg.SetArchBaseLine(base.get_ArchiBaseLineList(0), database2.get_ArchiBaseLineList(0));
      }
      this.dlg.SetLayerTree(list, GetLayerCategories(loadDatabase));
      this.dlg.SetLayoutGroups(loadDatabase.LayoutGroupOrder);
      uint[] layoutOrder = loadDatabase.LayoutOrder;
      // Layouts are added in the loaded file's tab order. IDs in the order array that have no
      // layout are skipped.
      for (int i = 0; i < layoutOrder.Length; i++)
      {
        uint layoutID = layoutOrder[i];
        Drawing.Layout layout = loadDatabase.Layouts[layoutID];
        if (layout != null)
        {
          this.dlg.AddLayout(layout);
        }
      }
      // The default layout group name is the file name without its extension, for example
      // "plan.reb" gives "plan".
      if (string.IsNullOrEmpty(this.cloudFileName))
      {
        this.dlg.LayoutGroupName = Path.GetFileNameWithoutExtension(this.fileName);
      }
      else
      {
        this.dlg.LayoutGroupName = Path.GetFileNameWithoutExtension(this.cloudFileName);
      }
      // ShowDlg blocks until the dialog closes and ends the command itself on OK or Cancel. For
      // that reason this method returns true even when the user cancels.
      this.dlg.AcquireParameters();
      this.ShowDlg(floorErrors);
      return true;
    }

    private string SelectFile()
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      // The FileOk handler checks the length of the chosen file name before the dialog accepts it.
      openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
      openFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("Doc.OpenDocumentFolder");
      openFileDialog.Filter = "Rebro 図面ファイル (*.reb)|*.reb";
      // With the academic option, Replace rewrites both occurrences in the filter. "(*.reb)|*.reb"
      // becomes "(*.areb;*.reb)|*.areb;*.reb".
      if (ValleLia.Application.Info.AcademicOption)
      {
        openFileDialog.Filter = openFileDialog.Filter.Replace("*.reb", "*.areb;*.reb");
      }
      openFileDialog.Multiselect = false;
      openFileDialog.RestoreDirectory = true;
      openFileDialog.Title = "読み込み";
      // Any result other than OK, including Cancel, yields null.
      if (ValleLia.Application.ModalDialog.Show(openFileDialog) != DialogResult.OK)
      {
        GC.KeepAlive(this);
        return null;
      }
      string fileName = openFileDialog.FileName;
      // The chosen folder is saved so the next open dialog starts there.
      ValleLia.Application.Parameters.set_String("Doc.OpenDocumentFolder", Path.GetDirectoryName(fileName));
      GC.KeepAlive(this);
      return fileName;
    }

    private Database LoadDatabase(string flieName)
    {
      FileStream fileStream = null;
      Database database = null;
      try
      {
        // A missing file gives null without raising an exception.
        if (File.Exists(flieName))
        {
          // The file is opened read-only with FileShare.Read, so other readers of the same file
          // are not blocked.
          fileStream = (new FileInfo(flieName).Open(FileMode.Open, FileAccess.Read, FileShare.Read));
          if (null != fileStream)
          {
            // The database is built with no Document. A false result from CompositeLoad is turned
            // into null, just like an exception.
            database = new Database((Document)null);
            if (!database.CompositeLoad(fileStream, "図面の読み込み"))
            {
              database = null;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception from opening or loading yields null. The message is shown only in debug
        // builds, so the caller must handle null without further information.
        database = null;
        if (ValleLia.Application.Debug)
        {
          ValleLia.Application.Message.Error(ex.Message);
        }
      }
      finally
      {
        // The stream is disposed whether loading succeeded, returned false or threw.
        if (fileStream != null)
        {
          ((IDisposable)fileStream).Dispose();
        }
      }
      GC.KeepAlive(this);
      return database;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsEnabledLoad(DbEntities dbLayouts, DbEntities dbViewport, DbEntity entity)
    {
      // A SectionViewMark loads only in layout mode. When it targets a viewport, that viewport
      // must exist in dbViewport and its layout must be in dbLayouts. For example, a mark aimed at
      // viewport 12 whose layout 3 was not kept returns false. A mark with target 0 goes on to the
      // marker test.
      if (typeof(SectionViewMark).IsInstanceOfType(entity))
      {
        if (!this.layoutMode)
        {
          return false;
        }
        SectionViewMark sectionViewMark = (SectionViewMark)entity;
        if (sectionViewMark.TargetViewportID != 0U)
        {
          Viewport viewport = dbViewport[sectionViewMark.TargetViewportID] as Viewport;
          if (viewport == null)
          {
            GC.KeepAlive(this);
            return false;
          }
          if (!dbLayouts.Contains(viewport.LayoutID))
          {
            GC.KeepAlive(this);
            return false;
          }
        }
      }
      // Marker shapes are never loaded. Every other entity returns true.
      IMarker marker = entity as IMarker;
      if (marker != null && marker.IsMarkerShape)
      {
        GC.KeepAlive(this);
        return false;
      }
      return true;
    }

    private Dictionary<uint, uint> CompositeProc_SmokeExhaustAreaSetting(Database loadDatabase)
    {
      // The result maps each loaded area ID to its new ID and is empty when the source file has no
      // smoke-exhaust setting. Callers use it to repoint area references on copied entities.
      Dictionary<uint, uint> areaIDs = new Dictionary<uint, uint>();
      SmokeExhaustAreaSetting loadSettingEntity = loadDatabase.FindEntity(typeof(SmokeExhaustAreaSetting)) as SmokeExhaustAreaSetting;
      if (loadSettingEntity != null)
      {
        Tools.SmokeExhaustAreaSetting loadSetting = loadSettingEntity.Get();
        // The target setting entity is created when the document has none, so there is always
        // somewhere to add the areas.
        SmokeExhaustAreaSetting settingEntity = base.FindEntity(typeof(SmokeExhaustAreaSetting)) as SmokeExhaustAreaSetting;
        if (settingEntity == null)
        {
          settingEntity = (SmokeExhaustAreaSetting)base.CreateEntity(typeof(SmokeExhaustAreaSetting));
        }
        Dictionary<uint, uint> groupIDs = new Dictionary<uint, uint>();
        Tools.SmokeExhaustAreaSetting setting = settingEntity.Get();
        // Groups are copied first, in sorted order, with names made unique by
        // GetEnabledNewAreaGroupName. groupIDs records old group ID to new group ID so the areas
        // added next can join their groups.
        foreach (Tools.SmokeExhaustAreaGroup loadGroup in loadSetting.GetSortedAreaGroups(false))
        {
          Tools.SmokeExhaustAreaGroup newGroup = setting.AddAreaGroup(setting.GetEnabledNewAreaGroupName(loadGroup.Name));
          newGroup.SetFanCode(loadGroup.FanCode);
          groupIDs[loadGroup.ID] = newGroup.ID;
        }
        foreach (Tools.SmokeExhaustArea loadArea in loadSetting)
        {
          // A cached attribute, when present, overrides the area's own name, base floor and size.
          SmokeExhaustAreaSetting.CacheAttributeForCompositeDrawing cacheAttribute = loadSettingEntity.GetCacheAttributeForCompositeDrawing(loadArea.ID);
          string name = loadArea.Name;
          string baseFloorName = loadArea.BaseFloorName;
          double areaSize = loadArea.AreaSize;
          if (cacheAttribute != null)
          {
            name = cacheAttribute.Name;
            baseFloorName = cacheAttribute.BaseFloorName;
            areaSize = cacheAttribute.AreaSize;
          }
          // The base floor is translated through the dialog's floor mapping before the area is
          // added under it.
          if (this.dlg.FloorExchangeSetting != null)
          {
            baseFloorName = this.dlg.FloorExchangeSetting.Exchange(baseFloorName);
          }
          Tools.SmokeExhaustArea newArea = setting.AddArea(baseFloorName);
          newArea.SetName(name);
          // Group 0 means no group. A group ID missing from groupIDs leaves the area ungrouped.
          if (loadArea.GroupID != 0U)
          {
            uint areaGroup;
            if (groupIDs.TryGetValue(loadArea.GroupID, out areaGroup))
            {
              newArea.SetAreaGroup(areaGroup);
            }
          }
          newArea.SetAreaSize(areaSize);
          newArea.SetPassingAirSpeed(loadArea.PassingAirSpeed);
          areaIDs[loadArea.ID] = newArea.ID;
        }
        // A second pass is needed because adjacency and synchronous links may point at areas
        // created later in the first pass. For example, if A (new 10) lists B and B is added
        // second (new 11), area 10 can only get link 11 here. IDs outside the source are skipped
        // and duplicates are not added.
        foreach (Tools.SmokeExhaustArea loadArea in loadSetting)
        {
          uint newAreaID;
          if (areaIDs.TryGetValue(loadArea.ID, out newAreaID))
          {
            Tools.SmokeExhaustArea area = setting.get_Area(newAreaID);
            if (area != null)
            {
              foreach (uint adjacentID in loadArea.AdjacentAreaIDs)
              {
                uint newAdjacentID;
                if (areaIDs.TryGetValue(adjacentID, out newAdjacentID) && !area.ContainsAdjacentArea(newAdjacentID))
                {
                  area.AddAdjacentArea(newAdjacentID);
                }
              }
              foreach (uint synchronousID in loadArea.SynchronousAreaIDs)
              {
                uint newSynchronousID;
                if (areaIDs.TryGetValue(synchronousID, out newSynchronousID) && !area.ContainsSynchronousArea(newSynchronousID))
                {
                  area.AddSynchronousArea(newSynchronousID);
                }
              }
            }
          }
        }
        // The edited copy only takes effect once it is written back to the entity.
        settingEntity.Set(setting);
      }
      GC.KeepAlive(this);
      return areaIDs;
    }

    private void ShowDlg(StringCollection errMsg)
    {
      // SelectItem is cleared so that any earlier point picking stops while the dialog is shown.
      base.SelectItem = null;
      // There are three outcomes. OK imports and ends the command. Retry hides the dialog and
      // starts point picking while keeping the command alive. Cancel or any other result drops
      // pending changes and ends the command.
      switch (ValleLia.Application.ModalDialog.Show((Form)this.dlg))
      {
        case DialogResult.OK:
          {
            // Floor conflicts from SetLoadFloor are reported only when the user proceeds, one
            // message per floor after the header.
            if (errMsg != null && errMsg.Count > 0)
            {
              ValleLia.Application.Message.Error("同名でフロア高さ（Z座標値）が異なるフロア情報が存在しました。\nこのフロアは読み込まれません。");
              foreach (string text in errMsg)
              {
                ValleLia.Application.Message.Error(text);
              }
            }
            // The bar runs from 0 to 100 with fixed checkpoints: 10 after the parameters, 45 after
            // the copy, 55 and 60 around the layer purpose step, then conversion and combining up
            // to 95, and 100 at the end.
            ValleLia.Application.ProgressBar.Start(false, "読み込み", 0, 100, 1, 5);
            // The dialog choices are committed here, before CompositeProc and the helpers read
            // them.
            this.dlg.UpdateParameters();
            string name;
            if (string.IsNullOrEmpty(this.cloudFileName))
            {
              name = Path.GetFileName(this.fileName);
            }
            else
            {
              name = Path.GetFileName(this.cloudFileName);
            }
            ValleLia.Application.ProgressBar.Set(10);
            string dstFilename = null;
            // CompositeProc copies the loaded content into the document and returns the new
            // entities. dstFilename is filled in by reference and passed on to the conversion
            // step.
            DbEntities derivativeEntities = this.CompositeProc(this.loadDatabase, name, ref dstFilename);
            ValleLia.Application.ProgressBar.Set(45);
            Point moveVector = this.dlg.MoveVector;
            // The offset is applied only when it is nonzero, so skipping point picking leaves the
            // imported content at its source coordinates.
            if (!moveVector.IsEmpty())
            {
              Point point = this.dlg.MoveVector;
              base.MoveEntitiesForCompositeDrawing(derivativeEntities, point);
            }
            string key = "Application.Version";
            uint version = StringConvert.GetVersion(this.loadDatabase.Settings.get_String(key));
            string language = DatabaseFile.GetLanguage(this.loadDatabase.Settings);
            ValleLia.Application.ProgressBar.Set(55);
            // The loaded file's version decides whether AddLayerPurpose applies its older-file
            // handling.
            this.AddLayerPurpose(derivativeEntities, version);
            ValleLia.Application.ProgressBar.Set(60);
            string resultText1 = "";
            string resultText2 = "";
            string resultText3 = "";
            string resultText4 = "";
            // With combining, conversion uses 60 to 75 and ContainerConnected uses 75 to 95.
            // Without it, conversion uses 60 to 95.
            int convertEndPercent = 95;
            int combineStartPercent = 95;
            if (this.dlg.IsCombineOfRoutes)
            {
              convertEndPercent = 75;
              combineStartPercent = 75;
            }
            Command.CompositeDrawingDlgParam dlgParam = new Command.CompositeDrawingDlgParam
            {
              IsImportArchiBaseLine = this.dlg.IsImportArchiBaseLine,
              IsFileNameGroup = this.dlg.IsFileNameGroup,
              MoveVector = this.dlg.MoveVector
            };
            base.ConvertForCompositeDrawing(version, derivativeEntities, dstFilename, this.layoutMode, language, dlgParam, this.loadDatabase, 60, convertEndPercent, ref resultText1, ref resultText2, ref resultText3, ref resultText4);
            base.SubSetOutSizeToCardboardDuctOrRefrigerantPipe(version, derivativeEntities);
            if (this.dlg.IsCombineOfRoutes)
            {
              // When wires are to be merged and a base layout and viewport are chosen, that layout
              // and viewport are made current for the join. Wire ends are matched using display
              // points taken from CurrentViewport in FindElectricWireConnectedEntity.
              uint prevLayoutID = 0U;
              uint prevViewportID = 0U;
              uint combineOfRoutes_ElectricWireBaseLayoutID = this.dlg.CombineOfRoutes_ElectricWireBaseLayoutID;
              uint combineOfRoutes_ElectricWireBaseViewportID = this.dlg.CombineOfRoutes_ElectricWireBaseViewportID;
              if (base.CurrentDrawingPanel != null && this.dlg.CombineOfRoutes_MakeIntoOneElectricWire && combineOfRoutes_ElectricWireBaseLayoutID != 0U && combineOfRoutes_ElectricWireBaseViewportID != 0U)
              {
                prevLayoutID = base.CurrentLayoutID;
                prevViewportID = base.CurrentViewportID;
                // A different layout needs both the layout and its viewport set. The same layout
                // needs only the viewport changed.
                if (base.CurrentLayoutID != combineOfRoutes_ElectricWireBaseLayoutID)
                {
                  base.CurrentDrawingPanel.LayoutID = combineOfRoutes_ElectricWireBaseLayoutID;
                  base.CurrentLayout.CurrentViewportID = combineOfRoutes_ElectricWireBaseViewportID;
                }
                else if (base.CurrentViewportID != combineOfRoutes_ElectricWireBaseViewportID)
                {
                  base.CurrentLayout.CurrentViewportID = combineOfRoutes_ElectricWireBaseViewportID;
                }
              }
              this.ContainerConnected(derivativeEntities, combineStartPercent, 95);
              // The same condition is tested again so that restoring happens only when the view
              // was switched. The previous layout and viewport are then put back.
              if (base.CurrentDrawingPanel != null && this.dlg.CombineOfRoutes_MakeIntoOneElectricWire && combineOfRoutes_ElectricWireBaseLayoutID != 0U && combineOfRoutes_ElectricWireBaseViewportID != 0U)
              {
                if (base.CurrentLayoutID != prevLayoutID)
                {
                  base.CurrentDrawingPanel.LayoutID = prevLayoutID;
                  if (base.CurrentLayout != null)
                  {
                    base.CurrentLayout.CurrentViewportID = prevViewportID;
                  }
                }
                else if (base.CurrentViewportID != prevViewportID)
                {
                  base.CurrentLayout.CurrentViewportID = prevViewportID;
                }
              }
            }
            // The progress bar is closed before the final setting and annotation updates.
            ValleLia.Application.ProgressBar.Set(100);
            ValleLia.Application.ProgressBar.End();
            base.SetSingleLineSetting(derivativeEntities);
            FrameExternalReferenceSetting frameExternalReferenceSetting = this.frameExternalReferenceSetting;
            if (frameExternalReferenceSetting != null)
            {
              base.AddFrameExternalReferenceSetting(frameExternalReferenceSetting);
            }
            base.UpdateAnnotationEntitiesLinkedExternalEntity();
            // Pending entity changes are flushed before the command ends, so all the steps above
            // are applied together.
            base.FlushUpdateEntities();
            base.CommandEnd();
            return;
          }
        case DialogResult.Cancel:
          break;
        case DialogResult.Retry:
          // Retry hides the dialog and installs a new SelectPoint in point mode as the active
          // selection. The method then returns without ending the command, and
          // OnSelectChangedPoint later reopens the dialog.
          this.dlg.Visible = false;
          {
            SelectPoint selectPoint = new SelectPoint();
            this.cmdSelectPoint = selectPoint;
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.SelectPoint;
            base.SelectItem = this.cmdSelectPoint;
            return;
          }
        default:
          break;
      }
      // Cancel and any unexpected result discard every pending change.
      base.CancelUpdateEntities();
      base.CommandEnd();
    }

    private void ShowDlg()
    {
      // Reopening passes no floor messages, so the conflicts reported on first load are not
      // repeated.
      this.ShowDlg(null);
    }

    private void AddLayerPurpose(DbEntities entities, uint version)
    {
      // Layers are looked up in the document, which now includes the copied ones, by each entity's
      // LayerID.
      DbEntities layers = base.FindEntities(typeof(Layer));
      foreach (DbEntity dbEntity in entities.Values)
      {
        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
        // Only facility entities with a purpose are handled. Machines and entities whose exact
        // type is Diffuser are left out; subclasses of Diffuser are still handled.
        if (facilityEntity != null && facilityEntity.PurposeID != 0U && !facilityEntity.IsMachine() && !(((object)facilityEntity).GetType() == typeof(Diffuser)))
        {
          Layer layer = layers.Find(facilityEntity.LayerID) as Layer;
          // For files below 0x1020300, a layer with no purpose takes the entity's purpose and that
          // purpose's single pen pattern and width. Entities whose layer is not found are skipped
          // entirely on this path.
          if (version < 0x1020300)
          {
            if (layer == null)
            {
              continue;
            }
            if (layer.PurposeID == 0U)
            {
              layer.PurposeID = facilityEntity.PurposeID;
              Purpose purpose = base.FindEntity(facilityEntity.PurposeID) as Purpose;
              if (purpose != null)
              {
                layer.SinglePenPattern = purpose.SinglePenPattern;
                layer.SinglePenWidth = purpose.SinglePenWidth;
              }
            }
          }
          // An entity's purpose is then replaced by its layer's purpose when they differ. For
          // example, an entity with purpose 5 on a layer with purpose 7 becomes 7. A layer with
          // purpose 0 leaves the entity's purpose unchanged.
          if (layer != null && layer.PurposeID != 0U && layer.PurposeID != facilityEntity.PurposeID)
          {
            facilityEntity.PurposeID = layer.PurposeID;
          }
        }
      }
      // For older files, pen style clearing runs over both the document's existing single lines
      // and the newly imported entities.
      if (version < 0x1020300)
      {
        DbEntities singleLines = base.FindEntities(typeof(SingleLine));
        this.SingleStyleToByLayer(layers, singleLines);
        this.SingleStyleToByLayer(layers, entities);
      }
    }

    private void SingleStyleToByLayer(DbEntities layers, DbEntities entities)
    {
      foreach (DbEntity dbEntity in entities.Values)
      {
        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
        if (facilityEntity != null)
        {
          Layer layer = layers.Find(facilityEntity.LayerID) as Layer;
          // Pattern and width are cleared to 0 only when both match the layer's values. An entity
          // that differs from its layer in either one keeps both.
          if (layer != null && layer.SinglePenPattern == facilityEntity.SinglePenPattern && layer.SinglePenWidth == facilityEntity.SinglePenWidth)
          {
            facilityEntity.SinglePenPattern = 0;
            facilityEntity.SinglePenWidth = 0;
          }
        }
      }
      GC.KeepAlive(this);
    }

    private void CreateLayer(Database loadDatabase, string filename, DbEntities layers, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo, Dictionary<uint, CompositeDrawing.LayerCompositeState> layerStatus)
    {
      // For each loaded layer, this finds or creates the matching document layer. It records the
      // old-to-new ID in replacedInfo and the outcome in layerStatus, which later steps read.
      string layerFilename = null;
      bool isFileNameGroup = this.dlg.IsFileNameGroup;
      bool setNewFilename = this.dlg.SetNewFilename;
      bool useOriginalFilename = this.dlg.UseOriginalFilename;
      Dictionary<string, string> newFilenames = new Dictionary<string, string>();
      UInt32Counter entityCountEveryLayer = base.GetEntityCountEveryLayer();
      foreach (DbEntity dbEntity in layers.Values)
      {
        Layer layer = dbEntity as Layer;
        if (layer == null)
        {
          continue;
        }
        // Control characters are removed and yen signs turned into spaces before the name is
        // matched.
        string baseName = StringConvert.RemoveControl(layer.Name);
        baseName = StringConvert.ConvertYenToSpace(baseName);
        // Without SetNewFilename, the loaded layer's filename is kept. With UseOriginalFilename
        // and a filename present, a unique variant from GetLayerFilename is used. Otherwise the
        // filename parameter is used.
        if (!setNewFilename)
        {
          layerFilename = layer.Filename;
        }
        else if (useOriginalFilename && !string.IsNullOrEmpty(layer.Filename))
        {
          // The new names are cached per source filename, so layers that shared a filename in the
          // source still share one new filename.
          if (!newFilenames.TryGetValue(layer.Filename, out layerFilename))
          {
            layerFilename = this.GetLayerFilename(layer.Filename);
            newFilenames.Add(layer.Filename, layerFilename);
          }
        }
        else
        {
          layerFilename = filename;
        }
        string layerName = baseName;
        // A same-name hit is reused only when SetNewFilename is off, the category matches, and
        // both purposes are missing or match by name and type. Otherwise "name(2)", "name(3)" and
        // so on are tried until one is free. For example, "Duct" with another purpose gives a new
        // layer "Duct(2)".
        Layer newLayer = base.FindLayerEntity(baseName, layerFilename);
        int number = 1;
        if (newLayer != null)
        {
          do
          {
            if (!setNewFilename && ((DbEntity)newLayer).LayerCategory == ((DbEntity)layer).LayerCategory)
            {
              Purpose loadPurpose = loadDatabase.FindEntity(layer.PurposeID) as Purpose;
              Purpose purpose = base.FindEntity(newLayer.PurposeID) as Purpose;
              if (loadPurpose == null)
              {
                if (purpose == null)
                {
                  break;
                }
              }
              else if (purpose != null && loadPurpose.Name == purpose.Name && loadPurpose.PurposeType == purpose.PurposeType)
              {
                break;
              }
            }
            number++;
            layerName = baseName + "(" + number + ")";
            newLayer = base.FindLayerEntity(layerName, layerFilename);
          }
          while (newLayer != null);
        }
        if (newLayer != null)
        {
          // A reused layer is Replace when it has no entities in the document and Merge when it
          // has some. UpdateLayoutLayerMask treats the two differently.
          if (entityCountEveryLayer.GetCount(newLayer.ID) == 0)
          {
            layerStatus.Add(newLayer.ID, CompositeDrawing.LayerCompositeState.Replace);
          }
          else
          {
            layerStatus.Add(newLayer.ID, CompositeDrawing.LayerCompositeState.Merge);
          }
        }
        else
        {
          // A created layer copies the loaded one, takes the chosen name and filename, and joins a
          // group named after the file when that option is chosen. Its internal entity IDs and
          // custom pattern numbers are remapped.
          newLayer = (Layer)(base.CreateEntity(layer));
          newLayer.Name = layerName;
          newLayer.Filename = layerFilename;
          if (isFileNameGroup)
          {
            newLayer.GroupName = filename;
          }
          // A NotSearchColor of 0 is replaced with the application's static non-search colour
          // setting.
          if (newLayer.NotSearchColor == 0)
          {
            newLayer.SetNotSearchColorInfo(ValleLia.Application.StaticSettings.IsUseNonSearchColor, ValleLia.Application.StaticSettings.NonSearchColor, false);
          }
          newLayer.ReplacedEntityID(replacedInfo);
          newLayer.ReplacedPatternNo(replacedCustomPatternNo);
          layerStatus.Add(newLayer.ID, CompositeDrawing.LayerCompositeState.Create);
        }
        // The mapping is recorded for every layer, whether it was reused or created, so later
        // remapping finds all of them.
        replacedInfo.SetNewID(layer.ID, newLayer.ID);
      }
      GC.KeepAlive(this);
    }

    private void CreateLayerData(Database loadDatabase, DbEntities dbLayers, ReplacedInformation replacedInfo, Dictionary<uint, CompositeDrawing.LayerCompositeState> layerStatus)
    {
      // Only layers marked Create are handled. They take their opacity from the source layer, then
      // take the display state of existing layers with the same group name: in the document mask,
      // in each layout and in each viewport.
      DbEntities layers = base.FindEntities(typeof(Layer));
      HashSet<uint> createdLayerIDs = new HashSet<uint>();
      HashSet<string> groupNames = new HashSet<string>();
      foreach (DbEntity dbEntity in dbLayers.Values)
      {
        uint newID = replacedInfo.GetNewID(dbEntity.ID);
        CompositeDrawing.LayerCompositeState layerCompositeState = CompositeDrawing.LayerCompositeState.None;
        if (layerStatus.TryGetValue(newID, out layerCompositeState) && layerCompositeState == CompositeDrawing.LayerCompositeState.Create)
        {
          Layer layer = base.FindEntity(newID) as Layer;
          if (layer != null)
          {
            createdLayerIDs.Add(layer.ID);
            groupNames.Add(layer.GroupName);
            base.LayerOpacities[layer.ID] = loadDatabase.LayerOpacities[dbEntity.ID];
          }
        }
      }
      // When no layer was created, nothing needs adjusting.
      if (createdLayerIDs.Count == 0)
      {
        GC.KeepAlive(this);
        return;
      }
      // The flags of existing layers in a group are combined with AND. For example, flags 0b11 and
      // 0b01 in group "A" give 0b01, so a new layer in "A" is shown only where every existing
      // member is shown.
      Dictionary<string, Mask.Flags> groupDisplays = new Dictionary<string, Mask.Flags>();
      foreach (DbEntity dbEntity in layers.Values)
      {
        Layer layer = dbEntity as Layer;
        if (layer != null && !createdLayerIDs.Contains(layer.ID) && groupNames.Contains(layer.GroupName))
        {
          Mask.Flags display = 0;
          if (groupDisplays.TryGetValue(layer.GroupName, out display))
          {
            display = display & base.LayerMask[layer.ID];
          }
          else
          {
            display = base.LayerMask[layer.ID];
          }
          groupDisplays[layer.GroupName] = display;
        }
      }
      // A new layer whose group has no existing members keeps its copied mask.
      foreach (uint layerID in createdLayerIDs)
      {
        Layer layer = base.FindEntity(layerID) as Layer;
        if (layer != null)
        {
          Mask.Flags display = 0;
          if (groupDisplays.TryGetValue(layer.GroupName, out display))
          {
            base.LayerMask[layer.ID] = display;
          }
        }
      }
      // The same AND rule runs separately for each layout's own mask. The edited mask is then
      // assigned back to the layout.
      foreach (DbEntity layoutEntity in base.get_Entities(typeof(Layout)))
      {
        Layout layout = layoutEntity as Layout;
        if (layout != null)
        {
          Mask layerMask = layout.LayerMask;
          Dictionary<string, Mask.Flags> layoutGroupDisplays = new Dictionary<string, Mask.Flags>();
          foreach (DbEntity dbEntity in layers.Values)
          {
            Layer layer = dbEntity as Layer;
            if (layer != null && !createdLayerIDs.Contains(layer.ID) && groupNames.Contains(layer.GroupName))
            {
              Mask.Flags display = 0;
              if (layoutGroupDisplays.TryGetValue(layer.GroupName, out display))
              {
                display = display & layerMask[layer.ID];
              }
              else
              {
                display = layerMask[layer.ID];
              }
              layoutGroupDisplays[layer.GroupName] = display;
            }
          }
          foreach (uint layerID in createdLayerIDs)
          {
            Layer layer = base.FindEntity(layerID) as Layer;
            if (layer != null)
            {
              Mask.Flags display = 0;
              if (layoutGroupDisplays.TryGetValue(layer.GroupName, out display))
              {
                layerMask[layer.ID] = display;
              }
            }
          }
          layout.LayerMask = layerMask;
        }
      }
      foreach (DbEntity viewportEntity in base.get_Entities(typeof(Viewport)))
      {
        Viewport viewport = viewportEntity as Viewport;
        if (viewport != null)
        {
          Mask layerMask = viewport.LayerMask;
          FloorMask floorMask = viewport.FloorMask;
          Dictionary<string, Mask.Flags> viewportGroupDisplays = new Dictionary<string, Mask.Flags>();
          // Viewports also carry per-layer floor lists. A group's list starts as the first
          // existing member's list. Each later member removes the floors that floorMask.IsDisplay
          // reports as displayed for it.
          Dictionary<string, List<string>> groupFloors = new Dictionary<string, List<string>>();
          foreach (DbEntity dbEntity in layers.Values)
          {
            Layer layer = dbEntity as Layer;
            if (layer != null && !createdLayerIDs.Contains(layer.ID) && groupNames.Contains(layer.GroupName))
            {
              Mask.Flags display = 0;
              if (viewportGroupDisplays.TryGetValue(layer.GroupName, out display))
              {
                display = display & layerMask[layer.ID];
              }
              else
              {
                display = layerMask[layer.ID];
              }
              List<string> floors = null;
              if (groupFloors.TryGetValue(layer.GroupName, out floors))
              {
                int index = 0;
                while (index < floors.Count)
                {
                  if (floorMask.IsDisplay(layer.ID, floors[index]))
                  {
                    floors.RemoveAt(index);
                  }
                  else
                  {
                    index++;
                  }
                }
              }
              else
              {
                // A member with no floor list starts from an empty one, which later members can
                // only keep empty.
                floors = floorMask[layer.ID];
                if (floors == null)
                {
                  floors = new List<string>();
                }
              }
              viewportGroupDisplays[layer.GroupName] = display;
              groupFloors[layer.GroupName] = floors;
            }
          }
          foreach (uint layerID in createdLayerIDs)
          {
            Layer layer = base.FindEntity(layerID) as Layer;
            if (layer != null)
            {
              Mask.Flags display = 0;
              if (viewportGroupDisplays.TryGetValue(layer.GroupName, out display))
              {
                layerMask[layer.ID] = display;
              }
              List<string> floors = null;
              if (groupFloors.TryGetValue(layer.GroupName, out floors))
              {
                // Each new layer receives its group's floor list, alongside the display flags set
                // just above.
                floorMask[layer.ID] = floors;
              }
            }
          }
          viewport.LayerMask = layerMask;
          viewport.FloorMask = floorMask;
        }
      }
      GC.KeepAlive(this);
    }

    private DbEntities GetUsedPurpose(DbEntities dbPurpose, DbEntities dbEntities)
    {
      uint purposeID;
      // Purposes referenced by facility entities or layers are moved from dbPurpose into the
      // result. The caller's collection therefore loses them, and the loop stops early once it is
      // empty. ID 0 means no purpose.
      DbEntities usedPurposes = new DbEntities();
      foreach (DbEntity dbEntity in dbEntities.Values)
      {
        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
        if (facilityEntity != null)
        {
          purposeID = facilityEntity.PurposeID;
        }
        else
        {
          Layer layer = dbEntity as Layer;
          if (layer == null)
          {
            continue;
          }
          purposeID = layer.PurposeID;
        }
        if (purposeID != 0U)
        {
          if (dbPurpose.Contains(purposeID))
          {
            usedPurposes.Add(dbPurpose[purposeID]);
            dbPurpose.Remove(purposeID);
          }
          if (dbPurpose.Count == 0)
          {
            break;
          }
        }
      }
      GC.KeepAlive(this);
      return usedPurposes;
    }

    private DbEntities GetUsedPartsSubSet([MarshalAs(UnmanagedType.U1)] bool isUsedPurpose, DbEntities dbPartsSubSet, DbEntities dbEntities)
    {
      // Collects the parts subsets used by container nodes of facility entities, by layers and by
      // purposes. Each found subset is moved out of dbPartsSubSet.
      Dictionary<uint, ContainerNode> nodes = new Dictionary<uint, ContainerNode>();
      DbEntities usedSubSets = new DbEntities();
      DbEntities purposes = new DbEntities();
      foreach (DbEntity dbEntity in dbEntities.Values)
      {
        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
        if (facilityEntity != null && facilityEntity.ContainerID != 0U)
        {
          // The first member seen from a container loads all of that container's nodes into the
          // cache. For example, with three facilities in one container, the first load serves all
          // three.
          if (!nodes.ContainsKey(facilityEntity.ID))
          {
            Container container = facilityEntity.GetContainer();
            if (container != null)
            {
              foreach (ContainerNode containerNode in container.Nodes.GetAllNodes())
              {
                if (containerNode.ID != 0U && !nodes.ContainsKey(containerNode.ID))
                {
                  nodes.Add(containerNode.ID, containerNode);
                }
              }
            }
          }
          if (nodes.ContainsKey(facilityEntity.ID))
          {
            ContainerNode node = nodes[facilityEntity.ID];
            if (dbPartsSubSet.Contains(node.PartsSubSetID))
            {
              usedSubSets.Add(dbPartsSubSet[node.PartsSubSetID]);
              dbPartsSubSet.Remove(node.PartsSubSetID);
            }
          }
        }
        else
        {
          // Purpose entities are gathered here and checked after the loop. Facility entities with
          // a container never reach this branch.
          Purpose purpose = dbEntity as Purpose;
          if (purpose != null)
          {
            purposes.Add(purpose);
          }
          else
          {
            Layer layer = dbEntity as Layer;
            if (layer != null && layer.PartsSubSetID != 0U && dbPartsSubSet.Contains(layer.PartsSubSetID))
            {
              usedSubSets.Add(dbPartsSubSet[layer.PartsSubSetID]);
              dbPartsSubSet.Remove(layer.PartsSubSetID);
            }
          }
        }
        // Stopping early is harmless: once dbPartsSubSet is empty, the purpose loop below has
        // nothing left to find.
        if (dbPartsSubSet.Count == 0)
        {
          break;
        }
      }
      // With isUsedPurpose, only purposes actually referenced by entities or layers contribute
      // their subsets.
      if (isUsedPurpose)
      {
        purposes = this.GetUsedPurpose(purposes, dbEntities);
      }
      foreach (DbEntity dbEntity in purposes.Values)
      {
        Purpose purpose = dbEntity as Purpose;
        if (purpose != null && dbPartsSubSet.Contains(purpose.SubSetID))
        {
          usedSubSets.Add(dbPartsSubSet[purpose.SubSetID]);
          dbPartsSubSet.Remove(purpose.SubSetID);
        }
      }
      GC.KeepAlive(this);
      return usedSubSets;
    }

    private void SetLayerUseOnly(UInt32Collection selectLayers, DbEntities layers, DbEntities entities)
    {
      // With IsLayerUseOnly, layer IDs are collected from entities and from electric wire
      // management infos, so a layer used only by wire infos still counts.
      UInt32Collection usedLayerIDs = new UInt32Collection();
      bool isLayerUseOnly = this.dlg.IsLayerUseOnly;
      if (isLayerUseOnly)
      {
        foreach (DbEntity dbEntity in entities.Values)
        {
          Entity entity = dbEntity as Entity;
          if (entity != null && !usedLayerIDs.Contains(entity.LayerID))
          {
            usedLayerIDs.Add(entity.LayerID);
          }
          ElectricWireManagementInfos managementInfos = dbEntity as ElectricWireManagementInfos;
          if (managementInfos != null)
          {
            foreach (ElectricWireManagementInfo electricWireManagementInfo in managementInfos.Get())
            {
              if (!usedLayerIDs.Contains(electricWireManagementInfo.LayerID))
              {
                usedLayerIDs.Add(electricWireManagementInfo.LayerID);
              }
            }
          }
        }
      }
      UInt32Collection removeIDs = new UInt32Collection();
      foreach (DbEntity dbEntity in layers.Values)
      {
        // A layer is removed when it was not selected, or when use-only is on and nothing
        // references it. For example, selected {1,2,3} and used {2,3,9} removes layer 1.
        if (!selectLayers.Contains(dbEntity.ID) || (isLayerUseOnly && !usedLayerIDs.Contains(dbEntity.ID)))
        {
          removeIDs.Add(dbEntity.ID);
        }
      }
      // Removal happens after the loop because layers is being enumerated. Each ID is taken out of
      // both layers and entities.
      foreach (uint id in removeIDs)
      {
        layers.Remove(id);
        entities.Remove(id);
      }
      GC.KeepAlive(this);
    }

    private void SetLayoutUseOnly(UInt32Collection selectLayouts, DbEntities layouts, DbEntities entities)
    {
      // Layouts not selected in the dialog are removed from both collections after the scan, for
      // the same enumeration reason as above.
      UInt32Collection removeIDs = new UInt32Collection();
      foreach (DbEntity dbEntity in layouts.Values)
      {
        if (!selectLayouts.Contains(dbEntity.ID))
        {
          removeIDs.Add(dbEntity.ID);
        }
      }
      foreach (uint id in removeIDs)
      {
        layouts.Remove(id);
        entities.Remove(id);
      }
      GC.KeepAlive(this);
    }

    private string GetLayerFilename(string fileName)
    {
      // A null or empty name gives null.
      if (string.IsNullOrEmpty(fileName))
      {
        GC.KeepAlive(this);
        return null;
      }
      string baseName;
      string extension;
      // The name is split at the last dot, so "a.b.ext" keeps ".ext" as the extension. A name
      // without a dot gets an empty extension.
      int valvavanIndex = fileName.LastIndexOf(".");
      if (valvavanIndex >= 0)
      {
        baseName = fileName.Substring(0, valvavanIndex);
        extension = fileName.Substring(valvavanIndex);
      }
      else
      {
        baseName = fileName;
        extension = "";
      }
      // The plain name is tried first, then "base(2)" up to "base(1000)". For example, if "a.ext"
      // is used, "a(2).ext" is next. If all are taken, the input is returned unchanged.
      for (int i = 0; i < 1000; i++)
      {
        string candidate = baseName;
        if (i > 0)
        {
          candidate = baseName + "(" + (i + 1) + ")";
        }
        if (!base.Layers.IsUsedFileName(candidate + extension))
        {
          string result = candidate + extension;
          GC.KeepAlive(this);
          return result;
        }
      }
      GC.KeepAlive(this);
      return fileName;
    }

    private DocumentInformation.Layout[] GetDocumentInformationLayoutArray()
    {
      List<DocumentInformation.Layout> list = new List<DocumentInformation.Layout>();
      // Lists the current document's layouts in tab order, leaving out viewport bars, for the
      // dialog. Each viewport's ID, name, title, view, scale and range are copied.
      uint[] layoutOrder = base.LayoutOrder;
      for (int i = 0; i < layoutOrder.Length; i++)
      {
        uint key = layoutOrder[i];
        Drawing.Layout layout = base.Layouts[key];
        if (layout != null && !layout.IsViewportBar)
        {
          DocumentInformation.Layout infoLayout = new DocumentInformation.Layout();
          infoLayout.ID = layout.ID;
          infoLayout.Name = layout.Name;
          infoLayout.Size = layout.Size;
          infoLayout.PaperName = layout.PaperName;
          infoLayout.PrintMark = layout.PrintMark;
          infoLayout.TabColor = layout.TabColor;
          infoLayout.TabGroup = layout.TabGroup;
          infoLayout.TabHide = layout.TabHide;
          infoLayout.Viewports = new DocumentInformation.Viewport[layout.ViewportList.Count];
          for (int j = 0; j < layout.ViewportList.Count; j++)
          {
            infoLayout.Viewports[j] = new DocumentInformation.Viewport();
            ref readonly uint viewportID = ref layout.ViewportList[j].ID;
            infoLayout.Viewports[j].ID = viewportID;
            ref readonly string name = ref layout.ViewportList[j].Name;
            infoLayout.Viewports[j].Name = name;
            infoLayout.Viewports[j].Title = layout.ViewportList[j].Title;
            ValleLia.Math.View view = layout.ViewportList[j].View;
            infoLayout.Viewports[j].View = view;
            ref readonly double scale = ref layout.ViewportList[j].Scale;
            infoLayout.Viewports[j].Scale = scale;
            ref readonly System.Drawing.RectangleF range = ref layout.ViewportList[j].Range;
            infoLayout.Viewports[j].Range = range;
          }
          list.Add (infoLayout);
        }
      }
      DocumentInformation.Layout[] result = list.ToArray();
      GC.KeepAlive(this);
      return result;
    }

    private DbEntities CreateViewportEntities(DbEntities loadViewports, ReplacedInformation replacedInfo)
    {
      DbEntities newViewports = new DbEntities();
      foreach (DbEntity dbEntity in loadViewports.Values)
      {
        // The cast assumes every entry in loadViewports is a Viewport.
        Viewport viewport = (Viewport)(dbEntity);
        uint layoutID = 0U;
        // A viewport is copied only when its layout was copied, that is, when the layout ID is in
        // replacedInfo. The copy gets the new layout ID, the floor mapping is applied, and its own
        // ID mapping is recorded.
        if (replacedInfo.Dictionary.TryGetValue(viewport.LayoutID, out layoutID))
        {
          Viewport newViewport = (Viewport)(base.CreateEntity(viewport));
          newViewport.LayoutID = layoutID;
          if (this.dlg.FloorExchangeSetting != null)
          {
            this.ExchangeFloor(this.dlg.FloorExchangeSetting, newViewport);
          }
          replacedInfo.SetNewID(viewport.ID, newViewport.ID);
          newViewports.Add(newViewport);
        }
      }
      GC.KeepAlive(this);
      return newViewports;
    }

    private void UpdateViewportShowHideID(DbEntities loadViewports, ReplacedInformation replacedInfo)
    {
      // The pair list is built from every mapping recorded so far. This call must therefore come
      // after all entity mappings exist, or later IDs stay unreplaced.
      UInt32PairList idPairs = new UInt32PairList();
      foreach (uint oldID in replacedInfo.Dictionary.Keys)
      {
        idPairs.Add(oldID, replacedInfo.GetNewID(oldID));
      }
      foreach (DbEntity dbEntity in loadViewports.Values)
      {
        Viewport viewport = (Viewport)(dbEntity);
        // After the internal IDs are replaced, the external show and hide lists are cleared.
        viewport.ReplaceEntityIDs(idPairs, false);
        viewport.HideExternalEntityIDs = null;
        viewport.ShowExternalEntityIDs = null;
      }
      GC.KeepAlive(this);
    }

    private void UpdateLayoutLayerMask(DbEntities newLayouts, DbEntities newLayers, ReplacedInformation replacedInfo, Dictionary<uint, CompositeDrawing.LayerCompositeState> layerStatus)
    {
      // The new layouts' layer masks and print designs are first moved onto the new layer IDs.
      foreach (DbEntity dbEntity in newLayouts.Values)
      {
        Layout layout = (Layout)(dbEntity);
        Mask layerMask = layout.LayerMask;
        layerMask.ReplaceIDs(replacedInfo.Dictionary);
        layout.LayerMask = layerMask;
        PrintDesigns layerPrintDesigns = layout.LayerPrintDesigns;
        layerPrintDesigns.ReplaceIDs(replacedInfo.Dictionary);
        layout.LayerPrintDesigns = layerPrintDesigns;
      }
      // Then, for every layout in the document: existing layouts hide layers that were Created or
      // Replaced, while Merged layers keep their state. New layouts hide every layer that has no
      // status from this import.
      DbEntities layouts = base.FindEntities(typeof(Layout));
      UInt32Collection layerIDs = base.Layers.GetLayerIDs();
      foreach (DbEntity dbEntity in layouts.Values)
      {
        Layout layout = (Layout)(dbEntity);
        Mask layerMask = layout.LayerMask;
        bool isNewLayout = newLayouts.Contains(layout.ID);
        foreach (uint layerID in layerIDs)
        {
          CompositeDrawing.LayerCompositeState layerCompositeState = CompositeDrawing.LayerCompositeState.None;
          if (layerStatus.TryGetValue(layerID, out layerCompositeState) && layerCompositeState != CompositeDrawing.LayerCompositeState.None)
          {
            if ((layerCompositeState == CompositeDrawing.LayerCompositeState.Create || layerCompositeState == CompositeDrawing.LayerCompositeState.Replace) && !isNewLayout)
            {
              layerMask.set_Display(layerID, false);
            }
          }
          else if (isNewLayout)
          {
            // For example, an older document layer 4 with no status is hidden on a new layout but
            // left as it is on existing ones.
            layerMask.set_Display(layerID, false);
          }
        }
        layout.LayerMask = layerMask;
      }
      GC.KeepAlive(this);
    }

    private void UpdateViewportLayerMask(DbEntities newViewport, ReplacedInformation replacedInfo)
    {
      foreach (DbEntity dbEntity in newViewport.Values)
      {
        Viewport viewport = (Viewport)(dbEntity);
        Mask mask = viewport.LayerMask;
        // For the new viewports, the layer mask, floor mask and print designs are all remapped to
        // the new layer IDs.
        mask.ReplaceIDs(replacedInfo.Dictionary);
        viewport.LayerMask = mask;
        FloorMask floorMask = viewport.FloorMask;
        floorMask.ReplaceIDs(replacedInfo.Dictionary);
        viewport.FloorMask = floorMask;
        PrintDesigns layerPrintDesigns = viewport.LayerPrintDesigns;
        layerPrintDesigns.ReplaceIDs(replacedInfo.Dictionary);
        viewport.LayerPrintDesigns = layerPrintDesigns;
      }
      GC.KeepAlive(this);
    }

    private void UpdateLayoutGroup(DbEntities newLayouts, string[] loadLayoutGroupOrder)
    {
      // The LayoutOrder entity is created when missing. The three dialog choices are taken in
      // turn, and the first one that is set applies. Sort(true) runs in every case.
      LayoutOrder layoutOrder = (LayoutOrder)(base.FindEntity(typeof(LayoutOrder)));
      if (layoutOrder == null)
      {
        layoutOrder = (LayoutOrder)(base.CreateEntity(typeof(LayoutOrder)));
      }
      if (this.dlg.AddGroup)
      {
        StringCollection groupTexts = new StringCollection();
        foreach (DbEntity dbEntity in newLayouts.Values)
        {
          Layout layout = (Layout)(dbEntity);
          // The group texts used by the new layouts are collected first. Only those source groups
          // are appended, in source order, skipping ones already present. For example, current
          // ["A"], source ["A","B","C"] and new layouts in A and C give ["A","C"].
          if (!groupTexts.Contains(layout.TabGroupText))
          {
            groupTexts.Add(layout.TabGroupText);
          }
        }
        List<string> list = new List<string>();
        string[] groupOrder = layoutOrder.GroupOrder;
        for (int i = 0; i < groupOrder.Length; i++)
        {
          list.Add(groupOrder[i]);
        }
        for (int j = 0; j < loadLayoutGroupOrder.Length; j++)
        {
          string item = loadLayoutGroupOrder[j];
          if (!list.Contains(item) && groupTexts.Contains(item))
          {
            list.Add(item);
          }
        }
        layoutOrder.GroupOrder = list.ToArray();
      }
      else if (this.dlg.AddCurrentGroup)
      {
        // AddCurrentGroup moves every new layout into the current tab group. The group order is
        // not changed.
        foreach (DbEntity dbEntity in newLayouts.Values)
        {
          ((Layout)(dbEntity)).TabGroup = base.CurrentLayoutTabGroup;
        }
      }
      else if (this.dlg.CreateGroup)
      {
        // CreateGroup appends LayoutGroupName once, only when it is absent, and puts every new
        // layout in it.
        List<string> list = new List<string>();
        string[] groupOrder = layoutOrder.GroupOrder;
        for (int i = 0; i < groupOrder.Length; i++)
        {
          list.Add(groupOrder[i]);
        }
        if (!list.Contains(dlg.LayoutGroupName))
        {
          list.Add(dlg.LayoutGroupName);
          layoutOrder.GroupOrder = list.ToArray();
        }
        foreach (DbEntity dbEntity in newLayouts.Values)
        {
          ((Layout)(dbEntity)).TabGroup = dlg.LayoutGroupName;
        }
      }
      layoutOrder.Sort(true);
      GC.KeepAlive(this);
    }

    private uint UpdateLayoutOrder(uint[] loadLayoutOrder, Drawing.Layouts loadLayouts, ReplacedInformation replacedInfo)
    {
      // The result is the new ID of the first copied layout, in source order, whose tab is not
      // hidden. It is 0 when there is none.
      uint result = 0U;
      List<uint> list = new List<uint>();
      uint[] layoutOrder = base.LayoutOrder;
      for (int i = 0; i < layoutOrder.Length; i++)
      {
        list.Add(layoutOrder[i]);
      }
      for (int j = 0; j < loadLayoutOrder.Length; j++)
      {
        uint loadID = loadLayoutOrder[j];
        uint newID = replacedInfo.GetNewID(loadID);
        if (newID > 0U)
        {
          if (result == 0U && loadLayouts != null && loadLayouts[loadID] != null)
          {
            result = (loadLayouts[loadID].TabHide ? 0U : newID);
          }
          // Copied layouts go after the existing order in source order. An ID already present is
          // moved to the end. For example, current [1,2] with source IDs mapped to [5,2] gives
          // [1,5,2].
          if (list.Contains(newID))
          {
            list.Remove(newID);
          }
          list.Add(newID);
        }
      }
      LayoutOrder layoutOrderEntity = (LayoutOrder)(base.FindEntity(typeof(LayoutOrder)));
      if (layoutOrderEntity == null)
      {
        layoutOrderEntity = (LayoutOrder)(base.CreateEntity(typeof(LayoutOrder)));
      }
      if (layoutOrderEntity != null)
      {
        layoutOrderEntity.Order = list.ToArray();
      }
      GC.KeepAlive(this);
      return result;
    }

    private void UpdateLayoutName(DbEntities dbLayouts)
    {
      // Keys have the form "group\nname", so equal names in different tab groups do not clash.
      // Layouts with empty names are not reserved.
      Dictionary<string, bool> usedNames = new Dictionary<string, bool>();
      foreach (Drawing.Layout layout in base.Layouts.Values)
      {
        if (!dbLayouts.Contains(layout.ID) && !string.IsNullOrEmpty(layout.Name))
        {
          usedNames[layout.TabGroupText + "\n" + layout.Name] = true;
        }
      }
      // New layouts are walked in tab order. A clashing name becomes "name(2)" to "name(999)", and
      // each pick is reserved for the next one. For example, with "1F" already in group G, two new
      // "1F" become "1F(2)" and "1F(3)". If all are taken, the name is left unchanged.
      uint[] layoutOrder = base.LayoutOrder;
      for (int i = 0; i < layoutOrder.Length; i++)
      {
        uint key = layoutOrder[i];
        if (dbLayouts.Contains(key))
        {
          Layout newLayout = dbLayouts[key] as Layout;
          if (newLayout != null)
          {
            if (usedNames.ContainsKey(newLayout.TabGroupText + "\n" + newLayout.Name))
            {
              for (int j = 2; j < 1000; j++)
              {
                string text = string.Format("{0}({1})", newLayout.Name, j);
                if (!usedNames.ContainsKey(newLayout.TabGroupText + "\n" + text))
                {
                  newLayout.Name = text;
                  usedNames[newLayout.TabGroupText + "\n" + newLayout.Name] = true;
                  break;
                }
              }
            }
            else
            {
              usedNames[newLayout.TabGroupText + "\n" + newLayout.Name] = true;
            }
          }
        }
      }
      GC.KeepAlive(this);
    }
    
    private StringCollection SetLoadFloor(Tools.FloorHeightSetting loadSetting)
    {
      StringCollection stringCollection = new StringCollection();
      string[] namesArray = loadSetting.GetNamesArray();
      // A clone is edited and written back only when a floor was added. Levels are rounded with
      // Calc.Round on both sides before comparing, so tiny differences do not count as conflicts.
      Tools.FloorHeightSetting floorHeightSetting = base.FloorHeightSetting.Clone();
      bool added = false;
      for (int i = 0; i < namesArray.Length; i++)
      {
        string floorName = namesArray[i];
        double loadLevel = 0.0;
        loadSetting.GetFloorLevel(floorName, ref loadLevel);
        loadLevel = Calc.Round(loadLevel);
        if (floorHeightSetting.Contains(floorName))
        {
          double level = 0.0;
          floorHeightSetting.GetFloorLevel(floorName, ref level);
          level = Calc.Round(level);
          if (loadLevel != level)
          {
            // A conflict line reads "・name  current≠loaded". For example, 2F at 3500 here and 3600
            // in the file gives "・2F  3500≠3600". That floor keeps the current level.
            stringCollection.Add(string.Concat(new string[]
            {
              "・",
              floorName,
              "  ",
              level.ToString(),
              "≠",
              loadLevel.ToString()
            }));
          }
        }
        else
        {
          floorHeightSetting.AddFloor(floorName, loadLevel, true);
          added = true;
        }
      }
      if (added)
      {
        base.GetFloorHeightEntity().SetSetting(floorHeightSetting);
      }
      GC.KeepAlive(this);
      return stringCollection;
    }
    
    private void ImportElectricWireManagementInfo(Tools.ElectricWireManagementInfos infos, Point moveVector, ReplacedInformation replacedInfo, UInt32Dictionary replacedConstructDivisionID, UInt32Dictionary replacedArtcleMarkInfoID, UInt32Dictionary replacedWiringMaterialInfoID, FloorExchangeSetting floorExchangeSetting)
    {
      // Each info is cloned, remapped and appended, and the whole list is written back once at the
      // end. Layer, start and end entity IDs go through replacedInfo.
      ElectricWireManagementInfos electricWireManagementInfosEntity = base.GetElectricWireManagementInfosEntity();
      Tools.ElectricWireManagementInfos electricWireManagementInfos = electricWireManagementInfosEntity.Get();
      foreach (Tools.ElectricWireManagementInfo electricWireManagementInfo in infos)
      {
        Tools.ElectricWireManagementInfo newInfo = electricWireManagementInfo.Clone();
        // Zero means unset, and unset values are left alone in every check below.
        if (newInfo.LayerID != 0U)
        {
          newInfo.LayerID = replacedInfo.GetNewID(newInfo.LayerID);
        }
        if (newInfo.ArticleMarkID != 0U)
        {
          // Article mark and material IDs without an entry in their maps become 0, so no info
          // points at an ID from the source file.
          if (replacedArtcleMarkInfoID.ContainsKey(newInfo.ArticleMarkID))
          {
            newInfo.ArticleMarkID = replacedArtcleMarkInfoID[newInfo.ArticleMarkID];
          }
          else
          {
            newInfo.ArticleMarkID = 0U;
          }
        }
        if (newInfo.MaterialID != 0U)
        {
          if (replacedWiringMaterialInfoID.ContainsKey(newInfo.MaterialID))
          {
            newInfo.MaterialID = replacedWiringMaterialInfoID[newInfo.MaterialID];
          }
          else
          {
            newInfo.MaterialID = 0U;
          }
        }
        if (newInfo.StartEntityID != 0U)
        {
          newInfo.StartEntityID = replacedInfo.GetNewID(newInfo.StartEntityID);
        }
        if (newInfo.EndEntityID != 0U)
        {
          newInfo.EndEntityID = replacedInfo.GetNewID(newInfo.EndEntityID);
        }
        foreach (Tools.ElectricWireManagementInfoRoute electricWireManagementInfoRoute in newInfo.Routes)
        {
          if (electricWireManagementInfoRoute.ConstructionID != 0U)
          {
            // A construction division missing from its map is cleared to 0, the same rule as for
            // article marks.
            if (replacedConstructDivisionID.ContainsKey(electricWireManagementInfoRoute.ConstructionID))
            {
              electricWireManagementInfoRoute.ConstructionID = replacedConstructDivisionID[electricWireManagementInfoRoute.ConstructionID];
            }
            else
            {
              electricWireManagementInfoRoute.ConstructionID = 0U;
            }
          }
          if (electricWireManagementInfoRoute.EntityID != 0U)
          {
            electricWireManagementInfoRoute.EntityID = replacedInfo.GetNewID(electricWireManagementInfoRoute.EntityID);
          }
          // The nullable route points are moved by the offset only when present.
          if (electricWireManagementInfoRoute.StartPoint != null)
          {
            electricWireManagementInfoRoute.StartPoint = new Point?(electricWireManagementInfoRoute.StartPoint.Value + moveVector);
          }
          if (electricWireManagementInfoRoute.EndPoint != null)
          {
            electricWireManagementInfoRoute.EndPoint = new Point?(electricWireManagementInfoRoute.EndPoint.Value + moveVector);
          }
        }
        // The base floor goes through the dialog's floor mapping when there is one.
        if (floorExchangeSetting != null && !string.IsNullOrEmpty(newInfo.BaseFloorName))
        {
          newInfo.BaseFloorName = floorExchangeSetting.Exchange(newInfo.BaseFloorName);
        }
        electricWireManagementInfos.Add(newInfo);
      }
      electricWireManagementInfosEntity.Set(electricWireManagementInfos);
      GC.KeepAlive(this);
    }
    
    private void ImportElectricBoardTypeSetting(ElectricBoardTypeSetting electricBoardTypeSetting, DocumentSettings documentSettings)
    {
      ElectricBoardTypeSetting settingEntity = base.FindEntity(typeof(ElectricBoardTypeSetting)) as ElectricBoardTypeSetting;
      Tools.ElectricBoardTypeSetting setting = settingEntity.Get();
      // When the source has a setting entity, its types are merged with Multimatchcase. Otherwise
      // the list is read from the old-format document settings under the
      // "ElectricBoardTypeSetting." prefix, unset type info is added, and that list is merged.
      if (electricBoardTypeSetting != null)
      {
        Tools.ElectricBoardTypeSetting loadSetting = electricBoardTypeSetting.Get();
        setting.MergeWithOtherTypeList(loadSetting, Tools.ElectricBoardTypeSetting.ImportTypes.Multimatchcase);
        settingEntity.Set(setting);
      }
      else
      {
        Tools.ElectricBoardTypeSetting oldSetting = new Tools.ElectricBoardTypeSetting();
        string headName = "ElectricBoardTypeSetting.";
        oldSetting.Load_Old(documentSettings.Settings, headName);
        oldSetting.AddUnsetTypeInfo();
        setting.MergeWithOtherTypeList(oldSetting, Tools.ElectricBoardTypeSetting.ImportTypes.Multimatchcase);
        settingEntity.Set(setting);
      }
      GC.KeepAlive(this);
    }
    
    private void ChangeInsulationSettingToManual(DbEntities newEntities, ReplacedInformation info, DbEntities oldPurposes)
    {
      foreach (DbEntity dbEntity in newEntities)
      {
        // Only the exact type SingleLine is skipped. Subclasses of it still go through the checks.
        if (dbEntity.GetType() == typeof(SingleLine))
        {
          continue;
        }
        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
        if (facilityEntity != null)
        {
          // For entities that have both insulation properties with auto insulation on, the auto
          // thickness is computed from the source purpose (found by the old ID of its purpose) and
          // stored as a fixed value. Automatic insulation is turned off at the same time.
          if (facilityEntity.EnablePropertyInsulation && facilityEntity.EnablePropertyAutoInsulation)
          {
            if (!facilityEntity.IsAutoInsulation)
            {
              continue;
            }
            uint oldID = info.GetOldID(facilityEntity.PurposeID);
            Purpose purpose = (oldPurposes[oldID] as Purpose);
            facilityEntity.IsAutoInsulation = false;
            facilityEntity.InsulationThickness = facilityEntity.GetAutoInsulationThickness(purpose);
          }
        }
      }
      GC.KeepAlive(this);
    }
 
    private void CreateInterferenceLinkEntity()
    {
      // Any existing interference sleeve entity is cleared and deleted, and a new one is created
      // only when sleeves exist. Each sleeve is linked under a target name made from its ID.
      InterferenceSleeve interferenceSleeve = (base.FindEntity(typeof(InterferenceSleeve)) as InterferenceSleeve);
      if (interferenceSleeve != null)
      {
        interferenceSleeve.ClearLinkageItem();
        interferenceSleeve.Delete();
      }
      DbEntities sleeves = base.FindEntities(typeof(ISleeve));
      if (sleeves.Count > 0)
      {
        InterferenceSleeve newInterferenceSleeve = (InterferenceSleeve)(base.CreateEntity(typeof(InterferenceSleeve)));
        foreach (DbEntity dbEntity in sleeves)
        {
          newInterferenceSleeve.AddLinkageItem(PrmName.get_InterferenceTagets((int)dbEntity.ID), dbEntity, null, null);
        }
      }
      // Beam penetration areas are rebuilt the same way as the sleeves above.
      InterferenceBeamPenetrationArea interferenceBeamPenetrationArea = (base.FindEntity(typeof(InterferenceBeamPenetrationArea)) as InterferenceBeamPenetrationArea);
      if (interferenceBeamPenetrationArea != null)
      {
        interferenceBeamPenetrationArea.ClearLinkageItem();
        interferenceBeamPenetrationArea.Delete();
      }
      DbEntities beamPenetrationAreas = this.FindEntities(typeof(BeamPenetrationArea));
      if (beamPenetrationAreas.Count > 0)
      {
        InterferenceBeamPenetrationArea newInterferenceBeamPenetrationArea = (InterferenceBeamPenetrationArea)(base.CreateEntity(typeof(InterferenceBeamPenetrationArea)));
        foreach (DbEntity dbEntity in beamPenetrationAreas)
        {
          newInterferenceBeamPenetrationArea.AddLinkageItem(PrmName.get_InterferenceTagets((int)dbEntity.ID), dbEntity, null, null);
        }
      }
      GC.KeepAlive(this);
    }

    private void ContainerConnected(DbEntities newEntities, int progressStartByPercent, int progressEndByPercent)
    {
      // The five flags receive the current automatic division settings, which
      // OffSettingAutomaticDivision turns off during the join. They are restored at the end, so no
      // early return may come between the two calls.
      bool autoDivision1 = false;
      bool autoDivision2 = false;
      bool autoDivision3 = false;
      bool autoDivision4 = false;
      bool autoDivision5 = false;
      // The range is split into three steps. For example, 75 to 95 gives a step of 6, so progress
      // shows 81, then 87, then 95.
      int progressStep = (progressEndByPercent - progressStartByPercent) / 3;
      int progress = progressStartByPercent;
      Container.OffSettingAutomaticDivision(base.DrawingSettings, ref autoDivision1, ref autoDivision2, ref autoDivision3, ref autoDivision4, ref autoDivision5);
      if (ValleLia.Application.Debug)
      {
        ValleLia.Application.Timekeeper.Start();
      }
      DbEntities newEdgeEntities = new DbEntities();
      DbEntities oldEdgeEntities = new DbEntities();
      // Edge entities are split into new and old by whether newEntities contains them.
      foreach (DbEntity dbEntity in base.FindEntities())
      {
        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
        if (facilityEntity != null && facilityEntity.IsContainerConnectedEdgeEntity())
        {
          if (newEntities.Contains(dbEntity.ID))
          {
            newEdgeEntities.Add(dbEntity);
          }
          else
          {
            oldEdgeEntities.Add(dbEntity);
          }
        }
      }
      DbEntities newWires = new DbEntities();
      DbEntities oldWires = new DbEntities();
      // Wires are collected only when merging into one wire is chosen. Wires with both ends linked
      // to symbols, or with omit marks at both ends, are left out.
      if (this.dlg.CombineOfRoutes_MakeIntoOneElectricWire)
      {
        foreach (DbEntity dbEntity in base.FindEntities(typeof(ElectricWire)))
        {
          ElectricWire electricWire = dbEntity as ElectricWire;
          if (electricWire != null)
          {
            if (electricWire.IsLinkedSymbolS && electricWire.IsLinkedSymbolE)
            {
              continue;
            }
            if (electricWire.OmitMarkTypeS != 0 && electricWire.OmitMarkTypeE != 0)
            {
              continue;
            }
            if (newEntities.Contains(dbEntity.ID))
            {
              newWires.Add(dbEntity);
            }
            else
            {
              oldWires.Add(dbEntity);
            }
          }
        }
      }
      progress += progressStep;
      ValleLia.Application.ProgressBar.Set(progress);
      if (ValleLia.Application.Debug)
      {
        ValleLia.Application.Timekeeper.LapTime("要素収集後\t", false);
      }
      // Searches run from each old edge entity toward the new ones, inside container buffering.
      // The combination and distance come from the dialog, and the normal tolerance is 0.
      base.BeginBufferingOfContainer();
      List<ContainerConnectedData> list = new List<ContainerConnectedData>();
      foreach (DbEntity dbEntity in oldEdgeEntities)
      {
        FacilityEntity edgeEntity = dbEntity as FacilityEntity;
        if (edgeEntity != null)
        {
          list.AddRange(this.FindContainerConnectedEntity(edgeEntity, newEdgeEntities, this.dlg.CombineOfRoutes_Combination, this.dlg.CombineOfRoutes_Distance, 0.0, null));
        }
      }
      base.EndBufferingOfContainer();
      // Duplicate claims are marked first. Then pairs that could join after a zero-length route is
      // removed are rewritten.
      this.SetRemoveErrorSwToContainerConnectedData(list);
      this.ReplaceDataCanConnectByDeleteZeroRoute(list, null);
      List<ElectricWireConnectedData> wireList = new List<ElectricWireConnectedData>();
      foreach (DbEntity dbEntity in oldWires)
      {
        ElectricWire electricWire = dbEntity as ElectricWire;
        if (electricWire != null)
        {
          wireList.AddRange(this.FindElectricWireConnectedEntity(electricWire, newWires, this.dlg.CombineOfRoutes_Distance));
        }
      }
      // Each end of a new wire keeps at most one candidate after this call.
      this.RemoveSameElectricWireConnectedData(wireList);
      ValleLia.Application.ProgressBar.Set(progress + progressStep);
      if (ValleLia.Application.Debug)
      {
        ValleLia.Application.Timekeeper.LapTime("検査後\t", false);
      }
      if (ValleLia.Application.Debug)
      {
        // In debug builds, up to 49 pairs are logged one by one. For 50 or more, only the count is
        // logged.
        if (list.Count < 50)
        {
          for (int i = 0; i < list.Count; i++)
          {
            bool isRoute = list[i].FacilityEntity1.IsRoute();
            bool isRoute2 = list[i].FacilityEntity2.IsRoute();
            ValleLia.Application.Message.Debug("DbMessage", "FacilityEntity1->ID = " + list[i].FacilityEntity1.ID + " (" + list[i].ChainedItemNo1 + ") [" + isRoute.ToString() + "] , FacilityEntity2->ID = " + list[i].FacilityEntity2.ID + " (" + list[i].ChainedItemNo2 + ") [" + isRoute2.ToString() + "] ErrorSw = " + list[i].ErrorSw.ToString());
          }
        }
        else
        {
          string text = "50件以上 →\u3000";
          ValleLia.Application.Message.Debug("DbMessage", text + list.Count);
        }
      }
      for (int j = 0; j < list.Count; j++)
      {
        ContainerConnectedData containerConnectedData = list[j];
        // Only pairs with ErrorSw 0 are joined. When joining two routes deletes one, the next
        // pending valid pair that refers to the deleted ID is moved to the survivor and its end.
        // Only the first such pair is updated, because of the break.
        if ((ushort)containerConnectedData.ErrorSw == 0)
        {
          this.RouteUnionContainer(containerConnectedData.FacilityEntity1, containerConnectedData.ChainedItemNo1, containerConnectedData.FacilityEntity2, containerConnectedData.ChainedItemNo2);
          if (containerConnectedData.FacilityEntity1.IsRoute() && containerConnectedData.FacilityEntity2.IsRoute())
          {
            uint deletedID = 0U;
            FacilityEntity remainEntity = null;
            short remainNo = 0;
            if (containerConnectedData.FacilityEntity1.IsStatusDelete && !containerConnectedData.FacilityEntity2.IsStatusDelete)
            {
              deletedID = containerConnectedData.FacilityEntity1.ID;
              remainEntity = containerConnectedData.FacilityEntity2;
              remainNo = containerConnectedData.ChainedItemNo2;
            }
            if (!containerConnectedData.FacilityEntity1.IsStatusDelete && containerConnectedData.FacilityEntity2.IsStatusDelete)
            {
              deletedID = containerConnectedData.FacilityEntity2.ID;
              remainEntity = containerConnectedData.FacilityEntity1;
              remainNo = containerConnectedData.ChainedItemNo1;
            }
            if (deletedID != 0U)
            {
              for (int k = j + 1; k < list.Count; k++)
              {
                ContainerConnectedData nextData = list[k];
                if ((ushort)nextData.ErrorSw != 0)
                {
                  continue;
                }
                if (nextData.FacilityEntity1.ID == deletedID)
                {
                  nextData.FacilityEntity1 = remainEntity;
                  nextData.ChainedItemNo1 = remainNo;
                  break;
                }
                if (nextData.FacilityEntity2.ID == deletedID)
                {
                  nextData.FacilityEntity2 = remainEntity;
                  nextData.ChainedItemNo2 = remainNo;
                  break;
                }
              }
            }
          }
        }
      }
      for (int l = 0; l < wireList.Count; l++)
      {
        // After a successful connect, later pairs that also aimed at ElectricWire2 are redirected
        // to ElectricWire1 at its Start1 end.
        if (this.ElectricWireConnect(wireList[l]))
        {
          uint wireID = wireList[l].ElectricWire2.ID;
          for (int m = l + 1; m < wireList.Count; m++)
          {
            if (wireList[m].ElectricWire2.ID == wireID)
            {
              wireList[m].ElectricWire2 = wireList[l].ElectricWire1;
              wireList[m].Start2 = wireList[l].Start1;
            }
          }
        }
      }
      if (ValleLia.Application.Debug)
      {
        ValleLia.Application.Timekeeper.End("統合後\t");
      }
      // The automatic division settings are put back to the values saved at the start.
      Container.OriginalSettingAutomaticDivision(base.DrawingSettings, autoDivision1, autoDivision2, autoDivision3, autoDivision4, autoDivision5);
      ValleLia.Application.ProgressBar.Set(progressEndByPercent);
      GC.KeepAlive(this);
    }

    private void SetRemoveErrorSwToContainerConnectedData(List<ContainerConnectedData> infos)
    {
      // Pairs are grouped by the second side's end, with keys of the form
      // "ExternalID_ID_ChainedItemNo2". Pairs with a negative item number on either side are not
      // grouped.
      Dictionary<string, List<int>> dictionary = new Dictionary<string, List<int>>();
      for (int i = 0; i < infos.Count; i++)
      {
        if (infos[i].ChainedItemNo1 >= 0 && infos[i].ChainedItemNo2 >= 0)
        {
          string key = string.Concat(new string[]
          {
            infos[i].FacilityEntity2.ExternalID.ToString(),
            "_",
            infos[i].FacilityEntity2.ID.ToString(),
            "_",
            infos[i].ChainedItemNo2.ToString()
          });
          if (!dictionary.ContainsKey(key))
          {
            dictionary.Add(key, new List<int>());
          }
          dictionary[key].Add(i);
        }
      }
      foreach (List<int> list in dictionary.Values)
      {
        // Within a group, the shortest Distance wins. A tie goes to the later pair. For example,
        // distances 5, 3, 3 mark the first two removed and keep the third.
        if (list.Count >= 2)
        {
          for (int j = 1; j < list.Count; j++)
          {
            if (infos[list[j]].Distance > infos[list[0]].Distance)
            {
              infos[list[j]].ErrorSw = RemovedErrorSw;
            }
            else
            {
              infos[list[0]].ErrorSw = RemovedErrorSw;
              list[0] = list[j];
            }
          }
        }
      }
      // A valid pair whose route side shares the same route end with another valid pair is
      // removed. Because pairs are checked in order, the earlier of two clashing pairs is removed
      // and the later one survives.
      for (int k = 0; k < infos.Count; k++)
      {
        ContainerConnectedData containerConnectedData = infos[k];
        if ((ushort)containerConnectedData.ErrorSw == 0 && (containerConnectedData.FacilityEntity1.IsRoute() || containerConnectedData.FacilityEntity2.IsRoute()))
        {
          for (int l = 0; l < infos.Count; l++)
          {
            if (k != l)
            {
              ContainerConnectedData otherData = infos[l];
              if ((ushort)otherData.ErrorSw == 0 && ((containerConnectedData.FacilityEntity1.IsRoute() && containerConnectedData.FacilityEntity1.ID == otherData.FacilityEntity1.ID && containerConnectedData.ChainedItemNo1 == otherData.ChainedItemNo1) || (containerConnectedData.FacilityEntity1.IsRoute() && containerConnectedData.FacilityEntity1.ID == otherData.FacilityEntity2.ID && containerConnectedData.ChainedItemNo1 == otherData.ChainedItemNo2) || (containerConnectedData.FacilityEntity2.IsRoute() && containerConnectedData.FacilityEntity2.ID == otherData.FacilityEntity1.ID && containerConnectedData.ChainedItemNo2 == otherData.ChainedItemNo1) || (containerConnectedData.FacilityEntity2.IsRoute() && containerConnectedData.FacilityEntity2.ID == otherData.FacilityEntity2.ID && containerConnectedData.ChainedItemNo2 == otherData.ChainedItemNo2)))
              {
                containerConnectedData.ErrorSw = RemovedErrorSw;
                break;
              }
            }
          }
        }
      }
      GC.KeepAlive(this);
    }

    private void ReplaceDataCanConnectByDeleteZeroRoute(List<ContainerConnectedData> infos, ReplacedInformation replacedInfo)
    {
      FacilityEntity flange1 = null;
      FacilityEntity flange2 = null;
      FacilityEntity checkFlange1 = null;
      FacilityEntity checkFlange2 = null;
      short flangeNo1 = 0;
      short flangeNo2 = 0;
      short checkNo1 = 0;
      short checkNo2 = 0;
      for (int i = 0; i < infos.Count; i++)
      {
        // The test is for exactly RemovedErrorSw, so pairs carrying other error values still reach
        // the zero-route attempts below.
        if (infos[i].ErrorSw == RemovedErrorSw)
        {
          continue;
        }
        if ((ushort)infos[i].ErrorSw == 0)
        {
          bool mismatch = false;
          // For a valid pair, a route end whose removable zero-length piece ends in item 2 of a
          // flange must meet the other side's flange item 2. If it does not, the pair becomes
          // MismatchErrorSw.
          if (infos[i].FacilityEntity1.IsRoute())
          {
            Container container1 = infos[i].FacilityEntity1.GetContainer();
            checkFlange1 = null;
            if (container1 != null && container1.CanDeleteZeroRoute(infos[i].FacilityEntity1, infos[i].ChainedItemNo1, ref checkFlange1, ref checkNo1) && checkFlange1.IsFlange() && checkNo1 == 2)
            {
              ChainedItem chainedItem = checkFlange1.get_ChainedItem(2);
              ChainedItem chainedItem2 = null;
              if (infos[i].FacilityEntity2.IsRoute())
              {
                Container container2 = infos[i].FacilityEntity2.GetContainer();
                checkFlange2 = null;
                if (container2 != null && container2.CanDeleteZeroRoute(infos[i].FacilityEntity2, infos[i].ChainedItemNo2, ref checkFlange2, ref checkNo2) && checkFlange2.IsFlange())
                {
                  if (checkNo2 == 2)
                  {
                    chainedItem2 = checkFlange2.get_ChainedItem(2);
                  }
                  else
                  {
                    mismatch = true;
                  }
                }
              }
              else if (infos[i].FacilityEntity2.IsFlange())
              {
                if (infos[i].ChainedItemNo2 == 2)
                {
                  chainedItem2 = infos[i].FacilityEntity2.get_ChainedItem(infos[i].ChainedItemNo2);
                }
                else
                {
                  mismatch = true;
                }
              }
              if (!mismatch && chainedItem != null && chainedItem2 != null)
              {
                // Meeting means the points are near each other and the vectors point in opposite
                // directions.
                Point reverse = -chainedItem2.Vector;
                mismatch = !(chainedItem.Point.IsNear(chainedItem2.Point) && chainedItem.Vector.IsSameDirection(reverse));
              }
            }
          }
          else if (infos[i].FacilityEntity2.IsRoute())
          {
            Container container3 = infos[i].FacilityEntity2.GetContainer();
            checkFlange2 = null;
            if (container3 != null && container3.CanDeleteZeroRoute(infos[i].FacilityEntity2, infos[i].ChainedItemNo2, ref checkFlange2, ref checkNo2) && checkFlange2.IsFlange() && checkNo2 == 2)
            {
              ChainedItem chainedItem3 = checkFlange2.get_ChainedItem(2);
              ChainedItem chainedItem4 = null;
              if (infos[i].FacilityEntity1.IsFlange())
              {
                if (infos[i].ChainedItemNo1 == 2)
                {
                  chainedItem4 = infos[i].FacilityEntity1.get_ChainedItem(infos[i].ChainedItemNo1);
                }
                else
                {
                  mismatch = true;
                }
              }
              if (!mismatch && chainedItem4 != null && chainedItem3 != null)
              {
                Point reverse2 = -chainedItem3.Vector;
                mismatch = !(chainedItem4.Point.IsNear(chainedItem3.Point) && chainedItem4.Vector.IsSameDirection(reverse2));
              }
            }
          }
          if (mismatch)
          {
            infos[i].ErrorSw = MismatchErrorSw;
            continue;
          }
          // Valid pairs go further only when both sides are routes and neither is a display
          // primitive.
          if (!infos[i].FacilityEntity1.IsRoute() || !infos[i].FacilityEntity2.IsRoute() || infos[i].FacilityEntity1.IsDisplayPrimitive() || infos[i].FacilityEntity2.IsDisplayPrimitive())
          {
            continue;
          }
        }
        Container container6 = infos[i].FacilityEntity2.GetContainer();
        flange2 = null;
        // First try removing the second side's zero route: this is allowed only when its flange
        // item 2 connects to the first side with no error. On success the pair is rewritten to the
        // flange and its error is cleared.
        if (container6 != null && container6.CanDeleteZeroRoute(infos[i].FacilityEntity2, infos[i].ChainedItemNo2, ref flange2, ref flangeNo2) && flange2.IsFlange() && flangeNo2 == 2 && (ushort)infos[i].FacilityEntity1.GetContainerConnectedError(infos[i].FacilityEntity1.GetChainedItem(infos[i].ChainedItemNo1), flange2, 2, replacedInfo) == 0)
        {
          container6.ZeroRouteDelete(infos[i].FacilityEntity2, infos[i].ChainedItemNo2);
          infos[i].FacilityEntity2 = flange2;
          infos[i].ChainedItemNo2 = flangeNo2;
          infos[i].ErrorSw = 0;
        }
        else
        {
          Container container7 = infos[i].FacilityEntity1.GetContainer();
          flange1 = null;
          if (container7 != null)
          {
            // Failing that, the same test is made for the first side's zero route.
            if (container7.CanDeleteZeroRoute(infos[i].FacilityEntity1, infos[i].ChainedItemNo1, ref flange1, ref flangeNo1) && flange1.IsFlange() && flangeNo1 == 2 && (ushort)infos[i].FacilityEntity2.GetContainerConnectedError(infos[i].FacilityEntity2.GetChainedItem(infos[i].ChainedItemNo2), flange1, 2, replacedInfo) == 0)
            {
              container7.ZeroRouteDelete(infos[i].FacilityEntity1, infos[i].ChainedItemNo1);
              infos[i].FacilityEntity1 = flange1;
              infos[i].ChainedItemNo1 = flangeNo1;
              infos[i].ErrorSw = 0;
            }
            else if (flange1 != null && flangeNo1 > 0 && container6 != null && flange2 != null && flangeNo2 > 0 && flange1.IsFlange() && flangeNo1 == 2 && flange2.IsFlange() && flangeNo2 == 2)
            {
              // Last, both zero routes are removed together when both flanges found above connect
              // to each other. If they do not, a pair that was valid takes the flange-to-flange
              // error, and a pair already in error keeps its own.
              ContainerConnectedErrorSw containerConnectedErrorSw = flange1.GetContainerConnectedError(flange1.GetChainedItem(flangeNo1), flange2, 2, replacedInfo);
              if ((ushort)containerConnectedErrorSw == 0)
              {
                container7.ZeroRouteDelete(infos[i].FacilityEntity1, infos[i].ChainedItemNo1);
                infos[i].FacilityEntity1 = flange1;
                infos[i].ChainedItemNo1 = flangeNo1;
                container6.ZeroRouteDelete(infos[i].FacilityEntity2, infos[i].ChainedItemNo2);
                infos[i].FacilityEntity2 = flange2;
                infos[i].ChainedItemNo2 = flangeNo2;
                infos[i].ErrorSw = 0;
              }
              else if ((ushort)infos[i].ErrorSw == 0)
              {
                infos[i].ErrorSw = containerConnectedErrorSw;
              }
            }
          }
        }
      }
      GC.KeepAlive(this);
    }

    private List<ContainerConnectedData> FindContainerConnectedEntity(List<ContainerConnectedData> baseDatas, DbEntities edgeEnts, ushort combinationSw, double toleranceVDistance, double toleranceNDistance, ReplacedInformation replacedInfo)
    {
      // For each candidate edge entity, the pending ends of the base entity are tested. A hit at
      // near-zero distance finalises the pair: it gets the error value and leaves baseDatas. Other
      // hits keep only the nearest candidate so far.
      List<ContainerConnectedData> list = new List<ContainerConnectedData>();
      foreach (DbEntity dbEntity in edgeEnts.Values)
      {
        FacilityEntity facilityEntity = dbEntity as FacilityEntity;
        if (facilityEntity != null)
        {
          if (baseDatas.Count == 0)
          {
            break;
          }
          // The combination check reads baseDatas[0]. The entity overload gives every entry the
          // same FacilityEntity1, so this first entry stands for all of them.
          if (baseDatas[0].FacilityEntity1.IsContainerConnectedEntityCombination(facilityEntity, combinationSw))
          {
            for (int i = 0; i < baseDatas.Count; i++)
            {
              ContainerConnectedData containerConnectedData = baseDatas[i];
              double tolerance = 0.0;
              // The distance tolerance applies only when either side is a route. Otherwise it is
              // 0.
              if (facilityEntity.IsRoute() || containerConnectedData.FacilityEntity1.IsRoute())
              {
                tolerance = toleranceVDistance;
              }
              ChainedItem chainedItem = null;
              // Ends with item number -1 (free parts) or 0 are tested with a null chained item.
              if (containerConnectedData.ChainedItemNo1 > 0)
              {
                chainedItem = containerConnectedData.FacilityEntity1.GetChainedItem(containerConnectedData.ChainedItemNo1);
              }
              short chainedItemNo = -1;
              double distance = -1.0;
              if (containerConnectedData.FacilityEntity1.IsContainerConnectedPosition(chainedItem, tolerance, toleranceNDistance, facilityEntity, ref chainedItemNo, ref distance))
              {
                if (Calc.IsNearZero(distance))
                {
                  // For example, an end that sees X at 2.0 and then Y at 0.5 keeps Y. A later Z at
                  // 0 finalises immediately. Each candidate is matched to at most one end, because
                  // of the break.
                  containerConnectedData.Distance = distance;
                  containerConnectedData.FacilityEntity2 = facilityEntity;
                  containerConnectedData.ChainedItemNo2 = chainedItemNo;
                  containerConnectedData.ErrorSw = containerConnectedData.FacilityEntity1.GetContainerConnectedError(chainedItem, facilityEntity, chainedItemNo, replacedInfo);
                  list.Add(containerConnectedData);
                  baseDatas.RemoveAt(i);
                }
                else if (containerConnectedData.Distance < 0.0 || containerConnectedData.Distance > distance)
                {
                  containerConnectedData.Distance = distance;
                  containerConnectedData.FacilityEntity2 = facilityEntity;
                  containerConnectedData.ChainedItemNo2 = chainedItemNo;
                }
                break;
              }
            }
          }
        }
      }
      for (int j = 0; j < baseDatas.Count; j++)
      {
        // Ends that found only a non-zero-distance candidate are finalised after the loop with
        // their error value. Ends that found nothing are dropped.
        if (baseDatas[j].FacilityEntity2 != null)
        {
          ChainedItem chainedItem2 = null;
          if (baseDatas[j].ChainedItemNo1 > 0)
          {
            chainedItem2 = baseDatas[j].FacilityEntity1.GetChainedItem(baseDatas[j].ChainedItemNo1);
          }
          baseDatas[j].ErrorSw = baseDatas[j].FacilityEntity1.GetContainerConnectedError(chainedItem2, baseDatas[j].FacilityEntity2, baseDatas[j].ChainedItemNo2, replacedInfo);
          list.Add(baseDatas[j]);
        }
      }
      GC.KeepAlive(this);
      return list;
    }
    
    private List<ContainerConnectedData> FindContainerConnectedEntity(FacilityEntity baseFent, DbEntities edgeEnts, ushort combinationSw, double toleranceVDistance, double toleranceNDistance, ReplacedInformation replacedInfo)
    {
      List<ContainerConnectedData> list = new List<ContainerConnectedData>();
      // A free chained part gives a single pending end with item -1. Any other entity gives one
      // pending end per chained item marked ConnectEnd.
      if (baseFent.IsFreeChainedItemParts())
      {
        ContainerConnectedData containerConnectedData2 = new ContainerConnectedData();
        containerConnectedData2.FacilityEntity1 = baseFent;
        containerConnectedData2.ChainedItemNo1 = -1;
        list.Add(containerConnectedData2);
      }
      else
      {
        foreach (ChainedItem chainedItem in baseFent.ChainedItems.Values)
        {
          if (chainedItem.ConnectEnd)
          {
            ContainerConnectedData containerConnectedData = new ContainerConnectedData();
            containerConnectedData.FacilityEntity1 = baseFent;
            containerConnectedData.ChainedItemNo1 = chainedItem.No;
            list.Add(containerConnectedData);
          }
        }
      }
      GC.KeepAlive(this);
      return this.FindContainerConnectedEntity(list, edgeEnts, combinationSw, toleranceVDistance, toleranceNDistance, replacedInfo);
    }
    
    private List<ElectricWireConnectedData> FindElectricWireConnectedEntity(List<ElectricWireConnectedData> baseDatas, DbEntities electricWireEdgeEnts, double toleranceVDistance)
    {
      // Display points in the current viewport are cached per wire ID. For each candidate wire,
      // each compatible pending base end is tested against the candidate's start and then its end.
      // The first match claims the base end and moves the search on to the next candidate.
      Dictionary<uint, PointArray> basePoints = new Dictionary<uint, PointArray>();
      Dictionary<uint, PointArray> edgePoints = new Dictionary<uint, PointArray>();
      List<ElectricWireConnectedData> list = new List<ElectricWireConnectedData>();
      foreach (DbEntity dbEntity in electricWireEdgeEnts)
      {
        ElectricWire electricWire = dbEntity as ElectricWire;
        if (electricWire != null)
        {
          if (baseDatas.Count == 0)
          {
            break;
          }
          int index = 0;
          while (index < baseDatas.Count)
          {
            ElectricWireConnectedData electricWireConnectedData = baseDatas[index];
            if (electricWireConnectedData.ElectricWire1.IsConnectedAttributeByCompositeDrawing(electricWire))
            {
              if (!basePoints.ContainsKey(electricWireConnectedData.ElectricWire1.ID))
              {
                basePoints.Add(electricWireConnectedData.ElectricWire1.ID, electricWireConnectedData.ElectricWire1.GetDisplayPoints(this.CurrentViewport));
              }
              PointArray points = basePoints[electricWireConnectedData.ElectricWire1.ID];
              // A candidate end linked to a symbol or carrying an omit mark is never a target.
              if (!electricWire.IsLinkedSymbolS && electricWire.OmitMarkTypeS == 0)
              {
                if (!edgePoints.ContainsKey(electricWire.ID))
                {
                  edgePoints.Add(electricWire.ID, electricWire.GetDisplayPoints(this.CurrentViewport));
                }
                PointArray points2 = edgePoints[electricWire.ID];
                if (this.IsElectricWireConnectedPosition(points, electricWireConnectedData.Start1, points2, true, toleranceVDistance))
                {
                  electricWireConnectedData.ElectricWire2 = electricWire;
                  electricWireConnectedData.Start2 = true;
                  list.Add(electricWireConnectedData);
                  baseDatas.RemoveAt(index);
                  index--;
                  break;
                }
              }
              if (!electricWire.IsLinkedSymbolE && electricWire.OmitMarkTypeE == 0)
              {
                if (!edgePoints.ContainsKey(electricWire.ID))
                {
                  edgePoints.Add(electricWire.ID, electricWire.GetDisplayPoints(this.CurrentViewport));
                }
                PointArray points3 = edgePoints[electricWire.ID];
                if (this.IsElectricWireConnectedPosition(points, electricWireConnectedData.Start1, points3, false, toleranceVDistance))
                {
                  electricWireConnectedData.ElectricWire2 = electricWire;
                  electricWireConnectedData.Start2 = false;
                  list.Add(electricWireConnectedData);
                  baseDatas.RemoveAt(index);
                  index--;
                  break;
                }
              }
            }
            index++;
          }
        }
      }
      GC.KeepAlive(this);
      return list;
    }

    private List<ElectricWireConnectedData> FindElectricWireConnectedEntity(ElectricWire baseElectricWire, DbEntities electricWireEdgeEnts, double toleranceVDistance)
    {
      List<ElectricWireConnectedData> list = new List<ElectricWireConnectedData>();
      // One pending end is made per free end of the base wire, so a wire with both ends blocked
      // gives an empty search.
      if (!baseElectricWire.IsLinkedSymbolS && baseElectricWire.OmitMarkTypeS == 0)
      {
        ElectricWireConnectedData electricWireConnectedData = new ElectricWireConnectedData();
        electricWireConnectedData.ElectricWire1 = baseElectricWire;
        electricWireConnectedData.Start1 = true;
        electricWireConnectedData.Points1 = baseElectricWire.GetDisplayPoints(this.CurrentViewport);
        list.Add(electricWireConnectedData);
      }
      if (!baseElectricWire.IsLinkedSymbolE && baseElectricWire.OmitMarkTypeE == 0)
      {
        ElectricWireConnectedData electricWireConnectedData2 = new ElectricWireConnectedData();
        electricWireConnectedData2.ElectricWire1 = baseElectricWire;
        electricWireConnectedData2.Start1 = false;
        electricWireConnectedData2.Points1 = baseElectricWire.GetDisplayPoints(this.CurrentViewport);
        list.Add(electricWireConnectedData2);
      }
      GC.KeepAlive(this);
      return this.FindElectricWireConnectedEntity(list, electricWireEdgeEnts, toleranceVDistance);
    }

    private void RemoveSameElectricWireConnectedData(List<ElectricWireConnectedData> elInfos)
    {
      // Only the first pair per target wire end, meaning per ElectricWire2 ID and Start2, is kept.
      // For example, two old wires reaching the same new wire's start keep the first one found.
      for (int i = 0; i < elInfos.Count - 1; i++)
      {
        for (int j = i + 1; j < elInfos.Count; j++)
        {
          if (elInfos[i].ElectricWire2.ID == elInfos[j].ElectricWire2.ID && elInfos[i].Start2 == elInfos[j].Start2)
          {
            elInfos.RemoveAt(j);
            j--;
          }
        }
      }
      GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsElectricWireConnectedPosition(PointArray points, [MarshalAs(UnmanagedType.U1)] bool start, PointArray newPoints, [MarshalAs(UnmanagedType.U1)] bool newStart, double toleranceVDistance)
    {
      // Both wires need at least two display points. Each end is taken as the segment from the end
      // point to its neighbour.
      if (points != null && points.Count >= 2 && newPoints != null && newPoints.Count >= 2)
      {
        Line line = default(Line);
        if (start)
        {
          line.S = points[0];
          line.E = points[1];
        }
        else
        {
          line.S = points[points.Count - 1];
          line.E = points[points.Count - 2];
        }
        Line line2 = default(Line);
        if (newStart)
        {
          line2.S = newPoints[0];
          line2.E = newPoints[1];
        }
        else
        {
          line2.S = newPoints[newPoints.Count - 1];
          line2.E = newPoints[newPoints.Count - 2];
        }
        // When the end points differ, the new end must project onto the base line at its own
        // position and must not satisfy line.IsOnLine. It must also lie within the distance
        // tolerance of the base end.
        if (!line.S.IsNear(line2.S))
        {
          Point point = line.Project(line2.S);
          if (!point.IsNear(line2.S))
          {
            GC.KeepAlive(this);
            return false;
          }
          if (line.IsOnLine(line2.S))
          {
            GC.KeepAlive(this);
            return false;
          }
          if (line.S.Distance(line2.S) > toleranceVDistance)
          {
            GC.KeepAlive(this);
            return false;
          }
        }
        // In every case the two end segments must point in opposite directions, so the wires face
        // each other.
        Point b = -line2.Vector;
        Point vector = line.Vector;
        bool result = vector.IsSameDirection(b);
        GC.KeepAlive(this);
        return result;
      }
      GC.KeepAlive(this);
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool ElectricWireConnect(ElectricWireConnectedData elInfos)
    {
      bool result = elInfos.ElectricWire1.Connect(elInfos.Start1, elInfos.ElectricWire2, elInfos.Start2, false);
      GC.KeepAlive(this);
      return result;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    private bool RouteUnionContainer(FacilityEntity baseFent, short baseNo, FacilityEntity fent, short no)
    {
      // Route to route goes to ConnectRouteToRoute, and its result is ignored. Route to part, in
      // either order, goes to ConnectRouteToPartsContainer with the route first.
      if (baseFent.IsRoute())
      {
        if (fent.IsRoute())
        {
          this.ConnectRouteToRoute(baseFent, baseNo, fent, no);
          return true;
        }
        return this.ConnectRouteToPartsContainer(baseFent, baseNo, fent, no);
      }
      if (fent.IsRoute())
      {
        return this.ConnectRouteToPartsContainer(fent, no, baseFent, baseNo);
      }
      // For part to part, flange-to-flange and notch-to-parts on the base container are tried,
      // then notch-to-parts on the other container.
      Container container = baseFent.GetContainer();
      if (container != null)
      {
        if (container.UnitFlangeToFlangeContainer(baseFent, baseNo, fent, no))
        {
          GC.KeepAlive(this);
          return true;
        }
        if (container.UnitNotchToPartsContainer(baseFent, baseNo, fent, no))
        {
          GC.KeepAlive(this);
          return true;
        }
      }
      container = fent.GetContainer();
      if (container != null && container.UnitNotchToPartsContainer(fent, no, baseFent, baseNo))
      {
        GC.KeepAlive(this);
        return true;
      }
      // Failing those, a route is added at the end of whichever part has a container, base first,
      // and connected to the other part. When neither part has a container, true is returned with
      // nothing changed.
      if (baseFent.ContainerID != 0U)
      {
        FacilityEntity routeEntity = this.AddRouteContainer(baseFent, ref baseNo);
        if (routeEntity == null)
        {
          return false;
        }
        return this.ConnectRouteToPartsContainer(routeEntity, baseNo, fent, no);
      }
      if (fent.ContainerID != 0U)
      {
        FacilityEntity routeEntity2 = this.AddRouteContainer(fent, ref no);
        if (routeEntity2 == null)
        {
          return false;
        }
        if (!this.ConnectRouteToPartsContainer(routeEntity2, no, baseFent, baseNo))
        {
          return false;
        }
      }
      return true;
    }
    
    private FacilityEntity AddRouteContainer(FacilityEntity fentity, ref short no)
    {
      Container container = fentity.GetContainer();
      if (container == null)
      {
        GC.KeepAlive(this);
        return null;
      }
      // The container adds a route at the given end and returns its ID. no is updated to item 1
      // when that is a connect end, else item 2. When neither is a connect end, no is unchanged.
      uint id = container.AddRouteContainer(fentity, no);
      FacilityEntity facilityEntity = base.FindEntity(id) as FacilityEntity;
      if (facilityEntity == null)
      {
        return null;
      }
      if (facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).ConnectEnd)
      {
        no = 1;
      }
      else if (facilityEntity.get_ChainedItem(2) != null && facilityEntity.get_ChainedItem(2).ConnectEnd)
      {
        no = 2;
      }
      GC.KeepAlive(this);
      return facilityEntity;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ConnectRouteToPartsContainer(FacilityEntity routEntity, short routeNo, FacilityEntity entity, short no)
    {
      Container container = routEntity.GetContainer();
      if (container == null)
      {
        GC.KeepAlive(this);
        return false;
      }
      // A part inside a container is joined through the route's container. Otherwise a new segment
      // is drawn from the route end.
      if (!entity.IsFreeChainedItemParts() && entity.ContainerID != 0U)
      {
        container.UnitRouteToRouteOrPartsContainer(routEntity, routeNo, entity, no, true);
        GC.KeepAlive(this);
        return true;
      }
      ChainedItem chainedItem = routEntity.GetChainedItem(routeNo);
      if (chainedItem == null)
      {
        GC.KeepAlive(this);
        return false;
      }
      PointArray pointArray = new PointArray();
      ChainedItem chainedItem2 = null;
      if (!entity.IsFreeChainedItemParts())
      {
        chainedItem2 = entity.GetChainedItem(no);
      }
      // The segment runs from the route end to the projection of the part's point onto the route
      // end's line. For a free part, the segment has zero length at the route end.
      if (chainedItem2 != null)
      {
        Point point = chainedItem.Project(chainedItem2.Point);
        Point[] array = new Point[2];
        array[0] = chainedItem.Point;
        array[1] = point;
        pointArray.Add(array);
      }
      else
      {
        Point[] zeroSegment = new Point[2];
        zeroSegment[0] = chainedItem.Point;
        zeroSegment[1] = chainedItem.Point;
        pointArray.Add(zeroSegment);
      }
      container.CommonAttribute = container.GetFacilityCommonAttribute(routEntity);
      CreateContainerArg createContainerArg = container.GetCreateContainerArg(routEntity, routEntity);
      Point point2 = pointArray[1];
      Point point3 = pointArray[0];
      // A zero-length segment is lengthened by the end's vector and flagged with AddDummyPoint for
      // ordinary routes. For display primitives, the unit vector of the coincident points is
      // empty, so VerticalVector is taken from the end's vector instead.
      if (point3.IsNear(point2))
      {
        if (!routEntity.IsDisplayPrimitive())
        {
          Point point4 = chainedItem.Point + chainedItem.Vector;
          pointArray[1] = point4;
          createContainerArg.AddDummyPoint = true;
        }
        else
        {
          Point point5 = pointArray[pointArray.Count - 1];
          Point point6 = pointArray[pointArray.Count - 2] - point5;
          Point point7 = point6.UnitVector();
          if (point7.IsEmpty())
          {
            createContainerArg.VerticalVector = chainedItem.Vector;
          }
        }
      }
      uint routeID = routEntity.ID;
      short routeItemNo = routeNo;
      // CreateContainer links the new segment from the route end, passed by reference, to the
      // part's ID and item number.
      if (container.CreateContainer(createContainerArg, pointArray, ref routeID, ref routeItemNo, entity.ID, no, null))
      {
        GC.KeepAlive(this);
        return true;
      }
      return false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ConnectRouteToRoute(FacilityEntity routEntity, short routeNo, FacilityEntity deleteRouteEntity, short deleteRouteNo)
    {
      Container container = routEntity.GetContainer();
      if (container == null)
      {
        GC.KeepAlive(this);
        return false;
      }
      bool isConnect = false;
      // With MakeIntoOne, the container decides whether the two route nodes connect. Otherwise the
      // pair counts as connected when the other route's far end lies on this end. For example,
      // deleteRouteNo 1 compares item 2 of the other route.
      if (this.dlg.CombineOfRoutes_MakeIntoOne)
      {
        isConnect = container.IsConnectRouteNodeByCompositeDrawing(routEntity, deleteRouteEntity);
      }
      if (!isConnect)
      {
        ChainedItem chainedItem = routEntity.GetChainedItem(routeNo);
        ChainedItem chainedItem2 = deleteRouteEntity.GetChainedItem(1);
        ChainedItem chainedItem3 = deleteRouteEntity.GetChainedItem(2);
        if (chainedItem != null && chainedItem2 != null && chainedItem3 != null)
        {
          if (deleteRouteNo == 1)
          {
            isConnect = Calc.IsNearZero(chainedItem.Point.Distance(chainedItem3.Point));
          }
          else
          {
            isConnect = Calc.IsNearZero(chainedItem.Point.Distance(chainedItem2.Point));
          }
        }
      }
      if (!isConnect)
      {
        // If the routes are still not connected and this route has zero length (items 1 and 2
        // coincide), the join is reversed: the other route's container takes this route in. The
        // method then returns.
        ChainedItem chainedItem4 = routEntity.GetChainedItem(1);
        ChainedItem chainedItem5 = routEntity.GetChainedItem(2);
        if (chainedItem4 != null && chainedItem5 != null && Calc.IsNearZero(chainedItem4.Point.Distance(chainedItem5.Point)))
        {
          Container container2 = deleteRouteEntity.GetContainer();
          if (container2 != null)
          {
            container2.UnitRouteToRouteOrPartsContainer(deleteRouteEntity, deleteRouteNo, routEntity, routeNo, true);
          }
          GC.KeepAlive(this);
          return true;
        }
      }
      // Once a container is found, the method returns true whichever branch is taken.
      container.UnitRouteToRouteOrPartsContainer(routEntity, routeNo, deleteRouteEntity, deleteRouteNo, isConnect);
      GC.KeepAlive(this);
      return true;
    }

    private void ExchangeFloor(Tools.FloorExchangeSetting floorExchangeSetting, Viewport viewport)
    {
      // The floor mask, the external floor mask and the clip box floor names are all translated
      // through the mapping. Empty names are left alone.
      Drawing.FloorMask floorMask = viewport.FloorMask;
      floorMask.ExchangeFloor(floorExchangeSetting);
      viewport.FloorMask = floorMask;
      ExternalFloorMask externalFloorMask = viewport.ExternalFloorMask;
      externalFloorMask.ExchangeFloor(floorExchangeSetting);
      viewport.ExternalFloorMask = externalFloorMask;
      ViewportClip viewportClip = viewport.Clip;
      if (viewportClip != null)
      {
        List<ViewportClip.BoxItem> boxItems = viewportClip.GetBoxItems();
        for (int i = 0; i < boxItems.Count; i++)
        {
          if (!string.IsNullOrEmpty(boxItems[i].BaseFloorName))
          {
            string baseFloorName = floorExchangeSetting.Exchange(boxItems[i].BaseFloorName);
            boxItems[i].BaseFloorName = baseFloorName;
          }
          if (!string.IsNullOrEmpty(boxItems[i].BaseFloorName2))
          {
            string baseFloorName2 = floorExchangeSetting.Exchange(boxItems[i].BaseFloorName2);
            boxItems[i].BaseFloorName2 = baseFloorName2;
          }
        }
        viewportClip.SetBoxItems(boxItems);
        viewport.Clip = viewportClip;
      }
      GC.KeepAlive(this);
    }

    private void ExchangeFloor(FloorExchangeSetting floorExchangeSetting, DbEntities entities)
    {
      foreach (DbEntity dbEntity in entities)
      {
        RouteInfomationText routeInfomationText = dbEntity as RouteInfomationText;
        if (routeInfomationText != null)
        {
          // Route information text translates only its customised base floor.
          if (!string.IsNullOrEmpty(routeInfomationText.CustomizedBaseFloorName))
          {
            routeInfomationText.CustomizedBaseFloorName = floorExchangeSetting.Exchange(routeInfomationText.CustomizedBaseFloorName);
          }
        }
        else
        {
          // The smoke exhaust area link is saved before the BaseFloor change and written back
          // afterwards, so the link survives the assignment.
          uint smokeExhaustAreaID = 0U;
          ISmokeExhaustDiffuser smokeExhaustDiffuser = dbEntity as ISmokeExhaustDiffuser;
          if (smokeExhaustDiffuser != null && smokeExhaustDiffuser.IsEnabledSmokeExhaustArea && smokeExhaustDiffuser.SmokeExhaustAreaID != 0U)
          {
            smokeExhaustAreaID = smokeExhaustDiffuser.SmokeExhaustAreaID;
          }
          if (dbEntity.EnabledBaseFloor && !string.IsNullOrEmpty(dbEntity.BaseFloor))
          {
            dbEntity.BaseFloor = floorExchangeSetting.Exchange(dbEntity.BaseFloor);
          }
          if (smokeExhaustAreaID != 0U)
          {
            smokeExhaustDiffuser.SmokeExhaustAreaID = smokeExhaustAreaID;
          }
        }
      }
      GC.KeepAlive(this);
    }
    
    private DbEntities ConvertNoLinkRouteInfomationText(RouteInfomationText rText, UInt32Collection deleteEntityIDs, ReplacedInformation replacedInfo)
    {
      // Linked text is kept when its link is external or when the internal target is not being
      // deleted. In that case an empty collection is returned and nothing is converted.
      if (rText.LinkID != 0U)
      {
        if (rText.ExternalLinkID != 0U)
        {
          return new DbEntities();
        }
        uint linkOldID = replacedInfo.GetOldID(rText.LinkID);
        if (!deleteEntityIDs.Contains(linkOldID))
        {
          GC.KeepAlive(this);
          return new DbEntities();
        }
      }
      else if (rText.LeadLineEntIDs != null && rText.ExternalLeadLineEntIDs != null && rText.LeadLineEntIDs.Count > 0)
      {
        // Leader lines are counted. The text is kept when every internal leader's target remains.
        // For example, two internal leaders with one deleted give counts 2 against 1, so the text
        // is converted.
        int internalCount = 0;
        int remainCount = 0;
        for (int i = 0; i < rText.LeadLineEntIDs.Count; i++)
        {
          if (rText.ExternalLeadLineEntIDs[i] == 0U)
          {
            internalCount++;
            uint oldID = replacedInfo.GetOldID(rText.LeadLineEntIDs[i]);
            if (!deleteEntityIDs.Contains(oldID))
            {
              remainCount++;
            }
          }
        }
        if (internalCount == remainCount)
        {
          GC.KeepAlive(this);
          return new DbEntities();
        }
      }
      // Text with no link and no leaders also reaches this point. It is converted into general
      // entities on its drawing surface, and its old ID joins deleteEntityIDs.
      DbEntities dbEntities = new DbEntities();
      IDrawingSurface ownerDrawingSurface = rText.OwnerDrawingSurface;
      if (ownerDrawingSurface != null)
      {
        base.ConvertRouteInfomationTextToGeneral(ownerDrawingSurface, rText, dbEntities);
      }
      deleteEntityIDs.Add(replacedInfo.GetOldID(rText.ID));
      GC.KeepAlive(this);
      return dbEntities;
    }
    
    private void DeleteNoLinkMachineNumberLinked(MachineNumberLinked mnl, UInt32Collection deleteEntityIDs, ReplacedInformation replacedInfo)
    {
      Dictionary<uint, List<LinkageItem>> linkageItemsWithExternal = mnl.GetLinkageItemsWithExternal();
      UInt32Collection externalIDs = new UInt32Collection();
      externalIDs.AddRange(linkageItemsWithExternal.Keys.ToArray<uint>());
      // Internal links are stored under external ID 0. If any linked item's old ID is not being
      // deleted, the entity is kept.
      if (externalIDs.Contains(0U))
      {
        externalIDs.Remove(0U);
        foreach (LinkageItem linkageItem in linkageItemsWithExternal[0U])
        {
          if (!deleteEntityIDs.Contains(replacedInfo.GetOldID(linkageItem.ID)))
          {
            GC.KeepAlive(this);
            return;
          }
        }
      }
      // Any link to an external file also keeps it. Only an entity whose internal targets are all
      // deleted is added, by its old ID.
      if (externalIDs.Count > 0)
      {
        GC.KeepAlive(this);
        return;
      }
      deleteEntityIDs.Add(replacedInfo.GetOldID(mnl.ID));
      GC.KeepAlive(this);
    }

    private Dictionary<uint, string> GetLayerCategories(Database loadDatabase)
    {
      // Maps each layer purpose ID to a display name from the "ChangeLayerDialog.Division" value
      // list for the dialog's tree. Layers without a purpose are skipped, and the first layer seen
      // for a purpose decides its name.
      Dictionary<uint, string> categories = new Dictionary<uint, string>();
      string headName = "ChangeLayerDialog.Division";
      Tools.ValueList valueList = ValleLia.Application.ValueLists[headName];
      foreach (Drawing.Layer layer in loadDatabase.Layers.LayerCollection)
      {
        uint purposeID = layer.PurposeID;
        if (purposeID != 0U)
        {
          Purpose purpose = (loadDatabase.FindEntity(loadDatabase.ExternalID, purposeID) as Purpose);
          if (purpose != null)
          {
            // The purpose's category group name is used when the value list knows it. Otherwise
            // one of two fixed keys is used, chosen by whether the layer category is Architecture.
            PurposeCategory purposeCategory = ValleLia.Application.PurposeList[purpose.Category];
            if (purposeCategory != null && !categories.ContainsKey(layer.PurposeID))
            {
              string text = valueList.get_NameOfValue(purposeCategory.GroupName);
              if (text != null)
              {
                categories.Add(layer.PurposeID, text);
                continue;
              }
            }
          }
          if (!categories.ContainsKey(layer.PurposeID))
          {
            if (layer.Category == Drawing.Layer.LayerCategory.Architecture)
            {
              uint architecturePurposeID = layer.PurposeID;
              categories.Add(architecturePurposeID, valueList.get_NameOfValue("建築"));
            }
            else
            {
              uint generalPurposeID = layer.PurposeID;
              categories.Add(generalPurposeID, valueList.get_NameOfValue("汎用"));
            }
          }
        }
      }
      GC.KeepAlive(this);
      return categories;
    }

    /// <summary>
    /// Outcome of CreateLayer for each new document layer ID. Create is a new layer, Replace is an
    /// existing empty layer reused, and Merge is an existing layer with entities reused. None is
    /// the default when a lookup finds no entry.
    /// </summary>
    private enum LayerCompositeState
    {
      None,
      Create,
      Replace,
      Merge
    }
  }
}
