/*
 * Builds the text-format row of a command panel: font family, text size, magnification, angle,
 * horizontal or vertical direction, placement, base alignment, billboard and dropper buttons. The
 * TextFormatTypes kind passed to the constructor decides which controls show, how the row is laid
 * out, which settings keys and fallback defaults Load and Save use, and which detail dialog opens.
 * Load creates the shared textStyle, so it has to run before Style, BaseAlignment, Billboard or
 * the other members that read textStyle. After that, control handlers write each edit into format
 * and textStyle and raise FormatChanged, and Save writes the same keys back.
 */
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ToolStripMenuItem = ValleLia.Forms.Controls.ToolStripMenuItem;

namespace ValleLia.Commands {
    public partial class TextCreatePanelFormat1 : UserControl, ICommandChildPanel, IReflectableChildPanel {
        /// <summary>
        /// The kind picked here drives every per-kind branch below: control visibility, dropper
        /// choice, auto base alignment, settings key names, default preset index, default base
        /// alignment and detail dialog type. A kind not named in a branch takes that branch's else
        /// or default path.
        /// </summary>
        public enum TextFormatTypes {
            Text,
            Measure,
            StandPipeMark,
            RouteInfomationPipe,
            RouteInfomationDuct,
            RouteInfomationElectric,
            RouteInfomationMachine,
            RouteInfomationSleeve,
            RouteInfomationArchitecture,
            FabricateNumber,
            CellNumber,
            Chart,
            ArticleMarkList,
            ArchitectureBaseLineBalloon,
            CalcText,
            FabricateNumberDuct,
            CircuitNumber,
            StandPipeAutoMark,
            RouteInfomationSpaceAttribute,
            WiringLength,
            BlinkPartition,
            FabricateNumberSpiralDuct,
            BeamPenetrationViewport,
            RoomSpecification,
            // conduit (electric pipe) route information; its settings stand under its own name
            ConduitPipe,
            // The route-information kinds by the short names other commands use.
            Pipe = RouteInfomationPipe, Duct = RouteInfomationDuct, Electric = RouteInfomationElectric, Machine = RouteInfomationMachine,
            /// <summary>
            /// Each alias shares the numeric value of its target. Comparisons and switch cases on
            /// textFormatType therefore treat an alias exactly like the kind it names.
            /// </summary>
            Sleeve = RouteInfomationSleeve, Architecture = RouteInfomationArchitecture, SpaceAttribute = RouteInfomationSpaceAttribute,
            // Names other versions give plain text panels.
            AllSize = Text, Angle = Text, FaceInitial = Text, Paragraph = Text, StandardScale = Text, FontSetting = Text,
        }
        /// <summary>
        /// Snapshot of a base alignment together with its manual flag. arrowOn and arrowOff each
        /// hold one, so the panel can switch between two remembered states.
        /// </summary>
        public struct TextBaseAlignment {
            public bool IsManual;
            public Alignment Alignment;
        }
            /// <summary>
            /// Mutable style values shared between the panel and its callers. Style hands out a
            /// fresh copy, so editing a returned instance does not change the panel.
            /// </summary>
            public class TextStyle {
            public Alignment Placement;

            public bool Vertical = false;
            public double Angle = 0.0;

            public Alignment BaseAlignment;
            public bool Background = false;
            public bool Billboard = false;
            public double StandardScale;
            public bool BaseAlignmentManualed = false;
        };

        private ComboBoxWithHeadline comboBoxAngle;
        private FlatButton toolStripButtonH;
        private FlatButton toolStripButtonV;
        private FlatButton buttonAlignmentRight;
        private FlatButton buttonAlignmentCenter;
        private FlatButton buttonAlignmentLeft;
        private ComboBoxWithHeadline comboBoxTextSize;
        private ComboBoxWithHeadline comboBoxRatio;
        private FontComboBox comboBoxFamilyName;
        private System.Windows.Forms.Label label1;
        private FlatButton buttonAlignment;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSizeSet;
        private FlatButton etcButton;
        private FlatButton dropDownButton;
        private System.Windows.Forms.CheckBox checkBoxBillBoard;
        /// <summary>
        /// Split dropper with a drop-down menu. Only Text and CalcText panels show it; every other
        /// kind shows flatButtonDropper in the same place instead.
        /// </summary>
        private SplitFlatButton buttonDropper;
        private FlatButton flatButtonDropper;
        /// <summary>
        /// Holds the sub-string size and X/Y offsets. It is visible only for CircuitNumber, where
        /// it takes over the angle row.
        /// </summary>
        private System.Windows.Forms.Panel subStringPanel;
        private TextBoxWithHeadline textBoxWithHeadlineSubOffsetX;
        private TextBoxWithHeadline textBoxWithHeadlineSubOffsetY;
        private ComboBoxWithHeadline comboBoxWithHeadlineSubSize;
        private IContainer components = null;

        /// <summary>
        /// When not empty, this is appended to the per-kind base key. Panels of the same kind can
        /// then keep separate saved settings.
        /// </summary>
        public string SubKey;

        /// <summary>
        /// Non-null only while the base-alignment drop-down is open. The close handler reads the
        /// result from it and then clears it.
        /// </summary>
        TextCreatePanelAlignmentDropDown dlgAlignment = null;

        /// <summary>
        /// Stays null until the first Load. Save skips the document-side values while it is null.
        /// </summary>
        TextStyle textStyle;
        TextFormatTypes textFormatType;

        /// <summary>
        /// Working copy edited by the controls. It is set to Custom with an empty FormatName as
        /// soon as a value moves away from the chosen preset.
        /// </summary>
        TextFormatSetting format;
        MeasureStyleSetting measureStyle;

        /// <summary>
        /// True only for the kinds listed at the end of initialization. It switches the alignment
        /// button to the auto image and is passed to the alignment drop-down.
        /// </summary>
        bool enableAutoAlignment;

        Tools.SettingsProvider databaseSettings;

        Command command;

        /// <summary>
        /// Real standard scale while architecture mode shows 0 in textStyle. Save writes this value
        /// instead in that mode.
        /// </summary>
        double modelStandardScale = 0;

        bool textSettingSpuitChecked = false;
        bool selectSpuitChecked = false;

        /// <summary>
        /// Base-alignment snapshot for the arrow-on state. Only Text panels persist it, under the
        /// ".Arrow" keys.
        /// </summary>
        TextBaseAlignment arrowOn;
        TextBaseAlignment arrowOff;

        #region 公開プロパティ

        public TextFormatSetting Format {
            // Returns a clone, so callers cannot change the panel's working format. The setter
            // copies into format and refreshes the font, size and ratio controls.
            get { return format.Clone(); }
            set { ListInit(value); }
        }

        public TextStyle Style {
            // Mixes stored fields with live control state. Angle, Vertical and Placement come from
            // the controls, the other fields from textStyle. StandardScale here is 0 in
            // architecture mode after Load or OnModeChanged.
            get {
                var style = new TextStyle();
                style.Background = textStyle.Background;
                style.Billboard = textStyle.Billboard;
                style.BaseAlignment = textStyle.BaseAlignment;
                style.BaseAlignmentManualed = textStyle.BaseAlignmentManualed;
                style.Angle = comboBoxAngle.ValueDouble;
                style.Vertical = toolStripButtonV.Checked;
                style.Placement = Placement;
                style.StandardScale = StandardScale;
                return style;
            }
            set {
                // Controls are updated first and textStyle fields second. The image refresh comes
                // last, so it sees the new BaseAlignment and manual flag.
                comboBoxAngle.ValueDouble = value.Angle;
                toolStripButtonV.Checked = value.Vertical;
                Placement = value.Placement;

                textStyle.Background = value.Background;
                textStyle.Billboard = value.Billboard;
                textStyle.BaseAlignment = value.BaseAlignment;
                textStyle.BaseAlignmentManualed = value.BaseAlignmentManualed;
                textStyle.StandardScale = value.StandardScale;

                toolStripButtonV.Checked = value.Vertical;
                toolStripButtonH.Checked = !value.Vertical;

                checkBoxBillBoard.Checked = value.Billboard;

                UpdateBaseAlignmentImage();
            }
        }

        public MeasureStyleSetting MeasureStyle {
            // Get returns a clone; set copies into the existing measureStyle object, which keeps
            // that object's identity.
            get { return measureStyle.Clone(); }
            set { measureStyle.Copy(value); }
        }

        public string FamilyName {
            get { return comboBoxFamilyName.FamilyName; }
            // A family that differs from format detaches it from its named preset. For example, a
            // preset using one family followed by a different name gives Custom = true, FormatName
            // empty and the new family stored.
            set {
                comboBoxFamilyName.FamilyName = value;
                if( format.FamilyName != value ) {
                    format.Custom = true;
                    format.FormatName = "";
                    format.FamilyName = value;
                }
            }
        }

