/*
 * Supplies fixed Japanese user-interface text for part-editing dialogs, link-import screens and
 * drawing options as string constants grouped into nested classes under LanguageText.Commands.
 * Each nested class gathers the labels, combo-box entries, messages and format templates for one
 * screen or command, and callers reach them by full path such as
 * LanguageText.Commands.Parts.DuctCtrlHopper.Error03. Apart from one empty constructor there is no
 * code or state: every field is a public const string. The C# compiler copies a const value into
 * each assembly that references it, so a changed value reaches another assembly only when that
 * assembly is rebuilt.
 */
using System.Data.OleDb;

namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Commands
        {
            public partial class Parts
            {
                /// <summary>
                /// Each ErrorNN value is a short dimension code followed by its Japanese meaning in
                /// parentheses. For example, "W1(幅)" is width W1, "H1(厚み)" is thickness H1,
                /// "L1(端部長さ)" is end length L1, "Y(振り幅)" is an offset and "Z(高さ)" is a height.
                /// These values are bare field names rather than sentences, so any wording that
                /// frames them as an error lies outside these constants.
                /// </summary>
                public class DuctCtrlScurve
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "L1(端部長さ)";
                    public const string Error04 = "W2(幅)";
                    public const string Error05 = "H2(厚み)";
                    public const string Error06 = "L2(端部長さ)";
                    public const string Error07 = "L(長さ)";
                    public const string Error08 = "Y(振り幅)";
                    public const string Error09 = "Z(高さ)";
                }
                /// <summary>
                /// Matches DuctCtrlScurve value for value, and DuctCtrlHopper below holds the same
                /// nine values too; the three sets are separate constants, so a wording change in
                /// one class does not reach the others and has to be repeated in each.
                /// </summary>
                public class DuctCtrlScurve2
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "L1(端部長さ)";
                    public const string Error04 = "W2(幅)";
                    public const string Error05 = "H2(厚み)";
                    public const string Error06 = "L2(端部長さ)";
                    public const string Error07 = "L(長さ)";
                    public const string Error08 = "Y(振り幅)";
                    public const string Error09 = "Z(高さ)";
                }
                /// <summary>
                /// The numbering here, Error01 to Error09 running W1, H1, L1, W2, H2, L2, L, Y, Z,
                /// is the rectangular-to-rectangular layout that the cylinder variants below depart
                /// from.
                /// </summary>
                public class DuctCtrlHopper
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "L1(端部長さ)";
                    public const string Error04 = "W2(幅)";
                    public const string Error05 = "H2(厚み)";
                    public const string Error06 = "L2(端部長さ)";
                    public const string Error07 = "L(長さ)";
                    public const string Error08 = "Y(振り幅)";
                    public const string Error09 = "Z(高さ)";
                }
                /// <summary>
                /// From Error04 on this set departs from DuctCtrlHopper: the second end has one
                /// diameter D2 instead of width W2 and thickness H2, so every later label moves up
                /// one number (L2 is Error05 here but Error06 in DuctCtrlHopper, Z is Error08 here
                /// but Error09 there); compare classes by value, not by constant number.
                /// </summary>
                public class DuctCtrlCubeCylinderHopper
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "L1(端部長さ)";
                    public const string Error04 = "D2(直径)";
                    public const string Error05 = "L2(端部長さ)";
                    public const string Error06 = "L(長さ)";
                    public const string Error07 = "Y(振り幅)";
                    public const string Error08 = "Z(高さ)";
                }
                /// <summary>
                /// Canvas labels carry no end lengths L1 or L2, so with two width and thickness
                /// pairs the overall length L lands on Error05, where DuctCtrlHopper has H2.
                /// </summary>
                public class DuctCtrlCanvas
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "L(長さ)";
                    public const string Error06 = "Y(振り幅)";
                    public const string Error07 = "Z(高さ)";
                }
                /// <summary>
                /// Combines the rectangular W1 and H1 end with a single diameter D2, giving six
                /// labels; L is Error04 here against Error05 in DuctCtrlCanvas.
                /// </summary>
                public class DuctCtrlCubeCylinderCanvas
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "D2(直径)";
                    public const string Error04 = "L(長さ)";
                    public const string Error05 = "Y(振り幅)";
                    public const string Error06 = "Z(高さ)";
                }
                /// <summary>
                /// Holds fourteen labels, the most of any dimension set here: three width and
                /// thickness pairs W1/H1 to W3/H3, overall length L, straight length S, lengths A1
                /// and A2, end lengths L1 and L2, and heights Z1 and Z2.
                /// </summary>
                public class DuctCtrlDodgeBeam
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "W3(幅)";
                    public const string Error06 = "H3(厚み)";
                    public const string Error07 = "L(長さ)";
                    public const string Error08 = "S(直部長さ)";
                    public const string Error09 = "A1(長さ)";
                    public const string Error10 = "A2(長さ)";
                    public const string Error11 = "L1(端部長さ)";
                    public const string Error12 = "L2(端部長さ)";
                    public const string Error13 = "Z1(高さ)";
                    public const string Error14 = "Z2(高さ)";
                }
                /// <summary>
                /// The L codes mean other things here than in DuctCtrlHopper: L1 is a plain length,
                /// L2 is the bulge ("膨らみ") and L3 is the short pipe length, so the same code letter
                /// cannot be taken to name the same dimension across classes.
                /// </summary>
                public class DuctCtrlBumpHopper
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "L1(長さ)";
                    public const string Error06 = "L2(膨らみ)";
                    public const string Error07 = "L3(短管長さ)";
                }
                /// <summary>
                /// Opens with diameter D as Error01, ahead of width W and thickness H, and reuses
                /// the L1 length and L2 bulge meanings of DuctCtrlBumpHopper.
                /// </summary>
                public class DuctCtrlCubeCylinderBumpHopper
                {
                    public const string Error01 = "D(直径)";
                    public const string Error02 = "W(幅)";
                    public const string Error03 = "H(厚み)";
                    public const string Error04 = "L1(長さ)";
                    public const string Error05 = "L2(膨らみ)";
                }
                /// <summary>
                /// Holds only width W and thickness H; DuctCtrlEdgeWovenWire below has the same two
                /// values as separate constants.
                /// </summary>
                public class DuctCtrlEdgeFlange
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                }
                public class DuctCtrlEdgeWovenWire
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                }
                /// <summary>
                /// The combo entries form two groups in one class: ComboBoxText01 to 03 are the
                /// orientations up, sideways and down, and ComboBoxText04 to 06 are present with
                /// solid line, present with dashed line, and none. Text01 ("略号", abbreviation) and
                /// Error04 ("名称", name) label text fields rather than dimensions.
                /// </summary>
                public class DuctCtrlDamper
                {
                    public const string ComboBoxText01 = "上向き";
                    public const string ComboBoxText02 = "横向き";
                    public const string ComboBoxText03 = "下向き";
                    public const string ComboBoxText04 = "あり(実線)";
                    public const string ComboBoxText05 = "あり(破線)";
                    public const string ComboBoxText06 = "なし";
                    public const string Text01 = "略号";
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "L(長さ)";
                    public const string Error04 = "名称";
                }
                /// <summary>
                /// Besides the duct width W and thickness H, the BL, BW and BH labels give length,
                /// width and thickness under a B prefix, as in the outlet classes further down.
                /// </summary>
                public class DuctCtrlAirVolume
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "BL(長さ)";
                    public const string Error04 = "BW(幅)";
                    public const string Error05 = "BH(厚み)";
                }
                /// <summary>
                /// ComboBoxText01 and 02 are the inner and outer lining choices, and Error09 is
                /// insulation ("保温") rather than a dimension; MappingDuctCtrlConnectingDuct repeats
                /// every value but names the lining entries Text01 and Text02.
                /// </summary>
                public class DuctCtrlConnectingDuct
                {
                    public const string ComboBoxText01 = "内貼り";
                    public const string ComboBoxText02 = "外貼り";
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "L2(長さ)";
                    public const string Error06 = "L(長さ)";
                    public const string Error07 = "Y(振り幅)";
                    public const string Error08 = "Z(高さ)";
                    public const string Error09 = "保温";
                }
                /// <summary>
                /// R ("曲率", curvature) and RI ("内半径", inner radius) are separate labels, and
                /// Error06 reads insulation thickness ("保温厚"), whereas MappingDuctCtrlSilentElbow
                /// uses plain "保温" for its insulation label.
                /// </summary>
                public class DuctCtrlSilentElbow
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "L(長さ)";
                    public const string Error04 = "R(曲率)";
                    public const string Error05 = "RI(内半径)";
                    public const string Error06 = "保温厚";
                }
                /// <summary>
                /// ComboBoxText01 to 03 choose outlet, outlet for outside air, or inlet, and 04 and
                /// 05 choose inner or outer lining. Text01 repeats the value of ComboBoxText01
                /// under a second name. The labels cover the opening W and H, the outer frame FW,
                /// FH and FD, the B-prefixed box sizes, height LH and insulation.
                /// </summary>
                public class DuctCtrlRegister
                {
                    public const string ComboBoxText01 = "吹出口";
                    public const string ComboBoxText02 = "吹出口(外気)";
                    public const string ComboBoxText03 = "吸込口";
                    public const string ComboBoxText04 = "内貼り";
                    public const string ComboBoxText05 = "外貼り";
                    public const string Text01 = "吹出口";
                    public const string Error01 = "W(横)";
                    public const string Error02 = "H(縦)";
                    public const string Error03 = "FW(外枠の横)";
                    public const string Error04 = "FH(外枠の縦)";
                    public const string Error05 = "FD(外枠の厚み)";
                    public const string Error06 = "BW(幅)";
                    public const string Error07 = "BL(長さ)";
                    public const string Error08 = "BH(厚み)";
                    public const string Error09 = "LH(高さ)";
                    public const string Error10 = "保温";
                }
                /// <summary>
                /// Identical to DuctCtrlRegister except Error02, which is a length L ("長さ") here
                /// where the register has the vertical size H ("縦").
                /// </summary>
                public class DuctCtrlLinear
                {
                    public const string ComboBoxText01 = "吹出口";
                    public const string ComboBoxText02 = "吹出口(外気)";
                    public const string ComboBoxText03 = "吸込口";
                    public const string ComboBoxText04 = "内貼り";
                    public const string ComboBoxText05 = "外貼り";
                    public const string Text01 = "吹出口";
                    public const string Error01 = "W(横)";
                    public const string Error02 = "L(長さ)";
                    public const string Error03 = "FW(外枠の横)";
                    public const string Error04 = "FH(外枠の縦)";
                    public const string Error05 = "FD(外枠の厚み)";
                    public const string Error06 = "BW(幅)";
                    public const string Error07 = "BL(長さ)";
                    public const string Error08 = "BH(厚み)";
                    public const string Error09 = "LH(高さ)";
                    public const string Error10 = "保温";
                }
                /// <summary>
                /// Among the frame labels, FD names both the frame thickness (Error03) and the
                /// frame diameter (Error04), and FH names both the frame vertical size (Error02)
                /// and the frame thickness (Error05). The code letter alone does not identify the
                /// field, so select by constant name.
                /// </summary>
                public class DuctCtrlAnemo
                {
                    public const string ComboBoxText01 = "吹出口";
                    public const string ComboBoxText02 = "吹出口(外気)";
                    public const string ComboBoxText03 = "吸込口";
                    public const string ComboBoxText04 = "内貼り";
                    public const string ComboBoxText05 = "外貼り";
                    public const string Text01 = "吹出口";
                    public const string Error01 = "FW(外枠の横)";
                    public const string Error02 = "FH(外枠の縦)";
                    public const string Error03 = "FD(外枠の厚み)";
                    public const string Error04 = "FD(外枠の直径)";
                    public const string Error05 = "FH(外枠の厚み)";
                    public const string Error06 = "BW(幅)";
                    public const string Error07 = "BL(長さ)";
                    public const string Error08 = "BH(厚み)";
                    public const string Error09 = "LH(高さ)";
                    public const string Error10 = "保温";
                }
                /// <summary>
                /// Holds the same ten labels and the same combo entries as DuctCtrlAnemo, value for
                /// value, as separate constants.
                /// </summary>
                public class DuctCtrlPan
                {
                    public const string ComboBoxText01 = "吹出口";
                    public const string ComboBoxText02 = "吹出口(外気)";
                    public const string ComboBoxText03 = "吸込口";
                    public const string ComboBoxText04 = "内貼り";
                    public const string ComboBoxText05 = "外貼り";
                    public const string Text01 = "吹出口";
                    public const string Error01 = "FW(外枠の横)";
                    public const string Error02 = "FH(外枠の縦)";
                    public const string Error03 = "FD(外枠の厚み)";
                    public const string Error04 = "FD(外枠の直径)";
                    public const string Error05 = "FH(外枠の厚み)";
                    public const string Error06 = "BW(幅)";
                    public const string Error07 = "BL(長さ)";
                    public const string Error08 = "BH(厚み)";
                    public const string Error09 = "LH(高さ)";
                    public const string Error10 = "保温";
                }
                /// <summary>
                /// Offers only the outlet, outside-air outlet and inlet choices plus the Text01
                /// default, with no lining entries and no dimension labels; DuctCtrlPanker below is
                /// identical.
                /// </summary>
                public class DuctCtrlNozzle
                {
                    public const string ComboBoxText01 = "吹出口";
                    public const string ComboBoxText02 = "吹出口(外気)";
                    public const string ComboBoxText03 = "吸込口";
                    public const string Text01 = "吹出口";
                }
                public class DuctCtrlPanker
                {
                    public const string ComboBoxText01 = "吹出口";
                    public const string ComboBoxText02 = "吹出口(外気)";
                    public const string ComboBoxText03 = "吸込口";
                    public const string Text01 = "吹出口";
                }
                /// <summary>
                /// H here is height ("高さ") and D is thickness, unlike the duct classes where H is
                /// thickness. L is the height of the cut portion, and W2 and H2 are the outer frame
                /// width and height.
                /// </summary>
                public class DuctCtrlWeatherCover
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(高さ)";
                    public const string Error03 = "D(厚み)";
                    public const string Error04 = "L(カット部の高さ)";
                    public const string Error05 = "W2(外枠の幅)";
                    public const string Error06 = "H2(外枠の高さ)";
                }
                /// <summary>
                /// Pairs the three outlet and inlet choices with opening width and height and the
                /// FW, FH and FD frame labels, but has no B-prefixed box labels and no lining
                /// choices.
                /// </summary>
                public class DuctCtrlGallery
                {
                    public const string ComboBoxText01 = "吹出口";
                    public const string ComboBoxText02 = "吹出口(外気)";
                    public const string ComboBoxText03 = "吸込口";
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(高さ)";
                    public const string Error03 = "FW(外枠の横)";
                    public const string Error04 = "FH(外枠の縦)";
                    public const string Error05 = "FD(外枠の厚み)";
                }
                /// <summary>
                /// The two combo entries pick the smoke vent drawing style, double line or filled;
                /// the labels are width W and vertical size H only.
                /// </summary>
                public class DuctCtrlSmoke
                {
                    public const string ComboBoxText01 = "排煙口(二重線)";
                    public const string ComboBoxText02 = "排煙口(塗潰し)";
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(縦)";
                }
                /// <summary>
                /// Both X and Y are offsets ("振り幅") here, while W2 and H2 describe a second end in
                /// horizontal and vertical terms.
                /// </summary>
                public class DuctCtrlHood
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(縦)";
                    public const string Error03 = "D(厚み)";
                    public const string Error04 = "W2(横)";
                    public const string Error05 = "H2(縦)";
                    public const string Error06 = "L1(長さ)";
                    public const string Error07 = "L2(長さ)";
                    public const string Error08 = "X(振り幅)";
                    public const string Error09 = "Y(振り幅)";
                }
                /// <summary>
                /// Repeats the six combo entries and Text01 of DuctCtrlDamper, but one diameter D
                /// replaces W and H, so the name label "名称" moves from Error04 there to Error03
                /// here.
                /// </summary>
                public class DuctCtrlCircleDamper
                {
                    public const string ComboBoxText01 = "上向き";
                    public const string ComboBoxText02 = "横向き";
                    public const string ComboBoxText03 = "下向き";
                    public const string ComboBoxText04 = "あり(実線)";
                    public const string ComboBoxText05 = "あり(破線)";
                    public const string ComboBoxText06 = "なし";
                    public const string Text01 = "略号";
                    public const string Error01 = "D(直径)";
                    public const string Error02 = "L(長さ)";
                    public const string Error03 = "名称";
                }
                /// <summary>
                /// Both ends are diameters, D1 and D2, followed by the same L, Y and Z labels that
                /// close DuctCtrlCanvas.
                /// </summary>
                public class DuctCtrlCircleCanvas
                {
                    public const string Error01 = "D1(直径)";
                    public const string Error02 = "D2(直径)";
                    public const string Error03 = "L(長さ)";
                    public const string Error04 = "Y(振り幅)";
                    public const string Error05 = "Z(高さ)";
                }
                /// <summary>
                /// The two combo entries choose an inner or an outer flange; the labels are
                /// diameter D and length L.
                /// </summary>
                public class DuctCtrlCircleShortPipe
                {
                    public const string ComboBoxText01 = "内フランジ";
                    public const string ComboBoxText02 = "外フランジ";
                    public const string Error01 = "D(直径)";
                    public const string Error02 = "L(長さ)";
                }
                public class DuctCtrlCircleEdgeWovenWire
                {
                    public const string Error01 = "D(直径)";
                }
                public class DuctCtrlCircleDuct
                {
                    public const string Error01 = "D(直径)";
                    public const string Error02 = "L(長さ)";
                }
                /// <summary>
                /// Labels its single diameter as D1 even though no D2 follows, and uses R for
                /// curvature.
                /// </summary>
                public class DuctCtrlCircleElbow
                {
                    public const string Error01 = "D1(直径)";
                    public const string Error02 = "R(曲率)";
                    public const string Error03 = "L1(端部長さ)";
                    public const string Error04 = "L2(端部長さ)";
                }
                /// <summary>
                /// Adds an angle A to the elbow labels, so the end lengths L1 and L2 sit at Error04
                /// and Error05, one later than in DuctCtrlCircleElbow.
                /// </summary>
                public class DuctCtrlCircleElbow45
                {
                    public const string Error01 = "D(直径)";
                    public const string Error02 = "R(曲率)";
                    public const string Error03 = "A(角度)";
                    public const string Error04 = "L1(端部長さ)";
                    public const string Error05 = "L2(端部長さ)";
                }
                /// <summary>
                /// Follows the layout of DuctCtrlHopper with each width and thickness pair replaced
                /// by one diameter, giving seven labels.
                /// </summary>
                public class DuctCtrlCircleHopper
                {
                    public const string Error01 = "D1(直径)";
                    public const string Error02 = "L1(端部長さ)";
                    public const string Error03 = "D2(直径)";
                    public const string Error04 = "L2(端部長さ)";
                    public const string Error05 = "L(長さ)";
                    public const string Error06 = "Y(振り幅)";
                    public const string Error07 = "Z(高さ)";
                }
                /// <summary>
                /// Error07 to Error09 repeat the L2, L1 and L labels in reverse order with ":最小 "
                /// ("minimum") appended.
                /// </summary>
                public class DuctCtrlCircleBranch
                {
                    public const string Error01 = "D1(直径)";
                    public const string Error02 = "L(長さ)";
                    public const string Error03 = "L1(長さ)";
                    public const string Error04 = "D2(直径)";
                    public const string Error05 = "L2(長さ)";
                    public const string Error06 = "A(角度)";
                    /// <summary>
                    /// The trailing space lets a number follow directly; for example Error07 +
                    /// "150" reads "L2(長さ):最小 150".
                    /// </summary>
                    public const string Error07 = "L2(長さ):最小 ";
                    public const string Error08 = "L1(長さ):最小 ";
                    public const string Error09 = "L(長さ):最小 ";
                }
                public class DuctCtrlCircleEdgeFlange
                {
                    public const string Error01 = "D(直径)";
                }
                /// <summary>
                /// Here R is an inner radius ("内半径"), whereas the duct elbow classes above use R
                /// for curvature; S is the straight part length.
                /// </summary>
                public class ElectricCtrlRackBend90
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "R(内半径)";
                    public const string Error04 = "S(直部長さ)";
                }
                /// <summary>
                /// Same as ElectricCtrlRackBend90 with an angle A inserted before S, so S is
                /// Error05 here rather than Error04.
                /// </summary>
                public class ElectricCtrlRackBend
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "R(内半径)";
                    public const string Error04 = "A(角度)";
                    public const string Error05 = "S(直部長さ)";
                }
                /// <summary>
                /// Has two widths, W1 and W2, but one shared thickness H.
                /// </summary>
                public class ElectricCtrlRackBranch
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "W2(幅)";
                    public const string Error03 = "H(厚み)";
                    public const string Error04 = "R(内半径)";
                    public const string Error05 = "S(直部長さ)";
                }
                /// <summary>
                /// Holds only width, thickness and straight length, with no radius label.
                /// </summary>
                public class ElectricCtrlDuctBend
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "S(直部長さ)";
                }
                /// <summary>
                /// Each branch end gets its own width and thickness pair; ElectricCtrlDuctSplitter
                /// below holds the same five values.
                /// </summary>
                public class ElectricCtrlDuctBranch
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "S(直部長さ)";
                }
                public class ElectricCtrlDuctSplitter
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "S(直部長さ)";
                }
                /// <summary>
                /// Two widths share one thickness H, as in ElectricCtrlRackBranch, with no straight
                /// length.
                /// </summary>
                public class ElectricCtrlJunctionBox
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "W2(幅)";
                    public const string Error03 = "H(厚み)";
                }
                /// <summary>
                /// Same first four labels as ElectricCtrlDuctSplitter, without the straight length
                /// S.
                /// </summary>
                public class ElectricCtrlBusductSplitter
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                }
                /// <summary>
                /// Each label names the box explicitly ("ボックス"): box width W, box length L and box
                /// thickness D.
                /// </summary>
                public class ElectricCtrlBusductBox
                {
                    public const string Error01 = "W(ボックス幅)";
                    public const string Error02 = "L(ボックス長さ)";
                    public const string Error03 = "D(ボックス厚み)";
                }
                /// <summary>
                /// Text01 is the title "change single-line symbol". Message01 to 03 report failure
                /// to start the command, to load placement information and to load the part.
                /// Error01 says the symbol settings file could not be read, and Error02 says the
                /// part could not be changed.
                /// </summary>
                public class SpotPartsDesignSymbolEdit
                {
                    public const string Text01 = "単線記号の変更";
                    public const string Message01 = "コマンドの起動に失敗しました。";
                    public const string Message02 = "配置情報の呼び出しに失敗しました。";
                    public const string Message03 = "部材の呼び出しに失敗しました。";
                    public const string Error01 = "単線記号の設定ファイルが読み込めませんでした。";
                    public const string Error02 = "部材を変更できませんでした。";
                    /// <summary>
                    /// The arrow with spaces on both sides suits joining two values, such as "A" +
                    /// Error03 + "B" giving "A → B".
                    /// </summary>
                    public const string Error03 = " → ";
                }
                /// <summary>
                /// Holds one prompt asking the user to specify where to place a point.
                /// </summary>
                public class PartsRotatePointCreate
                {
                    public const string Operation01 = "点を配置する位置を指定します";
                }
                /// <summary>
                /// Text01 to Text04 read duct accessory, delete single-line symbol, name and
                /// abbreviation. Error01 has the same text as SpotPartsDesignSymbolEdit.Error01 but
                /// is a separate constant.
                /// </summary>
                public class DesignSymbolCtrl
                {
                    public const string Text01 = "ダクト付属品";
                    public const string Text02 = "単線記号の削除";
                    public const string Text03 = "名称";
                    public const string Text04 = "略号";
                    public const string Error01 = "単線記号の設定ファイルが読み込めませんでした。";
                    /// <summary>
                    /// Takes one argument; string.Format(Format01, "名称") gives "名称が選択されていません。"
                    /// ("name is not selected"). Called with no argument, string.Format throws
                    /// FormatException.
                    /// </summary>
                    public const string Format01 = "{0}が選択されていません。";
                    /// <summary>
                    /// Puts the argument inside 「」 in a delete confirmation, so
                    /// string.Format(Format02, "X") gives "「X」を削除します。よろしいですか？".
                    /// </summary>
                    public const string Format02 = "「{0}」を削除します。よろしいですか？";
                }
                /// <summary>
                /// Text02 and Text04 are file-dialog filters in the description|pattern form that
                /// FileDialog.Filter expects, each holding one pair for its own extension; Text03
                /// and Text05 are the matching short names and Text01 is the save caption.
                /// </summary>
                public class DesignSymbolExport
                {
                    public const string Text01 = "ファイルに保存";
                    public const string Text02 = "電気単線記号ファイル (*.RebroElectricSymbol)|*.RebroElectricSymbol";
                    public const string Text03 = "電気単線記号";
                    public const string Text04 = "単線記号ファイル (*.RebroSymbol)|*.RebroSymbol";
                    public const string Text05 = "単線記号";
                }
                /// <summary>
                /// Operation01 asks for the position and direction of a connection port, and
                /// Operation02 asks for the part's placement base point.
                /// </summary>
                public class PartsConnectingPortMoveBySlope
                {
                    public const string Operation01 = "接続口の位置、向きを指定します";
                    public const string Operation02 = "部材の配置基準点を指定します";
                    /// <summary>
                    /// Needs four arguments in order: planar distance from the center, difference
                    /// caused by slope, and the port height before and after. For example,
                    /// string.Format(Format01, 1000, 10, 2500, 2510) ends in "( 2500 → 2510 )".
                    /// Fewer than four arguments make string.Format throw FormatException.
                    /// </summary>
                    public const string Format01 = "中心からの平面距離 {0}、勾配による差分 {1}、接続口の高さ( {2} → {3} )";
                }
                public class PartsLanguageConvert
                {
                    public const string Message01 = "出力完了";
                }
                /// <summary>
                /// StatusEnable and StatusDisable read enabled and disabled. InfoMessage01 says a
                /// basic part pack is needed to use this pack. ErrorMessage01 to 04 cover a missing
                /// destination folder, an unreadable pack, a version mismatch and a pack already
                /// loaded.
                /// </summary>
                public class PartsPackDialog
                {
                    public const string MessageCaption01 = "部材パック";
                    public const string ProgressMessage01 = "部材パックの読み込み中";
                    public const string FolderDlgDescription01 = "部材パックのフォルダを選択してください";
                    public const string FileFilterText01 = "部材パック";
                    public const string DialogCaption01 = "部材パックの読み込み";
                    public const string ListViewItem01 = "なし";
                    public const string StatusEnable = "有効";
                    public const string StatusDisable = "無効";
                    public const string InfoMessage01 = "この部材パックを使用する場合は、基本部材パックが必要です。";
                    public const string InfoMessage02 = "部材パックを読み込みました。";
                    public const string QueryMessage01 = "部材パックを削除しますか？";
                    public const string ErrorMessage01 = "部材パックの保存先で指定したフォルダがみつかりません。";
                    public const string ErrorMessage02 = "指定された部材パックが読み込めませんでした。";
                    public const string ErrorMessage03 = "起動しているレブロと異なるバージョンの部材パックは使用できません。";
                    public const string ErrorMessage04 = "部材パックがすでに読み込まれています。";
                    /// <summary>
                    /// Repeats ErrorMessage01 and then, after the "\n" escape, which becomes a line
                    /// feed, adds a second line saying the part pack setting is switched off.
                    /// </summary>
                    public const string ErrorMessage05 = "部材パックの保存先で指定したフォルダがみつかりません。\n部材パックの設定はオフに切り替わります。";
                    /// <summary>
                    /// Takes a count; for example string.Format(Format01, 3) gives
                    /// "3個の部材パックの削除に失敗しました。", meaning three packs failed to delete.
                    /// </summary>
                    public const string Format01 = "{0}個の部材パックの削除に失敗しました。";
                }
                /// <summary>
                /// Has the same text as DesignSymbolCtrl.Format01 as an independent constant, so
                /// changing one leaves the other as it was.
                /// </summary>
                public class SymbolCtrl
                {
                    public const string Format01 = "{0}が選択されていません。";
                }
                /// <summary>
                /// Holds the panel label for hidden lines ("隠線").
                /// </summary>
                public class SymbolCreateHiddenLine
                {
                    public const string PanelText01 = "隠線";
                }
            }
            /// <summary>
            /// Unlike the other containers, this class declares an explicit public parameterless
            /// constructor with an empty body. Its nested classes hold the text for the link and
            /// import screens.
            /// </summary>
            public class RebroLink
            {
                public RebroLink() { }
                public class XMpLantImport
                {
                    /// <summary>
                    /// Holds three description|pattern pairs, so a file dialog using it lists three
                    /// file types, and Text02 holds only the first pair. An odd number of
                    /// |-separated parts would make FileDialog.Filter reject the string.
                    /// </summary>
                    public const string Text01 = "InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)|*.RebroLinkFromInfiPoints|XMpLantファイル (*.xml)|*.xml|オルソ画像ファイル (*.png)|*.png";
                    public const string Text02 = "InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)|*.RebroLinkFromInfiPoints";
                    public const string Message01 = "InfiPoints専用レブロリンクファイルを展開中";
                    public const string Error01 = "オルソ画像の情報が不正です。画像のサイズまたは向きに問題があります。";
                    /// <summary>
                    /// The {1} placeholder follows the sentence with no separator, whereas
                    /// ErrorFormat04 and ErrorFormat06 wrap {1} in parentheses; each of the three
                    /// needs two arguments, and the other formats here need one.
                    /// </summary>
                    public const string ErrorFormat01 = "InfiPoints専用レブロリンクファイル({0})が読み込めませんでした。{1}";
                    public const string ErrorFormat02 = "XMpLantファイル({0})が読み込めませんでした。";
                    public const string ErrorFormat03 = "オルソ画像({0})の情報が取得できませんでした。";
                    public const string ErrorFormat04 = "オルソ画像({0})が読み込めませんでした。({1})";
                    public const string ErrorFormat05 = "DWGファイル({0})が読み込めませんでした。";
                    public const string ErrorFormat06 = "オルソ画像の定義ファイル({0})を開くことができませんでした。({1})";
                    public const string ErrorFormat07 = "オルソ画像の定義ファイル({0})が見つかりません。";
                    /// <summary>
                    /// Asks the user to add the add-in.
                    /// </summary>
                    public const string Error02 = "アドインの追加を行ってください。";
                }
                /// <summary>
                /// Text01 is the caption for deleting a category, and Message01 warns that every
                /// item in the category will be deleted and asks whether to continue.
                /// </summary>
                public class GroupingDataGridView
                {
                    public const string Text01 = "カテゴリの削除";
                    public const string Message01 = "カテゴリ内すべての項目が削除されますが続行しますか？";
                }
                /// <summary>
                /// The combo entries sit under TextNN names here rather than ComboBoxTextNN. The
                /// labels start at BW with no FW, FH or FD frame labels, so BW is Error01 here but
                /// Error06 in DuctCtrlAnemo.
                /// </summary>
                public class MappingDuctCtrlAnemo
                {
                    public const string Text01 = "吹出口";
                    public const string Text02 = "吹出口(外気)";
                    public const string Text03 = "吸込口";
                    public const string Text04 = "内貼り";
                    public const string Text05 = "外貼り";
                    public const string Error01 = "BW(幅)";
                    public const string Error02 = "BL(長さ)";
                    public const string Error03 = "BH(厚み)";
                    public const string Error04 = "LH(高さ)";
                    public const string Error05 = "保温";
                }
                /// <summary>
                /// Keeps its dimension labels under Text03 to Text06 rather than ErrorNN names;
                /// MappingDuctCtrlChamber below holds the same values with Error01 to Error04 for
                /// the labels.
                /// </summary>
                public class MappingDuctCtrlBox
                {
                    public const string Text01 = "内貼り";
                    public const string Text02 = "外貼り";
                    public const string Text03 = "W(幅)";
                    public const string Text04 = "L(長さ)";
                    public const string Text05 = "H(厚み)";
                    public const string Text06 = "保温";
                }
                public class MappingDuctCtrlChamber
                {
                    public const string Text01 = "内貼り";
                    public const string Text02 = "外貼り";
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "L(長さ)";
                    public const string Error03 = "H(厚み)";
                    public const string Error04 = "保温";
                }
                public class MappingDuctCtrlConnectingDuct
                {
                    public const string Text01 = "内貼り";
                    public const string Text02 = "外貼り";
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "L2(長さ)";
                    public const string Error06 = "L(長さ)";
                    public const string Error07 = "Y(振り幅)";
                    public const string Error08 = "Z(高さ)";
                    public const string Error09 = "保温";
                }
                /// <summary>
                /// Carries only the three line-style choices of DuctCtrlDamper, without the up,
                /// sideways and down orientation entries.
                /// </summary>
                public class MappingDuctCtrlDamper
                {
                    public const string Text01 = "あり(実線)";
                    public const string Text02 = "あり(破線)";
                    public const string Text03 = "なし";
                }
                /// <summary>
                /// Keeps only width W and height H from DuctCtrlGallery, without the frame labels
                /// or outlet choices.
                /// </summary>
                public class MappingDuctCtrlGallery
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(高さ)";
                }
                /// <summary>
                /// Error02 is the vertical size H ("縦") here, matching MappingDuctCtrlRegister,
                /// while DuctCtrlLinear has length L at Error02.
                /// </summary>
                public class MappingDuctCtrlLinear
                {
                    public const string Text01 = "吹出口";
                    public const string Text02 = "吹出口(外気)";
                    public const string Text03 = "吸込口";
                    public const string Text04 = "内貼り";
                    public const string Text05 = "外貼り";
                    public const string Error01 = "W(横)";
                    public const string Error02 = "H(縦)";
                    public const string Error03 = "BW(幅)";
                    public const string Error04 = "BL(長さ)";
                    public const string Error05 = "BH(厚み)";
                    public const string Error06 = "LH(高さ)";
                    public const string Error07 = "保温";
                }
                /// <summary>
                /// Holds the same values as MappingDuctCtrlAnemo, and MappingDuctCtrlRegister below
                /// matches MappingDuctCtrlLinear value for value.
                /// </summary>
                public class MappingDuctCtrlPan
                {
                    public const string Text01 = "吹出口";
                    public const string Text02 = "吹出口(外気)";
                    public const string Text03 = "吸込口";
                    public const string Text04 = "内貼り";
                    public const string Text05 = "外貼り";
                    public const string Error01 = "BW(幅)";
                    public const string Error02 = "BL(長さ)";
                    public const string Error03 = "BH(厚み)";
                    public const string Error04 = "LH(高さ)";
                    public const string Error05 = "保温";
                }
                public class MappingDuctCtrlRegister
                {
                    public const string Text01 = "吹出口";
                    public const string Text02 = "吹出口(外気)";
                    public const string Text03 = "吸込口";
                    public const string Text04 = "内貼り";
                    public const string Text05 = "外貼り";
                    public const string Error01 = "W(横)";
                    public const string Error02 = "H(縦)";
                    public const string Error03 = "BW(幅)";
                    public const string Error04 = "BL(長さ)";
                    public const string Error05 = "BH(厚み)";
                    public const string Error06 = "LH(高さ)";
                    public const string Error07 = "保温";
                }
                /// <summary>
                /// Error03 reads plain insulation ("保温"), where DuctCtrlSilentElbow.Error06 reads
                /// insulation thickness ("保温厚").
                /// </summary>
                public class MappingDuctCtrlSilentElbow
                {
                    public const string Error01 = "L(長さ)";
                    public const string Error02 = "RI(内半径)";
                    public const string Error03 = "保温";
                }
                /// <summary>
                /// The values match DuctCtrlSmoke, and MappingDuctCtrlWeatherCover below matches
                /// DuctCtrlWeatherCover, with the smoke style choices here named Text01 and Text02.
                /// </summary>
                public class MappingDuctCtrlSmoke
                {
                    public const string Text01 = "排煙口(二重線)";
                    public const string Text02 = "排煙口(塗潰し)";
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(縦)";
                }
                public class MappingDuctCtrlWeatherCover
                {
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(高さ)";
                    public const string Error03 = "D(厚み)";
                    public const string Error04 = "L(カット部の高さ)";
                    public const string Error05 = "W2(外枠の幅)";
                    public const string Error06 = "H2(外枠の高さ)";
                }
                /// <summary>
                /// Unlike the bare ErrorNN labels elsewhere, this is a complete sentence saying no
                /// part is selected.
                /// </summary>
                public class MappingPartsCtrlTree
                {
                    public const string Error01 = "部材が選択されていません。";
                }
                public class MappingParts
                {
                    /// <summary>
                    /// Holds the label for shared user parts.
                    /// </summary>
                    public const string Text01 = "共有ユーザー部材";
                }
                /// <summary>
                /// Text01 labels an unknown column, and Text02 to Text04 are the sort choices
                /// ascending, descending and none.
                /// </summary>
                public class RevitImportSettingsMappingSort
                {
                    public const string Text01 = "不明な列";
                    public const string Text02 = "昇順";
                    public const string Text03 = "降順";
                    public const string Text04 = "なし";
                }
                public class XMpLantImportDebug
                {
                    /// <summary>
                    /// A single filter pair limited to *.csv; Text02 is the save caption and
                    /// Error01 reports that saving the CSV failed.
                    /// </summary>
                    public const string Text01 = "CSVファイル (*.csv)|*.csv";
                    public const string Text02 = "ファイルに保存";
                    public const string Error01 = "CSVファイルの保存に失敗しました。";
                }
                public class RebroLinkForRevit
                {
                    /// <summary>
                    /// Holds the single label "読み込み" (load).
                    /// </summary>
                    public const string Text01 = "読み込み";
                }
                public class RevitMEPFamilyMapping
                {
                    /// <summary>
                    /// Holds the label used for an unknown part.
                    /// </summary>
                    public const string Text01 = "不明な部材";
                }
            }
            /// <summary>
            /// Text01 and Text02 read item and content, which suit the two columns of a key and
            /// value list. Text03 is attribute copy and Text04 is none.
            /// </summary>
            public class ReferenceEntityParameter
            {
                public const string Text01 = "項目";
                public const string Text02 = "内容";
                public const string Text03 = "属性コピー";
                public const string Text04 = "なし";
            }
            public class OptionMiniBar
            {
                /// <summary>
                /// This and each Option class after it holds one Text01 label; here it is the mini
                /// toolbar.
                /// </summary>
                public const string Text01 = "ミニツールバー";
            }
            public class OptionTempSelect
            {
                /// <summary>
                /// Labels provisional selection.
                /// </summary>
                public const string Text01 = "仮選択";
            }
            public class OptionSelectRange
            {
                /// <summary>
                /// Labels the selection range.
                /// </summary>
                public const string Text01 = "選択範囲";
            }
            public class OptionRevisePoint
            {
                /// <summary>
                /// Labels coordinate correction.
                /// </summary>
                public const string Text01 = "座標補正";
            }
            public class OptionSearchPoint
            {
                /// <summary>
                /// Labels significant points ("有意点").
                /// </summary>
                public const string Text01 = "有意点";
            }
            public class OptionDragMeasure
            {
                /// <summary>
                /// Labels the measure tool.
                /// </summary>
                public const string Text01 = "メジャー";
            }
            public class OptionViewPoint
            {
                /// <summary>
                /// Labels the display of coordinate values.
                /// </summary>
                public const string Text01 = "座標値の表示";
            }
            public partial class SpotPartsHeight
            {
                /// <summary>
                /// SpotPartsHeight is declared partial, so other declarations may add constants to
                /// it; this declaration contributes only the height label "高さ".
                /// </summary>
                public const string Text01 = "高さ";
            }
        }
    }
}
