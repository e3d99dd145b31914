namespace ValleLia.Commands.Common
{
  using System.Collections.Generic;
  using ValleLia.Databases;
  using ValleLia.Entities;
  using ValleLia.Entities.Facility;
  using ValleLia.Math;
  using ValleLia.Tools;
  using DocumentSettings = ValleLia.Entities.Drawing.DocumentSettings;
  using ElectricBoardTypeSetting = ValleLia.Entities.Facility.ElectricBoardTypeSetting;
  using Layer = ValleLia.Entities.Drawing.Layer;
  using Layout = ValleLia.Entities.Drawing.Layout;
  using Viewport = ValleLia.Entities.Drawing.Viewport;

  public partial class CompositeDrawing
  {
    /// <summary>
    /// Merges the loaded drawing into this one and returns the new drawing entities (layers,
    /// layouts and viewports aside) for the caller to move, convert and join. Only the layers and
    /// layouts checked in the dialog come in, with the viewports of those layouts and the
    /// entities drawn on them; the purposes, parts sets and custom patterns they use are matched
    /// to this drawing's or added. Layers are reused or added by CreateLayer; the new layouts
    /// take the tab group chosen, free names and the end of the tab order. dstFilename receives
    /// the file name the merged layers carry (null when they keep their own).
    /// </summary>
    private DbEntities CompositeProc(Database loadDatabase, string filename, ref string dstFilename)
    {
      uint version = StringConvert.GetVersion(loadDatabase.Settings.get_String("Application.Version"));
      dstFilename = (this.dlg.SetNewFilename && !this.dlg.UseOriginalFilename) ? filename : null;

      DbEntities loadEntities = loadDatabase.FindEntities();
      DbEntities layers = loadDatabase.FindEntities(typeof(Layer));
      DbEntities layouts = loadDatabase.FindEntities(typeof(Layout));
      this.SetLayerUseOnly(this.dlg.SelectedLayerIDs, layers, loadEntities);
      this.SetLayoutUseOnly(this.dlg.SelectedLayoutIDs, layouts, loadEntities);
      DbEntities viewports = new DbEntities();
      foreach (DbEntity dbEntity in loadDatabase.FindEntities(typeof(Viewport)).Values)
      {
        if (layouts.Contains(((Viewport)dbEntity).LayoutID))
        {
          viewports.Add(dbEntity);
        }
      }

      // Drawing entities on a merged layer and layout (or on none); settings entities, layers,
      // layouts and viewports are taken apart.
      DbEntities drawingEntities = new DbEntities();
      foreach (DbEntity dbEntity in loadEntities.Values)
      {
        if (dbEntity is SystemEntity || dbEntity is Layout || dbEntity is Viewport)
        {
          continue;
        }
        Entity entity = dbEntity as Entity;
        if (entity != null && !layers.Contains(entity.LayerID))
        {
          continue;
        }
        CommonEntity commonEntity = dbEntity as CommonEntity;
        if (commonEntity != null && commonEntity.LayoutID != 0U && !layouts.Contains(commonEntity.LayoutID))
        {
          continue;
        }
        if (this.IsEnabledLoad(layouts, viewports, dbEntity))
        {
          drawingEntities.Add(dbEntity);
        }
      }

      ReplacedInformation replacedInfo = new ReplacedInformation();
      Int16Dictionary replacedCustomPatternNo = new Int16Dictionary();
      base.Paste_CreateCustomPattern(loadDatabase.FindEntities(typeof(CustomPatterns)), replacedCustomPatternNo);
      DbEntities loadPurposes = loadDatabase.FindEntities(typeof(Purpose));
      DbEntities usedBy = new DbEntities();
      usedBy.Add(drawingEntities);
      usedBy.Add(layers);
      DbEntities purposes = this.GetUsedPurpose(loadDatabase.FindEntities(typeof(Purpose)), usedBy);
      usedBy.Add(purposes);
      DbEntities partsSubSets = this.GetUsedPartsSubSet(false, loadDatabase.FindEntities(typeof(PartsSubSet)), usedBy);
      base.Paste_CreateFacilityPartsSubSet(partsSubSets, replacedInfo, replacedCustomPatternNo, version);
      base.Paste_CreateFacilityPurpose(purposes, replacedInfo, replacedCustomPatternNo, version);

      Dictionary<uint, CompositeDrawing.LayerCompositeState> layerStatus = new Dictionary<uint, CompositeDrawing.LayerCompositeState>();
      this.CreateLayer(loadDatabase, filename, layers, replacedInfo, replacedCustomPatternNo, layerStatus);
      DbEntities newLayers = new DbEntities();
      foreach (uint layerID in layerStatus.Keys)
      {
        DbEntity layer = base.FindEntity(layerID);
        if (layer != null)
        {
          newLayers.Add(layer);
        }
      }

      DbEntities newLayouts = base.CreateEntities(layouts, replacedInfo);
      DbEntities newViewports = this.CreateViewportEntities(viewports, replacedInfo);
      foreach (KeyValuePair<uint, uint> areaID in this.CompositeProc_SmokeExhaustAreaSetting(loadDatabase))
      {
        replacedInfo.SetNewID(areaID.Key, areaID.Value);
      }
      DbEntities newEntities = base.CreateEntities(drawingEntities, replacedInfo);
      if (this.dlg.FloorExchangeSetting != null)
      {
        this.ExchangeFloor(this.dlg.FloorExchangeSetting, newEntities);
      }

      this.UpdateViewportShowHideID(newViewports, replacedInfo);
      this.UpdateLayoutLayerMask(newLayouts, newLayers, replacedInfo, layerStatus);
      this.UpdateViewportLayerMask(newViewports, replacedInfo);
      this.CreateLayerData(loadDatabase, layers, replacedInfo, layerStatus);
      this.UpdateLayoutGroup(newLayouts, loadDatabase.LayoutGroupOrder);
      this.UpdateLayoutName(newLayouts);
      this.UpdateLayoutOrder(loadDatabase.LayoutOrder, loadDatabase.Layouts, replacedInfo);

      this.ImportElectricBoardTypeSetting(loadDatabase.FindEntity(typeof(ElectricBoardTypeSetting)) as ElectricBoardTypeSetting, loadDatabase.FindEntity(typeof(DocumentSettings)) as DocumentSettings);
      this.ChangeInsulationSettingToManual(newEntities, replacedInfo, loadPurposes);
      this.CreateInterferenceLinkEntity();
      this.frameExternalReferenceSetting = loadDatabase.FrameExternalReferenceSetting;
      return newEntities;
    }
  }
}