        public double TextSize {
            get { return comboBoxTextSize.ValueDouble; }
            set {
                comboBoxTextSize.ValueDouble = value;
                TextFormatSetting s = format;
                // Only a real change marks the format Custom. Setting the value it already holds
                // keeps the preset name.
                if( s.TextSize != value ) {
                    s.Custom = true;
                    format.FormatName = "";
                    format.TextSize = value;
                }
            }
        }

        public double Magnification {
            // The ratio combo shows a percentage; format stores a fraction. For example,
            // Magnification 0.8 shows as 80, and a combo value of 125 reads back as 1.25.
            get { return comboBoxRatio.ValueDouble * 0.01; }
            set {
                comboBoxRatio.ValueDouble = value * 100.0;
                if( format.Magnification != value ) {
                    format.Custom = true;
                    format.FormatName = "";
                    format.Magnification = value;
                }
            }
        }

        /// <summary>
        /// Sets textStyle.Angle and the combo together, so Style and Save agree with the displayed
        /// value.
        /// </summary>
        public double Angle {
            get { return comboBoxAngle.ValueDouble; }
            set {
                textStyle.Angle = value;
                comboBoxAngle.ValueDouble = value;
            }
        }

        public Alignment Placement {
            // Left maps to LeftTop, Center to Center, and anything else to RightBottom, including
            // the case where no button is checked.
            get {
                if( buttonAlignmentLeft.Checked )
                    return Alignment.LeftTop;
                else if( buttonAlignmentCenter.Checked )
                    return Alignment.Center;
                else
                    return Alignment.RightBottom;
            }
            // Only RightBottom and Center are matched; every other value checks the left button.
            // For example, setting Alignment.Top checks Left, and Placement then reads back
            // LeftTop.
            set {
                if( Alignment.RightBottom == value ) {
                    buttonAlignmentRight.Checked = true;
                    buttonAlignmentLeft.Checked = false;
                    buttonAlignmentCenter.Checked = false;
                } else if( Alignment.Center == value ) {
                    buttonAlignmentCenter.Checked = true;
                    buttonAlignmentLeft.Checked = false;
                    buttonAlignmentRight.Checked = false;
                } else {
                    buttonAlignmentLeft.Checked = true;
                    buttonAlignmentCenter.Checked = false;
                    buttonAlignmentRight.Checked = false;
                }
            }
        }

        /// <summary>
        /// Each set refreshes the alignment button image. Both this and BaseAlignmentManualed need
        /// textStyle to exist.
        /// </summary>
        public Alignment BaseAlignment {
            get { return textStyle.BaseAlignment; }
            set {
                textStyle.BaseAlignment = value;
                UpdateBaseAlignmentImage();
            }
        }

        public bool BaseAlignmentManualed {
            get { return textStyle.BaseAlignmentManualed; }
            set {
                textStyle.BaseAlignmentManualed = value;
                UpdateBaseAlignmentImage();
            }
        }

        /// <summary>
        /// Raw access to textStyle.StandardScale, with no architecture-mode handling. Load and
        /// OnModeChanged keep modelStandardScale in step.
        /// </summary>
        public double StandardScale {
            get { return textStyle.StandardScale; }
            set { textStyle.StandardScale = value; }
        }

        public Tools.SettingsProvider DatabaseSettings {
            get { return databaseSettings; }
        }

        public bool TextSettingSpuitChecked {
            get { return textSettingSpuitChecked; }
            // Both dropper buttons are updated, whichever one is visible for this kind.
            set {
                textSettingSpuitChecked = value;
                flatButtonDropper.Checked = value;
                buttonDropper.Checked = value;
            }
        }

        public bool SelectSpuitChecked {
            // Only stored here. It is read when the dropper menu is built, to tick its single
            // item.
            get { return selectSpuitChecked; }
            set { selectSpuitChecked = value; }
        }

        public bool Billboard {
            get { return textStyle.Billboard; }
            set { 
                textStyle.Billboard = value;
                checkBoxBillBoard.Checked = value;
            }
        }

        /// <summary>
        /// These three pass straight through to the sub-string controls. Save and Load persist them
        /// only for CircuitNumber.
        /// </summary>
        public double SubStringSize {
            get { return comboBoxWithHeadlineSubSize.ValueDouble; }
            set { comboBoxWithHeadlineSubSize.ValueDouble = value; }
        }

        public double SubStringOffsetX {
            get { return textBoxWithHeadlineSubOffsetX.ValueDouble; }
            set { textBoxWithHeadlineSubOffsetX.ValueDouble = value; }
        }

        public double SubStringOffsetY {
            get { return textBoxWithHeadlineSubOffsetY.ValueDouble; }
            set { textBoxWithHeadlineSubOffsetY.ValueDouble = value; }
        }

        public bool VisibleBaseAlignment { 
            get { return buttonAlignment.Visible; }
            set { buttonAlignment.Visible = value; }
        }

        #endregion

        #region 公開イベント

        /// <summary>
        /// FormatChanged is raised with null event args after every edit made through a control,
        /// preset or dialog. StyleDialogChanged is raised only when the detail dialog closes with
        /// OK, and before FormatChanged.
        /// </summary>
        public event EventHandler FormatChanged;
        public event EventHandler StyleDialogChanged;
        public event EventHandler SelectSpuitClicked;
        public event EventHandler TextSettingSpuitClicked;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// Uses the given settings provider for format and document-side values.
        /// </summary>
        public TextCreatePanelFormat1( TextFormatTypes type, Tools.SettingsProvider settings, Command command ) {
            TextCreatePanelFormat1Initialize( type, settings, command );
        }

        /// <summary>
        /// Falls back to command.Settings as the settings provider.
        /// </summary>
        public TextCreatePanelFormat1( TextFormatTypes type, Command command ) {
            TextCreatePanelFormat1Initialize( type, null, command );
        }

        public void OnOptionSettingsChanged() {
            // Re-applies a clone of the current format so the three format controls show it again.
            this.ListInit( this.Format );
        }

        /// <summary>
        /// In architecture mode the current scale is stored and 0 is shown; otherwise the stored
        /// scale is put back. Every call made in architecture mode overwrites modelStandardScale
        /// with whatever textStyle holds at that moment.
        /// </summary>
        public void OnModeChanged() {
            if( command.SelectDrawingMode == DrawingMode.Architecture ) {
                modelStandardScale = textStyle.StandardScale;
                textStyle.StandardScale = 0;
            } else {
                textStyle.StandardScale = modelStandardScale;
            }
        }

        public virtual void AcquireParameters() {
            // Full load: placement, angle, direction and base alignment are read along with the
            // format.
            this.Load( this.SubKey, false );
        }

        public virtual void UpdateParameters() {
            this.Save( this.SubKey );
        }

        /// <summary>
        /// Reacts only to the default-text-size option, and only for the kinds listed. It reloads
        /// with reflectDocSetting true, which refreshes the format and the billboard, background
        /// and scale values. Placement, angle, direction and base alignment stay as the panel has
        /// them. Kinds not listed, such as Measure, Chart or CalcText, ignore the change.
        /// </summary>
        public virtual void ReflectParameters( Tools.StringCollection checkedIDs ) {
            if( checkedIDs.Contains( "Commands.General.OptionDefaultTextSizePanel" ) ) {
                switch( this.textFormatType ) {
                case TextFormatTypes.Text:
                case TextFormatTypes.RouteInfomationPipe:
                case TextFormatTypes.RouteInfomationDuct:
                case TextFormatTypes.StandPipeAutoMark:
                case TextFormatTypes.StandPipeMark:
                case TextFormatTypes.RouteInfomationElectric:
                case TextFormatTypes.CircuitNumber:
                case TextFormatTypes.BlinkPartition:
                case TextFormatTypes.WiringLength:
                case TextFormatTypes.RouteInfomationMachine:
                case TextFormatTypes.RouteInfomationSleeve:
                case TextFormatTypes.RouteInfomationArchitecture:
                case TextFormatTypes.FabricateNumber:
                case TextFormatTypes.FabricateNumberDuct:
                case TextFormatTypes.FabricateNumberSpiralDuct:
                case TextFormatTypes.CellNumber:
                case TextFormatTypes.RouteInfomationSpaceAttribute:
                this.Load( this.SubKey, true );
                    break;
                }
            }
        }

        #endregion

        #region 内部メソッド

