/*
 * Event handlers and helpers behind the parts tree control's editing UI: they reorder folders and
 * items, clear remembered input values, maintain a parametric model-number list, rotate the
 * preview and update the property grid from stem-link codes. Remembered values are keyed by
 * PreviousItemID and read and written through Arg. Parametric entries are stored through Arg under
 * the folder's full ID as a "Count" key plus the indexed keys "ID.n", "Name.n" and "IDBase.n".
 * Most view-changing handlers end by calling DrawPreviewImage. Several handlers clear bfSelPartsID
 * or bfSelTreeFolderID right before running a selection handler themselves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using SpreadsheetGear;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
    public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
    {
        #region フォルダ編集UI

        /// <summary>
        /// Clears the illuminance value and every per-lamp entry. The stored count must be read
        /// before its own key is reset, because it is the only record of how many indexed keys
        /// exist; a stored "3" resets "Lp_EmergencyLighting0", "Lp_EmergencyLighting1" and
        /// "Lp_EmergencyLighting2".
        /// </summary>
        private void ResetEmergencyLightingPreviousValue(SpotPartsCommandArg arg)
        {
            int i;
            string sLightNoBuff;
            int iLightCountBuff;
            string ss;

            // ランプ制御盤以外では灯別照度はつかわない
            arg.ResetPreviousValue(PreviousItemID, "Lp_EmergencyLighting.Illuminance");

            // 灯別照度の記憶をリセットする
            sLightNoBuff = "Lp_EmergencyLighting.Count";
            ss = "";
            // The empty string is passed in as the third argument, and the IsNullOrEmpty check
            // below treats an empty or null result as no stored count.
            ss = arg.GetPreviousValue(PreviousItemID, sLightNoBuff, ss);
            // The count key is cleared even when its text turns out not to be a number.
            arg.ResetPreviousValue(PreviousItemID, sLightNoBuff);
            iLightCountBuff = 0;
            if (!String.IsNullOrEmpty(ss))
            {
                // Text that is not a number skips the loop, and a zero or negative count runs it
                // zero times, so only the count key itself is cleared.
                if (int.TryParse(ss, out iLightCountBuff))
                {
                    for (i = 0; i < iLightCountBuff; i++)
                    {
                        arg.ResetPreviousValue(PreviousItemID, "Lp_EmergencyLighting" + i);
                    }
                }
            }

        }

        #endregion

        /// <summary>
        /// Maps a grid property name to a stem code. UpdatePropertyTab only rewrites rows whose
        /// name appears in this map with the code being pushed.
        /// </summary>
        private void AddStemLinkProperties(string propertyName, StemLinkProperties.PropertyLinkStemCode stemCode)
        {
            Arg.StemLinkProperties[propertyName] = stemCode;
        }

        /// <summary>
        /// Unlinks the property, so later UpdatePropertyTab calls leave its row alone.
        /// </summary>
        private void RemoveStemLinkProperties(string propertyName)
        {
            Arg.StemLinkProperties.Remove(propertyName);
        }

        /// <summary>
        /// Writes a value into every grid row linked to the stem code of propertyKey. Column 0
        /// holds the property name, column 4 holds link text that must parse to the same code, and
        /// column 3 receives the scaled value. DataChangeing stays true while the cells are written
        /// and goes back to false afterwards.
        /// </summary>
        private void UpdatePropertyTab(string propertyKey, string value)
        {
            Arg.DataChangeing = true;

            StemLinkProperties.PropertyLinkStemCode stemCode = StemLinkProperties.GetLinkStemCode(propertyKey);
            for (int i = 0; i < dataGridViewProperty.Rows.Count; i++)
            {
                // Rows with an empty link column or name column are skipped before any ToString
                // call.
                if (dataGridViewProperty.Rows[i].Cells[4].Value != null)
                {
                    if (dataGridViewProperty.Rows[i].Cells[0].Value != null)
                    {
                        if (Arg.StemLinkProperties.ContainsKey(dataGridViewProperty.Rows[i].Cells[0].Value.ToString()))
                        {
                            if (Arg.StemLinkProperties[dataGridViewProperty.Rows[i].Cells[0].Value.ToString()] == stemCode)
                            {
                                string orginal = dataGridViewProperty.Rows[i].Cells[4].Value.ToString();
                                // The name's mapped code and the code parsed from the row's own
                                // link text must both match before the row is changed.
                                if (stemCode == StemLinkProperties.Parse(orginal))
                                {

                                    // The SI prefix is the text after the last '@', or the whole
                                    // text when there is no '@'. That prefix scales the value
                                    // written to column 3.
                                    string[] prefixsplit = orginal.Split('@');
                                    string prefix = prefixsplit[prefixsplit.Length - 1];

                                    dataGridViewProperty.Rows[i].Cells[3].Value = StemLinkProperties.GetMultipliedValue(value, StemLinkProperties.GetSIPrefix(prefix));
                                }
                            }
                        }
                    }
                }
            }
            Arg.DataChangeing = false;
        }

        /// <summary>
        /// Stores one electrical value according to its stem code. Text that does not parse leaves
        /// dimension at 0. Phase and StartMethod keep the raw text, and codes not listed here are
        /// ignored.
        /// </summary>
        private void UpdateElTab(StemLinkProperties.PropertyLinkStemCode stemCode, string value)
        {
            double dimension = 0;
            double.TryParse(value, out dimension);
            switch (stemCode)
            {
                case StemLinkProperties.PropertyLinkStemCode.LoadCapacityW:
                    // Watts are turned into kilowatts, so "2500" is stored as 2.5.
                    dimension /= 1000;
                    ElLoadCapacityKW = dimension;
                    break;
                case StemLinkProperties.PropertyLinkStemCode.LoadCapacityVA:
                    ElLoadCapacityVA = dimension;
                    break;
                case StemLinkProperties.PropertyLinkStemCode.Phase:
                    ElPhase = value;
                    break;
                case StemLinkProperties.PropertyLinkStemCode.Voltage:
                    ElVoltage = dimension;
                    break;
                case StemLinkProperties.PropertyLinkStemCode.OperatingRatedCurrent:
                    ElOpeRatedCurrent = dimension;
                    break;
                case StemLinkProperties.PropertyLinkStemCode.OperatingMaximumCurrent:
                    ElOpeMaxCurrent = dimension;
                    break;
                case StemLinkProperties.PropertyLinkStemCode.StartMethod:
                    ElStartMethod = value;
                    break;
            }
        }

        #region プロパティ UI

        /// <summary>
        /// Lists the property keys shown in the table. Ten fixed keys always come first and in this
        /// order, followed by the part's own keys that are not already listed and are not
        /// image-file properties. The list is empty when no part is selected.
        /// </summary>
        public StringCollection GetPropertyKeysSystem()
        {
            StringCollection list = new StringCollection();
            PartsItem parts = GetPartsItem();
            if (parts != null)
            {
                #region 表に表示する部材の属性値

                // 表の属性プロパティにこのプロパティを追加する
                list.Add("型番");
                list.Add("名称");
                list.Add("機器番号");
                list.Add("枝番号");
                list.Add("部材コード");
                list.Add("PartsCode");
                list.Add("PartsSubCode");
                list.Add("大分類");
                list.Add("中分類");
                list.Add("小分類");
                foreach (String key in parts.GetPropertyKeys())
                {
                    // The Contains check keeps a part key that repeats a fixed key, such as "名称",
                    // from appearing twice.
                    if (list.Contains(key) == false)
                    {
                        if (parts.GetPropertyType(key) != PartsDataTypes.ImageFile)
                        {
                            list.Add(key);
                        }
                    }
                }
                #endregion
            }
            return list;
        }


        #endregion
        /// <summary>
        /// Renames only the first root node of the tree. Nothing happens when the tree is null or
        /// has no nodes.
        /// </summary>
        public void SetEditListName(string name)
        {
            SpotPartsTreeControl tree = treeView;
            if (tree != null)
            {
                if (tree.Nodes.Count > 0)
                {
                    string key = tree.Nodes[0].Name;
                    string cur_name = tree.Nodes[0].Text;
                    tree.Nodes[0].Text = name;
                }
            }
        }





        public void ClearListBoxPartsItemSelectedIndex()
        {
            // An index of -1 clears the list box selection.
            listBoxPartsItem.SelectedIndex = -1;
        }
        /// <summary>
        /// This handler and the similar ones below all redraw the preview, so it reflects the
        /// current tab, view, hidden-line setting and control size.
        /// </summary>
        public void tabControlView_SelectedIndexChanged(object sender, EventArgs e)
        {
            DrawPreviewImage();
        }

        public void comboBoxView_SelectedIndexChanged(object sender, EventArgs e)
        {
            DrawPreviewImage();
        }



        public void checkBoxHidden_CheckedChanged(object sender, EventArgs e)
        {
            DrawPreviewImage();
        }

        public void pictureBoxImg_SizeChanged(object sender, EventArgs e)
        {
            DrawPreviewImage();
        }

        #region 属性編集

        /// <summary>
        /// A right click on a data cell of column 2 opens the calculator dialog just under that
        /// cell. RowIndex &gt;= 0 leaves out the header row. The dialog is modeless, so this method
        /// returns at once and the result comes back through CalculateDialog_Selected.
        /// </summary>
        public void dataGridViewParam_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if ((e.ColumnIndex == 2) && (e.RowIndex >= 0))
            {
                if (e.Button == MouseButtons.Right)
                {
                    // The calculator is allowed when the change-size option is hidden or
                    // unchecked, or at any time in edit mode.
                    if ((ShowChangeSize == false || checkBoxChangeSize.Checked == false) || Arg.IsEdit)
                    {
                        Rectangle r = dataGridViewParam.GetCellDisplayRectangle(
                        e.ColumnIndex, e.RowIndex, false);
                        // The cell rectangle is turned from grid coordinates into screen
                        // coordinates before the dialog bounds are computed from it.
                        r = this.dataGridViewParam.RectangleToScreen(r);

                        // The target cell is kept in a field so it is still available after this
                        // method returns while the dialog stays open.
                        calculateCell = this.dataGridViewParam[e.ColumnIndex, e.RowIndex];

                        CalculateDialog dlg = new CalculateDialog();
                        // A cell value that is not a string gives the dialog a null value.
                        dlg.Value = calculateCell.Value as string;
                        Size size = dlg.Size;
                        Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(r, size);
                        dlg.Bounds = bounds;
                        dlg.Selected += new SelectedValueEventHandler(CalculateDialog_Selected);
                        dlg.Show(dataGridViewParam);
                    }
                }
            }
        }

        #endregion
        public void radioButtonSingleOrDouble_CheckedChanged(object sender, EventArgs e)
        {
            DrawPreviewImage();
        }



        public void buttonFind_Click(object sender, EventArgs e)
        {
            raise_PartsSearchButtonClicked(this, null);
        }

        /// <summary>
        /// Zooms the image when it is wider or taller than the box, and otherwise shows it centered
        /// at its own size. For example, a 400x300 image in a 350x500 box is zoomed because its
        /// width is too large. Nothing changes when there is no image.
        /// </summary>
        public void pictureBoxParam_Resize(object sender, EventArgs e)
        {
            if (pictureBoxParam.Image != null)
            {
                if (pictureBoxParam.Image.Width > pictureBoxParam.Width ||
                   pictureBoxParam.Image.Height > pictureBoxParam.Height)
                {
                    //イメージがコントロールより大きいとき
                    pictureBoxParam.SizeMode = PictureBoxSizeMode.Zoom;
                }
                else
                {
                    //イメージがコントロールより小さいとき
                    pictureBoxParam.SizeMode = PictureBoxSizeMode.CenterImage;
                }
            }
        }

        /// <summary>
        /// The grid can show the same editing control more than once. Removing the handler before
        /// adding it keeps a control from getting the handler twice, and removing a handler that is
        /// not attached does nothing.
        /// </summary>
        public void dataGridView_EditingControlShowing(object sender,
           DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control != null)
            {
                // The delegate is created once and cached, so the same instance is used for both
                // the removal and the addition.
                if (previewKeyDownDelegate == null)
                {
                    previewKeyDownDelegate = new PreviewKeyDownEventHandler(dataGridViewEditing_PreviewKeyDown);
                }

                PreviewKeyDownEventHandler prevHandler = previewKeyDownDelegate;
                e.Control.PreviewKeyDown -= prevHandler;

                PreviewKeyDownEventHandler dli = previewKeyDownDelegate;
                e.Control.PreviewKeyDown += dli;
            }
        }

        /// <summary>
        /// When Home or End is pressed while the whole text of the grid's text-box editor is
        /// selected, the selection is cleared first, so the key acts on a plain caret. Other keys
        /// and other kinds of editor are left alone.
        /// </summary>
        public void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
            {
                // The editor is read from dataGridViewParam and not from sender. It is null when
                // no cell is being edited, and the as cast gives null for editors that are not
                // text boxes.
                DataGridViewTextBoxEditingControl textbox = dataGridViewParam.EditingControl
                    as DataGridViewTextBoxEditingControl;

                if (textbox != null)
                {
                    // Empty text also counts as fully selected (0 == 0), and clearing the
                    // selection there is harmless.
                    if (textbox.SelectionLength == textbox.TextLength)
                    {
                        textbox.DeselectAll();
                    }
                }
            }
        }

        #region カタログフォルダの編集UI

        /// <summary>
        /// Reuses the context-menu handler, passing null for the sender and arguments.
        /// </summary>
        public void buttonFolderAdd_Click(object sender, EventArgs e)
        {
            toolStripMenuDirAdd_Click(null, null);
        }

        /// <summary>
        /// Moves the selected folder up one place among its siblings. A root folder with no parent,
        /// or a folder at index 0 or not found (-1), stays where it is.
        /// </summary>
        public void buttonFolderUp_Click(object sender, EventArgs e)
        {
            SpotPartsTree item = GetSelectTreeFolder();
            if (item != null)
            {
                SpotPartsTree folder = item.Parent;
                if (folder != null)
                {
                    int index = folder.FindTreeIndex(item);
                    if (index > 0)
                    {
                        folder.Remove(item);
                        // Removing and then inserting at index - 1 swaps the folder with its
                        // previous sibling; a folder at index 2 ends at index 1.
                        folder.Insert(index - 1, item);
                        SetTreeFolder(item);
                    }
                }
            }
        }

        public void buttonFolderDown_Click(object sender, EventArgs e)
        {
            SpotPartsTree item = GetSelectTreeFolder();
            if (item != null)
            {
                SpotPartsTree folder = item.Parent;
                if (folder != null)
                {
                    int index = folder.FindTreeIndex(item);
                    // The folder must not already be last. For siblings [a,b,c,d] with b at 1,
                    // removing b gives [a,c,d], and inserting at 2 gives [a,c,b,d].
                    if (0 <= index && index < folder.Count - 1)
                    {
                        folder.Remove(item);
                        folder.Insert(index + 1, item);
                        SetTreeFolder(item);
                    }
                }
            }
        }

        public void buttonItemAdd_Click(object sender, EventArgs e)
        {
            toolStripMenuItemAdd_Click(null, null);
        }

        /// <summary>
        /// Lets the user reorder the items of the current folder in a dialog. After OK, every item
        /// is removed from the folder and then added back in the dialog's order, and the previously
        /// selected item is selected again at its new position.
        /// </summary>
        public void buttonSort_Click(object sender, EventArgs e)
        {
            List<ListPartsItem> itemList = new List<ListPartsItem>();
            foreach (Object obj in listBoxPartsItem.Items)
            {
                ListPartsItem item = obj as ListPartsItem;
                if (item != null)
                {
                    itemList.Add(item);
                }
            }
                        
            SpotPartsCtrlTreeSortDlg dlg = new SpotPartsCtrlTreeSortDlg();
            dlg.Items = itemList;
            if (ModalDialog.Show(dlg, this) == DialogResult.OK)
            {
                ListPartsItem selectItem = GetListPartsItem();
                int index = -1;
                List<SpotPartsTreeItem> buffer = new List<SpotPartsTreeItem>();
                SpotPartsTree folder = GetSelectTreeFolder();
                ListPartsItem [] asortitems = dlg.Items.ToArray();
                // All items are removed in one pass before any is added back, so no item is
                // re-added while later items still sit in their old places.
                for (int i = 0; i < asortitems.Length; i++)
                {
                    SpotPartsTreeItem treeItem = GetSelectTreeItem(asortitems[i].PartsItem);
                    folder.RemoveTreeItem(treeItem);
                    buffer.Add(treeItem);
                    if (selectItem != null)
                    {
                        // Items are compared by reference, so the selection is found only if the
                        // dialog hands back the same objects it was given.
                        if (asortitems[i] == selectItem)
                        {
                            index = i;
                        }
                    }
                }

                foreach (SpotPartsTreeItem item in buffer)
                {
                    folder.AddTreeItem(item);
                }
                treeView.ResetFolderImageIndex();
                // Cleared so the direct call to treeView_AfterSelect below is not compared against
                // a folder ID stored before the sort.
                bfSelTreeFolderID = "";
                treeView_AfterSelect(null, null);
                if (index != -1)
                {
                    // The selection is restored by position in the sorted array, so this depends
                    // on the refreshed list showing items in that same order.
                    listBoxPartsItem.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Resets remembered input values for the selected part. A machine-category part in a
        /// machine, steel or architecture dialog gets a detailed reset dialog whose choices each
        /// clear a group of keys. Any other part gets only a yes/no question about clearing the
        /// parametric values. If the detailed dialog is cancelled, onlyparam is already false, so
        /// nothing is reset.
        /// </summary>
        public void buttonItemDataReset_Click(object sender, EventArgs e)
        {
            PartsItem parts = GetPartsItem();
            if (parts != null)
            {
                bool onlyparam = true;
                if (Arg.IsMachineDlg || Arg.IsSteelDlg || Arg.IsArchitectureDlg)
                {
                    if (parts.IsMachineCategory == true)
                    {
                        SpotPartsCtrlResetDialog dlg = new SpotPartsCtrlResetDialog();
                        onlyparam = false;
                        // The reset dialog is set up by part kind: parametric first, then user
                        // parts (with edit-mode options), then all others as system parts.
                        if (parts.IsParametric)
                        {
                            dlg.InitResetType(SpotPartsCtrlResetDialog.ResetTypes.ParametricParts, Arg.IsEdit);
                        }
                        else if (parts.IsUserParts())
                        {
                            if (Arg.IsEdit)
                            {
                                // The last argument is true only when EditEqualsRevisionID is
                                // false.
                                dlg.InitResetType(SpotPartsCtrlResetDialog.ResetTypes.UserPartsEdit, true, Arg.EditEqualsRevisionID ? false : true);
                            }
                            else
                            {
                                dlg.InitResetType(SpotPartsCtrlResetDialog.ResetTypes.UserParts, false);
                            }
                        }
                        else
                        {
                            dlg.InitResetType(SpotPartsCtrlResetDialog.ResetTypes.SystemParts, Arg.IsEdit);
                        }
                        if (ModalDialog.Show(dlg, this) == DialogResult.OK)
                        {
                            if (dlg.IsResetTypeNumber == true)
                            {
                                string AggregateTypeNumber = "AggregateModelNumber";
                                Arg.ResetPreviousValue(PreviousItemID, AggregateTypeNumber);
                            }
                            if (dlg.IsResetName == true)
                            {
                                string AggregateName = "AggregateMachineName";
                                Arg.ResetPreviousValue(PreviousItemID, AggregateName);
                            }
                            if (dlg.IsResetParametric == true)
                            {
                                // Keys such as "Prm.", "Pro." and "ChainedSize." end in a valvavan and
                                // are passed as-is to ResetPreviousValue, which receives the same
                                // value the other keys get.
                                string AggregateParametricTag = "Prm.";
                                Arg.ResetPreviousValue(PreviousItemID, AggregateParametricTag);
                            }
                            if (dlg.IsResetPartsCodeAndSubCode == true)
                            {
                                string cd = "PartsCode";
                                Arg.ResetPreviousValue(PreviousItemID, cd);

                                string sbcd = "PartsSubCode";
                                Arg.ResetPreviousValue(PreviousItemID, sbcd);

                            }
                            if (dlg.IsResetPartsInformation == true)
                            {
                                string PartsInformationTag = "Pro.";
                                Arg.ResetPreviousValue(PreviousItemID, PartsInformationTag);
                            }
                            if (dlg.IsResetChainedSize == true)
                            {
                                string ChainedSizeTag = "ChainedSize.";
                                Arg.ResetPreviousValue(PreviousItemID, ChainedSizeTag);
                            }
                            if (dlg.IsResetSymbolSubScript == true)
                            {
                                string SymbolSubscriptTag = "SymbolSubscript.";
                                Arg.ResetPreviousValue(PreviousItemID, SymbolSubscriptTag);
                            }
                            if (dlg.IsResetSymbolRatio == true)
                            {
                                string SymbolRatioByViewScale = "SymbolRatioByViewScale";
                                Arg.ResetPreviousValue(PreviousItemID, SymbolRatioByViewScale);

                                string SymbolRatioByViewScaleW = "SymbolRatioByViewScaleW";
                                Arg.ResetPreviousValue(PreviousItemID, SymbolRatioByViewScaleW);

                                string SymbolRatioByViewScaleH = "SymbolRatioByViewScaleH";
                                Arg.ResetPreviousValue(PreviousItemID, SymbolRatioByViewScaleH);
                            }
                            if (dlg.IsResetAggregate == true)
                            {
                                // In the architecture dialog the group key is kept and only the
                                // other aggregate keys are cleared.
                                if (Arg.IsArchitectureDlg == false)
                                {
                                    string AggregateGroupKey = "AggregateGroupKey";
                                    Arg.ResetPreviousValue(PreviousItemID, AggregateGroupKey);
                                }

                                string NonAggregate = "NonAggregate";
                                Arg.ResetPreviousValue(PreviousItemID, NonAggregate);

                                string AggregateGroup1 = "AggregateGroup1";
                                Arg.ResetPreviousValue(PreviousItemID, AggregateGroup1);

                                string AggregateGroup2 = "AggregateGroup2";
                                Arg.ResetPreviousValue(PreviousItemID, AggregateGroup2);

                                string AggregateGroup3 = "AggregateGroup3";
                                Arg.ResetPreviousValue(PreviousItemID, AggregateGroup3);
                            }
                            if (dlg.IsResetElectricAttribute == true)
                            {
                                string ElExtraLength = "ElExtraLength";
                                Arg.ResetPreviousValue(PreviousItemID, ElExtraLength);

                                string UseElLoadCapacityW = "UseElLoadCapacityW";
                                Arg.ResetPreviousValue(PreviousItemID, UseElLoadCapacityW);

                                string ElLoadCapacityKW = "ElLoadCapacityKW";
                                Arg.ResetPreviousValue(PreviousItemID, ElLoadCapacityKW);

                                string UseElLoadCapacityKVA = "UseElLoadCapacityKVA";
                                Arg.ResetPreviousValue(PreviousItemID, UseElLoadCapacityKVA);

                                string ElLoadCapacityVA = "ElLoadCapacityVA";
                                Arg.ResetPreviousValue(PreviousItemID, ElLoadCapacityVA);

                                string ElPhase = "ElPhase";
                                Arg.ResetPreviousValue(PreviousItemID, ElPhase);

                                string ElVoltage = "ElVoltage";
                                Arg.ResetPreviousValue(PreviousItemID, ElVoltage);

                                string ElOpeRatedCurrent = "ElOpeRatedCurrent";
                                Arg.ResetPreviousValue(PreviousItemID, ElOpeRatedCurrent);

                                string ElOpeMaxCurrent = "ElOpeMaxCurrent";
                                Arg.ResetPreviousValue(PreviousItemID, ElOpeMaxCurrent);

                                string ElConstructionSection = "ElConstructionSection";
                                Arg.ResetPreviousValue(PreviousItemID, ElConstructionSection);

                                string ElStartMethod = "ElStartMethod";
                                Arg.ResetPreviousValue(PreviousItemID, ElStartMethod);

                                // 電気部材を引き寄せるにするチェックを解除する

                                string MoveWithWire = "MoveWithWire";
                                // チェック記録をリセットする
                                Arg.ResetPreviousValue(PreviousItemID, MoveWithWire);


                                string IsAutoOffsetForElectricWire = "IsAutoOffsetForElectricWire";
                                // チェック記録をリセットする
                                Arg.ResetPreviousValue(PreviousItemID, IsAutoOffsetForElectricWire);



                            }

                            // A revision reset sets both revision flags to true and also clears
                            // the same "ChainedSize." key that the chained-size option clears.
                            if (dlg.IsResetPartsRevision == true)
                            {
                                Arg.EditEqualsRevisionID = true;
                                Arg.EditResetRevisionID = true;
                                string ChainedSizeTag = "ChainedSize.";
                                Arg.ResetPreviousValue(PreviousItemID, ChainedSizeTag);
                            }

                            // ランプ制御盤で灯器が削除されてなくなった場合を考慮し灯器情報をリセット
                            if (dlg.IsResetIllumination == true)
                            {
                                string Lp_Key = "Lp_Key";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Key);

                                string Lp_H_Name = "Lp_H_Name";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_H_Name);

                                string Lp_Name1 = "Lp_Name1";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Name1);

                                string Lp_Flux1 = "Lp_Flux1";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Flux1);

                                string Lp_N1 = "Lp_N1";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_N1);

                                string Lp_Maint = "Lp_Maint";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Maint);

                                string Lp_Lamp_Color = "Lp_Lamp_Color";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Lamp_Color);

                                string Lp_Wat = "Lp_Wat";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Wat);

                                string Lp_Sunpo_D = "Lp_Sunpo_D";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Sunpo_D);

                                string Lp_Sunpo_W = "Lp_Sunpo_W";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Sunpo_W);

                                string Lp_Sunpo_H = "Lp_Sunpo_H";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Sunpo_H);

                                string Lp_Maker = "Lp_Maker";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_Maker);

                                string Lp_ProtectData = "Lp_ProtectData";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_ProtectData);

                                string Lp_UtilFactor = "Lp_UtilFactor";
                                Arg.ResetPreviousValue(PreviousItemID, Lp_UtilFactor);

                                // 器具設置角度もリセットする
                                string AttatchmentAngle = "AttatchmentAngle";
                                Arg.ResetPreviousValue(PreviousItemID, AttatchmentAngle);

                                // ランプ制御盤以外では灯別照度はつかわない
                                ResetEmergencyLightingPreviousValue(Arg);

                            }

                            // The stored part ID is cleared before PartsItemSelectedChanged is
                            // called directly. That call is told whether the parts codes and the
                            // revision were reset.
                            bfSelPartsID = "";
                            PartsItemSelectedChanged(dlg.IsResetPartsCodeAndSubCode, dlg.IsResetPartsRevision);

                        }
                    }
                }

                if (onlyparam)
                {
                    // Fallback path: after a confirmation, only the "Prm." values are cleared and
                    // the part is reloaded the same way as above.
                    if (ValleLia.Application.MessageBox.ShowInformationYesNo("パラメトリックのパラメータ値をリセットしますか？", "部材情報のリセット") == DialogResult.Yes)
                    {
                        string prmTag = "Prm.";
                        Arg.ResetPreviousValue(PreviousItemID, prmTag);
                        bfSelPartsID = "";
                        PartsItemSelectedChanged();
                    }
                }
            }
        }

        #endregion

        #region パラメトリック部材選択肢リスト 編集

        /// <summary>
        /// Linear scan of the list box for an item whose Name matches exactly; string == is ordinal
        /// and case-sensitive. Entries that are not ListPartsItem are skipped.
        /// </summary>
        public bool ExistParamName(string name)
        {
            for (int i = 0; i < listBoxPartsItem.Items.Count; i++)
            {
                ListPartsItem p = listBoxPartsItem.Items[i] as ListPartsItem;
                if (p != null)
                {
                    if (p.Name == name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Adds a parametric choice named after the model-number text box. The stored "Count"
        /// becomes its index and is then increased by one. For example, with Count 2 the new entry
        /// writes "ID.2", "Name.2" and "IDBase.2", and Count becomes 3. A name already in the list
        /// is refused; an empty name is not checked.
        /// </summary>
        public void buttonParamAdd_Click(object sender, EventArgs e)
        {
            ListPartsItem selectItem;

            PartsItem parts = GetPartsItem();
            if (parts != null)
            {
                if (ExistParamName(textBoxPartsNo.Text))
                {
                    // すでに存在する型番
                    ValleLia.Application.MessageBox.ShowError("すでに存在する型番は登録できません。", "型番の登録");
                }
                else
                {
                    selectItem = new ListPartsItem();
                    selectItem.ID = GUID.NewID;
                    selectItem.Name = textBoxPartsNo.Text;


                    string Count = "Count";
                    // A folder with no stored "Count" starts at index 0.
                    int count = Arg.GetParametricValue(parts.FolderFullID, Count, 0);
                    selectItem.PramIndex = count;
                    selectItem.PartsItem = parts;


                    // パラの数を１インクリメントして更新
                    String countKey = "Count";
                    Arg.SetParametricValue(parts.FolderFullID, countKey, count + 1);


                    // ID設定
                    String PrmIDKey = "ID." + selectItem.PramIndex;
                    String PrmIDValue = selectItem.ID;
                    Arg.SetParametricValue(parts.FolderFullID, PrmIDKey, PrmIDValue);

                    // 名前設定
                    String PrmNameKey = "Name." + selectItem.PramIndex;
                    String PrmNameValue = selectItem.Name;
                    Arg.SetParametricValue(parts.FolderFullID, PrmNameKey, PrmNameValue);

                    // IDベースを設定
                    String PrmBaseKey = "IDBase." + selectItem.PramIndex;
                    // IDBase records the ItemID of the part the new entry was created from.
                    String PrmBaseValue = parts.ItemID;
                    Arg.SetParametricValue(parts.FolderFullID, PrmBaseKey, PrmBaseValue);

                    // The new entry is registered and given a copy of the remembered values stored
                    // under PreviousItemID, so it starts from the current inputs.
                    Arg.SetParametricRegist(PreviousItemID, selectItem.PartsID.FullID);
                    Arg.CopyPreviousValue(PreviousItemID, selectItem.PartsID.FullID);
                    Arg.GetPreviousBuckup(PreviousItemID);

                    // Add returns the new item's index, which is selected at once.
                    listBoxPartsItem.SelectedIndex = listBoxPartsItem.Items.Add(selectItem);


                    SetListBoxMultiColumn();
                }

            }
        }



        /// <summary>
        /// Renames the selected parametric entry to the text-box value. Keeping the same name is
        /// allowed, but taking another entry's name is refused. Only entries with PramIndex &gt;= 0
        /// can be renamed, and only the "Name.n" key is rewritten; ID and IDBase stay as they are.
        /// </summary>
        public void buttonParamEdit_Click(object sender, EventArgs e)
        {
            if (listBoxPartsItem.SelectedIndex >= 0)
            {
                ListPartsItem selectItem = GetListPartsItem();
                if (selectItem != null)
                {
                    if (selectItem.PramIndex >= 0)
                    {
                        string orginalname = selectItem.Name;
                        if (textBoxPartsNo.Text != orginalname && ExistParamName(textBoxPartsNo.Text))
                        {
                            // すでに存在する型番のときは利用できない
                            ValleLia.Application.MessageBox.ShowError("すでに存在する型番に編集できません。", "型番の編集");
                        }
                        else
                        {
                            Arg.DataChangeing = true;
                            string name = textBoxPartsNo.Text;

                            selectItem.Name = name;

                            // 名前設定
                            String PrmNameKey = "Name." + selectItem.PramIndex;
                            String PrmNameValue = name;
                            // The key is written under the entry's own PartsID folder.
                            Arg.SetParametricValue(selectItem.PartsID.FolderFullID, PrmNameKey, PrmNameValue);

                            // Putting the same object back into its slot makes the list box show
                            // the changed name.
                            listBoxPartsItem.Items[listBoxPartsItem.SelectedIndex] = selectItem;
                            SetListBoxMultiColumn();

                            #region パラメトリックの前回記録を更新

                            // The same ID is passed as both arguments to refresh the parametric
                            // record of the current entry.
                            Arg.SetParametricRegist(PreviousItemID, PreviousItemID);

                            #endregion
                            Arg.DataChangeing = false;
                        }

                    }
                }
            }
        }

        #endregion

        #region 向き UI
        public void buttonReset_Click(object sender, EventArgs e)
        {
            // The rotation is reset before redrawing, so the preview goes back to the starting
            // orientation.
            ResetMatrix();
            DrawPreviewImage();
        }

        /// <summary>
        /// Each rotate button multiplies a rotation by the current pitch onto the left of
        /// RotateMatrix and redraws. The buttons come in pairs with opposite signs on the same axis
        /// (X for T/B, Y for L/R, Z for RotateL/R), so pressing both buttons of a pair with an
        /// unchanged pitch brings the matrix back to where it was, up to rounding.
        /// </summary>
        public void buttonAxisT_Click(object sender, EventArgs e)
        {
            Matrix m;

            double pitch = comboBoxWithHeadlinePith.ValueDouble;
            m = Matrix.RotationX(-pitch) * Arg.RotateMatrix; // Ｘ軸は回転方向と画面回転方向が逆になるように

            Arg.RotateMatrix = m;
            DrawPreviewImage();
        }

        public void buttonAxisB_Click(object sender, EventArgs e)
        {
            Matrix m;

            double pitch = comboBoxWithHeadlinePith.ValueDouble;
            m = Matrix.RotationX(pitch) * Arg.RotateMatrix;

            Arg.RotateMatrix = m;
            DrawPreviewImage();
        }

        public void buttonAxisL_Click(object sender, EventArgs e)
        {
            Matrix m;

            double pitch = comboBoxWithHeadlinePith.ValueDouble;
            m = Matrix.RotationY(-pitch) * Arg.RotateMatrix; // Ｙ軸は回転方向と画面回転方向が逆になるように

            Arg.RotateMatrix = m;
            DrawPreviewImage();
        }

        public void buttonAxisR_Click(object sender, EventArgs e)
        {
            Matrix m;

            double pitch = comboBoxWithHeadlinePith.ValueDouble;
            m = Matrix.RotationY(pitch) * Arg.RotateMatrix;

            Arg.RotateMatrix = m;
            DrawPreviewImage();
        }

        public void buttonRotateL_Click(object sender, EventArgs e)
        {
            Matrix m;

            double pitch = comboBoxWithHeadlinePith.ValueDouble;
            m = Matrix.RotationZ(-pitch) * Arg.RotateMatrix; // Z軸は回転方向と画面回転方向が逆になるように

            Arg.RotateMatrix = m;
            DrawPreviewImage();
        }

        public void buttonRotateR_Click(object sender, EventArgs e)
        {
            Matrix m;

            double pitch = comboBoxWithHeadlinePith.ValueDouble;
            m = Matrix.RotationZ(pitch) * Arg.RotateMatrix;

            Arg.RotateMatrix = m;
            DrawPreviewImage();
        }

        #endregion

        /// <summary>
        /// Expands the whole tree and then selects the previous node again. Setting the selection
        /// to null first makes the later assignment a real change of selection instead of a
        /// reassignment of the same node.
        /// </summary>
        public void buttonPlus_Click(object sender, EventArgs e)
        {
            TreeNode prev = treeView.SelectedNode;
            treeView.ExpandAll();
            treeView.SelectedNode = null;
            treeView.SelectedNode = prev;
        }

        /// <summary>
        /// Collapses the tree and moves the selection to the top-level ancestor of the selected
        /// node, so the selection is not left on a hidden node. With nothing selected, nothing is
        /// collapsed.
        /// </summary>
        public void buttonMinus_Click(object sender, EventArgs e)
        {
            TreeNode node = treeView.SelectedNode;
            if (node == null)
            {
                return;
            }


            // The loop climbs parent links until it reaches a node with no parent; a node three
            // levels deep ends at its root ancestor.
            if (node.Parent != null)
            {
                do
                {
                    node = node.Parent;
                } while (node.Parent != null);
            }


            // Only the root nodes are collapsed, which hides every level below them.
            foreach (TreeNode child in treeView.Nodes)
            {

                child.Collapse();
            }

            // Null first, then the root, so the selection is actually reassigned.
            treeView.SelectedNode = null;
            treeView.SelectedNode = node;
        }

    }
}
