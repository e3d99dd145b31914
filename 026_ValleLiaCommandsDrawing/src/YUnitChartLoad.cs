/*
 * Builds unit-chart layouts from a saved drawing. It loads a temporary drawing file, merges its
 * entities into the current document, and groups them into unit-chart and assembly systems. For
 * each system it copies the "Template" layout, clones the system's pipes and joints into the slot
 * viewports, adds labels and dimensions, and fills the template's "**"-tagged texts, including a
 * parts table that can run over several pages through ResumeInfo and SetText's Overflow result.
 * The fields layoutID, loadDatabase and loadEntities carry state between the methods. OnStart has
 * to run LoadFile before any search, and it deletes the loaded originals only after every layout
 * is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using DrawingLayer = ValleLia.Drawing.Layer;
using DrawingLayout = ValleLia.Drawing.Layout;
using DrawingViewport = ValleLia.Drawing.Viewport;
using Layer = ValleLia.Entities.Drawing.Layer;
using Layout = ValleLia.Entities.Drawing.Layout;
using Point = ValleLia.Math.Point;
using Size = ValleLia.Entities.FacilityItems.Size;
using Text = ValleLia.Entities.General.Text;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Line = ValleLia.Math.Line;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ユニット図の読込み、複製ツール
    /// </summary>
    public class YUnitChartLoad : YFabricateCommand
    {
        #region オーバーライド関数

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public YUnitChartLoad()
        {
            // Maps a spec name (a node's inner text) to the integer in its Weld attribute. The map
            // is filled once here and kept for the whole life of the command, so later lookups
            // need no further file reads.
            this.weldDic = new Dictionary<string, int>();

            // 仕様表設定ファイルを読み込み
            XmlLoader loader = new XmlLoader("SpecList.xml");
            // The XPath picks the Construction node whose Kind attribute is 配管用. If the node is
            // missing or has no children, weldDic stays empty and the command carries on without
            // weld categories.
            XmlNode constNode = loader.GetNode(@"//root:Construction[attribute::Kind=""配管用""]"); // 配管用の仕様
            if (constNode != null && constNode.ChildNodes != null)
            {
                // Every child of the spec node is a candidate entry; only the filters below decide
                // whether it is stored.
                foreach (XmlNode wNode in constNode.ChildNodes)
                {
                    // Comment nodes have no Attributes collection to index, so they are skipped
                    // before the Weld attribute is read.
                    if (wNode.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }

                    // Only children that carry a Weld attribute are stored. The indexer assigns
                    // rather than adds, so a repeated inner text keeps the last value. For
                    // example, two nodes "X" with Weld 1 and then Weld 2 leave weldDic["X"] = 2.
                    if (wNode.Attributes["Weld"] != null)
                    {
                        this.weldDic[wNode.InnerText] = StringConvert.ToInt32(wNode.Attributes["Weld"].InnerText);
                    }
                }
            }

            // GC.KeepAlive(this) only keeps the instance reachable up to this point and changes no
            // state; the same call recurs throughout this class.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドの初期化
        /// </summary>
        /// <param name="cmd">cmd[0]:命令文字列　cmd[1]:派生命令文字列</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択図形</param>
        /// <returns>処理継続の可否</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 選択図形のクリア
            selectEntity.Clear();

            // args[1] equal to "NoSave" sets noSave, which makes OnStart skip both the automatic
            // Doc.SaveDocument before CommandEnd and the Doc.Purge after it. The length check lets
            // short argument arrays pass without indexing errors.
            if (args.Length > 1 && args[1] == "NoSave")
            {
                // 図面を保存しない
                this.noSave = true;
            }

            // args[2], when present and non-null, names an XML temp file. CompositeProc appends
            // the old-to-new entity ID table to it, and OnStart later reads per-entity export
            // properties back from the same file.
            if (args.Length > 2 && args[2] != null)
            {
                // 外部ID情報などを出力するための一時ファイル名
                this.xmlTempFileName = args[2];
            }

            // Always returns true, so the command always goes on to OnStart; the selection has
            // already been cleared whatever the arguments were.
            return true;
        }

        /// <summary>
        /// コマンドの開始
        /// </summary>
        public override void OnStart()
        {
            // LoadFile must run before everything else. It loads and composites the saved drawing
            // and sets loadDatabase and the loadEntities field, which the rest of OnStart reads.
            // On failure an error is shown, the command ends, and no layout is built.
            if (LoadFile() != true)
            {
                // Reached when the temp drawing is missing, fails CompositeLoad, or throws while
                // loading; LoadDatabase returns null in all three cases.
                Application.Message.Error("保存したユニット図の図面を開くことができませんでした。");
                CommandEnd();
                return;
            }

            // The layout named exactly "Template" supplies the paper size, viewports and "**"
            // placeholder texts that are copied for every generated page, so building cannot start
            // without it.
            Layout templateLayout = GetTemplateLayout();
            if (templateLayout == null)
            {
                Application.Message.Error("テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。");
                CommandEnd();
                return;
            }

            // Buffering brackets the two FindEntities passes that build the system collections. It
            // ends before the hide updates, which work on the collections rather than on the
            // document.
            BeginBufferingOfEntities();

            // ユーザー部品の表示
            string key = "UnitChart.UserPartsDisplay";
            // This setting lives in the loaded drawing, not the application, and defaults to true.
            // It is passed to both collections and decides whether user parts are grouped into
            // systems.
            bool userPartsDisplay = loadDatabase.Settings.GetBoolean(key, true);

            // 図形を作成する系統を取得
            YSystematics systematics = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.UnitChartNo);
            // The first collection groups by unit-chart numbering and the second by assembly-chart
            // numbering. Both receive the same full entity set, so one entity can appear in a
            // system of each kind.
            systematics.Add(FindEntities(), true, userPartsDisplay); // 図形のみを対象とする

            YSystematics groupSystematics = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.AssemblyChartNo);
            // The assembly collection is built from the same entity set with the same user-part
            // flag, so the two collections differ only in their numbering type.
            groupSystematics.Add(FindEntities(), true, userPartsDisplay);

            EndBufferingOfEntities();
            // UpdateUnitChartHide marks joints that should not be drawn. The two
            // UpdateUnitChartHidePacking calls that follow then un-hide a flange or packing that
            // stands alone in its container, so a lone fitting is never lost from the chart.
            systematics.UpdateUnitChartHide();
            groupSystematics.UpdateUnitChartHide();
            UpdateUnitChartHidePacking(systematics);
            UpdateUnitChartHidePacking(groupSystematics);

            // 系統順序を作成
            Dictionary<string, string> orders = new Dictionary<string, string>();
            // The order list is read from "UnitChart.Systematics.Count" and then
            // "UnitChart.Systematics.0", ".1" and so on. Each name is both key and value, so the
            // dictionary acts as a set. Only systems in this set get pages below; for example,
            // Count 2 with entries "A" and "B" gives {A, B}.
            key = "UnitChart.Systematics.Count";
            int orderCount = loadDatabase.Settings.GetInt32(key, 0);

            // A count of 0 (the default when the key is missing) leaves orders empty, which means
            // no unit-chart system passes the ContainsKey test in the page loop.
            for (int i = 0; i < orderCount; i++)
            {
                // A missing entry yields the empty string, which becomes an empty-name key in the
                // set.
                string def = "";
                key = "UnitChart.Systematics." + i;
                string order = loadDatabase.Settings.GetString(key, def);
                orders[order] = order;
            }

            // 組図系統順序を作成
            Dictionary<string, string> groupOrders = new Dictionary<string, string>();
            // Same scheme for assembly systems, using the "UnitChart.GroupSystematics" keys. The
            // resulting set filters the second pass of the page loop.
            key = "UnitChart.GroupSystematics.Count";
            orderCount = loadDatabase.Settings.GetInt32(key, 0);

            for (int i = 0; i < orderCount; i++)
            {
                string def = "";
                key = "UnitChart.GroupSystematics." + i;
                string order = loadDatabase.Settings.GetString(key, def);
                groupOrders[order] = order;
            }

            // 重複系統をまとめる
            key = "UnitChart.Overlap";
            // When overlap merging is on (the default), UpdateSystematicOverlap folds systems
            // together using each order set. The merged names later surface through
            // OverlapSystematicNames in layout names and through NameWithOverlap in the "**系統名"
            // text.
            if (loadDatabase.Settings.GetBoolean(key, true) == true)
            {
                systematics.UpdateSystematicOverlap(orders);
                groupSystematics.UpdateSystematicOverlap(groupOrders);
            }

            // Each system's WeldDB is computed here, before SetText reads it for the "**溶接DB"
            // placeholder. GetDB also fills each numbered pipe row's Welds list and, through
            // SetFablicateDB, its other method lists, which the row texts use later.
            foreach (YSystematic systematic in systematics.SystematicsDic.Values)
            {
                systematic.WeldDB = this.GetDB(systematic);
            }

            // Assembly systems get the same weld totals and row method lists through GetDB.
            foreach (YSystematic g in groupSystematics.SystematicsDic.Values)
            {
                g.WeldDB = this.GetDB(g);
            }

            // 作図設定
            key = "UnitChart.NumberText";
            // Six drawing toggles are read from the loaded drawing, all defaulting to true.
            // CreateSystematicNoText consults them when deciding which labels and dimensions to
            // add to each cloned system.
            this.createNumberText = loadDatabase.Settings.GetBoolean(key, true);
            key = "UnitChart.Measure";
            this.createMeasure = loadDatabase.Settings.GetBoolean(key, true);
            key = "UnitChart.Valve";
            this.createValveText = loadDatabase.Settings.GetBoolean(key, true);
            key = "UnitChart.Joint";
            this.createJointText = loadDatabase.Settings.GetBoolean(key, true);
            key = "UnitChart.Flange";
            this.createFlangeText = loadDatabase.Settings.GetBoolean(key, true);
            key = "UnitChart.Packing";
            this.createPackingText = loadDatabase.Settings.GetBoolean(key, true);

            // 表示順序設定
            SystematicOrder order1 = null;
            // The first SystematicOrder entity in the document is used; any others are ignored.
            DbEntities entities = FindEntities(typeof(SystematicOrder));
            if (entities != null && entities.Count > 0)
            {
                foreach (var entity in entities.Values)
                {
                    order1 = (SystematicOrder)entity;
                    break;
                }
            }

            // With no SystematicOrder in the document, a new one is created so that GetOrder below
            // always has an object to call.
            if (order1 == null)
            {
                order1 = (SystematicOrder)CreateEntity(typeof(SystematicOrder));
            }

            key = "UnitChart.IsListMode";

            // In list mode (default true), both collections are sorted by the order entity's
            // stored order for the given dictionary keys; otherwise each collection uses Sort's
            // default ordering. The sorted order is the order in which SystematicNames yields
            // systems in the page loop.
            if (loadDatabase.Settings.GetBoolean(key, true) == true)
            {
                string groupDicKey = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.AssemblyChartNo);
                string bomDicKey = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BomNo);
                string unitDicKey = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.UnitChartNo);

                // Unit systems sort with the unit key as the primary key; assembly systems pass
                // the group key in both of the first two positions.
                YSystematics.Sort(systematics, order1.GetOrder(unitDicKey, groupDicKey, bomDicKey));
                YSystematics.Sort(groupSystematics, order1.GetOrder(groupDicKey, groupDicKey, bomDicKey));
            }
            else
            {
                YSystematics.Sort(systematics);
                YSystematics.Sort(groupSystematics);
            }

            // Holds the first layout created so it can be shown at the end. It stays 0 when
            // nothing is built.
            uint systematicLayoutID = 0;
            // Fallback viewport name, used when the template layout has no viewport that
            // GetViewport matches for slot 0.
            string templateName = "Template";

            // With chartNo 0, GetViewport returns the template viewports named "Template" or
            // "Template1". The first one's name becomes templateName.
            List<Viewport> templateVewpors = this.GetViewport(templateLayout.ID, 0);
            if (templateVewpors != null && templateVewpors.Count > 0)
            {
                templateName = templateVewpors[0].Name;
            }

            // Every composited entity that owns a private viewport is pointed at the viewport name
            // ToViewportName derives from templateName. Entities that do not implement
            // IPrivateViewport are left unchanged.
            foreach (DbEntity de in this.loadEntities.Values)
            {
                IPrivateViewport pView = de as IPrivateViewport;
                if (pView == null)
                {
                    continue;
                }

                pView.SetViewportName(ToViewportName(templateName));
            }

            key = "UnitChartRowHeight";
            // rowHeight (default 6) is the vertical step between table rows in SetText. Each
            // written row moves heightOffset down by this amount.
            this.rowHeight = Settings.GetDouble(key, 6);
            // chartCount is the highest N among the "**系統名N" texts in the document. It decides how
            // many systems share one layout before a new copy of the template is made.
            this.chartCount = this.GetUnitChartCount();

            Dictionary<uint, ExportProperty> propertyDic = null;

            // When an XML temp file was named, its exported properties are read into a dictionary
            // keyed by new entity IDs. The file is deleted once read, unless the
            // UnitChartEntityIDs debug flag keeps it.
            if (!string.IsNullOrEmpty(this.xmlTempFileName))
            {
                propertyDic = this.GetExportProperties(this.xmlTempFileName);
                if (propertyDic != null && Application.get_Debug("UnitChartEntityIDs") != true)
                {
                    // 一時ファイルを削除する
                    Application.Temporary.DeleteFile(this.xmlTempFileName);
                }
            }

            // 系統が1つもない場合はエラー
            if (systematics.SystematicsDic.Count + groupSystematics.SystematicsDic.Count == 0)
            {
                // Neither collection has a system, so no layout is made. The cleanup below
                // (closing the loaded drawing, deleting originals, saving) still runs.
                Application.Message.Error("ユニット図を作成する系統がありません。");
            }
            else
            {
                // The body runs exactly twice. With ki = 2 it handles unit-chart systems and their
                // orders; at the bottom, groupSystematics and groupOrders are swapped in, so ki =
                // 1 runs the same code for assembly systems.
                for (uint ki = 2; ki > 0; ki--)
                {
                    // An empty collection skips its pass entirely, including the final placeholder
                    // cleanup for that pass.
                    if (systematics.SystematicsDic.Count > 0)
                    {
                        // chartNo is the slot within the current layout, from 0 to chartCount-1,
                        // and newLayoutID is the layout being filled. Both reset at the start of
                        // each pass, so unit and assembly systems never share a layout.
                        int chartNo = 0;
                        uint newLayoutID = 0;

                        // Systems come in their sorted order. Consecutive systems fill the slots
                        // of one layout until chartCount slots are used.
                        foreach (string systematicName in systematics.SystematicNames)
                        {
                            // Systems missing from the order set are skipped entirely and get no
                            // page.
                            if (orders.ContainsKey(systematicName))
                            {
                                // ResumeInfo is fresh for each system and carries that system's
                                // table progress across continuation slots.
                                ResumeInfo info = new ResumeInfo();
                                info.IsResume = false;
                                info.IsFirstSystematicsPerPage = false;
                                // pageCount counts layouts this system has spilled onto. It only
                                // feeds the "(n)" suffix in new layout names.
                                int pageCount = 0;

                                // Each pass of the loop fills one slot. The loop repeats while
                                // SetText reports Overflow, so the rest of the table continues in
                                // the next slot, on a new layout if needed.
                                do
                                {
                                    // Slot 0 means a new layout must be copied from the template
                                    // before anything is drawn.
                                    if (chartNo == 0)
                                    {
                                        // ページごとの作成開始
                                        string n = "";
                                        // From the second layout of a system on, each name gets
                                        // "(n)". For example, system "A" merged with "B" on its
                                        // third layout is named "A(3)、B(3)", since pageCount is
                                        // then 2.
                                        if (pageCount > 0)
                                        {
                                            // 連続ページはページ数をネーミング
                                            n = string.Format("({0})", pageCount + 1);
                                        }

                                        // The base name is the system's own name plus the page
                                        // suffix; overlapped system names are appended after it.
                                        string newLayoutName = systematics.SystematicsDic[systematicName].Name + n;

                                        // Every merged system name is appended with "、" and the
                                        // same page suffix.
                                        foreach (string oName in systematics.SystematicsDic[systematicName].OverlapSystematicNames)
                                        {
                                            newLayoutName += "、";
                                            newLayoutName += oName + n;
                                        }

                                        // CopyLayout clones the template layout together with its
                                        // viewports, frame and placeholder texts, and returns the
                                        // new layout's ID.
                                        newLayoutID = CopyLayout(templateLayout, newLayoutName);
                                        // Marking the system as first on the page lets SetText
                                        // fill the "**管材" placeholder from this system's first
                                        // printed pipe.
                                        info.IsFirstSystematicsPerPage = true;             //ページの最初の系統
                                    }
                                    else if (info.IsResume == false)
                                    {
                                        // レイアウト名に系統名を追加
                                        if (FindEntity(newLayoutID) is Layout layout)
                                        {
                                            // A later system on the same layout appends its name,
                                            // including overlaps, to the layout name. This is
                                            // skipped while resuming, because the system's name is
                                            // already there.
                                            layout.Name += "、" + systematics.SystematicsDic[systematicName].NameWithOverlap;
                                        }

                                        // Only the system that opened the layout fills "**管材";
                                        // later systems on the page do not.
                                        info.IsFirstSystematicsPerPage = false;
                                    }

                                    // For a new system the row counters and names reset.
                                    // CopyEntities then clones the system's pipes and joints into
                                    // this slot's viewports and adds their labels and dimensions.
                                    if (info.IsResume == false)
                                    {
                                        // 新規系統によるユニット図作成
                                        info.JointSums = 0;
                                        // Pipes counts pipe rows already printed; SetText uses it
                                        // to skip them on continuation pages.
                                        info.Pipes = 0;
                                        // Empty names let SetText capture the first pipe and joint
                                        // names for "**管材" and "**継手".
                                        info.PipeName = string.Empty;
                                        info.JointName = string.Empty;

                                        // Copying happens only once per system. Continuation slots
                                        // reuse the drawing already placed and show only the
                                        // remaining table rows.
                                        CopyEntities(newLayoutID, systematics.SystematicsDic[systematicName], chartNo);
                                    }
                                    else
                                    {
                                        // 再開時は作成済みのビューポートを削除する
                                        List<Viewport> viewports = this.GetViewport(newLayoutID, chartNo);
                                        // While resuming, this slot's template viewports are
                                        // deleted, so the continuation slot shows only table rows
                                        // and no second copy of the drawing.
                                        if (viewports != null)
                                        {
                                            foreach (Viewport v in viewports)
                                            {
                                                v.Delete();
                                            }
                                        }
                                    }

                                    // SetText fills this slot's tagged texts and table rows.
                                    // Overflow means rows remained after the
                                    // UnitChartBlockRowCount limit was reached, so the do-while
                                    // repeats with IsResume set.
                                    if (this.SetText(newLayoutID, systematics.SystematicsDic[systematicName], chartNo, info, propertyDic) == SetTextCode.Overflow)
                                    {
                                        // 1ページ分作りきれなかったので続行する
                                        info.IsResume = true;
                                    }
                                    else
                                    {
                                        // Normal and NoOperation both end this system's loop.
                                        info.IsResume = false;
                                    }

                                    // アクティブレイアウトID取得
                                    if (systematicLayoutID == 0)
                                    {
                                        // The first layout ever built is remembered, so the final
                                        // SelectLayout shows it.
                                        systematicLayoutID = newLayoutID;
                                    }

                                    // Moves to the next slot. When the slots run out, leftover
                                    // placeholders are deleted from the finished layout and the
                                    // next slot starts a new one. For example, chartCount 2 gives
                                    // slots 0 and 1, then a fresh layout.
                                    chartNo++;
                                    // When chartCount is 0 (the document has no "**系統名" texts),
                                    // this test is true after every slot, so each slot gets its
                                    // own layout.
                                    if (chartNo >= this.chartCount)
                                    {
                                        chartNo = 0;

                                        // 作図済みのテキストをすべて削除
                                        this.DeleteFormatText(newLayoutID);

                                        pageCount++; //ページ数を追加
                                    }
                                }
                                while (info.IsResume);
                            }
                        }

                        // 作図済みテキストを削除（空レイアウトが残ってしまった場合対策）
                        this.DeleteFormatText(newLayoutID);
                    }

                    // 組図系統
                    systematics = groupSystematics;
                    // Together with the assignment just above, this switches the second pass to
                    // assembly systems and their order set. The variables keep those values after
                    // the loop.
                    orders = groupOrders;
                }
            }

            // The loaded drawing is closed only after every page is built, because SetText reads
            // its settings for document names and extra fields.
            loadDatabase.Close();
            // The template layout's tab is hidden, not deleted, so the template stays in the
            // document for later runs.
            templateLayout.TabHide = true;

            // ロードした図面の管要素を削除
            this.DeleteOriginalFacilityEntity();

            // Pending updates are flushed after the loaded originals are deleted, so only the
            // generated copies remain when the layout is selected.
            this.FlushUpdateEntities();

            // 作成したレイアウトを表示する
            this.SelectLayout(systematicLayoutID);

            // バージョン情報を保存
            string versionKey = "Application.Version";
            // Stores the running application's version text. CompositeProc reads the same key from
            // a loaded drawing to decide which parts-subset conversions to apply.
            Settings.set_String(versionKey, Application.Info.VersionText);

            // 自動で図面を保存して終了する
            if (this.noSave != true)
            {
                // Unless "NoSave" was passed, the document is saved before the command ends and
                // purged after it.
                string saveCommand = "Doc.SaveDocument";
                Application.MainForm.OnCommand(saveCommand);
            }

            CommandEnd();

            // ワーキング図面のパージ
            if (this.noSave != true)
            {
                string purgeCommand = "Doc.Purge";
                Application.MainForm.OnCommand(purgeCommand);
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region コールバック関数

        /// <summary>
        /// 図形を検索するコールバック
        /// </summary>
        /// <param name="entity">検索対象図形</param>
        /// <returns>検索条件に合致している場合 true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindEntitiesCallback(DbEntity entity)
        {
            // Matches any CommonEntity whose LayoutID equals the layoutID field. Callers set that
            // field just before FindEntities, so the field serves as the search parameter. Objects
            // that are not CommonEntity never match.
            CommonEntity commonEntity = entity as CommonEntity;
            if (commonEntity != null)
            {
                uint layoutID = this.layoutID;
                // Only an exact layout ID match counts; for example, texts on other slots of the
                // same layout match too, because slots share the layout.
                return commonEntity.LayoutID == layoutID;
            }

            return false;
        }

        /// <summary>
        /// ビューポートの検索
        /// </summary>
        /// <param name="entity">図形</param>
        /// <returns>検索条件に合致している場合 true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindViewportEntitiesCallback(DbEntity entity)
        {
            // Like FindEntitiesCallback, but only Viewport entities on the layout in the layoutID
            // field match. GetViewport relies on this to list a layout's viewports.
            Viewport viewport = entity as Viewport;
            if (viewport != null)
            {
                uint layoutID = this.layoutID;
                return viewport.LayoutID == layoutID;
            }

            return false;
        }

        /// <summary>
        /// ビューポートの名前で検索
        /// </summary>
        /// <param name="entity">図形</param>
        /// <returns>検索条件に合致している場合 true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindViewportEntitiesCallback2(DbEntity entity)
        {
            Viewport viewport = entity as Viewport;
            if (viewport != null)
            {
                string name = this.viewportName;
                if (viewport.Name == name)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// レイアウトを複製する
        /// </summary>
        /// <param name="templateLayout">複製するレイアウト</param>
        /// <param name="newLayoutName">作成後のレイアウト名称</param>
        /// <returns>複製したレイアウトのID</returns>
        private uint CopyLayout(Layout templateLayout, string newLayoutName)
        {
            // Stays default (0 x 0) when the template is null; in that case no layout is created
            // and 0 is returned.
            SizeF paperSize = default(SizeF);

            if (templateLayout != null)
            {
                paperSize.Height = templateLayout.PaperHeight;
                paperSize.Width = templateLayout.PaperWidth;

                // CreateEntity(template) clones the layout. Name, paper size and tab visibility
                // are then overwritten, so the copy is visible even though the template may be
                // hidden.
                Layout newLayout = (Layout)CreateEntity(templateLayout);
                newLayout.Name = newLayoutName;
                newLayout.PaperSize = paperSize;
                newLayout.TabHide = false;

                // The drawing-side layout lists the template's viewports. Each viewport entity
                // found is rebuilt on the new layout, property by property.
                DrawingLayout drawingLayout = this.Layouts[templateLayout.ID];

                // ビューポートの作成（すべてのビューポートを複製する）
                foreach (DrawingViewport drawingViewport in drawingLayout.ViewportList.List)
                {
                    // List items without a matching Viewport entity are skipped, so the copy may
                    // have fewer viewports than the list.
                    Viewport viewport = this.FindEntity(drawingViewport.ID) as Viewport;
                    if (viewport != null)
                    {
                        // A fresh Viewport entity is created rather than cloned, so every setting
                        // below is copied explicitly. The name is kept, which lets GetViewport
                        // find "Template"/"TemplateN" on the copy.
                        Viewport v = (Viewport)CreateEntity(typeof(Viewport));
                        v.LayoutID = newLayout.ID;
                        v.Name = viewport.Name;
                        v.Scale = viewport.Scale;

                        View view = viewport.View;
                        v.View = view;

                        RectangleF range = viewport.Range;
                        v.Range = range;

                        v.MarginLeft = viewport.MarginLeft;
                        v.MarginTop = viewport.MarginTop;
                        v.MarginRight = viewport.MarginRight;
                        v.MarginBottom = viewport.MarginBottom;

                        Point offset = viewport.Offset;
                        v.Offset = offset;

                        // The sort number is one greater than the largest in the template layout's
                        // list at the time of the call.
                        v.SortNo = drawingLayout.ViewportList.GetMaximumSortNo() + 1;

                        v.EnabledGrid = viewport.EnabledGrid;
                        v.GridPitchPaperMode = viewport.GridPitchPaperMode;
                        v.GridPitch = viewport.GridPitch;
                        Point gridOrigin = viewport.GridOrigin;
                        v.GridOrigin = gridOrigin;
                        v.EnabledPlanBasePoint = viewport.EnabledPlanBasePoint;
                        v.EnabledFloorHeightLine = viewport.EnabledFloorHeightLine;
                        v.ReferenceViewportNames = viewport.ReferenceViewportNames;

                        v.LayerMask = viewport.LayerMask;
                        v.ExternalLayerMask = viewport.ExternalLayerMask;
                        v.Clip = viewport.Clip;
                        v.HideEntityIDs = viewport.HideEntityIDs;
                        v.ShowEntityIDs = viewport.ShowEntityIDs;
                        v.Lock = viewport.Lock;
                        v.FloorMask = viewport.FloorMask;
                        v.ExternalFloorMask = viewport.ExternalFloorMask;

                        v.EnablePrint = viewport.EnablePrint;
                        v.FramePenColor = viewport.FramePenColor;
                        v.FramePenWidth = viewport.FramePenWidth;
                        v.FramePenPattern = viewport.FramePenPattern;

                        v.EnableViewportNamePrint = viewport.EnableViewportNamePrint;
                        v.ViewportNamePrint = viewport.ViewportNamePrint;
                        v.ViewportNamePosition = viewport.ViewportNamePosition;
                        v.ViewportNameColor = viewport.ViewportNameColor;
                        v.ViewportNameFontName = viewport.ViewportNameFontName;
                        v.ViewportNameSize = viewport.ViewportNameSize;
                        v.ViewportNameFontRatio = viewport.ViewportNameFontRatio;
                        v.ViewportNameBold = viewport.ViewportNameBold;
                        v.ViewportNameItalic = viewport.ViewportNameItalic;
                        v.ViewportNameDecoration = viewport.ViewportNameDecoration;
                        v.ViewportNameMargin = viewport.ViewportNameMargin;
                        // The hidden-line setting comes from the application settings rather than
                        // from the template viewport.
                        v.SetAutoHiddenLineFromSettings();
                    }
                }

                // テンプレートレイアウトのエンティティを検索
                this.layoutID = templateLayout.ID;
                // With layoutID set to the template's ID, sourceEntities holds every CommonEntity
                // on the template, including its frame and "**" placeholder texts.
                DbEntities sourceEntities = this.FindEntities(new FindEntitiesCallback(this.FindEntitiesCallback));

                // グループの検索
                UInt32Collection groupIDs = new UInt32Collection();
                // Groups referenced by those entities are collected without duplicates and added
                // to the copy set, so the clones keep their grouping once group IDs are remapped.
                foreach (var src in sourceEntities.Values)
                {
                    Entity entity = src as Entity;
                    if (entity != null && entity.GroupID > 0)
                    {
                        if (!groupIDs.Contains(entity.GroupID))
                        {
                            groupIDs.Add(entity.GroupID);
                        }
                    }
                }

                foreach (uint groupID in groupIDs)
                {
                    // A group ID with no Group entity behind it is ignored.
                    Group group = this.FindEntity(groupID) as Group;
                    if (group != null)
                    {
                        sourceEntities.Add(group);
                    }
                }

                // 中継テーブルの作成
                ReplacedInformation replacedInfo = new ReplacedInformation();
                // For the copy, layers are reused, groups and layout IDs are remapped with the new
                // layout as default, and private viewport bindings are kept, so the frame and
                // placeholders land on the new page.
                replacedInfo.ReplaceLayer = false;                           // 作成済み階層の置き換えなし
                replacedInfo.ReplaceGroup = true;                            // 作成済のグループを置換える
                replacedInfo.ReplaceLayout = true;                           // レイアウトIDを置換える
                replacedInfo.ReplacePrivateViewport = false;                 // プライベートビューポートは置き換えない
                replacedInfo.DefaultLayout = newLayout.ID;                // 基準レイアウト

                // エンティティの複製
                this.CreateEntities(sourceEntities, replacedInfo);

                // レイアウトの表示順を作成
                this.InsertLayoutOrder(templateLayout.ID, newLayout.ID);

                // 表示順の変更を画面に反映
                this.SelectLayout(newLayout.ID);

                // The ID is returned to OnStart, which uses it for all slots on this page.
                uint newLayoutID = newLayout.ID;

                GC.KeepAlive(this);

                return newLayoutID;
            }

            GC.KeepAlive(this);

            // Reached only for a null template.
            return 0;
        }

        /// <summary>
        /// テキストストリングを置き換え作成
        /// </summary>
        /// <param name="newLayoutID">作図対象のレイアウト</param>
        /// <param name="systematic">出力系統</param>
        /// <param name="chartNo">現在作成中のユニット図番号</param>
        /// <param name="resumeInfo">再開用の情報</param>
        /// <param name="propertyDic">プロパティをセットするDictionary</param>
        /// <returns>処理結果</returns>
        private SetTextCode SetText(uint newLayoutID, YSystematic systematic, int chartNo, ResumeInfo resumeInfo, Dictionary<uint, ExportProperty> propertyDic)
        {
            // A null system yields NoOperation, which the page loop treats like Normal and does
            // not resume.
            if (systematic == null)
            {
                return SetTextCode.NoOperation;
            }

            // Tags in slot 0 have no suffix; slot k > 0 uses k+1. For example, slot 1 matches
            // "**系統名2" and "**No2", while slot 0 matches "**系統名" and "**No".
            string number = "";
            if (chartNo > 0)
            {
                number = (chartNo + 1).ToString(); // No1ページは番号表記なし
            }

            // 文字列と管情報の置換え
            this.layoutID = newLayoutID;
            // Searches the whole layout, so the placeholders of every slot are visible here. The
            // number suffix is what limits processing to this slot.
            DbEntities sourceEntities = this.FindEntities(new FindEntitiesCallback(this.FindEntitiesCallback));
            if (sourceEntities != null && sourceEntities.Count != 0)
            {
                // Row template texts for this slot are collected here. They are never changed
                // themselves; each becomes the model for one clone per table row.
                List<Text> packingTexts = new List<Text>();

                // The "***" prefix length (3) is stripped from a tag to build a settings key. For
                // example, "***Title" looks up "UnitChart.Title".
                string packingTag = "***";
                int packingTagLen = packingTag.Length;
                // True when joint rows remain for this page; it lets the method totals below
                // include joint values.
                bool IsJoint = false;

                // 継手一覧の作成
                List<JointSum> sumPack = this.GetJointCount(systematic);

                //2ページ目以降は残数のみ
                if (sumPack != null)
                {
                    // GetJointCount rebuilds the full list on every call. The joints already
                    // printed on earlier pages (JointSums) are removed from the front; for
                    // example, with 12 joints and 5 printed, rows 6 to 12 remain.
                    int rs = resumeInfo.JointSums;
                    if (rs > 0)
                    {
                        sumPack.RemoveRange(0, rs);
                    }

                    // An empty remainder means this page has only pipe rows.
                    IsJoint = (sumPack.Count > 0); //継手の個数
                }

                // Collects every Text on the layout starting with "**". SetPropertyText clones
                // from these when an exported property key matches.
                DbEntities texts = new DbEntities();
                {
                    foreach (DbEntity src in sourceEntities.Values)
                    {
                        if (src.GetType() != typeof(Text))
                        {
                            continue;
                        }

                        Text text = (Text)src;
                        if (text.StringFormat.StartsWith("**") == true)
                        {
                            texts.Add(text);
                        }
                    }
                }

                // Property substitution is active only when the XML supplied properties and there
                // are candidate texts; the regex is built only in that case.
                bool isProperty = propertyDic != null && propertyDic.Count > 0 && texts.Count > 0;
                System.Text.RegularExpressions.Regex regex = null;

                // プロパティ[]を含んでる場合
                if (isProperty)
                {
                    regex = new System.Text.RegularExpressions.Regex(PropertyKeyPattern);
                }

                // Main placeholder pass: each "**" text is either replaced in place, collected as
                // a row template, or left for DeleteFormatText.
                foreach (DbEntity entity in sourceEntities.Values)
                {
                    if (entity.GetType() != typeof(Text))
                    {
                        continue;
                    }

                    Text t = (Text)entity;
                    // Only texts beginning with "**" are processed; "***" texts pass the first
                    // test as well.
                    if (!(t.StringFormat.StartsWith("**") == true) && !(t.StringFormat.StartsWith("***") == true))
                    {
                        continue;
                    }

                    // The drawing name, date and once-per-template properties are filled only in
                    // slot 0. Those placeholders exist once per layout.
                    if (chartNo == 0)
                    {
                        // 図面名
                        if (t.StringFormat == "**図面名" && this.loadDatabase != null)
                        {
                            // Reads the document name from the loaded drawing's settings. The
                            // fallback "**" leaves a placeholder, which DeleteFormatText later
                            // removes.
                            string docKey = "UnitChart.DocumentName";
                            t.StringFormat = this.loadDatabase.Settings.GetString(docKey, "**");
                            continue;
                        }

                        // 日付
                        if (t.StringFormat == "**日付")
                        {
                            // Today's date as year, month and day with kanji separators and no
                            // zero padding.
                            t.StringFormat = DateTime.Today.ToString("yyyy年M月d日");
                            continue;
                        }

                        // **[プロパティ]を置換え
                        if (this.IsOncePropertyForTemplate(t.StringFormat))
                        {
                            // Without exported properties, once-per-template tags are left as they
                            // are and deleted later with the other placeholders.
                            if (!isProperty)
                            {
                                continue;
                            }

                            string[] match = null;
                            // The regex captures two parts of the tag. A tag that does not parse
                            // is left as it is.
                            if (!this.TryGetPropertyNameFormat(regex, t.StringFormat, ref match))
                            {
                                continue;
                            }

                            // Rebuilds the lookup key as "**[a][b]" from the two captures. The
                            // first entity in propertyDic's enumeration that holds this key
                            // supplies the value.
                            string propKey = "**[" + match[1] + "]" + "[" + match[2] + "]";
                            foreach (uint id in propertyDic.Keys)
                            {
                                string propValue = null;
                                if (!propertyDic[id].Properties.TryGetValue(propKey, out propValue))
                                {
                                    continue;
                                }

                                t.StringFormat = propValue;
                                break;
                            }
                        }
                    }

                    // The slot's system-name tag gets the name including overlaps, on every page
                    // including continuation pages.
                    if (t.StringFormat == "**系統名" + number)
                    {
                        t.StringFormat = systematic.NameWithOverlap;
                    }
                    else
                    {
                        double dTemp;

                        // Aggregate tags are filled only on a system's first page. On continuation
                        // pages they stay as placeholders and are deleted when the layout wraps or
                        // at the end.
                        if (resumeInfo.IsResume != true)
                        {
                            // The weld total comes from GetDB. A total of zero leaves the
                            // placeholder in place.
                            if (t.StringFormat == "**溶接DB" + number)
                            {
                                dTemp = systematic.WeldDB;
                                if (dTemp == 0)
                                {
                                    continue;
                                }

                                t.StringFormat = dTemp.ToString();
                                continue;
                            }
                            else if (t.StringFormat == "**フレアDB" + number)
                            {
                                // Flare total = the system's flare sum plus every remaining
                                // joint's flare values; dTemp is passed by reference through both.
                                // For example, a system sum of 4 and joints with [2] and [1] show
                                // "7". If neither source reports data, the tag stays.
                                dTemp = 0;
                                bool b1 = systematic.GetFlareSum(ref dTemp);
                                bool b2 = false;

                                if (IsJoint)
                                {
                                    // 配管用継手の取得
                                    b2 = this.GetJointFabricateValueALL("MethodFlare", sumPack, ref dTemp);
                                }

                                if (b1 == false && b2 == false)
                                {
                                    continue;
                                }

                                t.StringFormat = dTemp.ToString();
                                continue;
                            }
                            else if (t.StringFormat == "**グルービングDB" + number)
                            {
                                // Grooving total, built the same way as flare: the system sum plus
                                // the joint values, shown only if either source has data.
                                dTemp = 0;
                                bool b1 = systematic.GetGroovingSum(ref dTemp);
                                bool b2 = false;

                                if (IsJoint)
                                {
                                    // 配管用継手の取得
                                    b2 = this.GetJointFabricateValueALL("MethodGrooving", sumPack, ref dTemp);
                                }

                                if (b1 == false && b2 == false)
                                {
                                    continue;
                                }

                                t.StringFormat = dTemp.ToString();
                                continue;
                            }
                            else if (t.StringFormat == "**拡管DB" + number)
                            {
                                // Expansion total, the same system-plus-joints rule.
                                dTemp = 0;
                                bool b1 = systematic.GetExpansionSum(ref dTemp);
                                bool b2 = false;

                                if (IsJoint)
                                {
                                    // 配管用継手の取得
                                    b2 = this.GetJointFabricateValueALL("MethodExpansion", sumPack, ref dTemp);
                                }

                                if (b1 == false && b2 == false)
                                {
                                    continue;
                                }

                                t.StringFormat = dTemp.ToString();
                                continue;
                            }
                            else if (t.StringFormat == "**ネジDB" + number)
                            {
                                // Threaded-joint total, the same system-plus-joints rule.
                                dTemp = 0;
                                bool b1 = systematic.GetClincherSum(ref dTemp);
                                bool b2 = false;

                                if (IsJoint)
                                {
                                    // 配管用継手の取得
                                    b2 = this.GetJointFabricateValueALL("MethodClincher", sumPack, ref dTemp);
                                }

                                if (b1 == false && b2 == false)
                                {
                                    continue;
                                }

                                t.StringFormat = dTemp.ToString();
                                continue;
                            }
                            else if (t.StringFormat == "**バーリングDB" + number)
                            {
                                // Burring total, the same system-plus-joints rule.
                                dTemp = 0;
                                bool b1 = systematic.GetBurringSum(ref dTemp);
                                bool b2 = false;

                                if (IsJoint)
                                {
                                    // 配管用継手の取得
                                    b2 = this.GetJointFabricateValueALL("MethodBurring", sumPack, ref dTemp);
                                }

                                if (b1 == false && b2 == false)
                                {
                                    continue;
                                }

                                t.StringFormat = dTemp.ToString();
                                continue;
                            }
                            else if (t.StringFormat == "**ベンドDB" + number)
                            {
                                // Bend total, the same rule. Bend rows built in GetJointCount have
                                // keys that no entity's FullID matches, so they add no bend values
                                // here.
                                dTemp = 0;
                                bool b1 = systematic.GetBendSum(ref dTemp);
                                bool b2 = false;

                                if (IsJoint)
                                {
                                    // 配管用継手の取得
                                    b2 = this.GetJointFabricateValueALL("MethodBend", sumPack, ref dTemp);
                                }

                                if (b1 == false && b2 == false)
                                {
                                    continue;
                                }

                                t.StringFormat = dTemp.ToString();
                                continue;
                            }
                            else if (t.StringFormat == "**重複数" + number)
                            {
                                // The overlap count is written as "×N" only when more than one
                                // system was merged. Otherwise the tag is left and removed later.
                                if (systematic.OverlapCount > 1)
                                {
                                    t.StringFormat = "×" + systematic.OverlapCount;
                                }

                                continue;
                            }
                        }

                        // Column tags for this slot become row templates. They are never replaced
                        // in place; one clone per row gets the row's value.
                        if (t.StringFormat == "**No" + number
                            || t.StringFormat == "**単品名" + number
                            || t.StringFormat == "**略号" + number
                            || t.StringFormat == "**サイズ" + number
                            || t.StringFormat == "**長さ" + number
                            || t.StringFormat == "**個数" + number
                            || t.StringFormat == "**仕様・寸法" + number
                            || t.StringFormat == "**重量" + number
                            || t.StringFormat == "**備考" + number
                            || t.StringFormat == "**溶接" + number
                            || t.StringFormat == "**フレア" + number
                            || t.StringFormat == "**グルービング" + number
                            || t.StringFormat == "**ベンド" + number
                            || t.StringFormat == "**拡管" + number
                            || t.StringFormat == "**ネジ" + number
                            || t.StringFormat == "**バーリング" + number)
                        {
                            // 行の文字列として追加
                            packingTexts.Add(t);
                        }
                        else
                        {
                            // 図面の設定値で置換える
                            if (this.loadDatabase == null || t.StringFormat.Length <= packingTagLen)
                            {
                                // Any other tag longer than three characters is looked up in the
                                // loaded drawing's settings under "UnitChart." plus the text after
                                // its first three characters. A missing key leaves the tag.
                                continue;
                            }

                            string key = "UnitChart." + t.StringFormat.Substring(packingTagLen);
                            if (!this.loadDatabase.Settings.ContainsKey(key))
                            {
                                continue;
                            }

                            t.StringFormat = this.loadDatabase.Settings.GetString(key, "***");
                        }
                    }
                }

                // heightOffset starts at 0 and falls by rowHeight per row, so row k sits
                // k*rowHeight below the template. For example, with rowHeight 6 the third row is
                // at -12.
                double heightOffset = 0;
                double totalWeight = 0;
                double pipWeight = 0;

                // jCount1 counts the rows written on this page. i1 is the row limit from
                // UnitChartBlockRowCount; 0 means no limit, because inputCount must be positive
                // before the limit applies.
                int jCount1 = 0;

                int i1;
                string rowKey = "UnitChartBlockRowCount";
                i1 = this.Settings.GetInt32(rowKey, 0);

                // Stays Normal unless a row is reached after the limit is full.
                var setTextCode = SetTextCode.Normal;
                bool isTextOver = false;

                // 行数
                long inputCount = i1;

                if (sumPack != null && sumPack.Count > 0)
                {
                    // 継手の行
                    foreach (JointSum js in sumPack)
                    {
                        //五行でページに収める場合はここから
                        if (Application.Info.AcademicOption && resumeInfo.JointSums > 7)
                        {
                            isTextOver = true;
                            break;
                        }

                        // The first real joint met (IsJoint) gives the name for the "**継手"
                        // placeholder.
                        if (js.Joint.IsJoint() && string.IsNullOrEmpty(resumeInfo.JointName))
                        {
                            resumeInfo.JointName = js.Joint.JointName;
                        }

                        // Joint weights add to the total only on the first page. This runs before
                        // the limit test, so weights still add after the page is full.
                        if (resumeInfo.IsResume != true)
                        {
                            // 継手重量の加算
                            totalWeight = Calc.RoundUp(js.Joint.Weight * js.Count, 2) + totalWeight;
                        }

                        // 行の数が設定数(レイアウトごと)になったら次レイアウトへ
                        if (inputCount > 0 && jCount1 == i1)
                        {
                            setTextCode = SetTextCode.Overflow;

                            if (resumeInfo.IsResume)
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (propertyDic != null && propertyDic.Count > 0 && texts != null && texts.Count > 0)
                            {
                                // Property texts for this joint are placed at the same row offset
                                // as its table row.
                                this.SetPropertyText(js.Joint.ID, propertyDic, texts, number, heightOffset);
                            }

                            // 行を追加
                            foreach (Text st in packingTexts)
                            {
                                // Joint rows leave the No and 備考 columns blank.
                                if (st.StringFormat == "**No" + number)
                                {
                                    continue;
                                }
                                else if (st.StringFormat == "**備考" + number)
                                {
                                    continue;
                                }

                                // Each template is cloned, moved down by heightOffset, and then
                                // given the joint's value. A column with no branch for joints,
                                // such as "**長さ", keeps its raw tag, which DeleteFormatText
                                // removes later.
                                Text text = (Text)this.CreateEntity(st);

                                // 配置位置
                                Point point = st.BasePoint;
                                point.Y = point.Y + heightOffset;
                                text.BasePoint = point;

                                if (text.StringFormat == "**単品名" + number)
                                {
                                    // 器具
                                    text.StringFormat = js.Joint.JointName;
                                }
                                else if (text.StringFormat == "**略号" + number)
                                {
                                    // 略号
                                    text.StringFormat = js.Joint.Code;
                                }
                                else if (text.StringFormat == "**仕様・寸法" + number)
                                {
                                    // 仕様・寸法
                                    text.StringFormat = js.Joint.Code;
                                }
                                else if (text.StringFormat == "**サイズ" + number)
                                {
                                    // サイズ
                                    text.StringFormat = js.Joint.SizeWithUnit;
                                }
                                else if (text.StringFormat == "**個数" + number)
                                {
                                    // 個数
                                    text.StringFormat = js.Count.ToString();
                                }
                                else if (text.StringFormat == "**重量" + number)
                                {
                                    // 重量
                                    double dTemp;
                                    // Row weight is unit weight times count, passed through
                                    // Calc.RoundUp with 2 digits and shown with exactly two
                                    // decimals.
                                    dTemp = Calc.RoundUp(js.Joint.Weight * js.Count, 2);
                                    text.StringFormat = dTemp.ToString("0.00");
                                }
                                else if (text.StringFormat == "**溶接" + number)
                                {
                                    // 溶接ＤＢ
                                    text.StringFormat = GetJointFabricateValue("MethodWeld", js);
                                }
                                else if (text.StringFormat == "**フレア" + number)
                                {
                                    // フレアＤＢ
                                    text.StringFormat = GetJointFabricateValue("MethodFlare", js);
                                }
                                else if (text.StringFormat == "**グルービング" + number)
                                {
                                    // グルービングDB
                                    text.StringFormat = GetJointFabricateValue("MethodGrooving", js);
                                }
                                else if (text.StringFormat == "**拡管" + number)
                                {
                                    // 拡管DB
                                    text.StringFormat = GetJointFabricateValue("MethodExpansion", js);
                                }
                                else if (text.StringFormat == "**ネジ" + number)
                                {
                                    // ネジＤＢ
                                    text.StringFormat = GetJointFabricateValue("MethodClincher", js);
                                }
                                else if (text.StringFormat == "**バーリング" + number)
                                {
                                    // バーリングＤＢ
                                    text.StringFormat = GetJointFabricateValue("MethodBurring", js);
                                }
                                else if (text.StringFormat == "**ベンド" + number)
                                {
                                    // ベンドＤＢ
                                    text.StringFormat = GetJointFabricateValue("MethodBend", js);
                                }
                            }

                            // The next row goes one rowHeight lower.
                            heightOffset = heightOffset - this.rowHeight;

                            jCount1++;
                            // JointSums counts across pages, so a continuation page knows how many
                            // joints to drop.
                            resumeInfo.JointSums++;
                        }
                    }
                }

                string key1 = "Fabricate.Length.Digits";
                // With Fabricate.Length.Digits 0, lengths show as whole numbers; otherwise with
                // one decimal. For example, 1234.56 shows as "1,235" or "1,234.6".
                int digits = Application.Settings.GetInt32(key1, 0);

                // 作成済みの管の数
                int pipCount = resumeInfo.Pipes;

                if (!isTextOver)
                {
                    // 管の行
                    foreach (YSystematicPipe yp in systematic.Pipes)
                    {
                        //五行でページに収める場合はここから
                        if (Application.Info.AcademicOption && resumeInfo.Pipes + resumeInfo.JointSums > 7)
                        {
                            break;
                        }

                        // Pipe rows with a negative number are never printed and do not count
                        // toward skipping.
                        if (yp.Number >= 0)
                        {
                            if (pipCount > 0)
                            {
                                // 作成済みの管は飛ばす
                                pipCount--;
                            }
                            else
                            {
                                // On a page this system opened, the first pipe printed gives the
                                // name for "**管材".
                                if (resumeInfo.IsFirstSystematicsPerPage && string.IsNullOrEmpty(resumeInfo.PipeName))
                                {
                                    resumeInfo.PipeName = yp.Data.Pipe.Name;
                                }

                                // Weights add only on a first page. Nipples count toward the total
                                // weight but not toward the pipe weight.
                                if (resumeInfo.IsResume != true)
                                {
                                    // 加算処理
                                    double count = yp.Count;
                                    double wTemp = Calc.RoundUp(yp.Data.Pipe.WeightKg * count, 2);
                                    totalWeight = wTemp + totalWeight;
                                    if (yp.IsNipple() == false)
                                    {
                                        pipWeight = wTemp + pipWeight;
                                    }
                                }

                                // Same page-limit rule as for joints: on the first page the loop
                                // keeps summing weights after the page is full; on a continuation
                                // page it stops.
                                if (inputCount > 0 && jCount1 == i1)
                                {
                                    // 行の数が設定数になったら次レイアウトへ
                                    setTextCode = SetTextCode.Overflow;
                                    if (resumeInfo.IsResume)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // Property texts for this pipe are placed at the row's offset.
                                    if (propertyDic != null && propertyDic.Count > 0 && texts != null && texts.Count > 0)
                                    {
                                        this.SetPropertyText(yp.Data.Pipe.ID, propertyDic, texts, number, heightOffset);
                                    }

                                    // 行を追加
                                    foreach (Text st in packingTexts)
                                    {
                                        Text text = (Text)this.CreateEntity(st);

                                        Point point = st.BasePoint;
                                        point.Y = point.Y + heightOffset;
                                        text.BasePoint = point;

                                        // Pipe rows show their system number, which joint rows
                                        // leave blank.
                                        if (text.StringFormat == "**No" + number)
                                        {
                                            // No
                                            short nTemp = yp.Number;
                                            text.StringFormat = nTemp.ToString();
                                        }
                                        else if (text.StringFormat == "**単品名" + number)
                                        {
                                            // 器具
                                            text.StringFormat = yp.Data.Pipe.Name;
                                        }
                                        else if (text.StringFormat == "**略号" + number)
                                        {
                                            // 略号
                                            text.StringFormat = yp.Data.Pipe.Code;
                                        }
                                        else if (text.StringFormat == "**仕様・寸法" + number)
                                        {
                                            // 仕様・寸法
                                            if (!yp.IsNipple())
                                            {
                                                if (Application.Info.AcademicOption)
                                                {
                                                    text.StringFormat = "×××";
                                                }
                                                else if (digits == 0)
                                                {
                                                    double pipeLengthDL = yp.Data.Pipe.LengthRealLines;
                                                    text.StringFormat = pipeLengthDL.ToString("#,##0");
                                                }
                                                else
                                                {
                                                    double pipeLengthDL = yp.Data.Pipe.LengthRealLines;
                                                    text.StringFormat = pipeLengthDL.ToString("#,##0.0");
                                                }
                                            }
                                            else
                                            {
                                                text.StringFormat = yp.Data.Pipe.Code;
                                            }
                                        }
                                        else if (text.StringFormat == "**サイズ" + number)
                                        {
                                            // サイズ
                                            text.StringFormat = yp.Data.Pipe.SizeWithUnit;
                                        }
                                        else if (text.StringFormat == "**長さ" + number)
                                        {
                                            // 長さ
                                            if (!yp.IsNipple())
                                            {
                                                if (Application.Info.AcademicOption)
                                                {
                                                    text.StringFormat = "×××";
                                                }
                                                else
                                                {
                                                    if (digits == 0)
                                                    {
                                                        double pipeLengthDL = yp.Data.Pipe.LengthRealLines;
                                                        text.StringFormat = pipeLengthDL.ToString("#,##0");
                                                    }
                                                    else
                                                    {
                                                        double pipeLengthDL = yp.Data.Pipe.LengthRealLines;
                                                        text.StringFormat = pipeLengthDL.ToString("#,##0.0");
                                                    }
                                                }
                                            }
                                        }
                                        else if (text.StringFormat == "**個数" + number)
                                        {
                                            // 個数
                                            int a = yp.Count;
                                            text.StringFormat = a.ToString();
                                        }
                                        else if (text.StringFormat == "**重量" + number)
                                        {
                                            // 重量
                                            double count = yp.Count;
                                            double dTemp;
                                            dTemp = Calc.RoundUp(yp.Data.Pipe.WeightKg * count, 2);
                                            text.StringFormat = dTemp.ToString("0.00");
                                        }
                                        else if (text.StringFormat == "**備考" + number)
                                        {
                                            // 備考
                                            text.StringFormat = yp.Note;
                                        }
                                        else if (text.StringFormat == "**溶接" + number)
                                        {
                                            // 溶接
                                            text.StringFormat = yp.WeldText;
                                        }
                                        else if (text.StringFormat == "**フレア" + number)
                                        {
                                            // フレア
                                            text.StringFormat = yp.FlareText;
                                        }
                                        else if (text.StringFormat == "**グルービング" + number)
                                        {
                                            // グルービング
                                            text.StringFormat = yp.GroovingText;
                                        }
                                        else if (text.StringFormat == "**拡管" + number)
                                        {
                                            // 拡管
                                            text.StringFormat = yp.ExpansionText;
                                        }
                                        else if (text.StringFormat == "**ネジ" + number)
                                        {
                                            // ネジ
                                            text.StringFormat = yp.ClincherText;
                                        }
                                        else if (text.StringFormat == "**バーリング" + number)
                                        {
                                            // バーリング
                                            text.StringFormat = yp.BurringText;
                                        }
                                        else if (text.StringFormat == "**ベンド" + number)
                                        {
                                            // ベンド
                                            text.StringFormat = yp.BendText;
                                        }
                                    }

                                    // The next row goes one rowHeight lower.
                                    heightOffset = heightOffset - this.rowHeight;

                                    jCount1++;
                                    // Pipes counts across pages, so the next continuation page
                                    // knows how many numbered pipes to skip.
                                    resumeInfo.Pipes++;
                                }
                            }
                        }
                    }
                }

                // 合計、管材・継手名称
                foreach (DbEntity entity in sourceEntities.Values)
                {
                    if (entity.GetType() != typeof(Text))
                    {
                        continue;
                    }

                    Text t = (Text)entity;
                    double dTemp;

                    if (resumeInfo.IsResume != true)
                    {
                        // totalWeight covers joints and pipes, including rows summed after the
                        // page filled, so the page shows the whole system's weight.
                        if (t.StringFormat == "**総重量" + number)
                        {
                            // 総重量
                            dTemp = Calc.RoundUp(totalWeight, 2);
                            t.StringFormat = dTemp.ToString("0.00");
                            continue;
                        }
                        else if (t.StringFormat == "**配管重量" + number)
                        {
                            // 配管重量
                            dTemp = Calc.RoundUp(pipWeight, 2);
                            t.StringFormat = dTemp.ToString("0.00");
                            continue;
                        }
                    }

                    if (resumeInfo.IsFirstSystematicsPerPage && t.StringFormat == "**管材" && !string.IsNullOrEmpty(resumeInfo.PipeName))
                    {
                        t.StringFormat = resumeInfo.PipeName;
                        continue;
                    }

                    // The joint name is filled on every page it applies to; unlike "**管材", it does
                    // not need the system to open the page.
                    if (t.StringFormat == "**継手" && !string.IsNullOrEmpty(resumeInfo.JointName))
                    {
                        t.StringFormat = resumeInfo.JointName;
                    }
                }

                GC.KeepAlive(this);

                // Overflow sends the caller into another slot with IsResume set; Normal ends the
                // system.
                return setTextCode;
            }

            GC.KeepAlive(this);

            return SetTextCode.NoOperation;
        }

        /// <summary>
        /// プロパティの文字列を、配管のプロパティ値で置き換え作成
        /// </summary>
        /// <param name="entityID">継手ID</param>
        /// <param name="propertyDic">継手ID対プロパティのDictionary</param>
        /// <param name="texts">テキスト図形</param>
        /// <param name="chartStr">現在の図面番号</param>
        /// <param name="heightOffset">行位置の下へオフセット</param>
        private void SetPropertyText(uint entityID, Dictionary<uint, ExportProperty> propertyDic, DbEntities texts, string chartStr
            , double heightOffset)
        {
            // With no candidate texts there is nothing to clone.
            if (texts.Count == 0)
            {
                GC.KeepAlive(this);

                return;
            }

            ExportProperty property = new ExportProperty();
            // An entity without exported properties adds no property texts to its row.
            if (!propertyDic.TryGetValue(entityID, out property))
            {
                GC.KeepAlive(this);

                return;
            }

            // 行追加
            foreach (Text st in texts)
            {
                string propValue = null;
                foreach (string propKey in property.Properties.Keys)
                {
                    if (this.IsOncePropertyForTemplate(propKey))
                    {
                        continue;
                    }

                    if (propKey + chartStr != st.StringFormat)
                    {
                        continue;
                    }

                    propValue = property.Properties[propKey];
                    break;
                }

                // A template with no matching property is skipped and produces no clone.
                if (propValue == null)
                {
                    continue;
                }

                Text text = (Text)this.CreateEntity(st);
                text.StringFormat = propValue;

                Point point = st.BasePoint;
                point.Y = point.Y + heightOffset;
                text.BasePoint = point;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列の削除
        /// </summary>
        /// <param name="newLayoutID">作図済みのレイアウトID</param>
        private void DeleteFormatText(uint newLayoutID)
        {
            // 置換え用文字列を削除
            this.layoutID = newLayoutID;
            // Finds everything on the layout. Texts that are empty or still start with "**"
            // (placeholders never filled and row templates) are removed.
            DbEntities dbEntities = this.FindEntities(new FindEntitiesCallback(this.FindEntitiesCallback));
            int i;

            // Deletions are collected first and run after the enumeration has finished.
            List<Entity> removeItems = new List<Entity>();

            foreach (var de in dbEntities.Values)
            {
                Entity entity = de as Entity;
                if (entity.GetType() != typeof(Text))
                {
                    continue;
                }

                Text text = (Text)entity;
                if (string.IsNullOrEmpty(text.StringFormat)
                    || text.StringFormat.StartsWith("**") == true
                    || text.StringFormat.StartsWith("***") == true)
                {
                    removeItems.Add(entity);
                }
            }

            i = 0;
            if (0 < removeItems.Count)
            {
                do
                {
                    removeItems[i].Delete();
                    i++;
                }
                while (i < removeItems.Count);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 製品数、器具数の取得
        /// </summary>
        /// <param name="systematic">系統</param>
        /// <returns>製品数、器具数リスト</returns>
        private List<JointSum> GetJointCount(YSystematic systematic)
        {
            // ignore holds pipe IDs and every joint ID already counted, so each physical joint is
            // counted once. hideIDs holds joints marked hidden on the chart.
            List<uint> ignore = new List<uint>(); // 集計から外すIDコレクション
            Dictionary<uint, uint> hideIDs = new Dictionary<uint, uint>(); // 非表示の継手ID
            // j groups the counts by part identity (PartsID.FullID), so identical parts share one
            // table row.
            Dictionary<string, JointSum> j = new Dictionary<string, JointSum>();

            // 管を除外する
            foreach (YSystematicPipe yp in systematic.Pipes)
            {
                foreach (YFabricateData ypd in yp.IDs.Values)
                {
                    if (ypd.Pipe != null && ypd.Pipe.ID > 0)
                    {
                        ignore.Add(ypd.Pipe.ID);
                    }

                    // 非表示の継手を除外
                    if (ypd.NextJoint.HideUnitChart == true)
                    {
                        uint t = ypd.NextJoint.ID;
                        hideIDs[ypd.NextJoint.ID] = t;
                    }

                    if (ypd.BeforeJoint.HideUnitChart == true)
                    {
                        uint t = ypd.BeforeJoint.ID;
                        hideIDs[ypd.BeforeJoint.ID] = t;
                    }

                    if (ypd.NextJoint.OverJoints != null && ypd.NextJoint.OverJoints.Count > 0)
                    {
                        int i2 = 0;
                        if (0 < ypd.NextJoint.OverJoints.Count)
                        {
                            do
                            {
                                if (ypd.NextJoint.OverJoints[i2].HideUnitChart == true)
                                {
                                    uint t = ypd.NextJoint.OverJoints[i2].ID;
                                    hideIDs[ypd.NextJoint.OverJoints[i2].ID] = t;
                                }

                                i2++;
                            }
                            while (i2 < ypd.NextJoint.OverJoints.Count);
                        }
                    }

                    if (ypd.BeforeJoint.OverJoints != null && ypd.BeforeJoint.OverJoints.Count > 0)
                    {
                        int i3 = 0;
                        if (0 < ypd.BeforeJoint.OverJoints.Count)
                        {
                            do
                            {
                                if (ypd.BeforeJoint.OverJoints[i3].HideUnitChart == true)
                                {
                                    uint t = ypd.BeforeJoint.OverJoints[i3].ID;
                                    hideIDs[ypd.BeforeJoint.OverJoints[i3].ID] = t;
                                }

                                i3++;
                            }
                            while (i3 < ypd.BeforeJoint.OverJoints.Count);
                        }
                    }
                }
            }

            // Second pass: joints at the start (BeforeJoint) and end (NextJoint) of each pipe are
            // counted per part. For example, two elbows of the same part at the ends of different
            // pipes make one JointSum with Count 2.
            foreach (YSystematicPipe irp in systematic.Pipes)
            {
                foreach (YFabricateData ypd in irp.IDs.Values)
                {
                    // Start joints are counted for every pipe row; end joints only for rows with
                    // Number >= 0.
                    if (ypd.BeforeJoint != null) // 始点のジャンクションからの集計
                    {
                        YFabricateJoint fAdj = ypd.BeforeJoint;
                        FacilityEntity rfe = this.FindEntity(fAdj.ID) as FacilityEntity;
                        if (rfe != null)
                        {
                            string s = rfe.PartsID.FullID;
                            // 継手名・管サイズ
                            if (!ignore.Contains(ypd.BeforeJoint.ID) && !hideIDs.ContainsKey(ypd.BeforeJoint.ID))
                            {
                                // The first occurrence creates a JointSum, whose Count starts at
                                // 1; later occurrences increment it.
                                if (j.ContainsKey(s))
                                {
                                    j[s].Count++;
                                }
                                else
                                {
                                    JointSum jSum = new JointSum(fAdj);
                                    j[s] = jSum;
                                }

                                if (!ignore.Contains(ypd.BeforeJoint.ID))
                                {
                                    ignore.Add(ypd.BeforeJoint.ID);
                                }
                            }
                        }

                        // Follow joints are counted unless already in ignore; hideIDs is not
                        // consulted for them.
                        if (ypd.BeforeJoint.FollowJoints != null && ypd.BeforeJoint.FollowJoints.Count > 0)
                        {
                            foreach (YFabricateJoint yfab in ypd.BeforeJoint.FollowJoints)
                            {
                                if (ignore.Contains(yfab.ID))
                                {
                                    continue;
                                }

                                FacilityEntity fe = this.FindEntity(yfab.ID) as FacilityEntity;
                                if (fe != null)
                                {
                                    string s = fe.PartsID.FullID;
                                    // 継手名・管サイズ
                                    if (j.ContainsKey(s))
                                    {
                                        j[s].Count++;
                                    }
                                    else
                                    {
                                        JointSum jSum = new JointSum(yfab);
                                        j[s] = jSum;
                                    }

                                    ignore.Add(yfab.ID);
                                }
                            }
                        }

                        // Over-joints are counted unless already counted or hidden.
                        if (ypd.BeforeJoint.OverJoints != null && ypd.BeforeJoint.OverJoints.Count > 0)
                        {
                            foreach (YFabricateJoint yfab in ypd.BeforeJoint.OverJoints)
                            {
                                if (!ignore.Contains(yfab.ID) && !hideIDs.ContainsKey(yfab.ID))
                                {
                                    FacilityEntity fe = this.FindEntity(yfab.ID) as FacilityEntity;
                                    if (fe != null)
                                    {
                                        string s = fe.PartsID.FullID;
                                        // 継手名・管サイズ
                                        if (j.ContainsKey(s))
                                        {
                                            j[s].Count++;
                                        }
                                        else
                                        {
                                            JointSum jSum = new JointSum(yfab);
                                            j[s] = jSum;
                                        }

                                        ignore.Add(yfab.ID);
                                    }
                                }
                            }
                        }
                    }

                    // End joints of unnumbered pipe rows are not counted here.
                    if (irp.Number >= 0 && ypd.NextJoint != null) // 終点のジャンクションからの集計
                    {
                        if (!ignore.Contains(ypd.NextJoint.ID) && !hideIDs.ContainsKey(ypd.NextJoint.ID)) // 集計対象か
                        {
                            YFabricateJoint fAdj = ypd.NextJoint;

                            FacilityEntity rfe = this.FindEntity(fAdj.ID) as FacilityEntity;
                            if (rfe != null)
                            {
                                string s = rfe.PartsID.FullID;

                                // 継手名・管サイズ
                                if (j.ContainsKey(s))
                                {
                                    j[s].Count++;
                                }
                                else
                                {
                                    JointSum jSum = new JointSum(fAdj);
                                    j[s] = jSum;
                                }

                                ignore.Add(ypd.NextJoint.ID);
                            }
                        }

                        if (ypd.NextJoint.FollowJoints != null && ypd.NextJoint.FollowJoints.Count > 0)
                        {
                            foreach (YFabricateJoint yfab in ypd.NextJoint.FollowJoints)
                            {
                                if (ignore.Contains(yfab.ID))
                                {
                                    continue;
                                }

                                FacilityEntity fe = this.FindEntity(yfab.ID) as FacilityEntity;
                                if (fe != null)
                                {
                                    string s = fe.PartsID.FullID;
                                    // 継手名・管サイズ
                                    if (j.ContainsKey(s))
                                    {
                                        j[s].Count++;
                                    }
                                    else
                                    {
                                        JointSum jSum = new JointSum(yfab);
                                        j[s] = jSum;
                                    }

                                    ignore.Add(yfab.ID);
                                }
                            }
                        }

                        if (ypd.NextJoint.OverJoints != null && ypd.NextJoint.OverJoints.Count > 0)
                        {
                            foreach (YFabricateJoint yfab in ypd.NextJoint.OverJoints)
                            {
                                if (!ignore.Contains(yfab.ID) && !hideIDs.ContainsKey(yfab.ID))
                                {
                                    FacilityEntity fe = this.FindEntity(yfab.ID) as FacilityEntity;
                                    if (fe != null)
                                    {
                                        string s = fe.PartsID.FullID;

                                        // 継手名・管サイズ
                                        if (j.ContainsKey(s))
                                        {
                                            j[s].Count++;
                                        }
                                        else
                                        {
                                            JointSum jSum = new JointSum(yfab);
                                            j[s] = jSum;
                                        }

                                        ignore.Add(yfab.ID);
                                    }
                                }
                            }
                        }
                    }

                    // ベンド用
                    if (ypd.Pipe.BendRadii != null && ypd.Pipe.BendRadii.Count > 0)
                    {
                        FacilityEntity fe = this.FindEntity(ypd.Pipe.ID) as FacilityEntity;
                        if (fe != null)
                        {
                            string s = fe.PartsID.FullID;
                            Size size1 = fe.ChainedItems[1].Size;
                            s = s + "." + size1;
                            // 継手名・管サイズ
                            if (j.ContainsKey(s))
                            {
                                j[s].Count = j[s].Count + ypd.Pipe.BendRadii.Count;
                            }
                            else
                            {
                                // A bend row has no joint entity behind it, so a synthetic joint
                                // named ベンド is built from the pipe's size.
                                YFabricateJoint yf = new YFabricateJoint();
                                yf.SizeWithUnit = ypd.Pipe.SizeWithUnit;
                                yf.Name = "ベンド";
                                yf.Code = "ベンド";
                                yf.LongName = "ベンド";
                                yf.JointName = "ベンド";

                                JointSum js = new JointSum(yf);
                                js.Count = ypd.Pipe.BendRadii.Count;
                                j[s] = js;
                            }
                        }
                    }
                }
            }

            // 溶接関係
            Dictionary<string, List<double>> jsWelds = new Dictionary<string, List<double>>();
            Dictionary<string, List<double>> jsFlares = new Dictionary<string, List<double>>();
            Dictionary<string, List<double>> jsGroovigs = new Dictionary<string, List<double>>();
            Dictionary<string, List<double>> jsExpansions = new Dictionary<string, List<double>>();
            Dictionary<string, List<double>> jsClinchers = new Dictionary<string, List<double>>();
            Dictionary<string, List<double>> jsBends = new Dictionary<string, List<double>>();
            Dictionary<string, List<double>> jsBurrings = new Dictionary<string, List<double>>();
            // For each part key, method values are collected from every ID in ignore whose FullID
            // equals the key. They are parsed from the ShowMethod* strings. Bend keys carry an
            // extra size suffix, so their lists stay empty.
            foreach (string s in j.Keys)
            {
                List<double> weldDbs = new List<double>();
                List<double> flareDbs = new List<double>();
                List<double> groovingDbs = new List<double>();
                List<double> expansionDbs = new List<double>();
                List<double> clincherDbs = new List<double>();
                List<double> bendDbs = new List<double>();
                List<double> burringDbs = new List<double>();

                // ignore also contains pipe IDs; a pipe adds values only if its FullID equals a
                // joint key.
                foreach (uint i1 in ignore)
                {
                    FacilityEntity fe = this.FindEntity(i1) as FacilityEntity;
                    if (fe != null && fe.PartsID.FullID == s) // 継手の限定
                    {
                        // 器具管継手溶接DB
                        List<double> methodWelds = fe.GetMethodWeldDB(false, true);
                        if (methodWelds.Count > 0)
                        {
                            int i3 = 0;
                            if (0 < methodWelds.Count)
                            {
                                do
                                {
                                    double method1 = methodWelds[i3];
                                    weldDbs.Add(method1);
                                    i3++;
                                }
                                while (i3 < methodWelds.Count);
                            }
                        }

                        if (!string.IsNullOrEmpty(fe.ShowMethodFlare))
                        {
                            double method = StringConvert.ToDouble(fe.ShowMethodFlare);
                            flareDbs.Add(method);
                        }

                        if (!string.IsNullOrEmpty(fe.ShowMethodGrooving))
                        {
                            double method = StringConvert.ToDouble(fe.ShowMethodGrooving);
                            groovingDbs.Add(method);
                        }

                        if (!string.IsNullOrEmpty(fe.ShowMethodExpansion))
                        {
                            double method = StringConvert.ToDouble(fe.ShowMethodExpansion);
                            expansionDbs.Add(method);
                        }

                        if (!string.IsNullOrEmpty(fe.ShowMethodClincher))
                        {
                            double method = StringConvert.ToDouble(fe.ShowMethodClincher);
                            clincherDbs.Add(method);
                        }

                        if (!string.IsNullOrEmpty(fe.ShowMethodBend))
                        {
                            double method = StringConvert.ToDouble(fe.ShowMethodBend);
                            bendDbs.Add(method);
                        }

                        if (!string.IsNullOrEmpty(fe.ShowMethodBurring))
                        {
                            double method = StringConvert.ToDouble(fe.ShowMethodBurring);
                            burringDbs.Add(method);
                        }
                    }
                }

                jsWelds[s] = weldDbs;
                jsFlares[s] = flareDbs;
                jsGroovigs[s] = groovingDbs;
                jsExpansions[s] = expansionDbs;
                jsClinchers[s] = clincherDbs;
                jsBends[s] = bendDbs;
                jsBurrings[s] = burringDbs;
            }

            List<JointSum> returnList = new List<JointSum>();

            foreach (string key in j.Keys)
            {
                JointSum js = j[key];
                // Weld-type joints are excluded from the returned list. The rest keep the order in
                // which j enumerates them.
                if (js != null && !js.Joint.IsWeld())
                {
                    js.Welds = jsWelds[key];
                    js.Flares = jsFlares[key];
                    js.Groovings = jsGroovigs[key];
                    js.Expansions = jsExpansions[key];
                    js.Clinchers = jsClinchers[key];
                    js.Bends = jsBends[key];
                    js.Burrings = jsBurrings[key];

                    returnList.Add(js);
                }
            }

            GC.KeepAlive(this);

            return returnList;
        }

        /// <summary>
        /// エンティティのコピー（固有データのコピーを含む）
        /// </summary>
        /// <param name="newLayoutID">出力対象のレイアウトID</param>
        /// <param name="systematic">出力対象の系統</param>
        /// <param name="chartNo">現在のページ数</param>
        /// <returns>処理成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CopyEntities(uint newLayoutID, YSystematic systematic, int chartNo)
        {
            // レイアウトのビューポートを取得して、系統名を作成
            List<Viewport> vList = this.GetViewport(newLayoutID, chartNo);
            // A slot without template viewports gets nothing copied, and false is returned.
            if (vList == null || vList.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            foreach (Viewport vp in vList)
            {
                // The slot's viewports take the system's viewport name, so the cloned entities and
                // the later labels bind to them.
                vp.Name = ToViewportName(systematic.Name);
            }

            DbEntities overlapEnts = null;

            // 継手、配管の取得
            DbEntities entities = this.GetSystematicEntities(systematic, ref overlapEnts);
            // Null means the system has no pipe rows.
            if (entities == null)
            {
                return false;
            }

            // 属性の設定
            foreach (DbEntity fEntity in entities.Values)
            {
                FacilityEntity facility = fEntity as FacilityEntity;
                if (facility == null)
                {
                    continue;
                }

                facility.AppellationBackup = facility.Appellation;

                this.SetBurringDisplayData(facility); // 差込み深さの設定
                this.UpdatePipeChainedItemLength(facility);
                this.UpdateLength(facility);
                this.UpdateFabricateDB(facility);
            }

            // Hidden joints get only the appellation backup and the burring depth.
            if (overlapEnts != null)
            {
                foreach (DbEntity de in overlapEnts.Values)
                {
                    FacilityEntity ovEntity = de as FacilityEntity;
                    if (ovEntity == null)
                    {
                        continue;
                    }

                    ovEntity.AppellationBackup = ovEntity.Appellation;

                    this.SetBurringDisplayData(ovEntity); // 差込み深さの設定
                }
            }

            // Same remapping as CopyLayout, except that private viewports are replaced by the
            // system's viewport name, so the clones show only in this slot.
            ReplacedInformation replacedInfo = new ReplacedInformation();
            replacedInfo.ReplaceLayer = false;                           // 作成済み階層の置き換えなし
            replacedInfo.ReplaceGroup = true;                            // 作成済のグループを置換える
            replacedInfo.ReplaceLayout = true;                           // レイアウトIDを置換える
            replacedInfo.ReplacePrivateViewport = true;                  // プライベートビューポートを置き換え
            replacedInfo.DefaultLayout = newLayoutID;                    // 基準レイアウト
            replacedInfo.PrivateViewportName = ToViewportName(systematic.Name);

            // エンティティの複製
            DbEntities newEntities = this.CreateEntities(entities, replacedInfo);
            DbEntities newOverlapEnts = null;

            if (overlapEnts != null)
            {
                newOverlapEnts = this.CreateEntities(overlapEnts, replacedInfo);
            }

            // Each clone drops its module ID, hides flow display, binds to the system's viewport
            // and switches to the unit-chart shape type.
            foreach (DbEntity de in newEntities.Values)
            {
                de.ModuleID = (uint)0;

                FacilityEntity fe = de as FacilityEntity;
                if (fe != null)
                {
                    fe.FlowDisp = false;
                    fe.SetViewportName(ToViewportName(systematic.Name));

                    // ユニット図用の型式に変更
                    this.UpdateEntityTypeName(fe);
                }
            }

            // 非表示の継手
            if (newOverlapEnts != null)
            {
                foreach (DbEntity e in newOverlapEnts.Values)
                {
                    FacilityEntity fe = e as FacilityEntity;
                    if (fe != null)
                    {
                        fe.SetViewportName(ToViewportName(systematic.Name));

                        // ユニット図用の型式に変更
                        fe.PenPattern = 4;
                        this.UpdateEntityTypeName(fe);
                    }
                }
            }

            // 図番号等のテキスト作成
            this.CreateSystematicNoText(newLayoutID, systematic, chartNo);

            // ユニット図ビューポートをフィットさせる
            foreach (Viewport viewport in vList)
            {
                // Each slot viewport is fitted to the range GetFitRange computes; when that fails,
                // the viewport keeps its template range.
                DrawingViewport w = this.Viewports[viewport.ID];
                RectangleF rect = default(RectangleF);
                if (this.GetFitRange(w, ref rect) == true)
                {
                    viewport.Fit(rect, true);
                }
            }

            // 画面固定のエンティティを更新
            this.UpdateStandardScaleEntities();

            // Reaching here means the entities were copied, labelled and fitted.
            return true;
        }

        /// <summary>
        /// ビューポート取得
        /// </summary>
        /// <param name="newLayoutID">出力対象のレイアウトID</param>
        /// <param name="chartNo">現在のページ数</param>
        /// <returns>ビューポートリスト</returns>
        private List<Viewport> GetViewport(uint newLayoutID, int chartNo)
        {
            // Returns the viewports named "Template" + (chartNo + 1); slot 0 also accepts plain
            // "Template". For example, chartNo 2 returns "Template3". The result is null when the
            // layout has no viewports, and an empty list when none match.
            List<Viewport> returnList = new List<Viewport>();

            // レイアウトのビューポートを取得
            this.layoutID = newLayoutID;
            DbEntities viewportEntities = this.FindEntities(new FindEntitiesCallback(this.FindViewportEntitiesCallback));
            if (viewportEntities != null && viewportEntities.Count != 0)
            {
                foreach (var e in viewportEntities.Values)
                {
                    Viewport viewport = (Viewport)e;
                    if (chartNo == 0)
                    {
                        string name = "Template";
                        if (viewport.Name == name)
                        {
                            returnList.Add(viewport);
                        }
                    }

                    string varName = "Template";
                    if (viewport.Name == varName + (chartNo + 1).ToString())
                    {
                        returnList.Add(viewport);
                    }
                }

                GC.KeepAlive(this);

                return returnList;
            }

            GC.KeepAlive(this);

            return null;
        }

        /// <summary>
        /// 系統に含まれるエレメントを取得
        /// </summary>
        /// <param name="systematic">取得対象系統</param>
        /// <param name="overlapEnts">非表示の継手を格納するコレクション</param>
        /// <returns>エレメントコレクション</returns>
        private DbEntities GetSystematicEntities(YSystematic systematic, ref DbEntities overlapEnts)
        {
            // Returns null when the system has no pipe rows; otherwise overlapEnts is reset and
            // refilled.
            if (systematic != null && systematic.Pipes != null && systematic.Pipes.Count > 0)
            {
                DbEntities returnEntities = null;
                overlapEnts = new DbEntities();
                DbEntities tempEntities = new DbEntities();

                foreach (YSystematicPipe pipe in systematic.Pipes)
                {
                    if (pipe.IDs != null && pipe.IDs.Count > 0)
                    {
                        foreach (uint uInt in pipe.IDs.Keys)
                        {
                            // Each ID in a pipe row adds its entity. Bend-route pipes also add
                            // their generated route entities.
                            var entity1 = this.FindEntity(uInt);
                            tempEntities.Add(entity1);
                            Pipe pi = entity1 as Pipe;
                            if (pi != null && pi.IsBendRoute() == true)
                            { //ベンドルート作成
                                tempEntities.Add(pi.GetBendRouteEntities());
                            }

                            if (pipe.IDs[uInt].BeforeJoint != null)
                            {
                                // A hidden start joint goes to overlapEnts. Otherwise it is added
                                // only if its ID is positive; end joints below have no such ID
                                // check.
                                if (pipe.IDs[uInt].BeforeJoint.HideUnitChart == true)
                                {
                                    uint newid = pipe.IDs[uInt].BeforeJoint.ID;
                                    overlapEnts.Add(this.FindEntity(newid));
                                }
                                else if (pipe.IDs[uInt].BeforeJoint.ID > 0)
                                {
                                    tempEntities.Add(this.FindEntity(pipe.IDs[uInt].BeforeJoint.ID));
                                }

                                if (pipe.IDs[uInt].BeforeJoint.FollowJoints != null && pipe.IDs[uInt].BeforeJoint.FollowJoints.Count > 0)
                                {
                                    foreach (YFabricateJoint yj in pipe.IDs[uInt].BeforeJoint.FollowJoints)
                                    {
                                        tempEntities.Add(this.FindEntity(yj.ID));
                                    }
                                }

                                if (pipe.IDs[uInt].BeforeJoint.OverJoints != null && pipe.IDs[uInt].BeforeJoint.OverJoints.Count > 0)
                                {
                                    foreach (YFabricateJoint yj in pipe.IDs[uInt].BeforeJoint.OverJoints)
                                    {
                                        // Over-joints follow their owner joint's hidden flag, not
                                        // their own.
                                        if (pipe.IDs[uInt].BeforeJoint.HideUnitChart == true)
                                        {
                                            overlapEnts.Add(this.FindEntity(yj.ID));
                                        }
                                        else
                                        {
                                            tempEntities.Add(this.FindEntity(yj.ID));
                                        }
                                    }
                                }
                            }

                            if (pipe.IDs[uInt].NextJoint != null)
                            {
                                // A hidden end joint goes to overlapEnts and is drawn later with
                                // the hidden pen pattern.
                                if (pipe.IDs[uInt].NextJoint.HideUnitChart == true)
                                {
                                    uint newid = pipe.IDs[uInt].NextJoint.ID;
                                    overlapEnts.Add(this.FindEntity(newid));
                                }
                                else
                                {
                                    tempEntities.Add(this.FindEntity(pipe.IDs[uInt].NextJoint.ID));
                                }

                                if (pipe.IDs[uInt].NextJoint.FollowJoints != null && pipe.IDs[uInt].NextJoint.FollowJoints.Count > 0)
                                {
                                    foreach (YFabricateJoint yj in pipe.IDs[uInt].NextJoint.FollowJoints)
                                    {
                                        tempEntities.Add(this.FindEntity(yj.ID));
                                    }
                                }

                                if (pipe.IDs[uInt].NextJoint.OverJoints != null && pipe.IDs[uInt].NextJoint.OverJoints.Count > 0)
                                {
                                    foreach (YFabricateJoint yj in pipe.IDs[uInt].NextJoint.OverJoints)
                                    {
                                        if (pipe.IDs[uInt].NextJoint.HideUnitChart == true)
                                        {
                                            overlapEnts.Add(this.FindEntity(yj.ID));
                                        }
                                        else
                                        {
                                            tempEntities.Add(this.FindEntity(yj.ID));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // IDs in the hidden set are taken out of the normal set, so a joint reached both
                // ways is drawn only as hidden.
                if (overlapEnts.Count > 0)
                {
                    // 非表示の継手は通常の図形から除外する
                    foreach (uint entID in overlapEnts.Keys)
                    {
                        if (tempEntities.Contains(entID))
                        {
                            tempEntities.Remove(entID);
                        }
                    }
                }

                returnEntities = tempEntities;

                GC.KeepAlive(this);

                return returnEntities;
            }

            GC.KeepAlive(this);

            return null;
        }

        /// <summary>
        /// 出力対象外のデータを削除
        /// </summary>
        /// <param name="systematic">系統</param>
        /// <param name="entities">継手、配管のエレメントコレクション</param>
        /// <returns>削除した場合 true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool RemoveUnOutFabricateData(YSystematic systematic, DbEntities entities)
        {
            bool retFlag = false;

            if (entities != null && systematic != null)
            {
                foreach (DbEntity de in entities)
                {
                    FacilityEntity fe = de as FacilityEntity;
                    if (fe == null)
                    {
                        continue;
                    }

                    if (fe.YFabricateDatasCount <= 1)
                    {
                        continue;
                    }

                    ValleLia.Entities.Facility.YFabricateData yData = fe.get_FabricateData(systematic.NumberingType);
                    if (yData == null)
                    {
                        continue;
                    }

                    fe.ClearFabricateDatas();

                    if (systematic.NumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.SystematicNo)
                    {
                        // 弁・継手の系統情報を初期化
                        IYFabricateListUpForValveJoint valveJoint = fe as IYFabricateListUpForValveJoint;
                        if (valveJoint != null)
                        {
                            valveJoint.YSystematicNameForValveJoint = string.Empty;
                            valveJoint.YSystematicNumberForValveJoint = -1;
                        }
                    }

                    fe.AddFabricateDatas(yData);
                    retFlag = true;
                }

                GC.KeepAlive(this);

                return retFlag;
            }

            return false;
        }

        /// <summary>
        /// ファイルの簡易読込み
        /// </summary>
        /// <returns>読込み成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool LoadFile()
        {
            // Always reads UnitChart.reb from the application's temporary directory.
            string fileExt = "UnitChart.reb";
            string fileName = Application.Directories.Temporary + fileExt;

            // 図面の読込み
            Database database = this.LoadDatabase(fileName);
            // loadDatabase is set before the null check, so on failure the field holds null.
            this.loadDatabase = database;
            if (database == null)
            {
                return false;
            }

            // The bare file name is passed on for naming the layer the loaded drawing is placed
            // on.
            string name = System.IO.Path.GetFileName(fileName);

            // 図形の合成
            this.CompositeProc(this.loadDatabase, name);

            return true;
        }

        /// <summary>
        /// 合成図面の読込み
        /// </summary>
        /// <param name="fileName">図面ファイル名（フルパス）</param>
        /// <returns>読込んだ図面のデータベースオブジェクト</returns>
        private Database LoadDatabase(string fileName)
        {
            FileStream fs = null;
            Database lDatabase = null;

            try
            {
                // A missing file returns null with no message.
                if (File.Exists(fileName))
                {
                    FileInfo fi = new FileInfo(fileName);
                    fs = fi.Open(FileMode.Open, FileAccess.Read, FileShare.Read);

                    if (null != fs)
                    {
                        // CompositeLoad reads the stream into a new database; a false result also
                        // returns null.
                        lDatabase = new Database(null);
                        if (lDatabase.CompositeLoad(fs, "合成図面の読み込み") != true)
                        {
                            lDatabase = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception returns null; the message is shown only in debug mode.
                lDatabase = null;
                if (Application.Debug)
                {
                    Application.Message.Error(ex.Message);
                }
            }
            finally
            {
                // 図面を閉じる
                if (fs != null)
                {
                    // The stream is closed in every case once loading has finished.
                    fs.Close();
                }
            }

            GC.KeepAlive(this);

            return lDatabase;
        }

        /// <summary>
        /// 図面のコピー
        /// </summary>
        /// <param name="loadDatabase">コピー対象図面</param>
        /// <param name="fileName">コピー対象図面のファイル名（レイヤの作成で使用します）</param>
        /// <returns>コピーで作成した図面の図形</returns>
        private DbEntities CompositeProc(Database loadDatabase, string fileName)
        {
            string xFormat = "Application.Version";
            // The loaded drawing's stored application version decides which parts-subset
            // conversions run.
            uint version = StringConvert.GetVersion(loadDatabase.Settings.get_String(xFormat));
            // This local loadEntities starts as every entity in the loaded drawing. Categories
            // handled separately are removed from it step by step, so only drawable objects remain
            // for copying.
            DbEntities loadEntities = loadDatabase.FindEntities();                    // 保存されているすべての図形を取得

            // 中継テーブルの作成
            ReplacedInformation replacedInfo = new ReplacedInformation();
            // Layers and groups are remapped, and layout IDs map to the current layout, so the
            // loaded model lands where the command runs.
            replacedInfo.ReplaceLayer = true;                           // 作成済み階層の置き換えあり
            replacedInfo.ReplaceGroup = true;                           // 作成済みグループの置き換えあり
            replacedInfo.ReplaceLayout = true;                          // レイアウトIDを置換える
            replacedInfo.DefaultLayout = this.CurrentLayoutID;             // 基準レイアウト
            replacedInfo.ReplacePrivateViewport = false;              // プライベートビューポートは置き換えない

            // パターンテーブルへ登録
            Int16Dictionary replacedPatternNo = new Int16Dictionary();
            DbEntities sourceCustomPatternEntities = loadDatabase.FindEntities(typeof(CustomPatterns));
            // Custom patterns are registered first. replacedPatternNo feeds the layer, subset and
            // purpose steps and the final pattern remap.
            loadEntities.Remove(sourceCustomPatternEntities);                    // エンティティを削除

            this.Paste_CreateCustomPattern(sourceCustomPatternEntities, replacedPatternNo);

            // レイヤの作成
            DbEntities sourceLayerEntities = loadDatabase.FindEntities(typeof(Layer));
            // The layer file name is made unique against the document's existing layers.
            string filename = this.GetLayerFilename(fileName);
            this.Paste_CreateLayerEntity(sourceLayerEntities, filename, replacedInfo, replacedPatternNo);

            // 使われている配管部材区分を作成
            DbEntities loadPartsSubSet = loadDatabase.FindEntities(typeof(PartsSubSet));
            loadEntities.Remove(loadPartsSubSet);

            // Only parts subsets actually used by the remaining entities are created.
            // CreateFacilityPartsSubSet reuses an existing subset with the same name.
            loadPartsSubSet = this.GetUsedPartsSubSet(true, loadPartsSubSet, loadEntities);
            this.CreateFacilityPartsSubSet(loadPartsSubSet, replacedInfo, replacedPatternNo, version);

            DbEntities loadPurpose = loadDatabase.FindEntities(typeof(Purpose));
            loadEntities.Remove(loadPurpose);

            // Only purposes used by facility entities or layers are created.
            loadPurpose = this.GetUsedPurpose(loadPurpose, loadEntities);
            this.Paste_CreateFacilityPurpose(loadPurpose, replacedInfo, replacedPatternNo, version);

            // レイヤの設定
            loadEntities.Remove(sourceLayerEntities);
            // Layer display, search and opacity, plus purpose and subset IDs, are copied after
            // subsets and purposes have new IDs; done earlier, the remap would find no new IDs.
            this.CreateLayerData(loadDatabase, sourceLayerEntities, replacedInfo, filename);

            // ビューポートの置き換え情報
            DbEntities loadDbViewports = loadDatabase.FindEntities(typeof(Viewport));
            loadEntities.Remove(loadDbViewports);
            // Loaded viewports are not created, only entered in the ID mapping.
            this.Paste_SetViewportReplacedInfo(loadDbViewports, replacedInfo);

            // 図面の要素を作成
            UInt32Collection groupIDs = new UInt32Collection();
            DbEntities tempEnts = new DbEntities();
            DbEntities excludeEnts = new DbEntities();

            // Non-Entity objects: interference excludes are held back, and groups, containers and
            // order entities are copied. Entities are copied only when they are not CommonEntity
            // or are model entities.
            foreach (DbEntity de in loadEntities.Values)
            {
                if (!(de is Entity))
                {
                    if (de.GetType() == typeof(InterferenceExclude))
                    {
                        excludeEnts.Add(de);
                    }
                    else if (de.GetType() == typeof(Group) || de.GetType() == typeof(Container) || de.GetType() == typeof(SystematicOrder))
                    {
                        tempEnts.Add(de);
                    }
                }
                else
                {
                    CommonEntity commonEntity = de as CommonEntity;
                    if (commonEntity == null || commonEntity.IsModel)
                    {
                        tempEnts.Add(de);
                    }
                }
            }

            // The field now holds the new copies. OnStart, the viewport renaming and
            // DeleteOriginalFacilityEntity all work on it.
            this.loadEntities = this.CreateEntities(tempEnts, replacedInfo);

            // The ID table is written only when a temp XML file was given; GetExportProperties
            // reads it back.
            if (!string.IsNullOrEmpty(this.xmlTempFileName))
            {
                this.OutPutXML(replacedInfo);
            }

            // Parts sheets used by loaded parts entities are copied from the loaded drawing's
            // cache when the document lacks them.
            foreach (DbEntity de in tempEnts.Values)
            {
                if (de.EntityCategoryType == EntityInfo.CategoryTypes.PartsEntity)
                {
                    var fe = de as FacilityEntity;
                    string did = fe.PartsID.SheetID;
                    if (this.CachePartsSheets.ContainsSheet(did) == false)
                    {
                        string si = fe.PartsID.SheetID;
                        this.CachePartsSheets.Add(loadDatabase.CachePartsSheets.GetPartsSheet(si));
                    }
                }
            }

            // カスタムパターン番号の置換え
            foreach (var de in this.loadEntities.Values)
            {
                // Custom pattern numbers in the copies are remapped to the newly registered
                // patterns.
                de.ReplacedPatternNo(replacedPatternNo);
            }

            // 干渉除外の作成
            this.CreateEntities(excludeEnts, replacedInfo);

            // 対象図形の削除
            DbEntities systematicEntities = new DbEntities();
            foreach (uint geid in groupIDs)
            {
                uint id = replacedInfo.GetNewID(geid);
                Entity entity = this.loadEntities[id] as Entity;
                if (entity != null)
                {
                    systematicEntities.Add(entity);
                }
            }

            this.DeleteEntities(systematicEntities);

            // 作成した要素の取得
            DbEntities createdEntities = new DbEntities();
            // Only copies still enabled are returned.
            foreach (DbEntity de in this.loadEntities.Values)
            {
                if (de.IsStatusEnable)
                {
                    createdEntities.Add(de);
                }
            }

            GC.KeepAlive(this);

            return createdEntities;
        }

        /// <summary>
        /// 貼付け作成するレイヤのファイル名を取得
        /// </summary>
        /// <param name="fileName">貼付けに使用する図面のファイル名</param>
        /// <returns>レイヤのファイル名</returns>
        private string GetLayerFilename(string fileName)
        {
            int counter;
            // Tries the name, then name(1) up to name(999), each with the original extension. For
            // example, if "UnitChart.reb" is in use, "UnitChart(1).reb" is returned. If all are
            // taken, the name without extension is returned.
            string retStr = Path.GetFileNameWithoutExtension(fileName);

            for (counter = 0; counter < 1000; counter++)
            {
                string path = retStr;
                if (counter > 0)
                {
                    path = retStr + "(" + counter + ")";
                }

                if (this.Layers.IsUsedFileName(path + Path.GetExtension(fileName)) == false)
                {
                    string pathName = path + Path.GetExtension(fileName);

                    retStr = pathName;
                    break;
                }
            }

            GC.KeepAlive(this);

            return retStr;
        }

        /// <summary>
        /// 図面レイヤテーブルへのデータ登録
        /// </summary>
        /// <param name="loadDatabase">データのロード対象となる図面のデータベースオブジェクト</param>
        /// <param name="createdLayers">作成済みのレイヤ図形</param>
        /// <param name="replacedInfo">入替え情報</param>
        /// <param name="fileName">ロードした図面のファイル名</param>
        private void CreateLayerData(Database loadDatabase, DbEntities createdLayers, ReplacedInformation replacedInfo, string fileName)
        {
            foreach (DbEntity de in createdLayers.Values)
            {
                // Each source layer is mapped to its new ID. Its display and search flags and
                // opacity are copied by old ID from the loaded drawing.
                uint id = replacedInfo.GetNewID(de.ID);
                Layer layer = this.FindEntity(id) as Layer;
                if (layer != null)
                {
                    this.LayerMask.set_Display(id, loadDatabase.LayerMask.get_Display(de.ID));
                    this.LayerMask.set_Search(id, loadDatabase.LayerMask.get_Search(de.ID));
                    this.LayerOpacities[id] = loadDatabase.LayerOpacities[de.ID];

                    Layer srcLayer = de as Layer;
                    if (srcLayer != null)
                    {
                        // A zero purpose or subset ID means none, so it is not remapped.
                        if (srcLayer.PurposeID != 0)
                        {
                            layer.PurposeID = replacedInfo.GetNewID(srcLayer.PurposeID);
                        }

                        if (srcLayer.PartsSubSetID != 0)
                        {
                            layer.PartsSubSetID = replacedInfo.GetNewID(srcLayer.PartsSubSetID);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面に使われている目的区分を取得
        /// </summary>
        /// <param name="dbPurpose">取得元の目的区分</param>
        /// <param name="dbEntities">図形</param>
        /// <returns>図面で使われている目的区分</returns>
        private DbEntities GetUsedPurpose(DbEntities dbPurpose, DbEntities dbEntities)
        {
            // Collects the purposes referenced by facility entities or layers. Each one is moved
            // out of dbPurpose into the result, so the caller's collection shrinks.
            DbEntities re = new DbEntities();

            uint id;
            foreach (var de in dbEntities.Values)
            {
                FacilityEntity fe = de as FacilityEntity;
                if (fe != null)
                {
                    id = fe.PurposeID;
                }
                else
                {
                    Layer layer = de as Layer;
                    if (layer == null)
                    {
                        continue;
                    }

                    id = layer.PurposeID;
                }

                if (id > 0)
                {
                    if (dbPurpose.Contains(id))
                    {
                        re.Add(dbPurpose[id]);
                        dbPurpose.Remove(id);
                    }

                    // Stops early once every purpose has been found.
                    if (dbPurpose.Count == 0)
                    {
                        break;
                    }
                }
            }

            GC.KeepAlive(this);

            return re;
        }

        /// <summary>
        /// 図面に使われている部材区分を取得
        /// </summary>
        /// <param name="isUsedPurpose">目的の検索を実行</param>
        /// <param name="dbPartsSubSet">設計部材区分の判別対象</param>
        /// <param name="dbEntities">検索対象</param>
        /// <returns>設計部材区分</returns>
        private DbEntities GetUsedPartsSubSet([MarshalAs(UnmanagedType.U1)] bool isUsedPurpose, DbEntities dbPartsSubSet, DbEntities dbEntities)
        {
            // Maps node IDs to container nodes. A container's nodes are indexed once, when the
            // first of its entities is met.
            Dictionary<uint, ContainerNode> nodeDic = new Dictionary<uint, ContainerNode>();

            DbEntities re = new DbEntities();
            Purpose p;

            DbEntities dbPurpose = new DbEntities();

            // 使われているコンテナ、ノードを取得
            ContainerNode n;
            Container c;
            foreach (var de in dbEntities.Values)
            {
                FacilityEntity fe = de as FacilityEntity;
                // A facility entity in a container takes its parts subset from its own node. The
                // subset moves from dbPartsSubSet into the result.
                if (fe != null && fe.ContainerID > 0)
                {
                    if (!nodeDic.ContainsKey(fe.ID))
                    {
                        c = fe.GetContainer();
                        if (c != null)
                        {
                            foreach (ContainerNode cn in c.Nodes.GetAllNodes())
                            {
                                if (cn.ID > 0 && !nodeDic.ContainsKey(cn.ID))
                                {
                                    nodeDic.Add(cn.ID, cn);
                                }
                            }
                        }
                    }

                    if (nodeDic.ContainsKey(fe.ID))
                    {
                        // 設計部材区分を取得　ノードの図形から
                        n = nodeDic[fe.ID];
                        if (dbPartsSubSet.Contains(n.PartsSubSetID))
                        {
                            re.Add(dbPartsSubSet[n.PartsSubSetID]);
                            dbPartsSubSet.Remove(n.PartsSubSetID);
                        }
                    }
                }
                else
                {
                    // 目的区分
                    p = de as Purpose;
                    if (p != null)
                    {
                        dbPurpose.Add(p);
                    }
                    else
                    {
                        Layer layer = de as Layer;
                        if (layer != null && layer.PartsSubSetID > 0 && dbPartsSubSet.Contains(layer.PartsSubSetID))
                        {
                            // 設計部材区分を取得　レイヤから
                            re.Add(dbPartsSubSet[layer.PartsSubSetID]);
                            dbPartsSubSet.Remove(layer.PartsSubSetID);
                        }
                    }
                }

                // Stops early once every subset has been claimed.
                if (dbPartsSubSet.Count == 0)
                {
                    break;
                }
            }

            // 使われている目的区分を取得
            if (isUsedPurpose)
            {
                // The purposes are narrowed to those in use, and each one's SubSetID claims its
                // subset.
                dbPurpose = this.GetUsedPurpose(dbPurpose, dbEntities);
            }

            foreach (var p1 in dbPurpose.Values)
            {
                p = p1 as Purpose;
                if (p != null)
                {
                    if (dbPartsSubSet.Contains(p.SubSetID))
                    {
                        re.Add(dbPartsSubSet[p.SubSetID]);
                        dbPartsSubSet.Remove(p.SubSetID);
                    }
                }
            }

            GC.KeepAlive(this);

            return re;
        }

        /// <summary>
        /// 系統の溶接口数の取得
        /// </summary>
        /// <param name="systematic">系統</param>
        /// <returns>溶接口数</returns>
        private double GetDB(YSystematic systematic)
        {
            // Total weld count: weld values of numbered pipe-row entities, plus weld values of
            // items of this system that no row holds.
            if (this.weldDic != null && systematic != null)
            {
                double weldCount = 0;
                FacilityEntity fit;
                Pipe pipe1;
                double dTemp;

                UInt32Collection used = new UInt32Collection();
                Int16Collection classed;

                foreach (YSystematicPipe irp in systematic.Pipes)
                {
                    // Unnumbered pipe rows add no welds.
                    if (irp.Number < 0)
                    {
                        continue;
                    }

                    // classed holds the system numbers whose welds already went into this row's
                    // Welds list. A second entity with the same number adds to weldCount but not
                    // to the list.
                    classed = new Int16Collection();

                    foreach (var yd in irp.IDs.Values)
                    {
                        fit = this.FindEntity(yd.Pipe.ID) as FacilityEntity;
                        // used makes each entity count once across all rows.
                        if (fit == null || used.Contains(fit.ID))
                        {
                            continue;
                        }

                        // 長さのある管、または番号のある図形が対象
                        bool isWeldTarget = false;
                        // An entity counts as a weld target if it is a pipe whose endpoints
                        // differ, or if it has a positive system number.
                        pipe1 = fit as Pipe;
                        if (pipe1 != null)
                        {
                            Point startPoint = pipe1.StartPoint;
                            Point endPoint = pipe1.EndPoint;
                            isWeldTarget = !startPoint.IsNear(endPoint);
                        }

                        if (!isWeldTarget && fit.get_SystematicNumber(systematic.NumberingType) > 0)
                        {
                            isWeldTarget = true;
                        }

                        if (isWeldTarget)
                        {
                            List<double> v = fit.GetMethodWeldDB(false, true);
                            if (v.Count > 0)
                            {
                                int u = 0;
                                if (0 < v.Count)
                                {
                                    do
                                    {
                                        if (!classed.Contains(fit.get_SystematicNumber(systematic.NumberingType)))
                                        {
                                            irp.Welds.Add(v[u]);
                                        }

                                        weldCount = v[u] + weldCount;
                                        u++;
                                    }
                                    while (u < v.Count);
                                }

                                if (!classed.Contains(fit.get_SystematicNumber(systematic.NumberingType)))
                                {
                                    classed.Add(fit.get_SystematicNumber(systematic.NumberingType));
                                }
                            }
                        }

                        if (!used.Contains(fit.ID))
                        {
                            used.Add(fit.ID);
                        }
                    }

                    // Fills the row's other method lists from its main pipe, whether or not welds
                    // were found.
                    this.SetFablicateDB(irp);
                }

                // フィッティング等の管関連品を系統名で取得
                DbEntities f = this.FindEntities();
                if (f != null)
                {
                    foreach (DbEntity de in f)
                    {
                        FacilityEntity fe;

                        if (used.Contains(de.ID))
                        {
                            continue;
                        }

                        fe = de as FacilityEntity;
                        if (fe == null || fe.get_SystematicName(systematic.NumberingType) != systematic.Name)
                        {
                            continue;
                        }

                        // ボス溶接、サドル溶接は対象
                        bool isBranchWeld = false;
                        if (fe.get_ChainedItem(1) != null)
                        {
                            string wMethod = "ボス溶接";
                            if (fe.get_ChainedItem(1).ConnectTypeName == wMethod)
                            {
                                isBranchWeld = true;
                            }

                            string m = "サドル溶接";
                            if (fe.get_ChainedItem(1).ConnectTypeName == m)
                            {
                                isBranchWeld = true;
                            }
                        }

                        if (!isBranchWeld
                            && (fe.GetType() == typeof(Packing)
                            || fe.GetType() == typeof(Pipe)
                            || fe.get_SystematicNumber(systematic.NumberingType) >= 0))
                        {
                            continue;
                        }

                        // Adds the item's ShowMethodWeld value when one is set.
                        if (!string.IsNullOrEmpty(fe.ShowMethodWeld))
                        {
                            dTemp = StringConvert.ToDouble(fe.ShowMethodWeld);
                            weldCount = dTemp + weldCount;
                        }
                    }
                }

                GC.KeepAlive(this);
                return weldCount;
            }

            return 0;
        }

        /// <summary>
        /// 管の加工データを集計する
        /// </summary>
        /// <param name="pipe">管</param>
        private void SetFablicateDB(YSystematicPipe pipe)
        {
            // Unnumbered rows get no method lists.
            if (pipe.Number < 0)
            {
                return;
            }

            bool isFlare = false, isGrooving = false, isExpansion = false, isClincher = false, isBurring = false, isBend = false;

            DbEntity dbEntity = this.FindEntity(pipe.Data.Pipe.ID);
            if (dbEntity != null)
            {
                Pipe fe = dbEntity as Pipe;
                if (fe != null)
                {
                    string s;

                    // フレアＤＢ
                    s = fe.MethodDBFlare;
                    if (s != null)
                    {
                        if (s != "")
                        {
                            double method = StringConvert.ToDouble(s);
                            pipe.Flares.Add(method);
                        }

                        isFlare = true;
                    }

                    // グルービングＤＢ
                    s = fe.MethodDBGrooving;
                    if (s != null)
                    {
                        if (s != "")
                        {
                            double method = StringConvert.ToDouble(s);
                            pipe.Groovings.Add(method);
                        }

                        isGrooving = true;
                    }

                    // 拡管ＤＢ
                    s = fe.MethodDBExpansion;
                    if (s != null)
                    {
                        if (s != "")
                        {
                            double method = StringConvert.ToDouble(s);
                            pipe.Expansions.Add(method);
                        }

                        isExpansion = true;
                    }

                    // ネジＤＢ
                    s = fe.MethodDBClincher;
                    if (s != null)
                    {
                        if (s != "")
                        {
                            double method = StringConvert.ToDouble(s);
                            pipe.Clinchers.Add(method);
                        }

                        isClincher = true;
                    }

                    // バーリングＤＢ
                    s = fe.MethodDBBurring;
                    if (s != null)
                    {
                        if (s != "")
                        {
                            double method = StringConvert.ToDouble(s);
                            pipe.Burrings.Add(method);
                        }

                        isBurring = true;
                    }

                    // ベンドＤＢ
                    s = fe.MethodDBBend;
                    if (s != null)
                    {
                        if (s != "")
                        {
                            double method = StringConvert.ToDouble(s);
                            pipe.Bends.Add(method);
                        }

                        isBend = true;
                    }
                }
            }

            // Methods not set on the pipe get the pipe's default values.
            this.SetJointFablicateDB(pipe, isFlare, isGrooving, isExpansion, isClincher, isBurring, isBend);
        }

        /// <summary>
        /// 設定のない加工データに管の標準値を登録
        /// </summary>
        /// <param name="pipe">管</param>
        /// <param name="flare">フレア</param>
        /// <param name="grooving">グルービング</param>
        /// <param name="expansion">拡管</param>
        /// <param name="clincher">ネジ</param>
        /// <param name="burring">バーリング</param>
        /// <param name="bend">ベンド</param>
        private void SetJointFablicateDB(YSystematicPipe pipe, [MarshalAs(UnmanagedType.U1)] bool flare, [MarshalAs(UnmanagedType.U1)] bool grooving, [MarshalAs(UnmanagedType.U1)] bool expansion, [MarshalAs(UnmanagedType.U1)] bool clincher, [MarshalAs(UnmanagedType.U1)] bool burring, [MarshalAs(UnmanagedType.U1)] bool bend)
        {
            DbEntity dbEntity = this.FindEntity(pipe.Data.Pipe.ID);
            if (dbEntity != null)
            {
                Pipe pipe1 = dbEntity as Pipe;
                if (pipe1 != null)
                {
                    // A false flag means the pipe had no value for this method, so its default
                    // list is appended.
                    if (flare != true)
                    {
                        // フレアＤＢ
                        List<double> methodDatas1 = pipe1.GetDefaultMethodFlare();
                        if (methodDatas1.Count > 0)
                        {
                            int i2 = 0;
                            if (0 < methodDatas1.Count)
                            {
                                do
                                {
                                    pipe.Flares.Add(methodDatas1[i2]);
                                    i2++;
                                }
                                while (i2 < methodDatas1.Count);
                            }
                        }
                    }

                    if (grooving != true)
                    {
                        // グルービングＤＢ
                        List<double> methodDatas2 = pipe1.GetDefaultMethodGrooving();
                        if (methodDatas2.Count > 0)
                        {
                            int i3 = 0;
                            if (0 < methodDatas2.Count)
                            {
                                do
                                {
                                    pipe.Groovings.Add(methodDatas2[i3]);
                                    i3++;
                                }
                                while (i3 < methodDatas2.Count);
                            }
                        }
                    }

                    if (expansion != true)
                    {
                        // 拡管ＤＢ
                        List<double> methodDatas3 = pipe1.GetDefaultMethodExpansion();
                        if (methodDatas3.Count > 0)
                        {
                            int i4 = 0;
                            if (0 < methodDatas3.Count)
                            {
                                do
                                {
                                    pipe.Expansions.Add(methodDatas3[i4]);
                                    i4++;
                                }
                                while (i4 < methodDatas3.Count);
                            }
                        }
                    }

                    if (clincher != true)
                    {
                        // ネジＤＢ
                        List<double> methodDatas4 = pipe1.GetDefaultMethodClincher();
                        if (methodDatas4.Count > 0)
                        {
                            int i7 = 0;
                            if (0 < methodDatas4.Count)
                            {
                                do
                                {
                                    pipe.Clinchers.Add(methodDatas4[i7]);
                                    i7++;
                                }
                                while (i7 < methodDatas4.Count);
                            }
                        }
                    }

                    if (burring != true)
                    {
                        // バーリングＤＢ
                        List<double> methodDatas5 = pipe1.GetDefaultMethodBurring();
                        if (methodDatas5.Count > 0)
                        {
                            int i8 = 0;
                            if (0 < methodDatas5.Count)
                            {
                                do
                                {
                                    pipe.Burrings.Add(methodDatas5[i8]);
                                    i8++;
                                }
                                while (i8 < methodDatas5.Count);
                            }
                        }
                    }

                    if (bend != true)
                    {
                        // ベンドＤＢ
                        List<double> methodDatas6 = pipe1.GetDefaultMethodBend();
                        if (methodDatas6.Count > 0)
                        {
                            int i9 = 0;
                            if (0 < methodDatas6.Count)
                            {
                                do
                                {
                                    pipe.Bends.Add(methodDatas6[i9]);
                                    i9++;
                                }
                                while (i9 < methodDatas6.Count);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ユニット図数取得（図面内の系統名文字列の番号）
        /// </summary>
        /// <returns>ユニット図作成枚数</returns>
        private int GetUnitChartCount()
        {
            int retCount;
            // Scans every Text in the document, not only one layout.
            DbEntities de = this.FindEntities(typeof(Text));
            if (de != null && de.Count != 0)
            {
                string nameTag = "**系統名";
                int tagLength = nameTag.Length;
                retCount = 0;

                // 系統名号数取得（最大値）
                foreach (Text fText in de.Values)
                {
                    if (fText.StringFormat.StartsWith(nameTag))
                    {
                        // For "**系統名" texts, the number after the tag is parsed, and the result is
                        // at least 1. For example, "**系統名", "**系統名2" and "**系統名3" give 3.
                        int wNumber = StringConvert.ToInt32(fText.StringFormat.Substring(tagLength));
                        retCount = ((retCount != 0) ? retCount : 1);
                        retCount = ((retCount >= wNumber) ? retCount : wNumber);
                    }
                }

                GC.KeepAlive(this);
                return retCount;
            }

            GC.KeepAlive(this);

            // With no texts at all the count is 0, which makes every slot start a new layout.
            return 0;
        }

        /// <summary>
        /// テンプレートレイアウトの削除
        /// </summary>
        private void DeleteTemplate()
        {
            Layout tplLayout = this.GetTemplateLayout();
            if (tplLayout != null)
            {
                tplLayout.Delete();
            }

            // テンプレート用の表示系を削除
            DbEntities deList = this.FindEntities(new FindEntitiesByPrivateViewport(this.Viewports.GetViewportNames(), false));

            if (deList.Count > 0)
            {
                this.DeleteEntities(deList);
            }
        }

        /// <summary>
        /// テンプレートレイアウトの取得
        /// </summary>
        /// <returns>テンプレートレイアウト</returns>
        private Layout GetTemplateLayout()
        {
            Layout tempLayout = null;
            // Returns the first layout named exactly "Template", or null.
            DbEntities dbEntities = this.FindEntities(typeof(Layout));
            string n;

            // テンプレートレイアウトを取得
            if (dbEntities != null && dbEntities.Count != 0)
            {
                foreach (var item in dbEntities.Values)
                {
                    Layout layout = (Layout)item;
                    n = "Template";
                    if (layout.Name == n)
                    {
                        tempLayout = layout;
                        break;
                    }
                }
            }

            GC.KeepAlive(this);

            return tempLayout;
        }

        /// <summary>
        /// 系統No．と寸法の作成
        /// </summary>
        /// <param name="newLayoutID">レイアウトID</param>
        /// <param name="systematic">出力系統</param>
        /// <param name="chartNo">ユニット図No.</param>
        private void CreateSystematicNoText(uint newLayoutID, YSystematic systematic, int chartNo)
        {
            // Text settings come from the "Cmd.UnitChart.Text." keys; if they are absent, the
            // default set at the stored index is used. For example, index 2 reads
            // "Default.TextFormatSettings.2.".
            TextFormatSetting textFormat = new TextFormatSetting();
            string textKey = "Cmd.UnitChart.Text.";
            if (!textFormat.Load(textKey, Application.Settings))
            {
                // 設定なしの場合は既定値
                string key1 = "Default.TextFormatSettings.Index.RouteInfomation";
                int rtINfo = Application.Settings.GetInt32(key1, 0);
                string n = ".";

                string key = "Default.TextFormatSettings." + rtINfo + n;
                textFormat.Load(key, Application.Settings);
            }

            // The number-label format falls back to the same default index.
            TextFormatSetting textFormatN = new TextFormatSetting();
            string numberKey = "Cmd.UnitChart.Number.";
            if (!textFormatN.Load(numberKey, Application.Settings))
            {
                // 文字設定なしの場合は既定値
                string key1 = "Default.TextFormatSettings.Index.RouteInfomation";
                int rtINfo = Application.Settings.GetInt32(key1, 0);
                string n = ".";

                string key = "Default.TextFormatSettings." + rtINfo + n;
                textFormatN.Load(key, Application.Settings);
            }

            // Dimensions go on the 寸法線 layer and labels on the 文字 layer. Without a 文字 layer,
            // labels get layer 0.
            DrawingLayer dimLayer = this.Layers.FindLayer("寸法線");
            DrawingLayer layer = this.Layers.FindLayer("文字");
            uint lastLayerID = 0;
            uint batchTextLayerID = 0;
            if (layer != null)
            {
                batchTextLayerID = layer.ID;
            }
            else
            {
                batchTextLayerID = 0;
            }

            // Visits every facility entity bound to the system's viewport, except pipe bends.
            foreach (var fEntity in this.FindEntities().Values)
            {
                // 作成レイアウトのユニット図を配置
                FacilityEntity fe = fEntity as FacilityEntity;
                if (fe != null)
                {
                    string vName = ToViewportName(systematic.Name);
                    if (fe.ViewportName == vName && fe.GetType() != typeof(PipeBend))
                    {
                        // Numbered routes get number labels when enabled and when they have
                        // fabrication data.
                        if (fe.IsRoute() && fe.get_SystematicNumber(systematic.NumberingType) != -1)
                        {
                            // 配管系
                            if (this.createNumberText && fe.HaveFabricateData())
                            {
                                // A flexible pipe (recognised by its original type name) is
                                // labelled only when LongestBendRoute is true in its fabrication
                                // settings.
                                if (fe.OriginEntityTypeName == "Facility.Pipe.FlexiblePipe")
                                {
                                    string w = "LongestBendRoute";
                                    if (fe.FablicateSettings.GetBoolean(w, false) == false)
                                    {
                                        continue;
                                    }
                                }

                                this.CreateText(batchTextLayerID, fe, textFormatN, systematic.Name, systematic.NumberingType);
                            }
                        }
                        else if (fe.GetType() == typeof(Valve))
                        {
                            // 弁
                            if (this.createValveText)
                            {
                                this.CreateText(batchTextLayerID, fe, textFormat, systematic.Name, systematic.NumberingType);
                            }
                        }
                        else if (fe.GetType() == typeof(Packing))
                        {
                            // パッキン
                            if (this.createPackingText)
                            {
                                this.CreateText(batchTextLayerID, fe, textFormat, systematic.Name, systematic.NumberingType);
                            }
                        }
                        else if (fe.IsFlange())
                        {
                            // フランジ
                            if (this.createFlangeText)
                            {
                                this.CreateText(batchTextLayerID, fe, textFormat, systematic.Name, systematic.NumberingType);
                            }
                        }
                        else if (fe.GetType() == typeof(Joint) && !fe.IsPipeBend())
                        {
                            // 継手（エルボ等を除く）
                            if (this.createJointText)
                            {
                                this.CreateText(batchTextLayerID, fe, textFormat, systematic.Name, systematic.NumberingType);
                            }
                        }

                        // Remembers a layer of the system's entities as the fallback for
                        // dimensions.
                        lastLayerID = fe.LayerID;
                    }
                }
            }

            if (createMeasure)
            {
                uint measureLayerID;
                if (dimLayer != null)
                {
                    measureLayerID = dimLayer.ID;
                }
                else
                {
                    // Without a 寸法線 layer, dimensions go on the last visited entity's layer, or on
                    // layer 0 if none was visited.
                    measureLayerID = lastLayerID;
                }

                // 寸法を配置
                MeasureStyleSetting measureStyle = new MeasureStyleSetting();
                string styleKey = "Cmd.UnitChart.Measure.Style.";
                if (!measureStyle.Load(styleKey, Application.Settings))
                {
                    // スタイルなしの場合は既定値
                    string key = "Default.MeasureStyleSettings.Index.Measure";
                    int me = Application.Settings.GetInt32(key, 0);
                    string n = ".";
                    string p = "Default.MeasureStyleSettings.";
                    measureStyle.Load(p + me + n, Application.Settings);
                }

                TextFormatSetting measureTextFormat = new TextFormatSetting();
                string formatKey = "Cmd.UnitChart.Measure.Format.";
                if (!measureTextFormat.Load(formatKey, Application.Settings))
                {
                    //　文字設定なしの場合は既定値
                    string key = "Default.TextFormatSettings.Index.Measure";
                    int me = Application.Settings.GetInt32(key, 0);
                    string n = ".";
                    string p = "Default.TextFormatSettings.";
                    measureTextFormat.Load(p + me + n, Application.Settings);
                }

                // Without the system's viewport, no dimensions are made.
                DrawingViewport vp = this.Viewports.Find(ToViewportName(systematic.Name));
                if (vp != null)
                {
                    // Wedge dimensions are made first. The node IDs they return push later pipe
                    // texts further out so they do not overlap.
                    List<uint> wedgeMeasuredIDs = new List<uint>();

                    // ウェッジ間の寸法を作成
                    foreach (YSystematicPipe yp in systematic.Pipes)
                    {
                        foreach (YFabricateData yData in yp.IDs.Values)
                        {
                            if (!yData.Pipe.Bend)
                            {
                                List<uint> measureIDs = this.CreateMeasureForWedge(measureLayerID, vp, systematic.NumberingType, systematic.Name, yData.Pipe, measureStyle, measureTextFormat);
                                foreach (uint id in measureIDs)
                                {
                                    if (wedgeMeasuredIDs.Contains(id) == false)
                                    {
                                        wedgeMeasuredIDs.Add(id);
                                    }
                                }
                            }
                        }
                    }

                    // 管の寸法を配置
                    UInt32Collection measuredEntityIDs = new UInt32Collection();
                    // For each non-bend pipe, packings are dimensioned between their ports, each
                    // ID at most once; then the pipe is dimensioned end to end.
                    foreach (YSystematicPipe yp in systematic.Pipes)
                    {
                        foreach (YFabricateData yData in yp.IDs.Values)
                        {
                            YFabricatePipe xPipe = yData.Pipe;
                            if (xPipe.Bend)
                            {
                                continue;
                            }

                            Point s = xPipe.StartPoint;
                            Point e = xPipe.EndPoint;

                            bool isSuccessed = false;
                            var IDs = yData.GetAllEntityIDs(true, true);
                            if (IDs != null && IDs.Count > 0)
                            {
                                foreach (uint id in IDs)
                                {
                                    if (measuredEntityIDs.Contains(id))
                                    {
                                        continue;
                                    }

                                    // ウェッジ寸法がある場合は文字を離す
                                    double textOffset = MeasureTextOffsetBase;
                                    // Nodes that carry wedge dimensions use offset 400 instead of
                                    // 200.
                                    if (wedgeMeasuredIDs.Contains(id))
                                    {
                                        textOffset = MeasureTextOffsetTwice;
                                    }

                                    Packing packing = this.FindEntity(id) as Packing;
                                    if (packing != null && packing.IsPacking() == true
                                        && packing.get_ChainedItem(1) != null
                                        && packing.get_ChainedItem(2) != null)
                                    {
                                        Point ps = packing.get_ChainedItem(1).Point;
                                        Point pe = packing.get_ChainedItem(2).Point;

                                        ValleLia.Entities.General.Measure measure = this.CreateMeasure(measureLayerID, vp, ps, pe, textOffset, measureStyle, measureTextFormat);
                                        isSuccessed = measure != null;
                                    }

                                    if (isSuccessed && !measuredEntityIDs.Contains(id))
                                    {
                                        measuredEntityIDs.Add(id);
                                    }
                                }

                                // The end-to-end dimension is skipped when a packing was
                                // dimensioned, the pipe ID is 0, and its start joint is a packing.
                                if (isSuccessed && xPipe.ID == 0 && yData.BeforeJoint != null
                                    && yData.BeforeJoint.IsPacking())
                                {
                                    continue;
                                }
                            }

                            // ウェッジ寸法がある場合は文字を離す
                            double textOffset2 = MeasureTextOffsetBase;
                            if (wedgeMeasuredIDs.Contains(xPipe.ID))
                            {
                                textOffset2 = MeasureTextOffsetTwice;
                            }

                            this.CreateMeasure(measureLayerID, vp, s, e, textOffset2, measureStyle, measureTextFormat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 系統番号の引出し文字を作成
        /// </summary>
        /// <param name="fent">配管ルート</param>
        /// <param name="setting">テキスト設定</param>
        /// <param name="viewName">ビューポートの名称</param>
        /// <returns>エレメント</returns>
        private RouteInfomationText CreateRouteInfomationText(FacilityEntity fent, TextFormatSetting setting, string viewName)
        {
            DrawingViewport view = this.Viewports.Find(ToViewportName(viewName));
            if (view == null)
            {
                GC.KeepAlive(this);

                return null;
            }

            RouteInfomationText text = (RouteInfomationText)this.CreateEntity(typeof(RouteInfomationText));
            text.SetCommonMode(null, view, ModelMode.Model);
            text.EntityTypeName = "Facility.RouteInfomationText.FabricateText";
            text.AutoResizeOfOffset = true;

            string scKey = "StaticSettings.Drawing.NumberStandardScale";
            double ns = Application.Settings.GetDouble(scKey, -1);
            if (text.IsModel && ns > 0)
            {
                text.StandardScale = ns;
            }
            else
            {
                text.StandardScale = 0;
            }

            text.FontName = setting.FamilyName;
            text.Bold = setting.Bold;
            text.Italic = setting.Italic;
            text.Lateral = false;
            text.Size = setting.TextSize;
            text.FontRatio = setting.Magnification;
            text.CharVacancy = setting.Space;
            text.LineVacancy = setting.LineSpace;
            text.HorizontalMargin = setting.LeftRightMargin;
            text.VerticalMargin = setting.TopBottomMargin;
            text.TextType = ValleLia.Primitives.Text.DrawingType.CircumscribedRectangle;
            text.Decoration = ValleLia.Primitives.Text.DecorationType.Box;
            text.Background = true;
            text.OriginFormat = "{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::系統番号{#/Link#}";
            text.HaveLine = false;

            string lenKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark";
            text.ArrowType = (ValleLia.Drawing.EdgeMark.Type)Application.Parameters.GetInt32(lenKey, 10);

            string lenKey1 = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength";
            text.ArrowL = (float)Application.Parameters.GetDouble(lenKey1, 3);

            string rtKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth";
            text.ArrowW = (float)Application.Parameters.GetDouble(rtKey, 2);

            string dKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter";
            text.ArrowD = (float)Application.Parameters.GetDouble(dKey, 1.5);

            text.LayerID = fent.LayerID;

            if (!(fent.GetType() == typeof(Duct)) && (!fent.IsElectric() || fent.IsElPipe() || fent.IsElCablePipe()))
            {
                text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Top;
            }
            else
            {
                text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
            }

            Point p = Point.ZVector;
            text.Normal = p;

            // LinkTarget設定
            text.SetRouteLink(fent.ExternalID, fent.ID);

            if (fent.IsDuct())
            {
                text.Placement = ValleLia.Drawing.Text.Alignment.Bottom;
                text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
            }
            else
            {
                text.Placement = ValleLia.Drawing.Text.Alignment.Bottom;
                text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Top;
            }

            if (string.IsNullOrEmpty(text.String))
            {
                text.Delete();
                text = null;
            }

            DrawingViewport viewport = this.Viewports.Find(ToViewportName(viewName));
            if (viewport == null)
            {
                GC.KeepAlive(this);

                return text;
            }

            return text;
        }

        /// <summary>
        /// 引出し文字を作成
        /// </summary>
        /// <param name="layerID">配置レイヤID</param>
        /// <param name="fent">対象エレメント</param>
        /// <param name="setting">テキスト設定</param>
        /// <param name="viewName">ビューポートの名称</param>
        /// <param name="numberingType">番号区分</param>
        /// <returns>エレメント</returns>
        private Text CreateText(uint layerID, FacilityEntity fent, TextFormatSetting setting, string viewName, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
        {
            string os = null;
            // Without the system's viewport, no label is created.
            DrawingViewport viewport = this.Viewports.Find(ToViewportName(viewName));
            if (viewport == null)
            {
                GC.KeepAlive(this);

                return null;
            }

            Text text = (Text)this.CreateEntity(typeof(Text));
            text.SetCommonMode(null, viewport, ModelMode.Model);
            text.AutoResizeOfOffset = true;
            string scKey = "StaticSettings.Drawing.TextStandardScale";
            double ns = Application.Settings.GetDouble(scKey, -1);

            // A positive setting fixes the label scale; otherwise 0 is set, and
            // UpdateStandardScaleEntities recomputes it when the setting is -1.
            if (text.IsModel && ns > 0)
            {
                text.StandardScale = ns;
            }
            else
            {
                text.StandardScale = 0;
            }

            text.FontName = setting.FamilyName;
            text.Bold = setting.Bold;
            text.Italic = setting.Italic;
            text.Size = setting.TextSize;
            text.FontRatio = setting.Magnification;
            text.CharVacancy = setting.Space;
            text.LineVacancy = setting.LineSpace;
            text.HorizontalMargin = setting.LeftRightMargin;
            text.VerticalMargin = setting.TopBottomMargin;
            text.HaveLine = true;

            string lenKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark";
            text.ArrowType = (ValleLia.Drawing.EdgeMark.Type)Application.Parameters.GetInt32(lenKey, 10);

            string lenKey1 = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength";
            text.ArrowL = (float)Application.Parameters.GetDouble(lenKey1, 3);

            string rtKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth";
            text.ArrowW = (float)Application.Parameters.GetDouble(rtKey, 2);

            string dKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter";
            text.ArrowD = (float)Application.Parameters.GetDouble(dKey, 1.5);

            text.TextType = ValleLia.Primitives.Text.DrawingType.RelativeCoordinatesTypes;
            text.LayerID = layerID;

            // Non-route items show their "FormatedSize" parameter underlined; routes show their
            // system number in a circle. Both draw a background unless their transparency setting
            // is on.
            if (!fent.IsRoute())
            {
                // 配管以外はサイズを表示
                string trKey = "StaticSettings.Drawing.TextTransparence";
                byte wBackNorm = !Application.Settings.GetBoolean(trKey, false) ? (byte)1 : (byte)0;
                text.Background = wBackNorm != 0;
                text.Decoration = ValleLia.Primitives.Text.DecorationType.Underline;
                os = string.Empty;
                fent.GetParameter("FormatedSize", ref os);
                text.StringFormat = os;
            }
            else
            {
                // 配管は系統番号を表示
                string x = "StaticSettings.Drawing.NumberTransparence";
                byte wBackNumber = !Application.Settings.GetBoolean(x, false) ? (byte)1 : (byte)0;
                text.Background = wBackNumber != 0;
                text.Decoration = ValleLia.Primitives.Text.DecorationType.Circle;
                short num = fent.get_SystematicNumber(numberingType);
                text.StringFormat = num.ToString();
            }

            Point p = Point.ZVector;
            Point x1 = Point.XVector;
            text.Normal = p;
            text.Vector = x1;
            text.Placement = ValleLia.Drawing.Text.Alignment.LeftBottom;
            text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Left;

            // 30度方向に引き出す
            double tan30 = System.Math.Tan(Angle.ToRadian(30));

            Point vector = text.Vector;
            double yOffset;
            if (fent.IsRoute())
            {
                yOffset = 10;
            }
            else
            {
                yOffset = -10;
            }

            Point relativePoint = new Point(10 / tan30, yOffset, 0.0);
            Point point1 = relativePoint;
            // The offset's angle relative to the text vector (the X axis) sets the base alignment.
            double offset = Angle.Revise360(point1.AngleXY() - vector.AngleXY());

            text.SetBaseAlignment(offset);
            text.RealOffset = point1;
            Point basePoint = fent.BasePoint;
            // The label anchors at the entity's base point.
            text.BasePoint = basePoint;

            GC.KeepAlive(this);

            return text;
        }

        /// <summary>
        /// ロードした継手、配管の削除
        /// </summary>
        private void DeleteOriginalFacilityEntity()
        {
            // Among the composited copies, facility entities, containers and order entities are
            // deleted; other copied objects stay.
            DbEntities dEntities = this.loadEntities;
            if (dEntities != null && dEntities.Count != 0)
            {
                foreach (DbEntity de in this.loadEntities.Values)
                {
                    // 管要素を削除
                    if (de is FacilityEntity)
                    {
                        de.Delete();
                    }
                    else if (de.GetType() == typeof(Container) || de.GetType() == typeof(SystematicOrder))
                    {
                        de.Delete();
                    }
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Measure生成
        /// </summary>
        /// <param name="layerID">配置レイヤID</param>
        /// <param name="view">配置するビューポート</param>
        /// <param name="s">始端点</param>
        /// <param name="e">終端点</param>
        /// <param name="textOffset">文字の引き出し量</param>
        /// <param name="style">スタイル設定用</param>
        /// <param name="textFormat">文字設定用</param>
        /// <returns>寸法線</returns>
        private ValleLia.Entities.General.Measure CreateMeasure(uint layerID, DrawingViewport view, Point s, Point e, double textOffset, MeasureStyleSetting style, TextFormatSetting textFormat)
        {
            // Returns null when the dimension direction is parallel to the view normal, because no
            // in-view perpendicular exists.
            Point sp = e - s;
            Point yvector = sp.UnitVector();
            Point normal = view.Normal;
            if (yvector.IsParallel(normal))
            {
                GC.KeepAlive(this);

                return null;
            }

            // The text direction is perpendicular to the dimension, within the view.
            Point xvector = Point.Cross(yvector, normal);
            Point vector = xvector;

            // 画面上で読める向きになるよう文字の配置方向を修正
            Matrix m = view.TransformMatrix;
            // The text direction is checked in screen space, with d = tan 75° ≈ 3.73. It is
            // flipped when its angle is roughly between 195° and 15° (passing through 0°), so text
            // stays readable. For example, 300° becomes 120°, and (1, 0.1) flips because 1 > 0.1 ×
            // 3.73.
            Point px = xvector * m;
            double tx = px.X;
            double ty = px.Y;
            double d = System.Math.Tan(Angle.ToRadian(75));
            if ((tx >= 0 && ty <= 0) == true)
            {
                vector = vector * -1;
            }
            else if (tx > 0 && ty > 0 && System.Math.Abs(tx) > System.Math.Abs(ty) * d)
            {
                vector = vector * -1;
            }
            else if (tx < 0 && ty < 0)
            {
                double mva = System.Math.Abs(ty) * d;
                if (System.Math.Abs(tx) < mva)
                {
                    vector = vector * -1;
                }
            }

            GC.KeepAlive(this);

            // Hands the chosen direction to the overload that builds the entity.
            return this.CreateMeasure(layerID, view, s, e, vector, textOffset, style, textFormat);
        }

        /// <summary>
        /// Measure生成
        /// </summary>
        /// <param name="layerID">配置レイヤID</param>
        /// <param name="view">配置するビューポート</param>
        /// <param name="s">始端点</param>
        /// <param name="e">終端点</param>
        /// <param name="yvector">文字の引き出し方向</param>
        /// <param name="textOffset">文字の引き出し量</param>
        /// <param name="style">スタイル設定用</param>
        /// <param name="textFormat">文字設定用</param>
        /// <returns>寸法線</returns>
        private ValleLia.Entities.General.Measure CreateMeasure(uint layerID, DrawingViewport view, Point s, Point e, Point yvector, double textOffset, MeasureStyleSetting style, TextFormatSetting textFormat)
        {
            // A zero-length dimension returns null.
            if (s.IsNear(e))
            {
                GC.KeepAlive(this);

                return null;
            }

            Point sp = e - s;
            Point uv = sp.UnitVector();
            Point normal = view.Normal;
            if (uv.IsParallel(normal))
            {
                GC.KeepAlive(this);

                return null;
            }

            // The measure normal is perpendicular to the dimension and lies in the plane of the
            // dimension and the view normal.
            Point px = Point.Cross(uv, normal);
            Point py = Point.Cross(uv, px);
            normal = py.UnitVector();

            ValleLia.Entities.General.Measure measure = this.CreateEntity(typeof(ValleLia.Entities.General.Measure)) as ValleLia.Entities.General.Measure;
            Point yp = e - s;
            Point vector1 = yp.UnitVector();
            measure.Vector = vector1;
            measure.Normal = normal;
            Point ov = yvector * textOffset;
            // The text sits at the midpoint plus direction × offset. For example, s = (0,0,0), e =
            // (1000,0,0), direction (0,1,0) and offset 200 give (500,200,0).
            Point center = (s + e) / 2 + ov; // 文字位置
            measure.Center = center;
            measure.DragPoint0 = s;
            measure.DragPoint1 = e;
            measure.SetCommonMode(null, view, ModelMode.Model);

            // 画面に合わせた倍率を調整
            string scKey = "StaticSettings.Drawing.MeasureStandardScale";
            double ns = Application.Settings.GetDouble(scKey, -1);

            // Same scale rule as labels: a positive setting fixes it, otherwise 0.
            if (measure.IsModel && ns > 0)
            {
                measure.StandardScale = ns;
            }
            else
            {
                measure.StandardScale = 0;
            }

            measure.FontSize = textFormat.TextSize;
            measure.FontRatio = textFormat.Magnification;
            measure.FontName = textFormat.FamilyName;
            measure.Bold = textFormat.Bold;
            measure.Italic = textFormat.Italic;
            measure.VerticalMargin = textFormat.TopBottomMargin;
            measure.CharVacancy = textFormat.Space;
            measure.ArrowTypeS = StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(style.ArrowType1);
            measure.ArrowTypeE = StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(style.ArrowType2);
            measure.ArrowL = (float)style.ArrowLength;
            measure.ArrowW = (float)style.ArrowWidth;
            measure.ArrowD = (float)style.ArrowDiameter;
            measure.DigitNumber = style.DigitNumber;
            // Commas are turned off when the style hides them.
            byte wTextCommon = !style.ShowComma ? (byte)1 : (byte)0;
            measure.TextCommaOff = wTextCommon != 0;

            string bKey = "StaticSettings.Drawing.MeasureBillboard";
            measure.Billboard = Application.Settings.GetBoolean(bKey, true);
            string lKey = "StaticSettings.Drawing.MeasureTransparence";
            byte wBack = !Application.Settings.GetBoolean(lKey, false) ? (byte)1 : (byte)0;
            measure.Background = wBack != 0;
            measure.LayerID = layerID;
            // Zero pen values are set on every measure this method creates.
            measure.PenColor = 0;
            measure.PenWidth = 0;
            measure.PenPattern = 0;

            // 引き出し線のクリアランスはデフォルト値
            measure.Offset = style.Offset;

            // 文字の引き出しはデフォルト値
            measure.Gap = style.Gap;
            GC.KeepAlive(this);

            return measure;
        }

        /// <summary>
        /// 管に接続しているウェッジ間の寸法線を作成
        /// </summary>
        /// <param name="layerID">配置レイヤID</param>
        /// <param name="view">配置するビューポート</param>
        /// <param name="numberingType">番号区分</param>
        /// <param name="systematicName">系統名</param>
        /// <param name="fabricatePipe">指定管</param>
        /// <param name="style">スタイル設定用</param>
        /// <param name="textFormat">文字設定用</param>
        /// <returns>寸法を作成した管のノードIDの一覧</returns>
        private List<uint> CreateMeasureForWedge(uint layerID, DrawingViewport view, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType, string systematicName, YFabricatePipe fabricatePipe
            , MeasureStyleSetting style, TextFormatSetting textFormat)
        {
            // Each early exit returns an empty list, so callers never get null.
            Point s = fabricatePipe.StartPoint;
            Point e = fabricatePipe.EndPoint;
            if (s.IsNear(e))
            {
                GC.KeepAlive(this);

                return new List<uint>();
            }

            Point sp = e - s;
            Point uv = sp.UnitVector();

            // The direction is flipped to have non-negative Y. `up` records the flip so that the
            // pipe ends are inserted in reverse.
            bool up = (uv.Y < 0);
            if (up == true)
            {
                uv = -uv;
            }

            Point normal = view.Normal;
            if (uv.IsParallel(normal))
            {
                GC.KeepAlive(this);

                return new List<uint>();
            }

            Pipe pipeBase = this.FindEntity(fabricatePipe.ID) as Pipe;
            if (pipeBase == null || pipeBase.ChainedItems[1] == null
                || pipeBase.ChainedItems[2] == null)
            {
                GC.KeepAlive(this);

                return new List<uint>();
            }

            // 管に接続しているウェッジを取得
            DbEntities wedges = pipeBase.GetWedges();
            if (wedges == null || wedges.Count == 0)
            {
                GC.KeepAlive(this);

                return new List<uint>();
            }

            List<Tuple<double, Joint>> tupleList = new List<Tuple<double, Joint>>();
            // Only wedges of this system that have both ports are kept.
            foreach (DbEntity de in wedges)
            {
                Joint wedge = de as Joint;
                if (wedge == null || string.IsNullOrEmpty(wedge.get_SystematicName(numberingType))
                    || wedge.ChainedItems[1] == null || wedge.ChainedItems[2] == null)
                {
                    continue;
                }

                if (systematicName != wedge.get_SystematicName(numberingType))
                {
                    continue;
                }

                double d = Point.Valvavan(wedge.BasePoint, uv);
                Tuple<double, Joint> tuple = new Tuple<double, Joint>(d, wedge);
                tupleList.Add(tuple);
            }

            // Wedges are sorted ascending by the value Point.Valvavan gives for their base point
            // and the pipe direction.
            tupleList.Sort(new JointListComparer());

            Line targetLine = new Line(s, e);
            Line projTargetLine = targetLine;

            // Port directions are brought into the plane set by the view normal and the pipe
            // direction.
            Matrix mat = Matrix.ToPlane(normal, uv);

            List<Point> jLeftPoint = new List<Point>();
            List<Point> jRightPoint = new List<Point>();
            foreach (Tuple<double, Joint> tuple in tupleList)
            {
                Joint wedge = tuple.Item2;
                Point psp = wedge.ChainedItems[1].Point;
                Point pep = wedge.ChainedItems[2].Point;
                Point pp = pep - psp;
                Point wv = pp.UnitVector();
                wv = wv * mat;
                Point wTp = uv * mat;
                Point uwTp = normal * mat;
                Point wDp = wedge.BasePoint;
                // Each wedge's base is projected onto the pipe line. A port direction parallel to
                // the normal, or to the left of the pipe direction, puts it in the right chain;
                // otherwise it goes in the left chain.
                Point proj = projTargetLine.Project(wDp);
                if (wv.IsParallel(uwTp))
                {
                    jRightPoint.Add(proj);
                }
                else if (wTp.IsLeftVectorXY(wv))
                {
                    jRightPoint.Add(proj);
                }
                else
                {
                    jLeftPoint.Add(proj);
                }
            }

            // A non-empty chain is bracketed by the pipe ends. For example, right wedges projected
            // to p1 and p2 give [s, p1, p2, e] and three dimensions.
            if (jRightPoint.Count > 0)
            {
                if (up == true)
                {
                    jRightPoint.Insert(0, e);
                    jRightPoint.Add(s);
                }
                else
                {
                    jRightPoint.Insert(0, s);
                    jRightPoint.Add(e);
                }
            }

            if (jLeftPoint.Count > 0)
            {
                if (up == true)
                {
                    jLeftPoint.Insert(0, e);
                    jLeftPoint.Add(s);
                }
                else
                {
                    jLeftPoint.Insert(0, s);
                    jLeftPoint.Add(e);
                }
            }

            // 寸法の引き出し方向
            Point a = Point.Cross(normal, uv);

            List<ValleLia.Entities.General.Measure> rightMeasures = new List<ValleLia.Entities.General.Measure>();
            for (int i = 1; i < jRightPoint.Count; i++)
            {
                Point p1 = jRightPoint[i];
                Point p2 = jRightPoint[i - 1];

                ValleLia.Entities.General.Measure rm = this.CreateMeasure(layerID, view, p2, p1, a, MeasureTextOffsetBase, style, textFormat);
                if (rm != null)
                {
                    rightMeasures.Add(rm);
                }
            }

            if (rightMeasures.Count > 1)
            {
                // Consecutive dimensions are linked as neighbours through their
                // MeasurePoint0/MeasurePoint1 ends.
                for (int i = 1; i < rightMeasures.Count; i++)
                {
                    // 隣の寸法とリンク
                    string l = "MeasurePoint0";
                    string l1 = "MeasurePoint1";

                    rightMeasures[i - 1].AddLink_NeighborMeasure1(rightMeasures[i], l);
                    rightMeasures[i].AddLink_NeighborMeasure0(rightMeasures[i - 1], l1);
                }
            }

            List<ValleLia.Entities.General.Measure> leftMeasures = new List<ValleLia.Entities.General.Measure>();
            for (int i = 1; i < jLeftPoint.Count; i++)
            {
                Point rp2 = -a; // 逆向き

                Point p1 = jLeftPoint[i];
                Point p2 = jLeftPoint[i - 1];

                ValleLia.Entities.General.Measure rm = this.CreateMeasure(layerID, view, p2, p1, rp2, MeasureTextOffsetBase, style, textFormat);
                if (rm != null)
                {
                    leftMeasures.Add(rm);
                }
            }

            if (leftMeasures.Count > 1)
            {
                for (int i = 1; i < leftMeasures.Count; i++)
                {
                    // 隣の寸法とリンク
                    string l = "MeasurePoint0";
                    string l1 = "MeasurePoint1";

                    leftMeasures[i - 1].AddLink_NeighborMeasure1(leftMeasures[i], l);
                    leftMeasures[i].AddLink_NeighborMeasure0(leftMeasures[i - 1], l1);
                }
            }

            // 文字が反対側になる場合は逆側の寸法を判定する
            Matrix ct = view.TransformMatrix;
            Point cx = a * ct;
            double tx = cx.X;
            double ty = cx.Y;
            double dTan = System.Math.Tan(Angle.ToRadian(75));
            bool isReverse = (tx >= 0 && ty <= 0)
                || (tx > 0 && ty > 0 && System.Math.Abs(tx) > System.Math.Abs(ty) * dTan)
                || (tx < 0 && ty < 0 && System.Math.Abs(tx) < System.Math.Abs(ty) * dTan);

            // When that chain has dimensions, the straight and branch node IDs of the pipe's
            // container are returned, so their texts are pushed further out.
            bool hasMeasure = isReverse ? jLeftPoint.Count > 0 : jRightPoint.Count > 0;
            if (hasMeasure)
            {
                List<uint> retList = new List<uint>();

                // 寸法を作成した管のノードID
                ContainerNode cNode = pipeBase.GetContainerNode();
                if (cNode != null)
                {
                    foreach (ContainerNode node in cNode.GetNodes_StraightNodeWithBranchingNode())
                    {
                        if (!retList.Contains(node.ID))
                        {
                            retList.Add(node.ID);
                        }
                    }
                }

                GC.KeepAlive(this);

                return retList;
            }

            return new List<uint>();
        }

        /// <summary>
        /// バーリングのメイン管への差込み深さを設定
        /// </summary>
        /// <param name="fent">設定対象エレメント</param>
        /// <returns>処理成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetBurringDisplayData(FacilityEntity fent)
        {
            // Only Burring entities get an insertion depth.
            if (fent.GetType() != typeof(Burring))
            {
                GC.KeepAlive(this);

                return false;
            }

            ContainerNode cNode = fent.GetContainerNode();
            if (cNode == null)
            {
                GC.KeepAlive(this);

                return false;
            }

            // Depth = half the parent pipe's Size.Value2 minus the distance from the burring to
            // the parent line. For example, 100 and 45 give 5. If the parent is not a Pipe, the
            // size is 0.
            ContainerNode pNode = cNode.GetWedgeParentRouteNode();
            if (pNode != null && pNode.ID > 0)
            {
                double pSize = 0;
                DbEntity pEntity = this.FindEntity(pNode.ID);
                if (pEntity != null && pEntity.GetType() == typeof(Pipe))
                {
                    Pipe pipe = pEntity as Pipe;
                    if (pipe != null)
                    {
                        pSize = pipe.Size.Value2;
                    }
                    else
                    {
                        GC.KeepAlive(this);

                        return false;
                    }
                }

                Point bPoint = fent.BasePoint;
                Point projectPoint = pNode.Movement.GetOnLinePoint(fent.BasePoint);

                double d = pSize * 0.5 - projectPoint.Distance(bPoint);
                string lKey = "メイン管への差込み深さ";

                // The depth is stored as a string part parameter under メイン管への差込み深さ.
                fent.set_PartsData(lKey, d.ToString());

                return true;
            }

            GC.KeepAlive(this);

            return false;
        }

        /// <summary>
        /// 配管の接続部の長さを修正
        /// </summary>
        /// <param name="fent">配管図形</param>
        /// <returns>処理成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdatePipeChainedItemLength(FacilityEntity fent)
        {
            if (fent.GetType() != typeof(Pipe))
            {
                GC.KeepAlive(this);

                return false;
            }

            Pipe pipe = (Pipe)fent;
            // Each port's insert length is the component of (pipe end - port point) along the port
            // vector.
            if (fent.get_ChainedItem(1) != null)
            {
                Point spoint = pipe.StartPoint;
                Point endPoint = fent.get_ChainedItem(1).Point;
                Point piP = spoint - endPoint;
                Point piVt = fent.get_ChainedItem(1).Vector;
                fent.get_ChainedItem(1).InsertLength = piP.ComponentsOfVector(piVt);
            }

            if (fent.get_ChainedItem(2) != null)
            {
                Point epoint = pipe.EndPoint;
                Point pPoint = fent.get_ChainedItem(2).Point;
                Point piP = epoint - pPoint;
                Point piVt = fent.get_ChainedItem(2).Vector;
                fent.get_ChainedItem(2).InsertLength = piP.ComponentsOfVector(piVt);
            }

            // ウェッジの場合は、芯にあわせる
            ContainerNode cNode = fent.GetContainerNode();
            if (cNode == null)
            {
                GC.KeepAlive(this);

                return false;
            }

            // ウェッジ接続の場合は管の長さを補正
            if (cNode.Parent != null && cNode.Parent.IsWedgeNode())
            {
                ContainerNode rteNode = cNode.Parent.GetWedgeParentRouteNode();
                if (rteNode != null)
                {
                    Point bPoint = cNode.Parent.Movement.OrignPoint;
                    Point projectPoint = rteNode.Movement.GetOnLinePoint(cNode.Parent.Movement.OrignPoint);

                    double distance = projectPoint.Distance(bPoint);
                    short port = (short)cNode.GetPortNo(cNode.Parent);
                    if (fent.ChainedItems[port] != null)
                    {
                        fent.ChainedItems[port].Length -= distance;
                    }
                }
            }

            // The same correction applies to a wedge in branch 0.
            if (cNode.get_Branch(0) != null && cNode.get_Branch(0).IsWedgeNode())
            {
                ContainerNode rteNode = cNode.get_Branch(0).GetWedgeParentRouteNode();
                if (rteNode != null)
                {
                    Point bPoint = cNode.get_Branch(0).Movement.OrignPoint;
                    Point projectPoint = rteNode.Movement.GetOnLinePoint(cNode.get_Branch(0).Movement.OrignPoint);

                    double distance = projectPoint.Distance(bPoint);
                    short port = (short)cNode.GetPortNo(cNode.get_Branch(0));
                    if (fent.ChainedItems[port] != null)
                    {
                        fent.ChainedItems[port].Length -= distance;
                    }
                }
            }

            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// ユニット図用の型式に変更
        /// </summary>
        /// <param name="fent">エレメント</param>
        private void UpdateEntityTypeName(FacilityEntity fent)
        {
            // User parts keep their own type.
            if (fent.GetType() == typeof(UserPart))
            {
                GC.KeepAlive(this);
                return;
            }

            // The first two segments of the type name are kept and ".UnitChartShape" is appended,
            // with the original saved first. For example, "Facility.Pipe.FlexiblePipe" becomes
            // "Facility.Pipe.UnitChartShape". A name with no dot stays unchanged.
            string[] eData = fent.EntityTypeName.Split('.');
            if (eData != null && eData.Length > 1)
            {
                fent.OriginEntityTypeName = fent.EntityTypeName;
                string r = ".UnitChartShape";
                fent.SetEntityTypeNameNoRevice(eData[0] + "." + eData[1] + r);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 長さ情報を加工データに格納する
        /// </summary>
        /// <param name="fent">エレメント</param>
        /// <returns>処理成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdateLength(FacilityEntity fent)
        {
            string value = null;
            string value1 = null;
            // For a pipe, fabrication settings are created if missing, then the bend lengths are
            // copied. Bend routes also get the part lengths.
            Pipe entity = fent as Pipe;
            if (entity != null)
            {
                if (fent.FablicateSettings == null)
                {
                    fent.CreateTopFabricateData();
                }

                if (fent.FablicateSettings != null)
                {
                    value = null;

                    // 属性値設定
                    string key;

                    if (fent.GetParameter("BendLengthRealLines", ref value) == true)
                    {
                        key = "BendLengthRealLines";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (fent.GetParameter("BendLengthCenterLines", ref value) == true)
                    {
                        key = "BendLengthCenterLines";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (entity.IsBendRoute() == true)
                    {
                        if (fent.GetParameter("BendPartLengthRealLines", ref value) == true)
                        {
                            key = "BendPartLengthRealLines";
                            fent.FablicateSettings.set_String(key, value);
                        }

                        if (fent.GetParameter("BendPartLengthCenterLines", ref value) == true)
                        {
                            key = "BendPartLengthCenterLines";
                            fent.FablicateSettings.set_String(key, value);
                        }
                    }

                    GC.KeepAlive(this);

                    return true;
                }
            }

            // A PipeBend copies only the part lengths.
            if (fent is PipeBend)
            {
                if (fent.FablicateSettings == null)
                {
                    fent.CreateTopFabricateData();
                }

                if (fent.FablicateSettings != null)
                {
                    value1 = null;

                    // 属性値設定
                    if (fent.GetParameter("BendPartLengthRealLines", ref value1) == true)
                    {
                        string key = "BendPartLengthRealLines";
                        fent.FablicateSettings.set_String(key, value1);
                    }

                    if (fent.GetParameter("BendPartLengthCenterLines", ref value1) == true)
                    {
                        string key = "BendPartLengthCenterLines";
                        fent.FablicateSettings.set_String(key, value1);
                    }

                    GC.KeepAlive(this);

                    return true;
                }
            }

            // Any other type is left untouched, and false is returned.
            return false;
        }

        /// <summary>
        /// 加工方法の表示値を加工データに格納する
        /// </summary>
        /// <param name="fent">エレメント</param>
        /// <returns>処理成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdateFabricateDB(FacilityEntity fent)
        {
            string value = null;
            // Entities that pass CheckFabricateDB have their method parameters stored under
            // ShowMethod* keys in their fabrication settings.
            if (fent.CheckFabricateDB())
            {
                if (fent.FablicateSettings == null)
                {
                    fent.CreateTopFabricateData();
                }

                if (fent.FablicateSettings != null)
                {
                    value = null;

                    string key;
                    if (fent.GetParameter("MethodWeld", ref value) == true)
                    {
                        key = "ShowMethodWeld";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (fent.GetParameter("MethodFlare", ref value) == true)
                    {
                        key = "ShowMethodFlare";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (fent.GetParameter("MethodGrooving", ref value) == true)
                    {
                        key = "ShowMethodGrooving";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (fent.GetParameter("MethodExpansion", ref value) == true)
                    {
                        key = "ShowMethodExpansion";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (fent.GetParameter("MethodClincher", ref value) == true)
                    {
                        key = "ShowMethodClincher";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (fent.GetParameter("MethodBend", ref value) == true)
                    {
                        key = "ShowMethodBend";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    if (fent.GetParameter("MethodBurring", ref value) == true)
                    {
                        key = "ShowMethodBurring";
                        fent.FablicateSettings.set_String(key, value);
                    }

                    GC.KeepAlive(this);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 画面固定のエンティティを更新
        /// </summary>
        private void UpdateStandardScaleEntities()
        {
            // When a scale setting is -1, each text gets 1 / its surface's TransformScale, or 1
            // without one. For example, 0.02 gives 50.
            string tKey = "StaticSettings.Drawing.TextStandardScale";
            if (Application.Settings.GetDouble(tKey, -1) == -1)
            {
                // 文字の倍率再計算
                foreach (DbEntity de in this.FindEntities(typeof(Text)).Values)
                {
                    Text eText = (Text)de;
                    if (eText.OwnerDrawingSurface != null && eText.OwnerDrawingSurface.TransformScale != 0)
                    {
                        eText.StandardScale = 1 / eText.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        eText.StandardScale = 1;
                    }
                }
            }

            string tkeyRule = "StaticSettings.Drawing.NumberStandardScale";
            // Route-information texts use the same rule.
            if (Application.Settings.GetDouble(tkeyRule, -1) == -1)
            {
                // 系統番号の倍率再計算
                foreach (DbEntity ce in this.FindEntities(typeof(RouteInfomationText)).Values)
                {
                    RouteInfomationText rText = (RouteInfomationText)ce;
                    if (rText.OwnerDrawingSurface != null && rText.OwnerDrawingSurface.TransformScale != 0)
                    {
                        rText.StandardScale = 1 / rText.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        rText.StandardScale = 1;
                    }
                }
            }

            string tKeyl = "StaticSettings.Drawing.MeasureStandardScale";
            // Measures use the same rule.
            if (Application.Settings.GetDouble(tKeyl, -1) == -1)
            {
                // 寸法線の倍率再計算
                foreach (DbEntity ce in this.FindEntities(typeof(ValleLia.Entities.General.Measure)).Values)
                {
                    ValleLia.Entities.General.Measure rText = (ValleLia.Entities.General.Measure)ce;
                    if (rText.OwnerDrawingSurface != null && rText.OwnerDrawingSurface.TransformScale != 0)
                    {
                        rText.StandardScale = 1 / rText.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        rText.StandardScale = 1;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 溶接種別からハウジング形かを判定
        /// </summary>
        /// <param name="method">溶接種類名</param>
        /// <returns>ハウジング形の場合はtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsHousing(string method)
        {
            if (string.IsNullOrEmpty(method))
            {
                GC.KeepAlive(this);
                return false;
            }

            int i;
            Dictionary<string, int> wd = this.weldDic;
            if (wd != null && wd.ContainsKey(method))
            {
                i = this.weldDic[method];
                switch (i)
                {
                    case 4:
                    case 5:
                        GC.KeepAlive(this);
                        return true;
                    default:
                        return false;
                }
            }

            GC.KeepAlive(this);

            return false;
        }

        /// <summary>
        /// 単独のフランジ・パッキンの非表示を解除する
        /// </summary>
        /// <param name="systematics">系統集合</param>
        private void UpdateUnitChartHidePacking(YSystematics systematics)
        {
            // For numbered rows, a hidden start or end joint is un-hidden when its container has a
            // single node and it is a flange or packing.
            foreach (YSystematic wSy in systematics.SystematicsDic.Values)
            {
                foreach (YSystematicPipe yp in wSy.Pipes)
                {
                    if (yp.Number < 0)
                    {
                        continue;
                    }

                    ContainerNode cNode;
                    ContainerNode cNode2;
                    foreach (YFabricateData yFab in yp.IDs.Values)
                    {
                        if (yFab.BeforeJoint != null && yFab.BeforeJoint.HideUnitChart == true)
                        {
                            FacilityEntity fOver = this.FindEntity(yFab.BeforeJoint.ID) as FacilityEntity;
                            if (fOver != null)
                            {
                                cNode = fOver.GetContainerNode();
                                if (cNode != null && cNode.NodeCount == 1)
                                {
                                    if (fOver.IsFlange() || yFab.BeforeJoint.IsPacking())
                                    {
                                        yFab.BeforeJoint.HideUnitChart = false;
                                    }
                                }
                            }
                        }

                        if (yFab.NextJoint != null && yFab.NextJoint.HideUnitChart == true)
                        {
                            FacilityEntity fNext = this.FindEntity(yFab.NextJoint.ID) as FacilityEntity;
                            if (fNext != null)
                            {
                                cNode2 = fNext.GetContainerNode();
                                if (cNode2 != null && cNode2.NodeCount == 1)
                                {
                                    if (fNext.IsFlange() || yFab.NextJoint.IsPacking())
                                    {
                                        yFab.NextJoint.HideUnitChart = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配管部材区分を作成する
        /// </summary>
        /// <param name="entities">作成対象</param>
        /// <param name="replacedInfo">中継テーブル</param>
        /// <param name="replacedCustomPatternNo">新規カスタムパターン登録情報</param>
        /// <param name="version">取込み図面の図面バージョン</param>
        private void CreateFacilityPartsSubSet(DbEntities entities, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo, uint version)
        {
            DbEntity newEntity;
            // An existing subset with the same name is reused; otherwise the subset is cloned, its
            // patterns are remapped, and version conversions are applied.
            DbEntities sourceEntities = this.FindEntities(typeof(PartsSubSet));
            foreach (var item in entities.Values)
            {
                // 配管部材区分を取得
                PartsSubSet entity = item as PartsSubSet;
                if (entity == null)
                {
                    continue;
                }

                newEntity = null;

                // 名称で検索
                foreach (var item2 in sourceEntities.Values)
                {
                    PartsSubSet dbEntity = item2 as PartsSubSet;
                    if (dbEntity.Name == entity.Name)
                    {
                        newEntity = dbEntity;
                        break;
                    }
                }

                // 図面に配管部材区分がない場合は新規作成
                if (newEntity == null)
                {
                    newEntity = this.CreateEntity(entity);
                    newEntity.ReplacedPatternNo(replacedCustomPatternNo);

                    // 旧バージョンのデータを変換
                    if (version < 0x01040000u)
                    {
                        PartsSubSet dEntity = newEntity as PartsSubSet;
                        if (dEntity != null)
                        {
                            dEntity.EntityConvert2();
                        }
                    }

                    // フランジ対応
                    if (version < 0x01050000u)
                    {
                        PathConvertInfos fromPathConvertInfo = PartsSubSetInfos.GetPathConvertInfo();

                        PartsSubSet psEntity = newEntity as PartsSubSet;
                        if (psEntity != null)
                        {
                            psEntity.ConvertParts(fromPathConvertInfo);
                        }
                    }

                    // サイズ対応
                    if (version < 0x03000100u)
                    {
                        PartsSubSet dEntity = newEntity as PartsSubSet;
                        if (dEntity != null)
                        {
                            dEntity.EntityConvert03000100();
                        }
                    }

                    // 材料コード廃止対応
                    if (version < 0x03000006u)
                    {
                        PartsSubSet dEntity = newEntity as PartsSubSet;
                        if (dEntity != null)
                        {
                            dEntity.EntityConvert3();
                        }
                    }

                    if (version < 0x04000100u)
                    {
                        PartsSubSet dEntity = newEntity as PartsSubSet;
                        if (dEntity != null)
                        {
                            dEntity.Optimize();
                        }
                    }

                    // Either way, the old ID then maps to the subset used.
                    if (newEntity == null)
                    {
                        continue;
                    }
                }

                // 中継テーブルの作成
                replacedInfo.SetNewID(entity.ID, newEntity.ID);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 継手の加工値の表示文字列取得
        /// </summary>
        /// <param name="key">加工方法</param>
        /// <param name="jointSum">継手の集計</param>
        /// <returns>表示文字列</returns>
        private string GetJointFabricateValue(string key, JointSum jointSum)
        {
            string retStr = null;
            // Weld and flare return joined text for a non-empty list; the other methods loop to
            // the same text. The result is null for an empty list or an unknown key.
            switch (key)
            {
                case "MethodWeld":
                    if (jointSum.Welds.Count > 0)
                    {
                        return jointSum.WeldText;
                    }

                    break;
                case "MethodFlare":
                    if (jointSum.Flares.Count > 0)
                    {
                        return jointSum.FlareText;
                    }

                    break;
                case "MethodGrooving":
                {
                    int i4 = 0;
                    if (0 < jointSum.Groovings.Count)
                    {
                        do
                        {
                            retStr = jointSum.GroovingText;
                            i4++;
                        }
                        while (i4 < jointSum.Groovings.Count);
                    }
                }

                break;
                case "MethodExpansion":
                {
                    int i3 = 0;
                    if (0 < jointSum.Expansions.Count)
                    {
                        do
                        {
                            retStr = jointSum.ExpansionText;
                            i3++;
                        }
                        while (i3 < jointSum.Expansions.Count);
                    }
                }

                break;
                case "MethodClincher":
                {
                    int i2 = 0;
                    if (0 < jointSum.Clinchers.Count)
                    {
                        do
                        {
                            retStr = jointSum.ClincherText;
                            i2++;
                        }
                        while (i2 < jointSum.Clinchers.Count);
                    }
                }

                break;
                case "MethodBend":
                {
                    int i1 = 0;
                    if (0 < jointSum.Bends.Count)
                    {
                        do
                        {
                            retStr = jointSum.BendText;
                            i1++;
                        }
                        while (i1 < jointSum.Bends.Count);
                    }
                }

                break;
                case "MethodBurring":
                {
                    int i0 = 0;
                    if (0 < jointSum.Burrings.Count)
                    {
                        do
                        {
                            retStr = jointSum.BurringText;
                            i0++;
                        }
                        while (i0 < jointSum.Burrings.Count);
                    }
                }

                break;
            }

            GC.KeepAlive(this);

            return retStr;
        }

        /// <summary>
        /// 継手の加工値を合計する
        /// </summary>
        /// <param name="key">加工方法</param>
        /// <param name="jointSums">継手の集計</param>
        /// <param name="dsum">合計値</param>
        /// <returns>加工値の有無</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetJointFabricateValueALL(string key, List<JointSum> jointSums, ref double dsum)
        {
            bool retBln = false;

            // Adds every value of the chosen method across all joints to dsum, on top of the
            // caller's starting value. Returns true if any list was non-empty.
            foreach (JointSum jsSum in jointSums)
            {
                switch (key)
                {
                    case "MethodWeld":
                    {
                        int i6 = 0;
                        if (0 < jsSum.Welds.Count)
                        {
                            retBln = true;
                            do
                            {
                                double d6 = dsum;
                                dsum = jsSum.Welds[i6] + d6;
                                i6++;
                            }
                            while (i6 < jsSum.Welds.Count);
                        }
                    }

                        break;
                    case "MethodFlare":
                    {
                        int i5 = 0;
                        if (0 < jsSum.Flares.Count)
                        {
                            retBln = true;
                            do
                            {
                                double d5 = dsum;
                                dsum = jsSum.Flares[i5] + d5;
                                i5++;
                            }
                            while (i5 < jsSum.Flares.Count);
                        }
                    }

                        break;
                    case "MethodGrooving":
                    {
                        int i4 = 0;
                        if (0 < jsSum.Groovings.Count)
                        {
                            retBln = true;
                            do
                            {
                                double d4 = dsum;
                                dsum = jsSum.Groovings[i4] + d4;
                                i4++;
                            }
                            while (i4 < jsSum.Groovings.Count);
                        }
                    }

                        break;
                    case "MethodExpansion":
                    {
                        int i3 = 0;
                        if (0 < jsSum.Expansions.Count)
                        {
                            retBln = true;
                            do
                            {
                                double d3 = dsum;
                                dsum = jsSum.Expansions[i3] + d3;
                                i3++;
                            }
                            while (i3 < jsSum.Expansions.Count);
                        }
                    }

                        break;
                    case "MethodClincher":
                    {
                        int i2 = 0;
                        if (0 < jsSum.Clinchers.Count)
                        {
                            retBln = true;
                            do
                            {
                                double d2 = dsum;
                                dsum = jsSum.Clinchers[i2] + d2;
                                i2++;
                            }
                            while (i2 < jsSum.Clinchers.Count);
                        }
                    }

                        break;
                    case "MethodBend":
                    {
                        int i1 = 0;
                        if (0 < jsSum.Bends.Count)
                        {
                            retBln = true;
                            do
                            {
                                double d1 = dsum;
                                dsum = jsSum.Bends[i1] + d1;
                                i1++;
                            }
                            while (i1 < jsSum.Bends.Count);
                        }
                    }

                        break;
                    case "MethodBurring":
                    {
                        int i0 = 0;
                        if (0 < jsSum.Burrings.Count)
                        {
                            retBln = true;
                            do
                            {
                                double d0 = dsum;
                                dsum = jsSum.Burrings[i0] + d0;
                                i0++;
                            }
                            while (i0 < jsSum.Burrings.Count);
                        }
                    }

                        break;
                }
            }

            GC.KeepAlive(this);

            return retBln;
        }

        /// <summary>
        /// ID対応表のXML出力
        /// </summary>
        /// <param name="replacedInfo">中継テーブル</param>
        private void OutPutXML(ReplacedInformation replacedInfo)
        {
            // Opens the given XML file and appends an EntityIDTable with one Entity element
            // (OledID, NewID) per mapping.
            XmlDocument doc = ValleLia.Tools.Xml.OpenXmlDocument(this.xmlTempFileName);
            if (doc == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // 最初の要素
            XmlElement root = doc.DocumentElement;
            // A file with no root element gets no table.
            if (root == null || root.ChildNodes == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // EntityIDTable要素を作る
            XmlElement idTableElement;
            string xmlTable = "EntityIDTable";

            idTableElement = doc.CreateElement(xmlTable, root.NamespaceURI);
            if (idTableElement == null)
            {
                GC.KeepAlive(this);
                return;
            }

            root.AppendChild(idTableElement);

            // 各エンティティのIDの対応を出力
            foreach (UInt32 oledID in replacedInfo.Dictionary.Keys)
            {
                // Entity要素を作る
                XmlElement xEntity;
                string n = "Entity";
                xEntity = doc.CreateElement(n, root.NamespaceURI);
                if (xEntity == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // 属性設定
                UInt32 oledValue = oledID;
                string o = "OledID";
                xEntity.SetAttribute(o, oledValue.ToString());

                // 入替えの情報を出力する
                UInt32 newValue = replacedInfo.Dictionary[oledID];
                string r = "NewID";
                xEntity.SetAttribute(r, newValue.ToString());

                // リストに追加
                idTableElement.AppendChild(xEntity);
            }

            // XMLファイルを作成
            try
            {
                doc.Save(this.xmlTempFileName);
            }
            catch (Exception)
            {
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// XMLファイルを読み込んで、出力用のプロパティを取得
        /// </summary>
        /// <param name="xmlTempFileName">XMLファイル名</param>
        /// <returns>置換え後のIDごとのプロパティ</returns>
        private Dictionary<uint, ExportProperty> GetExportProperties(string xmlTempFileName)
        {
            // Reads back OriginEntity properties and the EntityIDTable mapping, then keys the
            // properties by new ID.
            XmlDocument doc = this.LoadXML(xmlTempFileName);
            if (doc == null)
            {
                return null;
            }

            // 最初の要素
            XmlElement root = doc.DocumentElement;
            // An empty document returns null.
            if (root == null || root.ChildNodes == null || root.ChildNodes.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            // プロパティの読み込み
            Dictionary<uint, Dictionary<string, string>> originProperties = new Dictionary<uint, Dictionary<string, string>>();

            // 置き換えたIDの読み込み
            Dictionary<uint, uint> replacedID = new Dictionary<uint, uint>();

            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement elem = node as XmlElement;
                if (elem == null)
                {
                    continue;
                }

                // Elements with no children are skipped.
                if (elem.ChildNodes != null && elem.ChildNodes.Count != 0)
                {
                    string name;
                    string name1 = "OriginEntity";
                    if (elem.Name == name1)
                    {
                        string id = elem.GetAttribute("ID");
                        if (string.IsNullOrEmpty(id))
                        {
                            continue;
                        }

                        Dictionary<string, string> properties = new Dictionary<string, string>();
                        foreach (XmlNode node1 in elem.ChildNodes)
                        {
                            if (node1 == null)
                            {
                                continue;
                            }

                            XmlElement child = node1 as XmlElement;
                            if (child == null)
                            {
                                continue;
                            }

                            string childName = "Property";
                            if (child.Name != childName)
                            {
                                continue;
                            }

                            name = child.GetAttribute("Name");
                            if (string.IsNullOrEmpty(name))
                            {
                                continue;
                            }

                            string value = child.InnerText;
                            if (string.IsNullOrEmpty(value))
                            {
                                continue;
                            }

                            // Within an entity, the first Property with a given name wins;
                            // nameless or empty properties are ignored.
                            if (!properties.ContainsKey(name))
                            {
                                properties.Add(name, value);
                            }
                        }

                        UInt32 temp = StringConvert.ToUInt32(id);
                        // Entities without any properties are not stored; the first OriginEntity
                        // per ID wins.
                        if (!originProperties.ContainsKey(temp) && properties.Count > 0)
                        {
                            originProperties.Add(temp, properties);
                        }
                    }
                    else
                    {
                        string name2 = "EntityIDTable";
                        if (elem.Name != name2)
                        {
                            continue;
                        }

                        foreach (XmlNode node2 in elem.ChildNodes)
                        {
                            XmlElement child = node2 as XmlElement;
                            if (child == null)
                            {
                                continue;
                            }

                            string childName = "Entity";
                            if (child.Name != childName)
                            {
                                continue;
                            }

                            string oledID = child.GetAttribute("OledID");
                            if (string.IsNullOrEmpty(oledID))
                            {
                                continue;
                            }

                            string newID = child.GetAttribute("NewID");
                            if (string.IsNullOrEmpty(newID))
                            {
                                continue;
                            }

                            UInt32 tempOLED = StringConvert.ToUInt32(oledID);
                            UInt32 tempNew = StringConvert.ToUInt32(newID);

                            // The first mapping per old ID wins.
                            if (!replacedID.ContainsKey(tempOLED))
                            {
                                replacedID.Add(tempOLED, tempNew);
                            }
                        }
                    }
                }
            }

            // 新しいIDでプロパティを整理
            Dictionary<uint, ExportProperty> propertyDic = new Dictionary<uint, ExportProperty>();
            Dictionary<string, string> properties2;
            // Only old IDs with both a mapping and properties produce entries. For example, ID 10
            // mapped to 57 gives propertyDic[57].
            foreach (uint oledID in replacedID.Keys)
            {
                properties2 = new Dictionary<string, string>();
                if (!originProperties.TryGetValue(oledID, out properties2))
                {
                    continue;
                }

                uint newID = replacedID[oledID];
                if (!propertyDic.ContainsKey(newID))
                {
                    ExportProperty pro = new ExportProperty();
                    pro.EntityID = newID;
                    pro.OriginEntityID = oledID;
                    foreach (string key in properties2.Keys)
                    {
                        pro.Properties.Add(key, properties2[key]);
                    }

                    propertyDic.Add(newID, pro);
                }
            }

            GC.KeepAlive(this);

            return propertyDic;
        }

        #endregion

        private class JointListComparer : IComparer<Tuple<double, Joint>>
        {
            #region IComparer メンバ

            public int Compare(Tuple<double, Joint> x, Tuple<double, Joint> y)
            {
                // Sorts ascending by the projection value in Item1.
                double d = x.Item1;
                int c = d.CompareTo(y.Item1);
                GC.KeepAlive(this);
                return c;
            }

            #endregion
        }

        /// <summary>
        /// 継手合計に使うクラス
        /// </summary>
        private class JointSum
        {
            #region メンバー変数群

            /// <summary>
            /// 継手情報
            /// </summary>
            public YFabricateJoint Joint;

            /// <summary>
            /// 数
            /// </summary>
            public int Count;

            /// <summary>
            /// 溶接口数
            /// </summary>
            public List<double> Welds;

            /// <summary>
            /// フレア
            /// </summary>
            public List<double> Flares;

            /// <summary>
            /// グルービング
            /// </summary>
            public List<double> Groovings;

            /// <summary>
            /// 拡管
            /// </summary>
            public List<double> Expansions;

            /// <summary>
            /// ネジ
            /// </summary>
            public List<double> Clinchers;

            /// <summary>
            /// ベンド
            /// </summary>
            public List<double> Bends;

            /// <summary>
            /// バーリング
            /// </summary>
            public List<double> Burrings;

            #endregion

            #region コンストラクタ／デストラクタ

            /// <summary>
            /// Count starts at 1 because a JointSum is created on the first occurrence of its part;
            /// all method lists start empty.
            /// </summary>
            public JointSum(YFabricateJoint joint)
            {
                this.Welds = new List<double>();
                this.Flares = new List<double>();
                this.Groovings = new List<double>();
                this.Expansions = new List<double>();
                this.Clinchers = new List<double>();
                this.Bends = new List<double>();
                this.Burrings = new List<double>();
                // Count starts at 1 here as well; Joint stays null in this constructor.
                this.Count = 1;
                this.Joint = joint;
            }

            public JointSum()
            {
                this.Welds = new List<double>();
                this.Flares = new List<double>();
                this.Groovings = new List<double>();
                this.Expansions = new List<double>();
                this.Clinchers = new List<double>();
                this.Bends = new List<double>();
                this.Burrings = new List<double>();
                this.Count = 1;
            }

            #endregion

            #region プロパティ

            public string WeldText
            {
                get
                {
                    // Joins the values with "+", for example [1.5, 2] gives "1.5+2"; an empty list
                    // gives "".
                    if (Welds.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    int i;
                    string retStr;
                    double d = Welds[0];
                    retStr = d.ToString();
                    i = 1;
                    if (1 < Welds.Count)
                    {
                        do
                        {
                            string p = "+";
                            retStr += p + Welds[i];
                            i++;
                        }
                        while (i < Welds.Count);
                    }

                    GC.KeepAlive(this);
                    return retStr;
                }
            }

            public string FlareText
            {
                get
                {
                    // Same "+"-joined format as WeldText, applied to the flare values.
                    if (Flares.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    int i;
                    string retStr;
                    double d = Flares[0];
                    retStr = d.ToString();
                    i = 1;
                    if (1 < Flares.Count)
                    {
                        do
                        {
                            string p = "+";
                            retStr += p + Flares[i];
                            i++;
                        }
                        while (i < Flares.Count);
                    }

                    GC.KeepAlive(this);
                    return retStr;
                }
            }

            public string GroovingText
            {
                get
                {
                    // Same "+"-joined format, applied to the grooving values.
                    if (Groovings.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    int i;
                    string retStr;
                    double d = Groovings[0];
                    retStr = d.ToString();
                    i = 1;
                    if (1 < Groovings.Count)
                    {
                        do
                        {
                            string p = "+";
                            retStr += p + Groovings[i];
                            i++;
                        }
                        while (i < Groovings.Count);
                    }

                    GC.KeepAlive(this);
                    return retStr;
                }
            }

            public string ExpansionText
            {
                get
                {
                    // Same "+"-joined format, applied to the expansion values.
                    if (Expansions.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    int i;
                    string retStr;
                    double d = Expansions[0];
                    retStr = d.ToString();
                    i = 1;
                    if (1 < Expansions.Count)
                    {
                        do
                        {
                            string p = "+";
                            retStr += p + Expansions[i];
                            i++;
                        }
                        while (i < Expansions.Count);
                    }

                    GC.KeepAlive(this);
                    return retStr;
                }
            }

            public string ClincherText
            {
                get
                {
                    // Same "+"-joined format, applied to the threaded-joint values.
                    if (Clinchers.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    int i;
                    string retStr;
                    double d = Clinchers[0];
                    retStr = d.ToString();
                    i = 1;
                    if (1 < Clinchers.Count)
                    {
                        do
                        {
                            string p = "+";
                            retStr += p + Clinchers[i];
                            i++;
                        }
                        while (i < Clinchers.Count);
                    }

                    GC.KeepAlive(this);
                    return retStr;
                }
            }

            public string BendText
            {
                get
                {
                    // Same "+"-joined format, applied to the bend values.
                    if (Bends.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    int i;
                    string retStr;
                    double d = Bends[0];
                    retStr = d.ToString();
                    i = 1;
                    if (1 < Bends.Count)
                    {
                        do
                        {
                            string p = "+";
                            retStr += p + Bends[i];
                            i++;
                        }
                        while (i < Bends.Count);
                    }

                    GC.KeepAlive(this);
                    return retStr;
                }
            }

            public string BurringText
            {
                get
                {
                    // Same "+"-joined format, applied to the burring values.
                    if (Burrings.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    int i;
                    string retStr;
                    double d = Burrings[0];
                    retStr = d.ToString();
                    i = 1;
                    if (1 < Burrings.Count)
                    {
                        do
                        {
                            string p = "+";
                            retStr += p + Burrings[i];
                            i++;
                        }
                        while (i < Burrings.Count);
                    }

                    GC.KeepAlive(this);
                    return retStr;
                }
            }

            #endregion
        }

        /// <summary>
        /// ページをまたいで作成を続けるための情報
        /// </summary>
        private class ResumeInfo
        {
            public int JointSums; //作成済みの継手の行数（次ページの再開用に利用）
            public int Pipes; //作成済みの管の行数（次ページの再開用に利用）
            public string PipeName;  //ページに最初にある管の名称
            public string JointName; //ページに最初にある継手の名称
            public bool IsFirstSystematicsPerPage; //ページに最初にある系統か
            /// <summary>
            /// OnStart sets IsResume from each SetText result; true only after an Overflow.
            /// </summary>
            public bool IsResume; //前ページの続きを作成中か
        }

        /// <summary>
        /// XMLで渡されたプロパティのクラス
        /// </summary>
        private class ExportProperty
        {
            /// <summary>
            /// 置換え後の図形ID
            /// </summary>
            public uint EntityID;

            /// <summary>
            /// 元の図形ID
            /// </summary>
            public uint OriginEntityID;

            /// <summary>
            /// プロパティ
            /// </summary>
            public Dictionary<string, string> Properties;
            #region コンストラクタ／デストラクタ
            public ExportProperty()
            {
                // The property map starts empty and is filled by GetExportProperties.
                this.Properties = new Dictionary<string, string>();
            }
            #endregion
        }

        /// <summary>
        /// SetText結果
        /// </summary>
        private enum SetTextCode
        {
            /// <summary>
            /// 正常
            /// </summary>
            Normal,

            /// <summary>
            /// 何もしていない
            /// </summary>
            NoOperation,

            /// <summary>
            /// オーバーフロー
            /// </summary>
            Overflow,
        }
        #region フィールド

        /// <summary>
        /// 図形検索の対象レイアウトID
        /// </summary>
        private uint layoutID;

        /// <summary>
        /// ビューポートの名称
        /// </summary>
        private string viewportName;

        /// <summary>
        /// 読み込んだ図面
        /// </summary>
        private Database loadDatabase;

        /// <summary>
        /// 溶接種類名ごとの区分
        /// </summary>
        private Dictionary<string, int> weldDic;

        /// <summary>
        /// 表の行の高さ
        /// </summary>
        private double rowHeight;

        /// <summary>
        /// 1レイアウトに作成するユニット図の数
        /// </summary>
        private int chartCount;

        /// <summary>
        /// ユニット図の作成元
        /// </summary>
        private DbEntities loadEntities;

        /// <summary>
        /// 図面を保存しない
        /// </summary>
        private bool noSave = false;

        /// <summary>
        /// 系統番号テキストを表示
        /// </summary>
        private bool createNumberText;

        /// <summary>
        /// 寸法線の表示
        /// </summary>
        private bool createMeasure;

        /// <summary>
        /// バルブ類の表示
        /// </summary>
        private bool createValveText;

        /// <summary>
        /// 継手の表示
        /// </summary>
        private bool createJointText;

        /// <summary>
        /// フランジ類の表示
        /// </summary>
        private bool createFlangeText;

        /// <summary>
        /// パッキン類の表示
        /// </summary>
        private bool createPackingText;

        /// <summary>
        /// 加工DB設定
        /// </summary>
        private WeldDBSettings weldDBs;
        private FablicateDBSettings flareDBs;
        private FablicateDBSettings groovingDBs;
        private FablicateDBSettings expansionDBs;
        private FablicateDBSettings clincherDBs;
        private FablicateDBSettings burringDBs;
        private FablicateDBSettings bendDBs;

        /// <summary>
        /// 外部ID情報などを出力するための一時ファイル名
        /// </summary>
        private string xmlTempFileName;

        /// <summary>
        /// 寸法線の文字オフセット値
        /// </summary>
        private const double MeasureTextOffsetBase = 200.0;

        /// <summary>
        /// 寸法線の文字オフセット値 ２倍
        /// </summary>
        private const double MeasureTextOffsetTwice = 400.0;
        #endregion

    }
}