        /// <summary>
        /// Per-kind setup of visibility and layout. Load still has to run afterwards before
        /// textStyle exists.
        /// </summary>
        private void TextCreatePanelFormat1Initialize( TextFormatTypes type, Tools.SettingsProvider settings, Command command ) {
            this.InitializeComponent();
            Application.DpiHelper.SetupDefaultFont( this );

            // The height is cut at the checkbox's position from the designer layout. This is read
            // before the checkbox is moved up into the angle row further down.
            this.Height = this.checkBoxBillBoard.Location.Y;
            this.textFormatType = type;

            // Only Text and CalcText offer a free angle; other kinds hide the combo.
            switch( type ) {
            case TextFormatTypes.Text:
            case TextFormatTypes.CalcText:
                this.comboBoxAngle.Visible = true;
                break;
            default:
                this.comboBoxAngle.Visible = false;
                break;
            }

            // Kinds listed here have no base-alignment choice, so the drop-down button is hidden
            // for them.
            if( textFormatType == TextFormatTypes.Measure ||
                textFormatType == TextFormatTypes.StandPipeMark ||
                textFormatType == TextFormatTypes.StandPipeAutoMark ||
                textFormatType == TextFormatTypes.ArticleMarkList ||
                textFormatType == TextFormatTypes.ArchitectureBaseLineBalloon ||
                textFormatType == TextFormatTypes.CircuitNumber||
                textFormatType == TextFormatTypes.BlinkPartition ) {
                this.buttonAlignment.Visible = false;
            } else {
                this.buttonAlignment.Visible = true;
            }

            // Direction buttons are shown in pairs. Text and CalcText show both H and V; every
            // other kind shows neither.
            if( textFormatType == TextFormatTypes.Text ||
                textFormatType == TextFormatTypes.CalcText ) {
                this.toolStripButtonH.Visible = true;
            } else {
                this.toolStripButtonH.Visible = false;
            }

            if( textFormatType == TextFormatTypes.Text ||
                textFormatType == TextFormatTypes.CalcText ) {
                this.toolStripButtonV.Visible = true;
            } else {
                this.toolStripButtonV.Visible = false;
            }

            // The three placement buttons use the same kind list, so they are always shown or
            // hidden together.
            if( textFormatType == TextFormatTypes.Measure ||
                textFormatType == TextFormatTypes.CellNumber ||
                textFormatType == TextFormatTypes.Chart ||
                textFormatType == TextFormatTypes.ArticleMarkList ||
                textFormatType == TextFormatTypes.ArchitectureBaseLineBalloon ||
                textFormatType == TextFormatTypes.CircuitNumber ||
                textFormatType == TextFormatTypes.StandPipeMark ||
                textFormatType == TextFormatTypes.StandPipeAutoMark ||
                textFormatType == TextFormatTypes.BlinkPartition ||
                textFormatType == TextFormatTypes.BeamPenetrationViewport ) {
                this.buttonAlignmentLeft.Visible = false;
            } else {
                this.buttonAlignmentLeft.Visible = true;
            }

            if( textFormatType == TextFormatTypes.Measure ||
                textFormatType == TextFormatTypes.CellNumber ||
                textFormatType == TextFormatTypes.Chart ||
                textFormatType == TextFormatTypes.ArticleMarkList ||
                textFormatType == TextFormatTypes.ArchitectureBaseLineBalloon ||
                textFormatType == TextFormatTypes.CircuitNumber ||
                textFormatType == TextFormatTypes.StandPipeMark ||
                textFormatType == TextFormatTypes.StandPipeAutoMark ||
                textFormatType == TextFormatTypes.BlinkPartition ||
                textFormatType == TextFormatTypes.BeamPenetrationViewport ) {
                this.buttonAlignmentCenter.Visible = false;
            } else {
                this.buttonAlignmentCenter.Visible = true;
            }

            if( textFormatType == TextFormatTypes.Measure ||
                textFormatType == TextFormatTypes.CellNumber ||
                textFormatType == TextFormatTypes.Chart ||
                textFormatType == TextFormatTypes.ArticleMarkList ||
                textFormatType == TextFormatTypes.ArchitectureBaseLineBalloon ||
                textFormatType == TextFormatTypes.CircuitNumber ||
                textFormatType == TextFormatTypes.StandPipeMark ||
                textFormatType == TextFormatTypes.StandPipeAutoMark ||
                textFormatType == TextFormatTypes.BlinkPartition||
                textFormatType == TextFormatTypes.BeamPenetrationViewport ) {
                this.buttonAlignmentRight.Visible = false;
            } else {
                this.buttonAlignmentRight.Visible = true;
            }

            // The billboard checkbox appears only for Measure.
            if( textFormatType == TextFormatTypes.Measure ) {
                this.checkBoxBillBoard.Visible = true;
            } else {
                this.checkBoxBillBoard.Visible = false;
            }

            // CircuitNumber hides the angle combo, so its sub-string panel can take over the angle
            // row. Other kinds trim the width to 1 pixel past the right edge of dropDownButton;
            // for example, X 200 and width 20 give Width 221.
            if( textFormatType == TextFormatTypes.CircuitNumber ) {
                this.subStringPanel.Visible = true;
                this.subStringPanel.Location = new Point( this.subStringPanel.Location.X, this.comboBoxAngle.Location.Y ) ;
            } else {
                this.subStringPanel.Visible = false;
                this.Width = this.dropDownButton.Location.X + this.dropDownButton.Width + 5 - 4;
            }

            // format and measureStyle are created here; textStyle is not.
            this.format = new TextFormatSetting();
            this.measureStyle = new MeasureStyleSetting();

            this.Text = "文字の書式";
            const string percent = "Percent";
            // A missing value list leaves its combo without preset items. The "TextSizePaper" list
            // fills both the text-size combo and the sub-size combo.
            Tools.ValueList vlist = Application.ValueLists[percent];
            if( vlist != null ) {
                this.comboBoxRatio.Items.AddRange( vlist.GetValueArray() );
            }
            const string size = "TextSizePaper";
            Tools.ValueList vlist2 = Application.ValueLists[size];
            if( vlist2 != null ) {
                this.comboBoxTextSize.Items.AddRange( vlist2.GetValueArray() );
                this.comboBoxWithHeadlineSubSize.Items.AddRange( vlist2.GetValueArray() );
            }

            string[] angleItems = new string[] { "-90", "-45", "0", "45", "90" };
            this.comboBoxAngle.Items.AddRange( angleItems );

            Application.ToolTip.Set( this.etcButton, "TextCreatePanelFormat.etcButton" );
            Application.ToolTip.Set( this.dropDownButton, "TextCreatePanelFormat.dropDownButton" );
            Application.ToolTip.Set( this.buttonAlignment, "TextCreatePanelFormat.buttonAlignment" );
            Application.ToolTip.Set( this.buttonAlignmentLeft, "TextCreatePanelFormat.buttonAlignmentLeft" );
            Application.ToolTip.Set( this.buttonAlignmentCenter, "TextCreatePanelFormat.buttonAlignmentCenter" );
            Application.ToolTip.Set( this.buttonAlignmentRight, "TextCreatePanelFormat.buttonAlignmentRight" );
            Application.ToolTip.Set( this.toolStripButtonH, "TextCreatePanelFormat.toolStripButtonH" );
            Application.ToolTip.Set( this.toolStripButtonV, "TextCreatePanelFormat.toolStripButtonV" );

            // Tooltip text for the dropper, which names what it picks up. The text is chosen by
            // kind.
            String ballonMessage;
            if( textFormatType == TextFormatTypes.StandPipeMark
                || textFormatType == TextFormatTypes.StandPipeAutoMark
                || textFormatType == TextFormatTypes.Chart
                || textFormatType == TextFormatTypes.CircuitNumber
                || textFormatType == TextFormatTypes.BlinkPartition
                || textFormatType == TextFormatTypes.BeamPenetrationViewport
                || textFormatType == TextFormatTypes.RoomSpecification ) {
                ballonMessage = "スポイト(書式)";
            } else if( textFormatType == TextFormatTypes.Measure ) {
                ballonMessage = "スポイト(書式､スタイル)";
            } else if( textFormatType == TextFormatTypes.CellNumber ) {
                ballonMessage = "スポイト(書式､引出し線)";
            } else {
 
                ballonMessage = "スポイト(書式､引出し線､装飾)";
            }

            // The visible dropper is right-aligned with etcButton, in the ratio combo's row. The
            // ratio combo is stretched to end 1 pixel before it. For example, etcButton.Right 180,
            // dropper width 24 and ratio X 60 give dropper X 156 and ratio width 156 - 1 - 60 =
            // 95.
            if( textFormatType != TextFormatTypes.Text &&
                textFormatType != TextFormatTypes.CalcText ) {
                var loc = comboBoxRatio.Location;
                var r = etcButton.Bounds;
                var width = flatButtonDropper.Width;
                var ptX = r.Right - width;
                flatButtonDropper.Location = new Point( ptX, loc.Y );
                var sw = flatButtonDropper.Location;
                var rloc = comboBoxRatio.Location;
                var offsetX = -1 - rloc.X;
                var liic = sw.X + offsetX;
                comboBoxRatio.Width = liic;
                Application.ToolTip.Set( flatButtonDropper, "スポイト", ballonMessage );
                buttonDropper.Visible = false;
                flatButtonDropper.Visible = true;
            } else {
                var loc = comboBoxRatio.Location;
                var r = etcButton.Bounds;
                var width = buttonDropper.Width;
                var ptX = r.Right - width;
                buttonDropper.Location = new Point( ptX, loc.Y );
                var sw = buttonDropper.Location;
                var rloc = comboBoxRatio.Location;
                var offsetX = -1 - rloc.X;
                var liic = sw.X + offsetX;
                comboBoxRatio.Width = liic;
                Application.ToolTip.Set( buttonDropper, "スポイト", ballonMessage );
                buttonDropper.Visible = true;
                flatButtonDropper.Visible = false;
            }

            // The checkbox keeps its X position but moves into the angle row. It is visible there
            // only for Measure, which hides the angle combo.
            var loc2 = checkBoxBillBoard.Location;
            var bloc2 = comboBoxAngle.Location;
            var liil = new Point( loc2.X, bloc2.Y );
            checkBoxBillBoard.Location = liil;

            // Kinds that may leave the base alignment on automatic. This flag is also what
            // UpdateBaseAlignmentImage checks.
            if( textFormatType == TextFormatTypes.RouteInfomationPipe ||
                textFormatType == TextFormatTypes.RouteInfomationDuct ||
                textFormatType == TextFormatTypes.RouteInfomationElectric ||
                textFormatType == TextFormatTypes.WiringLength ||
                textFormatType == TextFormatTypes.RouteInfomationMachine ||
                textFormatType == TextFormatTypes.RouteInfomationSleeve ||
                textFormatType == TextFormatTypes.RouteInfomationArchitecture ||
                textFormatType == TextFormatTypes.RouteInfomationSpaceAttribute ||
                textFormatType == TextFormatTypes.FabricateNumber ||
                textFormatType == TextFormatTypes.FabricateNumberDuct ||
                textFormatType == TextFormatTypes.FabricateNumberSpiralDuct ||
                textFormatType == TextFormatTypes.CellNumber ||
                textFormatType == TextFormatTypes.Text ) {
                this.enableAutoAlignment = true;
            } else {
                this.enableAutoAlignment = false;
            }
            // A null provider falls back to the command's settings. The command parameter is used
            // here because the field is assigned only on the next line.
            if( settings != null ) {
                this.databaseSettings = settings;
            } else {
                this.databaseSettings = command.Settings;
            }
            this.command = command;
        }

