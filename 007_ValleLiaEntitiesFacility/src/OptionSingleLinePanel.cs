/*
 * Declares the instance state of a Windows Forms user control that implements ILocalSettingsPanel
 * and IMoveFocusByEnterKey. It holds a PartsSheets reference, a SingleLineSetting, a string-keyed
 * dictionary of double arrays with three default size arrays, short arrays of width items, a
 * double array of scale items, five ComboBoxWithUnit arrays and many individual controls. There
 * are no methods, so no logic runs here. Only sheets has an initializer; every other reference
 * field stays null until assigned. Several control families reuse one twelve-suffix set: 10, 20,
 * 30, 50, 60, 100, 200, 300, 400, 500, 600 and 601.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public partial class OptionSingleLinePanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
    {
        /// <summary>
        /// The initializer runs once per instance during construction, before any constructor body.
        /// The field then keeps the value DistributionSettings.Parts returned at that moment. If
        /// that member returns something different later, this field does not follow it unless it
        /// is reassigned.
        /// </summary>
        private PartsSheets sheets = DistributionSettings.Parts;

        /// <summary>
        /// There is no initializer, so this is null until assigned. Code that reads its members
        /// must run after that assignment, or it throws NullReferenceException.
        /// </summary>
        private ValleLia.Tools.SingleLineSetting singleLineSetting;

        /// <summary>
        ///     制袖サイズ一覧
        /// </summary>
        private Dictionary<string, double[]> symbolSizeDic;

        ///<summary>制袖サイズ既定値を格納</summary>
        private double[] originSymbolSize;

        ///<summary>バルブ用制袖サイズ既定値を格納</summary>
        private double[] originValveSymbolSize;

        ///<summary>バルブ(立)用制袖サイズ既定値を格納</summary>
        private double[] originVerticalSymbolSize;

        ///<summary>ＨＩＧＥ線幅項目を格納</summary>
        private short[] higeWidths;

        ///<summary>フレキ線幅項目を格納</summary>
        private short[] higeRWidths;

        ///<summary>バルブ線幅項目を格納</summary>
        private short[] valveWidths;

        ///<summary>記号倍率項目を格納</summary>
        private double[] machineSymbolScales;

        /// <summary>
        /// This and the next four ComboBoxWithUnit arrays have no initializer and are not readonly.
        /// Indexing or looping over any of them before it is assigned throws
        /// NullReferenceException. Each can also be replaced wholesale at any time. Their element
        /// order and length are set wherever they are filled, not here.
        /// </summary>
        private ComboBoxWithUnit[] comboBoxs;
        private ComboBoxWithUnit[] comboBoxVs;
        private ComboBoxWithUnit[] comboBoxVPs;
        private ComboBoxWithUnit[] comboBoxVDWs;
        private ComboBoxWithUnit[] comboBoxVDHs;
        /// <summary>
        /// tabPage3 is one of five TabPage fields in this class, next to tabPage1, tabPage2,
        /// tabPage4 and tabPage6. A change to the page set has to keep these names in step with
        /// every place that refers to them.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage3;
        /// <summary>
        /// Twelve labelValveRatio labels are declared here, one per suffix from 601 down to 10.
        /// That suffix set matches the twelve comboBoxWithUnitSizeV fields, so a suffix added or
        /// removed in one family has a counterpart to update in the other.
        /// </summary>
        private System.Windows.Forms.Label labelValveRatio601;
        private System.Windows.Forms.Label labelValveRatio600;
        private System.Windows.Forms.Label labelValveRatio500;
        private System.Windows.Forms.Label labelValveRatio400;
        private System.Windows.Forms.Label labelValveRatio300;
        private System.Windows.Forms.Label labelValveRatio200;
        private System.Windows.Forms.Label labelValveRatio100;
        private System.Windows.Forms.Label labelValveRatio60;
        private System.Windows.Forms.Label labelValveRatio50;
        private System.Windows.Forms.Label labelValveRatio30;
        private System.Windows.Forms.Label labelValveRatio20;
        private System.Windows.Forms.Label labelValveRatio10;
        private System.Windows.Forms.Label label45;
        /// <summary>
        /// The comboBoxWithUnitSizeV family has twelve members. 600, 500, 400 and 300 are declared
        /// interleaved with label45 to label42, and the remaining eight follow at 601 and 200 down
        /// to 10.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV600;
        private System.Windows.Forms.Label label44;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV500;
        private System.Windows.Forms.Label label43;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV400;
        private System.Windows.Forms.Label label42;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV300;
        /// <summary>
        /// This name parallels checkBoxJointSolidLine further down. Like every CheckBox here, it
        /// carries a two-state Checked value unless ThreeState is set where the control is
        /// configured.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxValveSolidLine;
        private System.Windows.Forms.PictureBox pictureBoxValve;
        /// <summary>
        /// buttonSetting2 is one of three setting buttons. The other two are buttonSetting and
        /// buttonSettingVertical.
        /// </summary>
        private System.Windows.Forms.Button buttonSetting2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label18;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV601;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV200;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV100;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV60;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV50;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV30;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV20;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeV10;
        private System.Windows.Forms.TabPage tabPage4;
        /// <summary>
        /// These check boxes sit beside comboBoxWithHeadlineValveScale and
        /// comboBoxWithHeadlineBeardScale. Any link between a flag and its combo box is wired
        /// outside these declarations.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxJointScaleFlag;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineValveScale;
        private System.Windows.Forms.CheckBox checkBoxValveScaleFlag;
        private System.Windows.Forms.Label label50;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBeardScale;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.CheckBox checkBoxFlangeDisplay;
        private System.Windows.Forms.CheckBox checkBoxSocketDisplay;
        /// <summary>
        /// imageComboBox1 keeps its numbered name, so it can only be told apart from
        /// imageComboBoxHopper and the two hide-mark ImageComboBox fields by that name.
        /// </summary>
        private ValleLia.Forms.Controls.ImageComboBox imageComboBox1;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.TabPage tabPage2;
        /// <summary>
        /// Twelve labelJointRatio labels use the same twelve suffixes as the comboBoxWithUnitSize
        /// family declared below.
        /// </summary>
        private System.Windows.Forms.Label labelJointRatio601;
        private System.Windows.Forms.Label labelJointRatio600;
        private System.Windows.Forms.Label labelJointRatio500;
        private System.Windows.Forms.Label labelJointRatio400;
        private System.Windows.Forms.Label labelJointRatio300;
        private System.Windows.Forms.Label labelJointRatio200;
        private System.Windows.Forms.Label labelJointRatio100;
        private System.Windows.Forms.Label labelJointRatio60;
        private System.Windows.Forms.Label labelJointRatio50;
        private System.Windows.Forms.Label labelJointRatio30;
        private System.Windows.Forms.Label labelJointRatio20;
        private System.Windows.Forms.Label labelJointRatio10;
        private System.Windows.Forms.Label label49;
        /// <summary>
        /// The comboBoxWithUnitSize family also has twelve members. 600, 500, 400 and 300 are
        /// interleaved with label49 to label46, and 601 and 200 down to 10 are declared later.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize600;
        private System.Windows.Forms.Label label48;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize500;
        private System.Windows.Forms.Label label47;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize400;
        private System.Windows.Forms.Label label46;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize300;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.CheckBox checkBoxJointSolidLine;
        /// <summary>
        /// Three radio buttons are declared, radioButton3 down to radioButton1, with label21
        /// between them. They hold no shared selected value of their own here.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.RadioButton radioButton1;
        /// <summary>
        /// Four picture boxes, pictureBoxM3 down to pictureBoxM0, are declared in descending order.
        /// Their count differs from the three radio buttons above.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxM3;
        private System.Windows.Forms.PictureBox pictureBoxM2;
        private System.Windows.Forms.PictureBox pictureBoxM1;
        private System.Windows.Forms.PictureBox pictureBoxM0;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.PictureBox pictureBoxJoint;
        private System.Windows.Forms.Button buttonSetting;
        /// <summary>
        /// buttonWidth is a separate field from buttonWidthR and buttonLayerLineWidth, which are
        /// declared later.
        /// </summary>
        private System.Windows.Forms.Button buttonWidth;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBeard;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize601;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize200;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize100;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize60;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize50;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize30;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize20;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize10;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label24;
        /// <summary>
        /// The two hide-mark selectors are separate ImageComboBox instances, one with Duct and one
        /// with Pipe in its name.
        /// </summary>
        private ValleLia.Forms.Controls.ImageComboBox imageComboBoxDuctHideMark;
        private ValleLia.Forms.Controls.ImageComboBox imageComboBoxPipeHideMark;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.PictureBox pictureBox4;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineRatio;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// comboBoxFont is a FontComboBox rather than a plain ComboBox. The two fields after it are
        /// TextBoxWithHeadline controls.
        /// </summary>
        private ValleLia.Forms.Controls.FontComboBox comboBoxFont;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineMinimum;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineDistance;
        /// <summary>
        /// tabControlMain is the only TabControl field in this class.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlMain;
        private ValleLia.Forms.Controls.ImageComboBox imageComboBoxHopper;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.CheckBox checkBoxFlexUpDnMarkDisplay;
        /// <summary>
        /// buttonLayerLineWidth and checkBoxValveLayerLineWidth are declared together. Any
        /// dependency between them lies outside these declarations.
        /// </summary>
        private System.Windows.Forms.Button buttonLayerLineWidth;
        private System.Windows.Forms.CheckBox checkBoxValveLayerLineWidth;
        private System.Windows.Forms.CheckBox checkBoxVAVCAVPaperDisplay;
        private System.Windows.Forms.CheckBox checkBoxCanvasDisplay;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Button buttonWidthR;
        private System.Windows.Forms.Label label22;
        /// <summary>
        /// The comboBoxWithUnitSizeVDH family has twelve members, split around labelVDH, and uses
        /// the same suffixes as the VDW family and the labelDCross labels.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH600;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH500;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH400;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH300;
        private System.Windows.Forms.Label labelVDH;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH601;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH200;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH100;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH60;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH50;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH30;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH20;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDH10;
        /// <summary>
        /// Twelve labelDCross labels follow the shared suffix set, from 601 down to 10.
        /// </summary>
        private System.Windows.Forms.Label labelDCross601;
        private System.Windows.Forms.Label labelDCross600;
        private System.Windows.Forms.Label labelDCross500;
        private System.Windows.Forms.Label labelDCross400;
        private System.Windows.Forms.Label labelDCross300;
        private System.Windows.Forms.Label labelDCross200;
        private System.Windows.Forms.Label labelDCross100;
        private System.Windows.Forms.Label labelDCross60;
        private System.Windows.Forms.Label labelDCross50;
        private System.Windows.Forms.Label labelDCross30;
        private System.Windows.Forms.Label labelDCross20;
        private System.Windows.Forms.Label labelDCross10;
        /// <summary>
        /// The comboBoxWithUnitSizeVDW family also has twelve members, split around labelVDW.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW600;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW500;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW400;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW300;
        private System.Windows.Forms.Label labelVDW;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW601;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW200;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW100;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW60;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW50;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW30;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW20;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVDW10;
        /// <summary>
        /// Twelve labelVPRatio labels match the suffixes of the twelve comboBoxWithUnitSizeVP
        /// fields that follow.
        /// </summary>
        private System.Windows.Forms.Label labelVPRatio601;
        private System.Windows.Forms.Label labelVPRatio600;
        private System.Windows.Forms.Label labelVPRatio500;
        private System.Windows.Forms.Label labelVPRatio400;
        private System.Windows.Forms.Label labelVPRatio300;
        private System.Windows.Forms.Label labelVPRatio200;
        private System.Windows.Forms.Label labelVPRatio100;
        private System.Windows.Forms.Label labelVPRatio60;
        private System.Windows.Forms.Label labelVPRatio50;
        private System.Windows.Forms.Label labelVPRatio30;
        private System.Windows.Forms.Label labelVPRatio20;
        private System.Windows.Forms.Label labelVPRatio10;
        private System.Windows.Forms.Label label63;
        /// <summary>
        /// The VP family interleaves 600 to 300 with label63 to label66. Label67 to label74 and the
        /// remaining eight VP combo boxes come after them.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP600;
        private System.Windows.Forms.Label label64;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP500;
        private System.Windows.Forms.Label label65;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP400;
        private System.Windows.Forms.Label label66;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP300;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.Label label72;
        private System.Windows.Forms.Label label73;
        private System.Windows.Forms.Label label74;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP601;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP200;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP100;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP60;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP50;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP30;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP20;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSizeVP10;
        /// <summary>
        /// checkBoxRectDuctPaper is one of several Paper or Display check boxes, together with
        /// checkBoxVAVCAVPaperDisplay and checkBoxSilentElbowPaperDisplay.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxRectDuctPaper;
        private System.Windows.Forms.Button buttonSettingVertical;
        /// <summary>
        /// panelVerticalDuct is the only Panel field in this class.
        /// </summary>
        private System.Windows.Forms.Panel panelVerticalDuct;
        private System.Windows.Forms.PictureBox pictureBox2;
        /// <summary>
        /// This check box and hatchingWidthValueBox are declared as a pair. The width control is a
        /// ValueBox rather than a ComboBoxWithUnit or TextBoxWithHeadline.
        /// </summary>
        private System.Windows.Forms.CheckBox hatchingForT16DuctSingleLineCheckBox;
        private ValleLia.Forms.Controls.ValueBox hatchingWidthValueBox;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label33;
        /// <summary>
        /// checkBoxSilentElbowPaperDisplay is another two-state paper-display flag of the same kind
        /// as checkBoxRectDuctPaper.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxSilentElbowPaperDisplay;
        /// <summary>
        /// label30 is the last designer control field. The components container follows it.
        /// </summary>
        private System.Windows.Forms.Label label30;
        /// <summary>
        ///     必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;
    }
}
