/*
 * Places a table entity in the drawing, either spanning a rectangle picked with two points or
 * anchored at one point with fixed cell sizes, chosen by the chart panel's RangeChecked flag.
 * Mouse moves rebuild a preview through one of the two CreateChart overloads. A changed selection
 * rebuilds the chart, validates it with CheckParameters, and then either flushes it into the
 * drawing or shows the errors and cancels it. A spuit (picking an existing text entity) copies
 * that entity's font settings into the format panel, which CreateChart reads for the default cell
 * text. The entity field is shared state that is reset to null after every commit or cancel.
 */
namespace ValleLia.Commands.General
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Drawing.Text;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Specialized;
    using System.Runtime.InteropServices;
    using Calc = ValleLia.Math.Calc;
    using Point = ValleLia.Math.Point;
    using StringCollection = System.Collections.Specialized.StringCollection;

    public class ChartCreate : Command
    {
        /// <summary>
        /// Holds the picked points; its Count decides which placement stage OnSelectChangedPoint
        /// and OnMovePoint are in.
        /// </summary>
        private SelectPoint selectPoint;
        private TextCreatePanelFormat1 panelFormat;
        private ChartCreatePanel panel;
        /// <summary>
        /// Chart under construction. It is created lazily by CreateChart and reused across
        /// previews, and set back to null after each commit or cancel so the next placement starts
        /// a new entity.
        /// </summary>
        private ValleLia.Entities.General.Chart entity;
        /// <summary>
        /// Key of the running spuit; only "TextSetting" is ever assigned or handled.
        /// </summary>
        private string spuitKey;
        /// <summary>
        /// Initial layer key, used by both OnInitialize and OnStart.
        /// </summary>
        private const string LayerInitialKey = "図形\\表\\";

        public ChartCreate()
        {
        }

        /// <summary>
        /// Builds the range-mode chart from two corners. The pen, layer and mode come from the
        /// design panel and p2, and each cell's size is the rectangle's extent divided by the row
        /// or column count.
        /// </summary>
        private void CreateChart(SelectedPoint p1, SelectedPoint p2)
        {
            if (this.entity == null)
            {
                this.entity = (ValleLia.Entities.General.Chart)base.CreateEntity(typeof(ValleLia.Entities.General.Chart));
            }
            this.entity.SetCommonMode(p2.Layout, p2.Viewport, base.DesignPanel.ModelMode);
            this.entity.LayerID = base.GetLayerID();
            this.entity.PenColor = base.DesignPanel.Color;
            this.entity.PenWidth = base.DesignPanel.Width;
            this.entity.PenPattern = base.DesignPanel.Pattern;
            ChartForm chartForm = this.entity.ChartForm;
            // With a viewport the table takes the picked orientation; otherwise it lies in the XY
            // plane.
            if (p2.Viewport != null)
            {
                chartForm.Vector = p1.Vector;
                chartForm.Normal = p1.Normal;
            }
            else
            {
                chartForm.Vector = Point.XVector;
                chartForm.Normal = Point.ZVector;
            }
            chartForm.Scaling = true;
            // Copies the format panel's text settings into the default cell style, so every cell
            // starts with the same font and alignment.
            TextFormatSetting format = this.panelFormat.Format;
            Setting setting = new Setting
            {
                Bold = format.Bold,
                Italic = format.Italic,
                FamilyName = format.FamilyName,
                LineSpace = format.LineSpace,
                Magnification = format.Magnification,
                Size = format.TextSize,
                Space = format.Space,
                Position = this.panelFormat.BaseAlignment
            };
            // One style with all numbers 0 is shared by all four borders.
            ChartLineStyle style = new ChartLineStyle
            {
                PenColorNo = 0,
                PenWidthNo = 0,
                PenPatternNo = 0
            };
            chartForm.DefaultCellStyle.TextColorNo = 0;
            chartForm.DefaultCellStyle.TextSetting = setting;
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Left, style);
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Right, style);
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Top, style);
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Bottom, style);
            chartForm.DefaultCellStyle.AutoBreak = true;
            // The rows and columns must exist before SetWidthAll and SetHeightAll below can size
            // them.
            chartForm.CreateChart(this.panel.RowCount, this.panel.ColumnCount);
            // Viewport TransformScale multiplies the cell sizes; without a viewport they stay
            // unscaled.
            double scale = 1.0;
            Viewport viewport = p2.Viewport;
            if (viewport != null)
            {
                scale = viewport.TransformScale;
            }
            // Both corners are moved into p2's plane so the extents can be measured on plain X and
            // Y.
            Matrix matrix = Matrix.ToPlane(p2.Normal, p2.Vector);
            Matrix matrix2 = Matrix.FromPlane(p2.Normal, p2.Vector);
            Point point = p1.Point * matrix;
            Point point2 = p2.Point * matrix;
            // The base point is the corner with the smaller X and larger Y in plane coordinates,
            // with Z from p1, mapped back by FromPlane. For example, corners (0,0) and (300,120)
            // give (0,120).
            Point point3 = new Point
            {
                X = System.Math.Min(point.X, point2.X),
                Y = System.Math.Max(point.Y, point2.Y),
                Z = point.Z
            };
            point3 *= matrix2;
            chartForm.BasePoint = point3;
            // Counts below 1 are treated as 1 so the divisions cannot be by zero.
            int columnCount = (this.panel.ColumnCount < 1) ? 1 : this.panel.ColumnCount;
            // Example: plane X values 0 and 300 with 3 columns give width 100, or 200 under a
            // viewport scale of 2.
            double width = (System.Math.Abs((double)(point.X - point2.X)) / ((double)columnCount)) * scale;
            int rowCount = (this.panel.RowCount < 1) ? 1 : this.panel.RowCount;
            double height = (System.Math.Abs((double)(point.Y - point2.Y)) / ((double)rowCount)) * scale;
            chartForm.Columns.SetWidthAll(width);
            chartForm.Rows.SetHeightAll(height);
            // Text is refreshed after sizing, and row heights are updated last so they follow the
            // final cell width and wrapping.
            chartForm.UpdateDisplayText();
            chartForm.UpdateRowsHeight(false);
            // The form is assigned back so the entity takes the modified layout.
            this.entity.ChartForm = chartForm;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the one-point chart. The picked point is the base point, and cell sizes come
        /// straight from the panel's ColumnSize and RowSize.
        /// </summary>
        private void CreateChart(SelectedPoint p1)
        {
            if (this.entity == null)
            {
                this.entity = (ValleLia.Entities.General.Chart)base.CreateEntity(typeof(ValleLia.Entities.General.Chart));
            }
            this.entity.SetCommonMode(p1.Layout, p1.Viewport, base.DesignPanel.ModelMode);
            this.entity.LayerID = base.GetLayerID();
            this.entity.PenColor = base.DesignPanel.Color;
            this.entity.PenWidth = base.DesignPanel.Width;
            this.entity.PenPattern = base.DesignPanel.Pattern;
            ChartForm chartForm = this.entity.ChartForm;
            if (p1.Viewport != null)
            {
                chartForm.Vector = p1.Vector;
                chartForm.Normal = p1.Normal;
            }
            else
            {
                chartForm.Vector = Point.XVector;
                chartForm.Normal = Point.ZVector;
            }
            chartForm.BasePoint = p1.Point;
            chartForm.Scaling = true;
            TextFormatSetting format = this.panelFormat.Format;
            Setting textSetting = new Setting
            {
                Bold = format.Bold,
                Italic = format.Italic,
                FamilyName = format.FamilyName,
                LineSpace = format.LineSpace,
                Magnification = format.Magnification,
                Size = format.TextSize,
                Space = format.Space,
                Position = this.panelFormat.BaseAlignment
            };
            ChartLineStyle style = new ChartLineStyle
            {
                PenColorNo = 0,
                PenWidthNo = 0,
                PenPatternNo = 0
            };
            chartForm.DefaultCellStyle.TextColorNo = 0;
            chartForm.DefaultCellStyle.TextSetting = textSetting;
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Left, style);
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Right, style);
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Top, style);
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Bottom, style);
            chartForm.DefaultCellStyle.AutoBreak = true;
            // The side margin is the text size over √2 minus half the text size, passed to
            // Calc.RoundUp with argument 1. For example, size 5 gives about 1.04 before rounding.
            double textSize = format.TextSize;
            double margin = Calc.RoundUp((textSize / 1.41421356) - (textSize * 0.5), 1);
            chartForm.DefaultCellStyle.MarginLeft = margin;
            chartForm.DefaultCellStyle.MarginRight = margin;
            // Unlike the two-point overload, the counts are not clamped here.
            chartForm.CreateChart(this.panel.RowCount, this.panel.ColumnCount);
            chartForm.Columns.SetWidthAll(this.panel.ColumnSize);
            chartForm.Rows.SetHeightAll(this.panel.RowSize);
            chartForm.UpdateDisplayText();
            chartForm.UpdateRowsHeight(false);
            this.entity.ChartForm = chartForm;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Back undoes the last flushed chart while any exist (FlushCount &gt; 0); with nothing
        /// flushed it ends the command.
        /// </summary>
        public override void OnBack()
        {
            this.entity = null;
            if (base.FlushCount > 0)
            {
                base.Undo();
            }
            else
            {
                base.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Restarts point picking: the selection is cleared, the base point reset, the angle pitch
        /// set to 15 and any preview discarded.
        /// </summary>
        private void OnButtonPointClick(object sender, EventArgs e)
        {
            SelectPoint selectPoint = this.selectPoint;
            if (selectPoint != null)
            {
                selectPoint.Clear();
                this.selectPoint.SetBasePoint();
                string text = "15";
                this.selectPoint.Panel.AnglePitch = text;
                if (this.entity != null)
                {
                    base.CancelUpdateEntities();
                    this.entity = null;
                    base.Invalidate();
                }
            }
        }

        /// <summary>
        /// Toggles the spuit: a second click while the same key is running cancels it, otherwise a
        /// spuit starts. The panel's check state follows either way.
        /// </summary>
        private void OnTextSettingSpuitClicked(object sender, EventArgs e)
        {
            this.spuitKey = "TextSetting";
            if (base.IsSpuiting() && (this.spuitKey == base.GetSpuitKey()))
            {
                base.CancelSpuit();
                this.panelFormat.TextSettingSpuitChecked = false;
            }
            else
            {
                base.StartSpuit(this.spuitKey, "書式を参照する文字を選択します", "Dropper");
                this.panelFormat.TextSettingSpuitChecked = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Keeps the panel's spuit button unchecked when the spuit ends without a pick.
        /// </summary>
        public override void OnCancelSpuitEntity(string key)
        {
            this.panelFormat.TextSettingSpuitChecked = false;
            GC.KeepAlive(this);
        }

        public override void OnEnd()
        {
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enter ends the command. A chart still being previewed is not committed by this call.
        /// </summary>
        public override void OnEnter()
        {
            base.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Discards the preview when the pointer leaves, so no stale chart stays drawn.
        /// </summary>
        public override void OnLeavePoint()
        {
            if (this.entity != null)
            {
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// A mode change invalidates the picked points and the preview together.
        /// </summary>
        public override void OnModeChanged()
        {
            this.selectPoint.Clear();
            if (this.entity != null)
            {
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// Preview only: range mode needs the first corner before it can draw, while one-point mode
        /// draws at the pointer. Nothing is flushed here.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (this.panel.RangeChecked)
            {
                if (this.selectPoint.Count >= 1)
                {
                    this.CreateChart(this.selectPoint[0], tempItem);
                    base.Invalidate();
                }
            }
            else
            {
                this.CreateChart(tempItem);
                base.Invalidate();
            }
        }

        /// <summary>
        /// Builds the layer, design, chart and format panels and the point selector, wiring the
        /// chart panel's point button and the format panel's spuit event. It returns true after
        /// clearing any prior entity selection.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            base.AddLayerPanel((LayerPanelValueType)1, LayerInitialKey);
            base.AddDesignPanel((DesignPanelValueType)0x1f, true, true, true, false, true);
            this.panel = new ChartCreatePanel();
            this.panel.ButtonPointClick += new EventHandler(this.OnButtonPointClick);
            base.AddPanel(this.panel, 20);
            this.panelFormat = new TextCreatePanelFormat1((TextCreatePanelFormat1.TextFormatTypes)11, ValleLia.Application.Parameters, (Command)this);
            this.panelFormat.TextSettingSpuitClicked += new EventHandler(this.OnTextSettingSpuitClicked);
            base.AddPanel(this.panelFormat, 20);
            // The selector starts with an angle pitch of 15, the same value every reset uses.
            this.selectPoint = new SelectPoint
            {
                CheckLayerAndBaseFloor = true
            };
            string text = "15";
            this.selectPoint.Panel.AnglePitch = text;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Selects the initial layer, shows the prompt and hands the point selector to the
        /// framework, which then drives the point callbacks.
        /// </summary>
        public override void OnStart()
        {
            base.SetLayerInitial(LayerInitialKey);
            base.OperationMessage = "表を配置する位置を指定します";
            base.SelectItem = this.selectPoint;
        }

        /// <summary>
        /// Runs after each change to the picked points. In range mode the second point commits, the
        /// first makes it the base point with pitch "X,Y", and zero points discards the preview. In
        /// one-point mode any point commits.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.panel.RangeChecked)
            {
                if (this.selectPoint.Count >= 2)
                {
                    this.CreateChart(this.selectPoint[0], this.selectPoint[1]);
                    // The chart is flushed only if CheckParameters reports no errors; otherwise
                    // the collected messages are shown and the chart is cancelled.
                    StringCollection error = new StringCollection();
                    if (this.entity.CheckParameters(error))
                    {
                        base.FlushUpdateEntities();
                    }
                    else
                    {
                        Message.Error(error);
                        base.CancelUpdateEntities();
                    }
                    base.Invalidate();
                    // After either outcome, the selection and entity are reset so the next table
                    // starts from scratch.
                    this.entity = null;
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    string text = "15";
                    this.selectPoint.Panel.AnglePitch = text;
                }
                else if (this.selectPoint.Count == 1)
                {
                    // The first corner becomes the base point for picking the second.
                    this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
                    string axisPitch = "X,Y";
                    this.selectPoint.Panel.AnglePitch = axisPitch;
                }
                else
                {
                    // No points are left, so the preview is dropped and picking restarts with
                    // pitch 15.
                    if (this.entity != null)
                    {
                        base.CancelUpdateEntities();
                        this.entity = null;
                        base.Invalidate();
                    }
                    this.selectPoint.SetBasePoint();
                    string degreePitch = "15";
                    this.selectPoint.Panel.AnglePitch = degreePitch;
                }
            }
            else if (this.selectPoint.Count >= 1)
            {
                // One-point mode: the first point both builds and commits the chart.
                this.CreateChart(this.selectPoint[0]);
                StringCollection errors = new StringCollection();
                if (this.entity.CheckParameters(errors))
                {
                    base.FlushUpdateEntities();
                }
                else
                {
                    Message.Error(errors);
                    base.CancelUpdateEntities();
                }
                base.Invalidate();
                this.entity = null;
                this.selectPoint.Clear();
            }
            else if (this.entity != null)
            {
                // An empty selection with a live preview means picking was undone, so the preview
                // is removed.
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// Only entities that cast to Text are offered as spuit targets.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSpuitingEntity(string key, DbEntity entity) => 
            ((entity as ValleLia.Entities.General.Text) != null);

        /// <summary>
        /// Copies font, size, ratio, style, spacing and margins from the picked entity into the
        /// format panel. The Text branch also copies the angle.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (key == "TextSetting")
            {
                ValleLia.Entities.General.Text text = entity as ValleLia.Entities.General.Text;
                if (text != null)
                {
                    TextFormatSetting format = this.panelFormat.Format;
                    format.FamilyName = text.FontName;
                    format.TextSize = text.Size;
                    format.Magnification = text.FontRatio;
                    format.Bold = text.Bold;
                    format.Italic = text.Italic;
                    format.Space = text.CharVacancy;
                    format.LineSpace = text.LineVacancy;
                    format.LeftRightMargin = text.HorizontalMargin;
                    format.TopBottomMargin = text.VerticalMargin;
                    this.panelFormat.Format = format;
                    this.panelFormat.Angle = text.Angle;
                }
                else
                {
                    // Reached only when the entity is not a Text.
                    RouteInfomationText routeText = entity as RouteInfomationText;
                    if (routeText != null)
                    {
                        TextFormatSetting routeFormat = this.panelFormat.Format;
                        routeFormat.FamilyName = routeText.FontName;
                        routeFormat.TextSize = routeText.Size;
                        routeFormat.Magnification = routeText.FontRatio;
                        routeFormat.Bold = routeText.Bold;
                        routeFormat.Italic = routeText.Italic;
                        routeFormat.Space = routeText.CharVacancy;
                        routeFormat.LineSpace = routeText.LineVacancy;
                        routeFormat.LeftRightMargin = routeText.HorizontalMargin;
                        routeFormat.TopBottomMargin = routeText.VerticalMargin;
                        this.panelFormat.Format = routeFormat;
                    }
                }
            }
            // The panel button is unchecked after every pick, whatever the key.
            this.panelFormat.TextSettingSpuitChecked = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The context form gets a ChartCreateContext seeded from the chart panel; its edits are
        /// written back to that panel.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ChartCreateContext context = new ChartCreateContext();
            context.InitContextPanel(this.panel);
            contextForm.Panel = context;
            GC.KeepAlive(this);
        }
    }
}