        /// <summary>
        /// A null argument keeps the current format and only refreshes the controls. format is
        /// copied before the controls are set, so a change handler comparing control values with
        /// format sees matching values.
        /// </summary>
        private void ListInit( TextFormatSetting settingSel ) {
            if( settingSel != null ) {
                this.format.Copy( settingSel );
            }

            this.comboBoxFamilyName.FamilyName = format.FamilyName;
            this.comboBoxTextSize.ValueDouble = format.TextSize;
            this.comboBoxRatio.ValueDouble = format.Magnification * 100;
        }

        public void SetAlignmentEnabled( bool enabled ) {
            this.buttonAlignment.Enabled = enabled;
        }

        /// <summary>
        /// Automatic alignment shows one fixed image unless the user chose an alignment manually.
        /// For example, with enableAutoAlignment false and BaseAlignment LeftTop the key is
        /// "SteelAlignVLeftTop"; any value not listed below shows the RightBottom image.
        /// </summary>
        public void UpdateBaseAlignmentImage() {
            if( this.enableAutoAlignment && !this.BaseAlignmentManualed ) {
                buttonAlignment.ButtonImageKey = "SteelAlignVAuto";
            } else {
                switch( BaseAlignment ) {
                case Alignment.LeftBottom:
                    buttonAlignment.ButtonImageKey = "SteelAlignVLeftBottom";
                    break;
                case Alignment.Bottom:
                    buttonAlignment.ButtonImageKey = "SteelAlignVBottom";
                    break;
                case Alignment.RightBottom:
                    buttonAlignment.ButtonImageKey = "SteelAlignVRightBottom";
                    break;
                case Alignment.Center:
                    buttonAlignment.ButtonImageKey = "SteelAlignVCenter";
                    break;
                case Alignment.Left:
                    buttonAlignment.ButtonImageKey = "SteelAlignVLeft";
                    break;
                case Alignment.Right:
                    buttonAlignment.ButtonImageKey = "SteelAlignVRight";
                    break;
                case Alignment.Top:
                    buttonAlignment.ButtonImageKey = "SteelAlignVTop";
                    break;
                case Alignment.LeftTop:
                    buttonAlignment.ButtonImageKey = "SteelAlignVLeftTop";
                    break;
                case Alignment.RightTop:
                    buttonAlignment.ButtonImageKey = "SteelAlignVRightTop";
                    break;
                default:
                    buttonAlignment.ButtonImageKey = "SteelAlignVRightBottom";
                    break;
                }
            }
        }

        /// <summary>
        /// The manual flag is set before the alignment; each setter refreshes the image, and the
        /// last refresh sees both new values.
        /// </summary>
        public void RecoverBaseAlignmentParticular( bool isArrowOn ) {
            if( isArrowOn ) {
                BaseAlignmentManualed = arrowOn.IsManual;
                BaseAlignment = arrowOn.Alignment;
            } else {
                BaseAlignmentManualed = arrowOff.IsManual;
                BaseAlignment = arrowOff.Alignment;
            }
        }

        /// <summary>
        /// Copies the current base alignment and manual flag into the arrow-on or arrow-off
        /// snapshot, for RecoverBaseAlignmentParticular to restore later.
        /// </summary>
        public void BackupBaseAlignmentParticular( bool isArrowOn ) {
            if( isArrowOn ) {
                arrowOn.IsManual = BaseAlignmentManualed;
                arrowOn.Alignment = BaseAlignment;
            } else {
                arrowOff.IsManual = BaseAlignmentManualed;
                arrowOff.Alignment = BaseAlignment;
            }
        }

        /// <summary>
        /// Stores what Load reads, under the same keys: the format in the drawing's settings, the
        /// placement, angle, direction and base alignment in the application settings, and the
        /// billboard, background and standard scale in the drawing's settings.
        /// </summary>
        public void Save( String subKey ) {
            // StandPipeAutoMark uses the StandPipeMark keys. For example, Measure with SubKey "A"
            // gives the base key "Cmd.TextCreatePanelFormat.Measure.A.".
            TextFormatTypes keyType = this.textFormatType == TextFormatTypes.StandPipeAutoMark ? TextFormatTypes.StandPipeMark : this.textFormatType;
            String baseKey = "Cmd.TextCreatePanelFormat." + keyType.ToString() + ".";
            if( !string.IsNullOrEmpty( subKey ) ) {
                baseKey += subKey + ".";
            }

            // The format goes to the panel's settings provider, not to Application.Settings.
            this.format.Save( baseKey, DatabaseSettings );

            // Placement and BaseAlignment are stored as enum names, which Load reads back with
            // GetEnum.
            Application.Settings.set_String( baseKey + "Placement", this.Placement.ToString() );
            Application.Settings.set_Double( baseKey + "Angle", this.comboBoxAngle.ValueDouble );
            Application.Settings.set_Boolean( baseKey + "Vertical", this.toolStripButtonV.Checked );
            Application.Settings.set_String( baseKey + "BaseAlignment", this.BaseAlignment.ToString() );
            Application.Settings.set_Boolean( baseKey + "BaseAlignmentManualed", this.BaseAlignmentManualed );
            if( this.textFormatType == TextFormatTypes.Text ) {
                // The arrow-on state is kept under its own keys; the plain keys hold the arrow-off state.
                Application.Settings.set_String( baseKey + "BaseAlignment.Arrow", arrowOn.Alignment.ToString() );
                Application.Settings.set_Boolean( baseKey + "BaseAlignmentManualed.Arrow", arrowOn.IsManual );
            }
            // Sub-string values are read from the controls through the properties and stored only
            // for CircuitNumber.
            if( textFormatType == TextFormatTypes.CircuitNumber ) {
                Application.Settings.set_Double( baseKey + "SubStringSize", SubStringSize );
                Application.Settings.set_Double( baseKey + "SubStringOffsetX", SubStringOffsetX );
                Application.Settings.set_Double( baseKey + "SubStringOffsetY", SubStringOffsetY );
            }

            // Billboard is taken from the checkbox rather than textStyle. The checkbox handler
            // keeps the two equal.
            if( textStyle != null ) {
                DatabaseSettings.set_Boolean( baseKey + "Billboard", checkBoxBillBoard.Checked );
                DatabaseSettings.set_Boolean( baseKey + "Background", textStyle.Background );
                // In architecture mode the scale is shown as 0; the model scale it stands for is kept.
                DatabaseSettings.set_Double( baseKey + "StandardScale", command.DrawingMode == DrawingMode.Architecture ? modelStandardScale : textStyle.StandardScale );
            }
        }

