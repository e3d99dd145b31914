/*
 * Builds one duct unit chart layout per output duct unit from a saved composite drawing found in
 * the application's temporary directory. OnStart drives the whole flow: LoadFile merges that
 * drawing into the current document, then a layout named "Template" is cloned for each unit, the
 * unit's duct entities are copied, oriented and fitted into the clone's viewports, and placeholder
 * texts are filled in or deleted. The layoutID field is shared state: helpers set it just before
 * FindEntities runs with callbacks that read it. Afterwards the template, the merged source
 * facilities and their layers are deleted, the document is saved unless NoSave was passed, and a
 * purge follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

using Viewport = ValleLia.Entities.Drawing.Viewport;
using Circle = ValleLia.Entities.General.Circle;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ダクト構成図を作成（複数枚）を行うクラスです。
    /// </summary>
    public class UnitChartDuctLoad : FabricateCommand
    {
        /// <summary>
        /// Pen pattern for the inner outline of cardboard duct ends drawn in GetConnectEntity. The
        /// outer outline keeps the pen pattern of the source facility entity, so the two outlines
        /// can be told apart on the chart.
        /// </summary>
        private const short CardboardInsidePenPattern = 29;

        /// <summary>
        /// Layout ID read by FindEntitiesCallback and FindViewportEntitiesCallback. CopyLayout,
        /// SetText, DeleteFormatText and GetViewport overwrite it right before each FindEntities
        /// call, so every search filters on the value set most recently. Any new caller of these
        /// callbacks must set it first.
        /// </summary>
        private uint layoutID;
        private string viewportName;

        /// <summary>
        /// Database read from the saved chart file. It stays open for the whole of OnStart because
        /// SetText reads its Settings for every unit layout, and it is closed only after all
        /// layouts are built.
        /// </summary>
        private ValleLia.Databases.Database? loadDatabase;
        /// <summary>
        /// Entities created in the current document when the saved drawing was merged by
        /// CompositeProc. DeleteOriginalFacilityEntity deletes the facilities, containers and
        /// SystematicOrder among them at the end, so only the per-unit copies remain.
        /// </summary>
        private DbEntities? loadEntities;
        /// <summary>
        /// Set by OnInitialize when the second argument is exactly "NoSave". It only suppresses the
        /// save command at the end of OnStart; the purge command still runs.
        /// </summary>
        private bool noSave;

        /// <summary>
        /// 構築子
        /// </summary>
        public UnitChartDuctLoad()
        {
        }

        /// <summary>
        /// コマンド開始時の処理を行います。
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is cleared whatever the arguments are, because the command works on
            // the whole document rather than on picked entities.
            selectEntity.Clear();
            // Only a second argument is examined, and the comparison with "NoSave" is
            // case-sensitive. Any other value, or no second argument, leaves noSave false so the
            // document is saved at the end.
            if (args.Length > 1)
            {
                if (args[1] == "NoSave")
                {
                    noSave = true;
                }
            }

            return true;
        }

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        public override void OnStart()
        {
            // Loading comes first because the template layout, the numbered duct systems and the
            // SystematicOrder are all searched in the current document after the saved drawing has
            // been merged into it.
            if (this.LoadFile() == false)
            {
                // A missing file, a read exception or a failed composite load all end up here,
                // with nothing changed in the document.
                ValleLia.Application.Message.Error("无法打开已保存的风管构件图。");
                this.CommandEnd();
                return;
            }

            // Without a layout named exactly "Template" no chart can be built, so the command ends
            // here; the entities merged by LoadFile are not removed on this path.
            var templateLayout = this.GetTemplateLayout();
            if (templateLayout == null)
            {
                ValleLia.Application.Message.Error("未找到模板布局。布局名需要\"Template\"布局。");
                this.CommandEnd();
                return;
            }

            // Numbered duct entities are gathered into systems. The output settings are read from
            // the loaded database's Settings rather than the current document's, so they come from
            // the saved chart file.
            var systematics = new SystematicsDuct();
            var tempEntities = this.FindEntities(systematics.FindEntitiesCallbackNumberinged);
            systematics.Add(tempEntities);
            systematics.LoadOutputSettings(this.loadDatabase!.Settings);

            // Only the first SystematicOrder found is used. When the document holds none, a new
            // one is created so that Sort always receives an order.
            SystematicOrder? systematicOrder = null;
            tempEntities = this.FindEntities(typeof(SystematicOrder));
            if (tempEntities != null && tempEntities.Count > 0)
            {
                foreach (var e in tempEntities.Values)
                {
                    systematicOrder = (SystematicOrder)e;
                    break;
                }
            }

            if (systematicOrder == null)
            {
                systematicOrder = (SystematicOrder)this.CreateEntity(typeof(SystematicOrder));
            }

            // Sorting before the loop fixes the order in which unit layouts are created, which in
            // turn decides which layout ID is remembered as the first one.
            systematics.Sort(systematicOrder.DuctOrder);
            // ID of the first unit layout created; it is selected at the end. It stays 0 when no
            // system is output or every unit is a wedge.
            var unitChartLayoutId = 0U;
            // Parallel lists shared by every CopyEntities call of this run. Entry k pairs a unit
            // layout with a per-unit layer created for it; together they are used to hide each
            // unit's layers in every other unit's layout.
            var systematicDuctUnitLayers = new List<ValleLia.Entities.Drawing.Layout>();
            var layerIDs = new List<uint>();
            if (systematics.SystematicsDic.Count > 0)
            {
                foreach (var systematicDuct in systematics.SystematicsDic.Values)
                {
                    // Systems whose Output flag is false produce no layouts at all.
                    if (systematicDuct.Output)
                    {
                        foreach (var ductUnit in systematicDuct.GetOutputList())
                        {
                            // Wedge units get no layout of their own.
                            if (!ductUnit.IsWedge())
                            {
                                // Each unit layout is named by the unit code and placed in a tab
                                // group named by the unit name. The order matters: the layout is
                                // copied, then the unit's entities are copied and fitted, then
                                // texts are filled, and only then are unfilled placeholders
                                // deleted; running DeleteFormatText before SetText would delete
                                // every placeholder.
                                var newLayoutID = this.CopyLayout(templateLayout, ductUnit.Code, ductUnit.Name);
                                this.CopyEntities(newLayoutID, ductUnit, systematicDuctUnitLayers, layerIDs);
                                this.SetText(newLayoutID, ductUnit);
                                if (unitChartLayoutId == 0)
                                {
                                    unitChartLayoutId = newLayoutID;
                                }

                                this.DeleteFormatText(newLayoutID);
                            }
                        }
                    }
                }
            }
            else
            {
                // The method does not return here, so the cleanup below still runs and the
                // template and merged entities are removed even when no system exists.
                Application.Message.Error("制作风管构件图的系统不存在。");
            }

            // Cleanup order: the loaded database is closed only after SetText has read its
            // settings for every layout; the template is deleted before the merged originals;
            // FlushUpdateEntities runs before the first unit layout is selected.
            this.loadDatabase.Close();
            this.DeleteTemplate();
            this.DeleteOriginalFacilityEntity();
            this.FlushUpdateEntities();
            this.SelectLayout(unitChartLayoutId);
            // Stamps the running application version into the document settings, before the save
            // command below.
            this.Settings.set_String("Application.Version", Application.Info.VersionText);
            this.CommandEnd();
            // The save and purge commands are issued after CommandEnd; with noSave true only the
            // purge is issued.
            if (noSave == false)
            {
                Application.MainForm.OnCommand("Doc.SaveDocument");
            }

            Application.MainForm.OnCommand("Doc.Purge");
        }

        #region 処理

        /// <summary>
        /// 連番図用雛形図が見つかったときに呼び出されるメソッドです。
        /// </summary>
        /// <param name="entity">呼び出されるエンティティ</param>
        /// <returns>真：成功/偽：失敗</returns>
        private bool FindEntitiesCallback(DbEntity entity)
        {
            // Matches any CommonEntity lying on the layout stored in layoutID; entities of every
            // other type are never matched.
            if (entity is CommonEntity localCommonEntity)
            {
                return localCommonEntity.LayoutID == this.layoutID;
            }

            return false;
        }

        /// <summary>
        /// 連番図用雛形図が見つかったときに呼び出されるメソッドです。
        /// </summary>
        /// <param name="entity">呼び出されるエンティティ</param>
        /// <returns>真：成功/偽：失敗</returns>
        private bool FindViewportEntitiesCallback(DbEntity entity)
        {
            // Same layout filter as FindEntitiesCallback, but limited to viewports; GetViewport
            // uses it to list a layout's viewports.
            if (entity is Viewport localViewport)
            {
                return localViewport.LayoutID == this.layoutID;
            }

            return false;
        }

        /// <summary>
        /// ビューポートクラスが見つかったときに呼び出されるメソッドです。
        /// </summary>
        /// <param name="entity">呼び出されるエンティティ</param>
        /// <returns>真：成功/偽：失敗</returns>
        private bool FindViewportEntitiesCallback2(DbEntity entity)
        {
            if (entity is Viewport localViewport)
            {
                var isMatch = localViewport.Name == this.viewportName;
                return isMatch;
            }

            return false;
        }

        /// <summary>
        /// レイアウトをコピーします。
        /// </summary>
        /// <param name="templateLayout">コピー元のレイアウト</param>
        /// <param name="newLayoutName">新しいレイアウト名</param>
        /// <param name="groupName">タブのグループ名</param>
        /// <returns>コピーしたレイアウトのID</returns>
        private uint CopyLayout(ValleLia.Entities.Drawing.Layout? templateLayout, string newLayoutName, string groupName)
        {
            // The new layout gets the template's paper width and height.
            var paperSize = new System.Drawing.SizeF();
            if (templateLayout != null)
            {
                paperSize.Height = templateLayout.PaperHeight;
                paperSize.Width = templateLayout.PaperWidth;
                // The layout entity is cloned from the template and renamed. TabHide is cleared so
                // the copied tab is shown even when the template tab is hidden.
                var newLayoutEntity = (ValleLia.Entities.Drawing.Layout)this.CreateEntity(templateLayout);
                newLayoutEntity.Name = newLayoutName;
                newLayoutEntity.PaperSize = paperSize;
                newLayoutEntity.TabHide = false;
                newLayoutEntity.TabGroup = groupName;

                // Viewports are rebuilt property by property and tied to the new layout through
                // LayoutID, rather than taken over with the cloned layout entity.
                var localLayout2 = this.Layouts[templateLayout.ID];
                foreach (var localViewport in localLayout2.ViewportList.List)
                {
                    // Viewports listed on the template but not found as entities are skipped.
                    var localViewport4 = this.FindEntity(localViewport.ID) as Viewport;
                    if (localViewport4 != null)
                    {
                        var localObject = (Viewport)this.CreateEntity(typeof(Viewport));
                        localObject.LayoutID = newLayoutEntity.ID;
                        localObject.Name = localViewport4.Name;
                        localObject.Scale = localViewport4.Scale;
                        var localView = localViewport4.View;
                        localObject.View = localView;
                        var range = localViewport4.Range;
                        localObject.Range = range;
                        localObject.MarginLeft = localViewport4.MarginLeft;
                        localObject.MarginTop = localViewport4.MarginTop;
                        localObject.MarginRight = localViewport4.MarginRight;
                        localObject.MarginBottom = localViewport4.MarginBottom;
                        var point = localViewport4.Offset;
                        localObject.Offset = point;
                        // SortNo is computed from the template layout's viewport list, one past
                        // its current maximum sort number.
                        localObject.SortNo = localLayout2.ViewportList.GetMaximumSortNo() + 1;
                        localObject.EnabledGrid = localViewport4.EnabledGrid;
                        localObject.GridPitchPaperMode = localViewport4.GridPitchPaperMode;
                        localObject.GridPitch = localViewport4.GridPitch;
                        var point2 = localViewport4.GridOrigin;
                        localObject.GridOrigin = point2;
                        localObject.EnabledPlanBasePoint = localViewport4.EnabledPlanBasePoint;
                        localObject.EnabledFloorHeightLine = localViewport4.EnabledFloorHeightLine;
                        localObject.ReferenceViewportNames = localViewport4.ReferenceViewportNames;
                        localObject.LayerMask = localViewport4.LayerMask;
                        localObject.ExternalLayerMask = localViewport4.ExternalLayerMask;
                        localObject.Clip = localViewport4.Clip;
                        localObject.HideEntityIDs = localViewport4.HideEntityIDs;
                        localObject.ShowEntityIDs = localViewport4.ShowEntityIDs;
                        localObject.Lock = localViewport4.Lock;
                        localObject.FloorMask = localViewport4.FloorMask;
                        localObject.ExternalFloorMask = localViewport4.ExternalFloorMask;
                        localObject.EnablePrint = localViewport4.EnablePrint;
                        localObject.FramePenColor = localViewport4.FramePenColor;
                        localObject.FramePenWidth = localViewport4.FramePenWidth;
                        localObject.FramePenPattern = localViewport4.FramePenPattern;
                        localObject.EnableViewportNamePrint = localViewport4.EnableViewportNamePrint;
                        localObject.ViewportNamePrint = localViewport4.ViewportNamePrint;
                        localObject.ViewportNamePosition = localViewport4.ViewportNamePosition;
                        localObject.ViewportNameColor = localViewport4.ViewportNameColor;
                        localObject.ViewportNameFontName = localViewport4.ViewportNameFontName;
                        localObject.ViewportNameSize = localViewport4.ViewportNameSize;
                        localObject.ViewportNameFontRatio = localViewport4.ViewportNameFontRatio;
                        localObject.ViewportNameBold = localViewport4.ViewportNameBold;
                        localObject.ViewportNameItalic = localViewport4.ViewportNameItalic;
                        localObject.ViewportNameDecoration = localViewport4.ViewportNameDecoration;
                        localObject.ViewportNameMargin = localViewport4.ViewportNameMargin;
                        // Hidden-line state is then taken from the settings rather than copied
                        // from the template viewport.
                        localObject.SetAutoHiddenLineFromSettings();
                    }
                }

                // FindEntitiesCallback reads layoutID, so it is pointed at the template here to
                // collect every common entity drawn on the template layout.
                this.layoutID = templateLayout.ID;
                var enties = this.FindEntities(this.FindEntitiesCallback);
                // Group IDs of those entities are collected once each, GroupID 0 meaning
                // ungrouped; the group entities found are added so grouped template items are
                // copied together with their groups.
                var uInt32Collection = new UInt32Collection();
                foreach (var item in enties.Values)
                {
                    if (item is Entity localEntity && localEntity.GroupID != 0 && !uInt32Collection.Contains(localEntity.GroupID))
                    {
                        uInt32Collection.Add(localEntity.GroupID);
                    }
                }

                foreach (var groupID in uInt32Collection)
                {
                    var localGroupEntity = this.FindEntity(groupID) as Group;
                    if (localGroupEntity != null)
                    {
                        enties.Add(localGroupEntity);
                    }
                }

                // ReplaceLayout together with DefaultLayout places the copies on the new layout.
                // Layers are not replaced, so the copies stay on the template's layers, while
                // group and layout references are replaced.
                var localReplacedInformation = new ReplacedInformation();
                localReplacedInformation.ReplaceLayer = false;
                localReplacedInformation.ReplaceGroup = true;
                localReplacedInformation.ReplaceLayout = true;
                localReplacedInformation.ReplacePrivateViewport = false;
                localReplacedInformation.DefaultLayout = newLayoutEntity.ID;
                this.CreateEntities(enties, localReplacedInformation);
                // The new layout is inserted into the layout order relative to the template, and
                // then selected.
                this.InsertLayoutOrder(templateLayout.ID, newLayoutEntity.ID);
                this.SelectLayout(newLayoutEntity.ID);
                
                return newLayoutEntity.ID;
            }

            // A null template gives 0; OnStart checks for a missing template before calling this.
            return 0U;
        }

        /// <summary>
        /// 文字データを置き換えるます。
        /// </summary>
        /// <param name="newLayoutID">新しいレイアウトID</param>
        /// <param name="unit">ダクトユニットデータ</param>
        /// <returns>真：正常終了/偽：異常終了</returns>
        private bool SetText(uint newLayoutID, FabricateDuct unit)
        {
            // Points FindEntitiesCallback at the new layout, so only texts copied from the
            // template onto this layout are filled.
            this.layoutID = newLayoutID;

            var boards = this.FindEntities(this.FindEntitiesCallback);
            if (boards != null && boards.Count != 0)
            {
                // The prefix length cuts settings-driven placeholders: a text "***Client" is
                // looked up under the key "UnitChartDuct.Client".
                const string prefix = "***";
                var prefLength = prefix.Length;
                foreach (var e in boards.Values)
                {
                    var entity = (Entity)e;
                    // An exact type test, so subclasses of Text are never filled here.
                    if (entity.GetType() != typeof(Text))
                    {
                        continue;
                    }

                    var text = (Text)entity;
                    // Texts not starting with "**" are left untouched.
                    if (text.StringFormat.StartsWith("**") == false && text.StringFormat.StartsWith("***") == false)
                    {
                        continue;
                    }

                    // The drawing name comes from the loaded file's settings with a single space
                    // as default. The continue skips the empty check at the end of the loop.
                    if (text.StringFormat == "**图纸名" && this.loadDatabase is not null)
                    {
                        text.StringFormat = this.loadDatabase.Settings.GetString("UnitChartDuct.DocumentName", " ");
                        continue;
                    }
                    else if (text.StringFormat == "**日期")
                    {
                        // Today's date, written as year, month and day with the CJK unit
                        // characters and no leading zeros.
                        DateTime dateTime = DateTime.Today;
                        text.StringFormat = dateTime.ToString("yyyy年M月d日");
                    }
                    else if (text.StringFormat == "**系统名")
                    {
                        text.StringFormat = unit.Name;
                    }
                    else if (text.StringFormat == "**系统编号")
                    {
                        // Numeric unit values are written with their default ToString format.
                        var number = unit.Number;
                        text.StringFormat = number.ToString();
                    }
                    else if (text.StringFormat == "**个数")
                    {
                        var c = unit.Count;
                        text.StringFormat = c.ToString();
                    }
                    else if (text.StringFormat == "**名称")
                    {
                        text.StringFormat = unit.UnitName;
                    }
                    else if (text.StringFormat == "**尺寸")
                    {
                        text.StringFormat = unit.SizeText;
                    }
                    else if (text.StringFormat == "**基准楼层")
                    {
                        text.StringFormat = unit.FloorName;
                    }
                    else if (text.StringFormat == "**用途")
                    {
                        text.StringFormat = unit.PurposeName;
                    }
                    else if (text.StringFormat == "**规格")
                    {
                        text.StringFormat = unit.DuctPressure;
                    }
                    else if (text.StringFormat == "**工法")
                    {
                        text.StringFormat = unit.DuctMethod;
                    }
                    else if (text.StringFormat == "**材质")
                    {
                        text.StringFormat = unit.DuctMaterial;
                    }
                    else if (text.StringFormat == "**板厚")
                    {
                        // A near-zero thickness leaves the placeholder text unchanged, so
                        // DeleteFormatText removes it later; otherwise a thickness of 0.8 becomes
                        // "0.8mm".
                        if (Calc.IsNearZero(unit.DuctThickness) == false)
                        {
                            text.StringFormat = $"{unit.DuctThickness}mm";
                        }
                    }
                    else if (text.StringFormat == "**法兰尺寸")
                    {
                        // Same rule for the flange size: near zero keeps the placeholder for later
                        // deletion, and 30 becomes "30mm".
                        if (Calc.IsNearZero(unit.DuctFlangeSize) == false)
                        {
                            text.StringFormat = $"{unit.DuctFlangeSize}mm";
                        }
                    }
                    else if (this.loadDatabase is not null &&
                             text.StringFormat.Length > prefLength &&
                             this.loadDatabase.Settings.ContainsKey("UnitChartDuct." + text.StringFormat.Substring(prefLength)))
                    {
                        // Any other placeholder longer than three characters is looked up under
                        // "UnitChartDuct." plus the text after its first three characters, with
                        // two full-width spaces as default. When no such key exists the text stays
                        // as it is and DeleteFormatText removes it.
                        text.StringFormat =
                            this.loadDatabase.Settings.GetString("UnitChartDuct." + text.StringFormat.Substring(prefLength),
                                "　　");
                    }

                    // An empty replacement becomes two full-width spaces, because DeleteFormatText
                    // deletes empty texts; the filler keeps the text entity on the sheet.
                    if (string.IsNullOrEmpty(text.StringFormat))
                    {
                        text.StringFormat = "　　";
                    }
                }

                // False only when the layout holds no common entities; OnStart does not read the
                // result.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 文字データを置き換え後、「**」と「***」を含む文字データを削除します。
        /// </summary>
        /// <param name="newLayoutID">新しいレイアウトID</param>
        private void DeleteFormatText(uint newLayoutID)
        {
            // Runs after SetText. Any text still starting with "**" was not filled and is deleted,
            // and so is any empty text. Matches are collected first and deleted in a second loop,
            // after the scan of the found entities.
            this.layoutID = newLayoutID;
            var boards = this.FindEntities(this.FindEntitiesCallback);
            var dbEntityList = new List<Entity>();
            foreach (var e in boards.Values)
            {
                var dbEntity = (Entity)e;
                if (dbEntity.GetType() != typeof(Text))
                {
                    continue;
                }

                var text = (Text)dbEntity;
                if (string.IsNullOrEmpty(text.StringFormat) || text.StringFormat.StartsWith("**") ||
                    text.StringFormat.StartsWith("***"))
                {
                    dbEntityList.Add(dbEntity);
                }
            }

            for (var index = 0; index < dbEntityList.Count; ++index)
            {
                dbEntityList[index].Delete();
            }
        }

        /// <summary>
        /// レイアウトにエンティティをコピーします。
        /// </summary>
        /// <param name="newLayoutID">新しいレイアウトID</param>
        /// <param name="unit">ダクトユニットデータ</param>
        /// <param name="entities">コピーするエンティティコレクション</param>
        /// <param name="layouts">ダクトユニットレイアウトリスト</param>
        /// <param name="layerIDs">ダクトユニットレイヤーIDリスト</param>
        /// <param name="updateView">ビューポート更新（真/偽）</param>
        /// <returns>コピー後のエンティティコレクション</returns>
        private DbEntities? CopyEntities(uint newLayoutID, FabricateDuct unit, DbEntities? entities, List<ValleLia.Entities.Drawing.Layout> layouts, List<uint> layerIDs, bool updateView)
        {
            // Only the first call for a unit renames viewports, appending "(" +
            // ToViewportName(unit.Code) + ")" to each name. The collar pass passes false so names
            // are not suffixed twice. A layout without viewports makes the call return null before
            // anything is copied.
            if (updateView)
            {
                var viewport = this.GetViewport(newLayoutID);
                if (viewport != null && viewport.Count != 0)
                {
                    foreach (var localViewport in viewport)
                    {
                        localViewport.Name = localViewport.Name + $"({ToViewportName(unit.Code)})";
                    }
                }
                else
                {
                    return null;
                }
            }

            // Groups, facility containers and entities referenced by container nodes are gathered
            // together with the given entities, so the copies keep their structure.
            var copyDataEntities = new DbEntities();
            this.AddEntitiesAndRelatedEntities(entities, copyDataEntities);
            var replacedInfo = new ReplacedInformation();
            replacedInfo.ReplaceLayer = false;
            replacedInfo.ReplaceGroup = true;
            replacedInfo.ReplaceLayout = true;
            // Private viewport references are replaced as well, with the unit code as the private
            // viewport name. Layers are not replaced here; the per-unit layers are assigned
            // further down.
            replacedInfo.ReplacePrivateViewport = true;
            replacedInfo.DefaultLayout = newLayoutID;
            replacedInfo.PrivateViewportName = unit.Code;

            // 図面用構造物ＳＵＢ図形情報の取得
            var partsSubSetEntities = this.FindEntities(typeof(PartsSubSet));
            // Mapping each PartsSubSet ID to itself keeps the copies referring to the existing
            // sub-set entities; purposes and viewports are mapped the same way below, so none of
            // them are duplicated for each unit.
            if (partsSubSetEntities != null)
            {
                foreach (var e in partsSubSetEntities.Values)
                {
                    replacedInfo.SetNewID(((DbEntity)e).ID, ((DbEntity)e).ID);
                }
            }

            // 用途情報の取得
            var purposeEntities = this.FindEntities(typeof(Purpose));
            if (purposeEntities != null)
            {
                foreach (var e in purposeEntities.Values)
                {
                    replacedInfo.SetNewID(((DbEntity)e).ID, ((DbEntity)e).ID);
                }
            }

            // ビューポートデータの取得
            var viewports = this.FindEntities(typeof(Viewport));
            if (viewports != null)
            {
                foreach (var e in viewports.Values)
                {
                    replacedInfo.SetNewID(((DbEntity)e).ID, ((DbEntity)e).ID);
                }
            }

            // Containers of the copied facilities are then revised against the copied entities.
            var createEntities = this.CreateEntities(copyDataEntities, replacedInfo);
            if (createEntities != null)
            {
                this.ReviseFacilityContainer(createEntities);
            }

            // Duct ends are extended by their insert lengths using the originals' chained items,
            // with the copies found through replacedInfo. Then for each original facility the end
            // outlines or insert cylinders are drawn and added to the copied set, so they are
            // rotated, fitted and relayered together with it.
            this.ExtendRouteByInsertLength(createEntities, entities, replacedInfo);
            foreach (var s in entities.Values)
            {
                if (s is FacilityEntity facility)
                {
                    var localDbEntities3 = this.CreateConnectEntity(facility);
                    if (localDbEntities3 != null && localDbEntities3.Count > 0)
                    {
                        createEntities.Add(localDbEntities3);
                    }
                }
            }

            foreach (var e in createEntities.Values)
            {
                if (e is FacilityEntity localFacilityEntity)
                {
                    // Flow display is switched off on every copied facility. Insulation is dropped
                    // on all of them except silent elbows and silencers; a chamber is changed only
                    // when InsulationType is set, and then loses insulation and thickness, gets
                    // its systematic name and number written back after that change, and is
                    // flagged with FablicateDuctUnit.
                    localFacilityEntity.FlowDisp = false;
                    if (localFacilityEntity.GetType() == typeof(Chamber))
                    {
                        var localChamber = (Chamber)localFacilityEntity;
                        if (localChamber.InsulationType)
                        {
                            var systematicName = localChamber.SystematicName;
                            var systematicNumber = localChamber.SystematicNumber;
                            localChamber.IsInsulation = false;
                            localChamber.InsulationThickness = 0.0;
                            localChamber.SystematicName = systematicName;
                            localChamber.SystematicNumber = systematicNumber;
                            localChamber.FablicateDuctUnit = true;
                        }
                    }
                    else if (localFacilityEntity.GetType() != typeof(SilentElbow) && localFacilityEntity.GetType() != typeof(Silencer))
                    {
                        localFacilityEntity.IsInsulation = false;
                    }
                }

                // Each copy whose layer exists is moved to a per-unit layer named "<layer>(<unit
                // name>-<unit number>)"; for example layer "Supply" with unit name "A" and number
                // 3 gives "Supply(A-3)".
                if (e is Entity entity && this.FindEntity(entity.LayerID) is ValleLia.Entities.Drawing.Layer localLayer3)
                {
                    var localString2 = $"{localLayer3.Name}({unit.Name}-{unit.Number})";
                    var localLayer4 = this.FindLayerEntity(localString2);
                    if (localLayer4 == null)
                    {
                        // The new layer is cloned from the original one. Filename is cleared so it
                        // survives DeleteOriginalFacilityEntity, which deletes layers by the file
                        // name of the loaded chart.
                        var localLayer5 = (ValleLia.Entities.Drawing.Layer)this.CreateEntity(localLayer3);
                        localLayer5.Name = localString2;
                        localLayer5.Filename = "";
                        entity.LayerID = localLayer5.ID;

                        // The new layout hides every earlier unit layer that was recorded for
                        // another layout, and every other recorded layout hides the new layer, so
                        // each chart shows only its own unit. The pair is then recorded; a layout
                        // is appended once for each layer it gains, keeping both lists
                        // index-aligned.
                        var item = (ValleLia.Entities.Drawing.Layout)this.FindEntity(newLayoutID);
                        var layerMask = item.LayerMask;
                        for (var k = 0; k < layerIDs.Count; k++)
                        {
                            if (layouts[k].ID != newLayoutID)
                            {
                                layerMask.set_Display(layerIDs[k], false);
                            }
                        }

                        item.LayerMask = layerMask;
                        foreach (var localLayout3 in layouts)
                        {
                            if (localLayout3.ID == newLayoutID)
                            {
                                continue;
                            }

                            var item2 = localLayout3.LayerMask;
                            item2.set_Display(localLayer5.ID, false);
                            localLayout3.LayerMask = item2;
                        }

                        layouts.Add(item);
                        layerIDs.Add(localLayer5.ID);
                    }
                    else
                    {
                        // The unit layer already exists, so the copy just moves onto it; the masks
                        // were set when that layer was created.
                        entity.LayerID = localLayer4.ID;
                    }
                }
            }

            return createEntities;
        }


        /// <summary>
        /// エンティティをコピーします。
        /// </summary>
        /// <param name="newLayoutID">新しいレイアウトID</param>
        /// <param name="unit">ダクトユニットデータ</param>
        /// <param name="layouts">ダクトユニットレイアウトリスト</param>
        /// <param name="layerIDs">ダクトユニットレイヤーIDリスト</param>
        /// <returns>真：正常終了/偽：異常終了</returns>
        private bool CopyEntities(uint newLayoutID, FabricateDuct unit, List<ValleLia.Entities.Drawing.Layout> layouts, List<uint> layerIDs)
        {
            // dbEntities gets the unit's entity and, for a Duct, its wedge entities; T-collar
            // folders and cardboard collars go into dbEntities2 to be copied in a second pass. The
            // loop body always ends with break, so only the first entity of unit.Entities is
            // taken.
            var dbEntities = new DbEntities();
            var dbEntities2 = new DbEntities();
            foreach (var s in unit.Entities)
            {
                dbEntities.Add(s);
                if (s is Duct localDuct)
                {
                    foreach (var localFacilityEntity2 in localDuct.GetWedgeEntities(false))
                    {
                        if (((PartsEntity)localFacilityEntity2).PartsID.IsDuctTCollarFolder() ||
                            localFacilityEntity2.IsCardboardCollar())
                        {
                            dbEntities2.Add(localFacilityEntity2);
                            continue;
                        }

                        dbEntities.Add(localFacilityEntity2);
                    }
                }

                break;
            }

            // The first pass renames the viewports; a null result means the layout had no
            // viewport, and the unit is left without copies.
            var dbEntities3 = this.CopyEntities(newLayoutID, unit, dbEntities, layouts, layerIDs, true);
            if (dbEntities3 == null)
            {
                return false;
            }

            if (dbEntities2.Count > 0)
            {
                // The second pass does not rename viewports again. Its copies join dbEntities3 so
                // they are rotated and fitted with the rest.
                var dbEntities4 = this.CopyEntities(newLayoutID, unit, dbEntities2, layouts, layerIDs, false);
                if (dbEntities4 != null)
                {
                    dbEntities3.Add(dbEntities4);
                }
            }

            var viewport = this.GetViewport(newLayoutID);
            // The first facility among the copies sets the orientation for the whole unit.
            FacilityEntity? systemRate = null;
            foreach (var s2 in dbEntities3.Values)
            {
                systemRate = s2 as FacilityEntity;
                if (systemRate != null)
                {
                    break;
                }
            }

            if (systemRate != null)
            {
                var rotateArg = new RotateArg();
                // The default direction is the facility's own vector and normal. A separator with
                // an end 3 uses end 3. With ends 1 and 2 both rectangular, the larger-area end is
                // chosen, end 1 on a tie: ends of 200x100 and 300x200 give end 2. If only end 2 is
                // rectangular it is used, otherwise end 1. The chosen end vector is negated.
                var point = systemRate.Vector;
                var point2 = systemRate.Normal;
                if ((systemRate.IsSeparater() || systemRate.IsSeparater3()) && systemRate.get_ChainedItem(3) != null)
                {
                    point = -systemRate.get_ChainedItem(3).Vector;
                    point2 = systemRate.get_ChainedItem(3).Normal;
                }
                else if (systemRate.get_ChainedItem(1) != null && systemRate.get_ChainedItem(2) != null)
                {
                    var localSize = systemRate.get_ChainedItem(1).Size;
                    var localSize2 = systemRate.get_ChainedItem(2).Size;
                    if (localSize.IsRectDuctCategory() && localSize2.IsRectDuctCategory())
                    {
                        var area = localSize.Area;
                        if (area < localSize2.Area)
                        {
                            point = -systemRate.get_ChainedItem(2).Vector;
                            point2 = systemRate.get_ChainedItem(2).Normal;
                        }
                        else
                        {
                            point = -systemRate.get_ChainedItem(1).Vector;
                            point2 = systemRate.get_ChainedItem(1).Normal;
                        }
                    }
                    else if (localSize2.IsRectDuctCategory())
                    {
                        point = -systemRate.get_ChainedItem(2).Vector;
                        point2 = systemRate.get_ChainedItem(2).Normal;
                    }
                    else
                    {
                        point = -systemRate.get_ChainedItem(1).Vector;
                        point2 = systemRate.get_ChainedItem(1).Normal;
                    }
                }
                else if (systemRate.get_ChainedItem(1) != null)
                {
                    point = -systemRate.get_ChainedItem(1).Vector;
                    point2 = systemRate.get_ChainedItem(1).Normal;
                }

                // The rotation matrix maps the chosen normal and vector through Matrix.ToPlane and
                // turns about the facility's base point; only enabled entities that implement
                // IRotate are rotated directly.
                var matrix = Matrix.ToPlane(point2, point);
                rotateArg.RotateMatrix = matrix;
                var point3 = systemRate.BasePoint;
                rotateArg.BasePoint = point3;
                foreach (var localDbEntity3 in dbEntities3.Values)
                {
                    if (localDbEntity3.IsStatusEnable &&
                        localDbEntity3 is IRotate localIRotate3)
                    {
                        localIRotate3.Rotate(rotateArg);
                    }
                }

                // Containers holding the copies are rotated through RotateContainer with the
                // entities grouped under each container ID.
                if (Container.GetContainerEntities(dbEntities3)
                    is { } dictionary)
                {
                    foreach (var uint64 in dictionary.Keys)
                    {
                        if (this.FindEntity(uint64) is Container localContainer)
                        {
                            localContainer.RotateContainer(dictionary[uint64], rotateArg, null, false);
                        }
                    }
                }
            }

            // minScale ends as the smallest scale over all viewports after fitting, so one shared scale
            // lets every view of the unit fit. It stays 0.0 only when no viewport exists or all
            // scales are zero, and then no scale is applied.
            var minScale = 0.0;
            // Each viewport is fitted to the range of the copies when GetFitRange succeeds;
            // fitting changes the viewport's Scale, which is read right after.
            foreach (var localViewport in viewport)
            {
                var localDrawingViewport = this.Viewports[localViewport.ID];
                var rectangleF = new System.Drawing.RectangleF();
                if (this.GetFitRange(dbEntities3, localDrawingViewport, ref rectangleF))
                {
                    localViewport.Fit(rectangleF, true);
                }

                if (minScale == 0.0 || localViewport.Scale < minScale)
                {
                    minScale = localViewport.Scale;
                }
            }

            // Scale is kept as a fraction, so 1/minScale is the denominator. If the list holds "50"
            // followed by "100" and the smallest fitted scale is 0.02, the next entry is taken and
            // minScale becomes 0.01. A denominator not found in the list, or the last entry, leaves minScale
            // unchanged.
            if (minScale != 0.0)
            {
                var valueList = Application.ValueLists["ScaleDenominator"];
                if (valueList is not null)
                {
                    var i = valueList.get_IndexOfValue((1.0 / minScale).ToString());
                    if (i >= 0 && i < valueList.Count - 1)
                    {
                        minScale = 1.0 / StringConvert.ToDouble(valueList[i + 1].Value);
                    }
                }

                // The scale is capped at 0.1: a computed 0.2 becomes 0.1.
                if (minScale > 0.1)
                {
                    minScale = 0.1;
                }

                // Every viewport gets the same scale, overriding the individual fits.
                foreach (var localViewport in viewport)
                {
                    localViewport.Scale = minScale;
                }
            }

            // Standard scales of texts, route texts and measures are recomputed after the scale
            // change.
            this.UpdateStandardScaleEntities();
            return true;
        }

        /// <summary>
        /// エンティティとそれに付随するエンティティを追加します。
        /// </summary>
        /// <param name="entities">元となるエンティティコレクション</param>
        /// <param name="copyDataEntities">コピー後追加されるエンティティコレクション</param>
        private void AddEntitiesAndRelatedEntities(DbEntities entities, DbEntities copyDataEntities)
        {
            // A null collection adds nothing.
            if (entities != null)
            {
                foreach (var entity in entities.Values)
                {
                    // For each entity, its group and its facility container are added when found
                    // and not yet present.
                    copyDataEntities.Add(entity);
                    if (entity is Entity entity2)
                    {
                        this.AddGroupEntity(entity2, copyDataEntities);
                    }

                    if (entity is FacilityEntity facilityEntity)
                    {
                        this.AddFacilityContainer(facilityEntity, copyDataEntities);
                    }
                }

                // Entities found through containers are collected separately and added after the
                // loop, because copyDataEntities is being iterated here.
                var localDbEntities2 = new DbEntities();
                foreach (var entity2 in copyDataEntities.Values)
                {
                    if (entity2 is not Container localContainer)
                    {
                        continue;
                    }

                    // localList2 keeps the container nodes whose ID is among the given entities;
                    // localList3 then holds their nonzero IDs once each.
                    var nodes = localContainer.Nodes.GetAllNodes();
                    var localList2 = new List<ContainerNode>();
                    foreach (var localContainerNode in nodes)
                    {
                        if (entities.Contains(localContainerNode.ID))
                        {
                            localList2.Add(localContainerNode);
                        }
                    }

                    var localList3 = new List<uint>();
                    foreach (var localContainerNode2 in localList2)
                    {
                        if (localContainerNode2.ID != 0 && localList3.Contains(localContainerNode2.ID) == false)
                        {
                            localList3.Add(localContainerNode2.ID);
                        }
                    }

                    foreach (var localContainerNode3 in nodes)
                    {
                        // Every node of the container gets WorkID set to its own ID and the Create
                        // flag, whether or not its entity is among the given ones.
                        localContainerNode3.WorkID = localContainerNode3.ID;
                        localContainerNode3.FlagOr = ContainerNode.WorkFlag.Create;
                        if (localList3.Contains(localContainerNode3.ID) == false)
                        {
                            continue;
                        }

                        if (localContainerNode3.ID != 0 && entities.Contains(localContainerNode3.ID) == false)
                        {
                            var entity3 = this.FindEntity(localContainerNode3.ID);
                            if (entity3 != null)
                            {
                                localDbEntities2.Add(entity3);
                            }
                        }

                        // A given facility entity found on a node records this container as its
                        // ContainerID.
                        if (entities.Contains(localContainerNode3.ID) &&
                            entities[localContainerNode3.ID] is FacilityEntity localFacilityEntity2)
                        {
                            localFacilityEntity2.ContainerID = ((DbEntity)localContainer).ID;
                        }

                        // For each selected node, positive single IDs and center IDs not already
                        // given are looked up and added when found, so entities tied to the node
                        // are copied too.
                        for (var i = 0; i < localContainerNode3.SingleIDCount; i++)
                        {
                            if (localContainerNode3.get_SingleID(i) <= 0U ||
                                entities.Contains(localContainerNode3.get_SingleID(i))) continue;
                            var localDbEntity3 = this.FindEntity(localContainerNode3.get_SingleID(i));
                            if (localDbEntity3 != null)
                            {
                                localDbEntities2.Add(localDbEntity3);
                            }
                        }

                        for (var j = 0; j < localContainerNode3.CenterIDCount; j++)
                        {
                            if (localContainerNode3[j] <= 0U ||
                                entities.Contains(localContainerNode3[j])) continue;
                            var localDbEntity4 = this.FindEntity(localContainerNode3[j]);
                            if (localDbEntity4 != null)
                            {
                                localDbEntities2.Add(localDbEntity4);
                            }
                        }
                    }
                }

                foreach (var localDbEntity5 in localDbEntities2.Values)
                {
                    copyDataEntities.Add(localDbEntity5);
                }
            }
        }

        /// <summary>
        /// Facilityコンテナ情報を追加します。
        /// </summary>
        /// <param name="facilityEntity">Facilityエンティティ</param>
        /// <param name="entities">Facilityエンティティコレクション</param>
        private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
        {
            // A ContainerID of 0 means no container. The container is added only once, and only
            // when it can be found.
            if (facilityEntity.ContainerID > 0U && entities.Contains(facilityEntity.ContainerID) == false)
            {
                var entity = this.FindEntity(facilityEntity.ContainerID);
                if (entity != null)
                {
                    entities.Add(entity);
                }
            }
        }

        /// <summary>
        /// グループ情報を追加します。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <param name="entities">エンティティコレクション</param>
        private void AddGroupEntity(Entity entity, DbEntities entities)
        {
            // A GroupID of 0 means ungrouped. The group is added only once, and only when it can
            // be found.
            if (entity.GroupID > 0U && entities.Contains(entity.GroupID) == false)
            {
                var entity2 = this.FindEntity(entity.GroupID);
                if (entity2 != null)
                {
                    entities.Add(entity2);
                }
            }
        }

        /// <summary>
        /// ダクトコンテナを修正します。
        /// </summary>
        /// <param name="entities">エンティティコレクション</param>
        private void ReviseFacilityContainer(DbEntities entities)
        {
            DbEntities?
                dbEntities;

            // ReviseContainer fills dbEntities and dbEntities3; the entries of dbEntities3 are
            // added to the result after the single lines are pruned.
            DbEntities? dbEntities3 = null;
            var facilityEntities = new DbEntities();
            dbEntities = new DbEntities();
            dbEntities3 = new DbEntities();

            foreach (var e in entities.Values)
            {
                var localFacilityEntity = e as FacilityEntity;
                if (localFacilityEntity != null)
                {
                    // Containers of the copied facilities are collected once each; the collection
                    // may also hold other entity types, which the next loop skips.
                    this.AddFacilityContainer(localFacilityEntity, facilityEntities);
                }
            }

            foreach (var e in facilityEntities.Values)
            {
                if (e is not Container container)
                {
                    continue;
                }

                var allNodes = container.Nodes.GetAllNodes();
                foreach (var containerNode in allNodes)
                {
                    // Nodes whose entity is not among the copies are flagged LockPane before
                    // ReviseContainer runs.
                    if (entities.Contains(containerNode.ID) == false)
                    {
                        containerNode.FlagOr = ContainerNode.WorkFlag.LockPane;
                    }
                }

                container.ReviseContainer(ref dbEntities, ref dbEntities3, ref entities);
                // A container left without nodes is deleted; otherwise the work data set earlier
                // is cleared from each node.
                if (container.Nodes != null)
                {
                    var containerNodes = container.Nodes.GetAllNodes();
                    foreach (var containerNode in containerNodes)
                    {
                        containerNode.ClearWorkData();
                    }
                }
                else
                {
                    container.Delete();
                }

                // Containers reported in dbEntities also get their nodes' work data cleared.
                if (dbEntities != null && dbEntities.Count > 0)
                {
                    foreach (var e2 in dbEntities.Values)
                    {
                        if (e2 is Container container2)
                        {
                            var allNodes2 = container2.Nodes.GetAllNodes();
                            foreach (var containerNode in allNodes2)
                            {
                                containerNode.ClearWorkData();
                            }
                        }
                    }
                }
            }

            // Single lines are pruned before the entities from dbEntities3 are added.
            this.DeleteUnnecessarySingleLine(entities);
            foreach (var e in dbEntities3.Values)
            {
                entities.Add(e);
            }

            // Entities no longer enabled are collected, then removed from the collection in a
            // second loop.
            var localDbEntities8 = new DbEntities();
            foreach (var e in entities.Values)
            {
                if (e.IsStatusEnable == false)
                {
                    localDbEntities8.Add(e);
                }
            }

            foreach (var s in localDbEntities8.Values)
            {
                entities.Remove(s.ID);
            }
        }

        /// <summary>
        /// 不要な一本描き線を削除します。
        /// </summary>
        /// <param name="entities">エンティティコレクション</param>
        private void DeleteUnnecessarySingleLine(DbEntities entities)
        {
            // Each SingleLine is handled once. Lines that are neither normal nor newly created are
            // recorded but not changed.
            var singleLineIDs = new List<uint>();
            foreach (var e in entities.Values)
            {
                if (e.GetType() != typeof(SingleLine) ||
                    singleLineIDs.Contains(e.ID))
                {
                    continue;
                }

                singleLineIDs.Add(e.ID);
                if (e.IsStatusNormal == false && e.IsStatusCreate == false)
                {
                    continue;
                }

                var singleLine = (SingleLine)e;
                // An on-line ID is kept only when it resolves to a facility in the same nonzero
                // container as the line; otherwise it is removed and i is stepped back so the
                // element shifted into slot i is checked next. With IDs [a, b, c] and b removed at
                // i = 1, i becomes 0, the loop makes it 1, and c is checked.
                for (var i = 0; i < singleLine.OnLineIDs.Count; i++)
                {
                    if (this.FindEntity(singleLine.OnLineIDs[i]) is FacilityEntity localFacilityEntity)
                    {
                        if (localFacilityEntity.ContainerID != 0U &&
                            localFacilityEntity.ContainerID == singleLine.ContainerID)
                        {
                            continue;
                        }

                        singleLine.RemoveOnLineIDs(singleLine.OnLineIDs[i]);
                        i += -1;
                    }
                    else
                    {
                        singleLine.RemoveOnLineIDs(singleLine.OnLineIDs[i]);
                        i += -1;
                    }
                }

                // A line that reports itself as an error after pruning is deleted.
                if (singleLine.IsErrorEntity())
                {
                    singleLine.Delete();
                }
            }

            // Every single line seen, kept or not, is removed from the caller's collection.
            foreach (var s in singleLineIDs)
            {
                entities.Remove(s);
            }
        }

        /// <summary>
        /// 挿入した長さ分、風管の長さを延長します。
        /// </summary>
        /// <param name="entities">新ダクトFacilityコレクション</param>
        /// <param name="baseEntities">元ダクトFacilityコレクション</param>
        /// <param name="replacedInfo">ユニットチャート置換え情報コレクション</param>
        private void ExtendRouteByInsertLength(DbEntities entities, DbEntities baseEntities, ReplacedInformation replacedInfo)
        {
            foreach (DbEntity localDbEntity2 in baseEntities)
            {
                if (localDbEntity2 is not Duct localDuct)
                {
                    continue;
                }

                // Ends 1 and 2 of each original duct are read; a near-zero insert length leaves
                // that end alone, and a duct with neither end to extend is skipped.
                var localChainedItem = localDuct.get_ChainedItem(1);
                var localChainedItem2 = localDuct.get_ChainedItem(2);
                var extendStart = !Calc.IsNearZero(localChainedItem.InsertLength) ? 1 : 0;
                var extendEnd = !Calc.IsNearZero(localChainedItem2.InsertLength);
                if (extendStart == 0 && extendEnd == false)
                {
                    continue;
                }

                // The copy is found through the mapped ID; a missing copy, a non-duct or a duct
                // without container is skipped.
                var duct = entities[replacedInfo.GetNewID(localDbEntity2.ID)] as Duct;
                if (duct == null)
                {
                    continue;
                }

                var container = duct.GetContainer();
                if (container != null)
                {
                    if (extendStart != 0)
                    {
                        // The end point is moved along the end vector by the insert length and the
                        // container is trimmed at that point: point (0,0,0), vector (0,0,1) and
                        // length 50 give (0,0,50). End 2 is handled the same way.
                        var vector = localChainedItem.Vector;
                        var localPoint7 = vector * localChainedItem.InsertLength;
                        var point2 = localChainedItem.Point;
                        var point3 = point2 + localPoint7;
                        container.TrimContainer(duct, 1, point3);
                    }

                    if (extendEnd)
                    {
                        var vector2 = localChainedItem2.Vector;
                        var localPoint11 = vector2 * localChainedItem2.InsertLength;
                        var point4 = localChainedItem2.Point;
                        var point5 = point4 + localPoint11;
                        container.TrimContainer(duct, 2, point5);
                    }
                }
            }
        }

        /// <summary>
        /// ビューポートを取得します。
        /// </summary>
        /// <param name="newLayoutID">レイアウトID</param>
        /// <returns>ビューポートリスト</returns>
        private List<Viewport>? GetViewport(uint newLayoutID)
        {
            // Sets layoutID for FindViewportEntitiesCallback. The result is null when the layout
            // has no viewport, never an empty list, and CopyEntities relies on that null to give
            // up.
            var viewportList = new List<Viewport>();
            this.layoutID = newLayoutID;

            var entities = this.FindEntities(this.FindViewportEntitiesCallback);
            if (entities != null && entities.Count != 0)
            {
                foreach (var s in entities.Values)
                {
                    var localObject = (Viewport)s;
                    viewportList.Add(localObject);
                }

                return viewportList;
            }

            return null;
        }

        /// <summary>
        /// ビューポートを取得します。
        /// </summary>
        /// <param name="newLayoutID">レイアウトID</param>
        /// <param name="chartNo">番図No</param>
        /// <returns>ビューポートリスト</returns>
        private List<Viewport>? GetViewport(uint newLayoutID, int chartNo)
        {
            var viewportList = new List<Viewport>();
            this.layoutID = newLayoutID;

            var entities = this.FindEntities(this.FindViewportEntitiesCallback);
            if (entities != null && entities.Count != 0)
            {
                foreach (var e in entities.Values)
                {
                    const string prefix = "Template";
                    var viewport = (Viewport)e;
                    if (chartNo == 0 && viewport.Name == prefix)
                    {
                        viewportList.Add(viewport);
                    }

                    var localInt32_ = chartNo + 1;
                    if (viewport.Name == prefix + localInt32_)
                    {
                        viewportList.Add(viewport);
                    }
                }

                return viewportList;
            }

            return null;
        }


        /// <summary>
        /// ダクトシステムチック図に含まれるエンティティを取得します。
        /// </summary>
        /// <param name="systematic">システムユニットデータ</param>
        /// <param name="overlapEnts">シーリング図面チェック時、配管が一緒になっている図形</param>
        /// <returns>データベースエンティティコレクション</returns>
        private DbEntities? GetSystematicEntities(Systematic? systematic, ref DbEntities? overlapEnts)
        {
            if (systematic != null && systematic.Pipes != null && systematic.Pipes.Count != 0)
            {
                overlapEnts = new DbEntities();
                var dbEntities = new DbEntities();
                foreach (var systematicPipe in systematic.Pipes)
                {
                    if (systematicPipe.IDs == null || systematicPipe.IDs.Count <= 0)
                    {
                        continue;
                    }

                    foreach (var pipeID in systematicPipe.IDs.Keys)
                    {
                        var baseEntity = this.FindEntity(pipeID);
                        dbEntities.Add(baseEntity);
                        if (baseEntity is Pipe pipe && pipe.IsBendRoute())
                        {
                            dbEntities.Add(pipe.GetBendRouteEntities());
                        }

                        if (systematicPipe.IDs[pipeID].BeforeJoint != null)
                        {
                            if (systematicPipe.IDs[pipeID].BeforeJoint.HideUnitChart)
                            {
                                overlapEnts.Add(this.FindEntity(systematicPipe.IDs[pipeID].BeforeJoint.ID));
                            }
                            else if (systematicPipe.IDs[pipeID].BeforeJoint.ID != 0U)
                            {
                                dbEntities.Add(this.FindEntity(systematicPipe.IDs[pipeID].BeforeJoint.ID));
                            }

                            if (systematicPipe.IDs[pipeID].BeforeJoint.FollowJoints != null &&
                                systematicPipe.IDs[pipeID].BeforeJoint.FollowJoints.Count > 0)
                            {
                                foreach (var localFabricateJoint in systematicPipe.IDs[pipeID].BeforeJoint
                                             .FollowJoints)
                                {
                                    dbEntities.Add(this.FindEntity(localFabricateJoint.ID));
                                }
                            }

                            if (systematicPipe.IDs[pipeID].BeforeJoint.OverJoints != null &&
                                systematicPipe.IDs[pipeID].BeforeJoint.OverJoints.Count > 0)
                            {
                                foreach (var localFabricateJoint2 in systematicPipe.IDs[pipeID].BeforeJoint
                                             .OverJoints)
                                {
                                    if (systematicPipe.IDs[pipeID].BeforeJoint.HideUnitChart)
                                    {
                                        overlapEnts.Add(this.FindEntity(localFabricateJoint2.ID));
                                    }
                                    else
                                    {
                                        dbEntities.Add(this.FindEntity(localFabricateJoint2.ID));
                                    }
                                }
                            }
                        }

                        if (systematicPipe.IDs[pipeID].NextJoint == null)
                        {
                            continue;
                        }

                        if (systematicPipe.IDs[pipeID].NextJoint.HideUnitChart)
                        {
                            overlapEnts.Add(this.FindEntity(systematicPipe.IDs[pipeID].NextJoint.ID));
                        }
                        else
                        {
                            dbEntities.Add(this.FindEntity(systematicPipe.IDs[pipeID].NextJoint.ID));
                        }

                        if (systematicPipe.IDs[pipeID].NextJoint.FollowJoints != null &&
                            systematicPipe.IDs[pipeID].NextJoint.FollowJoints.Count > 0)
                        {
                            foreach (var localFabricateJoint3 in systematicPipe.IDs[pipeID].NextJoint.FollowJoints)
                            {
                                dbEntities.Add(this.FindEntity(localFabricateJoint3.ID));
                            }
                        }

                        if (systematicPipe.IDs[pipeID].NextJoint.OverJoints != null &&
                            systematicPipe.IDs[pipeID].NextJoint.OverJoints.Count > 0)
                        {
                            foreach (var localFabricateJoint4 in systematicPipe.IDs[pipeID].NextJoint.OverJoints)
                            {
                                if (systematicPipe.IDs[pipeID].NextJoint.HideUnitChart)
                                {
                                    overlapEnts.Add(this.FindEntity(localFabricateJoint4.ID));
                                }
                                else
                                {
                                    dbEntities.Add(this.FindEntity(localFabricateJoint4.ID));
                                }
                            }
                        }
                    }
                }

                if (overlapEnts.Count > 0)
                {
                    foreach (var pipeID2 in overlapEnts.Keys)
                    {
                        if (dbEntities.Contains(pipeID2))
                        {
                            dbEntities.Remove(pipeID2);
                        }
                    }
                }

                return dbEntities;
            }

            return null;
        }

        /// <summary>
        /// データベースをロードします。
        /// </summary>
        /// <returns>真：正常終了/偽：異常終了</returns>
        private bool LoadFile()
        {
            // The file name is fixed and sits in the temporary directory. A null database also
            // leaves loadDatabase null, and OnStart reports the error.
            var fileName = Application.Directories.Temporary + "DuctUnitChart.reb";
            var database = this.LoadDatabase(fileName);
            this.loadDatabase = database;
            if (database == null)
            {
                return false;
            }

            // Only the file name is passed on; CompositeProc derives the file name of the merged
            // layers from it.
            var text = Path.GetFileName(fileName);
            this.CompositeProc(this.loadDatabase, text);

            return true;
        }

        /// <summary>
        /// データベースを読み込みます。
        /// </summary>
        /// <param name="fileName">ファイル名/パス</param>
        /// <returns>データベース（null：異常終了）</returns>
        private ValleLia.Databases.Database? LoadDatabase(string fileName)
        {
            Database? database = null;
            FileStream? fileStream = null;
            try
            {
                // A missing file, an exception or a failed CompositeLoad all give null; exception
                // messages are shown only in debug mode. The stream is closed in finally in every
                // case.
                if (File.Exists(fileName))
                {
                    fileStream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (null != fileStream)
                    {
                        database = new ValleLia.Databases.Database(null);
                        if (!database.CompositeLoad(fileStream, "读取合成图纸"))
                            database = null;
                    }
                }
            }
            catch (Exception e)
            {
                database = null;
                if (Application.Debug)
                {
                    Application.Message.Error(e.Message);
                }
            }
            finally
            {
                fileStream?.Close();
            }

            return database;
        }

        /// <summary>
        /// データベースを合成処理を行います。
        /// </summary>
        /// <param name="loadDatabase">合成するデータベース</param>
        /// <param name="fileName">ファイル名/パス</param>
        /// <returns>合成したエンティティ（null：異常終了）</returns>
        private DbEntities? CompositeProc(ValleLia.Databases.Database? loadDatabase, string? fileName)
        {
            // The version parsed from the file's Application.Version setting selects the
            // PartsSubSet conversions in CreateFacilityPartsSubSet.
            var version = StringConvert.GetVersion(loadDatabase.Settings.get_String("Application.Version"));
            var dbEntities = loadDatabase.FindEntities();
            var replacedInfo = new ReplacedInformation();
            replacedInfo.ReplaceLayer = true;
            replacedInfo.ReplaceGroup = true;
            replacedInfo.ReplaceLayout = true;
            // Layers, groups and layouts are replaced, with the current layout as default layout.
            replacedInfo.DefaultLayout = this.CurrentLayoutID;
            replacedInfo.ReplacePrivateViewport = false;
            var replacedCustomPatternNo = new Int16Dictionary();
            // Custom patterns are created first, so replacedCustomPatternNo holds the pattern
            // number remapping that later steps use.
            var dbEntities2 = loadDatabase.FindEntities(typeof(CustomPatterns));
            dbEntities.Remove(dbEntities2);
            this.Paste_CreateCustomPattern(dbEntities2, replacedCustomPatternNo);
            // Layers are created from the loaded layers under the file name chosen by
            // GetLayerFilename.
            var dbEntities3 = loadDatabase.FindEntities(typeof(ValleLia.Entities.Drawing.Layer));
            var dbEntities4 = new DbEntities();
            var fileName2 = this.GetLayerFilename(fileName);
            this.Paste_CreateLayerEntity(dbEntities3, new DbEntities(), fileName2, replacedInfo, replacedCustomPatternNo, dbEntities4, false);
            var dbEntities5 = loadDatabase.FindEntities(typeof(PartsSubSet));
            // Parts sub-sets and purposes are filtered to those in use before creation. Layers are
            // still in dbEntities here, so sub-sets and purposes referenced only by layers count
            // as used; layers are removed from dbEntities only afterward.
            dbEntities.Remove(dbEntities5);
            dbEntities5 = this.GetUsedPartsSubSet(true, dbEntities5, dbEntities);
            this.CreateFacilityPartsSubSet(dbEntities5, replacedInfo, replacedCustomPatternNo, version);
            var dbEntities6 = loadDatabase.FindEntities(typeof(Purpose));
            dbEntities.Remove(dbEntities6);
            dbEntities6 = this.GetUsedPurpose(dbEntities6, dbEntities);
            this.Paste_CreateFacilityPurpose(dbEntities6, replacedInfo, replacedCustomPatternNo, version);
            dbEntities.Remove(dbEntities3);
            // Display, search and opacity of the created layers are taken from the loaded
            // database.
            this.CreateLayerData(loadDatabase, dbEntities3, replacedInfo, fileName2);
            var dbEntities7 = loadDatabase.FindEntities(typeof(Viewport));
            dbEntities.Remove(dbEntities7);
            // Viewports are not created; their IDs are recorded in replacedInfo.
            this.Paste_SetViewportReplacedInfo(dbEntities7, replacedInfo);
            var uInt32Collection = new UInt32Collection();
            var localDbEntities2 = new DbEntities();
            var localDbEntities3 = new DbEntities();
            // Drawing entities are kept when they are not CommonEntity or are model entities, so
            // paper-space common entities are dropped. Among the rest, InterferenceExclude
            // entities are set aside, and only groups, containers and SystematicOrder are kept.
            foreach (var dbEntities10 in dbEntities.Values)
            {
                if (dbEntities10 is Entity localEntity)
                {
                    if (localEntity is not CommonEntity localCommonEntity3 || localCommonEntity3.IsModel)
                    {
                        localDbEntities2.Add(dbEntities10);
                        continue;
                    }

                    continue;
                }

                if (dbEntities10.GetType() == typeof(InterferenceExclude))
                {
                    localDbEntities3.Add(dbEntities10);
                }
                else
                {
                    if (dbEntities10.GetType() != typeof(Group) && dbEntities10.GetType() != typeof(Container) &&
                        dbEntities10.GetType() != typeof(SystematicOrder))
                    {
                        continue;
                    }

                    localDbEntities2.Add(dbEntities10);
                }
            }

            // The created entities are kept in loadEntities for later deletion of the merged
            // originals.
            this.loadEntities = this.CreateEntities(localDbEntities2, replacedInfo);
            // Parts sheets used by merged facility entities are copied into this document's cache
            // when missing.
            foreach (var localDbEntity5 in localDbEntities2.Values)
            {
                if (localDbEntity5.EntityCategoryType != EntityInfo.CategoryTypes.Facility)
                {
                    continue;
                }

                if (localDbEntity5 is not FacilityEntity localFacilityEntity)
                {
                    continue;
                }

                if (this.CachePartsSheets.ContainsSheet(localFacilityEntity.PartsID.SheetID) == false)
                {
                    this.CachePartsSheets.Add(loadDatabase.CachePartsSheets.GetPartsSheet(localFacilityEntity.PartsID
                        .SheetID));
                }
            }

            // Pattern numbers of each created entity are remapped.
            foreach (var dbEntity2 in this.loadEntities.Values)
            {
                dbEntity2.ReplacedPatternNo(replacedCustomPatternNo);
            }

            // InterferenceExclude entities are created in a separate call after the main set.
            this.CreateEntities(localDbEntities3, replacedInfo);
            var dbEntities11 = new DbEntities();
            foreach (var oldID in uInt32Collection)
            {
                var baseId = replacedInfo.GetNewID(oldID);
                if (this.loadEntities[baseId] is Entity item)
                {
                    dbEntities11.Add(item);
                }
            }

            this.DeleteEntities(dbEntities11);
            // The returned collection holds only enabled created entities; LoadFile does not use
            // it.
            var dbEntities12 = new DbEntities();
            foreach (var dbEntity3 in this.loadEntities.Values)
            {
                if (dbEntity3.IsStatusEnable)
                {
                    dbEntities12.Add(dbEntity3);
                }
            }

            return dbEntities12;
        }

        /// <summary>
        /// 合成図面を読込み後のレイヤーファイル名を取得します。
        /// </summary>
        /// <param name="fileName">ファイル名（フルパス）</param>
        /// <returns>合成図面を読込み後のレイヤーファイル名</returns>
        private string GetLayerFilename(string? fileName)
        {
            // Finds a layer file name not yet used: "DuctUnitChart.reb" is taken as is when free,
            // otherwise "DuctUnitChart(1).reb", then "(2)", and so on up to 999.
            var text = Path.GetFileNameWithoutExtension(fileName);
            const int maxTries = 1000;
            int i;
            for (i = 0; i < maxTries; i++)
            {
                var candidate = text;
                if (i > 0)
                {
                    candidate += $"({i})";
                }

                if (this.Layers.IsUsedFileName(candidate + Path.GetExtension(fileName)))
                {
                    continue;
                }

                text = candidate + Path.GetExtension(fileName);
                break;
            }

            return text;
        }

        /// <summary>
        /// レイヤーデータを作成します。
        /// </summary>
        /// <param name="loadDatabase">合成する対象のデータベース</param>
        /// <param name="createdLayers">作成したレイヤーコレクション</param>
        /// <param name="replacedInfo">リプレイス情報</param>
        /// <param name="fileName">合成する図面のファイル名/パス</param>
        private void CreateLayerData(ValleLia.Databases.Database? loadDatabase, DbEntities? createdLayers, ReplacedInformation? replacedInfo, string? fileName)
        {
            // For each loaded layer with a created counterpart, display, search and opacity are
            // copied from the loaded database, and nonzero purpose and sub-set IDs are remapped
            // through replacedInfo.
            var localDbEntity = createdLayers.Values.GetEnumerator();
            while (localDbEntity.MoveNext())
            {
                var local2DbEntity1 = localDbEntity.Current;
                var localUInt32 = replacedInfo.GetNewID(local2DbEntity1.ID);
                var localDrawingLayer2 = this.FindEntity(localUInt32) as ValleLia.Entities.Drawing.Layer;
                if (localDrawingLayer2 != null)
                {
                    this.LayerMask.set_Display(localUInt32, loadDatabase.LayerMask.get_Display(local2DbEntity1.ID));
                    this.LayerMask.set_Search(localUInt32, loadDatabase.LayerMask.get_Search(local2DbEntity1.ID));
                    this.LayerOpacities[localUInt32] = loadDatabase.LayerOpacities[local2DbEntity1.ID];
                    var localDrawingLayer3 = local2DbEntity1 as ValleLia.Entities.Drawing.Layer;
                    if (localDrawingLayer3 != null)
                    {
                        if (localDrawingLayer3.PurposeID != 0)
                        {
                            localDrawingLayer2.PurposeID = replacedInfo.GetNewID(localDrawingLayer3.PurposeID);
                        }

                        if (localDrawingLayer3.PartsSubSetID != 0)
                        {
                            localDrawingLayer2.PartsSubSetID = replacedInfo.GetNewID(localDrawingLayer3.PartsSubSetID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 図面用用途を取得します。
        /// </summary>
        /// <param name="dbPurpose">図面用用途エンティティコレクション</param>
        /// <param name="dbEntities">Facilityコンポーネントエンティティコレクション</param>
        /// <returns>使用されている図面用用途エンティティコレクション</returns>
        private DbEntities? GetUsedPurpose(DbEntities? dbPurpose, DbEntities? dbEntities)
        {
            // Facility entities and layers supply purpose IDs. Each used purpose moves from
            // dbPurpose into the result, so dbPurpose is consumed, and the scan stops once it is
            // empty. Purposes end up in order of first use.
            var dbPartsFacilityEntities = new DbEntities();
            foreach (var localDbEntity in dbEntities.Values)
            {
                uint localUInt32_1;
                if (localDbEntity is FacilityEntity localFacilityEntity)
                {
                    localUInt32_1 = localFacilityEntity.PurposeID;
                }
                else
                {
                    if (localDbEntity is not ValleLia.Entities.Drawing.Layer localDrawingLayer)
                    {
                        continue;
                    }

                    localUInt32_1 = localDrawingLayer.PurposeID;
                }

                if (localUInt32_1 != 0U)
                {
                    if (dbPurpose.Contains(localUInt32_1))
                    {
                        dbPartsFacilityEntities.Add(dbPurpose[localUInt32_1]);
                        dbPurpose.Remove(localUInt32_1);
                    }

                    if (dbPurpose.Count == 0)
                    {
                        break;
                    }
                }
            }

            return dbPartsFacilityEntities;
        }

        /// <summary>
        /// 図面用構造物ＳＵＢ図形情報を取得します。
        /// </summary>
        /// <param name="isUsedPurpose">使用される図面用用途（真：使用される用途/偽：すべての用途）</param>
        /// <param name="dbPartsSubSet">図面用構造物ＳＵＢ図形エンティティコレクション</param>
        /// <param name="dbEntities">Facilityコンポーネントエンティティコレクション</param>
        /// <returns>使用されている図面用構造物ＳＵＢ図形エンティティコレクション</returns>
        private DbEntities? GetUsedPartsSubSet(bool isUsedPurpose, DbEntities? dbPartsSubSet, DbEntities? dbEntities)
        {
            // Container nodes are cached by ID. A facility on a container looks up its own node,
            // and that node's PartsSubSetID selects the sub-set; layers select one through their
            // own PartsSubSetID. Each selected sub-set moves out of dbPartsSubSet into the result.
            var dictionary = new Dictionary<uint, ContainerNode>();
            var dbPartsFacilityEntities = new DbEntities();
            var localDbEntities3 = new DbEntities();
            foreach (var localDbEntity in dbEntities.Values)
            {
                if (localDbEntity is FacilityEntity entity && entity.ContainerID != 0U)
                {
                    if (dictionary.ContainsKey(entity.ID) == false)
                    {
                        var container = entity.GetContainer();
                        if (container != null)
                        {
                            var allNodes = container.Nodes.GetAllNodes();
                            foreach (var containerNode in allNodes)
                            {
                                if (containerNode.ID != 0U && dictionary.ContainsKey(containerNode.ID) == false)
                                {
                                    dictionary.Add(containerNode.ID, containerNode);
                                }
                            }
                        }
                    }

                    if (dictionary.ContainsKey(entity.ID))
                    {
                        var containerNode2 = dictionary[entity.ID];
                        if (dbPartsSubSet.Contains(containerNode2.PartsSubSetID))
                        {
                            dbPartsFacilityEntities.Add(dbPartsSubSet[containerNode2.PartsSubSetID]);
                            dbPartsSubSet.Remove(containerNode2.PartsSubSetID);
                        }
                    }
                }
                else
                {
                    // Purposes are set aside and handled after the scan.
                    if (localDbEntity is Purpose purpose)
                    {
                        localDbEntities3.Add(purpose);
                        continue;
                    }

                    if (localDbEntity is not ValleLia.Entities.Drawing.Layer localDrawingLayer ||
                        localDrawingLayer.PartsSubSetID == 0U ||
                        dbPartsSubSet.Contains(localDrawingLayer.PartsSubSetID) == false)
                    {
                        continue;
                    }

                    dbPartsFacilityEntities.Add(dbPartsSubSet[localDrawingLayer.PartsSubSetID]);
                    dbPartsSubSet.Remove(localDrawingLayer.PartsSubSetID);
                }

                if (dbPartsSubSet.Count == 0)
                {
                    break;
                }
            }

            // With isUsedPurpose, the set-aside purposes are first reduced to the used ones; the
            // SubSetID of each remaining purpose also marks a sub-set as used.
            if (isUsedPurpose)
            {
                localDbEntities3 = this.GetUsedPurpose(localDbEntities3, dbEntities);
            }

            foreach (var localDbEntity2 in localDbEntities3.Values)
            {
                if (localDbEntity2 is Purpose localPurpose && dbPartsSubSet.Contains(localPurpose.SubSetID))
                {
                    dbPartsFacilityEntities.Add(dbPartsSubSet[localPurpose.SubSetID]);
                    dbPartsSubSet.Remove(localPurpose.SubSetID);
                }
            }

            return dbPartsFacilityEntities;
        }

        /// <summary>
        /// テンプレートのレイアウトを削除します。
        /// </summary>
        private void DeleteTemplate()
        {
            // The template's ID and tab group are read before the layout is deleted, since both
            // are needed afterwards.
            var tabGroup = "";
            var templateLayout = this.GetTemplateLayout();
            uint id = 0;
            if (templateLayout != null)
            {
                id = templateLayout.ID;
                tabGroup = templateLayout.TabGroup;
                templateLayout.Delete();
            }

            // Entities matched by FindEntitiesByPrivateViewport over the document's current
            // viewport names with false are deleted.
            var dbEntities = this.FindEntities(new FindEntitiesByPrivateViewport(this.Viewports.GetViewportNames(), false));
            if (dbEntities.Count > 0)
            {
                this.DeleteEntities(dbEntities);
            }

            // When no layout is left in the template's tab group, the group name is removed from
            // GroupOrder and the template ID from Order.
            if (!string.IsNullOrEmpty(tabGroup))
            {
                var count = 0;
                foreach (var localLayout2 in this.Layouts.Values)
                {
                    if (localLayout2.TabGroup == tabGroup)
                    {
                        ++count;
                    }
                }

                if (count == 0)
                {
                    var layoutOrder = (ValleLia.Entities.Drawing.LayoutOrder)this.FindEntity(typeof(ValleLia.Entities.Drawing.LayoutOrder));
                    if (layoutOrder != null)
                    {
                        var groupOrder = layoutOrder.GroupOrder;
                        var text_list = new List<string>();
                        for (var i = 0; i < groupOrder.Length; ++i)
                        {
                            var text = groupOrder[i];
                            if (text != tabGroup)
                            {
                                text_list.Add(text);
                            }
                        }

                        layoutOrder.GroupOrder = text_list.ToArray();
                        if (layoutOrder.Order != null && layoutOrder.Order.Length > 0)
                        {
                            // The new order array is one entry shorter: Order [5, 7, 9] with
                            // template 7 becomes [5, 9].
                            var uInt32_ = new uint[layoutOrder.Order.Length - 1];
                            var newIndex = 0;
                            for (var index = 0; index < layoutOrder.Order.Length; ++index)
                            {
                                if (layoutOrder.Order[index] != id)
                                {
                                    var uInt32_2 = layoutOrder.Order[index];
                                    uInt32_[newIndex] = uInt32_2;
                                    ++newIndex;
                                }
                            }

                            layoutOrder.Order = uInt32_;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// テンプレート レイアウトを取得します。
        /// </summary>
        /// <returns>テンプレート レイアウト</returns>
        private ValleLia.Entities.Drawing.Layout? GetTemplateLayout()
        {
            // Returns the first layout named exactly "Template", or null. It is called again by
            // DeleteTemplate after the unit layouts exist.
            ValleLia.Entities.Drawing.Layout? templateLayout = null;
            var dbEntities = this.FindEntities(typeof(ValleLia.Entities.Drawing.Layout));
            if (dbEntities != null && dbEntities.Count != 0)
            {
                foreach (var item in dbEntities.Values)
                {
                    var localObject = (ValleLia.Entities.Drawing.Layout)item;
                    if (localObject.Name != "Template")
                    {
                        continue;
                    }

                    templateLayout = localObject;
                    break;
                }
            }

            return templateLayout;
        }

        /// <summary>
        /// 元データベースエンティティの削除を行います。
        /// </summary>
        private void DeleteOriginalFacilityEntity()
        {
            // Only facilities, containers and SystematicOrder among the merged entities are
            // deleted; other merged entities stay.
            var entities = this.loadEntities;
            if (entities != null && entities.Count != 0)
            {
                foreach (var dbEntity in this.loadEntities.Values)
                {
                    if (dbEntity is FacilityEntity)
                    {
                        dbEntity.Delete();
                    }
                    else if (dbEntity.GetType() == typeof(Container) ||
                             dbEntity.GetType() == typeof(SystematicOrder))
                    {
                        dbEntity.Delete();
                    }
                }

                var list = new List<uint>();
                // Layers whose file name is the loaded chart file are collected first and deleted
                // in a second loop; the per-unit layers have an empty file name and stay.
                foreach (ValleLia.Drawing.Layer item in this.Layers.LayerCollection)
                {
                    if (item.Filename == "DuctUnitChart.reb")
                    {
                        list.Add(item.ID);
                    }
                }

                foreach (var deleteID in list)
                {
                    var recopelreBex = this.FindEntity(deleteID);
                    recopelreBex?.Delete();
                }
            }
        }

        /// <summary>
        /// 標準スケール変更をしたときに標準スケールエンティティの標準スケールを図面スケール毎に設定します。
        /// </summary>
        private void UpdateStandardScaleEntities()
        {
            // -1 is the default when a setting is absent, and only then is StandardScale
            // recomputed as 1 / TransformScale: a transform scale of 0.01 gives 100. Without a
            // drawing surface, or with a zero scale, 1.0 is used.
            if (Application.Settings.GetDouble("StaticSettings.Drawing.TextStandardScale", -1.0) == -1.0)
            {
                foreach (var e in this.FindEntities(typeof(ValleLia.Entities.General.Text)).Values)
                {
                    var localText = (ValleLia.Entities.General.Text)e;
                    if (localText.OwnerDrawingSurface != null && localText.OwnerDrawingSurface.TransformScale != 0.0)
                    {
                        localText.StandardScale = 1.0 / localText.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        localText.StandardScale = 1.0;
                    }
                }
            }

            if (Application.Settings.GetDouble("StaticSettings.Drawing.NumberStandardScale", -1.0) == -1.0)
            {
                foreach (var e in this.FindEntities(typeof(RouteInfomationText)).Values)
                {
                    var localRouteInfomationText = (RouteInfomationText)e;
                    if (localRouteInfomationText.OwnerDrawingSurface != null &&
                        localRouteInfomationText.OwnerDrawingSurface.TransformScale != 0.0)
                    {
                        localRouteInfomationText.StandardScale =
                            1.0 / localRouteInfomationText.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        localRouteInfomationText.StandardScale = 1.0;
                    }
                }
            }

            // This return only skips the measures; texts and route texts were already handled
            // above.
            if (Application.Settings.GetDouble("StaticSettings.Drawing.MeasureStandardScale", -1.0) != -1.0)
            {
                return;
            }

            foreach (var e in this.FindEntities(typeof(ValleLia.Entities.General.Measure)).Values)
            {
                var localMeasure = (ValleLia.Entities.General.Measure)e;
                if (localMeasure.OwnerDrawingSurface != null && localMeasure.OwnerDrawingSurface.TransformScale != 0.0)
                {
                    localMeasure.StandardScale = 1.0 / localMeasure.OwnerDrawingSurface.TransformScale;
                }
                else
                {
                    localMeasure.StandardScale = 1.0;
                }
            }
        }

        /// <summary>
        /// 図面用構造物ＳＵＢ図形情報を作成します。
        /// </summary>
        /// <param name="entities">図面用構造物ＳＵＢ図形エンティティコレクション</param>
        /// <param name="replacedInfo">リプレイス情報</param>
        /// <param name="replacedCustomPatternNo">文字列パターン番号情報</param>
        /// <param name="version">作成バージョン</param>
        private void CreateFacilityPartsSubSet(DbEntities? entities, ReplacedInformation? replacedInfo, Int16Dictionary replacedCustomPatternNo, uint version)
        {
            // Sub-sets already in the document are matched by name and reused as they are, without
            // conversion.
            var localDbEntities = this.FindEntities(typeof(PartsSubSet));
            foreach (var item in entities.Values)
            {
                if (item is ValleLia.Entities.Facility.PartsSubSet localPartsSubSet)
                {
                    DbEntity? localObject2 = null;

                    localObject2 = localDbEntities.Values.OfType<PartsSubSet>()
                        .FirstOrDefault(x => x.Name == localPartsSubSet.Name);

                    if (localObject2 == null)
                    {
                        // A new sub-set gets its pattern numbers remapped and is then converted
                        // for each version threshold the file version lies below; the steps are
                        // independent and run in the order shown.
                        localObject2 = this.CreateEntity(localPartsSubSet);
                        localObject2.ReplacedPatternNo(replacedCustomPatternNo);
                        if (version < 17039360U && localObject2 is PartsSubSet parts)
                        {
                            parts.EntityConvert2();
                        }

                        if (version < 17105408U)
                        {
                            var localPathConvertInfos2 = PartsSubSetInfos.GetPathConvertInfo();
                            if (localObject2 is PartsSubSet localPartsSubSet2)
                            {
                                localPartsSubSet2.ConvertParts(localPathConvertInfos2);
                            }
                        }

                        if (version < 50331904U)
                        {
                            if (localObject2 is PartsSubSet localPartsSubSet3)
                            {
                                localPartsSubSet3.EntityConvert03000100();
                            }
                        }

                        if (version < 50331654U && localObject2 is PartsSubSet localPartsSubSet4)
                        {
                            localPartsSubSet4.EntityConvert3();
                        }

                        if (version < 67109120U && localObject2 is PartsSubSet localPartsSubSet5)
                        {
                            localPartsSubSet5.Optimize();
                        }

                        if (localObject2 == null)
                        {
                            continue;
                        }
                    }

                    // Old IDs are mapped to the new or reused sub-set.
                    replacedInfo.SetNewID(localPartsSubSet.ID, localObject2.ID);
                }
            }
        }

        /// <summary>
        /// FacilityコンポーネントのIDから実コンポーネントのエンティティを作成します。
        /// </summary>
        /// <param name="baseEntity">基準図形コンポーネントFacilityのエンティティ</param>
        /// <returns>実図形コンポーネントエンティティコレクション</returns>
        private DbEntities? CreateConnectEntity(FacilityEntity? baseEntity)
        {
            // Ducts and chambers get an end outline for each wedge route end that has a
            // neighbouring facility, and their branches return an empty collection when none
            // applies.
            var dbEntities = new DbEntities();
            if (baseEntity.GetType() == typeof(Duct))
            {
                var localDuct = (Duct)baseEntity;
                var localList2 = new List<ChainedItem>();
                var facilityEntityList = new List<FacilityEntity>();
                if (localDuct.GetWedgeRouteEntities(localList2, facilityEntityList) > 0)
                {
                    for (var i = 0; i < localList2.Count; i++)
                    {
                        DbEntities localDbEntities2;
                        if (facilityEntityList[i] != null && (localDbEntities2 = this.GetConnectEntity(baseEntity,
                            facilityEntityList[i], localList2[i])) != null)
                        {
                            dbEntities.Add(localDbEntities2);
                        }
                    }
                }

                return dbEntities;
            }

            if (baseEntity.GetType() == typeof(Chamber))
            {
                var localChamber = (Chamber)baseEntity;
                var localList3 = new List<ChainedItem>();
                var facilityEntityList2 = new List<FacilityEntity>();
                DbEntities localDbEntities4;
                if (localChamber.GetWedgeRouteEntities(localList3, facilityEntityList2) > 0)
                {
                    for (var i = 0; i < localList3.Count; i++)
                    {
                        if (facilityEntityList2[i] == null ||
                            (localDbEntities4 = this.GetConnectEntity(baseEntity, facilityEntityList2[i],
                                localList3[i])) == null)
                        {
                            continue;
                        }

                        dbEntities.Add(localDbEntities4);
                    }
                }

                return dbEntities;
            }

            DbEntity? localDbEntity3;
            // Other facilities: collars and T-collar folders get an insert cylinder at end 2;
            // hoppers get one at end 2 when end 2 exists and is not rectangular, otherwise at end
            // 1. All other facilities get nothing.
            if (!baseEntity.PartsID.IsDuctTCollarFolder() && baseEntity.IsCardboardCollar() == false)
            {
                if (baseEntity.IsCubeCylinderBumpHopper() || baseEntity.IsCubeCylinderHopper())
                {
                    var localObject3 = baseEntity.get_ChainedItem(2) != null &&
                                       !baseEntity.get_ChainedItem(2).Size.IsRectDuctType()
                        ? this.GetConnectInsertEntity(baseEntity, baseEntity.get_ChainedItem(2))
                        : this.GetConnectInsertEntity(baseEntity, baseEntity.get_ChainedItem(1));
                    if (localObject3 != null)
                    {
                        dbEntities.Add(localObject3);
                    }
                }
            }
            else
            {
                localDbEntity3 = this.GetConnectInsertEntity(baseEntity, baseEntity.get_ChainedItem(2));
                if (localDbEntity3 != null)
                {
                    dbEntities.Add(localDbEntity3);
                }
            }

            return dbEntities;
        }

        /// <summary>
        /// 実ダクトのエンティティを取得します。
        /// </summary>
        /// <param name="baseEntity">基準図面上コンポーネントデータ</param>
        /// <param name="nextEntity">次のFacilityコンポーネントデータ</param>
        /// <param name="item">ダクトの両端項目情報</param>
        /// <returns>実ダクトのエンティティコレクション</returns>
        private DbEntities? GetConnectEntity(FacilityEntity? baseEntity, FacilityEntity? nextEntity, ChainedItem? item)
        {
            var facilityEntities = new DbEntities();
            RegularPolygon localRegularPolygon;
            int n;
            // The outline is picked by the end size category, and each outline lies in the plane
            // whose normal is the end vector, using the base entity's layer and pen.
            if (item.Size.IsRectMetalDuctCategory())
            {
                var localRectangle2 = (ValleLia.Entities.General.Rectangle)this.CreateEntity(typeof(ValleLia.Entities.General.Rectangle));
                localRectangle2.LayerID = baseEntity.LayerID;
                localRectangle2.PenColor = baseEntity.PenColor;
                localRectangle2.PenWidth = baseEntity.PenWidth;
                localRectangle2.PenPattern = baseEntity.PenPattern;
                localRectangle2.Paint = baseEntity.Paint;
                localRectangle2.Normal = item.Vector;
                var point7 = item.YVector;
                localRectangle2.Vector = point7;
                localRectangle2.BasePoint = item.Point;
                // A metal rectangular end is drawn as a single W x H rectangle.
                localRectangle2.Width = item.Size.W;
                localRectangle2.Height = item.Size.H;
                facilityEntities.Add(localRectangle2);
            }
            else if (item.Size.IsRectCardboardDuctCategory())
            {
                var localRectangle3 = (ValleLia.Entities.General.Rectangle)this.CreateEntity(typeof(ValleLia.Entities.General.Rectangle));
                localRectangle3.LayerID = baseEntity.LayerID;
                localRectangle3.PenColor = baseEntity.PenColor;
                localRectangle3.PenWidth = baseEntity.PenWidth;
                localRectangle3.PenPattern = baseEntity.PenPattern;
                localRectangle3.Paint = baseEntity.Paint;
                localRectangle3.Normal = item.Vector;
                var point8 = item.YVector;
                localRectangle3.Vector = point8;
                localRectangle3.BasePoint = item.Point;
                // A cardboard rectangular end gets an outer WOutside x HOutside rectangle and an
                // inner W x H rectangle drawn with CardboardInsidePenPattern.
                localRectangle3.Width = item.Size.WOutside;
                localRectangle3.Height = item.Size.HOutside;
                facilityEntities.Add(localRectangle3);
                var localRectangle4 = (ValleLia.Entities.General.Rectangle)this.CreateEntity(typeof(ValleLia.Entities.General.Rectangle));
                localRectangle4.LayerID = baseEntity.LayerID;
                localRectangle4.PenColor = baseEntity.PenColor;
                localRectangle4.PenWidth = baseEntity.PenWidth;
                localRectangle4.PenPattern = CardboardInsidePenPattern;
                localRectangle4.Paint = baseEntity.Paint;
                localRectangle4.Normal = item.Vector;
                var point9 = item.YVector;
                localRectangle4.Vector = point9;
                localRectangle4.BasePoint = item.Point;
                localRectangle4.Width = item.Size.W;
                localRectangle4.Height = item.Size.H;
                facilityEntities.Add(localRectangle4);
            }
            else if (item.Size.IsPolygonCardboardDuctCategory())
            {
                // The corner count comes from the neighbouring pipe; a result below 3, including
                // 0, gives a circle instead of a polygon.
                n = this.GetPolygonCardboardDuctCorners(nextEntity);

                if (n >= 3)
                {
                    Point point;

                    // The cross product of parallel vectors is zero, so the Y vector is used when
                    // the base vector is parallel to the end vector.
                    if (baseEntity.Vector.IsParallel(item.Vector))
                    {
                        var localPoint5 = baseEntity.YVector;
                        point = Point.Cross(item.Vector, localPoint5);
                    }
                    else
                    {
                        var localPoint6 = baseEntity.Vector;
                        point = Point.Cross(item.Vector, localPoint6);
                    }

                    // Even corner counts are rotated by 180 / n degrees, odd ones not at all: a
                    // hexagon turns by 30 degrees, a pentagon by 0.
                    var polygonRotateAngle = this.GetPolygonRotateAngle(n);
                    point.RotateV(item.Vector, polygonRotateAngle);
                    localRegularPolygon =
                        (RegularPolygon)this.CreateEntity(typeof(RegularPolygon));
                    localRegularPolygon.LayerID = baseEntity.LayerID;
                    localRegularPolygon.PenColor = baseEntity.PenColor;
                    localRegularPolygon.PenWidth = baseEntity.PenWidth;
                    localRegularPolygon.PenPattern = baseEntity.PenPattern;
                    localRegularPolygon.Paint = baseEntity.Paint;
                    localRegularPolygon.Normal = item.Vector;
                    localRegularPolygon.Vector = point;
                    localRegularPolygon.BasePoint = item.Point;
                    localRegularPolygon.Corners = n;
                    // The outer radius is half of Outside: 400 gives 200.
                    localRegularPolygon.Radius = item.Size.Outside * 0.5;
                    facilityEntities.Add(localRegularPolygon);
                }
                else
                {
                    var localCircle = (Circle)this.CreateEntity(typeof(Circle));
                    localCircle.LayerID = baseEntity.LayerID;
                    localCircle.PenColor = baseEntity.PenColor;
                    localCircle.PenWidth = baseEntity.PenWidth;
                    localCircle.PenPattern = baseEntity.PenPattern;
                    localCircle.Paint = baseEntity.Paint;
                    localCircle.Normal = item.Vector;
                    var point10 = item.YVector;
                    localCircle.Vector = point10;
                    localCircle.BasePoint = item.Point;
                    localCircle.Radius = item.Size.Outside * 0.5;
                    facilityEntities.Add(localCircle);
                }

                var localCircle2 = (Circle)this.CreateEntity(typeof(Circle));
                localCircle2.LayerID = baseEntity.LayerID;
                localCircle2.PenColor = baseEntity.PenColor;
                localCircle2.PenWidth = baseEntity.PenWidth;
                localCircle2.PenPattern = CardboardInsidePenPattern;
                localCircle2.Paint = baseEntity.Paint;
                localCircle2.Normal = item.Vector;
                var point12 = item.YVector;
                localCircle2.Vector = point12;
                localCircle2.BasePoint = item.Point;
                // The inner circle, with radius Inside * 0.5, is drawn for every polygon cardboard
                // end.
                localCircle2.Radius = item.Size.Inside * 0.5;
                facilityEntities.Add(localCircle2);
            }
            else
            {
                var localCircle3 = (Circle)this.CreateEntity(typeof(Circle));
                localCircle3.LayerID = baseEntity.LayerID;
                localCircle3.PenColor = baseEntity.PenColor;
                localCircle3.PenWidth = baseEntity.PenWidth;
                localCircle3.PenPattern = baseEntity.PenPattern;
                localCircle3.Paint = baseEntity.Paint;
                localCircle3.Normal = item.Vector;
                var point13 = item.YVector;
                localCircle3.Vector = point13;
                localCircle3.BasePoint = item.Point;
                // Any other end is drawn as a circle of diameter Value1.
                localCircle3.Radius = item.Size.Value1 * 0.5;
                facilityEntities.Add(localCircle3);
            }

            return facilityEntities;
        }

        /// <summary>
        /// 円柱型機器の挿入エンティティの取得を行います。
        /// </summary>
        /// <param name="baseEntity">基準図面上コンポーネントデータ</param>
        /// <param name="item">ダクトの両端項目情報</param>
        /// <returns>実挿入エンティティ</returns>
        private DbEntity? GetConnectInsertEntity(FacilityEntity? baseEntity, ChainedItem? item)
        {
            // Rectangular ends and a null end give no cylinder.
            if (item != null && item.Size.IsRectDuctCategory() == false)
            {
                var localCylinder = (ValleLia.Entities.General.Cylinder)this.CreateEntity(typeof(ValleLia.Entities.General.Cylinder));
                localCylinder.LayerID = baseEntity.LayerID;
                localCylinder.PenColor = baseEntity.PenColor;
                localCylinder.PenWidth = baseEntity.PenWidth;
                localCylinder.PenPattern = baseEntity.PenPattern;
                localCylinder.Paint = baseEntity.Paint;
                localCylinder.Normal = item.Vector;
                var point3 = item.YVector;
                localCylinder.Vector = point3;
                localCylinder.BasePoint = item.Point;
                localCylinder.Radius = item.Size.Value1 * 0.5;
                if (!baseEntity.IsCubeCylinderBumpHopper() && !baseEntity.IsCubeCylinderHopper())
                {
                    // For non-hoppers the depth is the absolute insert length, so a negative
                    // length still gives a positive depth.
                    localCylinder.Depth = System.Math.Abs(item.InsertLength);
                }
                else if (item.Size.Value1 < 126.0)
                {
                    // Hopper depth steps by diameter: Value1 125 gives 60, 126 and 300 give 80,
                    // 301 gives 100.
                    localCylinder.Depth = 60.0;
                }
                else if (item.Size.Value1 < 301.0)
                {
                    localCylinder.Depth = 80.0;
                }
                else
                {
                    localCylinder.Depth = 100.0;
                }

                return localCylinder;
            }

            return null;
        }

        /// <summary>
        /// 多角形ダンボールダクト専用工具の角数を取得します。
        /// </summary>
        /// <param name="entity">FacilityEntity</param>
        /// <returns>角数</returns>
        private int GetPolygonCardboardDuctCorners(FacilityEntity? entity)
        {
            // Returns 0 unless the entity is a polygon cardboard pipe whose sub-set is also a
            // polygon cardboard duct and whose folder has a non-empty corner-count property; that
            // value is converted with StringConvert.ToInt32.
            if (entity is Pipe localPipe && localPipe.IsPolygonCardboardDuct())
            {
                var localPartsSubSet =
                    localPipe.GetPartsSubSet();
                if (localPartsSubSet != null && localPartsSubSet.IsPolygonCardboardDuct())
                {
                    var localPartsFolder = localPipe.GetPartsFolder();
                    if (localPartsFolder == null)
                    {
                        return 0;
                    }

                    var localString2 = localPartsFolder.GetPropertyValue("角数");
                    if (string.IsNullOrEmpty(localString2))
                    {
                        return 0;
                    }

                    var localInt32 = StringConvert.ToInt32(localString2);
                    return localInt32;
                }

                return 0;
            }

            return 0;
        }

        /// <summary>
        /// 多角形専用工具の回転角度を取得します。
        /// </summary>
        /// <param name="coners">角数</param>
        /// <returns>回転角度</returns>
        private double GetPolygonRotateAngle(int coners) =>
            coners % 2 == 0 ? 180.0 / coners : 0.0;

        private class JointSum
        {
            public FabricateJoint? Joint;

            public int Count;

            public List<double>? Welds;

            public JointSum(FabricateJoint? joint)
            {
                this.Welds = new List<double>();
                this.Count = 1;
                this.Joint = joint;
            }

            public JointSum()
            {
                this.Welds = new List<double>();
                this.Count = 1;
            }

            public string WeldText
            {
                get
                {
                    var weldText = "";
                    if (this.Welds == null || this.Welds.Count == 0)
                    {
                        return weldText;
                    }

                    var i = 1;
                    weldText = this.Welds[0].ToString();
                    if (1 >= this.Welds.Count) return weldText;
                    do
                    {
                        weldText = weldText + "+" + this.Welds[i];
                        ++i;
                    } while (i < this.Welds.Count);

                    return weldText;
                }
            }
        }

        #endregion
    }
}
