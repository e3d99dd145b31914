/*
 * Reacts to edits on the piping-creation panels and keeps the command's shared state consistent
 * with them. The subset-selection handler sorts the chosen material subset into a pipeKind code,
 * fills the size boxes, carries the previous size into the new size category and resets alignment
 * defaults. It then recomputes entity data from the connection point. Most other handlers follow
 * one sequence: cancel pending entity updates, turn off SelectByEnter, set noEntityData while
 * connection data is reread from connectID/connectNo, then refresh basePoint, keepPoint or the
 * preview via ResetEntity. The editHeight, editSize and related flags record which values the user
 * set by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Commands.Drawing;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreate : FacilityCommand
    {
        /// <summary>
        /// Applies a newly selected parts subset to every panel that depends on it. If the ID does
        /// not resolve to a PartsSubSet, all subset-specific work is skipped, but the
        /// editHeight/editSize flags are still restored, the angle revision is set and entity data
        /// is recomputed at the end.
        /// </summary>
        private void PartsSubSetSelectedChanged(object sender, EventArgs e)
        {
            this.editSubset = true;
            // editHeight and editSize are restored at the end of this method. Calls made here,
            // such as ConnectSizeSelected, reassign editSize, and subset selection must not change
            // whether the user edited these values.
            bool editHeightSaved = this.editHeight;
            bool editSizeSaved = this.editSize;

            Entities.Facility.PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as Entities.Facility.PartsSubSet;
            if (partsSubSet != null)
            {
                string str1 = "";
                string sizeCategory = "";
                // Each test is tried in order, so the first matching predicate sets pipeKind. For
                // ducts: rectangular or cardboard rectangular gives 1, flexible gives 3, other
                // ducts give 2. Electric subsets map to 5 through 11, falling back to 4. Anything
                // else gives 0. pipeKind is later pushed to settingPanel and angleSettingPanel.
                if (partsSubSet.IsDuct())
                {
                    if (partsSubSet.IsRectDuct() || partsSubSet.IsRectCardboardDuct())
                        this.pipeKind = 1;
                    else if (partsSubSet.IsShapeFlexible())
                        this.pipeKind = 3;
                    else
                        this.pipeKind = 2;
                }
                else if (partsSubSet.IsElectric())
                {
                    if (partsSubSet.IsElDuct())
                        this.pipeKind = 5;
                    else if (partsSubSet.IsElLaceway())
                        this.pipeKind = 6;
                    else if (partsSubSet.IsElBusduct())
                    {
                        // str1 carries a busduct label into SetSizeList. It is reached only for
                        // busducts and is replaced by a second label when the second busduct
                        // predicate holds. For every other subset it stays empty.
                        str1 = "KYTEC";
                        this.pipeKind = 7;
                        if (partsSubSet.IsElSchneiderBusduct())
                            str1 = "SCHNEIDER";
                    }
                    else if (partsSubSet.IsElCablePipe())
                        this.pipeKind = 11;
                    else if (partsSubSet.IsElPipeThick())
                        this.pipeKind = 8;
                    else if (partsSubSet.IsElPipeThin())
                        this.pipeKind = 9;
                    else if (partsSubSet.IsElPipe())
                        this.pipeKind = 10;
                    else
                        this.pipeKind = 4;
                }
                else
                    this.pipeKind = 0;
                // For non-electric subsets, the parent path of the pipe tree item is stored in the
                // measure panel, with the marker string removed. Pipes and ducts are kept in
                // separate properties, so each keeps its last path.
                if (!partsSubSet.IsElectric())
                {
                    SpotPartsTreeItem pipeTreeItem = partsSubSet.GetPipeTreeItem();
                    if (pipeTreeItem != null)
                    {
                        if (partsSubSet.IsPipe())
                        {
                            string replacement = "";
                            string str2 = "材料";
                            this.HvacMeasurePanel.PartsSubsetPathPipe = pipeTreeItem.Parent.FullPath.Replace(str2, replacement);
                        }
                        else if (partsSubSet.IsDuct())
                        {
                            string newValue = "";
                            string oldValue = "材料";
                            this.HvacMeasurePanel.PartsSubsetPathDuct = pipeTreeItem.Parent.FullPath.Replace(oldValue, newValue);
                        }
                    }
                }
                sizeCategory = string.Empty;
                // sizeType captures the panel's size category before SetSizeList changes it. The
                // check further down compares it with the new sizeCategory to detect a switch of
                // shape or discipline.
                string sizeType = this.panel.SizeType;
                bool noThirdDimension = false;
                bool isSizeWidth_1 = false;
                List<string> list = null;
                List<string> widthList = null;
                List<string> heightList = null;
                List<BusductSizeInfo> busductSizeList = null;
                Entities.FacilityItems.Size reversedSize = null;
                // The current sizes are kept only when extending from a connected base point and
                // the size was not taken from a purpose plan size. They are later converted into
                // the new category so the user's chosen size survives the subset change.
                if (this.connectID != 0U && this.basePointFlag && (!string.IsNullOrEmpty(this.panel.SizeType) && !this.panel.IsSelectedPurposeSize()))
                {
                    reversedSize = new Entities.FacilityItems.Size();
                    reversedSize.Category = this.panel.SizeType;
                    reversedSize.Set(new double[3]
                    {
            this.panel.Size1,
            this.panel.Size2,
            this.panel.Size3
                    });
                }
                // GetSizeCategory fills sizeCategory through ref. When it returns false, the
                // fallback further down uses the size type of the first pipe, for electric subsets
                // only.
                if (partsSubSet.GetSizeCategory(ref sizeCategory))
                {
                    if (!string.IsNullOrEmpty(sizeCategory))
                    {
                        // A failed size-list lookup is ignored; noThirdDimension and isSizeWidth_1 then stay
                        // false and all three size boxes get the same list.
                        try
                        {
                            SizeList sizeList = ValleLia.Application.SizeTable.get_SizeLists(sizeCategory);
                            if (sizeList != null)
                            {
                                // An empty Label5 means the category has no third dimension. An
                                // empty Label2 means it has a single dimension. These two flags
                                // choose which SetSizeList overload is used below.
                                if (string.IsNullOrEmpty(sizeList.Label5))
                                    noThirdDimension = true;
                                if (string.IsNullOrEmpty(sizeList.Label2))
                                    isSizeWidth_1 = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The source of the size list is tested in order. Pipe-type categories use
                        // all sizes of the subset, then an electric pipe list, then a busduct
                        // list, then the global size table. Racks, ducts and laceways take
                        // separate width and height value lists instead.
                        if (ValleLia.Entities.FacilityItems.Size.IsPipeType(ValleLia.Entities.FacilityItems.Size.GetSizeType(sizeCategory)))
                            list = partsSubSet.GetSizeAll();
                        else if (partsSubSet.HasElPipeSizeList())
                            list = partsSubSet.GetElPipeSizeList();
                        else if (partsSubSet.HasBusductSizeList())
                        {
                            // Busduct widths and heights are flattened into one list and made
                            // distinct, keeping the order of first occurrence. For example,
                            // entries 100x50 and 100x80 give "100","50","80". busductSizeList
                            // itself is also passed to SetSizeList so the panel can pair the
                            // values.
                            busductSizeList = partsSubSet.GetBusductSizeList();
                            list = new List<string>();
                            foreach (BusductSizeInfo busductSizeInfo in busductSizeList)
                            {
                                list.Add(busductSizeInfo.Width.ToString());
                                list.Add(busductSizeInfo.Height.ToString());
                            }
                            list = list.Distinct<string>().ToList<string>();
                        }
                        else if (!partsSubSet.IsElRack() && !partsSubSet.IsElDuct() && !partsSubSet.IsElLaceway())
                            list = ValleLia.Application.SizeTable.GetSizeList(sizeCategory);
                        else
                        {
                            // Racks, ducts and laceways read width and height names from named
                            // value lists. In this branch list stays null and becomes the "0"
                            // placeholder below, so only widthList and heightList carry real
                            // sizes.
                            ValleLia.Tools.ValueList widthValueList = new ValleLia.Tools.ValueList();
                            ValleLia.Tools.ValueList valueList1 = new ValleLia.Tools.ValueList();
                            if (partsSubSet.IsElRack())
                            {
                                widthValueList.AddRange((IEnumerable<ValueListItem>)ValleLia.Application.ValueLists["ElRack_W"]);
                                valueList1.AddRange((IEnumerable<ValueListItem>)ValleLia.Application.ValueLists["ElRack_H"]);
                            }
                            else if (partsSubSet.IsElDuct())
                            {
                                widthValueList.AddRange((IEnumerable<ValueListItem>)ValleLia.Application.ValueLists["ElDuct_W"]);
                                valueList1.AddRange((IEnumerable<ValueListItem>)ValleLia.Application.ValueLists["ElDuct_H"]);
                            }
                            else
                            {
                                widthValueList.AddRange((IEnumerable<ValueListItem>)ValleLia.Application.ValueLists["ElLaceway_W"]);
                                valueList1.AddRange((IEnumerable<ValueListItem>)ValleLia.Application.ValueLists["ElLaceway_H"]);
                            }
                            widthList = new List<string>();
                            if (widthValueList.Count > 0)
                            {
                                foreach (ValueListItem valueListItem in (List<ValueListItem>)widthValueList)
                                    widthList.Add(valueListItem.Name);
                            }
                            heightList = new List<string>();
                            if (valueList1.Count > 0)
                            {
                                foreach (ValueListItem valueListItem in (List<ValueListItem>)valueList1)
                                    heightList.Add(valueListItem.Name);
                            }
                        }
                        if (ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeCategory))
                            this.panel.HideSingleMode();
                    }
                }
                else if (partsSubSet.IsElectric() && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
                {
                    sizeCategory = partsSubSet.Pipes[0].GetSizeType();
                    if (!string.IsNullOrEmpty(sizeCategory))
                    {
                        try
                        {
                            SizeList sizeLists = ValleLia.Application.SizeTable.get_SizeLists(sizeCategory);
                            if (sizeLists != null)
                            {
                                if (string.IsNullOrEmpty(sizeLists.Label5))
                                    noThirdDimension = true;
                                if (string.IsNullOrEmpty(sizeLists.Label2))
                                    isSizeWidth_1 = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        list = ValleLia.Application.SizeTable.GetSizeList(sizeCategory);
                        this.panel.HideSingleMode();
                    }
                }

                // The size boxes always receive a non-empty list. With no sizes found, a single
                // "0" entry is used.
                if (list == null)
                    list = new List<string>();
                if (list.Count == 0)
                    list.Add("0");
                // Three cases. With three dimensions, the same list goes to all three boxes. With
                // two, separate width/height lists are used when both exist, otherwise the shared
                // list together with the busduct data. With one dimension, only the first box gets
                // a list.
                if (!noThirdDimension)
                    this.panel.SetSizeList(list, list, list, sizeCategory);
                else if (!isSizeWidth_1)
                {
                    if (widthList != null && heightList != null)
                        this.panel.SetSizeList(widthList, heightList, (List<string>)null, sizeCategory, str1, busductSizeList);
                    else
                        this.panel.SetSizeList(list, list, (List<string>)null, sizeCategory, str1, busductSizeList);
                }
                else
                    this.panel.SetSizeList(list, (List<string>)null, (List<string>)null, sizeCategory);

                if (this.panel.IsSelectedPurposeSize())
                    this.panel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize(partsSubSet));
                // The kept size is converted only when neither the old nor the new category is
                // refrigerant or electric. ExchangeSizeCategory returns null when no conversion
                // exists, and then the panel sizes are left as SetSizeList set them. For a
                // single-dimension category only Size1 is copied.
                if (reversedSize != null && !reversedSize.IsRefrigerantPipeCategory() && (!ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(sizeCategory) && !reversedSize.IsElCategory()) && !ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeCategory))
                {
                    ValleLia.Entities.FacilityItems.Size size = reversedSize.ExchangeSizeCategory(ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings), sizeCategory);
                    if (size != null)
                    {
                        if (!isSizeWidth_1)
                        {
                            this.panel.Size1 = size.Value1;
                            this.panel.Size2 = size.Value2;
                        }
                        else
                            this.panel.Size1 = size.Value1;
                    }
                }
                // shapeFlexibleRoute also decides, after this block, whether the select point
                // revises angles while searching.
                this.shapeFlexibleRoute = partsSubSet.IsShapeFlexible();
                this.UpdateAlignmentPanelEnable();
                if (this.settingPanel != null)
                    this.settingPanel.PipeKind = this.pipeKind;
                if (this.angleSettingPanel != null)
                    this.angleSettingPanel.SetUpPipeKind(this.pipeKind);
                // Alignment defaults are reset when the category crosses between rectangular duct
                // and non-rectangular, or between electric and non-electric, or when there was no
                // previous size type. An example is switching from a round pipe to a rectangular
                // duct.
                if ((ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(sizeType) && !ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(sizeCategory) || (!ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(sizeType) && ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(sizeCategory) || (ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeType) && !ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeCategory) || !ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeType) && ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeCategory)))) || string.IsNullOrEmpty(sizeType))
                {
                    // During initialization no preview exists yet, so pending updates are
                    // cancelled only outside it.
                    if (!this.onInitializeFlag)
                    {
                        this.CancelUpdateEntities();
                        this.selectPoint.SelectByEnter = false;
                    }
                    // && binds tighter than ||, so the pipe and cable-pipe exclusions apply only
                    // to the electric test. Rectangular and cardboard ducts qualify regardless.
                    // Those shapes get VerticalAlignment 2 and LevelUpAlignment 2; the other
                    // shapes get 0 and 1. Both resets happen only for a plan target, or in plan
                    // mode with materialMode below 2.
                    if (ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(sizeCategory) || ValleLia.Entities.FacilityItems.Size.IsRectCardboardDuctCategory(sizeCategory) || ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeCategory) && !ValleLia.Entities.FacilityItems.Size.IsElPipeCategory(sizeCategory) && !ValleLia.Entities.FacilityItems.Size.IsElCablePipeCategory(sizeCategory))
                    {
                        if (this.settingPanel.TargetType == PipingCreateSettingPanel.DuctTargetType.Plan || ValleLia.Application.PlanMode && this.materialMode < 2)
                        {
                            this.settingPanel.VerticalAlignment = 2;
                            this.settingPanel.LevelUpAlignment = 2;
                            this.settingPanel.EditLevelUpHeight = false;
                        }
                    }
                    else if (this.settingPanel.TargetType == PipingCreateSettingPanel.DuctTargetType.Plan || ValleLia.Application.PlanMode && this.materialMode < 2)
                    {
                        this.settingPanel.VerticalAlignment = 0;
                        this.settingPanel.LevelUpAlignment = 1;
                        this.settingPanel.EditLevelUpHeight = false;
                    }
                }

                // The saddle setting and the pending shape change depend on the subset, so both
                // are recomputed. When startTypeChangeInfo is active, its copy is updated as well.
                this.SetUseSaddle(this.connectID);
                this.changeShapeType = "";
                this.changeSubsetID = this.panel.PartsSubSetID;
                if (this.startTypeChangeInfo.Enabled)
                {
                    this.startTypeChangeInfo.ChangeShapeType = "";
                    this.startTypeChangeInfo.ChangeSubsetID = this.panel.PartsSubSetID;
                    uint connectEntityID = this.connectID;
                    this.startTypeChangeInfo.UseSaddle = this.GetSaddleFlag(connectEntityID, this.panel.PartsSubSetID);
                }
                // Outside initialization and start-up, when connected to a facility entity that is
                // not a route, connect-size mode is forced on for one ConnectSizeSelected call.
                // This adopts the connected entity's size. The user's mode is then restored.
                if (!this.onInitializeFlag && !this.onStartFlag)
                {
                    Entities.Facility.FacilityEntity facilityEntity = this.FindEntity(this.connectID) as Entities.Facility.FacilityEntity;
                    if (facilityEntity != null && !facilityEntity.IsRoute())
                    {
                        bool connectSizeMode = this.panel.ConnectSizeMode;
                        this.panel.ConnectSizeMode = true;
                        this.ConnectSizeSelected((object)null, (EventArgs)null);
                        this.panel.ConnectSizeMode = connectSizeMode;
                    }
                }
                // Insulation is offered only for non-electric subsets that are not one of the
                // refrigerant or cardboard duct kinds listed.
                if (this.insulationAndFlowPanel != null)
                    this.insulationAndFlowPanel.InsulationEnable = !partsSubSet.IsElectric() && !partsSubSet.IsRefrigerantPipe2() && (!partsSubSet.IsRefrigerantPipe3() && !partsSubSet.IsRectCardboardDuct()) && !partsSubSet.IsPolygonCardboardDuct();
            }
            if (this.selectPoint != null)
            {
                if (this.shapeFlexibleRoute)
                    this.selectPoint.ReviseAngleOnSearchPoint = false;
                else
                    this.selectPoint.ReviseAngleOnSearchPoint = true;
            }
            // Restores the flags saved at the start, undoing changes made by the calls above.
            this.editHeight = editHeightSaved;
            this.editSize = editSizeSaved;
            // Precedence: in plan mode the ID is always saved. Otherwise it is saved only when not
            // initializing, entity data is allowed, and the panel's size type is a refrigerant
            // category.
            if (ValleLia.Application.PlanMode || !this.onInitializeFlag && !this.noEntityData && ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(this.panel.SizeType))
                this.SavePartsSubSetID();
            // noEntityData is set by the connect handlers while they reread data.
            // ConnectSizeSelected clears it again before returning, so this block still runs after
            // the call above.
            if (!this.noEntityData)
            {
                if (this.basePointFlag)
                {
                    // baseVector is cleared before SetEntityData so the direction is recomputed
                    // from the connection, not carried over from the old subset.
                    this.baseVector = Math.Point.Empty;
                    this.SetEntityData(ref this.basePoint, ref this.baseVector, this.connectID, this.connectNo, this.trackerViewport, this.basePointNormal);
                }
                this.SetOperationMessage(this.selectPoint.Count);
            }
        }

        /// <summary>
        /// Opens the subset configuration dialog, starting from the current ID. On OK, a back-info
        /// entry is pushed and pending updates are flushed. The combo box is then rebuilt from all
        /// PartsSubSet entities, the returned ID is reselected and the saved subset order is
        /// reapplied. On cancel, only pending updates are cancelled.
        /// </summary>
        private void PartsSubSetConfigureButtonClick(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            uint partsSubSetID = this.panel.PartsSubSetID;
            if (this.PartsSubSetConfigure(ValleLia.Application.MainForm, ref partsSubSetID))
            {
                this.backInfoList.Add(new PipingCreateBackInfo());
                this.FlushUpdateEntities();
                this.selectPoint.SelectByEnter = false;
                this.panel.ClearPartsSubSetComboBox(true);
                DbEntities partsSubSets = this.FindEntities(typeof(Entities.Facility.PartsSubSet));
                this.panel.AddPartsSubSetComboBox(partsSubSets, this.panel.MaterialMode, false);
                this.panel.PartsSubSetID = partsSubSetID;
                PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
                partsSubSetOrder.Load(this.DocumentSettings);
                this.panel.SetPartsSubSetOrder(partsSubSetOrder);
            }
            else
            {
                this.CancelUpdateEntities();
                this.selectPoint.SelectByEnter = false;
            }
        }

        /// <summary>
        /// After the refrigerant size dialog, the panel's list is rebuilt. An existing but empty
        /// setting unchecks the size box, because there is nothing to pick. A null setting leaves
        /// the box as it is.
        /// </summary>
        private void RefrigerantPipeSizeConfigureButtonClick(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            this.RefrigerantSizeSettingConfigure(this.panel);
            this.panel.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting);
            if (this.RefrigerantSizeSetting != null && this.RefrigerantSizeSetting.Count == 0)
                this.panel.SizeCheckBoxChecked = false;
        }

        /// <summary>
        /// idArg starts at the current wiring material ID, or 0 when none is set, and the dialog
        /// may change it. On OK, the value box is cleared and refilled, with ArticleMarkSetting
        /// updated before the refill, and the returned ID is reselected.
        /// </summary>
        private void WiringMaterialConfigureButtonClick(object sender, EventArgs e)
        {
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            WiringMaterialInfo wiringMaterial = this.panel.WiringMaterial;
            uint idArg = 0;
            if (wiringMaterial != null)
                idArg = wiringMaterial.ID;
            if (this.WiringMaterialConfigure(ref idArg, true) == DialogResult.OK)
            {
                this.panel.ClearWiringMaterialValueBox();
                this.panel.ArticleMarkSetting = this.ArticleMarkSetting;
                this.panel.AddWiringMaterialValueBox();
                this.panel.WiringMaterialID = idArg;
            }
        }

        /// <summary>
        /// Rereads the size from the connected entity. noEntityData stays true for the duration, so
        /// any handlers triggered by the size changes skip recomputing entity data.
        /// </summary>
        private void ConnectSizeSelected(object sender, EventArgs e)
        {
            this.noEntityData = true;
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            Entities.Facility.FacilityEntity entity = (Entities.Facility.FacilityEntity)null;
            Entities.Facility.ContainerNode container = (Entities.Facility.ContainerNode)null;
            ChainedItem chainedItem = (ChainedItem)null;
            ChainedItem connectSearchChainedItem = (ChainedItem)null;
            // In connect-size mode, sizes come from the connected entity and do not count as user
            // edits.
            this.editSize = !this.panel.ConnectSizeMode;
            // When the first picked point hit no entity but an external search entity, and not in
            // tracker or branch mode, connectID and connectNo are refreshed from that point first.
            if (this.selectPoint.Count > 0 && !this.panel.IsTrackerOrBranch && (this.selectPoint[0].Entity == null && this.selectPoint[0].SearchExternalEntity != null))
                this.GetConnect(this.selectPoint[0], ref this.connectID, ref this.connectNo);
            this.GetEntityData(this.connectID, this.connectNo, this.basePoint, ref entity, ref chainedItem, ref container, ref connectSearchChainedItem);
            // basePointFlag is cleared only around SetEntitySizeData and then restored, so
            // base-point-dependent behaviour in that call is skipped without changing the
            // command's state.
            bool basePointFlag = this.basePointFlag;
            this.basePointFlag = false;
            this.SetEntitySizeData(entity, chainedItem, this.basePoint);
            this.basePointFlag = basePointFlag;
            this.noEntityData = false;
        }

        /// <summary>
        /// A manual size change invalidates sizes derived from flow or air volume and any pending
        /// shape change. It also recomputes the saddle flag, in startTypeChangeInfo when that is
        /// enabled and otherwise on the command.
        /// </summary>
        private void SizeTextChanged(object sender, EventArgs e)
        {
            this.isSetFlowVolume = false;
            this.isSetAirVolume = false;
            if (this.startTypeChangeInfo.Enabled)
            {
                this.startTypeChangeInfo.ChangeShapeType = "";
                this.startTypeChangeInfo.UseSaddle = this.GetSaddleFlag(this.connectID);
            }
            else
                this.SetUseSaddle(this.connectID);
            this.changeShapeType = "";
            if (this.panel != null)
                this.editSize = !this.panel.IsSelectedConnectSize();
        }

        /// <summary>
        /// In materialMode 0, if the layer's subset is a refrigerant pipe and differs from the
        /// panel's, the panel is switched to the layer's subset. Otherwise the purpose plan size of
        /// the current subset is reapplied to the size fields.
        /// </summary>
        private void SizeCheckBoxChanged(object sender, EventArgs e)
        {
            uint layerPartsSubSetId = this.GetLayerPartsSubSetID();
            Entities.Facility.PartsSubSet entity = this.FindEntity(layerPartsSubSetId) as Entities.Facility.PartsSubSet;
            if (this.materialMode == 0 && this.panel.PartsSubSetID != layerPartsSubSetId && (entity != null && entity.IsRefrigerantPipe()))
            {
                this.panel.PartsSubSetID = layerPartsSubSetId;
            }
            else
            {
                Entities.Facility.PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as Entities.Facility.PartsSubSet;
                if (partsSubSet != null)
                    this.panel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize(partsSubSet));
            }
        }

        /// <summary>
        /// Only a change made by the user sets editSingleDouble. Changes made by code still update
        /// the layer panel and alignment enablement.
        /// </summary>
        private void SingleModeChanged(object sender, UserOperationEventArgs e)
        {
            if (e.UserOperation)
                this.editSingleDouble = true;
            if (this.LayerPanel != null)
                this.LayerPanel.SingleMode = this.IsSingle();
            this.UpdateAlignmentPanelEnable();
        }

        /// <summary>
        /// Opens the measure bar at the page matching the subset. Ducts get the ductulator page and
        /// other non-refrigerant materials get the flow page. With no subset, no pipe parts folder,
        /// or a refrigerant pipe, the bar opens without a page.
        /// </summary>
        private void DuctulatorButtonClick(object sender, EventArgs e)
        {
            if (this.panel.PartsSubSetID != 0U)
            {
                Entities.Facility.PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as Entities.Facility.PartsSubSet;
                if (partsSubSet != null && partsSubSet.GetPipePartsFolder() != null)
                {
                    if (partsSubSet.IsDuct())
                    {
                        string str2 = "Main.HvacMeasureBar|Show|Ductulator";
                        ValleLia.Application.MainForm.OnCommand(str2);
                        return;
                    }
                    if (!partsSubSet.IsRefrigerantPipe())
                    {
                        string str2 = "Main.HvacMeasureBar|Show|FlowMeasure";
                        ValleLia.Application.MainForm.OnCommand(str2);
                        return;
                    }
                }
            }
            string str = "Main.HvacMeasureBar|Show";
            ValleLia.Application.MainForm.OnCommand(str);
        }

        private void FlangeButtonClick(object sender, EventArgs e)
        {
            this.editFlangType = true;
        }

        private void DisplayLevelButtonClick(object sender, EventArgs e)
        {
            this.editDisplayLevel = true;
        }

        /// <summary>
        /// Toggles eyedropper mode. The prompt format string gets the current material message
        /// inserted as its argument.
        /// </summary>
        private void SpoitButtonClick(object sender, EventArgs e)
        {
            if (this.panel.SpoitButtonChecked)
            {
                this.CancelSpuit();
                this.panel.SpoitButtonChecked = false;
            }
            else
            {
                string str = "参照する{0}を選択します";
                this.StartSpuit(string.Format(str, (object)this.GetMaterialMessage()));
                this.panel.SpoitButtonChecked = true;
            }
        }

        private void NoPartsSubSetRefrigerantPipeSelected(object sender, EventArgs e)
        {
            ValleLia.Application.Message.Error("指定された冷媒の材料が見つかりませんでした。");
        }

        /// <summary>
        /// Rereads the height from the connected entity and moves the base point. The old basePoint
        /// is kept so keepPoint can be shifted by the same offset. For example, a base moving from
        /// z 2400 to 2700 shifts keepPoint by (0,0,300).
        /// </summary>
        private void ConnectHeightSelected(object sender, EventArgs e)
        {
            this.noEntityData = true;
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            Math.Point point = this.basePoint;
            Entities.Facility.FacilityEntity entity = (Entities.Facility.FacilityEntity)null;
            Entities.Facility.ContainerNode container = (Entities.Facility.ContainerNode)null;
            ChainedItem chainedItem = (ChainedItem)null;
            ChainedItem connectSearchChainedItem = (ChainedItem)null;

            // In connect-height mode, the height comes from the connection and does not count as a
            // user edit.
            this.editHeight = !this.settingPanel.ConnectHeightMode;
            if (this.selectPoint.Count > 0 && !this.panel.IsTrackerOrBranch && (this.selectPoint[0].Entity == null && this.selectPoint[0].SearchExternalEntity != null))
                this.GetConnect(this.selectPoint[0], ref this.connectID, ref this.connectNo);
            this.GetEntityData(this.connectID, this.connectNo, this.basePoint, ref entity, ref chainedItem, ref container, ref connectSearchChainedItem);
            this.SetEntityHeightData(entity, chainedItem, container);
            this.SetBasePoint(this.basePoint, this.baseVector);
            if (this.keepPoint != null && this.keepPoint.Viewport != null)
            {
                Math.Point vector = ValleLia.Math.Point.ZVector;
                // In a view whose normal is the Z axis, the keep point is left where it is and is
                // not shifted.
                if (!this.keepPoint.Viewport.Normal.IsParallel(vector))
                {
                    Math.Point p2 = this.basePoint - point;
                    this.keepPoint.Point = this.keepPoint.Point + p2;
                }
            }
            noEntityData = false;
        }

        /// <summary>
        /// throwHeightChanged suppresses this handler while heights are set from code. The
        /// connection height is reread only when the base point's normal is vertical.
        /// </summary>
        private void HeightTextChanged(object sender, EventArgs e)
        {
            if (this.throwHeightChanged)
                return;
            this.editHeight = !this.settingPanel.IsSelectedConnectHeight();
            this.heightCoercionUpdateFlag = false;
            if (this.basePointNormal.IsParallel(Math.Point.ZVector))
                this.ConnectHeightSelected(sender, e);
            // The preview is rebuilt only while the select-point step is active. The slope, bend
            // and insulation handlers below follow the same rule.
            if (this.SelectItem == this.selectPoint)
                this.ResetEntity();
        }

        private void SlopeChanged(object sender, UserOperationEventArgs e)
        {
            if (e.UserOperation)
                this.editSlope = true;
            if (this.SelectItem != this.selectPoint)
                return;
            this.ResetEntity();
        }

        private void BendTextChanged(object sender, EventArgs e)
        {
            if (this.SelectItem != this.selectPoint)
                return;
            this.ResetEntity();
        }

        private void InsulationAndFlowPanelChanged(object sender, EventArgs e)
        {
            if (this.SelectItem != this.selectPoint)
                return;
            this.ResetEntity();
        }

        /// <summary>
        /// Decides whether an alignment change should move the base point. By default it does so
        /// unless the height was edited by hand. In a viewport whose base axis is not Z: a Cell
        /// connected with negative connectNo always updates, a vertical direction never does, and
        /// other directions update only if CanTilt accepts the slope ratio. For example, baseVector
        /// (3,4,5) gives 5/5 = 1.
        /// </summary>
        private void VerticalAlignmentChanged(object sender, EventArgs e)
        {
            bool update = !this.editHeight;
            if (this.keepPoint != null)
            {
                var viewport = this.keepPoint.Viewport;
                if (viewport != null && (viewport.BaseAxis != Math.View.Axis.Z))
                {
                    if (this.connectNo < 0 && this.FindEntity(this.connectID) is Entities.Facility.Cell)
                        update = true;
                    else if (this.baseVector.IsParallel(Math.Point.ZVector))
                        update = false;
                    else
                        update = Movement.CanTilt(this.baseVector.Z / this.baseVector.LengthXY());
                }
            }
            if (!update)
                return;

            // Same reread-and-move sequence as ConnectHeightSelected, except that keepPoint is
            // shifted whatever the viewport normal is.
            this.noEntityData = true;
            Math.Point point = this.basePoint;
            this.CancelUpdateEntities();
            this.selectPoint.SelectByEnter = false;
            Entities.Facility.FacilityEntity entity = (Entities.Facility.FacilityEntity)null;
            Entities.Facility.ContainerNode container = (Entities.Facility.ContainerNode)null;
            ChainedItem chainedItem1 = (ChainedItem)null;
            ChainedItem chainedItem2 = (ChainedItem)null;
            this.editHeight = !this.settingPanel.ConnectHeightMode;
            if (this.selectPoint.Count > 0 && !this.panel.IsTrackerOrBranch && (this.selectPoint[0].Entity == null && this.selectPoint[0].SearchExternalEntity != null))
                this.GetConnect(this.selectPoint[0], ref this.connectID, ref this.connectNo);
            this.GetEntityData(this.connectID, this.connectNo, this.basePoint, ref entity, ref chainedItem2, ref container, ref chainedItem1);
            this.SetEntityHeightData(entity, chainedItem2, container);
            this.SetBasePoint(this.basePoint, this.baseVector);
            if (this.keepPoint != null)
            {
                Math.Point p = this.basePoint - point;
                Math.Point point2 = this.keepPoint.Point + p;
                this.keepPoint.Point = point2;
            }
            this.noEntityData = false;
        }

        private void RouteBaseChanged(object sender, EventArgs e)
        {
            this.SetBasePoint(this.basePoint, this.baseVector);
        }

        private void AlignmentChanged(object sender, EventArgs e)
        {
            this.ResetEntity();
        }

        private void BaseFloorChanged(object sender, EventArgs e)
        {
            this.ResetEntity();
            this.SetPlanBaseHeight();
        }

        /// <summary>
        /// The plan height is written to the panel before the preview is rebuilt. The base-floor
        /// handling then runs as for a floor change.
        /// </summary>
        private void UpDownPanelChanged(object sender, EventArgs e)
        {
            double height = this.GetPlanHeight();
            this.SetPanelHeight(height);
            this.ResetEntity();
            this.Context_BaseFloorChanged(sender, e);
        }
    }
}