        /// <summary>
        /// With reflectDocSetting false, everything is read. With true, only the format and the
        /// billboard, background and scale values are refreshed, and the panel's placement, angle,
        /// direction and base alignment stay as they are.
        /// </summary>
        public void Load( String subKey, bool reflectDocSetting ) {
            // Builds the same base key as Save, so both read and write identical key names.
            TextFormatTypes keyType = this.textFormatType == TextFormatTypes.StandPipeAutoMark ? TextFormatTypes.StandPipeMark : this.textFormatType;
            String baseKey = "Cmd.TextCreatePanelFormat." + keyType.ToString() + ".";
            if( !string.IsNullOrEmpty( subKey ) ) {
                baseKey += subKey + ".";
            }

            TextFormatSetting setting = new TextFormatSetting();
            // No saved format under this key makes Load fall back to a numbered default preset
            // from Application.Settings. The return value of that second load is not checked.
            if(!setting.Load( baseKey, DatabaseSettings ) ) {
                String indexKey = "Default.TextFormatSettings.Index.";
                int settingIndex = 0;
                switch( textFormatType ) {
                case TextFormatTypes.Text:
                case TextFormatTypes.Measure:
                case TextFormatTypes.StandPipeMark:
                case TextFormatTypes.StandPipeAutoMark:
                case TextFormatTypes.RouteInfomationArchitecture:
                    // The index key uses keyType, so StandPipeAutoMark reads the StandPipeMark
                    // index. The fallback index is 0.
                    settingIndex = Application.Settings.GetInt32( indexKey + keyType.ToString(), 0 );
                    break;
                case TextFormatTypes.Chart:
                case TextFormatTypes.CalcText:
                case TextFormatTypes.RoomSpecification:
                    // These kinds fall back to preset 4. For example, a Chart panel with no stored
                    // index loads "Default.TextFormatSettings.4.". The cast leaves the value
                    // unchanged.
                    settingIndex = Application.Settings.GetInt32( indexKey + ((TextFormatTypes)this.textFormatType).ToString(), 4 );
                    break;
                default:
                    // Every remaining kind shares one "RouteInfomation" index. This includes
                    // Measure-like kinds not listed above, such as CellNumber, CircuitNumber and
                    // ConduitPipe.
                    settingIndex = Application.Settings.GetInt32( indexKey + "RouteInfomation", 0 );
                    break;
                }
                setting.Load( "Default.TextFormatSettings." + settingIndex + ".", Application.Settings );
            }

            // Puts the loaded or default format into format and the controls.
            ListInit( setting );

            if( !reflectDocSetting ) {
                this.Placement = (Alignment)Application.Settings.GetEnum<Alignment>( baseKey + "Placement", Alignment.LeftTop );
            }
            // A full load, or the first load, starts from a new TextStyle. On a reflect load with
            // an existing textStyle, the angle, direction and base alignment are kept.
            if( !reflectDocSetting || textStyle == null ) {
                textStyle = new TextStyle();

                textStyle.Angle = Application.Settings.GetDouble( baseKey + "Angle", 0 );

                textStyle.Vertical = Application.Settings.GetBoolean( baseKey + "Vertical", false );
            }

            textStyle.Billboard = DatabaseSettings.GetBoolean( baseKey + "Billboard", false );
            // Background defaults to on only for BeamPenetrationViewport.
            textStyle.Background = DatabaseSettings.GetBoolean( baseKey + "Background", this.textFormatType == TextFormatTypes.BeamPenetrationViewport );
            // -1 marks that no scale was stored.
            textStyle.StandardScale = DatabaseSettings.GetDouble( baseKey + "StandardScale", -1 );

            // Default base alignment by kind: Chart uses Left, the CircuitNumber group uses
            // Center, and the rest use LeftBottom. RoomSpecification always starts manual at
            // LeftTop.
            if( false == reflectDocSetting ) {
                switch( textFormatType ) {
                case TextFormatTypes.Chart:
                    BaseAlignment = (Alignment)Application.Settings.GetEnum<Alignment>( baseKey + "BaseAlignment", Alignment.Left );
                    BaseAlignmentManualed = Application.Settings.GetBoolean( baseKey + "BaseAlignmentManualed", false );
                    break;
                case TextFormatTypes.RoomSpecification:
                    BaseAlignment = (Alignment)Application.Settings.GetEnum<Alignment>( baseKey + "BaseAlignment", Alignment.LeftTop );
                    BaseAlignmentManualed = true;
                    break;
                case TextFormatTypes.CircuitNumber:
                case TextFormatTypes.RouteInfomationSpaceAttribute:
                case TextFormatTypes.BlinkPartition:
                case TextFormatTypes.BeamPenetrationViewport:
                    BaseAlignment = (Alignment)Application.Settings.GetEnum<Alignment>( baseKey + "BaseAlignment", Alignment.Center );
                    BaseAlignmentManualed = Application.Settings.GetBoolean( baseKey + "BaseAlignmentManualed", false );
                    break;
                default:
                    BaseAlignment = (Alignment)Application.Settings.GetEnum<Alignment>( baseKey + "BaseAlignment", Alignment.LeftBottom );
                    BaseAlignmentManualed = Application.Settings.GetBoolean( baseKey + "BaseAlignmentManualed", false );
                    break;
                }

                // For Text the loaded plain values become the arrow-off snapshot, and the ".Arrow"
                // keys fill the arrow-on snapshot. The manual flag is read from the same key as in
                // the default branch above, so it does not change.
                if( this.textFormatType == TextFormatTypes.Text ) {
                    arrowOn.IsManual = Application.Settings.GetBoolean( baseKey + "BaseAlignmentManualed.Arrow", false );
                    arrowOn.Alignment = (Alignment)Application.Settings.GetEnum<Alignment>( baseKey + "BaseAlignment.Arrow", Alignment.LeftBottom );
                    BaseAlignmentManualed = Application.Settings.GetBoolean( baseKey + "BaseAlignmentManualed", false );
                    arrowOff.IsManual = BaseAlignmentManualed;
                    arrowOff.Alignment = BaseAlignment;
                }

                // The fallbacks are a sub size of 3.0 and offsets of X 1.0 and Y 2.0.
                if( textFormatType == TextFormatTypes.CircuitNumber ) {
                    SubStringSize = Application.Settings.GetDouble( baseKey + "SubStringSize", 3.0 );
                    SubStringOffsetX = Application.Settings.GetDouble( baseKey + "SubStringOffsetX", 1.0 );
                    SubStringOffsetY = Application.Settings.GetDouble( baseKey + "SubStringOffsetY", 2.0 );
                }

                // The angle and direction controls are refreshed only on a full load.
                this.comboBoxAngle.ValueDouble = this.textStyle.Angle;
                this.toolStripButtonH.Checked = !textStyle.Vertical;
                this.toolStripButtonV.Checked = textStyle.Vertical;
            }

            // Runs for both load modes, so the checkbox always follows the loaded billboard value.
            checkBoxBillBoard.Checked = textStyle.Billboard;

            // The loaded scale is always kept as the model scale. For example, a stored 50 in
            // architecture mode gives modelStandardScale 50 and StandardScale 0, and Save then
            // writes 50 back.
            modelStandardScale = textStyle.StandardScale;
            if( command.DrawingMode == DrawingMode.Architecture ) {
                textStyle.StandardScale = 0;
            }
        }

        #endregion

        #region イベント



        /// <summary>
        /// Public so it can also serve as the click handler of the dropper menu item.
        /// </summary>
        public void OnSelectSpuitClicked( object sender, EventArgs e ) {
            SelectSpuitClicked?.Invoke( sender, e );
        }

        public void OnTextSettingSpuitClicked( object sender, EventArgs e ) {
            TextSettingSpuitClicked?.Invoke( sender, e );
        }


        /// <summary>
        /// Runs when the drop-down closes. It copies the chosen alignment and manual flag back,
        /// with each setter refreshing the image, and raises FormatChanged. The reference is
        /// cleared in all cases.
        /// </summary>
        void OnAlignmentDropDownClosed( object sender, EventArgs e ) {
            if( dlgAlignment != null ) {
                this.BaseAlignment = dlgAlignment.BaseAlignment;
                this.BaseAlignmentManualed = dlgAlignment.BaseAlignmentManualed;
                FormatChanged?.Invoke( this, null );
            }
            dlgAlignment = null;
        }

