/*
 * Builds a legend table for the current check mode and places it at a point the user picks.
 * OnInitialize registers the layer, design, legend and text-format panels and prepares a point
 * picker. OnStart computes the title and the row list once, from the database's check-mode
 * setting, and then activates the picker. While the pointer moves, CreateLegend rebuilds a preview
 * chart from the stored title and rows. Picking a point flushes the chart and ends the command;
 * leaving the point or changing mode cancels it. A dropper copies font settings from a picked Text
 * into the format panel, and the next rebuild uses them.
 */
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Commands.Drawing
{
    public partial class CheckModeLegendCreate : Command
    {
        #region 定義
        /// <summary>
        /// One legend row: Text goes in the right-hand cell and Color is the background of the
        /// left-hand cell.
        /// </summary>
        struct RowData
        {
            public string Text;
            /// <summary>
            /// Packed ARGB value; most sources fill it by casting Color.ToArgb() to uint, while the
            /// entity-tree rows pass their colour through unchanged.
            /// </summary>
            public uint Color;
            /// <summary>
            /// Both fields must be assigned here because a struct constructor has to set every
            /// field.
            /// </summary>
            public RowData(string text, uint color)
            {
                this.Text = text;
                this.Color = color;
            }
        }
        #endregion

        #region メンバー変数
        /// <summary>
        /// Kept so the legend panel stays reachable after it is registered in OnInitialize.
        /// </summary>
        private CheckModeLegendCreatePanel panel = null;
        /// <summary>
        /// Source of the font name and size that CreateLegend reads, and the target that the
        /// dropper fills in.
        /// </summary>
        private TextCreatePanelFormat1 formatPanel = null;

        /// <summary>
        /// Created in OnInitialize, made the active selector in OnStart, and read again in
        /// OnSelectChangedPoint.
        /// </summary>
        private SelectPoint selectPoint = null;

        /// <summary>
        /// Snapshot of the check-mode type, taken in OnStart.
        /// </summary>
        private CheckModeSetting.CheckModeTypes checkModeType = CheckModeSetting.CheckModeTypes.CustomProperty;
        /// <summary>
        /// Computed once in OnStart; CreateLegend writes an empty string when it is null.
        /// </summary>
        private string title = null;
        /// <summary>
        /// Stays null until OnStart runs, and CreateLegend draws nothing while it is null.
        /// </summary>
        private List<RowData> values = null;
        /// <summary>
        /// The preview chart currently pending as an update entity; it is reset to null whenever
        /// the preview is cancelled or flushed.
        /// </summary>
        private Chart entity = null;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Does nothing; all setup happens in OnInitialize and OnStart.
        /// </summary>
        public CheckModeLegendCreate()
        {
        }
        #endregion
        
        #region イベント(コマンド処理呼出し用)

        /// <summary>
        /// The same key is passed to AddLayerPanel and to SetLayerInitial, so the panel and the
        /// starting layer stay in step.
        /// </summary>
        private const string LayerInitialKey = @"図形\表\";
        /// <summary>
        /// Runs before OnStart; OnStart hands the picker built here to SelectItem, so it relies on
        /// this method having run first.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            //選択クリア
            selectEntity.Clear();
            //パネル登録
            this.AddLayerPanel(LayerPanelValueType.GeometryColorLineWidthLineType, LayerInitialKey);
            // Requests geometry colour, line width and fill colour; CreateLegend later reads the
            // panel's Color, Width and Pattern for the chart's pen.
            this.AddDesignPanel(
                    DesignPanelValueType.GeometryColor | DesignPanelValueType.LineWidth | DesignPanelValueType.FillColor
                    , true, true, true, false, true);
            this.AddPanel(this.panel = new CheckModeLegendCreatePanel());
            // The command passes itself in, presumably so the panel can call back into it.
            this.AddPanel(this.formatPanel = new TextCreatePanelFormat1(TextCreatePanelFormat1.TextFormatTypes.FontSetting, ValleLia.Application.Parameters, this));
            // The handler starts the dropper under the key "TextSetting", which all three dropper
            // overrides test for.
            this.formatPanel.TextSettingSpuitClicked += this.OnTextSettingSpuitClicked;

            //位置取得モード一時作成
            var selectPoint = new SelectPoint();
            // Kept in a field so that OnStart can activate it and OnSelectChangedPoint can read
            // the points it picked.
            this.selectPoint = selectPoint;
            //選択時に同一レイヤ上に指定座標を含む床スラブがなければエラーとする
            selectPoint.CheckLayerAndBaseFloor = true;

            // Returning true lets initialization continue.
            return true;
        }

        //コマンド開始の設定を行います。
        public override void OnStart()
        {
            //初期レイヤ
            this.SetLayerInitial(LayerInitialKey);

            //チェックモード種別
            this.checkModeType = this.Database.CheckModeSettingOrg.CheckModeType;
            //見出し文字列
            this.title = this.GetTitle();
            //行データ
            this.values = this.GetValues();

            //位置取得モード有効化
            this.SelectItem = this.selectPoint;
        }
        //コマンド終了時の設定を行います。
        public override void OnEnd()
        {
        }
        //モードが変更されたときの処理を行います。
        public override void OnModeChanged()
        {
            //表更新のキャンセル
            this.CancelUpdateEntities();
            //エンティティ初期化
            this.entity = null;
        }
        //エンターキーが押されたときの処理を行います。
        public override void OnEnter()
        {
            //コマンド終了
            this.CommandEnd();
        }
        //[準備コマンド実行時]エンターキーが押されたときの処理を行います。
        public override void OnEnterStatus(CommandStatus status)
        {
        }
        //バックキーが押されたときの処理を行います。
        public override void OnBack()
        {
            //コマンド終了
            this.CommandEnd();
        }
        //[準備コマンド実行時]バックキーが押されたときの処理を行います。
        public override void OnBackStatus(CommandStatus status)
        {
        }
        //位置取得モードにより移動中の位置を取得した時に呼び出されます。
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            //凡例作成
            this.CreateLegend(tempItem);
        }
        //位置取得モードにより次の位置取得待ちになったときに呼び出されます。
        public override void OnLeavePoint()
        {
            //表更新のキャンセル
            this.CancelUpdateEntities();
            //エンティティ初期化
            this.entity = null;
        }
        //位置取得モードにより位置取得したときに呼び出されます。
        public override void OnSelectChangedPoint()
        {
            //移動中の図形がある場合のみ
            if (this.selectPoint.Count >= 1)
            {
                // Only the first picked point is used. The legend is rebuilt at that point so the
                // committed chart sits exactly where the user clicked, then flushed to make it
                // permanent. After that the field and the picker are cleared and the command ends.
                var selected = this.selectPoint[0];

                //凡例作成
                this.CreateLegend(selected);

                //表更新を実行
                this.FlushUpdateEntities();
                //エンティティ初期化
                this.entity = null;
                //選択クリア
                this.selectPoint.Clear();

                //コマンド終了
                this.CommandEnd();
            }
        }

        //スポイトの選択ボタンを押したあとに選択した図形に対して行う汎用のチェックに反応した場合はtrueを返します。(スポイト専用のチェックを追加したいときはここに処理を追加してください。)
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // This key matches the one passed to StartSpuit in OnTextSettingSpuitClicked.
            if (key == "TextSetting")
            {
                // The exact type check rejects entities whose type only derives from Text.
                return entity.GetType() == typeof(Text);
            }
            // No other dropper key is accepted by this command.
            return false;
        }
        //スポイトの選択ボタンを押したあとに選択した図形が決まったときの処理を行います。
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (key == "TextSetting")//文字書式
            {
                // If the entity is not a Text, the format stays as it was, but the dropper button
                // is still released below.
                var text = entity as Text;
                if (text != null)
                {
                    // The format is read out, changed and assigned back at the end, so the panel
                    // receives all the copied values together.
                    var format = this.formatPanel.Format;
                    format.FamilyName = text.FontName;
                    format.TextSize = text.Size;
                    format.Magnification = text.FontRatio;
                    format.Bold = text.Bold;
                    format.Italic = text.Italic;
                    format.Space = text.CharVacancy;
                    format.LineSpace = text.LineVacancy;
                    format.LeftRightMargin = text.HorizontalMargin;
                    format.TopBottomMargin = text.VerticalMargin;
                    this.formatPanel.Format = format;
                    // The angle is set on the panel itself rather than in the format; of
                    // everything copied here, CreateLegend reads only FamilyName and TextSize.
                    this.formatPanel.Angle = text.Angle;
                }
                //スポイト押下状態の解除
                this.formatPanel.SelectSpuitChecked = false;
            }
        }
        //選択を解除した時の処理を行います。
        public override void OnCancelSpuitEntity(string key)
        {
            // Cancelling the pick only releases the dropper button; the format is left as it was.
            if (key == "TextSetting")//文字書式
            {
                //スポイト押下状態の解除
                this.formatPanel.SelectSpuitChecked = false;
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 凡例を作成します: a chart of two columns at the point, the title over both and one row a
        /// value with its colour in the left cell, in the text format panel's font. It stays an
        /// update entity until the command flushes or cancels it.
        /// </summary>
        /// <param name="selectedPoint">配置位置</param>
        private void CreateLegend(SelectedPoint selectedPoint)
        {
            // Any earlier preview is discarded first, so each pointer move leaves at most one
            // preview chart pending.
            this.CancelUpdateEntities();
            this.entity = null;
            // A null values list means OnStart has not yet run; in that case nothing is drawn and
            // entity stays null.
            if (selectedPoint == null || this.values == null)
            {
                return;
            }

            // A new chart is created on every call, and nothing from the previous preview is
            // reused.
            Chart chartEntity = (Chart)this.CreateEntity(typeof(Chart));
            // Ties the chart to the picked point's layout and viewport, in the design panel's
            // model mode.
            chartEntity.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode);
            chartEntity.LayerID = this.GetLayerID();
            chartEntity.PenColor = this.DesignPanel.Color;
            chartEntity.PenWidth = this.DesignPanel.Width;
            chartEntity.PenPattern = this.DesignPanel.Pattern;
            // Direction and normal are copied only when the point came from a viewport.
            if (selectedPoint.Viewport != null)
            {
                chartEntity.Vector = selectedPoint.Vector;
                chartEntity.Normal = selectedPoint.Normal;
            }
            chartEntity.BasePoint = selectedPoint.Point;

            TextFormatSetting format = this.formatPanel.Format;
            // Every size is scaled from the font size. For example, TextSize 3 gives rows 6 high,
            // a colour column 12 wide and a text column 48 wide.
            double rowHeight = format.TextSize * 2;
            ChartForm chart = chartEntity.ChartForm;
            chart.Scaling = true;
            // Pen colour, width and pattern number 0 are applied to all four sides of the default
            // cell style, so every cell gets a border.
            var lineStyle = new ChartLineStyle() { PenColorNo = 0, PenWidthNo = 0, PenPatternNo = 0 };
            chart.DefaultCellStyle.SetBorder(ChartBorderType.Left, lineStyle);
            chart.DefaultCellStyle.SetBorder(ChartBorderType.Top, lineStyle);
            chart.DefaultCellStyle.SetBorder(ChartBorderType.Right, lineStyle);
            chart.DefaultCellStyle.SetBorder(ChartBorderType.Bottom, lineStyle);
            // The extra row is for the title. With 3 values the chart is 4 rows by 2 columns; with
            // an empty list it is just the title row.
            chart.CreateChart(this.values.Count + 1, 2);
            chart.Columns.set_Width(0, rowHeight * 2);
            chart.Columns.set_Width(1, rowHeight * 8);
            for (int i = 0; i < this.values.Count + 1; i++)
            {
                chart.Rows.set_Height(i, rowHeight);
                for (int j = 0; j < 2; j++)
                {
                    // Each cell gets its own style before its font is set. ShrinkToFit lets long
                    // names fit the fixed column width.
                    chart[i, j].CreateStyle();
                    chart[i, j].Style.FontName = format.FamilyName;
                    chart[i, j].Style.FontSize = format.TextSize;
                    chart[i, j].Style.ShrinkToFit = true;
                }
            }
            // Merges the two cells of the first row so the title spans the full width.
            chart.JointCells(0, 0, 1, 2);
            chart[0, 0].Text = this.title ?? "";
            for (int i = 0; i < this.values.Count; i++)
            {
                // The i + 1 offset skips the title row: the colour fills column 0 and the text
                // goes in column 1.
                chart[i + 1, 0].Style.BackgroundCustomColor = this.values[i].Color;
                chart[i + 1, 1].Text = this.values[i].Text;
            }
            // Row heights are locked after they have been set explicitly, and the display text is
            // refreshed before the form is handed back.
            chart.RowHeightFixed = true;
            chart.UpdateDisplayText();
            // The edited form is assigned back to the entity so the chart reflects the changes.
            chartEntity.ChartForm = chart;

            // Remembering the chart lets later cancel or flush calls know that a preview exists.
            this.entity = chartEntity;
        }

        /// <summary>
        /// チェックモード種別に対応する見出し文字列を返します。
        /// </summary>
        /// <returns></returns>
        private string GetTitle()
        {
            // Reads the type straight from the database setting, using the same cases as
            // GetValues, so the title and the rows always describe the same mode.
            switch (this.Database.CheckModeSettingOrg.CheckModeType)
            {
                case CheckModeSetting.CheckModeTypes.CustomProperty:
                    return CustomPropertySetting.ToPropertyTitle(this.Database.CheckModeSettingOrg.CheckCustomProperty);
                case CheckModeSetting.CheckModeTypes.Room:
                    return "部屋";
                case CheckModeSetting.CheckModeTypes.Zone:
                    return this.Database.CheckModeSettingOrg.CheckZoneCategory;
                case CheckModeSetting.CheckModeTypes.Floor:
                    return "フロア";
                case CheckModeSetting.CheckModeTypes.EntityTree:
                    // In entity-tree mode the title is the kind name selected in the tree panel.
                    return this.EntityTreePanel.Settings.get_KindName(this.EntityTreePanel.Settings.SelectedIndex);
                case CheckModeSetting.CheckModeTypes.BoardTerritory:
                    return "盤の管理範囲";
                case CheckModeSetting.CheckModeTypes.FireCompartment:
                    return "防火・防煙区画";
                case CheckModeSetting.CheckModeTypes.ExternalProperty:
                    return ExternalProperties.ToTitle(this.Database.CheckModeSettingOrg.CheckExternalProperty);
                case CheckModeSetting.CheckModeTypes.ProgressManagement:
                    return "進捗管理";
                case CheckModeSetting.CheckModeTypes.CaltaNoBIM:
                    return this.Database.CheckModeSettingOrg.CheckCaltaNoBIMProperty;
            }
            // Any type not listed above gives an empty title.
            return ""; // ここに来ることはありません
        }
        /// <summary>
        /// チェックモード種別に対応する行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValues()
        {
            // Sends each check-mode type to its own row builder; every builder returns a list and
            // never null.
            switch (this.Database.CheckModeSettingOrg.CheckModeType)
            {
                case CheckModeSetting.CheckModeTypes.CustomProperty:
                    return this.GetValuesFromCustomProperty();
                case CheckModeSetting.CheckModeTypes.Room:
                    return this.GetValuesFromRoom();
                case CheckModeSetting.CheckModeTypes.Zone:
                    return this.GetValuesFromZone();
                case CheckModeSetting.CheckModeTypes.Floor:
                    return this.GetValuesFromFloor();
                case CheckModeSetting.CheckModeTypes.EntityTree:
                    return this.GetValuesFromEntityTree();
                case CheckModeSetting.CheckModeTypes.BoardTerritory:
                    return this.GetValuesFromBoardTerritory();
                case CheckModeSetting.CheckModeTypes.FireCompartment:
                    return this.GetValuesFromFireCompartment();
                case CheckModeSetting.CheckModeTypes.ExternalProperty:
                    return this.GetValuesFromExternalProperty();
                case CheckModeSetting.CheckModeTypes.ProgressManagement:
                    return this.GetValuesFromProgressManagement();
                case CheckModeSetting.CheckModeTypes.CaltaNoBIM:
                    return this.GetValuesFromCaltaNoBIM();
            }
            // Any type not listed above gives an empty list, which yields a chart with only the
            // title row.
            return new List<RowData>(); // ここに来ることはありません
        }
        /// <summary>
        /// チェックモード種別「製品情報」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromCustomProperty()
        {
            // Starts empty, so a missing colour setting still yields a list with no rows.
            List<RowData> rows = new List<RowData>();
            //カスタムプロパティ項目名
            string custom = this.Database.CheckModeSettingOrg.CheckCustomProperty;
            //項目に対応する設定
            CheckCustomPropertyColorSetting colorSetting = this.Database.CheckModeSettingOrg.CheckCustomPropertyColorSettings[custom];
            // The lookup by property name can return null, in which case no rows are added.
            if (colorSetting != null)
            {
                foreach (CheckCustomPropertyColorData color in colorSetting)
                {
                    // Casting ToArgb to uint keeps the bits. For example, opaque red is
                    // 0xFFFF0000, which is -65536 as an int and 4294901760 as a uint under the
                    // default unchecked conversion.
                    var row = new RowData(color.Name, (uint)color.Color.ToArgb());
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// チェックモード種別「外部プロパティ」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromExternalProperty()
        {
            // Same shape as the custom-property builder, but it looks in the external-property
            // colour settings.
            List<RowData> rows = new List<RowData>();
            //外部プロパティ項目名
            string external = this.Database.CheckModeSettingOrg.CheckExternalProperty;
            //項目に対応する設定
            CheckCustomPropertyColorSetting colorSetting = this.Database.CheckModeSettingOrg.CheckExternalPropertyColorSettings[external];
            // A missing setting for the chosen external property gives an empty list.
            if (colorSetting != null)
            {
                foreach (CheckCustomPropertyColorData color in colorSetting)
                {
                    var row = new RowData(color.Name, (uint)color.Color.ToArgb());
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// チェックモード種別「部屋」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromRoom()
        {
            // One row for each zone in the room category, in the category's own order.
            List<RowData> rows = new List<RowData>();

            //部屋カテゴリー
            ZoneCategory category = this.ZoneSettingWithExternal.GetRoomCategory();
            // If there is no room category, the list stays empty.
            if (category != null)
            {
                foreach (ZoneData item in category)
                {
                    var row = new RowData(item.Name, (uint)item.Color.ToArgb());
                    rows.Add(row);
                }
            }

            return rows;
        }
        /// <summary>
        /// チェックモード種別「範囲」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromZone()
        {
            List<RowData> rows = new List<RowData>();

            //指定カテゴリー
            string categoryName = this.Database.CheckModeSettingOrg.CheckZoneCategory;
            // Looked up by the same category name that GetTitle uses as the heading.
            ZoneCategory category = this.ZoneSettingWithExternal[categoryName];
            // An unknown category name gives null here, and therefore no rows.
            if (category != null)
            {
                foreach (ZoneData item in category)
                {
                    var row = new RowData(item.Name, (uint)item.Color.ToArgb());
                    rows.Add(row);
                }
            }

            return rows;
        }
        /// <summary>
        /// チェックモード種別「フロア」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromFloor()
        {
            // One row for each floor colour setting, in stored order; there is no null check on
            // the collection.
            List<RowData> rows = new List<RowData>();

            //フロア
            foreach (CheckFloorColorSetting item in this.Database.CheckModeSettingOrg.CheckFloorColorSettings)
            {
                var row = new RowData(item.FloorName, (uint)item.Color.ToArgb());
                rows.Add(row);
            }

            return rows;
        }
        /// <summary>
        /// チェックモード種別「エンティティツリー」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromEntityTree()
        {
            List<RowData> rows = new List<RowData>();

            //フォルダ色一覧
            foreach (var item in this.EntityTreePanel.GetFolderColors())
            {
                // The colour is stored without conversion, unlike the other sources, which call
                // ToArgb.
                var row = new RowData(item.Name, item.Color);
                rows.Add(row);
            }

            return rows;
        }
        /// <summary>
        /// チェックモード種別「盤の管理範囲」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromBoardTerritory()
        {
            // Uses the same zone-category pattern as the room builder, but takes the
            // board-territory category.
            List<RowData> rows = new List<RowData>();

            //盤の管理範囲カテゴリー
            ZoneCategory category = this.ZoneSettingWithExternal.GetBoardTerritoryCategory();
            if (category != null)
            {
                foreach (ZoneData item in category)
                {
                    var row = new RowData(item.Name, (uint)item.Color.ToArgb());
                    rows.Add(row);
                }
            }

            return rows;
        }
        /// <summary>
        /// チェックモード種別「防火・防煙区画」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromFireCompartment()
        {
            List<RowData> rows = new List<RowData>();

            //防火・防煙区画チェックモード区分
            string valueListName = "FireCompartmentCheckModeTypes";
            // Each colour i is paired with value-list item i by position; the row count comes from
            // the colours array.
            var valueListItems = ValleLia.Application.ValueLists[valueListName];
            // Takes its colours from the command's CheckModeSetting property, not from
            // Database.CheckModeSettingOrg.
            for (int i = 0; i < this.CheckModeSetting.CheckFireCompartmentColors.Length; i++)
            {
                var color = this.CheckModeSetting.CheckFireCompartmentColors[i];
                var row = new RowData(valueListItems[i].Name, (uint)color.ToArgb());
                rows.Add(row);
            }

            return rows;
        }
        /// <summary>
        /// チェックモード種別「進捗管理」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromProgressManagement()
        {
            CheckProgressManagementColorSetting setting = null;
            List<RowData> rows = new List<RowData>();
            // A fresh instance is passed by ref and filled with the currently selected progress
            // setting.
            setting = new CheckProgressManagementColorSetting();
            this.CheckModeSetting.CheckProgressManagementColorSettings.GetSelectedSetting(ref setting);
            // Range mode with a positive day count gives three rows (before, within, after). Any
            // other case, including range mode with RangeDayCount 0, gives two rows.
            if ((setting.IsRangeMode) && (setting.RangeDayCount > 0))
            {
                //期間より前
                {
                    var color = setting.BeforeColor;
                    string name = "期間より前";
                    var row = new RowData(name, (uint)color.ToArgb());
                    rows.Add(row);
                }
                //期間内
                {
                    var color = setting.MiddleColor;
                    string name = "期間内";
                    var row = new RowData(name, (uint)color.ToArgb());
                    rows.Add(row);
                }
                //期間より後
                {
                    var color = setting.AfterColor;
                    string name = "期間より後";
                    var row = new RowData(name, (uint)color.ToArgb());
                    rows.Add(row);
                }
            }
            else
            {
                // Both branches use BeforeColor and AfterColor; only the labels change, to show
                // which side of the date includes the date itself.
                if (setting.IsBeforeMethod)
                {
                    //日付以前
                    {
                        var color = setting.BeforeColor;
                        string name = "日付以前";
                        var row = new RowData(name, (uint)color.ToArgb());
                        rows.Add(row);
                    }
                    //日付より後
                    {
                        var color = setting.AfterColor;
                        string name = "日付より後";
                        var row = new RowData(name, (uint)color.ToArgb());
                        rows.Add(row);
                    }
                }
                else
                {
                    //日付より前
                    {
                        var color = setting.BeforeColor;
                        string name = "日付より前";
                        var row = new RowData(name, (uint)color.ToArgb());
                        rows.Add(row);
                    }
                    //日付以降
                    {
                        var color = setting.AfterColor;
                        string name = "日付以降";
                        var row = new RowData(name, (uint)color.ToArgb());
                        rows.Add(row);
                    }
                }
            }
            // The list always has two or three rows, so this mode never produces a title-only
            // chart.
            return rows;
        }
        /// <summary>
        /// チェックモード種別「S+BIM」のときの行データを返します。
        /// </summary>
        /// <returns></returns>
        private List<RowData> GetValuesFromCaltaNoBIM()
        {
            // A missing colour setting for the chosen property leaves this list empty.
            List<RowData> rows = new List<RowData>();
            //S+BIM項目名
            string caltano = this.Database.CheckModeSetting.CheckCaltaNoBIMProperty;
            //項目に対応する設定
            CheckCaltaNoBIMColorSetting colorSetting = this.Database.CheckModeSettingOrg.CheckCaltaNoBIMColorSettings[caltano];
            // The indexer can return null for an unknown property name; in that case no rows are
            // added.
            if (colorSetting != null)
            {
                foreach (CheckCaltaNoBIMColorData color in colorSetting)
                {
                    var row = new RowData(color.Name, (uint)color.Color.ToArgb());
                    rows.Add(row);
                }
            }
            return rows;
        }
        #endregion

        #region プロパティ
        #endregion

        #region イベント
        /// <summary>
        /// 「スポイトで選択..」の選択ボタンは押すと呼び出されます。
        /// </summary>
        private void OnTextSettingSpuitClicked(object sender, EventArgs e)
        {
            // The key "TextSetting" links this start to OnSpuitingEntity, OnSpuitedEntity and
            // OnCancelSpuitEntity. The button stays pressed until an entity is chosen or the pick
            // is cancelled.
            this.StartSpuit("TextSetting", @"書式を参照する文字を選択します", "Dropper");
            //スポイト押下状態に設定
            this.formatPanel.SelectSpuitChecked = true;
        }
        #endregion

        #region メソッド(コマンド処理)
        #endregion

        #region メソッド(内部処理用)
        #endregion
    }
}
