/*
 * Lets the user pick one start element (equipment, header, pipe route or pipe part) and one or
 * more target elements, then routes pipes between them automatically. It shows the result as an
 * undoable preview until the user confirms it. The start and target picks go into two separate
 * selection sets. ConnectEntitiesCore turns them into Terminal*Item port lists, picks a layer
 * whose purpose matches, and calls the base FacilityConnect to draw, recording the new IDs in
 * tempraryCreatedEntityIDs and setting isFlushTemporary. Any change to a panel, layer, view or
 * tracker goes through ReConnectEntities, which undoes the preview and draws it again. OnEnter
 * undoes the preview and draws it once more for real, while SetRubberRooms and ClearRubberRooms
 * recolor the rooms for the routing rules.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using Layer = ValleLia.Drawing.Layer;
using Viewport = ValleLia.Drawing.Viewport;


namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Pipe variant of the generic automatic-connection command. The base class does the routing
    /// (FacilityConnect, connect-item index dictionary, dummy selections, trackers), and this class
    /// supplies pipe-specific terminal items, layer and purpose selection, room coloring and the
    /// overridden hooks the base calls while drawing.
    /// </summary>
    public class AutomaticConnectionGenericPipeCreate : AutomaticConnectionGenericCreate
    {

        /// <summary>
        /// Start terminal for a piece of equipment: one or more ports for each of the entity's
        /// chained items that is a connected end of pipe-category size. Items of other categories
        /// are ignored, so equipment with no pipe ends yields no terminal.
        /// </summary>
        private class TerminalPrimaryEquipmentItem : TerminalPrimaryItem
        {

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                // The base initialization runs first, and its failure stops here before any port
                // is added; BoundingBox below reads this.facilityEntity afterwards.
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                // Ports are numbered consecutively from 0 in the order ChainedItems.Values
                // enumerates them. The number becomes the port's ItemIndex, which the trackers
                // write into their names and ConnectItemTrackerClicked reads back, so the order
                // must stay stable between redraws.
                int connectItemIndex = 0;
                foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
                    if (chainedItem.ConnectEnd == true && chainedItem.Size.IsPipeCategory() == true) {
                        string purposeType = chainedItem.PurposeName;
                        // A header's ports are labeled with the fixed purpose "未設定の配管" instead of
                        // the chained item's own PurposeName. This label is what
                        // GetDegreeOfSuitabilityPurposeType compares against the representative
                        // purpose.
                        if (facilityEntity is Header) {
                            purposeType = "未設定の配管";
                        }

                        // An end that points straight up or down becomes four ports at the same
                        // point. Their direction arguments are the entity's Vector turned by 0,
                        // 90, 180 and 270 degrees about Z, so the route may leave horizontally on
                        // any side. trackerOffset is half the larger size: LRSize 50 and LUSize 80
                        // give 40.
                        if (chainedItem.Vector.IsParallel(Point.ZVector) == true) {
                            double trackerOffset = System.Math.Max(chainedItem.LRSize, chainedItem.LUSize) * 0.5;
                            Point point = facilityEntity.Vector;
                            for (uint i = 0u; i != 4u; ++i) {
                                short no = chainedItem.No;
                                TerminalConnectItem primaryConnectItem = new TerminalConnectItem(
                                    this, connectItemIndex, purposeType,
                                    ConnectTypes.Pipe,
                                    chainedItem.Point, point, chainedItem.Vector, no,
                                    chainedItem.LRSize,
                                    chainedItem.LUSize,
                                    trackerOffset);
                                this.connectItems.Add(primaryConnectItem);
                                ++connectItemIndex;
                                // The turn comes after the port is added, so index 0 gets the
                                // entity's Vector unturned and each later index is 90 degrees
                                // further.
                                point.RotateZ(90d);
                            }

                        } else {
                            // A horizontal end gives a single port that uses the chained item's
                            // own vector for both direction arguments and has no tracker offset.
                            short no = chainedItem.No;
                            TerminalConnectItem primaryConnectItem = new TerminalConnectItem(
                                this, connectItemIndex, purposeType,
                                ConnectTypes.Pipe,
                                chainedItem.Point,
                                chainedItem.Vector,
                                chainedItem.Vector,
                                no,
                                chainedItem.LRSize, chainedItem.LUSize);
                            this.connectItems.Add(primaryConnectItem);
                            ++connectItemIndex;
                        }
                    }
                }
                // With no qualifying end the terminal is rejected. The caller then either returns
                // no start item or removes this target from the list.
                if (this.connectItems.Count == 0) {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// The whole equipment box is reported, not just the port positions.
            /// </summary>
            public override Box BoundingBox {
                get {
                    Box boundingBox = this.facilityEntity.GetBoundingBox();
                    return boundingBox;
                }
            }

        }


        /// <summary>
        /// Start terminal for a vertical pipe route: four ports around the pipe's BasePoint, one on
        /// each side. Any entity that is not a Pipe passing IsPipe is rejected at the end.
        /// </summary>
        private class TerminalPrimaryVerticalPipeItem : TerminalPrimaryVerticalRouteItem
        {

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                Pipe pipe = facilityEntity as Pipe;
                if (pipe != null && pipe.IsPipe() == true) {
                    // The purpose is looked up by the pipe's PurposeID in the entity's own
                    // database. If it is not found, the terminal is rejected, because every port
                    // needs its PurposeType.
                    Purpose purpose = ((DbEntity)facilityEntity).Database.FindEntity(pipe.PurposeID) as Purpose;
                    if (purpose == null) {
                        return false;
                    }

                    // Both sizes come from chained item 1 only. Ports 0 and 2 use LUSize and ports
                    // 1 and 3 use LRSize.
                    double LRSize = pipe.get_ChainedItem((short)1).LRSize;
                    double LUSize = pipe.get_ChainedItem((short)1).LUSize;
                    Point point = pipe.BasePoint;
                    Point Y = pipe.YVector;
                    int connectItemIndex = 0;
                    // Each pass starts from BasePoint and moves half a size along the current Y,
                    // then turns Y by 90 degrees. With LUSize 60, LRSize 100 and Y starting at
                    // (0,1,0), port 0 sits 30 along Y, port 1 sits 50 along Y turned 90 degrees,
                    // port 2 sits 30 on the side opposite port 0, and port 3 sits 50 opposite port
                    // 1. So opposite ports share a size.
                    do {
                        Point point2 = point;
                        switch (connectItemIndex) {
                            case 0:
                            case 2:
                                point2 += Y * LUSize * 0.5;
                                break;
                            case 1:
                            case 3:
                                point2 += Y * LRSize * 0.5;
                                break;
                        }

                        TerminalConnectItem primaryConnectItem = new TerminalConnectItem(
                            this, connectItemIndex, purpose.PurposeType,
                            ConnectTypes.Pipe,
                            point2, Y, Y, 0,
                            LRSize, LUSize);
                        // These ports are flagged IsExcludeMainLineSize; the matching secondary
                        // vertical terminal leaves the flag unset.
                        primaryConnectItem.IsExcludeMainLineSize = true;
                        this.connectItems.Add(primaryConnectItem);
                        Y.RotateZ(90d);
                    } while (++connectItemIndex < 4);

                    if (this.connectItems.Count == 0) {
                        return false;
                    }

                    return true;
                }
                return false;
            }

        }



        /// <summary>
        /// Start terminal for a horizontal pipe route: ports at its connected pipe-category ends,
        /// plus two side ports at one point along the pipe. That point is the click position when
        /// the pipe was picked directly, otherwise its midpoint.
        /// </summary>
        private class TerminalPrimaryHorizonPipeItem : TerminalPrimaryItem
        {

            /// <summary>
            /// Position of the side ports, returned by the Point override.
            /// AddMainRouteTypeChangeTracker places its marker here.
            /// </summary>
            private Point selectedPoint;

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                // The pipe's purpose is looked up by PurposeID, and a missing purpose rejects the
                // terminal. All ports of this terminal share that purpose's PurposeType.
                Purpose purpose = ((DbEntity)facilityEntity).Database.FindEntity(facilityEntity.PurposeID) as Purpose;
                if (purpose == null) {
                    return false;
                }

                int connectItemIndex = 0;
                TerminalConnectItem primaryConnectItem;
                // End ports are numbered first, so the two side ports always come after them: with
                // two end ports, the side ports get indexes 2 and 3.
                foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
                    if (chainedItem.ConnectEnd == true && chainedItem.Size.IsPipeCategory() == true) {
                        short no = chainedItem.No;
                        primaryConnectItem = new TerminalConnectItem(
                            this, connectItemIndex, purpose.PurposeType,
                            ConnectTypes.Pipe,
                            chainedItem.Point,
                            chainedItem.Vector,
                            chainedItem.Vector,
                            no,
                            chainedItem.LRSize, chainedItem.LUSize);
                        connectItems.Add(primaryConnectItem);
                        ++connectItemIndex;
                    }
                }

                // Sizes and the tracker offset for the side ports come from chained item 1. The
                // default side point is the middle of chained items 1 and 2: ends at (0,0,0) and
                // (1000,0,0) give (500,0,0).
                double trackerOffset = System.Math.Max(facilityEntity.get_ChainedItem((short)1).LRSize, facilityEntity.get_ChainedItem((short)1).LUSize) * 0.5;
                Point point = (facilityEntity.get_ChainedItem((short)1).Point + facilityEntity.get_ChainedItem((short)2).Point) * 0.5;
                Point X = facilityEntity.Vector;
                // Y, obtained from X.Vertical(), is the direction given to the first side port;
                // the second side port gets it negated.
                Point Y = X.Vertical();

                // arg is the selection record passed by
                // ConnectEntitiesGetTerminalPrimaryEquipmentItem. Only a direct pick carries a
                // usable click point, so range picks keep the midpoint.
                if (arg is SelectedEntity) {
                    SelectedEntity selectEntity = (SelectedEntity)arg;
                    if (selectEntity.Method == SelectedEntity.SelectMethod.Direct) {
                        Line projectLine = new Line(facilityEntity.get_ChainedItem((short)1).Point, facilityEntity.get_ChainedItem((short)2).Point);
                        Line viewLine = projectLine;
                        Matrix matrix;
                        Viewport viewport = selectEntity.Viewport;
                        Point selectPoint = selectEntity.SelectPoint;
                        // The pipe line and the click are both transformed by the viewport matrix,
                        // so the comparison happens in the view's XY plane. Without a viewport,
                        // model coordinates are used as they are.
                        if (viewport != null) {
                            matrix = viewport.TransformMatrix;
                            viewLine.op_MultiplicationAssignment(matrix);
                            selectPoint.op_MultiplicationAssignment(matrix);
                        }
                        // The click is projected onto the view line, and only a projection that
                        // falls on the segment moves the side point. The ratio found in the view
                        // is then applied to projectLine with Lerp: a ratio of 0.25 on a pipe from
                        // (0,0) to (1000,0) gives (250,0).
                        Point onClickPoint = viewLine.ProjectXY(selectPoint);
                        if (viewLine.IsOnLineXY(onClickPoint)) {
                            double ratio = viewLine.GetProjectInterpolaterXY(onClickPoint);
                            point = projectLine.Lerp(ratio);
                        }
                    }
                }
                this.selectedPoint = point;

                // Two side ports are built at the same point: the first faces Y, then Y is negated
                // for the second.
                for (uint i = 0u; i != 2u; ++i) {
                    primaryConnectItem = new TerminalConnectItem(
                        this, connectItemIndex, purpose.PurposeType,
                        ConnectTypes.Pipe,
                        point, Y, Y, 0,
                        facilityEntity.get_ChainedItem((short)1).LRSize, facilityEntity.get_ChainedItem((short)1).LUSize,
                        trackerOffset);
                    primaryConnectItem.IsExcludeMainLineSize = true;
                    this.connectItems.Add(primaryConnectItem);
                    Y.op_MultiplicationAssignment(-1d);
                    ++connectItemIndex;
                }
                if (this.connectItems.Count == 0) {
                    return false;
                }

                return true;
            }

            public override Point Point {
                get {
                    return this.selectedPoint;
                }
            }

        }


        /// <summary>
        /// Start terminal for a joint, valve or other pipe part. Ports are built as for equipment,
        /// but every port is labeled "未設定の配管" whatever the chained item's purpose. The BoundingBox
        /// is not overridden.
        /// </summary>
        private class TerminalPrimaryPipePartsItem : TerminalPrimaryItem
        {

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                int connectItemIndex = 0;
                string purposeType = "未設定の配管";
                foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
                    if (chainedItem.ConnectEnd == true && chainedItem.Size.IsPipeCategory() == true) {
                        // A vertical end gives four ports turned in 90-degree steps about Z from
                        // the entity's Vector, sharing a tracker offset of half the larger size.
                        // Any other end gives one port along its own vector.
                        if (chainedItem.Vector.IsParallel(Point.ZVector) == true) {
                            double trackerOffset = System.Math.Max(chainedItem.LRSize, chainedItem.LUSize) * 0.5;
                            Point point = facilityEntity.Vector;
                            for (uint i = 0u; i != 4u; ++i) {
                                short no = chainedItem.No;
                                TerminalConnectItem primaryConnectItem = new TerminalConnectItem(
                                    this, connectItemIndex, purposeType,
                                    ConnectTypes.Pipe,
                                    chainedItem.Point, point, chainedItem.Vector, no,
                                    chainedItem.LRSize,
                                    chainedItem.LUSize,
                                    trackerOffset);
                                this.connectItems.Add(primaryConnectItem);
                                ++connectItemIndex;
                                point.RotateZ(90d);
                            }

                        } else {
                            short no = chainedItem.No;
                            TerminalConnectItem primaryConnectItem = new TerminalConnectItem(
                                this, connectItemIndex, purposeType,
                                ConnectTypes.Pipe,
                                chainedItem.Point, chainedItem.Vector, chainedItem.Vector, no,
                                chainedItem.LRSize, chainedItem.LUSize);
                            this.connectItems.Add(primaryConnectItem);
                            ++connectItemIndex;
                        }
                    }
                }
                // A part with no connected pipe-category end is rejected.
                if (this.connectItems.Count == 0) {
                    return false;
                }

                return true;
            }

        }


        /// <summary>
        /// Target-side counterpart of TerminalPrimaryEquipmentItem, with the same port rules:
        /// header ends are labeled "未設定の配管", a vertical end gives four ports in 90-degree steps,
        /// and any other end gives one port.
        /// </summary>
        private class TerminalSecondaryEquipmentItem : TerminalSecondaryItem
        {

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                int connectItemIndex = 0;
                foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
                    if (chainedItem.ConnectEnd == true && chainedItem.Size.IsPipeCategory() == true) {
                        string purposeType = chainedItem.PurposeName;
                        if (facilityEntity is Header) {
                            purposeType = "未設定の配管";
                        }

                        // trackerOffset is half the larger of LRSize and LUSize, used by all four
                        // ports of a vertical end.
                        if (chainedItem.Vector.IsParallel(Point.ZVector) == true) {
                            double trackerOffset = System.Math.Max(chainedItem.LRSize, chainedItem.LUSize) * 0.5;
                            Point point = facilityEntity.Vector;
                            for (uint i = 0u; i != 4u; ++i) {
                                short no = chainedItem.No;
                                TerminalConnectItem secondaryConnectItem = new TerminalConnectItem(
                                    this, connectItemIndex, purposeType,
                                    ConnectTypes.Pipe,
                                    chainedItem.Point, point, chainedItem.Vector, no,
                                    chainedItem.LRSize,
                                    chainedItem.LUSize,
                                    trackerOffset);
                                this.connectItems.Add(secondaryConnectItem);
                                ++connectItemIndex;
                                point.RotateZ(90d);
                            }

                        } else {
                            short no = chainedItem.No;
                            TerminalConnectItem secondaryConnectItem = new TerminalConnectItem(
                                this, connectItemIndex, purposeType,
                                ConnectTypes.Pipe,
                                chainedItem.Point,
                                chainedItem.Vector,
                                chainedItem.Vector,
                                no,
                                chainedItem.LRSize, chainedItem.LUSize);
                            this.connectItems.Add(secondaryConnectItem);
                            ++connectItemIndex;
                        }
                    }
                }
                // Equipment without a connected pipe-category end is dropped from the target list
                // by ConnectEntitiesGetTerminalSecondaryItems.
                if (this.connectItems.Count == 0) {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// As on the start side, the whole equipment box is reported.
            /// </summary>
            public override Box BoundingBox {
                get {
                    Box boundingBox = this.facilityEntity.GetBoundingBox();
                    return boundingBox;
                }
            }

        }


        /// <summary>
        /// Target-side counterpart of TerminalPrimaryVerticalPipeItem. It builds the same four side
        /// ports around BasePoint, but the purpose comes from facilityEntity.PurposeID and the
        /// ports are not flagged IsExcludeMainLineSize.
        /// </summary>
        private class TerminalSecondaryVerticalPipeItem : TerminalSecondaryVerticalRouteItem
        {

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                Pipe pipe = facilityEntity as Pipe;
                if (pipe != null && pipe.IsPipe() == true) {
                    Purpose purpose = ((DbEntity)facilityEntity).Database.FindEntity(facilityEntity.PurposeID) as Purpose;
                    if (purpose == null) {
                        return false;
                    }

                    double LRSize = pipe.get_ChainedItem((short)1).LRSize;
                    double LUSize = pipe.get_ChainedItem((short)1).LUSize;
                    Point point = pipe.BasePoint;
                    Point Y = pipe.YVector;
                    int connectItemIndex = 0;
                    // Ports 0 and 2 sit half LUSize from BasePoint and ports 1 and 3 half LRSize,
                    // with Y turned 90 degrees after each port.
                    do {
                        Point point2 = point;
                        switch (connectItemIndex) {
                            case 0:
                            case 2:
                                point2 += Y * LUSize * 0.5;
                                break;
                            case 1:
                            case 3:
                                point2 += Y * LRSize * 0.5;
                                break;
                        }

                        TerminalConnectItem secondaryConnectItem = new TerminalConnectItem(
                            this, connectItemIndex, purpose.PurposeType,
                            ConnectTypes.Pipe,
                            point2, Y, Y, 0,
                            LRSize, LUSize);
                        this.connectItems.Add(secondaryConnectItem);
                        Y.RotateZ(90d);
                    } while (++connectItemIndex < 4);

                    if (this.connectItems.Count == 0) {
                        return false;
                    }

                    return true;
                }
                return false;
            }

        }


        /// <summary>
        /// Target-side horizontal pipe: only its connected pipe-category ends become ports. It is
        /// initialized with a null arg and has no side ports, so no click position is used.
        /// </summary>
        private class TerminalSecondaryHorizonPipeItem : TerminalSecondaryItem
        {

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                // A missing purpose rejects the terminal; otherwise every port gets its
                // PurposeType.
                Purpose purpose = ((DbEntity)facilityEntity).Database.FindEntity(facilityEntity.PurposeID) as Purpose;
                if (purpose == null) {
                    return false;
                }

                int connectItemIndex = 0;
                foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
                    if (chainedItem.ConnectEnd == true && chainedItem.Size.IsPipeCategory() == true) {
                        short no = chainedItem.No;
                        TerminalConnectItem secondaryConnectItem = new TerminalConnectItem(
                            this, connectItemIndex, purpose.PurposeType,
                            ConnectTypes.Pipe,
                            chainedItem.Point,
                            chainedItem.Vector,
                            chainedItem.Vector,
                            no,
                            chainedItem.LRSize, chainedItem.LUSize);
                        this.connectItems.Add(secondaryConnectItem);
                        ++connectItemIndex;
                    }
                }
                // A horizontal pipe with no connected pipe end yields no target.
                if (this.connectItems.Count == 0) {
                    return false;
                }

                return true;
            }

        }


        /// <summary>
        /// ヘッダーの起点: its ports as an equipment's (the equipment items give a header's ports
        /// the purpose that every pipe purpose matches); its trackers show no purpose.
        /// </summary>
        private class TerminalPrimaryHeaderItem : TerminalPrimaryEquipmentItem
        {
        }

        /// <summary>
        /// ヘッダーの引下口: as TerminalPrimaryHeaderItem.
        /// </summary>
        private class TerminalSecondaryHeaderItem : TerminalSecondaryEquipmentItem
        {
        }

        /// <summary>
        /// Target-side counterpart of TerminalPrimaryPipePartsItem: every port is labeled "未設定の配管".
        /// A vertical end gives four turned ports and any other end gives one.
        /// </summary>
        private class TerminalSecondaryPipePartsItem : TerminalSecondaryItem
        {

            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (base.Initialize(facilityEntity, arg) == false) {
                    return false;
                }

                int connectItemIndex = 0;
                string purposeType = "未設定の配管";
                foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
                    if (chainedItem.ConnectEnd == true && chainedItem.Size.IsPipeCategory() == true) {
                        if (chainedItem.Vector.IsParallel(Point.ZVector) == true) {
                            double trackerOffset = System.Math.Max(chainedItem.LRSize, chainedItem.LUSize) * 0.5;
                            Point point = facilityEntity.Vector;
                            for (uint i = 0u; i != 4u; ++i) {
                                short no = chainedItem.No;
                                TerminalConnectItem secondaryConnectItem = new TerminalConnectItem(
                                    this, connectItemIndex, purposeType,
                                    ConnectTypes.Pipe,
                                    chainedItem.Point, point, chainedItem.Vector, no,
                                    chainedItem.LRSize,
                                    chainedItem.LUSize,
                                    trackerOffset);
                                this.connectItems.Add(secondaryConnectItem);
                                ++connectItemIndex;
                                point.RotateZ(90d);
                            }

                        } else {
                            short no = chainedItem.No;
                            TerminalConnectItem secondaryConnectItem = new TerminalConnectItem(
                                this, connectItemIndex, purposeType,
                                ConnectTypes.Pipe,
                                chainedItem.Point, chainedItem.Vector, chainedItem.Vector, no,
                                chainedItem.LRSize, chainedItem.LUSize);
                            this.connectItems.Add(secondaryConnectItem);
                            ++connectItemIndex;
                        }
                    }
                }
                // A part without a connected pipe-category end is dropped from the targets.
                if (this.connectItems.Count == 0) {
                    return false;
                }

                return true;
            }

        }
 

        /// <summary>
        /// 自動接続設定の情報（ユーザー設定）
        /// </summary>
        private AutomaticConnectionGenericPipeSetting automaticConnectionSetting {
            // Null when the base's selected setting is not a pipe setting; OnStart then returns
            // without entering the selection step.
            get {
                return (this.SelectedAutomaticConnectionSetting as AutomaticConnectionGenericPipeSetting);
            }
        }

        #region コマンド初期処理

        private AutomaticConnectionGenericHeightPanel heightPanel;				// 高さ設定
        private AutomaticConnectionGenericRoomPanel roomPanel;					// 部屋設定
        private AutomaticConnectionGenericDesignPanel designPanel;				// 詳細設定
        private AutomaticConnectionGenericDebugPanel debugPanel;				// デバック設定

        private SelectEntity selectEntityEquipment;								// 接続機器器具選択情報
        private SelectEntity selectEntityFixtures;								// 引廻し管の選択情報
        /// <summary>
        /// True while a preview drawn by ConnectEntities(true) is in the document. Every path that
        /// redraws, commits or leaves the command undoes it first, then clears this flag and
        /// tempraryCreatedEntityIDs together.
        /// </summary>
        private bool isFlushTemporary;											// 仮生成
        /// <summary>
        /// IDs of pipes created by the current preview. OnSelectingEntity refuses them, so preview
        /// pipes cannot be picked as start or target.
        /// </summary>
        private UInt32Collection tempraryCreatedEntityIDs;						// 仮生成された構成要素とルート要素のIDコレクション
        private DrawingModes drawingMode;										// 作図モード
        private bool isTrackerClicked;											// トラッカーがクリックされたか
        /// <summary>
        /// An empty string means no purpose has been derived yet. ConnectEntitiesCore switches
        /// layers only when the derived purpose differs from this value, and OnLayerChanged
        /// remembers a chosen layer only when the layer's purpose equals it.
        /// </summary>
        private string representativePurposeType;								// 仮作図中かどうかと、仮作図した場合のMAINルートの用途
        /// <summary>
        /// Built once in OnInitialize and read by GetDegreeOfSuitabilityPurposeType to rank ports
        /// of related purposes.
        /// </summary>
        private Dictionary<string, StringCollection> compatibilityPurposeDictionary;	// キーの用途に対する配管同士の親和用途のコレクション
        /// <summary>
        /// Raised around layer changes made by this class, so OnLayerChanged does not start a
        /// nested reconnect.
        /// </summary>
        private Boolean isSkipEvent;											// レイヤー切替でのイベント発生を抑止する必要がある場合に使用する

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AutomaticConnectionGenericPipeCreate()
		{
		}

		/// <summary>
		/// コマンド初期化
		/// </summary>
		/// <param name="cmd">コマンド指定されたオプション</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択要素</param>
		/// <returns>成功/失敗</returns>
		public override Boolean OnInitialize(
			String[] cmd, 
			String[] args,
			SelectEntity selectEntity)
		{
			// OnLayerChanged returns early while this flag is set, so a layer event raised while
			// the layer panel is added does not try to reconnect before the other panels and
			// selection sets exist.
			this.isSkipEvent = true;
			base.AddFacilityLayerPanel(23, SubMaterialMode.None, "");
			this.isSkipEvent = false;
			base.OnInitialize(cmd, args, selectEntity);

			// 高さ設定
			this.heightPanel = new AutomaticConnectionGenericHeightPanel(AutomaticConnectionSettingType.Pipe);
			// Each settings panel change calls ReConnectEntities, so the preview follows the panel
			// values immediately.
			this.heightPanel.HeightChanged += new EventHandler(HeightPanel_HeightChanged);
			base.AddPanel(this.heightPanel, 20);

			// 部屋設定
			this.roomPanel = new AutomaticConnectionGenericRoomPanel(AutomaticConnectionSettingType.Pipe);
			this.roomPanel.PanelChanged += new EventHandler(RoomPanel_PanelChanged);
			base.AddPanel(this.roomPanel, 20);

			// 詳細設定
			this.designPanel = new AutomaticConnectionGenericDesignPanel(AutomaticConnectionSettingType.Pipe);
			this.designPanel.PanelChanged += new EventHandler(DesignPanel_PanelChanged);
			base.AddPanel(this.designPanel, 20, true);

			// デバッグ設定
			if (Application.Debug == true) {
				this.debugPanel = new AutomaticConnectionGenericDebugPanel();
				this.debugPanel.PanelChanged += new EventHandler(DebugPanel_PanelChanged);
				base.AddPanel(this.debugPanel, 20);

				this.debugSettings = new DebugSettings();
				this.UpdateDebugSettings();
			}

			// The selection passed to the command is discarded; the command works only with its
			// own two selection sets below.
			selectEntity.Clear();

			// 接続機器器具選択設定
			this.selectEntityEquipment = new SelectEntity();
			// Start selection allows no module, range or group picks, because
			// ConnectEntitiesGetTerminalPrimaryEquipmentItem accepts exactly one selected element.
			this.selectEntityEquipment.EnabledSelectModule = false;
			this.selectEntityEquipment.EnabledSelectRange = false;
			this.selectEntityEquipment.EnabledSelectGroup = false;

			// 引廻し管の選択設定
			this.selectEntityFixtures = new SelectEntity();
			// Target selection keeps range selection, so several targets can be picked at once;
			// each becomes one TerminalSecondaryItem.
			this.selectEntityFixtures.EnabledSelectGroup = false;

			this.drawingMode = DrawingModes.Automatic;
			this.tempraryCreatedEntityIDs = new UInt32Collection();
			this.compatibilityPurposeDictionary = this.GetCompatibilityPurposeDictionary();

			// デバッグ設定
			this.debugSettings = new DebugSettings();
			this.debugSettings.IsReviseMainLineToNearFixture = false;
			return true;
		}

		/// <summary>
		/// 開始処理
		/// </summary>
		public override void OnStart()
		{
			// Entities of these kinds are hidden for the duration of the command through
			// HideEntityInCommand.
			this.HideEntityInCommand = (DrawingResource.HideEntityInCommandFlags.General | DrawingResource.HideEntityInCommandFlags.Equipment | DrawingResource.HideEntityInCommandFlags.Duct | DrawingResource.HideEntityInCommandFlags.Pipe | DrawingResource.HideEntityInCommandFlags.Electric | DrawingResource.HideEntityInCommandFlags.CableRack | DrawingResource.HideEntityInCommandFlags.Conduit | DrawingResource.HideEntityInCommandFlags.Fixture | DrawingResource.HideEntityInCommandFlags.Dimension);
			// Without a pipe setting nothing else is prepared, and SelectItem is left unassigned.
			if (this.automaticConnectionSetting == null) {
				return;
			} else {
				// Start state: the start selection is active, there is no representative purpose,
				// and the layer panel is disabled until targets exist.
				this.SelectItem = this.selectEntityEquipment;
				this.representativePurposeType = "";
				this.LayerPanel.Enabled = false;
				this.OperationMessage = "自動接続の基点とする機器器具、もしくは引き出し元とする配管を選択してください。";

				SetRubberRooms();
			}
		}
		#endregion

		#region コマンドの終了処理

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnEnd()
		{
			// Leaving the command discards any uncommitted preview, so only connections confirmed
			// with OnEnter remain.
			if (this.isFlushTemporary)
			{
				base.Undo();
				this.isFlushTemporary = false;
				this.tempraryCreatedEntityIDs.Clear();
			}

			// Trackers, dummy selections and both selection sets are cleared, and room colors are
			// reset before the command ends.
			base.ClearTracker();
			base.ClearDummySelectEntity();
			this.selectEntityEquipment.Clear();
			this.selectEntityFixtures.Clear();

			ClearRubberRooms();
		}

		#endregion

		#region 次へ処理

		/// <summary>
		/// 次へ処理（基点選択に戻す）
		/// </summary>
		public override void OnEnter()
		{
			// 引廻し管モードで選択が無い場合はコマンドを終了する
			if (this.SelectItem == this.selectEntityFixtures && this.selectEntityFixtures.Count == 0)
			{
				base.CommandEnd();
				return;
			}

			// Commit: the preview is undone and the same selections are drawn again with
			// isTemporaryCreate false. The current absolute height goes into the height history
			// only when that final draw succeeds.
			if (this.isFlushTemporary)
			{
				base.Undo();
				if (this.ConnectEntities(false) == true)
				{
					this.heightPanel.AddHistoryHeight(this.heightPanel.AbsoluteHeight);
				}
				this.isFlushTemporary = false;
				this.tempraryCreatedEntityIDs.Clear();
			}

			// Whether or not anything was committed, the command returns to the start step with a
			// fresh drawing mode and no tracker choice, ready for the next connection.
			base.ClearTracker();
			base.ClearDummySelectEntity();
			this.selectEntityEquipment.Clear();
			this.selectEntityFixtures.Clear();
			this.ClearConnectItemIndexDic();
			this.drawingMode = DrawingModes.Automatic;
			this.isTrackerClicked = false;
			this.SelectItem = this.selectEntityEquipment;

			this.representativePurposeType = "";
			this.LayerPanel.Enabled = false;
			this.OperationMessage = "自動接続の基点とする機器器具、もしくは引き出し元とする配管を選択してください。";

			SetRubberRooms();
		}

		/// <summary>
		/// 次へ(ステータス)処理
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// 引廻し管モードで、選択が無い場合は無効
			if (this.SelectItem == this.selectEntityFixtures && this.selectEntityFixtures.Count == 0) {
				// Enter is disabled only in the target step with an empty target set, matching the
				// case where OnEnter would end the command.
				status.Enabled = false;
			} else {
				status.Enabled = true;
			}
		}

		#endregion

		#region 戻る処理

		/// <summary>
		/// 戻る処理
		/// </summary>
		public override void OnBack()
		{
			// Trackers are removed first, because both branches below change what they refer to.
			base.ClearTracker();

			// In the start step, Back undoes the most recent committed connection while FlushCount
			// is at least 1; when there is nothing to undo, it ends the command.
			if (this.SelectItem == this.selectEntityEquipment)
			{
				// 元に戻すカウントが残っている場合は、それを戻す
				if (this.FlushCount >= 1)
				{
					base.Undo();
					SetRubberRooms();
				}
				else {
					base.CommandEnd();
				}
			}
			else if (this.SelectItem == this.selectEntityFixtures)
			{
				// 引廻し管モードの場合は機器器具の選択に戻る
				if (this.isFlushTemporary)
				{
					base.Undo();
					this.isFlushTemporary = false;
					this.tempraryCreatedEntityIDs.Clear();
				}

				base.ClearDummySelectEntity();
				this.selectEntityEquipment.Clear();
				this.selectEntityFixtures.Clear();
				this.ClearConnectItemIndexDic();
				this.drawingMode = DrawingModes.Automatic;
				this.isTrackerClicked = false;
				this.SelectItem = this.selectEntityEquipment;

				this.representativePurposeType = "";
				this.LayerPanel.Enabled = false;
				this.OperationMessage = "自動接続の基点とする機器器具、もしくは引き出し元とする配管を選択してください。";

				SetRubberRooms();
			}
		}

		/// <summary>
		/// 戻る(ステータス)処理
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		#endregion

		#region 要素の選択処理

		/// <summary>
		/// 選択判定
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override Boolean OnSelectingEntity(DbEntity entity)
		{
			// Selection filter for both steps. Anything that is not a FacilityEntity is refused.
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity == null) {
				return false;
			}

			// A SingleLine stands for two double routes, and both must exist. In the target step,
			// at least one route must have a connected end (the first route's item 1 or the other
			// route's item 2), and the connected route is judged below. In the start step the
			// first route is always judged.
			if (facilityEntity is SingleLine) {
				SingleLine singleLine = (SingleLine)facilityEntity;
				FacilityEntity doubleRoute = singleLine.GetDoubleRoute(true);
				FacilityEntity otherDoubleRoute = singleLine.GetDoubleRoute(false);
				if (doubleRoute != null && otherDoubleRoute != null) {
					if (this.SelectItem == this.selectEntityFixtures) {
						if (doubleRoute.ChainedItems[(short)1].ConnectEnd == false && otherDoubleRoute.ChainedItems[(short)2].ConnectEnd == false) {
							return false;
						}

						if (doubleRoute.ChainedItems[(short)1].ConnectEnd == true) {
							facilityEntity = doubleRoute;
						} else {
							facilityEntity = otherDoubleRoute;
						}

					} else {
						facilityEntity = doubleRoute;
					}

				} else {
					return false;
				}
			}

			// 作図中に作図した物は選択しない
			if (this.tempraryCreatedEntityIDs.Contains(facilityEntity.ID) == true) {
				return false;
			}

			// トラッカーで追加したDummyEntityは選択しない
			if (this.IsDummySelectEntity(facilityEntity.ID) == true) {
				return false;
			}

			// Equipment qualifies when any chained item is a connected end of pipe-category size.
			if (facilityEntity.IsMachine()) {
				// 機器器具：接続条件（少なくとも１つの配管系の終端が接続されていること）（他の選択条件はない）
				Boolean isValid = false;
				foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
					if (chainedItem.Size.IsPipeCategory() == true && chainedItem.ConnectEnd == true) {
						isValid = true;
						break;
					}
				}

				return isValid;

			} else if (facilityEntity.IsPipe()) {

				// Pipe routes of refrigerant two- or three-pipe size are always refused, because
				// ConnectEntitiesCore cannot draw refrigerant layers.
				if (facilityEntity.IsRoute()) {
					// ルート：冷媒以外のルート
					if (facilityEntity.get_ChainedItem((short)1).Size.IsRefrigerantPipe2Category() || facilityEntity.get_ChainedItem((short)1).Size.IsRefrigerantPipe3Category()) {
						return false;
					}
					// As a start, any other pipe route is accepted. As a target, it must have a
					// connected end at item 1 or item 2.
					if (this.SelectItem == this.selectEntityEquipment) {
						return true;

					} else {
						if (facilityEntity.ChainedItems[(short)1].ConnectEnd == false && facilityEntity.ChainedItems[(short)2].ConnectEnd == false) {
							return false;
						}

						return true;
					}

				} else if (facilityEntity is Joint || facilityEntity is Valve) {
					// 継手・弁：接続条件（少なくとも１つの配管系の終端が接続されていること）（他の選択条件はない）
					foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values) {
						if (chainedItem.ConnectEnd == true) {
							return true;
						}
					}
				}
			}
			// Other pipe parts and all non-pipe entities fall through to here and are refused.
			return false;
		}


		/// <summary>
		/// 選択した要素が変った時（コマンドの中で認識した時に呼ばれます）処理
		/// 一度のイベントで複数回呼ばれる場合があります
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// Called after every selection change, possibly several times per event. Trackers are
			// always rebuilt from scratch.
			this.ClearTracker();

			if (this.SelectItem == this.selectEntityEquipment)
			{
				// Dummy selections are rebuilt from the current start pick on each call.
				this.ClearDummySelectEntity();

				if (this.selectEntityEquipment.Count >= 1)
				{
					FacilityEntity routeEntity = this.selectEntityEquipment.get_Item(0).Entity as FacilityEntity;
					if (routeEntity is SingleLine)
					{
						routeEntity = ((SingleLine)routeEntity).GetDoubleRoute();
					}

					// 引廻し管の取得禁止範囲に、選択したルートを配置
					if (routeEntity != null && routeEntity.IsVerticalRoute() == true)
					{
						ContainerNode containerNode = routeEntity.GetContainerNode();
						if (containerNode != null)
						{
							List<ContainerNode> nodes = containerNode.GetNodes_ParallelNodeWithBranchingNode();
							if (nodes != null)
							{
								foreach (ContainerNode node in nodes)
								{
									if (node.ID != 0u)
									{
										this.AddDummySelectEntity(node.ID);
									}
								}
							}
						}
					}

                    // Once a start exists the command moves to the target step; with no start it
                    // stays in the start step.
                    this.SelectItem = this.selectEntityFixtures;
					this.OperationMessage = "接続する機器器具、端部の見える配管を選択してください。";
				}

                SetRubberRooms();
			}
			else if (this.SelectItem == this.selectEntityFixtures)
			{
				// In the target step, any preview is undone before the new target set is drawn, so
				// at most one preview exists at a time.
				if (this.isFlushTemporary)
				{
					this.Undo();
					this.isFlushTemporary = false;
					this.tempraryCreatedEntityIDs.Clear();
				}

				if (selectEntityFixtures.Count == 0) {
					// Clearing all targets also forgets an earlier tracker choice, so the next
					// draw picks ports automatically again.
					this.isTrackerClicked = false;
				}

				if (this.selectEntityFixtures.Count != 0)
				{
					// The layer panel is usable only while targets exist. isFlushTemporary is set
					// only when the temporary draw succeeds, so a failed draw leaves nothing to
					// undo.
					this.LayerPanel.Enabled = true;
					if (this.ConnectEntities(true) == true)
					{
						this.isFlushTemporary = true;
					}
				}
				else
				{
					// With no targets left, the representative purpose and port choices are reset
					// and the rooms are recolored.
					this.representativePurposeType = "";
					this.LayerPanel.Enabled = false;

					ClearConnectItemIndexDic();
					SetRubberRooms();
				}

			}
		}

		#endregion

		#region 再作図判定の要素変更イベント

		/// <summary>
		/// オプション設定が変更された場合の処理
		/// </summary>
		public override void OnOptionSettingsChanged()
		{
            // Room color controls are reinitialized, then the whole selection handling runs again,
            // which also redraws the preview.
            this.roomPanel.InitializeColorControl();
			this.OnSelectChangedEntity();
		}

		/// <summary>
		/// 現在のレイアウトが変更された場合の処理
		/// </summary>
		public override void OnCurrentLayoutChanged()
		{
			// Layout, viewport and drawing-plane changes all redraw the preview because trackers
			// and projections depend on the view.
			this.ReConnectEntities();
		}

		/// <summary>
		/// 現在のビューポートが変更された場合の処理
		/// </summary>
		public override void OnCurrentViewportChanged()
		{
			this.ReConnectEntities();
		}

		/// <summary>
		/// 作図平面が変更された時に呼ばれます
		/// Family系の作図コマンドで作図平面が要素に影響している時に使用します
		/// </summary>
		/// <param name="id"></param>
		public override void OnDrawingPlaneChanged(UInt32 id)
		{
			this.ReConnectEntities();
		}

		/// <summary>
		/// 自動接続設定の情報を変更した場合に呼ばれます
		/// </summary>
		public override void OnAutomaticConnectionSettingChanged()
		{
			this.ReConnectEntities();
		}

		/// <summary>
		/// レイヤーが変更された場合の処理
		/// </summary>
		public override void OnLayerChanged()
		{
			// Layer changes made by this class (isSkipEvent set) are ignored. Layer changes made
			// by the user redraw the preview first.
			if (this.isSkipEvent == false)
			{
				this.ReConnectEntities();

				// A layer is remembered only when a representative purpose exists and the selected
				// layer's purpose has that same PurposeType. The ID is stored under a key ending
				// in the purpose type, such as
				// "Cmd.AutomaticConnectionGenericPipeCreate.PreviousLayerID.給水", which
				// ConnectEntitiesCore reads back.
				if (string.IsNullOrEmpty(this.representativePurposeType)) { return; }
				Layer layer = base.LayerPanel.SelectedLayer;
				if (layer == null) { return; }
				Purpose purpose = this.FindPurpose(layer.PurposeID);
				if (purpose == null) { return; }
				if (purpose.PurposeType != representativePurposeType) { return; }
				uint layerID = layer.ID;
				string purposeType = this.representativePurposeType;
				base.Parameters.set_UInt32("Cmd.AutomaticConnectionGenericPipeCreate.PreviousLayerID." + purposeType, layerID);
			}
		}

		/// <summary>
		/// レイヤーの表示/非表示が変更された場合の処理
		/// </summary>
		public override void OnLayerMaskStateChanged()
		{
			this.ReConnectEntities();
		}

		#endregion

		#region 再作図判定用メソッド

		/// <summary>
		/// 高さ設定用パネルの変更イベント処理
		/// </summary>
		/// <param name="sender">送信元</param>
		/// <param name="e">イベント情報</param>
		private void HeightPanel_HeightChanged(object sender, EventArgs e)
		{
			this.ReConnectEntities();
		}

		/// <summary>
		/// 部屋設定用パネルの変更イベント処理
		/// </summary>
		/// <param name="sender">送信元</param>
		/// <param name="e">イベント情報</param>
		private void RoomPanel_PanelChanged(object sender, EventArgs e)
		{
			this.ReConnectEntities();
		}

		/// <summary>
		/// 詳細設定用パネルの変更イベント処理
		/// </summary>
		/// <param name="sender">送信元</param>
		/// <param name="e">イベント情報</param>
		private void DesignPanel_PanelChanged(object sender, EventArgs e)
		{
			this.ReConnectEntities();
		}

		#endregion

		#region 禁止範囲作図用メソッド

		/// <summary>
		/// 要素に対応するルート要素を取得する
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		private FacilityEntity GetDoubleRoute(DbEntity entity)
		{
			// Maps a SingleLine to its route through GetDoubleRoute() and returns any other
			// FacilityEntity unchanged. Anything else gives null.
			SingleLine singleLine = entity as SingleLine;
			if (singleLine != null)
			{
				return singleLine.GetDoubleRoute();
			}

			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null)
			{
				return facilityEntity;
			}

			return null;
		}

		/// <summary>
		/// 対象の部屋名かどうか（ワイルドカード対応）
		/// </summary>
		/// <param name="name">元となる名前</param>
		/// <param name="pattern">名前の判定</param>
		/// <returns>該当する場合は true を返す</returns>
		private Boolean IsContainsTargetRoomName(String name, String pattern)
		{
			// An empty or null pattern matches nothing. Callers pass only non-empty room names.
			if (String.IsNullOrEmpty(pattern) == true) { return false; }

			// * を含むパターンをエスケープしてワイルドカードを置換
			string wildcardPattern = Regex.Escape(pattern);
			// Regex.Escape turns each '*' into "\*", which is then replaced with ".*", so '*' is
			// the only wildcard and every other character matches itself.
			wildcardPattern = wildcardPattern.Replace("\\*", ".*");

			// パターンに基づいてマッチングを行い、マッチした文字列を返す
			var matches = Regex.Matches(name, wildcardPattern);
			// Only a match covering the whole name counts. With pattern "廊下*", "廊下1" matches as
			// "廊下1" and returns true, while "北廊下" yields only "廊下", which differs from the name,
			// so it returns false.
			foreach (Match match in matches)
			{
				if (match.Value == name)
				{
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// 全ての部屋を対象に設定された色を設定する
        /// </summary>
		private void SetRubberRooms()
		{
			// Pending entity updates are cancelled before the rooms are rewritten.
			base.CancelUpdateEntities();

            foreach (ValleLia.Drawing.Zone zone in base.Document.GetRoomList(true))
            {
                // Each room from the document's room list is found by its external and local IDs.
                // Rooms that do not resolve to a Zone are skipped.
                EntityKey entityKey = new EntityKey(zone.ExternalID, zone.ID);

                ValleLia.Entities.General.Zone rewriteZone = base.FindEntity(entityKey) as ValleLia.Entities.General.Zone;
                if (rewriteZone != null)
                {
					// 外部参照の場合は現在の配置位置を設定する
                    if (entityKey.IsExternal == true)
                    {
                        // A room from an external reference is not edited in place. CreateEntity
                        // makes a new zone, placed at BasePoint plus ExternalBasePoint. A local
                        // room is backed up before its paint and color are changed.
                        Point externalBasePoint = rewriteZone.ExternalBasePoint;
                        Point basePoint = rewriteZone.BasePoint + externalBasePoint;

						rewriteZone = base.CreateEntity(rewriteZone) as ValleLia.Entities.General.Zone;
                        rewriteZone.BasePoint = basePoint;
                    }
                    else
                    {
                        rewriteZone.Backup();
                    }

					// 対象の廊下幅等通過可能の部屋
					if (this.IsTargetPassageRoom(entityKey, true) == true)
					{
						// 作図設定の色で書き換え
						if (this.roomPanel.IsPassageRoomChecked == true)
						{
							rewriteZone.Paint = PaintFlags.None | PaintFlags.Display;
						}
						else
						{
							rewriteZone.Paint = PaintFlags.None;
						}
						System.Drawing.Color currency = ValleLia.Application.SystemColors.AutoConnectionMainRoute;
						rewriteZone.ZoneRubberColor = currency;
					}
					// 対象の部屋名の場合
					else if (this.IsTargetAvoidanceRoom(entityKey, true) == true)
					{
						// 作図設定の色で書き換え
						if (this.roomPanel.IsAvoidanceRoomChecked == true)
						{
							rewriteZone.Paint = PaintFlags.None | PaintFlags.Display;
						}
						else
						{
							rewriteZone.Paint = PaintFlags.None;
						}
						System.Drawing.Color aggressiveness = ValleLia.Application.SystemColors.AutoConnectionAvoidance;
						rewriteZone.ZoneRubberColor = aggressiveness;
					}
					else
					{
						rewriteZone.Paint = PaintFlags.None;
						System.Drawing.Color others = Application.SystemColors.AutoConnectionOtherRoom;
						rewriteZone.ZoneRubberColor = others;
					}
                }
            }

            base.SetRedrawLayout();
        }
        /// <summary>
        /// 全ての部屋の色を解除する
        /// </summary>
        private void ClearRubberRooms()
        {
            // Only local rooms have their rubber color reset to Color.Empty; rooms from external
            // references are left as they are.
            foreach (ValleLia.Drawing.Zone zone in base.Document.GetRoomList(true))
            {
                EntityKey entityKey = new EntityKey(zone.ExternalID, zone.ID);

                ValleLia.Entities.General.Zone rewriteZone = base.FindEntity(entityKey) as ValleLia.Entities.General.Zone;
                if (rewriteZone != null)
                {
                    if (entityKey.IsExternal == false)
                    {
						rewriteZone.ZoneRubberColor = System.Drawing.Color.Empty;
					}
                }
            }

            base.SetRedrawLayout();
        }

		#endregion

		#region 作図全般

		/// <summary>
		/// True only when the current layer's parts subset is a refrigerant two- or three-pipe set.
		/// A missing layer or subset gives false.
		/// </summary>
		private Boolean IsRefrigerantPipeLayer()
		{
			Layer layer = base.Layers.FindLayer(this.GetLayerID());
			if (layer == null)
			{
				return false;
			}
			PartsSubSet partsSubSet = base.FindEntity(layer.PartsSubSetID) as PartsSubSet;
			if (partsSubSet != null && (partsSubSet.IsRefrigerantPipe2() || partsSubSet.IsRefrigerantPipe3()))
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// 再接続する
        /// </summary>
        private void ReConnectEntities()
        {
            // Trackers are cleared and any preview is undone together with its pending updates
            // before drawing again. The preview flag is set again only when the new temporary draw
            // succeeds.
            this.ClearTracker();
            if (this.isFlushTemporary == true)
            {
                this.Undo();
                this.CancelUpdateEntities();
                this.isFlushTemporary = false;
                this.tempraryCreatedEntityIDs.Clear();
            }

            if (ConnectEntities(true) == true)
            {
                this.isFlushTemporary = true;
            }
        }


        /// <summary>
        /// 接続する
        /// </summary>
        /// <param name="isTemporaryCreate">true の場合は仮生成（ファミリー化なし）モード</param>
        private Boolean ConnectEntities(Boolean isTemporaryCreate)
        {
            // Rooms are recolored after temporary draws only. The final draw from OnEnter skips
            // the recoloring, and OnEnter then resets the step itself.
            Boolean result = this.ConnectEntitiesCore(isTemporaryCreate);

			if (isTemporaryCreate == false) {
                return result;
            }

			SetRubberRooms();
			return result;
        }


        /// <summary>
        /// 接続する
        /// </summary>
        /// <param name="isTemporaryCreate">true の場合は仮生成（ファミリー化なし）モード</param>
        private Boolean ConnectEntitiesCore(Boolean isTemporaryCreate)
        {
            // Leftover pending updates are cancelled so this draw starts from a clean update set.
            // Every exit below either flushes or cancels its own updates, or returns before making
            // any.
            this.CancelUpdateEntities();

            // テンポラリで生成した配管の生成元となる機器器具情報を取得
            TerminalPrimaryItem terminalPrimaryItem = this.ConnectEntitiesGetTerminalPrimaryEquipmentItem();
            // Null when the start selection does not hold exactly one element, or when its
            // terminal fails to initialize.
            if (terminalPrimaryItem == null)
            {
                return false;
            }

            // テンポラリで生成した配管の生成先となる機器器具情報を取得
            TerminalSecondaryItems terminalSecondaryItems = this.ConnectEntitiesGetTerminalSecondaryItems();
            // Targets that failed to initialize have already been removed, so an empty list here
            // means there is nothing to connect.
            if (terminalSecondaryItems.Count == 0)
            {
                return false;
            }

			// 接続ポイントのリスト作成
			this.InitializeConnectItemIndexDic(terminalPrimaryItem, terminalSecondaryItems, this.isTrackerClicked);

			// 接続要素から階高さを取得
			string floor = this.GetBaseFloorName(terminalSecondaryItems);

            // フロアレベルの更新
            if (this.CheckLayerIDAndFloor(floor) == 1)
            {
                return false;
            }

            // 引き出し元と引き出し先の機器器具から配管用途を決定
            string purposeType = DeriveRepresentativePurposeType(terminalPrimaryItem, terminalSecondaryItems);
            // The layer is switched only when the derived purpose is non-empty and differs from
            // the current one. The layer remembered by OnLayerChanged is tried first, and it
            // counts only if its purpose still has that PurposeType. Otherwise the first layer in
            // LayerCollection with that purpose is selected. If none matches, the current layer is
            // kept.
            if (!String.IsNullOrEmpty(purposeType) && purposeType != this.representativePurposeType)
            {
                string purposeTypeKey = "Cmd.AutomaticConnectionGenericPipeCreate.PreviousLayerID." + purposeType;
                uint previousLayerID = base.Parameters.GetUInt32(purposeTypeKey, 0u);
                Boolean isPreviousLayerSelected = false;
                Layer layer = base.Layers.FindLayer(previousLayerID);
                if (layer != null)
                {
                    Purpose purpose = this.FindPurpose(layer.PurposeID);
                    if (purpose != null)
                    {
                        if (purpose.PurposeType == purposeType)
                        {
                            // isSkipEvent keeps OnLayerChanged from running a nested reconnect
                            // while this draw is in progress.
                            this.isSkipEvent = true;
                            base.LayerPanel.SelectedLayer = layer;
                            this.isSkipEvent = false;
                            isPreviousLayerSelected = true;
                        }
                    }
                }
                if (isPreviousLayerSelected == false)
                {
                    foreach (Layer enumeratorLayer in base.Layers.LayerCollection)
                    {
                        Purpose enumeratorPurpose = this.FindPurpose(enumeratorLayer.PurposeID);
                        if (enumeratorPurpose != null)
                        {
                            if (enumeratorPurpose.PurposeType == purposeType)
                            {
                                this.isSkipEvent = true;
                                base.LayerPanel.SelectedLayer = enumeratorLayer;
                                this.isSkipEvent = false;
                                break;
                            }
                        }
                    }
                }
            }

            // Stored even when empty, so a later change back to a real purpose always counts as a
            // change.
            this.representativePurposeType = purposeType;

            // The check runs after any layer switch, because the derived purpose may have selected
            // a refrigerant layer. The draw then stops with an error message.
            if (this.IsRefrigerantPipeLayer() == true)
            {
                Application.Message.Error(@"冷媒2管式、冷媒3管式の作図には対応していません。");
                return false;
            }

            // 禁止範囲情報を作成
            Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles = this.CreateAvoidanceRoomRectangles(terminalPrimaryItem, terminalSecondaryItems);

            // デバッグ用の描画情報作成
            if (isTemporaryCreate == true)
            {
                DebugSettings debugSetting = this.debugSettings;
                if (debugSetting != null && debugSetting.IsFigureDisplay == true)
                {
                    this.CreateEntities_DebugMathCreate(terminalPrimaryItem, terminalSecondaryItems, avoidanceRoomRectangles);
                }
            }

            // 圧落抑止
            String keyName1 = "StaticSettings.Facility.NgOverLap";
            Boolean isSetting = base.DrawingSettings.GetBoolean(keyName1, true);
            String keyName = "StaticSettings.Facility.NgOverLap";
            base.DrawingSettings.set_Boolean(keyName, false);

            Boolean result = false;

            // 作図する
            MainLineItem mainLineItem = null;
            MainLineItem subLineItem = null;
            Container containerNodes = null;
            HashSet<UInt32> isSubLineSet = null;
            int toPrimaryConnectIndex = -1;
            Boolean isTrunkSubLineAxisChanged = false;
            // FacilityConnect returns its main line, sub line, created nodes, sub-line terminal
            // IDs and chosen primary port through ref parameters. drawingMode is passed by ref, so
            // the base may change it.
            result = this.FacilityConnect(isTemporaryCreate, null, terminalPrimaryItem, terminalSecondaryItems, avoidanceRoomRectangles, this.isTrackerClicked, ref mainLineItem, ref subLineItem, ref containerNodes, ref isSubLineSet, ref toPrimaryConnectIndex, ref isTrunkSubLineAxisChanged, ref this.drawingMode);

            if (result == true)
            {
                // トラッカー登録
                this.CreateTrackers(terminalPrimaryItem, terminalSecondaryItems, mainLineItem, subLineItem, isSubLineSet, toPrimaryConnectIndex, isTrunkSubLineAxisChanged);

                // 生成情報取得
                if (isTemporaryCreate == false && containerNodes != null && containerNodes.Nodes != null)
                {
                    this.Calc_UpdateVolumeData(0, containerNodes);
                }

                // テンポラリ生成配管のIDリストを作る
                foreach (ContainerNode containerNode in containerNodes.GetAllNodes())
                {
                    if (containerNode.ID != 0u)
                    {
                        FacilityEntity facilityEntity = (base.FindEntity(containerNode.ID)) as FacilityEntity;
                        if (facilityEntity == null)
                        {
                            continue;
                        }

                        if (facilityEntity.IsStatusCreate == true
                            && this.tempraryCreatedEntityIDs.Contains(facilityEntity.ID) == false)
                        {
                            this.tempraryCreatedEntityIDs.Add(facilityEntity.ID);
                        }
                    }
                }
            }

            String keyName2 = "StaticSettings.Facility.NgOverLap";
            base.DrawingSettings.set_Boolean(keyName2, isSetting);

            // A successful draw is flushed into the document; a failed one is cancelled, leaving
            // nothing to undo.
            if (result == true)
            {
                base.FlushUpdateEntities();
            }
            else
            {
                base.CancelUpdateEntities();
            }

            return result;
        }


        /// <summary>
        /// テンポラリで生成した配管の生成元となる機器器具情報を取得
        /// </summary>
        /// <returns></returns>
        private TerminalPrimaryItem ConnectEntitiesGetTerminalPrimaryEquipmentItem()
        {
            // Exactly one start element is required.
            if (this.selectEntityEquipment.Count != 1)
            {
                return null;
            }

            // 選択している要素の取得
            FacilityEntity facilityEntity = this.selectEntityEquipment.get_Item(0).Entity as FacilityEntity;
            if (facilityEntity == null)
            {
                return null;
            }

			// クリックした直線に重なっているルートを取得
            if (facilityEntity is SingleLine)
            {
                SingleLine singleLine = (SingleLine)facilityEntity;

				// クリックポイントを取得する
				Point onClickPoint;
				if (this.selectEntityEquipment.get_Item(0).Method == SelectedEntity.SelectMethod.Direct) {
					onClickPoint = this.selectEntityEquipment.get_Item(0).SelectPoint;

				} else {
					onClickPoint = singleLine.EndPoint;
					onClickPoint = (singleLine.StartPoint + onClickPoint) * 0.5;
				}

				foreach (uint onLineID in singleLine.OnLineIDs) {
					FacilityEntity routeEntity = this.FindEntity(onLineID) as FacilityEntity;
					if (routeEntity == null) { continue; }
					if (routeEntity.IsPipe() == false) { continue; }
					if (routeEntity.IsRoute() == false) { continue; }

					// The first vertical pipe route found is taken at once. A horizontal route is
					// taken only when the click, projected in the view's XY plane, falls on the
					// route's line, so the click decides between parallel routes.
					if (routeEntity.IsVerticalRoute() == true)
					{
						facilityEntity = routeEntity;
						break;
					} else {
						ContainerNode containerNode = routeEntity.GetContainerNode();
						if (containerNode == null) { continue; }
						if (containerNode.IsRoute() == false) { continue; }

						// 直線を取得
						Line projectLine = containerNode.Movement.GetLine();
						Matrix matrix;
						Viewport viewport = this.selectEntityEquipment.get_Item(0).Viewport;
						Point selectPoint = onClickPoint;
						if (viewport != null) {
							// クリック時のビューポートの変換マトリックスが有効の場合
							matrix = viewport.TransformMatrix;
							projectLine.op_MultiplicationAssignment(matrix);
							selectPoint.op_MultiplicationAssignment(matrix);
						}

						// クリックポイントを直線に射影
						Point onClickPoint2 = projectLine.ProjectXY(selectPoint);
						if (projectLine.IsOnLineXY(onClickPoint2) == true) { 
							facilityEntity = routeEntity;
							break;
						}

					}

				}

			}

			TerminalPrimaryItem terminalPrimaryItem;
			// The terminal class follows the element: a header or other equipment, a vertical or
			// horizontal route, or else a pipe part.
			if (facilityEntity.IsMachine()) {
				if (facilityEntity is Header == true) {
					terminalPrimaryItem = new TerminalPrimaryHeaderItem();
				} else {
					terminalPrimaryItem = new TerminalPrimaryEquipmentItem();
				}
			} else if (facilityEntity.IsRoute()) {
				if (facilityEntity.IsVerticalRoute() == true) {
					terminalPrimaryItem = new TerminalPrimaryVerticalPipeItem();
				} else {
					terminalPrimaryItem = new TerminalPrimaryHorizonPipeItem();
				}
			} else {
                terminalPrimaryItem = new TerminalPrimaryPipePartsItem();
            }

  			// The selection record is passed as arg so TerminalPrimaryHorizonPipeItem can place
  			// its side ports at the click. A failed initialization yields null.
  			if (terminalPrimaryItem.Initialize(facilityEntity, this.selectEntityEquipment.get_Item(0)) == false) {
                return null;
            }

            return terminalPrimaryItem;
        }

        /// <summary>
        /// テンポラリで生成した配管の生成先となる機器器具情報を取得
        /// </summary>
        /// <returns></returns>
        private TerminalSecondaryItems ConnectEntitiesGetTerminalSecondaryItems()
        {
            // One terminal per selected target. Entities that are not FacilityEntity are skipped,
            // and terminals that fail to initialize are removed, so the result can be shorter than
            // the selection.
            TerminalSecondaryItems terminalSecondaryItems = new TerminalSecondaryItems();

            // 選択している要素の取得
            for (int i = 0; i < this.selectEntityFixtures.Count; i++)
            {
                FacilityEntity facilityEntity = this.selectEntityFixtures.get_Item(i).Entity as FacilityEntity;
                if (facilityEntity != null)
                {
					// For a SingleLine target, a route whose checked end alone is connected is
					// chosen directly. If neither or both are connected, a direct click decides by
					// side.
					if (facilityEntity is SingleLine) {
						SingleLine singleLine = (SingleLine)facilityEntity;
						FacilityEntity doubleRoute = singleLine.GetDoubleRoute(true);
						FacilityEntity otherDoubleRoute = singleLine.GetDoubleRoute(false);

						// 片方のみが接続しているか
						if (doubleRoute.ChainedItems[(short)1].ConnectEnd == true && otherDoubleRoute.ChainedItems[(short)2].ConnectEnd == false) {
							facilityEntity = doubleRoute;
						} else if (doubleRoute.ChainedItems[(short)1].ConnectEnd == false && otherDoubleRoute.ChainedItems[(short)2].ConnectEnd == true) {
							facilityEntity = otherDoubleRoute;

						} else if (this.selectEntityFixtures.get_Item(i).Method == SelectedEntity.SelectMethod.Direct) {

							// クリックポイントを取得する
							Point onClickPoint = this.selectEntityFixtures.get_Item(i).SelectPoint;

							Point X = singleLine.Vector;
							Point point = singleLine.EndPoint;
							Point onCenterPoint = (singleLine.StartPoint + point) * 0.5;
							// When neither route has ConnectEnd set on its checked end, the click
							// side decides. The test is whether the click lies before or after the
							// line's midpoint along its direction. For a line from (0,0) to
							// (100,0) with X=(1,0), a click at x=30 gives a valvavan product of 20,
							// which is at least 0, so doubleRoute is used. A click at x=70 gives
							// -20, so otherDoubleRoute is used. A click exactly on the midpoint
							// goes to doubleRoute.
							if (Point.Valvavan(onCenterPoint - onClickPoint, X) >= 0.0) {
								facilityEntity = doubleRoute;
							} else {
								facilityEntity = otherDoubleRoute;
							}

						}

                    }

                    // The same class choice as on the start side, using the Secondary variants.
                    if (facilityEntity.IsMachine())
                    {
                        if (facilityEntity is Header == false) {
                            terminalSecondaryItems.Add(new TerminalSecondaryEquipmentItem());
                        } else {
                            terminalSecondaryItems.Add(new TerminalSecondaryHeaderItem());
                        }
                    }
                    else if (facilityEntity.IsRoute())
                    {
                        if (facilityEntity.IsVerticalRoute() == true) {
                            terminalSecondaryItems.Add(new TerminalSecondaryVerticalPipeItem());
                        } else {
                            terminalSecondaryItems.Add(new TerminalSecondaryHorizonPipeItem());
                        }
                    }
                    else
                    {
                        terminalSecondaryItems.Add(new TerminalSecondaryPipePartsItem());
                    }

                    // 生成品情報の初期化
                    TerminalSecondaryItem terminalSecondaryItem = terminalSecondaryItems[terminalSecondaryItems.Count - 1];
                    // Target terminals get a null arg, so no click position is used for them.
                    if (terminalSecondaryItem.Initialize(facilityEntity, null) == false)
                    {
                        terminalSecondaryItems.RemoveAt(terminalSecondaryItems.Count - 1);
                    }
                }

            }

            return terminalSecondaryItems;
        }



        /// <summary>
        /// 接続口情報のトラッカーを作成する
        /// </summary>
        /// <param name="terminalPrimaryItem">引き出し元接続情報</param>
        /// <param name="terminalSecondaryItems">引き出し先接続情報</param>
        /// <param name="mainLineItem">幹線情報</param>
        /// <param name="subLineItem">最終管軸側の引回し情報</param>
        /// <param name="isSubLineSet">どの引回し情報を使用しているかを判定する引き出し口ID管理情報</param>
        /// <param name="toPrimaryConnectIndex">上流側の接続口インデックス</param>
        /// <param name="isEnabledModeTracker">モード変更トラッカーの有効/無効</param>
        private void CreateTrackers(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, MainLineItem mainLineItem, MainLineItem subLineItem, HashSet<UInt32> isSubLineSet, int toPrimaryConnectIndex, Boolean isEnabledModeTracker)
        {
            // Old trackers are removed first. doubleMainlineHeight is the floor level plus the
            // panel height from GetMainLineHeight.
            this.ClearTracker();

            double doubleMainlineHeight = this.GetMainLineHeight(terminalSecondaryItems);

            if (terminalPrimaryItem != null)
            {
                // 主軸側の接続口のトラッカー
                int toConnectItemIndex;
                // -1 means FacilityConnect did not report a primary port, so the port used by the
                // main line is looked up. That port gets no tracker; every other port gets one so
                // the user can switch to it.
                if (toPrimaryConnectIndex == -1) {
                    toConnectItemIndex = this.GetTerminalConnectItem(terminalPrimaryItem, mainLineItem).ItemIndex;
                } else {
                    toConnectItemIndex = toPrimaryConnectIndex;
                }

                for (int i = 0; i < terminalPrimaryItem.ConnectItemCount; i++)
                {
                    if (i != toConnectItemIndex)
                    {
                        Double subMainlineHeight = terminalPrimaryItem[i].ConnectPoint.Z;
                        // Ports of a vertical-route terminal show their trackers at main-line
                        // height instead of the port's own Z.
                        if (terminalPrimaryItem is TerminalPrimaryVerticalRouteItem) {
                            subMainlineHeight = doubleMainlineHeight;
                        }

                        this.AddConnectItemTracker(terminalPrimaryItem[i], subMainlineHeight);

                    }
                }
            }

            // 引下口側の接続口のトラッカー
            foreach (TerminalSecondaryItem terminalSecondaryItem in terminalSecondaryItems)
            {
                // 引回し情報を使用している引き出し口の場合は引回し情報で判定する
                MainLineItem mistLineItem = mainLineItem;
                // Terminals whose ID is in isSubLineSet were connected through the sub line, so
                // their used port is found against subLineItem.
                if (isSubLineSet != null && isSubLineSet.Contains(terminalSecondaryItem.ID) == true) {
                    mistLineItem = subLineItem;
                }

                int toConnectItemIndex;
                toConnectItemIndex = this.GetTerminalConnectItem(terminalSecondaryItem, mistLineItem).ItemIndex;

                for (int i = 0; i < terminalSecondaryItem.ConnectItemCount; i++)
                {
                    if (i != toConnectItemIndex)
                    {
                        Double subMainlineHeight = terminalSecondaryItem[i].ConnectPoint.Z;
                        if (terminalSecondaryItem is TerminalSecondaryVerticalRouteItem) {
                            subMainlineHeight = doubleMainlineHeight;
                        }

                        this.AddConnectItemTracker(terminalSecondaryItem[i], subMainlineHeight);
                    }
                }
            }

            // The drawing-mode tracker appears only after the user has clicked a tracker
            // (isTrackerClicked is passed in).
            if (isEnabledModeTracker == true && terminalPrimaryItem != null) {
				AddMainRouteTypeChangeTracker(terminalPrimaryItem, doubleMainlineHeight);
			}
        }

        /// <summary>
        /// 作成したCreateContainerNodesのルートエンティティへの色を変える
        /// 作図平面上対応をしている場合は、ルートエンティティが作図平面上変更されている場合がある
        /// </summary>
        /// <param name="routeCreateNodes"></param>
        private void SetRouteEntityColorForAggressionAvoidanceRoom(List<ContainerNode> routeCreateNodes)
        {
            // Each created node that resolves to an entity gets the palette index nearest to the
            // avoidance color's RGB value.
            System.Drawing.Color color = ValleLia.Application.SystemColors.AutoConnectionAvoidance;
            foreach (ContainerNode containerNode in routeCreateNodes) {
                if (containerNode.ID == 0u) { continue; }
                FacilityEntity facilityEntity = base.FindEntity(containerNode.ID) as FacilityEntity;
                if (facilityEntity == null) { continue; }

                facilityEntity.PenColor = (short)ValleLia.Application.Colors.NearIndexOf(color.R, color.G, color.B);
            }
        }

        /// <summary>
        /// 指定の接続口へのトラッカーを登録する
        /// </summary>
        /// <param name="connectItem"></param>
        /// <param name="trackerHeight"></param>
        private void AddConnectItemTracker(TerminalConnectItem connectItem, double trackerHeight)
        {
            // Trackers are added only when there is a current viewport and its base plane normal
            // is parallel to Z, that is, in plan views.
            if (base.CurrentViewport == null)
            {
                return;
            }

            // 平面図以外ではトラッカーを表示しない
            Point up = Point.ZVector;
            Point up2 = base.CurrentViewport.BasePlaneNormal;
            if (up.IsParallel(up2) == false)
            {
                return;
            }

            // トラッカーを登録
            Tracker tracker = new Tracker();
            tracker.LayoutID = this.CurrentLayoutID;
            tracker.Viewport = this.CurrentViewport;
            tracker.Type = TrackerType.Type01;
            tracker.ClientColorNo = SystemColorNo.AutomaticConectionTracker;
            // The name holds the terminal ID and port index, such as "Tracker(12)[3]";
            // ConnectItemTrackerClicked parses both back from it.
            tracker.Name = "Tracker(" + connectItem.ParentTerminal.ID + ")[" + connectItem.ItemIndex + "]";
            Point trackerPoint = connectItem.TrackerPoint;
            tracker.Point = trackerPoint;
            // The tracker is placed at the port's TrackerPoint, but its height is replaced by the
            // value the caller passes.
            tracker.Point.Z = trackerHeight;
            // Header trackers omit the purpose line, because header ports carry only the
            // placeholder purpose.
            if (!(connectItem.ParentTerminal is TerminalPrimaryHeaderItem) && !(connectItem.ParentTerminal is TerminalSecondaryHeaderItem)) {
                tracker.ToolTipText = String.Format("ルートを取り出す接続口を変更します。\r\nシステム用途：{0}", connectItem.PurposeType);
            } else {
                tracker.ToolTipText = "ルートを取り出す接続口を変更します。";
            }
            tracker.Clicked += new TrackerEventHandler(this.ConnectItemTrackerClicked);
            // The port direction is taken into view space. If it is not nearly zero in XY, an
            // 8-unit vector turned to its angle and rounded becomes the screen offset, with Y
            // negated: an angle of 0 gives an offset of width 8 and height 0.
            Matrix matrix = this.CurrentViewport.TransformMatrix;
            Point vector = connectItem.ConnectVector * matrix;
            if (!vector.IsNearXY()) {
                double viewAngle = vector.AngleXY();
                Point point = new Point(8, 0, 0);
                point.RotateZ(viewAngle);
                point.Round(0);
                tracker.Offset.Width = ((int)point.X);
                tracker.Offset.Height = (-(int)point.Y);
            }
            base.AddTracker(tracker);
        }

        /// <summary>
        /// メイン作図ルートの作図モード変更トラッカーを登録する: one marker on the primary terminal at
        /// the main-line height (plan views only, as the port trackers); a click toggles the
        /// drawing mode (MainRouteTypeChangeTrackerClicked).
        /// </summary>
        private void AddMainRouteTypeChangeTracker(TerminalPrimaryItem terminalPrimaryItem, double trackerHeight)
        {
            if (base.CurrentViewport == null)
            {
                return;
            }
            if (Point.ZVector.IsParallel(base.CurrentViewport.BasePlaneNormal) == false)
            {
                return;
            }

            Tracker tracker = new Tracker();
            tracker.LayoutID = this.CurrentLayoutID;
            tracker.Viewport = this.CurrentViewport;
            tracker.Type = TrackerType.Type01;
            tracker.ClientColorNo = SystemColorNo.AutomaticConectionTracker;
            tracker.Name = "MainRouteTypeChangeTracker(" + terminalPrimaryItem.ID + ")";
            // terminalPrimaryItem.Point is the clicked or middle point for a horizontal start
            // pipe.
            tracker.Point = terminalPrimaryItem.Point;
            tracker.Point.Z = trackerHeight;
            tracker.ToolTipText = "メインルートの作図方法を切り替えます。";
            tracker.Clicked += new TrackerEventHandler(this.MainRouteTypeChangeTrackerClicked);
            base.AddTracker(tracker);
        }

        /// <summary>
        /// 接続口変更トラッカークリック時の処理
        /// </summary>
        /// <param name="tracker"></param>
        /// <param name="e"></param>
        private void ConnectItemTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // Terminal ID and port index are read from the tracker name built in
            // AddConnectItemTracker, then stored with SetConnectItemIndex.
            uint terminalID = (uint)StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            int index = StringConvert.GetParameterBracketToInt(tracker.Name, 0);

            this.SetConnectItemIndex(terminalID, index);

            // From now on the stored port choices are used in place of automatic choice, until the
            // selection is reset or cleared.
            isTrackerClicked = true;

            this.ReConnectEntities();
        }

        /// <summary>
        /// メイン作図ルートの作図モード変更トラッカークリック時の処理
        /// </summary>
        /// <param name="tracker"></param>
        /// <param name="e"></param>
        private void MainRouteTypeChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // ModeA switches to ModeB; any other mode, including the initial Automatic, switches
            // to ModeA. The first click from Automatic therefore gives ModeA, and later clicks
            // alternate.
            if (this.drawingMode == DrawingModes.ModeA) {
                this.drawingMode = DrawingModes.ModeB;
            } else {
                this.drawingMode = DrawingModes.ModeA;
            }

            this.isTrackerClicked = true;

            this.ReConnectEntities();
        }

        /// <summary>
        /// 用途親和性情報
        /// </summary>
        private Dictionary<String, StringCollection> GetCompatibilityPurposeDictionary()
        {
            // Maps a purpose name to the purposes that count as compatible with it, which
            // GetDegreeOfSuitabilityPurposeType scores 1. Assigning by key means a later entry
            // would replace an earlier one for the same key.
            Dictionary<String, StringCollection> purposeDictionary = new Dictionary<String, StringCollection>();

            // その他の配管(空調・往)グループ
            String otherAirPipeGroup = "その他の配管(空調・往)";
            StringCollection otherAirPipeChildUserTypes = new StringCollection();
            // The air-conditioning supply group lists only the items of its category whose
            // FlowDirection is "往き"; the return group below does the same with "還り".
            foreach (PurposeItem item in Application.PurposeList.GetPurposeCategory(otherAirPipeGroup))
            {
                if (item.FlowDirection == "往き")
                {
                    otherAirPipeChildUserTypes.Add(item.Name);
                }
            }
            purposeDictionary[otherAirPipeGroup] = otherAirPipeChildUserTypes;

            // その他の配管(空調・還)グループ
            String otherAirPipeGroupReturn = "その他の配管(空調・還)";
            StringCollection otherAirPipeChildUserTypesReturn = new StringCollection();
            foreach (PurposeItem item in Application.PurposeList.GetPurposeCategory(otherAirPipeGroupReturn))
            {
                if (item.FlowDirection == "還り")
                {
                    otherAirPipeChildUserTypesReturn.Add(item.Name);
                }
            }
            purposeDictionary[otherAirPipeGroupReturn] = otherAirPipeChildUserTypesReturn;

            // Each of these six water purposes maps to all six, itself included, so any two of
            // them are compatible both ways.
            String[] waterPumpGroup = new String[] { "給水", "雨水", "揚水", "上水", "中水", "井水" };
            foreach (String groupItem in waterPumpGroup)
            {
                StringCollection userTypes = new StringCollection();
                foreach (String userItem in waterPumpGroup)
                {
                    userTypes.Add(userItem);
                }
                purposeDictionary[groupItem] = userTypes;
            }

            // 汚水、雑排水仲間
            String[] sewageGroup = new String[] { "汚水", "雑排水" };
            // "汚水" and "雑排水" map to each other and to themselves.
            foreach (String groupItem in sewageGroup)
            {
                StringCollection userTypes = new StringCollection();
                foreach (String userItem in sewageGroup)
                {
                    userTypes.Add(userItem);
                }
                purposeDictionary[groupItem] = userTypes;
            }

            // その他配管グループ
            String otherPipeGroup = "その他の配管";
            StringCollection otherPipeChildUserTypes = new StringCollection();
            PurposeCategory oterPipeCategory = Application.PurposeList.GetPurposeCategory(otherPipeGroup);
            // For the "その他の配管" key, every category sharing the named category's GroupName is
            // scanned, and only its "往き" items are collected; the return key below collects "還り"
            // items the same way.
            foreach (PurposeCategory categories in Application.PurposeList)
            {
                if (categories.GroupName != oterPipeCategory.GroupName) { continue; }
                foreach (PurposeItem item in categories)
                {
                    if (item.FlowDirection == "往き")
                    {
                        otherPipeChildUserTypes.Add(item.Name);
                    }
                }
            }
            purposeDictionary[otherPipeGroup] = otherPipeChildUserTypes;
            String otherPipeGroupReturn = "その他の配管(給排水・還)";
            StringCollection otherPipeChildUserTypesReturn = new StringCollection();
            PurposeCategory oterPipeCategoryReturn = Application.PurposeList.GetPurposeCategory(otherPipeGroupReturn);
            foreach (PurposeCategory categories in Application.PurposeList)
            {
                if (categories.GroupName != oterPipeCategoryReturn.GroupName) { continue; }
                foreach (PurposeItem item in categories)
                {
                    if (item.FlowDirection == "還り")
                    {
                        otherPipeChildUserTypesReturn.Add(item.Name);
                    }
                }
            }
            purposeDictionary[otherPipeGroupReturn] = otherPipeChildUserTypesReturn;

            // その他の配管(消火・往)グループ
            String otherFirePipeGroup = "その他の配管(消火・往)";
            StringCollection otherFirePipeChildUserTypes = new StringCollection();
            foreach (PurposeItem item in Application.PurposeList.GetPurposeCategory(otherFirePipeGroup))
            {
                if (item.FlowDirection == "往き")
                {
                    otherFirePipeChildUserTypes.Add(item.Name);
                }
            }
            purposeDictionary[otherFirePipeGroup] = otherFirePipeChildUserTypes;

            // その他の配管(消火・還)グループ
            String otherFirePipeGroupReturn = "その他の配管(消火・還)";
            StringCollection otherFirePipeChildUserTypesReturn = new StringCollection();
            foreach (PurposeItem item in Application.PurposeList.GetPurposeCategory(otherFirePipeGroupReturn))
            {
                if (item.FlowDirection == "還り")
                {
                    otherFirePipeChildUserTypesReturn.Add(item.Name);
                }
            }
            purposeDictionary[otherFirePipeGroupReturn] = otherFirePipeChildUserTypesReturn;

            // その他の配管(ガス・往)グループ
            String otherGasPipeGroup = "その他の配管(ガス・往)";
            StringCollection otherGasPipeChildUserTypes = new StringCollection();
            foreach (PurposeItem item in Application.PurposeList.GetPurposeCategory(otherGasPipeGroup))
            {
                if (item.FlowDirection == "往き")
                {
                    otherGasPipeChildUserTypes.Add(item.Name);
                }
            }
            purposeDictionary[otherGasPipeGroup] = otherGasPipeChildUserTypes;

            // その他の配管(ガス・還)グループ
            String otherGasPipeGroupReturn = "その他の配管(ガス・還)";
            StringCollection otherGasPipeChildUserTypesReturn = new StringCollection();
            foreach (PurposeItem item in Application.PurposeList.GetPurposeCategory(otherGasPipeGroupReturn))
            {
                if (item.FlowDirection == "還り")
                {
                    otherGasPipeChildUserTypesReturn.Add(item.Name);
                }
            }
            purposeDictionary[otherGasPipeGroupReturn] = otherGasPipeChildUserTypesReturn;

            // そのほかの親和性配管種グループ
            String sanitaryPipingName = "未設定の配管";
            StringCollection sanitaryPipingList = new StringCollection();
            // "未設定の配管" maps to every item of every category whose Kind is "配管".
            foreach (PurposeCategory categories in Application.PurposeList)
            {
                if (categories.Kind != "配管") { continue; }
                foreach (PurposeItem item in categories)
                {
                    sanitaryPipingList.Add(item.Name);
                }
            }
            purposeDictionary[sanitaryPipingName] = sanitaryPipingList;

            foreach (PurposeCategory categories in Application.PurposeList)
            {
                if (categories.Kind != "配管") { continue; }
                foreach (PurposeItem item in categories)
                {
                    // Pipe items not yet keyed map to themselves, "未設定の配管" and, by their
                    // category's GroupName and FlowDirection, one "その他の配管" group. Items already
                    // keyed, such as the water and sewage groups, keep their explicit lists.
                    if (purposeDictionary.ContainsKey(item.Name) == false)
                    {
                        String groupPipeName = item.Name;
                        StringCollection hardPipeChildUserTypes = new StringCollection();
                        // 配管自身
                        hardPipeChildUserTypes.Add(item.Name);
                        // 親和性配管1：未設定
                        hardPipeChildUserTypes.Add("未設定の配管");
                        if (item.FlowDirection == "往き")
                        {
                            // 親和性配管2：その他の配管（往き）
                            if (categories.GroupName == "空調－配管")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(空調・往)");
                            }
                            else if (categories.GroupName == "衛生－給排水")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(給排水・往)");
                            }
                            else if (categories.GroupName == "衛生－消火")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(消火・往)");
                            }
                            else if (categories.GroupName == "衛生－ガス")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(ガス・往)");
                            }
                        }
                        else if (item.FlowDirection == "還り")
                        {
                            // 親和性配管2：その他の配管（還り）
                            if (categories.GroupName == "空調－配管")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(空調・還)");
                            }
                            else if (categories.GroupName == "衛生－給排水")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(給排水・還)");
                            }
                            else if (categories.GroupName == "衛生－消火")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(消火・還)");
                            }
                            else if (categories.GroupName == "衛生－ガス")
                            {
                                hardPipeChildUserTypes.Add("その他の配管(ガス・還)");
                            }
                        }

                        purposeDictionary[groupPipeName] = hardPipeChildUserTypes;
                    }
                }
            }

            return purposeDictionary;
        }


        /// <summary>
		/// 垂直ルートの中で更新するエンティティ数が多いかどうか
		/// </summary>
		/// <param name="routeEntity"></param>
		/// <returns></returns>
		private Boolean IsShaftVerticalRoute(FacilityEntity routeEntity)
        {
            // True for a vertical route flagged IsShaft. Otherwise the Z extent over all route
            // nodes of the parallel and branching set is measured.
            if (routeEntity.IsVerticalRoute() == false)
            {
                return false;
            }
            if (((Pipe)routeEntity).IsShaft == true)
            {
                return true;
            }
            ContainerNode containerNode = routeEntity.GetContainerNode();
            double height2 = 0d;
            double height = 0d;
            Boolean isFirst = false;
            foreach (ContainerNode node in containerNode.GetNodes_ParallelNodeWithBranchingNode())
            {
                if (node.IsRoute() == true)
                {
                    double minZValue, maxZValue;

                    Line nodeLine = node.Movement.GetLine();
                    double processSZValue = nodeLine.S.Z;

                    Line nodeLine2 = node.Movement.GetLine();
                    double processEZValue = nodeLine2.E.Z;

                    minZValue = System.Math.Min(processSZValue, processEZValue);
                    maxZValue = System.Math.Max(processSZValue, processEZValue);
                    // The first route node sets both bounds, and later nodes widen them. Nodes
                    // from Z 0 to 2500 and from 2500 to 4200 give a span of 4200, which reaches
                    // 3999.999 and returns true.
                    if (isFirst == false)
                    {
                        height = minZValue;
                        height2 = maxZValue;
                        isFirst = true;
                    }
                    else
                    {
                        if (minZValue < height)
                        {
                            height = minZValue;
                        }
                        if (maxZValue > height2)
                        {
                            height2 = maxZValue;
                        }
                    }
                }
            }
            if (height2 - height >= 3999.999)
            {
                return true;
            }
            return false;
        }

        protected override double GetMainLineHeight(TerminalSecondaryItems terminalSecondaryItems)
        {
            String floorName = GetBaseFloorName(terminalSecondaryItems);

            // The panel's absolute height is added to the base floor's level when
            // FloorHeightSetting finds that floor: level 3000 plus height 2700 gives 5700. If the
            // floor is not found, the panel height alone is used.
            double result = this.heightPanel.AbsoluteHeight;
            double floorHeight = 0d;
            if (base.FloorHeightSetting.GetFloorLevel(floorName, ref floorHeight) >= 0)
            {
                result = floorHeight + result;
            }

            return result;
        }

        /// <summary>
        /// ContainerNodeの生成後に行う処理
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="nodeList"></param>
        protected override void OnCreatedCreateContainerNodes(Object arg, List<ContainerNode> nodeList)
        {

            // 作図処理で作られ、配線に含まれている配管を判定するためのリストを作る
            foreach (ContainerNode containerNode in nodeList)
            {
                // Nodes created while drawing are recorded so they cannot be selected.
                if (containerNode.ID != 0u && this.tempraryCreatedEntityIDs.Contains(containerNode.ID) == false)
                {
                    this.tempraryCreatedEntityIDs.Add(containerNode.ID);
                }
            }

            // デバック用の流れ方向線を表示する
            DebugSettings debugSettings = this.debugSettings;
            // With the debug flow flag set, each created entity gets FlowDisp.
            if (debugSettings != null && debugSettings.IsFlowDisplay == true)
            {
                this.SetDebugFlowDisp(nodeList);
            }
        }

        /// <summary>
        /// 禁止範囲に対して処理するルートエンティティのCreateContainerNodesが作成された時に行う処理
        /// 色変え以外に、システム用途略称の変更などをする場合に使用する
        /// </summary>
        /// <param name="nodeList"></param>
        protected override void OnCreateNodesForAggressionAvoidanceRoom(List<ContainerNode> nodeList)
        {
            // Routes through avoidance rooms are recolored only when the panel option is checked.
            if (this.roomPanel.IsAvoidanceColorDuctChecked == true)
            {
                this.SetRouteEntityColorForAggressionAvoidanceRoom(nodeList);
            }
        }

        /// <summary>
        /// 引下口の用途の親和性を取得する、ただし、選択の配管系DummyEntityの判定はしないこととする
        /// </summary>
        /// <param name="connectItem"></param>
        /// <returns></returns>
        protected override int GetDegreeOfSuitabilityPurposeType(TerminalConnectItem connectItem)
        {
            StringCollection compatibilityList = null;

            // Scores a port against the representative purpose: 2 for the same type, 1 when the
            // representative's compatibility list contains it, 0 otherwise or when no purpose is
            // set. With "汚水" as representative, a "雑排水" port scores 1.
            if (String.IsNullOrEmpty(this.representativePurposeType))
            {
                return 0;
            }

            // 同用途
            if (connectItem.PurposeType == this.representativePurposeType)
            {
                return 2;
            }
            // 配管の相互親和性辞書に含まれている
            if (this.compatibilityPurposeDictionary.TryGetValue(this.representativePurposeType, out compatibilityList) == true
                && compatibilityList.Contains(connectItem.PurposeType) == true)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 目標の通路幅設定項目の部屋かどうか
		/// </summary>
		/// <param name="roomEntityKey">部屋名IDのエンティティキー</param>
		/// <param name="isIgnorePanelCheck">パネル判定を無視する場合はtrue(初期はfalse)</param>
		/// <returns></returns>
		protected override Boolean IsTargetPassageRoom(EntityKey roomEntityKey, Boolean isIgnorePanelCheck)
        {
            // Rooms without a name never match. Unless isIgnorePanelCheck is set, an unchecked
            // panel option also rejects the room. Any one matching pattern is enough.
            ValleLia.Entities.General.Zone zone = this.FindEntity(roomEntityKey) as ValleLia.Entities.General.Zone;
            if(zone != null && string.IsNullOrEmpty(zone.ZoneName) == false)
            {
                if(isIgnorePanelCheck == false && roomPanel.IsPassageRoomChecked == false)
                {
					return false;
                }

				foreach (String name in this.roomPanel.PassageRoomNames)
				{
					if (IsContainsTargetRoomName(zone.ZoneName, name) == true)
					{
						return true;
					}
				}

            }

            return false;
        }

        /// <summary>
        /// 目標の避ける部屋設定項目の部屋かどうか
		/// </summary>
		/// <param name="roomEntityKey">部屋名IDのエンティティキー</param>
		/// <param name="isIgnorePanelCheck">パネル判定を無視する場合はtrue(初期はfalse)</param>
		/// <returns></returns>
		protected override Boolean IsTargetAvoidanceRoom(EntityKey roomEntityKey, Boolean isIgnorePanelCheck)
        {
            // Same rules as IsTargetPassageRoom, using the avoidance checkbox and the avoidance
            // name patterns.
            ValleLia.Entities.General.Zone zone = this.FindEntity(roomEntityKey) as ValleLia.Entities.General.Zone;
            if(zone != null && string.IsNullOrEmpty(zone.ZoneName) == false)
            {
                if (isIgnorePanelCheck == false && this.roomPanel.IsAvoidanceRoomChecked == false)
                {
                    return false;
                }

                foreach (String name in this.roomPanel.AvoidanceRoomNames)
                {
                    if (IsContainsTargetRoomName(zone.ZoneName, name) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 基点が枝ルートの場合に基点までのオフセット距離(基準系は取得幅)を取得する
        /// 現在は垂直管と枝の対向配管を考慮しない場合の距離を返す
        /// </summary>
        /// <returns></returns>
        protected override double GetBranchRouteOffsetDistanceOfBendPoint(TerminalItem terminalItem, double branchRouteSizeW)
        {
            // 垂直管iの枝の対向配管の場合の枝→曲がり開始/次区間曲がり終了
            return (branchRouteSizeW) * 2.0 + 200.0;
        }

        /// <summary>
        /// 曲がりを含んだ場合の基点が枝ルートの場合に基点までのオフセット距離(基準系は取得幅)を取得する
        /// 現在は垂直管と枝の対向配管を考慮しない場合の距離を返す
        /// </summary>
        /// <returns></returns>
        protected override double GetBranchRouteOffsetDistanceOfTurningBendPoint(TerminalItem terminalItem, double branchRouteSizeW)
        {
            // 垂直管iの枝の対向配管の場合の枝→枝始点の直前の曲がり終了
            return (branchRouteSizeW) * 3.0 + 200.0;
        }

        /// <summary>
        /// 引回し接続が有効かどうか
        /// </summary>
        /// <returns></returns>
        protected override Boolean IsEnabledSubLineConnect()
        {
            // テンポラリで生成した配管の生成元となる機器器具情報を取得
            TerminalPrimaryItem terminalPrimaryItem = this.ConnectEntitiesGetTerminalPrimaryEquipmentItem();

            return terminalPrimaryItem is TerminalPrimaryVerticalRouteItem ? true : false;
        }


        protected override String GetTwoWayBranchShapePath(Object arg)
        {
            // Pipes give no two-way branch shape path, so an empty string is returned.
            return "";
        }

        #endregion

        #region 作図の作図形式毎の送信情報


        /// <summary>
        /// 作成するルートの共通属性: the selected layer's purpose and parts set, double line, no
        /// fill, on the given base floor (as the other route creates build it). Null when no layer
        /// is selected.
        /// </summary>
        protected override FacilityCommonAttribute GetFacilityCommonAttribute(Object arg, string baseFloorName)
        {
            // GetLayerID gives the current layer, which ConnectEntitiesCore may just have switched
            // to match the purpose.
            Layer layer = this.Layers.FindLayer(this.GetLayerID());
            if (layer == null)
            {
                return null;
            }

            FacilityCommonAttribute attribute = new FacilityCommonAttribute();
            attribute.LayerID = layer.ID;
            attribute.PurposeID = layer.PurposeID;
            attribute.PartsSubSetID = layer.PartsSubSetID;
            attribute.Paint = PaintFlags.NoFill;
            attribute.Single = false;
            attribute.BaseFloorName = baseFloorName;
            attribute.PipeSectionMarkType = -1;
            return attribute;
        }

        /// <summary>
        /// 主軸側の作図情報を作る
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="routeSizeW"></param>
        /// <param name="routeSizeH"></param>
        /// <param name="isDirectTakeout">true の場合は機器で直接引き出す</param>
        protected override CreateContainerArg GetCreateContainerArgForMainCreate(Object arg, double routeSizeW, double routeSizeH, Boolean isDirectTakeout)
        {
            // The size comes from the current layer's parts subset, and Value1 is set to the
            // requested width. The other parameters are not used. With no current layer, null is
            // returned.
            CreateContainerArg arg2 = new CreateContainerArg();

            // 選択レイヤーの取得
            Layer layer = this.Layers.FindLayer(this.GetLayerID());
            if (layer == null)
            {
                return null;
            }

            Size pipeSize = this.GetPartsSubSetSize(layer.PartsSubSetID);
            arg2.Size = pipeSize;
            pipeSize.Value1 = routeSizeW;

			return arg2;
        }

        /// <summary>
        /// 幹線を作る場合の作図情報を作る
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="routeSizeW"></param>
        /// <param name="routeSizeH"></param>
        /// <param name="connectIdOfMainLine"></param>
        /// <param name="isConnectE"></param>
        protected override CreateContainerArg GetCreateContainerArgForMainConnect(Object arg, double routeSizeW, double routeSizeH, UInt32 connectIdOfMainLine, Boolean isConnectE)
        {
            // Built the same way as the main-create argument: the layer's parts subset size with
            // Value1 set to the width. The connect ID and end flag are not used.
            CreateContainerArg arg2 = new CreateContainerArg();

            // 選択レイヤーの取得
            Layer layer = this.Layers.FindLayer(this.GetLayerID());
            if (layer == null)
            {
                return null;
            }

            Size pipeSize = this.GetPartsSubSetSize(layer.PartsSubSetID);
            arg2.Size = pipeSize;
            pipeSize.Value1 = routeSizeW;

			return arg2;
        }

        /// <summary>
        /// 主軸側で上流側と自動接続設定で自動接続する場合の作図情報を作る
        /// </summary>
        /// <param name="arg"></param>
		/// <param name="routeSizeW"></param>
		/// <param name="routeSizeH"></param>
		/// <param name="isToPrimaryDirection"></param>
		protected override CreateContainerArg GetCreateContainerArgForPrimaryConnect(Object arg, double routeSizeW, double routeSizeH, Boolean isToPrimaryDirection)
        {
            // Same construction as the other arguments; the direction flag is not used.
            CreateContainerArg arg2 = new CreateContainerArg();

            // 選択レイヤーの取得
            Layer layer = this.Layers.FindLayer(this.GetLayerID());
            if (layer == null)
            {
                return null;
            }

            Size pipeSize = this.GetPartsSubSetSize(layer.PartsSubSetID);
            arg2.Size = pipeSize;
            pipeSize.Value1 = routeSizeW;

			return arg2;
		}

        /// <summary>
        /// 引下口構成要素の生成情報を作る
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="routeSizeW"></param>
        /// <param name="routeSizeH"></param>
        protected override CreateContainerArg GetCreateContainerArgForSecondaryConnect(Object arg, double routeSizeW, double routeSizeH)
        {
            // Same construction for target connections: the layer's parts subset size with Value1
            // set to the width.
            CreateContainerArg arg2 = new CreateContainerArg();

            // 選択レイヤーの取得
            Layer layer = this.Layers.FindLayer(this.GetLayerID());
            if (layer == null)
            {
                return null;
            }

            Size pipeSize = this.GetPartsSubSetSize(layer.PartsSubSetID);
            arg2.Size = pipeSize;
            pipeSize.Value1 = routeSizeW;

			return arg2;
		}

		#endregion

		#region デバッグ設定用パネルのイベント処理

		/// <summary>
		/// デバック情報で作成されたエンティティのフラグを出力する
		/// </summary>
		private void SetDebugFlowDisp(List<ContainerNode> routeCreateNodes)
        {
            // Each created node that resolves to an entity is set to show its flow direction.
            foreach (ContainerNode containerNode in routeCreateNodes)
            {
                if (containerNode.ID == 0u) { continue; }
                FacilityEntity facilityEntity = base.FindEntity(containerNode.ID) as FacilityEntity;
                if (facilityEntity == null) { continue; }

                facilityEntity.FlowDisp = true;
            }
        }

        private void CreateEntities_DebugMathCreate(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles
            )
        {
            // Debug figures: the bounding rectangle of all terminals, then each avoidance
            // rectangle with its Display flag set, all drawn with a width-10 pen in color 1,
            // pattern 2.
            Rectangle rectangle = this.GetBoundRectangle(terminalPrimaryItem, terminalSecondaryItems);
            ValleLia.Primitives.Rectangle rectangle2 = new ValleLia.Primitives.Rectangle();
            rectangle2.Shape = rectangle;
            rectangle2.PenWidth = 10;
            rectangle2.PenColor = 1;
            rectangle2.PenPattern = 2;
            base.CreateEntitiesPrimitiveBase(rectangle2);
            foreach (Rectangle rectangle3 in avoidanceRoomRectangles.Values)
            {
                ValleLia.Primitives.Rectangle rectangle4 = new ValleLia.Primitives.Rectangle();
                rectangle4.Shape = rectangle3;
                rectangle4.PenWidth = 10;
                rectangle4.PenColor = 1;
                rectangle4.PenPattern = 2;
                rectangle4.Paint = PaintFlags.Display;
                base.CreateEntitiesPrimitiveBase(rectangle4);
            }
            MainLineItem mainLineItem = null;
            MainLineItem subLineItem = null;
            BranchConnectInfos branchConnectInfos = null;
            Boolean isTrunkSubLineAxisChanged = false;
            // The base calculation is repeated without drawing pipes. Branches from the start
            // terminal are drawn in color 7, other branches in 5, and the main line in 6. Nothing
            // is drawn when the calculation fails.
            if (this.GetMainLineItemsAndBranchConnectInfoList(terminalPrimaryItem, terminalSecondaryItems, avoidanceRoomRectangles, this.isTrackerClicked, ref mainLineItem, ref subLineItem, ref branchConnectInfos, ref isTrunkSubLineAxisChanged, ref this.drawingMode)) {
                foreach (BranchConnectInfo branchConnectInfo in branchConnectInfos) {
                    PointArray branchRoutePoints = branchConnectInfo.BranchRoutePoints;
                    ValleLia.Primitives.Polyline polyline = new ValleLia.Primitives.Polyline();
                    polyline.Points.Add(branchRoutePoints);
                    polyline.PenWidth = 10;
                    if (branchConnectInfo.TeriminalItem.ID == terminalPrimaryItem.ID) {
                        polyline.PenColor = 7;

                    } else {
                        polyline.PenColor = 5;
                    }
                    base.CreateEntitiesPrimitiveBase(polyline);
                }
                ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
                Line line2 = mainLineItem.Line;
                line.Shape = line2;
                line.PenWidth = 10;
                line.PenColor = 6;
                base.CreateEntitiesPrimitiveBase(line);
            }
        }


        /// <summary>
        /// デバック情報が変更された時
        /// </summary>
        void DebugPanel_PanelChanged(object sender, EventArgs e)
		{
			// Debug settings are refreshed from the panel before the preview is drawn again.
			this.UpdateDebugSettings();
			this.ReConnectEntities();
		}

		/// <summary>
		/// パネルの内容からデバック情報を更新する
		/// </summary>
		private void UpdateDebugSettings()
        {
            // デバッグ設定
			DebugSettings settings = this.debugSettings;
			// Four flags are copied from the panel into the settings. This does nothing when
			// either the settings or the debug panel is missing, and the panel exists only in
			// debug mode.
			if (settings == null) { return; }

            AutomaticConnectionGenericDebugPanel panel = this.debugPanel;
            if (panel == null) { return; }

			settings.IsDirectTakeoutByEquipment = panel.IsDirectTakeoutByVerticalDuct;
			settings.IsReviseMainLineToNearFixture = panel.IsReviseMainLineToNearFixture;
			settings.IsFlowDisplay = panel.IsFlowDisplay;
			settings.IsFigureDisplay = panel.IsFigureDisplay;
		}

        #endregion

    }

}
