/*
 * Restores and saves the piping creation panel's settings through the shared Parameters store.
 * Each key is a fixed prefix plus, where used, a material suffix (Pipe, Duct or Elec from
 * materialMode) and a ".Plan" suffix in plan mode. AcquireParameters reads drop-down sizes,
 * collapsed categories, mode flags and combo selections into the controls, then calls
 * AcquireSizeParameters. UpdateParameters writes the same values back under matching keys and
 * calls UpdateSizeParameters unless NotSaveSize is set. Sizes start from category defaults and are
 * either snapped to a listed size or set directly, depending on the category.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FacilitySize = ValleLia.Entities.FacilityItems.Size;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreatePanel: UserControl, ICommandChildPanel, IMoveFocusByEnterKey {

        #region Public Method

        /// <summary>
        /// フラグの状態を取得し、各パネルを設定する
        /// </summary>
        public virtual void AcquireParameters() {
            // Reads every setting from Parameters into the controls; each key read here must match
            // the key UpdateParameters writes, or the saved value falls back to its default.
            // Example: in plan mode with materialMode 1, the single mode key becomes
            // CmdPanel.General.SingleSelectPanel.SingleMode.Duct.Plan.
            int index;
            int nDropWidth;
            int nDropHeight;
            StringCollection strCollection;
            string strPanelKey;
            string strPlan;
            SingleModeFlag singleModeDefault;

            // 部材の配管材別取得
            string materialType;
            // Any materialMode other than 0 or 1 maps to Elec, so an unexpected value still gives
            // a usable key suffix; UpdateParameters repeats this same mapping.
            switch (materialMode) {
                case 0:
                    materialType = "Pipe";
                    break;
                case 1:
                    materialType = "Duct";
                    break;
                default:
                    materialType = "Elec";
                    break;
            }

            // 部材サイズ種類（規格）一覧の設定
            nDropWidth = Parameters.GetDots("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetDropW." + materialType, 340, true);
            nDropHeight = Parameters.GetDots("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetDropH." + materialType, 370, true);
            // The drop size is applied only when both dimensions are positive, so a stored zero or
            // negative in either one leaves the combo box's current drop size in place.
            if (nDropWidth > 0 && nDropHeight > 0) {
                this.partsSubSetComboBox.SetDropSize(new Size(nDropWidth, nDropHeight));
            }

            // 折りたたみ状態取得
            strCollection = new StringCollection();
            int i;
            // Collapsed category names are stored as a count plus one indexed entry per name, e.g.
            // Count 2 with entries SubsetCollapse.0.Pipe and SubsetCollapse.1.Pipe; a missing
            // count reads as 0 and gives an empty list.
            int iCount = Parameters.GetInt32("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetCollapse.Count." + materialType, 0);
            for (i = 0; i < iCount; i += 1) {
                string category = Parameters.GetString("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetCollapse." + i + "." + materialType, "");
                // Empty entries and repeated names are skipped, so the collection handed to the
                // combo box holds each non-empty name at most once.
                if (!string.IsNullOrEmpty(category) && !strCollection.Contains(category)) {
                    strCollection.Add(category);
                }
            }
            this.partsSubSetComboBox.SetCollapseNames(strCollection);

            // Stays empty outside plan mode, so the plain keys are used; in plan mode every key
            // that appends strPlan reads a separate .Plan copy of the setting.
            strPlan = "";
            // 平面図の場合
            if (this.planMode) {
                strPlan = ".Plan";

                // フラグ一覧
                strPanelKey = "CmdPanel.General.SingleSelectPanel.SingleMode";
                // In plan mode the fallback single mode is Single, read from the plan-suffixed
                // general key; it serves only as the default for the material-specific read
                // further down.
                singleModeDefault = Parameters.GetEnum(strPanelKey + strPlan, SingleModeFlag.Single);	// デフォルト：Single

                // フラグ一覧
                strPanelKey = "CmdPanel.Facility.VerticalPipingCreatePanel.";
                // The prefix for the plan-only settings depends on drawingMode: the
                // PipingCreatePanel prefix for MODE_STANDARD, the VerticalPipingCreatePanel prefix
                // otherwise.
                if (drawingMode == MODE_STANDARD) {
                    strPanelKey = "CmdPanel.Facility.PipingCreatePanel.";
                }

                // サイズ決定
                string strName = "PurposeSize";
                SizeCheckBoxChecked = Parameters.GetBoolean(strPanelKey + strName + strPlan, false);

                // 部材別平面図規格値種類（読込）
                if (comboBoxWithHeadlinePlanSubset.Items != null && comboBoxWithHeadlinePlanSubset.Items.Count > 0) {
                    string defaultSubset = "矩形ダクト";
                    string strPanelKeyRoot = "PlanSubset";
                    // Assigning Text selects a matching item if there is one. When the stored name
                    // matches none, SelectedIndex stays negative and the first item is chosen
                    // instead; SetPartsSubSetByPlanSubSet is not called here in that case.
                    comboBoxWithHeadlinePlanSubset.Text = Parameters.GetString(strPanelKey + strPanelKeyRoot + strPlan, defaultSubset);
                    if (comboBoxWithHeadlinePlanSubset.SelectedIndex < 0) {
                        comboBoxWithHeadlinePlanSubset.SelectedIndex = 0;
                    } else {
                        // 平面図規格値部材種類に対応した部材を立面図規格値種類に登録
                        SetPartsSubSetByPlanSubSet();
                    }
                }
            } else {
                strPanelKey = "CmdPanel.General.SingleSelectPanel.SingleMode";
                // Outside plan mode the fallback is Auto, read from the key with no suffix at all.
                singleModeDefault = Parameters.GetEnum(strPanelKey, SingleModeFlag.Auto);					// デフォルト：Auto
                // notChangeConnectSizeMode is true only while the size check box is forced on, so
                // code that reads it during that assignment sees it set; it is cleared right
                // after.
                notChangeConnectSizeMode = true;
                sizeCheckBox.Checked = true;
                notChangeConnectSizeMode = false;
            }

            //
            // 部材の取得
            //
            strPanelKey = "CmdPanel.General.SingleSelectPanel.SingleMode." + materialType;
            // The material-specific key overrides the default read above; e.g. Elec in plan mode
            // reads SingleMode.Elec.Plan and falls back to singleModeDefault.
            SingleMode = Parameters.GetEnum(strPanelKey + strPlan, singleModeDefault);

            // 面見切り品
            strPanelKey = "CmdPanel.General.PipingCreatePanel.FlangeVector";
            // The stored number is used directly as the selected index, 0 by default.
            this.sideCoverVectorComboBox.SelectedIndex = Parameters.GetInt32(strPanelKey + strPlan, 0);
            // 寸法参照
            strPanelKey = "CmdPanel.Facility.PipingCreatePanel.ConnectSize";
            ConnectSizeMode = Parameters.GetBoolean(strPanelKey + strPlan, false);
            // 垂直の回転方向
            strPanelKey = "CmdPanel.Facility.PipingCreateSubSetPanel.Rev";
            this.reverseVerticalVectorCheckBox.Checked = Parameters.GetBoolean(strPanelKey + strPlan, false);
            // ラック両面
            if (this.rackBothSidescheckBox.Visible == true) {
                // A hidden rack both-sides box is forced unchecked rather than restored;
                // UpdateParameters likewise writes this flag only while the box is visible.
                strPanelKey = "CmdPanel.Facility.PipingCreateSubSetPanel.RackBothSides";
                this.rackBothSidescheckBox.Checked = Parameters.GetBoolean(strPanelKey + strPlan, false);
            } else {
                this.rackBothSidescheckBox.Checked = false;
            }
            // フランジ種類
            strPanelKey = "CmdPanel.Facility.PipingCreatePanel.FlangeType";
            // The material type is appended with no separator, e.g.
            // CmdPanel.Facility.PipingCreatePanel.FlangeTypePipe.Plan.
            FlangeType = Parameters.GetEnum<FacilityEntity.FlangeTypeFlag>(
                strPanelKey + materialType + strPlan, FacilityEntity.FlangeTypeFlag.None);
            // Elupボックス線表示
            strPanelKey = "CmdPanel.Facility.PipingCreatePanel.ElBeamDisplayLevel";
            // This key takes the material suffix but never the plan suffix, so plan and non-plan
            // modes share one value.
            ElBeamDisplayLevel = Parameters.GetEnum<FacilityEntity.DisplayLevelFlag>(
                        strPanelKey + materialType, FacilityEntity.DisplayLevelFlag.Normal);
            // 目的マーク表示の有無
            strPanelKey = "CmdPanel.Facility.PipingCreatePanel.PurposeMarkHide";
            // Neither the material nor the plan suffix is used here, so one value serves every
            // material and mode.
            PurposeMarkHide = Parameters.GetBoolean(strPanelKey, false);
            // 配線材
            if (wiringMaterialValueBox.Items != null && wiringMaterialValueBox.Items.Count > 0) {
                // Read only when the wiring list has items; UpdateParameters writes these settings
                // when the box is visible instead.
                string defautWiringMaterialValue;
                defautWiringMaterialValue = "";
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.WiringMaterial";
                wiringMaterialValueBox.Text = Parameters.GetString(strPanelKey, defautWiringMaterialValue);
                // If the stored or default text matches no item, SelectedIndex is negative and the
                // first item is selected.
                if (wiringMaterialValueBox.SelectedIndex < 0) {
                    wiringMaterialValueBox.SelectedIndex = 0;
                }
                // ドロップダウンウインドウのサイズ
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.WiringMaterialDropW";
                // Width and height default to 0 and are stored without material or plan suffix.
                WiringMaterialDropSize.Width = Parameters.GetInt32(strPanelKey, 0);
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.WiringMaterialDropH";
                WiringMaterialDropSize.Height = Parameters.GetInt32(strPanelKey, 0);
            }
            // ラック・被覆種別
            if (rackCoverTypeComboBox.Items != null && rackCoverTypeComboBox.Items.Count > 0) {
                // Restored only when the list has items; the key carries the material suffix and
                // defaults to NoCover.
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.RackCoverType";
                RackCoverType = Parameters.GetEnum<ElRackParts.RackCoverTypes>(strPanelKey + materialType, ElRackParts.RackCoverTypes.NoCover);
            }

            // サイズの取得
            AcquireSizeParameters(strPlan);
        }

        /// <summary>
        /// フラグの状態を書き込む
        /// </summary>
        public virtual void UpdateParameters() {
            // 部材の配管材別取得
            string materialType;
            // Writes the panel's state back to Parameters under the keys AcquireParameters reads;
            // this mapping of materialMode to Pipe, Duct or Elec must stay identical to the one
            // there.
            switch (materialMode) {
                case 0:
                    materialType = "Pipe";
                    break;
                case 1:
                    materialType = "Duct";
                    break;
                default:
                    materialType = "Elec";
                    break;
            }

            // 部材サイズ種類（規格）一覧の設定
            Size cItemsDropSize = this.partsSubSetComboBox.GetDropSize();
            // SetDots stores the current drop size whether or not it is positive;
            // AcquireParameters ignores non-positive values on read.
            Parameters.SetDots("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetDropW." + materialType, cItemsDropSize.Width);
            Parameters.SetDots("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetDropH." + materialType, cItemsDropSize.Height);

            // 折りたたみ状態設定
            StringCollection strCollection = this.partsSubSetComboBox.GetCollapseNames();
            // The count is written first, then one entry per index. A later save with fewer names
            // leaves the higher-index entries in the store, but they are never read back because
            // reading stops at the stored count.
            Parameters.set_Int32("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetCollapse.Count." + materialType, strCollection.Count);
            int i;
            for (i = 0; i < strCollection.Count; i += 1) {
                Parameters.set_String("CmdPanel.Facility.PipingCreateSubSetPanel." + "SubsetCollapse." + i + "." + materialType, strCollection[i]);
            }

            // Stays empty unless planMode is set, so the size and flag keys below get the same
            // suffix as when they were read.
            string strPlan;
            strPlan = "";

            // The purpose size flag and plan subset text are written only in plan mode; outside
            // plan mode AcquireParameters forces the size check box on instead of reading a value.
            if (this.planMode) {
                string strPanelKey;

                // 平面図の場合
                strPlan = ".Plan";

                // フラグ一覧
                strPanelKey = "CmdPanel.Facility.VerticalPipingCreatePanel.";
                if (drawingMode == MODE_STANDARD) {
                    strPanelKey = "CmdPanel.Facility.PipingCreatePanel.";
                }

                // サイズ決定
                {
                    string strName;
                    strName = "PurposeSize";
                    Parameters.set_Boolean(strPanelKey + strName + strPlan, SizeCheckBoxChecked);
                }

                // 部材別平面図規格値種類（書込）
                {
                    string strName;
                    strName = "PlanSubset";
                    Parameters.set_String(strPanelKey + strName + strPlan, comboBoxWithHeadlinePlanSubset.Text);
                }
            }

            // サイズの転送
            if (this.NotSaveSize == false) {
                // サイズパラメータの決定
                UpdateSizeParameters(strPlan);
            }

            // 寸法参照
            if (this.NotSaveSize == false && this.NotSaveConnectSizeMode == false) {
                // Connect size mode is saved only when neither NotSaveSize nor
                // NotSaveConnectSizeMode is set; otherwise the previously stored value is kept.
                bool bValue;
                string strPanelKey;
                bValue = ConnectSizeMode;
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.ConnectSize";
                Parameters.set_Boolean(strPanelKey + strPlan, bValue);
            }

            string flangeVectorPanelName;
            // 面見切り品
            flangeVectorPanelName = "CmdPanel.General.PipingCreatePanel.FlangeVector";
            // The selected index is stored as it is, including -1 when nothing is selected.
            Parameters.set_Int32(flangeVectorPanelName + strPlan, this.sideCoverVectorComboBox.SelectedIndex);

            // フラグの決定
            string strPanelName = "CmdPanel.General.SingleSelectPanel.SingleMode." + materialType;
            // Only the material-specific key is written; the general SingleMode key that supplies
            // the default on read is left unchanged.
            Parameters.SetValue<SingleModeFlag>(strPanelName + strPlan, SingleMode);
            // 垂直の回転方向
            {
                string strPanelKey;
                strPanelKey = "CmdPanel.Facility.PipingCreateSubSetPanel.Rev";
                Parameters.set_Boolean(strPanelKey + strPlan, this.reverseVerticalVectorCheckBox.Checked);
            }
            // ラック両面
            if (this.rackBothSidescheckBox.Visible == true) {
                // Skipped while the box is hidden, so the stored value survives; on read, a hidden
                // box is forced unchecked.
                string strPanelKey;
                strPanelKey = "CmdPanel.Facility.PipingCreateSubSetPanel.RackBothSides";
                Parameters.set_Boolean(strPanelKey + strPlan, this.rackBothSidescheckBox.Checked);
            }
            // フランジ種類
            {
                string strPanelKey;
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.FlangeType";
                // The material suffix follows the prefix with no separator, matching the read in
                // AcquireParameters.
                Parameters.SetValue<FacilityEntity.FlangeTypeFlag>(strPanelKey + materialType + strPlan, FlangeType);
            }
            // Elupボックス線表示
            {
                string strPanelKey;
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.ElBeamDisplayLevel";
                // No plan suffix, matching the read.
                Parameters.SetValue<FacilityEntity.DisplayLevelFlag>(strPanelKey + materialType, ElBeamDisplayLevel);
            }
            // 配線材
            if (this.wiringMaterialValueBox.Visible == true) {
                {
                    string strPanelKey;
                    // Written only when the wiring box is visible, whereas the read depends on the
                    // list having items.
                    strPanelKey = "CmdPanel.Facility.PipingCreatePanel.WiringMaterial";
                    Parameters.set_String(strPanelKey, this.wiringMaterialValueBox.Text);
                }
                // ドロップダウンウインドウのサイズ
                {
                    string strPanelKey;
                    strPanelKey = "CmdPanel.Facility.PipingCreatePanel.WiringMaterialDropW";
                    Parameters.set_Int32(strPanelKey, WiringMaterialDropSize.Width);
                    strPanelKey = "CmdPanel.Facility.PipingCreatePanel.WiringMaterialDropH";
                    Parameters.set_Int32(strPanelKey, WiringMaterialDropSize.Height);
                }
            }
            // ラック・被覆種別
            if (rackCoverTypeComboBox.Visible == true) {
                string strPanelKey;
                // Gated on visibility here, rather than on the list being non-empty as in the
                // read.
                strPanelKey = "CmdPanel.Facility.PipingCreatePanel.RackCoverType";
                Parameters.SetValue<ElRackParts.RackCoverTypes>(strPanelKey + materialType, RackCoverType);
            }

            // GC.KeepAlive keeps this panel reachable up to this point; it has no other effect on
            // the values written.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンボボックスの移動順を登録する
        /// </summary>
        /// <param name="list">リスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            // サイズ１コンボボックス
            list.Add(this.size1ComboBox, 0);
            // サイズ２コンボボックス
            list.Add(this.size2ComboBox, 0);
            // サイズ３コンボボックス
            list.Add(this.size3ComboBox, 0);

            // The three size combo boxes are registered in this order, all under group 0;
            // KeepAlive only keeps the panel reachable up to here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// フラグの状態を取得し、各パネルを設定する（サイズ関係）
        /// </summary>
        public void AcquireSizeParameters(string strPlan) {
            // Without a size type there is no key or default to work from, so nothing is changed.
            if (string.IsNullOrEmpty(sizeType) == true) {
                GC.KeepAlive(this);
                return;
            }

            // 初期値
            double size1Value;
            double size2Value;
            double size3Value;

            string strPanelKey;
            if (this.drawingMode == MODE_STANDARD) {
                // Stored sizes are kept per drawing mode and per size type, e.g.
                // CmdPanel.General.PipingCreatePanel.SizeType.<sizeType>.Plan in plan mode.
                strPanelKey = "CmdPanel.General.PipingCreatePanel.SizeType." + this.sizeType + strPlan;
            } else {
                // 立面の場合は別処理
                strPanelKey = "CmdPanel.General.VerticalPipingCreatePanel.SizeType." + this.sizeType + strPlan;
            }

            // General default: 50 for the first size and 0 for the others, kept when no category
            // branch below replaces them.
            size1Value = 50.0;
            size2Value = 0.0;
            size3Value = 0.0;

            // The category checks run in order and the first match sets the defaults; a sizeType
            // that matches none reaches the final else branch.
            if (FacilitySize.IsCopperRefrigerantPipeCategory(this.sizeType) == true) {
                size1Value = 15.9;
            } else if (FacilitySize.IsRefrigerantPipe2Category(this.sizeType) == true) {
                size1Value = 15.9;
                size2Value = 9.5;
            } else if (FacilitySize.IsRefrigerantPipe3Category(this.sizeType) == true) {
                size1Value = 19.1;
                size2Value = 15.9;
                size3Value = 9.5;
            } else if (FacilitySize.IsRectDuctCategory(this.sizeType) == true) {
                size1Value = 800.0;
                size2Value = 500.0;
            } else if (FacilitySize.IsSpiralDuctCategory(this.sizeType) == true ||
                FacilitySize.IsCircleDuctCategory(this.sizeType) == true ||
                FacilitySize.IsVinylDuctCategory(this.sizeType) == true) {
                size1Value = 200.0;
            } else if (FacilitySize.IsElPipeThickCategory(this.sizeType) == true) {
                size1Value = 28.0;
            } else if (FacilitySize.IsElPipeThinCategory(this.sizeType) == true) {
                size1Value = 25.0;
            } else if (FacilitySize.IsElFlexibleFreeSizePipeCategory(this.sizeType) == true) {
                size1Value = 40.0;
            } else if (FacilitySize.IsElFlexibleFixSizePipeCategory(this.sizeType) == true) {
                size1Value = 28.0;
            } else if (FacilitySize.IsElRackCategory(this.sizeType) == true) {
                size1Value = 400.0;
                // For racks the second default depends on RackBothSides: 150 when it is set, 70
                // otherwise.
                size2Value = this.RackBothSides ? 150.0 : 70.0;
            } else if (FacilitySize.IsElDuctCategory(this.sizeType) == true) {
                size1Value = 400.0;
                size2Value = 200.0;
            } else if (FacilitySize.IsElLacewayCategory(this.sizeType) == true) {
                size1Value = 40.0;
                size2Value = 30.0;
            } else if (FacilitySize.IsElBusductCategory(this.sizeType) == true) {
                string makerType;

                // The busduct defaults depend on the maker type from the size table; an unlisted
                // maker keeps 50 and 0.
                makerType = Application.SizeTable.BusductMakerType;
                if (makerType == "KYTEC") {
                    size1Value = 100.0;
                    size2Value = 310.0;
                } else if (makerType == "SCHNEIDER") {
                    size1Value = 149.0;
                    size2Value = 412.0;
                } else if (makerType == "NEGUROSU") {
                    size1Value = 100.0;
                    size2Value = 305.0;
                }

                if (this.drawingMode == MODE_STANDARD) {
                    // Busduct keys also carry the maker type and PartsSubSetID, so each maker and
                    // subset keeps its own sizes; this replaces the key built above.
                    strPanelKey = "CmdPanel.General.PipingCreatePanel.SizeType." + makerType + "." + this.sizeType + strPlan + "." + this.PartsSubSetID;
                } else {
                    strPanelKey = "CmdPanel.General.VerticalPipingCreatePanel.SizeType." + makerType + "." + this.sizeType + strPlan + "." + this.PartsSubSetID;
                }

                // When the busduct combo is shown and a subset is selected, that subset's first
                // busduct size becomes the default, or 100 by 110 if its list is null or empty;
                // this overrides the maker defaults.
                if (sizeBusductComboBox.Visible == true) {
                    var item = partsSubSetComboBox.SelectedObject as PartsSubSet;
                    if (item != null) {
                        var blist = item.GetBusductSizeList();
                        size1Value = 100.0;
                        size2Value = 110.0;
                        if (blist != null && blist.Count > 0) {
                            size1Value = blist[0].Width;
                            size2Value = blist[0].Height;
                        }
                    }
                }
            } else {
                string defaultValue;
                // When the size list lacks the item "50", the default comes from the list: the
                // second item if there are two or more, else the first. Example: items 15, 20, 25
                // give 20; an empty list keeps 50.
                defaultValue = "50";
                if (this.size1ComboBox.Items.Contains(defaultValue) == false) {
                    if (this.size1ComboBox.Items.Count > 0) {
                        if (this.size1ComboBox.Items.Count >= 2) {
                            size1Value = StringConvert.ToDouble(this.size1ComboBox.Items[1].ToString());
                        } else {
                            size1Value = StringConvert.ToDouble(this.size1ComboBox.Items[0].ToString());
                        }
                    }
                }
            }
            // Stored values win over every default; with both rack sides set, a separate
            // .BothSides.Size2 key is used, so each rack layout keeps its own second size.
            size1Value = Parameters.GetDouble(strPanelKey + ".Size1", size1Value);
            if (RackBothSides == true) {
                size2Value = Parameters.GetDouble(strPanelKey + ".BothSides.Size2", size2Value);
            } else {
                size2Value = Parameters.GetDouble(strPanelKey + ".Size2", size2Value);
            }
            size3Value = Parameters.GetDouble(strPanelKey + ".Size3", size3Value);

            // Categories outside this list have their values snapped to a listed size with
            // FindNearSize. Rect duct, rack, El duct, laceway, busduct and free-size flexible pipe
            // take the value as it is.
            if (FacilitySize.IsRectDuctCategory(this.sizeType) == false &&
                FacilitySize.IsElRackCategory(this.sizeType) == false &&
                FacilitySize.IsElDuctCategory(this.sizeType) == false &&
                FacilitySize.IsElLacewayCategory(this.sizeType) == false &&
                FacilitySize.IsElBusductCategory(this.sizeType) == false &&
                FacilitySize.IsElFlexibleFreeSizePipeCategory(this.sizeType) == false) {

                if (this.size1ComboBox.Visible == true || this.sizeRefrigerantPipeComboBox.Visible == true) {
                    // A size is left untouched only when connect size is selected, the size check
                    // box is checked and SameAsMainControl names this size (1, 2 or 3); in every
                    // other case it is replaced.
                    if (IsSelectedConnectSize() == false || this.SameAsMainControl != 1 || this.SizeCheckBoxChecked == false) {
                        this.Size1 = FindNearSize(this.size1ComboBox, size1Value);
                    }
                }
                if (this.size2ComboBox.Visible == true || this.sizeRefrigerantPipeComboBox.Visible == true) {
                    if (IsSelectedConnectSize() == false || this.SameAsMainControl != 2 || this.SizeCheckBoxChecked == false) {
                        this.Size2 = FindNearSize(this.size2ComboBox, size2Value);
                    }
                }
                if (this.size3ComboBox.Visible == true || this.sizeRefrigerantPipeComboBox.Visible == true) {
                    if (IsSelectedConnectSize() == false || this.SameAsMainControl != 3 || this.SizeCheckBoxChecked == false) {
                        this.Size3 = FindNearSize(this.size3ComboBox, size3Value);
                    }
                }
            } else {
                // Runs before the assignments so the size boxes' lists are swapped into the
                // orientation the category expects; the values themselves are put in as read.
                SwapSize1ToSize2(this.sizeType, size1Value, size2Value);
                // Size1 is protected by connect size and the size check box without regard to
                // SameAsMainControl; Size2 and Size3 are always set when their boxes are visible.
                if (size1ComboBox.Visible == true) {
                    if (IsSelectedConnectSize() == false || this.SizeCheckBoxChecked == false) {
                        this.Size1 = size1Value;
                    }
                }
                if (size2ComboBox.Visible == true) {
                    this.Size2 = size2Value;
                }
                if (size3ComboBox.Visible == true) {
                    this.Size3 = size3Value;
                }
                if (sizeBusductComboBox.Visible == true) {
                    // With the busduct combo shown, both sizes are set regardless of the connect
                    // size state.
                    this.Size1 = size1Value;
                    this.Size2 = size2Value;
                }
            }
            // 冷媒管のサイズ
            SetRefrigerantPipSize();

            // Busductのサイズ
            SetBusductSize();

            // ラック・被覆（ボックス）・配線ダクトのチェックボックスT16
            if (IsTrackerOrBranch == false) {
                // T16 is restored only for rect, spiral and circle duct types that are not rect
                // cardboard, and only when IsTrackerOrBranch is false. It is read from the size
                // key with a .T16 suffix and defaults to false.
                if (FacilitySize.IsRectDuctCategory(this.sizeType) == true ||
                    FacilitySize.IsSpiralDuctCategory(this.sizeType) == true ||
                    FacilitySize.IsCircleDuctCategory(this.sizeType) == true) {
                    if (FacilitySize.IsRectCardboardDuctCategory(this.SizeType) == false) {
                        checkBoxT16.Checked = Parameters.GetBoolean(strPanelKey + ".T16", false);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 平面図規格サイズ一覧よりフラグの状態を取得し、各パネルを設定する
        /// </summary>
        public void AcquireSizeParametersByPlanSize(FacilitySize size) {
            // Applies a plan-size entry's values to the controls, with the same snapping and
            // connect-size rules as AcquireSizeParameters but using the entry's category, no
            // stored values and no size swap; a null entry changes nothing.
            double size1Value = default(double), size2Value = default(double), size3Value = default(double);
            if (size != null) {
                // Get fills the three values through ref parameters, which start at 0.
                size.Get(ref size1Value, ref size2Value, ref size3Value);
                if (FacilitySize.IsRectDuctCategory(size.Category) == false &&
                    FacilitySize.IsElRackCategory(size.Category) == false &&
                    FacilitySize.IsElDuctCategory(size.Category) == false &&
                    FacilitySize.IsElLacewayCategory(size.Category) == false &&
                    FacilitySize.IsElBusductCategory(size.Category) == false &&
                    FacilitySize.IsElFlexibleFreeSizePipeCategory(size.Category) == false) {
                    if (this.size1ComboBox.Visible == true || this.sizeRefrigerantPipeComboBox.Visible == true) {
                        if (IsSelectedConnectSize() == false || this.SameAsMainControl != 1 || this.SizeCheckBoxChecked == false) {
                            this.Size1 = FindNearSize(this.size1ComboBox, size1Value);
                        }
                    }
                    if (this.size2ComboBox.Visible == true || this.sizeRefrigerantPipeComboBox.Visible == true) {
                        if (IsSelectedConnectSize() == false || this.SameAsMainControl != 2 || this.SizeCheckBoxChecked == false) {
                            this.Size2 = FindNearSize(this.size2ComboBox, size2Value);
                        }
                    }
                    if (this.size3ComboBox.Visible == true || this.sizeRefrigerantPipeComboBox.Visible == true) {
                        if (IsSelectedConnectSize() == false || this.SameAsMainControl != 3 || this.SizeCheckBoxChecked == false) {
                            this.Size3 = FindNearSize(this.size3ComboBox, size3Value);
                        }
                    }
                } else {
                    // Direct assignment as in AcquireSizeParameters, without the busduct combo
                    // case.
                    if (size1ComboBox.Visible == true) {
                        if (IsSelectedConnectSize() == false || this.SizeCheckBoxChecked == false) {
                            this.Size1 = size1Value;
                        }
                    }
                    if (size2ComboBox.Visible == true) {
                        this.Size2 = size2Value;
                    }
                    if (size3ComboBox.Visible == true) {
                        this.Size3 = size3Value;
                    }
                }
                // 冷媒管のサイズ
                SetRefrigerantPipSize();
            }
        }

        /// <summary>
        /// フラグの状態を書き込む（サイズ関係）
        /// </summary>
        public void UpdateSizeParameters(string strPlan) {
            // 初期値
            if (IsSelectedConnectSize() == false && string.IsNullOrEmpty(this.sizeType) == false) {
                // Nothing is written while connect size is selected or sizeType is empty, so the
                // store keeps its previous sizes.
                double size1Value;
                double size2Value;
                double size3Value;
                string strPanelKey;
                size1Value = this.Size1;
                size2Value = this.Size2;
                size3Value = this.Size3;
                if (this.drawingMode == MODE_STANDARD) {
                    strPanelKey = "CmdPanel.General.PipingCreatePanel.SizeType." + this.sizeType + strPlan;
                } else {
                    // 立面の場合は別処理
                    strPanelKey = "CmdPanel.General.VerticalPipingCreatePanel.SizeType." + this.sizeType + strPlan;
                }
                // Busduct keys add the maker type and end with busductSubsetID after the plan
                // suffix.
                if (FacilitySize.IsElBusductCategory(this.sizeType) == true) {
                    string makerType;
                    makerType = Application.SizeTable.BusductMakerType;
                    if (drawingMode == MODE_STANDARD) {
                        strPanelKey = "CmdPanel.General.PipingCreatePanel.SizeType." + makerType + "." + this.sizeType + strPlan + "." + this.busductSubsetID;
                    } else {
                        strPanelKey = "CmdPanel.General.VerticalPipingCreatePanel.SizeType." + makerType + "." + this.sizeType + strPlan + "." + this.busductSubsetID;
                    }
                }
                // A size is written when its own combo is visible, or when the refrigerant combo
                // is visible and its selected item passes ContainsRefrigerantSize.
                if (this.size1ComboBox.Visible == true || (this.sizeRefrigerantPipeComboBox.Visible == true && ContainsRefrigerantSize(GetSelectRefrigerantSizeItem()) == true)) {
                    Parameters.set_Double(strPanelKey + ".Size1", size1Value);
                }
                if (this.size2ComboBox.Visible == true || (this.sizeRefrigerantPipeComboBox.Visible == true && ContainsRefrigerantSize(GetSelectRefrigerantSizeItem()) == true)) {
                    // The second size goes to .BothSides.Size2 when RackBothSides is set, matching
                    // the key AcquireSizeParameters reads.
                    if (RackBothSides == true) {
                        Parameters.set_Double(strPanelKey + ".BothSides.Size2", size2Value);
                    } else {
                        Parameters.set_Double(strPanelKey + ".Size2", size2Value);
                    }
                }
                if (this.size3ComboBox.Visible == true || (this.sizeRefrigerantPipeComboBox.Visible == true && ContainsRefrigerantSize(GetSelectRefrigerantSizeItem()) == true)) {
                    Parameters.set_Double(strPanelKey + ".Size3", size3Value);
                }
                if (sizeBusductComboBox.Visible == true) {
                    // When the busduct combo is shown, both sizes are written regardless of the
                    // checks above.
                    Parameters.set_Double(strPanelKey + ".Size1", size1Value);
                    Parameters.set_Double(strPanelKey + ".Size2", size2Value);
                }
                // ラック・被覆（ボックス）・配線ダクトのチェックボックスT16
                if (this.checkBoxT16.Visible == true && this.checkBoxT16.Enabled == true) {
                    // T16 is saved only while its box is visible and enabled, so a disabled box
                    // leaves the stored flag unchanged.
                    Parameters.set_Boolean(strPanelKey + ".T16", this.checkBoxT16.Checked);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// フラグの状態を書き込む（平面図規格サイズ一覧）
        /// </summary>
        public void UpdateSizeParametersByPlanSize(string category, double size1, double size2, double size3) {
            // An empty category yields no key, so nothing is written.
            if (string.IsNullOrEmpty(category) == true) {
                GC.KeepAlive(this);
                return;
            }
            // Starting from null means the plan-suffixed key is used exactly when planMode is set.
            // Example: standard mode, planMode set, category C gives
            // CmdPanel.General.PipingCreatePanel.SizeType.C.Plan.
            string strPanelKey = null;
            string strPlan;
            if (drawingMode == MODE_STANDARD) {
                if (!planMode) {
                    strPanelKey = "CmdPanel.General.PipingCreatePanel.SizeType." + category;
                }
                if (string.IsNullOrEmpty(strPanelKey)) {
                    strPlan = ".Plan";
                    strPanelKey = "CmdPanel.General.PipingCreatePanel.SizeType." + category + strPlan;
                }
            } else {
                if (!planMode) {
                    strPanelKey = "CmdPanel.General.VerticalPipingCreatePanel.SizeType." + category;
                }
                if (string.IsNullOrEmpty(strPanelKey)) {
                    strPlan = ".Plan";
                    strPanelKey = "CmdPanel.General.VerticalPipingCreatePanel.SizeType." + category + strPlan;
                }
            }
            // All three sizes are written together, but only when the selected refrigerant size
            // item passes ContainsRefrigerantSize; otherwise nothing is stored.
            if (ContainsRefrigerantSize(GetSelectRefrigerantSizeItem()) == true) {
                Parameters.set_Double(strPanelKey + ".Size1", size1);
                Parameters.set_Double(strPanelKey + ".Size2", size2);
                Parameters.set_Double(strPanelKey + ".Size3", size3);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 平面図規格サイズ一覧よりフラグの状態を書き込む
        /// </summary>
        public void UpdateSizeParametersByPlanSize(FacilitySize size) {
            // Unpacks the entry's sizes and category and delegates to the string overload; a null
            // entry writes nothing.
            double size1Value = default(double), size2Value = default(double), size3Value = default(double);
            if (size != null) {
                size.Get(ref size1Value, ref size2Value, ref size3Value);
                UpdateSizeParametersByPlanSize(size.Category, size1Value, size2Value, size3Value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ラジオボタンを隠す
        /// </summary>
        public void HideSingleMode() {
            // Hides the three mode radio buttons and the help icon; SingleMode keeps its current
            // value.
            this.doubleRadioButton.Visible = false;
            this.singleRadioButton.Visible = false;
            this.autoRadioButton.Visible = false;
            this.helpIcon1.Visible = false;
            GC.KeepAlive(this);
        }

        public void SetAutoSingleModeText(string text) {
            // An empty or null text hides the Auto option and its help icon, and turns an Auto
            // mode into Double so no hidden option stays selected. A non-empty text shows them and
            // turns Double into Auto. Single is not changed either way.
            if (string.IsNullOrEmpty(text) == true) {
                this.autoRadioButton.Text = "";
                this.autoRadioButton.Visible = false;
                this.helpIcon1.Visible = false;
                if (this.SingleMode == SingleModeFlag.Auto) {
                    this.SingleMode = SingleModeFlag.Double;
                }
            } else {
                this.autoRadioButton.Text = text;
                this.autoRadioButton.Visible = true;
                this.helpIcon1.Visible = true;
                if (this.SingleMode == SingleModeFlag.Double) {
                    this.SingleMode = SingleModeFlag.Auto;
                }
            }
        }

        /// <summary>
        /// フランジＧ可変ラジオボタンを押したとき
        /// </summary>
        public void EnabledNeckType(bool value) {
            // The plan suffix must match the one AcquireParameters used, so the save and reload
            // below use the same keys.
            string strPlan;
            // 平面図の場合は、PlanをつけてReadする
            strPlan = "";
            if (this.planMode) {
                strPlan = ".Plan";
            }

            // Enabling saves the current sizes before the size controls are disabled; the save
            // checks the size boxes' visibility, not their enabled state.
            if (value) {
                this.UpdateSizeParameters(strPlan);
                this.partsSubSetComboBox.Enabled = false;
                this.comboBoxWithHeadlinePlanSubset.Enabled = false;
                this.sizeCheckBox.Enabled = false;
                this.size1ComboBox.Enabled = false;
                // The refrigerant combo and its button always follow size1's enabled state.
                this.sizeRefrigerantPipeComboBox.Enabled = this.size1ComboBox.Enabled;
                this.refrigerantPipeSizeflatButton.Enabled = this.size1ComboBox.Enabled;
                this.size2ComboBox.Enabled = false;
                this.size3ComboBox.Enabled = false;
            } else if (!this.partsSubSetComboBox.Enabled) {
                // Reached only when value is false and the subset combo is disabled, as after an
                // earlier call with true; otherwise a false call does nothing.
                this.partsSubSetComboBox.Enabled = true;
                this.comboBoxWithHeadlinePlanSubset.Enabled = true;
                this.sizeCheckBox.Enabled = true;
                // Size1 stays disabled while a purpose size is selected; size2 and size3 follow it
                // unless connect size is selected, which keeps them disabled.
                this.size1ComboBox.Enabled = !IsSelectedPurposeSize();
                this.sizeRefrigerantPipeComboBox.Enabled = this.size1ComboBox.Enabled;
                this.refrigerantPipeSizeflatButton.Enabled = this.size1ComboBox.Enabled;
                if (IsSelectedConnectSize() == true) {
                    this.size2ComboBox.Enabled = false;
                    this.size3ComboBox.Enabled = false;
                }
                else {
                    this.size2ComboBox.Enabled = this.size1ComboBox.Enabled;
                    this.size3ComboBox.Enabled = this.size1ComboBox.Enabled;
                }
                // Sizes are reloaded after the controls are re-enabled, bringing back the values
                // the earlier call saved.
                this.AcquireSizeParameters(strPlan);
            }
        }
        public bool IsEnabledSize2ComboBox() {
            bool value;
            // Returns the second size box's current enabled state; IsEnabledSize3ComboBox below
            // does the same for the third box.
            value = this.size2ComboBox.Enabled;
            GC.KeepAlive(this);
            return value;
        }
        public bool IsEnabledSize3ComboBox() {
            bool value;
            value = this.size3ComboBox.Enabled;
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// サイズ２ComboBoxが見えるか
        /// </summary>
        public bool IsVisibleSize2ComboBox() {
            bool value;
            // Returns the second size box's Visible property as it stands at the time of the call.
            value = this.size2ComboBox.Visible;
            GC.KeepAlive(this);
            return value;
        }
        #endregion

    }
}
