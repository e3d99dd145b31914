/*
 * Builds labelled boundary texts for an interval simulation of lifting height or static pressure,
 * and draws them as a preview while the pointer moves over a view. Picking a view commits the
 * texts and ends the command. The text format and leader panels supply every text property, and
 * the design and layer panels supply pen and layer. These panels can be refilled from an existing
 * text with one of two dropper buttons: one copies the text's properties directly, the other lets
 * the user pick properties in a dialog first. The viewport last used is kept so that a preview can
 * be redrawn without a new viewport item.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Entities.Drawing;
using Text = ValleLia.Entities.General.Text;
using Viewport = ValleLia.Drawing.Viewport;
using DecorationType = ValleLia.Primitives.Text.DecorationType;

namespace ValleLia.Commands.Facility {

    /// <summary>
    /// 文字列作成コマンド
    /// </summary>
    public partial class CalcTextCreate : Command {

        /// <summary>
        /// Handed to the framework as SelectItem in OnStart, so viewport hover and pick events
        /// reach OnMoveViewport, OnLeaveViewport and OnSelectViewport.
        /// </summary>
        private SelectViewport selectViewport;
        private TextCreatePanelFormat1 panelFormat;
        private CalcTextCreatePanelArrow panelArrow;
        /// <summary>
        /// Key of the dropper button pressed last ("TextSetting" or "Select"). The click handlers
        /// compare it with the framework's active dropper key to decide whether the click toggles
        /// that dropper off.
        /// </summary>
        private string spuitKey;
        /// <summary>
        /// Holds the handler subscribed to the simulation panel's text button in OnInitialize, so
        /// that OnEnd removes the same handler.
        /// </summary>
        private EventHandler eventBak1;
        private EventHandler eventBak2;
        /// <summary>
        /// Last viewport given to CreateText with a non-null item. A call with a null item draws
        /// into this viewport instead. OnLeaveViewport clears it so nothing is drawn after the
        /// pointer leaves.
        /// </summary>
        private Viewport viewportBak;
        /// <summary>
        /// Initial layer key, used both for the layer panel in OnInitialize and for SetLayerInitial
        /// in OnStart.
        /// </summary>
        private const string LayerInitialKey = "図形\\文字\\";

        /// <summary>
        /// 区間の境界の文字: one text of the given value at a boundary point of the view, in the
        /// panels' layer, design, text format and decoration (as the text create command makes
        /// one); with the leader on, the text stands the panel's length (paper) above the point
        /// with a line back to it.
        /// </summary>
        private void CreateText(Viewport viewport, ValleLia.Math.Point point, string value) {
            // The text is made through the command's CreateEntity. OnMoveViewport cancels such
            // pending entities before each preview, and OnSelectViewport flushes them on commit.
            Text text = (Text)this.CreateEntity(typeof(Text));
            text.SetCommonMode(null, viewport, ValleLia.Entities.ModelMode.Current);
            text.LayerID = GetLayerID();
            text.PenColor = DesignPanel.Color;
            text.PenWidth = DesignPanel.Width;
            text.PenPattern = DesignPanel.Pattern;

            // Font, size, ratio and spacing all come from the format panel's current Format, so
            // changes made through the dropper show up in the next preview.
            TextFormatSetting format = this.panelFormat.Format;
            text.FontName = format.FamilyName;
            text.Bold = format.Bold;
            text.Italic = format.Italic;
            text.Size = format.TextSize;
            text.FontRatio = format.Magnification;
            text.CharVacancy = format.Space;
            text.LineVacancy = format.LineSpace;
            text.HorizontalMargin = format.LeftRightMargin;
            text.VerticalMargin = format.TopBottomMargin;

            TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
            text.Background = style.Background;
            text.Placement = style.Placement;
            text.Angle = style.Angle;
            // Normal and direction come from the view, so the text lies in that view's drawing
            // plane.
            text.Normal = viewport.BasePlaneNormal;
            text.Vector = viewport.DrawingPlaneVector;
            text.Decoration = this.panelArrow.Decoration;
            text.DecorationSize = this.panelArrow.DecorationSize;
            // Converts the view's scale to its inverse, with a zero scale treated as 1. For
            // example, a TransformScale of 0.01 gives a scale of 100, and 0.5 gives 2.
            double scale = (viewport.TransformScale != 0) ? 1 / viewport.TransformScale : 1;
            // Only texts in model mode keep the derived scale as their standard scale. Other texts
            // get 0.
            text.StandardScale = text.IsModel ? scale : 0;
            text.StringFormat = value;

            TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
            text.ArrowType = arrow.ArrowType;
            text.ArrowL = (float)arrow.ArrowLength;
            text.ArrowW = (float)arrow.ArrowWidth;
            text.ArrowD = (float)arrow.ArrowDiameter;
            text.BasePoint = point;
            // A leader is drawn only when the arrow panel has it switched on and its length is
            // positive. With a length of 0, the text sits on the boundary point with no line.
            if (this.panelArrow.IsArrow && this.panelArrow.Length > 0) {
                text.HaveLine = true;
                // The offset is along the view's Y vector, in paper length times the scale. For
                // example, a length of 10 with a TransformScale of 0.01 (scale 100) moves the text
                // 1000 model units above the point.
                text.Offset = viewport.DrawingPlaneYVector * (this.panelArrow.Length * scale);
            }
        }

        /// <summary>
        /// Draws one text for every point of every shown boundary of the selected simulation
        /// system. A null item reuses the stored viewport, and a non-null item replaces it. If
        /// there is no viewport, no document or no selected system, nothing is created.
        /// </summary>
        private void CreateText(SelectedViewport item) {

            Viewport viewport;

            if (item == null) {
                viewport = this.viewportBak;
            } else {
                viewport = item.Viewport;
                this.viewportBak = viewport;
            }
            if (viewport == null) {
                return;
            }

            SimulationDocumentLiftingHeight docMain;
            SimulationSystemLiftingHeight system;
            LiftingHeightSet setMain;
            SimulationDocumentDuct docDuct;
            SimulationSystemDuct systemDuct;
            StaticPressureSet setDuct;

            // Lifting height mode reads the main lifting height document. Otherwise, the static
            // pressure main or return document is chosen by the panel's mode.
            if (this.SimulationPanel.SimulationIsLiftingHeightMode()) {
                docMain = this[SimulationClassification.LiftingHeightMainType] as SimulationDocumentLiftingHeight;
                if (docMain == null) {
                    return;
                }
                system = docMain.SelectedSystem as SimulationSystemLiftingHeight;
                if (system == null) {
                    System.GC.KeepAlive(this);
                    return;
                }
                // A set of N intervals has N+1 boundaries, numbered 0 to N. This is why the loop
                // below runs with i <= IntervalCount.
                setMain = system.GetLiftingHeightSet();
                if (setMain.IntervalCount > 0) {
                    List<IntervalPoint> points = new List<IntervalPoint>();
                    // A boundary is shown when an interval next to it has DisplayRubber set.
                    // Boundary 0 looks only at interval 0, boundary N only at interval N-1, and an
                    // inner boundary at both. For example, with 3 intervals whose flags are false,
                    // true, false, boundaries 1 and 2 get texts, while 0 and 3 are skipped.
                    for (int i = 0; i <= setMain.IntervalCount; i++) {
                        if (i == 0) {
                            if (!setMain.get_Interval(0).DisplayRubber) {
                                continue;
                            }
                        } else if (i == setMain.IntervalCount) {
                            if (!setMain.get_Interval(i - 1).DisplayRubber) {
                                continue;
                            }
                        } else {
                            if (!setMain.get_Interval(i).DisplayRubber && !setMain.get_Interval(i - 1).DisplayRubber) {
                                continue;
                            }
                        }
                        // The list is reused for every boundary, so it is cleared before
                        // GetIntervalPoint fills it. Points are used only when that call returns
                        // true.
                        points.Clear();
                        if (setMain.GetIntervalPoint(i, points)) {
                            foreach (IntervalPoint point in points) {
                                // Every point of the boundary gets the same label, built from the
                                // boundary's index by NumberToAlphabet.
                                this.CreateText(viewport, point.Point, LiftingHeightInterval.NumberToAlphabet(i));
                            }
                        }
                    }
                }
            } else {
                // Static pressure mode uses the main duct document. Any other mode here uses the
                // return duct document.
                if (this.SimulationPanel.SimulationIsStaticPressureMode()) {
                    docDuct = this[SimulationClassification.StaticPressureMainType] as SimulationDocumentDuct;
                } else {
                    docDuct = this[SimulationClassification.StaticPressureReturnType] as SimulationDocumentDuct;
                }
                if (docDuct == null) {
                    return;
                }
                systemDuct = docDuct.SelectedSystem as SimulationSystemDuct;
                if (systemDuct == null) {
                    System.GC.KeepAlive(this);
                    return;
                }
                // Applies the same boundary rule as the lifting height branch to the duct's static
                // pressure intervals, and uses the same label function.
                setDuct = systemDuct.GetStaticPressureSet();
                if (setDuct.IntervalCount > 0) {
                    List<IntervalPoint> points = new List<IntervalPoint>();
                    for (int i = 0; i <= setDuct.IntervalCount; i++) {
                        if (i == 0) {
                            if (!setDuct.get_Interval(0).DisplayRubber) {
                                continue;
                            }
                        } else if (i == setDuct.IntervalCount) {
                            if (!setDuct.get_Interval(i - 1).DisplayRubber) {
                                continue;
                            }
                        } else {
                            if (!setDuct.get_Interval(i).DisplayRubber && !setDuct.get_Interval(i - 1).DisplayRubber) {
                                continue;
                            }
                        }
                        points.Clear();
                        if (setDuct.GetIntervalPoint(i, points)) {
                            foreach (IntervalPoint point in points) {
                                this.CreateText(viewport, point.Point, LiftingHeightInterval.NumberToAlphabet(i));
                            }
                        }
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Redraws the temporary entities through RepeatTemp when the link box changes.
        /// </summary>
        private void TextLinkBoxChanged(object sender, EventArgs e) {
            this.RepeatTemp();
        }

        /// <summary>
        /// Lists the properties of a picked entity that the "Select" dropper dialog can offer,
        /// grouped under Common, Design, Text, Paragraph and PulledLine. It returns null for a null
        /// entity. Entries that the base CreateReferenceParameter does not produce are left out by
        /// the Add helpers.
        /// </summary>
        private List<ReferenceParameter> CreateReferenceParameter(DbEntity entity) {
            if (entity == null) {
                return null;
            }
            List<ReferenceParameter> list = new List<ReferenceParameter>();
            Text text = entity as Text;
            this.AddReferenceParameter(list, entity, "Common", "LayerID");
            this.AddReferenceParameter(list, entity, "Design", "PenColor");
            this.AddReferenceParameter(list, entity, "Design", "PenWidth");
            this.AddReferenceParameter(list, entity, "Design", "PenPattern");
            this.AddReferenceParameter(list, entity, "Text", "StringFormat");
            this.AddReferenceParameter(list, entity, "Text", "FontName");
            this.AddReferenceParameter(list, entity, "Text", "Bold");
            this.AddReferenceParameter(list, entity, "Text", "Italic");
            this.AddReferenceParameter(list, entity, "Text", "Placement");
            this.AddReferenceParameter(list, entity, "Text", "Size");
            this.AddReferenceParameter(list, entity, "Text", "FontRatio");
            // ScaleModePaper and StandardScale are filed under the parent key Text.Size, so the
            // dialog ties them to the size entry.
            this.AddReferenceParameter(list, entity, "Text", "ScaleModePaper", "Text.Size");
            // StandardScale is offered only for a Text that is not in paper scale mode. Any other
            // entity, such as a RouteInfomationText, never gets this entry.
            if (text != null && !text.ScaleModePaper) {
                this.AddReferenceParameter(list, entity, "Text", "StandardScale", "Text.Size");
            }
            this.AddReferenceParameter(list, entity, "Text", "Decoration");
            this.AddReferenceParameter(list, entity, "Text", "DecorationSize");
            this.AddReferenceParameter(list, entity, "Paragraph", "TextType");
            this.AddReferenceParameter(list, entity, "Paragraph", "Angle");
            this.AddReferenceParameter(list, entity, "Paragraph", "Lateral");
            this.AddReferenceParameter(list, entity, "Paragraph", "LineVacancy");
            this.AddReferenceParameter(list, entity, "Paragraph", "CharVacancy");
            this.AddReferenceParameter(list, entity, "Paragraph", "VerticalMargin");
            this.AddReferenceParameter(list, entity, "Paragraph", "HorizontalMargin");
            this.AddReferenceParameter(list, entity, "Paragraph", "BaseAlignment");
            this.AddReferenceParameter(list, entity, "Paragraph", "Background");
            this.AddReferenceParameter(list, entity, "PulledLine", "HaveLine");
            this.AddReferenceParameter(list, entity, "PulledLine", "ArrowType");
            this.AddReferenceParameter(list, entity, "PulledLine", "ArrowW");
            this.AddReferenceParameter(list, entity, "PulledLine", "ArrowL");
            this.AddReferenceParameter(list, entity, "PulledLine", "ArrowD");
            return list;
        }

        /// <summary>
        /// Same as the four-argument overload, but also sets ParentKey on the entry before adding
        /// it.
        /// </summary>
        private void AddReferenceParameter(List<ReferenceParameter> pList, DbEntity entity, string param1, string param2, string paramParent) {
            ReferenceParameter referenceParameter = base.CreateReferenceParameter(entity, param1, param2);
            if (referenceParameter != null) {
                referenceParameter.ParentKey = paramParent;
                pList.Add(referenceParameter);
            }
            System.GC.KeepAlive(this);
        }

        private void AddReferenceParameter(List<ReferenceParameter> pList, DbEntity entity, string param1, string param2) {
            ReferenceParameter referenceParameter = base.CreateReferenceParameter(entity, param1, param2);
            if (referenceParameter != null) {
                pList.Add(referenceParameter);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the checked dialog entries to the panels. Layer and pen entries go straight to
        /// the layer and design panels. Format, style and arrow values are edited in locals and
        /// written back through the panel setters at the end, so the panels change only once the
        /// whole list is read.
        /// </summary>
        private void SetPanelFromParameter(List<ReferenceParameter> pList) {
            TextCreatePanelFormat1.TextStyle textStyle = this.panelFormat.Style;
            TextFormatSetting textFormat = this.panelFormat.Format;
            TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
            // -1 marks that no StandardScale entry was checked. The paper-mode rule after the loop
            // depends on this.
            double standardScale = -1;
            bool shapeOption = false;
            bool shapeOptionChecked = false;
            foreach (ReferenceParameter referenceParameter in pList) {
                if (referenceParameter.Check) {
                    if (referenceParameter.Key1 == "LayerID") {
                        base.SetLayer(StringConvert.ToUInt32(referenceParameter.ParamValue));
                    } else if (referenceParameter.Key1 == "PenColor") {
                        base.DesignPanel.SetSpuitColor(StringConvert.ToInt16(referenceParameter.ParamValue));
                    } else if (referenceParameter.Key1 == "PenWidth") {
                        base.DesignPanel.SetSpuitWidth(StringConvert.ToInt16(referenceParameter.ParamValue));
                    } else if (referenceParameter.Key1 == "PenPattern") {
                        base.DesignPanel.SetSpuitPattern(StringConvert.ToInt16(referenceParameter.ParamValue));
                    } else if (referenceParameter.Key1 == "FontName") {
                        textFormat.FamilyName = referenceParameter.ParamValue;
                    } else if (referenceParameter.Key1 == "Bold") {
                        textFormat.Bold = StringConvert.ToBoolean(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Italic") {
                        textFormat.Italic = StringConvert.ToBoolean(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Size") {
                        textFormat.TextSize = StringConvert.ToDouble(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "FontRatio") {
                        // The stored font ratio is divided by 100 before it becomes the
                        // magnification. For example, a value of "80" becomes 0.8.
                        textFormat.Magnification = StringConvert.ToDouble(referenceParameter.ParamValue) * 0.01;
                    } else if (referenceParameter.Key1 == "LineVacancy") {
                        textFormat.LineSpace = StringConvert.ToDouble(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "CharVacancy") {
                        textFormat.Space = StringConvert.ToDouble(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "VerticalMargin") {
                        textFormat.TopBottomMargin = StringConvert.ToDouble(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "HorizontalMargin") {
                        textFormat.LeftRightMargin = StringConvert.ToDouble(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "ScaleModePaper") {
                        shapeOption = StringConvert.ToBoolean(referenceParameter.ParamValue);
                        shapeOptionChecked = true;
                    } else if (referenceParameter.Key1 == "StandardScale") {
                        standardScale = StringConvert.ToDouble(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Placement") {
                        textStyle.Placement = StringConvert.ToEnum<Alignment>(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Angle") {
                        textStyle.Angle = StringConvert.ToDouble(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Background") {
                        textStyle.Background = StringConvert.ToBoolean(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Lateral") {
                        textStyle.Vertical = StringConvert.ToBoolean(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "TextType") {
                        // Billboard is set to true only when the stored TextType is Horizontal.
                        // Any other drawing type sets it to false.
                        textStyle.Billboard = StringConvert.ToEnum<DrawingType>(referenceParameter.ParamValue) == DrawingType.Horizontal ? true : false;
                    } else if (referenceParameter.Key1 == "BaseAlignment") {
                        textStyle.BaseAlignment = StringConvert.ToEnum<Alignment>(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Decoration") {
                        this.panelArrow.Decoration = StringConvert.ToEnum<DecorationType>(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "HaveLine") {
                        arrow.IsArrow = StringConvert.ToBoolean(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "ArrowType") {
                        arrow.ArrowType = StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "ArrowW") {
                        arrow.ArrowWidth = StringConvert.ToSingle(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "ArrowL") {
                        arrow.ArrowLength = StringConvert.ToSingle(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "ArrowD") {
                        arrow.ArrowDiameter = StringConvert.ToSingle(referenceParameter.ParamValue);
                    } else if (referenceParameter.Key1 == "Polyline") {
                        arrow.IsPolyline = false;
                    }
                }
            }
            // Three cases decide the scale. If paper mode was checked and no scale came with it,
            // the scale is 0 for paper and -1 otherwise. If a scale came, it is used as given. If
            // neither was checked, -1 is used. For example, ScaleModePaper "True" alone gives 0,
            // and StandardScale "50" gives 50.
            if (shapeOptionChecked && standardScale == -1) {
                if (shapeOption) {
                    textStyle.StandardScale = 0;
                } else {
                    textStyle.StandardScale = -1;
                }
            } else {
                textStyle.StandardScale = standardScale;
            }
            this.panelFormat.Style = textStyle;
            this.panelFormat.Format = textFormat;
            this.panelArrow.Arrow = arrow;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a checked "Polyline" entry when a checked HaveLine entry is true. The value is
        /// "true" for a Text with more than one leader line, and "false" otherwise.
        /// </summary>
        private void AddPolylineParameter(DbEntity entity, List<ReferenceParameter> pList) {
            ReferenceParameter paramPolyline = null;
            foreach (ReferenceParameter referenceParameter in pList) {
                if (referenceParameter.Check && referenceParameter.Key1 == "HaveLine") {
                    if (StringConvert.ToBoolean(referenceParameter.ParamValue)) {
                        paramPolyline = new ReferenceParameter();
                        paramPolyline.Check = true;
                        paramPolyline.Key1 = "Polyline";
                        paramPolyline.ParamValue = "false";
                        Text text = entity as Text;
                        if (text != null && text.HaveLineCount > 1) {
                            paramPolyline.ParamValue = "true";
                        }
                    }
                }
            }
            // The entry is appended after the loop, because adding to the list while a foreach
            // runs over it would throw.
            if (paramPolyline != null) {
                pList.Add(paramPolyline);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Alignment controls are enabled only while the leader is off.
        /// </summary>
        private void OnArrowPanelChanged(object sender, EventArgs e) {
            panelFormat.SetAlignmentEnabled(!panelArrow.Arrow.IsArrow);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Pressing this button switches the other dropper button off. Pressing it again while its
        /// own dropper is active cancels that dropper. Otherwise, it starts a dropper that copies
        /// format, leader and decoration from the picked text.
        /// </summary>
        private void OnTextSettingSpuitClicked(object sender, System.EventArgs e) {
            spuitKey = "TextSetting";
            panelFormat.SelectSpuitChecked = false;
            if (base.IsSpuiting() && spuitKey == base.GetSpuitKey()) {
                base.CancelSpuit();
                panelFormat.TextSettingSpuitChecked = false;
            } else {
                base.StartSpuit(spuitKey, "書式、引出し線、装飾を参照する文字を選択します", "Dropper");
                panelFormat.TextSettingSpuitChecked = true;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Works the same way as the text setting button. The dropper it starts leads to the
        /// reference dialog in OnSpuitedEntity.
        /// </summary>
        private void OnSelectSpuitClicked(object sender, System.EventArgs e) {
            spuitKey = "Select";
            panelFormat.TextSettingSpuitChecked = false;
            if (base.IsSpuiting() && spuitKey == base.GetSpuitKey()) {
                base.CancelSpuit();
                panelFormat.SelectSpuitChecked = false;
            } else {
                base.StartSpuit(spuitKey, "参照する文字を選択します", "Dropper");
                panelFormat.SelectSpuitChecked = true;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets up the panels and events. The arrow panel handler is run once before it is
        /// subscribed, so the alignment controls match the arrow panel's state from the start.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            selectEntity.Clear();
            this.selectViewport = new SelectViewport();
            this.viewportBak = null;
            this.NotFocusToDrawingPanel = true;
            this.panelFormat = new TextCreatePanelFormat1(TextCreatePanelFormat1.TextFormatTypes.Text | TextCreatePanelFormat1.TextFormatTypes.Paragraph | TextCreatePanelFormat1.TextFormatTypes.FaceInitial, this);
            this.panelArrow = new CalcTextCreatePanelArrow(this.ID);
            this.panelFormat.TextSettingSpuitClicked += new System.EventHandler(this.OnTextSettingSpuitClicked);
            this.panelFormat.SelectSpuitClicked += new System.EventHandler(this.OnSelectSpuitClicked);
            this.AddPanel(this.panelFormat, 20);
            this.AddPanel(this.panelArrow, 20);
            this.OnArrowPanelChanged(null, null);
            this.panelArrow.PanelChanged += new EventHandler(OnArrowPanelChanged);
            this.AddLayerPanel(LayerPanelValueType.Layer, CalcTextCreate.LayerInitialKey);
            this.AddDesignPanel(DesignPanelValueType.Initial | DesignPanelValueType.Pattern, true, true, true, false, true);
            // The leader is switched on by default for each new run of the command.
            this.panelArrow.IsArrow = true;
            this.eventBak1 = new EventHandler(this.TextButtonClicked);
            eventBak2 = new EventHandler(this.TextButtonClicked);
            System.EventHandler fn = this.eventBak1;
            this.SimulationPanel.SimulationTextButtonClicked += fn;
            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Hands the viewport picker to the framework, so the command then waits for the user to
        /// point at a view.
        /// </summary>
        public override void OnStart() {
            this.SetLayerInitial(CalcTextCreate.LayerInitialKey);
            this.SelectItem = this.selectViewport;
            base.OperationMessage = "区間文字を作図するビューを指定します";
        }

        /// <summary>
        /// Removes the handler added in OnInitialize and unchecks the simulation panel's text
        /// button.
        /// </summary>
        public override void OnEnd() {
            System.EventHandler fn = this.eventBak1;
            this.SimulationPanel.SimulationTextButtonClicked -= fn;
            this.SimulationPanel.SimulationSetTextButtonChecked(false);
            System.GC.KeepAlive(this);
        }

        public override void OnModeChanged() {
        }

        public override void OnEnter() {
            base.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status) {
        }

        /// <summary>
        /// Undoes the last flushed step if there is one. When nothing has been flushed yet, Back
        /// ends the command instead.
        /// </summary>
        public override void OnBack() {
            if (this.FlushCount > 0) {
                this.Undo();
            } else {
                this.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status) {
            status.Enabled = true;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops the previous preview before drawing a new one. Without this, texts would pile up
        /// as the pointer moves. A null item redraws into the stored viewport.
        /// </summary>
        public override void OnMoveViewport(SelectedViewport tempItem) {
            base.CancelUpdateEntities();
            this.CreateText(tempItem);
        }

        /// <summary>
        /// Forgetting the viewport stops a later call with a null item from drawing into a view the
        /// pointer has left.
        /// </summary>
        public override void OnLeaveViewport() {
            base.CancelUpdateEntities();
            this.viewportBak = null;
        }

        /// <summary>
        /// The texts are committed only when CheckLayerIDAndFloor returns 0. In any other case, the
        /// preview is cancelled and the command keeps running.
        /// </summary>
        public override void OnSelectViewport(SelectedViewport item) {
            base.CancelUpdateEntities();
            if (base.CheckLayerIDAndFloor(null) == 0) {
                this.CreateText(item);
                base.FlushUpdateEntities();
                base.CommandEnd();
            }
        }

        /// <summary>
        /// The context panel is given the same format and arrow panel objects that the command
        /// uses.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm) {
            CalcTextCreateContext context = new CalcTextCreateContext(this);
            context.InitContextPanel(this.panelFormat, this.panelArrow);
            contextForm.Panel = context;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// With the "Link" key, any entity can be picked. The other dropper keys accept only a Text
        /// or a RouteInfomationText.
        /// </summary>
        public override bool OnSpuitingEntity(string key, DbEntity entity) {
            if (key == "Link") {
                System.GC.KeepAlive(this);
                return true;
            }
            if (entity is Text) {
                return true;
            }
            if (entity as RouteInfomationText != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// "Select" opens the reference dialog and applies the chosen entries only when the user
        /// confirms with OK. "TextSetting" copies the picked text's values into the panels
        /// directly. "Link" does nothing here. In every case, both dropper buttons are unchecked at
        /// the end.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity) {
            if (key == "Link") {
            } else if (key == "Select") {
                List<ReferenceParameter> pList = this.CreateReferenceParameter(entity);
                if (ModalDialog.Show(new ReferenceEntityParameterDialog("CalcTextCreate.", this.Colors, this.Widths, this.Patterns, pList)) == System.Windows.Forms.DialogResult.OK) {
                    // The Polyline entry is added after the dialog closes, so it does not appear
                    // in the dialog but is still applied.
                    this.AddPolylineParameter(entity, pList);
                    this.SetPanelFromParameter(pList);
                }
            } else if (key == "TextSetting") {
                Text text  = entity as Text;
                if (text != null) {
                    TextFormatSetting setting = this.panelFormat.Format;
                    setting.FamilyName = text.FontName;
                    setting.TextSize = text.Size;
                    // Here FontRatio is copied into the magnification as it stands, with no factor
                    // of 0.01.
                    setting.Magnification = text.FontRatio;
                    setting.Bold = text.Bold;
                    setting.Italic = text.Italic;
                    setting.Space = text.CharVacancy;
                    setting.LineSpace = text.LineVacancy;
                    setting.LeftRightMargin = text.HorizontalMargin;
                    setting.TopBottomMargin = text.VerticalMargin;
                    this.panelFormat.Format = setting;
                    this.panelFormat.Angle = text.Angle;
                    TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
                    arrow.IsArrow = text.HaveLine;
                    arrow.IsPolyline = false;
                    arrow.ArrowType = text.ArrowType;
                    arrow.ArrowLength = text.ArrowL;
                    arrow.ArrowWidth = text.ArrowW;
                    arrow.ArrowDiameter = text.ArrowD;
                    this.panelArrow.Arrow = arrow;
                    TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
                    style.Background = text.Background;
                    style.Billboard = text.TextType == ValleLia.Primitives.Text.DrawingType.Horizontal ? true : false;
                    this.panelArrow.Decoration = text.Decoration;
                    this.panelArrow.DecorationSize = text.DecorationSize;
                    style.Vertical = text.Lateral;
                    style.Placement = text.Placement;
                    style.BaseAlignment = text.BaseAlignment;
                    this.panelFormat.Style = style;
                    this.panelFormat.StandardScale = text.StandardScale;
                } else {
                    // A route information text fills the same settings as a Text, except that its
                    // angle and base alignment are left as the panels have them.
                    RouteInfomationText info = entity as RouteInfomationText;
                    if (info != null) {
                        var setting = this.panelFormat.Format;
                        setting.FamilyName = info.FontName;
                        setting.TextSize = info.Size;
                        setting.Magnification = info.FontRatio;
                        setting.Bold = info.Bold;
                        setting.Italic = info.Italic;
                        setting.Space = info.CharVacancy;
                        setting.LineSpace = info.LineVacancy;
                        setting.LeftRightMargin = info.HorizontalMargin;
                        setting.TopBottomMargin = info.VerticalMargin;
                        this.panelFormat.Format = setting;
                        var arrow = this.panelArrow.Arrow;
                        arrow.IsArrow = info.HaveLine;
                        arrow.IsPolyline = false;
                        arrow.ArrowType = info.ArrowType;
                        arrow.ArrowLength = info.ArrowL;
                        arrow.ArrowWidth = info.ArrowW;
                        arrow.ArrowDiameter = info.ArrowD;
                        this.panelArrow.Arrow = arrow;
                        var style = this.panelFormat.Style;
                        style.Background = info.Background;
                        style.Billboard = info.TextType == ValleLia.Primitives.Text.DrawingType.Horizontal ? true : false;
                        this.panelArrow.Decoration = info.Decoration;
                        this.panelArrow.DecorationSize = info.DecorationSize;
                        style.Vertical = info.Lateral;
                        style.Placement = info.Placement;
                        this.panelFormat.Style = style;
                        this.panelFormat.StandardScale = info.StandardScale;
                    }
                }
            }
            this.panelFormat.SelectSpuitChecked = false;
            this.panelFormat.TextSettingSpuitChecked = false;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancelling a dropper unchecks both dropper buttons, since either one may have been
        /// active.
        /// </summary>
        public override void OnCancelSpuitEntity(string key) {
            this.panelFormat.SelectSpuitChecked = false;
            this.panelFormat.TextSettingSpuitChecked = false;
            System.GC.KeepAlive(this);
        }

        public override void OnDesignChanged(DesignPanel.DesignItemType type) {
        }

        /// <summary>
        /// Passes option changes on to the format panel.
        /// </summary>
        public override void OnOptionSettingsChanged() {
            this.panelFormat.OnOptionSettingsChanged();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Subscribed to the simulation panel's text button in OnInitialize. Clicking the button
        /// while this command runs ends it.
        /// </summary>
        public void TextButtonClicked(object sender, System.EventArgs e) {
            base.CommandEnd();
        }
    }
}
