/*
 * Paints, selects and runs menu actions for a grid of smoke exhaust areas inside a UserControl.
 * Rows whose Tag is a RowGroupTag are drawn as one band with a plus/minus box. Rows whose Tag is a
 * SmokeExhaustArea drive the highlighting and blinking in the document. Most menu handlers gather
 * the selected rows or IDs, build a pipe-separated string of "|Verb:id:arg" segments and pass it
 * to OnCommand, sometimes under a named command such as settingEditCommand. The isSkipEvent flag
 * suppresses selection side effects while the grid's selection is changed from code. Many handlers
 * call CancelEdit first so that a pending cell edit is dropped before the command runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

using ControlPaint = ValleLia.Forms.ControlPaint;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Drawing {
	
	public partial class SmokeExhaustAreaPanel : UserControl {
	    
	    //---テーブル描画------------------------    
	    /**
	     * @description テーブルの再描画
	     */
	    private void AreaDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
	        // Runs for every painted cell, including header cells whose RowIndex is -1, before the
	        // group-row test decides whether default painting is replaced.
	        UpdateDataGridViewCell(e);
	        // Group rows are recognised only by the type of their Tag. The range check keeps
	        // header cells and out-of-range indexes out of this branch.
	        if (e.RowIndex >= 0 && e.RowIndex < areaDataGridView.Rows.Count && areaDataGridView.Rows[e.RowIndex].Tag is SmokeExhaustAreaPanel.RowGroupTag) {
	            bool isCollapsed = ((SmokeExhaustAreaPanel.RowGroupTag)areaDataGridView.Rows[e.RowIndex].Tag).IsCollapsed;
	            Color fore = areaDataGridView.DefaultCellStyle.ForeColor;
	            // Unselected group rows get an AliceBlue background; the selection colours below
	            // replace both colours.
	            Color back = Color.FromKnownColor(KnownColor.AliceBlue);
	            
	            // Tests the Selected flag inside the combined state bits, so other flags set at
	            // the same time do not matter.
	            if ((e.State & DataGridViewElementStates.Selected) != 0) {
	                fore = areaDataGridView.DefaultCellStyle.SelectionForeColor;
	                back = areaDataGridView.DefaultCellStyle.SelectionBackColor;
	            }
	            
	            Rectangle rectangle = e.CellBounds;
	            ControlPaint.FillRectangle(e.Graphics, rectangle, back);
	            // Column 0 shows only the expand/collapse box. Every other column draws the same
	            // label over a rectangle that spans the whole row, so the pieces line up as one
	            // continuous caption.
	            if (e.ColumnIndex==0) {
	                // Converts 11 logical pixels to device pixels so the box scales with the DPI.
	                int imageSize = Application.DpiHelper.ToDevice(11);
	                // Both offsets are taken from the cell height, so the icon sits in a square at
	                // the left edge and is centred vertically; for example, a height of 22 with an
	                // icon size of 11 gives an offset of (22-11)/2 = 5 on both axes.
	                int offsetX = (rectangle.Height - imageSize) / 2;
	                int x = rectangle.X + offsetX;
	                int offsetY = (rectangle.Height - imageSize) / 2;
	                int y = rectangle.Y + offsetY;
	                if (isCollapsed) {
	                    ControlPaint.DrawPlusBoxIcon(e.Graphics, fore, back, x, y, imageSize);
	                } else {
	                    ControlPaint.DrawMinusBoxIcon(e.Graphics, fore, back, x, y, imageSize);
	                }
	            } else {
	                // Starts from this cell's bounds and grows the rectangle so that it covers
	                // columns 1 through the last.
	                Rectangle labelRect = rectangle;
	                // Moves left by the widths of the columns between 1 and this column; painting
	                // column 3 with columns 1 and 2 each 80 wide moves X back by 160 and adds 160
	                // to the width.
	                for(int n=1;n<e.ColumnIndex;n+=1) {
	                    int columnWidth = areaDataGridView.Columns[n].Width;
	                    labelRect.X -= columnWidth;
	                    labelRect.Width+= columnWidth;
	                }
	                // Then extends rightwards by the widths of all later columns.
	                for(int n=e.ColumnIndex+1;n<areaDataGridView.ColumnCount;n+=1) {
	                    int columnWidth = areaDataGridView.Columns[n].Width;
	                    labelRect.Width+= columnWidth;
	                }
	                // The caption always comes from column 0 of the group row, whichever column is
	                // painting, so that value must be non-null for group rows.
	                DataGridViewCell cell = areaDataGridView.Rows[e.RowIndex].Cells[0];
	                String text = cell.Value.ToString();
	                ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, labelRect, fore);
	            }
	            // Inner vertical borders are removed so only the outer left and right edges of the
	            // band keep a border.
	            if (e.ColumnIndex != 0) {
	                e.AdvancedBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.None;
	            }
	            int lastColumn = areaDataGridView.ColumnCount - 1;
	            if (e.ColumnIndex != lastColumn) {
	                e.AdvancedBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;
	            }
	            // Paints only the border part; setting Handled then stops the grid's default
	            // painting from drawing over the custom band.
	            e.Paint(rectangle, DataGridViewPaintParts.Border);
	            e.Handled = true;
	            GC.KeepAlive(this);
	        } else {
	            GC.KeepAlive(this);
	        }
	    }
	
	    private void AreaDataGridView_Paint(object sender, PaintEventArgs e) {
	        // Draws the custom header after the grid has painted itself.
	        UpdateDataGridViewHeader(e.Graphics);
	        GC.KeepAlive(this);
	    }
	
	    private void AreaDataGridView_Scroll(object sender, ScrollEventArgs e) {
	        // Scrolling moves cell bounds, and the spanning group labels are computed from those
	        // bounds, so the drawing is redone.
	        UpdateDataGridViewInvalidate();
	    }
	
	    private void AreaDataGridView_SizeChanged(object sender, EventArgs e) {
	        // Refresh repaints at once rather than only invalidating.
	        areaDataGridView.Refresh();
	        GC.KeepAlive(this);
	    }
	
	    /**
	     * @description テーブルのセル(ヘッダを除く)選択時
	     */
	    private void AreaDataGridView_CellBeforeSelect(object sender, DataGridViewBeforeSelectCancelEventArgs e) {
	        // Editable cells of area rows (any column but 0) select singly. Column 0 and every
	        // cell of a group row switch to full-row selection, and the switch happens before the
	        // selection is applied.
	        if (e.ColumnIndex != 0 && !IsGroupRow(e.RowIndex)) {
	            areaDataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
	        } else {
	            areaDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
	        }
	        GC.KeepAlive(this);
	    }
	    
	    private void AreaDataGridView_SelectionChanged(object sender, EventArgs e) {
	        
	        // Runs even while isSkipEvent is set, so the button state follows selection changes
	        // made from code.
	        adjacentAreaSelectionButton.Enabled = IsEnabledAreaRemoveControl();
	
	        // MouseDown sets isSkipEvent while it clears the selection, then calls this handler
	        // once directly after resetting the flag.
	        if (!isSkipEvent) {
	            // The previous rubber is always hidden; a new one is shown only when at least one
	            // area remains selected.
	            HideSelectRubber();           
	            
	            uint activeAreaId = 0;
	            // Keyed by area ID, so several selected cells in one row collapse to one area;
	            // three selected cells of a single row give one entry.
	            Dictionary<uint, SmokeExhaustArea> areas = new Dictionary<uint, SmokeExhaustArea>();
	            foreach (DataGridViewCell cell in areaDataGridView.SelectedCells) {
	                if (IsGroupRow(cell.RowIndex)) {
	                    continue;
	                }
	                SmokeExhaustArea area = ((SmokeExhaustArea)cell.OwningRow.Tag);
	                // The active area is the one that holds the current cell, and only if that
	                // cell is among the selected ones.
	                if (activeAreaId == 0 && areaDataGridView.CurrentCell == cell) {
	                    activeAreaId = area.ID;
	                }
	                areas[area.ID] = area;
	            }
	            
	            uint activeDiffuserId = 0;
	            UInt32CollectionDictionary targetDeviceInfo = new UInt32CollectionDictionary();
	            UInt32Collection targetAreaIds = new UInt32Collection();
	            foreach ( SmokeExhaustArea area in areas.Values) {              
	                targetAreaIds.Add(area.ID);
	                // The active diffuser becomes the first diffuser ID listed for the active
	                // area; diffusers of the other areas are only iterated.
	                foreach (uint diffuserId in cacheDiffusersByAreas.GetDiffuserIds(area.ID)) {
	                    if (activeDiffuserId == 0 && activeAreaId == area.ID) {
	                        activeDiffuserId = diffuserId;
	                    }
	                }
	                EntityKey key = area.ReferenceSpaceEntityKey;
	                EntityKey reference = area.ReferenceSpaceEntityKey;
	                // Collects distinct (ExternalID, EntityID) pairs of the referenced spaces, so
	                // two areas on the same space add it only once.
	                if (!targetDeviceInfo.Contains(reference.ExternalID, key.EntityID)) {
	                    EntityKey other = area.ReferenceSpaceEntityKey;
	                    EntityKey other2 = area.ReferenceSpaceEntityKey;
	                    targetDeviceInfo.Add(other2.ExternalID, other.EntityID);
	                }
	            }   
	
	            if (targetAreaIds.Count != 0) {
	                String boolSetting = "SmokeExhaustAreaPanel.LookAt";
	                // The LookAt setting defaults to true when it is not stored, and it is passed
	                // as the last argument to ShowSelectRubber.
	                ShowSelectRubber(targetAreaIds, null, null, Application.Parameters.GetBoolean(boolSetting, true));
	            }
	            // Referenced spaces blink only while the display setting split button is checked.
	            if (targetDeviceInfo.Count != 0 && displaySettingSplitButton.Checked) {
	                document.SetBlinkEntities(targetDeviceInfo, false);
	            }
	            GC.KeepAlive(this);
	        }
	    }
	
	    /**
	     * @description テーブルのセルクリック時
	     */
	    private void AreaDataGridView_MouseDown(object sender, MouseEventArgs e) {
	        // A click that is neither left nor right only focuses the grid when it is the middle
	        // button; other buttons do nothing.
	        if ((e.Button & (MouseButtons.Left )) == 0 && (e.Button & (MouseButtons.Right )) == 0) {
	            if ((e.Button & (MouseButtons.Middle )) != 0) {
	                areaDataGridView.Select();
	            }
	            GC.KeepAlive(this);
	        } else {
	            System.Windows.Forms.DataGridView.HitTestInfo info = areaDataGridView.HitTest(e.X, e.Y);
	            if (info == null) {
	                GC.KeepAlive(this);
	            } else {
	                // A left or right click on empty grid space clears the selection and the
	                // current cell.
	                if (info.Type == DataGridViewHitTestType.None) {
	                    // Suppresses the highlight work during the intermediate selection changes
	                    // below.
	                    isSkipEvent = true;
	                    if (areaDataGridView.RowCount > 0) {
	                        // When rows exist, the current cell first moves to row 0, column 2,
	                        // which requires at least three columns, and is then cleared.
	                        areaDataGridView.CurrentCell = areaDataGridView.Rows[0].Cells[2];
	                    }
	                    areaDataGridView.ClearSelection();
	                    areaDataGridView.CurrentCell = null;
	                    isSkipEvent = false;
	                    // After the flag is reset, one explicit call with a null argument updates
	                    // the button state and hides the rubber; with nothing selected, nothing
	                    // new is shown.
	                    AreaDataGridView_SelectionChanged(this, null);
	                    areaDataGridView.Invalidate();
	                }
	                GC.KeepAlive(this);
	            }
	        }
	    }
	
	    /**
	     * @description 	テーブルのセル複写処理
	     */
	    private void AreaDataGridView_DragAutoFill(object sender, DataGridViewDragAutoFillEventArgs e) {
	        // The same string is passed by ref to AutoFill for every column, and a command is sent
	        // only when it ends up non-empty.
	        String command = "";
	        
	        if (e.Direction == DataGridViewDragAutoFillDirection.Down) {
	            // Downward fill: each column in the dragged range is filled from e.RowIndex for
	            // e.Count rows.
	            for(int c=e.ColumnIndex;c<e.ColumnIndex+e.ColumnCount;c+=1) {
	                AutoFill(c, e.RowIndex, e.Count, false, ref command);
	            }
	        } else if (e.Direction == DataGridViewDragAutoFillDirection.Up) {
	            for(int c=e.ColumnIndex;c<e.ColumnIndex+e.ColumnCount;c+=1) {
	                // Upward fill starts from the last row of the source block, e.RowIndex +
	                // e.RowCount - 1; for example, RowIndex 4 with RowCount 2 gives row 5. The
	                // true flag marks the upward direction.
	                int r = e.RowIndex - 1;
	                int row = e.RowCount + r;
	                AutoFill(c, row, e.Count, true, ref command);
	            }
	        }
	        if (Convert.ToBoolean(!string.IsNullOrEmpty(command))) {
	            OnCommand(command);
	        }
	    }
	    
	    private void AreaCreateSplitButton_ButtonClick(object sender, EventArgs e) {
	        // The main part of the split button acts exactly like the "add area" menu item.
	        AreaAddToolStripMenuItem_Click(this, null);
	    }
	    
	    private void AreaCreateSplitButton_DropDownButtonClick(object sender, EventArgs e) {
	        // Whether remove is enabled is recomputed from the current selection each time the
	        // menu opens.
	        areaRemoveToolStripMenuItem.Enabled = IsEnabledAreaRemoveControl();
	        
	        Point point = new Point(0, 0);
	        // Opens the menu from the button's top-left corner towards the upper right.
	        areaCreateContextMenuStrip.Show(areaCreateSplitButton, point, System.Windows.Forms.ToolStripDropDownDirection.AboveRight);
	        GC.KeepAlive(this);
	    }
	
	    private void AreaGroupAddSplitButton_ButtonClick(object sender, EventArgs e) {
	        areaDataGridView.CancelEdit();
	        // Uses the currently selected group ID as the target of AddAreaGroup, with an empty
	        // trailing argument.
	        uint id = SelectedSmokeExhaustAreaGroupID;
	        OnCommand("|AddAreaGroup:" + id + ":");
	        GC.KeepAlive(this);
	    }
	
	    private void AreaGroupAddSplitButton_DropDownButtonClick(object sender, EventArgs e) {      
	        // The edit and remove items are enabled from the selection at the moment the menu
	        // opens.
	        areaGroupEdit2ToolStripMenuItem.Enabled = IsEnabledGroupEditControl();
	        areaGroupRemove2ToolStripMenuItem.Enabled = IsEnabledGroupRemoveControl();
	
	        Point point = new Point(0, 0);
	        areaGroupContextMenuStrip.Show(areaGroupAddSplitButton, point, System.Windows.Forms.ToolStripDropDownDirection.AboveRight);
	        GC.KeepAlive(this);
	    }
	
	    /**
	     * @description 	排煙エリアグループ順序設定の表示
	     */
	    private void AreaGroupOrderToolStripMenuItem_Click(object sender, EventArgs e) {
	        SmokeExhaustAreaGroupOrderDialog areaGroupOrderDialog = new SmokeExhaustAreaGroupOrderDialog(document);
	        // Any result other than OK leaves the document unchanged.
	        if(Application.ModalDialog.Show(areaGroupOrderDialog) != DialogResult.OK) {
	            GC.KeepAlive(this);
	        }
	        else {
	            List<uint> newAreaGroupOrder = areaGroupOrderDialog.AreaGroupOrder;
	            List<uint> areaGroups = new List<uint>();
	            foreach (SmokeExhaustAreaGroup group in document.SmokeExhaustAreaSetting.GetSortedAreaGroups(false)) {
	                areaGroups.Add(group.ID);
	            }
	            String param = "";
	            
	            // Joins the new order as comma-separated IDs; an order of 3, 1, 2 gives "3,1,2".
	            foreach (uint id in newAreaGroupOrder) {
	                if (!string.IsNullOrEmpty(param)) {
	                    param+= ",";
	                }
	                param+= id;
	            }
	            
	            // Each renamed group adds a name segment and a fan-code segment; group 3 named A
	            // with fan code F1 adds "|SetAreaGroupName:3:A|SetAreaGroupFanCode:3:F1".
	            var namingGroups = areaGroupOrderDialog.ChangeAreaGroupNames;
	            String ope = "";
	            foreach (uint id in namingGroups.Keys) {
	                String name = namingGroups[id].Item1;
	                String fanCode = namingGroups[id].Item2;
	                ope += "|SetAreaGroupName:" + id + ":" + name;
	                ope += "|SetAreaGroupFanCode:" + id + ":" + fanCode;
	            }
	
	            String commandName = settingEditCommand;
	            // The order segment uses 0 in its ID field. Order and renames are sent together as
	            // one settingEditCommand.
	            OnCommand(commandName, "|SetAreaGroupOrder:0:" + param + ope);
	            GC.KeepAlive(this);
	        }
	    }
	    
	    /**
	     * @description 	排煙エリアの追加
	     */
	    private void AreaAddToolStripMenuItem_Click(object sender, EventArgs e) {
	        areaDataGridView.CancelEdit();
	        
	        uint id = 0;
	        // Only the first selected area ID is used as the source area.
	        foreach (uint selectedId in SelectedSmokeExhaustAreaIDs) {
	            id = selectedId;
	            break;
	        }
	        
	        // When no area is selected, the first selected group row, if any, becomes the source
	        // in SourceGroupMode.
	        if (id == 0) {
	            bool isGroup = false;
	            uint groupId = 0;
	            foreach (object selectedCell in areaDataGridView.SelectedCells) {
	                DataGridViewCell cell = (DataGridViewCell)selectedCell;
	                if (IsGroupRow(cell.RowIndex)) {
	                    isGroup = true;
	                    groupId = ((SmokeExhaustAreaPanel.RowGroupTag)cell.OwningRow.Tag).GroupID;
	                    break;
	                }
	            }
	            if (isGroup) {
	                OnCommand("|AddArea:" + groupId + ":SourceGroupMode");
	                GC.KeepAlive(this);
	                return;
	            }
	        }
	        // Otherwise the source is the first selected area, or 0 when neither an area nor a
	        // group row is selected.
	        OnCommand("|AddArea:" + id + ":SourceAreaMode");
	        GC.KeepAlive(this);
	    }
	
	    /**
	     * @description 	部屋から排煙エリアを一括作成
	     */
	    private void AreaAutoAddToolStripMenuItem_Click(object sender, EventArgs e) {
	        areaDataGridView.CancelEdit();
	        // Bulk creation from rooms targets the currently selected group.
	        OnCommand("|AddAreasByRoom:" + SelectedSmokeExhaustAreaGroupID + ":");
	        GC.KeepAlive(this);
	    }
	
	    /**
	     * @description 排煙エリアのグループ変更
	     */
	    private void AreaGroupChangeToolStripMenuItem_Click(object sender, EventArgs e) {
	        areaDataGridView.CancelEdit();
	        
	        // uint.MaxValue is the sentinel for "no common group". The first area found sets the
	        // group, and a different group resets it and stops the loop; areas in groups 2, 2 give
	        // 2, while groups 2, 5 give uint.MaxValue. IDs with no area are skipped.
	        uint groupId = 4294967295u;
	        foreach (object selectedAreaID in SelectedSmokeExhaustAreaIDs) {
	            uint areaId = (uint)selectedAreaID;
	            SmokeExhaustArea area = document.SmokeExhaustAreas[areaId];
	            if(area == null) {
	                continue;
	            }
	            if(groupId == 4294967295u) {
	                groupId = area.GroupID;
	            }
	            else if(groupId != area.GroupID) {
	                groupId = 4294967295u;
	                break;
	            }
	        }   
	
	        SmokeExhaustAreaGroupChangeDialog dialog = new SmokeExhaustAreaGroupChangeDialog(document);
	        // The dialog's group is preselected only when every found area shares one group.
	        if(groupId != 4294967295u) {
	            dialog.SmokeExhaustAreaGroupID = groupId;
	        }
	        if(Application.ModalDialog.Show(dialog) != DialogResult.OK) {
	            GC.KeepAlive(this);
	        }
	        else {
	            // When the dialog reports IsAutoValue, no change is sent.
	            if(dialog.IsAutoValue) {
	                GC.KeepAlive(this);
	            } else {
	                // Copies the selected IDs first so that the same set can be selected again
	                // with SetSelectedRows after the command.
	                UInt32Collection cache = SelectedSmokeExhaustAreaIDs.Clone();
	                String changeGroup = "";
	                foreach (object selectedAreaID in cache) {
	                    uint areaId = (uint)selectedAreaID;
	                    uint id = dialog.SmokeExhaustAreaGroupID;
	                    // Every area is moved to the same group chosen in the dialog.
	                    changeGroup += "|SetAreaGroup:" + areaId + ":" + id;
	                }
	                OnCommand(settingEditCommand, changeGroup);
	                SetSelectedRows(cache);
	            }
	        }
	    }
	
	    /**
	     * @description 排煙エリアグループの追加
	     */
	    private void AreaGroupAddToolStripMenuItem_Click(object sender, EventArgs e) {
	        AreaGroupAddSplitButton_ButtonClick(this, null);
	    }
	
	    private void AreaRemoveToolStripMenuItem_Click(object sender, EventArgs e) {
	        areaDataGridView.CancelEdit();
	        // Builds the confirmation text; each existing area adds a line of the form
	        // [group]-[floor]-[name], and the group part is omitted when the group is not found.
	        String str = "次の排煙エリアを削除します。よろしいですか？";
	        str+= "\r\n";
	        String command = "";
	        foreach (object selectedAreaID in SelectedSmokeExhaustAreaIDs) {
	            uint id = (uint)selectedAreaID;
	            SmokeExhaustArea area = document.SmokeExhaustAreas[id];
	            if (Convert.ToBoolean(area != null)) {
	                str+= "\r\n";
	                SmokeExhaustAreaGroup group = document.SmokeExhaustAreaSetting.get_AreaGroup(area.GroupID);
	                if (Convert.ToBoolean(group != null)) {
	                    str+= "[" + group.Name + "]-";
	                }
	                str+= "[" + area.BaseFloorName + "]-[" + area.Name + "]";
	            }
	            // The RemoveArea segment is added even for an ID with no area; only its line in
	            // the message is skipped.
	            command += "|RemoveArea:" + id + ":";
	        }
	        // The command is sent only when the user answers Yes.
	        if(Application.MessageBox.ShowInformationYesNo(str, areaRemoveToolStripMenuItem.Text) == DialogResult.Yes) {
	            OnCommand(command);
	        }
	    }
	
	    /**
	     * @description 	排煙口の自動選定
	     */
	    private void DiffuserSelectionToolStripMenuItem_Click(object sender, EventArgs e) {
	        String command = "";
	        // Auto-selection applies only to area rows where the column 8 check returns true and
	        // whose fixture type is Diffuser.
	        foreach(DataGridViewRow r in SelectedAreaRows) {
	            bool val=false;
	            if(DiffuserCheckCell_GetCellDisplayValue(r.Cells[8], out val)) {
	                SmokeExhaustArea area = r.Tag as SmokeExhaustArea;
	                if(area != null) {
	                    if(cacheDiffusersByAreas.GetFixtureType(area.ID) == SmokeExhaustAreaPanel.SmokeExhaustFixtureType.Diffuser) {
	                        
	                        AutoSelectionDiffuserRow(r);
	                        
	                        String val0 = "";
	                        // The update lines for the diffuser size and aperture ratio are
	                        // appended only when AddUpdateCommandLine returns true for that cell.
	                        if(AddUpdateCommandLine(r.Cells[colIndexDiffuserSize], ref val0)) {
	                            command+= val0;
	                        }
	                        if(AddUpdateCommandLine(r.Cells[colIndexApertureRatio], ref val0)) {
	                            command+= val0;
	                        }
	                    }
	                }
	            }
	        }  
	        if (!string.IsNullOrEmpty(command)) {
	            OnCommand(command);
	        }
	    }
	    
	    /**
	     * @description 	排煙口の配置
	     */
	    private void DiffuserCheckOnToolStripMenuItem_Click(object sender, EventArgs e) {
	        String command = null;
	        // The enables list holds the areas that are refused: those whose referenced-space cell
	        // (column 5) is not enabled, or whose fixture type is EdgeWovenWire or Mixied.
	        var enables = new List<SmokeExhaustArea>();
	        String message = "";
	        foreach (DataGridViewRow r in SelectedAreaRows) {
	            SmokeExhaustArea area = r.Tag as SmokeExhaustArea;
	            if(area != null) {                 
	                 var fixtureType = cacheDiffusersByAreas.GetFixtureType(area.ID);
	                 if (ReferenceSpaceCell_IsEnabledEntity(r.Cells[5]) && 
	                     fixtureType!=SmokeExhaustAreaPanel.SmokeExhaustFixtureType.EdgeWovenWire &&
	                     fixtureType!=SmokeExhaustAreaPanel.SmokeExhaustFixtureType.Mixied) 
	                    {
	                        bool val = false;
	                        // Only rows whose column 8 check returns false are changed: the count
	                        // is set to 1, the diffuser is auto-selected, and then the count's
	                        // update line is appended.
	                        if(!DiffuserCheckCell_GetCellDisplayValue(r.Cells[8], out val)) {
	                            r.Cells[colIndexDiffuserCount].Value = 1;  
	                            AutoSelectionDiffuserRow(r);      
	                            // Reset for each row so that each row contributes only its own
	                            // line.
	                            command = "";
	                            if(AddUpdateCommandLine(r.Cells[colIndexDiffuserCount], ref command)) {
	                                message+= command;
	                            }
	                        }
	                     } else {
	                        enables.Add(area);
	                     }
	            }
	        }  
	        // All refused areas are reported by name in one information box before the command is
	        // sent.
	        if(enables.Count != 0) {
	            string item = "下記のエリアは部屋への参照が無い、もしくはその他の理由により、排煙口は配置できません。";
	            foreach(SmokeExhaustArea area in enables) {
	                item += "\n・" + area.Name;
	            }
	            Application.MessageBox.ShowInformation(item, "排煙エリア");
	        }
	        if (!string.IsNullOrEmpty(message)) {
	            OnCommand(message);
	        }
	    }
	
	    /// <summary>
	    /// Mirrors the placement handler: eligible rows whose check returns true get a count of 0.
	    /// Refused rows are skipped silently.
	    /// </summary>
	    private void DiffuserCheckOffToolStripMenuItem_Click(object sender, EventArgs e) {
	        String command = null;
	        String message = "";
	        foreach (DataGridViewRow r in SelectedAreaRows) {
	            SmokeExhaustArea area = r.Tag as SmokeExhaustArea;
	            if(area != null) {   
	                 var fixtureType = cacheDiffusersByAreas.GetFixtureType(area.ID);
	                 if (ReferenceSpaceCell_IsEnabledEntity(r.Cells[5]) &&
	                     fixtureType!=SmokeExhaustAreaPanel.SmokeExhaustFixtureType.EdgeWovenWire &&
	                     fixtureType!=SmokeExhaustAreaPanel.SmokeExhaustFixtureType.Mixied) 
	                    {
	                        bool val = false;
	                        if(DiffuserCheckCell_GetCellDisplayValue(r.Cells[8], out val)) {
	                            r.Cells[colIndexDiffuserCount].Value = 0;  
	                            command = "";
	                            if(AddUpdateCommandLine(r.Cells[colIndexDiffuserCount], ref command)) {
	                                message+= command;
	                            }
	                        }
	                    }
	            }
	        }  
	        if (!string.IsNullOrEmpty(message)) {
	            OnCommand(message);
	        }
	    }
	
	    private void AdjacentAreaSelectionToolStripMenuItem_Click(object sender, EventArgs e) {
	        // Sends a named command with pipe-prefixed IDs; areas 4 and 7 give "|4|7". The direct
	        // cast requires SelectedAreaRows to yield only area rows.
	        String commandLineName = "Cmd.Facility.SmokeExhaustAreaSetAdjacentAreasByRoute";
	        String commandLine = "";
	        foreach (DataGridViewRow r in SelectedAreaRows) {
	            uint id = ((SmokeExhaustArea)r.Tag).ID;
	            commandLine = commandLine + "|" + id;
	        }  
	        // Sent even when no rows are selected, in which case the line is empty.
	        OnCommand(commandLineName, commandLine);
	    }
	    
	    private void AdjacentAreaClearToolStripMenuItem_Click(object sender, EventArgs e) {
	        String commandLine = "";
	        foreach (DataGridViewRow r in SelectedAreaRows) {
	            uint id = ((SmokeExhaustArea)r.Tag).ID;
	            // Adds one ClearAdjacentAreas segment per selected area.
	            commandLine += "|ClearAdjacentAreas:" + id + ":";
	        }  
	        OnCommand(commandLine);
	    }
	
	    private void SynchronousAreaClearToolStripMenuItem_Click(object sender, EventArgs e) {
	        String commandLine = "";
	        foreach (DataGridViewRow r in SelectedAreaRows) {
	            uint id = ((SmokeExhaustArea)r.Tag).ID;
	            // Adds one ClearSynchronousAreas segment per selected area, following the same
	            // pattern as clearing adjacent areas.
	            commandLine += "|ClearSynchronousAreas:" + id + ":";
	        }  
	        OnCommand(commandLine);
	    }
	    
	    private void AreaGroupEditToolStripMenuItem_Click(object sender, EventArgs e) {
	        areaDataGridView.CancelEdit();
	        
	        uint groupId;
	        // Acts only when a group row is selected.
	        DataGridViewRow areaGroupRow = SelectedAreaGroupRow;
	        if (areaGroupRow != null) {
	            groupId = ((SmokeExhaustAreaPanel.RowGroupTag)areaGroupRow.Tag).GroupID;
	            StringCollection names = new StringCollection();
	            // Passes the names of every group except the one being edited to the dialog.
	            foreach (SmokeExhaustAreaGroup group in document.SmokeExhaustAreaSetting.GetSortedAreaGroups(true)) {
	                if (groupId != group.ID) {
	                    names.Add(group.Name);
	                }
	            }
	            SmokeExhaustAreaGroup group2 = document.SmokeExhaustAreaSetting.get_AreaGroup(groupId);
	            if (group2 == null) {
	                GC.KeepAlive(this);
	            }
	            else {
	                // Group ID 0 is treated as the default group. Its name is not sent, but its
	                // fan code still is.
	                bool isDefaultGroup = groupId == 0U;
	                SmokeExhaustAreaGroupEditDialog dialog = new SmokeExhaustAreaGroupEditDialog(names, isDefaultGroup);         
	            	dialog.SmokeExhaustAreaGroupName = group2.Name;
	            	dialog.SmokeExhaustAreaFanCode = group2.FanCode;
	                if(Application.ModalDialog.Show(dialog) != DialogResult.OK) {
	                    GC.KeepAlive(this);
	                }
	                else {
	                    String str = "";
	                    if(!isDefaultGroup) {
	                        str = str + "|SetAreaGroupName:" + groupId + ":" + dialog.SmokeExhaustAreaGroupName;
	                    }
	                    str = str + "|SetAreaGroupFanCode:" + groupId + ":" + dialog.SmokeExhaustAreaFanCode;
	                    OnCommand(str);
	                }
	            }
	        }
	        else {
	            GC.KeepAlive(this);
	        }
	    }
	}
}
