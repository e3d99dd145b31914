/*
 * Builds spiral-duct prefab list charts from a prefab list drawing saved in the temporary
 * directory. The file is loaded into a separate database, merged into the current drawing, and
 * systematics are rebuilt from the drawing's entities. For each requested duct systematic, the
 * "Template" layout is copied and the duct's entities are copied into its "TemplateN" viewports on
 * per-systematic layers. Number texts, joint texts and dimensions are added, and table rows are
 * filled from "**" placeholder texts. Systematics share a layout until its chart slots run out.
 * Finally the merged entities are deleted, the template is hidden, a setting is restored, and the
 * drawing is saved unless "NoSave" was given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using NumberingTypeFlag = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// スパイラルダクトプレハブリスト作成コマンドクラス
    /// </summary>
    public class YUnitChartSpiralDuctLoad : YFabricateCommand
    {
        #region メンバ変数

        /// <summary>
        /// 保存しないか
        /// </summary>
        private bool noSave;

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public YUnitChartSpiralDuctLoad()
        {
            // Saving is the default. Only OnInitialize changes this field, and CreateUnitChart
            // reads it at the very end to choose between marking the document changed and running
            // the save and purge commands.
            this.noSave = false;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数群</param>
        /// <param name="selectEntity">選択オブジェクト群</param>
        /// <returns>処理結果(true : 初期化成功、false : 初期化失敗)</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Only the second argument is examined, and only an exact, case-sensitive "NoSave"
            // turns saving off. With fewer than two arguments, or any other text, the field keeps
            // its constructor value of false.
            if (2 <= args.Length)
            {
                this.noSave = args[1] == "NoSave";
            }
            // Initialization never reports failure, even for an empty argument array, so the
            // command always proceeds to OnStart.
            return true;
        }

        /// <summary>
        /// 処理開始要求(コマンドの開始が通知された)
        /// </summary>
        public override void OnStart()
        {
            // プレハブリスト作成
            this.CreateUnitChart();
            // Runs after CreateUnitChart however it returned, so the command is also ended on the
            // early-return paths that only show an error message.
            this.CommandEnd();
        }

        /// <summary>
        /// プレハブリストを作成する
        /// </summary>
        private void CreateUnitChart()
        {
            //----------------------------------
            // テンプレートのレイアウトを取得する
            //----------------------------------
            Layout templateLayout = this.GetTemplateLayout();
            // Checked first because nothing has been loaded or merged yet, so a drawing without a
            // layout named exactly "Template" is left untouched.
            if (templateLayout == null)
            {
                Application.Message.Error("テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。");
                return;
            }

            // Fixed input file name under the application's temporary directory. The same path
            // later supplies the layer file name used when the file's layers are merged.
            string path = Application.Directories.Temporary + "UnitChartSpiralDuct.reb";

            //----------------------------
            // 保存した図面を読み込む
            //----------------------------
            Database loadDatabase = this.LoadDatabase(path);

            //----------------------------
            // 図面にマージする
            //----------------------------
            DbEntities margeEntities = this.MargeDatabase(path, loadDatabase);
            // MargeDatabase returns null only when LoadDatabase gave null. This one check
            // therefore covers a missing file, a failed composite load and an exception during
            // loading.
            if (margeEntities == null)
            {
                Application.Message.Error("保存したプレハブリストの図面を開くことができませんでした。");
                return;
            }

            //----------------------------
            // テンプレートの図面数を数える
            //----------------------------
            int templateChartCount = this.GetTemplateChartCount(templateLayout);
            // Zero means the template layout holds no text starting with "**系統名". A positive value
            // is required because it later serves as the divisor in the modulo that advances
            // chartIndex.
            if (templateChartCount == 0)
            {
                Application.Message.Error("ファイルの保存に失敗しました。");
                return;
            }

            string automaticDivisionDuctKey = "StaticSettings.Facility.AutomaticDivisionDuct";
            // The current value (true when unset) is remembered, and the setting is forced off
            // while the charts are generated. It is written back after the merged entities have
            // been deleted and pending updates flushed.
            bool automaticDivisionDuct = this.DrawingSettings.GetBoolean(automaticDivisionDuctKey, true);
            this.DrawingSettings.set_Boolean(automaticDivisionDuctKey, false);

            // リストモードで作られたか
            var isListModeKey = "UnitChartSpiralDuct.IsListMode";
            // These options are read from the loaded file's own settings, not from the current
            // drawing. Each one defaults to true when the file does not contain its key.
            var isListMode = loadDatabase.Settings.GetBoolean(isListModeKey, true);
            // 重複させるか
            string aggregateOverlapKey = "UnitChartSpiralDuct.Overlap";
            bool aggregateOverlap = loadDatabase.Settings.GetBoolean(aggregateOverlapKey, true);
            // 常設部材を表示するか
            var userPartsDisplayKey = "UnitChartSpiralDuct.UserPartsDisplay";
            var userPartsDisplay = loadDatabase.Settings.GetBoolean(userPartsDisplayKey, true);
            // 番号文字を作成する
            string createNumberTextKey = "UnitChartSpiralDuct.NumberText";
            bool createRouteText = loadDatabase.Settings.GetBoolean(createNumberTextKey, true);
            // 継手名文字を作成する
            string createJointTextKey = "UnitChartSpiralDuct.Joint";
            bool createJointText = loadDatabase.Settings.GetBoolean(createJointTextKey, true);
            // 寸法を作成する
            string createMeasureKey = "UnitChartSpiralDuct.Measure";
            bool createMeasure = loadDatabase.Settings.GetBoolean(createMeasureKey, true);

            // 出力対象の系統名を取得する
            string systematicsCountKey = "UnitChartSpiralDuct.Systematics.Count";
            // The file lists the systematics to output as a count plus indexed keys. For a count
            // of 2, the names come from "UnitChartSpiralDuct.Systematics.0" and
            // "UnitChartSpiralDuct.Systematics.1".
            int systematicCount = loadDatabase.Settings.GetInt32(systematicsCountKey, 0);
            // This set filters both generation passes. Plain systematics are matched as Name + "-"
            // + pipe number, and sub-coded ones by NameAndSubCode.
            HashSet<string> outputNames = new HashSet<string>();
            // A missing or zero count leaves the set empty, so no chart is produced. A missing
            // indexed entry adds an empty string, and the set collapses repeated names.
            for (int i = 0; i < systematicCount; ++i)
            {
                string defaultValue = "";
                string systematicKey = "UnitChartSpiralDuct.Systematics.";
                outputNames.Add(loadDatabase.Settings.GetString(systematicKey + i, defaultValue));
            }

            //----------------------------
            // 図面からデータを作る
            //----------------------------
            YSystematics systematics = this.CreateSystematics(isListMode, userPartsDisplay);

            //----------------------------
            // 枝番号で分類する
            //----------------------------
            List<YSystematic> systematicListWithoutSubCode = new List<YSystematic>();
            List<YSystematic> systematicListWithSubCode = new List<YSystematic>();
            // Only spiral-duct systematics are kept. They are split by whether SubCode is null or
            // empty, because the two passes chart them differently: one chart per numbered pipe
            // versus one chart per whole sub-coded systematic.
            foreach (var systematic in systematics.SystematicsDic.Values)
            {
                var systematicForSpiralDuct = systematic as YSystematicForSpiralDuct;
                if (systematicForSpiralDuct != null)
                {
                    if (string.IsNullOrEmpty(systematicForSpiralDuct.SubCode))
                    {
                        systematicListWithoutSubCode.Add(systematic);
                    }
                    else
                    {
                        systematicListWithSubCode.Add(systematic);
                    }
                }
            }

            //------------------------------
            // 枝番号を出力しない系統を作る
            //------------------------------
            this.CreateUnitChartEntities(systematicListWithoutSubCode, outputNames, aggregateOverlap, templateLayout,
                createRouteText, createJointText, createMeasure, loadDatabase, templateChartCount);

            //------------------------------
            // 枝番号を出力する系統を作る
            //------------------------------
            this.CreateUnitChartEntitiesWithSubCode(systematicListWithSubCode, outputNames, aggregateOverlap, templateLayout,
                createRouteText, createJointText, createMeasure, loadDatabase, templateChartCount);

            //-------------------------
            // 終了処理
            //-------------------------

            // ファイル読み込みのデータベースを閉じる
            loadDatabase.Close();

            // テンプレートのレイアウトを隠す
            templateLayout.TabHide = true;

            // マージで読み込んだデータを消す
            foreach (DbEntity margedEntity in margeEntities)
            {
                // Runs only after both generation passes, which copy from these merged entities.
                // The set holds just the entities MargeDatabase found enabled after creation.
                margedEntity.Delete();
            }

            // Pending entity updates are flushed before the version is stamped, the remembered
            // setting restored and the document saved.
            this.FlushUpdateEntities();

            // 図面バージョンを書き込む
            string drawingVersionKey = "Application.Version";
            // Stamps the running application's version text under the same key that MargeDatabase
            // reads from the loaded file to obtain its document version.
            this.Settings.set_String(drawingVersionKey, Application.Info.VersionText);
            // Restores the value remembered before generation, now that all copies have been
            // created.
            this.DrawingSettings.set_Boolean(automaticDivisionDuctKey, automaticDivisionDuct);
            // 図面を保存する
            if (this.noSave)
            {
                // With NoSave the document is only flagged through SetDirty instead of being
                // written, so saving is left to the user.
                this.SetDirty(true, false);
            }
            else
            {
                string fileSaveCommand = "Doc.SaveDocument";
                // Saving and purging go through the main form's command dispatcher, in this order.
                Application.MainForm.OnCommand(fileSaveCommand);
                string docPurgeCommand = "Doc.Purge";
                Application.MainForm.OnCommand(docPurgeCommand);
            }

            this.CommandEnd();
        }

        /// <summary>
        /// 図面を読み込む
        /// </summary>
        /// <param name="path">図面のパス</param>
        /// <returns>データベース(読み込めない場合、null)</returns>
        private Database LoadDatabase(string path)
        {
            //-----------------------
            // ファイルを開く
            //-----------------------
            FileStream fs = null;
            // Every failure path returns null: a missing file, a false result from CompositeLoad,
            // or any exception. An exception's message is shown only when Application.Debug is
            // set.
            try
            {
                // ファイルが存在しなければすぐに終了する
                if (!File.Exists(path))
                {
                    return null;
                }
                // ファイルを開く
                fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);

                // プレハブリストをロードする
                Database database = new Database((ValleLia.Databases.Document)null);
                // The database is created without an owning document and filled from the stream.
                // The second argument is a label passed to CompositeLoad.
                if (!database.CompositeLoad(fs, "合成図面の読み込み"))
                {
                    return null;
                }

                return database;
            }
            catch (Exception ex)
            {
                if (Application.Debug)
                {
                    Application.Message.Error(ex.Message);
                }
            }
            finally
            {
                // Runs on every exit from the try block, including the returns of null and of the
                // loaded database, so the file is closed before the caller receives the result.
                fs?.Dispose();
            }
            // Reached only when an exception was caught.
            return null;
        }

        /// <summary>
        /// 図面にマージする
        /// </summary>
        /// <param name="path">図面のパス</param>
        /// <param name="database">読み込んだ図面のデータベース</param>
        /// <returns>マージした他の図面のデータ</returns>
        private DbEntities MargeDatabase(string path, Database database)
        {
            // A null database from a failed load yields null, which CreateUnitChart reports as a
            // saved drawing that could not be opened.
            if (database == null)
            {
                return null;
            }

            //--------------------
            // マージの設定
            //--------------------

            // リプレイスが設定されていないオブジェクトは、現在のレイアウトのものと見なされる
            var replaceInformation = new ReplacedInformation();
            {
                // Layers, groups and layouts from the file get new IDs in this drawing, while
                // private viewports keep theirs.
                replaceInformation.ReplaceLayer = true;
                replaceInformation.ReplaceGroup = true;
                replaceInformation.ReplaceLayout = true;
                // Objects without a layout mapping of their own land on the layout that is current
                // when the command runs.
                replaceInformation.DefaultLayout = this.CurrentLayoutID;
                replaceInformation.ReplacePrivateViewport = false;
            }

            // パターンのリプレイス情報
            var replacedCustomPatternNo = new Int16Dictionary();

            //----------------------------
            // 図面にマージする
            //----------------------------
            string version = "Application.Version";
            // 図面バージョンを取得する
            uint documentVersion = ValleLia.Math.StringConvert.GetVersion(database.Settings.get_String(version));
            // 全データ
            DbEntities margeEntities = database.FindEntities();

            // CustomPatternは追加時に、名前を比較して、パターンNoをリプレイスで変更する
            {
                // Custom patterns are handled first and removed from the bulk set so they are not
                // copied twice. Matching them by name fills replacedCustomPatternNo. The
                // PartsSubSet, Purpose and layer steps and the final pattern renumbering all
                // consume that mapping, so this step must come first.
                DbEntities customPatterns = database.FindEntities(typeof(CustomPatterns));
                margeEntities.Remove(customPatterns);
                this.Paste_CreateCustomPattern(customPatterns, replacedCustomPatternNo); // パターン情報作成
            }

            // PartsSubSet
            {
                // PartsSubSets are removed from the bulk set and either reused by name or created.
                // Their old-to-new IDs are recorded in replaceInformation so that entities
                // referencing them are remapped during CreateEntities.
                DbEntities partsSubSets = database.FindEntities(typeof(PartsSubSet));
                margeEntities.Remove(partsSubSets);
                CreateFacilityPartsSubSet(partsSubSets, replaceInformation, replacedCustomPatternNo);
            }

            // Purpose
            {
                // Purposes also receive the file's document version, parsed from its
                // "Application.Version" setting.
                DbEntities purposes = database.FindEntities(typeof(Purpose));
                margeEntities.Remove(purposes);
                this.Paste_CreateFacilityPurpose(purposes, replaceInformation, replacedCustomPatternNo, documentVersion);
            }

            // レイヤデータの作成
            {
                DbEntities layers = database.FindEntities(typeof(Layer));
                // A layer file name not yet used in this drawing is derived from the loaded file's
                // name before the layers are created.
                string layerFileName = this.GetLayerFileName(path);

                margeEntities.Remove(layers);
                this.Paste_CreateLayerEntity(layers, layerFileName, replaceInformation, replacedCustomPatternNo);
            }

            // Of the remaining entities, CommonEntity objects are kept only if they are model
            // entities. Other objects are kept only if they derive from Entity or are exactly a
            // Group, Container or SystematicOrder. Everything else in the file is not merged.
            DbEntities margedEntities = new DbEntities();
            foreach (DbEntity dbEntity in margeEntities.Values)
            {
                var entity = dbEntity as CommonEntity;
                if (entity != null)
                {
                    if (entity.IsModel)
                    {
                        margedEntities.Add(dbEntity);
                    }
                }
                else
                {
                    var type = dbEntity.GetType();
                    if (type.IsSubclassOf(typeof(Entity)) || type == typeof(Group) || type == typeof(Container) || type == typeof(SystematicOrder))
                    {
                        margedEntities.Add(dbEntity);
                    }
                }
            }

            // 部品シートを取得
            foreach (DbEntity dbEntity in margeEntities.Values)
            {
                // Every parts entity in the file, including ones the filter above dropped, has its
                // parts sheet copied from the loaded database's cache into this drawing's cache.
                // This is skipped when a sheet with that ID is already present.
                if (dbEntity.EntityCategoryType == EntityInfo.CategoryTypes.Parts)
                {
                    var partsEntity = dbEntity as PartsEntity;
                    string sheetID = partsEntity.PartsID.SheetID;
                    if (!this.CachePartsSheets.ContainsSheet(sheetID))
                    {
                        string id = partsEntity.PartsID.SheetID;
                        this.CachePartsSheets.Add(database.CachePartsSheets.GetPartsSheet(id));
                    }
                }
            }

            // マージして作成する
            var createdEntities = this.CreateEntities(margedEntities, replaceInformation);

            // 作成したEntityに対してパターンNoをリプレイスで再設定する
            foreach (DbEntity dbEntity in createdEntities.Values)
            {
                // Pattern numbers are remapped after creation because the created entities still
                // carry the file's pattern numbers.
                dbEntity.ReplacedPatternNo(replacedCustomPatternNo);
            }

            // 有効な状態のEntityを控えて返す
            DbEntities visibleEntities = new DbEntities();
            // Only entities that are enabled after creation are returned. CreateUnitChart deletes
            // exactly this set once the charts are built, so disabled ones are not part of that
            // clean-up.
            foreach (DbEntity dbEntity in createdEntities.Values)
            {
                if (dbEntity.IsStatusEnable)
                {
                    visibleEntities.Add(dbEntity);
                }
            }

            return visibleEntities;
        }

        /// <summary>
        /// マージ作業するテンプレートとなるレイアウトを取得する
        /// </summary>
        /// <returns>レイアウト(存在しない場合、null)</returns>
        private Layout GetTemplateLayout()
        {
            // 作業するテンプレートを取得する
            foreach (var layout in this.Layouts.Values)
            {
                // The first layout named exactly "Template" is used. The as-cast yields null if
                // the entity with that ID is not a Layout.
                if (layout.Name == "Template")
                {
                    // レイアウトのEntityを取得する
                    return this.FindEntity(layout.ID) as Layout;
                }
            }
            return null;
        }

        /// <summary>
        /// レイアウトを作成する
        /// </summary>
        /// <param name="templateLayout">テンプレートのレイアウト</param>
        /// <param name="layoutName">レイアウト名</param>
        /// <returns>レイアウト</returns>
        private Layout CreateLayout(Layout templateLayout, string layoutName)
        {
            // レイアウトをテンプレートのコピーで作る
            var layout = (Layout)this.CreateEntity(templateLayout);
            // レイアウトの名称を変更する
            layout.Name = layoutName;

            // 用紙の大きさを合わせる
            System.Drawing.SizeF papersize = templateLayout.PaperSize;
            layout.PaperSize = papersize;

            // 表示する
            layout.TabHide = false;

            // テンプレートのビューポートから情報を取得する
            var sourceLayout = this.Layouts[templateLayout.ID];
            // Each template viewport is rebuilt as a new Viewport attached to the new layout, with
            // its settings copied one by one. The copied Name is what lets GetTemplateViewports
            // later find these copies as "Template1", "Template2" and so on.
            foreach (var viewportRaw in sourceLayout.ViewportList.List)
            {
                // テンプレートのViewportを取得する
                var viewport = this.FindEntity(viewportRaw.ID) as Viewport;

                // 作成する
                var createdViewport = (Viewport)this.CreateEntity(typeof(Viewport));

                // レイアウトを設定する
                createdViewport.LayoutID = layout.ID;

                createdViewport.Name = viewport.Name;
                createdViewport.Scale = viewport.Scale;
                var view = viewport.View;
                createdViewport.View = view;
                var viewportRange = viewport.Range;
                createdViewport.Range = viewportRange;
                createdViewport.MarginLeft = viewport.MarginLeft;
                createdViewport.MarginTop = viewport.MarginTop;
                createdViewport.MarginRight = viewport.MarginRight;
                createdViewport.MarginBottom = viewport.MarginBottom;
                var offset = viewport.Offset;
                createdViewport.Offset = offset;
                // The sort number is taken from the template layout's viewport list plus one, not
                // from the new layout's list.
                createdViewport.SortNo = sourceLayout.ViewportList.GetMaximumSortNo() + 1;
                createdViewport.EnabledGrid = viewport.EnabledGrid;
                createdViewport.GridPitchPaperMode = viewport.GridPitchPaperMode;
                createdViewport.GridPitch = viewport.GridPitch;
                var gridOrigin = viewport.GridOrigin;
                createdViewport.GridOrigin = gridOrigin;
                createdViewport.EnabledPlanBasePoint = viewport.EnabledPlanBasePoint;
                createdViewport.EnabledFloorHeightLine = viewport.EnabledFloorHeightLine;
                createdViewport.ReferenceViewportNames = viewport.ReferenceViewportNames;
                createdViewport.LayerMask = viewport.LayerMask;
                createdViewport.ExternalLayerMask = viewport.ExternalLayerMask;
                createdViewport.Clip = viewport.Clip;
                createdViewport.HideEntityIDs = viewport.HideEntityIDs;
                createdViewport.ShowEntityIDs = viewport.ShowEntityIDs;
                createdViewport.Lock = viewport.Lock;
                createdViewport.FloorMask = viewport.FloorMask;
                createdViewport.ExternalFloorMask = viewport.ExternalFloorMask;
                createdViewport.EnablePrint = viewport.EnablePrint;
                createdViewport.FramePenColor = viewport.FramePenColor;
                createdViewport.FramePenWidth = viewport.FramePenWidth;
                createdViewport.FramePenPattern = viewport.FramePenPattern;
                createdViewport.EnableViewportNamePrint = viewport.EnableViewportNamePrint;
                createdViewport.ViewportNamePrint = viewport.ViewportNamePrint;
                createdViewport.ViewportNamePosition = viewport.ViewportNamePosition;
                createdViewport.ViewportNameColor = viewport.ViewportNameColor;
                createdViewport.ViewportNameFontName = viewport.ViewportNameFontName;
                createdViewport.ViewportNameSize = viewport.ViewportNameSize;
                createdViewport.ViewportNameFontRatio = viewport.ViewportNameFontRatio;
                createdViewport.ViewportNameBold = viewport.ViewportNameBold;
                createdViewport.ViewportNameItalic = viewport.ViewportNameItalic;
                createdViewport.ViewportNameDecoration = viewport.ViewportNameDecoration;
                createdViewport.ViewportNameMargin = viewport.ViewportNameMargin;

                // Hidden-line settings are reapplied from the drawing settings after all other
                // properties have been copied.
                createdViewport.SetAutoHiddenLineFromSettings();
            }

            //-----------------------
            // 対象の図面作成
            //-----------------------

            // テンプレートのレイアウトにある全データを見つける
            DbEntities replacedEntities = this.FindEntities(new FindLayoutEntities(templateLayout.ID));

            //-----------------------
            // グループを加える
            //-----------------------
            HashSet<uint> transcriptionGroupIDs = new HashSet<uint>();
            // The layout search does not return groups. The distinct nonzero group IDs of the
            // layout's entities are therefore collected and their Group entities added, so that
            // ReplaceGroup gives the copies new groups.
            foreach (var entity in replacedEntities)
            {
                var basicEntity = entity as Entity;
                if (basicEntity != null)
                {
                    if (basicEntity.GroupID != 0)
                    {
                        transcriptionGroupIDs.Add(basicEntity.GroupID);
                    }
                }
            }
            foreach (uint groupID in transcriptionGroupIDs)
            {
                var group = this.FindEntity(groupID) as Group;
                if (group != null)
                {
                    replacedEntities.Add(group);
                }
            }

            // マージする設定
            var replaceInformation = new ReplacedInformation();
            replaceInformation.ReplaceLayer = false; // テンプレートと同じレイヤを使う
            replaceInformation.ReplaceGroup = true;
            replaceInformation.ReplaceLayout = true;
            replaceInformation.ReplacePrivateViewport = false;

            // 作成したレイアウトに置き換える
            replaceInformation.DefaultLayout = layout.ID;

            // テンプレートのデータを複写する
            this.CreateEntities(replacedEntities, replaceInformation);

            // レイアウトの並び順に挿入する
            this.InsertLayoutOrder(templateLayout.ID, layout.ID);

            // 作ったレイアウトを選択する
            this.SelectLayout(layout.ID);

            return layout;
        }

        /// <summary>
        /// テンプレートの図面数をカウントする
        /// </summary>
        /// <param name="layout">レイアウトの種類</param>
        /// <returns>テンプレート図面数</returns>
        private int GetTemplateChartCount(Layout layout)
        {
            // Counts chart slots. The result is the largest number following "**系統名" on the
            // layout, and at least 1 once any such text exists. With texts suffixed 2 and 3 it is
            // 3; with no such text it stays 0.
            int number = 0;

            var texts = this.FindEntities(new FindTexts(layout.ID));
            foreach (var entity in texts)
            {
                Text text = entity as Text;
                if (text == null)
                {
                    continue;
                }

                // 系統名の埋込文字で図面数を判定する
                string stringFormat = text.StringFormat;
                if (!string.IsNullOrEmpty(stringFormat) && stringFormat.StartsWith("**系統名"))
                {
                    string mark = "**系統名";
                    int chartNumber = ValleLia.Math.StringConvert.ToInt32(text.StringFormat.Substring(mark.Length));
                    number = System.Math.Max(System.Math.Max(number, 1), chartNumber);
                }
            }

            return number;
        }

        /// <summary>
        /// 系統データを作る
        /// </summary>
        /// <param name="isListMode">リストモード上作られたか</param>
        /// <param name="userPartsDisplay">常設部材を図面に出力するか</param>
        /// <returns>系統群</returns>
        private YSystematics CreateSystematics(bool isListMode, bool userPartsDisplay)
        {
            // 図面の全データから系統を作る
            YSystematics systematics = new YSystematics(true);
            {
                // All entities of the drawing, the merged file contents included, are added
                // between BeginBufferingOfEntities and EndBufferingOfEntities. userPartsDisplay
                // supplies the third argument of Add.
                this.BeginBufferingOfEntities();
                {
                    systematics.Add(this.FindEntities(), true, userPartsDisplay);
                }
                this.EndBufferingOfEntities();
            }
            // Unit-chart hide flags are updated once all entities are in and before sorting.
            systematics.UpdateUnitChartHide();

            // 読み込んだ系統を並び変える
            if (isListMode)
            {
                // スパイラルダクト書き出し順序を使う
                var systematicOrder = this.FindEntity(typeof(SystematicOrder)) as SystematicOrder;
                // In list mode, the saved spiral-duct order is applied only when the drawing has a
                // SystematicOrder; without one, the systematics keep the order they were added in.
                // Outside list mode, Sort receives a null order.
                if (systematicOrder != null)
                {
                    YSystematics.Sort(systematics, systematicOrder.SpiralDuctOrderForPrefabList);
                }
            }
            else
            {
                YSystematics.Sort(systematics, (string[])null);
            }
            return systematics;
        }

        /// <summary>
        /// 図面を作成する(系統に枝番号がない場合)
        /// </summary>
        /// <param name="systematicListWithoutSubCode">枝番号がないスパイラルダクト系統群</param>
        /// <param name="outputNames">系統名群</param>
        /// <param name="aggregateOverlap">重複数を集約して出力する</param>
        /// <param name="templateLayout">テンプレートのレイアウト</param>
        /// <param name="createRouteText">番号文字を作る</param>
        /// <param name="createJointText">継手文字を作る</param>
        /// <param name="createMeasure">寸法を作る</param>
        /// <param name="loadDatabase">合成用のプレハブリストのデータベース</param>
        /// <param name="templateChartCount">図面数</param>
        private void CreateUnitChartEntities(List<YSystematic> systematicListWithoutSubCode, HashSet<string> outputNames, bool aggregateOverlap, Layout templateLayout,
            bool createRouteText, bool createJointText, bool createMeasure, Database loadDatabase, int templateChartCount)
        {
            // currentLayout stays null until the first chart is produced. chartIndex is the slot
            // on that layout and runs from 0 to templateChartCount - 1. It carries over from one
            // systematic to the next, so several systematics share a layout.
            Layout currentLayout = null;
            int chartIndex = 0;

            // 作成済みの系統名群
            HashSet<string> createdSystematicNames = new HashSet<string>();

            // Names already output, either directly or folded into an earlier aggregated chart,
            // are recorded in createdSystematicNames and skipped.
            foreach (YSystematic systematic in systematicListWithoutSubCode)
            {
                var systematicForSpiralDuct = systematic as YSystematicForSpiralDuct;
                if (systematicForSpiralDuct != null)
                {
                    foreach (var sPipes in systematicForSpiralDuct.Pipes)
                    {
                        var systematicPipeForSpiralDuct = sPipes as YSystematicPipeForSpiralDuct;
                        if (systematicPipeForSpiralDuct == null)
                        {
                            continue;
                        }
                        // 本体を取得する
                        short sp = systematicPipeForSpiralDuct.Number;
                        // Pipes with a zero or negative number get no chart. A numbered pipe is
                        // named by systematic name, "-" and number; for example, name "SA" with
                        // number 3 gives "SA-3".
                        if (sp <= 0)
                        {
                            continue;
                        }

                        // 管系
                        string systematicName = systematicForSpiralDuct.Name + "-" + sp;

                        // このスパイラルダクトの系統名がなければ処理をスキップする
                        if (!outputNames.Contains(systematicName))
                        {
                            continue;
                        }
                        // 複数回、出力しない
                        if (createdSystematicNames.Contains(systematicName))
                        {
                            continue;
                        }

                        // 出力する系統名群
                        List<string> systematicNames = new List<string>();
                        systematicNames.Add(systematicName);

                        // Starts from this pipe group's own count. Aggregation adds the counts of
                        // equal pipes, so the overlap text shows the total.
                        int unitCount = sPipes.Count;

                        // 重複数を集約して出力するか
                        if (aggregateOverlap)
                        {
                            // With aggregation on, every other output-listed pipe that is not yet
                            // created and Equals this one is folded into the same chart. Example:
                            // "A-1" with count 1 and an equal "B-2" with count 2 give names
                            // ["A-1", "B-2"] and unitCount 3. "B-2" is then skipped when the outer
                            // loop reaches it, because both names join createdSystematicNames.
                            foreach (var systematic2 in systematicListWithoutSubCode)
                            {
                                var systematicFroSpiralDuct2 = systematic2 as YSystematicForSpiralDuct;
                                if (systematicFroSpiralDuct2 == null)
                                {
                                    continue;
                                }
                                foreach (var sPipe2 in systematicFroSpiralDuct2.Pipes)
                                {
                                    var systematicPipeForSpiralDuct2 = sPipe2 as YSystematicPipeForSpiralDuct;
                                    if (systematicPipeForSpiralDuct2 == null)
                                    {
                                        continue;
                                    }

                                    // 本体を取得する
                                    short sp2 = systematicPipeForSpiralDuct2.Number;
                                    if (sp2 <= 0)
                                    {
                                        continue;
                                    }

                                    string systematicName2 = systematicFroSpiralDuct2.Name + "-" + sp2;
                                    // このスパイラルダクトの系統名がなければ処理をスキップする
                                    if (!outputNames.Contains(systematicName2))
                                    {
                                        continue;
                                    }
                                    // 複数回、出力しない
                                    if (createdSystematicNames.Contains(systematicName2))
                                    {
                                        continue;
                                    }
                                    // The pipe itself is also in the scanned list. Excluding it by
                                    // reference keeps its name and count from being added twice.
                                    if (object.ReferenceEquals(systematicPipeForSpiralDuct2, systematicPipeForSpiralDuct))
                                    {
                                        continue; // 同じ参照
                                    }
                                    if (systematicPipeForSpiralDuct2.Equals(systematicPipeForSpiralDuct))
                                    {
                                        systematicNames.Add(systematicName2);

                                        unitCount += systematicPipeForSpiralDuct2.Count;
                                    }
                                }
                            }
                        }

                        // This fabricate pipe supplies the table's pipe row and the dimension
                        // drawn under the chart.
                        YFabricatePipeForSpiralDuct pipe = systematicPipeForSpiralDuct.Data.Pipe as YFabricatePipeForSpiralDuct;

                        // 継手
                        List<YFabricateJointForSpiralDuct> joints = new List<YFabricateJointForSpiralDuct>();
                        List<int> counts = new List<int>();
                        // joints and counts are parallel lists filled by AggregateJoints. Each
                        // distinct joint unit appears once, with the number of times it occurs.
                        this.AggregateJoints(systematicPipeForSpiralDuct, joints, counts);

                        // 行数を数える(継手群と管)
                        int jointCount = joints.Count + 1;
                        if (jointCount <= 0)
                        {
                            continue;
                        }

                        // 系統名群を作る
                        string systematicNamesText = this.JoinSystematicName(systematicNames, 0);

                        // 備考
                        string note = sPipes.Note;

                        // When the previous systematic left the layout partly filled, this
                        // systematic's charts continue on it and its names are appended to the
                        // layout name. For example, "A-1" becomes "A-1、B-1".
                        if (chartIndex != 0)
                        {
                            string systematicNamesDelimiter = "、";
                            currentLayout.Name += systematicNamesDelimiter + systematicNamesText;
                        }

                        // 図面を作る
                        int chartCreatedCount = 0;
                        {
                            // chartPosition counts the charts this systematic has used.
                            // chartCreatedCount counts its rows already written and is passed to
                            // SetTexts as the starting row.
                            int chartPosition = 0;
                            // Rows are the joint rows followed by the pipe row, so jointCount is
                            // joints.Count + 1. With 5 joints and UnitChartBlockRowCount 4, the
                            // first chart writes joints 0 to 3 and the next writes joint 4 and the
                            // pipe row, 6 rows in all.
                            while (chartCreatedCount < jointCount)
                            {
                                // レイアウトの最初の図面であれば新しいレイアウトを作る
                                if (chartIndex == 0)
                                {
                                    // 前の図面を終わる
                                    if (currentLayout != null)
                                    {
                                        // 埋込用の文字を削除する
                                        this.DeleteFormatText(currentLayout);
                                    }

                                    // レイアウトを作る
                                    currentLayout = this.CreateLayout(templateLayout, this.JoinSystematicName(systematicNames, chartPosition));
                                }

                                // この系統の最初の図面であればビューポートを使う
                                if (chartPosition == 0)
                                {
                                    // ビューポートを取得する
                                    var viewports = this.GetTemplateViewports(currentLayout, chartIndex);
                                    // Only the first chart of a systematic gets the drawing;
                                    // continuation charts delete their slot's viewports instead.
                                    // If the slot has no viewport named "TemplateN", nothing is
                                    // drawn, but the rows are still written.
                                    if (viewports.Count >= 1)
                                    {
                                        foreach (var viewport in viewports)
                                        {
                                            // After renaming, these viewports match
                                            // GetTemplateViewports only if the new name still
                                            // equals "TemplateN". This keeps them out of the
                                            // clean-up of unused slots after the loop.
                                            viewport.Name = ToViewportName(systematicNamesText);
                                        }

                                        // 図形を作る
                                        DbEntities createEntities = this.CreateEntities(currentLayout, viewports, systematicNamesText, systematicPipeForSpiralDuct);

                                        // 番号文字
                                        DbEntities createRouteTextEntities = null;
                                        // 継手文字
                                        DbEntities createJoinTextEntities = null;
                                        // 寸法
                                        DbEntities createMeasureEntities = null;

                                        // Texts are created after the copy because CreateRouteText
                                        // and CreateJointText walk the copied entities. They also
                                        // re-show the "文字" layer, which CreateEntities hid in
                                        // these viewports along with every other layer not made
                                        // for this systematic.
                                        if (createRouteText)
                                        {
                                            createRouteTextEntities = this.CreateRouteText(viewports, createEntities, false);
                                        }
                                        if (createJointText)
                                        {
                                            createJoinTextEntities = this.CreateJointText(viewports, createEntities);
                                        }

                                        // The fit set starts with the copied entities and the two
                                        // text sets. Either text set is null when its option is
                                        // off.
                                        DbEntities fitEntities = new DbEntities();
                                        fitEntities.Add(createEntities);
                                        fitEntities.Add(createRouteTextEntities);
                                        fitEntities.Add(createJoinTextEntities);

                                        // CreateMeasure reads the viewport's Scale and
                                        // TransformMatrix. The viewports are therefore fitted to
                                        // the duct and texts first, then fitted again once the
                                        // dimension exists.
                                        this.FitViewports(viewports, fitEntities);

                                        if (createMeasure)
                                        {
                                            createMeasureEntities = this.CreateMeasure(viewports, pipe);
                                        }

                                        fitEntities.Add(createMeasureEntities);

                                        this.FitViewports(viewports, fitEntities);

                                        // 表示尺度を設定する
                                        this.AdjustStandardScale(createRouteTextEntities, createJoinTextEntities, createMeasureEntities);
                                    }
                                }
                                else
                                {
                                    // ビューポートを削除する
                                    this.DeleteTemplateViewports(currentLayout, chartIndex);
                                }

                                // 文字を入れる
                                int setCount = this.SetTexts(currentLayout, chartIndex, loadDatabase.Settings, systematicNamesText, note, unitCount, pipe, joints, counts, chartCreatedCount);
                                // setCount rows were written in this slot. The running sum becomes
                                // the next call's starting row.
                                chartCreatedCount += setCount;

                                // 図面レイアウトを進める
                                chartIndex = (chartIndex + 1) % templateChartCount;
                                // chartIndex has just wrapped modulo templateChartCount. With 3
                                // slots, slot 2 is followed by slot 0, which makes the next pass
                                // create a new layout.
                                ++chartPosition;
                                // No row could be written, so further passes would make no progress.
                                if (setCount == 0)
                                {
                                    break;
                                }
                                // With the academic option, this systematic stops once more than
                                // two rows exist, matching the row cap inside SetTexts.
                                if (Application.Info.AcademicOption && 2 < chartCreatedCount)
                                {
                                    break;
                                }
                            }
                        }

                        // 作成した系統としてリストに入れる
                        createdSystematicNames.UnionWith(systematicNames);
                    }
                }
            }

            // 今のページを終わる
            if (currentLayout != null)
            {
                // 埋込用の文字を削除
                this.DeleteFormatText(currentLayout);

                // 使わなかった図面のビューポートは削除する
                int nextChartIndex = chartIndex;
                // Slots from chartIndex onward had no chart on the final layout, so their template
                // viewports are removed after the leftover placeholders are deleted. When
                // chartIndex has wrapped to 0, every slot index is visited, and only viewports
                // still named "TemplateN" are affected.
                while (nextChartIndex < templateChartCount)
                {
                    this.DeleteTemplateViewports(currentLayout, nextChartIndex);
                    ++nextChartIndex;
                }
            }
        }

        /// <summary>
        /// 図面を作成する(系統に枝番号がある場合)
        /// </summary>
        /// <param name="systematicListWithSubCode">枝番号があるスパイラルダクト系統群</param>
        /// <param name="outputNames">系統名群</param>
        /// <param name="aggregateOverlap">重複数を集約して出力する</param>
        /// <param name="templateLayout">テンプレートのレイアウト</param>
        /// <param name="createRouteText">番号文字を作る</param>
        /// <param name="createJointText">継手文字を作る</param>
        /// <param name="createMeasure">寸法を作る</param>
        /// <param name="loadDatabase">合成用のプレハブリストのデータベース</param>
        /// <param name="templateChartCount">図面数</param>
        private void CreateUnitChartEntitiesWithSubCode(List<YSystematic> systematicListWithSubCode, HashSet<string> outputNames, bool aggregateOverlap, Layout templateLayout,
            bool createRouteText, bool createJointText, bool createMeasure, Database loadDatabase, int templateChartCount)
        {
            // Starting again from a null layout and slot 0 means sub-coded systematics never share
            // a layout with the plain ones. Each chart here covers a whole systematic named by
            // NameAndSubCode.
            Layout currentLayout = null;
            int chartIndex = 0;

            HashSet<string> createdSystematicNames = new HashSet<string>();
            foreach (YSystematic systematic in systematicListWithSubCode)
            {
                var systematicForSpiralDuct = systematic as YSystematicForSpiralDuct;
                if (systematicForSpiralDuct == null)
                {
                    continue;
                }

                if (!outputNames.Contains(systematicForSpiralDuct.NameAndSubCode))
                {
                    continue;
                }
                if (createdSystematicNames.Contains(systematicForSpiralDuct.NameAndSubCode))
                {
                    continue;
                }

                // 出力する系統名群
                List<string> systematicNames = new List<string>();
                systematicNames.Add(systematicForSpiralDuct.NameAndSubCode);

                // Here the overlap counts systematics. It starts at 1 and grows by 1 for each
                // equal systematic folded in, unlike the plain pass, which adds pipe counts.
                int unitCount = 1;

                // 重複数を集約して出力するか
                if (aggregateOverlap)
                {
                    // Aggregation compares whole systematics with Equals and skips the systematic
                    // itself by reference. It applies the same output and already-created filters
                    // as the plain pass.
                    foreach (var systematic2 in systematicListWithSubCode)
                    {
                        var systematicForSpiralDuct2 = systematic2 as YSystematicForSpiralDuct;
                        if (systematicForSpiralDuct2 == null)
                        {
                            continue;
                        }

                        if (!outputNames.Contains(systematicForSpiralDuct2.NameAndSubCode))
                        {
                            continue;
                        }
                        if (createdSystematicNames.Contains(systematicForSpiralDuct2.NameAndSubCode))
                        {
                            continue;
                        }

                        if (object.ReferenceEquals(systematicForSpiralDuct, systematicForSpiralDuct2))
                        {
                            continue; // 同じ参照
                        }
                        if (systematicForSpiralDuct.Equals(systematicForSpiralDuct2))
                        {
                            systematicNames.Add(systematicForSpiralDuct2.NameAndSubCode);
                            ++unitCount;
                        }
                    }
                }

                // 継手
                List<YFabricateJointForSpiralDuct> joints = new List<YFabricateJointForSpiralDuct>();
                List<int> counts = new List<int>();
                // configuredIDList is shared by all pipes of this systematic, so a joint reached
                // from two neighbouring pipes is counted once.
                List<uint> configuredIDList = new List<uint>();

                // Entity群
                DbEntities visibleEntities = new DbEntities(); // 表示するEntity群
                // Drawing entities are gathered across every pipe of the systematic here, before
                // any layout exists. They are then copied in a single CreateEntitiesWithSubCode
                // call.
                DbEntities invisibleEntities = new DbEntities(); // 表示しないEntity群

                // 配管群
                List<YSystematicPipeForSpiralDuct> sPipes = new List<YSystematicPipeForSpiralDuct>();
                // Each pipe of the systematic contributes joints and entities; bent pipes are
                // skipped entirely.
                foreach (YSystematicPipe systematicPipe in systematicForSpiralDuct.Pipes)
                {
                    var systematicPipeForSpiralDuct = systematicPipe as YSystematicPipeForSpiralDuct;
                    if (systematicPipeForSpiralDuct == null)
                    {
                        continue;
                    }
                    var pipe = systematicPipeForSpiralDuct.Data.Pipe;
                    if (pipe.Bend)
                    {
                        continue;
                    }

                    // 番号のない管は、前の継手がこの系統だけの継手である場合に限って扱う
                    if (systematicPipeForSpiralDuct.Number <= 0)
                    {
                        // An unnumbered pipe whose before-joint fails CheckOnlyJoint for this
                        // systematic is left out. Without data or a before-joint it is kept. Kept
                        // unnumbered pipes add joints and drawing entities but no table row.
                        if (systematicPipeForSpiralDuct.DataForSpiralDcut != null)
                        {
                            if (systematicPipeForSpiralDuct.DataForSpiralDcut.BeforeJointForSpiralDuct != null)
                            {
                                if (!systematicForSpiralDuct.CheckOnlyJoint(systematicPipeForSpiralDuct.DataForSpiralDcut.BeforeJointForSpiralDuct.ID))
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    this.AggregateJointsWithSubCode(systematicPipeForSpiralDuct, joints, counts, configuredIDList);

                    // 図面用のEntityを集める
                    this.CollectSystematicEntitiesWithSubCode(systematicPipeForSpiralDuct, visibleEntities, invisibleEntities);

                    // Only numbered pipes become table rows, and they are listed after all joint
                    // rows.
                    if (systematicPipeForSpiralDuct.Number > 0)
                    {
                        sPipes.Add(systematicPipeForSpiralDuct);
                    }
                }

                // 行数を数える
                int chartCount = sPipes.Count + joints.Count;
                // A systematic with no rows is skipped without drawing, and its name does not join
                // createdSystematicNames.
                if (chartCount <= 0)
                {
                    continue;
                }

                // 系統名群を作る
                string systematicNamesText = this.JoinSystematicName(systematicNames, 0);

                // 図面作成
                if (chartIndex != 0)
                {
                    string systematicNamesDelimiter = "、";
                    currentLayout.Name += systematicNamesDelimiter + systematicNamesText;
                }

                // 図面を作る
                int chartCreatedCount = 0;
                {
                    int chartPosition = 0;
                    // Rows are all joint rows, then one row per numbered pipe. chartCreatedCount
                    // is the first row still to be written.
                    while (chartCreatedCount < chartCount)
                    {
                        // レイアウトの最初の図面であれば新しいレイアウトを作る
                        if (chartIndex == 0)
                        {
                            // 前の図面を終わる
                            if (currentLayout != null)
                            {
                                // 埋込用の文字を削除する
                                this.DeleteFormatText(currentLayout);
                            }

                            // レイアウトを作る
                            currentLayout = this.CreateLayout(templateLayout, this.JoinSystematicName(systematicNames, chartPosition));
                        }

                        // この系統の最初の図面であればビューポートを使う
                        if (chartPosition == 0)
                        {
                            // ビューポートを取得する
                            var viewports = this.GetTemplateViewports(currentLayout, chartIndex);
                            if (viewports.Count >= 1)
                            {
                                foreach (var viewport in viewports)
                                {
                                    viewport.Name = ToViewportName(systematicNamesText);
                                }

                                // 図形を作る
                                ReplacedInformation replacedInfo = null;
                                // replacedInfo comes back filled with this copy's old-to-new ID
                                // mapping. The dimension step below uses it to find the copied
                                // Pipe for each source pipe.
                                DbEntities createEntities = this.CreateEntitiesWithSubCode(currentLayout, viewports, systematicNamesText, visibleEntities, invisibleEntities, ref replacedInfo);

                                // 番号文字
                                // 継手文字
                                // 寸法
                                DbEntities createRouteTextEntities = null;
                                DbEntities createJoinTextEntities = null;
                                // Starts as an empty set rather than null, so AdjustStandardScale
                                // always receives it, even with dimensions off.
                                DbEntities createMeasureEntities = new DbEntities();
                                {
                                    if (createRouteText)
                                    {
                                        createRouteTextEntities = this.CreateRouteText(viewports, createEntities, true);
                                    }
                                    if (createJointText)
                                    {
                                        createJoinTextEntities = this.CreateJointText(viewports, createEntities);
                                    }
                                    // ビューポートに表示するEntity群を作る
                                    DbEntities fitEntities = new DbEntities();
                                    fitEntities.Add(createEntities);
                                    fitEntities.Add(createRouteTextEntities);
                                    fitEntities.Add(createJoinTextEntities);

                                    this.FitViewports(viewports, fitEntities);

                                    if (createMeasure)
                                    {
                                        // One dimension is made per fabricate pipe of every
                                        // numbered pipe group. The copied Pipe whose old ID equals
                                        // the fabricate pipe's ID supplies its joint-to-joint
                                        // line, which overwrites the fabricate pipe's start and
                                        // end points before CreateMeasure reads them. If no copy
                                        // matches, the stored points are measured as they are.
                                        foreach (var sPipe in sPipes)
                                        {
                                            foreach (var pipe in sPipe.IDs.Values)
                                            {
                                                // 管本体取得
                                                var fPipe = pipe.Pipe as YFabricatePipeForSpiralDuct;
                                                if (fPipe == null)
                                                {
                                                    continue;
                                                }
                                                // 作成したEntityの中から管本体を取得する
                                                foreach (DbEntity createdENtity in createEntities)
                                                {
                                                    // 作成元のIDを確認
                                                    uint oldEntityID = replacedInfo.GetOldID(createdENtity.ID);

                                                    // 同じスパイラルダクトか
                                                    if (fPipe.ID != oldEntityID)
                                                    {
                                                        continue;
                                                    }

                                                    var pipe2 = createdENtity as Pipe;
                                                    if (pipe2 != null)
                                                    {
                                                        // 継手間の始点終点に変更する
                                                        ValleLia.Math.Line modifiedJointToJointLine = pipe2.GetJointToJointLine();
                                                        fPipe.StartPoint = modifiedJointToJointLine.S;
                                                        fPipe.EndPoint = modifiedJointToJointLine.E;

                                                        break;
                                                    }
                                                }

                                                // 寸法作る
                                                createMeasureEntities.Add(this.CreateMeasure(viewports, fPipe));
                                                fitEntities.Add(createMeasureEntities);
                                            }
                                        }
                                    }

                                    // 図形フィットする
                                    this.FitViewports(viewports, fitEntities);

                                    // 表示尺度を設定する
                                    this.AdjustStandardScale(createRouteTextEntities, createJoinTextEntities, createMeasureEntities);
                                }
                            }
                        }
                        else
                        {
                            // ビューポートは削除する
                            this.DeleteTemplateViewports(currentLayout, chartIndex);
                        }

                        // 文字を入れる
                        int setCount = this.SetTextsWithSubCode(currentLayout, chartIndex, loadDatabase.Settings, systematicNamesText, unitCount, sPipes, joints, counts, chartCreatedCount);
                        chartCreatedCount += setCount;

                        // 図面レイアウトを進める
                        chartIndex = (chartIndex + 1) % templateChartCount;
                        ++chartPosition;
                        // No row could be written, so further passes would make no progress.
                        if (setCount == 0)
                        {
                            break;
                        }
                        if (Application.Info.AcademicOption && 2 < chartCreatedCount)
                        {
                            break;
                        }
                    }
                }

                // 作成した系統としてリストに入れる
                createdSystematicNames.UnionWith(systematicNames);
            }

            // 今のページを終わる
            if (currentLayout != null)
            {
                // 埋込用の文字を削除
                this.DeleteFormatText(currentLayout);

                // 使わなかった図面のビューポートは削除する
                int nextChartIndex = chartIndex;
                while (nextChartIndex < templateChartCount)
                {
                    this.DeleteTemplateViewports(currentLayout, nextChartIndex);
                    ++nextChartIndex;
                }
            }
        }

        /// <summary>
        /// 系統名群から系統名を複数含んだ文を作る
        /// </summary>
        /// <param name="systematicNames">系統名群</param>
        /// <param name="index">図面の位置</param>
        /// <returns>系統名群から系統名を複数含んだ文</returns>
        private string JoinSystematicName(List<string> systematicNames, int index)
        {
            // The first chart of a systematic (index 0 or less) joins the names with "、". Later
            // charts tag every name with the 1-based chart number: ["A-1", "B-2"] with index 1
            // gives "A-1(2)、B-2(2)".
            if (index <= 0)
            {
                string joinSystematicName = string.Join("、", systematicNames);
                return joinSystematicName;
            }

            string delimiter = "、";
            string systematicNumber = "(" + (index + 1) + ")";

            string result = systematicNames[0] + systematicNumber;
            for (int i = 1; i < systematicNames.Count; ++i)
            {
                result += delimiter + systematicNames[i] + systematicNumber;
            }
            return result;
        }

        /// <summary>
        /// レイアウトにスパイラルダクトのEntityを作る
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="viewports">レイアウトにあるビューポート群</param>
        /// <param name="systematicName">系統名</param>
        /// <param name="systematicPipeForSpiralDuct">系統配管</param>
        /// <returns>新データ</returns>
        private DbEntities CreateEntities(Layout layout, List<Viewport> viewports, string systematicName, YSystematicPipeForSpiralDuct systematicPipeForSpiralDuct)
        {
            // レイアウトに作る物
            DbEntities createdEntities = new DbEntities();

            // 表示するEntity
            DbEntities totalEntities = new DbEntities();

            // 表示しないEntity
            DbEntities invisibleEntities = new DbEntities();

            // スパイラルダクトの本体
            {
                // Entityを集める
                this.CollectSystematicEntities(systematicPipeForSpiralDuct.DataForSpiralDcut, totalEntities, invisibleEntities);
            }

            // 合成するEntity群を作る
            DbEntities composedTotalEntities = new DbEntities();
            {
                // The containers of the collected facility entities, and the single lines on their
                // nodes, are copied along so the copied ducts keep their container structure. The
                // containers are stamped by SetWorkID before the copy.
                DbEntities container = new DbEntities();
                DbEntities containedEntities = new DbEntities();

                // Hidden joints are copied as well. After creation they are given pen pattern 4
                // instead of being left out.
                composedTotalEntities.Add(totalEntities);
                composedTotalEntities.Add(invisibleEntities);

                // 必要なContainerを見つける
                this.CollectRelativeEntities(composedTotalEntities, container, containedEntities);

                composedTotalEntities.Add(container);
                composedTotalEntities.Add(containedEntities);
                // Containerの節のワークデータに元のIDを入れる
                this.SetWorkID(container);
            }

            // 合成情報
            ReplacedInformation replaceInformation = new ReplacedInformation();

            replaceInformation.ReplaceLayer = false; // テンプレートと同じレイヤを使う
            replaceInformation.ReplaceGroup = true;
            replaceInformation.ReplaceLayout = true;
            replaceInformation.ReplacePrivateViewport = true;
            // 作成したレイアウトに置き換える
            replaceInformation.DefaultLayout = layout.ID;
            // 系統名はビューポート名と同じ
            replaceInformation.PrivateViewportName = systematicName;

            // PartsSubSetは作成済みなので同じIDにする
            var newFacilityPartsSubSets = this.FindEntities(typeof(PartsSubSet));
            // Every PartsSubSet now in the drawing, including those MargeDatabase reused or
            // created, maps to its own ID. The same holds for Purposes and Viewports below, so the
            // copies reference these objects instead of new duplicates.
            foreach (var newFacilityPartsSubSet in newFacilityPartsSubSets.Values)
            {
                replaceInformation.SetNewID(newFacilityPartsSubSet.ID, newFacilityPartsSubSet.ID);
            }

            // Purposeは作成済みなので同じIDにする
            var newPurposes = this.FindEntities(typeof(Purpose));
            foreach (var newPurpose in newPurposes.Values)
            {
                replaceInformation.SetNewID(newPurpose.ID, newPurpose.ID);
            }

            // Viewportは作成済みなので同じIDにする
            var newViewports = this.FindEntities(typeof(Viewport));
            foreach (var newViewport in newViewports.Values)
            {
                replaceInformation.SetNewID(newViewport.ID, newViewport.ID);
            }

            // 作る
            DbEntities nearlyCreatedEntities = this.CreateEntities(composedTotalEntities, replaceInformation);
            // Containerを再設定する
            this.ReviseContainer(nearlyCreatedEntities);

            // 元のレイヤIDから新しいレイヤIDへの対応
            Dictionary<uint, uint> repLayerIDs = new Dictionary<uint, uint>();
            // Each distinct source layer of the copied facility entities is resolved once, through
            // GetLayerID, to a layer named after this systematic. usedLayerIDs collects those
            // layers for the viewport masks at the end.
            HashSet<uint> usedLayerIDs = new HashSet<uint>();

            // Facility
            foreach (var entity in nearlyCreatedEntities)
            {
                var basicEntity = entity as FacilityEntity;
                if (basicEntity == null)
                {
                    continue;
                }

                uint repLayerCommonID = basicEntity.LayerID;
                uint repLayerID;
                if (!repLayerIDs.TryGetValue(repLayerCommonID, out repLayerID))
                {
                    repLayerID = this.GetLayerID(repLayerCommonID, systematicName);

                    repLayerIDs.Add(repLayerCommonID, repLayerID);
                    usedLayerIDs.Add(repLayerID);
                }

                basicEntity.LayerID = repLayerID;
            }

            // 表示するEntity
            foreach (var newID in totalEntities.Keys)
            {
                // totalEntities is keyed by source IDs, and GetNewID gives the ID of the copy. A
                // result of 0 is skipped, so that source contributes nothing to the result.
                uint replacedEntityID = replaceInformation.GetNewID(newID);
                if (replacedEntityID != 0)
                {
                    // The copy is looked up in the created set by its new ID. Copies that are not
                    // a FacilityEntity are left out of the result.
                    var fEntity = nearlyCreatedEntities[replacedEntityID] as FacilityEntity; // newEntity
                    if (fEntity == null)
                    {
                        continue;
                    }
                    if (fEntity.IsRoute())
                    {
                        // A copied route entity whose systematic name and sub-code came out empty
                        // gets its name, sub-code, number, joint number, numbering type, unit data
                        // and unit-chart flags copied from its source entity.
                        if (string.IsNullOrEmpty(fEntity.get_SystematicNameAndSubCode(NumberingTypeFlag.None)))
                        {
                            FacilityEntity oldEntity = totalEntities[newID] as FacilityEntity;
                            if (oldEntity == null)
                            {
                                continue;
                            }

                            fEntity.set_SystematicName(NumberingTypeFlag.None, oldEntity.get_SystematicName(NumberingTypeFlag.None));
                            fEntity.set_SystematicSubCode(NumberingTypeFlag.None, oldEntity.get_SystematicSubCode(NumberingTypeFlag.None));
                            fEntity.set_SystematicNumber(NumberingTypeFlag.None, oldEntity.get_SystematicNumber(NumberingTypeFlag.None));
                            fEntity.set_SystematicJointNumber(NumberingTypeFlag.None, oldEntity.get_SystematicJointNumber(NumberingTypeFlag.None));

                            // 番号付けの種類を転写する
                            fEntity.set_YSystematicNumberingType(NumberingTypeFlag.None, oldEntity.get_YSystematicNumberingType(NumberingTypeFlag.None));

                            // ユニットチャートの情報を引き継ぐ
                            fEntity.YFablicateSpiralDuctUnit = oldEntity.YFablicateSpiralDuctUnit;
                            fEntity.SetUnitChartUse(NumberingTypeFlag.None, oldEntity.get_YUnitChartUseBeforeJoint(NumberingTypeFlag.None), oldEntity.get_YUnitChartUseNextJoint(NumberingTypeFlag.None));
                        }

                        // For the duct's main pipe, the fabricate data's start and end points are
                        // replaced with the copied Pipe's joint-to-joint line. The change is made
                        // on the fabricate data object, not on the copied entity.
                        if (systematicPipeForSpiralDuct.DataForSpiralDcut.Pipe.ID == newID)
                        {
                            Pipe pipeEntity = fEntity as Pipe;
                            if (pipeEntity != null)
                            {
                                // 継手間の始点終点に変更する
                                ValleLia.Math.Line modifiedJointToJointLine = pipeEntity.GetJointToJointLine();
                                systematicPipeForSpiralDuct.DataForSpiralDcut.Pipe.StartPoint = modifiedJointToJointLine.S;
                                systematicPipeForSpiralDuct.DataForSpiralDcut.Pipe.EndPoint = modifiedJointToJointLine.E;
                            }
                        }
                    }
                    // Every visible copy that was found, route or not, is returned for text
                    // creation and viewport fitting.
                    createdEntities.Add(fEntity);
                }
            }

            // 表示しないEntity群の線種を変える
            foreach (var newID in invisibleEntities.Keys)
            {
                uint replacedEntityID = replaceInformation.GetNewID(newID);
                if (replacedEntityID != 0)
                {
                    var fEntity = nearlyCreatedEntities[replacedEntityID] as FacilityEntity;
                    if (fEntity == null)
                    {
                        continue;
                    }
                    // Hidden-joint copies get pen pattern 4 and are still returned, so they also
                    // receive joint texts and count toward viewport fitting.
                    fEntity.PenPattern = 4;
                    createdEntities.Add(fEntity);
                }
            }

            // 対象のビューポートでは作ったレイヤだけを表示し、他のビューポートでは作ったレイヤを隠す
            var allViewports = this.FindEntities(typeof(Viewport));

            // Every viewport in the drawing is touched. The target viewports hide all layers
            // except those made for this systematic, and all other viewports hide those layers, so
            // each chart shows only its own copies. The text and dimension layers hidden here are
            // re-shown on the targets by CreateRouteText, CreateJointText and CreateMeasure, which
            // run afterwards.
            foreach (var viewportEntity in allViewports)
            {
                var viewport = viewportEntity as Viewport;
                if (viewport == null)
                {
                    continue;
                }
                ValleLia.Drawing.Mask mask = viewport.LayerMask;

                if (viewports.Contains(viewport))
                {
                    // 使用していないレイヤを隠す
                    foreach (var layer in this.Layers.LayerCollection)
                    {
                        if (!usedLayerIDs.Contains(layer.ID))
                        {
                            mask.set_Display(layer.ID, false);
                        }
                    }
                }
                else
                {
                    // 使用しているものをすべて隠す
                    foreach (uint usedLayerID in usedLayerIDs)
                    {
                        mask.set_Display(usedLayerID, false);
                    }
                }
                viewport.LayerMask = mask;
            }

            return createdEntities;
        }

        /// <summary>
        /// レイアウトにスパイラルダクトのEntityを作る(枝番号付き)
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="viewports">レイアウトにあるビューポート群</param>
        /// <param name="systematicName">系統名</param>
        /// <param name="visibleEntities">表示するEntity群</param>
        /// <param name="invisibleEntities">表示しないEntity群</param>
        /// <param name="replacedInfo">リプレイス情報</param>
        /// <returns>新データ</returns>
        private DbEntities CreateEntitiesWithSubCode(Layout layout, List<Viewport> viewports, string systematicName, DbEntities visibleEntities, DbEntities invisibleEntities, ref ReplacedInformation replacedInfo)
        {
            // 合成するEntityを集める
            DbEntities totalEntities = new DbEntities();
            // Differs from the single-pipe variant in two ways. It takes entity sets the caller
            // has already collected, and it hands its ReplacedInformation back through the ref
            // parameter so the caller can map copies to their sources. Updating pipe endpoints is
            // left to the caller.
            totalEntities.Add(visibleEntities);
            totalEntities.Add(invisibleEntities);

            // レイアウトに作る物
            DbEntities createdEntities = new DbEntities();

            // Containerワーク情報
            {
                DbEntities container = new DbEntities();
                DbEntities containedEntities = new DbEntities();

                // 必要なものを控える
                this.CollectRelativeEntities(totalEntities, container, containedEntities);
                totalEntities.Add(container);
                totalEntities.Add(containedEntities);

                // Containerの節のワークデータに元のIDを入れる
                this.SetWorkID(container);
            }

            // リプレイス
            replacedInfo = new ReplacedInformation();

            replacedInfo.ReplaceLayer = false; // テンプレートと同じレイヤを使う
            replacedInfo.ReplaceGroup = true;
            replacedInfo.ReplaceLayout = true;
            replacedInfo.ReplacePrivateViewport = true;
            // 作成したレイアウトに置き換える
            replacedInfo.DefaultLayout = layout.ID;
            // 系統名はビューポート名と同じ
            replacedInfo.PrivateViewportName = systematicName;

            // PartsSubSetは作成済みなので同じIDにする
            var newFacilityPartsSubSets = this.FindEntities(typeof(PartsSubSet));
            foreach (var newFacilityPartsSubSet in newFacilityPartsSubSets.Values)
            {
                replacedInfo.SetNewID(newFacilityPartsSubSet.ID, newFacilityPartsSubSet.ID);
            }

            // Purposeは作成済みなので同じIDにする
            var newPurposes = this.FindEntities(typeof(Purpose));
            foreach (var newPurpose in newPurposes.Values)
            {
                replacedInfo.SetNewID(newPurpose.ID, newPurpose.ID);
            }

            // Viewportは作成済みなので同じIDにする
            var newViewports = this.FindEntities(typeof(Viewport));
            foreach (var newViewport in newViewports.Values)
            {
                replacedInfo.SetNewID(newViewport.ID, newViewport.ID);
            }

            // 作る
            DbEntities nearlyCreatedEntities = this.CreateEntities(totalEntities, replacedInfo);
            // Containerを再設定する
            ReviseContainer(nearlyCreatedEntities);

            // 元のレイヤIDから新しいレイヤIDへの対応
            Dictionary<uint, uint> repLayerIDs = new Dictionary<uint, uint>();
            HashSet<uint> usedLayerIDs = new HashSet<uint>();

            // Facility
            foreach (var entity in nearlyCreatedEntities)
            {
                var basicEntity = entity as FacilityEntity;
                if (basicEntity == null)
                {
                    continue;
                }

                uint repLayerCommonID = basicEntity.LayerID;
                uint repLayerID;
                if (!repLayerIDs.TryGetValue(repLayerCommonID, out repLayerID))
                {
                    repLayerID = this.GetLayerID(repLayerCommonID, systematicName);

                    repLayerIDs.Add(repLayerCommonID, repLayerID);
                    usedLayerIDs.Add(repLayerID);
                }

                basicEntity.LayerID = repLayerID;
            }

            // 表示するEntity
            foreach (var newID in visibleEntities.Keys)
            {
                uint replacedEntityID = replacedInfo.GetNewID(newID);
                if (replacedEntityID != 0)
                {
                    var fEntity = nearlyCreatedEntities[replacedEntityID] as FacilityEntity; // newEntity
                    if (fEntity == null)
                    {
                        continue;
                    }

                    if (fEntity.IsRoute())
                    {
                        if (string.IsNullOrEmpty(fEntity.get_SystematicNameAndSubCode(NumberingTypeFlag.None)))
                        {
                            FacilityEntity oldEntity = visibleEntities[newID] as FacilityEntity;
                            if (oldEntity == null)
                            {
                                continue;
                            }

                            fEntity.set_SystematicName(NumberingTypeFlag.None, oldEntity.get_SystematicName(NumberingTypeFlag.None));
                            fEntity.set_SystematicSubCode(NumberingTypeFlag.None, oldEntity.get_SystematicSubCode(NumberingTypeFlag.None));
                            fEntity.set_SystematicNumber(NumberingTypeFlag.None, oldEntity.get_SystematicNumber(NumberingTypeFlag.None));
                            fEntity.set_SystematicJointNumber(NumberingTypeFlag.None, oldEntity.get_SystematicJointNumber(NumberingTypeFlag.None));

                            // 番号付けの種類を転写する
                            fEntity.set_YSystematicNumberingType(NumberingTypeFlag.None, oldEntity.get_YSystematicNumberingType(NumberingTypeFlag.None));

                            // ユニットチャートの情報を引き継ぐ
                            fEntity.YFablicateSpiralDuctUnit = oldEntity.YFablicateSpiralDuctUnit;
                            fEntity.SetUnitChartUse(NumberingTypeFlag.None, oldEntity.get_YUnitChartUseBeforeJoint(NumberingTypeFlag.None), oldEntity.get_YUnitChartUseNextJoint(NumberingTypeFlag.None));
                        }
                    }
                    createdEntities.Add(fEntity);
                }
            }

            // 表示しないEntity群の線種を変える
            foreach (var newID in invisibleEntities.Keys)
            {
                uint replacedEntityID = replacedInfo.GetNewID(newID);
                if (replacedEntityID != 0)
                {
                    var fEntity = nearlyCreatedEntities[replacedEntityID] as FacilityEntity;
                    if (fEntity == null)
                    {
                        continue;
                    }
                    // Same pen pattern as in the single-pipe variant, so hidden joints look alike
                    // in both kinds of chart.
                    fEntity.PenPattern = 4;
                    createdEntities.Add(fEntity);
                }
            }

            // 対象のビューポートでは作ったレイヤだけを表示し、他のビューポートでは作ったレイヤを隠す
            var allViewports = this.FindEntities(typeof(Viewport));

            foreach (var viewportEntity in allViewports)
            {
                var viewport = viewportEntity as Viewport;
                if (viewport == null)
                {
                    continue;
                }
                ValleLia.Drawing.Mask mask = viewport.LayerMask;

                if (viewports.Contains(viewport))
                {
                    // 使用していないレイヤを隠す
                    foreach (var layer in this.Layers.LayerCollection)
                    {
                        if (!usedLayerIDs.Contains(layer.ID))
                        {
                            mask.set_Display(layer.ID, false);
                        }
                    }
                }
                else
                {
                    // 使用しているものをすべて隠す
                    foreach (uint usedLayerID in usedLayerIDs)
                    {
                        mask.set_Display(usedLayerID, false);
                    }
                }
                viewport.LayerMask = mask;
            }

            return createdEntities;
        }

        /// <summary>
        /// 部材の本体のEntity群を控える
        /// </summary>
        /// <param name="id">部材の本体のID</param>
        /// <param name="entities">部材の本体のEntity群</param>
        private void CollectSystematicEntities(uint id, DbEntities entities)
        {
            // ID 0, and IDs not found in the drawing, add nothing.
            if (id == 0)
            {
                return;
            }

            var entity = this.FindEntity(id);
            if (entity == null)
            {
                return;
            }

            var pipe = entity as Pipe;
            // A flexible duct is represented by the entities of its bend route instead of by the
            // Pipe itself.
            if (pipe != null && pipe.IsFlexibleDuct())
            {
                // フレキシブルダクトは曲がりのEntity群を使う
                entities.Add(pipe.GetBendRouteEntities());
            }
            else
            {
                entities.Add(entity);
            }
        }

        /// <summary>
        /// 部材のEntity群を控える
        /// </summary>
        /// <param name="data">部材情報</param>
        /// <param name="visibleEntities">表示するEntity群</param>
        /// <param name="invisibleEntities">表示しないEntity群</param>
        private void CollectSystematicEntities(YFabricateDataForSpiralDuct data, DbEntities visibleEntities, DbEntities invisibleEntities)
        {
            // Walks the before-joint and then the next joint, each with its follow joints and over
            // joints. A joint goes to the hidden set when its own HideUnitChart is set, regardless
            // of its parent joint. The pipe always goes to the visible set.
            var joint = data.BeforeJointForSpiralDuct;
            if (joint != null)
            {
                // 前の継手
                if (joint.HideUnitChart)
                {
                    this.CollectSystematicEntities(joint.ID, invisibleEntities);
                }
                else
                {
                    this.CollectSystematicEntities(joint.ID, visibleEntities);
                }

                // 後続の継手
                if (joint.FollowJoints != null)
                {
                    foreach (var fj in joint.FollowJoints)
                    {
                        // Follow joints and over joints that are not spiral-duct joints are
                        // ignored.
                        var fj2 = fj as YFabricateJointForSpiralDuct;
                        if (fj2 == null)
                        {
                            continue;
                        }

                        if (fj2.HideUnitChart)
                        {
                            this.CollectSystematicEntities(fj2.ID, invisibleEntities);
                        }
                        else
                        {
                            this.CollectSystematicEntities(fj2.ID, visibleEntities);
                        }
                    }
                }

                // 乗越し継手
                if (joint.OverJoints != null)
                {
                    foreach (var overJoint in joint.OverJoints)
                    {
                        var overJoint2 = overJoint as YFabricateJointForSpiralDuct;
                        if (overJoint2 == null)
                        {
                            continue;
                        }

                        if (overJoint2.HideUnitChart)
                        {
                            this.CollectSystematicEntities(overJoint2.ID, invisibleEntities);
                        }
                        else
                        {
                            this.CollectSystematicEntities(overJoint2.ID, visibleEntities);
                        }
                    }
                }
            }

            joint = data.NextJointForSpiralDuct;
            if (joint != null)
            {
                // 次の継手
                if (joint.HideUnitChart)
                {
                    this.CollectSystematicEntities(joint.ID, invisibleEntities);
                }
                else
                {
                    this.CollectSystematicEntities(joint.ID, visibleEntities);
                }

                // 後続の継手
                if (joint.FollowJoints != null)
                {
                    foreach (var fj in joint.FollowJoints)
                    {
                        var fj2 = fj as YFabricateJointForSpiralDuct;
                        if (fj2 == null)
                        {
                            continue;
                        }

                        if (fj2.HideUnitChart)
                        {
                            this.CollectSystematicEntities(fj2.ID, invisibleEntities);
                        }
                        else
                        {
                            this.CollectSystematicEntities(fj2.ID, visibleEntities);
                        }
                    }
                }

                // 乗越し継手
                if (joint.OverJoints != null)
                {
                    foreach (var overJoint in joint.OverJoints)
                    {
                        var overJoint2 = overJoint as YFabricateJointForSpiralDuct;
                        if (overJoint2 == null)
                        {
                            continue;
                        }

                        if (overJoint2.HideUnitChart)
                        {
                            this.CollectSystematicEntities(overJoint2.ID, invisibleEntities);
                        }
                        else
                        {
                            this.CollectSystematicEntities(overJoint2.ID, visibleEntities);
                        }
                    }
                }
            }

            // Only a spiral-duct pipe is added. Data whose pipe is of another type contributes its
            // joints alone.
            var pipe = data.Pipe as YFabricatePipeForSpiralDuct;
            if (pipe != null)
            {
                this.CollectSystematicEntities(pipe.ID, visibleEntities);
            }
        }

        /// <summary>
        /// 枝番号付きの系統に出現する部材のEntity群を控える
        /// </summary>
        /// <param name="systematicPipeForSpiralDuct">枝番号付きの系統配管</param>
        /// <param name="visibleEntities">表示するEntity群</param>
        /// <param name="invisibleEntities">表示しないEntity群</param>
        private void CollectSystematicEntitiesWithSubCode(YSystematicPipeForSpiralDuct systematicPipeForSpiralDuct, DbEntities visibleEntities, DbEntities invisibleEntities)
        {
            // Gathers the entities of every data entry of the pipe group into the same two sets.
            foreach (var data in systematicPipeForSpiralDuct.IDs.Values)
            {
                var data2 = data as YFabricateDataForSpiralDuct;
                if (data2 == null)
                {
                    continue;
                }

                this.CollectSystematicEntities(data2, visibleEntities, invisibleEntities);
            }
        }

        /// <summary>
        /// 関係するEntity群を控える
        /// </summary>
        /// <param name="entities">元のEntity群</param>
        /// <param name="containerEntities">コンテナ群</param>
        /// <param name="singleLineEntities">途中線群</param>
        private void CollectRelativeEntities(DbEntities entities, DbEntities containerEntities, DbEntities singleLineEntities)
        {
            // For each facility entity, its Container (looked up by ContainerID) is added once,
            // together with every SingleLine referenced from the container's nodes. Entities whose
            // ContainerID does not resolve to a Container are skipped.
            foreach (var dbEntity in entities)
            {
                FacilityEntity entity = dbEntity as FacilityEntity;
                if (entity == null)
                {
                    continue;
                }

                // すでに群に含まれていれば処理は不要
                if (containerEntities.Contains(entity.ContainerID))
                {
                    continue;
                }

                Container container = this.FindEntity(entity.ContainerID) as Container;
                // コンテナが見つからなければこのEntityは飛ばす
                if (container == null)
                {
                    continue;
                }

                // コンテナを加える
                containerEntities.Add(container);

                // コンテナの節にある途中線を加える
                foreach (ContainerNode node in container.GetAllNodes())
                {
                    // A node may list several single-line IDs. Lines already collected, or not
                    // found as a SingleLine, are skipped.
                    for (int i = 0; i < node.SingleIDCount; ++i)
                    {
                        // 登録済みであれば次へ
                        if (singleLineEntities.Contains(node.get_SingleID(i)))
                        {
                            continue;
                        }
                        SingleLine singleLine = this.FindEntity(node.get_SingleID(i)) as SingleLine;
                        if (singleLine != null)
                        {
                            singleLineEntities.Add(singleLine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ワークデータに元のIDを入れる
        /// </summary>
        /// <param name="containerEntities">コンテナ群</param>
        private void SetWorkID(DbEntities containerEntities)
        {
            foreach (var dbEntity in containerEntities)
            {
                Container container = dbEntity as Container;
                if (container == null)
                {
                    continue;
                }

                // 全ての節に元のIDとフラグを設定する
                foreach (ContainerNode node in container.GetAllNodes())
                {
                    // Runs before the containers are copied. Every node stores its own ID in
                    // WorkID and gets the Replaced flag; ReviseContainer clears this work data
                    // after revising the copies.
                    node.WorkID = node.ID;
                    node.FlagOr = ContainerNode.WorkFlag.Replaced;
                }
            }
        }

        /// <summary>
        /// コンテナを再設定する
        /// </summary>
        /// <param name="entities">Entity群</param>
        private void ReviseContainer(DbEntities entities)
        {
            // Post-processes a freshly copied set in place. Created containers are revised against
            // the set, containers left empty are deleted, and work data is cleared. Broken single
            // lines are dropped, single lines produced by the revision are added, and disabled
            // entities are taken out of the set.
            DbEntities createdContainerEntities = new DbEntities();
            DbEntities singleLineEntities = new DbEntities();
            DbEntities newContainerEntities = new DbEntities();

            // 作ったContainerを集める
            foreach (var entity in entities.Values)
            {
                var container = entity as Container;
                if (container != null)
                {
                    createdContainerEntities.Add(container);
                }
            }

            // 元データのコンテナを合成結果に反映させる
            {
                foreach (var dbEntity in createdContainerEntities.Values)
                {
                    var container = dbEntity as Container;
                    if (container == null)
                    {
                        continue;
                    }

                    // 作られていない節に削除の印を付ける
                    foreach (var containerNode in container.Nodes.GetAllNodes())
                    {
                        // A node whose ID is not among the created entities is flagged WantDelete
                        // before container.ReviseContainer applies the result.
                        if (!entities.Contains(containerNode.ID))
                        {
                            containerNode.FlagOr = ContainerNode.WorkFlag.WantDelete;
                        }
                    }

                    // 合成結果を反映させる
                    container.ReviseContainer(ref newContainerEntities, ref singleLineEntities, ref entities);

                    // ワークデータを初期化する
                    if (container.Nodes != null)
                    {
                        // A container that still has nodes after revision has its work data
                        // cleared; one with no nodes left is deleted.
                        container.ClearWorkData();
                    }
                    else
                    {
                        // 節がない場合はコンテナを削除する
                        container.Delete();
                    }

                    // 新しいコンテナのワークデータを初期化する
                    foreach (var container2 in newContainerEntities.Values)
                    {
                        var container3 = container2 as Container;
                        if (container3 != null)
                        {
                            container3.ClearWorkData();
                        }
                    }
                }
            }

            // 使われなくなった途中線を削除する
            DeleteUnnecessarySingleLine(entities);

            // 途中線をデータに加える
            foreach (var singleLine in singleLineEntities.Values)
            {
                // Single lines returned by the revision are added after the clean-up pass, so
                // DeleteUnnecessarySingleLine does not check them.
                entities.Add(singleLine);
            }

            DbEntities deleteEntities = new DbEntities();

            // 有効でないEntityは配置しない
            foreach (var dbEntity in entities.Values)
            {
                if (!dbEntity.IsStatusEnable)
                {
                    deleteEntities.Add(dbEntity);
                }
            }

            // Disabled entities are only taken out of the set; they are not deleted here.
            entities.Remove(deleteEntities);
        }

        /// <summary>
        /// データの整合性が取れない途中線を削除する
        /// </summary>
        /// <param name="entities">Entity群. データの整合性が取れないEntityは削除する</param>
        private void DeleteUnnecessarySingleLine(DbEntities entities)
        {
            // Disabled single lines are simply removed from the set. For enabled ones, on-line IDs
            // are dropped when they do not name a FacilityEntity in the same nonzero container. A
            // line that then reports IsErrorEntity is deleted and removed from the set.
            DbEntities deleteEntities = new DbEntities();

            foreach (var entity in entities.Values)
            {
                SingleLine singleLine = entity as SingleLine;
                if (singleLine == null)
                {
                    continue;
                }

                // 有効でない途中線は配置しない
                if (!singleLine.IsStatusEnable)
                {
                    deleteEntities.Add(singleLine);
                    continue;
                }

                for (int i = 0; i < singleLine.OnLineIDs.Count; ++i)
                {
                    // 線上のオブジェクトを確認する
                    FacilityEntity fEntity = this.FindEntity(singleLine.OnLineIDs[i]) as FacilityEntity;
                    if (fEntity == null || fEntity.ContainerID == 0 || fEntity.ContainerID != singleLine.ContainerID)
                    {
                        // 同じコンテナにないオブジェクトは線上から外す
                        singleLine.RemoveOnLineIDs(singleLine.OnLineIDs[i]);
                        // Stepping back re-examines the same index, which now holds the next ID.
                        // For [10, 11, 12] with 11 invalid, i goes from 1 back to 0, and the loop
                        // then checks 12 at index 1.
                        --i; // 削除したので同じ位置をもう一度
                    }
                }

                if (singleLine.IsErrorEntity())
                {
                    // 削除する
                    singleLine.Delete();
                    deleteEntities.Add(singleLine);
                }
            }

            entities.Remove(deleteEntities);
        }

        /// <summary>
        /// レイヤーIDを取得する
        /// </summary>
        /// <param name="baseLayerID">レイヤの原型となるID</param>
        /// <param name="systematicName">系統名</param>
        /// <returns>レイヤーID</returns>
        private uint GetLayerID(uint baseLayerID, string systematicName)
        {
            Layer newLayer;

            // Layers are looked up by name plus file name. A base layer "Duct" with systematic
            // "A-1" gives "Duct(A-1)" in the same file. If that layer is missing it is created as
            // a copy of the base layer, so later charts with the same systematic name reuse it.
            Layer baseLayer = this.FindLayerEntity(baseLayerID);

            // 系統名を付けたレイヤを探し、なければ作る
            string newLayerName = baseLayer.Name + "(" + systematicName + ")";
            string newLayerFileName = baseLayer.Filename;
            newLayer = this.FindLayerEntity(newLayerName, newLayerFileName);
            if (newLayer == null)
            {
                newLayer = this.CreateEntity(baseLayer) as Layer;
                newLayer.Name = newLayerName;
            }
            return newLayer.ID;
        }

        /// <summary>
        /// 番号文字を作る
        /// </summary>
        /// <param name="viewports">ビューポート群</param>
        /// <param name="entities">Entity群</param>
        /// <param name="withSubCode">枝番との組合せで作成したか</param>
        /// <returns>作ったEntity群</returns>
        private DbEntities CreateRouteText(List<Viewport> viewports, DbEntities entities, bool withSubCode)
        {
            // Returns an empty set when the drawing has no layer named "文字" or the first viewport
            // is not found. In that case no layer mask is changed.
            DbEntities createdEntities = new DbEntities();

            // 「文字」レイヤを探す
            var characterLayer = this.Layers.FindLayer("文字");
            if (characterLayer == null)
            {
                return createdEntities; // 文字レイヤが取れなければ終了する
            }

            // 使われているビューポートの取得
            var viewport = this.Viewports[viewports[0].ID];
            if (viewport == null)
            {
                return createdEntities;
            }

            // テキスト書式を読み込む
            var textFormatSettings = this.LoadTextFormatSetting("Cmd.FabricateDuctChart.Number.", "Default.TextFormatSettings.Index.RouteInfomation");

            // 尺度
            string textStandardScaleKey = "StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale";
            // A positive setting fixes the scale of model texts. The default -1 leaves 0 here and
            // lets AdjustStandardScale derive the scale from the drawing surface.
            double textStandardScale = Application.Settings.GetDouble(textStandardScaleKey, -1);

            // 透明
            string numberTransparenceKey = "StaticSettings.Drawing.FabricateDuctChart.NumberTransparence";
            // Texts get an opaque background unless the transparence setting is on.
            var forward = !Application.Settings.GetBoolean(numberTransparenceKey, false);

            // One number text is made per copied spiral-duct entity. Single lines are excluded
            // before the spiral-duct test.
            foreach (var facility in entities.Values)
            {
                var fEntity = facility as FacilityEntity;
                if (fEntity == null)
                {
                    continue;
                }

                // 途中線とスパイラルダクト以外は除く
                if (fEntity.GetType() == typeof(SingleLine))
                {
                    continue;
                }
                if (!fEntity.IsSpiralDuct())
                {
                    continue;
                }

                // 作る
                var createdText = this.CreateEntity(typeof(Text)) as Text;

                // 表示調整
                createdText.SetCommonMode((ValleLia.Drawing.Layout)null, viewport, ModelMode.UseModel);
                createdText.AutoResizeOfOffset = true;
                if (createdText.IsModel && 0 < textStandardScale)
                {
                    createdText.StandardScale = textStandardScale;
                }
                else
                {
                    createdText.StandardScale = 0;
                }
                createdText.FontName = textFormatSettings.FamilyName;
                createdText.Bold = textFormatSettings.Bold;
                createdText.Italic = textFormatSettings.Italic;
                createdText.Size = textFormatSettings.TextSize;
                createdText.FontRatio = textFormatSettings.Magnification;
                createdText.CharVacancy = textFormatSettings.Space;
                createdText.LineVacancy = textFormatSettings.LineSpace;
                createdText.HorizontalMargin = textFormatSettings.LeftRightMargin;
                createdText.VerticalMargin = textFormatSettings.TopBottomMargin;
                createdText.HaveLine = true;

                // 端末記号設定
                string arrowTypeKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark";
                // The leader's end mark type, length, width and diameter come from the route
                // information panel's parameters, with 10, 3, 2 and 1.5 used when unset.
                createdText.ArrowType = (ValleLia.Drawing.EdgeMark.Type)(short)Application.Parameters.GetInt32(arrowTypeKey, 10);
                string edgeLengthKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength";
                createdText.ArrowL = (float)Application.Parameters.GetDouble(edgeLengthKey, 3);
                string edgeWidthKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth";
                createdText.ArrowW = (float)Application.Parameters.GetDouble(edgeWidthKey, 2);
                string edgeDiameterKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter";
                createdText.ArrowD = (float)Application.Parameters.GetDouble(edgeDiameterKey, 1.5);

                // 設定
                createdText.TextType = ValleLia.Primitives.Text.DrawingType.Normal;
                createdText.LayerID = characterLayer.ID;
                createdText.Background = forward;
                createdText.Decoration = ValleLia.Primitives.Text.DecorationType.Box;

                // 文字情報
                var systematicNumber = fEntity.get_SystematicNumber(NumberingTypeFlag.None);
                // The label is the entity's systematic number, for example "3".
                createdText.StringFormat = systematicNumber.ToString();

                // 座標変換
                Point normal = Point.ZVector;
                Point vector = Point.XVector;
                createdText.Normal = normal;
                createdText.Vector = vector;

                // 表位置
                createdText.Placement = ValleLia.Drawing.Text.Alignment.RightTop;
                createdText.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;

                // The leader offset (10 / tan 30°, 10, 0) is about (17.32, 10, 0), which is 20
                // units long at 30° above the X axis. Because the text vector is the X axis,
                // SetBaseAlignment receives 30.
                double adjustMagnification = System.Math.Tan(Angle.ToRadian(30));

                var surface = createdText.OwnerDrawingSurface;

                var transformNormal = createdText.Vector;
                var leftTop = new Point(10 / adjustMagnification, 10, 0);
                var leftTopOffset = leftTop;

                double positionLine = Angle.Revise360(leftTopOffset.AngleXY() - transformNormal.AngleXY());
                createdText.SetBaseAlignment(positionLine);
                createdText.RealOffset = leftTopOffset;

                // 位置設定
                var basePoint = fEntity.BasePoint;
                // Anchored at the copied entity's base point, so the label follows the copy rather
                // than the source.
                createdText.BasePoint = basePoint;

                // 作ったEntityとして覚えておく
                createdEntities.Add(createdText);
            }

            // ビューポートのレイヤマスクを更新する
            foreach (var viewport2 in viewports)
            {
                // Re-shows the "文字" layer only on this chart's viewports. CreateEntities had
                // hidden every layer there other than the systematic's own.
                ValleLia.Drawing.Mask viewportMask = viewport2.LayerMask;
                viewportMask.set_Display(characterLayer.ID, true);
                viewport2.LayerMask = viewportMask;
            }

            return createdEntities;
        }

        /// <summary>
        /// 継手文字を作る
        /// </summary>
        /// <param name="viewports">ビューポート群</param>
        /// <param name="entities">Entity群</param>
        /// <returns>作ったEntity群</returns>
        private DbEntities CreateJointText(List<Viewport> viewports, DbEntities entities)
        {
            // Follows the same layer, viewport and styling steps as CreateRouteText. It reads its
            // format from the "Cmd.FabricateDuctChart.Text." settings and its fixed scale from the
            // joint scale key.
            DbEntities createdEntities = new DbEntities();

            // 「文字」レイヤを探す
            var characterLayer = this.Layers.FindLayer("文字");
            if (characterLayer == null)
            {
                return createdEntities; // 文字レイヤが取れなければ終了する
            }

            // 使われているビューポートの取得
            var viewport = this.Viewports[viewports[0].ID];
            if (viewport == null)
            {
                return createdEntities;
            }

            // テキスト書式を読み込む
            var textFormatSettings = this.LoadTextFormatSetting("Cmd.FabricateDuctChart.Text.", "Default.TextFormatSettings.Index.RouteInfomation");

            // 尺度
            string jointStandardScaleKey = "StaticSettings.Drawing.FabricateDuctChart.JointStandardScale";
            double jointStandardScale = Application.Settings.GetDouble(jointStandardScaleKey, -1);

            // 透明
            string textTransparenceKey = "StaticSettings.Drawing.FabricateDuctChart.TextTransparence";
            var forward = !Application.Settings.GetBoolean(textTransparenceKey, false);

            foreach (var facility in entities.Values)
            {
                // Joint texts go on the remaining copies. Single lines, user parts, spiral ducts,
                // pipe bends and flexible ducts are excluded.
                var fEntity = facility as FacilityEntity;
                if (fEntity == null)
                {
                    continue;
                }

                // 継手だけを対象にする
                if (fEntity.GetType() == typeof(SingleLine) || fEntity.GetType() == typeof(UserPart))
                {
                    continue;
                }
                if (fEntity.IsSpiralDuct() || fEntity.IsPipeBend() || fEntity.IsFlexibleDuct())
                {
                    continue;
                }

                // 作る
                var createdText = this.CreateEntity(typeof(Text)) as Text;

                // 表示調整
                createdText.SetCommonMode((ValleLia.Drawing.Layout)null, viewport, ModelMode.UseModel);
                createdText.AutoResizeOfOffset = true;
                if (createdText.IsModel && 0 < jointStandardScale)
                {
                    createdText.StandardScale = jointStandardScale;
                }
                else
                {
                    createdText.StandardScale = 0;
                }
                createdText.FontName = textFormatSettings.FamilyName;
                createdText.Bold = textFormatSettings.Bold;
                createdText.Italic = textFormatSettings.Italic;
                createdText.Size = textFormatSettings.TextSize;
                createdText.FontRatio = textFormatSettings.Magnification;
                createdText.CharVacancy = textFormatSettings.Space;
                createdText.LineVacancy = textFormatSettings.LineSpace;
                createdText.HorizontalMargin = textFormatSettings.LeftRightMargin;
                createdText.VerticalMargin = textFormatSettings.TopBottomMargin;
                createdText.HaveLine = true;

                // 端末記号設定
                string arrowTypeKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark";
                createdText.ArrowType = (ValleLia.Drawing.EdgeMark.Type)(short)Application.Parameters.GetInt32(arrowTypeKey, 10);
                string edgeLengthKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength";
                createdText.ArrowL = (float)Application.Parameters.GetDouble(edgeLengthKey, 3);
                string edgeWidthKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth";
                createdText.ArrowW = (float)Application.Parameters.GetDouble(edgeWidthKey, 2);
                string edgeDiameterKey = "CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter";
                createdText.ArrowD = (float)Application.Parameters.GetDouble(edgeDiameterKey, 1.5);

                // 設定
                createdText.TextType = ValleLia.Primitives.Text.DrawingType.Normal;
                createdText.LayerID = characterLayer.ID;

                // 文字情報
                createdText.Background = forward;
                createdText.Decoration = ValleLia.Primitives.Text.DecorationType.Box;
                // The label is the entity's "FormatedSize" parameter.
                createdText.StringFormat = fEntity.GetParameter("FormatedSize");

                // 座標変換
                Point normal = Point.ZVector;
                Point vector = Point.XVector;
                createdText.Normal = normal;
                createdText.Vector = vector;

                // 表位置
                createdText.Placement = ValleLia.Drawing.Text.Alignment.RightTop;
                createdText.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;

                double adjustMagnification = System.Math.Tan(Angle.ToRadian(30));

                var surface = createdText.OwnerDrawingSurface;

                var transformNormal = createdText.Vector;
                // Mirror of the number text. (17.32, -10, 0) lies at -30°, which Revise360 turns
                // into 330, so joint labels sit below and to the right of the point while number
                // labels sit above.
                var leftBottom = new Point(10 / adjustMagnification, -10, 0);
                var leftBottomOffset = leftBottom;

                double positionLine = Angle.Revise360(leftBottomOffset.AngleXY() - transformNormal.AngleXY());
                createdText.SetBaseAlignment(positionLine);
                createdText.RealOffset = leftBottomOffset;

                // 位置設定
                var basePoint = fEntity.BasePoint;
                createdText.BasePoint = basePoint;

                // 作ったEntityとして覚えておく
                createdEntities.Add(createdText);
            }

            // ビューポートのレイヤマスクを更新する
            foreach (var viewport2 in viewports)
            {
                ValleLia.Drawing.Mask viewportMask = viewport2.LayerMask;
                viewportMask.set_Display(characterLayer.ID, true);
                viewport2.LayerMask = viewportMask;
            }

            return createdEntities;
        }

        /// <summary>
        /// 寸法を作る
        /// </summary>
        /// <param name="viewports">ビューポート群</param>
        /// <param name="pipe">スパイラルダクト本体要素</param>
        /// <returns>寸法データ</returns>
        private DbEntities CreateMeasure(List<Viewport> viewports, YFabricatePipeForSpiralDuct pipe)
        {
            // Returns an empty set when the "寸法線" layer or the viewport is missing, when the pipe
            // has zero length, or when the pipe runs along the viewport normal, because then no
            // in-plane offset direction exists.
            DbEntities createdEntities = new DbEntities();

            // 「寸法線」レイヤを探す
            var measureLayer = this.Layers.FindLayer("寸法線");
            if (measureLayer == null)
            {
                return createdEntities; // 寸法線レイヤが取れなければ終了する
            }

            // 使われているビューポートの取得
            var viewport = this.Viewports[viewports[0].ID];
            if (viewport == null)
            {
                return createdEntities;
            }

            // 配管が0の長さか
            if (pipe.StartPoint.IsNear(pipe.EndPoint))
            {
                return createdEntities;
            }

            // テキスト書式を読み込む
            var textFormatSettings = this.LoadTextFormatSetting("Cmd.FabricateDuctChart.Measure.Format.", "Default.TextFormatSettings.Index.Measure");
            var measureStyleSettings = this.LoadMeasureStyleSetting("Cmd.FabricateDuctChart.Measure.Style.", "Default.MeasureStyleSettings.Index.Measure");

            // vector runs along the pipe from its start point to its end point.
            var pipeLine = pipe.EndPoint - pipe.StartPoint;
            Point vector = pipeLine.UnitVector();

            // ビューポートの法線
            Point normal = viewport.Normal;
            if (vector.IsParallel(normal))
            {
                return createdEntities; // 方向が求められない
            }

            // 寸法の高さ方向と寸法の法線を求める
            Point orientNormal = Point.Cross(vector, normal);
            // orientNormal = vector × normal lies in the view plane, perpendicular to the pipe,
            // and is the offset direction. vector × orientNormal, normalized, becomes the
            // dimension's normal.
            Point orientVertityNormal = Point.Cross(vector, orientNormal);
            Point measureNormal = orientVertityNormal.UnitVector();

            // 高さ方向を図面上の向きに変換する
            Point transformNormal = orientNormal * viewport.TransformMatrix;
            double positionY = transformNormal.Y;

            double positionX = transformNormal.X;
            // tan 75° ≈ 3.732, so |Y| · 3.732 < |X| means the direction is within 15° of the X
            // axis. After the flips below, the offset points up the drawing, except that a nearly
            // horizontal offset points to -X. Example: (1, 0.2) gives 0.75 < 1 and flips to (-1,
            // -0.2); (-0.2, -1) gives 3.73 > 0.2 and flips to (0.2, 1).
            double positionYAngle = System.Math.Tan(Angle.ToRadian(75));

            // 寸法が図面の上側に来るように高さ方向を反転する
            if (0 <= positionX && positionY <= 0)
            {
                orientNormal *= -1;
            }
            else if (0 < positionX && 0 < positionY)
            {
                double dmY = System.Math.Abs(positionY) * positionYAngle;
                if (dmY < System.Math.Abs(positionX))
                {
                    orientNormal *= -1;
                }
            }
            else if (positionX < 0 && positionY < 0)
            {
                double dmY = System.Math.Abs(positionY) * positionYAngle;
                if (System.Math.Abs(positionX) < dmY)
                {
                    orientNormal *= -1;
                }
            }

            // The offset from the pipe axis is the text height converted by the viewport scale
            // plus half the duct size. With TextSize 2.5, Scale 0.5 and Size 200, it is 5 + 100 =
            // 105, applied as a multiple of orientNormal from the pipe's midpoint.
            double heightOffset = textFormatSettings.TextSize / viewport.Scale + pipe.Size * 0.5;

            // 作る
            var measure = this.CreateEntity(typeof(ValleLia.Entities.General.Measure)) as ValleLia.Entities.General.Measure;

            // 座標設定
            measure.Vector = vector;
            measure.Normal = measureNormal;

            // 中央位置を高さ方向にずらす
            Point heightVector = orientNormal * heightOffset;
            // The drag points stay on the pipe ends; only the dimension's center is moved off the
            // axis.
            Point center = (pipe.StartPoint + pipe.EndPoint) / 2 + heightVector;
            measure.Center = center;

            // 始点と終点
            measure.DragPoint0 = pipe.StartPoint;
            measure.DragPoint1 = pipe.EndPoint;

            // 表示関係の設定をする
            measure.SetCommonMode((ValleLia.Drawing.Layout)null, viewport, ModelMode.UseModel);
            // Same rule as for the texts: a positive setting is applied to a model dimension, and
            // anything else leaves 0.
            string standardScaleKey = "StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale";
            double standardScale = Application.Settings.GetDouble(standardScaleKey, -1);
            if (measure.IsModel && 0 < standardScale)
            {
                measure.StandardScale = standardScale;
            }
            else
            {
                measure.StandardScale = 0;
            }
            measure.FontSize = textFormatSettings.TextSize;
            measure.FontRatio = textFormatSettings.Magnification;
            measure.FontName = textFormatSettings.FamilyName;
            measure.Bold = textFormatSettings.Bold;
            measure.Italic = textFormatSettings.Italic;
            measure.VerticalMargin = textFormatSettings.TopBottomMargin;
            measure.CharVacancy = textFormatSettings.Space;
            measure.ArrowTypeS = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(measureStyleSettings.ArrowType1);
            measure.ArrowTypeE = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(measureStyleSettings.ArrowType2);
            measure.ArrowL = (float)measureStyleSettings.ArrowLength;
            measure.ArrowW = (float)measureStyleSettings.ArrowWidth;
            measure.ArrowD = (float)measureStyleSettings.ArrowDiameter;

            // 値の表示を設定する
            measure.DigitNumber = measureStyleSettings.DigitNumber;
            measure.TextCommaOff = !measureStyleSettings.ShowComma;

            string measureBillboardKey = "StaticSettings.Drawing.FabricateDuctChart.MeasureBillboard";
            // Billboard is on unless the setting turns it off. The background follows the same
            // transparence rule as the texts.
            measure.Billboard = Application.Settings.GetBoolean(measureBillboardKey, true);
            string measureTransparenceKey = "StaticSettings.Drawing.FabricateDuctChart.MeasureTransparence";
            measure.Background = !Application.Settings.GetBoolean(measureTransparenceKey, false);

            // 設定をする
            measure.LayerID = measureLayer.ID;
            measure.PenColor = 0;
            measure.PenWidth = 0;
            measure.PenPattern = 0;
            measure.Offset = measureStyleSettings.Offset;
            measure.Gap = measureStyleSettings.Gap;

            // 作ったEntityとして覚えておく
            createdEntities.Add(measure);

            // ビューポートのレイヤマスクを更新する
            foreach (var viewport2 in viewports)
            {
                // Re-shows the dimension layer on the chart's viewports, where CreateEntities had
                // hidden it.
                ValleLia.Drawing.Mask viewportMask = viewport2.LayerMask;
                viewportMask.set_Display(measureLayer.ID, true);
                viewport2.LayerMask = viewportMask;
            }

            return createdEntities;
        }

        /// <summary>
        /// 表示尺度を調整する
        /// </summary>
        /// <param name="routeTextEntities">作った番号文字Entity群</param>
        /// <param name="jointTextEntities">作った継手文字Entity群</param>
        /// <param name="measureEntities">作った寸法Entity群</param>
        private void AdjustStandardScale(DbEntities routeTextEntities, DbEntities jointTextEntities, DbEntities measureEntities)
        {
            // Only a setting equal to the default -1 triggers the adjustment. Any other value,
            // including 0, leaves the scales set at creation untouched. Null sets, which callers
            // pass when an option is off, are skipped.
            string numberStandardScaleKey = "StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale";
            double numberStandardScale = Application.Settings.GetDouble(numberStandardScaleKey, -1);
            string textStandardScaleKey = "StaticSettings.Drawing.FabricateDuctChart.TextStandardScale";
            double textStandardScale = Application.Settings.GetDouble(textStandardScaleKey, -1);
            string measureStandardScaleKey = "StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale";
            double measureStandardScale = Application.Settings.GetDouble(measureStandardScaleKey, -1);

            // 尺度が設定されていなければ、描画面の変換尺度の逆数を設定する
            if (routeTextEntities != null && numberStandardScale == -1)
            {
                foreach (var dbEntity in routeTextEntities.Values)
                {
                    var entity = dbEntity as Text;
                    if (entity == null)
                    {
                        continue;
                    }

                    // Each entity gets the reciprocal of its drawing surface's transform scale;
                    // for example, 0.02 gives 50. Without a surface, or with a scale of 0, it
                    // falls back to 1.
                    if (entity.OwnerDrawingSurface != null && 0 != entity.OwnerDrawingSurface.TransformScale)
                    {
                        entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        entity.StandardScale = 1;
                    }
                }
            }

            if (jointTextEntities != null && textStandardScale == -1)
            {
                foreach (var dbEntity in jointTextEntities.Values)
                {
                    var entity = dbEntity as Text;
                    if (entity == null)
                    {
                        continue;
                    }

                    if (entity.OwnerDrawingSurface != null && 0 != entity.OwnerDrawingSurface.TransformScale)
                    {
                        entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        entity.StandardScale = 1;
                    }
                }
            }

            if (measureEntities != null && measureStandardScale == -1)
            {
                foreach (var dbEntity in measureEntities.Values)
                {
                    var entity = dbEntity as ValleLia.Entities.General.Measure;
                    if (entity == null)
                    {
                        continue;
                    }

                    if (entity.OwnerDrawingSurface != null && 0 != entity.OwnerDrawingSurface.TransformScale)
                    {
                        entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        entity.StandardScale = 1;
                    }
                }
            }
        }

        /// <summary>
        /// テンプレートのビューポート群を取得する
        /// </summary>
        /// <param name="layout">レイアウトの種類</param>
        /// <param name="index">何枚目か</param>
        /// <returns>ビューポート群</returns>
        private List<Viewport> GetTemplateViewports(Layout layout, int index)
        {
            List<Viewport> viewports = new List<Viewport>();
            // Slot index 0 maps to "Template1" and index 2 to "Template3". Every viewport on the
            // layout with that exact name is returned, so one slot may hold several viewports.
            string viewportName = "Template" + (index + 1);

            var viewportEntities = this.FindEntities(new FindViewports(layout.ID));
            foreach (var entity in viewportEntities)
            {
                Viewport viewport = entity as Viewport;
                if (viewport == null)
                {
                    continue;
                }
                if (viewport.Name == viewportName)
                {
                    viewports.Add(viewport);
                }
            }
            return viewports;
        }

        /// <summary>
        /// テンプレートのビューポートを削除する
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="index">何枚目か</param>
        private void DeleteTemplateViewports(Layout layout, int index)
        {
            foreach (var viewport in GetTemplateViewports(layout, index))
            {
                // Deletes every viewport on that layout still carrying the slot's template name.
                viewport.Delete();
            }
        }

        /// <summary>
        /// ビューポートをEntityに合わせる
        /// </summary>
        /// <param name="viewports">ビューポート</param>
        /// <param name="entities">Entity</param>
        private void FitViewports(List<Viewport> viewports, DbEntities entities)
        {
            foreach (var viewportEntity in viewports)
            {
                // The range is computed against the drawing's viewport object with the same ID and
                // applied to the viewport entity. When GetFitRange finds no range, the viewport
                // keeps its view.
                var viewport = this.Viewports[viewportEntity.ID];
                System.Drawing.RectangleF range = new System.Drawing.RectangleF();
                if (this.GetFitRange(entities, viewport, ref range))
                {
                    viewportEntity.Fit(range, 0.1, true);
                }
            }
        }

        /// <summary>
        /// 系統ごとの継手群
        /// </summary>
        /// <param name="systematicPipeForSpiralDuct">系統配管</param>
        /// <param name="joints">継手群</param>
        /// <param name="counts">継手個数</param>
        private void AggregateJoints(YSystematicPipeForSpiralDuct systematicPipeForSpiralDuct, List<YFabricateJointForSpiralDuct> joints, List<int> counts)
        {
            // Collects the before and next joints with their follow and over joints, skipping ID 0
            // and joints hidden from the unit chart. The joints are then grouped by
            // FabricateSpiralDuctUnit.IsEquals into the parallel joints and counts lists. No
            // de-duplication by ID happens here.
            YFabricateDataForSpiralDuct data = systematicPipeForSpiralDuct.DataForSpiralDcut;
            List<YFabricateJointForSpiralDuct> conditionForJointUnits = new List<YFabricateJointForSpiralDuct>();

            if (data.BeforeJointForSpiralDuct != null)
            {
                // 前の継手
                if (data.BeforeJointForSpiralDuct.ID != 0 && !data.BeforeJointForSpiralDuct.HideUnitChart)
                {
                    conditionForJointUnits.Add(data.BeforeJointForSpiralDuct);
                }

                // 後続の継手
                if (data.BeforeJointForSpiralDuct.FollowJoints != null)
                {
                    foreach (var joint2 in data.BeforeJointForSpiralDuct.FollowJoints)
                    {
                        if (joint2.ID != 0 && !joint2.HideUnitChart)
                        {
                            var fJoint = joint2 as YFabricateJointForSpiralDuct;
                            if (fJoint != null)
                            {
                                conditionForJointUnits.Add(fJoint);
                            }
                        }
                    }
                }

                // 乗越し継手
                if (data.BeforeJointForSpiralDuct.OverJoints != null)
                {
                    foreach (var joint2 in data.BeforeJointForSpiralDuct.OverJoints)
                    {
                        if (joint2.ID != 0 && !joint2.HideUnitChart)
                        {
                            var fJoint = joint2 as YFabricateJointForSpiralDuct;
                            if (fJoint != null)
                            {
                                conditionForJointUnits.Add(fJoint);
                            }
                        }
                    }
                }
            }

            if (data.NextJointForSpiralDuct != null)
            {
                // 次の継手
                if (data.NextJointForSpiralDuct.ID != 0 && !data.NextJointForSpiralDuct.HideUnitChart)
                {
                    conditionForJointUnits.Add(data.NextJointForSpiralDuct);
                }

                // 後続の継手
                if (data.NextJointForSpiralDuct.FollowJoints != null)
                {
                    foreach (var joint2 in data.NextJointForSpiralDuct.FollowJoints)
                    {
                        if (joint2.ID != 0 && !joint2.HideUnitChart)
                        {
                            var fJoint = joint2 as YFabricateJointForSpiralDuct;
                            if (fJoint != null)
                            {
                                conditionForJointUnits.Add(fJoint);
                            }
                        }
                    }
                }

                // 乗越し継手
                if (data.NextJointForSpiralDuct.OverJoints != null)
                {
                    foreach (var overJoint in data.NextJointForSpiralDuct.OverJoints)
                    {
                        if (overJoint.ID != 0 && !overJoint.HideUnitChart)
                        {
                            var fJoint = overJoint as YFabricateJointForSpiralDuct;
                            if (fJoint != null)
                            {
                                conditionForJointUnits.Add(fJoint);
                            }
                        }
                    }
                }
            }

            // 集計する
            foreach (var nextJoint in conditionForJointUnits)
            {
                // 同じ継手を探す
                int position = 0;
                // Linear search for an equal unit; the first joint with that unit represents the
                // row. Example: collected in the order elbow E1, tee T, elbow E2, with E1 and E2
                // having equal units, they give joints [E1, T] and counts [2, 1].
                while (position < joints.Count && !joints[position].FabricateSpiralDuctUnit.IsEquals(nextJoint.FabricateSpiralDuctUnit))
                {
                    ++position;
                }

                if (position < joints.Count)
                {
                    // 数える
                    int count = counts[position] + 1;
                    counts[position] = count;
                }
                else
                {
                    // 同じ継手がない場合は新規に加える
                    joints.Add(nextJoint);
                    counts.Add(1);
                }
            }
        }

        /// <summary>
        /// 枝付き系統ごとの継手群
        /// </summary>
        /// <param name="systematicPipeForSpiralDuct">枝付き系統配管</param>
        /// <param name="joints">継手群</param>
        /// <param name="counts">継手個数</param>
        /// <param name="configuredIDList">すでに計上したID群</param>
        private void AggregateJointsWithSubCode(YSystematicPipeForSpiralDuct systematicPipeForSpiralDuct, List<YFabricateJointForSpiralDuct> joints, List<int> counts, List<uint> configuredIDList)
        {
            // Same collection and grouping as AggregateJoints, repeated for every data entry of
            // the pipe group. configuredIDList skips any joint ID already counted, so a joint
            // shared by two data entries or two pipes of the systematic is counted once.
            foreach (var data in systematicPipeForSpiralDuct.IDs.Values)
            {
                var data2 = data as YFabricateDataForSpiralDuct;
                if (data2 == null)
                {
                    continue;
                }

                List<YFabricateJointForSpiralDuct> conditionForJoints = new List<YFabricateJointForSpiralDuct>();

                //------------------------------------------------
                // 継手を控える
                //------------------------------------------------
                if (data2.BeforeJointForSpiralDuct != null)
                {
                    // 前の継手
                    if (data2.BeforeJointForSpiralDuct.ID != 0 && !data2.BeforeJointForSpiralDuct.HideUnitChart)
                    {
                        conditionForJoints.Add(data2.BeforeJointForSpiralDuct);
                    }

                    // 後続の継手
                    if (data2.BeforeJointForSpiralDuct.FollowJoints != null)
                    {
                        foreach (var joint in data2.BeforeJointForSpiralDuct.FollowJoints)
                        {
                            if (joint.ID != 0 && !joint.HideUnitChart)
                            {
                                var fJoint = joint as YFabricateJointForSpiralDuct;
                                if (fJoint != null)
                                {
                                    conditionForJoints.Add(fJoint);
                                }
                            }
                        }
                    }

                    // 乗越し継手
                    if (data2.BeforeJointForSpiralDuct.OverJoints != null)
                    {
                        foreach (var joint in data2.BeforeJointForSpiralDuct.OverJoints)
                        {
                            if (joint.ID != 0 && !joint.HideUnitChart)
                            {
                                var fJoint = joint as YFabricateJointForSpiralDuct;
                                if (fJoint != null)
                                {
                                    conditionForJoints.Add(fJoint);
                                }
                            }
                        }
                    }
                }
                if (data2.NextJointForSpiralDuct != null)
                {
                    // 次の継手
                    if (data2.NextJointForSpiralDuct.ID != 0 && !data2.NextJointForSpiralDuct.HideUnitChart)
                    {
                        conditionForJoints.Add(data2.NextJointForSpiralDuct);
                    }

                    // 後続の継手
                    if (data2.NextJointForSpiralDuct.FollowJoints != null)
                    {
                        foreach (var joint in data2.NextJointForSpiralDuct.FollowJoints)
                        {
                            if (joint.ID != 0 && !joint.HideUnitChart)
                            {
                                var fJoint = joint as YFabricateJointForSpiralDuct;
                                if (fJoint != null)
                                {
                                    conditionForJoints.Add(fJoint);
                                }
                            }
                        }
                    }

                    // 乗越し継手
                    if (data2.NextJointForSpiralDuct.OverJoints != null)
                    {
                        foreach (var joint in data2.NextJointForSpiralDuct.OverJoints)
                        {
                            if (joint.ID != 0 && !joint.HideUnitChart)
                            {
                                var fJoint = joint as YFabricateJointForSpiralDuct;
                                if (fJoint != null)
                                {
                                    conditionForJoints.Add(fJoint);
                                }
                            }
                        }
                    }
                }

                // 集計する
                foreach (var nextJoint in conditionForJoints)
                {
                    if (!configuredIDList.Contains(nextJoint.ID))
                    {
                        configuredIDList.Add(nextJoint.ID); // この継手は計上した
                    }
                    else
                    {
                        continue; // 計上済みの継手は処理しない
                    }

                    // 同じ継手を探す
                    int position = 0;
                    while (position < joints.Count && !joints[position].FabricateSpiralDuctUnit.IsEquals(nextJoint.FabricateSpiralDuctUnit))
                    {
                        ++position;
                    }

                    if (position < joints.Count)
                    {
                        int count = counts[position] + 1;
                        counts[position] = count;
                    }
                    else
                    {
                        // 同じ継手がない場合は新規に加える
                        joints.Add(nextJoint);
                        counts.Add(1);
                    }
                }
            }
        }

        /// <summary>
        /// 図面に文字を入れる
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="index">何枚目か</param>
        /// <param name="settings">設定</param>
        /// <param name="systematicName">系統名</param>
        /// <param name="note">備考</param>
        /// <param name="unitCount">重複数</param>
        /// <param name="pipe">配管本体</param>
        /// <param name="joints">継手群</param>
        /// <param name="counts">継手個数群</param>
        /// <param name="start">開始の位置</param>
        /// <returns>作成した行数</returns>
        private int SetTexts(Layout layout, int index, SettingsProvider settings, string systematicName, string note, int unitCount, YFabricatePipeForSpiralDuct pipe, List<YFabricateJointForSpiralDuct> joints, List<int> counts, int start)
        {
            // 1図面あたりの行数
            string unitRowBlockName = "UnitChartBlockRowCount";
            // Rows per chart and row height come from the current drawing's settings, with 0 and 6
            // when unset. The document name and "***" values come from the loaded file's settings
            // passed in.
            int unitRowBlockCount = this.Settings.GetInt32(unitRowBlockName, 0);

            // 一行の高さ
            string unitRowHeightName = "UnitChartRowHeight";
            double unitRowHeight = this.Settings.GetDouble(unitRowHeightName, 6);

            // 桁数
            string lengthDigitsName = "Fabricate.SpiralDuct.Length.Digits";
            // A nonzero digits setting switches lengths from whole numbers to one decimal. 1234.56
            // prints as "1,235" with "#,##0" and as "1,234.6" with "#,##0.0".
            int lengthThresholdDigits = Application.Settings.GetInt32(lengthDigitsName, 0);

            // 図面の番号
            string subTurn = "";
            // Slot 0 uses unsuffixed markers, and slot i uses the suffix i + 1; slot 2 matches
            // "**系統名3", "**No3" and so on.
            if (index != 0)
            {
                int number = index + 1;
                subTurn = number.ToString();
            }

            string sizeFormat;
            if (lengthThresholdDigits == 0)
            {
                sizeFormat = "#,##0";
            }
            else
            {
                sizeFormat = "#,##0.0";
            }

            // 配管名
            string pipeName = null;
            if (pipe != null && !string.IsNullOrEmpty(pipe.Name))
            {
                pipeName = pipe.Name;
            }

            // 継手名
            string jointName = null;
            // The header joint name is taken from the row where this chart starts, when that row
            // is a joint row.
            if (start < joints.Count && !string.IsNullOrEmpty(joints[start].JointName))
            {
                jointName = joints[start].JointName;
            }

            ////////////////////////////////////////////////////////////////////////////////////
            // レイアウトから埋込用の文字を検出する
            List<Text> formatEntities = new List<Text>();
            // Scans every text on the layout. Header markers are replaced in place, row markers
            // for this slot are collected as row templates, and other markers are looked up as
            // settings.
            var texts = this.FindEntities(new FindTexts(layout.ID));
            foreach (var entity in texts)
            {
                Text text = entity as Text;
                if (text == null)
                {
                    continue;
                }

                // 判定情報
                string stringFormat = text.StringFormat;
                if (string.IsNullOrEmpty(stringFormat))
                {
                    continue;
                }
                if (!stringFormat.StartsWith("**") && !stringFormat.StartsWith("***"))
                {
                    continue;
                }

                //-------------------------
                // 文字を置き換える
                //--------------------------

                // 日付
                if (stringFormat == "**日付")
                {
                    text.StringFormat = DateTime.Today.ToString("yyyy年M月d日");
                }
                // 図面名称
                else if (stringFormat == "**図面名")
                {
                    text.StringFormat = settings.GetString("UnitChartSpiralDuct.DocumentName", "");
                }
                // 系統名称
                else if (stringFormat == "**系統名" + subTurn)
                {
                    text.StringFormat = systematicName;
                }
                // 管材
                else if (stringFormat == "**管材" && pipeName != null)
                {
                    text.StringFormat = pipeName;
                }
                // 継手
                else if (stringFormat == "**継手" && jointName != null)
                {
                    text.StringFormat = jointName;
                }
                // 重複数
                else if (stringFormat == "**重複数" + subTurn && 2 <= unitCount)
                {
                    // The overlap marker is filled only for two or more units, for example "×3".
                    // For a single unit it stays in place and is deleted with the other leftover
                    // markers.
                    text.StringFormat = "×" + unitCount;
                }
                // No
                else if (stringFormat == "**No" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 単品名称
                else if (stringFormat == "**単品名" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 仕様寸法
                else if (stringFormat == "**仕様・寸法" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 略号
                else if (stringFormat == "**略号" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // サイズ
                else if (stringFormat == "**サイズ" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 長さ
                else if (stringFormat == "**長さ" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 個数
                else if (stringFormat == "**個数" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 板厚
                else if (stringFormat == "**板厚" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 備考
                else if (stringFormat == "**備考" + subTurn)
                {
                    formatEntities.Add(text);
                }
                else
                {
                    // 設定項目があれば置き換える
                    string key = "UnitChartSpiralDuct." + stringFormat.Substring("***".Length);
                    // For a "***" marker the key drops the three asterisks, so "***Project" looks
                    // up "UnitChartSpiralDuct.Project". A marker with no such key stays as it is
                    // until DeleteFormatText removes it.
                    if (settings.ContainsKey(key))
                    {
                        string defaultNote = "";
                        text.StringFormat = settings.GetString(key, defaultNote);
                    }
                }
            }
            ////////////////////////////////////////////////////////////////////////////////////


            // 継手の行を作る
            int repetitionCount = 0; // 作成した行数
            {
                // Joint rows start at start and stop at the last joint or at the chart's row
                // limit. Each row copies every row template and shifts it down by row number × row
                // height; the third row (number 2) with height 6 moves down 12.
                int jointPosition = start; // 継手の位置
                while (jointPosition < joints.Count)
                {
                    int positionY = 0;
                    while (positionY < formatEntities.Count)
                    {
                        // Textを作る
                        Text newText = (Text)this.CreateEntity(formatEntities[positionY]);

                        // 行の位置に移動する
                        double adjustmentMagnification = (double)repetitionCount * unitRowHeight;
                        var textPosition = newText.BasePoint;
                        textPosition.Y -= adjustmentMagnification;
                        newText.BasePoint = textPosition;

                        // 埋める
                        var stringFormat = newText.StringFormat;

                        // 単品名
                        if (stringFormat == "**単品名" + subTurn)
                        {
                            // In joint rows the No, length and note cells are not filled. Those
                            // copies keep their markers and are later removed by DeleteFormatText,
                            // so the cells end up blank.
                            newText.StringFormat = joints[jointPosition].JointName;
                        }
                        // 仕様・寸法
                        else if (stringFormat == "**仕様・寸法" + subTurn)
                        {
                            newText.StringFormat = joints[jointPosition].Code;
                        }
                        // 略号
                        else if (stringFormat == "**略号" + subTurn)
                        {
                            newText.StringFormat = joints[jointPosition].Code;
                        }
                        // サイズ
                        else if (stringFormat == "**サイズ" + subTurn)
                        {
                            newText.StringFormat = joints[jointPosition].SizeWithUnit;
                        }
                        // 個数
                        else if (stringFormat == "**個数" + subTurn)
                        {
                            // The count is the number of equal joint units that AggregateJoints
                            // grouped into this row.
                            newText.StringFormat = counts[jointPosition].ToString();
                        }
                        // 板厚
                        else if (stringFormat == "**板厚" + subTurn)
                        {
                            string numberText;
                            // A negative thickness leaves the cell empty; otherwise one decimal is
                            // printed, for example "0.5".
                            if (joints[jointPosition].Thickness >= 0)
                            {
                                numberText = joints[jointPosition].Thickness.ToString("0.0");
                            }
                            else
                            {
                                numberText = "";
                            }
                            newText.StringFormat = numberText;
                        }

                        ++positionY;
                    }

                    // 次の行
                    ++repetitionCount;
                    // With UnitChartBlockRowCount unset (0), one joint row is still written before
                    // this check stops the loop, and the pipe row is never added. The academic
                    // option stops after three rows.
                    if (unitRowBlockCount <= repetitionCount || (Application.Info.AcademicOption && 2 < repetitionCount))
                    {
                        break;
                    }

                    // 次の継手
                    ++jointPosition;
                }
            }

            // アカデミックオプション用設定
            if (Application.Info.AcademicOption && 2 < repetitionCount)
            {
                // Once three academic rows exist, the pipe row is not added.
                return repetitionCount;
            }

            // 管の行を作る
            if (pipe != null && repetitionCount < unitRowBlockCount)
            {
                // The pipe row is added only when room is left on the chart. Its number is read
                // from the pipe's entity in this drawing and stays empty if the ID does not
                // resolve to a FacilityEntity.
                FacilityEntity fEntity = this.FindEntity(pipe.ID) as FacilityEntity;
                string No = string.Empty;
                if (fEntity != null)
                {
                    short systematicNumber = fEntity.get_SystematicNumber(NumberingTypeFlag.None);
                    No = systematicNumber.ToString();
                }

                // Textを作る
                int positionY = 0;
                while (positionY < formatEntities.Count)
                {
                    var newText = (Text)this.CreateEntity(formatEntities[positionY]);

                    // 行の位置に移動する
                    double adjustmentMagnification = (double)repetitionCount * unitRowHeight;

                    var textPosition = newText.BasePoint;
                    textPosition.Y -= adjustmentMagnification;
                    newText.BasePoint = textPosition;

                    // 文字によって入れる
                    var stringFormat = newText.StringFormat;

                    if (stringFormat == "**No" + subTurn)
                    {
                        newText.StringFormat = No;
                    }
                    // 単品名
                    else if (stringFormat == "**単品名" + subTurn)
                    {
                        newText.StringFormat = pipe.Name;
                    }
                    // 仕様寸法
                    else if (stringFormat == "**仕様・寸法" + subTurn)
                    {
                        // アカデミックオプション
                        if (Application.Info.AcademicOption)
                        {
                            // The academic option masks both the specification cell and the length
                            // cell.
                            newText.StringFormat = "×××";
                        }
                        else
                        {
                            newText.StringFormat = pipe.LengthRealLines.ToString(sizeFormat);
                        }
                    }
                    // 略号
                    else if (stringFormat == "**略号" + subTurn)
                    {
                        newText.StringFormat = pipe.Code;
                    }
                    // サイズ
                    else if (stringFormat == "**サイズ" + subTurn)
                    {
                        newText.StringFormat = pipe.SizeWithUnit;
                    }
                    // 長さ
                    else if (stringFormat == "**長さ" + subTurn)
                    {
                        // アカデミックオプション
                        if (Application.Info.AcademicOption)
                        {
                            newText.StringFormat = "×××";
                        }
                        else
                        {
                            newText.StringFormat = pipe.LengthRealLines.ToString(sizeFormat);
                        }
                    }
                    // 個数
                    else if (stringFormat == "**個数" + subTurn)
                    {
                        // The pipe row always shows a count of 1; overlap across systematics is
                        // shown in the header's overlap text instead.
                        newText.StringFormat = "1";
                    }
                    // 板厚
                    else if (stringFormat == "**板厚" + subTurn)
                    {
                        newText.StringFormat = pipe.Thickness.ToString("0.0");
                    }
                    // 備考
                    else if (stringFormat == "**備考" + subTurn)
                    {
                        newText.StringFormat = note;
                    }

                    ++positionY;
                }
                ++repetitionCount;
            }

            // Returns the number of rows written on this chart, which the caller adds to its
            // running start row.
            return repetitionCount;
        }

        /// <summary>
        /// 図面に文字を入れる(枝番号付き)
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="index">何枚目か</param>
        /// <param name="settings">設定</param>
        /// <param name="systematicName">系統名</param>
        /// <param name="unitCount">重複数</param>
        /// <param name="sPipes">スパイラルダクトの配管群</param>
        /// <param name="joints">継手群</param>
        /// <param name="counts">継手個数群</param>
        /// <param name="start">開始の位置</param>
        /// <returns>作成した行数</returns>
        private int SetTextsWithSubCode(Layout layout, int index, SettingsProvider settings, string systematicName, int unitCount, List<YSystematicPipeForSpiralDuct> sPipes, List<YFabricateJointForSpiralDuct> joints, List<int> counts, int start)
        {
            // 1図面あたりの行数
            string unitRowBlockName = "UnitChartBlockRowCount";
            // Uses the same settings, markers and joint rows as SetTexts. The difference is the
            // pipe rows: one per numbered pipe, following the joint rows across as many charts as
            // needed.
            int unitRowBlockCount = this.Settings.GetInt32(unitRowBlockName, 0);

            // 一行の高さ
            string unitRowHeightName = "UnitChartRowHeight";
            double unitRowHeight = this.Settings.GetDouble(unitRowHeightName, 6);

            // 桁数
            string lengthDigitsName = "Fabricate.SpiralDuct.Length.Digits";
            int lengthThresholdDigits = Application.Settings.GetInt32(lengthDigitsName, 0);

            // 図面の番号
            string subTurn = "";
            if (index != 0)
            {
                int number = index + 1;
                subTurn = number.ToString();
            }

            string sizeFormat;
            if (lengthThresholdDigits == 0)
            {
                sizeFormat = "#,##0";
            }
            else
            {
                sizeFormat = "#,##0.0";
            }

            // 配管名
            string pipeName = null;
            if (start < sPipes.Count && !string.IsNullOrEmpty(sPipes[start].Data.Pipe.Name))
            {
                pipeName = sPipes[start].Data.Pipe.Name;
            }

            // 継手名
            string jointName = null;
            if (start < joints.Count && !string.IsNullOrEmpty(joints[start].JointName))
            {
                jointName = joints[start].JointName;
            }

            ////////////////////////////////////////////////////////////////////////////////////
            // レイアウトから埋込用の文字を検出する
            List<Text> formatEntities = new List<Text>();
            var texts = this.FindEntities(new FindTexts(layout.ID));
            foreach (var entity in texts)
            {
                Text text = entity as Text;
                if (text == null)
                {
                    continue;
                }

                // 判定情報
                string stringFormat = text.StringFormat;
                if (string.IsNullOrEmpty(stringFormat))
                {
                    continue;
                }
                if (!stringFormat.StartsWith("**") && !stringFormat.StartsWith("***"))
                {
                    continue;
                }

                //-------------------------
                // 文字を置き換える
                //--------------------------

                // 日付
                if (stringFormat == "**日付")
                {
                    text.StringFormat = DateTime.Today.ToString("yyyy年M月d日");
                }
                // 図面名称
                else if (stringFormat == "**図面名")
                {
                    text.StringFormat = settings.GetString("UnitChartSpiralDuct.DocumentName", "");
                }
                // 系統名称
                else if (stringFormat == "**系統名" + subTurn)
                {
                    text.StringFormat = systematicName;
                }
                // 管材
                else if (stringFormat == "**管材" && pipeName != null)
                {
                    text.StringFormat = pipeName;
                }
                // 継手
                else if (stringFormat == "**継手" && jointName != null)
                {
                    text.StringFormat = jointName;
                }
                // 重複数
                else if (stringFormat == "**重複数" + subTurn && 2 <= unitCount)
                {
                    text.StringFormat = "×" + unitCount;
                }
                // No
                else if (stringFormat == "**No" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 単品名称
                else if (stringFormat == "**単品名" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 仕様寸法
                else if (stringFormat == "**仕様・寸法" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 略号
                else if (stringFormat == "**略号" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // サイズ
                else if (stringFormat == "**サイズ" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 長さ
                else if (stringFormat == "**長さ" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 個数
                else if (stringFormat == "**個数" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 板厚
                else if (stringFormat == "**板厚" + subTurn)
                {
                    formatEntities.Add(text);
                }
                // 備考
                else if (stringFormat == "**備考" + subTurn)
                {
                    formatEntities.Add(text);
                }
                else
                {
                    // 設定項目があれば置き換える
                    string key = "UnitChartSpiralDuct." + stringFormat.Substring("***".Length);
                    if (settings.ContainsKey(key))
                    {
                        string defaultNote = "";
                        text.StringFormat = settings.GetString(key, defaultNote);
                    }
                }
            }
            ////////////////////////////////////////////////////////////////////////////////////


            // 継手の行を作る
            int repetitionCount = 0; // 作成した行数
            {
                int jointPosition = start; // 継手の位置
                while (jointPosition < joints.Count)
                {
                    int positionY = 0;
                    while (positionY < formatEntities.Count)
                    {
                        // Textを作る
                        Text newText = (Text)this.CreateEntity(formatEntities[positionY]);

                        // 行の位置に移動する
                        double adjustmentMagnification = (double)repetitionCount * unitRowHeight;
                        var textPosition = newText.BasePoint;
                        textPosition.Y -= adjustmentMagnification;
                        newText.BasePoint = textPosition;

                        // 埋める
                        var stringFormat = newText.StringFormat;

                        // 単品名
                        if (stringFormat == "**単品名" + subTurn)
                        {
                            newText.StringFormat = joints[jointPosition].JointName;
                        }
                        // 仕様・寸法
                        else if (stringFormat == "**仕様・寸法" + subTurn)
                        {
                            newText.StringFormat = joints[jointPosition].Code;
                        }
                        // 略号
                        else if (stringFormat == "**略号" + subTurn)
                        {
                            newText.StringFormat = joints[jointPosition].Code;
                        }
                        // サイズ
                        else if (stringFormat == "**サイズ" + subTurn)
                        {
                            newText.StringFormat = joints[jointPosition].SizeWithUnit;
                        }
                        // 個数
                        else if (stringFormat == "**個数" + subTurn)
                        {
                            newText.StringFormat = counts[jointPosition].ToString();
                        }
                        // 板厚
                        else if (stringFormat == "**板厚" + subTurn)
                        {
                            string numberText;
                            if (joints[jointPosition].Thickness >= 0)
                            {
                                numberText = joints[jointPosition].Thickness.ToString("0.0");
                            }
                            else
                            {
                                numberText = "";
                            }
                            newText.StringFormat = numberText;
                        }

                        ++positionY;
                    }

                    // 次の行
                    ++repetitionCount;
                    if (unitRowBlockCount <= repetitionCount || (Application.Info.AcademicOption && 2 < repetitionCount))
                    {
                        break;
                    }

                    // 次の継手
                    ++jointPosition;
                }
            }

            // アカデミックオプション用設定
            if (Application.Info.AcademicOption && 2 < repetitionCount)
            {
                return repetitionCount;
            }

            // A chart already filled by joint rows returns before pipe rows are considered.
            if (unitRowBlockCount <= repetitionCount)
            {
                return repetitionCount;
            }

            // 管の行を作る
            int elbowPosition = repetitionCount + start - joints.Count;
            while (elbowPosition < sPipes.Count)
            {
                // 管を取得
                var sPipe = sPipes[elbowPosition];
                var pipe = sPipes[elbowPosition].Data.Pipe as YFabricatePipeForSpiralDuct;
                FacilityEntity fEntity = this.FindEntity(pipe.ID) as FacilityEntity;

                string No = string.Empty;
                if (fEntity != null)
                {
                    short systematicNumber = fEntity.get_SystematicNumber(NumberingTypeFlag.None);
                    No = systematicNumber.ToString();
                }

                if (pipe != null)
                {
                    // Textを作る
                    int positionY = 0;
                    while (positionY < formatEntities.Count)
                    {
                        var newText = (Text)this.CreateEntity(formatEntities[positionY]);

                        // 行の位置に移動する
                        double adjustmentMagnification = (double)repetitionCount * unitRowHeight;

                        var textPosition = newText.BasePoint;
                        textPosition.Y -= adjustmentMagnification;
                        newText.BasePoint = textPosition;

                        // 文字によって入れる
                        var stringFormat = newText.StringFormat;

                        if (stringFormat == "**No" + subTurn)
                        {
                            newText.StringFormat = No;
                        }
                        // 単品名
                        else if (stringFormat == "**単品名" + subTurn)
                        {
                            newText.StringFormat = pipe.Name;
                        }
                        // 仕様寸法
                        else if (stringFormat == "**仕様・寸法" + subTurn)
                        {
                            // アカデミックオプション
                            if (Application.Info.AcademicOption)
                            {
                                newText.StringFormat = "×××";
                            }
                            else
                            {
                                newText.StringFormat = pipe.LengthRealLines.ToString(sizeFormat);
                            }
                        }
                        // 略号
                        else if (stringFormat == "**略号" + subTurn)
                        {
                            newText.StringFormat = pipe.Code;
                        }
                        // サイズ
                        else if (stringFormat == "**サイズ" + subTurn)
                        {
                            newText.StringFormat = pipe.SizeWithUnit;
                        }
                        // 長さ
                        else if (stringFormat == "**長さ" + subTurn)
                        {
                            // アカデミックオプション
                            if (Application.Info.AcademicOption)
                            {
                                newText.StringFormat = "×××";
                            }
                            else
                            {
                                newText.StringFormat = pipe.LengthRealLines.ToString(sizeFormat);
                            }
                        }
                        // 個数
                        else if (stringFormat == "**個数" + subTurn)
                        {
                            // Each pipe row shows its own group's count and note.
                            int itemCount = sPipe.Count;
                            newText.StringFormat = itemCount.ToString();
                        }
                        // 板厚
                        else if (stringFormat == "**板厚" + subTurn)
                        {
                            newText.StringFormat = pipe.Thickness.ToString("0.0");
                        }
                        // 備考
                        else if (stringFormat == "**備考" + subTurn)
                        {
                            newText.StringFormat = sPipe.Note;
                        }

                        ++positionY;
                    }
                    ++repetitionCount;

                    // The same row limit as for the joint rows ends this chart.
                    if (unitRowBlockCount <= repetitionCount || (Application.Info.AcademicOption && 2 < repetitionCount))
                    {
                        break;
                    }
                }

                // 次の管
                ++elbowPosition;
            }

            return repetitionCount;
        }

        /// <summary>
        /// 埋込用の文字要素を削除する
        /// </summary>
        /// <param name="layout">レイアウト</param>
        private void DeleteFormatText(Layout layout)
        {
            // Deletes every text on the layout whose StringFormat starts with "**" (which includes
            // "***") or is empty; a null StringFormat is kept. This removes at once the row
            // templates, the unfilled row copies and the unmatched header markers of every slot.
            var texts = this.FindEntities(new FindTexts(layout.ID));
            foreach (var entity in texts)
            {
                Text text = entity as Text;
                if (text == null)
                {
                    continue;
                }

                if (text.StringFormat == null)
                {
                    continue; // 設定なし
                }
                if (!string.IsNullOrEmpty(text.StringFormat))
                {
                    string framePrefix = "**";
                    string para = "***";
                    if (!text.StringFormat.StartsWith(framePrefix) && !text.StringFormat.StartsWith(para))
                    {
                        continue; //埋込用の記述ではない
                    }
                }
                text.Delete();
            }
        }

        /// <summary>
        /// テキスト書式を読み込む
        /// </summary>
        /// <param name="key">設定のキー</param>
        /// <param name="defaultIndexKey">既定の書式の番号のキー</param>
        /// <returns>テキスト書式</returns>
        private TextFormatSetting LoadTextFormatSetting(string key, string defaultIndexKey)
        {
            TextFormatSetting setting = new TextFormatSetting();
            // The command-specific prefix is tried first. If it does not load, the index stored
            // under defaultIndexKey (0 when missing) selects a default set; for example, index 2
            // loads from "Default.TextFormatSettings.2.".
            if (!setting.Load(key, Application.Settings))
            {
                // 既定の書式を読み込む
                int defaultIndex = Application.Settings.GetInt32(defaultIndexKey, 0);
                setting.Load("Default.TextFormatSettings." + defaultIndex + ".", Application.Settings);
            }
            return setting;
        }

        /// <summary>
        /// 寸法スタイルを読み込む
        /// </summary>
        /// <param name="key">設定のキー</param>
        /// <param name="defaultIndexKey">既定のスタイルの番号のキー</param>
        /// <returns>寸法スタイル</returns>
        private MeasureStyleSetting LoadMeasureStyleSetting(string key, string defaultIndexKey)
        {
            MeasureStyleSetting setting = new MeasureStyleSetting();
            // Same fallback as for text formats, using the "Default.MeasureStyleSettings." prefix
            // with the stored index.
            if (!setting.Load(key, Application.Settings))
            {
                // 既定のスタイルを読み込む
                int defaultIndex = Application.Settings.GetInt32(defaultIndexKey, 0);
                setting.Load("Default.MeasureStyleSettings." + defaultIndex + ".", Application.Settings);
            }
            return setting;
        }

        /// <summary>
        /// PartsSubSetを作成する(同じ名前があればそれを使う)
        /// </summary>
        /// <param name="entities">読み込んだPartsSubSet群</param>
        /// <param name="replacedInfo">リプレイス情報</param>
        /// <param name="replacedCustomPatternNo">パターンNoのリプレイス情報</param>
        private void CreateFacilityPartsSubSet(DbEntities entities, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo)
        {
            // The existing sets are read once, before the loop. Each loaded set therefore maps to
            // the first existing set with its name, and two loaded sets sharing a name new to the
            // drawing are both created.
            DbEntities existingPartsSubSets = this.FindEntities(typeof(PartsSubSet));
            foreach (DbEntity dbEntity in entities.Values)
            {
                var partsSubSet = dbEntity as PartsSubSet;
                if (partsSubSet == null)
                {
                    continue;
                }

                // 同じ名前のPartsSubSetを探す
                DbEntity newEntity = null;
                foreach (DbEntity existingEntity in existingPartsSubSets.Values)
                {
                    var existingPartsSubSet = existingEntity as PartsSubSet;
                    if (existingPartsSubSet.Name == partsSubSet.Name)
                    {
                        newEntity = existingPartsSubSet;
                        break;
                    }
                }

                // なければ作る
                if (newEntity == null)
                {
                    newEntity = this.CreateEntity(partsSubSet);
                    // A newly created set gets its pattern numbers remapped; a reused existing set
                    // keeps its own.
                    newEntity.ReplacedPatternNo(replacedCustomPatternNo);
                    if (newEntity == null)
                    {
                        continue;
                    }
                }

                // The old ID maps to the reused or new ID, so references in the merged entities
                // point to it.
                replacedInfo.SetNewID(partsSubSet.ID, newEntity.ID);
            }
        }

        /// <summary>
        /// 使われていないレイヤのファイル名を取得する
        /// </summary>
        /// <param name="path">図面のパス</param>
        /// <returns>レイヤのファイル名</returns>
        private string GetLayerFileName(string path)
        {
            // Starts from the loaded file's name with its extension. While a name is in use,
            // numbered names are tried: with "UnitChartSpiralDuct.reb" taken, the next candidate
            // is "UnitChartSpiralDuct(2)", then "(3)" and so on.
            string fileName = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            string layerFileName = fileName + extension;

            int number = 1;
            while (this.Layers.IsUsedFileName(layerFileName))
            {
                ++number;
                layerFileName = fileName + "(" + number + ")";
            }
            return layerFileName;
        }
        #endregion

        #region 内部クラス

        /// <summary>
        /// レイアウトにあるEntityを探す条件
        /// </summary>
        private class FindLayoutEntities : ValleLia.Databases.FindEntities
        {
            /// <summary>
            /// レイアウトID
            /// </summary>
            private uint layoutID;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="layoutID">レイアウトID</param>
            public FindLayoutEntities(uint layoutID)
            {
                this.layoutID = layoutID;
            }

            /// <summary>
            /// 対象か判定する
            /// </summary>
            /// <param name="entity">Entity</param>
            /// <returns>対象であればtrue</returns>
            public override bool IsEnable(DbEntity entity)
            {
                // Matches any CommonEntity on the given layout; CreateLayout uses this to collect
                // the template content to copy.
                var commonEntity = entity as CommonEntity;
                if (commonEntity == null)
                {
                    return false;
                }
                return commonEntity.LayoutID == this.layoutID;
            }
        }

        /// <summary>
        /// レイアウトにあるビューポートを探す条件
        /// </summary>
        private class FindViewports : ValleLia.Databases.FindEntities
        {
            /// <summary>
            /// レイアウトID
            /// </summary>
            private uint layoutID;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="layoutID">レイアウトID</param>
            public FindViewports(uint layoutID)
            {
                this.layoutID = layoutID;
            }

            /// <summary>
            /// 対象か判定する
            /// </summary>
            /// <param name="entity">Entity</param>
            /// <returns>対象であればtrue</returns>
            public override bool IsEnable(DbEntity entity)
            {
                // Viewports are matched by their LayoutID, so GetTemplateViewports sees only the
                // viewports on the layout it is given.
                var viewport = entity as Viewport;
                if (viewport == null)
                {
                    return false;
                }
                return viewport.LayoutID == this.layoutID;
            }
        }

        /// <summary>
        /// レイアウトにある文字を探す条件
        /// </summary>
        private class FindTexts : ValleLia.Databases.FindEntities
        {
            /// <summary>
            /// レイアウトID
            /// </summary>
            private uint layoutID;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="layoutID">レイアウトID</param>
            public FindTexts(uint layoutID)
            {
                this.layoutID = layoutID;
            }

            /// <summary>
            /// 対象か判定する
            /// </summary>
            /// <param name="entity">Entity</param>
            /// <returns>対象であればtrue</returns>
            public override bool IsEnable(DbEntity entity)
            {
                // Used for slot counting, placeholder scanning and placeholder deletion; only Text
                // entities on the layout match.
                var text = entity as Text;
                if (text == null)
                {
                    return false;
                }
                return text.LayoutID == this.layoutID;
            }
        }

        #endregion
    }
}
