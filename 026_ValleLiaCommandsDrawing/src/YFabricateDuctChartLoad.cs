/*
 * Runs the command that turns exported duct data into chart layouts, placing each part in a
 * numbered template viewport of a layout copied from the "Template" layout. OnInitialize reads the
 * CSV and save options. OnStart loads the templates, copies the template layers, and groups and
 * de-duplicates the data. For each part it then either draws the part with the owner-draw methods,
 * one view per opening plane, or copies its figure layer and fills in the measure texts.
 * SetEntitiesToViewport steps through the template viewports with a running counter: each time the
 * counter restarts at 1 it copies the template layout, and it extends the layout name with the
 * system numbers the layout holds. ConvertReservedWord fills placeholder texts that start with
 * "**", and any left over are deleted when a layout is finished; the command ends by tidying
 * layouts and viewports and saving unless told not to.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Group = ValleLia.Entities.Drawing.Group;
using Point = ValleLia.Math.Point;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ダクト単品図を作成するコマンド
    /// </summary>
    public partial class YFabricateDuctChartLoad : YFabricateDuctCommonCommand
    {
        #region フィールド

        /// <summary>
        /// noSave, outputCSV, saveCsvFileName and isShiftJIS are set from the args in OnInitialize.
        /// outputCSV and saveCsvFileName control the CSV step at the end of OnStart.
        /// </summary>
        private bool noSave;
        private bool outputCSV;
        private string saveCsvFileName;
        private bool isShiftJIS;
        /// <summary>
        /// layoutID and layerID are the filter values read by FindEntitiesCallback and
        /// FindEntitiesCallbackUnitChartLayer. Each is set just before the FindEntities call that
        /// uses it.
        /// </summary>
        private uint layoutID;
        private uint layerID;
        /// <summary>
        /// This is the number of "Template" viewports in the template layout. SetEntitiesToViewport
        /// restarts its slot counter after this many views.
        /// </summary>
        private int viewportsInTemplateCount;
        /// <summary>
        /// Every viewport name handed out during this run is kept here, so GetUniqueViewportName
        /// avoids repeats across all the layouts the command makes.
        /// </summary>
        private List<string> usedViewportNameList;
        private Database loadDatabase;
        private FabricateDuctParameters fabricateDuctParameters;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public YFabricateDuctChartLoad()
        {
            this.usedViewportNameList = new List<string>();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// このコマンドのパラメータを初期化します。
        /// </summary>
        /// <param name="cmd">コマンドライン配列</param>
        /// <param name="args">共通パラメータ配列</param>
        /// <param name="selectEntity">選択された図形情報</param>
        /// <returns>パラメータの設定に成功した場合は true、失敗した場合は false</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is cleared, and args[0] is not read here.
            selectEntity.Clear();

            // One argument or none keeps the defaults, and two or three arguments are rejected.
            // Four or more set the CSV options from args[1] to args[3], and a fifth argument equal
            // to "NoSave" skips saving at the end.
            if (args.Length > 1)
            {
                if (args.Length < 4)
                {
                    return false;
                }

                this.outputCSV = StringConvert.ToBoolean(args[1]);
                this.saveCsvFileName = args[2];
                this.isShiftJIS = StringConvert.ToBoolean(args[3]);
            }
            if (args.Length > 4)
            {
                this.noSave = args[4] == "NoSave";
            }


            return true;
        }

        /// <summary>
        /// コマンドを開始します。
        /// </summary>
        public override void OnStart()
        {
            // ParseXml runs before the template files are loaded, but its result is checked only
            // after LoadFile succeeds, so a load failure is reported first.
            var exportValues = this.ParseXml();
            if (this.LoadFile() == false)
            {
                Application.Message.Error("保存したダクト単品図の図面を開くことができませんでした。");
                this.CommandEnd();
                return;
            }

            if (exportValues.Count == 0)
            {
                Application.Message.Error("ダクト単品図を作成する系統がありません。");
                this.CommandEnd();
                return;
            }

            var templateLayout = this.GetTemplateLayout();
            if (templateLayout == null)
            {
                Application.Message.Error("テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。");
                this.CommandEnd();
                return;
            }

            // The count is taken once and used for every layout copied from this template.
            this.viewportsInTemplateCount = this.GetTemplateViewportCount(templateLayout.ID);

            // Copying the loaded layers first fills layerReplacedInfo with the mapping from loaded
            // layer IDs to new ones. CopyEntities and the drawing methods receive that mapping
            // afterwards.
            var layerReplacedInfo = new ReplacedInformation();
            var layerList = this.loadDatabase.FindEntities(typeof(ValleLia.Entities.Drawing.Layer));
            this.CreateEntities(layerList, layerReplacedInfo);


            #region ダクト品番情報（部材ID200）、チャンバー品番情報（部材ID205、204）、接続系品番情報（部材ID206）を作る
            //系統毎に操作できるように保存する
            var exportValuesBySameLayout = this.SortEntitiesBySameLayout(exportValues);

            // Duplicates are merged before drawing, so each distinct part takes one viewport slot
            // and its count appears in the table.
            exportValuesBySameLayout = this.UnionSameViewportTableText(exportValuesBySameLayout);

            // Through SetEntitiesToViewport's newLayoutID parameter, layerID receives the ID of
            // the layout currently being filled. selectLayoutID keeps the first layout created and
            // stays 0 if none is created.
            uint layerID = 0;
            uint selectLayoutID = 0;
            //系統（Layout）毎に操作する
            foreach (var exportValues1 in exportValuesBySameLayout)
            {
                //ビューポートテーブルに記載する数量用の連番
                int seqInViewport = 1;
                foreach (var fabricateDuctExportValue in exportValues1)
                {
                    //ダクト単品図作成パラメータ
                    var unitChartParameter = this.fabricateDuctParameters.GetUnitChartParameter(fabricateDuctExportValue.PartsInfos, fabricateDuctExportValue.Parameters);
                    // Parts without a matching chart parameter are skipped without a message and
                    // use no viewport slot.
                    if (unitChartParameter == null)
                    {
                        continue;
                    }

                    if (Application.get_Debug("角ダクト加工"))
                    {
                        this.DispMessage_NonExistentParameters(fabricateDuctExportValue, unitChartParameter.NonExistentParameters);
                    }
                    #region 部材ごとに図形を作る
                    //チャンバーの場合と、それ以外を作成
                    FabricateDuctCreateEntityArg createEntityArg;
                    // Chamber and box parts share one argument class, and connecting ducts get
                    // their own. Every other ID uses the base class, and IsOwnerDrawParts then
                    // decides whether the part is drawn or copied.
                    if (FabricateDuctCreateEntityArg.IsChamber(fabricateDuctExportValue) || FabricateDuctCreateEntityArg.IsBox(fabricateDuctExportValue))
                    {
                        createEntityArg = new FabricateDuctCreateBoxChamberEntityArg(fabricateDuctExportValue);
                    }
                    else if (FabricateDuctCreateEntityArg.IsConnectingDuct(fabricateDuctExportValue))
                    {
                        createEntityArg = new FabricateDuctCreateConnectingDuctEntityArg(fabricateDuctExportValue);
                    }
                    else
                    {
                        createEntityArg = new FabricateDuctCreateEntityArg(fabricateDuctExportValue);
                    }

                    if (createEntityArg.IsOwnerDrawParts())
                    {
                        // A part with openings gets one view per plane that carries openings, plus
                        // Top in every case. A part without openings gets a single Top view.
                        if ((fabricateDuctExportValue.Openings.Count) > 0)
                        {
                            Double minScale = 1;
                            List<Viewport> viewportList = new List<Viewport>();
                            // Planes are visited in enum declaration order, so their views take
                            // successive viewport slots in that order.
                            foreach (YFabricateDuctOpeningPlanes item in Enum.GetValues(typeof(YFabricateDuctOpeningPlanes)))
                            {
                                if (item == YFabricateDuctOpeningPlanes.None)
                                {
                                    continue;
                                }

                                List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane = new List<Dictionary<string, KeyValuePair<string, string>>>();
                                foreach (Dictionary<string, KeyValuePair<string, string>> opening in fabricateDuctExportValue.Openings)
                                {
                                    if (!opening.ContainsKey("開口面"))
                                    {
                                        continue;
                                    }

                                    var plane = opening["開口面"];
                                    // The Value of the opening's "開口面" entry is translated through
                                    // the FabricateDuctOutputOpeningFaces value list into an enum
                                    // name, which is compared with the plane's name.
                                    if (Application.ValueLists["FabricateDuctOutputOpeningFaces"].get_ValueOfName(plane.Value) == item.ToString())
                                    {
                                        openingsOnPlane.Add(opening);
                                    }
                                }
                                // Top is drawn even when no openings lie on it. Other planes
                                // without openings are skipped and use no slot.
                                if (item != YFabricateDuctOpeningPlanes.Top && openingsOnPlane.Count == 0)
                                {
                                    continue;
                                }
                                // Plane has to be set before the drawing call, because WH and L on
                                // the argument depend on it.
                                createEntityArg.Plane = item;

                                DbEntities newEntities = null;
                                if (createEntityArg.IsStraightDuct())
                                {
                                    newEntities = this.CreateStraightDuctWithOpeningEntities(createEntityArg, unitChartParameter, layerReplacedInfo, openingsOnPlane);
                                }
                                else if (!createEntityArg.IsChamber() && !createEntityArg.IsBox())
                                {
                                    newEntities = this.CreateConnectingDuctWithOpeningEntities(createEntityArg, unitChartParameter, layerReplacedInfo, openingsOnPlane);
                                }
                                else
                                {
                                    newEntities = this.CreateBoxChamberWithOpeningEntities(createEntityArg, unitChartParameter, layerReplacedInfo, openingsOnPlane);
                                }
                                // Each plane view uses one slot and may start a new layout when
                                // the counter wraps.
                                Viewport setEnitiesToViewport = this.SetEntitiesToViewport(
                                        newEntities, fabricateDuctExportValue, ref seqInViewport, templateLayout, ref layerID, ref selectLayoutID, item);
                                if (setEnitiesToViewport != null)
                                {
                                    viewportList.Add(setEnitiesToViewport);

                                    // minScale starts at 1, so all views of the part are brought
                                    // to the smallest scale found, capped at 1. For example,
                                    // scales 0.5 and 0.25 both become 0.25, while views that are
                                    // all above 1 are set to 1.
                                    if (setEnitiesToViewport.Scale < minScale)
                                    {
                                        minScale = setEnitiesToViewport.Scale;
                                    }
                                }
                            }
                            // Only views that got a viewport are rescaled; a null result from
                            // SetEntitiesToViewport was never added to the list.
                            foreach (Viewport viewport in viewportList)
                            {
                                viewport.Scale = minScale;
                            }
                        }
                        else
                        {
                            // Without openings only the Top view is drawn, and
                            // SetEntitiesToViewport is passed None. The viewport name then gets no
                            // plane suffix, and every table field for the slot is filled.
                            createEntityArg.Plane = YFabricateDuctOpeningPlanes.Top;

                            DbEntities newEntities = null;
                            if (createEntityArg.IsStraightDuct())
                            {
                                newEntities = this.CreateStraightDuctEntities(createEntityArg, unitChartParameter, layerReplacedInfo);
                            }
                            else if (!createEntityArg.IsChamber() && !createEntityArg.IsBox())
                            {
                                newEntities = this.CreateConnectingDuctEntities(createEntityArg, unitChartParameter, layerReplacedInfo);
                            }
                            else
                            {
                                newEntities = this.CreateBoxChamberEntities(createEntityArg, unitChartParameter, layerReplacedInfo);
                            }

                            this.SetEntitiesToViewport(
                                    newEntities, fabricateDuctExportValue, ref seqInViewport, templateLayout, ref layerID, ref selectLayoutID, YFabricateDuctOpeningPlanes.None);
                        }
                    }
                    else
                    {
                        #region ダクト以外の部材は図面ファイルの図形を複写して作る
                        //部材の向きを区別できるようにレイヤー名の「○」を向きで置き換える
                        string pahtLayerName = "";
                        if (fabricateDuctExportValue.PartsInfos.ContainsKey("向き"))
                        {
                            var direction = fabricateDuctExportValue.PartsInfos["向き"];
                            string typePath = "0";
                            // A direction Key of "0" removes the "○", and any other Key replaces
                            // it. For example, layer "T○" with direction "2" becomes "T2", while
                            // direction "0" or no "向き" entry gives "T".
                            if (direction.Key != typePath)
                            {
                                var value = fabricateDuctExportValue.PartsInfos["向き"];
                                pahtLayerName = value.Key;
                            }
                        }

                        var unitChartLayerName = unitChartParameter.UnitChartLayerName.Replace("○", pahtLayerName);
                        // The copies of the figure layer become this part's entities.
                        // SetMeasureValue writes parameter values into their texts and dimensions
                        // before the viewport is fitted.
                        var newEntities = this.CopyEntities(unitChartLayerName, layerReplacedInfo);
                        this.SetMeasureValue(newEntities, fabricateDuctExportValue, unitChartParameter);

                        var viewport = this.SetEntitiesToViewport(
                                                        newEntities,
                                                        fabricateDuctExportValue,
                                                        ref seqInViewport,
                                                        templateLayout,
                                                        ref layerID,
                                                        ref selectLayoutID,
                                                        YFabricateDuctOpeningPlanes.None
                                                        );
                        // Point entities are still in newEntities while the viewport is fitted and
                        // are deleted only afterwards.
                        this.DeleteDummyPointEntity(newEntities);

                        if (Application.get_Debug("角ダクト加工"))
                        {
                            this.DispMessage_LayerNameOfDuctFigures(viewport, unitChartLayerName, layerReplacedInfo);
                        }
                        #endregion
                    }
                    #endregion
                }
                // After the group's last part, the current layout's leftover placeholders and
                // unrenamed Template viewports are removed. Layouts that filled up earlier had
                // their leftover texts deleted when the counter wrapped.
                this.DeleteFormatText(layerID);
                this.DeleteUnusedViewport(layerID);
            }
            #endregion
            #region CSV出力
            // This runs after all groups, using the grouped and de-duplicated values and the
            // keywords gathered from the template layout.
            if (this.outputCSV)
            {
                string filePath = this.saveCsvFileName;
                var csvKeywordList = this.CreateCsvKeywordList(templateLayout.ID);
                this.CreateCSV(filePath, exportValuesBySameLayout, csvKeywordList);
            }
            #endregion
            #region 図面の保存
            // This is reported but does not stop the command; clean-up and saving still run.
            if (selectLayoutID == 0)
            {
                Application.Message.Error("ダクト単品図を作成する系統がありません。");
            }

            this.loadDatabase.Close();

            // The template layout stays in the document, but it is hidden and its group is moved
            // to the end of the layout order.
            templateLayout.TabHide = true;

            this.MoveTemplateLayoutGroupBack();

            // This runs after every DeleteUnusedViewport call, so it sees the final set of
            // viewport names.
            this.DeleteUnusedEntitiesInPrivateViewport();

            this.FlushUpdateEntities();
            this.SelectLayout(selectLayoutID);
            Settings.set_String("Application.Version", Application.Info.VersionText);
            this.CommandEnd();

            // Saving and purging are sent as main-form commands after CommandEnd.
            if (!this.noSave)
            {
                Application.MainForm.OnCommand("Doc.SaveDocument");
                Application.MainForm.OnCommand("Doc.Purge");
            }
            #endregion

        }
        /// <summary>
        /// 単品図エンティティをレイアウトのビューポートへ格納する
        /// </summary>
        /// <param name="entities">系統から単品図に生成したエンティティ</param>
        /// <param name="fabricateDuctExportValue">ダクト情報</param>
        /// <param name="templateNo">ダクト単品図テンプレートに記載する数量用の連番</param>
        /// <param name="templateLayout">ダクト単品図テンプレートレイアウト</param>
        /// <param name="newLayoutID">新規に作ったレイアウトのID</param>
        /// <param name="selectLayoutID">選択するレイアウトのID</param>
        /// <param name="plane">開口面</param>
        private Viewport SetEntitiesToViewport(DbEntities entities, FabricateDuctExportValue fabricateDuctExportValue, ref int templateNo,
            Layout templateLayout, ref uint newLayoutID, ref uint selectLayoutID,
            YFabricateDuctOpeningPlanes plane
            )
        {
            // YSystematics must hold both "系統名" and "番号", because the indexers are used without a
            // check.
            var systematicName = fabricateDuctExportValue.YSystematics["系統名"];
            string systematicNo;
            systematicNo = fabricateDuctExportValue.YSystematics["番号"];
            // Slot 1 means a fresh layout. The template layout is copied into the system name's
            // tab group with a unique name such as "SA-3", and its un-numbered placeholders are
            // filled from this part.
            if (templateNo == 1)
            {
                String layoutName = this.GetUniqueLayoutName(systematicName, string.Format("{0}-{1}", systematicName, systematicNo));
                newLayoutID = this.CopyLayout(templateLayout, systematicName, layoutName);

                this.SetTextToTable(newLayoutID, fabricateDuctExportValue, "", YFabricateDuctOpeningPlanes.None);
                if (selectLayoutID == 0)
                {
                    selectLayoutID = newLayoutID;
                }
            }
            else
            {
                // Later parts add their system number to the layout name: consecutive numbers form
                // a range and others are separated by commas. For example, "SA-1" with number 2
                // becomes "SA-1～2", then 3 gives "SA-1～3", then 5 gives "SA-1～3,5"; an equal
                // number leaves the name unchanged.
                var layout = this.FindEntity(newLayoutID) as Layout;
                if (layout != null)
                {
                    string val1 = "[^-]*?)([,～]{0,1})([0-9]+)$";
                    string val2 = "-";
                    // Group 1 takes everything before the last number and its optional "," or "～",
                    // and group 3 takes that last number. The system name is escaped, so regex
                    // characters in it are matched literally.
                    var m = new Regex("^(" + Regex.Escape(systematicName) + val2 + val1).Match(layout.Name);
                    if (m.Success && m.Groups.Count == 4)
                    {
                        int preNum = StringConvert.ToInt32(m.Groups[3].Value);
                        int currentNum = StringConvert.ToInt32(systematicNo);
                        if (preNum != currentNum)
                        {
                            if (preNum + 1 == currentNum)
                            {
                                string val3 = "～";
                                if (m.Groups[2].Value == val3)
                                {
                                    // This extends an existing range: for "SA-1～2" plus 3, group 1
                                    // "SA-1" and the "～" are kept and 3 is appended.
                                    layout.Name = m.Groups[1].Value + m.Groups[2].Value + systematicNo;
                                }
                                else
                                {
                                    string val4 = "～";
                                    layout.Name = layout.Name + val4 + systematicNo;
                                }
                            }
                            else
                            {
                                string val5 = ",";
                                layout.Name = layout.Name + val5 + systematicNo;
                            }
                        }
                    }
                }
            }

            // ビューポートを作る
            var viewport = this.SetViewportNameAndFit(entities, newLayoutID, templateNo, systematicName, systematicNo, plane);

            var templateNoForText = templateNo;
            this.SetTextToTable(newLayoutID, fabricateDuctExportValue, templateNoForText.ToString(), plane);

            // templateNo is passed by ref, so OnStart's counter advances. When it reaches
            // viewportsInTemplateCount+1 the layout is full: its leftover placeholders are deleted
            // and the next view starts a new layout. With 3 template viewports, the 3rd view
            // resets the counter to 1.
            templateNo++;

            if (templateNo == (viewportsInTemplateCount + 1))
            {
                this.DeleteFormatText(newLayoutID);

                templateNo = 1;
            }

            return viewport;
        }
        /// <summary>
        /// 図形がテンプレートのレイアウトに配置されているかどうかを判定します。
        /// </summary>
        /// <param name="entity">判定する図形</param>
        /// <returns>対象のレイアウトに配置されている場合は true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindEntitiesCallback(DbEntity entity)
        {
            // Only CommonEntity instances on the layout held in the layoutID field pass.
            // CopyLayout sets that field just before using this filter, and the attribute marshals
            // the result as a one-byte value.
            var commonEntity = entity as CommonEntity;
            return commonEntity != null && commonEntity.LayoutID == this.layoutID;
        }
        /// <summary>
        /// 図形が対象のレイヤーに配置されているかどうかを判定します。
        /// </summary>
        /// <param name="entity">判定する図形</param>
        /// <returns>対象のレイヤーに配置されている場合は true</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindEntitiesCallbackUnitChartLayer(DbEntity entity)
        {
            // Matches entities on the layer held in the layerID field, which CopyEntities sets
            // before each search.
            return entity.LayerID == this.layerID;
        }
        /// <summary>
        /// ユニークなビューポートの名前を取得する
        /// </summary>
        /// <param name="viewportName"></param>
        /// <returns></returns>
        private string GetUniqueViewportName(String viewportName)
        {
            // The name is made unique against every name issued earlier in this run and then
            // recorded, so later calls avoid it too.
            String name = StringConvert.GetUniqueName(viewportName, this.usedViewportNameList);
            this.usedViewportNameList.Add(name);
            return name;
        }
        /// <summary>
        /// ユニークなレイアウト名を取得する
        /// </summary>
        /// <param name="groupName">レイアウトのグループ名</param>
        /// <param name="layoutName">レイアウト名</param>
        /// <returns>ユニークなレイアウト名</returns>
        private string GetUniqueLayoutName(String groupName, String layoutName)
        {
            // Only layouts in the same tab group are compared, so the same name may exist in other
            // groups.
            var existingNames = new List<string>();
            foreach (var layout in this.Layouts.Values)
            {
                if (layout.TabGroupText == groupName)
                {
                    existingNames.Add(layout.Name);
                }

            }

            String uniqueLayoutName = StringConvert.GetUniqueName(layoutName, existingNames);
            return uniqueLayoutName;
        }
        /// <summary>
        /// ダクト単品図テンプレートレイアウトをコピーする
        /// </summary>
        /// <param name="templateLayout">テンプレートレイアウト</param>
        /// <param name="groupName">コピーしたレイアウトのグループ名</param>
        /// <param name="newLayoutName">コピーしたレイアウトのタブ名</param>
        /// <returns>新しく作成したレイアウトのID</returns>
        private uint CopyLayout(Layout templateLayout, String groupName, String newLayoutName)
        {
            #region コピー処理
            //レイアウト配下のビューポート一覧を作り、同じ情報で対象のレイアウトへ複写
            if (templateLayout == null)
            {
                // A null template creates nothing and returns 0.
                return 0;
            }

            // CreateEntity copies the layout entity, and the copy then gets its own name, paper
            // size, visible tab and tab group.
            var copyLayout = (Layout)this.CreateEntity(templateLayout);
            copyLayout.Name = newLayoutName;
            SizeF layoutPaperSize = new SizeF
            {
                Height = templateLayout.PaperHeight,
                Width = templateLayout.PaperWidth
            };
            copyLayout.PaperSize = layoutPaperSize;
            copyLayout.TabHide = false;
            copyLayout.TabGroup = groupName;

            var layout = this.Layouts[templateLayout.ID];
            // Each template viewport is recreated on the new layout with its name kept, so
            // GetViewport can find the "Template<n>" slots in the copy.
            foreach (var viewportBase in layout.ViewportList.List)
            {
                var templateViewport = this.FindEntity(viewportBase.ID) as Viewport;
                if (templateViewport != null)
                {
                    Viewport viewport = (Viewport)this.CreateEntity(typeof(Viewport));
                    viewport.LayoutID = copyLayout.ID;
                    viewport.Name = templateViewport.Name;
                    viewport.Scale = templateViewport.Scale;
                    Math.View targetView = templateViewport.View;
                    viewport.View = targetView;
                    RectangleF targetRange = templateViewport.Range;
                    viewport.Range = targetRange;
                    viewport.MarginLeft = templateViewport.MarginLeft;
                    viewport.MarginTop = templateViewport.MarginTop;
                    viewport.MarginRight = templateViewport.MarginRight;
                    viewport.MarginBottom = templateViewport.MarginBottom;
                    Point targetOffset = templateViewport.Offset;
                    viewport.Offset = targetOffset;
                    // The sort number is taken from the template layout's viewport list plus one.
                    viewport.SortNo = layout.ViewportList.GetMaximumSortNo() + 1;
                    viewport.EnabledGrid = templateViewport.EnabledGrid;
                    viewport.GridPitchPaperMode = templateViewport.GridPitchPaperMode;
                    viewport.GridPitch = templateViewport.GridPitch;
                    Point gridOrigin = templateViewport.GridOrigin;
                    viewport.GridOrigin = gridOrigin;
                    viewport.EnabledPlanBasePoint = templateViewport.EnabledPlanBasePoint;
                    viewport.EnabledFloorHeightLine = templateViewport.EnabledFloorHeightLine;
                    viewport.ReferenceViewportNames = templateViewport.ReferenceViewportNames;
                    viewport.LayerMask = templateViewport.LayerMask;
                    viewport.ExternalLayerMask = templateViewport.ExternalLayerMask;
                    viewport.Clip = templateViewport.Clip;
                    viewport.HideEntityIDs = templateViewport.HideEntityIDs;
                    viewport.ShowEntityIDs = templateViewport.ShowEntityIDs;
                    viewport.Lock = templateViewport.Lock;
                    viewport.FloorMask = templateViewport.FloorMask;
                    viewport.ExternalFloorMask = templateViewport.ExternalFloorMask;
                    viewport.EnablePrint = templateViewport.EnablePrint;
                    viewport.FramePenColor = templateViewport.FramePenColor;
                    viewport.FramePenWidth = templateViewport.FramePenWidth;
                    viewport.FramePenPattern = templateViewport.FramePenPattern;
                    viewport.EnableViewportNamePrint = templateViewport.EnableViewportNamePrint;
                    viewport.ViewportNamePrint = templateViewport.ViewportNamePrint;
                    viewport.ViewportNamePosition = templateViewport.ViewportNamePosition;
                    viewport.ViewportNameColor = templateViewport.ViewportNameColor;
                    viewport.ViewportNameFontName = templateViewport.ViewportNameFontName;
                    viewport.ViewportNameSize = templateViewport.ViewportNameSize;
                    viewport.ViewportNameFontRatio = templateViewport.ViewportNameFontRatio;
                    viewport.ViewportNameBold = templateViewport.ViewportNameBold;
                    viewport.ViewportNameItalic = templateViewport.ViewportNameItalic;
                    viewport.ViewportNameDecoration = templateViewport.ViewportNameDecoration;
                    viewport.ViewportNameMargin = templateViewport.ViewportNameMargin;
                    // The hidden-line setting comes from the application settings, not from the
                    // template viewport.
                    viewport.SetAutoHiddenLineFromSettings();
                }

            }
            #endregion

            #region ビューポート以外を複写
            // テンプレートレイアウトに配置されている図形を全て取得する
            this.layoutID = templateLayout.ID;
            var copyEntities = this.FindEntities(this.FindEntitiesCallback);

            #region グループを取り出しておく
            // The IDs of the groups that the collected entities belong to are gathered, skipping 0
            // and duplicates. Those groups are added to the copy set, so ReplaceGroup can rebuild
            // them for the copies.
            var groupIDsKVC = new UInt32Collection();
            foreach (var copyEntity in copyEntities.Values)
            {
                var entity = copyEntity as Entity;
                if (entity != null)
                {
                    //登録済みのグループがない場合、コレクションへ登録
                    if (entity.GroupID != 0 && !groupIDsKVC.Contains(entity.GroupID))
                    {
                        groupIDsKVC.Add(entity.GroupID);
                    }
                }
            }

            foreach (var groupID in groupIDsKVC)
            {
                //グループを取得
                var group = this.FindEntity(groupID) as Group;
                //線を複写する時に追加
                if (group != null)
                {
                    copyEntities.Add(group);
                }
            }
            #endregion

            var replaceInfo = new ReplacedInformation();
            replaceInfo.ReplaceLayer = false;    // 複写で作られた新しい図形のレイヤーを作り直さない
            replaceInfo.ReplaceGroup = true;     // 複写で作られた新しい図形のグループを作り直す
            replaceInfo.ReplaceLayout = true;    // テンプレートのレイアウトIDから複写レイアウトのIDへ紐付け組み代える。
            replaceInfo.ReplacePrivateViewport = false;   // プライベートビューポートの紐付けは組み代えない。
            replaceInfo.DefaultLayout = copyLayout.ID;
            this.CreateEntities(copyEntities, replaceInfo);
            #endregion

            // The new layout is registered in the layout order at index 0.
            this.InsertLayoutOrder(0, copyLayout.ID);

            return copyLayout.ID;
        }
        /// <summary>
        /// 高さとほぞ高さをもとに、角ダクト用の表示する文字データを返す。
        /// </summary>
        /// <param name="h1">基準の高さ</param>
        /// <param name="hN">比較する高さ</param>
        /// <param name="z">ほぞ高さ</param>
        /// <returns>表示する文字データ。表示しない場合は null</returns>
        private string ReplaceZValueRectDuct(Double h1, Double hN, Double z)
        {
            //零で高さが異なる場合は「地平」とする
            String replaceString;
            // Chooses the rectangular-duct label from the base height h1, the compared height hN
            // and the offset z. With h1=300: z=0 and hN=200 gives "地平"; z=0 and hN=300 gives null,
            // which hides the label; z=100 and hN=200 gives "天平" because h1-z matches; z=50 and
            // hN=200 gives "芯平" because h1-2z matches. Any other nonzero z gives "下端", a line
            // break, |z| and UP or DN; for example, z=-30 gives "30DN".
            if (Calc.IsNearZero(z))
            {
                if (!Calc.IsNearValue(h1, hN))
                {
                    replaceString = "地平";
                }
                else
                {
                    replaceString = null;
                }
            }
            else
            {
                if (Calc.IsNearValue(h1 - z, hN))
                {
                    replaceString = "天平";
                }
                else if (Calc.IsNearValue(h1 - (z * 2), hN))
                {
                    replaceString = "芯平";
                }
                else
                {
                    String updown;
                    if (0 < z)
                    {
                        updown = "UP";
                    }
                    else
                    {
                        updown = "DN";
                    }
                    String newLine = "\n";
                    replaceString = "下端" + newLine + System.Math.Abs(z) + updown;
                }

            }

            return replaceString;
        }
        /// <summary>
        /// Reads H1 as the base height and the parameter named by parameterName as the compared
        /// height. It applies the centre-based rule for part IDs 106, 110 and 203 and the
        /// rectangular-duct rule for all other IDs. z is the value after SetMeasureValue's sign and
        /// absolute-value handling, and SetMeasureValue checks that both parameters exist before
        /// calling.
        /// </summary>
        private string ReplaceZValue(FabricateDuctExportValue fabricateDuctExportValue, string parameterName, Double z)
        {
            String replaceString;
            var height = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["H1"]); //h1
            var zHeight = StringConvert.ToDouble(fabricateDuctExportValue.Parameters[parameterName]); //Hn

            var geParts = fabricateDuctExportValue.PartsInfos["部材ID"];
            var geID = geParts.Key;
            switch (geID)
            {
                case "106":
                case "110":
                case "203":
                    //零で高さが異なる場合は「芯平」とする
                    if (Calc.IsNearZero(z))
                    {
                        // With zero offset, differing heights give "芯平", while equal heights give
                        // null, so the caller deletes the label's group.
                        if (!Calc.IsNearValue(height, zHeight))
                        {
                            replaceString = "芯平";
                        }
                        else
                        {
                            replaceString = null;
                        }
                    }
                    else
                    {
                        String updown;
                        if (0 < z)
                        {
                            updown = "UP";
                        }
                        else
                        {
                            updown = "DN";
                        }

                        // A nonzero offset gives "中心", a line break, then |z| with UP or DN; for
                        // example, z=40 gives "40UP".
                        String newLine = "\n";
                        replaceString = "中心" + newLine + System.Math.Abs(z) + updown;
                    }
                    break;
                default:
                    replaceString = this.ReplaceZValueRectDuct(height, zHeight, z);
                    break;
            }
            return replaceString;
        }
        /// <summary>
        /// 複写した図形の文字・寸法の値をパラメータの値で置き換える
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="fabricateDuctExportValue"></param>
        /// <param name="unitChartParameter"></param>
        private void SetMeasureValue(DbEntities entities, FabricateDuctExportValue fabricateDuctExportValue,
            UnitChartParameter unitChartParameter
            )
        {
            // Groups of labels that should not be shown are collected during the loop and deleted
            // afterwards, so the entity collection does not change while it is being enumerated.
            var deleteGroupIDs = new List<uint>();
            foreach (DbEntity entity in entities)
            {
                var textEntity = entity as Text;
                var measureEntity = entity as ValleLia.Entities.General.Measure;
                AngleMeasure angleMeasureEntity = entity as AngleMeasure;

                string text;
                if (textEntity != null)
                {
                    text = textEntity.StringFormat;
                }
                else if (measureEntity != null)
                {
                    text = measureEntity.Value;
                }
                else if (angleMeasureEntity != null)
                {
                    text = angleMeasureEntity.Value;
                }
                else
                {
                    continue;
                }
                // The parameter name is the text without "×" and surrounding spaces; for example,
                // "×W1 " gives "W1". Texts that do not name a parameter are left unchanged.
                var replaceText = text.Replace("×", "").Trim();

                if (!fabricateDuctExportValue.Parameters.ContainsKey(replaceText))
                {
                    continue;
                }

                var primitive = StringConvert.ToDouble(fabricateDuctExportValue.Parameters[replaceText]);
                var value = primitive;

                // Negation is applied before the absolute value, so a parameter marked both ways
                // always ends up non-negative. For example, 120 marked minus becomes -120, and if
                // it is also marked abs it becomes 120.
                if (unitChartParameter.IsMinusParameter(replaceText))
                {
                    value = -value;
                }

                if (unitChartParameter.IsAbsParameter(replaceText))
                {
                    value = System.Math.Abs(value);
                }

                string replaceValue = value.ToString();

                // Names starting with "A" get the degree mark appended; for example, 45 becomes
                // "45ﾟ".
                if (replaceText.StartsWith("A"))
                {
                    //角度の場合は単位を付ける
                    string dRation = "ﾟ";
                    replaceValue = replaceValue + dRation;
                }
                else if (replaceText.StartsWith("Z"))
                {
                    //Zの場合は、対応する高さ（H または D）と比較して表記を置き換える
                    string number;
                    // Plain "Z" is compared with H2 and "Z3" with H3. When that H parameter is
                    // missing, the D parameter with the same number is used instead. If H1 is
                    // missing, or neither H nor D exists, the text is left as it is.
                    if (replaceText == "Z")
                    {
                        number = "2";
                    }
                    else
                    {
                        number = replaceText.Substring("Z".Length);
                    }
                    var hParameters = "H" + number;
                    if (!fabricateDuctExportValue.Parameters.ContainsKey("H1"))
                    {
                        continue;
                    }
                    if (!fabricateDuctExportValue.Parameters.ContainsKey(hParameters))
                    {
                        hParameters = "D" + number;
                        if (!fabricateDuctExportValue.Parameters.ContainsKey(hParameters))
                        {
                            continue;
                        }
                    }

                    replaceValue = this.ReplaceZValue(fabricateDuctExportValue, hParameters, value);
                }

                if (replaceValue != null)
                {
                    // Only the parameter name inside the text is replaced, so a "×" prefix stays;
                    // for example, "×W" with W=500 becomes "×500".
                    var newText = text.Replace(replaceText, replaceValue);

                    if (textEntity != null)
                    {
                        textEntity.StringFormat = newText;
                    }
                    else if (measureEntity != null)
                    {
                        measureEntity.Value = newText;
                    }
                    else
                    {
                        angleMeasureEntity.Value = newText;
                    }
                }
                else
                {
                    // A null label removes the whole group it belongs to. An ungrouped entity
                    // keeps its original text.
                    var groupID = entity.GetGroupID();
                    if (groupID != 0)
                    {
                        deleteGroupIDs.Add(groupID);
                    }
                }
            }

            //表示しない図形のグループを削除する
            if (deleteGroupIDs.Count > 0)
            {
                var deleteEntities = new DbEntities();
                foreach (var deleteGroupID in deleteGroupIDs)
                {
                    deleteEntities.Add(entities.GetEntitiesInGroup(deleteGroupID));
                }

                // Entities are removed from the caller's collection before they are deleted, so
                // later steps no longer see them.
                entities.Remove(deleteEntities);

                foreach (DbEntity deleteEntity in deleteEntities)
                {
                    deleteEntity.Delete();
                }
            }

        }

        /// <summary>
        /// ビューポートにビューポート名とフィッティングを行う。
        /// </summary>
        /// <param name="newEntities">作った図形リスト</param>
        /// <param name="newLayoutID">作ったレイアウトのID</param>
        /// <param name="templateNo">ビューポートの番号</param>
        /// <param name="systematicName">系統名</param>
        /// <param name="systematicNo">系統番号</param>
        /// <param name="plane">開口面</param>
        /// <returns></returns>
        private Viewport SetViewportNameAndFit(DbEntities newEntities, uint newLayoutID, int templateNo, string systematicName, string systematicNo, YFabricateDuctOpeningPlanes plane)
        {
            //レイアウトの中にあるビューポートから必要なビューポートを取得する。
            Viewport targetViewport = this.GetViewport(newLayoutID, templateNo);
            // When the slot has no viewport, nothing is named or fitted, and null goes back to the
            // caller.
            if (targetViewport == null)
            {
                return null;
            }

            //ビューポート名を設定
            string viewportName = "";
            // Opening views get the plane name after a space, giving a name such as "<name>-3
            // Left". ToViewportName converts the system name first, and GetUniqueViewportName
            // keeps the result unique across the run.
            if (plane != YFabricateDuctOpeningPlanes.None)
            {
                viewportName = " " + plane.ToString();
            }
            targetViewport.Name = this.GetUniqueViewportName(string.Format("{0}-{1}{2}", this.ToViewportName(systematicName), systematicNo, viewportName));

            //各エンティティへビューポート名を格納
            foreach (DbEntity newEntity in newEntities)
            {
                // Each new CommonEntity is tied to this viewport by name.
                // DeleteUnusedEntitiesInPrivateViewport later checks those names against the
                // existing viewport names.
                var commonEntity = newEntity as CommonEntity;
                if (commonEntity != null)
                {
                    commonEntity.ViewportName = targetViewport.Name;
                }
            }

            //位置調整
            var viewportBase = this.Viewports[targetViewport.ID];
            RectangleF range = new RectangleF();
            // Fit runs only when GetFitRange reports a range for the new entities.
            if (this.GetFitRange(newEntities, viewportBase, ref range))
            {
                targetViewport.Fit(range, true);
            }

            return targetViewport;
        }
        /// <summary>
        ///  コピー前にビューポート座標を抜き出しておく物置エンティティを削除しておく
        /// </summary>
        /// <param name="newEntities">対象のエンティティ</param>
        private void DeleteDummyPointEntity(DbEntities newEntities)
        {
            var deleteEntities = new DbEntities();
            foreach (DbEntity obj in newEntities)
            {
                // Every General.Point in the list is taken out of the list and then deleted.
                if (obj is ValleLia.Entities.General.Point)
                {
                    deleteEntities.Add(obj);
                }
            }
            if (deleteEntities.Count > 0)
            {
                newEntities.Remove(deleteEntities);

                foreach (DbEntity deleteEntity in deleteEntities)
                {
                    deleteEntity.Delete();
                }
            }

        }
        /// <summary>
        /// 予約語をキーワード名に置き換える。
        /// </summary>
        /// <param name="org">置き換え対象を含む文字列</param>
        /// <returns>置き換えた文字列</returns>
        private string ConvertKeyToJP(string org)
        {
            //先頭が**であるか
            string keyWord = org;
            string target;
            // The name is prefixed with "**" before matching, unless it already starts with "**[",
            // the bracketed form that SortEntitiesBySameLayout keeps unchanged.
            if (org.StartsWith("**["))
            {
                target = org;
            }
            else
            {
                target = "**" + org;
            }
            if (target == "**材料")
            {
                keyWord = "材料";
            }
            else if (target == "**仕様")
            {
                keyWord = "仕様";
            }
            else if (target == "**保温")
            {
                keyWord = "保温";
            }
            else if (target == "**板厚")
            {
                keyWord = "板厚";
            }
            else if (target == "**はぜ")
            {
                keyWord = "はぜ";
            }
            else if (target == "**シール")
            {
                keyWord = "シール";
            }
            else if (target == "**数量")
            {
                keyWord = "数量";
            }
            else if (target == "**工法")
            {
                keyWord = "工法";
            }
            else if (target == "**補強リブ")
            {
                keyWord = "補強リブ";
            }

            return keyWord;
        }

        /// <summary>
        /// Returns the table text for one placeholder. Each known word matches only when the
        /// current templateNo is appended: "**材料" when templateNo is "" and "**材料2" for slot 2.
        /// Unknown words fall through to the TemporaryParameters and PropertyKeyPattern lookups. A
        /// placeholder with no data keeps its own "**" text, which DeleteFormatText removes later,
        /// and an empty result becomes two full-width spaces.
        /// </summary>
        private string ConvertReservedWord(FabricateDuctExportValue fabricateDuctExportValue, string reservedWord, String templateNo, YFabricateDuctOpeningPlanes plane)
        {
            int reservedWordLength = "***".Length;
            string text = reservedWord;
            if (reservedWord == "**日付" + templateNo)
            {
                DateTime datetime = DateTime.Today;
                // Today's date in year年month月day日 form, without leading zeros.
                text = datetime.ToString("yyyy年M月d日");
            }
            else if (reservedWord == "**材料" + templateNo)
            {
                if (fabricateDuctExportValue.Methods.ContainsKey("材料"))
                {
                    var method = fabricateDuctExportValue.Methods["材料"];
                    text = method.Value;
                }
            }
            else if (reservedWord == "**仕様" + templateNo)
            {
                if (fabricateDuctExportValue.Methods.ContainsKey("仕様"))
                {
                    var method = fabricateDuctExportValue.Methods["仕様"];
                    text = method.Value;
                }
            }
            else if (reservedWord == "**保温" + templateNo)
            {
                if (fabricateDuctExportValue.Methods.ContainsKey("保温"))
                {
                    var method = fabricateDuctExportValue.Methods["保温"];
                    text = method.Value;
                }
            }
            else if (reservedWord == "**板厚" + templateNo)
            {
                // The thickness is the Key of the method entry read as a number; for example,
                // "0.8" gives "0.8mm". A zero thickness keeps the placeholder.
                var method = fabricateDuctExportValue.Methods["板厚"];
                var thickness = StringConvert.ToDouble(method.Key);
                if (!Calc.IsNearZero(thickness))
                {
                    text = string.Format("{0}mm", thickness);
                }
            }
            else if (reservedWord == "**はぜ" + templateNo)
            {
                if (fabricateDuctExportValue.Methods.ContainsKey("はぜ"))
                {
                    var method = fabricateDuctExportValue.Methods["はぜ"];
                    text = method.Value;
                }
            }
            else if (reservedWord == "**シール" + templateNo)
            {
                if (fabricateDuctExportValue.Methods.ContainsKey("シール"))
                {
                    var method = fabricateDuctExportValue.Methods["シール"];
                    text = method.Value;
                }
            }
            else if (reservedWord == "**系統" + templateNo)
            {
                String numbers = "番号";
                var dictionary = fabricateDuctExportValue.YSystematics;
                String keyStr = "系統名";
                var dictionaryStr = fabricateDuctExportValue.YSystematics;
                text = string.Format("{0}-{1}", dictionaryStr[keyStr], dictionary[numbers]);
            }
            else if (reservedWord == "**数量" + templateNo)
            {
                if (fabricateDuctExportValue.Properties.ContainsKey("**数量"))
                {
                    var property = fabricateDuctExportValue.Properties["**数量"];
                    // This is the count stored by UnionSameViewportTableText, shown for example as
                    // "×3".
                    text = "×" + property;
                }
            }
            else if (reservedWord == "**工法" + templateNo)
            {
                // Slots 工法1 to 工法4 are read. Empty and "なし" values are skipped, and each remaining
                // value is kept once.
                String[] methodStrings = new String[] { "", "", "", "" };
                for (int titleIndex = 0; titleIndex < methodStrings.Length; titleIndex++)
                {
                    string titleName = "工法" + (titleIndex + 1);
                    if (fabricateDuctExportValue.Methods.ContainsKey(titleName))
                    {
                        var method = fabricateDuctExportValue.Methods[titleName];
                        methodStrings[titleIndex] = method.Value;
                    }
                }
                //重複防止
                HashSet<String> methods = new HashSet<string>();
                for (int index = 0; index < methodStrings.Length; index++)
                {
                    if (string.IsNullOrEmpty(methodStrings[index]))
                    {
                        continue;
                    }
                    string likeNone = "なし";
                    if (methodStrings[index] == likeNone)
                    {
                        continue;
                    }
                    methods.Add(methodStrings[index]);
                }
                if (methods.Count > 0)
                {
                    text = "";
                    String[] marks = new String[] { "①", "②", "③", "④" };
                    // For each distinct method, the marks of every slot holding it come first,
                    // followed by the name with "工法" replaced by a space. For example, "A工法" in
                    // slots 1 and 3 contributes "①③A ".
                    foreach (String methodItemString in methods)
                    {
                        for (int index = 0; index < methodStrings.Length; index++)
                        {
                            if (methodStrings[index] == methodItemString)
                            {
                                text += marks[index];
                            }
                        }
                        text += methodItemString.Replace("工法", " ");
                    }
                }


            }
            else if (reservedWord == "**補強リブ" + templateNo)
            {
                var method = fabricateDuctExportValue.Methods["補強リブ"];
                text = method.Value;
            }
            else if (reservedWord == "**補強フランジ" + templateNo)
            {
                if (fabricateDuctExportValue.Methods.ContainsKey("横補強")
                    && fabricateDuctExportValue.Methods.ContainsKey("縦補強"))
                {
                    var methodKeyAndValue = fabricateDuctExportValue.Methods["横補強"];
                    var yoko = methodKeyAndValue.Value;
                    var methodTateKeyAndValue = fabricateDuctExportValue.Methods["縦補強"];
                    var tate = methodTateKeyAndValue.Value;
                    var valueList = Application.ValueLists["BooleanFewOrNo2"];

                    // When both values equal the first name in the BooleanFewOrNo2 list, that name
                    // is shown. Otherwise "横" and "縦" are listed for whichever value differs from
                    // it, joined with "・" when both differ.
                    if (yoko == valueList.get_NameOfIndex(0) && tate == valueList.get_NameOfIndex(0))
                    {
                        text = yoko;
                    }
                    else
                    {
                        text = "";
                        if (yoko != valueList.get_NameOfIndex(0))
                        {
                            text = text + "横";
                        }

                        if (tate != valueList.get_NameOfIndex(0))
                        {
                            string between;
                            if (text.Length > 0)
                            {
                                between = "・";
                            }
                            else
                            {
                                between = "";
                            }
                            text = text + (between + "縦");
                        }
                    }
                }
            }
            else if (reservedWord == "**部材情報" + templateNo)
            {
                // Shows the part name (the Value of "部材ID"), then " 羽根N枚" when GV is non-zero,
                // then the plane's display name for opening views. For example, GV "3" adds "
                // 羽根3枚".
                var part = fabricateDuctExportValue.PartsInfos["部材ID"];
                text = part.Value;
                //羽根数が入っていたら羽根の枚数を付け加える
                if (fabricateDuctExportValue.Parameters.ContainsKey("GV"))
                {
                    var gvValue = fabricateDuctExportValue.Parameters["GV"];
                    if (!Calc.IsNearZero(StringConvert.ToDouble(gvValue)))
                    {
                        string gvKey = " ";
                        text += gvKey + string.Format("羽根{0}枚", gvValue);
                    }
                }
                if (plane != YFabricateDuctOpeningPlanes.None)
                {
                    var valueList = Application.ValueLists["FabricateDuctOutputOpeningFaces"];
                    String ss = valueList.get_NameOfValue(plane.ToString());
                    text += " " + ss;
                }
            }
            else
            {
                String par = "FabricateDuctChart.";
                // Any other word has its first three characters dropped, which removes a "***"
                // prefix. The rest is looked up as "FabricateDuctChart." plus that remainder in
                // TemporaryParameters, with two full-width spaces as the default.
                if (reservedWord.Length > reservedWordLength
                    && Application.TemporaryParameters.ContainsKey(par + reservedWord.Substring(reservedWordLength)))
                {
                    String space = "　　";
                    String parameter = "FabricateDuctChart.";
                    text = Application.TemporaryParameters.GetString(parameter + reservedWord.Substring(reservedWordLength), space);
                }
                else
                {
                    // Otherwise a match of PropertyKeyPattern with three groups is looked up in
                    // Properties. If group 3 equals templateNo, templateNo is removed first; for
                    // example, "**X2" in slot 2 whose group 3 is "2" reads the "**X" property.
                    var propertyMatch = new Regex(PropertyKeyPattern).Match(reservedWord);
                    if (propertyMatch.Success && propertyMatch.Groups.Count == 4)
                    {
                        var propertyKey = reservedWord;
                        if (!string.IsNullOrEmpty(templateNo) && (templateNo == propertyMatch.Groups[3].Value))
                        {
                            //末尾の連番を取り除いたキーで検索する
                            propertyKey = reservedWord.Replace(templateNo, "");
                        }

                        if (fabricateDuctExportValue.Properties.ContainsKey(propertyKey))
                        {
                            text = fabricateDuctExportValue.Properties[propertyKey];
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(text))
            {
                text = "　　";
            }

            return text;
        }

        /// <summary>
        /// ビューポートテーブルに必要な文言を格納する。
        /// </summary>
        /// <param name="layoutID">作ったレイアウトのID</param>
        /// <param name="fabricateDuctExportValue">ダクト単品図用データ</param>
        /// <param name="templateNo">ビューポートの連番</param>
        /// <param name="plane">開口面</param>
        private void SetTextToTable(uint layoutID, FabricateDuctExportValue fabricateDuctExportValue, string templateNo, YFabricateDuctOpeningPlanes plane)
        {
            foreach (Text text in this.get_Entities(typeof(Text)))
            {
                //図面ファイルのレイアウト配下に配置したエンティティのみ対象とする。
                if (text.LayoutID != layoutID)
                {
                    continue;
                }

                // Only texts starting with "**" are handled; texts starting with "***" also pass
                // this test.
                if (!text.StringFormat.StartsWith("**") && !text.StringFormat.StartsWith("***"))
                {
                    continue;
                }

                // None and Top views fill every placeholder. Other plane views fill only their
                // "**部材情報" field, so the rest of that slot's placeholders stay until
                // DeleteFormatText removes them.
                switch (plane)
                {
                    case YFabricateDuctOpeningPlanes.None:
                    case YFabricateDuctOpeningPlanes.Top:
                        break;
                    default:
                        if (text.StringFormat != "**部材情報" + templateNo)
                        {
                            continue;
                        }
                        break;
                }

                // The text is rewritten in place, and ConvertReservedWord returns unmatched words
                // unchanged.
                text.StringFormat = this.ConvertReservedWord(fabricateDuctExportValue, text.StringFormat, templateNo, plane);
            }
        }
        /// <summary>
        /// 置き換えられずに残った書式文字（**で始まる文字）と空の文字を削除する。
        /// </summary>
        /// <param name="layoutID">対象のレイアウトのID</param>
        private void DeleteFormatText(uint layoutID)
        {
            // Texts are collected first and deleted after the scan, so the enumeration does not
            // change while it runs.
            var deleteFormat = new List<ValleLia.Entities.Entity>();

            foreach (Text text in this.get_Entities(typeof(Text)))
            {
                //図面ファイルのレイアウト配下に配置したエンティティのみ対象とする。
                if (text.LayoutID != layoutID)
                {
                    continue;
                }

                // Empty texts and texts that still start with "**" are deleted; filled texts stay.
                if (!string.IsNullOrEmpty(text.StringFormat))
                {
                    if (!text.StringFormat.StartsWith("**") && !text.StringFormat.StartsWith("***"))
                    {
                        continue;
                    }
                }

                deleteFormat.Add(text);
            }

            foreach (var deleteEntity in deleteFormat)
            {
                deleteEntity.Delete();
            }
        }

        /// <summary>
        /// Deletes the viewports in the layout that still carry a "Template" name, which are the
        /// slots SetViewportNameAndFit never renamed. With four slots and two views, for example,
        /// Template3 and Template4 are removed.
        /// </summary>
        private void DeleteUnusedViewport(uint layoutID)
        {
            var deleteViewport = new List<DbEntity>();

            foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
            {
                if (viewport.LayoutID != layoutID)
                {
                    continue;
                }

                // テンプレートビューポート不要
                if (viewport.Name.StartsWith("Template"))
                {
                    deleteViewport.Add(viewport);
                    continue;
                }
            }

            foreach (var deleteEntity in deleteViewport)
            {
                deleteEntity.Delete();
            }
        }

        /// <summary>
        /// 開口の座標を透過表示で描くのに必要な座標に変換する。
        /// </summary>
        /// <param name="wh">幅高さ</param>
        /// <param name="l">奥行き</param>
        /// <param name="plane">開口面情報</param>
        /// <param name="openingsOnPlane">変換対象の開口情報</param>
        private void ExchangeTrigonometryToPermeationMethod(Double wh, Double l, YFabricateDuctOpeningPlanes plane, List<Dictionary<String, KeyValuePair<String, String>>> openingsOnPlane)
        {
            foreach (var opening in openingsOnPlane)
            {
                // Bottom and Back mirror Y as wh - Y, Left mirrors X as l - X, and other planes
                // stay as they are. For example, wh=400 and Y=100 gives 300. The new number is
                // written as the Key, and the Value is kept.
                switch (plane)
                {
                    case YFabricateDuctOpeningPlanes.Bottom:
                    case YFabricateDuctOpeningPlanes.Back:
                        {
                            // Each opening needs the key for its plane, "Y" or "X"; otherwise the
                            // dictionary indexer throws. The dictionaries are changed in place, so
                            // the new coordinates are seen everywhere the same dictionaries are
                            // held, including the part's Openings list when the list comes from
                            // OnStart.
                            var beforeY = opening["Y"];
                            var value = wh - StringConvert.ToDouble(beforeY.Key);
                            var afterY = new KeyValuePair<string, string>(value.ToString(), beforeY.Value);
                            opening["Y"] = afterY;
                        }
                        break;
                    case YFabricateDuctOpeningPlanes.Left:
                        {
                            var beforeX = opening["X"];
                            var value = l - StringConvert.ToDouble(beforeX.Key);
                            var afterX = new KeyValuePair<string, string>(value.ToString(), beforeX.Value);
                            opening["X"] = afterX;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// プライベートビューポートが存在しない図形を削除する。
        /// </summary>
        private void DeleteUnusedEntitiesInPrivateViewport()
        {
            // The filter uses the current viewport names, so this must run after the unrenamed
            // Template viewports have been deleted.
            var unusedEntities = this.FindEntities(new FindEntitiesByPrivateViewport(this.Viewports.GetViewportNames(), false));
            if (unusedEntities.Count > 0)
            {
                this.DeleteEntities(unusedEntities);
            }
        }

        /// <summary>
        /// テンプレートのレイアウトグループを最後に移動する。
        /// </summary>
        private void MoveTemplateLayoutGroupBack()
        {
            var layoutOrder = this.FindEntity(typeof(LayoutOrder)) as LayoutOrder;
            if (layoutOrder == null)
            {
                return;
            }

            string[] groupOrder = layoutOrder.GroupOrder;
            var newGroupOrder = new List<string>();
            // Every "Template" entry is dropped and a single one is appended at the end before the
            // order is re-sorted. Without a LayoutOrder entity nothing changes.
            for (int index = 0; index < groupOrder.Length; index++)
            {
                if (groupOrder[index] != "Template")
                {
                    newGroupOrder.Add(groupOrder[index]);
                }
            }
            newGroupOrder.Add("Template");
            layoutOrder.GroupOrder = newGroupOrder.ToArray();
            layoutOrder.Sort(true);
        }

        /// <summary>
        /// テンプレートのレイアウトを取得する。
        /// </summary>
        /// <returns>レイアウト名が"Template"のレイアウト。見つからない場合は null</returns>
        private Layout GetTemplateLayout()
        {
            // The first layout named exactly "Template" is used, and name matching is
            // case-sensitive.
            foreach (Layout layout in this.get_Entities(typeof(Layout)))
            {
                if (layout.Name == "Template")
                {
                    return layout;
                }
            }

            return null;
        }

        /// <summary>
        /// リンクファイルに存在しないパラメータをデバッグメッセージに表示する。
        /// </summary>
        /// <param name="fabricateDuctExportValue">ダクト情報</param>
        /// <param name="nonExistentParameters">存在しないパラメータの一覧</param>
        private void DispMessage_NonExistentParameters(FabricateDuctExportValue fabricateDuctExportValue, List<string> nonExistentParameters)
        {
            if (nonExistentParameters == null || nonExistentParameters.Count == 0)
            {
                return;
            }

            string systematicName = fabricateDuctExportValue.YSystematics["系統名"];
            string systematicNo = fabricateDuctExportValue.YSystematics["番号"];
            string systematic = string.Format("{0}-{1}", systematicName, systematicNo);
            string message = "系統[" + systematic + "]　次のパラメータがリンクファイルに存在しません。　[";
            string parameters = "";
            // Names are joined with commas; for example, ["W", "H"] gives "W,H".
            foreach (var parameter in nonExistentParameters)
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters += ",";
                }
                parameters += parameter;
            }
            message += parameters;
            message += "]";
            Application.Message.Debug(message);
        }

        /// <summary>
        /// 複写元のレイヤー名をビューポートの左下に表示する。
        /// </summary>
        /// <param name="viewport">対象のビューポート</param>
        /// <param name="unitChartLayerName">複写元のレイヤー名</param>
        /// <param name="layerReplacedInfo">レイヤーの置換え情報</param>
        private void DispMessage_LayerNameOfDuctFigures(Viewport viewport, string unitChartLayerName, ReplacedInformation layerReplacedInfo)
        {
            if (viewport == null)
            {
                return;
            }

            // The text goes at the viewport's lower-left corner: half the size divided by the
            // scale is subtracted from the centre. For example, a width of 200 at scale 0.5 moves
            // the text 200 units left.
            Point position = viewport.Center;
            position.X = position.X - viewport.SizeWidth / viewport.Scale * 0.5;
            position.Y = position.Y - viewport.SizeHeight / viewport.Scale * 0.5;
            // layerID still holds the last layer matched by CopyEntities, mapped to its copy
            // through layerReplacedInfo. The text is tied to the viewport by name.
            var text = this.CreateTextEntity(layerReplacedInfo.GetNewID(this.layerID), 100, 0, Alignment.LeftTop, unitChartLayerName, position);
            text.ViewportName = viewport.Name;
        }
        #endregion
    }
}
