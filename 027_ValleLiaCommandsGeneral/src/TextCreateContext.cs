/*
 * Provides a drop-down editing surface for text creation settings that mirrors three panels
 * (format, arrow/leader, text box) and writes every edit back to them. InitContextPanel copies the
 * panels' current values into the controls and keeps references to the panels. From then on, each
 * change handler reads the typed wrapper property, stores the value on the matching panel and
 * calls CommandOperation.RepeatTemp(). Link, dropper and history actions are forwarded to the text
 * box or format panel, and most of them then close the hosting form. HideControlsAboveFont can
 * shrink the control to the rows from the font selector downward.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValueType = ValleLia.Forms.Controls.ValueType;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// The control holds no settings of its own beyond link mode and history; the panels passed to
    /// InitContextPanel are the source of truth. Every handler dereferences those panels, so
    /// InitContextPanel must run before the user can interact.
    /// </summary>
    public class TextCreateContext : UserControl
    {
        private ComboBoxWithHeadline comboBoxDecoration;
        private FlatButton buttonPlacementRight;
        private FlatButton buttonPlacementCenter;
        private FlatButton buttonPlacementLeft;
        private EdgeMarkComboBox edgeMarkComboBox1;
        private CheckBox checkBoxCreateLine;
        private FlatButton flatButtonLink;
        private FlatButton flatButtonHistory;
        private SplitFlatButton buttonLink;
        private GroupBox groupBox1;
        protected FlatButton buttonAlignVRightBottom;
        protected FlatButton buttonAlignVBottom;
        protected FlatButton buttonAlignVLeftBottom;
        protected FlatButton buttonAlignVRight;
        protected FlatButton buttonAlignVCenter;
        protected FlatButton buttonAlignVLeft;
        protected FlatButton buttonAlignVRightTop;
        protected FlatButton buttonAlignVTop;
        protected FlatButton buttonAlignVLeftTop;
        private Label label1;
        private FontComboBox comboBoxFamilyName;
        private ComboBoxWithHeadline comboBoxRatio;
        private ComboBoxWithHeadline comboBoxTextSize;
        private TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
        private ComboBoxWithHeadline comboBoxAngle;
        private ContextMenuStrip contextMenuStripSizeSet;
        private FlatButton dropDownButton;
        private FlatButton etcButton;
        private SplitFlatButton buttonDropper;
        private IContainer components = null;

        /// <summary>
        /// Receives link, spuit and history-close actions; its link mode and checked state seed
        /// this control.
        /// </summary>
        private TextCreatePanelTextBox panelTextBox;
        /// <summary>
        /// Owns font family, size, magnification, angle, placement, base alignment and style; most
        /// handlers write here.
        /// </summary>
        private TextCreatePanelFormat1 panelFormat;
        /// <summary>
        /// Owns decoration index, arrow flag, polyline flag, arrow type and decoration size.
        /// </summary>
        private TextCreatePanelArrow panelArrow;
        /// <summary>
        /// Selects which action buttonLink and flatButtonLink perform and which caption and image
        /// buttonLink shows; changed only by the drop-down choices.
        /// </summary>
        private TextCreatePanelTextBox.SelectedDropDownButtons linkMode;
        /// <summary>
        /// Only read by buttonLink_DropDownButtonClick, where false allows the link drop-down to
        /// open.
        /// </summary>
        private bool editMode;
        /// <summary>
        /// Entries listed by the history drop-down; taken from the text box panel in
        /// InitContextPanel.
        /// </summary>
        List<TextCreatePanelTextBox.TextHistory> histories;
        private FlatComboBox arrowComboBox;
        protected FlatButton buttonAlignVAuto;
        /// <summary>
        /// Supplies the drawing mode handed to the detail style dialog.
        /// </summary>
        private Command command;

        public TextCreateContext(Command command)
        {
            // Set to true only after all setup succeeds; if anything before that throws, the
            // finally block disposes the base control so a half-built control is not left behind.
            var disposing = false;
            try
            {
                InitializeComponent();

                // Starts with no edge mark selected before the arrow panel's type is applied in
                // InitContextPanel.
                edgeMarkComboBox1.SelectedEdgeMarkName = "";

                DpiHelper.SetupDefaultFont(this);

                this.command = command;

                // Each list is optional; a missing list leaves its combo box empty rather than
                // failing.
                ValueList textDecorations = Application.ValueLists["TextDecoration"];
                if (textDecorations != null)
                {
                    comboBoxDecoration.Items.AddRange(textDecorations.GetNameArray());
                }

                ValueList ratioDecorations = Application.ValueLists["Percent"];
                if (ratioDecorations != null)
                {
                    // Percent values feed comboBoxRatio, which Magnification reads as a percentage
                    // and divides by 100.
                    comboBoxRatio.Items.AddRange(ratioDecorations.GetValueArray());
                }

                ValueList textSizes = Application.ValueLists["TextSizePaper"];
                if (textSizes != null)
                {
                    comboBoxTextSize.Items.AddRange(textSizes.GetValueArray());
                }

                ValueList valueLists = Application.ValueLists["TextCreateContext.arrowComboBox"];
                if (valueLists != null)
                {
                    this.arrowComboBox.Items.AddRange(valueLists.GetNameArray());
                }

                // Fixed angle presets in degrees; the combo box still accepts other typed values
                // through ValueDouble.
                this.comboBoxAngle.Items.AddRange(new string[] { "-90", "-45", "0", "45", "90" });
                // The image list holds only the "Dropper" and "InsertTextLink" keys;
                // SetButtonLinkText picks one by link mode.
                buttonLink.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Dropper", "InsertTextLink" });
                SetButtonLinkText();

                disposing = true;
            }
            finally
            {
                if (!disposing)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Index into the "TextDecoration" names; index 4 is the one that enables the decoration
        /// size box.
        /// </summary>
        private int DecorationSelectIndex
        {
            get
            {
                var result = comboBoxDecoration.SelectedIndex;

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                comboBoxDecoration.SelectedIndex = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Mirrors checkBoxCreateLine, which starts checked.
        /// </summary>
        private bool IsArrow
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var result = checkBoxCreateLine.Checked;

                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                checkBoxCreateLine.Checked = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selected item 1 means polyline; any other selection reads as false, and setting false
        /// always selects item 0.
        /// </summary>
        private bool IsPolyline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var result = (arrowComboBox.Selected == 1);

                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    arrowComboBox.Selected = 1;
                }
                else
                {
                    arrowComboBox.Selected = 0;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Round-trips through the edge mark's name: the setter writes the enum's ToString() and
        /// the getter parses the combo's selected name back with StringConvert.ToEnum.
        /// </summary>
        private EdgeMark.Type ArrowType
        {
            get
            {
                var result = StringConvert.ToEnum<EdgeMark.Type>(edgeMarkComboBox1.SelectedEdgeMarkName);

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                edgeMarkComboBox1.SelectedEdgeMarkName = value.ToString();

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Three toggle buttons form one value; the getter tests left, then center, and falls back
        /// to RightBottom, so with no button checked it still reports RightBottom.
        /// </summary>
        private Alignment Placement
        {
            get
            {
                if (buttonPlacementLeft.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.LeftTop;
                }

                if (buttonPlacementCenter.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.Center;
                }

                GC.KeepAlive(this);
                return Alignment.RightBottom;
            }

            // Any value other than RightBottom or Center is shown as left placement; for example
            // Alignment.Top checks the left button.
            set
            {
                switch (value)
                {
                    case Alignment.RightBottom:
                        buttonPlacementRight.Checked = true;
                        buttonPlacementLeft.Checked = false;
                        buttonPlacementCenter.Checked = false;
                        break;

                    case Alignment.Center:
                        buttonPlacementCenter.Checked = true;
                        buttonPlacementLeft.Checked = false;
                        buttonPlacementRight.Checked = false;
                        break;

                    default:
                        buttonPlacementLeft.Checked = true;
                        buttonPlacementCenter.Checked = false;
                        buttonPlacementRight.Checked = false;
                        break;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Nine buttons form one value, tested in a fixed order; if none is checked, as after
        /// switching to auto, the getter returns LeftTop.
        /// </summary>
        private Alignment BaseAlignment
        {
            get
            {
                if (buttonAlignVTop.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.Top;
                }

                if (buttonAlignVRightTop.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.RightTop;
                }

                if (buttonAlignVLeft.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.Left;
                }

                if (buttonAlignVCenter.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.Center;
                }

                if (buttonAlignVRight.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.Right;
                }

                if (buttonAlignVLeftBottom.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.LeftBottom;
                }

                if (buttonAlignVBottom.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.Bottom;
                }

                if (buttonAlignVRightBottom.Checked)
                {
                    GC.KeepAlive(this);
                    return Alignment.RightBottom;
                }

                GC.KeepAlive(this);
                return Alignment.LeftTop;
            }

            // Choosing an explicit alignment always leaves auto mode first, then clears all nine
            // buttons so that exactly one ends up checked.
            set
            {
                this.BaseAlignmentAuto = false;
                this.buttonAlignVLeftTop.Checked = false;
                this.buttonAlignVTop.Checked = false;
                this.buttonAlignVRightTop.Checked = false;
                this.buttonAlignVLeft.Checked = false;
                this.buttonAlignVCenter.Checked = false;
                this.buttonAlignVRight.Checked = false;
                this.buttonAlignVLeftBottom.Checked = false;
                this.buttonAlignVBottom.Checked = false;
                this.buttonAlignVRightBottom.Checked = false;
                switch (value)
                {
                    case Alignment.LeftBottom:
                        buttonAlignVLeftBottom.Checked = true;
                        break;

                    case Alignment.Bottom:
                        buttonAlignVBottom.Checked = true;
                        break;

                    case Alignment.RightBottom:
                        buttonAlignVRightBottom.Checked = true;
                        break;

                    case Alignment.Left:
                        buttonAlignVLeft.Checked = true;
                        break;

                    case Alignment.Center:
                        buttonAlignVCenter.Checked = true;
                        break;

                    case Alignment.Right:
                        buttonAlignVRight.Checked = true;
                        break;

                    case Alignment.LeftTop:
                        buttonAlignVLeftTop.Checked = true;
                        break;

                    case Alignment.Top:
                        buttonAlignVTop.Checked = true;
                        break;

                    case Alignment.RightTop:
                        buttonAlignVRightTop.Checked = true;
                        break;

                    default:
                        buttonAlignVLeftTop.Checked = true;
                        break;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// True clears all nine alignment buttons; false only unchecks the auto button and leaves
        /// the explicit buttons as they were.
        /// </summary>
        private bool BaseAlignmentAuto
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var result = buttonAlignVAuto.Checked;

                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                buttonAlignVAuto.Checked = value;
                if (value)
                {
                    buttonAlignVLeftTop.Checked = false;
                    buttonAlignVTop.Checked = false;
                    buttonAlignVRightTop.Checked = false;
                    buttonAlignVLeft.Checked = false;
                    buttonAlignVCenter.Checked = false;
                    buttonAlignVRight.Checked = false;
                    buttonAlignVLeftBottom.Checked = false;
                    buttonAlignVBottom.Checked = false;
                    buttonAlignVRightBottom.Checked = false;
                }

                GC.KeepAlive(this);
            }
        }

        private string FamilyName
        {
            get
            {
                var result = comboBoxFamilyName.FamilyName;

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                comboBoxFamilyName.FamilyName = value;

                GC.KeepAlive(this);
            }
        }

        private double TextSize
        {
            get
            {
                var result = comboBoxTextSize.ValueDouble;

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                comboBoxTextSize.ValueDouble = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The combo box holds a percentage: 150 in the box reads as 1.5, and setting 0.8 writes
        /// 80.
        /// </summary>
        private double Magnification
        {
            get
            {
                var result = (comboBoxRatio.ValueDouble * 0.01);

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                comboBoxRatio.ValueDouble = (value * 100.0);

                GC.KeepAlive(this);
            }
        }

        private double DecorationSize
        {
            get
            {
                var result = textBoxWithHeadlineDecorationSize.ValueDouble;

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                textBoxWithHeadlineDecorationSize.ValueDouble = value;

                GC.KeepAlive(this);
            }
        }

        private double Angle
        {
            get
            {
                var result = comboBoxAngle.ValueDouble;

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                comboBoxAngle.ValueDouble = value;

                GC.KeepAlive(this);
            }
        }

        void SetHistories(List<TextCreatePanelTextBox.TextHistory> histories)
        {
            this.histories = histories;
        }

        /// <summary>
        /// Captions are fixed strings; the default branch covers the drawing property link mode and
        /// uses the "DrawingProperty" image key, which the image list built in the constructor does
        /// not contain.
        /// </summary>
        void SetButtonLinkText()
        {
            switch (this.linkMode)
            {
                case TextCreatePanelTextBox.SelectedDropDownButtons.Spuit:
                    buttonLink.ButtonText = "スポイト";
                    buttonLink.ButtonImageKey = "Dropper";
                    break;

                case TextCreatePanelTextBox.SelectedDropDownButtons.Link:
                    buttonLink.ButtonText = "リンクの挿入";
                    buttonLink.ButtonImageKey = "InsertTextLink";
                    break;

                default:
                    buttonLink.ButtonText = "図面のプロパティ";
                    buttonLink.ButtonImageKey = "DrawingProperty";
                    break;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each panel reference is stored before its values are copied in, because setting a
        /// mirrored property can raise this control's change handlers, which write straight back to
        /// that same panel.
        /// </summary>
        public void InitContextPanel(TextCreatePanelTextBox textBox, TextCreatePanelFormat1 format, TextCreatePanelArrow arrow)
        {
            this.panelFormat = format;
            this.FamilyName = format.FamilyName;
            this.TextSize = this.panelFormat.TextSize;
            this.Magnification = this.panelFormat.Magnification;
            this.Angle = this.panelFormat.Angle;
            this.Placement = this.panelFormat.Placement;
            this.BaseAlignment = this.panelFormat.BaseAlignment;
            // The panel records whether alignment was chosen by hand; auto mode here is the
            // inverse of that flag, and it is applied after BaseAlignment because that setter
            // turns auto off.
            this.BaseAlignmentAuto = !this.panelFormat.BaseAlignmentManualed;

            this.panelArrow = arrow;
            this.DecorationSelectIndex = arrow.DecorationSelectIndex;
            this.IsArrow = this.panelArrow.IsArrow;
            this.IsPolyline = this.panelArrow.IsPolyline;
            this.ArrowType = this.panelArrow.ArrowType;
            this.DecorationSize = this.panelArrow.DecorationSize;

            this.panelTextBox = textBox;
            this.SetHistories(textBox.GetHistories());
            this.linkMode = panelTextBox.LinkMode;
            // Both link buttons show the checked state only when the panel's link button is
            // checked; nothing here unchecks them otherwise.
            if (panelTextBox.LinkButtonChecked)
            {
                this.buttonLink.Checked = true;
                flatButtonLink.Checked = true;
            }

            this.SetButtonLinkText();
            // The size box is usable only for decoration index 4;
            // comboBoxDecoration_SelectedIndexChanged repeats this rule on every change.
            this.textBoxWithHeadlineDecorationSize.Enabled = (this.DecorationSelectIndex == (short)4);

            // Called directly to apply the arrow-dependent enabled states and re-read base
            // alignment without waiting for a real check change.
            this.checkBoxCreateLine_CheckedChanged(null, null);
        }

        /// <summary>
        /// Finds the row of the font selector by widening its bounds to the full control width and
        /// taking the smallest Top of any direct child intersecting that band. Children above that
        /// row are hidden; the rest move up so the topmost hidden child's Top becomes the new top.
        /// For example, a font row at Top 120 with the topmost control at 8 moves the lower
        /// controls up by 112 and shrinks Height by 112.
        /// </summary>
        public void HideControlsAboveFont()
        {
            var maxTop = int.MaxValue;
            var fontBounds = comboBoxFamilyName.Bounds;
            fontBounds.X = 0;
            fontBounds.Width = this.Width;
            // Only direct children are examined; controls inside groupBox1 move and hide with the
            // group box as a whole.
            foreach (Control c in this.Controls)
            {
                var r = c.Bounds;
                if (fontBounds.IntersectsWith(r))
                {
                    maxTop = System.Math.Min(maxTop, c.Top);
                }
            }

            this.SuspendLayout();

            // The smallest Top among the controls that will be hidden gives the position the font
            // row is moved to.
            var minTop = int.MaxValue;
            foreach (Control c in this.Controls)
            {
                if (c.Top < maxTop)
                {
                    minTop = System.Math.Min(minTop, c.Top);
                }
            }

            foreach (Control c in this.Controls)
            {
                if (c.Top >= maxTop)
                {
                    c.Top += (minTop - maxTop);
                }
                else
                {
                    c.Visible = false;
                }
            }

            // Height shrinks by the same offset the remaining controls were moved.
            Height += (minTop - maxTop);

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Handler for the history drop-down's Closed event; passes the edited text and keep flags
        /// on to the text box panel.
        /// </summary>
        public void DropDownClosed(string text, List<bool> checkes)
        {
            this.panelTextBox.DropDownClosed(text, checkes);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the child controls, applies localized layout from resources and wires every
        /// change handler. Because handlers are attached here, later assignments to these controls
        /// raise them as well.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TextCreateContext));
            this.comboBoxDecoration = new ComboBoxWithHeadline();
            this.buttonPlacementRight = new FlatButton();
            this.buttonPlacementCenter = new FlatButton();
            this.buttonPlacementLeft = new FlatButton();
            this.edgeMarkComboBox1 = new EdgeMarkComboBox();
            this.checkBoxCreateLine = new CheckBox();
            this.flatButtonLink = new FlatButton();
            this.flatButtonHistory = new FlatButton();
            this.buttonLink = new SplitFlatButton();
            this.groupBox1 = new GroupBox();
            this.buttonAlignVRightBottom = new FlatButton();
            this.buttonAlignVAuto = new FlatButton();
            this.buttonAlignVBottom = new FlatButton();
            this.buttonAlignVLeftBottom = new FlatButton();
            this.buttonAlignVRight = new FlatButton();
            this.buttonAlignVCenter = new FlatButton();
            this.buttonAlignVLeft = new FlatButton();
            this.buttonAlignVRightTop = new FlatButton();
            this.buttonAlignVTop = new FlatButton();
            this.buttonAlignVLeftTop = new FlatButton();
            this.label1 = new Label();
            this.comboBoxFamilyName = new FontComboBox();
            this.comboBoxRatio = new ComboBoxWithHeadline();
            this.comboBoxTextSize = new ComboBoxWithHeadline();
            this.textBoxWithHeadlineDecorationSize = new TextBoxWithHeadline();
            this.comboBoxAngle = new ComboBoxWithHeadline();
            this.contextMenuStripSizeSet = new ContextMenuStrip(this.components);
            this.dropDownButton = new FlatButton();
            this.etcButton = new FlatButton();
            this.buttonDropper = new SplitFlatButton();
            this.arrowComboBox = new FlatComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxDecoration
            // 
            this.comboBoxDecoration.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxDecoration, "comboBoxDecoration");
            this.comboBoxDecoration.Name = "comboBoxDecoration";
            this.comboBoxDecoration.ValueType = ValueType.Double;
            this.comboBoxDecoration.SelectedIndexChanged += new System.EventHandler(this.comboBoxDecoration_SelectedIndexChanged);
            // 
            // buttonPlacementRight
            // 
            resources.ApplyResources(this.buttonPlacementRight, "buttonPlacementRight");
            this.buttonPlacementRight.ButtonImageKey = "TextAlignRight";
            this.buttonPlacementRight.Name = "buttonPlacementRight";
            this.buttonPlacementRight.ShowImage = true;
            this.buttonPlacementRight.ShowText = false;
            this.buttonPlacementRight.ButtonClick += new System.EventHandler(this.buttonPlacementRight_Click);
            // 
            // buttonPlacementCenter
            // 
            resources.ApplyResources(this.buttonPlacementCenter, "buttonPlacementCenter");
            this.buttonPlacementCenter.ButtonImageKey = "TextAlignCenter";
            this.buttonPlacementCenter.Name = "buttonPlacementCenter";
            this.buttonPlacementCenter.ShowImage = true;
            this.buttonPlacementCenter.ShowText = false;
            this.buttonPlacementCenter.ButtonClick += new System.EventHandler(this.buttonPlacementCenter_Click);
            // 
            // buttonPlacementLeft
            // 
            resources.ApplyResources(this.buttonPlacementLeft, "buttonPlacementLeft");
            this.buttonPlacementLeft.ButtonImageKey = "TextAlignLeft";
            this.buttonPlacementLeft.Name = "buttonPlacementLeft";
            this.buttonPlacementLeft.ShowImage = true;
            this.buttonPlacementLeft.ShowText = false;
            this.buttonPlacementLeft.ButtonClick += new System.EventHandler(this.buttonPlacementLeft_Click);
            // 
            // edgeMarkComboBox1
            // 
            resources.ApplyResources(this.edgeMarkComboBox1, "edgeMarkComboBox1");
            this.edgeMarkComboBox1.Name = "edgeMarkComboBox1";
            this.edgeMarkComboBox1.Reverse = false;
            this.edgeMarkComboBox1.SelectedIndexChanged += new System.EventHandler(this.edgeMarkComboBox1_SelectedIndexChanged);
            // 
            // checkBoxCreateLine
            // 
            resources.ApplyResources(this.checkBoxCreateLine, "checkBoxCreateLine");
            this.checkBoxCreateLine.Checked = true;
            this.checkBoxCreateLine.CheckState = CheckState.Checked;
            this.checkBoxCreateLine.Name = "checkBoxCreateLine";
            this.checkBoxCreateLine.UseVisualStyleBackColor = true;
            this.checkBoxCreateLine.CheckedChanged += new System.EventHandler(this.checkBoxCreateLine_CheckedChanged);
            // 
            // flatButtonLink
            // 
            resources.ApplyResources(this.flatButtonLink, "flatButtonLink");
            this.flatButtonLink.ButtonImageKey = "InsertTextLink";
            this.flatButtonLink.FlatStyle = false;
            this.flatButtonLink.Name = "flatButtonLink";
            this.flatButtonLink.ShowImage = true;
            this.flatButtonLink.TextHorizontalAlignment = FlatButton.TextAlignment.Left;
            this.flatButtonLink.ButtonClick += new System.EventHandler(this.flatButtonLink_Click);
            // 
            // flatButtonHistory
            // 
            resources.ApplyResources(this.flatButtonHistory, "flatButtonHistory");
            this.flatButtonHistory.DropDownButton = true;
            this.flatButtonHistory.FlatStyle = false;
            this.flatButtonHistory.Name = "flatButtonHistory";
            this.flatButtonHistory.TextHorizontalAlignment = FlatButton.TextAlignment.Left;
            this.flatButtonHistory.ButtonClick += new System.EventHandler(this.flatButtonHistory_Click);
            // 
            // buttonLink
            // 
            resources.ApplyResources(this.buttonLink, "buttonLink");
            this.buttonLink.FlatStyle = false;
            this.buttonLink.HelpTopic = null;
            this.buttonLink.Name = "buttonLink";
            this.buttonLink.ShowImage = true;
            this.buttonLink.DropDownButtonClick += new System.EventHandler(this.buttonLink_DropDownButtonClick);
            this.buttonLink.ButtonClick += new System.EventHandler(this.buttonLink_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVAuto);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonAlignVRightBottom
            // 
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.ButtonClick += new System.EventHandler(this.buttonAlignVRightBottom_Click);
            // 
            // buttonAlignVAuto
            // 
            resources.ApplyResources(this.buttonAlignVAuto, "buttonAlignVAuto");
            this.buttonAlignVAuto.ButtonImageKey = "SteelAlignVAuto";
            this.buttonAlignVAuto.Name = "buttonAlignVAuto";
            this.buttonAlignVAuto.ShowImage = true;
            this.buttonAlignVAuto.ButtonClick += new System.EventHandler(this.buttonAlignVAuto_Click);
            // 
            // buttonAlignVBottom
            // 
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.buttonAlignVBottom_Click);
            // 
            // buttonAlignVLeftBottom
            // 
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.ButtonClick += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
            // 
            // buttonAlignVRight
            // 
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.ButtonClick += new System.EventHandler(this.buttonAlignVRight_Click);
            // 
            // buttonAlignVCenter
            // 
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.buttonAlignVCenter_Click);
            // 
            // buttonAlignVLeft
            // 
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.ButtonClick += new System.EventHandler(this.buttonAlignVLeft_Click);
            // 
            // buttonAlignVRightTop
            // 
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.ButtonClick += new System.EventHandler(this.buttonAlignVRightTop_Click);
            // 
            // buttonAlignVTop
            // 
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.buttonAlignVTop_Click);
            // 
            // buttonAlignVLeftTop
            // 
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.ButtonClick += new System.EventHandler(this.buttonAlignVLeftTop_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxFamilyName
            // 
            resources.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
            this.comboBoxFamilyName.Name = "comboBoxFamilyName";
            this.comboBoxFamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
            // 
            // comboBoxRatio
            // 
            resources.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
            this.comboBoxRatio.Name = "comboBoxRatio";
            this.comboBoxRatio.ValueType = ValueType.Double;
            this.comboBoxRatio.TextChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
            // 
            // comboBoxTextSize
            // 
            resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
            this.comboBoxTextSize.Name = "comboBoxTextSize";
            this.comboBoxTextSize.ValueType = ValueType.Double;
            this.comboBoxTextSize.TextChanged += new System.EventHandler(this.comboBoxTextSize_TextChanged);
            // 
            // textBoxWithHeadlineDecorationSize
            // 
            resources.ApplyResources(this.textBoxWithHeadlineDecorationSize, "textBoxWithHeadlineDecorationSize");
            this.textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
            this.textBoxWithHeadlineDecorationSize.ValueType = ValueType.Double;
            this.textBoxWithHeadlineDecorationSize.TextChanged += new System.EventHandler(this.textBoxWithHeadlineDecorationSize_TextChanged);
            // 
            // comboBoxAngle
            // 
            resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.ValueType = ValueType.Double;
            this.comboBoxAngle.TextChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
            // 
            // contextMenuStripSizeSet
            // 
            resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
            this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
            // 
            // dropDownButton
            // 
            resources.ApplyResources(this.dropDownButton, "dropDownButton");
            this.dropDownButton.DropDownButton = true;
            this.dropDownButton.FlatStyle = false;
            this.dropDownButton.Name = "dropDownButton";
            this.dropDownButton.ShowText = false;
            this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
            // 
            // etcButton
            // 
            resources.ApplyResources(this.etcButton, "etcButton");
            this.etcButton.ButtonImageKey = "TextFormatDetail";
            this.etcButton.FlatStyle = false;
            this.etcButton.Name = "etcButton";
            this.etcButton.ShowImage = true;
            this.etcButton.ShowText = false;
            this.etcButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
            // 
            // buttonDropper
            // 
            resources.ApplyResources(this.buttonDropper, "buttonDropper");
            this.buttonDropper.ButtonImageKey = "Dropper";
            this.buttonDropper.FlatStyle = false;
            this.buttonDropper.HelpTopic = null;
            this.buttonDropper.Name = "buttonDropper";
            this.buttonDropper.ShowImage = true;
            this.buttonDropper.ShowText = false;
            this.buttonDropper.DropDownButtonClick += new System.EventHandler(this.buttonDropper_DropDownButtonClick);
            this.buttonDropper.ButtonClick += new System.EventHandler(this.buttonDropper_ButtonClick);
            // 
            // arrowComboBox
            // 
            resources.ApplyResources(this.arrowComboBox, "arrowComboBox");
            ((FlatButton)(this.arrowComboBox)).Name = "arrowComboBox";
            this.arrowComboBox.ItemImageKeyArray = new string[0];
            this.arrowComboBox.ItemWidth = 60;
            this.arrowComboBox.Selected = 0;
            this.arrowComboBox.SelectedChanged += new System.EventHandler(this.arrowComboBox_SelectedChanged);
            // 
            // TextCreateContext
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.arrowComboBox);
            this.Controls.Add(this.buttonDropper);
            this.Controls.Add(this.dropDownButton);
            this.Controls.Add(this.comboBoxAngle);
            this.Controls.Add(this.etcButton);
            this.Controls.Add(this.textBoxWithHeadlineDecorationSize);
            this.Controls.Add(this.comboBoxRatio);
            this.Controls.Add(this.comboBoxTextSize);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxFamilyName);
            this.Controls.Add(this.buttonLink);
            this.Controls.Add(this.flatButtonLink);
            this.Controls.Add(this.flatButtonHistory);
            this.Controls.Add(this.edgeMarkComboBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.checkBoxCreateLine);
            this.Controls.Add(this.buttonPlacementRight);
            this.Controls.Add(this.comboBoxDecoration);
            this.Controls.Add(this.buttonPlacementCenter);
            this.Controls.Add(this.buttonPlacementLeft);
            this.Name = "TextCreateContext";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region AnnoEvent
        /// <summary>
        /// Copies the decoration index to the arrow panel and applies the index-4 rule for enabling
        /// the size box.
        /// </summary>
        private void comboBoxDecoration_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.panelArrow.DecorationSelectIndex = this.DecorationSelectIndex;
            this.textBoxWithHeadlineDecorationSize.Enabled = (this.DecorationSelectIndex == (short)4);
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Also runs from InitContextPanel with null arguments. Edge mark and arrow shape choices
        /// are usable only while an arrow is created, and base alignment is reloaded from the
        /// format panel, including its auto state.
        /// </summary>
        private void checkBoxCreateLine_CheckedChanged(object sender, EventArgs e)
        {
            this.panelArrow.IsArrow = this.IsArrow;
            this.edgeMarkComboBox1.Enabled = this.panelArrow.IsArrow;
            this.arrowComboBox.Enabled = this.panelArrow.IsArrow;
            this.BaseAlignment = this.panelFormat.BaseAlignment;
            this.BaseAlignmentAuto = !this.panelFormat.BaseAlignmentManualed;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void edgeMarkComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.panelArrow.ArrowType = this.ArrowType;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes both the chosen alignment and its manual flag to the format panel.
        /// </summary>
        private void radioButtonBaseAlignment_CheckedChanged(object sender, EventArgs e)
        {
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clicking a checked placement button does not leave all three cleared: unchecking right
        /// moves to center. Together with the other two handlers this cycles right to center,
        /// center to left and left to right.
        /// </summary>
        private void buttonPlacementRight_Click(object sender, EventArgs e)
        {
            this.buttonPlacementRight.Checked = !this.buttonPlacementRight.Checked;
            if (this.buttonPlacementRight.Checked)
            {
                this.buttonPlacementCenter.Checked = false;
                this.buttonPlacementLeft.Checked = false;
            }
            else
            {
                this.buttonPlacementCenter.Checked = true;
                this.buttonPlacementLeft.Checked = false;
            }

            this.panelFormat.Placement = this.Placement;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Unchecking center moves the placement to left.
        /// </summary>
        private void buttonPlacementCenter_Click(object sender, EventArgs e)
        {
            this.buttonPlacementCenter.Checked = !this.buttonPlacementCenter.Checked;
            if (this.buttonPlacementCenter.Checked)
            {
                this.buttonPlacementRight.Checked = false;
                this.buttonPlacementLeft.Checked = false;
            }
            else
            {
                this.buttonPlacementRight.Checked = false;
                this.buttonPlacementLeft.Checked = true;
            }

            this.panelFormat.Placement = this.Placement;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Unchecking left moves the placement to right.
        /// </summary>
        private void buttonPlacementLeft_Click(object sender, EventArgs e)
        {
            this.buttonPlacementLeft.Checked = !this.buttonPlacementLeft.Checked;
            if (this.buttonPlacementLeft.Checked)
            {
                this.buttonPlacementRight.Checked = false;
                this.buttonPlacementCenter.Checked = false;
            }
            else
            {
                this.buttonPlacementCenter.Checked = false;
                this.buttonPlacementRight.Checked = true;
            }

            this.panelFormat.Placement = this.Placement;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens a pin list below the history button in screen coordinates, filled with every
        /// stored history text and its keep flag. Its Closed event returns the results through
        /// DropDownClosed.
        /// </summary>
        private void flatButtonHistory_Click(object sender, EventArgs e)
        {
            DropDownFormPinList d = new DropDownFormPinList();
            d.StartPosition = FormStartPosition.Manual;
            Point p = this.PointToScreen(this.flatButtonHistory.Location);
            p.Y += this.flatButtonHistory.Size.Height;
            d.Location = p;
            d.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(this.DropDownClosed);
            foreach (var h in this.histories)
            {
                d.AddItem(h.Text, h.Keep);
            }

            d.Show(Application.MainForm);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs the action selected by linkMode on the text box panel and then closes the hosting
        /// form.
        /// </summary>
        private void flatButtonLink_Click(object sender, EventArgs e)
        {
            switch (this.linkMode)
            {
                case TextCreatePanelTextBox.SelectedDropDownButtons.Spuit:
                    this.panelTextBox.SpoitClick(this, e);
                    break;

                case TextCreatePanelTextBox.SelectedDropDownButtons.Link:
                    this.panelTextBox.LinkClick(this, e);
                    break;

                default:
                    this.panelTextBox.LinkDrawingPropertyClick(this, e);
                    break;
            }

            this.ParentForm.Close();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same dispatch as flatButtonLink_Click, for the main part of the split button.
        /// </summary>
        private void buttonLink_Click(object sender, EventArgs e)
        {
            switch (this.linkMode)
            {
                case TextCreatePanelTextBox.SelectedDropDownButtons.Spuit:
                    this.panelTextBox.SpoitClick(this, e);
                    break;

                case TextCreatePanelTextBox.SelectedDropDownButtons.Link:
                    this.panelTextBox.LinkClick(this, e);
                    break;

                default:
                    this.panelTextBox.LinkDrawingPropertyClick(this, e);
                    break;
            }

            this.ParentForm.Close();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the link mode drop-down just below buttonLink and at its width. Each choice
        /// changes the mode, updates the caption and runs that action.
        /// </summary>
        private void buttonLink_DropDownButtonClick(object sender, EventArgs e)
        {
            if (!this.editMode)
            {
                TextCreatePanelTextBoxDropDown drop = new TextCreatePanelTextBoxDropDown();
                Rectangle r = this.buttonLink.ClientRectangle;
                Point p = new Point(r.Left, r.Bottom);
                var screen = this.buttonLink.PointToScreen(p);
                drop.Location = screen;
                drop.Width = this.buttonLink.Width;
                drop.LinkClick += this.LinkClick;
                drop.SpoitClick += this.SpoitClick;
                drop.LinkDrawingPropertyClick += this.LinkDrawingPropertyClick;
                drop.Show(this);
            }
        }

        /// <summary>
        /// Remembers spuit as the link mode, so later clicks on the link buttons repeat it, and
        /// then runs it and closes the form.
        /// </summary>
        private void SpoitClick(object sender, EventArgs e)
        {
            this.linkMode = TextCreatePanelTextBox.SelectedDropDownButtons.Spuit;
            this.SetButtonLinkText();

            this.panelTextBox.SpoitClick(this, e);
            this.ParentForm.Close();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Remembers link insertion as the mode, then runs it and closes the form.
        /// </summary>
        private void LinkClick(object sender, EventArgs e)
        {
            this.linkMode = TextCreatePanelTextBox.SelectedDropDownButtons.Link;
            this.SetButtonLinkText();

            this.panelTextBox.LinkClick(this, e);
            this.ParentForm.Close();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Remembers drawing property link as the mode, then runs it and closes the form.
        /// </summary>
        private void LinkDrawingPropertyClick(object sender, EventArgs e)
        {
            this.linkMode = TextCreatePanelTextBox.SelectedDropDownButtons.DrawingPropertyLink;
            this.SetButtonLinkText();

            this.panelTextBox.LinkDrawingPropertyClick(this, e);
            this.ParentForm.Close();
            GC.KeepAlive(this);
        }

        private void comboBoxFamilyName_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.panelFormat.FamilyName = this.FamilyName;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the size from the combo box's ValueDouble, so a typed value counts as well as a
        /// list choice.
        /// </summary>
        private void comboBoxTextSize_TextChanged(object sender, EventArgs e)
        {
            var f = this.panelFormat.Format;
            this.panelFormat.TextSize = this.TextSize;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void comboBoxRatio_TextChanged(object sender, EventArgs e)
        {
            this.panelFormat.Magnification = this.Magnification;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The alignment buttons all follow one pattern: set the value, which leaves auto mode,
        /// then store the alignment and a manual flag of true on the format panel.
        /// </summary>
        private void buttonAlignVLeftTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.LeftTop;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.Top;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVRightTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.RightTop;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVLeft_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.Left;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVCenter_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.Center;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVRight_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.Right;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.LeftBottom;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.Bottom;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void buttonAlignVRightBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment.RightBottom;
            this.panelFormat.BaseAlignment = this.BaseAlignment;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Written even while the box is disabled for decorations other than index 4; only user
        /// typing or the setter changes it.
        /// </summary>
        private void textBoxWithHeadlineDecorationSize_TextChanged(object sender, EventArgs e)
        {
            this.panelArrow.DecorationSize = this.DecorationSize;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The angle comes from the combo box's numeric value, so typed angles outside the presets
        /// are passed on as well.
        /// </summary>
        private void comboBoxAngle_TextChanged(object sender, EventArgs e)
        {
            this.panelFormat.Angle = this.Angle;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the text style dialog under the detail button, filled from the current format,
        /// style and drawing mode. On OK, billboard, background and standard scale are copied back
        /// into the style first.
        /// </summary>
        private void splitButtonEtc_ButtonClick(object sender, EventArgs e)
        {
            var style = this.panelFormat.Style;

            TextMeasureStyleDialog f = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.Text);

            f.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(
                this.RectangleToScreen(this.etcButton.Bounds), f.Size);

            f.TabPageIndex = 0;
            f.Format = this.panelFormat.Format;
            f.Billboard = style.Billboard;
            f.Background = style.Background;

            f.DrawingMode = this.command.SelectDrawingMode;

            f.StandardScale = style.StandardScale;

            if (ModalDialog.Show(f, Application.MainForm) == System.Windows.Forms.DialogResult.OK)
            {
                style.Billboard = f.Billboard;
                style.Background = f.Background;
                style.StandardScale = f.StandardScale;
                this.panelFormat.Style = style;

                // This test reads the format held before the dialog's format is applied below.
                // With a text size of 50 or more, a scale other than 1 and no saved choice, the
                // user is asked; answering Yes sets the scale to 1. The dialog's IsNext value is
                // stored as the saved choice.
                if (this.panelFormat.Format.TextSize >= 50.0 && this.panelFormat.StandardScale != 1.0)
                {
                    var r = Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false);
                    if (!r)
                    {
                        var d2 = new TextCreatePanelInformationDialog();
                        if (ModalDialog.Show(d2, ValleLia.Application.MainForm) == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.panelFormat.StandardScale = 1.0;
                        }

                        Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", d2.IsNext);
                    }
                }

                // The new format is applied last, then font, size and magnification are shown
                // again from the panel.
                this.panelFormat.Format = f.Format;
                this.FamilyName = this.panelFormat.FamilyName;
                this.TextSize = this.panelFormat.TextSize;
                this.Magnification = this.panelFormat.Magnification;
                CommandOperation.RepeatTemp();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The shared context menu is rebuilt on each opening with one entry per text format
        /// setting. Each entry's Tag holds its setting for OnClickMenuStripSizeSet.
        /// </summary>
        private void splitButtonEtc_DropDownButtonClick(object sender, EventArgs e)
        {
            this.contextMenuStripSizeSet.Items.Clear();
            for (int i = 0, n = Application.TextFormatSettings.Count; i < n; i++)
            {
                var f = Application.TextFormatSettings[i];
                this.contextMenuStripSizeSet.Items.Add(f.FormatName, null, this.OnClickMenuStripSizeSet);
                this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag = f;
            }

            this.contextMenuStripSizeSet.Show(this.dropDownButton, new Point(0, this.dropDownButton.Height));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Forwards the dropper menu's field-selection action to the format panel and closes the
        /// hosting form.
        /// </summary>
        private void OnSelectSpuitClicked(object sender, EventArgs e)
        {
            this.panelFormat.OnSelectSpuitClicked(sender, e);
            this.ParentForm.Close();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Starts the text setting spuit on the format panel and closes the form.
        /// </summary>
        private void buttonDropper_ButtonClick(object sender, EventArgs e)
        {
            this.panelFormat.OnTextSettingSpuitClicked(sender, e);
            this.ParentForm.Close();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reuses the same menu as the format list, cleared and refilled with a single
        /// checked-state item that mirrors the panel's select-spuit flag.
        /// </summary>
        private void buttonDropper_DropDownButtonClick(object sender, EventArgs e)
        {
            this.contextMenuStripSizeSet.Items.Clear();

            ToolStripMenuItem i = this.contextMenuStripSizeSet.Items.Add("スポイト(項目指定)", Application.SmallImages["Dropper"], this.OnSelectSpuitClicked) as ToolStripMenuItem;

            if (i != null)
            {
                i.Checked = this.panelFormat.SelectSpuitChecked;
            }

            this.contextMenuStripSizeSet.Show(this.buttonDropper, new Point(0, this.buttonDropper.Height));

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the setting stored in the clicked item's Tag and refreshes font, size and
        /// magnification from the panel. It then runs the same large-text scale prompt as the
        /// detail dialog, this time against the newly applied format.
        /// </summary>
        private void OnClickMenuStripSizeSet(object sender, EventArgs e)
        {
            var item = sender as ToolStripItem;
            if (item != null)
            {
                this.panelFormat.Format = item.Tag as Tools.TextFormatSetting;
                this.FamilyName = this.panelFormat.FamilyName;
                this.TextSize = this.panelFormat.TextSize;
                this.Magnification = this.panelFormat.Magnification;
                if (this.panelFormat.Format.TextSize >= 50.0 && this.panelFormat.StandardScale != 1.0)
                {
                    var r = Parameters.GetBoolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", false);
                    if (!r)
                    {
                        var d = new TextCreatePanelInformationDialog();
                        if (ModalDialog.Show(d, ValleLia.Application.MainForm) == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.panelFormat.StandardScale = 1.0;
                        }

                        Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", d.IsNext);
                    }
                }

                CommandOperation.RepeatTemp();
            }

            GC.KeepAlive(this);
        }

        private void arrowComboBox_SelectedChanged(object sender, EventArgs e)
        {
            this.panelArrow.IsPolyline = this.IsPolyline;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Entering auto mode clears every explicit alignment button and marks the panel as not
        /// manual; the stored BaseAlignment value on the panel stays as it was.
        /// </summary>
        private void buttonAlignVAuto_Click(object sender, EventArgs e)
        {
            this.BaseAlignmentAuto = true;
            this.panelFormat.BaseAlignmentManualed = !this.BaseAlignmentAuto;
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// With fullDispose set, the component container is disposed first, and the finally block
        /// still disposes the base control if that throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool fullDispose)
        {
            if (fullDispose)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }

                return;
            }

            base.Dispose(false);
        }

        /// <summary>
        /// The container holds components such as the context menu strip; it may be null if
        /// construction failed before it was created.
        /// </summary>
        private void DisposeComponents()
        {
            IContainer components = this.components;
            components?.Dispose();

            GC.KeepAlive(this);
        }
    }
}