        /// <summary>
        /// Each menu item's Tag holds a TextFormatSetting from Application.TextFormatSettings.
        /// Assigning it through Format copies its values, so the application's preset is not
        /// shared.
        /// </summary>
        void OnClickMenuStripSizeSet( object sender, EventArgs e ) {
            var menuItem = sender as ToolStripItem;
            if( menuItem != null ) {
                Format = menuItem.Tag as TextFormatSetting;
                // Sizes of 50 and over with a standard scale other than 1 raise a notice, unless
                // the user has turned it off. Yes sets the scale to 1.0, and the dialog's IsNext
                // value is saved as the flag for turning the notice off. For example, size 60 with
                // scale 100 shows the notice.
                if( Format.TextSize >= 50.0 && StandardScale != 1.0 ) {
                    const string halience = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if( Application.Parameters.GetBoolean( halience, false ) == false ) {
                        var dlg = new TextCreatePanelInformationDialog();
                        if( Application.ModalDialog.Show( dlg ) == DialogResult.Yes ) {
                            StandardScale = 1.0;
                        }
                        Application.Parameters.set_Boolean( halience, dlg.IsNext );
                    }
                }
            }
            // Raised even when the sender is not a menu item.
            FormatChanged?.Invoke( this, null );
        }

        /// <summary>
        /// The three placement handlers keep exactly one button checked. Clicking the checked
        /// button moves the choice on: Right to Center, Center to Left, Left to Right. Clicking an
        /// unchecked one selects it.
        /// </summary>
        private void buttonAlignmentRight_Click( object sender, EventArgs e ) {
            buttonAlignmentRight.Checked = !buttonAlignmentRight.Checked;
            if( buttonAlignmentRight.Checked ) {
                buttonAlignmentCenter.Checked = false;
                buttonAlignmentLeft.Checked = false;
            } else {
                buttonAlignmentCenter.Checked = true;
                buttonAlignmentLeft.Checked = false;
            }

            FormatChanged?.Invoke( this, null );
        }

        private void buttonAlignmentCenter_Click( object sender, EventArgs e ) {
            buttonAlignmentCenter.Checked = !buttonAlignmentCenter.Checked;
            if( buttonAlignmentCenter.Checked ) {
                buttonAlignmentRight.Checked = false;
                buttonAlignmentLeft.Checked = false;
            } else {
                buttonAlignmentRight.Checked = false;
                buttonAlignmentLeft.Checked = true;
            }

            FormatChanged?.Invoke( this, null );
        }

        private void buttonAlignmentLeft_Click( object sender, EventArgs e ) {
            buttonAlignmentLeft.Checked = !buttonAlignmentLeft.Checked;
            if( buttonAlignmentLeft.Checked ) {
                buttonAlignmentRight.Checked = false;
                buttonAlignmentCenter.Checked = false;
            } else {
                buttonAlignmentCenter.Checked = false;
                buttonAlignmentRight.Checked = true;
            }

            FormatChanged?.Invoke( this, null );
        }

        /// <summary>
        /// Direction toggles keep V and H opposite. Clicking the checked one switches to the other.
        /// </summary>
        private void toolStripButtonV_Click( object sender, EventArgs e ) {
            toolStripButtonV.Checked = !toolStripButtonV.Checked;
            toolStripButtonH.Checked = !toolStripButtonV.Checked;

            FormatChanged?.Invoke( this, null );
        }

        private void toolStripButtonH_Click( object sender, EventArgs e ) {
            toolStripButtonH.Checked = !toolStripButtonH.Checked;
            toolStripButtonV.Checked = !toolStripButtonH.Checked;

            FormatChanged?.Invoke( this, null );
        }

        /// <summary>
        /// Picks the detail dialog layout by kind. A kind with no case here, such as ConduitPipe,
        /// keeps the Text layout.
        /// </summary>
        private void splitButtonEtc_ButtonClick( object sender, EventArgs e ) {
            TextMeasureStyleDialog.DialogType dlgType = TextMeasureStyleDialog.DialogType.Text;
            switch( this.textFormatType ) {
            case TextFormatTypes.Text:
            case TextFormatTypes.CalcText:
            case TextFormatTypes.RoomSpecification:
                dlgType = TextMeasureStyleDialog.DialogType.Text;
                break;
            case TextFormatTypes.Measure:
                dlgType = TextMeasureStyleDialog.DialogType.Measure;
                break;
            case TextFormatTypes.StandPipeMark:
                dlgType = TextMeasureStyleDialog.DialogType.StandPipeMark;
                break;
            case TextFormatTypes.RouteInfomationPipe:
            case TextFormatTypes.RouteInfomationDuct:
            case TextFormatTypes.RouteInfomationElectric:
            case TextFormatTypes.RouteInfomationMachine:
            case TextFormatTypes.RouteInfomationSleeve:
            case TextFormatTypes.RouteInfomationArchitecture:
            case TextFormatTypes.FabricateNumber:
            case TextFormatTypes.FabricateNumberDuct:
            case TextFormatTypes.RouteInfomationSpaceAttribute:
            case TextFormatTypes.WiringLength:
            case TextFormatTypes.FabricateNumberSpiralDuct:
            case TextFormatTypes.BeamPenetrationViewport:
                dlgType = TextMeasureStyleDialog.DialogType.RouteInfomation;
                break;
            case TextFormatTypes.CellNumber:
                dlgType = TextMeasureStyleDialog.DialogType.CellNumber;
                break;
            case TextFormatTypes.Chart:
                dlgType = TextMeasureStyleDialog.DialogType.Chart;
                break;
            case TextFormatTypes.ArticleMarkList:
                dlgType = TextMeasureStyleDialog.DialogType.ArticleMarkList;
                break;
            case TextFormatTypes.ArchitectureBaseLineBalloon:
                dlgType = TextMeasureStyleDialog.DialogType.ArchitectureBaseLineBalloon;
                break;
            case TextFormatTypes.CircuitNumber:
                dlgType = TextMeasureStyleDialog.DialogType.CircuitNumber;
                break;
            case TextFormatTypes.StandPipeAutoMark:
                dlgType = TextMeasureStyleDialog.DialogType.StandPipeAutoMark;
                break;
            case TextFormatTypes.BlinkPartition:
                dlgType = TextMeasureStyleDialog.DialogType.BlinkPartition;
                break;
            }

            // Measure panels can edit the measure style only when the command ID equals
            // "Cmd.General.AngleMeasureCreate".
            bool measureStyleEnabled = true;
            if( textFormatType == TextFormatTypes.Measure ) {
                string commandId = "Cmd.General.AngleMeasureCreate";
                if( this.command.ID != commandId ) {
                    measureStyleEnabled = false;
                }
            }

            TextMeasureStyleDialog dlg = new TextMeasureStyleDialog( dlgType, measureStyleEnabled );
            Size dlgSize = dlg.Size;
            Rectangle rect = etcButton.Bounds;
            // The dialog opens as a drop-down under etcButton. Its bounds are worked out in screen
            // coordinates.
            Rectangle loc = Forms.ControlPaint.GetDropDownBounds( this.RectangleToScreen( rect ), dlgSize );
            dlg.Bounds = loc;
            dlg.TabPageIndex = 0;
            dlg.Format = this.Format;
            if( textFormatType == TextFormatTypes.Measure ) {
                dlg.MeasureStyle = this.MeasureStyle;
            }
            dlg.Billboard = textStyle.Billboard;
            dlg.Background = textStyle.Background;
            dlg.DrawingMode = command.SelectDrawingMode;
            dlg.StandardScale = textStyle.StandardScale;

            // Only OK copies values back. Format and MeasureStyle are assigned through their
            // setters, so the panel keeps its own objects. StyleDialogChanged is raised before
            // FormatChanged.
            if( Application.ModalDialog.Show( dlg ) == DialogResult.OK ) {
                Format = dlg.Format;
                if( textFormatType == TextFormatTypes.Measure ) {
                    MeasureStyle = dlg.MeasureStyle;
                }
                textStyle.Billboard = dlg.Billboard;
                textStyle.Background = dlg.Background;
                textStyle.StandardScale = dlg.StandardScale;
                checkBoxBillBoard.Checked = dlg.Billboard;
                StyleDialogChanged?.Invoke( this, null );
                FormatChanged?.Invoke( this, null );
            }
        }

