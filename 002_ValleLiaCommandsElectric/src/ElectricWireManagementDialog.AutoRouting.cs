/*
 * Fills in cable routes for the main-line and wire rows of the management dialog, and copies one
 * column's value along the main-line grid. AutoRouting passes the rows to an auto-routing dialog.
 * When that dialog returns OK, it reads back each row's route layers and asks the command for the
 * nearest chain of route entities between facility base points. It writes that chain into the
 * row's route list under a construction id, taken from ConstructDivisionSetting when the row's own
 * id is listed there and otherwise from the default. Main-line rows are handled in groups, and the
 * paths within a group are split at their common prefixes, so a shared segment lands on one row
 * and each branch row keeps its own remainder. AutoFillMainLine copies a single column's value
 * from a source row onto a run of neighbouring rows, forward or backward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public partial class ElectricWireManagementDialog : Form
    {
        /// <summary>
        /// Rows are changed only after the auto-routing dialog closes with OK; on any other result
        /// nothing is touched. Rows are updated in place, so the two grid refreshes at the end are
        /// needed to show the new routes.
        /// </summary>
        private void AutoRouting()
        {
            // Wire rows with empty management info and no draft layer are left out. The dialog
            // receives this filtered list, so the wire index later passed to GetWireRouteLayers is
            // a position in wireRows, not in wireDisplayRows.
            var wireRows = new List<WireRow>();
            foreach(var row in wireDisplayRows){
                if(row.WireManagementInfo.IsEmpty() == true && row.DraftLayer == null){
                	continue;
                }
                wireRows.Add(row);
            }
            // The dialog gets the current tab and both row sets, and the chosen route layers are
            // read back from it later by row index.
            var dlg = new ElectricWireManagementAutoRoutingDialog(command);
            dlg.SelectedTabIndex = tabControl.SelectedIndex;
            dlg.SetMainLineRows(mainLineDisplayRows);
            dlg.SetWireRows(wireRows);
            if (ModalDialog.Show(dlg) == DialogResult.OK) {
                // The loop body only changes row contents and never adds or removes rows, so the
                // count taken here stays valid throughout.
                var count = mainLineDisplayRows.Count;
                for (var mainLineRowIndex = 0; mainLineRowIndex < count; mainLineRowIndex++) {
                    var mainLineRow = mainLineDisplayRows[mainLineRowIndex];
                    var startEntityKey = mainLineRow.MainLineManagementInfoBranchItem.StartEntityKey;
                    FacilityEntity startFacilityEntity = command.Database.FindEntity(startEntityKey) as FacilityEntity;
                    // Only a row whose start entity is a FacilityEntity heads a group.
                    // Continuation rows have non-facility starts, so they also stop here when the
                    // outer loop reaches them, and each group is processed once from its head.
                    if (startFacilityEntity == null) {
                        continue;
                    }
                    var repeatIndex = mainLineRowIndex;
                    var index = mainLineRowIndex + 1;
                    // Extends the group over following rows whose SequenceNumber is above 1 and
                    // whose start entity is not a facility; repeatIndex ends on the group's last
                    // row, or stays on the head when nothing follows. Example: sequence numbers
                    // 1,2,3,1 with no facility starts after row 0 give a group of rows 0 to 2.
                    while (index < mainLineDisplayRows.Count) {
                        var tmp = mainLineDisplayRows[index];
                        if (tmp.SequenceNumber <= 1) {
                            break;
                        }
                        var endEntityKey = tmp.MainLineManagementInfoBranchItem.StartEntityKey;
                        if (command.Database.FindEntity(endEntityKey) is FacilityEntity) {
                            break;
                        }
                        repeatIndex = index;
                        index++;
                    }
                    // The first row in the group whose ConstructionID appears in
                    // ConstructDivisionSetting supplies the group id; if none does, the default id
                    // is kept.
                    var id = this.GetDefaultConstructionID();
                    for (var rowIndex = mainLineRowIndex; rowIndex <= repeatIndex; rowIndex++) {
                        var tmp = mainLineDisplayRows[rowIndex].MainLineManagementInfoBranchItem.ConstructionID;
                        if (this.ConstructDivisionSetting.Contains(tmp)) {
                            id = tmp;
                            break;
                        }
                    }
                    // Every branch path in the group is searched from the head facility's base
                    // point and floor.
                    var floor = startFacilityEntity.BaseFloor;
                    var sp = startFacilityEntity.BasePoint;
                    // These five lists run in parallel, one entry per reachable branch target, and
                    // are always added to and removed from together so an index means the same
                    // branch in each.
                    var indexList = new List<int>();
                    var intList = new List<int>();
                    var layers = new List<EntityKeys>();
                    var floorList = new List<string>();
                    var pointArray = new PointArray();
                    // skippedCount counts consecutive rows without a facility end before the next
                    // row that has one. It is stored with that row and reset at every facility
                    // end, even one not recorded because its layers are empty. Example: rows 1 and
                    // 2 lack end facilities and row 3 has one with layers, so indexList gets 3 and
                    // intList gets 2.
                    var skippedCount = 0;
                    for (var j = mainLineRowIndex + 1; j <= repeatIndex; j++) {
                        var endEntityKey = mainLineDisplayRows[j].MainLineManagementInfoBranchItem.EndEntityKey;
                        FacilityEntity endFacilityEntity = command.Database.FindEntity(endEntityKey) as FacilityEntity;
                        if (endFacilityEntity == null) {
                            skippedCount++;
                        } else {
                            var rowLayers = dlg.GetMainLineRouteLayers(j);
                            if (rowLayers.Count >= 1) {
                                indexList.Add(j);
                                intList.Add(skippedCount);
                                layers.Add(rowLayers);
                                floorList.Add(endFacilityEntity.BaseFloor);
                                var point = endFacilityEntity.BasePoint;
                                pointArray.Add(point);
                            }
                            skippedCount = 0;
                        }
                    }
                    // If the head row has layers, it is routed straight to its own end facility.
                    // If it has none, the union of the branch layers becomes the search set for
                    // the branch paths, and the head row's routes are left as they are in that
                    // branch.
                    var routeLayers = dlg.GetMainLineRouteLayers(mainLineRowIndex);
                    var routeUnresolved = true;
                    if (routeLayers.Count >= 1) {
                        var endEntityKey = mainLineRow.MainLineManagementInfoBranchItem.EndEntityKey;
                        var endFacilityEntity = command.Database.FindEntity(endEntityKey) as FacilityEntity;
                        if (endFacilityEntity != null) {
                            mainLineRow.MainLineManagementInfoBranchItem.ClearRoutes();
                            // The route list starts with an id-only entry; each found entity then
                            // adds an entity entry followed by another id-only entry, so the list
                            // alternates and ends on an id-only entry. A null search leaves just
                            // the first entry.
                            mainLineRow.MainLineManagementInfoBranchItem.AddRoute(id);
                            var ep = endFacilityEntity.BasePoint;
                            var routeEntityList = this.command.GetNearestRouteEntities(sp, routeLayers, floor, ep, routeLayers, endFacilityEntity.BaseFloorName);
                            if (routeEntityList != null) {
                                for (var k = 0; k < routeEntityList.Count; k++) {
                                    var entityKey = routeEntityList[k].EntityKey;
                                    mainLineRow.MainLineManagementInfoBranchItem.AddRoute(id, entityKey);
                                    mainLineRow.MainLineManagementInfoBranchItem.AddRoute(id);
                                }
                            }
                            // routeUnresolved stays true only when the head row has layers but no
                            // facility at its end; in that case the head row is given the common
                            // prefix of the branch paths further down.
                            routeUnresolved = false;
                        }
                    } else {
                        // Combines the keys of every recorded branch's layers into one set to
                        // search from the head start point.
                        var entityKeySet = new EntityKeySet();
                        for (var l = 0; l < layers.Count; l++) {
                            entityKeySet.AddRange(layers[l]);
                        }
                        routeLayers = new EntityKeys(entityKeySet);
                        routeUnresolved = false;
                    }
                    // Holds one path per branch whose search succeeded. Failed entries are removed
                    // from the parallel lists instead of being added here, so both stay aligned by
                    // index.
                    var mainLineItemList = new List<List<FacilityEntity>>(indexList.Count);
                    if (indexList.Count != 0) {
                        for (var m = 0; m < indexList.Count; m++) {
                            var targetPoint = pointArray[m];
                            // Each branch path runs from the head start point, on routeLayers and
                            // the head floor, to the branch target on that branch's own layers and
                            // floor.
                            var routeEntityList = this.command.GetNearestRouteEntities(sp, routeLayers, floor, targetPoint, layers[m], floorList[m]);
                            // When no path is found, the branch row and the skipped rows just
                            // above it are each reduced to a single id-only route with no
                            // entities. The entry is dropped from all parallel lists, and m--
                            // makes the next pass examine the entry that moved into slot m.
                            if (routeEntityList == null) {
                                var rowIndex = indexList[m];
                                var idx = intList[m];
                                var branchRow = mainLineDisplayRows[rowIndex];
                                var tmp = branchRow.MainLineManagementInfoBranchItem.ConstructionID;
                                var constructionId = !this.ConstructDivisionSetting.Contains(tmp) ? id : tmp;
                                branchRow.MainLineManagementInfoBranchItem.ClearRoutes();
                                branchRow.MainLineManagementInfoBranchItem.AddRoute(constructionId);
                                // The idx skipped rows are walked upward starting at rowIndex - 1,
                                // so the rows from branch row - idx up to branch row - 1 are
                                // cleared.
                                if (idx >= 1) {
                                    rowIndex--;
                                    for (var remaining = idx; remaining > 0; remaining--) {
                                        var previousRow = mainLineDisplayRows[rowIndex];
                                        var previousTmp = branchRow.MainLineManagementInfoBranchItem.ConstructionID;
                                        var previousConstructionId = !this.ConstructDivisionSetting.Contains(previousTmp) ? id : previousTmp;
                                        previousRow.MainLineManagementInfoBranchItem.ClearRoutes();
                                        previousRow.MainLineManagementInfoBranchItem.AddRoute(previousConstructionId);
                                        rowIndex--;
                                    }
                                }
                                indexList.RemoveAt(m);
                                intList.RemoveAt(m);
                                layers.RemoveAt(m);
                                floorList.RemoveAt(m);
                                pointArray.RemoveAt(m);
                                m--;
                            } else {
                                mainLineItemList.Add(routeEntityList);
                            }
                        }
                        // endPoint is where the next branch segment starts; it moves forward to
                        // each computed branch point.
                        var endPoint = sp;
                        if (routeUnresolved == true) {
                            mainLineRow.MainLineManagementInfoBranchItem.ClearRoutes();
                            mainLineRow.MainLineManagementInfoBranchItem.AddRoute(id);
                            var branchPoint = default(ValleLia.Math.Point);
                            var keepLast = false;
                            // GetCommonRoutesIndex returns an index k into the paths and sets
                            // branchPoint and keepLast. A negative k means no shared prefix is
                            // used; otherwise entities 0..k of the first path go onto the head
                            // row, and the head row ends at branchPoint.
                            var commonRoutesIndex = command.GetCommonRoutesIndex(mainLineItemList, sp, pointArray, ref branchPoint, ref keepLast);
                            if (commonRoutesIndex >= 0) {
                                mainLineRow.MainLineManagementInfoBranchItem.EndPoint = branchPoint;
                                for (var n = 0; n <= commonRoutesIndex; n++) {
                                    var entityKey = mainLineItemList[0][n].EntityKey;
                                    mainLineRow.MainLineManagementInfoBranchItem.AddRoute(id, entityKey);
                                    mainLineRow.MainLineManagementInfoBranchItem.AddRoute(id);
                                }
                                // The shared prefix is cut from every path so later calls see only
                                // what remains. The first path loses k+1 entities. The other paths
                                // lose k when keepLast is set, keeping their last shared entity,
                                // and k+1 otherwise. Example: k = 2 removes 3 from path 0 and 2 or
                                // 3 from each other path.
                                mainLineItemList[0].RemoveRange(0, commonRoutesIndex + 1);
                                for (var listIndex = 1; listIndex < mainLineItemList.Count; listIndex++) {
                                    var removeCount = !keepLast ? commonRoutesIndex + 1 : commonRoutesIndex;
                                    mainLineItemList[listIndex].RemoveRange(0, removeCount);
                                }
                                endPoint = branchPoint;
                            } else {
                                mainLineRow.MainLineManagementInfoBranchItem.EndPoint = sp;
                            }
                        }
                        // Branches are consumed from the front. Each pass routes indexList[0] and
                        // then removes index 0 from all six lists, so mainLineItemList[0] is
                        // always the current branch's remaining path.
                        if (indexList.Count >= 1) {
                            do {
                                var branchRowIndex = indexList[0];
                                var skipCount = intList[0];
                                var branchRow = mainLineDisplayRows[branchRowIndex];
                                var tmp = branchRow.MainLineManagementInfoBranchItem.ConstructionID;
                                var constructionId = !this.ConstructDivisionSetting.Contains(tmp) ? id : tmp;
                                branchRow.MainLineManagementInfoBranchItem.ClearRoutes();
                                branchRow.MainLineManagementInfoBranchItem.AddRoute(constructionId);
                                // Skipped rows directly above the branch row are reset the same
                                // way as in the failure case, walking up from branchRowIndex - 1.
                                if (skipCount >= 1) {
                                    var previousRowIndex = branchRowIndex - 1;
                                    var remaining = skipCount;
                                    while (remaining > 0) {
                                        var previousRow = mainLineDisplayRows[previousRowIndex];
                                        var previousTmp = branchRow.MainLineManagementInfoBranchItem.ConstructionID;
                                        var previousConstructionId = !this.ConstructDivisionSetting.Contains(previousTmp) ? id : previousTmp;
                                        previousRow.MainLineManagementInfoBranchItem.ClearRoutes();
                                        previousRow.MainLineManagementInfoBranchItem.AddRoute(previousConstructionId);
                                        previousRowIndex--;
                                        remaining--;
                                    }
                                }
                                var nextBranchPoint = default(ValleLia.Math.Point);
                                var keepNextLast = false;
                                // Finds the prefix shared by the remaining paths, starting from
                                // endPoint, while pointArray still lists every remaining target.
                                var commonIndex = command.GetCommonRoutesIndex(mainLineItemList, endPoint, pointArray, ref nextBranchPoint, ref keepNextLast);
                                if (commonIndex >= 0) {
                                    // With skipped rows, the shared segment goes onto the topmost
                                    // skipped row at branchRowIndex - skipCount, which spans from
                                    // endPoint to the new branch point, and the branch row starts
                                    // at that branch point. Without skipped rows, the branch row
                                    // itself starts at endPoint and carries the shared segment.
                                    if (skipCount >= 1) {
                                        var startRow = mainLineDisplayRows[branchRowIndex - skipCount];
                                        var startTmp = startRow.MainLineManagementInfoBranchItem.ConstructionID;
                                        var startConstructionId = !this.ConstructDivisionSetting.Contains(startTmp) ? id : startTmp;
                                        startRow.MainLineManagementInfoBranchItem.StartPoint = endPoint;
                                        startRow.MainLineManagementInfoBranchItem.EndPoint = nextBranchPoint;
                                        for (var routeIndex = 0; routeIndex <= commonIndex; routeIndex++) {
                                            var entityKey = mainLineItemList[0][routeIndex].EntityKey;
                                            startRow.MainLineManagementInfoBranchItem.AddRoute(startConstructionId, entityKey);
                                            startRow.MainLineManagementInfoBranchItem.AddRoute(startConstructionId);
                                        }
                                        branchRow.MainLineManagementInfoBranchItem.StartPoint = nextBranchPoint;
                                    } else {
                                        branchRow.MainLineManagementInfoBranchItem.StartPoint = endPoint;
                                        for (var routeIndex = 0; routeIndex <= commonIndex; routeIndex++) {
                                            var entityKey = mainLineItemList[0][routeIndex].EntityKey;
                                            branchRow.MainLineManagementInfoBranchItem.AddRoute(constructionId, entityKey);
                                            branchRow.MainLineManagementInfoBranchItem.AddRoute(constructionId);
                                        }
                                    }
                                    // Trims the shared prefix with the same keepLast rule as for
                                    // the head row, so the next pass continues from
                                    // nextBranchPoint.
                                    mainLineItemList[0].RemoveRange(0, commonIndex + 1);
                                    for (var listIndex = 1; listIndex < mainLineItemList.Count; listIndex++) {
                                        var removeCount = !keepNextLast ? commonIndex + 1 : commonIndex;
                                        mainLineItemList[listIndex].RemoveRange(0, removeCount);
                                    }
                                    endPoint = nextBranchPoint;
                                } else {
                                    // With no shared prefix, the branch row starts where the
                                    // previous segment ended, and endPoint does not move.
                                    branchRow.MainLineManagementInfoBranchItem.StartPoint = endPoint;
                                }
                                // What is left of the current path after trimming is this branch
                                // row's own segment, appended after any shared entities it already
                                // received.
                                for (var routeIndex = 0; routeIndex < mainLineItemList[0].Count; routeIndex++) {
                                    var entityKey = mainLineItemList[0][routeIndex].EntityKey;
                                    branchRow.MainLineManagementInfoBranchItem.AddRoute(constructionId, entityKey);
                                    branchRow.MainLineManagementInfoBranchItem.AddRoute(constructionId);
                                }
                                indexList.RemoveAt(0);
                                intList.RemoveAt(0);
                                layers.RemoveAt(0);
                                floorList.RemoveAt(0);
                                pointArray.RemoveAt(0);
                                mainLineItemList.RemoveAt(0);
                            } while (indexList.Count >= 1);
                        }
                    }
                }
                // Wire rows are routed one at a time; wireRowIndex matches the list given to
                // SetWireRows. A row is rerouted only if both ends are facilities and the dialog
                // gives it at least one layer; otherwise its routes are kept.
                for (var wireRowIndex = 0; wireRowIndex < wireRows.Count; wireRowIndex++) {
                    var wireRow = wireRows[wireRowIndex];
                    var startEntityKey = wireRow.WireManagementInfo.StartEntityKey;
                    var startFacilityEntity = command.Database.FindEntity(startEntityKey) as FacilityEntity;
                    if (startFacilityEntity != null) {
                        var endEntityKey = wireRow.WireManagementInfo.EndEntityKey;
                        var endFacilityEntity = command.Database.FindEntity(endEntityKey) as FacilityEntity;
                        if (endFacilityEntity != null) {
                            var layers = dlg.GetWireRouteLayers(wireRowIndex);
                            if (layers.Count != 0) {
                                // Same id rule as for main lines: the row's own ConstructionID
                                // when it is listed in ConstructDivisionSetting, else the default.
                                var id = this.GetDefaultConstructionID();
                                var wireManagement = wireRow.WireManagementInfo;
                                if (this.ConstructDivisionSetting.Contains(wireManagement.ConstructionID)) {
                                    id = wireRow.WireManagementInfo.ConstructionID;
                                }
                                wireRow.WireManagementInfo.ClearRoutes();
                                wireRow.WireManagementInfo.AddRoute(id);
                                var wireEndPoint = endFacilityEntity.BasePoint;
                                var wireStartPoint = startFacilityEntity.BasePoint;
                                // Both ends are searched on the same layer set, using each
                                // facility's floor name.
                                var list = this.command.GetNearestRouteEntities(wireStartPoint, layers, startFacilityEntity.BaseFloorName, wireEndPoint, layers, endFacilityEntity.BaseFloorName);
                                if (list != null) {
                                    for (var routeIndex = 0; routeIndex < list.Count; routeIndex++) {
                                        var entityKey = list[routeIndex].EntityKey;
                                        wireRow.WireManagementInfo.AddRoute(id, entityKey);
                                        wireRow.WireManagementInfo.AddRoute(id);
                                    }
                                }
                            }
                        }
                    }
                }
                // Both grids are refreshed once, after every row change is done.
                this.UpdateMainLineDataGridView();
                this.UpdateWireDataGridView();
            }
        }

        /// <summary>
        /// Copies the chosen column of the source row onto count neighbours: rows rowIndex+1 to
        /// rowIndex+count when forward, otherwise rowIndex-1 down to rowIndex-count. Example:
        /// rowIndex 5 and count 3 give rows 6,7,8 forward or 4,3,2 backward. No range check is made
        /// here, so those rows must exist in mainLineDisplayRows; columns not listed are ignored.
        /// </summary>
        private void AutoFillMainLine(int columnIndex, int rowIndex, int count, bool forward)
        {
            var mainLine = mainLineDisplayRows[rowIndex];
            if (columnIndex == 4) {
                // GetAutoFillValues derives count values from the source Number, and values[i]
                // goes to the row i+1 steps away in the chosen direction, so a sequence can be
                // filled rather than one repeated value.
                var values = GetAutoFillValues(mainLine.MainLineManagementInfoBranchItem.Number, count, forward);
                if (forward == true) {
                    for (var i = 0; i < count; i++) {
                        this.SetMainLineBranchNumber(rowIndex + 1 + i, values[i], false);
                    }
                } else {
                    for (var i = 0; i < count; i++) {
                        this.SetMainLineBranchNumber(rowIndex - 1 - i, values[i], false);
                    }
                }
            } else if (columnIndex == 7) { // Layer
                // A source draft layer takes precedence; only when it is null is the LayerID
                // copied instead.
                if (mainLine.DraftLayer != null) {
                    if (forward == true) {
                        for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                            this.SetMainLineDraftLayer(i, mainLine.DraftLayer, false);
                        }
                    } else {
                        for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                            this.SetMainLineDraftLayer(i, mainLine.DraftLayer, false);
                        }
                    }
                } else {
                    if (forward == true) {
                        for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                            this.SetMainLineLayer(i, mainLine.MainLineManagementInfoBranchItem.LayerID, false);
                        }
                    } else {
                        for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                            this.SetMainLineLayer(i, mainLine.MainLineManagementInfoBranchItem.LayerID, false);
                        }
                    }
                }
            } else if (columnIndex == 8) { // Material
                if (forward == true) {
                    for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                        this.SetMainLineMaterial(i, mainLine.MainLineManagementInfoBranchItem.Material, false);
                    }
                } else {
                    for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                        this.SetMainLineMaterial(i, mainLine.MainLineManagementInfoBranchItem.Material, false);
                    }
                }
            } else if (columnIndex == 9) { // Size
                if (forward == true) {
                    for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                        this.SetMainLineSize(i, mainLine.MainLineManagementInfoBranchItem.Size, false);
                    }
                } else {
                    for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                        this.SetMainLineSize(i, mainLine.MainLineManagementInfoBranchItem.Size, false);
                    }
                }
            } else if (columnIndex == 10) { // Pipe
                if (forward == true) {
                    for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                        this.SetMainLinePipe(i, mainLine.MainLineManagementInfoBranchItem.Pipe, false);
                    }
                } else {
                    for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                        this.SetMainLinePipe(i, mainLine.MainLineManagementInfoBranchItem.Pipe, false);
                    }
                }
            } else if (columnIndex == 11) { // Division
                uint constructionId;
                // The division is read from the source row's first route entry; a source with no
                // routes copies 0.
                if (mainLine.MainLineManagementInfoBranchItem.Routes.Count >= 1) {
                    constructionId = mainLine.MainLineManagementInfoBranchItem.Routes[0].ConstructionID;
                } else {
                    constructionId = 0;
                }
                if (forward == true) {
                    for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                        this.SetMainLineConstructDivision(i, constructionId, false);
                    }
                } else {
                    for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                        this.SetMainLineConstructDivision(i, constructionId, false);
                    }
                }
            } else if(columnIndex == 12){
                // A nonzero StartEntityID copies the start entity key; otherwise the raw start
                // point is copied.
                if(mainLine.MainLineManagementInfoBranchItem.StartEntityID != 0){
                    if(forward == true){
                        for(var i = rowIndex + 1; i <= rowIndex + count; i++){
                            var entityKey = mainLine.MainLineManagementInfoBranchItem.StartEntityKey;
                            this.SetMainLineStartEntity(i, entityKey, false);
                        }
                    }else{
                        for(var i = rowIndex - 1; i >= rowIndex - count; i--){
                            var entityKey = mainLine.MainLineManagementInfoBranchItem.StartEntityKey;
                            this.SetMainLineStartEntity(i, entityKey, false);
                        }
                    }
                }else{
                    if(forward == true){
                        for(var i = rowIndex + 1; i <= rowIndex + count; i++){
                            var startPoint = mainLine.MainLineManagementInfoBranchItem.StartPoint;
                            this.SetMainLineStartPoint(i, startPoint, false);
                        }
                    }else{
                        for(var i = rowIndex - 1; i >= rowIndex - count; i--){
                            var startPoint = mainLine.MainLineManagementInfoBranchItem.StartPoint;
                            this.SetMainLineStartPoint(i, startPoint, false);
                        }
                    }
                }
            } else if(columnIndex == 13){
                // Same choice for the end: the entity key when EndEntityID is nonzero, otherwise
                // the end point.
                if(mainLine.MainLineManagementInfoBranchItem.EndEntityID != 0){
                    if(forward == true){
                        for(var i = rowIndex + 1; i <= rowIndex + count; i++){
                            var entityKey = mainLine.MainLineManagementInfoBranchItem.EndEntityKey;
                            this.SetMainLineEndEntity(i, entityKey, false);
                        }
                    }else{
                        for(var i = rowIndex - 1; i >= rowIndex - count; i--){
                            var entityKey = mainLine.MainLineManagementInfoBranchItem.EndEntityKey;
                            this.SetMainLineEndEntity(i, entityKey, false);
                        }
                    }
                }else{
                    if(forward == true){
                        for(var i = rowIndex + 1; i <= rowIndex + count; i++)
                        {
                            var endPoint = mainLine.MainLineManagementInfoBranchItem.EndPoint;
                            this.SetMainLineEndPoint(i, endPoint, false);
                        }
                    }else{
                        for(var i = rowIndex - 1; i >= rowIndex - count; i--){
                            var endPoint = mainLine.MainLineManagementInfoBranchItem.EndPoint;
                            this.SetMainLineEndPoint(i, endPoint, false);
                        }
                    }
                }
            } else if (columnIndex == MainLineRouteColumnIndex) {
                if (forward == true) {
                    for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                        var mainLineRow = mainLineDisplayRows[i];
                        // The whole route list is copied with CopyRoutes; no setter is used, so
                        // the route text is written straight into the grid cell to keep it in
                        // step.
                        mainLineRow.MainLineManagementInfoBranchItem.CopyRoutes(mainLine.MainLineManagementInfoBranchItem);
                        this.SetDataGridViewCellValue(this.mainLineDataGridView, MainLineRouteColumnIndex, i, 
                                                      this.GetRoutesText(mainLineRow.MainLineManagementInfoBranchItem));
                    }
                } else {
                    for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                        var mainLineRow = mainLineDisplayRows[i];
                        mainLineRow.MainLineManagementInfoBranchItem.CopyRoutes(mainLine.MainLineManagementInfoBranchItem);
                        this.SetDataGridViewCellValue(this.mainLineDataGridView, MainLineRouteColumnIndex, i, 
                                                      this.GetRoutesText(mainLineRow.MainLineManagementInfoBranchItem));
                    }
                }
            } else if (columnIndex == MainLineExtraLengthColumnIndex) {
                if (forward == true) {
                    for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                        this.SetMainLineExtraLength(i, mainLine.MainLineManagementInfoBranchItem.ExtraLengthExpression, false);
                    }
                } else {
                    for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                        this.SetMainLineExtraLength(i, mainLine.MainLineManagementInfoBranchItem.ExtraLengthExpression, false);
                    }
                }
            } else if (columnIndex == MainLineRemarkColumnIndex) {
                if (forward == true) {
                    for (var i = rowIndex + 1; i <= rowIndex + count; i++) {
                        this.SetMainLineRemark(i, mainLine.MainLineManagementInfoBranchItem.Remark, false);
                    }
                } else {
                    for (var i = rowIndex - 1; i >= rowIndex - count; i--) {
                        this.SetMainLineRemark(i, mainLine.MainLineManagementInfoBranchItem.Remark, false);
                    }
                }
            }
		}
    }
}
