/*
 * Lays out and creates automatic pipe or duct connections from an optional primary terminal and a
 * list of secondary terminals. A straight main line is placed over their bounding rectangle, each
 * terminal's chosen connect item is routed to it as a branch, and container nodes are then
 * created. GetMainLineItemsAndBranchConnectInfoList lays out both ModeA and ModeB and ranks them.
 * FacilityConnect creates the main line segment by segment, then the primary's sub line and the
 * secondary branches against the created route IDs. connectItemIndexDic, created in OnInitialize,
 * holds a manual connect item index per terminal ID and overrides the automatic choice in
 * GetTerminalConnectItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Commands.Drawing;
using ValleLia.Entities.FacilityItems;
using System.Text.RegularExpressions;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管ダクト・自動配管コマンド
    /// </summary>
    public abstract partial class AutomaticConnectionGenericCreate : ValleLia.Commands.Facility.AutomaticConnectionCreate
    {
        /// <summary>
        /// ターミナル接続アイテムインデックス辞書
        /// </summary>
        private Dictionary<uint, int> connectItemIndexDic = null;
        /// <summary>
        /// デバッグ設定
        /// </summary>
        protected DebugSettings debugSettings = null;
        /// <summary>
        /// 長直進のデフォルト値
        /// </summary>
        private const double defaultMinimumDirectTakeoutDistance = 250.0;
        /// <summary>
        /// 高低差のデフォルト値
        /// </summary>
        private const double defaultMinimumHeightChangeDistance = 500.0;
        /// <summary>
        /// 垂直接続のデフォルト値
        /// </summary>
        private const double defaultMinimumVerticalConnectHeightOffset = 100.0;

        /// <summary>
        /// 通過対象の部屋か
        /// </summary>
        /// <param name="roomEntityKey"></param>
        /// <param name="isIgnorePanelCheck"></param>
        /// <returns></returns>
        protected abstract bool IsTargetPassageRoom(EntityKey roomEntityKey, bool isIgnorePanelCheck);
        /// <summary>
        /// 回避対象の部屋か
        /// </summary>
        /// <param name="roomEntityKey"></param>
        /// <param name="isIgnorePanelCheck"></param>
        /// <returns></returns>
        protected abstract bool IsTargetAvoidanceRoom(EntityKey roomEntityKey, bool isIgnorePanelCheck);
        /// <summary>
        /// 2方向分岐の形状パスを取得する
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        protected abstract string GetTwoWayBranchShapePath(object arg);
        /// <summary>
        /// 共通属性を取得する
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="baseFloorName"></param>
        /// <returns></returns>
        protected abstract FacilityCommonAttribute GetFacilityCommonAttribute(object arg, string baseFloorName);
        /// <summary>
        /// メインライン作成用の引数を取得する
        /// </summary>
        protected abstract CreateContainerArg GetCreateContainerArgForMainCreate(object arg, double routeSizeW, double routeSizeH, bool isDirectTakeout);
        /// <summary>
        /// メインライン接続用の引数を取得する
        /// </summary>
        protected abstract CreateContainerArg GetCreateContainerArgForMainConnect(object arg, double routeSizeW, double routeSizeH, uint connectIdOfMainLine, bool isConnectE);
        /// <summary>
        /// プライマリ接続用の引数を取得する
        /// </summary>
        protected abstract CreateContainerArg GetCreateContainerArgForPrimaryConnect(object arg, double routeSizeW, double routeSizeH, bool isToPrimaryDirection);
        /// <summary>
        /// セカンダリ接続用の引数を取得する
        /// </summary>
        protected abstract CreateContainerArg GetCreateContainerArgForSecondaryConnect(object arg, double routeSizeW, double routeSizeH);

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">サブコマンド名</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">対象エンティティ</param>
        /// <returns>true=成功</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Runs the base initialization and then replaces the manual-choice dictionary with an
            // empty one, so connect directions picked in an earlier run do not carry over. The
            // result of the base call is ignored and true is returned regardless. The dictionary
            // is read by many members below, so this has to run before them.
            base.OnInitialize(cmd, args, selectEntity);   // 基本クラスのメソッドを呼び出す
            this.connectItemIndexDic = new Dictionary<uint, int>();

            return true;
        }
        /// <summary>
        /// ターミナルの接続の向きが手動指示か
        /// </summary>
        /// <param name="terminalID">ターミナルのエンティティID</param>
        /// <returns>true=手動指示</returns>
        protected bool IsTerminalConnectDirectionManual(uint terminalID)
        {
            // A terminal counts as manually directed exactly when SetConnectItemIndex stored an
            // index for its ID and neither InitializeConnectItemIndexDic nor
            // ClearConnectItemIndexDic has removed it since; the stored index value itself is not
            // checked here.
            bool isManual = this.connectItemIndexDic.ContainsKey(terminalID);

            // GC.KeepAlive(this) keeps the command object reachable up to this point; it does not
            // affect the returned value, and the same call recurs before many returns in this
            // class.
            GC.KeepAlive(this);
            return isManual;
        }
        /// <summary>
        /// パーツサブセットのサイズを取得する
        /// </summary>
        /// <param name="partsSubSetID"></param>
        /// <returns></returns>
        protected Size GetPartsSubSetSize(uint partsSubSetID)
        {
            // Looks the ID up as a PartsSubSet; a missing entity, an entity of another type, or a
            // subset with no default plan size each give null instead of throwing.
            PartsSubSet partsSubSet = this.FindEntity(partsSubSetID) as PartsSubSet;

            if(partsSubSet==null)
            {
                return null;
            }

            Size size = partsSubSet.GetDefaultPlanSize();

            if(size==null)
            {
                GC.KeepAlive( this );
                return null;
            }

            // The caller receives the result of Clone() rather than the size object held by the
            // subset.
            Size retSize = size.Clone();
            GC.KeepAlive( this );
            return retSize;
        }
        /// <summary>
        /// 用途エンティティを取得する
        /// </summary>
        /// <param name="purposeID"></param>
        /// <returns></returns>
        protected Purpose FindPurpose(uint purposeID)
        {
            // The as-cast turns both an unknown ID and an entity that is not a Purpose into null.
            return FindEntity( purposeID ) as ValleLia.Entities.Facility.Purpose;
        }

        #region メインラインのサイズを取得する
        /// <summary>
        /// メインラインのサイズ（幅）を取得する
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <param name="mainLineItem"></param>
        /// <returns></returns>
        protected double GetMainLineRouteSizeW(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, MainLineItem mainLineItem)
        {
            // Main-line width is the largest SizeW among the connect items chosen for the
            // secondaries and the primary, skipping items flagged IsExcludeMainLineSize. With
            // secondary widths 100, 250 (excluded) and 150 plus a primary of 125 the result is
            // 150; with no counted items it stays 0.
            double routeSize = 0.0;

            foreach(TerminalSecondaryItem item in terminalSecondaryItems)
            {
                // mainLineItem may be null, as GetBoundRectangle and
                // GetTargetAvoidanceRoomEntityKeySet pass it; GetTerminalConnectItem then picks by
                // suitability and width instead of by main line geometry.
                var connectItem = this.GetTerminalConnectItem(item, mainLineItem);
                var size = connectItem.SizeW;

                if(connectItem.IsExcludeMainLineSize==false && routeSize<size)
                {
                    routeSize = size;
                }
            }

            // The primary terminal is optional; a null primary leaves the width decided by the
            // secondaries alone.
            if (terminalPrimaryItem != null)
            {
                var connectItem = this.GetTerminalConnectItem(terminalPrimaryItem, mainLineItem);
                var size = connectItem.SizeW;

                if(connectItem.IsExcludeMainLineSize==false && routeSize<size)
                {
                    routeSize = size;
                }
            }

            GC.KeepAlive(this);
            return routeSize;
        }
        /// <summary>
        /// ブランチのサイズを取得する
        /// </summary>
        /// <param name="terminalItem"></param>
        /// <param name="mainLineItem"></param>
        /// <returns></returns>
        protected double GetRouteSizeW(TerminalItem terminalItem, MainLineItem mainLineItem)
        {
            // A single branch takes the width of the connect item GetTerminalConnectItem chooses
            // for that terminal against the given main line, manual overrides included.
            double size = this.GetTerminalConnectItem(terminalItem, mainLineItem).SizeW;

            GC.KeepAlive(this);
            return size;
        }
        /// <summary>
        /// メインラインのサイズ（高さ）を取得する
        /// </summary>
        /// <param name="mainLineItem"></param>
        /// <returns></returns>
        protected double GetMainLineRouteSizeH(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, MainLineItem mainLineItem)
        {
            // Same rule as GetMainLineRouteSizeW but over SizeH: the tallest non-excluded connect
            // item among secondaries and primary, or 0 when none counts.
            double routeSize = 0.0;

            foreach (TerminalSecondaryItem item in terminalSecondaryItems)
            {
                var connectItem = this.GetTerminalConnectItem(item, mainLineItem);
                var size = connectItem.SizeH;

                if (connectItem.IsExcludeMainLineSize == false && routeSize < size)
                {
                    routeSize = size;
                }
            }

            if (terminalPrimaryItem != null)
            {
                var connectItem = this.GetTerminalConnectItem(terminalPrimaryItem, mainLineItem);
                var size = connectItem.SizeH;

                if (connectItem.IsExcludeMainLineSize == false && routeSize < size)
                {
                    routeSize = size;
                }
            }

            GC.KeepAlive(this);
            return routeSize;
        }
        /// <summary>
        /// ブランチのサイズを取得する
        /// </summary>
        /// <param name="terminalItem"></param>
        /// <param name="mainLineItem"></param>
        /// <returns></returns>
        protected double GetRouteSizeH(TerminalItem terminalItem, MainLineItem mainLineItem)
        {
            // Height of one branch, taken from the same selection call GetRouteSizeW uses, so
            // width and height of a branch come from one connect item.
            double size = this.GetTerminalConnectItem(terminalItem, mainLineItem).SizeH;

            GC.KeepAlive(this);
            return size;
        }
        #endregion

        #region ターミナルエンティティの接続アイテムを取得する
        /// <summary>
        /// ターミナルエンティティの接続向きを作成する
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <returns></returns>
        protected string DeriveRepresentativePurposeType(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems)
        {
            // 1がマニュアル指定されていたら、それで決定
            if (this.connectItemIndexDic.TryGetValue(terminalPrimaryItem.ID, out int idnex))
            {
                // The representative purpose is settled in stages, returning at the first one that
                // yields a value: a manual index on the primary, the primary's own item when it is
                // a route, the most frequent purpose among route secondaries, the most frequent
                // among manually directed secondaries, and finally the primary's widest item. The
                // primary must be non-null here because its ID is read first.
                string type = terminalPrimaryItem[idnex].PurposeType;
                GC.KeepAlive(this);
                return type;
            }

            {
                // When the primary entity is a route, its purpose comes from the item chosen with
                // isCheckPurpose false and no main line, which means by width alone, and the
                // secondaries are not consulted.
                var entity = FindEntity(terminalPrimaryItem.ID) as ValleLia.Entities.Facility.FacilityEntity;
                if(entity!=null && entity.IsRoute() == true)
                {
                    string type = GetTerminalConnectItem(terminalPrimaryItem, null, false).PurposeType;
                    GC.KeepAlive(this);
                    return type;
                }
            }

            // 2の部分の用途を調べて一番多い数のものを決定
            Dictionary<string, int> typeListFor2 = new Dictionary<string, int>();    

            // First vote: only secondaries whose entities are routes are counted; equipment
            // secondaries do not vote at this stage.
            foreach(TerminalSecondaryItem secondItem in terminalSecondaryItems)
            {
                var entity = FindEntity(secondItem.ID) as ValleLia.Entities.Facility.FacilityEntity;
                if(entity!=null && entity.IsRoute() == true)
                {
                    string purposeType = this.GetTerminalConnectItem(secondItem, null, false).PurposeType;
                    int index = 0;
                    if(typeListFor2.TryGetValue( purposeType, out index )==true)
                    {
                        index = index + 1;
                    }
                    else
                    {
                        index = 1;
                    }

                    // The tally maps purpose string to occurrences, so purposes A, A, B give {A:2,
                    // B:1}.
                    typeListFor2[purposeType] = index;
                }
            }

            {
                // Picks the key with the highest count using a strict comparison, so on a tie the
                // key the dictionary enumerates first is kept; for {A:2, B:1} the result is A. An
                // empty tally leaves purposeType empty.
                string purposeType = "";
                int maxValue = 0;

                // 不明だとダメ
                foreach (string value in typeListFor2.Keys)
                {
                    var count = typeListFor2[value];
                    if (count > maxValue)
                    {
                        maxValue = count;
                        purposeType = value;
                    }
                }

                // An empty winning purpose is treated as unknown and the search moves on to the
                // next stage instead of returning it.
                if(string.IsNullOrEmpty(purposeType)==false)
                {
                    GC.KeepAlive(this);
                    return purposeType;
                }
            }

            // 3の部分の用途を調べて一番多い数のものを決定
            Dictionary<string, int> typeListFor3 = new Dictionary<string, int>();

            // Second vote: secondaries without a manual index are skipped, and each counted one
            // contributes the purpose of its manually chosen item.
            foreach (TerminalSecondaryItem secondItem in terminalSecondaryItems)
            {
                if( this.connectItemIndexDic.TryGetValue(secondItem.ID,out int index) == false)
                {
                    continue;
                }
                string purposeType = secondItem[index].PurposeType;
                int index2 = 0;
                if (typeListFor3.TryGetValue(purposeType, out index2) == true)
                {
                    index2 = index2 + 1;
                }
                else
                {
                    index2 = 1;
                }

                typeListFor3[purposeType] = index2;

            }

            {
                string purposeType = "";
                int maxValue = 0;

                // 不明だとダメ
                foreach (string value in typeListFor3.Keys)
                {
                    var count = typeListFor3[value];
                    if (count > maxValue)
                    {
                        maxValue = count;
                        purposeType = value;
                    }
                }

                if (string.IsNullOrEmpty( purposeType) == false)
                {
                    GC.KeepAlive(this);
                    return purposeType;
                }
            }

            {
                // マニュアル指示も無い、ブランチもない場合は接続ポイントがある方の向き
                TerminalConnectItem connectItem = this.GetTerminalConnectItem(terminalPrimaryItem, null, false);    // 未接続

                // Last resort: the primary's widest connect item chosen without a main line and
                // without the purpose check; its purpose is returned even when empty.
                string purposeType = connectItem.PurposeType;
                GC.KeepAlive(this);
                return purposeType;
            }
        }
        /// <summary>
        /// ターミナルエンティティの接続アイテムを取得する
        /// </summary>
        /// <param name="terminalItem"></param>
        /// <param name="mainLineItem"></param>
        /// <param name="isCheckPurpose">用途を考慮するか</param>
        /// <returns></returns>
        private TerminalConnectItem GetTerminalConnectItem(TerminalItem terminalItem, MainLineItem mainLineItem, bool isCheckPurpose)
        {
            // マニュアル指示
            if (this.connectItemIndexDic.TryGetValue(terminalItem.ID, out int idnex))
            {
                // A stored manual index overrides geometry and suitability. Without one, a null
                // main line selects by suitability and width; with a main line, a primary lying
                // beyond either line end first looks for an item parallel to the line, then items
                // whose connect ray meets the line ahead are preferred by nearest crossing, and
                // otherwise the item closest to the line middle is used. A stored index outside
                // the item list yields null from the indexer.
                TerminalConnectItem manualType = terminalItem[idnex];
                GC.KeepAlive(this);
                return manualType;
            }

            // No main line exists yet while the bounding rectangle or the purpose is being worked
            // out, so the choice cannot use crossing geometry.
            if (mainLineItem == null)
            {
                TerminalConnectItem underconnectItem = null;

                // マニュアル指示が無い場合
                {
                    // 用途の優先度を算出
                    int degreeOfSuitability = 0;
                    // With isCheckPurpose false r1 is true and r2 false, so the widest item wins
                    // and the first among equal widths is kept. With the check, a strictly higher
                    // suitability replaces outright, and an equal or higher one replaces when
                    // wider; items (0, W100), (2, W50), (2, W80) pick item 1 on suitability, then
                    // item 2 on width.
                    for (int i=0;i<terminalItem.ConnectItemCount;++i)
                    {
                        // 用途の度合い
                        int dos = GetDegreeOfSuitabilityPurposeType(terminalItem[i]);
                        bool r1 = isCheckPurpose ? dos >= degreeOfSuitability : true;
                        bool r2 = isCheckPurpose ? dos > degreeOfSuitability : false;
                        if (underconnectItem == null || r2 ||
                            (r1 && underconnectItem.SizeW < terminalItem[i].SizeW))
                        {
                            underconnectItem = terminalItem[i];
                            degreeOfSuitability = dos;
                        }
                    }
                    if (underconnectItem != null)
                    {
                        GC.KeepAlive(this);
                        return underconnectItem;
                    }
                }

                GC.KeepAlive(this);
                // This line is reached when the terminal has no connect items at all, and index 0
                // then also gives null from the indexer.
                return terminalItem[0];
            }

            // 機器のバックマージンライン、メイン系統ラインの延長線上にあるブランチ接続が優先的に選定される
            if (typeof(TerminalPrimaryItem).IsInstanceOfType(terminalItem) == true)
            {
                // Primary only: when it sits behind the main line start or past its end, an item
                // whose connect vector is parallel to the line direction on that side
                // (IsParallelXY true with the flag false) is taken before the general search.
                var line = mainLineItem.Line;
                var dirVec = -line.Vector;

                // The two Valvavan tests are taken against -line.Vector from S and against
                // line.Vector from E with a -0.001 tolerance, so a value of exactly zero also
                // passes.
                if (Point.Valvavan(terminalItem.Point - line.S, dirVec) > -0.001 ||
                    Point.Valvavan(terminalItem.Point - line.E, line.Vector) > -0.001)
                {
                    // 機器のバックマージンラインに存在する
                    int max = 0; 
                    // max is the highest suitability among the primary's items, starting from 0;
                    // with the purpose check on, only items at least that suitable may be taken in
                    // the two loops below.
                    for (int i = 0; i < terminalItem.ConnectItemCount; ++i)
                    {
                        int degreeOfSuitability = this.GetDegreeOfSuitabilityPurposeType(terminalItem[i]);
                        if(degreeOfSuitability > max)
                        {
                            max = degreeOfSuitability;
                        }
                    }

                    Point dir;
                    // The S-side test is repeated to pick the side: behind S the wanted direction
                    // is line.Vector, otherwise -line.Vector. The first qualifying item in list
                    // order is returned.
                    if (Point.Valvavan(terminalItem.Point - line.S, dirVec) > -0.001)
                    {
                        dir = line.Vector;
                        for (int i = 0; i < terminalItem.ConnectItemCount; ++i)
                        {
                            bool isParal = false;
                            Point v = terminalItem[i].ConnectVector;
                            // IsParallelXY must succeed and leave isParal false; when no item on
                            // the chosen side passes, control falls through to the general search.
                            if (Point.IsParallelXY(dir, v, ref isParal) && isParal == false)
                            {
                                int degreeOfSuitability = this.GetDegreeOfSuitabilityPurposeType(terminalItem[i]);
                                if (isCheckPurpose == false || degreeOfSuitability >= max)
                                {
                                    TerminalConnectItem connectItem = terminalItem[i];
                                    GC.KeepAlive(this);
                                    return connectItem;
                                }
                            }
                        }
                    }
                    else
                    {
                        dir = -line.Vector;
                        for (int i = 0; i < terminalItem.ConnectItemCount; ++i)
                        {
                            bool isParal = false;
                            Point v = terminalItem[i].ConnectVector;
                            if (Point.IsParallelXY(dir, v, ref isParal) && isParal == false)
                            {
                                int degreeOfSuitability = this.GetDegreeOfSuitabilityPurposeType(terminalItem[i]);
                                if (isCheckPurpose == false || degreeOfSuitability >= max)
                                {
                                    TerminalConnectItem connectItem = terminalItem[i];
                                    GC.KeepAlive(this);
                                    return connectItem;
                                }
                            }
                        }
                    }
                }
            }


            // General search: maximum holds the chosen index, -1 for none. With the purpose check
            // it starts at the first item of strictly highest positive suitability, and because
            // maximum is then non-negative the middle-distance fallback below is skipped even when
            // no connect ray meets the line. The base GetDegreeOfSuitabilityPurposeType returns 0,
            // so in this class maximum stays -1 here.
            int maximum = -1;
            int maximumDegreeOfSuitability = 0;
            if(isCheckPurpose == true)
            {
                // 一番優先度が高いやつを選ぶ
                for (int i = 0; i < terminalItem.ConnectItemCount; ++i)
                {
                    int degreeOfSuitability = this.GetDegreeOfSuitabilityPurposeType(terminalItem[i]);
                    if (degreeOfSuitability > maximumDegreeOfSuitability)
                    {
                        maximum = i;
                        maximumDegreeOfSuitability = degreeOfSuitability;
                    }
                }
            }

            // 接続方向の延長上でメインラインと交差するか調べる
            double inCross = -1;

            // Each item's connect ray runs from ConnectPoint to ConnectPoint + ConnectVector and
            // is crossed with the main line in XY; items for which GetCrossPointXY finds no
            // crossing are ignored in this pass.
            for(int i = 0; i < terminalItem.ConnectItemCount; ++i)
            {
                var v = terminalItem[i].ConnectVector;
                Point e = terminalItem[i].ConnectPoint + v;
                Point s = terminalItem[i].ConnectPoint;
                Line line = new Line(s, e);
                Point p = default(Point);

                if (mainLineItem.Line.GetCrossPointXY(line, ref p) == true)
                {
                    Point tap = terminalItem[i].ConnectVector;
                    var result = Point.Valvavan(p - terminalItem[i].ConnectPoint, tap);

                    // A negative valvavan product means the crossing lies behind the connect point, so
                    // the branch would have to go backwards.
                    if(result<0)
                    {
                        continue; // ブランチより前側
                    }

                    // Among crossings ahead of the item, the smallest Valvavan value wins, the
                    // first found on ties because the test is strict, provided the item is at
                    // least as suitable as the best found above; a crossing therefore overrides
                    // the suitability-only choice.
                    int degreeOfSuitability = this.GetDegreeOfSuitabilityPurposeType(terminalItem[i]);
                    bool compare2 = isCheckPurpose ? degreeOfSuitability >= maximumDegreeOfSuitability : true;
                    if (compare2)
                    {
                        if (inCross < 0 || result < inCross)
                        {
                            maximum = i;
                            inCross = result;
                        }
                    }
                }
            }

            // 交差するものが無いので、メインラインの中点に近いものに絞り込み
            if(maximum<0)
            {
                // Fallback when nothing crossed and no positive suitability was found: choose the
                // item whose connect point has the smallest absolute Valvavan value, taken against
                // the main line vector from the line middle.
                int near = -1;
                double distance = 0.0;

                for (int i = 0; i < terminalItem.ConnectItemCount; ++i)
                {
                    Point middle = mainLineItem.Line.Middle;
                    Point vec = mainLineItem.Line.Vector;

                    // 整合性
                    double result = System.Math.Abs(Point.Valvavan(terminalItem[i].ConnectPoint - middle, vec));
                    int degreeOfSuitability = this.GetDegreeOfSuitabilityPurposeType(terminalItem[i]);
                    bool compare1 = isCheckPurpose ? degreeOfSuitability >= maximumDegreeOfSuitability : true;

                    // near == -1 seeds the choice with item 0; later items replace it on a
                    // strictly smaller distance when suitable enough, or, with the purpose check
                    // on, on a suitability above maximumDegreeOfSuitability.
                    if (near==-1||
                        (isCheckPurpose && degreeOfSuitability>maximumDegreeOfSuitability) ||
                        (compare1 && result < distance))
                    {
                        near = i;
                        distance = result;
                    }
                }

                // maximum falls back to 0 when the terminal has no items, and the indexer then
                // returns null.
                maximum = near;
                if (maximum < 0)
                {
                    maximum = 0;
                }
            }

            TerminalConnectItem connectItem2 = terminalItem[maximum];
            GC.KeepAlive(this);
            return connectItem2;
        }
        /// <summary>
        /// ターミナルエンティティの接続アイテムを取得する
        /// </summary>
        /// <param name="terminalItem"></param>
        /// <param name="mainLineItem"></param>
        /// <returns></returns>
        protected TerminalConnectItem GetTerminalConnectItem(TerminalItem terminalItem, MainLineItem mainLineItem)
        {
            // Public entry point with the purpose check on, so overrides of
            // GetDegreeOfSuitabilityPurposeType steer every geometric choice made through it.
            return GetTerminalConnectItem(terminalItem, mainLineItem, true);
        }
        /// <summary>
        /// 部屋名が一致するかを判定する(比較文字列にはワイルドカードを使用できる)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private bool IsContainsTargetRoomName(string name, string pattern)
        {
            // Matches a room name against a pattern in which '*' is the wildcard; a null or empty
            // pattern matches nothing.
            if (String.IsNullOrEmpty(pattern) == true)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Regex.Escape turns regex metacharacters into literals and '*' into \*, which is then
            // replaced by .*; the pattern Room* becomes Room.* and a '?' in a pattern stays a
            // literal question mark.
            var pattern2 = Regex.Escape(pattern);
            pattern2 = pattern2.Replace(@"\*", ".*");

            // A match must cover the whole name: with Room.* the name Room101 matches, while
            // MyRoom1 only yields the partial match Room1 and is rejected.
            foreach (Match match in Regex.Matches(name, pattern2))
            {
                if (match.Value == name)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }
        #endregion

        #region メインラインの矩形とメインラインアイテムを取得する
        /// <summary>
        /// ボックス範囲を取得する
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <returns></returns>
        protected Rectangle GetBoundRectangle(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems)
        {
            // Collects points for the primary and the secondaries, namely each terminal's base
            // point, the bent-out branch start of manually directed terminals and the edges of
            // non-empty bounding boxes. It then measures them along the drawing base vector and
            // its perpendicular in the XY plane and returns the enclosing rectangle oriented to
            // that vector.
            var vector = this.GetDrawingBaseVector();

            Point zVector = ValleLia.Math.Point.ZVector;
            // yVector is the cross product of the Z vector with the drawing vector, normalized,
            // and serves as the rectangle's second axis.
            Point yVector = Point.Cross(zVector, vector);

            yVector = yVector.UnitVector();

            PointArray points = new PointArray();

            if (terminalPrimaryItem != null)
            {
                Point p1 = terminalPrimaryItem.Point;
                points.Add(p1);

                int index = -1;
                // For a manually directed primary, the point where its branch leaves the item,
                // ConnectVector scaled by half the main-line width plus the bend offset, is
                // included so the rectangle also covers the first bend; with width 300 and the
                // default offset 100 the scale is 250.
                if (this.connectItemIndexDic.TryGetValue(terminalPrimaryItem.ID, out index))
                {
                    var connectItem = terminalPrimaryItem[index];
                    // The width here is computed with a null main line, so it reflects item choice
                    // without line geometry.
                    var sizew = this.GetMainLineRouteSizeW(terminalPrimaryItem, terminalSecondaryItems, null);

                    double offset = this.GetBranchRouteOffsetDistanceOfBendPoint(terminalPrimaryItem, sizew);

                    Point branchVec = connectItem.ConnectVector * ((sizew * 0.5) + offset);
                    Point branchStart = connectItem.ConnectPoint + branchVec;

                    points.Add(branchStart);
                }

                // Empty boxes add nothing; the base TerminalItem.BoundingBox returns default(Box),
                // so only terminals that override it contribute box edges.
                var box = terminalPrimaryItem.BoundingBox;
                if (box.IsEmpty() == false)
                {
                    var array = terminalPrimaryItem.BoundingBox.GetEdges();

                    foreach (Point point in array)
                    {
                        points.Add(point);
                    }
                }
            }

            // Secondaries follow the same rule, but their bend offset is based on GetRouteSizeW,
            // their own width, rather than the main-line width.
            foreach (var terminalSecondaryItem in terminalSecondaryItems)
            {
                Point p1 = terminalSecondaryItem.Point;
                points.Add(p1);

                int index = -1;
                if (this.connectItemIndexDic.TryGetValue(terminalSecondaryItem.ID, out index))
                {
                    var connectItem = terminalSecondaryItem[index];
                    var sizew = this.GetRouteSizeW(terminalSecondaryItem, null);

                    double offset = this.GetBranchRouteOffsetDistanceOfBendPoint(terminalSecondaryItem, sizew);

                    Point branchVec = connectItem.ConnectVector * ((sizew * 0.5) + offset);
                    Point branchStart = connectItem.ConnectPoint + branchVec;

                    points.Add(branchStart);
                }

                var box = terminalSecondaryItem.BoundingBox;
                if (box.IsEmpty() == false)
                {
                    // 追加
                    var array = terminalSecondaryItem.BoundingBox.GetEdges();

                    foreach (Point point in array)
                    {
                        points.Add(point);
                    }
                }
            }


            // isSetting seeds minimum and maximum from the first point, so negative values are
            // handled. With no points at all every extent stays 0 and the rectangle collapses to
            // zero size at the origin.
            double maximumX = 0.0;
            double minimumX = 0.0;
            double maximumY = 0.0;
            double muinimumY = 0.0;
            bool isSetting = false; 

            // 境界座標を調べる
            foreach (Point point in points)
            {
                // xd and yd are the Valvavan values of the point with the drawing vector and with
                // yVector; their ranges become the rectangle's width and height.
                double xd = Point.Valvavan(point, vector);
                double yd = Point.Valvavan(point, yVector);

                if (isSetting == false || xd < minimumX)
                {
                    minimumX = xd;
                }

                if (isSetting == false || xd > maximumX)
                {
                    maximumX = xd;
                }

                if (isSetting == false || yd < muinimumY)
                {
                    muinimumY = yd;
                }

                if (isSetting == false || yd > maximumY)
                {
                    maximumY = yd;
                }

                isSetting = true;
            }

            var rect = new Rectangle();
            rect.Vector = vector;
            rect.Normal = zVector;

            // The centre is rebuilt from the middle of both ranges: when the xd values span 0..100
            // and the yd values 0..40, Width is 100, Height 40 and Center is vector*50 +
            // yVector*20.
            var yOff = yVector * ((maximumY + muinimumY) * 0.5);
            var xOff = (vector * ((maximumX + minimumX) * 0.5)) + yOff;

            // 矩形を作る
            rect.Center = xOff;
            rect.Width = maximumX - minimumX;
            rect.Height = maximumY - muinimumY;

            GC.KeepAlive(this);
            return rect;
        }
        /// <summary>
        /// メインラインアイテムを取得する
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <returns></returns>
        protected MainLineItem GetMainLineItem(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, DrawingModes localDrawingMode, 
            ref double passageLength, ref bool isDirectTakeoutByEquipment)
        {
            // The main line crosses the bound rectangle through its centre, along the rectangle
            // width in ModeA or any non-ModeB value, and along its height in ModeB, with Z
            // cleared. With a primary and direct takeout enabled, the line may be turned to start
            // on the equipment side and shifted sideways through the primary's connect point; a
            // passage-room offset applied afterwards cancels that takeout.
            var boundRectangle =  this.GetBoundRectangle(terminalPrimaryItem, terminalSecondaryItems);

            Line mainLine = new Line();

            // メインラインを作る
            if (localDrawingMode == DrawingModes.ModeB)
            {
                // ModeB runs the line along the rectangle YVector from one edge midpoint to the
                // other, spanning the full height.
                var start = boundRectangle.Center - (boundRectangle.YVector * boundRectangle.Height * 0.5);
                mainLine.S = start;

                var end = boundRectangle.Center + (boundRectangle.YVector * boundRectangle.Height * 0.5);
                mainLine.E = end;
            }
            else
            {
                // ModeA and Automatic run the line along the rectangle Vector, spanning its full
                // width.
                var start = boundRectangle.Center - (boundRectangle.Vector * boundRectangle.Width * 0.5);
                mainLine.S = start;

                var end = boundRectangle.Center + (boundRectangle.Vector * boundRectangle.Width * 0.5);
                mainLine.E = end;
            }

            // Z is cleared because the layout is planar; the real height is applied later in
            // FacilityConnect from GetMainLineHeight.
            mainLine.S.Z = 0.0;
            mainLine.E.Z = 0.0;

            // 機器引き回しがON
            bool isDirectTakeout = false;
            if (terminalPrimaryItem != null)
            {
                var dc = this.debugSettings;
                // A null debugSettings counts as enabled, so direct takeout is on unless a
                // settings object switches it off.
                if (dc == null || dc.IsDirectTakeoutByEquipment == true)
                {
                    {
                        // メインラインの向きを機器側からにする
                        var dir = mainLine.Vector;
                        var pp = terminalPrimaryItem.Point;

                        // The line is swapped when the Valvavan value of (centre minus primary
                        // point) with the line vector is negative, putting S toward the equipment;
                        // later takeout checks measure from line S.
                        if (Point.Valvavan(boundRectangle.Center - pp, dir) < 0)
                        {
                            mainLine.Swap();
                        }
                    }

                    // A second rectangle over the secondaries alone locates where the secondary
                    // group begins along the main line.
                    var seconderyBoundRectangle = this.GetBoundRectangle(null, terminalSecondaryItems);

                    Point point = Point.Empty;
                    Point offset = Point.Empty;

                    {
                        bool isParal = false;

                        // If the main line is parallel to that rectangle's Vector, point becomes
                        // the edge midpoint on the side picked by isParal; otherwise the same is
                        // tried with YVector and Height. If neither is parallel, offset stays
                        // empty and no takeout is attempted.
                        if (mainLine.Vector.IsParallelXY(seconderyBoundRectangle.Vector, ref isParal) == true)
                        {
                            offset = seconderyBoundRectangle.Vector;
                            if (isParal == true)
                            {
                                offset = seconderyBoundRectangle.Vector;
                            }
                            else
                            {
                                offset = -seconderyBoundRectangle.Vector;
                            }

                            point = seconderyBoundRectangle.Center + (offset * seconderyBoundRectangle.Width * 0.5);
                        }
                        else if (mainLine.Vector.IsParallelXY(seconderyBoundRectangle.YVector, ref isParal) == true)
                        {
                            offset = seconderyBoundRectangle.YVector;
                            if (isParal == true)
                            {
                                offset = seconderyBoundRectangle.YVector;
                            }
                            else
                            {
                                offset = -seconderyBoundRectangle.YVector;
                            }

                            point = seconderyBoundRectangle.Center + (offset * seconderyBoundRectangle.Height * 0.5);
                        }
                    }

                    if (offset.IsEmptyXY() == false)
                    {
                        var mainLineItem = new MainLineItem(mainLine);
                        // The primary's connect item is chosen against the provisional main line
                        // built just above.
                        var item = this.GetTerminalConnectItem(terminalPrimaryItem, mainLineItem);

                        var dis = item.ConnectPoint - point;
                        // Takeout needs the Valvavan value of (connect point minus that edge
                        // point) with offset to exceed MinimumDirectTakeoutDistance, 250 by
                        // default, less a 0.001 tolerance.
                        double mrds = this.MinimumDirectTakeoutDistance - 0.001;

                        if (Point.Valvavan(dis, offset) > mrds)
                        {
                            bool isParal = false;

                            var cv = item.ConnectVector;
                            // The item's connect vector must be parallel to the line with isParal
                            // false. The line is then moved along its perpendicular by the
                            // Valvavan value of the connect point's offset from the line middle,
                            // and isDirectTakeout is set.
                            if (mainLine.Vector.IsParallelXY(cv, ref isParal) == true && isParal == false)
                            {
                                var perpendicular = mainLine.Vector.Vertical();

                                var mlMiddle = mainLine.Middle;
                                var posT = Point.Valvavan(item.ConnectPoint - mlMiddle, perpendicular);
                                var move = perpendicular * posT;

                                mainLine.Move(move);

                                isDirectTakeout = true;
                            }
                        }
                    }
                }
            }

            {
                // Passage rooms are checked last; a non-empty move shifts the line toward the
                // chosen room point and clears isDirectTakeout. passageLength receives the
                // included length, or -1 when no room applied.
                var moveVec = this.GetMainLineOffsetVectorByPassageRooms(terminalPrimaryItem, terminalSecondaryItems, mainLine, isDirectTakeout, ref passageLength);
                if (moveVec.IsEmptyXY() == false)
                {
                    mainLine.Move(moveVec);
                    isDirectTakeout = false;
                }
            }

            // The out flag reports the final takeout state, which callers feed into branch modes,
            // avoidance exclusions and the mode ranking.
            isDirectTakeoutByEquipment = isDirectTakeout;

            GC.KeepAlive(this);
            return new MainLineItem(mainLine);
        }
        /// <summary>
        /// 通過部屋を考慮したベースラインへのオフセットベクトルを求める
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <param name="mainLineBase"></param>
        /// <returns></returns>
        private Point GetMainLineOffsetVectorByPassageRooms(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, Line mainLineBase, bool isRespectFirstPoint, ref double passageLength)
        {
            // 矩形を求める
            var boundRectangle = this.GetBoundRectangle(terminalPrimaryItem, terminalSecondaryItems);
            // Rooms on the base floor whose box meets the bound rectangle and that
            // IsTargetPassageRoom accepts are scored: each zone polyface is clipped to the
            // rectangle and passed to GetMainLineOffsetVectorByPassageRoomsGetMostIncludePoint.
            // The best-scoring point across rooms decides a sideways offset of mainLineBase
            // through it; passageLength gets that score, or -1 when no room produced one.
            var boundRectPoints = boundRectangle.GetEdgePointArray();

            // いずれかの通過する部屋ならOK
            var entityKeySet = this.GetTargetPassageRoomEntityKeySet(this.GetBaseFloorName(terminalSecondaryItems), boundRectangle);

            double longDistance = -1;
            Point longPoint = default(Point);
            foreach (var key in entityKeySet)
            {
                // IsTargetPassageRoom is called with isIgnorePanelCheck false; subclasses decide
                // what counts as a passage room.
                if (IsTargetPassageRoom(key, false) == true)
                {
                    var entity = this.FindEntity(key) as ValleLia.Entities.General.Zone;

                    if (entity != null)
                    {
                        Point point = new Point();
                        double distance = -1;
                        // A room entity may yield several primitives; only Zone primitives
                        // contribute polyfaces.
                        foreach (ValleLia.Primitives.Primitive element in entity.CreatePrimitiveList())
                        {
                            var zone = element as ValleLia.Primitives.Zone;

                            if (zone != null)
                            {
                                List<Polyface> list = new List<Polyface>();
                                var roomPolyface = zone.GetPolyface(0.00);

                                // Cliping fills list with the parts inside the bound rectangle;
                                // when it returns false the unclipped room polyface is scored
                                // instead.
                                if (roomPolyface.Cliping(boundRectPoints, list) == false)
                                {
                                    list.Add(roomPolyface);
                                }

                                foreach (Polyface roomPolyfaceopp in list)
                                {
                                    // po starts at the line middle and serves as input and output
                                    // of the scoring call: it is read when isRespectFirstPoint is
                                    // true and replaced by any better point found.
                                    Point po = mainLineBase.Middle;
                                    var includeDistance = GetMainLineOffsetVectorByPassageRoomsGetMostIncludePoint(roomPolyfaceopp, mainLineBase, isRespectFirstPoint, ref po);

                                    //点の座標
                                    if (includeDistance >= 0)
                                    {
                                        // そちらに動かす必要あり
                                        if (distance < 0 || (Calc.IsNearValue(distance, includeDistance) == false && distance < includeDistance))
                                        {
                                            // A higher score replaces the kept one only when it
                                            // differs beyond Calc.IsNearValue, so a near-equal
                                            // later part does not displace an earlier one.
                                            point = po;
                                            distance = includeDistance;
                                        }
                                    }
                                }
                            }
                        }

                        // The best part of each room competes across rooms with the same tolerant
                        // comparison, the earlier room winning near ties.
                        if (distance >= 0)
                        {
                            // そちらに動かす必要あり
                            if (longDistance < 0 || (Calc.IsNearValue(longDistance, distance) == false && longDistance < distance))
                            {
                                longPoint = point;
                                longDistance = distance;
                            }
                        }
                    }
                }
            }
            // passageLength is written before returning, so a layout where no room applied reports
            // -1 to the ModeA/ModeB ranking.
            passageLength = longDistance;
            if (longDistance >= 0)
            {
                // The returned offset is the Vertical() direction of the line scaled by the
                // Valvavan value of (best point minus line middle), a shift across the line that
                // leaves its direction unchanged.
                var dir = mainLineBase.Vector;
                var nextP = dir.Vertical();
                var mlMiddle = mainLineBase.Middle;

                var pos = Point.Valvavan(longPoint - mlMiddle, nextP);
                var result = nextP * pos;

                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return Point.Empty;
        }
        /// <summary>
        /// 部屋のポリフェースにメインラインが最も長く含まれる位置を求める
        /// ・辺同士の交点で辺を分割する
        /// ・メインラインの最初の1点を基準とした含まれる長さを求めることができる
        /// ・辺の中点からメインライン方向に引いた線上で含まれる長さを求める
        /// ・含まれる長さが最大になるものに決定
        /// ・結果が同じ長さの場合はメインラインに近いものを優先
        /// </summary>
        /// <param name="roomPolyface">部屋のポリフェース</param>
        /// <param name="mainLineBase">メインライン</param>
        /// <param name="isRespectFirstPoint">メインラインの最初の1点を考慮するか</param>
        /// <param name="mostIncludePoint">結果になるポイント</param>
        /// <returns>含まれる長さ(含まれない場合は-1)</returns>
        private double GetMainLineOffsetVectorByPassageRoomsGetMostIncludePoint(Polyface roomPolyface, Line mainLineBase, bool isRespectFirstPoint, ref Point mostIncludePoint)
        {
            // Scores how much of mainLineBase a room polygon covers. Edges are first split where
            // other edges cross them; then rays in the main direction are cast from the optional
            // starting point and from each edge midpoint, crossings are paired into inside
            // intervals, clipped to the main line's span and summed. The largest sum wins, the
            // point nearer the line breaking near ties; mostIncludePoint receives it with Z 0, and
            // -1 is returned when no ray had a usable crossing count.
            PointArray roomPoints = roomPolyface.GetPoints();

            int baseRoomPointIndex = 0;
            // Edge-splitting loop: for edge i to i+1, wrapping to 0, a crossing with another edge
            // that lies on this edge and away from both its ends is inserted after point i; the
            // index is then stepped back and the inner loop broken so the shortened edge is tested
            // again. Crossings near an endpoint are ignored, so adjacent edges do not split at
            // their shared vertex.
            for (; baseRoomPointIndex < roomPoints.Count; ++baseRoomPointIndex)
            {
                int sPointIndex;

                if (baseRoomPointIndex == roomPoints.Count - 1)
                {
                    sPointIndex = 0;
                }
                else
                {
                    sPointIndex = baseRoomPointIndex + 1;
                }

                var s1Point = roomPoints[baseRoomPointIndex];
                var e1Point = roomPoints[sPointIndex];

                // 他の辺と交点があるか

                for (int opp = 0; opp < roomPoints.Count; ++opp)
                {
                    int ePointIndex;

                    if (opp == roomPoints.Count - 1)
                    {
                        ePointIndex = 0;
                    }
                    else
                    {
                        ePointIndex = opp + 1;
                    }

                    var s2Point = roomPoints[opp];
                    var e2Point = roomPoints[ePointIndex];

                    Point crossPoint = default(Point);

                    // 交点が辺上にある
                    if (Line.GetCrossPointXY(s1Point, e1Point, s2Point, e2Point, ref crossPoint) == true &&
                        Line.IsOnLineXY(s1Point, e1Point, crossPoint) == true)
                    {
                        // 辺の端点以外
                        if (s1Point.IsNearXY(crossPoint) == false && e1Point.IsNearXY(crossPoint) == false)
                        {
                            // Inserting grows roomPoints during iteration; the loop bound re-reads
                            // Count, so the new vertex is visited as well.
                            roomPoints.Insert(sPointIndex, crossPoint);
                            --baseRoomPointIndex;
                            break;
                        }
                    }

                }
            }

            // 結果を大きく受け取る
            double longDistance = -1;
            int listIndex, listIndex2;

            // With isRespectFirstPoint, the incoming point (the line middle from the caller) is
            // scored first along the main direction, giving a baseline that edge midpoints must
            // beat.
            if (isRespectFirstPoint == true)
            {
                var longPoint = mostIncludePoint;
                var longPoint2 = longPoint + mainLineBase.Vector;

                var crossPoints = roomPoints.GetCrossPointXY(true, longPoint, longPoint2, 0.001, false);
                // The crossing count must be even and non-zero so crossings pair up as entry and
                // exit; any other count discards this ray.
                if (crossPoints.Count != 0 && crossPoints.Count % 2 == 0)
                {
                    Line opp2 = mainLineBase;
                    opp2.S.Z = 0.0;
                    opp2.E.Z = 0.0;

                    {
                        var direction = mainLineBase.Vector;
                        // Points are sorted along the main direction so that entries 0-1, 2-3 and
                        // so on form consecutive intervals.
                        crossPoints.Sort(direction);

                        double oppLongDistance = 0.0;

                        for (listIndex = 0; listIndex < crossPoints.Count; listIndex += 2)
                        {
                            var s1Point = crossPoints[listIndex];
                            var e1Point = crossPoints[listIndex + 1];
                            Line cross = new Line(s1Point, e1Point);
                            cross.S.Z = 0.0;
                            cross.E.Z = 0.0;

                            Line over = default(Line);
                            // Each interval is clipped to the main line; when GetOverlapLine
                            // reports no overlap the full interval length is counted instead.
                            if (cross.GetOverlapLine(opp2, ref over) == false)
                            {
                                over = cross;
                            }

                            oppLongDistance += over.LengthXY();
                        }

                        longDistance = oppLongDistance;
                    }
                }
            }

            // priorityDistance tracks the main-line distance of the kept candidate and decides
            // between near-equal scores.
            double priorityDistance = 0.0;

            // 各辺の中点からメインライン方向に含まれる長さを調べる
            for (baseRoomPointIndex = 0; baseRoomPointIndex < roomPoints.Count; ++baseRoomPointIndex)
            {
                int checkIndex;
                if (baseRoomPointIndex == roomPoints.Count - 1)
                {
                    checkIndex = 0;
                }
                else
                {
                    checkIndex = baseRoomPointIndex + 1;
                }


                Point baseXYPoint = roomPoints[baseRoomPointIndex];
                Point checkXYPoint = roomPoints[checkIndex];

                // Degenerate edges are skipped, and so are edges parallel to the main line,
                // because a ray from their midpoint in the main direction would run along the edge
                // itself.
                if (baseXYPoint.IsNearXY(checkXYPoint) == true)
                {
                    continue;
                }

                var checkVec = checkXYPoint - baseXYPoint;

                // 辺とベースが平行なら飛ばして良い
                if (mainLineBase.Vector.IsParallelXY(checkVec) == true)
                {
                    continue;
                }

                // The ray runs from the edge midpoint in the main direction and is intersected
                // with the whole polygon.
                var middle = (baseXYPoint + checkXYPoint) * 0.5;
                var longPoint1 = middle + mainLineBase.Vector;

                var crossPoints = roomPoints.GetCrossPointXY(true, middle, longPoint1, 0.001, false);
                if (crossPoints.Count == 0 || crossPoints.Count % 2 != 0)
                {
                    continue;
                }

                crossPoints.Sort(mainLineBase.Vector);

                Line dirLine = new Line();
                dirLine.S = middle;
                dirLine.E = middle + mainLineBase.Vector;

                // checkBaseLine is the main line projected onto this ray with Z cleared, so
                // intervals are clipped to the stretch the main line spans.
                Line checkBaseLine = new Line();
                checkBaseLine.S = dirLine.ProjectXY(mainLineBase.S);
                checkBaseLine.E = dirLine.ProjectXY(mainLineBase.E);
                checkBaseLine.S.Z = 0.0;
                checkBaseLine.E.Z = 0.0;

                double oppLongDistance = 0.0;

                for (listIndex2 = 0; listIndex2 < crossPoints.Count; listIndex2 += 2)
                {
                    var s1Point = crossPoints[listIndex2];
                    var e1Point = crossPoints[listIndex2 + 1];
                    Line cross = new Line(s1Point, e1Point);
                    cross.S.Z = 0.0;
                    cross.E.Z = 0.0;

                    Line oveerLapLine = default(Line);
                    if (cross.GetOverlapLine(checkBaseLine, ref oveerLapLine) == false)
                    {
                        oveerLapLine = cross;
                    }

                    oppLongDistance += oveerLapLine.LengthXY();
                }

                // A candidate wins when it is the first, when its sum is larger beyond tolerance,
                // or when sums are near-equal and its midpoint is nearer the main line beyond
                // tolerance; sums 800 and 800 at distances 300 and 120 let the second replace the
                // first.
                double checkDistance = mainLineBase.DistanceXY(middle);
                var eq = Calc.IsNearValue(longDistance, oppLongDistance);

                if (longDistance < 0.0 ||
                    (eq == false && longDistance < oppLongDistance) ||
                    (eq == true && Calc.IsNearValue(checkDistance, priorityDistance) == false && checkDistance < priorityDistance))
                {
                    mostIncludePoint = middle;
                    longDistance = oppLongDistance;
                    priorityDistance = checkDistance;
                }

            }

            // Z設定
            mostIncludePoint.Z = 0;

            GC.KeepAlive(this);
            return longDistance;
        }

        /// <summary>
        /// 対象の通過部屋を受け取る
        /// </summary>
        /// <param name="baseFloorName"></param>
        /// <param name="boundRectangle"></param>
        /// <returns></returns>
        private EntityKeySet GetTargetPassageRoomEntityKeySet(string baseFloorName, Rectangle boundRectangle)
        {
            // Collects keys of rooms from the document's room list that have an entity, share
            // baseFloorName and, when the rectangle has a direction, have a bounding box
            // intersecting it.
            EntityKeySet entityKeySet = new EntityKeySet();
            var roomList = this.Document.GetRoomList(true);
            foreach (ValleLia.Drawing.Zone room in roomList)
            {
                // Keys pair the room's ExternalID with its ID, the same form used by the avoidance
                // dictionary and exclusion sets, so they compare across methods.
                EntityKey key = new EntityKey(room.ExternalID, room.ID);

                var entity = this.FindEntity(key) as ValleLia.Entities.General.Zone;

                if (entity == null)
                {
                    continue;
                }

                if (entity.BaseFloorName != baseFloorName)
                {
                    continue;
                }

                // An empty rectangle Vector skips the overlap test and keeps every same-floor
                // room.
                if (boundRectangle.Vector.IsEmptyXY() == false)
                {
                    var box = entity.GetBoundingBox();

                    var addBox = new Rectangle()
                    {
                        Width = box.Width,
                        Height = box.Height,
                        Normal = box.Normal,
                        Vector = box.Vector,
                        Center = box.Center,
                    };
                    // The room box centre is flattened to Z 0 to match the planar bound rectangle
                    // before IntersectsWith is called.
                    addBox.Center.Z = 0.0;

                    if (boundRectangle.IntersectsWith(addBox) == false)
                    {
                        continue;
                    }
                }

                entityKeySet.Add(key);
            }

            GC.KeepAlive(this);
            return entityKeySet;
        }
        #endregion

        #region 回避判定ルームの矩形を取得する
        /// <summary>
        /// 回避判定ルーム矩形のDicを作成する
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <returns></returns>
        protected Dictionary<EntityKey, Rectangle> CreateAvoidanceRoomRectangles(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems)
        {
            // Builds one rectangle per avoidance room, keyed by room: the room outline points go
            // into a polyface oriented to the drawing base vector with a Z normal, and GetRange
            // gives its enclosing rectangle. Rooms rejected by IsTargetAvoidanceRoom or without a
            // Zone entity get no entry.
            Dictionary<EntityKey, Rectangle> recDictionary = new Dictionary<EntityKey, Rectangle>();

            var keyset = this.GetTargetAvoidanceRoomEntityKeySet(terminalPrimaryItem, terminalSecondaryItems);
            foreach (EntityKey key in keyset)
            {
                if (this.IsTargetAvoidanceRoom(key,false) == true)
                {
                    var entity = this.FindEntity(key) as ValleLia.Entities.General.Zone;
                    if (entity != null)
                    {
                        var ppaArray = entity.GetPoints();
                        var poryface = new Polyface();
                        poryface.Point = entity.CenterPoint;
                        poryface.Vector = this.GetDrawingBaseVector();
                        poryface.Normal = Point.ZVector;
                        poryface.SetPoints(ppaArray);

                        var rec = poryface.GetRange();
                        recDictionary[key] = rec;
                    }
                }
            }

            GC.KeepAlive(this);
            return recDictionary;
        }
        /// <summary>
        /// 回避判定の対象となる部屋のリストを取得する
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <returns></returns>
        private EntityKeySet GetTargetAvoidanceRoomEntityKeySet(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems)
        {
            // Gathers candidate avoidance rooms: rooms on the main line's floor are kept, and
            // rooms on other floors are kept when their vertical extent overlaps the band from the
            // main line height up to that height plus the main route height.
            var baseFloorName = this.GetBaseFloorName(terminalSecondaryItems);
            var height = this.GetMainLineHeight(terminalSecondaryItems);
            var routeSizeH = this.GetMainLineRouteSizeH(terminalPrimaryItem, terminalSecondaryItems, null);
            EntityKeySet entityKeySet = new EntityKeySet();

            var roomList = this.Document.GetRoomList(true);
            foreach (ValleLia.Drawing.Zone room in roomList)
            {
                EntityKey key = new EntityKey(room.ExternalID, room.ID);
                var entity = this.FindEntity(key) as ValleLia.Entities.General.Zone;

                if (entity != null)
                {
                    // 階層が異なるならメインラインの高さにかかるものだけ対象
                    if (entity.BaseFloorName != baseFloorName)
                    {
                        // With main height 5000 and route height 400, a room on another floor is
                        // dropped when its lower centre is at 5400 or above, or its upper centre
                        // at 5000 or below (0.001 tolerance); one spanning 4000 to 6000 stays.
                        var pointLowerWallRoom = entity.CenterPointOfLower;
                        if (pointLowerWallRoom.Z > height + routeSizeH - 0.001)
                        {
                            continue;
                        }

                        var pointUpperWallRoom = entity.CenterPointOfUpper;
                        if (pointUpperWallRoom.Z < height + 0.001)
                        {
                            continue;
                        }
                    }

                    entityKeySet.Add( key );
                }
            }

            GC.KeepAlive(this);
            return entityKeySet;
        }

        /// <summary>
        /// 矩形によるベースラインへのオフセットベクトルを求める
        /// </summary>
        /// <param name="routeSizeW"></param>
        /// <param name="mainLineBase"></param>
        /// <param name="avoidanceMode"></param>
        /// <param name="roomRangeList"></param>
        /// <returns></returns>
        private Point GetMainLineOffsetVectorByAvoidanceRooms(double routeSizeW, Line mainLineBase, AvoidanceModes avoidanceMode, List<Rectangle> roomRangeList)
        {
            // メインラインの向きを基準とした平面に変換する
            var mat = Matrix.ToPlane(Point.ZVector, mainLineBase.Vector);

            // Works in a plane where the main line runs along X. Each room rectangle is mapped
            // there and widened by routeSizeW; those overlapping the line along X contribute their
            // Y band. Overlapping bands are merged and sorted, and if the line middle lies inside
            // a band the result moves it to the band's upper or lower edge according to
            // avoidanceMode, mapped back to world space.
            var planeLine = mainLineBase;
            planeLine *= mat;

            // 各矩形のY方向の範囲をリスト化
            var orbitKeyValueList = new List<Tuple<double, double>>();

            foreach (var range in roomRangeList)
            {
                var box = range;
                box *= mat;

                // Rectangles neither parallel nor perpendicular to X after mapping are replaced by
                // the axis-aligned range of their corners, which can be larger than the room.
                var isParallelX = box.Vector.IsParallelXY(Point.XVector);
                var isVerticalX = box.Vector.IsVerticalXY(Point.XVector);

                Rectangle checkRectangle = new Rectangle();

                // 矩形が傾いている場合は外接矩形にする
                if (isParallelX == false && isVerticalX == false)
                {
                    Polyface ply = new Polyface();
                    ply.Point = box.Center;
                    ply.Vector = Point.XVector;
                    ply.Normal = Point.ZVector;
                    ply.SetPoints(box.GetEdgePointArray());
                    checkRectangle = ply.GetRange();
                }
                else
                {
                    checkRectangle.Vector = Point.XVector;
                    checkRectangle.Normal = Point.ZVector;
                    checkRectangle.Center = box.Center;

                    // Axis-aligned rectangles keep their size, swapping width and height when
                    // their Vector ran along Y.
                    if (isParallelX == true)
                    {
                        checkRectangle.Width = box.Width;
                        checkRectangle.Height = box.Height;
                    }
                    else
                    {
                        checkRectangle.Width = box.Height;
                        checkRectangle.Height = box.Width;
                    }
                }

                // ルートの幅分を広げる
                checkRectangle.Width = checkRectangle.Width + routeSizeW;
                // Adding routeSizeW to each dimension grows every side by half the route width; a
                // 300 wide route turns a 1000 by 600 room into 1300 by 900.
                checkRectangle.Height = checkRectangle.Height + routeSizeW;
    
                #region 判定時の正味サイズを作る
                var spoint = checkRectangle.Vector * checkRectangle.Width * 0.5;
                var checkStartVec = checkRectangle.Center - spoint;

                var epoint = checkRectangle.Vector * checkRectangle.Width * 0.5;
                var siz12CheckEndVec = checkRectangle.Center + epoint;
                #endregion

                // X方向に重ならないものは対象外
                if (planeLine.E.X < checkStartVec.X + 0.001 || planeLine.S.X > siz12CheckEndVec.X - 0.001)
                {
                    // A room is skipped unless the span from planeLine.S.X to planeLine.E.X
                    // reaches more than 0.001 into its X range.
                    continue;
                }

                #region 上下の方向の幅（オブジェクトの回避はY中心）
                var spoint2 = checkRectangle.YVector * checkRectangle.Height * 0.5;
                var sizeCheckStartVec = checkRectangle.Center - spoint2;

                var epoint2 = checkRectangle.YVector * checkRectangle.Height * 0.5;
                var sizeCheckEndVec = checkRectangle.Center + epoint2;
                #endregion

                // Only the Y band is kept; once overlap along the line is known, the X position no
                // longer matters.
                orbitKeyValueList.Add(new Tuple<double, double>(sizeCheckStartVec.Y, sizeCheckEndVec.Y));
            }

            {
                int index1, index2;

                // Merge pass: for index1 < index2, if index1's start or end falls inside index2's
                // band (0.001 slack), index1 takes the combined span and index2 is removed; index1
                // is stepped back so it is compared again from the next entry. (0,10) and (5,20)
                // merge to (0,20) because 10 lies inside (5,20).
                for (index1 = 0; index1 < orbitKeyValueList.Count; ++index1)
                {
                    for (index2 = index1 + 1; index2 < orbitKeyValueList.Count; ++index2)
                    {
                        // 始点が範囲に含まれるか
                        var matchS = false;
                        var min1 = orbitKeyValueList[index2].Item1 - 0.001;
                        var max1 = orbitKeyValueList[index2].Item2 + 0.001;
                        var compare1 = orbitKeyValueList[index1].Item1;
                        if (compare1 > min1 && compare1 < max1)
                        {
                            matchS = true;
                        }

                        // 終点が範囲に含まれるか
                        var matchE = false;
                        var min2 = orbitKeyValueList[index2].Item1 - 0.001;
                        var max2 = orbitKeyValueList[index2].Item2 + 0.001;
                        var compare2 = orbitKeyValueList[index1].Item2;

                        if (compare2 > min2 && compare2 < max2)
                        {
                            matchE = true;
                        }

                        if (matchS == true)
                        {
                            if (matchE == true)
                            {
                                orbitKeyValueList[index1] = new Tuple<double, double>(orbitKeyValueList[index2].Item1, orbitKeyValueList[index2].Item2);
                            }
                            else
                            {
                                orbitKeyValueList[index1] = new Tuple<double, double>(orbitKeyValueList[index2].Item1, orbitKeyValueList[index1].Item2);
                            }

                            // 結合したものは消す
                            orbitKeyValueList.RemoveAt(index2);
                            index1 += -1;
                            break;
                        }
                        else if (matchE == true)
                        {
                            orbitKeyValueList[index1] = new Tuple<double, double>(orbitKeyValueList[index1].Item1, orbitKeyValueList[index2].Item2);

                            // 結合したものは消す
                            orbitKeyValueList.RemoveAt(index2);
                            index1 += -1;
                            break;
                        }
                    }
                }
            }

            // Tuples sort by start and then end, so bands end up in ascending Y.
            orbitKeyValueList.Sort();

            // 逆マトリクスを掛けて戻す
            var invM = mat.Inverse();

            // The plane's Y axis is mapped back through the inverse matrix to get the world
            // direction for the returned offset.
            var rayPosVector = Point.YVector * invM;
            var pos = rayPosVector.UnitVector();

            var offsetVector = Point.Empty;

            int pi;

            // メインラインの中点を含む範囲を探す
            for (pi = 0; pi < orbitKeyValueList.Count; ++pi)
            {
                // The middle must lie inside a band by more than 0.001; a middle on a band edge
                // counts as clear.
                var m = planeLine.Middle;
                if (m.Y > orbitKeyValueList[pi].Item1 + 0.001 && m.Y < orbitKeyValueList[pi].Item2 - 0.001)
                {
                    break;
                }
            }

            // 範囲に含まれている場合は範囲の外へ移動するベクトルを返す
            if (pi < orbitKeyValueList.Count)
            {
                // upY is the distance to the band top and downY the distance to its bottom; middle
                // Y 12 in band (10,20) gives upY 8 and downY -2.
                var upY = orbitKeyValueList[pi].Item2 - planeLine.Middle.Y;
                var downY = orbitKeyValueList[pi].Item1 - planeLine.Middle.Y;

                switch (avoidanceMode)
                {
                    case AvoidanceModes.ToUpper:
                        offsetVector = pos * upY;
                        break;
                    case AvoidanceModes.ToLower:
                        offsetVector = pos * downY;
                        break;
                    // Automatic picks the shorter move, ties going up: for upY 8 and downY -2 the
                    // line moves by -2 along the plane's Y direction.
                    case AvoidanceModes.Automatic:
                        {
                            // 移動距離が小さい方へ移動する
                            if (System.Math.Abs(upY) > System.Math.Abs(downY))
                            {
                                offsetVector = pos * downY;
                            }
                            else
                            {
                                offsetVector = pos * upY;
                            }
                        }
                        break;
                }
            }

            // An empty vector means the line middle lies in no band, which callers read as no
            // collision.
            GC.KeepAlive(this);
            return offsetVector;
        }
        /// <summary>
        /// 矩形によるベースラインへのオフセットベクトルを求める（追加された矩形を含む）
        /// </summary>
        /// <param name="routeSizeW"></param>
        /// <param name="mainLineBase"></param>
        /// <param name="avoidanceMode"></param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="addedRouteRangeList"></param>
        /// <param name="excludeRoomEntityKeySet"></param>
        /// <returns></returns>
        private Point GetMainLineOffsetVectorByAvoidanceRooms(double routeSizeW, Line mainLineBase, AvoidanceModes avoidanceMode,
            Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles, List<Rectangle> addedRouteRangeList, EntityKeySet excludeRoomEntityKeySet)
        {
            // Builds the rectangle list from the avoidance dictionary minus excluded room keys,
            // where a null set excludes nothing, then appends the route rectangles added for
            // earlier branches before delegating.
            var roomRangeList = new List<Rectangle>();
            foreach (EntityKey key in avoidanceRoomRectangles.Keys)
            {
                if(excludeRoomEntityKeySet == null || excludeRoomEntityKeySet.Contains(key)==false)
                {
                    var box = avoidanceRoomRectangles[key];
                    roomRangeList.Add(box);
                }
            }

            if(addedRouteRangeList != null)
            {
                roomRangeList.AddRange( addedRouteRangeList );
            }

            GC.KeepAlive(this);
            return GetMainLineOffsetVectorByAvoidanceRooms(routeSizeW, mainLineBase, avoidanceMode, roomRangeList);
        }
        #endregion

        #region ブランチ接続設定を参照する
        /// <summary>
        /// ブランチ接続設定を作る
        /// </summary>
        /// <param name="terminalItem"></param>
        /// <param name="mainLineItem"></param>
        /// <returns></returns>
        private BranchConnectModes CreateBranchConnectMode(TerminalItem terminalItem, MainLineItem mainLineItem, bool isDirectTakeoutByPrimaryItem)
        {
            // Direct when the item can revise to the main line under direct takeout, or when its
            // connect point lies on the line; TwoBend when the line crosses the connect ray behind
            // the item at a ReviseHalf angle of 45.5 or more; Straight when the crossing is not
            // behind and the angle is at least 45.5; OneBend otherwise, including when the ray
            // never meets the line.
            var connectItem = this.GetTerminalConnectItem(terminalItem, mainLineItem);

            if (connectItem.CanReviseToMainLine == true && isDirectTakeoutByPrimaryItem == true)
            {
                return BranchConnectModes.Direct;
            }

            BranchConnectModes branchConnectMode;

            // 前処理
            var vp = connectItem.ConnectVector;
            // l is the connect ray from the connect point one ConnectVector ahead; crossings on
            // either side of the point are tested below.
            var tp = connectItem.ConnectPoint + vp;
            var fp = connectItem.ConnectPoint;
            Line l = new Line(fp, tp);

            Point crossPoint = default(Point);

            if (mainLineItem.Line.GetCrossPointXY(l, ref crossPoint) == true)
            {
                var result1 = Point.Valvavan(crossPoint - connectItem.ConnectPoint, connectItem.ConnectVector);

                bool isRouteVertical = false;

                // Behind means a negative Valvavan value that Calc.IsNearZero does not treat as
                // zero, so a crossing at the connect point itself is not behind.
                if (result1 < 0.0 && Calc.IsNearZero(result1) == false)
                {
                    // ブランチの接続
                    var connectVector = connectItem.ConnectVector;
                    if (System.Math.Abs(Angle.ReviseHalf(mainLineItem.Line.Vector.AngleXY(connectVector))) >= 45.5)
                    {
                        isRouteVertical = true;
                    }
                }

                // TwoBend returns at once and so skips the on-line Direct check at the end of this
                // method.
                if (isRouteVertical == true)
                {
                    branchConnectMode = BranchConnectModes.TwoBend;

                    GC.KeepAlive(this);
                    return branchConnectMode;
                }
                else
                {
                    // メインラインとの角度が45度以上なら直進で引き出す
                    var nv = l.Vector;
                    // nv has the connect vector's direction, so this applies the same angle test
                    // to crossings that are not behind the item.
                    if (System.Math.Abs(Angle.ReviseHalf(mainLineItem.Line.Vector.AngleXY(nv))) >= 45.5)
                    {
                        branchConnectMode = BranchConnectModes.Straight;
                    }
                    else
                    {
                        branchConnectMode = BranchConnectModes.OneBend;
                    }
                }
            }
            else
            {
                branchConnectMode = BranchConnectModes.OneBend;
            }

            // 接続点がメインライン上にある場合は直接接続にする
            var distance = mainLineItem.Line.DistanceXY(connectItem.ConnectPoint);
            // A connect point lying on the main line overrides Straight or OneBend with Direct.
            if (Calc.IsNearZero(distance) == true)
            {
                branchConnectMode = BranchConnectModes.Direct;
            }

            GC.KeepAlive(this);
            return branchConnectMode;
        }
        #endregion

        #region ブランチルートを作る
        /// <summary>
        /// ブランチルートを作る
        /// </summary>
        /// <param name="terminalItem">ターミナルアイテム</param>
        /// <param name="terminalSecondaryItems"></param>
        /// <param name="mainLineItem"></param>
        /// <param name="isDirectTakeoutByPrimaryItem"></param>
        /// <param name="branchConnectMode"></param>
        /// <param name="routeSizeW"></param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="addedRouteRangeList"></param>
        /// <param name="isAggressionAvoidanceRoomFromFixture"></param>
        /// <param name="isAggressionAvoidanceRoomToMainLine"></param>
        /// <returns></returns>
        private PointArray GetBranchRoutePoints(TerminalItem terminalItem, TerminalSecondaryItems terminalSecondaryItems, MainLineItem mainLineItem,
            bool isDirectTakeoutByPrimaryItem, BranchConnectModes branchConnectMode, double routeSizeW, Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles,
             List<Rectangle> addedRouteRangeList,
            ref bool isAggressionAvoidanceRoomFromFixture, ref bool isAggressionAvoidanceRoomToMainLine)
        {
            // Returns the branch polyline at Z 0 starting at the connect point: 2 points for
            // Direct and Straight, 3 for OneBend (start, bend, point on the line) and 4 for
            // TwoBend, or null when a bend lands on the line or a needed crossing is missing.
            // Passage and avoidance moves are applied along the way and the two aggression flags
            // may be set.
            var offsetSize = this.GetBranchRouteOffsetDistanceOfBendPoint(terminalItem, routeSizeW);

            PointArray pointArray = new PointArray();

            // The connect item is chosen against the same line CreateBranchConnectMode used, so
            // mode and geometry refer to one item.
            var connectItem = this.GetTerminalConnectItem(terminalItem, mainLineItem);

            var startPoint = connectItem.ConnectPoint;
            startPoint.Z = 0.0;

            pointArray.Add(startPoint);

            if (branchConnectMode == BranchConnectModes.Direct)
            {
                // Direct adds a second point one main-line Vector from the connect point toward
                // the line middle, giving the direction FacilityConnectGetBranchRoutePoints later
                // turns into its search ray.
                var ptmp = connectItem.ConnectPoint;

                // メインラインの中点側へ単位長さずらす
                if (Point.Valvavan(ptmp - mainLineItem.Line.Middle, mainLineItem.Line.Vector) > 0.0)
                {
                    ptmp -= mainLineItem.Line.Vector;
                }
                else
                {
                    ptmp += mainLineItem.Line.Vector;
                }

                ptmp.Z = 0.0;
                pointArray.Add(ptmp);

                // 引き出し口かつメインラインに接続可能
                if(isDirectTakeoutByPrimaryItem == true && connectItem.CanReviseToMainLine == true)
                {
                    // メインラインの垂直方向
                    var sPoint = mainLineItem.Line.Vector.Vertical();
                    var subVec = mainLineItem.Line.Middle - startPoint;

                    // 垂直な線上でメインラインまでの分だけ動かす
                    sPoint = sPoint * Point.Valvavan(subVec, sPoint);
                    // For a revisable takeout item both points are shifted along the main line's
                    // perpendicular by the Valvavan value of (line middle minus start).
                    pointArray.op_AdditionAssignment(sPoint);
                }

                GC.KeepAlive(this);
                return pointArray;
            }
            else if (branchConnectMode == BranchConnectModes.Straight)
            {
                // 接続ベクトルの延長上でメインラインとの交点を求める
                Point crossPoint = default(Point);

                var aVec = connectItem.ConnectVector;
                Point p2 = connectItem.ConnectPoint + aVec;

                var Point1 = connectItem.ConnectPoint;

                // Straight is chosen in CreateBranchConnectMode after this same ray crossed the
                // line, so the crossing is expected here and becomes the second and last point.
                if (mainLineItem.Line.GetCrossPointXY(Point1, p2, ref crossPoint) == true)
                {
                    crossPoint.Z = 0.0;
                    pointArray.Add(crossPoint);
                }
            }
            else if (branchConnectMode == BranchConnectModes.OneBend ) 
            {
                // OneBend first steps offsetSize along the connect vector
                // (GetBranchRouteOffsetDistanceOfBendPoint, 100 by default), then drops
                // perpendicular to the main line from there.
                var offsetBranchpoint = connectItem.ConnectVector * offsetSize;
                Point offsetBranchStart = connectItem.ConnectPoint + offsetBranchpoint;

                offsetBranchStart.Z = 0.0;

                Point offsetMainLinePoint = default(Point);

                var perpendicularPoint = mainLineItem.Line.Vector.Vertical();

                var endPoint = offsetBranchStart + perpendicularPoint;

                if (mainLineItem.Line.GetCrossPointXY(offsetBranchStart, endPoint, ref offsetMainLinePoint) == true)
                {
                    // When the stepped point already lies on the line there is no leg to draw, and
                    // the terminal gets no branch.
                    if (offsetBranchStart.IsNearXY(offsetMainLinePoint) == true)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    else
                    {
                        offsetMainLinePoint.Z = 0.0;

                        Line line = new Line(offsetBranchStart, offsetMainLinePoint);

                        // For the primary the leg to the line is tested against passage rooms, and
                        // the move is taken only when its Valvavan value with the connect vector
                        // is positive.
                        if (typeof(TerminalPrimaryItem).IsInstanceOfType(terminalItem) == true)
                        {
                            double length = 0.0;

                            // まずは通過判定
                            var passageMove = this.GetMainLineOffsetVectorByPassageRooms((TerminalPrimaryItem)terminalItem, terminalSecondaryItems, line, false, ref length);
                            var ev = connectItem.ConnectVector;

                            // 移動方向が機器のベクトル方向にあるか否か
                            if (Point.Valvavan(passageMove, ev) > 0)
                            {
                                line.Move(passageMove);
                            }
                        }

                        // Avoidance side: ToLower by default, ToUpper when IsRightVectorXY places
                        // the connect point to the right of the leg direction.
                        AvoidanceModes mode = AvoidanceModes.ToLower;

                        // 機器のコネクト位置が右側なら上方向へ回避
                        var checkPoint = connectItem.ConnectPoint - line.S;

                        var xc = line.Vector;
                        if (xc.IsRightVectorXY(checkPoint) == true)
                        {
                            mode = AvoidanceModes.ToUpper;
                        }

                        // 矩形による移動
                        var tranunlanteMove = this.GetMainLineOffsetVectorByAvoidanceRooms(routeSizeW, line, mode, avoidanceRoomRectangles, addedRouteRangeList, null);

                        // Under direct takeout the avoidance move is kept only if the moved leg
                        // start stays beyond MinimumDirectTakeoutDistance along the line from its
                        // start; otherwise the leg stays put and a non-zero move that was not made
                        // sets isAggressionAvoidanceRoomToMainLine.
                        if (isDirectTakeoutByPrimaryItem == true)
                        {
                            // 移動後の位置が長直進距離より手前なら移動しない
                            var dir = mainLineItem.Line.Vector;
                            if (Point.Valvavan(line.S + tranunlanteMove - mainLineItem.Line.S, dir) > this.MinimumDirectTakeoutDistance - 0.001)
                            {
                                line.S = line.S + tranunlanteMove;
                                line.E = line.E + tranunlanteMove;
                            }
                            else
                            {
                                if (tranunlanteMove.IsNearXY() == false)
                                {
                                    isAggressionAvoidanceRoomToMainLine = true;
                                }
                            }
                        }
                        else
                        {
                            line.S = line.S + tranunlanteMove;
                            line.E = line.E + tranunlanteMove;
                        }

                        // 接続ベクトルとの交点を始点にする
                        Point nnn = default(Point);
                        // The leg start is snapped back onto the connect ray so the first segment
                        // stays along ConnectVector after a sideways move; without a crossing the
                        // moved start is kept.
                        if (line.GetCrossPointXY(connectItem.ConnectPoint, connectItem.ConnectPoint + connectItem.ConnectVector, ref nnn) == true)
                        {
                            nnn.Z = 0.0;
                            line.S = nnn;
                        }

                        // The points now read connect point, bend on the connect ray, foot on the
                        // main line.
                        pointArray.Add(line.S);
                        pointArray.Add(line.E);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            else if (branchConnectMode == BranchConnectModes.TwoBend)
            {
                // オフセットベクトルの長さだけ移動した座標
                var offsetBranchpoint = connectItem.ConnectVector * offsetSize;
                // TwoBend: plus is the first bend offsetSize along the connect vector; the middle
                // leg turns perpendicular toward the line middle for
                // GetBranchRouteOffsetDistanceOfTurningBendPoint (100 by default) to
                // twoBendbranchpoint.
                Point plus = connectItem.ConnectPoint + offsetBranchpoint;

                plus.Z = 0.0;

                // 垂直方向
                var perpendicular = connectItem.ConnectVector.Vertical();
                // perpendicular is reversed when the line middle has a negative Valvavan value
                // against it, so the turn heads toward the main line.
                if (Point.Valvavan(mainLineItem.Line.Middle - connectItem.ConnectPoint, perpendicular) < 0)
                {
                    // メインライン側へ向ける
                    perpendicular.Reverse();
                }

                var offsetMatPlusPoint = this.GetBranchRouteOffsetDistanceOfTurningBendPoint(terminalItem, routeSizeW);

                var twoBendBranchVector = perpendicular * offsetMatPlusPoint;
                Point twoBendbranchpoint = plus + twoBendBranchVector;

                twoBendbranchpoint.Z = 0.0;

                Line twoBendbranchLine = new Line(plus, twoBendbranchpoint);

                // The middle leg is moved out of avoidance rooms and earlier branch rectangles,
                // with the same right-side rule choosing ToUpper or ToLower; both bends move
                // together.
                AvoidanceModes amode = AvoidanceModes.ToLower;

                var checkPoint = connectItem.ConnectPoint - plus;

                var xr = twoBendbranchLine.Vector;
                if (xr.IsRightVectorXY(checkPoint) == true)
                {
                    amode = AvoidanceModes.ToUpper;
                }

                // 矩形による移動
                var moveTrunlanteMoveVecttor = this.GetMainLineOffsetVectorByAvoidanceRooms(routeSizeW, twoBendbranchLine, amode, avoidanceRoomRectangles, addedRouteRangeList, null);

                plus += moveTrunlanteMoveVecttor;
                twoBendbranchpoint += moveTrunlanteMoveVecttor;

                Point mainLinetwoBendCrossPoint = default(Point);

                // The last leg drops perpendicular from the second bend to the main line; a bend
                // already on the line, or no foot at all, yields null.
                if (mainLineItem.Line.GetCrossPointXY(twoBendbranchpoint, twoBendbranchpoint + mainLineItem.Line.Vector.Vertical(), ref mainLinetwoBendCrossPoint) == true)
                {
                    mainLinetwoBendCrossPoint.Z = 0.0;

                    var mainLineTrunlanteLine = new Line(twoBendbranchpoint, mainLinetwoBendCrossPoint);

                    if(twoBendbranchpoint.IsNearXY( mainLinetwoBendCrossPoint ) == true)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    // 通過部屋判定
                    if (typeof(TerminalPrimaryItem).IsInstanceOfType(terminalItem) == true)
                    {
                        double length = 0.0;

                        // For the primary the last leg may take the passage-room offset without
                        // the direction check used for OneBend.
                        var passageMove = this.GetMainLineOffsetVectorByPassageRooms((TerminalPrimaryItem)terminalItem, terminalSecondaryItems, mainLineTrunlanteLine, false, ref length);
                        if (passageMove.IsEmptyXY() == false)
                        {
                            mainLineTrunlanteLine.Move(passageMove);
                        }
                    }

                    // 矩形による移動
                    var mainLinetwoBendMove = this.GetMainLineOffsetVectorByAvoidanceRooms(routeSizeW, mainLineTrunlanteLine, AvoidanceModes.Automatic, avoidanceRoomRectangles, addedRouteRangeList, null);

                    // Same direct-takeout guard as OneBend: the Automatic avoidance move is kept
                    // only if the leg start stays beyond MinimumDirectTakeoutDistance along the
                    // line.
                    if (isDirectTakeoutByPrimaryItem == true)
                    {
                        // 移動後の位置が長直進距離より手前なら移動しない
                        var dir = mainLineItem.Line.Vector;

                        if (Point.Valvavan(mainLineTrunlanteLine.S + mainLinetwoBendMove - mainLineItem.Line.S, dir) > this.MinimumDirectTakeoutDistance - 0.001)
                        {
                            mainLineTrunlanteLine.S = mainLineTrunlanteLine.S + mainLinetwoBendMove;
                            mainLineTrunlanteLine.E = mainLineTrunlanteLine.E + mainLinetwoBendMove;
                        }
                        else
                        {
                            if (mainLinetwoBendMove.IsNearXY() == false)
                            {
                                isAggressionAvoidanceRoomToMainLine = true;
                            }
                        }
                    }
                    else
                    {
                        mainLineTrunlanteLine.S = mainLineTrunlanteLine.S + mainLinetwoBendMove;
                        mainLineTrunlanteLine.E = mainLineTrunlanteLine.E + mainLinetwoBendMove;
                    }

                    // 交点がなければ動かさない
                    Point twoBendCrossPoint = default(Point);
                    // The last leg start is snapped onto the middle leg so the polyline stays
                    // joined after moves; without a crossing the moved start is kept.
                    if (mainLineTrunlanteLine.GetCrossPointXY(plus,twoBendbranchpoint, ref twoBendCrossPoint) == true)
                    {
                        twoBendCrossPoint.Z = 0.0;
                        mainLineTrunlanteLine.S = twoBendCrossPoint;
                    }

                    pointArray.Add(plus);
                    pointArray.Add(mainLineTrunlanteLine.S);
                    pointArray.Add(mainLineTrunlanteLine.E);
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            // Only the first segment, from the connect point, is checked against avoidance rooms,
            // with the rooms of the terminal's own entity or route excluded; a hit sets
            // isAggressionAvoidanceRoomFromFixture. Direct routes returned earlier and skip this
            // check.
            var sePoint1 = pointArray[1];
            var sePoint2 = pointArray[0];

            Line lll = new Line(sePoint2, sePoint1);

            // ブランチのルート上に矩形があるかチェック
            var passageMove2 = this.GetMainLineOffsetVectorByAvoidanceRooms(routeSizeW, lll, AvoidanceModes.Automatic, avoidanceRoomRectangles, null, this.GetExcludeRoomEntityKeySet(connectItem.ParentTerminal ) );
            if (passageMove2.IsEmptyXY() == false)
            {
                isAggressionAvoidanceRoomFromFixture = true;
            }

            GC.KeepAlive(this);
            return pointArray;
        }
        #endregion

        #region メインラインを調整する
        /// <summary>
        /// ブランチの接続範囲にメインラインを切り詰める
        /// </summary>
        /// <param name="mainLineItem"></param>
        /// <param name="branchConnectInfos"></param>
        /// <returns></returns>
        private MainLineItem GetTrimmedMainLine(MainLineItem mainLineItem, BranchConnectInfos branchConnectInfos)
        {
            // Trims the main line to the span its branches reach: the last point of each branch
            // route is projected onto the line, the parameters are sorted, and the smallest and
            // largest become the new ends. Parameters 0.8, 0.2 and 0.5 give a line from Lerp(0.2)
            // to Lerp(0.8); a single branch gives a zero-length line, which callers reject.
            var tniPointList = new List<double>();

            foreach(var item in branchConnectInfos)
            {
                var points = item.BranchRoutePoints;
                var point = points[points.Count - 1];
                var v = mainLineItem.Line.GetProjectInterpolaterXY(point);

                tniPointList.Add(v);
            }

            tniPointList.Sort();

            // ブランチが無ければそのまま
            if(tniPointList.Count == 0)
            {
                // With no branches the untrimmed line is returned unchanged.
                GC.KeepAlive(this);
                return mainLineItem;
            }

            var mv = mainLineItem.Line.Lerp(tniPointList[0]);
            var tn = mainLineItem.Line.Lerp(tniPointList[tniPointList.Count - 1]);

            Line line = new Line(mv, tn);

            GC.KeepAlive(this);
            return new MainLineItem(line);
        }
        #endregion

        #region ブランチ接続設定を作る
        /// <summary>
        /// ブランチ接続設定を作る
        /// </summary>
        /// <param name="terminalPrimaryItem">メインライン始点アイテム</param>
        /// <param name="terminalSecondaryItems">ブランチアイテムのリスト</param>
        /// <param name="mainLineItem">メインラインアイテム</param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="isDirectTakeoutByPrimaryItem"></param>
        /// <param name="retSubLineItem"></param>
        /// <returns></returns>
        private BranchConnectInfos CreateBranchConnectInfoList(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems,
                    MainLineItem mainLineItem, Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles, bool isDirectTakeoutByPrimaryItem,
            ref MainLineItem retSubLineItem)
        {
            // Branch infos are built with the primary first, then the secondaries. The primary's
            // route, unless Direct, also defines a sub line from its last two points, ordered so S
            // lies on the main line; secondaries may then connect to that sub line instead of the
            // main line.
            retSubLineItem = null;
            PointArray points;

            var branchConnectInfoList = new BranchConnectInfos();
            // The primary is required here: choosing its connect item reads its ID.
            var branchConnectionMode = this.CreateBranchConnectMode(terminalPrimaryItem, mainLineItem, isDirectTakeoutByPrimaryItem);

            if (branchConnectionMode != BranchConnectModes.None)
            {
                bool isAggressionAvoidanceRoomFromFixture = false;
                bool isAggressionAvoidanceRoomToMainLine = false;
                // The primary branch is routed with the main-line width rather than its own item
                // width, and without earlier route rectangles.
                points = this.GetBranchRoutePoints(terminalPrimaryItem, terminalSecondaryItems, mainLineItem, isDirectTakeoutByPrimaryItem, branchConnectionMode, this.GetMainLineRouteSizeW(terminalPrimaryItem, terminalSecondaryItems, mainLineItem),
                           avoidanceRoomRectangles, null,
                           ref isAggressionAvoidanceRoomFromFixture, ref isAggressionAvoidanceRoomToMainLine);

                if (points != null)
                {
                    var itemConnectItem = this.GetTerminalConnectItem(terminalPrimaryItem, mainLineItem);
                    // The stored connect item is chosen against the main line, matching the one
                    // used for the route.
                    branchConnectInfoList.Add(new BranchConnectInfo(terminalPrimaryItem, itemConnectItem, branchConnectionMode, points, false, isAggressionAvoidanceRoomFromFixture, isAggressionAvoidanceRoomToMainLine));
                    if (branchConnectionMode != BranchConnectModes.Direct)
                    {
                        var firstPosition = points[points.Count - 2];
                        var secendPosition = points[points.Count - 1];
                        var direction = new Line(secendPosition, firstPosition);

                        var item = new MainLineItem(direction);

                        retSubLineItem = item;

                        // 機器が引き回しでなければ副ラインを機器に寄せる
                        if (isDirectTakeoutByPrimaryItem == false &&
                            (this.debugSettings == null || this.debugSettings.IsReviseMainLineToNearFixture == true))
                        {
                            // Without direct takeout, and unless debug settings disable it, the
                            // sub line is pulled toward nearby secondaries; the two route points
                            // that form it are overwritten with the moved ends so route and sub
                            // line agree.
                            var reviseMove = this.GetReviseOffsetVectorMainLineToFixture(terminalPrimaryItem, terminalSecondaryItems, item, avoidanceRoomRectangles, null, true);

                            if (reviseMove.IsEmptyXY() == false)
                            {
                                var newMainLine = retSubLineItem.Line;
                                newMainLine.Move(reviseMove);
                                points[points.Count - 1] = newMainLine.S;
                                points[points.Count - 2] = newMainLine.E;
                                retSubLineItem = new MainLineItem(newMainLine);
                            }
                        }
                    }
                    
                }
            }

            // Secondaries are appended after the primary, so index 0 holds the primary entry
            // whenever its route was built.
            branchConnectInfoList.AddRange(this.CreateBranchConnectInfoBranchList(terminalSecondaryItems, mainLineItem, retSubLineItem, avoidanceRoomRectangles,
                isDirectTakeoutByPrimaryItem ));

            GC.KeepAlive(this);
            return branchConnectInfoList;
        }
        /// <summary>
        /// ブランチ接続設定リストを作る
        /// </summary>
        /// <param name="terminalSecondaryItems">ブランチアイテムのリスト</param>
        /// <param name="mainLineItem">メインラインアイテム</param>
        /// <param name="subLineItem">副ライン</param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="isDirectTakeoutByPrimaryItem"></param>
        /// <returns></returns>
        private BranchConnectInfos CreateBranchConnectInfoBranchList(TerminalSecondaryItems terminalSecondaryItems, MainLineItem mainLineItem, 
            MainLineItem subLineItem, Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles, bool isDirectTakeoutByPrimaryItem)
        {
            // Routes secondaries in list order; the caller sorts them by distance to the main line
            // first. addedRouteRangeList grows with rectangles over bent branches already laid, so
            // later branches avoid earlier ones.
            List<Rectangle> addedRouteRangeList = new List<Rectangle>();

            var baseFloorName = this.GetBaseFloorName(terminalSecondaryItems);

            var branchConnectInfoList = new BranchConnectInfos();
            // ブランチ接続設定を作る

            // 副ライン化の判定を行う
            foreach (var item in terminalSecondaryItems)
            {
                // A main-line and a sub-line connect item are both chosen, and the XY distances
                // from each connect point to its line decide whether the sub line is tried.
                var connectItem = this.GetTerminalConnectItem(item, mainLineItem);

                TerminalConnectItem connectSubLineItem;

                if (subLineItem != null)
                {
                    connectSubLineItem = this.GetTerminalConnectItem(item, subLineItem);
                }
                else
                {
                    connectSubLineItem = null;
                }

                var connectItemPoint = connectItem.ConnectPoint;
                var mainLineDistance = mainLineItem.Line.DistanceXY(connectItemPoint);

                var subLineDistance = 0.0;
                if (connectSubLineItem != null)
                {
                    var connectSubLineItemPoint = connectSubLineItem.ConnectPoint;
                    subLineDistance = subLineItem.Line.DistanceXY(connectSubLineItemPoint);
                }

                var branchConnectionMode = BranchConnectModes.None;

                var routeSizeW = 0.0;
                PointArray points = null;

                // The sub line is tried only when enabled, present and nearer than the main line
                // by more than 0.001; the branch is then routed with its sub-line width and
                // without direct takeout.
                if (this.IsEnabledSubLineConnect() == true && connectSubLineItem != null && subLineDistance < mainLineDistance - 0.001)
                {
                    var subBranchConnectionMode = this.CreateBranchConnectMode(item, subLineItem, false);
                    if (subBranchConnectionMode != BranchConnectModes.None)
                    {
                        bool isAggressionAvoidanceRoomFromFixture = false;
                        bool isAggressionAvoidanceRoomToMainLine = false;
                        var subRouteSizeW = this.GetRouteSizeW(item, subLineItem);
                        var points2 = this.GetBranchRoutePoints(item, terminalSecondaryItems, subLineItem, false, subBranchConnectionMode,
                            subRouteSizeW, avoidanceRoomRectangles, addedRouteRangeList,
                            ref isAggressionAvoidanceRoomFromFixture, ref isAggressionAvoidanceRoomToMainLine);

                        // 終点が副ラインと接触しているなら副ラインに接続
                        if (points2 != null)
                        {
                            // 末端の終点
                            var secendPoint = points2[points2.Count - 1];

                            // The sub-line route is accepted only when its end lies on the sub
                            // line away from its end points; otherwise the main line is tried
                            // next.
                            if (subLineItem.Line.IsOnLineXYExclusionEdge(secendPoint))
                            {
                                // 副ラインに接続
                                var connectItem2 = this.GetTerminalConnectItem(item, subLineItem);
                                branchConnectInfoList.Add(new BranchConnectInfo(item, connectItem2, subBranchConnectionMode, points2, true, isAggressionAvoidanceRoomFromFixture, isAggressionAvoidanceRoomToMainLine));
                                branchConnectionMode = subBranchConnectionMode;
                                routeSizeW = subRouteSizeW;
                                points = points2;
                            }
                        }
                    }
                }

                // Main-line fallback, also used when the sub-line attempt produced no accepted
                // route; a null result here leaves the terminal without a branch info.
                if(points == null)
                {
                    var mainBranchConnectionMode = this.CreateBranchConnectMode(item, mainLineItem, isDirectTakeoutByPrimaryItem);

                    if (mainBranchConnectionMode != BranchConnectModes.None)
                    {
                        bool isAggressionAvoidanceRoomFromFixture = false;
                        bool isAggressionAvoidanceRoomToMainLine = false;
                        var mainRouteSizeW = this.GetRouteSizeW(item, mainLineItem);
                        var points3 = this.GetBranchRoutePoints(item, terminalSecondaryItems, mainLineItem, isDirectTakeoutByPrimaryItem, mainBranchConnectionMode, mainRouteSizeW, avoidanceRoomRectangles, addedRouteRangeList,
                            ref isAggressionAvoidanceRoomFromFixture, ref isAggressionAvoidanceRoomToMainLine);

                        if (points3 != null)
                        {
                            var connectItem2 = this.GetTerminalConnectItem(item, mainLineItem);

                            branchConnectInfoList.Add(new BranchConnectInfo(item, connectItem2, mainBranchConnectionMode, points3, false, isAggressionAvoidanceRoomFromFixture, isAggressionAvoidanceRoomToMainLine));
                            branchConnectionMode = mainBranchConnectionMode;
                            routeSizeW = mainRouteSizeW;
                            points = points3;
                        }
                    }
                }

                // ブランチの折曲部分を回避範囲に追加
                if (branchConnectionMode == BranchConnectModes.OneBend || branchConnectionMode == BranchConnectModes.TwoBend)
                {
                    // Each segment of a bent branch becomes a rectangle centred on the segment, as
                    // long as it and twice the route width across; a 100 wide segment from (0,0)
                    // to (0,800) adds an 800 by 200 rectangle centred at (0,400). Straight and
                    // Direct branches add none.
                    for (int j = 0; j < points.Count - 1; ++j)
                    {
                        var size = routeSizeW * 2;

                        var startItem = points[j];
                        var endItem = points[j + 1];
                        Rectangle addRect = new Rectangle();
                        var halfCenterPoint = (endItem + startItem) * 0.5;
                        addRect.Center = halfCenterPoint;

                        var diff = endItem - startItem;
                        var vector = diff.UnitVectorXY();
                        addRect.Vector = vector;
                        var norvec = Point.ZVector;
                        addRect.Normal = norvec;
                        addRect.Width = startItem.DistanceXY(endItem);
                        addRect.Height = size;

                        addedRouteRangeList.Add(addRect);
                    }
                }
            }

            GC.KeepAlive(this);
            return branchConnectInfoList;
        }
        /// <summary>
        /// 各種設定を受け取る
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="localDrawingMode"></param>
        /// <param name="retMainLineItem"></param>
        /// <param name="retSubLineItem"></param>
        /// <param name="retBranchConnectSettings"></param>
        /// <param name="passageLength"></param>
        /// <param name="isDirectTakeoutByPrimaryItem"></param>
        /// <returns></returns>
        private bool GetMainLineItemsAndBranchConnectInfoList(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles, DrawingModes localDrawingMode,
           ref MainLineItem retMainLineItem, ref MainLineItem retSubLineItem, ref BranchConnectInfos retBranchConnectSettings, ref double passageLength, ref bool isDirectTakeoutByPrimaryItem)
        {
            // One layout pass for a drawing mode: build the main line, sort secondaries by
            // distance to it, route branches, trim the line to their span, move it out of
            // avoidance rooms, optionally pull it toward the fixture, then route branches again
            // and trim once more. False means no usable line: shorter than 1 after the first trim,
            // or with coinciding ends after the second.
            var mainLine = this.GetMainLineItem(terminalPrimaryItem, terminalSecondaryItems, localDrawingMode, ref passageLength, ref isDirectTakeoutByPrimaryItem);

            var sortTerminalSecondaryItem = new TerminalSecondaryItems();
            sortTerminalSecondaryItem.AddRange(terminalSecondaryItems);
            // Sorting a copy keeps the caller's list order while nearer secondaries are routed
            // first.
            sortTerminalSecondaryItem.Sort(mainLine);

            MainLineItem subLineItem = null;
            var connectInfo = CreateBranchConnectInfoList(terminalPrimaryItem, sortTerminalSecondaryItem, mainLine, avoidanceRoomRectangles, isDirectTakeoutByPrimaryItem,
                ref subLineItem);

            // The route width is taken against the untrimmed line and sizes the avoidance widening
            // below.
            var mainLineRouteSizeW = GetMainLineRouteSizeW(terminalPrimaryItem, sortTerminalSecondaryItem, mainLine);

            var trunlineItem = this.GetTrimmedMainLine( mainLine, connectInfo );

            // メインラインが成立しないものは成立しない
            if (trunlineItem.Line.LengthXY() < 1.0)
            {
                GC.KeepAlive(this);
                return false;
            }

            EntityKeySet excludeEntityKeySet = null;
            // Under direct takeout the rooms belonging to the primary or its route nodes are
            // excluded, so the line may stay inside the equipment's own rooms.
            if (isDirectTakeoutByPrimaryItem == true)
            {
                // 除外対象
                excludeEntityKeySet = this.GetExcludeRoomEntityKeySet(terminalPrimaryItem);
            }

            {
                var trunkLine = trunlineItem.Line;
                // 回避幅をサイズに設定
                var move = this.GetMainLineOffsetVectorByAvoidanceRooms(mainLineRouteSizeW, trunkLine, AvoidanceModes.Automatic, avoidanceRoomRectangles, null, excludeEntityKeySet);
                if (move.IsEmptyXY() == false)
                {
                    var orbit = trunlineItem.Line;
                    orbit.Move(move);

                    trunlineItem = new MainLineItem(orbit);
                }
            }

            // メインラインの調整を行う
            mainLine = trunlineItem;
            var connectItem = this.GetTerminalConnectItem(terminalPrimaryItem, trunlineItem);
            bool isRevised = false;

            // Special revise case: a revisable primary under direct takeout, exactly two branch
            // infos with the second routed as OneBend, and the first info's connect point giving a
            // positive Valvavan value against the second's connect vector.
            if (connectItem.CanReviseToMainLine == true && isDirectTakeoutByPrimaryItem == true &&
                connectInfo.Count == 2 && connectInfo[1].BranchConnectMode == BranchConnectModes.OneBend && Point.Valvavan(connectInfo[0].ConnectItem.ConnectPoint - connectInfo[1].ConnectItem.ConnectPoint, connectInfo[1].ConnectItem.ConnectVector) > 0.0)
            {
                // The primary must describe a straight run; the line is pulled to the fixture,
                // without the nearness check, only when the second connect point projects within
                // that run.
                var ids = this.GetStraightRouteEntityIDs(terminalPrimaryItem.ID, true);

                if (ids != null)
                {
                    // 投影座標
                    var proPoint = connectInfo[1].ConnectItem.ConnectPoint;
                    var pPoint = Line.ProjectXY(ids.PointS, ids.PointE, proPoint);

                    if (Line.IsOnLineXY(ids.PointS, ids.PointE, pPoint) == true)
                    {
                        var au = this.GetReviseOffsetVectorMainLineToFixture(terminalPrimaryItem, sortTerminalSecondaryItem, trunlineItem, avoidanceRoomRectangles, excludeEntityKeySet, false);

                        if (au.IsEmptyXY() == false)
                        {
                            var moveTArry = trunlineItem.Line;
                            moveTArry.Move(au);

                            mainLine = new MainLineItem(moveTArry);
                            isRevised = true;
                        }
                    }
                }
            }

            // General revise when the special case made no move and there is either no takeout or
            // a revisable primary; here the nearness check is on.
            if (isRevised == false && (isDirectTakeoutByPrimaryItem == false || connectItem.CanReviseToMainLine == true))
            {
                if(this.debugSettings == null || this.debugSettings.IsReviseMainLineToNearFixture == true)
                {
                    // メインラインを機器に近づける
                    var orbit4 = this.GetReviseOffsetVectorMainLineToFixture(terminalPrimaryItem, sortTerminalSecondaryItem, trunlineItem, avoidanceRoomRectangles, excludeEntityKeySet, true);

                    if (orbit4.IsEmptyXY() == false)
                    {
                        var moveTArry = trunlineItem.Line;
                        moveTArry.Move(orbit4);

                        mainLine = new MainLineItem(moveTArry);
                    }
                }
            }

            // Branches are routed a second time against the adjusted line, reusing subLineItem as
            // the out slot; this second pass is what gets returned.
            var branchConnectInfo = CreateBranchConnectInfoList(terminalPrimaryItem, sortTerminalSecondaryItem, mainLine, avoidanceRoomRectangles, isDirectTakeoutByPrimaryItem,
                ref subLineItem);
            var trunlineItem3 = this.GetTrimmedMainLine(mainLine, branchConnectInfo);

            // 切り詰めた結果メインラインの長さが無ければ不成立
            var tkLine = trunlineItem3.Line;
            var ccp = trunlineItem3.Line;

            // The second trim fails when both ends coincide in XY, which happens when all branch
            // ends project to one spot.
            if (ccp.S.IsNearXY(tkLine.E))
            {
                GC.KeepAlive(this);
                return false;
            }

            retMainLineItem = trunlineItem3;
            retSubLineItem = subLineItem;
            retBranchConnectSettings = branchConnectInfo;

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// 各種設定を受け取る
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="isTrackerClicked"></param>
        /// <param name="retMainLineItem"></param>
        /// <param name="retSubLineItem"></param>
        /// <param name="retBranchConnectSettings"></param>
        /// <param name="isEnabledModeTracker"></param>
        /// <param name="drawingMode"></param>
        /// <returns></returns>
        protected bool GetMainLineItemsAndBranchConnectInfoList(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems,
            Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles, bool isTrackerClicked,
            ref MainLineItem retMainLineItem, ref MainLineItem retSubLineItem, ref BranchConnectInfos retBranchConnectSettings, ref bool isEnabledModeTracker, ref DrawingModes drawingMode)
        {
            // Runs ModeA and ModeB and picks one. When both succeed and the mode is automatic or
            // no tracker was clicked, the ranking compares in turn: coincident branch-end pairs
            // (fewer wins), TwoBend count (fewer wins), direct-takeout state (the mode with it
            // wins), Straight plus Direct count (more wins), passage length (longer wins), main
            // line length (longer wins, ModeA on ties).
            MainLineItem mainLineItemA = null;
            MainLineItem subLineItemA = null;
            BranchConnectInfos branchConnectSettingsA = null;
            double passageLengthA = 0;
            bool isDirectTakeoutByPrimaryItem = false;

            MainLineItem mainLineItemB = null;
            MainLineItem subLineItemB = null;
            BranchConnectInfos branchConnectSettingsB = null;
            double passageLengthB = 0;
            bool isDirectTakeoutByPrimaryItemB = false;

            // AM
            bool isSucceededA = this.GetMainLineItemsAndBranchConnectInfoList(terminalPrimaryItem, terminalSecondaryItems, avoidanceRoomRectangles, DrawingModes.ModeA,
                ref mainLineItemA, ref subLineItemA, ref branchConnectSettingsA, ref passageLengthA, ref isDirectTakeoutByPrimaryItem);

            // PM
            bool isSucceededB = this.GetMainLineItemsAndBranchConnectInfoList(terminalPrimaryItem, terminalSecondaryItems, avoidanceRoomRectangles, DrawingModes.ModeB,
                ref mainLineItemB, ref subLineItemB, ref branchConnectSettingsB, ref passageLengthB, ref isDirectTakeoutByPrimaryItemB);

            if(isSucceededA == true && isSucceededB == true)
            {
                DrawingModes selectedDrawingMode = drawingMode;
                // After a tracker click with an explicit ModeA or ModeB, that mode is used as
                // given; otherwise the ranking runs.
                if(isTrackerClicked == false || drawingMode ==  DrawingModes.Automatic)
                {
                    DrawingModes decidedDrawingMode;
                    int countPointAM = 0;

                    // 引き回し座標が一致しているか調べる
                    for (int i = 0; i < branchConnectSettingsA.Count; ++i)
                    {
                        // countPoint counts pairs of branches whose final points coincide in XY
                        // and whose final segments are parallel with the flag false; fewer such
                        // pairs is better.
                        var a = branchConnectSettingsA[i].BranchRoutePoints;
                        var vecA = a[a.Count - 1] - a[a.Count - 2];

                        var vz1 = vecA.UnitVectorXY();
                        var checkA = a[a.Count - 1];

                        for (int i2 = i + 1; i2 < branchConnectSettingsA.Count; ++i2)
                        {
                            var b = branchConnectSettingsA[i2].BranchRoutePoints;
                            var vecB = b[b.Count - 1] - b[b.Count - 2];

                            var vz2 = vecB.UnitVectorXY();
                            var checkB = b[b.Count - 1];

                            bool catchPara = false;
                            if (checkA.IsNearXY(checkB) && vz1.IsParallelXY(vz2, ref catchPara) == true && catchPara == false)
                            {
                                ++countPointAM;
                            }
                        }
                    }

                    int countPointPM = 0;

                    // 引き回し座標が一致しているか調べる
                    for (int i = 0; i < branchConnectSettingsB.Count; ++i)
                    {
                        var a = branchConnectSettingsB[i].BranchRoutePoints;
                        var vecA = a[a.Count - 1] - a[a.Count - 2];

                        var vz1 = vecA.UnitVectorXY();
                        var checkA = a[a.Count - 1];

                        for (int i2 = i + 1; i2 < branchConnectSettingsB.Count; ++i2)
                        {
                            var b = branchConnectSettingsB[i2].BranchRoutePoints;
                            var vecB = b[b.Count - 1] - b[b.Count - 2];

                            var vz2 = vecB.UnitVectorXY();
                            var checkB = b[b.Count - 1];

                            bool catchPara = false;
                            if (checkA.IsNearXY(checkB) && vz1.IsParallelXY(vz2, ref catchPara) == true && catchPara == false)
                            {
                                ++countPointPM;
                            }
                        }
                    }

                    // A layout with 1 coincident pair loses to one with 0; when both have the same
                    // count, TwoBend counts decide next.
                    if (countPointAM == countPointPM)
                    {
                        int twoBendCountAM = 0;

                        // 折れ線が少ない方
                        foreach (var item in branchConnectSettingsA)
                        {
                            if (item.BranchConnectMode == BranchConnectModes.TwoBend)
                            {
                                ++twoBendCountAM;
                            }
                        }

                        int twoBendCountPM = 0;

                        // 折れ線が少ない方
                        foreach (var item in branchConnectSettingsB)
                        {
                            if (item.BranchConnectMode == BranchConnectModes.TwoBend)
                            {
                                ++twoBendCountPM;
                            }
                        }

                        if (twoBendCountAM == twoBendCountPM)
                        {
                            // 長直進の設定が同じ
                            if (isDirectTakeoutByPrimaryItemB == isDirectTakeoutByPrimaryItem)
                            {
                                // With the same TwoBend count and takeout state, the layout with
                                // more Straight or Direct branches wins.
                                int branchL1 = 0;
                                int branchL2 = 0;

                                for (int i = 0; i < branchConnectSettingsA.Count; ++i)
                                {
                                    if (branchConnectSettingsA[i].BranchConnectMode == BranchConnectModes.Straight || branchConnectSettingsA[i].BranchConnectMode == BranchConnectModes.Direct )
                                    {
                                        ++branchL1;
                                    }
                                }

                                for (int i = 0; i < branchConnectSettingsB.Count; ++i)
                                {
                                    if (branchConnectSettingsB[i].BranchConnectMode == BranchConnectModes.Straight || branchConnectSettingsB[i].BranchConnectMode == BranchConnectModes.Direct)
                                    {
                                        ++branchL2;
                                    }
                                }

                                if (branchL1 == branchL2)
                                {
                                    // Passage lengths are compared with Calc.IsNearValue; -1 from
                                    // a layout where no passage room applied loses to any found
                                    // length.
                                    if (Calc.IsNearValue(passageLengthA, passageLengthB) == true)
                                    {
                                        // Final tie-break: the longer trimmed main line wins,
                                        // ModeA when lengths are equal.
                                        if (mainLineItemB.Line.LengthXY() > mainLineItemA.Line.LengthXY())
                                        {
                                            decidedDrawingMode = DrawingModes.ModeB;
                                        }
                                        else
                                        {
                                            decidedDrawingMode = DrawingModes.ModeA;
                                        }
                                    }
                                    else if (passageLengthB > passageLengthA)
                                    {
                                        decidedDrawingMode = DrawingModes.ModeB;
                                    }
                                    else
                                    {
                                        decidedDrawingMode = DrawingModes.ModeA;
                                    }
                                }
                                else if (branchL1 > branchL2)
                                {
                                    // 折曲少ない方
                                    decidedDrawingMode = DrawingModes.ModeA;
                                }
                                else
                                {
                                    // 折曲少ない方
                                    decidedDrawingMode = DrawingModes.ModeB;
                                }
                            }
                            else
                            {
                                if (isDirectTakeoutByPrimaryItemB == true && isDirectTakeoutByPrimaryItem == false)
                                {
                                    // 長直進設定を行ったほうを優先
                                    decidedDrawingMode = DrawingModes.ModeB;
                                }
                                else
                                {
                                    decidedDrawingMode = DrawingModes.ModeA;
                                }
                            }
                        }
                        else
                        {
                            if (twoBendCountAM < twoBendCountPM)
                            {
                                // 折曲少ない方
                                decidedDrawingMode = DrawingModes.ModeA;
                            }
                            else
                            {
                                // 折曲少ない方
                                decidedDrawingMode = DrawingModes.ModeB;
                            }
                        }
                    }
                    else
                    {
                        if (countPointAM < countPointPM)
                        {
                            // 引き回し座標の重複箇所が少ない方
                            decidedDrawingMode = DrawingModes.ModeA;
                        }
                        else
                        {
                            // 引き回し座標の重複箇所が少ない方
                            decidedDrawingMode = DrawingModes.ModeB;
                        }
                    }

                    // drawingMode is written back only without a tracker click, so after a click
                    // an Automatic mode stays Automatic for the caller.
                    selectedDrawingMode = decidedDrawingMode;

                    if (isTrackerClicked == false)
                    {
                        drawingMode = decidedDrawingMode;
                    }
                }

                if (selectedDrawingMode == DrawingModes.ModeB)
                {
                    retMainLineItem = mainLineItemB;
                    retSubLineItem = subLineItemB;
                    retBranchConnectSettings = branchConnectSettingsB;
                }
                else
                {
                    retMainLineItem = mainLineItemA;
                    retSubLineItem = subLineItemA;
                    retBranchConnectSettings = branchConnectSettingsA;
                }

                // isEnabledModeTracker is set only when both modes succeeded, since only then is
                // there a choice to offer.
                isEnabledModeTracker = true;
            }
            else if (isSucceededA == true)
            {
                // A single successful mode is taken as is, without ranking and without touching
                // drawingMode.
                retMainLineItem = mainLineItemA;
                retSubLineItem = subLineItemA;
                retBranchConnectSettings = branchConnectSettingsA;
            }
            else if (isSucceededB == true)
            {
                retMainLineItem = mainLineItemB;
                retSubLineItem = subLineItemB;
                retBranchConnectSettings = branchConnectSettingsB;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }
        #endregion

        #region メインラインの位置調整を行う(機器に近づけるか、通過エリアに触れないように動かす)
        /// <summary>
        /// メインラインの位置を機器に近づける
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <param name="mainLineItem">本線判定を受けたメインラインアイテム</param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="excludeRoomEntityKeySet"></param>
        /// <param name="isCheckNear">メインラインの隣接チェックがいるか</param>
        /// <returns></returns>
        private Point GetReviseOffsetVectorMainLineToFixture(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, MainLineItem mainLineItem,
            Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles, EntityKeySet excludeRoomEntityKeySet, bool isCheckNear)
        {
            // 直接接続するものが一つでもあれば移動しない
            foreach (var item in terminalSecondaryItems)
            {
                // Proposes a sideways shift moving the main line through a nearby secondary's
                // target point. Any Direct secondary cancels the shift. Secondaries are scanned in
                // order, and the first that passes the mode and nearness filters is the one
                // candidate: its shift is returned when the moved line is clear of avoidance
                // rooms, otherwise no shift.
                var branchConnectMode = this.CreateBranchConnectMode(item, mainLineItem, false);
                if (branchConnectMode == BranchConnectModes.Direct)
                {
                    GC.KeepAlive(this);
                    return Point.Empty;
                }
            }

            // メインラインのサイズを確定
            var routeSizeW = this.GetMainLineRouteSizeW(terminalPrimaryItem, terminalSecondaryItems, mainLineItem);

            foreach (var independentItem in terminalSecondaryItems)
            {
                // 個々の接続アイテムを取り出す
                var serectItem = this.GetTerminalConnectItem(independentItem, mainLineItem);
                // Modes are evaluated without direct takeout, so CanReviseToMainLine does not
                // force Direct here.
                var branchConnectMode = this.CreateBranchConnectMode(independentItem, mainLineItem, false);

                // OneBend items qualify when their connect vector is parallel to the main line,
                // Straight items unless manually directed; TwoBend and other modes are skipped.
                if (branchConnectMode == BranchConnectModes.OneBend)
                {
                    var mLVector = mainLineItem.Line.Vector;
                    var sItemVector = serectItem.ConnectVector;

                    // 接続ベクトルがメインラインと平行なものだけ対象
                    if (sItemVector.IsParallelXY(mLVector) == false)
                    {
                        continue;
                    }
                }
                else if(branchConnectMode == BranchConnectModes.Straight)
                {
                    // 接続方向が手動指示されているものは対象外
                    if (this.IsTerminalConnectDirectionManual(independentItem.ID) == true)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                Point point = serectItem.ConnectPoint;

                // Items reporting IsRouteBaseEntityPointItem use their entity base point instead
                // of the connect point as target.
                if(independentItem.IsRouteBaseEntityPointItem == true)
                {
                    point = independentItem.Point;
                }

                // メインラインから一定以上離れていれば対象外
                var routeW = GetRouteSizeW(independentItem, mainLineItem);

                // With isCheckNear the target must lie within half the main width plus the branch
                // width of the line; main 300 and branch 100 allow up to 250.001.
                var disDir = mainLineItem.Line.DistanceXY(point);
                if (isCheckNear && routeSizeW * 0.5 + routeW + 0.001 < disDir)
                {
                    continue;
                }

                if (disDir >= 0)
                {
                    // 方向ベクトル
                    var dir = mainLineItem.Line.Vector;
                    var leftRightAngleVector = dir.Vertical();

                    var line = mainLineItem.Line;
                    // The shift is the perpendicular direction scaled by the Valvavan value of
                    // (target minus line middle), applied to moveLine for the avoidance test.
                    var dis = Point.Valvavan(point - line.Middle, leftRightAngleVector);

                    var moveLine = mainLineItem.Line;
                    var pp = leftRightAngleVector * dis;

                    moveLine.Move(pp);

                    // 回避エリアに入っていないか調べる
                    var passageArea = this.GetMainLineOffsetVectorByAvoidanceRooms(routeSizeW, moveLine, AvoidanceModes.Automatic, avoidanceRoomRectangles, null, excludeRoomEntityKeySet);

                    // 回避エリアにないなら採用
                    if (passageArea.IsEmptyXY() == true)
                    {
                        var result = leftRightAngleVector * dis;
                        GC.KeepAlive(this);
                        return result;
                    }
                }

                // The loop ends after the first qualifying secondary, whether or not its shift was
                // accepted.
                break;
            }

            GC.KeepAlive(this);
            return Point.Empty;
        }
        #endregion

        #region 除外対象ルームIDのリストを取得
        /// <summary>
        /// 除外対象ルームIDのリストを取得
        /// </summary>
        /// <param name="terminalItemItem"></param>
        /// <returns></returns>
        private EntityKeySet GetExcludeRoomEntityKeySet(TerminalItem terminalItemItem)
        {
            // Lists rooms a terminal should not avoid: for a route entity, the belong room of each
            // straight-run node with an entity; otherwise the entity's own belong room. An unknown
            // ID gives null, which the avoidance overload treats as excluding nothing.
            var entity = this.FindEntity(terminalItemItem.ID) as FacilityEntity;

            if (entity == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            EntityKeySet entityKeySet = new EntityKeySet();

            if (entity.IsRoute() == true)
            {
                var containerNode = entity.GetContainerNode();
                if (containerNode != null)
                {
                    foreach (ContainerNode node in containerNode.GetNodes_StraightNodeWithBranchingNode())
                    {
                        if (node.ID != 0)
                        {
                            var nodeEntity = this.FindEntity(node.ID) as FacilityEntity;

                            if (nodeEntity != null)
                            {
                                var room = nodeEntity.GetBelongRoom(true);
                                // 除外しなければならないルーム
                                if (room != null)
                                {
                                    EntityKey key = new EntityKey(room.ExternalID, room.ID);
                                    entityKeySet.Add(key);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                var room = entity.GetBelongRoom(true);

                if(room!=null)
                {
                    EntityKey key = new EntityKey(room.ExternalID, room.ID);
                    entityKeySet.Add(key);
                }
            }

            GC.KeepAlive(this);
            return entityKeySet;
        }

        #endregion
        /// <summary>
        /// ターミナル接続アイテムインデックス辞書を初期化する
        /// </summary>
        /// <param name="terminalPrimaryItem"></param>
        /// <param name="terminalSecondaryItems"></param>
        /// <param name="isTrackerClicked"></param>
        protected void InitializeConnectItemIndexDic(TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems, bool isTrackerClicked)
        {
            // Prunes manual connect choices: without a tracker click the primary's choice is
            // dropped so it is picked afresh, and entries for IDs that are neither the primary nor
            // a current secondary are removed. {5:1, 9:0, 12:2} with primary 5, secondaries {9}
            // and no click leaves {9:0}.
            var boundRectangle = this.GetBoundRectangle(terminalPrimaryItem, terminalSecondaryItems);
            var boundRectangle2 = this.GetBoundRectangle(null, terminalSecondaryItems);

            if (terminalPrimaryItem != null)
            {
                if (isTrackerClicked == false)
                {
                    if (this.connectItemIndexDic.ContainsKey(terminalPrimaryItem.ID) == true)
                    {
                        this.connectItemIndexDic.Remove(terminalPrimaryItem.ID);
                    }
                }
            }

            // 対象外のものを削除する
            HashSet<uint> removeIDSet = new HashSet<uint>();


            // 作る
            foreach (var enityKey in this.connectItemIndexDic.Keys)
            {
                // Keys are copied into removeIDSet first because the dictionary cannot be modified
                // while its keys are being enumerated.
                removeIDSet.Add(enityKey);
            }

            if (terminalPrimaryItem != null)
            {
                if (this.connectItemIndexDic.ContainsKey(terminalPrimaryItem.ID) == true)
                {
                    removeIDSet.Remove(terminalPrimaryItem.ID);
                }
            }

            foreach (var terminalSecondaryItem in terminalSecondaryItems)
            {
                if (this.connectItemIndexDic.ContainsKey(terminalSecondaryItem.ID) == true)
                {
                    removeIDSet.Remove(terminalSecondaryItem.ID);
                }
            }

            // 削除を行う
            foreach (var removeEntityKey in removeIDSet)
            {
                this.connectItemIndexDic.Remove(removeEntityKey);
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// ターミナル接続アイテムインデックス辞書をクリアする
        /// </summary>
        protected void ClearConnectItemIndexDic()
        {
            // Drops every manual choice, so connect item selection is decided by geometry and
            // suitability again.
            this.connectItemIndexDic.Clear();

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 接続位置を指定する
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="index"></param>
        protected void SetConnectItemIndex(uint entityID, int index)
        {
            // Stores or replaces the manual index for an entity; the index is not checked against
            // the terminal's items here.
            this.connectItemIndexDic[entityID] = index;

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 対象の垂直ルートIDを取得する
        /// </summary>
        /// <param name="verticalRouteID">垂直ルートエンティティのID</param>
        /// <param name="heightOfConnect">接続の予定高さ</param>
        /// <param name="findFittingID">補足フィッティングのID</param>
        /// <returns></returns>
        private uint FindTargetVerticalRouteID(uint verticalRouteID, double heightOfConnect, ref uint findFittingID)
        {
            // 有効な垂直ルートか
            var entity = this.FindEntity(verticalRouteID) as FacilityEntity;
            // Looks along a vertical route entity's straight run for the route node whose line
            // passes the given height and, through findFittingID, a fitting at that height. 0
            // means the entity is not a vertical route, its purpose is missing, or no route node
            // matched.
            if (entity.IsVerticalRoute() == false)
            {
                GC.KeepAlive(this);
                return 0;
            }

            if (!(this.FindEntity(entity.PurposeID) is Purpose))
            {
                GC.KeepAlive(this);
                return 0;
            }

            // ContainerNodeを調べる
            var containerNode = entity.GetContainerNode();
            uint resultID = 0;

            foreach (ContainerNode node in containerNode.GetNodes_StraightNodeWithBranchingNode())
            {
                if (node.ID != 0)
                {
                    var tEntity = this.FindEntity(node.ID) as FacilityEntity;

                    if (tEntity != null)
                    {
                        // ルートの場合
                        if (node.IsRoute() == true)
                        {
                            // ルートの判定
                            if (resultID == 0)
                            {
                                // The target point (0,0,height) is projected onto the node line;
                                // IsOnLine on the projection tests whether the height falls within
                                // the node's span. The first matching route is kept.
                                var line = node.Movement.GetLine();

                                Point targetPoint = new Point(0.0, 0.0, heightOfConnect);

                                var targatProPoint = line.Project(targetPoint);

                                // 射影が内分関係にあるか判定する
                                if (line.IsOnLine(targatProPoint) == true)
                                {
                                    resultID = node.ID;
                                }
                            }
                        }
                        else
                        {
                            // フィッティングの場合
                            if (findFittingID == 0)
                            {
                                // A fitting matches when its origin Z is near the height; the
                                // first match is kept, and a non-zero findFittingID on entry skips
                                // this search.
                                var orignPoint = node.Movement.OrignPoint;

                                if(Calc.IsNearValue( orignPoint.Z, heightOfConnect ))
                                {
                                    findFittingID = node.ID;
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive( this );
            return resultID;
        }
        /// <summary>
        /// ブランチ引き回しの接続先となるメインルートのIDを取得する
        /// </summary>
        /// <param name="routeID"></param>
        /// <param name="startPoint"></param>
        /// <param name="connectVector"></param>
        /// <param name="findFittingID"></param>
        /// <returns></returns>
        protected uint FindTargetMainRouteID(uint routeID, Point startPoint, Point connectVector, ref uint findFittingID)
        {
            // Finds where a branch meets a main route: from the route's container node, or a
            // fitting's first branch-side route node, it scans parallel nodes for the first route
            // whose segment the branch ray crosses and for a fitting on that ray. The route ID is
            // returned, the fitting through findFittingID, and 0 when nothing applies.
            var entity = this.FindEntity(routeID) as FacilityEntity;
            if (entity == null)
            {
                return 0;
            }

            // ContainerNodeを調べる
            var containerNode = entity.GetContainerNode();

            if(containerNode==null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            var parent = containerNode;

            if(containerNode.IsRoute()==false)
            {
                if(containerNode.BranchNodeCount>0)
                {
                    // 分岐の場合
                    parent = containerNode.GetRouteNodeOfBranchSide(0);
                }
            }

            if(parent==null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            var list = parent.GetNodes_ParallelNodeWithBranchingNode();
            if(list==null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            ContainerNode resultNode = null;

            foreach (ContainerNode node in list)
            {
                if (node.ID != 0)
                {
                    // ルートの場合
                    if (node.IsRoute()==true )
                    {
                        // ルートの判定
                        if (resultNode == null)
                        {
                            var line = node.Movement.GetLine();

                            Point targetPoint = startPoint + connectVector;

                            Point targatProPoint = default(Point);

                            // 交点が線分に含まれていれば良い
                            if (line.GetCrossPointXY(startPoint, targetPoint, ref targatProPoint) == true)
                            {
                                // The crossing must lie on the node's segment in XY, so routes the
                                // ray meets only beyond their ends are skipped.
                                if (line.IsOnLineXY(targatProPoint) == true)
                                {
                                    resultNode = node;
                                }
                            }
                        }
                    }
                    else
                    {
                        // フィッティングの場合
                        if (findFittingID == 0)
                        {
                            // A fitting qualifies when Line.DistanceXY of its origin from the
                            // start-to-check line is near zero.
                            var orignPoint = node.Movement.OrignPoint;
                            var checkPoint = startPoint + connectVector;

                            // フィッティングが引き回しルート上にあれば接合
                            if (Calc.IsNearZero( Line.DistanceXY( startPoint, checkPoint, orignPoint ) ) )
                            {
                                findFittingID = node.ID;
                            }
                        }
                    }
                }
            }

            if (resultNode == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            uint resultID = resultNode.ID;
            
            GC.KeepAlive( this );
            return resultID;
        }
        /// <summary>
        /// 最後のルートノードを取得する
        /// </summary>
        /// <param name="connectType"></param>
        /// <param name="searchPoint"></param>
        /// <param name="nodes"></param>
        /// <param name="routeSizeW"></param>
        /// <param name="routeSizeH"></param>
        /// <param name="findPoint">発見地点</param>
        /// <param name="routeVector">発見方向ベクトル</param>
        /// <returns></returns>
        private uint FindLastRouteNode(ConnectTypes connectType, Point searchPoint, List<ContainerNode> nodes, double routeSizeW, double routeSizeH, ref Point findPoint, ref Point routeVector)
        {
            // Finds which of the given nodes is a route ending at searchPoint: the point is
            // projected onto each route line, and when the projection is at S or E, that end goes
            // to findPoint with routeVector pointing out of the route, reversed at S. The first
            // match wins; 0 means none.
            uint returnID = 0;

            foreach (var node in nodes)
            {
                if (node.IsRoute() == true)
                {
                    var line = node.Movement.GetLine();

                    // 矩形の場合は調整する
                    if (connectType == ConnectTypes.RectDuct)
                    {
                        // 下方向へ高さの半分を移動
                        var h = routeSizeH * 0.5d;
                        // Rectangular duct lines are lowered by half the route height before
                        // matching, in line with the bottom placement of duct heights in
                        // ReviseChangeHeightRoutePoints.
                        line.S.Z -= h;
                        line.E.Z -= h;
                    }

                    Point realPoint;

                    // Non-vertical lines are parameterised by XY projection; vertical ones are
                    // first mapped into a plane where they lie horizontal, so the projection still
                    // yields a usable parameter.
                    if (line.Vector.IsParallel(Point.ZVector) == false)
                    {
                        // XY上での割合
                        var rate = line.GetProjectInterpolaterXY(searchPoint);
                        realPoint = line.Lerp(rate);
                    }
                    else
                    {
                        // 垂直なルートは横向きの平面に変換して割合を求める
                        var horizonMat = Matrix.ToPlane(line.Vector.Vertical(), line.Vector);
                        var startPointopp = line * horizonMat;
                        var targetW = searchPoint * horizonMat;

                        var rate = startPointopp.GetProjectInterpolaterXY(targetW);
                        realPoint = line.Lerp(rate);
                    }

                    // Near S wins over near E when both apply.
                    if (line.S.IsNear(realPoint) == false)
                    {
                        if (line.E.IsNear(realPoint) == true)
                        {
                            routeVector = node.Movement.Vector;
                            findPoint = line.E;
                            returnID = node.ID;
                            break;
                        }
                    }
                    else
                    {
                        routeVector = -node.Movement.Vector;
                        findPoint = line.S;
                        returnID = node.ID;
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
            return returnID;
        }
        /// <summary>
        /// 最後のルートノードを取得する
        /// </summary>
        /// <param name="connectType"></param>
        /// <param name="searchPoint"></param>
        /// <param name="nodes"></param>
        /// <param name="routeSizeW"></param>
        /// <param name="routeSizeH"></param>
        /// <param name="findPoint"></param>
        /// <returns></returns>
        private uint FindLastRouteNode(ConnectTypes connectType, Point searchPoint, List<ContainerNode> nodes, double routeSizeW, double routeSizeH, ref Point findPoint)
        {
            // 使用しないので適当
            Point rPoint = default(Point);
            // Overload for callers that do not need the route vector; it is discarded.
            return FindLastRouteNode(connectType, searchPoint, nodes, routeSizeW, routeSizeH, ref findPoint, ref rPoint);
        }
        /// <summary>
        /// 直線ルートのエンティティIDを求める
        /// </summary>
        /// <param name="trunkRouteEntityID"></param>
        /// <param name="isClearZ"></param>
        /// <returns></returns>
        private StraightRouteEdgeInfo GetStraightRouteEntityIDs(uint trunkRouteEntityID, bool isClearZ)
        {
            // Describes a route's straight run: it needs three or more nodes, collects their
            // non-zero IDs, takes PointS from the first route node's line start and PointE from
            // the last route node's line end, and records C, S, L or T shaped end fittings as
            // EntityS and EntityE unless they have an unconnected chained item facing outward.
            // Null when entity, container node or route nodes are missing.
            var entity = this.FindEntity(trunkRouteEntityID) as FacilityEntity;

            if (entity == null)
            {
                return null;
            }

            var roteteContainerNode = entity.GetContainerNode();

            if (roteteContainerNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            var routeNodes = roteteContainerNode.GetNodes_StraightNodeWithBranchingNode();    // 接続部分を取得

            if (routeNodes != null && routeNodes.Count >= 3)
            {
                var info = new StraightRouteEdgeInfo();

                foreach (ContainerNode item in routeNodes)
                {
                    if (item.ID != 0)
                    {
                        info.RouteEntityIDs.Add(item.ID);
                    }
                }

                ContainerNode routedS = null;

                for (int routeNodesIndex = 0; routeNodesIndex < routeNodes.Count; ++routeNodesIndex)
                {
                    if (routeNodes[routeNodesIndex].IsRoute() == true)
                    {
                        routedS = routeNodes[routeNodesIndex];
                        break;
                    }
                }

                if (routedS == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                ContainerNode routedE = null;

                for (int routeNodesIndex2 = routeNodes.Count - 1; routeNodesIndex2 >= 0; --routeNodesIndex2)
                {
                    if (routeNodes[routeNodesIndex2].IsRoute() == true)
                    {
                        routedE = routeNodes[routeNodesIndex2];
                        break;
                    }
                }

                if (routedE == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // 始点処理
                {
                    var firstNode = routeNodes[0];
                    uint entityS = 0;

                    if (firstNode.IsShapeC() == true || firstNode.IsShapeS() == true || firstNode.IsShapeL() == true || firstNode.IsShapeT() == true)
                    {
                        var fitNode = firstNode;
                        // A start node without an ID is walked down its first branches until a
                        // node with an ID appears.
                        if (firstNode.ID == 0)
                        {
                            while (fitNode.BranchNodeCount != 0)
                            {
                                fitNode = fitNode.get_Branch(0);

                                if (fitNode.ID != 0)
                                {
                                    break;
                                }
                            }
                        }

                        // 逆向きの未接続の接続部があれば対象外
                        bool isOpenS = false;

                        if (fitNode.ID != 0)
                        {
                            var entityFit = this.FindEntity(fitNode.ID) as FacilityEntity;

                            if (entityFit != null)
                            {
                                foreach (ChainedItem chItem in entityFit.ChainedItems.Values)
                                {
                                    bool isParal = false;
                                    var checkVector = -entity.Vector;

                                    // An unconnected chained item parallel to -entity.Vector with
                                    // the flag false on the start fitting leaves EntityS at 0.
                                    if (chItem.Vector.IsParallel(checkVector, ref isParal) == true && isParal == false)
                                    {
                                        if (chItem.ConnectEnd == false)
                                        {
                                            isOpenS = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (isOpenS == false)
                        {
                            entityS = fitNode.ID;
                        }
                    }

                    // 終点処理
                    var lastNode = routeNodes[routeNodes.Count - 1];
                    uint entityE = 0;

                    if (lastNode.IsShapeC() == true || lastNode.IsShapeS() == true || lastNode.IsShapeL() == true || lastNode.IsShapeT() == true)
                    {
                        var fitNode = lastNode;
                        if (lastNode.ID == 0)
                        {
                            // An end node without an ID is walked up through its parents instead.
                            while (fitNode.Parent != null)
                            {
                                fitNode = fitNode.Parent;

                                if (fitNode.ID != 0)
                                {
                                    break;
                                }
                            }
                        }

                        // 同じ向きの未接続の接続部があれば対象外
                        bool isOpenE = false;

                        if (fitNode.ID != 0)
                        {
                            var entityFit = this.FindEntity(fitNode.ID) as FacilityEntity;

                            if (entityFit != null)
                            {
                                foreach (ChainedItem chItem in entityFit.ChainedItems.Values)
                                {
                                    bool isParal = false;
                                    var checkVector = entity.Vector;

                                    if (chItem.Vector.IsParallel(checkVector, ref isParal) == true && isParal == false)
                                    {
                                        if (chItem.ConnectEnd == false)
                                        {
                                            isOpenE = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (isOpenE == false)
                        {
                            entityE = fitNode.ID;
                        }
                    }

                    var lineS = routedS.Movement.GetLine();

                    Point pointS = lineS.S;

                    // isClearZ flattens both points for planar tests; GetBranchConnectEntityID
                    // passes false to keep real heights.
                    if (isClearZ == true)
                    {
                        pointS.Z = 0.0;
                    }

                    var lineE = routedE.Movement.GetLine();
                    Point pointE = lineE.E;

                    if (isClearZ == true)
                    {
                        pointE.Z = 0.0;
                    }

                    info.EntityS = entityS;
                    info.PointS = pointS;
                    info.EntityE = entityE;
                    info.PointE = pointE;
                    info.Container = entity.GetContainer();
                }

                GC.KeepAlive(this);
                return info;
            }

            GC.KeepAlive(this);
            return null;
        }
        #region 実際にコンテナーノードを作る

        /// <summary>
        /// 接続ルートを作る
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="container"></param>
        /// <param name="createContainerArg"></param>
        /// <param name="baseFloorName"></param>
        /// <param name="connectId"></param>
        /// <param name="connectNo"></param>
        /// <param name="lastConnectId"></param>
        /// <param name="lastConnectNo"></param>
        /// <param name="routePoints"></param>
        /// <returns></returns>
        protected List<ContainerNode> CreateContainer(object arg, Container container, CreateContainerArg createContainerArg, string baseFloorName, uint connectId, short connectNo, uint lastConnectId, short lastConnectNo, PointArray routePoints)
        {
            // Creates route segments along routePoints in container, linking the start to
            // connectId/connectNo and the end to lastConnectId/lastConnectNo, and returns the
            // created nodes. A layer with an existing purpose and parts subset is required; null
            // is returned when they are missing or the container call fails. The container's
            // common attribute is overwritten first.
            ContainerNode createdContainerNode = null;
            var layerID = this.GetLayerID();

            var layer = this.Layers.FindLayer(layerID);
            if (layer == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (!(this.FindEntity(layer.PurposeID) is Purpose))
            {
                return null;
            }

            if (!(this.FindEntity(layer.PartsSubSetID) is PartsSubSet))
            {
                return null;
            }

            container.CommonAttribute = GetFacilityCommonAttribute(arg, baseFloorName);
            List<uint> connectAffectIds = new List<uint>();

            createdContainerNode = null;
            bool isEnabledSubRouteFitting = false;
            ChainedItems skelton = null;   // スケルトン線

            List<uint> childIds = new List<uint>();

            List<ContainerNode> createdNodeList = new List<ContainerNode>();

            // connectId and connectNo go by reference into the container call; any change stays
            // local to this method.
            var createReset = container.CreateContainer(createContainerArg, routePoints, ref connectId, ref connectNo, lastConnectId, lastConnectNo, connectAffectIds, ref createdContainerNode, ref isEnabledSubRouteFitting, 
                ref skelton, childIds, null, createdNodeList);

            if (createReset == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            // OnCreatedCreateContainerNodes is told about the nodes before they are returned, and
            // only when creation succeeded.
            OnCreatedCreateContainerNodes(arg, createdNodeList);

            return createdNodeList;
        }
        #endregion
        #region 引き回しを調整する
        /// <summary>
        /// 引き回しを調整する
        /// </summary>
        /// <param name="routePoints"></param>
        /// <param name="connectItem"></param>
        /// <param name="mainRouteHeight"></param>
        /// <param name="mainLineRouteSizeW"></param>
        /// <param name="mainLineRouteSizeH"></param>
        /// <returns></returns>
        private PointArray ReviseChangeHeightRoutePoints(PointArray routePoints, TerminalConnectItem connectItem, double mainRouteHeight, double mainLineRouteSizeW, double mainLineRouteSizeH)
        {
            // Decides whether a branch needs a level change between the main route height and the
            // connect point. Without one, horizontal connections take the connect height at every
            // point; with one, two points are inserted after the first so the route starts from
            // its first point and changes level before continuing at the target height.
            PointArray points = new PointArray();

            var isEnabled = false;
            double height;
            // isX is true when the chained vector is vertical.
            var isX = connectItem.ChainedVector.IsParallel(Point.ZVector);

            // 接続方向が垂直の場合
            if (isX == true)
            {
                if (connectItem.ChainedVector.Z < 0)
                {
                    double plus;

                    // 下方向調整
                    if (connectItem.ConnectType != ConnectTypes.RectDuct)
                    {
                        // Downward connection: the route must stay below the connect point by half
                        // the height plus MinimumVerticalConnectHeightOffset, or the full height
                        // plus the offset for rect ducts; SizeH 100, offset 100 and connect Z 3000
                        // give 2850 for a pipe and 2800 for a rect duct.
                        plus = connectItem.SizeH * 0.5 + MinimumVerticalConnectHeightOffset;
                    }
                    else
                    {
                        plus = connectItem.SizeH + MinimumVerticalConnectHeightOffset;
                    }

                    height = connectItem.ConnectPoint.Z - plus;

                    // 接続の高さよりもメインラインが上にある場合
                    if (mainRouteHeight > height)
                    {
                        // A main route above that level needs the transition.
                        isEnabled = true;
                    }
                }
                else
                {
                    double plus;

                    // 上方向調整
                    if (connectItem.ConnectType != ConnectTypes.RectDuct)
                    {
                        // Upward connection: the route must sit above the connect point by half
                        // the height plus the offset for pipes, or by the offset alone for rect
                        // ducts; connect Z 3000 and SizeH 100 give 3150 and 3100.
                        plus = connectItem.SizeH * 0.5 + MinimumVerticalConnectHeightOffset;
                    }
                    else
                    {
                        plus = MinimumVerticalConnectHeightOffset;
                    }

                    height = connectItem.ConnectPoint.Z + plus;

                    // 接続の高さよりもメインラインが下にある場合
                    if (mainRouteHeight < height)
                    {
                        isEnabled = true;
                    }
                }
            }
            else
            {
                // Horizontal connection: rect ducts are placed by their bottom edge and need a
                // transition when their span does not fit the band from mainRouteHeight to
                // mainRouteHeight + mainLineRouteSizeH; Z 3000 and SizeH 200 fit a band 2900 to
                // 3200. Pipes need one whenever their Z differs from the main height.
                height = connectItem.ConnectPoint.Z;
                if (connectItem.ConnectType == ConnectTypes.RectDuct)
                {
                    // 矩形の場合は下端にする
                    height -= connectItem.SizeH * 0.5;

                    if (connectItem.ConnectPoint.Z - connectItem.SizeH * 0.5 + 0.001 < mainRouteHeight ||
                        connectItem.ConnectPoint.Z + connectItem.SizeH * 0.5 - 0.001 > mainRouteHeight + mainLineRouteSizeH)
                    {
                        // メインラインの範囲に収まらない
                        isEnabled = true;
                    }
                }
                else
                {
                    if (Calc.IsNearValue(connectItem.ConnectPoint.Z, mainRouteHeight) == false)
                    {
                        isEnabled = true;
                    }
                }
            }

            points.Add(routePoints);

            if (isEnabled == false)
            {
                // ルートの高さを接続の高さにする
                if (isX == false)
                {
                    // No transition: horizontal connections move every point to the connect
                    // height, while vertical ones are left unchanged.
                    for (var i = 0; i < points.Count; ++i)
                    {
                        var bPoint = points[i];
                        bPoint.Z = height;
                        points[i] = bPoint;
                    }
                }
            }
            else
            {
                // 接続の高さとメインルートの高さが不一致なら高さを変える区間を作る
                if (Calc.IsNearValue(height, mainRouteHeight) == false)
                {
                    // The transition sits along the first segment's XY direction at half the main
                    // width plus the larger of MinimumHeightChangeDistance (500) and that half
                    // width: width 300 gives 150 + 500 = 650 from the first point, width 1200
                    // gives 600 + 600 = 1200.
                    var endPoint = points[0];
                    var endPoint2 = points[1];
                    var endLocationUnitVector = endPoint2 - endPoint;

                    var endLocationXYUnitVector = endLocationUnitVector.UnitVectorXY();

                    double moveValue = MinimumHeightChangeDistance;
                    var mainLineSize = mainLineRouteSizeW * 0.5d;
                    if (mainLineSize > MinimumHeightChangeDistance)
                    {
                        moveValue = mainLineSize;
                    }

                    var endVector = endLocationXYUnitVector * (mainLineSize + moveValue);

                    var roufPoint = points[0] + endVector;
                    var roufPoint1 = roufPoint;

                    if (connectItem.ConnectType == ConnectTypes.RectDuct)
                    {
                        // Rect ducts end the transition 2 x SizeH further on; if the Valvavan gap
                        // left before the next point is under 100 it is pulled back to 100 short
                        // of it, and if that puts it before the start, both collapse to the first
                        // segment's midpoint.
                        roufPoint1 += (endLocationXYUnitVector * connectItem.SizeH * 2);

                        // 次の点までの距離が足りなければ手前に戻す
                        if (Point.Valvavan(points[1] - roufPoint1, endLocationXYUnitVector) < defaultMinimumVerticalConnectHeightOffset)
                        {
                            var z = endLocationXYUnitVector * defaultMinimumVerticalConnectHeightOffset;
                            roufPoint1 = points[1] - z;
                        }

                        // 場合によって移動できないので
                        if (Point.Valvavan(roufPoint1 - roufPoint, endLocationXYUnitVector) < 0.0)
                        {
                            var po2 = points[1];

                            roufPoint = (points[0] + po2) * 0.5;
                            roufPoint1 = roufPoint;
                        }
                    }
                    else
                    {
                        // Pipes change level at one spot, moved to the first segment's midpoint
                        // when that spot would lie past the next point.
                        if (Point.Valvavan(points[1] - roufPoint, endLocationXYUnitVector) < 0.0)
                        {
                            var po2 = points[1];

                            roufPoint = (points[0] + po2) * 0.5;
                            roufPoint1 = roufPoint;
                        }
                    }

                    // roufPoint1 and the points from index 1 on take the new height, while
                    // roufPoint is derived from the first point, so the route reads p0, roufPoint,
                    // roufPoint1, p1 and so on, with the level change between the inserted points.
                    roufPoint1.Z = height;

                    for (var i = 1; i < points.Count; ++i)
                    {
                        var subPoint = points[i];
                        subPoint.Z = height;
                        points[i] = subPoint;
                    }

                    points.Insert(1, roufPoint1);
                    points.Insert(1, roufPoint);
                }
            }

            GC.KeepAlive(this);
            return points;
        }
        #endregion

        #region ターミナルアイテムからの接続ルート座標を作る
        /// <summary>
        /// 接続ルートの引き回し座標を作る
        /// </summary>
        /// <param name="mainLineItem"></param>
        /// <param name="branchConnectInfo"></param>
        /// <param name="mainLineRouteEntityIDs"></param>
        /// <param name="mainRouteHeight"></param>
        /// <param name="mainLineRouteSizeW"></param>
        /// <param name="mainLineRouteSizeH"></param>
        /// <param name="connectIdOfMainLine">メインルートへの接続ID</param>
        /// <returns></returns>
        protected PointArray FacilityConnectGetBranchRoutePoints(MainLineItem mainLineItem, BranchConnectInfo branchConnectInfo,
            List<uint> mainLineRouteEntityIDs, double mainRouteHeight, double mainLineRouteSizeW, double mainLineRouteSizeH, ref uint connectIdOfMainLine)
        {
            // 引き回しの配列が取得できない可能性がある
            if (branchConnectInfo.BranchRoutePoints.Count < 2)
            {
                // Turns a branch info into 3D points for creation, main-line end first. It needs
                // two or more points, a known entity and a last point on the main line. Heights
                // come from the main route, from the connect point for a Direct primary, or from
                // ReviseChangeHeightRoutePoints; connectIdOfMainLine receives the main node or
                // fitting where the branch joins, and null is returned when none is found.
                GC.KeepAlive(this);
                return null;
            }

            var entityBranch = this.FindEntity(branchConnectInfo.TeriminalItem.ID) as FacilityEntity;

            if (entityBranch == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            // 終点の点を求める
            var index = branchConnectInfo.BranchRoutePoints.Count - 1;
            var points = branchConnectInfo.BranchRoutePoints[index];

            var mainLineItemLine = mainLineItem.Line;

            // 終点がルートにあるなら
            if (mainLineItemLine.IsOnLineXY(points) == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            var locationPointArray = new PointArray();

            // Z座標を設定
            foreach (Point locationPoint in branchConnectInfo.BranchRoutePoints)
            {
                Point location = locationPoint;
                location.Z = mainRouteHeight;
                locationPointArray.Add(location);
            }

            // Reversal puts the point on the main line first, so routes are built from the main
            // line toward the terminal.
            locationPointArray.Reverse();

            // 垂直ルートの場合
            if (typeof(TerminalPrimaryVerticalRouteItem).IsInstanceOfType(branchConnectInfo.TeriminalItem) == true ||
                typeof(TerminalSecondaryVerticalRouteItem).IsInstanceOfType(branchConnectInfo.TeriminalItem) == true)
            {
                // そのままで良し
            }
            else
            {
                // A Direct primary keeps the connect height at every point, lowered by half the
                // main height for rect ducts.
                if (typeof(TerminalPrimaryItem).IsInstanceOfType(branchConnectInfo.TeriminalItem) == true && branchConnectInfo.BranchConnectMode == BranchConnectModes.Direct)
                {
                    for (var i = 0; i < locationPointArray.Count; ++i)
                    {
                        var location1 = locationPointArray[i];
                        location1.Z = branchConnectInfo.ConnectItem.ConnectPoint.Z;

                        if (branchConnectInfo.ConnectItem.ConnectType == ConnectTypes.RectDuct)
                        {
                            location1.Z -= (mainLineRouteSizeH * 0.5d);
                        }

                        locationPointArray[i] = location1;
                    }
                }
                else
                {
                    locationPointArray = this.ReviseChangeHeightRoutePoints(locationPointArray, branchConnectInfo.ConnectItem, mainRouteHeight, mainLineRouteSizeW, mainLineRouteSizeH);
                }
            }

            // 引き回したルート交差ポイント
            var branchRouteLink = locationPointArray[0];

            var routeCheckVector = locationPointArray[1] - branchRouteLink;
            var uvec = routeCheckVector.UnitVector();

            // For Direct the first segment runs along the main line, so the search ray is turned
            // perpendicular to reach across it.
            if (branchConnectInfo.BranchConnectMode == BranchConnectModes.Direct)
            {
                uvec = uvec.Vertical();
            }

            connectIdOfMainLine = 0;

            // Main-line route IDs are tried in order; a fitting found on the ray replaces the
            // route result for that ID, and the first non-zero result ends the search.
            foreach (var routeID in mainLineRouteEntityIDs)
            {
                uint fit = 0;
                connectIdOfMainLine = this.FindTargetMainRouteID(routeID, branchRouteLink, uvec, ref fit);

                if(fit!=0)
                {
                    connectIdOfMainLine = fit;
                }

                if(connectIdOfMainLine!=0)
                {
                    break;
                }
            }

            if (connectIdOfMainLine == 0)
            {
                return null;
            }

            return locationPointArray;
        }
        /// <summary>
        /// Returns the entity a branch attaches to on the terminal side. For vertical-route
        /// terminals it is the route node or fitting at the connection height; when none exists,
        /// the vertical route is extended at its free ends toward that height and searched again.
        /// For other terminals it is the terminal entity. 0 means no target.
        /// </summary>
        private uint GetBranchConnectEntityID(object arg, BranchConnectInfo branchConnectInfo, double mainRouteHeight, double mainLineRouteSizeH)
        {
            var entityBranch = this.FindEntity(branchConnectInfo.TeriminalItem.ID) as FacilityEntity;

            if (entityBranch == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            var branchEntityID = branchConnectInfo.TeriminalItem.ID;

            if (typeof(TerminalPrimaryVerticalRouteItem).IsInstanceOfType(branchConnectInfo.TeriminalItem) == true ||
                typeof(TerminalSecondaryVerticalRouteItem).IsInstanceOfType(branchConnectInfo.TeriminalItem) == true)
            {
                double height = mainRouteHeight;

                // For rect ducts the height is taken at the duct centre, half the main route
                // height above mainRouteHeight.
                if (branchConnectInfo.ConnectItem.ConnectType == ConnectTypes.RectDuct)
                {
                    height = (mainLineRouteSizeH * 0.5d) + mainRouteHeight;
                }

                uint findFitID = 0;

                uint vEntityID = this.FindTargetVerticalRouteID(branchConnectInfo.TeriminalItem.ID, height, ref findFitID);
                if(findFitID != 0)
                {
                    vEntityID = findFitID;
                }

                branchEntityID = vEntityID;

                // 接続高さにルートが無い場合は垂直ルートを延長する
                if (vEntityID == 0)
                {
                    var straightEdge = this.GetStraightRouteEntityIDs(branchConnectInfo.TeriminalItem.ID, false);

                    if (straightEdge != null)
                    {
                        var containerNode = entityBranch.GetContainerNode();

                        // Extension at S needs a start fitting and a negative Valvavan scalar of
                        // the target height from PointS along the route vector; the new segment
                        // runs from PointS by that scalar along the vector.
                        if (straightEdge.EntityS != 0)
                        {
                            // 垂直ベクトルにすすめる
                            var connectingVector2 = containerNode.Movement.Vector;
                            var height2 = new Point(0, 0, height);

                            var subVector = height2 - straightEdge.PointS;
                            var scalar = Point.Valvavan(subVector, connectingVector2);

                            if (scalar < 0.0)
                            {
                                var locationS = new PointArray();
                                locationS.Add(straightEdge.PointS);
                                locationS.Add(straightEdge.PointS + (containerNode.Movement.Vector * scalar));
                                var entity1 = (FacilityEntity)this.FindEntity(straightEdge.EntityS);

                                CreateContainerArg baseCreateArg = new CreateContainerArg();

                                // The extension reuses chained item 1's size of the end fitting
                                // and is created from that fitting with no target at its far end.
                                baseCreateArg.Size = entity1.get_ChainedItem(1).Size;

                                // 垂直ルートを延長する
                                uint e = straightEdge.EntityS;
                                var container1 = straightEdge.Container;

                                CreateContainer(arg, container1, baseCreateArg, entity1.BaseFloorName, e, 0, 0, 0, locationS);

                            }
                        }

                        // Extension at E mirrors this for a positive scalar measured from PointE.
                        if (straightEdge.EntityE != 0)
                        {
                            // 垂直ベクトルにすすめる
                            var connectingVector2 = containerNode.Movement.Vector;
                            var height2 = new Point(0, 0, height);

                            var subVector = height2 - straightEdge.PointE;
                            var scalar = Point.Valvavan(subVector, connectingVector2);

                            if (scalar > 0.0)
                            {
                                var locationE = new PointArray();
                                locationE.Add(straightEdge.PointE);
                                locationE.Add(straightEdge.PointE + (containerNode.Movement.Vector  * scalar));

                                var entity2 = (FacilityEntity)this.FindEntity(straightEdge.EntityE);

                                CreateContainerArg baseCreateArg = new CreateContainerArg();

                                baseCreateArg.Size = entity2.get_ChainedItem(1).Size;

                                // 垂直ルートを延長する
                                uint e = straightEdge.EntityE;
                                var container2 = straightEdge.Container;

                                CreateContainer(arg, container2, baseCreateArg, entity2.BaseFloorName, e, 0, 0, 0, locationE);
                            }
                        }
                    }


                    // 再度垂直ルートを探す
                    double fixeRoutetHeight = mainRouteHeight;

                    // After extending, the height is recomputed the same way and the node or
                    // fitting search repeats; a result of 0 still means no target.
                    if (branchConnectInfo.ConnectItem.ConnectType == ConnectTypes.RectDuct)
                    {
                        fixeRoutetHeight = (mainLineRouteSizeH * 0.5d) + mainRouteHeight;
                    }

                    uint fitID = 0;

                    uint vEntityID2 = this.FindTargetVerticalRouteID(branchConnectInfo.TeriminalItem.ID, fixeRoutetHeight, ref fitID);
                    if (fitID != 0)
                    {
                        vEntityID2 = fitID;
                    }

                    branchEntityID = vEntityID2;
                }
            }
            else
            {
                if (branchConnectInfo.ConnectItem.CanReviseToMainLine == true)
                {
                    uint fittingID = 0;
                    var startPoint = branchConnectInfo.BranchRoutePoints[0];
                    var subVector = branchConnectInfo.BranchRoutePoints[1] - startPoint;
                    var connectVector = subVector.UnitVectorXY();

                    this.FindTargetMainRouteID(branchConnectInfo.TeriminalItem.ID, startPoint, connectVector, ref fittingID);
                }
            }

            GC.KeepAlive(this);
            return branchEntityID;
        }
        #endregion
        #region 実際に物体を作る
        /// <summary>
        /// 設備接続作成を行う
        /// </summary>
        /// <param name="isTemporaryCreate">仮想生成モードか</param>
        /// <param name="arg"></param>
        /// <param name="terminalPrimaryItem">ターミナルのプライマリアイテム</param>
        /// <param name="terminalSecondaryItems">ターミナルのセカンダリアイテム</param>
        /// <param name="avoidanceRoomRectangles"></param>
        /// <param name="isTrackerClicked">接続状態変更のフラグが立っているか</param>
        /// <param name="mainLineItem"></param>
        /// <param name="subLineItem"></param>
        /// <param name="container"></param>
        /// <param name="isSubLineSet"></param>
        /// <param name="toPrimaryConnectIndex"></param>
        /// <param name="isEnabledModeTracker"></param>
        /// <param name="drawingMode"></param>
        /// <returns></returns>
        protected bool FacilityConnect(bool isTemporaryCreate, object arg, TerminalPrimaryItem terminalPrimaryItem, TerminalSecondaryItems terminalSecondaryItems,
   Dictionary<EntityKey, Rectangle> avoidanceRoomRectangles,
            bool isTrackerClicked,
   ref MainLineItem mainLineItem, ref MainLineItem subLineItem, ref Container container, ref HashSet<uint> isSubLineSet, ref int toPrimaryConnectIndex, ref bool isEnabledModeTracker, ref DrawingModes drawingMode)
        {
            // Runs the mode selection, creates the main line at GetMainLineHeight as chained
            // segments, then the primary's sub line and each secondary branch. False when layout
            // fails, no branch info exists or a main segment cannot be created; otherwise the
            // result says whether a sub line or branch was created.
            mainLineItem = null;
            subLineItem = null;
            BranchConnectInfos branchConnectInfoList = null;
            isEnabledModeTracker = false;

            if (this.GetMainLineItemsAndBranchConnectInfoList(terminalPrimaryItem, terminalSecondaryItems, avoidanceRoomRectangles, isTrackerClicked,
                ref mainLineItem, ref subLineItem, ref branchConnectInfoList, ref isEnabledModeTracker, ref drawingMode) == false)
            {
                return false;
            }

            // A layout can succeed with an empty branch list; nothing is created then.
            if (branchConnectInfoList.Count == 0)
            {
                return false;
            }

            var mainLineRouteSizeW = GetMainLineRouteSizeW(terminalPrimaryItem, terminalSecondaryItems, mainLineItem);
            var mainLineRouteSizeH = GetMainLineRouteSizeH(terminalPrimaryItem, terminalSecondaryItems, mainLineItem);
            var mainLineHeight = GetMainLineHeight(terminalSecondaryItems);

            PointArray points = new PointArray();

            // メインラインを作る
            points.Add(mainLineItem.Line.S);
            points.Add(mainLineItem.Line.E);

            // メインラインの高さに設定
            var terminalZ = ValleLia.Math.Point.ZVector * mainLineHeight;
            // Both ends are raised to the main-line height, 5000 for a floor at level 3000.
            points.op_AdditionAssignment(terminalZ);

            #region 引き回しをどうするか

            if (typeof(TerminalPrimaryVerticalRouteItem).IsInstanceOfType(branchConnectInfoList[0].TeriminalItem) == true ||
                typeof(TerminalSecondaryVerticalRouteItem).IsInstanceOfType(branchConnectInfoList[0].TeriminalItem) == true)
            {
                // そのままで良し
            }
            else
            {
                if (branchConnectInfoList[0].BranchConnectMode == BranchConnectModes.Direct)
                {
                    // A Direct first branch may need a level change, which turns the two points
                    // into four.
                    points = this.ReviseChangeHeightRoutePoints(points, branchConnectInfoList[0].ConnectItem, mainLineHeight, mainLineRouteSizeW, mainLineRouteSizeH);
                }

                // 項目数が４の場合は高さを入れ替える
                if (points.Count == 4)
                {
                    // With four points the heights are exchanged end for end: points 0 and 1 take
                    // point 2's Z and points 2 and 3 take point 0's Z, keeping X and Y; Z values
                    // 5000, 5000, 3000, 3000 become 3000, 3000, 5000, 5000.
                    var aaaa = new PointArray();

                    // 順用
                    for (int firstPos = 0; firstPos < 2; ++firstPos)
                    {
                        Point p1 = points[2];
                        Point p2 = points[firstPos];
                        Point p3 = points[firstPos];

                        Point p = new Point(p3.X, p2.Y, p1.Z);
                        aaaa.Add(p);
                    }

                    // 逆用
                    for (int last = 2; last < 4; ++last)
                    {
                        Point p1 = points[0];
                        Point p2 = points[last];
                        Point p3 = points[last];

                        Point p = new Point(p3.X, p2.Y, p1.Z);
                        aaaa.Add(p);
                    }

                    points = aaaa;
                }
            }

            #endregion

            string baseFloorName = this.GetBaseFloorName(terminalSecondaryItems);

            List<uint> mainLineRouteEntityIDs = new List<uint>();
            List<ContainerNode> resultTrunkConnectIdList = new List<ContainerNode>();

            uint connectIdOfMainLine = 0;

            container = null;


            // 機器を直接引っ張ってくる
            if (branchConnectInfoList[0].BranchConnectMode == BranchConnectModes.Direct)
            {
                // A Direct primary extends its own container and the first segment attaches to the
                // primary entity itself; otherwise a new container is created below.
                var entity = this.FindEntity(branchConnectInfoList[0].TeriminalItem.ID) as FacilityEntity;

                if (entity != null)
                {
                    container = entity.GetContainer();
                }

                connectIdOfMainLine = branchConnectInfoList[0].TeriminalItem.ID;
            }

            if (container == null)
            {
                container = (Container)this.CreateEntity(typeof(Container));
            }

            {
                Point resultPoint = default(Point);

                for (int createCount = 0; createCount < points.Count - 1; ++createCount)
                {
                    // 最初の区間を機器から直接引き出す場合は機器の接続番号を使う
                    bool ray = createCount == 0 && branchConnectInfoList[0].BranchConnectMode == BranchConnectModes.Direct ? true : false;

                    // Each segment is created separately; the first of a Direct layout attaches to
                    // the primary's chained number, later ones to the last route created before
                    // them.
                    PointArray item = new PointArray();

                    Point adPoint1 = points[createCount];
                    item.Add(adPoint1);

                    Point adPoint2 = points[createCount + 1];
                    item.Add(adPoint2);

                    int index = ray == true ? branchConnectInfoList[0].ConnectItem.ChainedNo : 0;

                    var resultNodes = CreateContainer(arg, container,
                        GetCreateContainerArgForMainCreate(arg, mainLineRouteSizeW, mainLineRouteSizeH, ray),
                        baseFloorName, connectIdOfMainLine, (short)index, 0, 0, item);

                    if (resultNodes == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    Point lastPoint = item[item.Count - 1];

                    // The end of the segment just made is found with FindLastRouteNode so the next
                    // segment can start from it; failure returns false and leaves earlier segments
                    // as created.
                    var findId = this.FindLastRouteNode(branchConnectInfoList[0].ConnectItem.ConnectType, lastPoint,
                        resultNodes, mainLineRouteSizeW, mainLineRouteSizeH, ref resultPoint);

                    if (findId == 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    // 次の区間は作成した最後のルートに接続する
                    connectIdOfMainLine = findId;

                    resultTrunkConnectIdList.AddRange(resultNodes);
                }
            }

            // Only route nodes are offered to branches as join targets; fittings among the created
            // nodes are left out.
            foreach (ContainerNode node in resultTrunkConnectIdList)
            {
                if (node.IsRoute())
                {
                    mainLineRouteEntityIDs.Add(node.ID);
                }
            }

            #region 確認表示

            // 確認行程を表示
            if (isTemporaryCreate == true)
            {
                // In temporary creation with IsFigureDisplay, main-line routes get hatch style 1
                // and pitch 0.5 for inspection.
                var ce = debugSettings;
                if (ce != null && ce.IsFigureDisplay == true)
                {
                    foreach (ContainerNode node in resultTrunkConnectIdList)
                    {
                        if (node.ID != 0)
                        {
                            var entity = this.FindEntity(node.ID) as FacilityEntity;

                            if (entity != null)
                            {
                                entity.HatchStyle = 1;
                                entity.HatchPitch = 0.5f;
                            }
                        }
                    }
                }
            }
            #endregion

            isSubLineSet = new HashSet<uint>();

            List<uint> subLineRouteEntityIDs = null;
            bool isSubCreate = false;

            // The primary entry records its item index for the caller and, unless Direct, creates
            // the sub line whose route IDs later secondaries use. Secondaries flagged for the sub
            // line are created only when it exists and are otherwise skipped; the primary entry
            // comes first in the list, so the sub line exists by the time they are handled.
            foreach (var branchConnectInfo in branchConnectInfoList)
            {
                if (typeof(TerminalPrimaryItem).IsInstanceOfType(branchConnectInfo.TeriminalItem) == true)
                {
                    // プライマリアイテムの向き変更を受け付ける
                    toPrimaryConnectIndex = branchConnectInfo.ConnectItem.ItemIndex;

                    if (branchConnectInfo.BranchConnectMode != BranchConnectModes.Direct)
                    {
                        var cn = container;
                        var mli = mainLineItem;
                        if (this.FacilityConnectCreateSubMainLine(isTemporaryCreate, arg, mli, branchConnectInfo,
                            cn, mainLineRouteEntityIDs, mainLineHeight, baseFloorName, mainLineRouteSizeW, mainLineRouteSizeH, 
                            branchConnectInfo.IsAggressionAvoidanceRoomFromFixture, branchConnectInfo.IsAggressionAvoidanceRoomToMainLine,
                            ref subLineRouteEntityIDs))
                        {
                            isSubCreate = true;
                        }
                    }
                }
                else if (typeof(TerminalSecondaryItem).IsInstanceOfType(branchConnectInfo.TeriminalItem) == true)
                {
                    // ブランチアイテム
                    if (branchConnectInfo.IsConnectToSubLine == true)
                    {
                        // 副ラインが引けていれば副ラインに接続
                        if (subLineRouteEntityIDs != null)
                        {
                            // isSubLineSet records sub-line secondaries before their creation is
                            // attempted, so it includes ones whose creation fails.
                            isSubLineSet.Add(branchConnectInfo.TeriminalItem.ID);

                            if (this.FacilityConnectCreateBranch(isTemporaryCreate, arg, subLineItem, branchConnectInfo, container, subLineRouteEntityIDs, mainLineHeight, baseFloorName,
                                mainLineRouteSizeW, mainLineRouteSizeH))
                            {
                                isSubCreate = true;
                            }
                        }
                    }
                    else
                    {
                        if (this.FacilityConnectCreateBranch(isTemporaryCreate, arg, mainLineItem, branchConnectInfo, container, mainLineRouteEntityIDs, mainLineHeight, baseFloorName,
                                mainLineRouteSizeW, mainLineRouteSizeH))
                        {
                            isSubCreate = true;
                        }
                    }
                }
            }

            return isSubCreate;
        }
        /// <summary>
        /// ブランチの設備接続作成を行う
        /// </summary>
        /// <param name="isTemporaryCreate">仮想生成モードか</param>
        /// <param name="arg"></param>
        /// <param name="mainLineItem">メインラインかサブラインアイテム</param>
        /// <param name="branchConnectInfo">ブランチ情報</param>
        /// <param name="container">コンテナー</param>
        /// <param name="mainLineRouteEntityIDs"></param>
        /// <param name="mainRouteHeight">メインラインの高さ</param>
        /// <param name="baseFloorName">設置床名</param>
        /// <param name="mainLineRouteSizeW">メインラインのブランチルートと接続できる幅サイズ</param>
        /// <param name="mainLineRouteSizeH">メインラインのブランチルートと接続できる高さサイズ</param>
        /// <returns>true=成功</returns>
        protected virtual bool FacilityConnectCreateBranch(bool isTemporaryCreate, object arg, MainLineItem mainLineItem, BranchConnectInfo branchConnectInfo, Container container,
            List<uint> mainLineRouteEntityIDs, double mainRouteHeight, string baseFloorName, double mainLineRouteSizeW, double mainLineRouteSizeH)
        {
            // Creates one secondary branch: resolves the terminal-side target, computes points and
            // the main-line join, then delegates to FacilityConnectToSecondaryEntity. False when a
            // target, points or a secondary terminal is missing, or creation fails.
            var branchEntityID = this.GetBranchConnectEntityID(arg, branchConnectInfo, mainRouteHeight, mainLineRouteSizeH);

            var branchEntity = this.FindEntity(branchEntityID) as FacilityEntity;
            if (branchEntity == null)
            {
                return false;
            }

            uint connectIdOfMainLine = 0;
            var locationPointArray = this.FacilityConnectGetBranchRoutePoints(mainLineItem, branchConnectInfo, mainLineRouteEntityIDs, mainRouteHeight, mainLineRouteSizeW, mainLineRouteSizeH, ref connectIdOfMainLine);
            if (locationPointArray == null)
            {
                return false;
            }

            TerminalSecondaryItem secondaryTeriminalItem = branchConnectInfo.TeriminalItem as TerminalSecondaryItem;

            if (secondaryTeriminalItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // ブランチルート作成、メインまで伸ばす
            var connectItem = this.GetTerminalConnectItem(branchConnectInfo.TeriminalItem, mainLineItem);

            // Direct branches are created with the main-line sizes; other modes use the branch's
            // own width and height.
            if (branchConnectInfo.BranchConnectMode == BranchConnectModes.Direct)
            {
                var terminalConnectChainedNo = connectItem.ChainedNo;

                if (this.FacilityConnectToSecondaryEntity(isTemporaryCreate, arg, branchEntity, locationPointArray, container, branchConnectInfo.ConnectItem.ConnectType,
                    terminalConnectChainedNo, connectIdOfMainLine, baseFloorName, mainLineRouteSizeW, mainLineRouteSizeH, 
                    branchConnectInfo.IsAggressionAvoidanceRoomFromFixture, branchConnectInfo.IsAggressionAvoidanceRoomToMainLine ) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                var terminalConnectChainedNo = connectItem.ChainedNo;

                // 通常のブランチと一緒でよい
                var routeSizeW = GetRouteSizeW(secondaryTeriminalItem, mainLineItem);
                var routeSizeH = GetRouteSizeH(secondaryTeriminalItem, mainLineItem);

                if (this.FacilityConnectToSecondaryEntity(isTemporaryCreate, arg, branchEntity, locationPointArray, container, branchConnectInfo.ConnectItem.ConnectType,
                    terminalConnectChainedNo, connectIdOfMainLine, baseFloorName, routeSizeW, routeSizeH, 
                    branchConnectInfo.IsAggressionAvoidanceRoomFromFixture, branchConnectInfo.IsAggressionAvoidanceRoomToMainLine ) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// プライマリアイテムからメインラインへの副ラインを作成する
        /// </summary>
        /// <returns>true=成功</returns>
        private bool FacilityConnectCreateSubMainLine(bool isTemporaryCreate, object arg, MainLineItem mainLineItem, BranchConnectInfo branchConnectInfo, Container container, List<uint> mainLineRouteEntityIDs, double mainLineHeight, 
            string baseFloorName, double mainLineRouteSizeW, double mainLineRouteSizeH, bool isAggressionAvoidanceRoomFromFixture, bool isAggressionAvoidanceRoomToMainLine, 
            ref List<uint> subLineRouteEntityIDs)
        {
            // Creates the primary's sub line between main line and equipment; it becomes a tee on
            // the main line when its first point is at neither main line end. Two points give one
            // segment in the main container. More points build the equipment side in the
            // equipment's container or a new one, backwards from the equipment, then join the main
            // line in the main container.
            subLineRouteEntityIDs = new List<uint>();

            var entityBranch = this.FindEntity(branchConnectInfo.TeriminalItem.ID) as FacilityEntity;

            if (entityBranch == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            uint connectIdOfMainLine = 0;
            // The points come back main-line end first, with connectIdOfMainLine naming the main
            // node or fitting at the join.
            var locationPointArray = this.FacilityConnectGetBranchRoutePoints(mainLineItem, branchConnectInfo, mainLineRouteEntityIDs, mainLineHeight, mainLineRouteSizeW, mainLineRouteSizeH, ref connectIdOfMainLine);
            if (locationPointArray == null)
            {
                return false;
            }

            if (!(branchConnectInfo.TeriminalItem is TerminalPrimaryItem))
            {
                GC.KeepAlive(this);
                return false;
            }

            var terminalConnectChainedNo = branchConnectInfo.ConnectItem.ChainedNo;

            var branchEntityID = this.GetBranchConnectEntityID(arg, branchConnectInfo, mainLineHeight, mainLineRouteSizeH);

            // メインラインの端点以外に接続する場合は分岐になる
            bool isSubCreate = mainLineItem.Line.S.IsNearXY(locationPointArray[0]) == false && mainLineItem.Line.E.IsNearXY(locationPointArray[0]) == false;

            List<ContainerNode> createdNodeList;

            #region まずはブランチルートを作る # 垂直ルートが存在しない場合はコンテナーノードを作らなければならない
            if (locationPointArray.Count == 2)
            {
                // 斜めになっていて欲しくないので
                var createBaseArg = GetCreateContainerArgForPrimaryConnect(arg, mainLineRouteSizeW, mainLineRouteSizeH, true);

                // A tee perpendicular to the main line uses the two-way branch shape at its top;
                // without an equipment-side target, that shape and its type and saddle settings
                // move to the segment's own shape instead.
                if (isSubCreate)
                {
                    Point p2 = locationPointArray[0];
                    Point p1 = locationPointArray[1] - p2;

                    Point p3 = mainLineItem.Line.Vector;

                    // メインラインと垂直の場合
                    if (p3.IsVerticalXY(p1) == true)
                    {
                        var layoutPath = GetTwoWayBranchShapePath(arg);
                        createBaseArg.TopShapePath = layoutPath;

                        if (branchEntityID == 0)
                        {
                            createBaseArg.ShapePath = layoutPath;

                            createBaseArg.ShapeType = createBaseArg.TopShapeType;
                            createBaseArg.UseSaddle = createBaseArg.TopUseSaddle;

                            createBaseArg.TopShapePath = "";
                            createBaseArg.TopShapeType = "";
                            createBaseArg.TopUseSaddle = false;
                        }
                    }

                    // FlowReverse is set for tees only; a sub line meeting a main line end keeps
                    // the argument as GetCreateContainerArgForPrimaryConnect returned it.
                    createBaseArg.FlowReverse = true;
                }

                var ids = this.CreateContainer(arg, container, createBaseArg, baseFloorName, connectIdOfMainLine, 0, branchEntityID, terminalConnectChainedNo, locationPointArray);

                if (ids == null)
                {
                    return false;
                }

                // In temporary creation, nodes are reported when the first branch segment crossed
                // an avoidance room.
                if(isTemporaryCreate == true && isAggressionAvoidanceRoomFromFixture == true)
                {
                    this.OnCreateNodesForAggressionAvoidanceRoom(ids);
                }

                createdNodeList = ids;
            }
            #endregion
            else
            {
                var createBaseArg = this.GetCreateContainerArgForPrimaryConnect(arg, mainLineRouteSizeW, mainLineRouteSizeH, false);

                Container subContainer;

                // Without an equipment-side target a fresh container is made; otherwise the
                // target's container is extended, or a new one when it has none.
                if (branchEntityID == 0)
                {
                    subContainer = (Container)this.CreateEntity(typeof(Container));
                }
                else
                {
                    // コンテナーを取得
                    subContainer = entityBranch.GetContainer();

                    if (subContainer == null)
                    {
                        subContainer = (Container)this.CreateEntity(typeof(Container));
                    }
                }

                List<ContainerNode> currentCreatedNodes;

                // 機器側の最初のルートを作る
                {
                    PointArray item = new PointArray();
                    Point p1 = locationPointArray[locationPointArray.Count - 1];
                    item.Add(p1);

                    Point p2 = locationPointArray[locationPointArray.Count - 2];
                    item.Add(p2);

                    // The equipment-side segment runs from the last point, at the equipment, to
                    // the one before it, attached to the target's chained number.
                    var ids = this.CreateContainer(arg, subContainer, createBaseArg, baseFloorName, branchEntityID, terminalConnectChainedNo, 0, 0, item);

                    if (ids == null)
                    {
                        return false;
                    }

                    createdNodeList = new List<ContainerNode>();
                    createdNodeList.AddRange(ids);

                    if (isTemporaryCreate == true && isAggressionAvoidanceRoomFromFixture == true)
                    {
                        this.OnCreateNodesForAggressionAvoidanceRoom(ids);
                    }

                    currentCreatedNodes = ids;
                }

                if (locationPointArray.Count >= 4)
                {
                    // Middle segments go backwards from index Count-3 to 1; for points 0..3 the
                    // segments are 3 to 2, then near 2 to 1, and finally the main-line join from 0
                    // to near 1.
                    for (int create = locationPointArray.Count - 3; create >= 1; --create)
                    {
                        Point cpp = default(Point);
                        Point p2 = locationPointArray[create + 1];

                        var findId2 = FindLastRouteNode(branchConnectInfo.ConnectItem.ConnectType, p2, currentCreatedNodes,
                            mainLineRouteSizeW, mainLineRouteSizeH, ref cpp);

                        if (findId2 == 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        PointArray item = new PointArray();
                        item.Add(cpp);

                        Point pgg = locationPointArray[create];
                        item.Add(pgg);

                        CreateContainerArg routeBase = GetCreateContainerArgForSecondaryConnect(arg, mainLineRouteSizeW, mainLineRouteSizeH);

                        var ids = this.CreateContainer(arg, subContainer, routeBase, baseFloorName, findId2, 0, 0, 0, item);

                        if (ids == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        createdNodeList.AddRange(ids);

                        currentCreatedNodes = ids;

                        // Middle and join segments are reported when a move toward the main line
                        // was refused during routing.
                        if (isTemporaryCreate == true && isAggressionAvoidanceRoomToMainLine == true)
                        {
                            this.OnCreateNodesForAggressionAvoidanceRoom(ids);
                        }
                    }
                }

                // メインラインへ接続
                {
                    Point cpppMain = default(Point);
                    Point p1 = locationPointArray[1];

                    uint findId = FindLastRouteNode(branchConnectInfo.ConnectItem.ConnectType, p1, currentCreatedNodes,
                        mainLineRouteSizeW, mainLineRouteSizeH, ref cpppMain);

                    if (findId == 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    CreateContainerArg childArg = this.GetCreateContainerArgForSecondaryConnect(arg, mainLineRouteSizeW, mainLineRouteSizeH);

                    // 分岐の場合
                    if (isSubCreate == true)
                    {
                        childArg.TopShapePath = GetTwoWayBranchShapePath(arg);
                        childArg.FlowReverse = true;
                    }

                    PointArray item = new PointArray();
                    Point p2 = locationPointArray[0];
                    item.Add(p2);
                    item.Add(cpppMain);

                    // The join starts at the main line node and ends at the last sub-line route,
                    // linking the two containers through it.
                    var ids = CreateContainer(arg, container, childArg, baseFloorName, connectIdOfMainLine, 0, findId, 0, item);
                    if (ids == null)
                    {
                        return false;
                    }

                    createdNodeList.AddRange(ids);

                    if (isTemporaryCreate == true && isAggressionAvoidanceRoomToMainLine == true)
                    {
                        this.OnCreateNodesForAggressionAvoidanceRoom(ids);
                    }
                }
            }

            foreach (ContainerNode node in createdNodeList)
            {
                if (node.ID != 0 && node.IsRoute())
                {
                    subLineRouteEntityIDs.Add(node.ID);
                }
            }

            // 確認行程を表示
            if (isTemporaryCreate == true)
            {

                // In temporary creation with IsFigureDisplay, sub-line routes get hatch style 1 at
                // pitch 1, distinct from the main line's 0.5.
                var ce = debugSettings;
                if (ce != null && ce.IsFigureDisplay == true)
                {
                    foreach (uint entityID in subLineRouteEntityIDs)
                    {
                        var eentity = this.FindEntity(entityID) as FacilityEntity;

                        if (eentity != null)
                        {
                            eentity.HatchStyle = 1;
                            eentity.HatchPitch = 1f;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// セカンダリのエンティティに接続してルートを作る
        /// </summary>
        /// <param name="isTemporaryCreate"></param>
        /// <param name="arg"></param>
        /// <param name="secondaryEntity"></param>
        /// <param name="branchRoutePoints"></param>
        /// <param name="container"></param>
        /// <param name="connectType"></param>
        /// <param name="terminalConnectChainedNo"></param>
        /// <param name="connectIdOfMainLine"></param>
        /// <param name="baseFloorName"></param>
        /// <param name="branchRouteSizeW"></param>
        /// <param name="branchRouteSizeH"></param>
        /// <param name="isAggressionAvoidanceRoomFromFixture"></param>
        /// <param name="isAggressionAvoidanceRoomToMainLine"></param>
        /// <returns></returns>
        protected bool FacilityConnectToSecondaryEntity(bool isTemporaryCreate, object arg, FacilityEntity secondaryEntity, PointArray branchRoutePoints, Container container, ConnectTypes connectType,
     short terminalConnectChainedNo, uint connectIdOfMainLine, string baseFloorName, double branchRouteSizeW, double branchRouteSizeH, bool isAggressionAvoidanceRoomFromFixture, bool isAggressionAvoidanceRoomToMainLine)
        {
            // Points are split at the first level change into a leading run at the main height
            // and, if present, the rest, reversed so it is built from the secondary. Without a
            // change the route is built from the main line as one or chained segments ending at
            // the secondary; with one, both sides are built separately and joined by a segment
            // aligned with the main side's last route.
            PointArray secRoute = null;
          
            PointArray locationPointArray = new PointArray();

            var subLineIndex = -1;

            // メインラインと同じ高さの部分と、それ以降の部分に分ける
            var routeHeight = 0.0;
            for (var i = 0; i < branchRoutePoints.Count; ++i)
            {
                var newHeight = branchRoutePoints[i].Z;

                // Z values 5000, 5000, 3000, 3000 give a leading run of two points and
                // subLineIndex 2.
                if (locationPointArray.Count == 0 || Calc.IsNearValue(newHeight, routeHeight) == true)
                {
                    locationPointArray.Add(branchRoutePoints[i]);
                    routeHeight = newHeight;
                }
                else
                {
                    subLineIndex = i;
                    break;
                }
            }

            if (subLineIndex >= 0)
            {
                secRoute = new PointArray();

                for (var i = subLineIndex; i < branchRoutePoints.Count; ++i)
                {
                    secRoute.Add(branchRoutePoints[i]);
                }
                secRoute.Reverse();
            }

            var endSecondaryEntityID = secondaryEntity.ID;
            uint connectMainLineChainedNumber = (uint)terminalConnectChainedNo;

            // 仮想作成時にルートへ直進で接続する場合は接続先を指定しない
            if(isTemporaryCreate==true && secondaryEntity.IsRoute()==true && terminalConnectChainedNo != 0)
            {
                Point p1 = branchRoutePoints[branchRoutePoints.Count - 2];
                Point p2 = branchRoutePoints[branchRoutePoints.Count - 1] - p1;

                Point p = secondaryEntity.Vector;

                if(p.IsParallel( p2 ) == true )
                {
                    endSecondaryEntityID = 0u;
                    connectMainLineChainedNumber = 0u;
                }
            }

            if (secRoute != null)
            {
                // The secondary side lives in the secondary's container, or a new one when it has
                // none.
                var container1 = secondaryEntity.GetContainer();

                if (container1 == null)
                {
                    container1 = (Container)this.CreateEntity(typeof(Container));
                }

                PointArray locationRouteRedirect1 = new PointArray();

                Point p1 = secRoute[0];
                locationRouteRedirect1.Add(p1);

                Point p2 = secRoute[1];
                locationRouteRedirect1.Add(p2);

                var baseRouteCreateContainerArg = GetCreateContainerArgForSecondaryConnect(arg, branchRouteSizeW, branchRouteSizeH);

                var ids2 = CreateContainer(arg, container1, baseRouteCreateContainerArg, baseFloorName, endSecondaryEntityID, (short)connectMainLineChainedNumber, 0, 0, locationRouteRedirect1);

                if (ids2 == null)
                {
                    return false;
                }

                Point cpp = default(Point);
                Point p3 = locationRouteRedirect1[1];

                var ppId = FindLastRouteNode(connectType, p3, ids2, branchRouteSizeW, branchRouteSizeH, ref cpp);

                if (ppId == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                var ent = this.FindEntity(ppId) as FacilityEntity;

                if (ent != null)
                {
                    // 端部が接続されていればコンテナーを統合する
                    var node = ent.GetPortNode(1);

                    // When port 1 of the first secondary-side route has an ID or is not C shaped,
                    // UnifyRouteContainer is called on the container with that route.
                    if (node != null)
                    {
                        if (node.ID != 0 || node.IsShapeC() == false)
                        {
                            List<ContainerNode> subTest = null;
                            container1.UnifyRouteContainer(ent, true, false, ref subTest);
                        }
                    }
                }

                List<ContainerNode> secIDs = ids2;

                if (secRoute.Count >= 3)
                {
                    List<ContainerNode> containerList = ids2;

                    // Further secondary-side segments chain from the end near the previous point;
                    // with 4 points the segments are 0 to 1, near 1 to 2, near 2 to 3.
                    for (int create = 2; create < secRoute.Count; ++create)
                    {
                        Point p4 = secRoute[create - 1];
                        Point cpp3 = default(Point);

                        var findId = FindLastRouteNode(connectType, p4, containerList, branchRouteSizeW, branchRouteSizeH, ref cpp3);

                        if (findId == 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        PointArray item = new PointArray();
                        item.Add(cpp3);

                        Point pgg = secRoute[create];
                        item.Add(pgg);

                        CreateContainerArg arg2 = GetCreateContainerArgForSecondaryConnect(arg, branchRouteSizeW, branchRouteSizeH);

                        var ids = this.CreateContainer(arg, container1, arg2, baseFloorName, findId, 0, 0, 0, item);

                        if (ids == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        containerList = ids;
                    }

                    secIDs = containerList;
                }

                // 副ルート側の終端
                Point cpp2 = default(Point);

                Point p5 = secRoute[secRoute.Count - 1];
                var findId2 = this.FindLastRouteNode(connectType, p5, secIDs, branchRouteSizeW, branchRouteSizeH, ref cpp2);

                if (findId2 == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // メインラインから同じ高さのルートを作る
                var mainCreatedNodes = this.CreateContainer(arg, container, GetCreateContainerArgForMainConnect(arg, branchRouteSizeW, branchRouteSizeH, connectIdOfMainLine, false),
                    baseFloorName, connectIdOfMainLine, 0, 0, 0, locationPointArray);

                if (mainCreatedNodes == null)
                {
                    return false;
                }

                Point mainEndPoint = default(Point);
                Point mainEndVector = default(Point);

                Point p6 = locationPointArray[locationPointArray.Count - 1];
                var findId3 = this.FindLastRouteNode(connectType, p6, mainCreatedNodes, branchRouteSizeW, branchRouteSizeH, ref mainEndPoint, ref mainEndVector);

                if (findId3 == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // 副ルートの終端をルートの方向上に合わせる
                var projectVector = mainEndVector * Point.Valvavan(cpp2 - mainEndPoint, mainEndVector);
                // cpp2 is projected onto the main side's end direction so the joining segment runs
                // straight out of the last main-side route.
                cpp2 = mainEndPoint + projectVector;

                PointArray locationRouteRedirect2 = new PointArray();
                locationRouteRedirect2.Add(mainEndPoint);
                locationRouteRedirect2.Add(cpp2);

                // The joining segment connects the main side's last route to the secondary side's
                // last route.
                var otherCreatedNodes = this.CreateContainer(arg, container, GetCreateContainerArgForSecondaryConnect(arg, branchRouteSizeW, branchRouteSizeH), baseFloorName, findId3, 0, findId2, 0, locationRouteRedirect2);

                if (otherCreatedNodes == null)
                {
                    return false;
                }

                // 干渉部屋に接しているノードを通知する
                if (isTemporaryCreate == true)
                {
                    // Nodes reported in temporary creation: the first secondary-side segment for a
                    // fixture collision, plus the main side and joint when both runs are single
                    // segments; the secondary side and joint for a refused move toward the main
                    // line.
                    List<ContainerNode> createdNodeList = new List<ContainerNode>();

                    if (isAggressionAvoidanceRoomFromFixture == true)
                    {
                        createdNodeList.AddRange(ids2);

                        if (locationPointArray.Count == 2 && secRoute.Count == 2)
                        {
                            createdNodeList.AddRange(mainCreatedNodes);
                            createdNodeList.AddRange(otherCreatedNodes);
                        }
                    }

                    if (isAggressionAvoidanceRoomToMainLine == true)
                    {
                        createdNodeList.AddRange(secIDs);
                        createdNodeList.AddRange(otherCreatedNodes);
                    }

                    this.OnCreateNodesForAggressionAvoidanceRoom(createdNodeList);
                }
            }
            else
            {
                // 2点の場合は直接接続する
                if (branchRoutePoints.Count == 2)
                {
                    // Two points give one segment from the main line node straight to the
                    // secondary.
                    var otherCreatedNodes = this.CreateContainer(arg, container,
                        GetCreateContainerArgForMainConnect(arg, branchRouteSizeW, branchRouteSizeH, connectIdOfMainLine, true),
                        baseFloorName, connectIdOfMainLine, 0, endSecondaryEntityID, (short)connectMainLineChainedNumber, branchRoutePoints);

                    if (otherCreatedNodes == null)
                    {
                        return false;
                    }

                    // 干渉部屋に接しているノードを通知する
                    if (isTemporaryCreate == true)
                    {
                        if (isAggressionAvoidanceRoomFromFixture == true)
                        {
                            this.OnCreateNodesForAggressionAvoidanceRoom(otherCreatedNodes);
                        }
                    }
                }
                else
                {
                    PointArray locationRouteRedirect1 = new PointArray();

                    Point p1 = branchRoutePoints[0];
                    locationRouteRedirect1.Add(p1);

                    Point p2 = branchRoutePoints[1];
                    locationRouteRedirect1.Add(p2);

                    // Longer routes start with the first segment from the main line, chain the
                    // middle ones, and end with one attached to the secondary; 5 points create 0
                    // to 1, near 1 to 2, near 2 to 3 and near 3 to 4.
                    var otherCreatedNodes = CreateContainer(arg, container, GetCreateContainerArgForMainConnect(arg, branchRouteSizeW, branchRouteSizeH, connectIdOfMainLine, false),
                        baseFloorName, connectIdOfMainLine, 0, 0, 0, locationRouteRedirect1);

                    var ids2 = otherCreatedNodes;

                    if (otherCreatedNodes == null)
                    {
                        return false;
                    }

                    // ブランチ用ルートを作る
                    if (branchRoutePoints.Count >= 4)
                    {
                        for (var i = 2; i < branchRoutePoints.Count - 1; ++i)
                        {
                            Point cp1 = default(Point);
                            Point opp1 = branchRoutePoints[i - 1];

                            var findID1 = FindLastRouteNode(connectType, opp1, ids2, branchRouteSizeW, branchRouteSizeH, ref cp1);

                            if (findID1 == 0)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }

                            PointArray locationRouteRedirect = new PointArray();
                            locationRouteRedirect.Add(cp1);

                            Point l1 = branchRoutePoints[i];
                            locationRouteRedirect.Add(l1);

                            var connectIDs = CreateContainer(arg, container, GetCreateContainerArgForSecondaryConnect(arg, branchRouteSizeW, branchRouteSizeH),
                                baseFloorName, findID1, 0, 0, 0, locationRouteRedirect);

                            if (connectIDs == null)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }

                            ids2 = connectIDs;
                        }
                    }

                    Point cp2 = default(Point);
                    Point opp2 = branchRoutePoints[branchRoutePoints.Count - 2];

                    var prevNodeID = FindLastRouteNode(connectType, opp2, ids2, branchRouteSizeW, branchRouteSizeH, ref cp2);
                    if (prevNodeID == 0)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    PointArray locationRouteRedirect2 = new PointArray();
                    locationRouteRedirect2.Add(cp2);

                    Point l2 = branchRoutePoints[branchRoutePoints.Count - 1];
                    locationRouteRedirect2.Add(l2);

                    var createdEndNodes = CreateContainer(arg, container, GetCreateContainerArgForSecondaryConnect(arg, branchRouteSizeW, branchRouteSizeH),
                        baseFloorName, prevNodeID, 0, endSecondaryEntityID, (short)connectMainLineChainedNumber, locationRouteRedirect2);
                    if (createdEndNodes == null)
                    {
                        return false;
                    }
                    // Reported nodes: the final segment for a fixture collision and the first
                    // segment for a refused move toward the main line.
                    if (isTemporaryCreate == true)
                    {
                        List<ContainerNode> resultIDList2 = new List<ContainerNode>();

                        if (isAggressionAvoidanceRoomFromFixture == true)
                        {
                            resultIDList2.AddRange(createdEndNodes);
                        }

                        if (isAggressionAvoidanceRoomToMainLine == true)
                        {
                            resultIDList2.AddRange(otherCreatedNodes);
                        }

                        this.OnCreateNodesForAggressionAvoidanceRoom(resultIDList2);
                    }
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 長直進のデフォルト値を取得する
        /// </summary>
        protected virtual double MinimumDirectTakeoutDistance
        {
            get
            {
                // Default 250; overrides change the takeout threshold in GetMainLineItem and the
                // avoidance guard in GetBranchRoutePoints.
                return defaultMinimumDirectTakeoutDistance;
            }
        }
        /// <summary>
        /// 高低差のデフォルト値を取得する
        /// </summary>
        protected virtual double MinimumHeightChangeDistance
        {
            get
            {
                // Default 500; the lower bound for the level-change distance in
                // ReviseChangeHeightRoutePoints.
                return defaultMinimumHeightChangeDistance;
            }
        }
        /// <summary>
        /// 垂直接続の最少オフセット距離
        /// </summary>
        protected virtual double MinimumVerticalConnectHeightOffset
        {
            // Default 100; the clearance kept above or below vertical connect points.
            get { return defaultMinimumVerticalConnectHeightOffset; }
        }
        /// <summary>
        /// 用途の度合いを取得する
        /// </summary>
        /// <param name="connectItem"></param>
        /// <returns></returns>
        protected virtual int GetDegreeOfSuitabilityPurposeType(TerminalConnectItem connectItem)
        {
            // Base suitability is 0 for every item, leaving geometry and width to decide connect
            // items; subclasses return higher values to prefer items.
            return 0;
        }
        /// <summary>
        /// デフォルトの図面方向を取得する
        /// </summary>
        /// <returns></returns>
        protected virtual Point GetDrawingBaseVector()
        {
            // Falls back to world X when there is no viewport or its base angle is disabled;
            // otherwise X is rotated about Z by PointReviseBaseAngle.
            var viewport = this.CurrentViewport;

            if (viewport == null)
            {
                Point xVector = Point.XVector;
                GC.KeepAlive( this );
                return xVector;
            }

            if (viewport.EnabledPointReviseBaseAngle == false)
            {
                Point xVector = Point.XVector;
                GC.KeepAlive( this );
                return xVector;
            }

            Point vp = Point.XVector;
            vp.RotateZ(viewport.PointReviseBaseAngle);

            GC.KeepAlive( this );
            return vp;
        }
        /// <summary>
        /// メインラインの高さを求める
        /// </summary>
        /// <param name="terminalSecondaryItems"></param>
        /// <returns></returns>
        protected virtual double GetMainLineHeight(TerminalSecondaryItems terminalSecondaryItems)
        {
            // Main line height is 2000 above the base floor's level, or 2000 absolute when
            // GetFloorLevel reports a negative result; level 3000 gives 5000.
            double fallbackHeight = 2000;

            string baseFloorName = this.GetBaseFloorName(terminalSecondaryItems);

            // 階層の床高さから求める
            var height = 0.0;
            if (this.FloorHeightSetting.GetFloorLevel(baseFloorName, ref height) >= 0)
            {
                fallbackHeight = height + 2000;
            }

            GC.KeepAlive(this);
            return fallbackHeight;
        }
        /// <summary>
        /// 階層名を取得する
        /// </summary>
        /// <param name="terminalSecondaryItems"></param>
        /// <returns></returns>
        protected virtual string GetBaseFloorName(TerminalSecondaryItems terminalSecondaryItems)
        {
            // The floor comes from the first secondary with an entity; with none, the current
            // floor name is used.
            foreach (var item in terminalSecondaryItems)
            {
                var entity = this.FindEntity(item.ID) as FacilityEntity;

                if (entity != null)
                {
                    var baseFloorName = entity.BaseFloorName;
                    GC.KeepAlive(this);
                    return baseFloorName;
                }
            }

            var result = this.FloorHeightSetting.CurrentFloorName;
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// ブランチルートのオフセット距離を求める
        /// </summary>
        /// <param name="terminalItem"></param>
        /// <param name="branchRouteSizeW"></param>
        /// <returns></returns>
        protected virtual double GetBranchRouteOffsetDistanceOfBendPoint(TerminalItem terminalItem, double branchRouteSizeW)
        {
            // Both bend offsets default to 100 whatever the terminal or width.
            return defaultMinimumVerticalConnectHeightOffset;
        }
        /// <summary>
        /// ブランチルートのオフセット距離を求める
        /// </summary>
        /// <param name="terminalItem"></param>
        /// <param name="branchRouteSizeW"></param>
        /// <returns></returns>
        protected virtual double GetBranchRouteOffsetDistanceOfTurningBendPoint(TerminalItem terminalItem, double branchRouteSizeW)
        {
            return defaultMinimumVerticalConnectHeightOffset;
        }
        /// <summary>
        /// 実際に部品とコンテナーノードを作ったときの処理を行う
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="nodeList"></param>
        protected virtual void OnCreatedCreateContainerNodes(object arg, List<ContainerNode> nodeList)
        {
        }
        /// <summary>
        /// 回避ルームの接続部分についてコールバックを返す
        /// </summary>
        /// <param name="nodeList"></param>
        protected virtual void OnCreateNodesForAggressionAvoidanceRoom(List<ContainerNode> nodeList)
        {
        }
        /// <summary>
        /// 副ラインにブランチを接続することが可能か
        /// </summary>
        protected virtual bool IsEnabledSubLineConnect()
        {
            // Subclasses can return false so every secondary routes to the main line.
            return true;
        }

        #region データーベース

        /// <summary>
        /// Holds the main or sub line; there is no setter, so adjusted lines are wrapped in new
        /// MainLineItem objects.
        /// </summary>
        protected class MainLineItem
        {
            private Line mainLine;

            public MainLineItem(Line mainLine)
            {
                this.mainLine = mainLine;
            }

            public Line Line
            {
                get { return mainLine; }
            }
        }

        /// <summary>
        /// One connection possibility on a terminal: connect point and vector, chained vector and
        /// number, purpose, type, sizes and tracker offset; IsExcludeMainLineSize and
        /// CanReviseToMainLine are public fields set after construction.
        /// </summary>
        protected class TerminalConnectItem
        {
            /// <summary>
            /// 親ターミナルアイテム
            /// </summary>
            private TerminalItem parentTerminal;
            /// <summary>
            /// 同一ターミナル内のインデックス
            /// </summary>
            private int itemIndex;
            /// <summary>
            /// 用途
            /// </summary>
            private string purposeType;
            /// <summary>
            /// 接続方法
            /// </summary>
            private ConnectTypes connectType;
            /// <summary>
            /// 接続部分番号
            /// </summary>
            private short chainedNo;
            /// <summary>
            /// 接続点座標
            /// </summary>
            private Point connectPoint;
            /// <summary>
            /// 接続ベクトル
            /// </summary>
            private Point connectVector;
            /// <summary>
            /// 接続部分のベクトル
            /// </summary>
            private Point chainedVector;
            /// <summary>
            /// 幅サイズ
            /// </summary>
            private double sizeW;
            /// <summary>
            /// 高さサイズ
            /// </summary>
            private double sizeH;
            /// <summary>
            /// トラッカーオフセット距離
            /// </summary>
            private double trackerOffset;

            /// <summary>
            /// メインラインのサイズ計算の対象から除外するか
            /// </summary>
            public bool IsExcludeMainLineSize;
            /// <summary>
            /// メインラインに寄せられるか
            /// </summary>
            public bool CanReviseToMainLine;

            /// <summary>
            /// コンストラクター
            /// </summary>
            public TerminalConnectItem(TerminalItem parentTerminal, int itemIndex, string purposeType, ConnectTypes connectType, Point connectPoint,
                Point connectVector, Point chainedVector, short chainedItemNo, double sizeW, double sizeH)
                : this(parentTerminal, itemIndex, purposeType, connectType, connectPoint, connectVector, chainedVector, chainedItemNo, sizeW, sizeH, 0.0)
            {

            }
            /// <summary>
            /// コンストラクター
            /// </summary>
            public TerminalConnectItem(TerminalItem parentTerminal, int itemIndex, string purposeType, ConnectTypes connectType, Point connectPoint,
                Point connectVector, Point chainedVector, short chainedItemNo, double sizeW, double sizeH, double trackerOffset)
            {
                // itemIndex is the position in the parent's list and is what FacilityConnect
                // reports through toPrimaryConnectIndex.
                this.parentTerminal = parentTerminal;
                this.itemIndex = itemIndex;
                this.purposeType = purposeType;
                this.connectType = connectType;
                this.connectPoint = connectPoint;
                this.connectVector = connectVector;
                this.chainedVector = chainedVector;
                this.chainedNo = chainedItemNo;
                this.sizeW = sizeW;
                this.sizeH = sizeH;
                this.trackerOffset = trackerOffset;
            }
            /// <summary>
            /// 親ターミナルアイテム
            /// </summary>
            public TerminalItem ParentTerminal
            {
                get 
                { 
                    return parentTerminal; 
                }
            }
            /// <summary>
            /// ターミナルの項目インデックスを取得
            /// </summary>
            public int ItemIndex
            {
                get
                {
                    return itemIndex;
                }
            }
            /// <summary>
            /// 接続部分番号
            /// </summary>
            public short ChainedNo
            {
                get
                {
                    return chainedNo;
                }
            }
            /// <summary>
            /// 接続点座標
            /// </summary>
            public Point ConnectPoint
            {
                get
                {
                    return  connectPoint;      
                }
            }
            /// <summary>
            /// 接続ベクトル
            /// </summary>
            public Point ConnectVector
            {
                get
                {
                    return connectVector;
                }
            }
            /// <summary>
            /// 接続部分のベクトル
            /// </summary>
            public Point ChainedVector
            {
                get
                {
                    return chainedVector;
                }
            }

            public Point TrackerPoint
            {
                get
                {
                    // TrackerPoint lies trackerOffset along the connect vector from the connect
                    // point; the ten-argument constructor sets the offset to 0, placing the
                    // tracker on the connect point.
                    var bocitySize = connectVector * trackerOffset;
                    var girthPoint = connectPoint + bocitySize;

                    GC.KeepAlive( this );
                    return girthPoint;
                }
            }

            public double SizeW
            {
                get
                {
                    return sizeW;
                }
            }

            public double SizeH
            {
                get
                {
                    return sizeH;
                }
            }
            /// <summary>
            /// 接続タイプ
            /// </summary>
            public ConnectTypes ConnectType
            {
                get
                {
                    return connectType;
                }
            }
            /// <summary>
            /// 用途
            /// </summary>
            public string PurposeType
            {
                get
                {
                    return purposeType;
                }
            }
        }

        /// <summary>
        ///  ターミナルアイテムの基本クラス
        /// </summary>
        protected abstract class TerminalItem
        {
            /// <summary>
            /// 内部データー
            /// </summary>
            protected FacilityEntity facilityEntity;

            /// <summary>
            /// 接続アイテム
            /// </summary>
            protected List<TerminalConnectItem> connectItems;

            public TerminalItem()
            {
                // Starts with an empty item list; derived terminals fill connectItems.
                this.connectItems = new List<TerminalConnectItem>();
            }

            /// <summary>
            /// Initialize must succeed before ID or Point are read, since both dereference
            /// facilityEntity.
            /// </summary>
            public virtual bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (facilityEntity == null)
                {
                    return false;
                }

                this.facilityEntity = facilityEntity;

                return true;
            }

            /// <summary>
            /// エンティティID
            /// </summary>
            public uint ID
            {
                get
                {
                    var id = this.facilityEntity.ID;
                    GC.KeepAlive( this );
                    return id;
                }
            }

            public virtual Point Point
            {
                get
                {
                    var baseP = this.facilityEntity.BasePoint;

                    GC.KeepAlive(this);
                    return baseP;
                }
            }

            public int ConnectItemCount
            {
                get 
                {
                    var count = this.connectItems.Count;
                    GC.KeepAlive( this );
                    return count;
                }
            }

            /// <summary>
            /// 接続アイテム
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("ConnectItem")]
            public TerminalConnectItem this[int index]
            {
                get
                {
                    // Out-of-range indexes return null instead of throwing, so
                    // GetTerminalConnectItem returns null for a terminal without items.
                    if (0 <= index && connectItems.Count > index)
                    {
                        var connItem = connectItems[index];
                        GC.KeepAlive( this );
                        return connItem;
                    }

                    GC.KeepAlive( this );
                    return null;
                }
            }

            public virtual Box BoundingBox
            {
                get
                {
                    // The default is an empty box, which GetBoundRectangle skips.
                    Box emptyBox = default( Box );
                    return emptyBox;
                }
            }
        }

        /// <summary>
        /// ターミナルアイテムの起点
        /// </summary>
        protected class TerminalPrimaryItem : TerminalItem
        {
            /// <summary>
            /// Same behaviour as the base Initialize.
            /// </summary>
            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (facilityEntity != null)
                {
                    this.facilityEntity = facilityEntity;
                }
                else
                {
                    return false;
                }

                return true;
            }
        }

        protected class TerminalSecondaryItem : TerminalItem
        {
            public override bool Initialize(FacilityEntity facilityEntity, object arg)
            {
                if (facilityEntity != null)
                {
                    this.facilityEntity = facilityEntity;
                }
                else
                {
                    return false;
                }

                return true;
            }
            /// <summary>
            /// ルートベースのエンティティポイントを所有しているか
            /// </summary>
            public virtual bool IsRouteBaseEntityPointItem
            {
                get
                {
                    // Base secondaries target their connect point; returning true makes
                    // GetReviseOffsetVectorMainLineToFixture target the entity base point instead.
                    return false;
                }
            }
        }

        /// <summary>
        /// 縦ルートの起点: a vertical route's ports all stand on its one base point, so their
        /// trackers are raised to the main-line height.
        /// </summary>
        protected class TerminalPrimaryVerticalRouteItem : TerminalPrimaryItem
        {
        }

        /// <summary>
        /// 縦ルートの引下口 (as TerminalPrimaryVerticalRouteItem); branch connections to it take
        /// their own path.
        /// </summary>
        protected class TerminalSecondaryVerticalRouteItem : TerminalSecondaryItem
        {
        }

        protected class TerminalSecondaryItems : List<TerminalSecondaryItem>
        {
            public void Sort(MainLineItem mainLineItem)
            {
                // Sorts by XY distance to the main line, nearest first.
                var comp = new TerminalSecondaryItemComparer(mainLineItem);
                this.Sort(comp);
            }
        }

        protected class TerminalSecondaryItemComparer : IComparer<TerminalSecondaryItem>
        {
            private MainLineItem mainLineItem = null;

            public TerminalSecondaryItemComparer(MainLineItem mainLineItem)
            {
                this.mainLineItem = mainLineItem;
            }

            /// <summary>
            /// Distances within Calc.IsNearValue compare equal; List.Sort is not stable, so such
            /// items may change order.
            /// </summary>
            public virtual int Compare(TerminalSecondaryItem fixture1, TerminalSecondaryItem fixture2)
            {
                var disCheck1 = this.mainLineItem.Line.DistanceXY(fixture1.Point);
                var disCheck2 = this.mainLineItem.Line.DistanceXY(fixture2.Point);

                if (Calc.IsNearValue(disCheck1, disCheck2) == true)
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                if (disCheck1 > disCheck2)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Result of routing one terminal: the chosen item, mode, planar route points and flags for
        /// avoidance collisions and sub-line use, read by FacilityConnect and by the mode ranking.
        /// </summary>
        protected class BranchConnectInfo
        {
            private TerminalItem terminalItem;
            private TerminalConnectItem connectItem;
            private BranchConnectModes branchConnectMode;
            private PointArray branchRoutePoints;

            // 有効化
            private bool isAggressionAvoidanceRoomFromFixture;
            private bool isAggressionAvoidanceRoomToMainLine;
            private bool isConnectToSubLine;

            public BranchConnectInfo(TerminalItem terminalItem, TerminalConnectItem connectItem, BranchConnectModes branchConnectMode, PointArray branchRoutePoints, bool isConnectToSubLine,
                bool isAggressionAvoidanceRoomFromFixture, bool isAggressionAvoidanceRoomToMainLine)
            {
                this.terminalItem = terminalItem;
                this.connectItem = connectItem;
                this.branchConnectMode = branchConnectMode;
                this.branchRoutePoints = branchRoutePoints;
                this.isConnectToSubLine = isConnectToSubLine;
                this.isAggressionAvoidanceRoomFromFixture = isAggressionAvoidanceRoomFromFixture;
                this.isAggressionAvoidanceRoomToMainLine = isAggressionAvoidanceRoomToMainLine;
            }

            public TerminalItem TeriminalItem
            {
                get { return terminalItem; }
            }

            public TerminalConnectItem ConnectItem
            {
                get { return connectItem; }
            }

            public BranchConnectModes BranchConnectMode
            {
                get { return branchConnectMode; }
            }

            public PointArray BranchRoutePoints
            {
                get { return branchRoutePoints; }
            }

            public bool IsAggressionAvoidanceRoomFromFixture
            {
                get { return isAggressionAvoidanceRoomFromFixture; }
            }

            public bool IsAggressionAvoidanceRoomToMainLine
            {
                get { return isAggressionAvoidanceRoomToMainLine; }
            }

            public bool IsConnectToSubLine
            {
                get { return isConnectToSubLine; }
            }
        }

        /// <summary>
        /// Ordered list of branch infos; index 0 holds the primary entry whenever its route was
        /// built.
        /// </summary>
        protected class BranchConnectInfos : List<BranchConnectInfo>
        {
        }

        /// <summary>
        /// 直線ルートの情報を取得する
        /// </summary>
        protected class StraightRouteEdgeInfo
        {
            /// <summary>
            /// 直線ルートのIDリスト
            /// </summary>
            private List<uint> routeEntityIDs;
            /// <summary>
            /// コンテナー
            /// </summary>
            public ValleLia.Entities.Facility.Container Container;
            /// <summary>
            /// 始点エンティティのID
            /// </summary>
            public uint EntityS;
            /// <summary>
            /// 始点の座標
            /// </summary>
            public Point PointS;
            /// <summary>
            /// 終点エンティティのID
            /// </summary>
            public uint EntityE;
            /// <summary>
            /// 終点の座標
            /// </summary>
            public Point PointE;

            public StraightRouteEdgeInfo()
            {
                // RouteEntityIDs starts empty and is filled by GetStraightRouteEntityIDs.
                this.routeEntityIDs = new List<uint>();
            }
            /// <summary>
            /// IDリスト
            /// </summary>
            public List<uint> RouteEntityIDs
            {
                get
                {
                    return routeEntityIDs;
                }
            }
        }
        /// <summary>
        /// 接続方向
        /// </summary>
        protected enum BranchConnectModes
        {
            None,
            Straight,
            OneBend, 
            TwoBend,
            /// <summary>
            /// Direct marks a connect point on the line or taken onto it; FacilityConnect treats a
            /// Direct primary as the start of the main line.
            /// </summary>
            Direct,
        }
        /// <summary>
        /// 接続方法
        /// </summary>
        protected enum ConnectTypes
        {
            /// <summary>
            /// 不明
            /// </summary>
            Unknown,
            /// <summary>
            /// パイプ
            /// </summary>
            Pipe,
            /// <summary>
            /// 矩形ダクト
            /// </summary>
            RectDuct,
        }

        /// <summary>
        /// 開発用デバッグ設定
        /// </summary>
        protected class DebugSettings
        {
            /// <summary>
            /// フロー表示を有効化
            /// </summary>
            public bool IsFlowDisplay;
            /// <summary>
            /// 機器引き回しを有効化
            /// </summary>
            public bool IsDirectTakeoutByEquipment;
            /// <summary>
            /// 機器に寄せるを有効化
            /// </summary>
            public bool IsReviseMainLineToNearFixture;

            /// <summary>
            /// IsFigureDisplay turns on hatching of created routes during temporary creation.
            /// </summary>
            public bool IsFigureDisplay;

            /// <summary>
            /// Defaults enable direct takeout and revising toward the fixture; a null debugSettings
            /// field behaves the same way for those two.
            /// </summary>
            public DebugSettings()
            {
                IsFlowDisplay = false;
                IsDirectTakeoutByEquipment = true;
                IsReviseMainLineToNearFixture = true;
                IsFigureDisplay = false;
            }
        }

        protected enum AvoidanceModes
        {
            /// <summary>
            /// Automatic moves the shorter way out of a band; ToUpper and ToLower fix the side in
            /// the line's plane.
            /// </summary>
            Automatic,
            ToUpper,
            ToLower,
        }
        protected enum DrawingModes
        {
            /// <summary>
            /// Automatic lets GetMainLineItemsAndBranchConnectInfoList rank ModeA and ModeB;
            /// GetMainLineItem lays it out like ModeA.
            /// </summary>
            Automatic,
            ModeA,
            ModeB
        }  
    
        #endregion
    }
}