        /// <summary>
        /// The preset menu is rebuilt on every open, because this context menu is shared with the
        /// dropper drop-down.
        /// </summary>
        private void splitButtonEtc_DropDownButtonClick( object sender, EventArgs e ) {
            contextMenuStripSizeSet.Items.Clear();

            int count = Application.TextFormatSettings.Count;
            for( int i = 0 ; i < count ; ++i ) {
                ValleLia.Tools.TextFormatSetting setting = Application.TextFormatSettings[i];
                contextMenuStripSizeSet.Items.Add( setting.FormatName, null, OnClickMenuStripSizeSet );
                int index = contextMenuStripSizeSet.Items.Count - 1;
                contextMenuStripSizeSet.Items[index].Tag = setting;
            }

            ValleLia.Forms.Controls.FlatButton fb = dropDownButton;
            contextMenuStripSizeSet.Show( fb, 0, this.dropDownButton.Height );
        }

        /// <summary>
        /// A new drop-down is created on each click and shown modeless. The result is applied only
        /// by OnAlignmentDropDownClosed.
        /// </summary>
        private void buttonAlignment_ButtonClick( object sender, EventArgs e ) {
            dlgAlignment = new TextCreatePanelAlignmentDropDown( enableAutoAlignment );
            dlgAlignment.DropDownClosed += OnAlignmentDropDownClosed;
            Size dlgSize = dlgAlignment.Size;
            Rectangle rect = this.buttonAlignment.Bounds;
            Rectangle loc = Forms.ControlPaint.GetDropDownBounds( this.RectangleToScreen( rect ), dlgSize );
            dlgAlignment.Bounds = loc;

            dlgAlignment.BaseAlignment = textStyle.BaseAlignment;
            dlgAlignment.BaseAlignmentManualed = textStyle.BaseAlignmentManualed;
            dlgAlignment.Show( this );
        }

        /// <summary>
        /// A family that differs from format detaches it from its preset. The combo's family is
        /// then always copied into format.
        /// </summary>
        private void comboBoxFamilyName_SelectedIndexChanged( object sender, EventArgs e ) {
            if( format.FamilyName != comboBoxFamilyName.FamilyName ) {
                format.Custom = true;
                format.FormatName = "";
            }
            format.FamilyName = comboBoxFamilyName.FamilyName;

            FormatChanged?.Invoke( this, null );
        }

        /// <summary>
        /// Same preset-detach rule as the family handler, plus the large-size notice from
        /// OnClickMenuStripSizeSet. The notice only appears when the size actually changed; for
        /// example, typing 60 at scale 100 shows it.
        /// </summary>
        private void comboBoxTextSize_TextChanged( object sender, EventArgs e ) {
            if( format.TextSize != comboBoxTextSize.ValueDouble ) {
                format.Custom = true;
                format.FormatName = "";
                if( comboBoxTextSize.ValueDouble >= 50.0 && StandardScale != 1.0 ) {
                    const string halience = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if( Application.Parameters.GetBoolean( halience, false ) == false ) {
                        var dlg = new TextCreatePanelInformationDialog();
                        if( Application.ModalDialog.Show( dlg ) == DialogResult.Yes ) {
                            StandardScale = 1.0;
                        }
                        Application.Parameters.set_Boolean( halience, dlg.IsNext );
                    }
                }
            }
            format.TextSize = comboBoxTextSize.ValueDouble;

            FormatChanged?.Invoke( this, null );
        }

        /// <summary>
        /// Converts the percentage to a fraction before comparing. For example, 80 becomes 0.8, and
        /// it counts as a change only when it differs from format.Magnification.
        /// </summary>
        private void comboBoxRatio_TextChanged( object sender, EventArgs e ) {
            if( format.Magnification != comboBoxRatio.ValueDouble * 0.01 ) {
                format.Custom = true;
                format.FormatName = "";
            }
            format.Magnification = comboBoxRatio.ValueDouble * 0.01;

            FormatChanged?.Invoke( this, null );
        }

        private void comboBoxAngle_TextChanged( object sender, EventArgs e ) {
            textStyle.Angle = comboBoxAngle.ValueDouble;

            FormatChanged?.Invoke( this, null );
        }

        /// <summary>
        /// Keeps textStyle.Billboard equal to the checkbox. Save reads the checkbox.
        /// </summary>
        private void checkBoxBillBoard_CheckedChanged( object sender, EventArgs e ) {
            textStyle.Billboard = checkBoxBillBoard.Checked;

            FormatChanged?.Invoke( this, null );
        }

        private void buttonDropper_ButtonClick( object sender, EventArgs e ) {
            TextSettingSpuitClicked?.Invoke( sender, e );
        }

        /// <summary>
        /// Reuses the preset context menu, clearing it first. Only Text and CalcText add their
        /// single "pick item" entry; the split dropper is shown only for those kinds.
        /// </summary>
        private void buttonDropper_DropDownButtonClick( object sender, EventArgs e ) {

            contextMenuStripSizeSet.Items.Clear();

            if( textFormatType == TextFormatTypes.Text ||
                textFormatType == TextFormatTypes.CalcText ) {
                var iconKey = "Dropper";
                var message = "スポイト(項目指定)";
                // The cast targets the aliased ValleLia ToolStripMenuItem. If Add returns another
                // item type, the result is null and the check state is not set.
                var specificMenu = contextMenuStripSizeSet.Items.Add( message, Application.SmallImages[iconKey], OnSelectSpuitClicked ) as ToolStripMenuItem;
                if( specificMenu != null ) {
                    specificMenu.Checked = this.selectSpuitChecked;
                }
            }

            ValleLia.Forms.Controls.SplitFlatButton fb = buttonDropper;
            contextMenuStripSizeSet.Show( fb, 0, this.buttonDropper.Height );
        }

        private void flatButtonDropper_ButtonClick( object sender, EventArgs e ) {
            TextSettingSpuitClicked?.Invoke( sender, e );
        }

        /// <summary>
        /// Sub-string edits only raise FormatChanged. Their values are read through the properties
        /// when saving.
        /// </summary>
        private void comboBoxWithHeadlineSubSize_TextChanged( object sender, EventArgs e ) {
            FormatChanged?.Invoke( this, null );
        }

        private void textBoxWithHeadlineSubOffsetY_TextChanged( object sender, EventArgs e ) {
            FormatChanged?.Invoke( this, null );
        } 

        private void textBoxWithHeadlineSubOffsetX_TextChanged( object sender, EventArgs e ) {
            FormatChanged?.Invoke( this, null );
        }

        #endregion

