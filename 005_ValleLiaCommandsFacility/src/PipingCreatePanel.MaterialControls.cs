/*
 * Fills, reads and mirrors the material controls of this panel: the parts subset tree combo, the
 * cable material list, the size and busduct size combos, and the electrical material buttons.
 * AddPartsSubSetComboBox filters database entities by a numeric material mode, hands the kept
 * subsets to the parts subset combo, then calls SetPlanSubset. SetElectricMaterial first puts
 * visibility and layout back to a base state and then adjusts it for the given mode. The CopyTo
 * methods push this panel's control state onto controls passed in by the caller. SetBusductSize
 * sets the IsHSelectBusduct flag that GetBusductSize reads to order width and height, and the swap
 * methods exchange the item lists of size1ComboBox and size2ComboBox for rack, duct and laceway
 * categories.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
#pragma warning disable CS1591 // 公開されている型またはメンバーのドキュメント コメントがありません

    /// <summary>
    /// 機材作成エリアのユーザーコントロール
    /// </summary>
    public partial class PipingCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
#pragma warning restore CS1591 // 公開されている型またはメンバーのドキュメント コメントがありません

#pragma warning disable CS1591 // 公開されている型またはメンバーのドキュメント コメントがありません

        /// <summary>
        /// パーツサブセットリストの全削除
        /// </summary>
        public void ClearPartsSubSetComboBox(bool clearSelectedPath)
        {
            // Clearing removes the items only; passing true also calls SelectFirstObject on the
            // now empty list to reset its selection.
            partsSubSetComboBox.Items.Clear();

            if (clearSelectedPath)
            {
                partsSubSetComboBox.SelectFirstObject();
            }

            // GC.KeepAlive keeps this panel reachable by the garbage collector up to this point;
            // most methods below end with the same call.
            GC.KeepAlive(this);
        }

        public void ClearPartsSubSetComboBox()
        {
            // The parameterless overload passes false, so SelectFirstObject is not called.
            ClearPartsSubSetComboBox(false);
        }

        /// <summary>
        /// パーツサブセットをパーツサブセットリストに追加
        /// </summary>
        /// <param name="entities">パーツサブセット</param>
        /// <param name="checkMaterialMode">材料モード(0:配管、1:ダクト、2:ラック、3:ディーフ、4:レースウェイ、5:バスダクト、7:指定なし)</param>
        /// <param name="isSelectFirstObject">先頭オブジェクトの選択設定</param>
        public void AddPartsSubSetComboBox(DbEntities entities, int checkMaterialMode, bool isSelectFirstObject)
        {

            // A null entity set leaves the combo box, the event flag and the plan subset
            // untouched.
            if (entities != null)
            {
                // Keys are short subset keys and values the PartsSubSet objects; the whole
                // dictionary becomes the combo box's item set.
                Dictionary<string, object> itemSortedList = new Dictionary<string, object>();
                // The flag stays raised while items and selection change, including during
                // SetPlanSubset, and is lowered only at the end, so code that reads it can tell
                // these changes from a user's selection.
                notEventPartsSubSetSelectedChanged = true;
                bool isBusduct = false;

                foreach (DbEntity entity in entities.Values)
                {

                    PartsSubSet parts = entity as PartsSubSet;
                    if (parts != null)
                    { 
                        // Mode filter: 1 keeps only ducts; 2, 3, 4, 5, 6 and 8 each keep one
                        // electrical kind; 7 keeps any of those six electrical kinds; 0 keeps only
                        // pipes. The empty branches accept the entity and fall through to the key
                        // step; an entity matching no active test is skipped.
                        if (checkMaterialMode == 1)
                        {
                            if (!parts.IsDuct())
                            {
                                continue;
                            }
                        }
                        else if((checkMaterialMode == 2 || checkMaterialMode == 7 )&& parts.IsElRack())
                        {
                        }
                        else if((checkMaterialMode == 3 || checkMaterialMode == 7 ) && parts.IsElDuct())
                        {
                        }
                        else if((checkMaterialMode == 4 || checkMaterialMode == 7 ) && parts.IsElLaceway())
                        {
                        }
                        else if((checkMaterialMode == 5 || checkMaterialMode == 7 ) && parts.IsElBusduct())
                        {
                        }
                        else if((checkMaterialMode == 6 || checkMaterialMode == 7 ) && parts.IsElPipe())
                        {
                        }
                        else if((checkMaterialMode == 8 || checkMaterialMode == 7 ) && parts.IsElCablePipe())
                        {
                        }
                        else if((checkMaterialMode == 0 ) && parts.IsPipe())
                        {
                        }
                        else
                        {
                            continue;
                        }

                        string key = parts.GetSubsetShortKey();

                        if (!itemSortedList.ContainsKey(key))
                        {
                            itemSortedList.Add(key, parts);
                        }
                        else
                        {
                            // Duplicate short keys get a numbered suffix: if "A" is taken, the
                            // next becomes "A(1)", then "A(2)". Once "A" and "A(1)" through
                            // "A(99)" are all used, further entities with that key are left out.
                            for (int i = 1; i < 100; i++)
                            {
                                string newKey = key + "(" + i + ")";
                                if (!itemSortedList.ContainsKey(newKey))
                                {
                                    itemSortedList.Add(newKey, parts);
                                    break;
                                }
                            }
                        }


                        // The flag is rewritten for every accepted entity, so the value given to
                        // the combo box is that of the last entity kept; it is true for busduct or
                        // rack subsets.
                        if(parts.IsElBusduct() || parts.IsElRack())
                        {
                            isBusduct = true;
                        }
                        else
                        {
                            isBusduct = false;
                        }

                    }
                }

                // IsBusduct is assigned before Items, so it already holds the new value when the
                // items are set.
                partsSubSetComboBox.IsBusduct = isBusduct;
                partsSubSetComboBox.Items = itemSortedList;

                if (isSelectFirstObject)
                {
                    partsSubSetComboBox.SelectFirstObject();
                }

                // SetPlanSubset runs after the new items and optional first selection are in place
                // and while the event flag is still raised.
                this.SetPlanSubset();

                notEventPartsSubSetSelectedChanged = false;
            }
        }

        /// <summary>
        /// パーツサブセットをパーツサブセットリストに追加
        /// </summary>
        /// <param name="entities">パーツサブセット</param>
        public void AddPartsSubSetComboBox(DbEntities entities)
        {
            // Uses the panel's current materialMode and always selects the first object.
            this.AddPartsSubSetComboBox(entities, this.materialMode, true);
        }

        /// <summary>
        /// パーツサブセットをパーツサブセットリストに追加(配管とダクトで排他的)
        /// </summary>
        /// <param name="entities">パーツサブセットエンティティ</param>
        public void ResetPartsSubSetComboBox(DbEntities entities)
        {
            // Toggles between pipe mode 0 and duct mode 1; any other mode also becomes 0. The new
            // mode is stored in the field, so later one-argument calls to AddPartsSubSetComboBox
            // use it as well.
            if (this.materialMode == 0)
            {
                this.materialMode = 1;
            }
            else
            {
                this.materialMode = 0;
            }

            AddPartsSubSetComboBox(entities);
        }

        /// <summary>
        /// ケーブル材料のリストを削除
        /// </summary>
        public void ClearWiringMaterialValueBox()
        {
            wiringMaterialValueBox.Items.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ケーブル材料のリストを追加
        /// </summary>
        public void AddWiringMaterialValueBox()
        {

            // The candidates from ArticleMarkSetting.MaterialCandidate are appended, not replacing
            // the list, so ClearWiringMaterialValueBox is needed first to avoid doubled entries.
            List<object> items = ArticleMarkSetting.MaterialCandidate.GetCableItems();
            wiringMaterialValueBox.Items.AddRange(items);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// サイズからパーツサブセットを設定
        /// </summary>
        /// <param name="size">サイズ</param>
        public void SetPartsSubSet(Size size)
        {
            // A null size leaves the selection as it is; otherwise its category picks a subset
            // path through SetPartsSubSetbySizeCategory.
            if (size != null)
            {
                SetPartsSubSetbySizeCategory(size.Category);

            }
            GC.KeepAlive(this);

        }

        /// <summary>
        /// 平面サブセット選択を指定
        /// </summary>
        /// <param name="index">選択するインデックス</param>
        public void SetPlanPartsSubSelectedIndex(int index)
        {

            comboBoxWithHeadlinePlanSubset.SelectedIndex = index;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// プラン図用板厚参照チェックボックス状態を設定
        /// </summary>
        /// <param name="value">チェック状態</param>
        public void SetPlanSizeCheckBox(bool value)
        {
            // Outside plan mode the call is ignored and the check box keeps its state.
            if (planMode)
            {
                sizeCheckBox.Checked = value;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// SizeCheckBoxを別のコントロールに設定する
        /// </summary>
        /// <param name="checkBox">設定先のコントロール</param>
        public void CopyToSizeCheckBox(CheckBox checkBox)
        {
            // Checked is taken from the SizeCheckBoxChecked property rather than directly from
            // sizeCheckBox.Checked.
            checkBox.Visible = this.sizeCheckBox.Visible;
            checkBox.Enabled = this.sizeCheckBox.Enabled;
            checkBox.Checked = this.SizeCheckBoxChecked;
            GC.KeepAlive(this);

        }

        /// <summary>
        /// Size1ComboBoxを別のコントロールに設定する
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        public void CopyToSize1ComboBox(ValueBox comboBox)
        {
            // The target's items are cleared and refilled one by one in the same order; Text is
            // copied after the items are in place.
            comboBox.Items.Clear();
            foreach (var item in this.size1ComboBox.Items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.Enabled = this.size1ComboBox.Enabled;
            comboBox.Visible = this.size1ComboBox.Visible;
            comboBox.Text = this.size1ComboBox.Text;

            int width = this.size1ComboBox.Width;
            // The 3 is scaled by DpiHelper.ToDevice, so the narrowing grows with the display
            // scaling.
            comboBox.Width = width - DpiHelper.ToDevice(3); // サイズが一致すると左にはみ出る
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Size2ComboBoxを別のコントロールに設定する
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        public void CopyToSize2ComboBox(ValueBox comboBox)
        {
            // Same copy as CopyToSize1ComboBox, applied to size2ComboBox.
            comboBox.Items.Clear();
            foreach (var item in this.size2ComboBox.Items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.Enabled = this.size2ComboBox.Enabled;
            comboBox.Visible = this.size2ComboBox.Visible;
            comboBox.Text = this.size2ComboBox.Text;

            int width = this.size2ComboBox.Width;
            comboBox.Width = width - DpiHelper.ToDevice(3); // サイズが一致すると左にはみ出る
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Size3ComboBoxを別のコントロールに設定する
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        public void CopyToSize3ComboBox(ValueBox comboBox)
        {
            // Same copy as CopyToSize1ComboBox, applied to size3ComboBox.
            comboBox.Items.Clear();
            foreach (var item in this.size3ComboBox.Items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.Enabled = this.size3ComboBox.Enabled;
            comboBox.Visible = this.size3ComboBox.Visible;
            comboBox.Text = this.size3ComboBox.Text;

            int width = this.size3ComboBox.Width;
            comboBox.Width = width - DpiHelper.ToDevice(3); // サイズが一致すると左にはみ出る
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 冷媒配管サイズ設定を設定
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        /// <param name="flatButton">サイズ計算コントロール</param>
        public void CopyToSizeRefrigerantPipeComboBox(ValueBox comboBox, FlatButton flatButton)
        {
            // Besides items, state and text, this copies the drop-down width and whether the
            // refrigerant pipe size button is shown.
            comboBox.Items.Clear();
            foreach (var item in this.sizeRefrigerantPipeComboBox.Items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.Enabled = this.sizeRefrigerantPipeComboBox.Enabled;
            comboBox.Visible = this.sizeRefrigerantPipeComboBox.Visible;
            comboBox.Text = this.sizeRefrigerantPipeComboBox.Text;
            comboBox.DropDownWidth = this.sizeRefrigerantPipeComboBox.DropDownWidth;
            flatButton.Visible = this.refrigerantPipeSizeflatButton.Visible;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バスダクト選択を設定
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        public void CopyToSizeBusductComboBox(ValueBox comboBox)
        {
            // Unlike the size combo copies, no width adjustment is made here.
            comboBox.Items.Clear();
            foreach (var item in this.sizeBusductComboBox.Items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.Enabled = this.sizeBusductComboBox.Enabled;
            comboBox.Visible = this.sizeBusductComboBox.Visible;
            comboBox.Text = this.sizeBusductComboBox.Text;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// PartsSubSetComboBoxを別のコントロールに設定する
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        public void CopyToPartsSubSetComboBox(ObjectTreeComboBox comboBox)
        {
            // Items is assigned as a whole rather than item by item as in the ValueBox copies, and
            // the selection is carried over by SelectedPath, not by index.
            comboBox.AddUpperName = this.partsSubSetComboBox.AddUpperName;
            comboBox.Items = this.partsSubSetComboBox.Items;
            comboBox.TreeViewNodeSorter = this.partsSubSetComboBox.TreeViewNodeSorter;
            comboBox.SelectedPath = this.partsSubSetComboBox.SelectedPath;
            comboBox.Visible = this.partsSubSetComboBox.Visible;
            comboBox.Enabled = this.partsSubSetComboBox.Enabled;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// PlanPartsSubsetComboBoxを別のコントロールに設定する
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        public void CopyToPlanPartsSubSetComboBox(ValueBox comboBox)
        {
            // The selection is copied by index after refilling, so it points at the same entry as
            // long as both lists hold the same items in the same order.
            comboBox.Items.Clear();
            foreach (var item in this.comboBoxWithHeadlinePlanSubset.Items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.SelectedIndex = this.comboBoxWithHeadlinePlanSubset.SelectedIndex;
            comboBox.Visible = this.comboBoxWithHeadlinePlanSubset.Visible;
            comboBox.Enabled = this.comboBoxWithHeadlinePlanSubset.Enabled;
            GC.KeepAlive(this);

        }

        /// <summary>
        /// ケーブル材料値を設定する
        /// </summary>
        /// <param name="comboBox">設定先のコントロール</param>
        public void CopyToWiringMaterialValueBox(ValueBox comboBox)
        {
            // Same pattern as the plan subset copy: items refilled, then selection copied by
            // index.
            comboBox.Items.Clear();
            foreach (var item in this.wiringMaterialValueBox.Items)
            {
                comboBox.Items.Add(item);
            }
            comboBox.SelectedIndex = this.wiringMaterialValueBox.SelectedIndex;
            comboBox.Visible = this.wiringMaterialValueBox.Visible;
            comboBox.Enabled = this.wiringMaterialValueBox.Enabled;
            GC.KeepAlive(this);
       }

        /// <summary>
        /// WHChangeButtonを別のコントロールに設定する
        /// </summary>
        /// <param name="flatButton">設定先のコントロール</param>
        public void CopyToWhChangeButton(FlatButton flatButton)
        {
            // Only visibility is mirrored.
            flatButton.Visible = this.whChangeButton.Visible;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// DuctulatorButtonが表示され有効かどうか取得する
        /// </summary>
        /// <returns>表示され有効かどうかを示すValue(有効時:TRUE、無効または非表示:FALSE)</returns>
        public bool IsDuctulatorButtonEnabled()
        {
            // A hidden button counts as not enabled, whatever its Enabled value.
            if (!this.ductulatorButton.Visible)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool enabled = this.ductulatorButton.Enabled;
            GC.KeepAlive(this);
            return enabled;
        }

        /// <summary>
        /// ケーブルのサイズが０かどうかを取得する
        /// </summary>
        /// <returns>TRUEは0</returns>
        public bool IsElCableZeroSize()
        {

            // A hidden cable material box gives false; when shown, a missing material or one with
            // OutSize 0 gives true and any other OutSize gives false.
            if (!wiringMaterialValueBox.Visible)
            {
                GC.KeepAlive(this);
                return false;
            }

            var wire = this.WiringMaterial;
            if (wire != null)
            {
                if(wire.OutSize != 0)
                {
                    return false;
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 電気材料に応じてＵＩを設定する
        /// </summary>
        /// <param name="materialMode">材料モード(0:配管、1:ダクト、2:ラック、3:ディーフ、4:レースウェイ、5:バスダクト)</param>
        public void SetElectricMaterial( int materialMode )
        {
            // ＵＩ調整

            this.labelElBeamDisplayLevel.Visible = false;
            // Every call first returns the controls to a base layout: beam buttons, rack cover,
            // subset and wiring controls hidden, cable and size1 controls shown. The mode branches
            // then change only what differs, so the result does not depend on the previous mode.
            this.buttonElBeamNormal.Visible = false;
            this.buttonElBeamSimple.Visible = false;
            this.buttonElBeamMoreSimple.Visible = false;

            this.rackCoverTypeComboBox.Visible = false;
            this.partsSubSetLabel.Visible = false;
            this.partsSubSetComboBox.Visible = false;
            this.wiringMaterialValueBox.Visible = false;
            this.wiringMaterialConfigureButton.Visible = false;
            this.flatButtonCableSelect.Visible = true;
            this.labelCable.Visible = true;
            this.flatButtonCableCalc.Visible = true;
            this.size1ComboBox.Visible = true;
            this.size1Label.Visible = true;

            this.sideCoverVectorComboBox.Visible = false;

            // The keep fields hold the base positions and widths; restoring them undoes the shifts
            // and narrowing that an earlier rack call applied.
            this.partsSubSetLabel.Location = new System.Drawing.Point(this.partsSubSetLabel.Location.X , this.keepPartsSubSetLabelLocationY  );
            this.partsSubSetComboBox.Location = new System.Drawing.Point(this.partsSubSetComboBox.Location.X, this.keepPartsSubSetComboBoxLocationY);
            this.partsSubSetComboBox.Width = this.keepPartsSubSetComboBoxWidth;
            this.labelCable.Location = new System.Drawing.Point(this.keepLabelCableLocationX, this.labelCable.Location.Y);
            this.labelCable.Width = this.keepLabelCableWidth;
            this.spoitButton.Location = new System.Drawing.Point(this.spoitButton.Location.X, this.keepSpoitButtonLocationY);

            // Modes other than 2, 5 and 6 reach the last branch, which hides the cable select
            // button, cable label and calc button; mode 8 is handled again after this chain.
            if ( materialMode == 2 ) // ラック
            {
                // ＵＩ調整
                this.partsSubSetLabel.Visible = true;
                this.partsSubSetComboBox.Visible = true;

                this.labelElBeamDisplayLevel.Visible = true;
                this.buttonElBeamNormal.Visible = true;
                this.buttonElBeamSimple.Visible = true;
                this.buttonElBeamMoreSimple.Visible = true;

                ValleLia.Application.ToolTip.Set(this.buttonElBeamNormal, "桁の表現", "２本線", 2);
                ValleLia.Application.ToolTip.Set(this.buttonElBeamSimple, "桁の表現", "１本線", 2);
                ValleLia.Application.ToolTip.Set(this.buttonElBeamMoreSimple, "桁の表現", "なし", 2);

                // The calc button is placed to the right of whChangeButton by the width w: with
                // size2 right at 200, whChangeButton left 210 and right 240, w is 40 and x is 250,
                // on size2ComboBox's row.
                int w = this.whChangeButton.Right - this.size2ComboBox.Right;
                int x = this.whChangeButton.Left + w;
                this.flatButtonCableCalc.Location = new System.Drawing.Point(x, this.size2ComboBox.Top);

                // The cover type combo appears only when drawingMode is 0.
                if (drawingMode == 0)
                {
                    this.rackCoverTypeComboBox.Visible = true;
                }


                // リセット
                this.flatButtonCableSelect.Top = this.spoitButton.Top;
                // Order matters: the spoit button's old Top is given to the cable button and label
                // before the spoit button moves up to the subset combo's row.
                this.labelCable.Top = this.spoitButton.Top;
                this.spoitButton.Top = this.partsSubSetComboBox.Top;

                // The subset combo and its label both move down by the combo's height, so they
                // stay aligned.
                this.partsSubSetComboBox.Location = new System.Drawing.Point(this.partsSubSetComboBox.Location.X, this.partsSubSetComboBox.Location.Y + this.partsSubSetComboBox.Height );
                this.partsSubSetLabel.Location = new System.Drawing.Point(this.partsSubSetLabel.Location.X, this.partsSubSetLabel.Location.Y + this.partsSubSetComboBox.Height );


                // Integer division runs first: a 250-pixel combo gives 250 / 20 = 12, times 12 =
                // 144, so the width drops to a multiple of 12 near three fifths.
                this.partsSubSetComboBox.Width = this.partsSubSetComboBox.Width  / 20 * 12;
                this.labelCable.Location = new System.Drawing.Point(this.partsSubSetComboBox.Location.X + this.partsSubSetComboBox.Width , this.labelCable.Location.Y);
                int w2 = this.partsSubSetComboBox.Right;
                // The cable label starts at the narrowed combo's right edge and takes the room
                // left before the cable select button minus a scaled 3: with panel width 400,
                // combo right 200 and button width 30, the label gets 400 - 200 - 30 - 3 = 167 at
                // 100% scaling.
                int x2 = this.Width - w2 - this.flatButtonCableSelect.Width - DpiHelper.ToDevice(3);
                this.labelCable.Width = x2;

                // UpdateCables runs once the rack layout is set, as SetCables also does after
                // storing new cables.
                this.UpdateCables();

            }
            else if ( materialMode == 5 ) // バスダクト
            {

                // ＵＩ調整

                this.flatButtonCableSelect.Visible = false;
                // Busduct hides all cable controls and places the side cover combo directly under
                // the subset combo's bottom edge.
                this.labelCable.Visible = false;
                this.flatButtonCableCalc.Visible = false;

                this.partsSubSetLabel.Visible = true;
                this.partsSubSetComboBox.Visible = true;

                this.sideCoverVectorComboBox.Visible = true;
                this.sideCoverVectorComboBox.Location = new System.Drawing.Point(this.sideCoverVectorComboBox.Location.X, this.partsSubSetComboBox.Bottom);
                
                
            }
            else if ( materialMode == 6 ) // 機中管
            {
                // ＵＩ調整
                this.partsSubSetLabel.Visible = true;
                this.partsSubSetComboBox.Visible = true;

                // 差込管径からケーブルの計算ボタンの位置を実施
                int w = this.size1ComboBox.Right;
                // With w equal to size1ComboBox.Right, x is 0, so y is size2Label.Left and the
                // calc button sits there on size1ComboBox's row.
                int x = this.size1ComboBox.Right - w;
                int y = this.size2Label.Left + x;
                this.flatButtonCableCalc.Location = new System.Drawing.Point(y, this.size1ComboBox.Top);

                // Same row swap as in rack mode, without shifting or narrowing the subset combo.
                this.flatButtonCableSelect.Top = this.spoitButton.Top;
                this.labelCable.Top = this.spoitButton.Top;
                this.spoitButton.Top = this.partsSubSetComboBox.Top;

                this.UpdateCables();

            }
            else
            {
                this.flatButtonCableSelect.Visible = false;
                this.labelCable.Visible = false;
                this.flatButtonCableCalc.Visible = false;
            }


            // Mode 8 runs after the chain, so its cable controls stay hidden from the else branch
            // while the wiring box and configure button replace size1; the selection handler is
            // called directly with null sender and args to apply the current selection.
            if (materialMode == 8) // 配電線
            {
                this.wiringMaterialValueBox.Visible = true;
                this.wiringMaterialConfigureButton.Visible = true;
                this.size1ComboBox.Visible = false;
                this.size1Label.Visible = false;
                this.wiringMaterialValueBox_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// ケーブル値取得
        /// </summary>
        /// <returns>ケーブル値</returns>
        public List<WiringMaterialInfo> GetWireMaterials()
        {

            // Null cables give an empty list; otherwise the WiringMaterialInfo of each tuple is
            // taken in order and the string part is dropped.
            List<WiringMaterialInfo> result = new List<WiringMaterialInfo>();
            var cablesInfo = this.cables;
            if (cablesInfo != null)
            {
                foreach (var cable in cablesInfo)
                {
                    result.Add(cable.Item1);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ケーブルの値をラベルに表示して、型番を保持しておく 
        /// </summary>
        /// <param name="cables">ケーブルの値と型番</param>
        public void SetCables(List< Tuple<WiringMaterialInfo, string>> cables)
        {
            // The list is kept by reference and the label refreshed at once; GetCables returns
            // this same stored list, which may be null.
            this.cables = cables;
            this.UpdateCables();
            

        }

        /// <summary>
        /// ケーブルの値を返す
        /// </summary>
        /// <returns>ケーブルの値と型番</returns>
        public List<Tuple<WiringMaterialInfo, string>> GetCables()
        {

            return cables;

        }


        /// <summary>
        /// バスダクトサイズ選択
        /// </summary>
        public void SetBusductSize()
        {
            // Nothing happens while the busduct combo is hidden or the current sizeType is not a
            // busduct category.
            if (!this.sizeBusductComboBox.Visible)
            {
                GC.KeepAlive(this);
                return;
            }

            if (!ValleLia.Entities.FacilityItems.Size.IsElBusductCategory(this.sizeType))
            {
                GC.KeepAlive(this);
                return;
            }


            // Items are checked in order and the first that qualifies is selected: one without
            // BusductSizeInfo qualifies when IsSelectedConnectSize returns true, one with info
            // qualifies when its width and height equal Size1 and Size2 in either order.
            if (this.sizeBusductComboBox.Items != null &&
                this.sizeBusductComboBox.Items.Count > 0)
            {

                for (int i = 0; i < this.sizeBusductComboBox.Items.Count; i++)
                {
                    var b = this.sizeBusductComboBox.Items[i] as BusductSizeItem;
                    if (b != null)
                    {
                        if (b.BusductSizeInfo == null && this.IsSelectedConnectSize())
                        {
                            this.sizeBusductComboBox.SelectedIndex = i;
                            GC.KeepAlive(this);
                            return;
                        }

                        if (b.BusductSizeInfo != null &&
                            ((b.BusductSizeInfo.Width == this.Size1 && b.BusductSizeInfo.Height == this.Size2) ||
                            (b.BusductSizeInfo.Width == this.Size2 && b.BusductSizeInfo.Height == this.Size1)))
                        {
                            // Only this selection is made with notEventBusductSelectedChanged
                            // raised; the connect-size selection above and the index 1 selection
                            // below leave it lowered.
                            this.notEventBusductSelectedChanged = true;
                            this.sizeBusductComboBox.SelectedIndex = i;
                            this.notEventBusductSelectedChanged = false;

                            // Orientation is recorded for GetBusductSize: with info width 200 and
                            // height 100, Size1 100 and Size2 200 match the reversed order, so
                            // IsHSelectBusduct becomes true and GetBusductSize later writes 100,
                            // 200.
                            if (b.BusductSizeInfo.Width == this.Size2 && b.BusductSizeInfo.Height == this.Size1)
                            {
                                this.IsHSelectBusduct = true;
                            }
                            else
                            {
                                this.IsHSelectBusduct = false;
                            }

                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
            }

            // 既存サイズなし、アンカーサイズなしの場合
            this.sizeBusductComboBox.SelectedIndex = 1;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バスダクトサイズ取得
        /// </summary>
        /// <param name="size">Size情報</param>
        /// <returns>TRUEは取得成功で取得できない場合はFALSE</returns>
        public bool GetBusductSize(Size size)
        {
            // False when the selection is not a BusductSizeItem or carries no size info; size is
            // then left unchanged.
            var b = this.sizeBusductComboBox.SelectedItem as BusductSizeItem;
            if (b == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (b.BusductSizeInfo == null)
            {
                return false;
            }

            // IsHSelectBusduct decides the order of the two values given to size.Set, height first
            // when true.
            if (IsHSelectBusduct)
            {
                size.Set(new double[] { b.BusductSizeInfo.Height, b.BusductSizeInfo.Width });
            }
            else
            {
                size.Set(new double[] { b.BusductSizeInfo.Width, b.BusductSizeInfo.Height });
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// サイズコンボボックスの置き換えが必要なパーツサブセットであるかどうかを取得する
        /// </summary>
        /// <param name="sizeType">サイズコード</param>
        /// <returns>TRUEは置き換えが必要</returns>
        public bool IsSwapSizeCategory(string sizeType)
        {
            bool needsSwap = false;
            // Rack, duct and laceway categories need the swap whatever the sizes; this is the test
            // used when SwapSize1ToSize2 is told to skip the size check.
            if (ValleLia.Entities.FacilityItems.Size.IsElRackCategory(sizeType) || ValleLia.Entities.FacilityItems.Size.IsElDuctCategory(sizeType) || ValleLia.Entities.FacilityItems.Size.IsElLacewayCategory(sizeType))
            {
                needsSwap = true;
            }
            GC.KeepAlive(this);
            return needsSwap;
        }

        /// <summary>
        /// サイズコンボボックスの置き換えが必要なサイズであるかどうかを取得する
        /// </summary>
        /// <param name="sizeType">サイズコード</param>
        /// <param name="size1">サイズ１</param>
        /// <param name="size2">サイズ２</param>
        /// <returns>TRUEは置き換えが必要</returns>
        public bool IsSwapSize1ToSize2(string sizeType, double size1, double size2)
        {
            bool needsSwap = false;
            // Rack and duct swap when size1 is smaller, e.g. 100 against 200; laceway swaps
            // whenever size1 is not exactly 40, ignoring size2; other categories never swap.
            if (ValleLia.Entities.FacilityItems.Size.IsElRackCategory(sizeType) || ValleLia.Entities.FacilityItems.Size.IsElDuctCategory(sizeType))
            {
                if (size1 < size2)
                {
                    needsSwap = true;
                }
            }
            else if (ValleLia.Entities.FacilityItems.Size.IsElLacewayCategory(sizeType))
            {
                if (size1 != 40)
                {
                    needsSwap = true;
                }
            }
            GC.KeepAlive(this);
            return needsSwap;
        }


        /// <summary>
        /// サイズコンボボックスのサイズを置き換える
        /// </summary>
        /// <param name="sizeType">サイズコード</param>
        /// <param name="size1">サイズ１</param>
        /// <param name="size2">サイズ２</param>
        /// <param name="noSizeCheck">サイズのチェックを行わない true:チェックを行わない false:チェックを行う</param>
        public void SwapSize1ToSize2(string sizeType, double size1, double size2, bool noSizeCheck)
        {
            // pass1には置き換えのサイズがあるか検索する
            if ((noSizeCheck && this.IsSwapSizeCategory(sizeType)) || (!noSizeCheck && this.IsSwapSize1ToSize2(sizeType, size1, size2)))
            {
                // pass2は置き換える

                // Size1ComboBoxから現在のItemを取り出す
                List<string> items = new List<string>();
                // The old size1 items are saved as strings without the "メイン管と同じ" entry, which is
                // re-inserted at the top of the new size1 list, so it appears once in size1 and
                // never in size2.
                foreach (object item in this.size1ComboBox.Items)
                {
                    string sameItem = "メイン管と同じ";
                    if (item.ToString() == sameItem)
                    {
                        continue;
                    }
                    items.Add(item.ToString());
                }

                // Size1ComboBoxに Size2ComboBoxのItemをコピーする
                this.size1ComboBox.Items.Clear();
                // size1 takes size2's items and size2 takes the saved strings, so two swaps in a
                // row give back both lists, with the entry at the top of size1.
                foreach (object item in this.size2ComboBox.Items)
                {
                    this.size1ComboBox.Items.Add(item);
                }

                // Size1ComboBoxの先頭にメイン管と同じを追加する
                string item2 = "メイン管と同じ";
                this.size1ComboBox.Items.Insert(0, item2);

                // Size2ComboBoxにも置き換える
                this.size2ComboBox.Items.Clear();
                this.size2ComboBox.Items.AddRange(items.ToArray());

            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// サイズコンボボックスのサイズを置き換える
        /// </summary>
        /// <param name="sizeType">サイズコード</param>
        /// <param name="size1">サイズ１</param>
        /// <param name="size2">サイズ２</param>
        public void SwapSize1ToSize2(string sizeType, double size1, double size2)
        {

            // This overload checks the actual sizes before swapping.
            this.SwapSize1ToSize2(sizeType, size1, size2, false);
        }

        /// <summary>
        /// サイズコンボボックスのサイズを置き換える
        /// </summary>
        /// <param name="sizeType">サイズコード</param>
        public void SwapSize1ToSize2(string sizeType)
        {
            // Sizes are ignored here, so only the category decides, through IsSwapSizeCategory.
            this.SwapSize1ToSize2(sizeType, 0, 0, true);
        }
        /// <summary>
        /// WH取り替えボタン
        /// </summary>
        public void WHChangeButtonButtonClick()
        {
            // Runs the same handler as a button click, passing no sender or event args.
            WHChangeButton_ButtonClick(null, null);
        }


        /// <summary>
        /// サイズに適切なパーツサブセットを設定
        /// </summary>
        /// <param name="sizeCategory">サイズのカテゴリ</param>
        private void SetPartsSubSetbySizeCategory(string sizeCategory)
        {
            // The path lookup and the selection are separate steps, and SetPartsSubSetPath skips
            // empty results.
            string path = GetPartsSubSetPathbySizeCategory(sizeCategory);
            SetPartsSubSetPath(path);
        }

        /// <summary>
        /// パーツサブセットのパスを設定します
        /// </summary>
        /// <param name="path">パーツサブセットパス</param>
        private void SetPartsSubSetPath(string path)
        {

            // A null or empty path, or one equal to the current SelectedPath, changes nothing;
            // only a real change updates the selection and calls SetPlanSubsetByPartsSubSet.
            if (!string.IsNullOrEmpty(path))
            {
                if (this.partsSubSetComboBox.SelectedPath!=path)
                {
                    this.partsSubSetComboBox.SelectedPath = path;

                    SetPlanSubsetByPartsSubSet();
                }

            }
        }
    }
}
