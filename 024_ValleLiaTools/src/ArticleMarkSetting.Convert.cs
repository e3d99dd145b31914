/*
 * Builds a fixed table of 512 text rows and returns it in a new list on every call. Each row ties
 * a category and a display label to a run of item names and numbers, followed by triples that map
 * some of those items back to wording in the label. The method takes no input and reads no fields,
 * so the result depends only on the literals below. Rows are grouped by category numbers 1 to 30
 * and come back in the order they are added. Nothing here parses, checks or removes duplicates, so
 * the row format must be kept by hand.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public partial class ArticleMarkSetting
    {
        /// <summary>
        /// 変換マスター文字列リスト取得
        /// </summary>
        public List<string> GetConvert06000008()
        {
            // A fresh list is created on each call, so a caller that sorts, filters or appends to
            // the result does not change what later calls return. Building 512 strings each time
            // also means a caller that needs the table repeatedly pays that cost every time it
            // asks. Because the list starts empty and only Add is used, its Count after the last
            // Add is exactly the number of rows written below.
            List<string> convertList = new List<string>();

            // Row format, worked on this row. Splitting the text before the first comma on '_'
            // gives: 照明設備 (category text), 1 (category number), VVF2.0-3C(PF22) (display label), 1
            // (running number), then name/number pairs VVF2.0-3C/183 and F2101/1503, and a final
            // empty piece from the trailing underscore. After the comma, F2101|1503|PF22 splits on
            // '|' into three fields: an item name and number taken from the pairs, and the label
            // wording that item stands for. Here only the conduit gets a triple, because the cable
            // name already matches the label.
            convertList.Add("照明設備_1_VVF2.0-3C(PF22)_1_VVF2.0-3C_183_F2101_1503_,F2101|1503|PF22");
            // The number after each item name goes with that name throughout this table: VVF2.0-2C
            // is paired with 182 here and in every later row that lists it. The same holds for
            // F2101 and 1503. Editing one occurrence without the others would make the same item
            // carry two numbers in different rows. In this category, PF22 in a label maps to
            // F2101|1503, and PF16 maps to F283|1502.
            convertList.Add("照明設備_1_VVF2.0-2C(PF22)_2_VVF2.0-2C_182_F2101_1503_,F2101|1503|PF22");
            convertList.Add("照明設備_1_VVF1.6-3C(PF16)_3_VVF1.6-3C_181_F283_1502_,F283|1502|PF16");
            convertList.Add("照明設備_1_VVF1.6-2C(PF16)_4_VVF1.6-2C_180_F283_1502_,F283|1502|PF16");
            // An "x2" label lists the repeated cable once per copy. Here the pairs are
            // VVF2.0-3C/183 twice, followed by the conduit F10/1504. The triple list still holds
            // only the conduit, so the number of triples is not tied to the number of pairs. PF28
            // in this category maps to F10|1504.
            convertList.Add("照明設備_1_VVF2.0-3Cx2(PF28)_5_VVF2.0-3C_183_VVF2.0-3C_183_F10_1504_,F10|1504|PF28");
            convertList.Add("照明設備_1_VVF2.0-2C+3C(PF28)_6_VVF2.0-2C_182_VVF2.0-3C_183_F10_1504_,F10|1504|PF28");
            // The 内1Cアース suffix is part of the display label only. The pairs and the triple are
            // the same as for a plain VVF2.0-3C row with the same conduit size. A separate row
            // still exists because its label text and running number differ. E25 maps to F217|1495
            // here, and E19 to F215|1494 on the next rows.
            convertList.Add("照明設備_1_VVF2.0-3C(E25) 内1Cアース_7_VVF2.0-3C_183_F217_1495_,F217|1495|E25");
            convertList.Add("照明設備_1_VVF1.6-3C(E19) 内1Cアース_8_VVF1.6-3C_181_F215_1494_,F215|1494|E19");
            convertList.Add("照明設備_1_VVF1.6-2C(E19)_9_VVF1.6-2C_180_F215_1494_,F215|1494|E19");
            // The conduit part of a label need not be a size code. Here the wording レースウェイ is
            // mapped from item EM-7C-2E|1573. This same pair and triple is used for every later
            // row whose label ends in (レースウェイ), including those in categories 20 and 30.
            convertList.Add("照明設備_1_VVF2.0-3C(レースウェイ)_10_VVF2.0-3C_183_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            // When the listed cable differs from the cable named in the label, a triple is added
            // for it too. The triples are separated by commas in the same order as the pairs:
            // CPEV-S1.2-6P|528|CPEV1.2-1P first, then F283|1502|PF16. So the text after the first
            // comma can hold one or more triples, and anything that splits on ',' sees three
            // pieces here instead of two.
            convertList.Add("照明設備_1_CPEV1.2-1P(PF16)_11_CPEV-S1.2-6P_528_F283_1502_,CPEV-S1.2-6P|528|CPEV1.2-1P,F283|1502|PF16");
            convertList.Add("照明設備_1_CPEV1.2-2P(PF16)_12_CPEV-S1.2-7P_529_F283_1502_,CPEV-S1.2-7P|529|CPEV1.2-2P,F283|1502|PF16");
            convertList.Add("照明設備_1_CPEV1.2-3P(PF22)_13_CPEV-S1.2-8P_530_F2101_1503_,CPEV-S1.2-8P|530|CPEV1.2-3P,F2101|1503|PF22");
            convertList.Add("照明設備_1_CPEV1.2-1P(E19)_14_VVF1.6-2C_180_F215_1494_,VVF1.6-2C|180|CPEV1.2-1P,F215|1494|E19");
            convertList.Add("照明設備_1_CPEV1.2-2P(E19)_15_CPEV-S1.2-7P_529_F215_1494_,CPEV-S1.2-7P|529|CPEV1.2-2P,F215|1494|E19");
            convertList.Add("照明設備_1_CPEV1.2-3P(E25)_16_CPEV-S1.2-8P_530_F217_1495_,CPEV-S1.2-8P|530|CPEV1.2-3P,F217|1495|E25");
            convertList.Add("照明設備_1_EM-EEF2.0-3C(PF22)_17_EM-EEF2.6-2C_1010_F2101_1503_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,F2101|1503|PF22");
            // A label without a parenthesised conduit has a single pair and a single triple. Here
            // EM-CPEE1.2-5P/1325 is mapped back to EM-CPEE1.2-3P. The segment after the trailing
            // underscore of the pair list is the only text after the comma.
            convertList.Add("照明設備_1_EM-CPEE1.2-3P_18_EM-CPEE1.2-5P_1325_,EM-CPEE1.2-5P|1325|EM-CPEE1.2-3P");
            convertList.Add("照明設備_1_CV5.5-3C(PF28)_19_CV5.5-3C_106_F10_1504_,F10|1504|PF28");
            // This label names three conductors. The pairs list IV5.5/14 twice and IV2.0/5 once,
            // in the same order as the label, followed by the conduit. Only the conduit gets a
            // triple. This shows that an item whose name does not appear word for word in the
            // label does not always get a triple. Whether a triple exists is decided row by row in
            // these literals, not by a rule applied in code.
            convertList.Add("照明設備_1_IV5.5x2+E2.0(E19)_20_IV5.5_14_IV5.5_14_IV2.0_5_F215_1494_,F215|1494|E19");
            convertList.Add("照明設備_1_IV2.0x3(E25)_21_IV2.0_5_IV2.0_5_IV2.0_5_F217_1495_,F217|1495|E25");
            // Category 2 starts here and its running numbers continue from 22 rather than
            // restarting. Across the table, the running number rises by one per row from 1 to 512
            // in the order of the Add calls. A row inserted in the middle without renumbering the
            // rows after it would break that sequence. This category adds PFS sizes: PFS16 maps to
            // F17|1507 and, below, PFS22 to F24|1508. G22 is mapped from PF42|1482.
            convertList.Add("コンセント設備_2_VVF2.0-3C(PF22)_22_VVF2.0-3C_183_F2101_1503_,F2101|1503|PF22");
            convertList.Add("コンセント設備_2_VVF2.0-3C(PFS16)_23_VVF2.0-3C_183_F17_1507_,F17|1507|PFS16");
            convertList.Add("コンセント設備_2_VVF2.0-3C(E25)_24_VVF2.0-3C_183_F217_1495_,F217|1495|E25");
            convertList.Add("コンセント設備_2_VVF2.0-3C(G22)_25_VVF2.0-3C_183_PF42_1482_,PF42|1482|G22");
            convertList.Add("コンセント設備_2_VVF2.6-3C(PFS22)_26_VVF2.6-3C_185_F24_1508_,F24|1508|PFS22");
            convertList.Add("コンセント設備_2_VVF2.6-3C(E25)_27_VVF2.6-3C_185_F217_1495_,F217|1495|E25");
            convertList.Add("コンセント設備_2_IV2.0x3(E25)_28_IV2.0_5_IV2.0_5_IV2.0_5_F217_1495_,F217|1495|E25");
            convertList.Add("コンセント設備_2_IV1.6x2(E19)_29_IV1.6_4_IV1.6_4_F215_1494_,F215|1494|E19");
            convertList.Add("コンセント設備_2_IV2.0x3(PFS16)_30_IV2.0_5_IV2.0_5_IV2.0_5_F17_1507_,F17|1507|PFS16");
            convertList.Add("コンセント設備_2_IV1.6x2(PFS16)_31_IV1.6_4_IV1.6_4_F17_1507_,F17|1507|PFS16");
            // A 空配管 row has no cable pair. Its only pair is the conduit F17/1507, which is also
            // its only triple. Every 空配管 row in the table follows this one-pair, one-triple shape,
            // with the conduit item set by the size in the label.
            convertList.Add("コンセント設備_2_空配管(PFS16)_32_F17_1507_,F17|1507|PFS16");
            // E31 in a label maps to F224|1496. The label's cable CV5.5-4C is listed as
            // CV5.5-4C/107, and because the name matches the label, no cable triple is added.
            convertList.Add("コンセント設備_2_CV5.5-4C(E31)_33_CV5.5-4C_107_F224_1496_,F224|1496|E31");
            // There are two cable pairs here, EM-EEF2.6-2C/1010 and IV2.0/5. Only the first gets a
            // triple, mapped back to EM-EEF2.0-3C. The IV2.0 item, which matches the "E2.0" part
            // of the label, has none. The conduit triple comes last, as in the other rows.
            convertList.Add("コンセント設備_2_EM-EEF2.0-3C E2.0(PF22)_34_EM-EEF2.6-2C_1010_IV2.0_5_F2101_1503_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,F2101|1503|PF22");
            // Category 3 begins, again continuing the running numbers at 35. The category text
            // contains the half-width middle dot '･'. A lookup that compares category text must
            // use the same character, since a full-width dot is a different string. CD16 maps to
            // F50|1511 and CD22 to F63|1512 in the rows below.
            convertList.Add("非常照明･誘導灯設備_3_VVF2.0-2C(PF16)_35_VVF2.0-2C_182_F283_1502_,F283|1502|PF16");
            // The label says VVF2.0-3C but the listed cable is VVF2.0-2C/182, so a cable triple is
            // added ahead of the conduit triple. The row just above uses the same cable name in
            // its label and has no cable triple. Comparing the two shows how a single differing
            // name changes the triple count from one to two.
            convertList.Add("非常照明･誘導灯設備_3_VVF2.0-3C(PF16)_36_VVF2.0-2C_182_F283_1502_,VVF2.0-2C|182|VVF2.0-3C,F283|1502|PF16");
            convertList.Add("非常照明･誘導灯設備_3_VVF1.6-2C(PF16)_37_VVF1.6-2C_180_F283_1502_,F283|1502|PF16");
            convertList.Add("非常照明･誘導灯設備_3_VVF1.6-3C(PF16)_38_VVF1.6-3C_181_F283_1502_,F283|1502|PF16");
            convertList.Add("非常照明･誘導灯設備_3_VVF2.0-2C(E19)_39_VVF2.0-2C_182_F215_1494_,F215|1494|E19");
            convertList.Add("非常照明･誘導灯設備_3_VVF2.0-2C(CD16)_40_VVF2.0-2C_182_F50_1511_,F50|1511|CD16");
            convertList.Add("非常照明･誘導灯設備_3_VVF2.0-3C(CD22)_41_VVF2.0-3C_183_F63_1512_,F63|1512|CD22");
            convertList.Add("非常照明･誘導灯設備_3_FP-C2.0-2C(PF22)_42_FP-C2.0-2C_635_F2101_1503_,F2101|1503|PF22");
            convertList.Add("非常照明･誘導灯設備_3_FP-C5.5-2C(PF28)_43_FP-C5.5-2C_673_F10_1504_,F10|1504|PF28");
            convertList.Add("非常照明･誘導灯設備_3_FP-C2.0-2C(E25)_44_FP-C2.0-2C_635_F217_1495_,F217|1495|E25");
            convertList.Add("非常照明･誘導灯設備_3_FP-C5.5-2C(E31)_45_FP-C5.5-2C_673_F224_1496_,F224|1496|E31");
            convertList.Add("非常照明･誘導灯設備_3_HP1.2-2C(PF16)_46_HP1.2-2C_768_F283_1502_,F283|1502|PF16");
            convertList.Add("非常照明･誘導灯設備_3_HP1.2-4C(PF22)_47_HP1.2-4C_770_F2101_1503_,F2101|1503|PF22");
            convertList.Add("非常照明･誘導灯設備_3_HP1.2-3P(PF22)_48_HP1.2-4P_778_F2101_1503_,HP1.2-4P|778|HP1.2-3P,F2101|1503|PF22");
            // Item names in the pairs can coincide with size wording used as labels elsewhere.
            // G28/1462 is a cable item here, while G28 is a label conduit size in category 14,
            // mapped from CD14|1486. A name on its own therefore does not say whether it is a
            // cable or a conduit. Its number, 1462 here, is what separates the two uses.
            convertList.Add("非常照明･誘導灯設備_3_EM-HP1.2-2C(PF22)_49_G28_1462_F2101_1503_,G28|1462|EM-HP1.2-2C,F2101|1503|PF22");
            convertList.Add("非常照明･誘導灯設備_3_EM-HP1.2-4C(PF22)_50_G42_1464_F2101_1503_,G42|1464|EM-HP1.2-4C,F2101|1503|PF22");
            convertList.Add("非常照明･誘導灯設備_3_EM-EEF2.0-3C(PF22) 内1Cアース_51_EM-EEF2.6-2C_1010_F2101_1503_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,F2101|1503|PF22");
            convertList.Add("非常照明･誘導灯設備_3_AE1.2-2C(PF16)_52_CPEV1.2-4P_467_F283_1502_,CPEV1.2-4P|467|AE1.2-2C,F283|1502|PF16");
            convertList.Add("非常照明･誘導灯設備_3_IV2.0x2(CD16)_53_IV2.0_5_IV2.0_5_F50_1511_,F50|1511|CD16");
            convertList.Add("非常照明･誘導灯設備_3_IV2.0x3(E19)_54_IV2.0_5_IV2.0_5_IV2.0_5_F215_1494_,F215|1494|E19");
            // Category 4 begins at running number 55. Its first rows repeat label wording from
            // category 1, such as VVF2.0-3C(PF22), with identical pairs and triples. Labels are
            // therefore only unique together with their category. Code that looks rows up by label
            // alone would find more than one match.
            convertList.Add("幹線･動力設備_4_VVF2.0-3C(PF22)_55_VVF2.0-3C_183_F2101_1503_,F2101|1503|PF22");
            convertList.Add("幹線･動力設備_4_VVF2.0-3C(PF22) 内1Cアース_56_VVF2.0-3C_183_F2101_1503_,F2101|1503|PF22");
            convertList.Add("幹線･動力設備_4_VVF2.0-2C(PF22)_57_VVF2.0-2C_182_F2101_1503_,F2101|1503|PF22");
            convertList.Add("幹線･動力設備_4_VVF2.0-3C(CD22) 内1Cアース_58_VVF2.0-3C_183_F63_1512_,F63|1512|CD22");
            convertList.Add("幹線･動力設備_4_VVF2.0-2C(CD16)_59_VVF2.0-2C_182_F50_1511_,F50|1511|CD16");
            // Labels in this part use a bare number for the conduit. The triple E75|1476|31 maps
            // the item to the text "31", and the cable triple maps CV3.5-3C/102 back to CV5.5-3C.
            // With both, the text after the first comma holds two triples.
            convertList.Add("幹線･動力設備_4_CV5.5-3C(31)_60_CV3.5-3C_102_E75_1476_,CV3.5-3C|102|CV5.5-3C,E75|1476|31");
            // PF16/1478 is used here as an item with the number 1478 and maps to the label wording
            // "51". In the PF label rows, PF16 is instead the wording mapped from F283|1502. The
            // same text thus appears as an item name in one row and as label wording in another,
            // with different numbers.
            convertList.Add("幹線･動力設備_4_CV5.5-3Cx2(51)_61_CV5.5-3C_106_CV5.5-3C_106_PF16_1478_,PF16|1478|51");
            convertList.Add("幹線･動力設備_4_CV5.5-3Cx4(63)_62_CV5.5-3C_106_CV5.5-3C_106_CV5.5-3C_106_CV5.5-3C_106_PF22_1479_,PF22|1479|63");
            convertList.Add("幹線･動力設備_4_CV5.5-3Cx6(75)_63_CV5.5-3C_106_CV5.5-3C_106_CV5.5-3C_106_CV5.5-3C_106_CV5.5-3C_106_CV5.5-3C_106_PF28_1480_,PF28|1480|75");
            convertList.Add("幹線･動力設備_4_CV5.5-4C(31)_64_CV3.5-4C_103_E75_1476_,CV3.5-4C|103|CV5.5-4C,E75|1476|31");
            convertList.Add("幹線･動力設備_4_CV5.5-4Cx2(51)_65_CV5.5-4C_107_CV5.5-4C_107_PF16_1478_,PF16|1478|51");
            convertList.Add("幹線･動力設備_4_CV5.5-4Cx4(63)_66_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_PF22_1479_,PF22|1479|63");
            convertList.Add("幹線･動力設備_4_CV5.5-4Cx6(75)_67_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_PF28_1480_,PF28|1480|75");
            // Eight CV5.5-4C/107 pairs are followed by two PF22/1479 pairs, matching "x8" and
            // "63x2" in the label. The triple list has a single PF22|1479|63 entry. Repeated items
            // are listed once per copy among the pairs but only once among the triples.
            convertList.Add("幹線･動力設備_4_CV5.5-4Cx8(63x2)_68_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_CV5.5-4C_107_PF22_1479_PF22_1479_,PF22|1479|63");
            convertList.Add("幹線･動力設備_4_IV2.0x3(E25)_69_IV2.0_5_IV2.0_5_IV2.0_5_F217_1495_,F217|1495|E25");
            // Category 5 rows each carry a cable triple and a conduit triple. The cable triple's
            // third field spells out the label's cable wording, for example 6.6kV FPT22 mapped
            // from EM-HP1.2-30P/1452. FEP100 maps to EM-S-5C-FB|1577 and, below, FEP125 to
            // EM-3C-2E|1570.
            convertList.Add("引込_5_6.6kV FPT22(FEP100)_70_EM-HP1.2-30P_1452_EM-S-5C-FB_1577_,EM-HP1.2-30P|1452|6.6kV FPT22,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV FPT38(FEP100)_71_EM-HP1.2-4C_1443_EM-S-5C-FB_1577_,EM-HP1.2-4C|1443|6.6kV FPT38,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV FPT60(FEP100)_72_STP0.5-4P_1614_EM-S-5C-FB_1577_,STP0.5-4P|1614|6.6kV FPT60,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV FPT80(FEP100)_73_EM-HP1.2-3P_1447_EM-S-5C-FB_1577_,EM-HP1.2-3P|1447|6.6kV FPT80,EM-S-5C-FB|1577|FEP100");
            // The cable pair names item 6.6kV FPT22/1615, which is text that also appears as label
            // wording in the first row of this category. Whether a name is an item or label
            // wording depends on where it sits in the row: before the comma among the pairs, or in
            // the third field of a triple.
            convertList.Add("引込_5_6.6kV FPT100(FEP100)_74_6.6kV FPT22_1615_EM-S-5C-FB_1577_,6.6kV FPT22|1615|6.6kV FPT100,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV FPT150(FEP100)_75_6.6kV FPT38_1616_EM-S-5C-FB_1577_,6.6kV FPT38|1616|6.6kV FPT150,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV FPT250(FEP125)_76_6.6kV FPT80_1618_EM-3C-2E_1570_,6.6kV FPT80|1618|6.6kV FPT250,EM-3C-2E|1570|FEP125");
            convertList.Add("引込_5_6.6kV CVT38(FEP100)_77_6.6kV FPT100_1619_EM-S-5C-FB_1577_,6.6kV FPT100|1619|6.6kV CVT38,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV CVT60(FEP100)_78_6.6kV FPT150_1620_EM-S-5C-FB_1577_,6.6kV FPT150|1620|6.6kV CVT60,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV CVT100(FEP80)_79_6.6kV FPT200_1621_,6.6kV FPT200|1621|6.6kV CVT100,|FEP80");
            convertList.Add("引込_5_6.6kV EM-CET38(FEP80)_80_6.6kV FPT250_1622_,6.6kV FPT250|1622|6kV EM-CET38,|FEP80");
            convertList.Add("引込_5_6.6kV EM-CET60(FEP100)_81_6.6kV CVT38_1623_EM-S-5C-FB_1577_,6.6kV CVT38|1623|6kV EM-CET60,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV EM-CET100(FEP100)_82_6.6kV CVT60_1624_EM-S-5C-FB_1577_,6.6kV CVT60|1624|6kV EM-CET100,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_6.6kV EM-CET150(FEP100)_83_6.6kV CVT100_1625_EM-S-5C-FB_1577_,6.6kV CVT100|1625|6kV EM-CET150,EM-S-5C-FB|1577|FEP100");
            // A 予備 row carries only the conduit pair and its triple, like a 空配管 row. Here
            // 4S11-EM/1558 maps to FEP30, and in the next row 4S8G/1560 maps to FEP50.
            convertList.Add("引込_5_予備(FEP30)_84_4S11-EM_1558_,4S11-EM|1558|FEP30");
            convertList.Add("引込_5_予備(FEP50)_85_4S8G_1560_,4S8G|1560|FEP50");
            // This row has no pairs between the running number and the comma. Splitting the
            // pre-comma text on '_' yields only the category text, category number, label, running
            // number and the trailing empty piece. The text after the comma holds only the label
            // wording, FEP80, after a '|'.
            convertList.Add("引込_5_予備(FEP80)_86_,|FEP80");
            convertList.Add("引込_5_予備(FEP100)_87_EM-S-5C-FB_1577_,EM-S-5C-FB|1577|FEP100");
            convertList.Add("引込_5_予備(FEP125)_88_EM-3C-2E_1570_,EM-3C-2E|1570|FEP125");
            // Category 6 begins at running number 89. Its AE and CPEV rows map each label cable to
            // a CPEV item with a different number. AE1.2-2C, for instance, maps from
            // CPEV1.2-4P/467, the same mapping used in category 3 and again in category 8.
            convertList.Add("弱電設備_6_AE1.2-2C(PF16)_89_CPEV1.2-4P_467_F283_1502_,CPEV1.2-4P|467|AE1.2-2C,F283|1502|PF16");
            convertList.Add("弱電設備_6_AE1.2-3C(PF16)_90_CPEV1.2-5P_468_F283_1502_,CPEV1.2-5P|468|AE1.2-3C,F283|1502|PF16");
            convertList.Add("弱電設備_6_AE1.2-4C(PF16)_91_CPEV1.2-6P_469_F283_1502_,CPEV1.2-6P|469|AE1.2-4C,F283|1502|PF16");
            convertList.Add("弱電設備_6_AE1.2-3P(PF22)_92_CPEV1.2-10P_473_F2101_1503_,CPEV1.2-10P|473|AE1.2-3P,F2101|1503|PF22");
            convertList.Add("弱電設備_6_AE1.2-5P(PF22)_93_CPEV1.2-20P_475_F2101_1503_,CPEV1.2-20P|475|AE1.2-5P,F2101|1503|PF22");
            convertList.Add("弱電設備_6_AE1.2-10P(PF28)_94_CPEV1.2-50P_479_F10_1504_,CPEV1.2-50P|479|AE1.2-10P,F10|1504|PF28");
            convertList.Add("弱電設備_6_AE0.9-2C(PF16)_95_CPEV0.9-5P_448_F283_1502_,CPEV0.9-5P|448|AE0.9-2C,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-AE0.9-2C(PF16)_96_EM-AE0.9-4C_1398_F283_1502_,EM-AE0.9-4C|1398|EM-AE0.9-2C,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-AE0.9-3C(PF16)_97_EM-AE0.9-5C_1399_F283_1502_,EM-AE0.9-5C|1399|EM-AE0.9-3C,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-AE0.9-4C(PF16)_98_EM-AE0.9-6C_1400_F283_1502_,EM-AE0.9-6C|1400|EM-AE0.9-4C,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-AE0.9-6C(PF16)_99_EM-AE0.9-3P_1402_F283_1502_,EM-AE0.9-3P|1402|EM-AE0.9-6C,F283|1502|PF16");
            // EM-AE0.9-5P maps from EM-AE0.9-7P/1406. In this block each EM-AE label gets its own
            // item number, from 1398 to 1406 across these rows. No two labels here share one.
            convertList.Add("弱電設備_6_EM-AE0.9-5P(PF16)_100_EM-AE0.9-7P_1406_F283_1502_,EM-AE0.9-7P|1406|EM-AE0.9-5P,F283|1502|PF16");
            convertList.Add("弱電設備_6_HP1.2-2C(PF16)_101_HP1.2-2C_768_F283_1502_,F283|1502|PF16");
            convertList.Add("弱電設備_6_HP1.2-3C(PF16)_102_HP1.2-3C_769_F283_1502_,F283|1502|PF16");
            convertList.Add("弱電設備_6_HP1.2-5P(PF22)_103_HP1.2-7P_780_F2101_1503_,HP1.2-7P|780|HP1.2-5P,F2101|1503|PF22");
            convertList.Add("弱電設備_6_HP1.2-10P(PF22)_104_HP1.2-15P_782_F2101_1503_,HP1.2-15P|782|HP1.2-10P,F2101|1503|PF22");
            convertList.Add("弱電設備_6_HP1.2-2C(E19)_105_HP1.2-2C_768_F215_1494_,F215|1494|E19");
            convertList.Add("弱電設備_6_HP1.2-3C(E19)_106_HP1.2-3C_769_F215_1494_,F215|1494|E19");
            convertList.Add("弱電設備_6_HP1.2-10P(E31)_107_HP1.2-15P_782_F224_1496_,HP1.2-15P|782|HP1.2-10P,F224|1496|E31");
            convertList.Add("弱電設備_6_HP1.2-20P(E39)_108_HP1.2-25P_784_F230_1497_,HP1.2-25P|784|HP1.2-20P,F230|1497|E39");
            convertList.Add("弱電設備_6_HP1.2-30P(E39)_109_HP1.2-40P_786_F230_1497_,HP1.2-40P|786|HP1.2-30P,F230|1497|E39");
            // E51 maps to F238|1498 and E39, on the rows above, to F230|1497. These are the
            // largest E sizes in the table, and each is reached only through HP cable rows in this
            // category.
            convertList.Add("弱電設備_6_HP1.2-50P(E51)_110_HP1.2-75P_788_F238_1498_,HP1.2-75P|788|HP1.2-50P,F238|1498|E51");
            convertList.Add("弱電設備_6_EM-HP1.2-2C(PF16)_111_G28_1462_F283_1502_,G28|1462|EM-HP1.2-2C,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-HP1.2-3C(PF16)_112_G36_1463_F283_1502_,G36|1463|EM-HP1.2-3C,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-HP1.2-4C(PF16)_113_G42_1464_F283_1502_,G42|1464|EM-HP1.2-4C,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-HP1.2-5P(PF22)_114_G104_1469_F2101_1503_,G104|1469|EM-HP1.2-5P,F2101|1503|PF22");
            // The cable item here is named E19 with the number 1470. E19 also appears as label
            // wording for a conduit, mapped from F215|1494. As with G28 and PF16, the number
            // rather than the name tells the two uses apart.
            convertList.Add("弱電設備_6_EM-HP1.2-10P(PF28)_115_E19_1470_F10_1504_,E19|1470|EM-HP1.2-10P,F10|1504|PF28");
            convertList.Add("弱電設備_6_EM-HP1.2-15P(PF28)_116_E25_1471_F10_1504_,E25|1471|EM-HP1.2-15P,F10|1504|PF28");
            convertList.Add("弱電設備_6_EM-HP1.2-20P(PF28)_117_E31_1472_F10_1504_,E31|1472|EM-HP1.2-20P,F10|1504|PF28");
            convertList.Add("弱電設備_6_EM-HP1.2-30P(PF36)_118_E39_1473_F12_1505_,E39|1473|EM-HP1.2-30P,F12|1505|PF36");
            convertList.Add("弱電設備_6_CPEV1.2-3P(PF22)_119_CPEV-S1.2-8P_530_F2101_1503_,CPEV-S1.2-8P|530|CPEV1.2-3P,F2101|1503|PF22");
            // This label has no conduit part, so the row has one pair and one triple,
            // CPEV-S1.2-75P|539|CPEV1.2-20P. The pair list ends with a single trailing underscore
            // before the comma.
            convertList.Add("弱電設備_6_CPEV1.2-20P_120_CPEV-S1.2-75P_539_,CPEV-S1.2-75P|539|CPEV1.2-20P");
            convertList.Add("弱電設備_6_CPEV0.9-5P(PF16)_121_CPEV-S0.9-10P_512_F283_1502_,CPEV-S0.9-10P|512|CPEV0.9-5P,F283|1502|PF16");
            convertList.Add("弱電設備_6_CPEVS1.2-5Pr(PFS22)_122_CCP0.5-30P_591_F24_1508_,CCP0.5-30P|591|CPEV-S1.2-5P,F24|1508|PFS22");
            convertList.Add("弱電設備_6_S-5C-FB(PF16)_123_D202-12P-EM_1608_F283_1502_,D202-12P-EM|1608|S-5C-FB,F283|1502|PF16");
            convertList.Add("弱電設備_6_S-7C-FB(PF22)_124_D202-25P-EM_1610_F2101_1503_,D202-25P-EM|1610|S-7C-FB,F2101|1503|PF22");
            convertList.Add("弱電設備_6_5C-FB(PF16)_125_D102-50ALV_1599_F283_1502_,D102-50ALV|1599|5C-FB,F283|1502|PF16");
            convertList.Add("弱電設備_6_7C-FB(PF22)_126_D102-60ALV_1600_F2101_1503_,D102-60ALV|1600|7C-FB,F2101|1503|PF22");
            convertList.Add("弱電設備_6_EM-S-5C-FB(PF16)_127_D202-12P-EM_1608_F283_1502_,D202-12P-EM|1608|EM-S-5C-FB,F283|1502|PF16");
            convertList.Add("弱電設備_6_EM-S-7C-FB(PF22)_128_D202-25P-EM_1610_F2101_1503_,D202-25P-EM|1610|EM-S-7C-FB,F2101|1503|PF22");
            // Rows in this block have no conduit. Each pairs a TKEV or EM-TKEE label with one
            // other item of the same family and number, and the one triple maps it back.
            convertList.Add("弱電設備_6_TKEV0.5-10P_129_TKEV0.5-20P_1237_,TKEV0.5-20P|1237|TKEV0.5-10P");
            convertList.Add("弱電設備_6_TKEV0.5-20P_130_TKEV0.5-30P_1238_,TKEV0.5-30P|1238|TKEV0.5-20P");
            convertList.Add("弱電設備_6_TKEV0.5-30P_131_TKEV0.5-40P_1239_,TKEV0.5-40P|1239|TKEV0.5-30P");
            convertList.Add("弱電設備_6_EM-TKEE0.5-5P_132_EM-TKEE0.5-20P_1263_,EM-TKEE0.5-20P|1263|EM-TKEE0.5-5P");
            convertList.Add("弱電設備_6_EM-TKEE0.5-10P_133_EM-TKEE0.5-30P_1264_,EM-TKEE0.5-30P|1264|EM-TKEE0.5-10P");
            convertList.Add("弱電設備_6_EM-TKEE0.5-20P_134_EM-TKEE0.5-40P_1265_,EM-TKEE0.5-40P|1265|EM-TKEE0.5-20P");
            // The EM-TKEE0.5-30P label maps from EM-TKEE0.5-40P/1265, the same item and number as
            // the 20P row above. Several labels can thus point to one item; the mapping from
            // labels to items is not one-to-one.
            convertList.Add("弱電設備_6_EM-TKEE0.5-30P_135_EM-TKEE0.5-40P_1265_,EM-TKEE0.5-40P|1265|EM-TKEE0.5-30P");
            convertList.Add("弱電設備_6_EM-TKEE0.5-50P_136_EM-TKEE0.5-200P_1268_,EM-TKEE0.5-200P|1268|EM-TKEE0.5-50P");
            // EM-TKEE0.5-100P maps from EM-TKEE0.65-10P/1269. The item need not share the label's
            // size digits; the pairing is simply whatever the row lists.
            convertList.Add("弱電設備_6_EM-TKEE0.5-100P_137_EM-TKEE0.65-10P_1269_,EM-TKEE0.65-10P|1269|EM-TKEE0.5-100P");
            convertList.Add("弱電設備_6_EM-TKEE0.5-200P_138_EM-TKEE0.65-20P_1270_,EM-TKEE0.65-20P|1270|EM-TKEE0.5-200P");
            // UTP0.5-4P in three conduit sizes maps from EM-HP1.2-10P/1449 each time. Only the
            // conduit pair and its triple change between these rows. The "(Cat5e)" suffix in two
            // of the labels leaves the triples unchanged.
            convertList.Add("弱電設備_6_UTP0.5-4P(PF16)_139_EM-HP1.2-10P_1449_F283_1502_,EM-HP1.2-10P|1449|UTP0.5-4P,F283|1502|PF16");
            convertList.Add("弱電設備_6_UTP0.5-4P(PF22) (Cat5e)_140_EM-HP1.2-10P_1449_F2101_1503_,EM-HP1.2-10P|1449|UTP0.5-4P,F2101|1503|PF22");
            convertList.Add("弱電設備_6_UTP0.5-4P(E19) (Cat5e)_141_EM-HP1.2-10P_1449_F215_1494_,EM-HP1.2-10P|1449|UTP0.5-4P,F215|1494|E19");
            // These 空配管 rows give the single-pair, single-triple shape for PF22, PFS22 and E25.
            // Their conduit items are the same ones used by the cable rows with those sizes in
            // this category.
            convertList.Add("弱電設備_6_空配管(PF22)_142_F2101_1503_,F2101|1503|PF22");
            convertList.Add("弱電設備_6_空配管(PFS22)_143_F24_1508_,F24|1508|PFS22");
            convertList.Add("弱電設備_6_空配管(E25)_144_F217_1495_,F217|1495|E25");
            // Category 7 rows have no conduit. Each maps a CPEV0.9 label from a CPEV-S0.9 item,
            // for example CPEV0.9-1P from CPEV-S0.9-6P/508. The same five mappings are repeated
            // under category 8 below.
            convertList.Add("中央監視設備_7_CPEV0.9-1P_145_CPEV-S0.9-6P_508_,CPEV-S0.9-6P|508|CPEV0.9-1P");
            convertList.Add("中央監視設備_7_CPEV0.9-2P_146_CPEV-S0.9-7P_509_,CPEV-S0.9-7P|509|CPEV0.9-2P");
            convertList.Add("中央監視設備_7_CPEV0.9-3P_147_CPEV-S0.9-8P_510_,CPEV-S0.9-8P|510|CPEV0.9-3P");
            convertList.Add("中央監視設備_7_CPEV0.9-5P_148_CPEV-S0.9-10P_512_,CPEV-S0.9-10P|512|CPEV0.9-5P");
            convertList.Add("中央監視設備_7_CPEV0.9-10P_149_CPEV-S0.9-40P_517_,CPEV-S0.9-40P|517|CPEV0.9-10P");
            convertList.Add("中央監視設備_7_CPEV0.9-15P_150_CPEV-S0.9-50P_518_,CPEV-S0.9-50P|518|CPEV0.9-15P");
            // FCPEV1.2 labels map from CVV-S3.5 items with numbers 330 to 336 across this block.
            // Conduit triples follow for E25 and E39 and, on the last two rows, for FEP40 and
            // FEP50.
            convertList.Add("中央監視設備_7_FCPEV1.2-3P(E25)_151_CVV-S3.5-4C_330_F217_1495_,CVV-S3.5-4C|330|FCPEV1.2-3P,F217|1495|E25");
            convertList.Add("中央監視設備_7_FCPEV1.2-10P(E39)_152_CVV-S3.5-7C_333_F230_1497_,CVV-S3.5-7C|333|FCPEV1.2-10P,F230|1497|E39");
            convertList.Add("中央監視設備_7_FCPEV1.2-15P(E39)_153_CVV-S3.5-8C_334_F230_1497_,CVV-S3.5-8C|334|FCPEV1.2-15P,F230|1497|E39");
            convertList.Add("中央監視設備_7_FCPEV1.2-20P(FEP40)_154_CVV-S3.5-10C_335_4S6G_1559_,CVV-S3.5-10C|335|FCPEV1.2-20P,4S6G|1559|FEP40");
            convertList.Add("中央監視設備_7_FCPEV1.2-30P(FEP50)_155_CVV-S3.5-12C_336_4S8G_1560_,CVV-S3.5-12C|336|FCPEV1.2-30P,4S8G|1560|FEP50");
            // Category 8 repeats the first five item mappings of category 7 with its own category
            // text, category number and running numbers 156 to 160. Changing one copy does not
            // change the other.
            convertList.Add("入退設備_8_CPEV0.9-1P_156_CPEV-S0.9-6P_508_,CPEV-S0.9-6P|508|CPEV0.9-1P");
            convertList.Add("入退設備_8_CPEV0.9-2P_157_CPEV-S0.9-7P_509_,CPEV-S0.9-7P|509|CPEV0.9-2P");
            convertList.Add("入退設備_8_CPEV0.9-3P_158_CPEV-S0.9-8P_510_,CPEV-S0.9-8P|510|CPEV0.9-3P");
            convertList.Add("入退設備_8_CPEV0.9-5P_159_CPEV-S0.9-10P_512_,CPEV-S0.9-10P|512|CPEV0.9-5P");
            convertList.Add("入退設備_8_CPEV0.9-10P_160_CPEV-S0.9-40P_517_,CPEV-S0.9-40P|517|CPEV0.9-10P");
            // CPEV-S0.9-1P maps from FCPEV0.9-100P/567. Across these four rows the item numbers
            // rise by one from 567 to 569, then 571. The pairing is whatever each row lists and
            // follows no pattern in the names.
            convertList.Add("入退設備_8_CPEV-S0.9-1P_161_FCPEV0.9-100P_567_,FCPEV0.9-100P|567|CPEV-S0.9-1P");
            convertList.Add("入退設備_8_CPEV-S0.9-2P_162_FCPEV0.9-150P_568_,FCPEV0.9-150P|568|CPEV-S0.9-2P");
            convertList.Add("入退設備_8_CPEV-S0.9-3P_163_FCPEV0.9-200P_569_,FCPEV0.9-200P|569|CPEV-S0.9-3P");
            convertList.Add("入退設備_8_CPEV-S0.9-5P_164_FCPEV1.2-2P_571_,FCPEV1.2-2P|571|CPEV-S0.9-5P");
            convertList.Add("入退設備_8_CPEV-S1.2-3P_165_CCP0.5-10P_589_,CCP0.5-10P|589|CPEV-S1.2-3P");
            convertList.Add("入退設備_8_EM-CPEE0.65-3P_166_EM-CPEE0.65-5P_1285_,EM-CPEE0.65-5P|1285|EM-CPEE0.65-3P");
            convertList.Add("入退設備_8_EM-CPEE0.9-5P_167_EM-CPEE0.9-7P_1307_,EM-CPEE0.9-7P|1307|EM-CPEE0.9-5P");
            convertList.Add("入退設備_8_AE1.2-5P_168_CPEV1.2-20P_475_,CPEV1.2-20P|475|AE1.2-5P");
            convertList.Add("入退設備_8_AE1.2-2C_169_CPEV1.2-4P_467_,CPEV1.2-4P|467|AE1.2-2C");
            convertList.Add("入退設備_8_AE1.2-3C_170_CPEV1.2-4P_467_,CPEV1.2-4P|467|AE1.2-3C");
            // The triple's third field is UTP0.5-4P, while the label reads UTP (Cat5e). The third
            // field does not have to be text taken from the label. It can be a different spelling
            // that names the same cable.
            convertList.Add("入退設備_8_UTP (Cat5e)_171_EM-HP1.2-10P_1449_,EM-HP1.2-10P|1449|UTP0.5-4P");
            convertList.Add("入退設備_8_STP (Cat5e)_172_EM-HP1.2-20P_1451_,EM-HP1.2-20P|1451|STP0.5-4P");
            convertList.Add("入退設備_8_EM-UTP0.5-4P_173_EM-HP1.2-15P_1450_,EM-HP1.2-15P|1450|EM-UTP0.5-4P");
            convertList.Add("入退設備_8_空配管(PF22)_174_F2101_1503_,F2101|1503|PF22");
            // Category 9 begins at running number 175. HP1.2-3C/769, HP1.2-2C/768 and HP1.2-4C/770
            // match their labels, so these rows carry only the PF16 triple. The P-count HP rows
            // below map from a larger P item.
            convertList.Add("防災設備_9_HP1.2-3C(PF16)_175_HP1.2-3C_769_F283_1502_,F283|1502|PF16");
            convertList.Add("防災設備_9_HP1.2-2C(PF16)_176_HP1.2-2C_768_F283_1502_,F283|1502|PF16");
            convertList.Add("防災設備_9_HP1.2-4C(PF16)_177_HP1.2-4C_770_F283_1502_,F283|1502|PF16");
            convertList.Add("防災設備_9_HP1.2-1P(PF16)_178_HP1.2-2P_776_F283_1502_,HP1.2-2P|776|HP1.2-1P,F283|1502|PF16");
            convertList.Add("防災設備_9_HP1.2-3P(PF16)_179_HP1.2-4P_778_F283_1502_,HP1.2-4P|778|HP1.2-3P,F283|1502|PF16");
            convertList.Add("防災設備_9_HP1.2-5P(PF22)_180_HP1.2-7P_780_F2101_1503_,HP1.2-7P|780|HP1.2-5P,F2101|1503|PF22");
            convertList.Add("防災設備_9_HP1.2-10P(PF28)_181_HP1.2-15P_782_F10_1504_,HP1.2-15P|782|HP1.2-10P,F10|1504|PF28");
            convertList.Add("防災設備_9_AE0.9-2C(PF16)_182_CPEV0.9-5P_448_F283_1502_,CPEV0.9-5P|448|AE0.9-2C,F283|1502|PF16");
            convertList.Add("防災設備_9_AE0.9-4C(PF16)_183_CPEV0.9-7P_450_F283_1502_,CPEV0.9-7P|450|AE0.9-4C,F283|1502|PF16");
            // The label names CVV3.5-4C and the item is CVV3.5-5C/252, so a cable triple is added.
            // The next row's label names CVV3.5-5C and has the same item, so it has no cable
            // triple. The pairs of the two rows are identical.
            convertList.Add("防災設備_9_CVV3.5-4C(PF28)_184_CVV3.5-5C_252_F10_1504_,CVV3.5-5C|252|CVV3.5-4C,F10|1504|PF28");
            convertList.Add("防災設備_9_CVV3.5-5C(PF28)_185_CVV3.5-5C_252_F10_1504_,F10|1504|PF28");
            // This category's text is a run of box-drawing characters, and it holds a single row
            // with number 10 and running number 186. Its pairs and triple equal those of the
            // 空配管(CD28) row in category 11.
            convertList.Add("────────_10_空配管(CD28)_186_F76_1513_,F76|1513|CD28");
            // Category 11 covers CD labels. CD16 maps to F50|1511, CD22 to F63|1512 and CD28 to
            // F76|1513. Labels use '×' (U+00D7) for multiples, while earlier categories use a
            // plain 'x', so code that searches label text must handle both characters.
            convertList.Add("CD管_11_VVF1.6-2C(CD16)_187_VVF1.6-2C_180_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_VVF1.6-3C(CD22)_188_VVF1.6-3C_181_F63_1512_,F63|1512|CD22");
            convertList.Add("CD管_11_VVF1.6-2C×2(CD22)_189_VVF1.6-2C_180_VVF1.6-2C_180_F63_1512_,F63|1512|CD22");
            // A two-cable label joined by "+" lists one pair per cable in label order,
            // VVF1.6-2C/180 then VVF1.6-3C/181, followed by the conduit. The names match the
            // label, so only the conduit triple appears.
            convertList.Add("CD管_11_VVF1.6-2C +1.6-3C(CD28)_190_VVF1.6-2C_180_VVF1.6-3C_181_F76_1513_,F76|1513|CD28");
            convertList.Add("CD管_11_VVF1.6-3C×2(CD28)_191_VVF1.6-3C_181_VVF1.6-3C_181_F76_1513_,F76|1513|CD28");
            convertList.Add("CD管_11_VVF2.0-2C(CD22)_192_VVF2.0-2C_182_F63_1512_,F63|1512|CD22");
            convertList.Add("CD管_11_VVF2.0-3C(CD22)_193_VVF2.0-3C_183_F63_1512_,F63|1512|CD22");
            convertList.Add("CD管_11_VVF2.0-2C×2(CD28)_194_VVF2.0-2C_182_VVF2.0-2C_182_F76_1513_,F76|1513|CD28");
            convertList.Add("CD管_11_VVR5.5-2C(CD28)_195_VVR5.5-2C_189_F76_1513_,F76|1513|CD28");
            convertList.Add("CD管_11_VVR5.5-3C(CD28)_196_VVR5.5-3C_190_F76_1513_,F76|1513|CD28");
            convertList.Add("CD管_11_IV1.6(CD16)_197_IV1.6_4_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_IV1.6×2(CD16)_198_IV1.6_4_IV1.6_4_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_IV1.6×3(CD16)_199_IV1.6_4_IV1.6_4_IV1.6_4_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_IV2.0(CD16)_200_IV2.0_5_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_IV2.0×2(CD16)_201_IV2.0_5_IV2.0_5_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_IV5.5(CD16)_202_IV5.5_14_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_空配管(CD16)_203_F50_1511_,F50|1511|CD16");
            convertList.Add("CD管_11_空配管(CD22)_204_F63_1512_,F63|1512|CD22");
            convertList.Add("CD管_11_空配管(CD28)_205_F76_1513_,F76|1513|CD28");
            // Category 12 repeats category 11's labels with PF sizes. PF16 maps to F283|1502, PF22
            // to F2101|1503 and PF28 to F10|1504. The cable pairs are the same as in the CD rows
            // with the same cable wording.
            convertList.Add("PF管_12_VVF1.6-2C(PF16)_206_VVF1.6-2C_180_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_VVF1.6-3C(PF22)_207_VVF1.6-3C_181_F2101_1503_,F2101|1503|PF22");
            convertList.Add("PF管_12_VVF1.6-2C×2(PF22)_208_VVF1.6-2C_180_VVF1.6-2C_180_F2101_1503_,F2101|1503|PF22");
            convertList.Add("PF管_12_VVF1.6-2C +1.6-3C(PF28)_209_VVF1.6-2C_180_VVF1.6-3C_181_F10_1504_,F10|1504|PF28");
            convertList.Add("PF管_12_VVF1.6-3C×2(PF28)_210_VVF1.6-3C_181_VVF1.6-3C_181_F10_1504_,F10|1504|PF28");
            convertList.Add("PF管_12_VVF2.0-2C(PF22)_211_VVF2.0-2C_182_F2101_1503_,F2101|1503|PF22");
            convertList.Add("PF管_12_VVF2.0-3C(PF22)_212_VVF2.0-3C_183_F2101_1503_,F2101|1503|PF22");
            convertList.Add("PF管_12_VVF2.0-2C×2(PF28)_213_VVF2.0-2C_182_VVF2.0-2C_182_F10_1504_,F10|1504|PF28");
            convertList.Add("PF管_12_VVR5.5-2C(PF28)_214_VVR5.5-2C_189_F10_1504_,F10|1504|PF28");
            convertList.Add("PF管_12_VVR5.5-3C(PF28)_215_VVR5.5-3C_190_F10_1504_,F10|1504|PF28");
            convertList.Add("PF管_12_IV1.6(PF16)_216_IV1.6_4_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_IV1.6×2(PF16)_217_IV1.6_4_IV1.6_4_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_IV1.6×3(PF16)_218_IV1.6_4_IV1.6_4_IV1.6_4_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_IV2.0(PF16)_219_IV2.0_5_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_IV2.0×2(PF16)_220_IV2.0_5_IV2.0_5_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_IV5.5(PF16)_221_IV5.5_14_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_空配管(PF16)_222_F283_1502_,F283|1502|PF16");
            convertList.Add("PF管_12_空配管(PF22)_223_F2101_1503_,F2101|1503|PF22");
            convertList.Add("PF管_12_空配管(PF28)_224_F10_1504_,F10|1504|PF28");
            // Category 13 uses bare numbers as label conduit wording. 19 maps from E51|1474, 25
            // from E63|1475 and 31 from E75|1476. E51 here is an item with number 1474, distinct
            // from the E51 label size mapped from F238|1498 in category 6.
            convertList.Add("薄綱電線管(CP)_13_VVF1.6-2C(19)_225_VVF1.6-2C_180_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_VVF1.6-3C(25)_226_VVF1.6-3C_181_E63_1475_,E63|1475|25");
            convertList.Add("薄綱電線管(CP)_13_VVF1.6-2C×2(25)_227_VVF1.6-2C_180_VVF1.6-2C_180_E63_1475_,E63|1475|25");
            convertList.Add("薄綱電線管(CP)_13_VVF1.6-2C +1.6-3C(31)_228_VVF1.6-2C_180_VVF1.6-3C_181_E75_1476_,E75|1476|31");
            convertList.Add("薄綱電線管(CP)_13_VVF1.6-3C×2(31)_229_VVF1.6-3C_181_VVF1.6-3C_181_E75_1476_,E75|1476|31");
            convertList.Add("薄綱電線管(CP)_13_VVF2.0-2C(25)_230_VVF2.0-2C_182_E63_1475_,E63|1475|25");
            convertList.Add("薄綱電線管(CP)_13_VVF2.0-3C(25)_231_VVF2.0-3C_183_E63_1475_,E63|1475|25");
            convertList.Add("薄綱電線管(CP)_13_VVF2.0-2C×2(31)_232_VVF2.0-2C_182_VVF2.0-2C_182_E75_1476_,E75|1476|31");
            convertList.Add("薄綱電線管(CP)_13_VVR5.5-2C(31)_233_VVR5.5-2C_189_E75_1476_,E75|1476|31");
            convertList.Add("薄綱電線管(CP)_13_VVR5.5-3C(31)_234_VVR5.5-3C_190_E75_1476_,E75|1476|31");
            convertList.Add("薄綱電線管(CP)_13_IV1.6(19)_235_IV1.6_4_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_IV1.6×2(19)_236_IV1.6_4_IV1.6_4_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_IV1.6×3(19)_237_IV1.6_4_IV1.6_4_IV1.6_4_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_IV2.0(19)_238_IV2.0_5_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_IV2.0×2(19)_239_IV2.0_5_IV2.0_5_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_IV5.5(19)_240_IV5.5_14_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_空配管(19)_241_E51_1474_,E51|1474|19");
            convertList.Add("薄綱電線管(CP)_13_空配管(25)_242_E63_1475_,E63|1475|25");
            convertList.Add("薄綱電線管(CP)_13_空配管(31)_243_E75_1476_,E75|1476|31");
            // Category 14 uses G sizes. G16 maps from PF36|1481, G22 from PF42|1482 and G28 from
            // CD14|1486. PF36 and PF42 are item names here, not the PF label sizes of category 12.
            convertList.Add("厚綱電線管(GP)_14_VVF1.6-2C(G16)_244_VVF1.6-2C_180_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_VVF1.6-3C(G22)_245_VVF1.6-3C_181_PF42_1482_,PF42|1482|G22");
            convertList.Add("厚綱電線管(GP)_14_VVF1.6-2C×2(G22)_246_VVF1.6-2C_180_VVF1.6-2C_180_PF42_1482_,PF42|1482|G22");
            convertList.Add("厚綱電線管(GP)_14_VVF1.6-2C +1.6-3C(G28)_247_VVF1.6-2C_180_VVF1.6-3C_181_CD14_1486_,CD14|1486|G28");
            convertList.Add("厚綱電線管(GP)_14_VVF1.6-3C×2(G28)_248_VVF1.6-3C_181_VVF1.6-3C_181_CD14_1486_,CD14|1486|G28");
            convertList.Add("厚綱電線管(GP)_14_VVF2.0-2C(G22)_249_VVF2.0-2C_182_PF42_1482_,PF42|1482|G22");
            convertList.Add("厚綱電線管(GP)_14_VVF2.0-3C(G22)_250_VVF2.0-3C_183_PF42_1482_,PF42|1482|G22");
            convertList.Add("厚綱電線管(GP)_14_VVF2.0-2C×2(G28)_251_VVF2.0-2C_182_VVF2.0-2C_182_CD14_1486_,CD14|1486|G28");
            convertList.Add("厚綱電線管(GP)_14_VVR5.5-2C(G28)_252_VVR5.5-2C_189_CD14_1486_,CD14|1486|G28");
            convertList.Add("厚綱電線管(GP)_14_VVR5.5-3C(G28)_253_VVR5.5-3C_190_CD14_1486_,CD14|1486|G28");
            convertList.Add("厚綱電線管(GP)_14_IV1.6(G16)_254_IV1.6_4_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_IV1.6×2(G16)_255_IV1.6_4_IV1.6_4_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_IV1.6×3(G16)_256_IV1.6_4_IV1.6_4_IV1.6_4_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_IV2.0(G16)_257_IV2.0_5_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_IV2.0×2(G16)_258_IV2.0_5_IV2.0_5_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_IV5.5(G16)_259_IV5.5_14_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_空配管(G16)_260_PF36_1481_,PF36|1481|G16");
            convertList.Add("厚綱電線管(GP)_14_空配管(G22)_261_PF42_1482_,PF42|1482|G22");
            convertList.Add("厚綱電線管(GP)_14_空配管(G28)_262_CD14_1486_,CD14|1486|G28");
            // Category 15 uses E sizes with the same conduit items as the E rows of categories 1
            // and 2: E19 maps from F215|1494, E25 from F217|1495 and E31 from F224|1496.
            convertList.Add("ねじなし電線管(CPE)_15_VVF1.6-2C(E19)_263_VVF1.6-2C_180_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_VVF1.6-3C(E25)_264_VVF1.6-3C_181_F217_1495_,F217|1495|E25");
            convertList.Add("ねじなし電線管(CPE)_15_VVF1.6-2C×2(E25)_265_VVF1.6-2C_180_VVF1.6-2C_180_F217_1495_,F217|1495|E25");
            convertList.Add("ねじなし電線管(CPE)_15_VVF1.6-2C +1.6-3C(E31)_266_VVF1.6-2C_180_VVF1.6-3C_181_F224_1496_,F224|1496|E31");
            convertList.Add("ねじなし電線管(CPE)_15_VVF1.6-3C×2(E31)_267_VVF1.6-3C_181_VVF1.6-3C_181_F224_1496_,F224|1496|E31");
            convertList.Add("ねじなし電線管(CPE)_15_VVF2.0-2C(E25)_268_VVF2.0-2C_182_F217_1495_,F217|1495|E25");
            convertList.Add("ねじなし電線管(CPE)_15_VVF2.0-3C(E25)_269_VVF2.0-3C_183_F217_1495_,F217|1495|E25");
            convertList.Add("ねじなし電線管(CPE)_15_VVF2.0-2C×2(E31)_270_VVF2.0-2C_182_VVF2.0-2C_182_F224_1496_,F224|1496|E31");
            convertList.Add("ねじなし電線管(CPE)_15_VVR5.5-2C(E31)_271_VVR5.5-2C_189_F224_1496_,F224|1496|E31");
            convertList.Add("ねじなし電線管(CPE)_15_VVR5.5-3C(E31)_272_VVR5.5-3C_190_F224_1496_,F224|1496|E31");
            convertList.Add("ねじなし電線管(CPE)_15_IV1.6(E19)_273_IV1.6_4_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_IV1.6×2(E19)_274_IV1.6_4_IV1.6_4_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_IV1.6×3(E19)_275_IV1.6_4_IV1.6_4_IV1.6_4_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_IV2.0(E19)_276_IV2.0_5_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_IV2.0×2(E19)_277_IV2.0_5_IV2.0_5_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_IV5.5(E19)_278_IV5.5_14_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_空配管(E19)_279_F215_1494_,F215|1494|E19");
            convertList.Add("ねじなし電線管(CPE)_15_空配管(E25)_280_F217_1495_,F217|1495|E25");
            convertList.Add("ねじなし電線管(CPE)_15_空配管(E31)_281_F224_1496_,F224|1496|E31");
            // Category 16 uses FEP sizes. FEP40 maps from 4S6G|1559 and FEP30 from 4S11-EM|1558.
            // The CV rows match their labels, so they carry only the conduit triple.
            convertList.Add("波付硬質合成樹脂管(FEP)_16_CV3.5-3C(FEP40)_282_CV3.5-3C_102_4S6G_1559_,4S6G|1559|FEP40");
            convertList.Add("波付硬質合成樹脂管(FEP)_16_CV5.5-3C(FEP40)_283_CV5.5-3C_106_4S6G_1559_,4S6G|1559|FEP40");
            convertList.Add("波付硬質合成樹脂管(FEP)_16_VVF1.6-3C(FEP30)_284_VVF1.6-3C_181_4S11-EM_1558_,4S11-EM|1558|FEP30");
            convertList.Add("波付硬質合成樹脂管(FEP)_16_VVF2.0-3C(FEP30)_285_VVF2.0-3C_183_4S11-EM_1558_,4S11-EM|1558|FEP30");
            convertList.Add("波付硬質合成樹脂管(FEP)_16_空配管(FEP30)_286_4S11-EM_1558_,4S11-EM|1558|FEP30");
            convertList.Add("波付硬質合成樹脂管(FEP)_16_空配管(FEP40)_287_4S6G_1559_,4S6G|1559|FEP40");
            // Category 17 maps VE sizes from FEP items: VE16 from FEP80|1541, VE22 from
            // FEP100|1542 and VE28 from FEP125|1543. These FEP names are items with their own
            // numbers, separate from the FEP label wording in categories 5 and 16.
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-2C(VE16)_288_VVF1.6-2C_180_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-3C(VE16)_289_VVF1.6-3C_181_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-2C×2(VE22)_290_VVF1.6-2C_180_VVF1.6-2C_180_FEP100_1542_,FEP100|1542|VE22");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-2C +1.6-3C(VE28)_291_VVF1.6-2C_180_VVF1.6-3C_181_FEP125_1543_,FEP125|1543|VE28");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-3C×2(VE28)_292_VVF1.6-3C_181_VVF1.6-3C_181_FEP125_1543_,FEP125|1543|VE28");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF2.0-2C(VE22)_293_VVF2.0-2C_182_FEP100_1542_,FEP100|1542|VE22");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF2.0-3C(VE22)_294_VVF2.0-3C_183_FEP100_1542_,FEP100|1542|VE22");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF2.0-2C×2(VE28)_295_VVF2.0-2C_182_VVF2.0-2C_182_FEP125_1543_,FEP125|1543|VE28");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVR5.5-2C(VE28)_296_VVR5.5-2C_189_FEP125_1543_,FEP125|1543|VE28");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVR5.5-3C(VE28)_297_VVR5.5-3C_190_FEP125_1543_,FEP125|1543|VE28");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV1.6(VE16)_298_IV1.6_4_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV1.6×2(VE16)_299_IV1.6_4_IV1.6_4_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV1.6×3(VE16)_300_IV1.6_4_IV1.6_4_IV1.6_4_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV2.0(VE16)_301_IV2.0_5_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV2.0×2(VE16)_302_IV2.0_5_IV2.0_5_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV5.5(VE16)_303_IV5.5_14_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_空配管(VE16)_304_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_空配管(VE22)_305_FEP100_1542_,FEP100|1542|VE22");
            convertList.Add("硬質塩化ビニルライニング電線管(VE)_17_空配管(VE28)_306_FEP125_1543_,FEP125|1543|VE28");
            // Category 18 rows have no comma and no triples. They end right after the last pair's
            // trailing underscore. Code that splits a row on ',' gets a single piece here, so it
            // must not assume a second piece exists.
            convertList.Add("転がし_18_VVF1.6-2C_307_VVF1.6-2C_180_");
            convertList.Add("転がし_18_VVF1.6-3C_308_VVF1.6-3C_181_");
            convertList.Add("転がし_18_VVF1.6-2C×2_309_VVF1.6-2C_180_VVF1.6-2C_180_");
            convertList.Add("転がし_18_VVF1.6-2C +1.6-3C_310_VVF1.6-2C_180_VVF1.6-3C_181_");
            convertList.Add("転がし_18_VVF1.6-3C×2_311_VVF1.6-3C_181_VVF1.6-3C_181_");
            // Three cables in the label give three pairs in label order: VVF1.6-2C/180 twice, then
            // VVF1.6-3C/181.
            convertList.Add("転がし_18_VVF1.6-2C×2 +1.6-3C_312_VVF1.6-2C_180_VVF1.6-2C_180_VVF1.6-3C_181_");
            convertList.Add("転がし_18_VVF1.6-3C×2 +1.6-2C_313_VVF1.6-3C_181_VVF1.6-3C_181_VVF1.6-2C_180_");
            convertList.Add("転がし_18_VVF2.0-2C_314_VVF2.0-2C_182_");
            convertList.Add("転がし_18_VVF2.0-2C×2_315_VVF2.0-2C_182_VVF2.0-2C_182_");
            convertList.Add("転がし_18_VVF2.0-3C_316_VVF2.0-3C_183_");
            convertList.Add("転がし_18_VVR5.5-2C_317_VVR5.5-2C_189_");
            convertList.Add("転がし_18_VVR5.5-2C×2_318_VVR5.5-2C_189_VVR5.5-2C_189_");
            convertList.Add("転がし_18_VVR5.5-3C_319_VVR5.5-3C_190_");
            // Category 19 CPEV1.2 labels map from CPEV-S1.2 items: 1P from 528, 3P from 530 and 5P
            // from 532. Each row optionally ends with a CD or PF conduit triple, and the last four
            // rows are 空配管.
            convertList.Add("弱電用_19_CPEV1.2-1P_320_CPEV-S1.2-6P_528_,CPEV-S1.2-6P|528|CPEV1.2-1P");
            convertList.Add("弱電用_19_CPEV1.2-3P_321_CPEV-S1.2-8P_530_,CPEV-S1.2-8P|530|CPEV1.2-3P");
            convertList.Add("弱電用_19_CPEV1.2-5P_322_CPEV-S1.2-10P_532_,CPEV-S1.2-10P|532|CPEV1.2-5P");
            convertList.Add("弱電用_19_CPEV1.2-1P(CD22)_323_CPEV-S1.2-6P_528_F63_1512_,CPEV-S1.2-6P|528|CPEV1.2-1P,F63|1512|CD22");
            convertList.Add("弱電用_19_CPEV1.2-3P(CD22)_324_CPEV-S1.2-8P_530_F63_1512_,CPEV-S1.2-8P|530|CPEV1.2-3P,F63|1512|CD22");
            convertList.Add("弱電用_19_CPEV1.2-5P(CD28)_325_CPEV-S1.2-10P_532_F76_1513_,CPEV-S1.2-10P|532|CPEV1.2-5P,F76|1513|CD28");
            convertList.Add("弱電用_19_CPEV1.2-1P(PF22)_326_CPEV-S1.2-6P_528_F2101_1503_,CPEV-S1.2-6P|528|CPEV1.2-1P,F2101|1503|PF22");
            convertList.Add("弱電用_19_CPEV1.2-3P(PF22)_327_CPEV-S1.2-8P_530_F2101_1503_,CPEV-S1.2-8P|530|CPEV1.2-3P,F2101|1503|PF22");
            convertList.Add("弱電用_19_CPEV1.2-5P(PF28)_328_CPEV-S1.2-10P_532_F10_1504_,CPEV-S1.2-10P|532|CPEV1.2-5P,F10|1504|PF28");
            convertList.Add("弱電用_19_空配管(CD22)_329_F63_1512_,F63|1512|CD22");
            convertList.Add("弱電用_19_空配管(CD28)_330_F76_1513_,F76|1513|CD28");
            convertList.Add("弱電用_19_空配管(PF22)_331_F2101_1503_,F2101|1503|PF22");
            convertList.Add("弱電用_19_空配管(PF28)_332_F10_1504_,F10|1504|PF28");
            // Category 20 uses レースウェイ as the label conduit, mapped from EM-7C-2E|1573 on every
            // row, with the same cable pairs as categories 11 to 17.
            convertList.Add("レースウェイ_20_VVF1.6-2C(レースウェイ)_333_VVF1.6-2C_180_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVF1.6-3C(レースウェイ)_334_VVF1.6-3C_181_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVF1.6-2C×2(レースウェイ)_335_VVF1.6-2C_180_VVF1.6-2C_180_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVF1.6-2C +1.6-3C(レースウェイ)_336_VVF1.6-2C_180_VVF1.6-3C_181_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVF1.6-3C×2(レースウェイ)_337_VVF1.6-3C_181_VVF1.6-3C_181_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVF2.0-2C(レースウェイ)_338_VVF2.0-2C_182_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVF2.0-3C(レースウェイ)_339_VVF2.0-3C_183_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVF2.0-2C×2(レースウェイ)_340_VVF2.0-2C_182_VVF2.0-2C_182_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVR5.5-2C(レースウェイ)_341_VVR5.5-2C_189_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_VVR5.5-3C(レースウェイ)_342_VVR5.5-3C_190_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_IV1.6(レースウェイ)_343_IV1.6_4_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_IV1.6×2(レースウェイ)_344_IV1.6_4_IV1.6_4_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_IV1.6×3(レースウェイ)_345_IV1.6_4_IV1.6_4_IV1.6_4_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_IV2.0(レースウェイ)_346_IV2.0_5_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_IV2.0×2(レースウェイ)_347_IV2.0_5_IV2.0_5_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_IV5.5(レースウェイ)_348_IV5.5_14_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            convertList.Add("レースウェイ_20_空配管(レースウェイ)_349_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            // Category 21 starts the EM cable rows. Each label cable is mapped from the next item
            // up in this chain: EM-EEF1.6-2C from EM-EEF1.6-3C|1007, EM-EEF1.6-3C from
            // EM-EEF2.0-2C|1008, EM-EEF2.0-2C from EM-EEF2.0-3C|1009, and EM-EEF2.0-3C from
            // EM-EEF2.6-2C|1010. The same chain is repeated in categories 22 to 30.
            convertList.Add("エコケーブル/CD管_21_EM-EEF1.6-2C(CD16)_350_EM-EEF1.6-3C_1007_F50_1511_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_EM-EEF1.6-3C(CD22)_351_EM-EEF2.0-2C_1008_F63_1512_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F63|1512|CD22");
            convertList.Add("エコケーブル/CD管_21_EM-EEF1.6-2C×2(CD22)_352_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_F63_1512_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,F63|1512|CD22");
            // A "+" label with two EM cables gives two cable triples, one per distinct item, in
            // pair order, then the conduit triple. The text after the first comma therefore holds
            // three triples here.
            convertList.Add("エコケーブル/CD管_21_EM-EEF1.6-2C +1.6-3C(CD28)_353_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_F76_1513_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F76|1513|CD28");
            convertList.Add("エコケーブル/CD管_21_EM-EEF1.6-3C×2(CD28)_354_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_F76_1513_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F76|1513|CD28");
            convertList.Add("エコケーブル/CD管_21_EM-EEF2.0-2C(CD22)_355_EM-EEF2.0-3C_1009_F63_1512_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,F63|1512|CD22");
            convertList.Add("エコケーブル/CD管_21_EM-EEF2.0-3C(CD22)_356_EM-EEF2.6-2C_1010_F63_1512_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,F63|1512|CD22");
            convertList.Add("エコケーブル/CD管_21_EM-EEF2.0-2C×2(CD28)_357_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_F76_1513_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,F76|1513|CD28");
            convertList.Add("エコケーブル/CD管_21_EM-EER5.5-2C(CD28)_358_EM-EER8-2C_1013_F76_1513_,EM-EER8-2C|1013|EM-EER5.5-2C,F76|1513|CD28");
            convertList.Add("エコケーブル/CD管_21_EM-EER5.5-3C(CD28)_359_EM-EER8-3C_1024_F76_1513_,EM-EER8-3C|1024|EM-EER5.5-3C,F76|1513|CD28");
            // EM-IE labels follow their own chain: EM-IE1.6 from EM-IE2.0|831, EM-IE2.0 from
            // EM-IE2.6|832 and EM-IE5.5 from EM-IE8|841. The "×2" and "×3" rows repeat the item
            // pair but not the triple.
            convertList.Add("エコケーブル/CD管_21_EM-IE1.6(CD16)_360_EM-IE2.0_831_F50_1511_,EM-IE2.0|831|EM-IE1.6,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_EM-IE1.6×2(CD16)_361_EM-IE2.0_831_EM-IE2.0_831_F50_1511_,EM-IE2.0|831|EM-IE1.6,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_EM-IE1.6×3(CD16)_362_EM-IE2.0_831_EM-IE2.0_831_EM-IE2.0_831_F50_1511_,EM-IE2.0|831|EM-IE1.6,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_EM-IE2.0(CD16)_363_EM-IE2.6_832_F50_1511_,EM-IE2.6|832|EM-IE2.0,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_EM-IE2.0×2(CD16)_364_EM-IE2.6_832_EM-IE2.6_832_F50_1511_,EM-IE2.6|832|EM-IE2.0,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_EM-IE5.5(CD16)_365_EM-IE8_841_F50_1511_,EM-IE8|841|EM-IE5.5,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_空配管(CD16)_366_F50_1511_,F50|1511|CD16");
            convertList.Add("エコケーブル/CD管_21_空配管(CD22)_367_F63_1512_,F63|1512|CD22");
            convertList.Add("エコケーブル/CD管_21_空配管(CD28)_368_F76_1513_,F76|1513|CD28");
            // Category 22 repeats category 21 with PF conduits. Any change to an EM mapping has to
            // be made in each of categories 21 to 30 to keep them consistent.
            convertList.Add("エコケーブル/PF管_22_EM-EEF1.6-2C(PF16)_369_EM-EEF1.6-3C_1007_F283_1502_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_EM-EEF1.6-3C(PF22)_370_EM-EEF2.0-2C_1008_F2101_1503_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F2101|1503|PF22");
            convertList.Add("エコケーブル/PF管_22_EM-EEF1.6-2C×2(PF22)_371_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_F2101_1503_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,F2101|1503|PF22");
            convertList.Add("エコケーブル/PF管_22_EM-EEF1.6-2C +1.6-3C(PF28)_372_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_F10_1504_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F10|1504|PF28");
            convertList.Add("エコケーブル/PF管_22_EM-EEF1.6-3C×2(PF28)_373_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_F10_1504_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F10|1504|PF28");
            convertList.Add("エコケーブル/PF管_22_EM-EEF2.0-2C(PF22)_374_EM-EEF2.0-3C_1009_F2101_1503_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,F2101|1503|PF22");
            convertList.Add("エコケーブル/PF管_22_EM-EEF2.0-3C(PF22)_375_EM-EEF2.6-2C_1010_F2101_1503_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,F2101|1503|PF22");
            convertList.Add("エコケーブル/PF管_22_EM-EEF2.0-2C×2(PF28)_376_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_F10_1504_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,F10|1504|PF28");
            convertList.Add("エコケーブル/PF管_22_EM-EER5.5-2C(PF28)_377_EM-EER8-2C_1013_F10_1504_,EM-EER8-2C|1013|EM-EER5.5-2C,F10|1504|PF28");
            convertList.Add("エコケーブル/PF管_22_EM-EER5.5-3C(PF28)_378_EM-EER8-3C_1024_F10_1504_,EM-EER8-3C|1024|EM-EER5.5-3C,F10|1504|PF28");
            convertList.Add("エコケーブル/PF管_22_EM-IE1.6(PF16)_379_EM-IE2.0_831_F283_1502_,EM-IE2.0|831|EM-IE1.6,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_EM-IE1.6×2(PF16)_380_EM-IE2.0_831_EM-IE2.0_831_F283_1502_,EM-IE2.0|831|EM-IE1.6,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_EM-IE1.6×3(PF16)_381_EM-IE2.0_831_EM-IE2.0_831_EM-IE2.0_831_F283_1502_,EM-IE2.0|831|EM-IE1.6,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_EM-IE2.0(PF16)_382_EM-IE2.6_832_F283_1502_,EM-IE2.6|832|EM-IE2.0,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_EM-IE2.0×2(PF16)_383_EM-IE2.6_832_EM-IE2.6_832_F283_1502_,EM-IE2.6|832|EM-IE2.0,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_EM-IE5.5(PF16)_384_EM-IE8_841_F283_1502_,EM-IE8|841|EM-IE5.5,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_空配管(PF16)_385_F283_1502_,F283|1502|PF16");
            convertList.Add("エコケーブル/PF管_22_空配管(PF22)_386_F2101_1503_,F2101|1503|PF22");
            convertList.Add("エコケーブル/PF管_22_空配管(PF28)_387_F10_1504_,F10|1504|PF28");
            // Category 23 uses the bare-number conduits of category 13 (19, 25 and 31) together
            // with the EM cable chain.
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-2C(19)_388_EM-EEF1.6-3C_1007_E51_1474_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-3C(25)_389_EM-EEF2.0-2C_1008_E63_1475_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,E63|1475|25");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-2C×2(25)_390_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_E63_1475_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,E63|1475|25");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-2C +1.6-3C(31)_391_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_E75_1476_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,E75|1476|31");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-3C×2(31)_392_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_E75_1476_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,E75|1476|31");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF2.0-2C(25)_393_EM-EEF2.0-3C_1009_E63_1475_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,E63|1475|25");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF2.0-3C(25)_394_EM-EEF2.6-2C_1010_E63_1475_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,E63|1475|25");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF2.0-2C×2(31)_395_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_E75_1476_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,E75|1476|31");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EER5.5-2C(31)_396_EM-EER8-2C_1013_E75_1476_,EM-EER8-2C|1013|EM-EER5.5-2C,E75|1476|31");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EER5.5-3C(31)_397_EM-EER8-3C_1024_E75_1476_,EM-EER8-3C|1024|EM-EER5.5-3C,E75|1476|31");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE1.6(19)_398_EM-IE2.0_831_E51_1474_,EM-IE2.0|831|EM-IE1.6,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE1.6×2(19)_399_EM-IE2.0_831_EM-IE2.0_831_E51_1474_,EM-IE2.0|831|EM-IE1.6,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE1.6×3(19)_400_EM-IE2.0_831_EM-IE2.0_831_EM-IE2.0_831_E51_1474_,EM-IE2.0|831|EM-IE1.6,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE2.0(19)_401_EM-IE2.6_832_E51_1474_,EM-IE2.6|832|EM-IE2.0,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE2.0×2(19)_402_EM-IE2.6_832_EM-IE2.6_832_E51_1474_,EM-IE2.6|832|EM-IE2.0,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE5.5(19)_403_EM-IE8_841_E51_1474_,EM-IE8|841|EM-IE5.5,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_空配管(19)_404_E51_1474_,E51|1474|19");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_空配管(25)_405_E63_1475_,E63|1475|25");
            convertList.Add("エコケーブル/薄綱電線管(CP)_23_空配管(31)_406_E75_1476_,E75|1476|31");
            // Category 24 uses the G conduits of category 14 together with the EM cable chain.
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-2C(G16)_407_EM-EEF1.6-3C_1007_PF36_1481_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-3C(G22)_408_EM-EEF2.0-2C_1008_PF42_1482_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,PF42|1482|G22");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-2C×2(G22)_409_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_PF42_1482_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,PF42|1482|G22");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-2C +1.6-3C(G28)_410_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_CD14_1486_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,CD14|1486|G28");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-3C×2(G28)_411_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_CD14_1486_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,CD14|1486|G28");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF2.0-2C(G22)_412_EM-EEF2.0-3C_1009_PF42_1482_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,PF42|1482|G22");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF2.0-3C(G22)_413_EM-EEF2.6-2C_1010_PF42_1482_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,PF42|1482|G22");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF2.0-2C×2(G28)_414_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_CD14_1486_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,CD14|1486|G28");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EER5.5-2C(G28)_415_EM-EER8-2C_1013_CD14_1486_,EM-EER8-2C|1013|EM-EER5.5-2C,CD14|1486|G28");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EER5.5-3C(G28)_416_EM-EER8-3C_1024_CD14_1486_,EM-EER8-3C|1024|EM-EER5.5-3C,CD14|1486|G28");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE1.6(G16)_417_EM-IE2.0_831_PF36_1481_,EM-IE2.0|831|EM-IE1.6,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE1.6×2(G16)_418_EM-IE2.0_831_EM-IE2.0_831_PF36_1481_,EM-IE2.0|831|EM-IE1.6,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE1.6×3(G16)_419_EM-IE2.0_831_EM-IE2.0_831_EM-IE2.0_831_PF36_1481_,EM-IE2.0|831|EM-IE1.6,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE2.0(G16)_420_EM-IE2.6_832_PF36_1481_,EM-IE2.6|832|EM-IE2.0,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE2.0×2(G16)_421_EM-IE2.6_832_EM-IE2.6_832_PF36_1481_,EM-IE2.6|832|EM-IE2.0,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE5.5(G16)_422_EM-IE8_841_PF36_1481_,EM-IE8|841|EM-IE5.5,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_空配管(G16)_423_PF36_1481_,PF36|1481|G16");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_空配管(G22)_424_PF42_1482_,PF42|1482|G22");
            convertList.Add("エコケーブル/厚綱電線管(GP)_24_空配管(G28)_425_CD14_1486_,CD14|1486|G28");
            // Category 25 uses the E conduits of category 15 together with the EM cable chain.
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-2C(E19)_426_EM-EEF1.6-3C_1007_F215_1494_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-3C(E25)_427_EM-EEF2.0-2C_1008_F217_1495_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F217|1495|E25");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-2C×2(E25)_428_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_F217_1495_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,F217|1495|E25");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-2C +1.6-3C(E31)_429_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_F224_1496_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F224|1496|E31");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-3C×2(E31)_430_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_F224_1496_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,F224|1496|E31");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF2.0-2C(E25)_431_EM-EEF2.0-3C_1009_F217_1495_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,F217|1495|E25");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF2.0-3C(E25)_432_EM-EEF2.6-2C_1010_F217_1495_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,F217|1495|E25");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF2.0-2C×2(E31)_433_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_F224_1496_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,F224|1496|E31");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EER5.5-2C(E31)_434_EM-EER8-2C_1013_F224_1496_,EM-EER8-2C|1013|EM-EER5.5-2C,F224|1496|E31");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EER5.5-3C(E31)_435_EM-EER8-3C_1024_F224_1496_,EM-EER8-3C|1024|EM-EER5.5-3C,F224|1496|E31");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE1.6(E19)_436_EM-IE2.0_831_F215_1494_,EM-IE2.0|831|EM-IE1.6,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE1.6×2(E19)_437_EM-IE2.0_831_EM-IE2.0_831_F215_1494_,EM-IE2.0|831|EM-IE1.6,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE1.6×3(E19)_438_EM-IE2.0_831_EM-IE2.0_831_EM-IE2.0_831_F215_1494_,EM-IE2.0|831|EM-IE1.6,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE2.0(E19)_439_EM-IE2.6_832_F215_1494_,EM-IE2.6|832|EM-IE2.0,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE2.0×2(E19)_440_EM-IE2.6_832_EM-IE2.6_832_F215_1494_,EM-IE2.6|832|EM-IE2.0,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE5.5(E19)_441_EM-IE8_841_F215_1494_,EM-IE8|841|EM-IE5.5,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_空配管(E19)_442_F215_1494_,F215|1494|E19");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_空配管(E25)_443_F217_1495_,F217|1495|E25");
            convertList.Add("エコケーブル/ねじなし電線管(CPE)_25_空配管(E31)_444_F224_1496_,F224|1496|E31");
            // In category 26 the CV rows match their labels and carry only the conduit triple. The
            // EM-EEF rows carry both a cable and a conduit triple.
            convertList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_CV3.5-3C(FEP40)_445_CV3.5-3C_102_4S6G_1559_,4S6G|1559|FEP40");
            convertList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_CV5.5-3C(FEP40)_446_CV5.5-3C_106_4S6G_1559_,4S6G|1559|FEP40");
            convertList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_EM-EEF1.6-3C(FEP30)_447_EM-EEF2.0-2C_1008_4S11-EM_1558_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,4S11-EM|1558|FEP30");
            convertList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_EM-EEF2.0-3C(FEP30)_448_EM-EEF2.6-2C_1010_4S11-EM_1558_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,4S11-EM|1558|FEP30");
            convertList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_空配管(FEP30)_449_4S11-EM_1558_,4S11-EM|1558|FEP30");
            convertList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_空配管(FEP40)_450_4S6G_1559_,4S6G|1559|FEP40");
            // Category 27 uses the VE conduits of category 17 together with the EM cable chain.
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-2C(VE16)_451_EM-EEF1.6-3C_1007_FEP80_1541_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-3C(VE16)_452_EM-EEF2.0-2C_1008_FEP80_1541_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-2C×2(VE22)_453_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_FEP100_1542_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,FEP100|1542|VE22");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-2C +1.6-3C(VE28)_454_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_FEP125_1543_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,FEP125|1543|VE28");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-3C×2(VE28)_455_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_FEP125_1543_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,FEP125|1543|VE28");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF2.0-2C(VE22)_456_EM-EEF2.0-3C_1009_FEP100_1542_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,FEP100|1542|VE22");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF2.0-3C(VE22)_457_EM-EEF2.6-2C_1010_FEP100_1542_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,FEP100|1542|VE22");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF2.0-2C×2(VE28)_458_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_FEP125_1543_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,FEP125|1543|VE28");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EER5.5-2C(VE28)_459_EM-EER8-2C_1013_FEP125_1543_,EM-EER8-2C|1013|EM-EER5.5-2C,FEP125|1543|VE28");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EER5.5-3C(VE28)_460_EM-EER8-3C_1024_FEP125_1543_,EM-EER8-3C|1024|EM-EER5.5-3C,FEP125|1543|VE28");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE1.6(VE16)_461_EM-IE2.0_831_FEP80_1541_,EM-IE2.0|831|EM-IE1.6,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE1.6×2(VE16)_462_EM-IE2.0_831_EM-IE2.0_831_FEP80_1541_,EM-IE2.0|831|EM-IE1.6,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE1.6×3(VE16)_463_EM-IE2.0_831_EM-IE2.0_831_EM-IE2.0_831_FEP80_1541_,EM-IE2.0|831|EM-IE1.6,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE2.0(VE16)_464_EM-IE2.6_832_FEP80_1541_,EM-IE2.6|832|EM-IE2.0,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE2.0×2(VE16)_465_EM-IE2.6_832_EM-IE2.6_832_FEP80_1541_,EM-IE2.6|832|EM-IE2.0,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE5.5(VE16)_466_EM-IE8_841_FEP80_1541_,EM-IE8|841|EM-IE5.5,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_空配管(VE16)_467_FEP80_1541_,FEP80|1541|VE16");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_空配管(VE22)_468_FEP100_1542_,FEP100|1542|VE22");
            convertList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_空配管(VE28)_469_FEP125_1543_,FEP125|1543|VE28");
            // Category 28 rows have no conduit, but unlike category 18 they do have a comma,
            // because the EM cable is mapped to a different item.
            convertList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C_470_EM-EEF1.6-3C_1007_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF1.6-3C_471_EM-EEF2.0-2C_1008_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C×2_472_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C +1.6-3C_473_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF1.6-3C×2_474_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C×2 +1.6-3C_475_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C");
            // The pairs list EM-EEF2.0-2C twice and then EM-EEF1.6-3C, following the order of the
            // label. The triples follow that same order: EM-EEF2.0-2C first, then EM-EEF1.6-3C.
            convertList.Add("エコケーブル/転がし_28_EM-EEF1.6-3C×2 +1.6-2C_476_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_EM-EEF1.6-3C_1007_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,EM-EEF1.6-3C|1007|EM-EEF1.6-2C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF2.0-2C_477_EM-EEF2.0-3C_1009_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF2.0-2C×2_478_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C");
            convertList.Add("エコケーブル/転がし_28_EM-EEF2.0-3C_479_EM-EEF2.6-2C_1010_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C");
            convertList.Add("エコケーブル/転がし_28_EM-EER5.5-2C_480_EM-EER8-2C_1013_,EM-EER8-2C|1013|EM-EER5.5-2C");
            convertList.Add("エコケーブル/転がし_28_EM-EER5.5-2C×2_481_EM-EER8-2C_1013_EM-EER8-2C_1013_,EM-EER8-2C|1013|EM-EER5.5-2C");
            convertList.Add("エコケーブル/転がし_28_EM-EER5.5-3C_482_EM-EER8-3C_1024_,EM-EER8-3C|1024|EM-EER5.5-3C");
            // Category 29 EM-CPEE1.2 labels map from the next larger P item: 1P from 1323, 3P from
            // 1325 and 5P from 1327. Each row optionally ends with a CD or PF conduit triple.
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-1P_483_EM-CPEE1.2-3P_1323_,EM-CPEE1.2-3P|1323|EM-CPEE1.2-1P");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-3P_484_EM-CPEE1.2-5P_1325_,EM-CPEE1.2-5P|1325|EM-CPEE1.2-3P");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-5P_485_EM-CPEE1.2-7P_1327_,EM-CPEE1.2-7P|1327|EM-CPEE1.2-5P");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-1P(CD22)_486_EM-CPEE1.2-3P_1323_F63_1512_,EM-CPEE1.2-3P|1323|EM-CPEE1.2-1P,F63|1512|CD22");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-3P(CD22)_487_EM-CPEE1.2-5P_1325_F63_1512_,EM-CPEE1.2-5P|1325|EM-CPEE1.2-3P,F63|1512|CD22");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-5P(CD28)_488_EM-CPEE1.2-7P_1327_F76_1513_,EM-CPEE1.2-7P|1327|EM-CPEE1.2-5P,F76|1513|CD28");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-1P(PF22)_489_EM-CPEE1.2-3P_1323_F2101_1503_,EM-CPEE1.2-3P|1323|EM-CPEE1.2-1P,F2101|1503|PF22");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-3P(PF22)_490_EM-CPEE1.2-5P_1325_F2101_1503_,EM-CPEE1.2-5P|1325|EM-CPEE1.2-3P,F2101|1503|PF22");
            convertList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-5P(PF28)_491_EM-CPEE1.2-7P_1327_F10_1504_,EM-CPEE1.2-7P|1327|EM-CPEE1.2-5P,F10|1504|PF28");
            convertList.Add("エコケーブル/弱電用_29_空配管(CD22)_492_F63_1512_,F63|1512|CD22");
            convertList.Add("エコケーブル/弱電用_29_空配管(CD28)_493_F76_1513_,F76|1513|CD28");
            convertList.Add("エコケーブル/弱電用_29_空配管(PF22)_494_F2101_1503_,F2101|1503|PF22");
            convertList.Add("エコケーブル/弱電用_29_空配管(PF28)_495_F10_1504_,F10|1504|PF28");
            // Category 30 combines the EM cable chain with the レースウェイ conduit. Its "+" rows have
            // three triples: two for cables and one for EM-7C-2E.
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-2C(レースウェイ)_496_EM-EEF1.6-3C_1007_EM-7C-2E_1573_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-3C(レースウェイ)_497_EM-EEF2.0-2C_1008_EM-7C-2E_1573_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-2C×2(レースウェイ)_498_EM-EEF1.6-3C_1007_EM-EEF1.6-3C_1007_EM-7C-2E_1573_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-2C +1.6-3C(レースウェイ)_499_EM-EEF1.6-3C_1007_EM-EEF2.0-2C_1008_EM-7C-2E_1573_,EM-EEF1.6-3C|1007|EM-EEF1.6-2C,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-3C×2(レースウェイ)_500_EM-EEF2.0-2C_1008_EM-EEF2.0-2C_1008_EM-7C-2E_1573_,EM-EEF2.0-2C|1008|EM-EEF1.6-3C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF2.0-2C(レースウェイ)_501_EM-EEF2.0-3C_1009_EM-7C-2E_1573_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF2.0-3C(レースウェイ)_502_EM-EEF2.6-2C_1010_EM-7C-2E_1573_,EM-EEF2.6-2C|1010|EM-EEF2.0-3C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EEF2.0-2C×2(レースウェイ)_503_EM-EEF2.0-3C_1009_EM-EEF2.0-3C_1009_EM-7C-2E_1573_,EM-EEF2.0-3C|1009|EM-EEF2.0-2C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EER5.5-2C(レースウェイ)_504_EM-EER8-2C_1013_EM-7C-2E_1573_,EM-EER8-2C|1013|EM-EER5.5-2C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-EER5.5-3C(レースウェイ)_505_EM-EER8-3C_1024_EM-7C-2E_1573_,EM-EER8-3C|1024|EM-EER5.5-3C,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-IE1.6(レースウェイ)_506_EM-IE2.0_831_EM-7C-2E_1573_,EM-IE2.0|831|EM-IE1.6,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-IE1.6×2(レースウェイ)_507_EM-IE2.0_831_EM-IE2.0_831_EM-7C-2E_1573_,EM-IE2.0|831|EM-IE1.6,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-IE1.6×3(レースウェイ)_508_EM-IE2.0_831_EM-IE2.0_831_EM-IE2.0_831_EM-7C-2E_1573_,EM-IE2.0|831|EM-IE1.6,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-IE2.0(レースウェイ)_509_EM-IE2.6_832_EM-7C-2E_1573_,EM-IE2.6|832|EM-IE2.0,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-IE2.0×2(レースウェイ)_510_EM-IE2.6_832_EM-IE2.6_832_EM-7C-2E_1573_,EM-IE2.6|832|EM-IE2.0,EM-7C-2E|1573|レースウェイ");
            convertList.Add("エコケーブル/レースウェイ_30_EM-IE5.5(レースウェイ)_511_EM-IE8_841_EM-7C-2E_1573_,EM-IE8|841|EM-IE5.5,EM-7C-2E|1573|レースウェイ");
            // Last row, with running number 512, which matches the total number of Add calls. A
            // row appended after it would take running number 513.
            convertList.Add("エコケーブル/レースウェイ_30_空配管(レースウェイ)_512_EM-7C-2E_1573_,EM-7C-2E|1573|レースウェイ");
            // GC.KeepAlive keeps this instance reachable by the garbage collector up to this
            // point. The call has no effect on the list being returned.
            System.GC.KeepAlive(this);
            // The caller receives the only reference to the list built above.
            return convertList;
        }
    }
}
