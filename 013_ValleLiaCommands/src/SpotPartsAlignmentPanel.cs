/*
 * Hosts the option controls of a spot-parts placement command: a kind picker, a start-style
 * picker, count and pitch boxes, sprinkler options and a subscript editor, and exposes them as
 * typed properties. Changing the kind picker, the start-style picker or the over-line check runs
 * SetComboBox. SetComboBox derives the current kind from the picker plus the over-line check, then
 * shows, hides or enables the other controls before SpotTypeChanged or PanelChanged is raised;
 * most other edits only raise PanelChanged. AcquireParameters fills the controls from
 * Application.Parameters and from static fields, and UpdateParameters writes them back, so the
 * static fields carry the chosen kind and start style from one panel instance to the next.
 * SetSprinklerSetting switches to a separate sprinkler layout and kind list, while choosing
 * EmergencyIllumination swaps most children for an embedded emergency-lighting panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Rectangle = System.Drawing.Rectangle;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands
{
    /// <summary>
    /// A child panel of a command: the host reads its properties and listens to PanelChanged,
    /// SpotTypeChanged, CalcClicked and SubscriptDialogChanged. Many members end with
    /// GC.KeepAlive(this), which only keeps the panel object reachable up to that call and changes
    /// no state.
    /// </summary>
    public class SpotPartsAlignmentPanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private FlatComboBox flatComboBox; //!< 通常のパーツ配置メニュー
        private CheckBox checkBoxEqualizing;
        private FlatComboBox flatComboBoxInsertStyle;
        private CheckBox checkBoxOverLine;
        private CheckBox checkBoxShowSprayWaterCircle;
        private CheckBox checkBoxSprinklerInsideAreaOnly;
        private FlatButton flatButtonCalc;
        private FlatButton subscriptDropButton;
        private FlatButton subscriptEditButton;
        private Panel panelSubscript;
        /// <summary>
        /// Pitch boxes are Length-typed and read through ValueDouble, while the W, H and L count
        /// boxes are Integer-typed and read through ValueInteger; SetComboBox shows either the
        /// count set or the pitch set depending on StartType.
        /// </summary>
        private ValueBox valueBoxPitchL;
        private ValueBox valueBoxL;
        private ValueBox valueBoxPitchW;
        private ValueBox valueBoxPitchH;
        private ValueBox valueBoxW;
        private ValueBox valueBoxH;
        /// <summary>
        /// Sprinkler-only boxes; after SetSprinklerSetting the two sprinkler pitch boxes also list
        /// a 最適値 entry, which their ValueChanged handlers replace with a computed number.
        /// </summary>
        private ValueBox valueBoxSprayWaterCircleRadius;
        private ValueBox valueBoxSprinklerPitchW;
        private ValueBox valueBoxSprinklerPitchH;
        /// <summary>
        /// Text box inside panelSubscript whose edits are copied into the first entry of
        /// subscriptList.
        /// </summary>
        private ValueBox valueBoxSymbolSubscript;
        /// <summary>
        /// Disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Set to true by SetSprinklerSetting and not cleared anywhere in this class; it routes
        /// SetComboBox to SetComboBoxSprinkler and decides which static kind UpdateParameters
        /// saves.
        /// </summary>
        private bool isSprinklerMode; //!< 散水栓の配置モードかどうか
        /// <summary>
        /// Mirrors the last SetSymbolSubscriptEnable call; its getter returns this field instead of
        /// reading the controls.
        /// </summary>
        private bool symbolSubscriptEnable; //!< 記号文字入力の有効状態
        /// <summary>
        /// Only has effect for the OnRange and OnRangeOver kinds, where SetComboBox copies it to
        /// flatButtonCalc.Visible.
        /// </summary>
        private bool calcButtonVisible; //!< 計算ボタン表示状態

        /// <summary>
        /// Created in the constructor; its PanelChanged is forwarded as this panel's PanelChanged,
        /// and ReplaceEmergencyLightingPanel docks it over the whole panel.
        /// </summary>
        private SpotPartsAlignmentEmergencyLightingPanel emergencyLightingPanel; //!< スポットプロッタ 避難誘導灯配置メニュー 20191001 ph3
        /// <summary>
        /// Holds the child controls taken out while the emergency-lighting panel is shown, so they
        /// can be added back in the same order; it is emptied again on restore.
        /// </summary>
        private List<Control> backupControls; //!< 非表示になったコントロール群 20191001 ph3

        public string UpdateKey;

        //!< スポットパーツ配置方法
        public static StartTypes startType = StartTypes.Count;
        /// <summary>
        /// These statics are shared by all instances: UpdateParameters stores the last start style
        /// and non-sprinkler kind in them, and AcquireParameters restores them. spotTypeSprinkler
        /// plays the same role for sprinkler mode.
        /// </summary>
        public static SpotTypes spotType = SpotTypes.OnPoint;

        //!< 散水栓配置方法
        public static SpotTypes spotTypeSprinkler = SpotTypes.OnPoint;

        /// <summary>
        /// Pairs each subscript string with its text placement, or with null where none exists;
        /// SetSubscriptList replaces the list and AddSubscriptToFacilityEntity consumes it.
        /// </summary>
        private List<Tuple<string, Text>> subscriptList; //!<添字文字と文字配置点を含むタプル 20191001 ph3
        /// <summary>
        /// Copy of the placement list as passed to SetSubscriptList, taken before padding; the edit
        /// dialog receives it alongside SubscriptList.
        /// </summary>
        private List<Text> subscriptBackupList; //!<添字文字モードダイアログ復帰用文字配置点リスト 20191001 ph3

        //!< スポットパーツ配置方法
        public enum SpotTypes
        {
            /// <summary>
            /// Picker selections reach these names only through StringConvert.ToEnum on the item's
            /// image key, so a key must spell an enum name exactly; OnLineOver and OnRangeOver are
            /// instead derived from OnLine and OnRange by the over-line check.
            /// </summary>
            OnPoint, //!< 一点指示
            OnLine, //!< 一直線
            OnLineOver, //!< 避難範囲線
            OnRange, //!< 四角形指定
            OnRangeOver, //!< 避難範囲四角
            InRangeRectangle, //!< 連続:矩形指定
            InRangePolygonSelectPoint, //!< 連続:多角形(座標指定)
            InRangePolygonSelectEntity, //!< 連続:多角形(要素選択)
            EmergencyIllumination, //!< 避難誘導灯 20191001 ph3
            EmergencyIlluminationsOnEnter, //!< 避難誘導灯（Enter指示） 20191001 ph3
            EmergencyIlluminations, //!< 避難誘導灯（連続手入力） 20191001 ph3
            // The placement kinds other versions of the parts commands name; the panel treats
            // them as none of its own kinds.
            Area, ArrowEmergencyLighting, AttachedChart, BlankRange, EmergencyLight, EmergencyLightBattry,
            EmergencyLightFeedBattry, EmergencyLightGuide, EmergencyLighting, EmergencyLightingLarge,
            EmergencyLightingSmall, Free, Library, Line, LineEmergencyLighting, LineOver, LineOver2,
            LineSelectEntity, LineSelectPoint, Manual, MultiLines, MultiPoints, MusenFaone, None,
            NoopEmergencyLighting, OpenArea, Polyline, RangeRectangle, RangeSelectEntity, RangeSelectPoint,
            Rectangle, RectangleOver, RectangleRange, RectEmergencyLighting, SimpleFaone, SimulationSpeaker,
            Single, SingleEmergencyLighting, SprinklerArea, SprinklerDesign, SprinklerHeight, TypicalPoint,
            Wall, WaterSeal
        }

        //!< 配置の開始方法
        public enum StartTypes
        {
            /// <summary>
            /// The StartType property only ever yields Pitch or Count, and its setter treats Manual
            /// like Count.
            /// </summary>
            Pitch, //!< ピッチ
            Count, //!< 数量
            Manual //!< 手入力
        }

        /// <summary>
        /// Builds the controls, fills the value-box lists, positions rows by DPI and creates the
        /// emergency-lighting panel; if any step throws, the finally block disposes the partly
        /// built control before the exception propagates.
        /// </summary>
        public SpotPartsAlignmentPanel()
        {
            bool initialized = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                Text = "配置方法";

                isSprinklerMode = false;

                // コンボボックスのアイテムを作る
                for (int i = 1; i <= 10; i++)
                {
                    // Count lists offer the integers 1 to 10, ten entries each.
                    valueBoxW.Items.Add(i);
                    valueBoxH.Items.Add(i);
                    valueBoxL.Items.Add(i);
                }

                for (int i = 1000; i <= 2500; i += 100)
                {
                    // Pitch lists run 1000, 1100, … 2500, sixteen entries each.
                    valueBoxPitchW.Items.Add(i);
                    valueBoxPitchH.Items.Add(i);
                    valueBoxPitchL.Items.Add(i);
                }

                // 添字パネルの右端まで横幅を広げる
                this.Width = panelSubscript.Right;

                // These image keys match the ItemImageKeyArray set in InitializeComponent, so each
                // picker item gets its own 16 by 16 icon.
                flatComboBox.ImageList = Application.SmallImages.CreateImageList(16, 16, new[]
                {
                    "OnPoint",
                    "OnLine",
                    "OnRange",
                    "EmergencyIllumination",
                    "EmergencyIlluminations", // 20191001 ph3
                });

                // スポットプロッタ階段板避難誘導灯配置パネル 20191001 ph3
                emergencyLightingPanel = new SpotPartsAlignmentEmergencyLightingPanel();
                // Forwarded unchanged through
                // SpotPartsAlignmentEmergencyLightingPanel_CheckedChanged, so the host sees one
                // PanelChanged stream from both panels.
                emergencyLightingPanel.PanelChanged += SpotPartsAlignmentEmergencyLightingPanel_CheckedChanged;

                backupControls = new List<Control>();
                // Row tops in device pixels: combowidth is the second row at 22 logical units and
                // upbarWidth the third at 44. For example, if ToDevice scales by 1.5 these are 33
                // and 66, and the height set below becomes 99.
                int combowidth = (int)Calc.Round(Application.DpiHelper.ToDevice(22.0), 0);
                int upbarWidth = (int)Calc.Round(Application.DpiHelper.ToDevice(44.0), 0);
                valueBoxSprayWaterCircleRadius.Top = combowidth;
                valueBoxL.Top = upbarWidth;
                valueBoxPitchW.Top = upbarWidth;
                valueBoxPitchH.Top = upbarWidth;
                valueBoxW.Top = upbarWidth;
                valueBoxH.Top = upbarWidth;
                valueBoxSprayWaterCircleRadius.Top = combowidth;
                checkBoxShowSprayWaterCircle.Top = combowidth;
                checkBoxSprinklerInsideAreaOnly.Top = 0;
                valueBoxSprinklerPitchW.Top = upbarWidth;
                valueBoxSprinklerPitchH.Top = upbarWidth;
                // The panel height is three rows of 22 logical units.
                int deviceHeight = (int)Calc.Round(Application.DpiHelper.ToDevice(66.0), 0);
                this.Height = deviceHeight;
                initialized = true;
            }
            finally
            {
                // initialized is set only as the last step of the try block, so a throw anywhere
                // above lands here with it still false.
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Creates every child control, applies localized resources by control name for text,
        /// position and size, and wires each change event to a handler further down. Layout is
        /// suspended until all children are added.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsAlignmentPanel));
            this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.checkBoxEqualizing = new System.Windows.Forms.CheckBox();
            this.flatComboBoxInsertStyle = new ValleLia.Forms.Controls.FlatComboBox();
            this.checkBoxOverLine = new System.Windows.Forms.CheckBox();
            this.checkBoxShowSprayWaterCircle = new System.Windows.Forms.CheckBox();
            this.checkBoxSprinklerInsideAreaOnly = new System.Windows.Forms.CheckBox();
            this.flatButtonCalc = new ValleLia.Forms.Controls.FlatButton();
            this.subscriptDropButton = new ValleLia.Forms.Controls.FlatButton();
            this.subscriptEditButton = new ValleLia.Forms.Controls.FlatButton();
            this.panelSubscript = new System.Windows.Forms.Panel();
            this.valueBoxSymbolSubscript = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxPitchL = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxL = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxPitchW = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxPitchH = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxW = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxH = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxSprayWaterCircleRadius = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxSprinklerPitchW = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxSprinklerPitchH = new ValleLia.Forms.Controls.ValueBox();
            this.panelSubscript.SuspendLayout();
            this.SuspendLayout();
            // 
            // flatComboBox
            // 
            resources.ApplyResources(this.flatComboBox, "flatComboBox");
            this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ListOnly;
            this.flatComboBox.FlatStyle = false;
            this.flatComboBox.ItemImageKeyArray = new string[] {
        "OnPoint",
        "OnLine",
        "OnRange",
        "EmergencyIllumination",
        "EmergencyIlluminations"};
            this.flatComboBox.ItemWidth = 60;
            this.flatComboBox.Name = "flatComboBox";
            this.flatComboBox.ShowImage = true;
            this.flatComboBox.SelectedChanged += new System.EventHandler(this.flatComboBox_SelectedChanged);
            // 
            // checkBoxEqualizing
            // 
            resources.ApplyResources(this.checkBoxEqualizing, "checkBoxEqualizing");
            this.checkBoxEqualizing.Name = "checkBoxEqualizing";
            this.checkBoxEqualizing.UseVisualStyleBackColor = true;
            this.checkBoxEqualizing.CheckedChanged += new System.EventHandler(this.checkBoxEqualizing_CheckedChanged);
            // 
            // flatComboBoxInsertStyle
            // 
            resources.ApplyResources(this.flatComboBoxInsertStyle, "flatComboBoxInsertStyle");
            this.flatComboBoxInsertStyle.ItemImageKeyArray = new string[0];
            this.flatComboBoxInsertStyle.ItemWidth = 60;
            this.flatComboBoxInsertStyle.Name = "flatComboBoxInsertStyle";
            this.flatComboBoxInsertStyle.Selected = 0;
            this.flatComboBoxInsertStyle.SelectedChanged += new System.EventHandler(this.flatComboBoxInsertStyle_SelectedChanged);
            // 
            // checkBoxOverLine
            // 
            resources.ApplyResources(this.checkBoxOverLine, "checkBoxOverLine");
            this.checkBoxOverLine.Name = "checkBoxOverLine";
            this.checkBoxOverLine.UseVisualStyleBackColor = true;
            this.checkBoxOverLine.CheckedChanged += new System.EventHandler(this.checkBoxOverLine_SCheckedChanged);
            // 
            // checkBoxShowSprayWaterCircle
            // 
            resources.ApplyResources(this.checkBoxShowSprayWaterCircle, "checkBoxShowSprayWaterCircle");
            this.checkBoxShowSprayWaterCircle.Name = "checkBoxShowSprayWaterCircle";
            this.checkBoxShowSprayWaterCircle.UseVisualStyleBackColor = true;
            this.checkBoxShowSprayWaterCircle.CheckedChanged += new System.EventHandler(this.checkBoxShowSprayWaterCircle_CheckedChanged);
            // 
            // checkBoxSprinklerInsideAreaOnly
            // 
            resources.ApplyResources(this.checkBoxSprinklerInsideAreaOnly, "checkBoxSprinklerInsideAreaOnly");
            this.checkBoxSprinklerInsideAreaOnly.Name = "checkBoxSprinklerInsideAreaOnly";
            this.checkBoxSprinklerInsideAreaOnly.UseVisualStyleBackColor = true;
            // 
            // flatButtonCalc
            // 
            resources.ApplyResources(this.flatButtonCalc, "flatButtonCalc");
            this.flatButtonCalc.FlatStyle = false;
            this.flatButtonCalc.Name = "flatButtonCalc";
            this.flatButtonCalc.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonCalc.ButtonClick += new System.EventHandler(this.flatButtonCalc_ButtonClick);
            // 
            // subscriptDropButton
            // 
            resources.ApplyResources(this.subscriptDropButton, "subscriptDropButton");
            this.subscriptDropButton.DropDownButton = true;
            this.subscriptDropButton.FlatStyle = false;
            this.subscriptDropButton.Name = "subscriptDropButton";
            this.subscriptDropButton.ButtonClick += new System.EventHandler(this.subscriptDropButton_Click);
            // 
            // subscriptEditButton
            // 
            resources.ApplyResources(this.subscriptEditButton, "subscriptEditButton");
            this.subscriptEditButton.ButtonImageKey = "Cmd.Electric.SymbolSubScriptAdd";
            this.subscriptEditButton.DropDownButtonFlatStyle = false;
            this.subscriptEditButton.FlatStyle = false;
            this.subscriptEditButton.Name = "subscriptEditButton";
            this.subscriptEditButton.ShowImage = true;
            this.subscriptEditButton.ShowText = false;
            this.subscriptEditButton.ButtonClick += new System.EventHandler(this.subscriptEditButton_Click);
            // 
            // panelSubscript
            // 
            resources.ApplyResources(this.panelSubscript, "panelSubscript");
            this.panelSubscript.Controls.Add(this.subscriptEditButton);
            this.panelSubscript.Controls.Add(this.valueBoxSymbolSubscript);
            this.panelSubscript.Controls.Add(this.subscriptDropButton);
            this.panelSubscript.Name = "panelSubscript";
            // 
            // valueBoxSymbolSubscript
            // 
            resources.ApplyResources(this.valueBoxSymbolSubscript, "valueBoxSymbolSubscript");
            this.valueBoxSymbolSubscript.Name = "valueBoxSymbolSubscript";
            this.valueBoxSymbolSubscript.ValueChanged += new System.EventHandler(this.valueBoxSymbolSubscript_ValueChanged);
            // 
            // valueBoxPitchL
            // 
            resources.ApplyResources(this.valueBoxPitchL, "valueBoxPitchL");
            this.valueBoxPitchL.Name = "valueBoxPitchL";
            this.valueBoxPitchL.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxPitchL.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxPitchL.ValueChanged += new System.EventHandler(this.valueBoxPitchL_ValueChanged);
            // 
            // valueBoxL
            // 
            resources.ApplyResources(this.valueBoxL, "valueBoxL");
            this.valueBoxL.Name = "valueBoxL";
            this.valueBoxL.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxL.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.valueBoxL.ValueChanged += new System.EventHandler(this.valueBoxL_ValueChanged);
            // 
            // valueBoxPitchW
            // 
            resources.ApplyResources(this.valueBoxPitchW, "valueBoxPitchW");
            this.valueBoxPitchW.Name = "valueBoxPitchW";
            this.valueBoxPitchW.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxPitchW.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxPitchW.ValueChanged += new System.EventHandler(this.valueBoxPitchW_ValueChanged);
            // 
            // valueBoxPitchH
            // 
            resources.ApplyResources(this.valueBoxPitchH, "valueBoxPitchH");
            this.valueBoxPitchH.Name = "valueBoxPitchH";
            this.valueBoxPitchH.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxPitchH.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxPitchH.ValueChanged += new System.EventHandler(this.valueBoxPitchH_ValueChanged);
            // 
            // valueBoxW
            // 
            resources.ApplyResources(this.valueBoxW, "valueBoxW");
            this.valueBoxW.Name = "valueBoxW";
            this.valueBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.valueBoxW.ValueChanged += new System.EventHandler(this.valueBoxW_ValueChanged);
            // 
            // valueBoxH
            // 
            resources.ApplyResources(this.valueBoxH, "valueBoxH");
            this.valueBoxH.Name = "valueBoxH";
            this.valueBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.valueBoxH.ValueChanged += new System.EventHandler(this.valueBoxH_ValueChanged);
            // 
            // valueBoxSprayWaterCircleRadius
            // 
            resources.ApplyResources(this.valueBoxSprayWaterCircleRadius, "valueBoxSprayWaterCircleRadius");
            this.valueBoxSprayWaterCircleRadius.Name = "valueBoxSprayWaterCircleRadius";
            this.valueBoxSprayWaterCircleRadius.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxSprayWaterCircleRadius.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxSprayWaterCircleRadius.ValueChanged += new System.EventHandler(this.valueBoxSprayWaterCircleRadius_ValueChanged);
            // 
            // valueBoxSprinklerPitchW
            // 
            resources.ApplyResources(this.valueBoxSprinklerPitchW, "valueBoxSprinklerPitchW");
            this.valueBoxSprinklerPitchW.Name = "valueBoxSprinklerPitchW";
            this.valueBoxSprinklerPitchW.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxSprinklerPitchW.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxSprinklerPitchW.ValueChanged += new System.EventHandler(this.valueBoxSprinklerPitchW_ValueChanged);
            // 
            // valueBoxSprinklerPitchH
            // 
            resources.ApplyResources(this.valueBoxSprinklerPitchH, "valueBoxSprinklerPitchH");
            this.valueBoxSprinklerPitchH.Name = "valueBoxSprinklerPitchH";
            this.valueBoxSprinklerPitchH.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxDropDown;
            this.valueBoxSprinklerPitchH.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxSprinklerPitchH.ValueChanged += new System.EventHandler(this.valueBoxSprinklerPitchH_ValueChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.valueBoxSprinklerPitchH);
            this.Controls.Add(this.valueBoxSprinklerPitchW);
            this.Controls.Add(this.valueBoxSprayWaterCircleRadius);
            this.Controls.Add(this.valueBoxH);
            this.Controls.Add(this.valueBoxW);
            this.Controls.Add(this.valueBoxPitchH);
            this.Controls.Add(this.valueBoxPitchW);
            this.Controls.Add(this.valueBoxL);
            this.Controls.Add(this.valueBoxPitchL);
            this.Controls.Add(this.panelSubscript);
            this.Controls.Add(this.flatButtonCalc);
            this.Controls.Add(this.checkBoxSprinklerInsideAreaOnly);
            this.Controls.Add(this.checkBoxOverLine);
            this.Controls.Add(this.flatComboBoxInsertStyle);
            this.Controls.Add(this.checkBoxEqualizing);
            this.Controls.Add(this.flatComboBox);
            this.Controls.Add(this.checkBoxShowSprayWaterCircle);
            this.Name = "SpotPartsAlignmentPanel";
            this.panelSubscript.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        //!< スポットパーツ配置方法を取得または設定
        public SpotTypes SpotType
        {
            // A negative selection means nothing is chosen and yields OnPoint; otherwise the
            // selected image key is parsed to the enum.
            get
            {
                if (flatComboBox.Selected < 0)
                {
                    GC.KeepAlive(this);
                    return SpotTypes.OnPoint;
                }

                SpotTypes spotType = StringConvert.ToEnum<SpotTypes>(
                    flatComboBox.ItemImageKeyArray[flatComboBox.Selected]);

                // The over-line check turns OnLine into OnLineOver and OnRange into OnRangeOver;
                // other kinds ignore it, so InRangeRectangle stays as it is even with the box
                // checked.
                if (checkBoxOverLine.Checked)
                {
                    if (spotType == SpotTypes.OnLine)
                    {
                        spotType = SpotTypes.OnLineOver;
                    }
                    else if (spotType == SpotTypes.OnRange)
                    {
                        spotType = SpotTypes.OnRangeOver;
                    }
                }

                GC.KeepAlive(this);
                return spotType;
            }
            // Splits an over kind back into its base kind plus a checked over-line box; for any
            // other value the check box keeps its current state and is not cleared.
            set
            {
                SpotTypes spot = value;
                if (value == SpotTypes.OnLineOver)
                {
                    spot = SpotTypes.OnLine;
                    checkBoxOverLine.Checked = true;
                }
                else if (value == SpotTypes.OnRangeOver)
                {
                    spot = SpotTypes.OnRange;
                    checkBoxOverLine.Checked = true;
                }

                // index starts at 0, so a kind missing from the picker selects the first item; for
                // example, EmergencyIllumination after SetSprinklerSetting selects OnPoint.
                int index = 0;
                for (int i = 0; i < flatComboBox.ItemImageKeyArray.Length; i++)
                {
                    // Stops once the keys outnumber the items, so no index past the item list is
                    // chosen.
                    if (i >= flatComboBox.Items.Count)
                    {
                        break;
                    }

                    if (spot == StringConvert.ToEnum<SpotTypes>(flatComboBox.ItemImageKeyArray[i]))
                    {
                        index = i;
                        break;
                    }
                }

                flatComboBox.Selected = index;
                GC.KeepAlive(this);
            }
        }

        //!< 等間隔配置の有無を取得または設定
        public bool Equalizing
        {
            get
            {
                bool equalizing = checkBoxEqualizing.Checked;
                GC.KeepAlive(this);
                return equalizing;
            }
            set
            {
                checkBoxEqualizing.Checked = value;
                GC.KeepAlive(this);
            }
        }

        //!< 数量(W)を取得または設定
        public int CountW
        {
            // The count and pitch properties are thin wrappers over their value boxes. A hidden
            // box still returns its value, so UpdateParameters saves counts and pitches even for
            // the start style not in use.
            get
            {
                int countW = valueBoxW.ValueInteger;
                GC.KeepAlive(this);
                return countW;
            }
            set
            {
                valueBoxW.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        //!< 数量(H)を取得または設定
        public int CountH
        {
            get
            {
                int countH = valueBoxH.ValueInteger;
                GC.KeepAlive(this);
                return countH;
            }
            set
            {
                valueBoxH.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        //!< 数量(L)を取得または設定
        public int CountL
        {
            get
            {
                int countL = valueBoxL.ValueInteger;
                GC.KeepAlive(this);
                return countL;
            }
            set
            {
                valueBoxL.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        //!< 間隔(W)を取得または設定
        public double PitchW
        {
            get
            {
                double pitchW = valueBoxPitchW.ValueDouble;
                GC.KeepAlive(this);
                return pitchW;
            }
            set
            {
                valueBoxPitchW.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        //!< 間隔(H)を取得または設定
        public double PitchH
        {
            get
            {
                double valuePitchH = valueBoxPitchH.ValueDouble;
                GC.KeepAlive(this);
                return valuePitchH;
            }
            set
            {
                valueBoxPitchH.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        //!< 間隔(L)を取得または設定
        public double PitchL
        {
            get
            {
                double valuePitchL = valueBoxPitchL.ValueDouble;
                GC.KeepAlive(this);
                return valuePitchL;
            }
            set
            {
                valueBoxPitchL.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        //!< 配置方法（間隔指定 or 個数指定）を取得または設定
        public StartTypes StartType
        {
            get
            {
                // Index 0 of the insert-style picker means Pitch; any other index, -1 included,
                // means Count.
                int startType = (flatComboBoxInsertStyle.Selected == 0) ? (int)StartTypes.Pitch : (int)StartTypes.Count;
                GC.KeepAlive(this);
                return (StartTypes)startType;
            }
            set
            {
                // Any value other than Pitch, Manual included, selects index 1.
                if (value == StartTypes.Pitch)
                    flatComboBoxInsertStyle.Selected = 0;
                else
                    flatComboBoxInsertStyle.Selected = 1;
                GC.KeepAlive(this);
            }
        }

        //!< 散水栓の水の到達円を表示するかどうかを取得または設定
        public bool ShowSprayWaterCircle
        {
            get
            {
                bool showSprayWaterCircle = checkBoxShowSprayWaterCircle.Checked;
                GC.KeepAlive(this);
                return showSprayWaterCircle;
            }
            set
            {
                checkBoxShowSprayWaterCircle.Checked = value;
                GC.KeepAlive(this);
            }
        }

        //!< 散水栓の水の到達円の半径を取得または設定
        public int SprayWaterCircleRadius
        {
            get
            {
                // CalcSuitableSprinklerPitchValue reads this property for its formula; a radius of
                // 0 or less makes that calculation return 0.
                int sprayWaterCircleRadius = valueBoxSprayWaterCircleRadius.ValueInteger;
                GC.KeepAlive(this);
                return sprayWaterCircleRadius;
            }
            set
            {
                valueBoxSprayWaterCircleRadius.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        //!< 散水栓の散水方法（指定矩形または指定多角形内部のみ=true、指定矩形または指定多角形を横切る箇所=false）を取得または設定
        public bool SprinklerInsideAreaOnly
        {
            get
            {
                bool sprinklerInsideAreaOnly = checkBoxSprinklerInsideAreaOnly.Checked;
                GC.KeepAlive(this);
                return sprinklerInsideAreaOnly;
            }
            set
            {
                checkBoxSprinklerInsideAreaOnly.Checked = value;
                GC.KeepAlive(this);
            }
        }

        //!< 散水栓の間隔(W)を取得または設定
        public int SprinklerPitchW
        {
            get
            {
                int sprinklerPitchW = valueBoxSprinklerPitchW.ValueInteger;
                GC.KeepAlive(this);
                return sprinklerPitchW;
            }
            set
            {
                valueBoxSprinklerPitchW.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        //!< 散水栓の間隔(H)を取得または設定
        public int SprinklerPitchH
        {
            get
            {
                int sprinklerPitchH = valueBoxSprinklerPitchH.ValueInteger;
                GC.KeepAlive(this);
                return sprinklerPitchH;
            }
            set
            {
                valueBoxSprinklerPitchH.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        //!< 添字文字列 20191001 ph3
        public string SymbolSubscriptText
        {
            get
            {
                string text = valueBoxSymbolSubscript.Text;
                GC.KeepAlive(this);
                return text;
            }
            set
            {
                valueBoxSymbolSubscript.Text = value;
                GC.KeepAlive(this);
            }
        }

        //!< 添字文字と文字配置点のリスト 20191001 ph3
        public List<Tuple<string, Text>> SubscriptList
        {
            // Returns the stored list itself, not a copy, so the edit dialog and callers see and
            // change the same instance.
            get
            {
                return subscriptList;
            }
            // Refills the existing list in place, so the instance the getter handed out earlier
            // stays current.
            set
            {
                subscriptList.Clear();
                subscriptList.AddRange(value);
                GC.KeepAlive(this);
            }
        }

        //!< @brief 添字文字モードダイアログ復帰用文字配置点リスト 20191001 ph3
        public List<Text> SubscriptBackupList
        {
            get
            {
                return subscriptBackupList;
            }
            set
            {
                subscriptBackupList.Clear();
                subscriptBackupList.AddRange(value);
                GC.KeepAlive(this);
            }
        }

        //!< 計算ボタンの表示・非表示を設定
        public bool CalcButtonVisible
        {
            get
            {
                return calcButtonVisible;
            }
            // Re-runs the layout so the change shows at once, though it only matters for the range
            // kinds.
            set
            {
                calcButtonVisible = value;
                SetComboBox();
            }
        }

        //!< 避難誘導灯の白熱灯モードを取得または設定 20191001 ph3
        public bool IncandescentLampMode
        {
            // This and the three Check… properties below pass straight through to the embedded
            // emergency-lighting panel, whether or not that panel is currently shown.
            get
            {
                bool incandescentLampMode = emergencyLightingPanel.IncandescentLampMode;
                GC.KeepAlive(this);
                return incandescentLampMode;
            }
            set
            {
                emergencyLightingPanel.IncandescentLampMode = value;
                GC.KeepAlive(this);
            }
        }

        //!< 明るいほうで判断するを取得または設定
        public bool CheckEmergencyLightingBrightestLux
        {
            get
            {
                bool bl = emergencyLightingPanel.CheckBrightestLux;
                GC.KeepAlive(this);
                return bl;
            }
            set
            {
                emergencyLightingPanel.CheckBrightestLux = value;

                GC.KeepAlive(this);
            }
        }

        //!< 中くらいのしきい値で判断するを取得または設定
        public bool CheckEmergencyLightingMiddleLux
        {
            get
            {
                bool bl = emergencyLightingPanel.CheckMiddleLux;
                GC.KeepAlive(this);
                return bl;
            }
            set
            {
                emergencyLightingPanel.CheckMiddleLux = value;
                GC.KeepAlive(this);
            }
        }

        //!< 暗いほうで判断するを取得または設定
        public bool CheckEmergencyLightingDarkestLux
        {
            get
            {
                bool bl = emergencyLightingPanel.CheckDarkestLux;
                GC.KeepAlive(this);
                return bl;
            }
            set
            {
                emergencyLightingPanel.CheckDarkestLux = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Raised with the edit dialog as sender after the dialog reports a subscript change and
        /// SubscriptList has been refilled.
        /// </summary>
        public event EventHandler SubscriptDialogChanged; //!< 添字文字モードダイアログ移行時設定時イベント 20191001 ph3

        /// <summary>
        /// パーツ配置メニューの表示を更新する
        /// </summary>
        private void SetComboBox()
        {
            // Central layout routine run after every kind, start-style or over-line change. It
            // derives the kind once, then sets visibility and enabled state in passes, where later
            // passes override earlier ones.
            SpotTypes spot = SpotType;

            // 沿線の設定後にスポットタイプが変わった場合
            // 「通路感知.沿線」のコンボボックスを「間隔指定 or 個数指定」から「個数指定」に変える
            if (spot == SpotTypes.OnLineOver || spot == SpotTypes.OnRangeOver)
            {
                // Over kinds accept only counts, so a Pitch style is switched to Count and the
                // method returns early. The rest of the layout is left to the next SetComboBox
                // run, which flatComboBoxInsertStyle_SelectedChanged performs when the picker
                // reports the change.
                if (StartType == StartTypes.Pitch)
                {
                    StartType = StartTypes.Count;
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Sprinkler mode has its own layout and never swaps in the emergency-lighting panel.
            if (isSprinklerMode)
            {
                SetComboBoxSprinkler();
                return;
            }

            // スポットプロッタ 避難誘導灯配置パネル 表示・非表示 20191001 ph3
            ReplaceEmergencyLightingPanel(spot == SpotTypes.EmergencyIllumination);

            // The emergency-lighting swap above applies only for EmergencyIllumination and
            // restores the normal controls for any other kind. In this base pass, Pitch style
            // shows the three pitch boxes and hides the three count boxes, and Count style does
            // the reverse; the kind switch below then hides the axes a kind does not use.
            bool isWidgetMode = (StartType == StartTypes.Pitch) ? true : false;

            valueBoxW.Visible = !isWidgetMode;
            valueBoxH.Visible = !isWidgetMode;
            valueBoxL.Visible = !isWidgetMode;
            valueBoxPitchW.Visible = isWidgetMode;
            valueBoxPitchH.Visible = isWidgetMode;
            valueBoxPitchL.Visible = isWidgetMode;

            // Single-point and over kinds lock both equal spacing and the start style; for over
            // kinds the style is fixed to Count by the early branch above.
            switch (spot)
            {
                case SpotTypes.OnPoint:
                case SpotTypes.OnLineOver:
                case SpotTypes.OnRangeOver:
                    // 一点指示・避難範囲では等間隔と配置方法を無効にする
                    checkBoxEqualizing.Enabled = false;
                    flatComboBoxInsertStyle.Enabled = false;
                    break;

                default:
                    checkBoxEqualizing.Enabled = true;
                    flatComboBoxInsertStyle.Enabled = true;
                    break;
            }

            // b is only a flag: the over-line box is enabled for every kind except OnPoint, and
            // the EmergencyIlluminations case below disables it again.
            byte b = (byte)((spot == SpotTypes.OnPoint) ? 0 : 1);
            checkBoxOverLine.Enabled = b != 0;
            switch (spot)
            {
                // 一点指示
                case SpotTypes.OnPoint:
                    // A single point needs no count, pitch or start style, so every input box and
                    // the calc button are hidden.
                    valueBoxW.Visible = false;
                    valueBoxH.Visible = false;
                    valueBoxL.Visible = false;
                    valueBoxPitchW.Visible = false;
                    valueBoxPitchH.Visible = false;
                    valueBoxPitchL.Visible = false;
                    flatComboBoxInsertStyle.Visible = false;
                    flatButtonCalc.Visible = false;
                    break;

                // 一直線 or 避難範囲線
                case SpotTypes.OnLine:
                case SpotTypes.OnLineOver:
                    // A line uses only the L axis; for example, in Count style valueBoxL stays
                    // visible while W, H and all pitch boxes are hidden.
                    valueBoxW.Visible = false;
                    valueBoxH.Visible = false;
                    valueBoxPitchW.Visible = false;
                    valueBoxPitchH.Visible = false;
                    flatComboBoxInsertStyle.Visible = true;
                    flatButtonCalc.Visible = false;
                    break;

                // 四角形指定  or 避難範囲四角
                case SpotTypes.OnRange:
                case SpotTypes.OnRangeOver:
                    // A rectangle uses only W and H; for example, Pitch style leaves
                    // valueBoxPitchW and valueBoxPitchH showing. Only these two kinds can show the
                    // calc button, and only when calcButtonVisible is set.
                    valueBoxL.Visible = false;
                    valueBoxPitchL.Visible = false;
                    flatComboBoxInsertStyle.Visible = true;
                    flatButtonCalc.Visible = calcButtonVisible;
                    break;

                // 連続:矩形指定
                case SpotTypes.InRangeRectangle:
                // 連続:多角形(座標指定)
                case SpotTypes.InRangePolygonSelectPoint:
                // 連続:多角形(要素選択)
                case SpotTypes.InRangePolygonSelectEntity:
                // 避難誘導灯
                case SpotTypes.EmergencyIllumination:
                // 避難誘導灯（Enter指示）
                case SpotTypes.EmergencyIlluminationsOnEnter:
                    // These kinds keep the base pass as it is, so their count or pitch boxes
                    // follow the start style.
                    break;
                // 避難誘導灯（連続手入力）
                case SpotTypes.EmergencyIlluminations:

                    // Continuous manual input takes no count, pitch, style or over-line option, so
                    // everything is hidden and the style picker and over-line box are also
                    // disabled.
                    valueBoxW.Visible = false;
                    valueBoxH.Visible = false;
                    valueBoxL.Visible = false;
                    valueBoxPitchW.Visible = false;
                    valueBoxPitchH.Visible = false;
                    valueBoxPitchL.Visible = false;
                    flatComboBoxInsertStyle.Visible = false;
                    flatButtonCalc.Visible = false;
                    flatComboBoxInsertStyle.Enabled = false;
                    checkBoxOverLine.Enabled = false;
                    break;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 散水栓モードのパーツ配置メニュー
        /// </summary>
        private void SetComboBoxSprinkler()
        {
            // Only the L count or pitch follows the start style here. SetSprinklerSetting already
            // hid the W and H boxes, and for area kinds the sprinkler pitch boxes take their
            // place; the calc button is never shown in this layout.
            bool isWidgetMode = (StartType == StartTypes.Pitch) ? true : false;
            valueBoxL.Visible = !isWidgetMode;
            valueBoxPitchL.Visible = isWidgetMode;

            flatButtonCalc.Visible = false;

            // Unlike the normal layout, only OnLineOver locks equal spacing and the start style;
            // OnPoint leaves them enabled but hides them below.
            SpotTypes spot = SpotType;
            if (spot == SpotTypes.OnLineOver)
            {
                checkBoxEqualizing.Enabled = false;
                flatComboBoxInsertStyle.Enabled = false;
            }
            else
            {
                checkBoxEqualizing.Enabled = true;
                flatComboBoxInsertStyle.Enabled = true;
            }

            byte b = (byte)((spot == SpotTypes.OnPoint) ? 0 : 1);
            checkBoxOverLine.Enabled = b != 0;
            switch (spot)
            {
                case SpotTypes.OnPoint:
                    flatComboBoxInsertStyle.Visible = false;
                    checkBoxEqualizing.Visible = false;
                    checkBoxOverLine.Visible = false;
                    valueBoxL.Visible = false;
                    valueBoxPitchL.Visible = false;
                    checkBoxSprinklerInsideAreaOnly.Visible = false;
                    valueBoxSprinklerPitchW.Visible = false;
                    valueBoxSprinklerPitchH.Visible = false;
                    break;

                // Line kinds show the line options and hide the area options, while valueBoxL or
                // valueBoxPitchL keeps the state the start style gave it above.
                case SpotTypes.OnLine:
                case SpotTypes.OnLineOver:
                    flatComboBoxInsertStyle.Visible = true;
                    checkBoxEqualizing.Visible = true;
                    checkBoxOverLine.Visible = true;
                    checkBoxSprinklerInsideAreaOnly.Visible = false;
                    valueBoxSprinklerPitchW.Visible = false;
                    valueBoxSprinklerPitchH.Visible = false;
                    break;

                // Range kinds leave every control as earlier layout runs left it.
                case SpotTypes.OnRange:
                case SpotTypes.OnRangeOver:
                    break;

                // Area kinds hide the line options and show the inside-only check and both
                // sprinkler pitch boxes.
                case SpotTypes.InRangeRectangle:
                case SpotTypes.InRangePolygonSelectPoint:
                case SpotTypes.InRangePolygonSelectEntity:
                    flatComboBoxInsertStyle.Visible = false;
                    checkBoxEqualizing.Visible = false;
                    checkBoxOverLine.Visible = false;
                    valueBoxL.Visible = false;
                    valueBoxPitchL.Visible = false;
                    checkBoxSprinklerInsideAreaOnly.Visible = true;
                    valueBoxSprinklerPitchW.Visible = true;
                    valueBoxSprinklerPitchH.Visible = true;
                    break;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// スポットプロッタ 避難誘導灯配置パネルの置き換え 20191001 ph3
        /// </summary>
        /// <param name="toEmergencyLightingPanel">避難誘導灯配置メニューに置き換える場合はtrue</param>
        private void ReplaceEmergencyLightingPanel(bool toEmergencyLightingPanel)
        {
            // 現在の状態（１つでも避難誘導灯あるいは通常のパーツ配置UIどっちかあればOK）
            SpotPartsAlignmentEmergencyLightingPanel emrglight_ui = emergencyLightingPanel;
            // Whether the emergency panel is among the children tells the current state, so a call
            // asking for the state already in place returns at once and repeated SetComboBox runs
            // do not move controls.
            if (Controls.Contains(emrglight_ui) == toEmergencyLightingPanel)
            {
                GC.KeepAlive(this);
                return;
            }

            // Layout is suspended while children move and resumed with one PerformLayout at the
            // end, so the panel is laid out once per swap.
            SuspendLayout();

            // 移動できる要素を保存
            if (toEmergencyLightingPanel)
            {
                // The kind picker and subscript panel move into the emergency panel. Adding a
                // control to another parent's collection removes it from this panel's collection,
                // so neither is copied to backupControls.
                emergencyLightingPanel.Controls.Add(flatComboBox);
                emergencyLightingPanel.Controls.Add(panelSubscript);
                backupControls.Clear();
                // Children are copied first and removed in a second loop, because removing while
                // enumerating Controls would change the collection under the loop.
                foreach (Control control in Controls)
                {
                    backupControls.Add(control);
                }
                foreach (Control control in backupControls)
                {
                    Controls.Remove(control);
                }

                Controls.Add(emrglight_ui);
                // Docked to fill, the emergency panel takes the whole area the removed controls
                // used.
                emergencyLightingPanel.Dock = DockStyle.Fill;
            }
            // 元に戻す
            else
            {
                // Restoring reverses the move: the picker and subscript panel come back from the
                // emergency panel, that panel is removed, the saved controls are re-added and the
                // backup is emptied.
                Controls.Add(flatComboBox);
                Controls.Add(panelSubscript);
                Controls.Remove(emrglight_ui);
                foreach (Control control in backupControls)
                {
                    Controls.Add(control);
                }
                backupControls.Clear();
            }

            ResumeLayout(false);
            PerformLayout();
        }

        //!< スポットパーツ配置メニューから項目を削除する
        private void RemoveItemOnFlatComboBox(int index)
        {
            // Out-of-range indexes, negative ones included, do nothing.
            if (index < 0 || index >= flatComboBox.Items.Count)
            {
                GC.KeepAlive(this);
                return;
            }

            // Items and ItemImageKeyArray are parallel, and SpotType maps a selected index into
            // the key array, so the same index is removed from both. The key array is copied into
            // a list because it is replaced as a whole rather than edited.
            string[] keys = new string[flatComboBox.ItemImageKeyArray.Length];
            flatComboBox.ItemImageKeyArray.CopyTo(keys, 0);
            List<string> list = new List<string>(keys);

            flatComboBox.Items.RemoveAt(index);
            list.RemoveAt(index);
            flatComboBox.ItemImageKeyArray = list.ToArray();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// SpotTypeChanged reports a kind-picker change and CalcClicked the calc button, both with
        /// this panel as sender; PanelChanged reports other option edits and may carry the
        /// emergency panel as sender when forwarded.
        /// </summary>
        public event EventHandler PanelChanged;
        public event EventHandler SpotTypeChanged;
        public event EventHandler CalcClicked;

        /// <summary>
        /// Each getter's second argument is the default used when no value is stored, so a first
        /// run shows counts 2, 2 and 3, pitches of 1500, a radius of 2300 and sprinkler pitches of
        /// 3200.
        /// </summary>
        public virtual void AcquireParameters()
        {
            //配置方法
            StartType = startType;
            // Kind and start style come from the static fields, not from Application.Parameters.
            SpotType = spotType;

            string key;

            key = "CmdPanel.General.SpotPartsAlignmentPanel.Equalizing";
            Equalizing = Application.Parameters.GetBoolean(key, false);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.CountW";
            CountW = Application.Parameters.GetInt32(key, 2);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.CountH";
            CountH = Application.Parameters.GetInt32(key, 2);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.CountL";
            CountL = Application.Parameters.GetInt32(key, 3);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.PitchW";
            PitchW = Application.Parameters.GetDouble(key, 1500.0);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.PitchH";
            PitchH = Application.Parameters.GetDouble(key, 1500.0);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.PitchL";
            PitchL = Application.Parameters.GetDouble(key, 1500.0);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.ShowSprayWaterCircle";
            ShowSprayWaterCircle = Application.Parameters.GetBoolean(key, true);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprinklerInsideAreaOnly";
            SprinklerInsideAreaOnly = Application.Parameters.GetBoolean(key, true);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprayWaterCircleRadius";
            SprayWaterCircleRadius = Application.Parameters.GetInt32(key, 2300);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprinklerPitchW";
            SprinklerPitchW = Application.Parameters.GetInt32(key, 3200);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprinklerPitchH";
            SprinklerPitchH = Application.Parameters.GetInt32(key, 3200);

            // 避難誘導灯設定 20191001 ph3
            emergencyLightingPanel.AcquireParameters();

            // Layout runs last, after the emergency panel has loaded its own settings, so
            // visibility matches all restored values.
            SetComboBox();
        }

        /// <summary>
        /// Mirror of AcquireParameters: writes every value back under the same keys and stores the
        /// kind in the static for the current mode, so a later AcquireParameters or
        /// SetSprinklerSetting restores it.
        /// </summary>
        public virtual void UpdateParameters()
        {
            // 避難誘導灯設定 20191001 ph3
            emergencyLightingPanel.UpdateParameters();

            string key;

            key = "CmdPanel.General.SpotPartsAlignmentPanel.Equalizing";
            Application.Parameters.set_Boolean(key, Equalizing);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.CountW";
            Application.Parameters.set_Int32(key, CountW);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.CountH";
            Application.Parameters.set_Int32(key, CountH);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.CountL";
            Application.Parameters.set_Int32(key, CountL);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.PitchW";
            Application.Parameters.set_Double(key, PitchW);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.PitchH";
            Application.Parameters.set_Double(key, PitchH);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.PitchL";
            Application.Parameters.set_Double(key, PitchL);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.ShowSprayWaterCircle";
            Application.Parameters.set_Boolean(key, ShowSprayWaterCircle);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprinklerInsideAreaOnly";
            Application.Parameters.set_Boolean(key, SprinklerInsideAreaOnly);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprayWaterCircleRadius";
            Application.Parameters.set_Int32(key, SprayWaterCircleRadius);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprinklerPitchW";
            Application.Parameters.set_Int32(key, SprinklerPitchW);

            key = "CmdPanel.General.SpotPartsAlignmentPanel.SprinklerPitchH";
            Application.Parameters.set_Int32(key, SprinklerPitchH);
            //配置方法
            if (isSprinklerMode)
            {
                spotTypeSprinkler = SpotType;
            }
            else
            {
                spotType = SpotType;
            }

            // The start style is stored in one static shared by both modes.
            startType = StartType;
        }

        /// <summary>
        /// Registers the value boxes for Enter-key focus moves in three groups: W and H counts in
        /// 0, W and H pitches in 1 and the rest in 2. The emergency panel then adds its own
        /// controls to the same list.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(valueBoxW, 0);
            list.Add(valueBoxH, 0);
            list.Add(valueBoxPitchW, 1);
            list.Add(valueBoxPitchH, 1);
            list.Add(valueBoxSprayWaterCircleRadius, 2);
            list.Add(valueBoxSprinklerPitchW, 2);
            list.Add(valueBoxSprinklerPitchH, 2);
            list.Add(valueBoxL, 2);
            list.Add(valueBoxPitchL, 2);

            // 避難誘導灯設定移動防止処理 20191001 ph3
            emergencyLightingPanel.MoveFocusByEnterKey(list);

            GC.KeepAlive(this);
        }

        //! @brief 「四角形指定」の使用を設定
        public void EnabledSpotTypesRange(bool set)
        {
            // Passing true changes nothing, so this method does not restore a range item once it
            // has been removed.
            if (set)
            {
                return;
            }

            // Moves a saved range kind to OnPoint, so a later AcquireParameters does not ask for a
            // kind the picker no longer lists.
            if (spotType == SpotTypes.OnRange || spotType == SpotTypes.OnRangeOver)
            {
                spotType = SpotTypes.OnPoint;
            }

            // Only the first OnRange item is removed.
            for (int i = 0; i < flatComboBox.Items.Count; i++)
            {
                if (StringConvert.ToEnum<SpotTypes>(flatComboBox.ItemImageKeyArray[i]) == SpotTypes.OnRange)
                {
                    RemoveItemOnFlatComboBox(i);
                    break;
                }
            }
        }

        public void SetSprinklerSetting()
        {
            // Puts the panel into sprinkler mode for the rest of its life. It moves the over-line
            // and equal-spacing checks into the spray-circle column, hides the W and H boxes,
            // replaces the picker items, fills the sprinkler lists and lays out again.
            isSprinklerMode = true;
            // コントロールの配置を変える
            int upbarWidth = (int)(Calc.Round(Application.DpiHelper.ToDevice(44.0), 0));
            // Over-line goes to the top row and equal spacing to the third row of that column;
            // upbarWidth is the same DPI-scaled 44 used in the constructor.
            checkBoxOverLine.Location = checkBoxShowSprayWaterCircle.Location;
            checkBoxOverLine.Top = 0;
            checkBoxEqualizing.Location = checkBoxShowSprayWaterCircle.Location;
            checkBoxEqualizing.Top = upbarWidth;

            valueBoxW.Visible = false;
            valueBoxH.Visible = false;
            valueBoxPitchW.Visible = false;
            valueBoxPitchH.Visible = false;

            // 散水栓の水の到達円は常に表示
            checkBoxShowSprayWaterCircle.Visible = true;
            valueBoxSprayWaterCircleRadius.Visible = true;

            // Display texts, image keys and icons are replaced together. The keys must stay in the
            // same order as the texts, because SpotType maps a selected index to a key.
            flatComboBox.Items.Clear();
            flatComboBox.ItemArray = new string[]
            {
                "連続配置",
                "一直線上に配置",
                "矩形指定",
                "多角形(座標指定)",
                "多角形(要素選択)"
            };

            flatComboBox.ItemImageKeyArray = new[]
            {
                "OnPoint",
                "OnLine",
                "InRangeRectangle",
                "InRangePolygonSelectPoint",
                "InRangePolygonSelectEntity"
            };

            flatComboBox.ImageList = Application.SmallImages.CreateImageList(16, 16, new[]
            {
                "OnPoint",
                "OnLine",
                "InRangeRectangle",
                "InRangePolygonSelectPoint",
                "InRangePolygonSelectEntity"
            });

            // Pitch choices run 600, 800, … 4600, 21 numbers, and are followed by the 最適値 entry
            // that the ValueChanged handlers turn into a computed pitch.
            for (int i = 600; i <= 4600; i += 200)
            {
                valueBoxSprinklerPitchW.Items.Add(i);
                valueBoxSprinklerPitchH.Items.Add(i);
            }

            valueBoxSprinklerPitchW.Items.Add("最適値");
            valueBoxSprinklerPitchH.Items.Add("最適値");

            //　到達円有効半径の値をセットする
            string key = "SprayWaterCircleRadius";
            // The radius list is filled only when a value list named SprayWaterCircleRadius
            // exists; otherwise the radius box has no suggestions.
            ValueList valueList = Application.ValueLists[key];
            if (valueList != null)
                valueBoxSprayWaterCircleRadius.Items.AddRange(valueList.GetValueArray());

            checkBoxEqualizing.TabIndex = 8;
            // The saved sprinkler kind is applied through the SpotType setter, so a kind missing
            // from the new list selects the first item.
            SpotType = spotTypeSprinkler;
            SetComboBox();
        }

        //!< 添字文字パネルの可視状態を取得 20191001 ph3
        public bool GetSymbolSubscriptVisible()
        {
            bool ret = panelSubscript.Visible;
            GC.KeepAlive(this);
            return ret;
        }

        //!< 添字文字パネルの有効状態を取得 20191001 ph3
        public bool GetSymbolSubscriptEnable()
        {
            // Returns the flag remembered by SetSymbolSubscriptEnable, which covers the text box
            // and drop button but not the edit button.
            return symbolSubscriptEnable;
        }

        //!< 添字文字パネルの編集可能状態を取得 20191001 ph3
        public bool GetSymbolSubscriptEditable()
        {
            bool ret = panelSubscript.Enabled;
            GC.KeepAlive(this);
            return ret;
        }

        //!< 添字文字パネルの可視状態を設定 20191001 ph3
        public void SetSymbolSubscriptVisible(bool visible)
        {
            panelSubscript.Visible = visible;
            GC.KeepAlive(this);
        }

        //!< 添字文字パネルの有効状態を設定 20191001 ph3
        public void SetSymbolSubscriptEnable(bool enable)
        {
            // Only the text box and history drop button are switched, so the edit button stays
            // usable and can add rows again; SetSymbolSubscriptEditable switches the whole
            // subscript panel instead.
            valueBoxSymbolSubscript.Enabled = enable;
            subscriptDropButton.Enabled = enable;
            symbolSubscriptEnable = enable;
        }

        //!< 添字文字パネルの編集可能状態を設定 20191001 ph3
        public void SetSymbolSubscriptEditable(bool editable)
        {
            panelSubscript.Enabled = editable;
            GC.KeepAlive(this);
        }

        //!< 添字文字リストを設定（テキスト配置点置き換え） 20191001 ph3
        public void SetSubscriptList(List<string> textList, List<Text> prmList)
        {
            List<Tuple<string, Text>> list = new List<Tuple<string, Text>>();

            // The backup is a new list copied before padding, so it keeps the caller's placements
            // without the null fillers.
            subscriptBackupList = new List<Text>();
            subscriptBackupList.AddRange(prmList);

            // プリミティブ数がテキスト数に足りない場合は足りない分をnullで追加する
            int diff = textList.Count - prmList.Count;
            // Pads prmList, the caller's own list, with nulls up to the text count. For example, 3
            // texts and 1 placement give diff 2, and the do-while adds two nulls, stopping when
            // --diff reaches 0.
            if (diff > 0)
            {
                do
                {
                    prmList.Add(null);
                }
                while (--diff > 0);
            }

            // 多い分は切り捨てられる感じ
            for (int i = 0; i < textList.Count; i++)
            {
                // Pairs by index over the texts only, so placements beyond the text count are
                // dropped; for example, 2 texts and 4 placements keep the first two placements.
                Tuple<string, Text> tuple = new Tuple<string, Text>(textList[i], prmList[i]);
                list.Add(tuple);
            }

            // The list is replaced, not refilled, so a list the SubscriptList getter handed out
            // before this call no longer reflects the panel.
            subscriptList = list;
        }

        //!< パーツシンボルに添字文字を追加 20191001 ph3
        public void AddSubscriptToFacilityEntity(FacilityEntity fEntity, Viewport viewport)
        {
            // A null list means no subscripts were set, so nothing is added.
            List<Tuple<string, Text>> subscriptl = subscriptList;
            if (subscriptl == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The first pass adds each subscript that has a placement at that placement, in list
            // order.
            for (int i = 0; i < subscriptList.Count; i++)
            {
                string text = subscriptList[i].Item1;
                Text pos = subscriptList[i].Item2;
                if (pos != null)
                {
                    fEntity.AddSymbolSubScript(text, pos);
                }
            }

            // posがnullな要素は最後に置いたりする
            for (int i = 0; i < subscriptList.Count; i++)
            {
                // The second pass adds the unplaced subscripts through the viewport overload after
                // all placed ones; for example, entries A at p, B with null and C at q are added
                // as A, C, then B.
                string text = subscriptList[i].Item1;
                if (subscriptList[i].Item2 == null)
                {
                    fEntity.AddSymbolSubScript(text, viewport);
                }
            }
        }

        //!< 計算ボタンを可視化&パネルサイズ調整
        public void ShowCalcButtun()
        {
            // Widens the panel by the button's width only while the subscript text box is visible,
            // then shows the button through SetComboBox, which still hides it for kinds other than
            // the range kinds.
            if (valueBoxSymbolSubscript.Visible)
            {
                int bw = flatButtonCalc.Width;
                this.Width += bw;
            }
            calcButtonVisible = true; 
            SetComboBox();
        }

        //!< スポットパーツ配置メニューから避難誘導灯を取り除く（独立コンポーネントじゃないので強引に削除してるけど見栄えに変化はなし）
        public void RemoveEmergencyLightingMenu()
        {
            for (int i = 0; i < flatComboBox.Items.Count; ++i)
            {
                // Removes both emergency kinds wherever they are. i-- re-checks the same index
                // because removal shifts the next item into it, so adjacent items at 3 and 4 are
                // both removed.
                SpotTypes spot = StringConvert.ToEnum<SpotTypes>(flatComboBox.ItemImageKeyArray[i]);
                if (spot == SpotTypes.EmergencyIllumination || spot == SpotTypes.EmergencyIlluminations)
                {
                    RemoveItemOnFlatComboBox(i);
                    i--;
                }
            }
        }

        //!< フラットコンボボックスのアイテム選択変更時の操作
        private void flatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Layout is refreshed before SpotTypeChanged, so listeners read the new kind with the
            // controls already arranged for it.
            SetComboBox();

            if (SpotTypeChanged != null)
            {
                SpotTypeChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 避難範囲線チェックボックスのチェック状態変更時の操作
        private void checkBoxOverLine_SCheckedChanged(object sender, EventArgs e)
        {
            // The over-line check changes the derived kind, so the layout is rerun, but the event
            // raised is PanelChanged, not SpotTypeChanged.
            SetComboBox();

            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 間隔指定・個数指定コンボボックスのアイテム選択変更時の操作
        private void flatComboBoxInsertStyle_SelectedChanged(object sender, EventArgs e)
        {
            // A start-style change swaps the count and pitch boxes, so the layout is rerun before
            // PanelChanged.
            SetComboBox();

            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 等間隔チェックボックスのチェック状態変更時の操作
        private void checkBoxEqualizing_CheckedChanged(object sender, EventArgs e)
        {
            // Plain value edits only notify the host; unlike the pickers and the over-line check,
            // they do not rerun the layout.
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 設置数(L)テキストボックスの値変更時の操作
        private void valueBoxL_ValueChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 設置数(W)テキストボックスの値変更時の操作
        private void valueBoxW_ValueChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 設置数(H)テキストボックスの値変更時の操作
        private void valueBoxH_ValueChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 設置間隔(L)テキストボックスの値変更時の操作
        private void valueBoxPitchL_ValueChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 設置間隔(W)テキストボックスの値変更時の操作
        private void valueBoxPitchW_ValueChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 設置間隔(H)テキストボックスの値変更時の操作
        private void valueBoxPitchH_ValueChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 水の到達する半径のテキストボックス値変更時の操作
        private void valueBoxSprayWaterCircleRadius_ValueChanged(object sender, EventArgs e)
        {
            // The radius feeds CalcSuitableSprinklerPitchValue, but changing it only notifies and
            // does not recompute the sprinkler pitches.
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 水の到達円を表示するチェックボックスのチェック状態変更時の操作
        private void checkBoxShowSprayWaterCircle_CheckedChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 散水栓の設置間隔（横）テキストボックス値変更時の操作
        private void valueBoxSprinklerPitchW_ValueChanged(object sender, EventArgs e)
        {
            // Picking the 最適値 entry is not reported as a change. Instead, the box receives a
            // computed number after this handler returns rather than inside the box's own
            // ValueChanged.
            string key = "最適値";
            if (valueBoxSprinklerPitchW.Value == key)
            {
                // Queued through BeginInvoke, the call runs after this handler and the box's own
                // change have finished, and writes a number computed from the current height pitch
                // and the radius.
                this.BeginInvoke(new InvokeDelegate(SetSuitableSprinklerPitchWValue));
                return;
            }

            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 散水栓の設置間隔（縦）テキストボックス値変更時の操作
        private void valueBoxSprinklerPitchH_ValueChanged(object sender, EventArgs e)
        {
            // Same as the width handler, with the height computed from the current width pitch.
            string key = "最適値";
            if (valueBoxSprinklerPitchH.Value == key)
            {
                this.BeginInvoke(new InvokeDelegate(SetSuitableSprinklerPitchHValue));
                return;
            }

            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 通路感知起点選択（直線黒＋赤）チェックボックスのチェック状態変更時の操作
        private void radioButtonSelectPoint_CheckedChanged(object sender, EventArgs e)
        {
            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< 文字入力欄の値変更時の操作 20191001 ph3
        private void valueBoxSymbolSubscript_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the first pair's text equal to the box text; Tuple is immutable, so a new pair
            // with the old placement replaces it. With a null or empty list, only PanelChanged is
            // raised.
            if (subscriptList != null && subscriptList.Count >= 1)
            {
                string text = valueBoxSymbolSubscript.Text;
                Text prm = subscriptList[0].Item2;
                Tuple<string, Text> packedList = new Tuple<string, Text>(text, prm);
                subscriptList[0] = packedList;
            }

            if (PanelChanged != null)
            {
                PanelChanged(this, e);
            }

            GC.KeepAlive(this);
        }

        //!< ドロップボタンの操作 20191001 ph3
        private void subscriptDropButton_Click(object sender, EventArgs e)
        {
            // Opens a history drop-down below the subscript box: its bounds come from the box area
            // converted to screen coordinates and fitted to the form size by GetDropDownBounds.
            // Show with an owner displays it without blocking this panel.
            StringCollection stringCollection = new StringCollection();
            DropDownFormPinList form = new DropDownFormPinList("Cmd.DesignSymbolSubscript.Text.History", stringCollection);
            Size FormSize = form.Size;
            Rectangle VBBounds = valueBoxSymbolSubscript.BoxBounds;
            Rectangle TextBoundsAbsubte = valueBoxSymbolSubscript.RectangleToScreen(VBBounds);
            Rectangle DropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(TextBoundsAbsubte, FormSize);

            form.Bounds = DropDownBounds;
            // The choice comes back through subscriptDropButtonClosed when the form closes.
            form.Closed += subscriptDropButtonClosed;
            form.Show(this);
        }

        //!< ドロップボタンを閉じた時のイベント処理 20191001 ph3
        private void subscriptDropButtonClosed(string text, List<bool> checkes)
        {
            // A null or empty choice leaves the text unchanged; any other text is written through
            // SymbolSubscriptText into the text box.
            if (string.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return;
            }

            SymbolSubscriptText = text;
        }

        //!< パーツシンボルの編集ボタン 20191001 ph3
        private void subscriptEditButton_Click(object sender, EventArgs e)
        {
            // The dialog gets the live SubscriptList and the backup list and opens at the same
            // drop-down position as the history form. It reports back through three events:
            // first-row text, row count and the whole list.
            SpotPartsAlignmentSubscriptSettingDialog form =
                new SpotPartsAlignmentSubscriptSettingDialog(SubscriptList, SubscriptBackupList);

            Size FormSize = form.Size;
            Rectangle VBBounds = valueBoxSymbolSubscript.BoxBounds;
            Rectangle TextBoundsAbsubte = valueBoxSymbolSubscript.RectangleToScreen(VBBounds);
            Rectangle DropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(TextBoundsAbsubte, FormSize);
            form.Bounds = DropDownBounds;

            form.FirstRowChanged += valueBoxSymbolSubscript_SymbolSubscriptFirstRowChanged;
            form.RowsCountChanged += valueBoxSymbolSubscript_SymbolSubscriptRowsCountChanged;
            form.SubscriptChanged += valueBoxSymbolSubscript_SymbolSubscriptSubscriptChanged;
            form.Show(this);
        }

        //!< パーツシンボルの編集ボタンの設定変更処理イベント（配置） 20191001 ph3
        private void valueBoxSymbolSubscript_SymbolSubscriptSubscriptChanged(object sender, EventArgs e)
        {
            // Takes the dialog's list into the panel through the in-place SubscriptList setter,
            // then forwards the event with the dialog as sender.
            SpotPartsAlignmentSubscriptSettingDialog form = sender as SpotPartsAlignmentSubscriptSettingDialog;
            if (form != null)
            {
                SubscriptList = form.SubscriptList;
            }

            if (SubscriptDialogChanged != null)
            {
                SubscriptDialogChanged(sender, e);
            }

            GC.KeepAlive(this);
        }

        //!< パーツシンボルの編集ボタンの設定変更処理イベント（フォーム更新） 20191001 ph3
        private void valueBoxSymbolSubscript_SymbolSubscriptFirstRowChanged(object sender, EventArgs e)
        {
            // The dialog passes the first row's text as sender; anything that is not a string
            // becomes null through as.
            SymbolSubscriptText = sender as string;
        }

        //!< パーツシンボルの編集ボタンの設定変更処理イベント（リスト数） 20191001 ph3
        private void valueBoxSymbolSubscript_SymbolSubscriptRowsCountChanged(object sender, EventArgs e)
        {
            // The dialog passes the row count as a boxed int in sender.
            int rowsCount = (int)sender;

            // With at least one row, the text box and drop button are enabled; with none, they are
            // disabled and the text is cleared.
            if (rowsCount >= 1)
            {
                SetSymbolSubscriptEnable(true);
            }
            else
            {
                SetSymbolSubscriptEnable(false);
                SymbolSubscriptText = "";
            }
        }

        //!< 計算ボタンが押されたときの処理
        private void flatButtonCalc_ButtonClick(object sender, EventArgs e)
        {
            // Raised with this panel as sender and null event args.
            CalcClicked?.Invoke(this, null);
        }

        //!< 散水栓：指定値と到達円の半径から最適な間隔を算出する
        private int CalcSuitableSprinklerPitchValue(int pitch)
        {
            // Returns 0 for a non-positive pitch or radius and for a pitch wider than the circle
            // diameter, which are the cases where the root below has no real value.
            if (pitch <= 0 || SprayWaterCircleRadius <= 0 || SprayWaterCircleRadius * 2 < pitch)
            {
                return 0;
            }
            
            // Computes the other pitch so that W² + H² = (2r)², so the cell diagonal equals the
            // spray diameter, rounded down to whole units. For example, radius 2300 and pitch 3200
            // give sqrt(21160000 − 10240000) = 3304.5…, so 3304, while pitch 4600 gives 0. The
            // products use int arithmetic, so 4r² fits only while the radius is at most 23170.
            int value = (int)Calc.RoundDown(System.Math.Sqrt((SprayWaterCircleRadius * SprayWaterCircleRadius * 2 * 2) - (pitch * pitch)), 0);
            GC.KeepAlive(this);
            return value;
        }

        //!< 散水栓の配置間隔（横）が最適値になった際
        private void SetSuitableSprinklerPitchWValue()
        {
            // Width from the height pitch; with radius 2300 and height 3200, the width becomes
            // 3304.
            SprinklerPitchW = CalcSuitableSprinklerPitchValue(SprinklerPitchH);
        }

        //!< 散水栓の配置間隔（縦）が最適値になった際
        private void SetSuitableSprinklerPitchHValue()
        {
            // Height from the width pitch, using the same formula with the axes swapped.
            SprinklerPitchH = CalcSuitableSprinklerPitchValue(SprinklerPitchW);
        }

        //!< 避難誘導灯設定のパネルチェック状態が変更された際のイベント転送用 20191001 ph3 
        private void SpotPartsAlignmentEmergencyLightingPanel_CheckedChanged(object sender, EventArgs e)
        {
            // Forwards with the emergency panel's original sender, so a PanelChanged sender can be
            // either panel.
            PanelChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Disposes the component container on the managed path. base.Dispose sits in finally, so
        /// the control itself is disposed even if the container throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only the base class is called, and no managed objects are
                // touched.
                base.Dispose(false);
            }
        }

    }
}
