/*
 * Builds the piping, duct and cable creation panel: the constructor shapes one designer layout for
 * the given material mode and drawing mode. It takes the designer X of wiringMaterialValueBox as a
 * base unit and derives the panel width and a series of left shifts from it. It then records some
 * positions in keep fields, sets tooltips, shows or hides controls per mode, and fills two combo
 * boxes from application value lists. Order matters throughout, because many steps read locations
 * that earlier steps have already moved. In line-drawing mode, a pipe/duct selector is placed at
 * the origin and every other control is pushed right.
 */
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Commands.Facility;
using ValleLia.Commands.Fabricate;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管、ダクト、ケーブル
    /// </summary>
    public partial class PipingCreatePanel : UserControl, ICommandChildPanel, ValleLia.Forms.IMoveFocusByEnterKey
    {
        /// <summary>
        /// パネルの生成（ケーブル、冷媒配管は指定不要)
        /// </summary>
        public PipingCreatePanel(int materialMode, int drawingMode, bool planMode, ArticleMarkSetting articleMarkSetting)
        {
            // The controls exist only after InitializeComponent, and every step below reads their
            // designer locations and sizes.
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // The designer X of the wiring material box is the unit for the panel width and for
            // every left shift that follows. It is read before that box is moved.
            int size1Offset = this.wiringMaterialValueBox.Location.X;
            // size2Offset stays zero except for EL drawing of cable through wire hanger materials.
            // It is the extra width added to four controls further down.
            int size2Offset = 0;
            if (drawingMode == (int)DrawingMode.MODE_PLAN)
            {
                if (materialMode == (int)MaterialModes.MODE_CABLE)
                {
                    // Integer division truncates each part separately. For a base of 240, the
                    // width is 30 + 60 + 240 = 330.
                    this.Width = (size1Offset / 8) + (size1Offset / 4) + size1Offset;
                }
                else
                {
                    // size2Offset is still zero here, so the width equals the base unit.
                    this.Width = size1Offset + size2Offset;
                }
            }
            else
            {
                // The range test relies on the integer order of MaterialModes, so every material
                // numbered between MODE_CABLE and MODE_EL_WIRE_HANGER qualifies.
                if (drawingMode == (int)DrawingMode.MODE_EL && materialMode >= (int)MaterialModes.MODE_CABLE && materialMode <= (int)MaterialModes.MODE_EL_WIRE_HANGER)
                {
                    // For a base of 240, this gives 40 extra pixels of combo width.
                    size2Offset = size1Offset / 6;
                }
                this.Width = size2Offset + size1Offset;
            }

            {
                // The four blocks starting here keep each EL beam control's own X and give it the
                // Y of sideCoverVectorComboBox, putting all four on that row.
                Point location = this.sideCoverVectorComboBox.Location;
                location.X = labelElBeamDisplayLevel.Location.X;
                this.labelElBeamDisplayLevel.Location = location;
            }
            {
                Point location = this.sideCoverVectorComboBox.Location;
                location.X = buttonElBeamNormal.Location.X;
                this.buttonElBeamNormal.Location = location;
            }
            {
                Point location = this.sideCoverVectorComboBox.Location;
                location.X = buttonElBeamSimple.Location.X;
                this.buttonElBeamSimple.Location = location;
            }
            {
                Point location = this.sideCoverVectorComboBox.Location;
                location.X = buttonElBeamMoreSimple.Location.X;
                this.buttonElBeamMoreSimple.Location = location;
            }
            {
                // This block must run before the next one. rackBothSidescheckBox takes the Y that
                // reverseVerticalVectorCheckBox has now; if the blocks were swapped, it would get
                // the side cover row instead.
                Point location = this.reverseVerticalVectorCheckBox.Location;
                location.X = this.rackBothSidescheckBox.Location.X;
                this.rackBothSidescheckBox.Location = location;
            }
            {
                Point location = this.sideCoverVectorComboBox.Location;
                location.X = this.reverseVerticalVectorCheckBox.Location.X;
                this.reverseVerticalVectorCheckBox.Location = location;
            }

            {
                // Subtracting its own X moves the wiring material box to X zero. The configure
                // button is shifted by the same amount so the gap between them is kept.
                Point location = this.wiringMaterialValueBox.Location;
                location.X = this.wiringMaterialValueBox.Location.X - size1Offset;
                this.wiringMaterialValueBox.Location = location;
            }
            {
                Point location = this.wiringMaterialConfigureButton.Location;
                location.X = this.wiringMaterialConfigureButton.Location.X - size1Offset;
                this.wiringMaterialConfigureButton.Location = location;
            }

            // A second group of controls is shifted left by twice the base unit.
            int size3Offset = size1Offset * 2;

            {
                Point location = this.sizeCheckBox.Location;
                location.X = this.sizeCheckBox.Location.X - size3Offset;
                this.sizeCheckBox.Location = location;
            }
            {
                Point location = this.sizeRefrigerantPipeComboBox.Location;
                location.X = this.sizeRefrigerantPipeComboBox.Location.X - size3Offset;
                this.sizeRefrigerantPipeComboBox.Location = location;
            }
            {
                // The button takes its Y from the size combo just moved, whose Y was unchanged,
                // and its X from its own position less the offset.
                Point location = this.sizeRefrigerantPipeComboBox.Location;
                location.X = this.refrigerantPipeSizeflatButton.Location.X - size3Offset;
                this.refrigerantPipeSizeflatButton.Location = location;
            }
            {
                Point location = this.comboBoxWithHeadlinePlanSubset.Location;
                location.X = this.comboBoxWithHeadlinePlanSubset.Location.X - size3Offset;
                this.comboBoxWithHeadlinePlanSubset.Location = location;
            }
            {
                Point location = this.buttonAlignmentF3.Location;
                location.X = this.buttonAlignmentF3.Location.X - size3Offset;
                this.buttonAlignmentF3.Location = location;
            }
            {
                Point location = this.buttonAlignmentF1.Location;
                location.X = this.buttonAlignmentF1.Location.X - size3Offset;
                this.buttonAlignmentF1.Location = location;
            }
            {
                Point location = this.buttonAlignmentF0.Location;
                location.X = this.buttonAlignmentF0.Location.X - size3Offset;
                this.buttonAlignmentF0.Location = location;
            }
            {
                Point location = this.checkBoxPurposeMark.Location;
                location.X = this.checkBoxPurposeMark.Location.X - size3Offset;
                this.checkBoxPurposeMark.Location = location;
            }
            {
                // checkBoxT16 is put on the row of checkBoxPurposeMark and shifted left like the
                // others.
                Point location = this.checkBoxPurposeMark.Location;
                location.X = this.checkBoxT16.Location.X - size3Offset;
                this.checkBoxT16.Location = location;
            }
            // A third group is shifted left by three times the base unit. It includes the EL beam
            // controls, which only had their Y changed above.
            int size4Offset = size1Offset * 3;

            {
                Point location = this.labelElBeamDisplayLevel.Location;
                location.X = this.labelElBeamDisplayLevel.Location.X - size4Offset;
                this.labelElBeamDisplayLevel.Location = location;
            }
            {
                Point location = this.buttonElBeamNormal.Location;
                location.X = this.buttonElBeamNormal.Location.X - size4Offset;
                this.buttonElBeamNormal.Location = location;
            }
            {
                Point location = this.buttonElBeamSimple.Location;
                location.X = this.buttonElBeamSimple.Location.X - size4Offset;
                this.buttonElBeamSimple.Location = location;
            }
            {
                Point location = this.buttonElBeamMoreSimple.Location;
                location.X = this.buttonElBeamMoreSimple.Location.X - size4Offset;
                this.buttonElBeamMoreSimple.Location = location;
            }
            {
                Point location = this.reverseVerticalVectorCheckBox.Location;
                location.X = this.reverseVerticalVectorCheckBox.Location.X - size4Offset;
                this.reverseVerticalVectorCheckBox.Location = location;
            }
            {
                Point location = this.rackBothSidescheckBox.Location;
                location.X = this.rackBothSidescheckBox.Location.X - size4Offset;
                this.rackBothSidescheckBox.Location = location;
            }
            {
                Point location = this.busductSettingButton.Location;
                location.X = this.busductSettingButton.Location.X - size4Offset;
                this.busductSettingButton.Location = location;
            }
            {
                Point location = this.sideCoverVectorComboBox.Location;
                location.X = this.sideCoverVectorComboBox.Location.X - size4Offset;
                this.sideCoverVectorComboBox.Location = location;
            }
            {
                Point location = this.whChangeButton.Location;
                location.X = this.whChangeButton.Location.X - size4Offset;
                this.whChangeButton.Location = location;
            }

            {
                // The next four blocks widen controls by size2Offset and move whSelectButton right
                // by the same amount. When the offset is zero, they change nothing.
                int width = this.partsSubSetComboBox.Width + size2Offset;
                this.partsSubSetComboBox.Width = width;
            }
            {
                int width = this.sideCoverVectorComboBox.Width + size2Offset;
                this.sideCoverVectorComboBox.Width = width;
            }
            {
                int width = this.wiringMaterialValueBox.Width + size2Offset;
                this.wiringMaterialValueBox.Width = width;
            }
            {
                int width = this.sizeBusductComboBox.Width + size2Offset;
                this.sizeBusductComboBox.Width = width;
            }
            {
                Point location = this.whSelectButton.Location;
                location.X += size2Offset;
                this.whSelectButton.Location = location;
            }

            // These values are captured after the generic shifts but before the mode-specific
            // steps below resize and move partsSubSetComboBox, partsSubSetLabel, labelCable and
            // spoitButton.
            this.keepPartsSubSetLabelLocationY = this.partsSubSetLabel.Location.Y;
            this.keepPartsSubSetComboBoxLocationY = this.partsSubSetComboBox.Location.Y;
            this.keepPartsSubSetComboBoxWidth = this.partsSubSetComboBox.Width;

            this.keepLabelCableLocationX = this.labelCable.Location.X;
            this.keepLabelCableWidth = this.labelCable.Width;
            this.keepSpoitButtonLocationY = this.spoitButton.Location.Y;

            // 作図補助を行うか求められているか
            this.ArticleMarkSetting = articleMarkSetting;

            // 材料と作図方法のコピー
            this.materialMode = materialMode;
            // The stored modes are read later in this constructor, for example by the plan cable
            // branch that tests this.drawingMode.
            this.drawingMode = drawingMode;

            // 平面図ダイアログから呼び出された状態
            this.planMode = (this.materialMode < (int)MaterialModes.MODE_CABLE && planMode);

            // タブが切り替わるとサイズが変動するので、高さにあわせる
            this.Height = this.MinimumSize.Height;
            // The list must exist before UpdateCables is called for cable and rack modes further
            // down.
            this.cables = new System.Collections.Generic.List<System.Tuple<ValleLia.Tools.WiringMaterialInfo, string>>();

            this.Text = "作図方法";
            // When drawing from lines, spoitButton moves to the row of ductulatorButton, keeping
            // its X, and gets a different image and tooltip key.
            if (drawingMode == (int)DrawingMode.FROM_LINES)
            {
                // スポイトがあった場所には作図結果を貼るので、位置を変更
                int buttonHeight = this.ductulatorButton.Location.Y;
                Point p = new Point(this.spoitButton.Location.X, buttonHeight);
                this.spoitButton.Location = p;

                this.spoitButton.ButtonImageKey = "TextDropper";

                // This overload takes a tooltip key, while the call in the else branch passes a
                // title and a text directly.
                ValleLia.Application.ToolTip.Set(this.spoitButton, "PipingCreateFromLines.SpoitSize", 2);
            }
            else
            {
                ValleLia.Application.ToolTip.Set(this.spoitButton, "属性のスポイト", "選択した要素から、材料やサイズなどの属性を取得します。", 2);
            }
            ValleLia.Application.ToolTip.Set(this.partsSubSetConfigureButton, "材料の設定", "材料の追加、変更を行います。", 2);
            ValleLia.Application.ToolTip.Set(this.busductSettingButton, "PipingCreate.BusductSetting", 2);
            ValleLia.Application.ToolTip.Set(this.wiringMaterialConfigureButton, "材料の選択", "材料の追加、変更を行います。", 2);
            ValleLia.Application.ToolTip.Set(this.whSelectButton, "PipingCreate.WHChange_ElBusduct", 2);
            ValleLia.Application.ToolTip.Set(this.flatButtonCableSelect, "ケーブルの追加", "敷設するケーブルの材料を選択します。", 2);

            // flatButtonCableCalc gets a tooltip matching the material: conduit size for cable,
            // rack size for cable rack.
            if (materialMode == (int)MaterialModes.MODE_CABLE)
            {
                ValleLia.Application.ToolTip.Set(this.flatButtonCableCalc, "電線管サイズの計算", "電線管に敷設したケーブルに併せて、管サイズを計算します。", 2);
            }
            else if (materialMode == (int)MaterialModes.MODE_EL_CABLE_RACK)
            {
                ValleLia.Application.ToolTip.Set(this.flatButtonCableCalc, "ケーブルラックサイズの計算", "ケーブルラックに敷設したケーブルに併せて、ラックサイズを計算します。", 2);
            }
            else if (materialMode == (int)MaterialModes.MODE_REFRIGERANT_PIPE)
            {
                ValleLia.Application.ToolTip.Set(this.ductulatorButton, "フローメジャー", "配管のサイズを求めます。", 2);
                ValleLia.Application.ToolTip.Set(this.refrigerantPipeSizeflatButton, "冷媒サイズの設定", "冷媒サイズの追加、変更及び表示方法の設定を行います。", 2);
                // Refrigerant pipes drawn from lines get no flow measurement button.
                if (drawingMode == (int)DrawingMode.FROM_LINES)
                {
                    this.ductulatorButton.Visible = false;
                }
            }
            else if (materialMode == (int)MaterialModes.MODE_DUCT)
            {
                ValleLia.Application.ToolTip.Set(this.ductulatorButton, "ダクチュレーター", "ダクトのサイズを求めます。", 2);
                // Ducts show the W/H change button and never use the third size.
                this.whChangeButton.Visible = true;
                ValleLia.Application.ToolTip.Set(this.whChangeButton, "PipingCreate.WHChange", 2);
                this.size3ComboBox.Visible = false;
                this.size3Label.Visible = false;
                // The three flange buttons and checkBoxT16 appear only for ducts drawn directly.
                // In line-drawing mode, the ductulator button is hidden instead.
                if (drawingMode != (int)DrawingMode.FROM_LINES)
                {
                    this.buttonAlignmentF3.Visible = true;
                    this.buttonAlignmentF1.Visible = true;
                    this.buttonAlignmentF0.Visible = true;
                    ValleLia.Application.ToolTip.Set(this.buttonAlignmentF3, "フランジの表現", "３本表示", 2);
                    ValleLia.Application.ToolTip.Set(this.buttonAlignmentF1, "フランジの表現", "１本表示", 2);
                    ValleLia.Application.ToolTip.Set(this.buttonAlignmentF0, "フランジの表現", "表示しない", 2);
                    this.checkBoxT16.Visible = true;
                }
                else
                {
                    ductulatorButton.Visible = false;
                }
                // planMode can be true only for materials numbered below MODE_CABLE, so this plan
                // subset combo is shown only for those materials.
                if (this.planMode)
                {
                    this.comboBoxWithHeadlinePlanSubset.Visible = true;
                }
            }

            // This covers every material except refrigerant pipe and duct, MODE_PIPING included.
            // Piping therefore also loses the parts subset controls here, then gets the label and
            // combo back in its branch below.
            if (materialMode != (int)MaterialModes.MODE_REFRIGERANT_PIPE && materialMode != (int)MaterialModes.MODE_DUCT)
            {
                ductulatorButton.Visible = false;
                this.whChangeButton.Visible = true;
                ValleLia.Application.ToolTip.Set(this.whChangeButton, "PipingCreate.WHChange_El", 2);
                this.size3ComboBox.Visible = false;
                this.size3Label.Visible = false;

                partsSubSetLabel.Visible = false;
                partsSubSetComboBox.Visible = false;
                partsSubSetConfigureButton.Visible = false;
                this.HideSingleMode();

                if (drawingMode == (int)DrawingMode.MODE_EL)
                {
                    {
                        // The rack cover type combo is placed directly to the right of the
                        // most-simple beam button, on its row.
                        Point p = this.buttonElBeamMoreSimple.Location;
                        p.X = this.buttonElBeamMoreSimple.Location.X + this.buttonElBeamMoreSimple.Width;
                        this.rackCoverTypeComboBox.Location = p;
                    }
                    {
                        // If the value list lookup yields null, the combo is left empty.
                        string key = "RackCoverType";
                        var valueList = ValleLia.Application.ValueLists[key];
                        if (valueList != null)
                        {
                            rackCoverTypeComboBox.Items.AddRange(valueList.ToArray());
                        }
                    }
                }
            }

            if (materialMode == (int)MaterialModes.MODE_CABLE)
            {
                // Cable brings back the parts subset label and combo hidden just above.
                this.partsSubSetLabel.Visible = true;
                this.partsSubSetComboBox.Visible = true;
                this.labelElBeamDisplayLevel.Visible = true;
                this.buttonElBeamNormal.Visible = true;
                this.buttonElBeamSimple.Visible = true;
                this.buttonElBeamMoreSimple.Visible = true;
                ValleLia.Application.ToolTip.Set(this.buttonElBeamNormal, "桁の表現", "２本線", 2);
                ValleLia.Application.ToolTip.Set(this.buttonElBeamSimple, "桁の表現", "１本線", 2);
                ValleLia.Application.ToolTip.Set(this.buttonElBeamMoreSimple, "桁の表現", "なし", 2);

                // X is whChangeButton.Left plus the distance from size2ComboBox's right edge to
                // whChangeButton's right edge. With Left 300, Right 320 and a combo right edge of
                // 310, X is 310, on the size2ComboBox row.
                this.flatButtonCableCalc.Location = new Point(whChangeButton.Left + ((whChangeButton.Right - size2ComboBox.Right)), size2ComboBox.Top);
                if (drawingMode == (int)DrawingMode.MODE_EL)
                {
                    rackCoverTypeComboBox.Visible = true;
                }
            }
            else if (materialMode == (int)MaterialModes.MODE_PIPING)
            {
                this.partsSubSetLabel.Visible = true;
                this.partsSubSetComboBox.Visible = true;
                this.sideCoverVectorComboBox.Location = new Point(this.sideCoverVectorComboBox.Location.X, this.partsSubSetComboBox.Bottom);
            }
            else if (materialMode == (int)MaterialModes.MODE_EL_CABLE_RACK)
            {
                this.partsSubSetLabel.Visible = true;
                this.partsSubSetComboBox.Visible = true;
                // The bracketed difference is zero, so X works out to size2Label.Left, on the
                // size1ComboBox row.
                Point p = new Point(this.size2Label.Left + ((this.size1ComboBox.Right - this.size1ComboBox.Right)), this.size1ComboBox.Top);
                this.flatButtonCableCalc.Location = p;
            }
            else if (materialMode == (int)MaterialModes.MODE_EL_WIRE_HANGER)
            {
                // The wire hanger replaces the first size combo and its label with the wiring
                // material box and its button.
                this.wiringMaterialValueBox.Visible = true;
                this.wiringMaterialConfigureButton.Visible = true;
                this.size1ComboBox.Visible = false;
                this.size1Label.Visible = false;
            }

            if (materialMode == (int)MaterialModes.MODE_CABLE || materialMode == (int)MaterialModes.MODE_EL_CABLE_RACK)
            {
                // ケーブル用の配置を行う
                this.flatButtonCableSelect.Top = this.spoitButton.Top;
                // The cable button and label take the spoit's current row before the spoit moves
                // up to the parts subset row.
                this.labelCable.Top = this.spoitButton.Top;
                this.flatButtonCableSelect.Visible = true;
                this.labelCable.Visible = true;
                this.flatButtonCableCalc.Visible = true;
                this.spoitButton.Top = this.partsSubSetComboBox.Top;

                if (materialMode == (int)MaterialModes.MODE_CABLE)
                {
                    // The combo and its label both move down by the combo height, so they stay
                    // level with each other.
                    this.partsSubSetComboBox.Location = new Point(this.partsSubSetComboBox.Location.X, this.partsSubSetComboBox.Location.Y + this.partsSubSetComboBox.Height);
                    this.partsSubSetLabel.Location = new Point(this.partsSubSetLabel.Location.X, this.partsSubSetLabel.Location.Y + this.partsSubSetComboBox.Height);

                    // The division runs first, so a width of 170 becomes 8 × 12 = 96 rather than
                    // 102. The cable label then starts at the combo's new right edge.
                    this.partsSubSetComboBox.Width = (this.partsSubSetComboBox.Width / 20) * 12;
                    this.labelCable.Location = new Point(this.partsSubSetComboBox.Location.X + this.partsSubSetComboBox.Width, this.labelCable.Location.Y);

                    // The label fills the panel width left of the combo's right edge, less one
                    // cable button width and a 3 device pixel margin.
                    this.labelCable.Width = this.Width - this.partsSubSetComboBox.Right - this.flatButtonCableSelect.Width - ValleLia.Application.DpiHelper.ToDevice(3);
                }
                // UpdateCables runs after the cable label has its final width and the cables list
                // exists.
                this.UpdateCables();
            }

            // 電線管は敷設方法も指定があるので、それを入れるスペースを作る
            if ((drawingMode == (int)DrawingMode.MODE_EL && materialMode > (int)MaterialModes.MODE_CABLE && materialMode <= (int)MaterialModes.MODE_EL_WIRE_HANGER) || materialMode == (int)MaterialModes.MODE_CABLE)
            {
                var wiringMatarialTypes = this.spoitButton.Location;
                var w = this.spoitButton.Width;

                // offsetW moves the spoit so its right edge sits 3 device pixels inside the panel.
                // For a width of 330, button width 24, X 200 and margin 3, offsetW is 103, so the
                // new X is 303 and the right edge is 327.
                var offsetW = this.Width - w - wiringMatarialTypes.X - ValleLia.Application.DpiHelper.ToDevice(3);

                var spoit = this.flatButtonCableSelect.Location;
                var widthButton = this.flatButtonCableSelect.Width;

                // offsetButton right-aligns the cable select button in the same way, using its own
                // width and X.
                var offsetButton = this.Width - widthButton - spoit.X - ValleLia.Application.DpiHelper.ToDevice(3);

                // 右よせ
                {
                    Point location = this.spoitButton.Location;
                    location.X = this.spoitButton.Location.X + offsetW;
                    this.spoitButton.Location = location;
                }
                {
                    Point location = this.flatButtonCableSelect.Location;
                    location.X = this.flatButtonCableSelect.Location.X + offsetButton;
                    this.flatButtonCableSelect.Location = location;
                }
                {
                    // The wiring material configure button is moved by the spoit's offset, not by
                    // one computed from its own width.
                    Point location = this.wiringMaterialConfigureButton.Location;
                    location.X = this.wiringMaterialConfigureButton.Location.X + offsetW;
                    this.wiringMaterialConfigureButton.Location = location;
                }
            }

            if (this.planMode)
            {
                // In plan mode, the parts subset controls give way to sizeCheckBox, and the size
                // controls are laid out in a row starting after it.
                this.partsSubSetLabel.Visible = false;
                this.partsSubSetComboBox.Visible = false;
                this.partsSubSetConfigureButton.Visible = false;

                this.sizeCheckBox.Visible = true;

                this.size1Label.Visible = false;

                // this.sizeCheckBoxは上に表示押さえるけど、コントロールの右端に寄せているせいかはみ出るので、３ピクセル分コントロールの幅を小さくしておく
                // 一応DPI対応
                this.checkBoxT16.Visible = false;
                // ToDevice scales the 3 pixel trim to the current DPI.
                this.size1ComboBox.Width -= (ValleLia.Application.DpiHelper.ToDevice(3));
                this.size2ComboBox.Width -= (ValleLia.Application.DpiHelper.ToDevice(3));
                this.size3ComboBox.Width -= (ValleLia.Application.DpiHelper.ToDevice(3));
                {
                    // Each block in this chain sets a control's X to the previous control's new X
                    // plus its width. They must run in this order, because each reads a position
                    // set just before it.
                    Point location = this.size1ComboBox.Location;
                    location.X = this.sizeCheckBox.Location.X + this.sizeCheckBox.Width;
                    this.size1ComboBox.Location = location;
                }

                {
                    Point location = this.size2Label.Location;
                    location.X = this.size1ComboBox.Location.X + this.size1ComboBox.Width;
                    this.size2Label.Location = location;
                }
                {
                    Point location = this.size2ComboBox.Location;
                    location.X = this.size2Label.Location.X + this.size2Label.Width;
                    this.size2ComboBox.Location = location;
                }
                {
                    Point location = this.size3Label.Location;
                    location.X = this.size2ComboBox.Location.X + this.size2ComboBox.Width;
                    this.size3Label.Location = location;
                }
                {
                    Point location = this.size3ComboBox.Location;
                    location.X = this.size3Label.Location.X + this.size3Label.Width;
                    this.size3ComboBox.Location = location;
                }
                {
                    // whChangeButton is placed at the same X as size3Label, since both follow
                    // size2ComboBox's right edge.
                    Point location = this.whChangeButton.Location;
                    location.X = this.size2ComboBox.Location.X + this.size2ComboBox.Width;
                    this.whChangeButton.Location = location;
                }
                {
                    Point location = this.busductSettingButton.Location;
                    location.X = this.whChangeButton.Location.X + this.whChangeButton.Width;
                    this.busductSettingButton.Location = location;
                }
                if (drawingMode == (int)DrawingMode.MODE_EL)
                {
                    // For EL plan drawing, the purpose mark shifts right by one spoit width, and
                    // the spoit takes the place of the hidden parts subset configure button.
                    this.checkBoxPurposeMark.Visible = true;
                    {
                        Point location = this.checkBoxPurposeMark.Location;
                        location.X = this.checkBoxPurposeMark.Location.X + this.spoitButton.Width;
                        this.checkBoxPurposeMark.Location = location;
                    }

                    this.spoitButton.Location = this.partsSubSetConfigureButton.Location;
                }
            }
            else if (this.drawingMode == (int)DrawingMode.MODE_PLAN && materialMode == (int)MaterialModes.MODE_CABLE)
            {
                {
                    // The rack checkbox's right edge is aligned to the cable select button's right
                    // edge. The reverse checkbox then takes the same X.
                    Point location = this.rackBothSidescheckBox.Location;
                    location.X = this.flatButtonCableSelect.Location.X + (this.flatButtonCableSelect.Width - this.rackBothSidescheckBox.Size.Width);
                    this.rackBothSidescheckBox.Location = location;
                }
                {
                    Point location = this.reverseVerticalVectorCheckBox.Location;
                    location.X = this.rackBothSidescheckBox.Location.X;
                    this.reverseVerticalVectorCheckBox.Location = location;
                }
                {
                    // The spoit is placed left of the checkbox by one cable button width and a 3
                    // device pixel margin, keeping its Y.
                    Point p = new Point(this.rackBothSidescheckBox.Location.X - this.flatButtonCableSelect.Size.Width - ValleLia.Application.DpiHelper.ToDevice(3), this.spoitButton.Location.Y);
                    this.spoitButton.Location = p;
                }
                {
                    // X is spoit X minus button width plus spoit width, so the cable button's
                    // right edge lines up with the spoit's right edge, on the checkbox row.
                    Point p = new Point(this.spoitButton.Location.X - this.flatButtonCableSelect.Width + this.spoitButton.Width, this.rackBothSidescheckBox.Location.Y);
                    this.flatButtonCableSelect.Location = p;
                }
                // The cable label stretches from the parts subset combo to 3 device pixels short
                // of the cable select button.
                this.labelCable.Width = this.flatButtonCableSelect.Location.X - this.partsSubSetComboBox.Right - ValleLia.Application.DpiHelper.ToDevice(3);
                this.reverseVerticalVectorCheckBox.Visible = true;
                this.rackBothSidescheckBox.Visible = true;
            }

            {
                string key = "BusductSideCoverVector";
                // sideCoverVectorComboBox is filled for every mode, and left empty if the list is
                // missing.
                var valueList = ValleLia.Application.ValueLists[key];
                if (valueList != null)
                {
                    sideCoverVectorComboBox.Items.AddRange(valueList.ToArray());
                }
            }
            // In line-drawing mode, the selector lists the panel's own material first, so Selected
            // = 0 picks duct for duct mode and pipe otherwise.
            if (drawingMode == (int)DrawingMode.FROM_LINES)
            {
                // ダクトか配管の選択ボタンを設置する
                this.flatComboBoxPipeOrDuct.Visible = true;
                if (materialMode == (int)MaterialModes.MODE_DUCT)
                {
                    flatComboBoxPipeOrDuct.AddButtonItem(0, 0, "ダクト", "Cmd.Facility.PipingCreateFromLines.Duct");
                    flatComboBoxPipeOrDuct.AddButtonItem(0, 1, "配管", "Cmd.Facility.PipingCreateFromLines.Pipe");
                }
                else
                {
                    flatComboBoxPipeOrDuct.AddButtonItem(0, 0, "配管", "Cmd.Facility.PipingCreateFromLines.Pipe");
                    flatComboBoxPipeOrDuct.AddButtonItem(0, 1, "ダクト", "Cmd.Facility.PipingCreateFromLines.Duct");
                }
                flatComboBoxPipeOrDuct.Selected = 0;

                // 配管選択ボタンを追加したことで他のコントロールをずらす

                foreach (Control control in this.Controls)
                {
                    Point c = control.Location;
                    var p = new Point(c.X + this.flatComboBoxPipeOrDuct.Width, c.Y);
                    control.Location = p;
                }

                var p2 = new Point(0, 0);
                this.flatComboBoxPipeOrDuct.Location = p2;
                var size1Width = this.flatComboBoxPipeOrDuct.Width;

                // パネルの長さを増やす
                this.Width = this.Width + size1Width;
            }

            // These fields start out with no refrigerant size setting, not tracker or branch, and
            // SameAsMainControl set to 1.
            this.refrigerantSizeSetting = null;
            this.IsTrackerOrBranch = false;
            this.SameAsMainControl = 1;
        }
    }
}