        protected override void Dispose( bool disposing ) {
            if( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates the child controls, applies their resource-based layout and wires every change
        /// and click handler used above. The per-kind setup afterwards changes visibility,
        /// positions and sizes.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof( TextCreatePanelFormat1 ) );
            this.comboBoxAngle = new ComboBoxWithHeadline();
            this.toolStripButtonH = new FlatButton();
            this.toolStripButtonV = new FlatButton();
            this.buttonAlignmentRight = new FlatButton();
            this.buttonAlignmentCenter = new FlatButton();
            this.buttonAlignmentLeft = new FlatButton();
            this.comboBoxTextSize = new ComboBoxWithHeadline();
            this.comboBoxRatio = new ComboBoxWithHeadline();
            this.comboBoxFamilyName = new FontComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonAlignment = new FlatButton();
            this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.etcButton = new FlatButton();
            this.dropDownButton = new FlatButton();
            this.checkBoxBillBoard = new System.Windows.Forms.CheckBox();
            this.buttonDropper = new SplitFlatButton();
            this.flatButtonDropper = new FlatButton();
            this.subStringPanel = new System.Windows.Forms.Panel();
            this.textBoxWithHeadlineSubOffsetX = new TextBoxWithHeadline();
            this.textBoxWithHeadlineSubOffsetY = new TextBoxWithHeadline();
            this.comboBoxWithHeadlineSubSize = new ComboBoxWithHeadline();
            this.subStringPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxAngle
            // 
            resources.ApplyResources( this.comboBoxAngle, "comboBoxAngle" );
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.ValueType = Forms.Controls.ValueType.Double;
            this.comboBoxAngle.TextChanged += new EventHandler( this.comboBoxAngle_TextChanged );
            // 
            // toolStripButtonH
            // 
            resources.ApplyResources( this.toolStripButtonH, "toolStripButtonH" );
            this.toolStripButtonH.ButtonImageKey = "TextH";
            this.toolStripButtonH.Name = "toolStripButtonH";
            this.toolStripButtonH.ShowImage = true;
            this.toolStripButtonH.ShowText = false;
            this.toolStripButtonH.ButtonClick += new EventHandler( this.toolStripButtonH_Click );
            // 
            // toolStripButtonV
            // 
            resources.ApplyResources( this.toolStripButtonV, "toolStripButtonV" );
            this.toolStripButtonV.ButtonImageKey = "TextV";
            this.toolStripButtonV.Name = "toolStripButtonV";
            this.toolStripButtonV.ShowImage = true;
            this.toolStripButtonV.ShowText = false;
            this.toolStripButtonV.ButtonClick += new EventHandler( this.toolStripButtonV_Click );
            // 
            // buttonAlignmentRight
            // 
            resources.ApplyResources( this.buttonAlignmentRight, "buttonAlignmentRight" );
            this.buttonAlignmentRight.ButtonImageKey = "TextAlignRight";
            this.buttonAlignmentRight.Name = "buttonAlignmentRight";
            this.buttonAlignmentRight.ShowImage = true;
            this.buttonAlignmentRight.ShowText = false;
            this.buttonAlignmentRight.ButtonClick += new EventHandler( this.buttonAlignmentRight_Click );
            // 
            // buttonAlignmentCenter
            // 
            resources.ApplyResources( this.buttonAlignmentCenter, "buttonAlignmentCenter" );
            this.buttonAlignmentCenter.ButtonImageKey = "TextAlignCenter";
            this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
            this.buttonAlignmentCenter.ShowImage = true;
            this.buttonAlignmentCenter.ShowText = false;
            this.buttonAlignmentCenter.ButtonClick += new EventHandler( this.buttonAlignmentCenter_Click );
            // 
            // buttonAlignmentLeft
            // 
            resources.ApplyResources( this.buttonAlignmentLeft, "buttonAlignmentLeft" );
            this.buttonAlignmentLeft.ButtonImageKey = "TextAlignLeft";
            this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
            this.buttonAlignmentLeft.ShowImage = true;
            this.buttonAlignmentLeft.ShowText = false;
            this.buttonAlignmentLeft.ButtonClick += new EventHandler( this.buttonAlignmentLeft_Click );
            // 
            // comboBoxTextSize
            // 
            resources.ApplyResources( this.comboBoxTextSize, "comboBoxTextSize" );
            this.comboBoxTextSize.Name = "comboBoxTextSize";
            this.comboBoxTextSize.ValueType = Forms.Controls.ValueType.Double;
            this.comboBoxTextSize.TextChanged += new EventHandler( this.comboBoxTextSize_TextChanged );
            // 
            // comboBoxRatio
            // 
            resources.ApplyResources( this.comboBoxRatio, "comboBoxRatio" );
            this.comboBoxRatio.Name = "comboBoxRatio";
            this.comboBoxRatio.ValueType = Forms.Controls.ValueType.Double;
            this.comboBoxRatio.TextChanged += new EventHandler( this.comboBoxRatio_TextChanged );
            // 
            // comboBoxFamilyName
            // 
            resources.ApplyResources( this.comboBoxFamilyName, "comboBoxFamilyName" );
            this.comboBoxFamilyName.Name = "comboBoxFamilyName";
            this.comboBoxFamilyName.SelectedIndexChanged += new EventHandler( this.comboBoxFamilyName_SelectedIndexChanged );
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // buttonAlignment
            // 
            resources.ApplyResources( this.buttonAlignment, "buttonAlignment" );
            this.buttonAlignment.DropDownButton = true;
            this.buttonAlignment.Name = "buttonAlignment";
            this.buttonAlignment.ShowImage = true;
            this.buttonAlignment.ButtonClick += new EventHandler( this.buttonAlignment_ButtonClick );
            // 
            // contextMenuStripSizeSet
            // 
            resources.ApplyResources( this.contextMenuStripSizeSet, "contextMenuStripSizeSet" );
            this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
            // 
            // etcButton
            // 
            resources.ApplyResources( this.etcButton, "etcButton" );
            this.etcButton.ButtonImageKey = "TextFormatDetail";
            this.etcButton.FlatStyle = false;
            this.etcButton.Name = "etcButton";
            this.etcButton.ShowImage = true;
            this.etcButton.ShowText = false;
            this.etcButton.ButtonClick += new EventHandler( this.splitButtonEtc_ButtonClick );
            // 
            // dropDownButton
            // 
            resources.ApplyResources( this.dropDownButton, "dropDownButton" );
            this.dropDownButton.DropDownButton = true;
            this.dropDownButton.FlatStyle = false;
            this.dropDownButton.Name = "dropDownButton";
            this.dropDownButton.ShowText = false;
            this.dropDownButton.ButtonClick += new EventHandler( this.splitButtonEtc_DropDownButtonClick );
            // 
            // checkBoxBillBoard
            // 
            resources.ApplyResources( this.checkBoxBillBoard, "checkBoxBillBoard" );
            this.checkBoxBillBoard.Name = "checkBoxBillBoard";
            this.checkBoxBillBoard.UseVisualStyleBackColor = true;
            this.checkBoxBillBoard.CheckedChanged += new EventHandler( this.checkBoxBillBoard_CheckedChanged );
            // 
            // buttonDropper
            // 
            resources.ApplyResources( this.buttonDropper, "buttonDropper" );
            this.buttonDropper.ButtonImageKey = "Dropper";
            this.buttonDropper.FlatStyle = false;
            this.buttonDropper.HelpTopic = null;
            this.buttonDropper.Name = "buttonDropper";
            this.buttonDropper.ShowImage = true;
            this.buttonDropper.ShowText = false;
            this.buttonDropper.DropDownButtonClick += new EventHandler( this.buttonDropper_DropDownButtonClick );
            this.buttonDropper.ButtonClick += new EventHandler( this.buttonDropper_ButtonClick );
            // 
            // flatButtonDropper
            // 
            resources.ApplyResources( this.flatButtonDropper, "flatButtonDropper" );
            this.flatButtonDropper.ButtonImageKey = "Dropper";
            this.flatButtonDropper.FlatStyle = false;
            this.flatButtonDropper.Name = "flatButtonDropper";
            this.flatButtonDropper.ShowImage = true;
            this.flatButtonDropper.ShowText = false;
            this.flatButtonDropper.ButtonClick += new EventHandler( this.flatButtonDropper_ButtonClick );
            // 
            // subStringPanel
            // 
            resources.ApplyResources( this.subStringPanel, "subStringPanel" );
            this.subStringPanel.Controls.Add( this.textBoxWithHeadlineSubOffsetX );
            this.subStringPanel.Controls.Add( this.textBoxWithHeadlineSubOffsetY );
            this.subStringPanel.Controls.Add( this.comboBoxWithHeadlineSubSize );
            this.subStringPanel.Name = "subStringPanel";
            // 
            // textBoxWithHeadlineSubOffsetX
            // 
            resources.ApplyResources( this.textBoxWithHeadlineSubOffsetX, "textBoxWithHeadlineSubOffsetX" );
            this.textBoxWithHeadlineSubOffsetX.Name = "textBoxWithHeadlineSubOffsetX";
            this.textBoxWithHeadlineSubOffsetX.ValueType = Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineSubOffsetX.TextChanged += new EventHandler( this.textBoxWithHeadlineSubOffsetX_TextChanged );
            // 
            // textBoxWithHeadlineSubOffsetY
            // 
            resources.ApplyResources( this.textBoxWithHeadlineSubOffsetY, "textBoxWithHeadlineSubOffsetY" );
            this.textBoxWithHeadlineSubOffsetY.Name = "textBoxWithHeadlineSubOffsetY";
            this.textBoxWithHeadlineSubOffsetY.ValueType = Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineSubOffsetY.TextChanged += new EventHandler( this.textBoxWithHeadlineSubOffsetY_TextChanged );
            // 
            // comboBoxWithHeadlineSubSize
            // 
            resources.ApplyResources( this.comboBoxWithHeadlineSubSize, "comboBoxWithHeadlineSubSize" );
            this.comboBoxWithHeadlineSubSize.Name = "comboBoxWithHeadlineSubSize";
            this.comboBoxWithHeadlineSubSize.TextChanged += new EventHandler( this.comboBoxWithHeadlineSubSize_TextChanged );
            // 
            // TextCreatePanelFormat1
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add( this.subStringPanel );
            this.Controls.Add( this.flatButtonDropper );
            this.Controls.Add( this.buttonDropper );
            this.Controls.Add( this.checkBoxBillBoard );
            this.Controls.Add( this.dropDownButton );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.etcButton );
            this.Controls.Add( this.comboBoxFamilyName );
            this.Controls.Add( this.buttonAlignment );
            this.Controls.Add( this.comboBoxRatio );
            this.Controls.Add( this.toolStripButtonH );
            this.Controls.Add( this.buttonAlignmentLeft );
            this.Controls.Add( this.comboBoxTextSize );
            this.Controls.Add( this.buttonAlignmentRight );
            this.Controls.Add( this.toolStripButtonV );
            this.Controls.Add( this.buttonAlignmentCenter );
            this.Controls.Add( this.comboBoxAngle );
            this.Name = "TextCreatePanelFormat1";
            this.subStringPanel.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
