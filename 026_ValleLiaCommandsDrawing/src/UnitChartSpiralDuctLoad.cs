/*
 * Generates unit-chart layouts for spiral-duct pipes. It pastes a saved composite drawing from the
 * temporary directory into the current drawing and reads its settings to learn which numbered
 * pipes to chart. For each such pipe it copies the "Template" layout, draws copies of the pipe and
 * its joints in the template viewports, and replaces "**"-prefixed placeholder texts with names,
 * counts and sizes. CreateUnitChart drives every step in a fixed order, and several charts can
 * share one layout through the "Template1", "Template2" viewport slots. The AutomaticDivisionDuct
 * drawing setting is switched off for the run and restored at the end, and the pasted source
 * entities are deleted again.
 */
namespace ValleLia.Commands.Drawing
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using Layer = ValleLia.Entities.Drawing.Layer;
    using Layout = ValleLia.Entities.Drawing.Layout;
    using Point = ValleLia.Math.Point;
    using Text = ValleLia.Entities.General.Text;
    using Viewport = ValleLia.Entities.Drawing.Viewport;

    /// <summary>
    /// OnInitialize reads the optional save flag, and OnStart runs the whole generation once
    /// through CreateUnitChart and ends the command.
    /// </summary>
    public class UnitChartSpiralDuctLoad : FabricateCommand
    {
        /// <summary>
        /// Set during OnInitialize. When true, the drawing is only marked as changed at the end of
        /// CreateUnitChart; otherwise the document is saved and purged.
        /// </summary>
        private bool noSave = false;

        #region 构造

        /// <summary>
        /// 初始化一个新的 <see cref="UnitChartSpiralDuctLoad"/> 类的对象实例。
        /// </summary>
        public UnitChartSpiralDuctLoad()
        {
        }

        #endregion //构造

        #region 函数

        /// <summary>
        /// Only args[1] is examined, and it must equal "NoSave" exactly, case included. With fewer
        /// than two arguments noSave keeps its false default. The method returns true for any
        /// input, so initialization never rejects the command.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if(2 <= args.Length) {
                noSave = (args[1] == "NoSave");
            }
            return true;
        }

        /// <summary>
        /// 开始执行命令。
        /// </summary>
        public override void OnStart()
        {
            // CreateUnitChart returns early without calling CommandEnd when the template layout or
            // the saved drawing is missing, so the call that follows ends the command on those
            // paths as well.
            this.CreateUnitChart();
            this.CommandEnd();
        }

        /// <summary>
        /// Order of work: find the template, merge the saved drawing, read the chart options from
        /// its settings, and gather systematics from the whole drawing. It then walks every
        /// numbered spiral-duct pipe listed in the saved drawing and builds one or more chart
        /// passes per pipe, or per group of equal pipes when overlap is on. Finally it cleans up,
        /// restores the setting and saves.
        /// </summary>
        private void CreateUnitChart()
        {
            // The template must exist before anything is loaded or changed, so a missing template
            // leaves the drawing untouched.
            Layout templateLayout = this.GetTemplateLayout();
            if(templateLayout == null) {
                Message.Error("未找到模板布局。布局名需要\"Template\"布局。");
                return;
            }
            // The file name is fixed inside the temporary directory. Its settings supply the chart
            // options read below, and its entities become the source that the charts copy from.
            string path = Directories.Temporary + "UnitChartSpiralDuct.reb";
            Database sourceDatabase = this.LoadDatabase(path);    //原始数据

            // MargeDatabase returns null when LoadDatabase returned null, whether the file is
            // missing or the load failed, so that case ends the command here.
            DbEntities sourceEntities = this.MargeDatabase(path, sourceDatabase);
            if(sourceEntities == null) {
                Message.Error("无法打开已保存的加工图图纸。");
                return;
            }
            // The current value is kept in a local so it can be written back after all charts are
            // built. The setting stays false for the whole run, including while entities are
            // copied.
            bool automaticDivisionDuct = this.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
            this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);

            #region 加载参数

            // 获得原始单元图表数量
            int templateChartCount = this.GetTemplateChartCount(templateLayout);

            // These four options switch pipe merging, numbered route labels, joint labels and the
            // length dimension on or off. Each one defaults to true when the saved drawing lacks
            // the key.
            bool overlap = sourceDatabase.Settings.GetBoolean("UnitChartSpiralDuct.Overlap", true);
            bool numberText = sourceDatabase.Settings.GetBoolean("UnitChartSpiralDuct.NumberText", true);
            bool joint = sourceDatabase.Settings.GetBoolean("UnitChartSpiralDuct.Joint", true);
            bool measure = sourceDatabase.Settings.GetBoolean("UnitChartSpiralDuct.Measure", true);
            // The pipes to chart are stored as a count followed by indexed keys,
            // "UnitChartSpiralDuct.Systematics.0", ".1" and so on. Each value has the
            // "name-number" form that is built for every pipe below. A missing indexed key adds
            // the empty string.
            HashSet<string> jointSystematics = new HashSet<string>();
            int jointSystematicCount = sourceDatabase.Settings.GetInt32("UnitChartSpiralDuct.Systematics.Count", 0);
            for(int i = 0; i < jointSystematicCount; ++i) {
                jointSystematics.Add(sourceDatabase.Settings.GetString("UnitChartSpiralDuct.Systematics." + i, ""));
            }
            #endregion //加载参数

            // Every entity of the current drawing, now including the merged ones, is added to the
            // collection while entity buffering is on.
            Systematics allSystematics = new Systematics(true);
            {
                this.BeginBufferingOfEntities();
                allSystematics.Add(this.FindEntities(), true);
                this.EndBufferingOfEntities();

                allSystematics.UpdateUnitChartHide();
                // When the drawing holds a SystematicOrder entity, its order is applied, and the
                // pipe loop below follows it. Without one, the collection's own order is kept.
                var systematicOrder = this.FindEntity(typeof(SystematicOrder)) as SystematicOrder; // 获取系统模型成果排列顺序。
                if(systematicOrder != null) {
                    allSystematics.Sort(systematicOrder.Order);
                }
            }

            // layout is the layout currently being filled; it stays null until the first chart is
            // made and is replaced whenever slot 0 comes round again.
            Layout layout = null;
            // The slot in the current layout that the next pass fills, counting from 0. It wraps
            // to 0 when the layout's slots are used up.
            int layoutCount = 0;                //布局应用数量
            // Names of pipes already charted, either on their own or merged into another pipe's
            // chart. Both the outer and the overlap loop skip these, so no pipe is charted twice.
            HashSet<string> targetSystematics = new HashSet<string>();  //配管系统名称
            // Only SystematicForSpiralDuct systematics and their SystematicPipeForSpiralDuct pipes
            // take part; all other kinds are skipped by the type checks.
            foreach(Systematic systematic in allSystematics.SystematicsDic.Values) {
                if(!(systematic is SystematicForSpiralDuct)) {
                    continue;
                }
                SystematicForSpiralDuct systematicForSpiralDuct = (SystematicForSpiralDuct)systematic;
                foreach(SystematicPipe systematicPipe in systematicForSpiralDuct.Pipes) {
                    if(!(systematicPipe is SystematicPipeForSpiralDuct)) {
                        continue;
                    }
                    SystematicPipeForSpiralDuct systematicPipeForSpiralDuct = (SystematicPipeForSpiralDuct)systematicPipe;

                    // The number is cast to ushort and a value of 0 skips the pipe. For a
                    // systematic named "A" and number 3, the key built next is "A-3", matching the
                    // form stored in the saved drawing.
                    ushort number = (ushort)systematicPipeForSpiralDuct.Number;
                    if(number <= 0) {
                        continue;
                    }
                    string systematicName = systematicForSpiralDuct.Name + "-" + number;

                    // 不在原始文件中
                    if(!jointSystematics.Contains(systematicName)) {
                        // Pipes not listed in the saved drawing's settings get no chart, even when
                        // they are numbered.
                        continue;
                    }

                    // This catches pipes that an earlier pipe's overlap pass already merged in, as
                    // well as repeats of the same name.
                    if(targetSystematics.Contains(systematicName)) {
                        continue;
                    }

                    // The list starts with this pipe and unitCount starts with its Count. The
                    // overlap pass appends equal pipes and adds their counts; for example, counts
                    // 2 and 3 give unitCount 5, which later appears as "×5".
                    List<string> systematicNames = new List<string>();
                    systematicNames.Add(systematicName);

                    int unitCount = systematicPipe.Count;

                    // 合并相同配管的场合
                    if(overlap) {
                        // The scan covers every systematic again, including those earlier in the
                        // order. Candidates must be numbered, listed, not yet charted and Equal to
                        // this pipe. Candidates already charted are excluded through
                        // targetSystematics.
                        foreach(Systematic systematic2 in allSystematics.SystematicsDic.Values) {
                            if(!(systematic2 is SystematicForSpiralDuct)) {
                                continue;
                            }
                            SystematicForSpiralDuct systematicForSpiralDuct2 = (SystematicForSpiralDuct)systematic2;

                            foreach(SystematicPipe systematicPipe2 in systematicForSpiralDuct2.Pipes) {
                                if(!(systematicPipe2 is SystematicPipeForSpiralDuct)) {
                                    continue;
                                }
                                SystematicPipeForSpiralDuct systematicPipeForSpiralDuct2 = (SystematicPipeForSpiralDuct)systematicPipe2;

                                ushort number2 = (ushort)systematicPipeForSpiralDuct2.Number;
                                if(number2 <= 0) {
                                    continue;
                                }
                                string systematicName2 = systematicForSpiralDuct2.Name + "-" + number2;

                                // 不在原始文件中
                                if(!jointSystematics.Contains(systematicName2)) {
                                    continue;
                                }

                                if(targetSystematics.Contains(systematicName2)) {
                                    continue;
                                }

                                // Without this reference check, the pipe would match itself
                                // through Equals and its own count would be added twice.
                                if(object.ReferenceEquals(systematicPipeForSpiralDuct2, systematicPipeForSpiralDuct)) {
                                    continue;
                                }

                                //如果接管一样
                                if(!systematicPipeForSpiralDuct2.Equals(systematicPipeForSpiralDuct)) {
                                    // Only pipes that Equals reports equal to the current one are
                                    // merged. Their names are appended and their counts summed.
                                    continue;
                                }

                                systematicNames.Add(systematicName2);
                                unitCount += systematicPipeForSpiralDuct2.Count;
                            }
                        }
                    }
                    // pipe is null when the pipe data is not a FabricatePipeForSpiralDuct. In that
                    // case SetTexts writes joint rows only, and no pipe row is added to the table.
                    FabricatePipeForSpiralDuct pipe = systematicPipeForSpiralDuct.Data.Pipe as FabricatePipeForSpiralDuct;
                    List<FabricateJointForSpiralDuct> joints = new List<FabricateJointForSpiralDuct>();
                    List<int> counts = new List<int>();
                    // AggregateJoints fills joints with distinct joint units and counts with how
                    // often each occurs. jointCount adds one row for the pipe itself; for example,
                    // three distinct joints give 4 table rows to write.
                    this.AggregateJoints(systematicPipeForSpiralDuct, joints, counts);
                    int jointCount = joints.Count + 1;
                    if(jointCount <= 0) {
                        continue;
                    }
                    // An index of 0 gives the plain joined list, such as "A-1、B-2". This string
                    // names the viewports and the per-chart layers and fills the system-name
                    // marker.
                    string systematicsName = this.JoinSystematicName(systematicNames, 0);
                    string note = systematicPipe.Note;
                    // When the current layout already holds earlier charts, this pipe's names are
                    // appended to the layout name with "、" instead of a new layout being started.
                    if(0 < layoutCount) {
                        layout.Name += string.Concat("、", systematicsName);
                    }
                    // jointIndex counts table rows already written for this pipe, pipe row
                    // included. Each pass of the loop fills one template slot, and passes continue
                    // into the next slots while rows remain.
                    int jointIndex = 0;
                    for(int sets = 0; jointIndex < jointCount; ++sets) {
                        // A new layout is created whenever slot 0 comes round. Before that, the
                        // placeholder texts left in the previous layout are deleted. For pass 1
                        // and later, every name gets a suffix, for example "A-1(2)".
                        if(layoutCount == 0) {
                            if(layout != null) {
                                this.DeleteFormatText(layout);
                            }
                            layout = this.CreateLayout(templateLayout, this.JoinSystematicName(systematicNames, sets));
                        }
                        // Only the first pass draws the duct. It uses the viewports of the current
                        // slot, for example "Template2" when layoutCount is 1.
                        if(sets == 0) {
                            var viewports = this.GetTemplateViewports(layout, layoutCount);
                            // When the slot has no template viewports, nothing is copied or
                            // labelled, but SetTexts below still fills the slot's text markers.
                            if(1 <= viewports.Count) {
                                foreach(Viewport item in viewports) {
                                    item.Name = this.ToViewportName(systematicsName);
                                }
                                #region 复制实体
                                // The returned collection holds the copied facility entities of
                                // this pipe, both visible ones and copies drawn invisible because
                                // their joint is hidden on unit charts.
                                DbEntities entities = this.CreateEntities(layout, viewports, systematicsName, systematicPipeForSpiralDuct);
                                #endregion //复制实体

                                #region 调整位置，添加文本
                                DbEntities routeTextEntities = null;         //传递链文本实体
                                DbEntities jointTextEntities = null;         //连接件文本实体
                                DbEntities measureEntities = null;           //尺寸线实体
                                // Each label set is made only when its option is on. Otherwise the
                                // variable stays null, and AdjustStandardScale skips it.
                                if(numberText) {
                                    routeTextEntities = this.CreateRouteText(viewports, entities);
                                }
                                if(joint) {
                                    jointTextEntities = this.CreateJointText(viewports, entities);
                                }
                                // The first fit covers the copied entities and their labels. It
                                // comes before CreateMeasure, which reads the viewport's scale and
                                // transform matrix.
                                DbEntities databaseEntities = new DbEntities();
                                databaseEntities.Add(entities);
                                databaseEntities.Add(routeTextEntities);
                                databaseEntities.Add(jointTextEntities);
                                this.FitViewports(viewports, databaseEntities);
                                if(measure) {
                                    measureEntities = this.CreateMeasure(viewports, pipe);
                                }
                                // A second fit includes the new dimension, so the view is sized to
                                // hold it too.
                                databaseEntities.Add(measureEntities);
                                this.FitViewports(viewports, databaseEntities);
                                // This runs after the final fit because it derives scales from
                                // each element's drawing surface, when the scale settings are -1.
                                this.AdjustStandardScale(routeTextEntities, jointTextEntities, measureEntities);
                                #endregion //调整位置，添加文本
                            }
                        } else {
                            // Later passes only continue the table, so the duct is not drawn
                            // again. This slot's template viewports are deleted instead.
                            this.DeleteTemplateViewports(layout, layoutCount);
                        }

                        #region 设定值
                        // SetTexts returns the number of rows written in this slot, joint rows
                        // plus the pipe row when it fits. For example, 3 joints and rowCount 2
                        // give 2 rows in the first pass and 2 in the second (joint 3 plus the pipe
                        // row), which reaches jointCount 4.
                        int writtenRows = this.SetTexts(layout, layoutCount, sourceDatabase.Settings, systematicsName, note, unitCount, pipe, joints, counts, jointIndex);
                        jointIndex += writtenRows;
                        #endregion //设定值

                        // Template charts are filled in turn: with templateChartCount 3,
                        // layoutCount runs 0,1,2,0; a return to 0 makes the next pass create a
                        // fresh layout. A templateChartCount of 0 is treated as one chart.
                        layoutCount = (layoutCount + 1) % System.Math.Max(templateChartCount, 1);

                        // No rows could be written, so further passes would make no progress.
                        if(writtenRows == 0) {
                            break;
                        }

                        /// 大学版本，写入两个信息后退出。
                        if(Info.AcademicOption && 2 < jointIndex) {
                            // The test is 2 < jointIndex, so with the academic option the pipe's
                            // loop stops once three or more rows have been written.
                            break;
                        }
                    }
                    // The pipe and every pipe merged into it are marked as charted, so the outer
                    // loop skips the merged ones later.
                    targetSystematics.UnionWith(systematicNames);
                }
            }
            // After the last pipe, placeholder texts still on the final layout are deleted. Slots
            // from layoutCount up to the template's chart count lose their template viewports.
            // When no chart was made at all, layout is still null and this step is skipped.
            if(layout != null) {
                this.DeleteFormatText(layout);
                // 删除多余的图表
                for(int index = layoutCount; index < templateChartCount; ++index) {
                    this.DeleteTemplateViewports(layout, index);
                }
            }
            // The source database is closed, and the entities pasted from it by MargeDatabase are
            // deleted. They served only as the source of the copies. The template layout's tab is
            // hidden.
            sourceDatabase.Close();
            templateLayout.TabHide = true;
            foreach(DbEntity item in sourceEntities) {
                item.Delete();
            }
            // Pending updates are flushed, the application version is written to the drawing
            // settings, and the AutomaticDivisionDuct value saved at the start is put back.
            this.FlushUpdateEntities();
            this.Settings.set_String("Application.Version", Info.VersionText);
            this.DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", automaticDivisionDuct);
            // With NoSave the drawing is only marked as changed. Otherwise the document is saved
            // and then purged through main-form commands, in that order.
            if(noSave) {
                //新规图纸的场合，设置成为更改后的状态
                this.SetDirty(true, false);
            } else {
                Application.MainForm.OnCommand("Doc.SaveDocument");
                Application.MainForm.OnCommand("Doc.Purge");
            }
            this.CommandEnd();
        }

        /// <summary>
        /// 读取图纸文件。
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>如果成功 返回图纸数据库；如果失败 返回Null。</returns>
        private Database LoadDatabase(string path)
        {
            // Returns null when the file does not exist, when CompositeLoad reports failure, or
            // when any exception is thrown. The exception message is shown only when
            // Application.Debug is set. The finally block disposes the stream in every case,
            // including after a successful load.
            FileStream stream = null;
            try {
                if(File.Exists(path)) {
                    stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    Database database = new Database(null);
                    if(database.CompositeLoad(stream, "读取合成图纸")) {
                        return database;
                    }
                }
            } catch(System.Exception err) {
                if(Application.Debug) {
                    Message.Error(err.Message);
                }
            } finally {
                if(stream != null) {
                    stream.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// 合并合成图纸到当前图纸。
        /// </summary>
        /// <param name="path">图纸文件</param>
        /// <param name="database">合成图纸的数据</param>
        /// <returns>合并的实体列表</returns>
        private DbEntities MargeDatabase(string path, Database database)
        {
            // A null database, from a failed load, yields null, which the caller treats as
            // failure. Support data is matched or created first, in this order: custom patterns,
            // parts subsets, purposes, layers. Each is removed from margeEntities so it is not
            // pasted a second time, and the ID and pattern mappings are recorded for the main
            // copy.
            if(database == null) {
                return null;
            }
            // The version of the saved drawing is passed only to the purpose paste step.
            uint version = StringConvert.GetVersion(database.Settings.get_String("Application.Version"));

            DbEntities margeEntities = database.FindEntities();    //合并的图纸中的对象

            //-------------创建相同实体-------------
            ReplacedInformation replacedInfo = new ReplacedInformation();
            replacedInfo.ReplaceLayer = true;                           // 同一图层不同名称
            replacedInfo.ReplaceGroup = true;                           // 同一编组不同名称
            replacedInfo.ReplaceLayout = true;
            replacedInfo.DefaultLayout = this.CurrentLayoutID; // 如果为找到相应的布局，则默认为当前布局
            replacedInfo.ReplacePrivateViewport = false;                // 图形专有视口不同名

            #region 预处理
            // Filled with old-to-new custom pattern numbers, then applied to parts subsets and to
            // every entity created from the saved drawing through ReplacedPatternNo.
            Int16Dictionary replacedCustomPatternNo = new Int16Dictionary();
            #region 自定义图案
            DbEntities customPatternEntities = database.FindEntities(typeof(CustomPatterns));
            margeEntities.Remove(customPatternEntities);
            this.Paste_CreateCustomPattern(customPatternEntities, replacedCustomPatternNo);
            #endregion //自定义图案

            #region 系统模型构件
            DbEntities facilityPartsSubSetEntities = database.FindEntities(typeof(PartsSubSet));
            margeEntities.Remove(facilityPartsSubSetEntities);
            this.CreateFacilityPartsSubSet(facilityPartsSubSetEntities, replacedInfo, replacedCustomPatternNo);
            #endregion //系统模型构件

            #region 系统模型用途
            DbEntities facilityPurposeEntities = database.FindEntities(typeof(Purpose));
            margeEntities.Remove(facilityPurposeEntities);
            this.Paste_CreateFacilityPurpose(facilityPurposeEntities, replacedInfo, replacedCustomPatternNo, version);
            #endregion //系统模型用途

            #region 消除重复的图层和文字样式
            DbEntities layerEntities = database.FindEntities(typeof(Layer));
            DbEntities fileNameInitialValueEntities = new DbEntities();
            // The layer file name is built from the path and made unique among file names already
            // used by layers; see GetLayerFileName.
            string fileName = this.GetLayerFileName(path);
            margeEntities.Remove(layerEntities);
            this.Paste_CreateLayerEntity(layerEntities, new DbEntities(), fileName, replacedInfo, replacedCustomPatternNo, fileNameInitialValueEntities, false);
            #endregion //消除重复的图层和文字样式
            #endregion //预处理

            // This collects the entities to copy. CommonEntity objects are taken only when they
            // are in model space. Other entities are taken only when their type derives from
            // Entity or is exactly Group, Container or SystematicOrder. Everything else is left
            // out.
            DbEntities donotPasteEntities = new DbEntities();
            foreach(DbEntity entity in margeEntities.Values) {
                CommonEntity commonEntity = entity as CommonEntity;
                if(commonEntity != null) {
                    if(commonEntity.IsModel) { // 模型空间
                        donotPasteEntities.Add(entity);
                    }
                } else {
                    Type type = entity.GetType();
                    if(type.IsSubclassOf(typeof(Entity)) || type == typeof(Group) || type == typeof(Container) || type == typeof(SystematicOrder)) {
                        donotPasteEntities.Add(entity);
                    }
                }
            }

            // The copy resolves layer, group, layout, subset and purpose references through
            // replacedInfo. Pattern numbers are remapped right after.
            DbEntities newEntities = this.CreateEntities(donotPasteEntities, replacedInfo);

            foreach(DbEntity newEntity in newEntities.Values) {
                newEntity.ReplacedPatternNo(replacedCustomPatternNo);
            }

            #region 新规实体的可见性适当调整
            // Only copies whose IsStatusEnable is true are returned. The caller deletes exactly
            // this set at the end of CreateUnitChart.
            DbEntities pasteEntities = new DbEntities();
            foreach(DbEntity newEntity in newEntities.Values) {
                if(newEntity.IsStatusEnable) {
                    pasteEntities.Add(newEntity);
                }
            }
            #endregion //新规实体的可见性适当调整
            return pasteEntities;
        }

        /// <summary>
        /// The layout name must equal "Template" exactly. The first match's entity is returned, or
        /// null when no layout matches or the entity is not a Layout.
        /// </summary>
        private Layout GetTemplateLayout()
        {
            foreach(ValleLia.Drawing.Layout layout in this.Layouts.Values) {
                if(layout.Name == "Template") {
                    return this.FindEntity(layout.ID) as Layout;
                }
            }
            return null;
        }

        /// <summary>
        /// 创建布局。
        /// </summary>
        /// <param name="templateLayout">模板布局</param>
        /// <param name="layoutName">布局名称</param>
        /// <returns>新规布局</returns>
        private Layout CreateLayout(Layout templateLayout, string layoutName)
        {
            //-----------创建布局-----------
            Layout layout = (Layout)this.CreateEntity(templateLayout);
            // The new layout takes the given name, the template's paper size and a visible tab.
            // The template itself is hidden only at the end of CreateUnitChart.
            layout.Name = layoutName;

            SizeF layoutSize = templateLayout.PaperSize;
            layout.PaperSize = layoutSize;
            layout.TabHide = false;

            // 模板布局
            ValleLia.Drawing.Layout layout2 = this.Layouts[templateLayout.ID];
            // Every template viewport is rebuilt field by field on the new layout. It keeps its
            // name, such as "Template1", so GetTemplateViewports can find it there by slot.
            foreach(ValleLia.Drawing.Viewport viewport2 in layout2.ViewportList.List) {
                Viewport newViewport;        // 新规视口

                // 视口
                Viewport viewport = this.FindEntity(viewport2.ID) as Viewport;
                newViewport = (Viewport)this.CreateEntity(typeof(Viewport));
                newViewport.LayoutID = layout.ID;
                newViewport.Name = viewport.Name;
                newViewport.Scale = viewport.Scale;
                ValleLia.Math.View view2 = viewport.View;
                newViewport.View = view2;
                RectangleF range = viewport.Range;
                newViewport.Range = range;
                newViewport.MarginLeft = viewport.MarginLeft;
                newViewport.MarginTop = viewport.MarginTop;
                newViewport.MarginRight = viewport.MarginRight;
                newViewport.MarginBottom = viewport.MarginBottom;
                Point offset = viewport.Offset;
                newViewport.Offset = offset;
                // The sort number is one above the highest in the template layout's viewport list.
                newViewport.SortNo = layout2.ViewportList.GetMaximumSortNo() + 1;
                newViewport.EnabledGrid = viewport.EnabledGrid;
                newViewport.GridPitchPaperMode = viewport.GridPitchPaperMode;
                newViewport.GridPitch = viewport.GridPitch;
                Point gridOrigin = viewport.GridOrigin;
                newViewport.GridOrigin = gridOrigin;
                newViewport.EnabledPlanBasePoint = viewport.EnabledPlanBasePoint;
                newViewport.EnabledFloorHeightLine = viewport.EnabledFloorHeightLine;
                newViewport.ReferenceViewportNames = viewport.ReferenceViewportNames;
                newViewport.LayerMask = viewport.LayerMask;
                newViewport.ExternalLayerMask = viewport.ExternalLayerMask;
                newViewport.Clip = viewport.Clip;
                newViewport.HideEntityIDs = viewport.HideEntityIDs;
                newViewport.ShowEntityIDs = viewport.ShowEntityIDs;
                newViewport.Lock = viewport.Lock;
                newViewport.FloorMask = viewport.FloorMask;
                newViewport.ExternalFloorMask = viewport.ExternalFloorMask;
                newViewport.EnablePrint = viewport.EnablePrint;
                newViewport.FramePenColor = viewport.FramePenColor;
                newViewport.FramePenWidth = viewport.FramePenWidth;
                newViewport.FramePenPattern = viewport.FramePenPattern;
                newViewport.EnableViewportNamePrint = viewport.EnableViewportNamePrint;
                newViewport.ViewportNamePrint = viewport.ViewportNamePrint;
                newViewport.ViewportNamePosition = viewport.ViewportNamePosition;
                newViewport.ViewportNameColor = viewport.ViewportNameColor;
                newViewport.ViewportNameFontName = viewport.ViewportNameFontName;
                newViewport.ViewportNameSize = viewport.ViewportNameSize;
                newViewport.ViewportNameFontRatio = viewport.ViewportNameFontRatio;
                newViewport.ViewportNameBold = viewport.ViewportNameBold;
                newViewport.ViewportNameItalic = viewport.ViewportNameItalic;
                newViewport.ViewportNameDecoration = viewport.ViewportNameDecoration;
                newViewport.ViewportNameMargin = viewport.ViewportNameMargin;
                newViewport.SetAutoHiddenLineFromSettings();
            }
            //-----------创建布局-----------

            //-----------复制对象-----------
            DbEntities donotPasteEntities = this.FindEntities(new FindLayoutEntities(templateLayout.ID));

            // All entities on the template layout are copied, texts with "**" markers included.
            // Groups referenced by any of them are added so grouping survives the copy. A GroupID
            // of 0 is skipped.
            HashSet<uint> groupIDs = new HashSet<uint>();
            foreach(DbEntity item in donotPasteEntities) {
                Entity entity = item as Entity;
                if(entity != null) {
                    if(entity.GroupID != 0) {
                        groupIDs.Add(entity.GroupID);
                    }
                }
            }
            foreach(uint groupID in groupIDs) {
                Group group = this.FindEntity(groupID) as Group;
                if(group != null) {
                    donotPasteEntities.Add(group);
                }
            }
            ReplacedInformation replacedInfo = new ReplacedInformation();
            replacedInfo.ReplaceLayer = false;                          //布局为单独复制，不能找到的情况下 不能替换目标图形的。
            replacedInfo.ReplaceGroup = true;                           //同名组可以视为相同
            replacedInfo.ReplaceLayout = true;                          //布局编号不可能一样，所以一定能替换。但是至少要一个布局，用作过渡用
            replacedInfo.ReplacePrivateViewport = false;				//图形专有视口不同名
            replacedInfo.DefaultLayout = layout.ID;
            this.CreateEntities(donotPasteEntities, replacedInfo);

            // 插入布局顺序
            this.InsertLayoutOrder(templateLayout.ID, layout.ID);

            //激活布局
            this.SelectLayout(layout.ID);
            //-----------复制对象-----------
            return layout;
        }

        /// <summary>
        /// Returns the largest number found after a "**系统名" marker on the template layout, with a
        /// minimum of 1 once any such marker exists, and 0 when there is none. For example,
        /// "**系统名2" and "**系统名3" give 3. Slot 0 uses the bare marker, and slot n uses n+1.
        /// </summary>
        private int GetTemplateChartCount(Layout layout)
        {
            int templateChartCount = 0;
            foreach(Text item in this.FindEntities(new FindTexts(layout.ID))) {
                if(item == null) {
                    continue;
                }
                string text = item.StringFormat;
                if(!string.IsNullOrEmpty(text)) {
                    if(text.StartsWith("**系统名")) {
                        int i = StringConvert.ToInt32(item.StringFormat.Substring("**系统名".Length));
                        // The first match raises the count to 1 before the comparison, so a bare
                        // marker still counts as one chart.
                        templateChartCount = (0 < templateChartCount ? templateChartCount : 1);
                        templateChartCount = (templateChartCount < i ? i : templateChartCount);
                    }
                }
            }
            return templateChartCount;
        }

        /// <summary>
        /// An index of 0 or less joins the names with "、". A positive index appends "(index+1)" to
        /// every name; for example, "A-1" and "B-2" with index 1 give "A-1(2)、B-2(2)". A positive
        /// index needs at least one name in the list.
        /// </summary>
        private string JoinSystematicName(List<string> systematicNames, int index)
        {
            if(index <= 0) {
                return string.Join("、", systematicNames);
            } else {
                string pointString = "(" + (index + 1) + ")";
                string systematicsName = systematicNames[0] + pointString;
                for(int i = 1; i < systematicNames.Count; ++i) {
                    systematicsName += "、" + systematicNames[i] + pointString;
                }
                return systematicsName;
            }
        }

        /// <summary>
		/// 复制单元图表。
		/// </summary>
		/// <param name="layout">目标布局</param>
		/// <param name="viewports">目标视口</param>
		/// <param name="systematicName">配管系统名称</param>
		/// <param name="systematicPipeForSpiralDuct">主配管</param>
		/// <returns>新创建的实体</returns>
		private DbEntities CreateEntities(Layout layout, List<Viewport> viewports, string systematicName, SystematicPipeForSpiralDuct systematicPipeForSpiralDuct)
        {
            //---------取得创建实体---------
            DbEntities donotPasteEntities = new DbEntities();
            // The pipe's entities are split into visible ones and ones whose joint is hidden on
            // unit charts. Both sets, their containers and the containers' single lines are then
            // copied together.
            DbEntities facilityEntities = new DbEntities();
            this.CollectSystematicEntities(systematicPipeForSpiralDuct, donotPasteEntities, facilityEntities);
            DbEntities otherEntities = new DbEntities();
            otherEntities.Add(donotPasteEntities);
            otherEntities.Add(facilityEntities);
            DbEntities relativeEntities = new DbEntities();
            DbEntities singleLineEntities = new DbEntities();
            this.CollectRelativeEntities(otherEntities, relativeEntities, singleLineEntities);
            otherEntities.Add(relativeEntities);
            otherEntities.Add(singleLineEntities);
            // Before copying, every node of the collected containers gets its WorkID set to its
            // own ID and is flagged FromWorkID.
            this.SetWorkID(relativeEntities);
            ReplacedInformation replacedInfo = new ReplacedInformation();
            replacedInfo.ReplaceLayer = false;                          // 同一图层不同名称
            replacedInfo.ReplaceGroup = true;                           // 同一编组不同名称
            replacedInfo.ReplaceLayout = true;
            replacedInfo.ReplacePrivateViewport = true;                 // 图形专有视口不同名
            replacedInfo.DefaultLayout = layout.ID; // 如果为找到相应的布局，则默认为当前布局
            // Private viewports of the copies are named after this chart's joined pipe names.
            replacedInfo.PrivateViewportName = systematicName;

            #region 预处理
            #region 系统模型构件
            // Mapping every existing parts subset, purpose and viewport ID to itself makes the
            // copies keep referring to those same IDs.
            foreach(PartsSubSet item in this.FindEntities(typeof(PartsSubSet)).Values) {
                replacedInfo.SetNewID(item.ID, item.ID);
            }
            #endregion //系统模型构件

            #region 系统模型用途
            foreach(Purpose item in this.FindEntities(typeof(Purpose)).Values) {
                replacedInfo.SetNewID(item.ID, item.ID);
            }
            #endregion //系统模型用途

            #region 视口编号
            foreach(Viewport item in this.FindEntities(typeof(Viewport)).Values) {
                replacedInfo.SetNewID(item.ID, item.ID);
            }
            #endregion //视口编号
            #endregion //预处理

            // 复制实体
            DbEntities newEntities = this.CreateEntities(otherEntities, replacedInfo);

            #region 番号类别
            // Containers among the copies are revised, and disabled copies are removed from
            // newEntities before the layers are reassigned.
            this.ReviseContainer(newEntities);
            // Each facility copy moves to a per-chart layer named "<base layer>(<pipe names>)";
            // for example, base layer "Duct" and names "A-1" give "Duct(A-1)". The conversion
            // table looks up each base layer only once per call. layerIDs collects the chart
            // layers for the mask step below.
            Dictionary<uint, uint> conversionTable = new Dictionary<uint, uint>();
            HashSet<uint> layerIDs = new HashSet<uint>();
            foreach(DbEntity newEntity in newEntities.Values) {
                FacilityEntity facilityEntity = newEntity as FacilityEntity;
                if(facilityEntity == null) {
                    continue;
                }
                uint baseLayerID = facilityEntity.LayerID;
                if(!conversionTable.TryGetValue(baseLayerID, out uint layerID)) {
                    layerID = this.GetLayerID(baseLayerID, systematicName);
                    conversionTable.Add(baseLayerID, layerID);
                    layerIDs.Add(layerID);
                }
                facilityEntity.LayerID = layerID;
            }
            #endregion //番号类别

            DbEntities visibleFacilityEntities = new DbEntities();

            #region 可见实体的处理
            // Only copies of visible originals with a nonzero new ID and a FacilityEntity type are
            // returned from this set.
            foreach(uint oldID in donotPasteEntities.Keys) {
                uint newID = replacedInfo.GetNewID(oldID);
                if(newID == 0) {
                    continue;
                }
                FacilityEntity newFacilityEntity = newEntities[newID] as FacilityEntity;
                if(newFacilityEntity == null) {
                    continue;
                }
                visibleFacilityEntities.Add(newFacilityEntity);
            }
            #endregion //可见实体的处理

            #region 不可见实体的处理
            // Copies of hidden joints get the Invisible pen pattern but are still returned. They
            // therefore count when the viewports are fitted, and they receive route or joint
            // labels like the visible copies.
            foreach(uint oldID in facilityEntities.Keys) {
                uint newID = replacedInfo.GetNewID(oldID);
                if(newID == 0) {
                    continue;
                }
                FacilityEntity newFacilityEntity = newEntities[newID] as FacilityEntity;
                if(newFacilityEntity == null) {
                    continue;
                }
                newFacilityEntity.PenPattern = (short)PenPattern.Invisible;
                visibleFacilityEntities.Add(newFacilityEntity);
            }
            #endregion //不可见实体的处理

            #region 视口图层可见性调整
            // The chart viewports show only this chart's layers. Every other viewport hides them,
            // so each pipe's copies appear only in its own chart. The text and dimension layers
            // are hidden here as well; the label and measure creators switch them back on.
            foreach(Viewport viewport in this.FindEntities(typeof(Viewport)))
            {
                Mask layerMask = viewport.LayerMask;
                if(viewports.Contains(viewport)) {
                    foreach(ValleLia.Drawing.Layer layer in this.Layers.LayerCollection) {
                        if(!layerIDs.Contains(layer.ID)) {
                            layerMask.set_Display(layer.ID, false);
                        }
                    }
                } else {
                    foreach(uint layerID in layerIDs) {
                        layerMask.set_Display(layerID, false);
                    }
                }
                // The changed mask is written back through the LayerMask property so the change
                // takes effect.
                viewport.LayerMask = layerMask;
            }
            #endregion //视口图层可见性调整
            return visibleFacilityEntities;
        }

        #region 收集系统模型

        /// <summary>
        /// 收集系统模型,单连接件。
        /// </summary>
        /// <param name="id">系统模型ID</param>
        /// <param name="entities">收集系统模型</param>
        private void CollectSystematicEntities(uint id, DbEntities entities)
        {
            // An ID of 0, or an ID with no entity, adds nothing.
            if(id == 0) {
                return;
            }
            DbEntity routeFacilityEntity = this.FindEntity(id);
            if(routeFacilityEntity == null) {
                return;
            }
            Pipe pipe = routeFacilityEntity as Pipe;
            // A flexible duct contributes its whole bend route instead of the single pipe entity.
            if(pipe != null && pipe.IsFlexibleDuct()) {
                // 软管延长表示选择端部或弯头。
                entities.Add(pipe.GetBendRouteEntities());
            } else {
                entities.Add(routeFacilityEntity);
            }
        }

        /// <summary>
        /// 收集系统模型。
        /// </summary>
        /// <param name="systematicPipeForSpiralDuct">系统类型 - 主配管</param>
        /// <param name="visibleEntities">可见实体</param>
        /// <param name="invisibleEntities">不可见的实体</param>
        private void CollectSystematicEntities(SystematicPipeForSpiralDuct systematicPipeForSpiralDuct, DbEntities visibleEntities, DbEntities invisibleEntities)
        {
            // Collects the before joint, then its follow and over joints, then the next joint with
            // its follow and over joints, and finally the pipe. Each joint goes to
            // invisibleEntities when its HideUnitChart is set, otherwise to visibleEntities.
            // Follow and over joints that are not FabricateJointForSpiralDuct are skipped, and the
            // pipe is always visible.
            FabricateDataForSpiralDuct data = systematicPipeForSpiralDuct.DataForSpiralDcut;
            if(data.BeforeJointForSpiralDuct != null) {
                if(data.BeforeJointForSpiralDuct.HideUnitChart) {
                    this.CollectSystematicEntities(data.BeforeJointForSpiralDuct.ID, invisibleEntities);
                } else {
                    this.CollectSystematicEntities(data.BeforeJointForSpiralDuct.ID, visibleEntities);
                }
                if(data.BeforeJointForSpiralDuct.FollowJoints != null) {
                    foreach(FabricateJoint followJoint in data.BeforeJointForSpiralDuct.FollowJoints) {
                        if(followJoint is FabricateJointForSpiralDuct) {
                            FabricateJointForSpiralDuct followJointForSpiralDuct = (FabricateJointForSpiralDuct)followJoint;
                            if(followJointForSpiralDuct.HideUnitChart) {
                                this.CollectSystematicEntities(followJointForSpiralDuct.ID, invisibleEntities);
                            } else {
                                this.CollectSystematicEntities(followJointForSpiralDuct.ID, visibleEntities);
                            }
                        }
                    }
                }
                if(data.BeforeJointForSpiralDuct.OverJoints != null) {
                    foreach(FabricateJoint overJoint in data.BeforeJointForSpiralDuct.OverJoints) {
                        if(overJoint is FabricateJointForSpiralDuct) {
                            FabricateJointForSpiralDuct overJointForSpiralDuct = (FabricateJointForSpiralDuct)overJoint;
                            if(overJointForSpiralDuct.HideUnitChart) {
                                this.CollectSystematicEntities(overJointForSpiralDuct.ID, invisibleEntities);
                            } else {
                                this.CollectSystematicEntities(overJointForSpiralDuct.ID, visibleEntities);
                            }
                        }
                    }
                }
            }
            if(data.NextJointForSpiralDuct != null) {
                if(data.NextJointForSpiralDuct.HideUnitChart) {
                    this.CollectSystematicEntities(data.NextJointForSpiralDuct.ID, invisibleEntities);
                } else {
                    this.CollectSystematicEntities(data.NextJointForSpiralDuct.ID, visibleEntities);
                }
                if(data.NextJointForSpiralDuct.FollowJoints != null) {
                    foreach(FabricateJoint followJoint in data.NextJointForSpiralDuct.FollowJoints) {
                        if(followJoint is FabricateJointForSpiralDuct) {
                            FabricateJointForSpiralDuct followJointForSpiralDuct = (FabricateJointForSpiralDuct)followJoint;
                            if(followJointForSpiralDuct.HideUnitChart) {
                                this.CollectSystematicEntities(followJointForSpiralDuct.ID, invisibleEntities);
                            } else {
                                this.CollectSystematicEntities(followJointForSpiralDuct.ID, visibleEntities);
                            }
                        }
                    }
                }
                if(data.NextJointForSpiralDuct.OverJoints != null) {
                    foreach(FabricateJoint overJoint in data.NextJointForSpiralDuct.OverJoints) {
                        if(overJoint is FabricateJointForSpiralDuct) {
                            FabricateJointForSpiralDuct overJointForSpiralDuct = (FabricateJointForSpiralDuct)overJoint;
                            if(overJointForSpiralDuct.HideUnitChart) {
                                this.CollectSystematicEntities(overJointForSpiralDuct.ID, invisibleEntities);
                            } else {
                                this.CollectSystematicEntities(overJointForSpiralDuct.ID, visibleEntities);
                            }
                        }
                    }
                }
            }
            // The pipe is added last and only when the data's pipe is a
            // FabricatePipeForSpiralDuct.
            FabricatePipeForSpiralDuct pipe = data.Pipe as FabricatePipeForSpiralDuct;
            if(pipe != null) {
                this.CollectSystematicEntities(pipe.ID, visibleEntities);
            }
        }
        #endregion //收集系统模型

        #region 搜集相关实体
        /// <summary>
        /// 搜集相关实体。
        /// </summary>
        /// <param name="entities">实体</param>
        /// <param name="containerEntities">容器实体</param>
        /// <param name="singleLineEntities">单管线实体</param>
        private void CollectRelativeEntities(DbEntities entities, DbEntities containerEntities, DbEntities singleLineEntities)
        {
            // For each facility entity, its container is added once. Containers already present
            // are recognized by ID and skipped. Every single line referenced by any node of that
            // container is added once as well. An entity whose ContainerID finds no Container
            // contributes nothing.
            foreach(DbEntity entity in entities.Values) {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if(facilityEntity == null) {
                    continue;
                }
                if(containerEntities.Contains(facilityEntity.ContainerID)) {
                    continue;
                }
                Container container = this.FindEntity(facilityEntity.ContainerID) as Container;
                if(container == null) {
                    continue;
                }
                containerEntities.Add(container);
                foreach(ContainerNode containerNode in container.GetAllNodes()) {
                    for(int i = 0; i < containerNode.SingleIDCount; ++i) {
                        if(singleLineEntities.Contains(containerNode.get_SingleID(i))) {
                            continue;
                        }
                        SingleLine singleLine = this.FindEntity(containerNode.get_SingleID(i)) as SingleLine;
                        if(singleLine != null) {
                            singleLineEntities.Add(singleLine);
                        }
                    }
                }
            }
        }
        #endregion //搜集相关实体

        #region 设定容器编号
        /// <summary>
        /// 设定容器编号
        /// </summary>
        /// <param name="containerEntities">容器实体</param>
        private void SetWorkID(DbEntities containerEntities)
        {
            // Entities that are not Containers are ignored. Each node of each container gets its
            // own ID as WorkID and the FromWorkID flag.
            foreach(DbEntity entity in containerEntities) {
                Container container = entity as Container;
                if(container == null) {
                    continue;
                }
                foreach(ContainerNode containerNode in container.GetAllNodes()) {
                    containerNode.WorkID = containerNode.ID;
                    containerNode.FlagOr = ContainerNode.WorkFlag.FromWorkID;
                }
            }
        }
        #endregion //设定容器编号

        /// <summary>
        /// 修整容器节点。
        /// </summary>
        /// <param name="entities">创建的实体</param>
        private void ReviseContainer(DbEntities entities)
        {
            // Works in place on the copies. Containers are gathered first so the set being revised
            // is fixed before any container changes entities.
            DbEntities containers = new DbEntities();      // 番号的附带信息
            DbEntities newContainers = new DbEntities();   // 新建的番号
            DbEntities tempContainers = new DbEntities();  // 复制的番号
            {
                foreach(DbEntity item in entities.Values) {
                    Container containerItem = item as Container;
                    if(containerItem != null) {
                        tempContainers.Add(containerItem);
                    }
                }
                foreach(DbEntity entity in tempContainers.Values) {
                    Container containerTemp = entity as Container;
                    if(containerTemp != null) {
                        // Nodes whose ID is not among the copied entities are flagged
                        // ForcingCreateID before their container is revised.
                        foreach(ContainerNode containerNode in containerTemp.Nodes.GetAllNodes()) {
                            if(!entities.Contains(containerNode.ID)) {
                                containerNode.FlagOr = ContainerNode.WorkFlag.ForcingCreateID;
                            }
                        }
                        containerTemp.ReviseContainer(ref containers, ref newContainers, ref entities);
                        // A container left without Nodes after revision is deleted; otherwise its
                        // work data is cleared. Work data is also cleared on the containers
                        // collected so far.
                        if(containerTemp.Nodes != null) {
                            containerTemp.ClearWorkData();
                        } else {
                            containerTemp.Delete();
                        }
                        foreach(DbEntity item in containers.Values) {
                            Container container2 = item as Container;
                            if(container2 != null) {
                                container2.ClearWorkData();
                            }
                        }
                    }
                }
            }

            #region 删除无用的单管
            // Single lines are cleaned before new containers are added, so only copied single
            // lines are checked.
            this.DeleteUnnecessarySingleLine(entities);
            #endregion //删除无用的单管
            // Containers created during revision join the result, then every disabled entity is
            // removed from it.
            foreach(DbEntity item in newContainers.Values) {
                entities.Add(item);
            }

            #region 更改不可视实体
            DbEntities donotPasteEntities = new DbEntities();
            foreach(DbEntity item in entities.Values) {
                if(!item.IsStatusEnable) {
                    donotPasteEntities.Add(item);
                }
            }
            entities.Remove(donotPasteEntities);
            #endregion //更改不可视实体
        }

        /// <summary>
        /// 删除无用的单管。
        /// </summary>
        /// <param name="entities"></param>
        private void DeleteUnnecessarySingleLine(DbEntities entities)
        {
            // Disabled single lines are removed from entities without being deleted. Enabled ones
            // lose every on-line ID whose entity is missing, has no container, or belongs to
            // another container. They are deleted and removed when IsErrorEntity then reports
            // them.
            DbEntities deleteEntities = new DbEntities();
            foreach(DbEntity item in entities.Values) {
                SingleLine singleLine = item as SingleLine;
                if(singleLine != null) {
                    if(!singleLine.IsStatusEnable) {
                        deleteEntities.Add(singleLine);
                        continue;
                    }
                    for(int i = 0; i < singleLine.OnLineIDs.Count; i++) {
                        FacilityEntity facilityEntity = this.FindEntity(singleLine.OnLineIDs[i]) as FacilityEntity;
                        if(facilityEntity == null || facilityEntity.ContainerID == 0 || facilityEntity.ContainerID != singleLine.ContainerID) {           // 去除非环绕线的线
                            singleLine.RemoveOnLineIDs(singleLine.OnLineIDs[i]);
                            // Stepping i back after a removal keeps the scan on the same position,
                            // so the following ID is not skipped.
                            i--;
                        }
                    }
                    if(singleLine.IsErrorEntity()) {         // 去除无效的单管
                        singleLine.Delete();
                        deleteEntities.Add(singleLine);
                    }
                }
            }
            entities.Remove(deleteEntities);
        }

        /// <summary>
        /// Reuses a layer with the suffixed name and the same file name, otherwise clones the base
        /// layer under that name. Repeated calls with the same pipe names therefore return the same
        /// layer. The base layer must exist.
        /// </summary>
        private uint GetLayerID(uint baseLayerID, string systematicName)
        {
            Layer baseLayerEntity = this.FindLayerEntity(baseLayerID);
            string layerName = baseLayerEntity.Name + "(" + systematicName + ")";
            string fileName = baseLayerEntity.Filename;
            Layer layerEntity = this.FindLayerEntity(layerName, fileName);
            if(layerEntity == null) {
                layerEntity = this.CreateEntity(baseLayerEntity) as Layer;
                layerEntity.Name = layerName;
            }
            return layerEntity.ID;
        }

        #region 创建传送路径文本
        /// <summary>
        /// 创建传送路径文本。
        /// </summary>
        /// <param name="viewports">视口</param>
        /// <param name="entities">实体</param>
        /// <returns>文本</returns>
        private DbEntities CreateRouteText(List<Viewport> viewports, DbEntities entities)
        {
            // Adds a label reading "1" with a leader and underline for every copied spiral-duct
            // entity except single lines. The labels go on the "文字" layer in the first chart
            // viewport. An empty collection is returned, and no mask is changed, when that layer
            // or viewport is missing.
            DbEntities createdEntities = new DbEntities();

            #region 大图层
            ValleLia.Drawing.Layer largeLayer = this.Layers.FindLayer("文字");
            if(largeLayer == null) {
                return createdEntities;
            }
            #endregion //大图层
            #region 视口
            ValleLia.Drawing.Viewport viewport = this.Viewports[viewports[0].ID]; // 视口
            if(viewport == null) {
                return createdEntities;
            }

            #endregion //视口

            // 文字格式
            TextFormatSetting textFormatSetting = this.LoadTextFormatSetting("Cmd.FabricateDuctChart.Number.", "Default.TextFormatSettings.Index.RouteInfomation");

            // 文本大小
            double textSize = Application.Settings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale", -1);
            // Background is the inverse of the transparency setting. The NumberStandardScale read
            // above fixes the scale only for model-space texts when it is above 0. Otherwise
            // StandardScale starts at 0, and AdjustStandardScale replaces it only when the setting
            // is -1.
            bool background = !Application.Settings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.NumberTransparence", false);

            foreach(DbEntity entity in entities.Values) {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if(facilityEntity == null || facilityEntity.GetType() == typeof(SingleLine) || !facilityEntity.IsSpiralDuct()) {
                    continue;
                }
                Text text = (Text)this.CreateEntity(typeof(Text));
                text.SetCommonMode(null, viewport, ModelMode.Normal);
                text.AutoResizeOfOffset = true;

                if(text.IsModel && 0 < textSize) {
                    text.StandardScale = textSize;
                } else {
                    text.StandardScale = 0;
                }

                text.FontName = textFormatSetting.FamilyName;
                text.Bold = textFormatSetting.Bold;
                text.Italic = textFormatSetting.Italic;
                text.Size = textFormatSetting.TextSize;
                text.FontRatio = textFormatSetting.Magnification;
                text.CharVacancy = textFormatSetting.Space;
                text.LineVacancy = textFormatSetting.LineSpace;
                text.HorizontalMargin = textFormatSetting.LeftRightMargin;
                text.VerticalMargin = textFormatSetting.TopBottomMargin;
                text.HaveLine = true;
                // Arrow type and size come from the route-information text panel parameters, with
                // defaults 10, 3, 2 and 1.5.
                text.ArrowType = (EdgeMark.Type)Application.Parameters.GetInt32("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark", 10);
                text.ArrowL = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength", 3);
                text.ArrowW = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth", 2);
                text.ArrowD = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter", 1.5);
                text.TextType = ValleLia.Primitives.Text.DrawingType.Normal;
                text.LayerID = largeLayer.ID;
                text.Background = background;
                text.Decoration = ValleLia.Primitives.Text.DecorationType.Underline;


                #region 角度和位置
                text.StringFormat = "1";
                Point normal = Point.ZVector;
                Point vector = Point.XVector;
                text.Normal = normal;
                text.Vector = vector;
                text.Placement = ValleLia.Drawing.Text.Alignment.Center;
                text.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
                // a is tan 30°, about 0.577, so the offset is about (17.32, 10), pointing 30°
                // above the X axis. With the text vector along X, the alignment angle passed to
                // SetBaseAlignment is 30.
                double a = System.Math.Tan(Angle.ToRadian(30));

                IDrawingSurface surface = text.OwnerDrawingSurface;

                #region 位置关系
                Point textVector = text.Vector;
                Point offset = new Point(10 / a, 10, 0);
                Point realOffset = offset;
                double alignmentAngel = Angle.Revise360(realOffset.AngleXY() - textVector.AngleXY());
                text.SetBaseAlignment(alignmentAngel);
                text.RealOffset = realOffset;

                #endregion //位置关系
                // The label is anchored at the entity's base point; the leader offset set above
                // places the text up and to the right of it.
                Point basePoint = facilityEntity.BasePoint;
                text.BasePoint = basePoint;
                #endregion //角度和位置
                createdEntities.Add(text);
            }
            #region 文字可见性调整
            // CreateEntities hid this layer in the chart viewports, so it is switched back on
            // here, even when no label was created.
            foreach(Viewport tempViewport in viewports) {
                Mask viewportMask = tempViewport.LayerMask;
                viewportMask.set_Display(largeLayer.ID, true);
                tempViewport.LayerMask = viewportMask;
            }
            #endregion //文字可见性调整

            return createdEntities;
        }
        #endregion //创建传送路径文本

        #region 创建连接件上文字
        /// <summary>
        /// 创建连接件上文字。
        /// </summary>
        /// <param name="viewports">视口</param>
        /// <param name="entities">实体</param>
        /// <returns>文本</returns>
        private DbEntities CreateJointText(List<Viewport> viewports, DbEntities entities)
        {
            // Labels every copied facility entity that is not a spiral duct, a single line or a
            // pipe bend. Each label reads the formatted size; flexible ducts get the parts subset
            // code in front. Empty results follow the same rules as CreateRouteText.
            DbEntities createdEntities = new DbEntities();
            #region 大图层
            ValleLia.Drawing.Layer largeLayer = this.Layers.FindLayer("文字");
            if(largeLayer == null) {
                return createdEntities;
            }
            #endregion //大图层
            #region 视口
            ValleLia.Drawing.Viewport viewport = this.Viewports[viewports[0].ID]; // 视口
            if(viewport == null) {
                return createdEntities;
            }
            #endregion //视口

            // 文字格式
            TextFormatSetting textFormatSetting = this.LoadTextFormatSetting("Cmd.FabricateDuctChart.Text.", "Default.TextFormatSettings.Index.RouteInfomation");

            // 文本大小
            double textSize = Application.Settings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.JointStandardScale", -1);
            // Background is the inverse of the transparency setting. The scale rule matches
            // CreateRouteText, using the JointStandardScale setting read just above.
            bool background = !Application.Settings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.TextTransparence", false);
            foreach(DbEntity entity in entities.Values) {
                FacilityEntity facilityEntity = entity as FacilityEntity;
                if(facilityEntity == null || facilityEntity.GetType() == typeof(SingleLine) || facilityEntity.IsSpiralDuct()) {
                    continue;
                }
                if(facilityEntity.IsPipeBend()) {
                    continue;
                }

                else if(facilityEntity.IsFlexibleDuct()) {
                    // 软管的场合，只在最长的配管上创建文字
                    DbEntities entitiesTemp = facilityEntity.GetBendRouteEntities();
                    // A flexible duct is labelled only on the longest Pipe of its bend route.
                    // Because the comparison is strict, ties keep the first pipe found. If no pipe
                    // is longer than 0, maxID stays 0 and no label is made.
                    double max_length = 0.0;
                    uint maxID = 0;
                    foreach(DbEntity temp in entitiesTemp) {
                        Pipe pipeTemp = temp as Pipe;
                        if(pipeTemp == null) {
                            continue;
                        }
                        if(pipeTemp.Length > max_length) {
                            max_length = pipeTemp.Length;
                            maxID = pipeTemp.ID;
                        }
                    }
                    if(facilityEntity.ID != maxID) {
                        continue;
                    }
                }
                Text text = (Text)this.CreateEntity(typeof(Text));
                text.SetCommonMode(null, viewport, ModelMode.Normal);
                text.AutoResizeOfOffset = true;
                if(text.IsModel && 0 < textSize) {
                    text.StandardScale = textSize;
                } else {
                    text.StandardScale = 0;
                }

                text.FontName = textFormatSetting.FamilyName;
                text.Bold = textFormatSetting.Bold;
                text.Italic = textFormatSetting.Italic;
                text.Size = textFormatSetting.TextSize;
                text.FontRatio = textFormatSetting.Magnification;
                text.CharVacancy = textFormatSetting.Space;
                text.LineVacancy = textFormatSetting.LineSpace;
                text.HorizontalMargin = textFormatSetting.LeftRightMargin;
                text.VerticalMargin = textFormatSetting.TopBottomMargin;
                text.HaveLine = true;
                text.ArrowType = (EdgeMark.Type)Application.Parameters.GetInt32("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark", 10);
                text.ArrowL = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength", 3);
                text.ArrowW = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth", 2);
                text.ArrowD = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter", 1.5);
                text.TextType = ValleLia.Primitives.Text.DrawingType.Normal;
                text.LayerID = largeLayer.ID;
                // Both branches set the same background and overline. Only the text differs:
                // flexible ducts show the "PartsSubSetCode" parameter followed by "FormatedSize",
                // and other entities show "FormatedSize" alone.
                if(facilityEntity.IsFlexibleDuct()) {
                    text.Background = background;
                    text.Decoration = ValleLia.Primitives.Text.DecorationType.OverLine;
                    text.StringFormat = facilityEntity.GetParameter("PartsSubSetCode") + facilityEntity.GetParameter("FormatedSize");
                } else {
                    text.Background = background;
                    text.Decoration = ValleLia.Primitives.Text.DecorationType.OverLine;
                    text.StringFormat = facilityEntity.GetParameter("FormatedSize");
                }

                #region 角度和位置
                Point normal = Point.ZVector;
                Point vector = Point.XVector;
                text.Normal = normal;
                text.Vector = vector;
                text.Placement = ValleLia.Drawing.Text.Alignment.Center;
                text.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;

                #region 位置关系
                if(viewport != null) {
                    double a = System.Math.Tan(Angle.ToRadian(30));

                    IDrawingSurface surface = text.OwnerDrawingSurface;

                    Point textVector = text.Vector;
                    // The offset is about (17.32, -10), 30° below the X axis, so Revise360 turns
                    // -30 into an alignment angle of 330. Joint labels therefore sit below right,
                    // and route labels above right.
                    Point offset = new Point(10 / a, -10, 0);
                    Point realOffset = offset;
                    double alignmentAngel = Angle.Revise360(realOffset.AngleXY() - textVector.AngleXY());
                    text.SetBaseAlignment(alignmentAngel);
                    text.RealOffset = realOffset;
                }
                #endregion //位置关系
                Point basePoint = facilityEntity.BasePoint;
                text.BasePoint = basePoint;
                #endregion //角度和位置
                createdEntities.Add(text);
            }

            #region 文字可见性调整
            foreach(Viewport tempViewport in viewports) {
                Mask viewportMask = tempViewport.LayerMask;
                viewportMask.set_Display(largeLayer.ID, true);
                tempViewport.LayerMask = viewportMask;
            }
            #endregion //文字可见性调整
            return createdEntities;
        }
        #endregion //创建连接件上文字

        #region 创建尺寸
        /// <summary>
        /// 创建尺寸。
        /// </summary>
        /// <param name="viewports">视口</param>
        /// <param name="pipe">接管</param>
        /// <returns>尺寸</returns>
        private DbEntities CreateMeasure(List<Viewport> viewports, FabricatePipeForSpiralDuct pipe)
        {
            // Adds one aligned dimension from the pipe's start point to its end point on the "尺寸线"
            // layer, set beside the duct. An empty collection is returned when the layer or
            // viewport is missing, when the two points are near each other, or when the pipe is
            // parallel to the viewport normal, that is, seen end-on.
            DbEntities createdEntities = new DbEntities();

            #region 大图层
            ValleLia.Drawing.Layer largeLayer = this.Layers.FindLayer("尺寸线");
            if(largeLayer == null) {
                return createdEntities;
            }
            #endregion //大图层
            #region 视口
            ValleLia.Drawing.Viewport viewport = this.Viewports[viewports[0].ID];
            if(viewport == null) {
                return createdEntities;
            }
            #endregion //视口

            if(pipe.StartPoint.IsNear(pipe.EndPoint)) {
                return createdEntities;
            }

            #region 相关参数
            TextFormatSetting textFormatSetting = this.LoadTextFormatSetting("Cmd.FabricateDuctChart.Measure.Format.", "Default.TextFormatSettings.Index.Measure");
            MeasureStyleSetting measureStyleSetting = this.LoadMeasureStyleSetting("Cmd.FabricateDuctChart.Measure.Style.", "Default.MeasureStyleSettings.Index.Measure");
            #endregion //相关参数

            #region DragPoint的值
            Point dragPoint = pipe.EndPoint - pipe.StartPoint;
            Point vector;

            vector = dragPoint.UnitVector();
            Point normal = viewport.Normal;

            if(vector.IsParallel(normal)) {
                return createdEntities;
            }
            // offsetVectorTemp is perpendicular to both the pipe and the view normal, so it lies
            // across the pipe in the view plane. The measure normal is perpendicular to the pipe,
            // within the plane spanned by the pipe and the view normal.
            Point offsetVectorTemp = Point.Cross(vector, normal);
            Point offsetVectorTemp2 = Point.Cross(vector, offsetVectorTemp);
            normal = offsetVectorTemp2.UnitVector();
            Matrix trans = viewport.TransformMatrix;
            // The side is chosen from the offset's direction after the viewport transform. tan 75°
            // is about 3.73, so the second test catches directions under 15° above the positive X
            // axis. The third catches directions more than 15° below the negative X axis.
            Point transformOffset = offsetVectorTemp * trans;
            double lengthX = transformOffset.X;
            double lengthY = transformOffset.Y;
            double tan = System.Math.Tan(Angle.ToRadian(75.0));

            // The offset is flipped when it points right and down (x ≥ 0, y ≤ 0), right and up
            // under 15°, or left and down steeper than 15°; for example, (1, -1) becomes (-1, 1).
            // Only the sign changes, not the length.
            if(lengthX >= 0 && lengthY <= 0) {
                offsetVectorTemp *= -1;
            } else if(lengthX > 0 && lengthY > 0 && System.Math.Abs(lengthX) > System.Math.Abs(lengthY) * tan) {
                offsetVectorTemp *= -1;
            } else if(lengthX < 0 && lengthY < 0 && System.Math.Abs(lengthX) < System.Math.Abs(lengthY) * tan) {
                offsetVectorTemp *= -1;
            }
            // The distance is the text size divided by the viewport scale plus half the pipe size.
            // For example, text size 3 at scale 0.05 and pipe size 200 give 60 + 100 = 160.
            double distance = textFormatSetting.TextSize / viewport.Scale + pipe.Size * 0.5;

            ValleLia.Entities.General.Measure measure = this.CreateEntity(typeof(ValleLia.Entities.General.Measure)) as ValleLia.Entities.General.Measure;
            measure.Vector = vector;
            measure.Normal = normal;

            Point offsetVector = offsetVectorTemp * distance;
            // The dimension line is centred on the pipe's midpoint, moved by the offset, while its
            // drag points stay on the pipe ends.
            Point center = (pipe.StartPoint + pipe.EndPoint) / 2 + offsetVector;
            measure.Center = center;
            measure.DragPoint0 = pipe.StartPoint;
            measure.DragPoint1 = pipe.EndPoint;
            #endregion //DragPoint的值

            #region 其他设置
            measure.SetCommonMode(null, viewport, ModelMode.Normal);
            double scale = Application.Settings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale", -1);

            // Same rule as the labels: a positive MeasureStandardScale applies only in model
            // space. Otherwise the scale is 0 until AdjustStandardScale runs.
            if(measure.IsModel && 0 < scale) {
                measure.StandardScale = scale;
            } else {
                measure.StandardScale = 0;
            }

            measure.FontSize = textFormatSetting.TextSize;
            measure.FontRatio = textFormatSetting.Magnification;
            measure.FontName = textFormatSetting.FamilyName;
            measure.Bold = textFormatSetting.Bold;
            measure.Italic = textFormatSetting.Italic;
            measure.VerticalMargin = textFormatSetting.TopBottomMargin;
            measure.CharVacancy = textFormatSetting.Space;
            measure.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(measureStyleSetting.ArrowType1);
            measure.ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>(measureStyleSetting.ArrowType2);
            measure.ArrowL = (float)measureStyleSetting.ArrowLength;
            measure.ArrowW = (float)measureStyleSetting.ArrowWidth;
            measure.ArrowD = (float)measureStyleSetting.ArrowDiameter;
            measure.DigitNumber = measureStyleSetting.DigitNumber;
            // The byte round trips reduce to TextCommaOff = !ShowComma and Background =
            // !MeasureTransparence.
            byte showComma = (byte)(measureStyleSetting.ShowComma ? 0 : 1);
            measure.TextCommaOff = (showComma != 0);
            measure.Billboard = Application.Settings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.MeasureBillboard", true);
            byte background = (byte)(Application.Settings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.MeasureTransparence", false) ? 0 : 1);
            measure.Background = (background != 0);
            measure.LayerID = largeLayer.ID;
            measure.PenColor = 0;
            measure.PenWidth = 0;
            measure.PenPattern = 0;
            measure.Offset = measureStyleSetting.Offset;
            measure.Gap = measureStyleSetting.Gap;
            #endregion //其他设置

            createdEntities.Add(measure);

            #region 图表的可见性调整
            // CreateEntities hid this layer in the chart viewports, so it is turned back on for
            // every chart viewport.
            foreach(Viewport vp in viewports) {
                Mask mask = vp.LayerMask;
                mask.set_Display(largeLayer.ID, true);
                vp.LayerMask = mask;
            }
            #endregion //图表的可见性调整
            return createdEntities;
        }
        #endregion //创建尺寸

        /// <summary>
        /// 调整标准尺度的扩大系数。
        /// </summary>
        /// <param name="routeTextEntities">传送路径文本实体</param>
        /// <param name="jointTextEntities">连接件文本实体</param>
        /// <param name="measureEntities">尺寸实体</param>
        private void AdjustStandardScale(DbEntities routeTextEntities, DbEntities jointTextEntities, DbEntities measureEntities)
        {
            // 文字大小
            double routeTextScale = Application.Settings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale", -1);
            // A scale setting of exactly -1, the default when the key is absent, means "derive
            // it". Each element then gets the inverse of its drawing surface's TransformScale; for
            // example, 0.02 gives 50. A missing surface or a zero transform scale gives 1. Null
            // collections, from options that were off, are skipped.
            double jointTextScale = Application.Settings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.TextStandardScale", -1);
            double measureScale = Application.Settings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale", -1);
            // Positive settings were already applied at creation. Any value other than -1 leaves
            // the scales as they were set there.
            if(routeTextEntities != null && routeTextScale == -1) {
                foreach(DbEntity entity in routeTextEntities.Values) {
                    Text text = entity as Text;
                    if(text != null) {
                        if(text.OwnerDrawingSurface != null && text.OwnerDrawingSurface.TransformScale != 0) {
                            text.StandardScale = 1 / text.OwnerDrawingSurface.TransformScale;
                        } else {
                            text.StandardScale = 1;
                        }
                    }
                }
            }

            if(jointTextEntities != null && jointTextScale == -1) {
                foreach(DbEntity entity in jointTextEntities.Values) {
                    Text text = entity as Text;
                    if(text != null) {
                        if(text.OwnerDrawingSurface != null && text.OwnerDrawingSurface.TransformScale != 0) {
                            text.StandardScale = 1 / text.OwnerDrawingSurface.TransformScale;
                        } else {
                            text.StandardScale = 1;
                        }
                    }
                }
            }
            if(measureEntities != null && measureScale == -1) {
                foreach(DbEntity entity in measureEntities.Values) {
                    ValleLia.Entities.General.Measure measure = entity as ValleLia.Entities.General.Measure;
                    if(measure != null) {
                        if(measure.OwnerDrawingSurface != null && measure.OwnerDrawingSurface.TransformScale != 0) {
                            measure.StandardScale = 1 / measure.OwnerDrawingSurface.TransformScale;
                        } else {
                            measure.StandardScale = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获得布局中模板视口。
        /// </summary>
        /// <param name="layout">布局</param>
        /// <param name="index">单元图表顺序</param>
        /// <returns>模板视口列表</returns>
        private List<Viewport> GetTemplateViewports(Layout layout, int index)
        {
            // Slot 0 maps to viewports named "Template1", slot 1 to "Template2", and so on. Every
            // viewport of the layout with that exact name is returned, which may be none.
            List<Viewport> viewports = new List<Viewport>();
            string name = "Template" + (index + 1);
            foreach(DbEntity entity in this.FindEntities(new FindViewports(layout.ID))) {
                Viewport viewport = entity as Viewport;
                if(viewport == null) {
                    continue;
                }
                if(viewport.Name == name) {
                    viewports.Add(viewport);
                }
            }
            return viewports;
        }

        /// <summary>
        /// 删除模板视口。
        /// </summary>
        /// <param name="layout">布局</param>
        /// <param name="index">单元图表顺序</param>
        private void DeleteTemplateViewports(Layout layout, int index)
        {
            // Used for slots that a pass continues only as a table, and for slots left unused at
            // the end.
            List<Viewport> viewports = this.GetTemplateViewports(layout, index);
            foreach(Viewport viewport in viewports) {
                viewport.Delete();
            }
        }

        /// <summary>
        /// Each chart viewport is fitted to the range of the given entities as seen through its
        /// matching drawing viewport, passing 0.1 and true to Fit. Viewports for which GetFitRange
        /// finds no range are left unchanged.
        /// </summary>
        private void FitViewports(List<Viewport> viewports, DbEntities entities)
        {
            foreach(Viewport uiViewport in viewports) {
                ValleLia.Drawing.Viewport viewport = this.Viewports[uiViewport.ID];

                RectangleF range = RectangleF.Empty;
                if(this.GetFitRange(entities, viewport, ref range)) {
                    uiViewport.Fit(range, 0.1, true);
                }
            }
        }

        /// <summary>
        /// 集合接头。
        /// </summary>
        /// <param name="systematicPipeForSpiralDuct">系统类型 - 主配管</param>
        /// <param name="joints">接头</param>
        /// <param name="counts">计数</param>
        private void AggregateJoints(SystematicPipeForSpiralDuct systematicPipeForSpiralDuct, List<FabricateJointForSpiralDuct> joints, List<int> counts)
        {
            // Gathers the joints with a nonzero ID that are not hidden on unit charts, in the same
            // order as CollectSystematicEntities. Joints whose unit IsEquals an earlier one are
            // merged. For example, A, B, A2 with A2 equal to A give joints [A, B] and counts [2,
            // 1].
            FabricateDataForSpiralDuct data = systematicPipeForSpiralDuct.DataForSpiralDcut;
            List<FabricateJointForSpiralDuct> checks = new List<FabricateJointForSpiralDuct>();
            if(data.BeforeJointForSpiralDuct != null) {
                if(data.BeforeJointForSpiralDuct.ID != 0 && !data.BeforeJointForSpiralDuct.HideUnitChart) {
                    checks.Add(data.BeforeJointForSpiralDuct);
                }
                if(data.BeforeJointForSpiralDuct.FollowJoints != null) {
                    foreach(FabricateJoint followJoint in data.BeforeJointForSpiralDuct.FollowJoints) {
                        if(followJoint.ID != 0 && !followJoint.HideUnitChart) {
                            FabricateJointForSpiralDuct followJointForSpiralDuct = followJoint as FabricateJointForSpiralDuct;
                            if(followJointForSpiralDuct != null) {
                                checks.Add(followJointForSpiralDuct);
                            }
                        }
                    }
                }
                if(data.BeforeJointForSpiralDuct.OverJoints != null) {
                    foreach(FabricateJoint overJoint in data.BeforeJointForSpiralDuct.OverJoints) {
                        if(overJoint.ID != 0 && !overJoint.HideUnitChart) {
                            FabricateJointForSpiralDuct overJointForSpiralDuct = overJoint as FabricateJointForSpiralDuct;
                            if(overJointForSpiralDuct != null) {
                                checks.Add(overJointForSpiralDuct);
                            }
                        }
                    }
                }
            }
            if(data.NextJointForSpiralDuct != null) {
                if(data.NextJointForSpiralDuct.ID != 0 && !data.NextJointForSpiralDuct.HideUnitChart) {
                    checks.Add(data.NextJointForSpiralDuct);
                }
                if(data.NextJointForSpiralDuct.FollowJoints != null) {
                    foreach(FabricateJoint followJoint in data.NextJointForSpiralDuct.FollowJoints) {
                        if(followJoint.ID != 0 && !followJoint.HideUnitChart) {
                            FabricateJointForSpiralDuct followJointForSpiralDuct = followJoint as FabricateJointForSpiralDuct;
                            if(followJointForSpiralDuct != null) {
                                checks.Add(followJointForSpiralDuct);
                            }
                        }
                    }
                }
                if(data.NextJointForSpiralDuct.OverJoints != null) {
                    foreach(FabricateJoint overJoint in data.NextJointForSpiralDuct.OverJoints) {
                        if(overJoint.ID != 0 && !overJoint.HideUnitChart) {
                            FabricateJointForSpiralDuct overJointForSpiralDuct = overJoint as FabricateJointForSpiralDuct;
                            if(overJointForSpiralDuct != null) {
                                checks.Add(overJointForSpiralDuct);
                            }
                        }
                    }
                }
            }
            foreach(FabricateJointForSpiralDuct check in checks) {
                int index;
                // Linear search for an equal unit among the joints kept so far; the index reaching
                // joints.Count means none matched.
                for(index = 0; index < joints.Count; ++index) {
                    if(joints[index].FabricateSpiralDuctUnit.IsEquals(check.FabricateSpiralDuctUnit)) {
                        break;
                    }
                }
                if(index < joints.Count) {
                    int count = counts[index] + 1;
                    counts[index] = count;
                    continue;
                }
                joints.Add(check);
                counts.Add(1);
            }
        }

        /// <summary>
        /// 设置文本的值。
        /// </summary>
        /// <returns>图表数</returns>
        private int SetTexts(Layout layout, int index, SettingsProvider settings, string systematicName, string note, int unitCount, FabricatePipeForSpiralDuct pipe, List<FabricateJointForSpiralDuct> joints, List<int> counts, int start)
        {
            //--------取得数据--------
            // 行数和行高
            int rowCount = this.Settings.GetInt32("UnitChartBlockRowCount", 0);
            // rowCount is the table row limit per slot, default 0; rowHeight is the step between
            // rows, default 6. With rowCount 0 each call still writes one joint row, but the pipe
            // row never fits.
            double rowHeight = this.Settings.GetDouble("UnitChartRowHeight", 6);

            // Slot 0 uses bare markers such as "**系统名"; slot n uses n+1, for example "**系统名2" for
            // index 1.
            string subCount = index != 0 ? (index + 1).ToString() : "";

            // 尺寸格式
            string decimalPointBit = Application.Settings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0) == 0 ? "#,##0" : "#,##0.0";

            // 接管名称
            string pipeName = null;
            // pipeName stays null when there is no pipe or its name is empty, and then the "**管材"
            // marker is left in place.
            if(pipe != null && !string.IsNullOrEmpty(pipe.Name)) {
                pipeName = pipe.Name;
            }

            // 接头名称
            string jointName = null;
            // The joint-name marker takes the name of the first joint written in this call, not of
            // the first joint overall.
            if(start < joints.Count && !string.IsNullOrEmpty(joints[start].JointName)) {
                jointName = joints[start].JointName;
            }
            //--------取得数据--------

            #region 添加图表信息
            List<Text> textList = new List<Text>();//存储用作block的形状文本
            // Single-value markers are replaced in place: date, drawing name, this slot's system
            // name, pipe name, joint name, and "×n" only when unitCount is at least 2. This slot's
            // per-row markers are collected as row templates. A "***" marker takes the saved
            // drawing setting "UnitChartSpiralDuct." plus the rest of its text, when that key
            // exists.
            foreach(DbEntity entity in this.FindEntities(new FindTexts(layout.ID))) {
                Text text = entity as Text;
                if(text == null) {
                    continue;
                }
                string stringFormat = text.StringFormat;
                if(string.IsNullOrEmpty(stringFormat)) {
                    continue;
                }
                if(!stringFormat.StartsWith("**") && !stringFormat.StartsWith("***")) {
                    continue;
                }
                if(stringFormat == "**日期") {
                    text.StringFormat = DateTime.Today.ToString("yyyy年M月d日");
                } else if(stringFormat == "**图纸名") {
                    text.StringFormat = settings.GetString("UnitChartSpiralDuct.DocumentName", "");
                } else if(stringFormat == "**系统名" + subCount) {
                    text.StringFormat = systematicName;
                } else if(stringFormat == "**管材" && pipeName != null) {
                    text.StringFormat = pipeName;
                } else if(stringFormat == "**管件" && jointName != null) {
                    text.StringFormat = jointName;
                } else if(stringFormat == "**重复数" + subCount && 2 <= unitCount) {
                    text.StringFormat = "×" + unitCount;
                } else if(stringFormat == "**No" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**单品名" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**规格·尺寸" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**代号" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**尺寸" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**长度" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**个数" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**板厚" + subCount) {
                    textList.Add(text);
                } else if(stringFormat == "**备注" + subCount) {
                    textList.Add(text);
                } else if(settings.ContainsKey("UnitChartSpiralDuct." + stringFormat.Substring("***".Length))) {
                    text.StringFormat = settings.GetString("UnitChartSpiralDuct." + stringFormat.Substring("***".Length), "");
                }
            }
            // sets counts the rows written in this call, and it also gives each row's downward
            // offset. joint walks the aggregated joints from start.
            int sets = 0;                         //当前设置

            int joint = start;//当前连接件
            if(start < joints.Count) {
                do {
                    // Every row template is cloned per row and moved down by sets × rowHeight; for
                    // example, the third row at height 6 sits 12 below the templates. The
                    // templates keep their markers and are deleted later by DeleteFormatText.
                    for(int i = 0; i < textList.Count; ++i) {
                        Text text = (Text)this.CreateEntity(textList[i]);

                        #region 更新位置
                        Point basePoint = text.BasePoint;
                        double moveDis = sets * rowHeight;
                        basePoint.Y -= moveDis;
                        text.BasePoint = basePoint;
                        #endregion //更新位置

                        #region 设定值
                        string str = text.StringFormat;

                        //--------接管规格--------
                        if(str == "**单品名" + subCount) {
                            // In joint rows, "**规格·尺寸" and "**代号" both take the joint's Code.
                            // "**No", "**长度" and "**备注" keep their marker text, so
                            // DeleteFormatText removes them and those cells stay blank.
                            text.StringFormat = joints[joint].JointName;
                        } else if(str == "**规格·尺寸" + subCount) {
                            text.StringFormat = joints[joint].Code;
                        } else if(str == "**代号" + subCount) {
                            text.StringFormat = joints[joint].Code;
                        } else if(str == "**尺寸" + subCount) {
                            text.StringFormat = joints[joint].SizeWithUnit;
                        } else if(str == "**个数" + subCount) {
                            int countTemp = counts[joint];
                            text.StringFormat = countTemp.ToString();
                        } else if(str == "**板厚" + subCount) {
                            string thickness;
                            // 仅在有意义的情况下输出
                            if(0 <= joints[joint].Thickness) {
                                // Thickness is printed with one decimal only when it is 0 or more;
                                // a negative value leaves the cell empty.
                                thickness = joints[joint].Thickness.ToString("0.0");
                            } else {
                                thickness = "";
                            }
                            text.StringFormat = thickness;
                        }
                        //--------接管规格--------
                        #endregion //设定值
                    }
                    ++sets;

                    // 指定文本的最大行数
                    if(rowCount <= sets || (Info.AcademicOption && 2 < sets)) {
                        // Stops when the slot's row limit is reached, leaving the remaining joints
                        // for the caller's next pass. With the academic option it stops after
                        // three rows.
                        break;
                    }
                    ++joint;
                } while(joint < joints.Count);
            }

            /// 大学版本，写入两个信息后退出。
            if(Info.AcademicOption && 2 < sets) {
                // Returning here skips the pipe row, so with the academic option the pipe row is
                // not written once three joint rows exist.
                return sets;
            }

            #region 接管的场合
            // The pipe row follows the joint rows only if the slot still has room. Otherwise the
            // next pass has start equal to joints.Count, skips the joint loop and writes only the
            // pipe row.
            if(pipe != null) {
                if(sets < rowCount) {
                    for(int i = 0; i < textList.Count; ++i) {
                        Text text = (Text)this.CreateEntity(textList[i]);

                        #region 更新位置
                        Point basePoint = text.BasePoint;
                        double moveDis = sets * rowHeight;
                        basePoint.Y -= moveDis;
                        text.BasePoint = basePoint;
                        #endregion //更新位置

                        #region 设定值
                        string str = text.StringFormat;

                        //--------接管规格--------
                        if(str == "**No" + subCount) {
                            // The pipe row is numbered "1" with count 1. Both "**规格·尺寸" and "**长度"
                            // show the real-line length in the chosen format, with or without one
                            // decimal, and become "×××" under the academic option. The note fills
                            // "**备注".
                            text.StringFormat = "1";
                        } else if(str == "**单品名" + subCount) {
                            text.StringFormat = pipe.Name;
                        } else if(str == "**规格·尺寸" + subCount) {
                            // 大学版本，将尺寸值隐藏
                            if(Info.AcademicOption) {
                                text.StringFormat = "×××";
                            } else {
                                double dn = pipe.LengthRealLines;
                                text.StringFormat = dn.ToString(decimalPointBit);
                            }
                        } else if(str == "**代号" + subCount) {
                            text.StringFormat = pipe.Code;
                        } else if(str == "**尺寸" + subCount) {
                            text.StringFormat = pipe.SizeWithUnit;
                        } else if(str == "**长度" + subCount) {
                            // 大学版本，将尺寸值隐藏
                            if(Info.AcademicOption) {
                                text.StringFormat = "×××";
                            } else {
                                double length = pipe.LengthRealLines;
                                text.StringFormat = length.ToString(decimalPointBit);
                            }
                        } else if(str == "**个数" + subCount) {
                            text.StringFormat = "1";
                        } else if(str == "**板厚" + subCount) {
                            double thickness = pipe.Thickness;
                            text.StringFormat = thickness.ToString("0.0");
                        } else if(str == "**备注" + subCount) {
                            text.StringFormat = note;
                        }
                        //--------接管规格--------
                        #endregion //设定值
                    }
                    ++sets;
                }
            }
            #endregion //接管的场合
            #endregion //添加图表信息
            // The count includes the pipe row when it was written. The caller adds it to
            // jointIndex, whose target is the number of distinct joints plus one.
            return sets;
        }

        /// <summary>
        /// 删除格式化文本。
        /// </summary>
        /// <param name="layout">布局</param>
        private void DeleteFormatText(Layout layout)
        {
            // Deletes every text on the layout whose format is empty or starts with "**", which
            // covers leftover markers and row templates. Texts with a null format are kept.
            foreach(DbEntity entity in this.FindEntities(new FindTexts(layout.ID))) {
                Text text = entity as Text;
                if(text == null) {
                    continue;
                }
                if(text.StringFormat == null) {
                    continue;
                }
                if(string.IsNullOrEmpty(text.StringFormat) || text.StringFormat.StartsWith("**") || text.StringFormat.StartsWith("***")) {
                    text.Delete();
                }
            }
        }

        /// <summary>
        /// 从设置加载文本格式设置。
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="defaultIndexKey">默认使用的文本调色板序号的场合</param>
        /// <returns>文本格式的设置</returns>
        private TextFormatSetting LoadTextFormatSetting(string key, string defaultIndexKey)
        {
            // When the specific key prefix does not load, the default palette entry
            // "Default.TextFormatSettings.<n>." is loaded instead, with n read from
            // defaultIndexKey and defaulting to 0.
            TextFormatSetting textFormatSetting = new TextFormatSetting();
            if(!textFormatSetting.Load(key, Application.Settings)) {
                int index = Application.Settings.GetInt32(defaultIndexKey, 0);
                textFormatSetting.Load("Default.TextFormatSettings." + index + ".", Application.Settings);
            }
            return textFormatSetting;
        }

        /// <summary>
        /// 尺寸格式设定从配置读取。
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="defaultIndexKey">使用默认配色表的序列的场合</param>
        /// <returns>尺寸格式设定</returns>
        private MeasureStyleSetting LoadMeasureStyleSetting(string key, string defaultIndexKey)
        {
            // Same fallback as LoadTextFormatSetting, using the
            // "Default.MeasureStyleSettings.<n>." entries.
            MeasureStyleSetting measureStyleSetting = new MeasureStyleSetting();
            if(!measureStyleSetting.Load(key, Application.Settings)) {
                int index = Application.Settings.GetInt32(defaultIndexKey, 0);
                measureStyleSetting.Load("Default.MeasureStyleSettings." + index + ".", Application.Settings);
            }
            return measureStyleSetting;
        }

        /// <summary>
        /// 消除配件子集重复。
        /// </summary>
        /// <param name="entities">实体</param>
        /// <param name="replacedInfo">替换信息</param>
        /// <param name="replacedCustomPatternNo">替换自定义模式编号</param>
        private void CreateFacilityPartsSubSet(DbEntities entities, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo)
        {
            // Each incoming PartsSubSet is matched by exact name against the subsets present
            // before the call, or copied with remapped pattern numbers, and the old-to-new ID is
            // recorded in replacedInfo. New copies are not added to the search list, so two
            // incoming subsets with the same name produce two copies.
            DbEntities oldEntities = this.FindEntities(typeof(PartsSubSet));
            foreach(DbEntity entity in entities.Values) {
                PartsSubSet partsSubset = entity as PartsSubSet;
                if(partsSubset != null) {
                    DbEntity oldEntity = null;
                    foreach(PartsSubSet temp in oldEntities.Values) {
                        if(temp.Name == partsSubset.Name) {
                            oldEntity = temp;
                            break;
                        }
                    }
                    if(oldEntity == null) {
                        oldEntity = this.CreateEntity(partsSubset);
                        oldEntity.ReplacedPatternNo(replacedCustomPatternNo);
                        if(oldEntity == null) {
                            continue;
                        }
                    }
                    replacedInfo.SetNewID(partsSubset.ID, oldEntity.ID);
                }
            }
        }

        /// <summary>
        /// 为图层获取文件名。
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>图层的文件名</returns>
        private string GetLayerFileName(string path)
        {
            // Starts with the file name and its extension, such as "UnitChartSpiralDuct.reb".
            // While a layer already uses the name, it tries "UnitChartSpiralDuct(2)", "(3)" and so
            // on, without the extension.
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            var fileName = name + extension;
            var extraCount = 1;
            if(this.Layers.IsUsedFileName(fileName)) {
                do {
                    ++extraCount;
                    fileName = name + "(" + extraCount + ")";
                } while(this.Layers.IsUsedFileName(fileName));
            }
            return fileName;
        }

        #endregion //函数

        #region 类

        #region FindLayoutEntities
        /// <summary>
        /// 搜索布局的实体。
        /// </summary>
        private class FindLayoutEntities : FindEntities
        {
            private uint layoutID;		// 布局

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="layoutID">布局</param>
            public FindLayoutEntities(uint layoutID)
            {
                this.layoutID = layoutID;
            }

            /// <summary>
            /// 是否有效的图元实体。
            /// </summary>
            public override bool IsEnable(DbEntity entity)
            {
                // Only CommonEntity objects whose LayoutID equals the given layout match; every
                // other entity is rejected.
                CommonEntity commonEntity = entity as CommonEntity;
                if(commonEntity == null) {
                    return false;
                }
                return commonEntity.LayoutID == layoutID;
            }
        }
        #endregion //FindLayoutEntities

        #region FindViewports
        /// <summary>
        /// 搜索布局的视口。
        /// </summary>
        private class FindViewports : FindEntities
        {
            private uint layoutID;		// 布局

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="layoutID">布局</param>
            public FindViewports(uint layoutID)
            {
                this.layoutID = layoutID;
            }

            /// <summary>
            /// 是否有效的图元实体。
            /// </summary>
            public override bool IsEnable(DbEntity entity)
            {
                // Matches only Viewport entities owned by the given layout; GetTemplateViewports
                // then filters them by name.
                Viewport viewport = entity as Viewport;
                if(viewport == null) {
                    return false;
                }
                return viewport.LayoutID == layoutID;
            }
        }
        #endregion //FindViewports

        #region FindTexts
        /// <summary>
        /// 搜索文本。
        /// </summary>
        private class FindTexts : FindEntities
        {
            private uint layoutID;		// 布局

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="layoutID">布局</param>
            public FindTexts(uint layoutID)
            {
                this.layoutID = layoutID;
            }

            /// <summary>
            /// 是否有效的图元实体。
            /// </summary>
            public override bool IsEnable(DbEntity entity)
            {
                // Matches only Text entities on the given layout. GetTemplateChartCount, SetTexts
                // and DeleteFormatText all scan the layout's texts through this filter.
                Text text = entity as Text;
                if(text == null) {
                    return false;
                }
                return text.LayoutID == layoutID;
            }
        }

        #endregion //FindTexts
        #endregion //类
    }
}
