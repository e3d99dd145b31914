/*
 * Builds and returns a fixed table of 512 text rows, each tying a display label inside a numbered
 * category to item names and numbers. GetConvert06000104 reads no arguments or instance fields. It
 * allocates a new list, appends every row in a fixed order and returns it, so every call yields
 * equal content. Each row holds the same data twice. Before the first comma is an
 * underscore-separated key: category, category number, label, running number, then name/number
 * pairs. After the comma come comma-separated name|number|label-part triples. Categories 21 to 30
 * repeat the row layout of categories 11 to 20.
 */
namespace ValleLia.Tools
{
    public partial class ArticleMarkSetting
    {
        /// <summary>
        /// Returns a new List&lt;string&gt; on each call, so a caller may sort, filter or edit it
        /// without changing what the next call returns. No row in the list is null or empty. Each
        /// row contains at least one comma, and none of the labels shown contains a comma.
        /// Splitting a row at its first comma therefore always separates the key from the triple
        /// list.
        /// </summary>
        public System.Collections.Generic.List<string> GetConvert06000104()
        {
            // A fresh local list is filled and returned here and is not stored on the instance.
            // Two calls therefore return two separate lists with equal rows, and one caller's
            // changes cannot leak into another's.
            System.Collections.Generic.List<string> newList = new System.Collections.Generic.List<string>();
            // Splitting this key on '_' gives 照明設備, 1, VVF2.0-3C(PF22), 1, CV2-2C, 54, PE-E16,
            // 2021 and an empty last piece, because the key ends in '_'. Splitting the text after
            // the comma on ',' gives two triples. The third field of the first triple, VVF2.0-3C,
            // is the label text before '('. The third field of the second, PF22, is the text
            // inside the brackets. The running number 1 is the row's list index plus one.
            newList.Add("照明設備_1_VVF2.0-3C(PF22)_1_CV2-2C_54_PE-E16_2021_,CV2-2C|54|VVF2.0-3C,PE-E16|2021|PF22");
            // Shows how the cable pair follows the label. With the same PF22 bracket, VVF2.0-2C
            // pairs with CV2-1C|53 where VVF2.0-3C above paired with CV2-2C|54. The bracketed part
            // still maps to PE-E16|2021|PF22, as in the row above.
            newList.Add("照明設備_1_VVF2.0-2C(PF22)_2_CV2-1C_53_PE-E16_2021_,CV2-1C|53|VVF2.0-2C,PE-E16|2021|PF22");
            newList.Add("照明設備_1_VVF1.6-3C(PF16)_3_PDC30_1853_PE-G104_2020_,PDC30|1853|VVF1.6-3C,PE-G104|2020|PF16");
            newList.Add("照明設備_1_VVF1.6-2C(PF16)_4_PDC22_1852_PE-G104_2020_,PDC22|1852|VVF1.6-2C,PE-G104|2020|PF16");
            // Repeated pairs collapse in the tail. The key lists CV2-2C_54 twice, matching the
            // "x2" in the label, but the tail carries CV2-2C|54|VVF2.0-3C only once. So the count
            // of key pairs and the count of triples differ whenever the label has a multiplier.
            newList.Add("照明設備_1_VVF2.0-3Cx2(PF28)_5_CV2-2C_54_CV2-2C_54_PE-E22_2022_,CV2-2C|54|VVF2.0-3C,PE-E22|2022|PF28");
            // Shows two different cable pairs. The key holds CV2-1C_53 and then CV2-2C_54, and the
            // tail keeps both triples in that same order. The second triple's third field is the
            // full VVF2.0-3C, although the label writes only "+3C". The tail spells out each part
            // even where the label abbreviates it.
            newList.Add("照明設備_1_VVF2.0-2C+3C(PF28)_6_CV2-1C_53_CV2-2C_54_PE-E22_2022_,CV2-1C|53|VVF2.0-2C,CV2-2C|54|VVF2.0-3C,PE-E22|2022|PF28");
            // Text after the closing bracket (" 内1Cアース") appears only in the label. The tail still
            // takes E25 from inside the brackets, so nothing after ')' reaches any triple. Two
            // labels can therefore differ only in this suffix yet yield identical tails, as the
            // two PF22 rows in category 4 do.
            newList.Add("照明設備_1_VVF2.0-3C(E25) 内1Cアース_7_CV2-2C_54_PE-G28_2013_,CV2-2C|54|VVF2.0-3C,PE-G28|2013|E25");
            newList.Add("照明設備_1_VVF1.6-3C(E19) 内1Cアース_8_PDC30_1853_PE-G22_2012_,PDC30|1853|VVF1.6-3C,PE-G22|2012|E19");
            newList.Add("照明設備_1_VVF1.6-2C(E19)_9_PDC22_1852_PE-G22_2012_,PDC22|1852|VVF1.6-2C,PE-G22|2012|E19");
            // The bracket may hold a word rather than a size. Here it is レースウェイ, which becomes the
            // third field of the conduit triple. The conduit pair's name is EM-TKEE0.4-100P with
            // 1162, a name that appears nowhere else in a cable position in the rows shown.
            newList.Add("照明設備_1_VVF2.0-3C(レースウェイ)_10_CV2-2C_54_EM-TKEE0.4-100P_1162_,CV2-2C|54|VVF2.0-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("照明設備_1_CPEV1.2-1P(PF16)_11_AE0.65-8P_333_PE-G104_2020_,AE0.65-8P|333|CPEV1.2-1P,PE-G104|2020|PF16");
            newList.Add("照明設備_1_CPEV1.2-2P(PF16)_12_AE0.65-10P_334_PE-G104_2020_,AE0.65-10P|334|CPEV1.2-2P,PE-G104|2020|PF16");
            newList.Add("照明設備_1_CPEV1.2-3P(PF22)_13_AE0.65-15P_335_PE-E16_2021_,AE0.65-15P|335|CPEV1.2-3P,PE-E16|2021|PF22");
            newList.Add("照明設備_1_CPEV1.2-1P(E19)_14_AE0.65-8P_333_PE-G22_2012_,AE0.65-8P|333|CPEV1.2-1P,PE-G22|2012|E19");
            newList.Add("照明設備_1_CPEV1.2-2P(E19)_15_AE0.65-10P_334_PE-G22_2012_,AE0.65-10P|334|CPEV1.2-2P,PE-G22|2012|E19");
            newList.Add("照明設備_1_CPEV1.2-3P(E25)_16_AE0.65-15P_335_PE-G28_2013_,AE0.65-15P|335|CPEV1.2-3P,PE-G28|2013|E25");
            newList.Add("照明設備_1_EM-EEF2.0-3C(PF22)_17_HP2.0-7C_770_PE-E16_2021_,HP2.0-7C|770|EM-EEF2.0-3C,PE-E16|2021|PF22");
            // A row without brackets has no conduit pair. The key ends after one name/number pair,
            // and the tail holds a single triple whose third field is the whole label,
            // EM-CPEE1.2-3P.
            newList.Add("照明設備_1_EM-CPEE1.2-3P_18_EM-CEE-S3.5-2C_1032_,EM-CEE-S3.5-2C|1032|EM-CPEE1.2-3P");
            newList.Add("照明設備_1_CV5.5-3C(PF28)_19_EM-FP1.2mm-2C_1541_PE-E22_2022_,EM-FP1.2mm-2C|1541|CV5.5-3C,PE-E22|2022|PF28");
            // IV wire pairs stay only in the key. Here IV5.5_14 twice and IV2.0_5 once sit before
            // the conduit pair, but the tail holds only PE-G22|2012|E19. In the rows of the form
            // IV…, the tail carries just the conduit triple. A row with three key pairs can thus
            // have a single triple.
            newList.Add("照明設備_1_IV5.5x2+E2.0(E19)_20_IV5.5_14_IV5.5_14_IV2.0_5_PE-G22_2012_,PE-G22|2012|E19");
            // Same pattern as the row above: three IV2.0_5 pairs in the key, and only the conduit
            // triple PE-G28|2013|E25 after the comma.
            newList.Add("照明設備_1_IV2.0x3(E25)_21_IV2.0_5_IV2.0_5_IV2.0_5_PE-G28_2013_,PE-G28|2013|E25");
            // Category 2 starts here. Its first label, VVF2.0-3C(PF22), matches the first label of
            // category 1. The keys stay distinct because the category name, category number and
            // running number differ (22 here against 1 there). A label alone is not a unique
            // lookup value in this table.
            newList.Add("コンセント設備_2_VVF2.0-3C(PF22)_22_CV2-2C_54_PE-E16_2021_,CV2-2C|54|VVF2.0-3C,PE-E16|2021|PF22");
            // PFS16 pairs with PE-E42|2025, not with PF16's PE-G104|2020. So bracket values that
            // share digits are distinct conduit entries, and a prefix match on "PF" would merge
            // two different pairings.
            newList.Add("コンセント設備_2_VVF2.0-3C(PFS16)_23_CV2-2C_54_PE-E42_2025_,CV2-2C|54|VVF2.0-3C,PE-E42|2025|PFS16");
            newList.Add("コンセント設備_2_VVF2.0-3C(E25)_24_CV2-2C_54_PE-G28_2013_,CV2-2C|54|VVF2.0-3C,PE-G28|2013|E25");
            // The conduit position can hold a name with a space in it. Here 6.6kV FPT250 with 1432
            // sits in the conduit pair for G22. The same G22 pairing recurs in category 14, so
            // rows with the same bracket value carry the same conduit pair across categories.
            newList.Add("コンセント設備_2_VVF2.0-3C(G22)_25_CV2-2C_54_6.6kV FPT250_1432_,CV2-2C|54|VVF2.0-3C,6.6kV FPT250|1432|G22");
            newList.Add("コンセント設備_2_VVF2.6-3C(PFS22)_26_CV2-4C_56_PE-E54_2026_,CV2-4C|56|VVF2.6-3C,PE-E54|2026|PFS22");
            newList.Add("コンセント設備_2_VVF2.6-3C(E25)_27_CV2-4C_56_PE-G28_2013_,CV2-4C|56|VVF2.6-3C,PE-G28|2013|E25");
            // This row's label, key pairs and tail are identical to row 21's except for the
            // category and running number. The same IV2.0x3(E25) content therefore appears under
            // more than one category.
            newList.Add("コンセント設備_2_IV2.0x3(E25)_28_IV2.0_5_IV2.0_5_IV2.0_5_PE-G28_2013_,PE-G28|2013|E25");
            newList.Add("コンセント設備_2_IV1.6x2(E19)_29_IV1.6_4_IV1.6_4_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("コンセント設備_2_IV2.0x3(PFS16)_30_IV2.0_5_IV2.0_5_IV2.0_5_PE-E42_2025_,PE-E42|2025|PFS16");
            newList.Add("コンセント設備_2_IV1.6x2(PFS16)_31_IV1.6_4_IV1.6_4_PE-E42_2025_,PE-E42|2025|PFS16");
            // A label of 空配管 has no cable part. The key has only the conduit pair PE-E42_2025, and
            // the tail only PE-E42|2025|PFS16. Rows of this form give the smallest key: category,
            // number, label, running number and one pair.
            newList.Add("コンセント設備_2_空配管(PFS16)_32_PE-E42_2025_,PE-E42|2025|PFS16");
            newList.Add("コンセント設備_2_CV5.5-4C(E31)_33_EM-FP1.6mm-2C_1542_PE-G36_2014_,EM-FP1.6mm-2C|1542|CV5.5-4C,PE-G36|2014|E31");
            // The label mentions E2.0 and the key adds an IV2.0_5 pair after HP2.0-7C_770.
            // Following the IV rule above, the tail omits it and lists only the HP2.0-7C and
            // conduit triples.
            newList.Add("コンセント設備_2_EM-EEF2.0-3C E2.0(PF22)_34_HP2.0-7C_770_IV2.0_5_PE-E16_2021_,HP2.0-7C|770|EM-EEF2.0-3C,PE-E16|2021|PF22");
            // Category 3 starts here at running number 35. Its rows reuse the cable and conduit
            // pairings seen earlier, such as VVF2.0-2C with CV2-1C|53 and PF16 with PE-G104|2020.
            // Only the category fields and running numbers set them apart.
            newList.Add("非常照明･誘導灯設備_3_VVF2.0-2C(PF16)_35_CV2-1C_53_PE-G104_2020_,CV2-1C|53|VVF2.0-2C,PE-G104|2020|PF16");
            newList.Add("非常照明･誘導灯設備_3_VVF2.0-3C(PF16)_36_CV2-2C_54_PE-G104_2020_,CV2-2C|54|VVF2.0-3C,PE-G104|2020|PF16");
            newList.Add("非常照明･誘導灯設備_3_VVF1.6-2C(PF16)_37_PDC22_1852_PE-G104_2020_,PDC22|1852|VVF1.6-2C,PE-G104|2020|PF16");
            newList.Add("非常照明･誘導灯設備_3_VVF1.6-3C(PF16)_38_PDC30_1853_PE-G104_2020_,PDC30|1853|VVF1.6-3C,PE-G104|2020|PF16");
            newList.Add("非常照明･誘導灯設備_3_VVF2.0-2C(E19)_39_CV2-1C_53_PE-G22_2012_,CV2-1C|53|VVF2.0-2C,PE-G22|2012|E19");
            // CD16 brings in a further conduit pairing, PE-E92|2029, and the next row brings CD22
            // with PE-E104|2030. These bracket values recur in categories 11 and 21 with the same
            // pairs.
            newList.Add("非常照明･誘導灯設備_3_VVF2.0-2C(CD16)_40_CV2-1C_53_PE-E92_2029_,CV2-1C|53|VVF2.0-2C,PE-E92|2029|CD16");
            newList.Add("非常照明･誘導灯設備_3_VVF2.0-3C(CD22)_41_CV2-2C_54_PE-E104_2030_,CV2-2C|54|VVF2.0-3C,PE-E104|2030|CD22");
            newList.Add("非常照明･誘導灯設備_3_FP-C2.0-2C(PF22)_42_FCPEV0.65-5P_500_PE-E16_2021_,FCPEV0.65-5P|500|FP-C2.0-2C,PE-E16|2021|PF22");
            newList.Add("非常照明･誘導灯設備_3_FP-C5.5-2C(PF28)_43_CCP0.4-20P_538_PE-E22_2022_,CCP0.4-20P|538|FP-C5.5-2C,PE-E22|2022|PF28");
            newList.Add("非常照明･誘導灯設備_3_FP-C2.0-2C(E25)_44_FCPEV0.65-5P_500_PE-G28_2013_,FCPEV0.65-5P|500|FP-C2.0-2C,PE-G28|2013|E25");
            newList.Add("非常照明･誘導灯設備_3_FP-C5.5-2C(E31)_45_CCP0.4-20P_538_PE-G36_2014_,CCP0.4-20P|538|FP-C5.5-2C,PE-G36|2014|E31");
            newList.Add("非常照明･誘導灯設備_3_HP1.2-2C(PF16)_46_FP-C5.5-7C_633_PE-G104_2020_,FP-C5.5-7C|633|HP1.2-2C,PE-G104|2020|PF16");
            newList.Add("非常照明･誘導灯設備_3_HP1.2-4C(PF22)_47_FP-C5.5-10C_635_PE-E16_2021_,FP-C5.5-10C|635|HP1.2-4C,PE-E16|2021|PF22");
            newList.Add("非常照明･誘導灯設備_3_HP1.2-3P(PF22)_48_FP-C8-4C_642_PE-E16_2021_,FP-C8-4C|642|HP1.2-3P,PE-E16|2021|PF22");
            newList.Add("非常照明･誘導灯設備_3_EM-HP1.2-2C(PF22)_49_TKEV0.65-50P_1150_PE-E16_2021_,TKEV0.65-50P|1150|EM-HP1.2-2C,PE-E16|2021|PF22");
            newList.Add("非常照明･誘導灯設備_3_EM-HP1.2-4C(PF22)_50_TKEV0.65-200P_1152_PE-E16_2021_,TKEV0.65-200P|1152|EM-HP1.2-4C,PE-E16|2021|PF22");
            newList.Add("非常照明･誘導灯設備_3_EM-EEF2.0-3C(PF22) 内1Cアース_51_HP2.0-7C_770_PE-E16_2021_,HP2.0-7C|770|EM-EEF2.0-3C,PE-E16|2021|PF22");
            // This row matches row 89 in category 6, AE1.2-2C(PF16) with CVV-S2-3C|274 and
            // PE-G104|2020. Identical pair content appears in several categories under different
            // running numbers.
            newList.Add("非常照明･誘導灯設備_3_AE1.2-2C(PF16)_52_CVV-S2-3C_274_PE-G104_2020_,CVV-S2-3C|274|AE1.2-2C,PE-G104|2020|PF16");
            newList.Add("非常照明･誘導灯設備_3_IV2.0x2(CD16)_53_IV2.0_5_IV2.0_5_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("非常照明･誘導灯設備_3_IV2.0x3(E19)_54_IV2.0_5_IV2.0_5_IV2.0_5_PE-G22_2012_,PE-G22|2012|E19");
            // Category 4 starts here at running number 55. Rows 55 and 56 differ only by the "
            // 内1Cアース" suffix on the label, and their tails are identical, as described at row 7.
            newList.Add("幹線･動力設備_4_VVF2.0-3C(PF22)_55_CV2-2C_54_PE-E16_2021_,CV2-2C|54|VVF2.0-3C,PE-E16|2021|PF22");
            newList.Add("幹線･動力設備_4_VVF2.0-3C(PF22) 内1Cアース_56_CV2-2C_54_PE-E16_2021_,CV2-2C|54|VVF2.0-3C,PE-E16|2021|PF22");
            newList.Add("幹線･動力設備_4_VVF2.0-2C(PF22)_57_CV2-1C_53_PE-E16_2021_,CV2-1C|53|VVF2.0-2C,PE-E16|2021|PF22");
            newList.Add("幹線･動力設備_4_VVF2.0-3C(CD22) 内1Cアース_58_CV2-2C_54_PE-E104_2030_,CV2-2C|54|VVF2.0-3C,PE-E104|2030|CD22");
            newList.Add("幹線･動力設備_4_VVF2.0-2C(CD16)_59_CV2-1C_53_PE-E92_2029_,CV2-1C|53|VVF2.0-2C,PE-E92|2029|CD16");
            // The bracket holds a bare number, 31, and the tail takes that number as its third
            // field. The conduit pair 6.6kV FPT38 with 1426 recurs for "(31)" in categories 13 and
            // 23.
            newList.Add("幹線･動力設備_4_CV5.5-3C(31)_60_EM-FP1.2mm-2C_1541_6.6kV FPT38_1426_,EM-FP1.2mm-2C|1541|CV5.5-3C,6.6kV FPT38|1426|31");
            // The multiplier repeats the cable pair: "x2" gives EM-FP1.2mm-2C_1541 twice in the
            // key, and the next rows give it four and six times for "x4" and "x6". The tail still
            // lists that pair once, so a row's cable count can be read only from the key.
            newList.Add("幹線･動力設備_4_CV5.5-3Cx2(51)_61_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_6.6kV FPT80_1428_,EM-FP1.2mm-2C|1541|CV5.5-3C,6.6kV FPT80|1428|51");
            newList.Add("幹線･動力設備_4_CV5.5-3Cx4(63)_62_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_6.6kV FPT100_1429_,EM-FP1.2mm-2C|1541|CV5.5-3C,6.6kV FPT100|1429|63");
            newList.Add("幹線･動力設備_4_CV5.5-3Cx6(75)_63_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_EM-FP1.2mm-2C_1541_6.6kV FPT150_1430_,EM-FP1.2mm-2C|1541|CV5.5-3C,6.6kV FPT150|1430|75");
            newList.Add("幹線･動力設備_4_CV5.5-4C(31)_64_EM-FP1.6mm-2C_1542_6.6kV FPT38_1426_,EM-FP1.6mm-2C|1542|CV5.5-4C,6.6kV FPT38|1426|31");
            newList.Add("幹線･動力設備_4_CV5.5-4Cx2(51)_65_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_6.6kV FPT80_1428_,EM-FP1.6mm-2C|1542|CV5.5-4C,6.6kV FPT80|1428|51");
            newList.Add("幹線･動力設備_4_CV5.5-4Cx4(63)_66_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_6.6kV FPT100_1429_,EM-FP1.6mm-2C|1542|CV5.5-4C,6.6kV FPT100|1429|63");
            newList.Add("幹線･動力設備_4_CV5.5-4Cx6(75)_67_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_6.6kV FPT150_1430_,EM-FP1.6mm-2C|1542|CV5.5-4C,6.6kV FPT150|1430|75");
            // Two conduit pairs appear here. The label's "(63x2)" gives 6.6kV FPT100_1429 twice at
            // the end of the key, while the tail has one conduit triple with third field 63, the
            // bracket text without "x2". The eight EM-FP1.6mm-2C_1542 pairs likewise collapse to
            // one triple.
            newList.Add("幹線･動力設備_4_CV5.5-4Cx8(63x2)_68_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_EM-FP1.6mm-2C_1542_6.6kV FPT100_1429_6.6kV FPT100_1429_,EM-FP1.6mm-2C|1542|CV5.5-4C,6.6kV FPT100|1429|63");
            newList.Add("幹線･動力設備_4_IV2.0x3(E25)_69_IV2.0_5_IV2.0_5_IV2.0_5_PE-G28_2013_,PE-G28|2013|E25");
            // Category 5 starts here at running number 70. These rows put FEP sizes in the
            // brackets and SGP(黒) names in the conduit pair, for example FEP100 with SGP(黒)80 and
            // 2084. The cable position now holds EM-CPEE names, while the label's 6.6kV FPT22 text
            // becomes the cable triple's third field.
            newList.Add("引込_5_6.6kV FPT22(FEP100)_70_EM-CPEE1.2-8P_1231_SGP(黒)80_2084_,EM-CPEE1.2-8P|1231|6.6kV FPT22,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV FPT38(FEP100)_71_EM-CPEE1.2-9P_1232_SGP(黒)80_2084_,EM-CPEE1.2-9P|1232|6.6kV FPT38,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV FPT60(FEP100)_72_EM-CPEE1.2-10P_1233_SGP(黒)80_2084_,EM-CPEE1.2-10P|1233|6.6kV FPT60,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV FPT80(FEP100)_73_EM-CPEE1.2-15P_1234_SGP(黒)80_2084_,EM-CPEE1.2-15P|1234|6.6kV FPT80,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV FPT100(FEP100)_74_EM-CPEE1.2-20P_1235_SGP(黒)80_2084_,EM-CPEE1.2-20P|1235|6.6kV FPT100,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV FPT150(FEP100)_75_EM-CPEE1.2-25P_1236_SGP(黒)80_2084_,EM-CPEE1.2-25P|1236|6.6kV FPT150,SGP(黒)80|2084|FEP100");
            // FEP125 pairs with SGP(黒)90 and 2085, and further down FEP80 pairs with SGP(黒)65 and
            // 2083. Each FEP size in this category keeps its own SGP(黒) pair across the 予備 rows
            // below.
            newList.Add("引込_5_6.6kV FPT250(FEP125)_76_EM-CPEE1.2-40P_1238_SGP(黒)90_2085_,EM-CPEE1.2-40P|1238|6.6kV FPT250,SGP(黒)90|2085|FEP125");
            newList.Add("引込_5_6.6kV CVT38(FEP100)_77_EM-CPEE1.2-50P_1239_SGP(黒)80_2084_,EM-CPEE1.2-50P|1239|6.6kV CVT38,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV CVT60(FEP100)_78_EM-CPEE1.2-75P_1240_SGP(黒)80_2084_,EM-CPEE1.2-75P|1240|6.6kV CVT60,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV CVT100(FEP80)_79_EM-CPEE1.2-100P_1241_SGP(黒)65_2083_,EM-CPEE1.2-100P|1241|6.6kV CVT100,SGP(黒)65|2083|FEP80");
            newList.Add("引込_5_6.6kV EM-CET38(FEP80)_80_EM-CPEE1.2-150P_1242_SGP(黒)65_2083_,EM-CPEE1.2-150P|1242|6kV EM-CET38,SGP(黒)65|2083|FEP80");
            newList.Add("引込_5_6.6kV EM-CET60(FEP100)_81_EM-FCPEE0.65-1P_1243_SGP(黒)80_2084_,EM-FCPEE0.65-1P|1243|6kV EM-CET60,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV EM-CET100(FEP100)_82_EM-FCPEE0.65-2P_1244_SGP(黒)80_2084_,EM-FCPEE0.65-2P|1244|6kV EM-CET100,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_6.6kV EM-CET150(FEP100)_83_EM-FCPEE0.65-3P_1245_SGP(黒)80_2084_,EM-FCPEE0.65-3P|1245|6kV EM-CET150,SGP(黒)80|2084|FEP100");
            // 予備 rows, like 空配管 rows, carry only a conduit pair: the key ends with SGP(黒)25_2079_
            // and the tail holds the one triple SGP(黒)25|2079|FEP30. The five rows step through
            // FEP30, 50, 80, 100 and 125.
            newList.Add("引込_5_予備(FEP30)_84_SGP(黒)25_2079_,SGP(黒)25|2079|FEP30");
            newList.Add("引込_5_予備(FEP50)_85_SGP(黒)40_2081_,SGP(黒)40|2081|FEP50");
            newList.Add("引込_5_予備(FEP80)_86_SGP(黒)65_2083_,SGP(黒)65|2083|FEP80");
            newList.Add("引込_5_予備(FEP100)_87_SGP(黒)80_2084_,SGP(黒)80|2084|FEP100");
            newList.Add("引込_5_予備(FEP125)_88_SGP(黒)90_2085_,SGP(黒)90|2085|FEP125");
            // Category 6 starts here at running number 89. At 56 rows it is the largest category,
            // ending at running number 144. It mixes bracketed rows with rows that have no
            // brackets, like the one at 120.
            newList.Add("弱電設備_6_AE1.2-2C(PF16)_89_CVV-S2-3C_274_PE-G104_2020_,CVV-S2-3C|274|AE1.2-2C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_AE1.2-3C(PF16)_90_CVV-S2-4C_275_PE-G104_2020_,CVV-S2-4C|275|AE1.2-3C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_AE1.2-4C(PF16)_91_CVV-S2-5C_276_PE-G104_2020_,CVV-S2-5C|276|AE1.2-4C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_AE1.2-3P(PF22)_92_CVV-S2-10C_280_PE-E16_2021_,CVV-S2-10C|280|AE1.2-3P,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_AE1.2-5P(PF22)_93_CVV-S2-15C_282_PE-E16_2021_,CVV-S2-15C|282|AE1.2-5P,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_AE1.2-10P(PF28)_94_CVV-S3.5-3C_286_PE-E22_2022_,CVV-S3.5-3C|286|AE1.2-10P,PE-E22|2022|PF28");
            newList.Add("弱電設備_6_AE0.9-2C(PF16)_95_CVV14-20C_255_PE-G104_2020_,CVV14-20C|255|AE0.9-2C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-AE0.9-2C(PF16)_96_EBT0.5-3P_1105_PE-G104_2020_,EBT0.5-3P|1105|EM-AE0.9-2C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-AE0.9-3C(PF16)_97_EBT0.5-4P_1106_PE-G104_2020_,EBT0.5-4P|1106|EM-AE0.9-3C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-AE0.9-4C(PF16)_98_EBT0.5-5P_1107_PE-G104_2020_,EBT0.5-5P|1107|EM-AE0.9-4C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-AE0.9-6C(PF16)_99_EBT0.5-20P_1109_PE-G104_2020_,EBT0.5-20P|1109|EM-AE0.9-6C,PE-G104|2020|PF16");
            // Row 100 shows the running number growing past two digits. The key is split on '_'
            // rather than at fixed widths, so its field positions do not shift when the number
            // gets longer.
            newList.Add("弱電設備_6_EM-AE0.9-5P(PF16)_100_EBT0.5-100P_1113_PE-G104_2020_,EBT0.5-100P|1113|EM-AE0.9-5P,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_HP1.2-2C(PF16)_101_FP-C5.5-7C_633_PE-G104_2020_,FP-C5.5-7C|633|HP1.2-2C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_HP1.2-3C(PF16)_102_FP-C5.5-8C_634_PE-G104_2020_,FP-C5.5-8C|634|HP1.2-3C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_HP1.2-5P(PF22)_103_FP-C14-2C_644_PE-E16_2021_,FP-C14-2C|644|HP1.2-5P,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_HP1.2-10P(PF22)_104_FP-C14-4C_646_PE-E16_2021_,FP-C14-4C|646|HP1.2-10P,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_HP1.2-2C(E19)_105_FP-C5.5-7C_633_PE-G22_2012_,FP-C5.5-7C|633|HP1.2-2C,PE-G22|2012|E19");
            newList.Add("弱電設備_6_HP1.2-3C(E19)_106_FP-C5.5-8C_634_PE-G22_2012_,FP-C5.5-8C|634|HP1.2-3C,PE-G22|2012|E19");
            newList.Add("弱電設備_6_HP1.2-10P(E31)_107_FP-C14-4C_646_PE-G36_2014_,FP-C14-4C|646|HP1.2-10P,PE-G36|2014|E31");
            // E39 pairs with PE-G42|2015, and E51 two rows down with PE-G54|2016. These are the
            // largest E sizes in the list.
            newList.Add("弱電設備_6_HP1.2-20P(E39)_108_FP-C22-2C_648_PE-G42_2015_,FP-C22-2C|648|HP1.2-20P,PE-G42|2015|E39");
            newList.Add("弱電設備_6_HP1.2-30P(E39)_109_FP-C22-4C_650_PE-G42_2015_,FP-C22-4C|650|HP1.2-30P,PE-G42|2015|E39");
            newList.Add("弱電設備_6_HP1.2-50P(E51)_110_FP-C38-2C_652_PE-G54_2016_,FP-C38-2C|652|HP1.2-50P,PE-G54|2016|E51");
            newList.Add("弱電設備_6_EM-HP1.2-2C(PF16)_111_TKEV0.65-50P_1150_PE-G104_2020_,TKEV0.65-50P|1150|EM-HP1.2-2C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-HP1.2-3C(PF16)_112_TKEV0.65-100P_1151_PE-G104_2020_,TKEV0.65-100P|1151|EM-HP1.2-3C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-HP1.2-4C(PF16)_113_TKEV0.65-200P_1152_PE-G104_2020_,TKEV0.65-200P|1152|EM-HP1.2-4C,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-HP1.2-5P(PF22)_114_EM-TKEE0.4-10P_1157_PE-E16_2021_,EM-TKEE0.4-10P|1157|EM-HP1.2-5P,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_EM-HP1.2-10P(PF28)_115_EM-TKEE0.4-20P_1158_PE-E22_2022_,EM-TKEE0.4-20P|1158|EM-HP1.2-10P,PE-E22|2022|PF28");
            newList.Add("弱電設備_6_EM-HP1.2-15P(PF28)_116_EM-TKEE0.4-30P_1159_PE-E22_2022_,EM-TKEE0.4-30P|1159|EM-HP1.2-15P,PE-E22|2022|PF28");
            newList.Add("弱電設備_6_EM-HP1.2-20P(PF28)_117_EM-TKEE0.4-40P_1160_PE-E22_2022_,EM-TKEE0.4-40P|1160|EM-HP1.2-20P,PE-E22|2022|PF28");
            // PF36 with PE-E28|2023 appears here and nowhere else in the rows shown. It is the
            // only PF36 row in the table.
            newList.Add("弱電設備_6_EM-HP1.2-30P(PF36)_118_EM-TKEE0.4-50P_1161_PE-E28_2023_,EM-TKEE0.4-50P|1161|EM-HP1.2-30P,PE-E28|2023|PF36");
            newList.Add("弱電設備_6_CPEV1.2-3P(PF22)_119_AE0.65-15P_335_PE-E16_2021_,AE0.65-15P|335|CPEV1.2-3P,PE-E16|2021|PF22");
            // A category 6 row with no brackets: one cable pair, AE0.9-3C_342, and a single triple
            // whose third field is the whole label, CPEV1.2-20P. Rows with and without a conduit
            // can sit side by side in one category.
            newList.Add("弱電設備_6_CPEV1.2-20P_120_AE0.9-3C_342_,AE0.9-3C|342|CPEV1.2-20P");
            newList.Add("弱電設備_6_CPEV0.9-5P(PF16)_121_CVV-S14-2C_317_PE-G104_2020_,CVV-S14-2C|317|CPEV0.9-5P,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_CPEV-S1.2-5P(PFS22)_122_CPEV0.65-30P_392_PE-E54_2026_,CPEV0.65-30P|392|CPEV-S1.2-5P,PE-E54|2026|PFS22");
            newList.Add("弱電設備_6_S-5C-FB(PF16)_123_EM-BTIEE0.4-50P_1183_PE-G104_2020_,EM-BTIEE0.4-50P|1183|S-5C-FB,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_S-7C-FB(PF22)_124_EM-CPEE0.65-1P_1184_PE-E16_2021_,EM-CPEE0.65-1P|1184|S-7C-FB,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_5C-FB(PF16)_125_EM-BTIEE0.4-10P_1179_PE-G104_2020_,EM-BTIEE0.4-10P|1179|5C-FB,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_7C-FB(PF22)_126_EM-BTIEE0.4-20P_1180_PE-E16_2021_,EM-BTIEE0.4-20P|1180|7C-FB,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_EM-S-5C-FB(PF16)_127_EM-CPEE0.65-10P_1193_PE-G104_2020_,EM-CPEE0.65-10P|1193|EM-S-5C-FB,PE-G104|2020|PF16");
            newList.Add("弱電設備_6_EM-S-7C-FB(PF22)_128_EM-CPEE0.65-20P_1195_PE-E16_2021_,EM-CPEE0.65-20P|1195|EM-S-7C-FB,PE-E16|2021|PF22");
            // Rows 129 to 138 have no conduit. Each row's key holds one EM-CEE pair and its tail
            // repeats it once with the label as third field.
            newList.Add("弱電設備_6_TKEV0.5-10P_129_EM-CEE1.25-10C_945_,EM-CEE1.25-10C|945|TKEV0.5-10P");
            newList.Add("弱電設備_6_TKEV0.5-20P_130_EM-CEE1.25-12C_946_,EM-CEE1.25-12C|946|TKEV0.5-20P");
            newList.Add("弱電設備_6_TKEV0.5-30P_131_EM-CEE1.25-15C_947_,EM-CEE1.25-15C|947|TKEV0.5-30P");
            newList.Add("弱電設備_6_EM-TKEE0.5-5P_132_EM-CEE3.5-8C_970_,EM-CEE3.5-8C|970|EM-TKEE0.5-5P");
            newList.Add("弱電設備_6_EM-TKEE0.5-10P_133_EM-CEE3.5-10C_971_,EM-CEE3.5-10C|971|EM-TKEE0.5-10P");
            newList.Add("弱電設備_6_EM-TKEE0.5-20P_134_EM-CEE3.5-12C_972_,EM-CEE3.5-12C|972|EM-TKEE0.5-20P");
            newList.Add("弱電設備_6_EM-TKEE0.5-30P_135_EM-CEE3.5-15C_973_,EM-CEE3.5-15C|973|EM-TKEE0.5-30P");
            newList.Add("弱電設備_6_EM-TKEE0.5-50P_136_EM-CEE3.5-30C_975_,EM-CEE3.5-30C|975|EM-TKEE0.5-50P");
            newList.Add("弱電設備_6_EM-TKEE0.5-100P_137_EM-CEE5.5-1C_976_,EM-CEE5.5-1C|976|EM-TKEE0.5-100P");
            newList.Add("弱電設備_6_EM-TKEE0.5-200P_138_EM-CEE5.5-2C_977_,EM-CEE5.5-2C|977|EM-TKEE0.5-200P");
            newList.Add("弱電設備_6_UTP0.5-4P(PF16)_139_EM-CPEE1.2-5P_1228_PE-G104_2020_,EM-CPEE1.2-5P|1228|UTP0.5-4P,PE-G104|2020|PF16");
            // The label has " (Cat5e)" after the bracket. As with the 内1Cアース suffix, only PF22
            // from inside the brackets reaches the tail. The cable triple's third field,
            // UTP0.5-4P, is the text before '('.
            newList.Add("弱電設備_6_UTP0.5-4P(PF22) (Cat5e)_140_EM-CPEE1.2-5P_1228_PE-E16_2021_,EM-CPEE1.2-5P|1228|UTP0.5-4P,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_UTP0.5-4P(E19) (Cat5e)_141_EM-CPEE1.2-5P_1228_PE-G22_2012_,EM-CPEE1.2-5P|1228|UTP0.5-4P,PE-G22|2012|E19");
            // Rows 142 to 144 close category 6 with three 空配管 rows, one for each of PF22, PFS22
            // and E25, each with only its conduit pair.
            newList.Add("弱電設備_6_空配管(PF22)_142_PE-E16_2021_,PE-E16|2021|PF22");
            newList.Add("弱電設備_6_空配管(PFS22)_143_PE-E54_2026_,PE-E54|2026|PFS22");
            newList.Add("弱電設備_6_空配管(E25)_144_PE-G28_2013_,PE-G28|2013|E25");
            // Category 7 starts here at running number 145. Its first five rows have no brackets
            // and each maps one CPEV0.9 label to one CVV-S pair.
            newList.Add("中央監視設備_7_CPEV0.9-1P_145_CVV-S8-7C_313_,CVV-S8-7C|313|CPEV0.9-1P");
            newList.Add("中央監視設備_7_CPEV0.9-2P_146_CVV-S8-8C_314_,CVV-S8-8C|314|CPEV0.9-2P");
            newList.Add("中央監視設備_7_CPEV0.9-3P_147_CVV-S8-10C_315_,CVV-S8-10C|315|CPEV0.9-3P");
            newList.Add("中央監視設備_7_CPEV0.9-5P_148_CVV-S14-2C_317_,CVV-S14-2C|317|CPEV0.9-5P");
            // The last character of CVV-S22-2Ｃ is a full-width letter, not ASCII 'C'. It is
            // written the same way in the key and in the tail, so the two halves of the row agree.
            // An ordinal comparison against the ASCII spelling would not match it.
            newList.Add("中央監視設備_7_CPEV0.9-10P_149_CVV-S22-2Ｃ_322_,CVV-S22-2Ｃ|322|CPEV0.9-10P");
            newList.Add("中央監視設備_7_CPEV0.9-15P_150_CVV-S22-3C_323_,CVV-S22-3C|323|CPEV0.9-15P");
            // FCPEV rows switch conduit families within one category: E25 and E39 use PE-G pairs,
            // then FEP40 and FEP50 use SGP(黒)32|2080 and SGP(黒)40|2081.
            newList.Add("中央監視設備_7_FCPEV1.2-3P(E25)_151_CPEV1.2-150P_437_PE-G28_2013_,CPEV1.2-150P|437|FCPEV1.2-3P,PE-G28|2013|E25");
            newList.Add("中央監視設備_7_FCPEV1.2-10P(E39)_152_CPEV-S0.65-3P_440_PE-G42_2015_,CPEV-S0.65-3P|440|FCPEV1.2-10P,PE-G42|2015|E39");
            newList.Add("中央監視設備_7_FCPEV1.2-15P(E39)_153_CPEV-S0.65-4P_441_PE-G42_2015_,CPEV-S0.65-4P|441|FCPEV1.2-15P,PE-G42|2015|E39");
            newList.Add("中央監視設備_7_FCPEV1.2-20P(FEP40)_154_CPEV-S0.65-5P_442_SGP(黒)32_2080_,CPEV-S0.65-5P|442|FCPEV1.2-20P,SGP(黒)32|2080|FEP40");
            newList.Add("中央監視設備_7_FCPEV1.2-30P(FEP50)_155_CPEV-S0.65-6P_443_SGP(黒)40_2081_,CPEV-S0.65-6P|443|FCPEV1.2-30P,SGP(黒)40|2081|FEP50");
            // Category 8 starts here at running number 156. Its first five rows copy category 7's
            // first five labels and pairs exactly, including the full-width letter at row 160.
            // Only the category name, category number and running number tell the copies apart.
            newList.Add("入退設備_8_CPEV0.9-1P_156_CVV-S8-7C_313_,CVV-S8-7C|313|CPEV0.9-1P");
            newList.Add("入退設備_8_CPEV0.9-2P_157_CVV-S8-8C_314_,CVV-S8-8C|314|CPEV0.9-2P");
            newList.Add("入退設備_8_CPEV0.9-3P_158_CVV-S8-10C_315_,CVV-S8-10C|315|CPEV0.9-3P");
            newList.Add("入退設備_8_CPEV0.9-5P_159_CVV-S14-2C_317_,CVV-S14-2C|317|CPEV0.9-5P");
            newList.Add("入退設備_8_CPEV0.9-10P_160_CVV-S22-2Ｃ_322_,CVV-S22-2Ｃ|322|CPEV0.9-10P");
            newList.Add("入退設備_8_CPEV-S0.9-1P_161_AE1.2-7P_370_,AE1.2-7P|370|CPEV-S0.9-1P");
            newList.Add("入退設備_8_CPEV-S0.9-2P_162_AE1.2-8P_371_,AE1.2-8P|371|CPEV-S0.9-2P");
            newList.Add("入退設備_8_CPEV-S0.9-3P_163_AE1.2-10P_372_,AE1.2-10P|372|CPEV-S0.9-3P");
            newList.Add("入退設備_8_CPEV-S0.9-5P_164_AE1.2-20P_374_,AE1.2-20P|374|CPEV-S0.9-5P");
            newList.Add("入退設備_8_CPEV-S1.2-3P_165_CPEV0.65-20P_390_,CPEV0.65-20P|390|CPEV-S1.2-3P");
            newList.Add("入退設備_8_EM-CPEE0.65-3P_166_EM-CEE8-5C_992_,EM-CEE8-5C|992|EM-CPEE0.65-3P");
            newList.Add("入退設備_8_EM-CPEE0.9-5P_167_EM-CEE-S1.25-8C_1014_,EM-CEE-S1.25-8C|1014|EM-CPEE0.9-5P");
            newList.Add("入退設備_8_AE1.2-5P_168_CVV-S2-15C_282_,CVV-S2-15C|282|AE1.2-5P");
            newList.Add("入退設備_8_AE1.2-2C_169_CVV-S2-3C_274_,CVV-S2-3C|274|AE1.2-2C");
            newList.Add("入退設備_8_AE1.2-3C_170_CVV-S2-4C_275_,CVV-S2-4C|275|AE1.2-3C");
            // The label "UTP (Cat5e)" contains no UTP0.5-4P text, yet the tail's third field is
            // UTP0.5-4P. So the tail's third field is not always a slice of the label, and this
            // row's tail cannot be rebuilt from its label.
            newList.Add("入退設備_8_UTP (Cat5e)_171_EM-CPEE1.2-5P_1228_,EM-CPEE1.2-5P|1228|UTP0.5-4P");
            newList.Add("入退設備_8_STP (Cat5e)_172_EM-CPEE1.2-7P_1230_,EM-CPEE1.2-7P|1230|STP0.5-4P");
            newList.Add("入退設備_8_EM-UTP0.5-4P_173_EM-CPEE1.2-6P_1229_,EM-CPEE1.2-6P|1229|EM-UTP0.5-4P");
            // Only row 174 in category 8 uses brackets. It is an empty 空配管(PF22) row with just the
            // PE-E16|2021|PF22 conduit triple.
            newList.Add("入退設備_8_空配管(PF22)_174_PE-E16_2021_,PE-E16|2021|PF22");
            // Category 9 starts here at running number 175 with HP1.2 rows on PF16 and PF22
            // conduits. Their cable pairs match the HP1.2 rows in category 3 for the same labels,
            // for example HP1.2-2C with FP-C5.5-7C|633.
            newList.Add("防災設備_9_HP1.2-3C(PF16)_175_FP-C5.5-8C_634_PE-G104_2020_,FP-C5.5-8C|634|HP1.2-3C,PE-G104|2020|PF16");
            newList.Add("防災設備_9_HP1.2-2C(PF16)_176_FP-C5.5-7C_633_PE-G104_2020_,FP-C5.5-7C|633|HP1.2-2C,PE-G104|2020|PF16");
            newList.Add("防災設備_9_HP1.2-4C(PF16)_177_FP-C5.5-10C_635_PE-G104_2020_,FP-C5.5-10C|635|HP1.2-4C,PE-G104|2020|PF16");
            newList.Add("防災設備_9_HP1.2-1P(PF16)_178_FP-C8-2C_640_PE-G104_2020_,FP-C8-2C|640|HP1.2-1P,PE-G104|2020|PF16");
            newList.Add("防災設備_9_HP1.2-3P(PF16)_179_FP-C8-4C_642_PE-G104_2020_,FP-C8-4C|642|HP1.2-3P,PE-G104|2020|PF16");
            newList.Add("防災設備_9_HP1.2-5P(PF22)_180_FP-C14-2C_644_PE-E16_2021_,FP-C14-2C|644|HP1.2-5P,PE-E16|2021|PF22");
            newList.Add("防災設備_9_HP1.2-10P(PF28)_181_FP-C14-4C_646_PE-E22_2022_,FP-C14-4C|646|HP1.2-10P,PE-E22|2022|PF28");
            newList.Add("防災設備_9_AE0.9-2C(PF16)_182_CVV14-20C_255_PE-G104_2020_,CVV14-20C|255|AE0.9-2C,PE-G104|2020|PF16");
            newList.Add("防災設備_9_AE0.9-4C(PF16)_183_CVV22-1C_257_PE-G104_2020_,CVV22-1C|257|AE0.9-4C,PE-G104|2020|PF16");
            // A CVT name fills the cable position here (CVT150 with 122). A name's role in a row
            // depends on its position in the key or triple, not on its spelling.
            newList.Add("防災設備_9_CVV3.5-4C(PF28)_184_CVT150_122_PE-E22_2022_,CVT150|122|CVV3.5-4C,PE-E22|2022|PF28");
            newList.Add("防災設備_9_CVV3.5-5C(PF28)_185_CVT200_123_PE-E22_2022_,CVT200|123|CVV3.5-5C,PE-E22|2022|PF28");
            // Category 10 has a name made only of line characters and holds this single row,
            // running number 186. It is an empty CD28 row whose conduit pair PE-C19|2031 is the
            // same as in every later CD28 row.
            newList.Add("────────_10_空配管(CD28)_186_PE-C19_2031_,PE-C19|2031|CD28");
            // Category 11 starts here at running number 187 and runs 19 rows. From here the
            // multiplier is the sign '×' (U+00D7) instead of the Latin 'x' used in categories 1 to
            // 5. A text search for "x2" will not find these labels.
            newList.Add("CD管_11_VVF1.6-2C(CD16)_187_PDC22_1852_PE-E92_2029_,PDC22|1852|VVF1.6-2C,PE-E92|2029|CD16");
            newList.Add("CD管_11_VVF1.6-3C(CD22)_188_PDC30_1853_PE-E104_2030_,PDC30|1853|VVF1.6-3C,PE-E104|2030|CD22");
            newList.Add("CD管_11_VVF1.6-2C×2(CD22)_189_PDC22_1852_PDC22_1852_PE-E104_2030_,PDC22|1852|VVF1.6-2C,PE-E104|2030|CD22");
            // "+1.6-3C" adds a second cable kind. The key holds PDC22_1852 then PDC30_1853, and
            // the tail lists both triples. The second triple's third field is expanded to
            // VVF1.6-3C, though the label writes only "1.6-3C".
            newList.Add("CD管_11_VVF1.6-2C +1.6-3C(CD28)_190_PDC22_1852_PDC30_1853_PE-C19_2031_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C,PE-C19|2031|CD28");
            newList.Add("CD管_11_VVF1.6-3C×2(CD28)_191_PDC30_1853_PDC30_1853_PE-C19_2031_,PDC30|1853|VVF1.6-3C,PE-C19|2031|CD28");
            newList.Add("CD管_11_VVF2.0-2C(CD22)_192_CV2-1C_53_PE-E104_2030_,CV2-1C|53|VVF2.0-2C,PE-E104|2030|CD22");
            newList.Add("CD管_11_VVF2.0-3C(CD22)_193_CV2-2C_54_PE-E104_2030_,CV2-2C|54|VVF2.0-3C,PE-E104|2030|CD22");
            newList.Add("CD管_11_VVF2.0-2C×2(CD28)_194_CV2-1C_53_CV2-1C_53_PE-C19_2031_,CV2-1C|53|VVF2.0-2C,PE-C19|2031|CD28");
            // VVR rows map VVR5.5-2C to CV3.5-4C|60 and VVR5.5-3C to CV5.5-1C|61. The same mapping
            // recurs in every conduit family from category 12 to 20.
            newList.Add("CD管_11_VVR5.5-2C(CD28)_195_CV3.5-4C_60_PE-C19_2031_,CV3.5-4C|60|VVR5.5-2C,PE-C19|2031|CD28");
            newList.Add("CD管_11_VVR5.5-3C(CD28)_196_CV5.5-1C_61_PE-C19_2031_,CV5.5-1C|61|VVR5.5-3C,PE-C19|2031|CD28");
            // IV rows in this category keep their wire pairs only in the key. IV1.6×3 gives three
            // IV1.6_4 pairs, while the tail holds only PE-E92|2029|CD16.
            newList.Add("CD管_11_IV1.6(CD16)_197_IV1.6_4_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("CD管_11_IV1.6×2(CD16)_198_IV1.6_4_IV1.6_4_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("CD管_11_IV1.6×3(CD16)_199_IV1.6_4_IV1.6_4_IV1.6_4_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("CD管_11_IV2.0(CD16)_200_IV2.0_5_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("CD管_11_IV2.0×2(CD16)_201_IV2.0_5_IV2.0_5_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("CD管_11_IV5.5(CD16)_202_IV5.5_14_PE-E92_2029_,PE-E92|2029|CD16");
            // Three 空配管 rows close category 11, one per size CD16, CD22 and CD28, each with only
            // its conduit pair.
            newList.Add("CD管_11_空配管(CD16)_203_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("CD管_11_空配管(CD22)_204_PE-E104_2030_,PE-E104|2030|CD22");
            newList.Add("CD管_11_空配管(CD28)_205_PE-C19_2031_,PE-C19|2031|CD28");
            // Category 12 starts here at running number 206. It follows category 11 label by
            // label, with PF16, PF22 and PF28 in place of CD16, CD22 and CD28. The cable pairs
            // stay the same, and only the conduit pair follows the new bracket.
            newList.Add("PF管_12_VVF1.6-2C(PF16)_206_PDC22_1852_PE-G104_2020_,PDC22|1852|VVF1.6-2C,PE-G104|2020|PF16");
            newList.Add("PF管_12_VVF1.6-3C(PF22)_207_PDC30_1853_PE-E16_2021_,PDC30|1853|VVF1.6-3C,PE-E16|2021|PF22");
            newList.Add("PF管_12_VVF1.6-2C×2(PF22)_208_PDC22_1852_PDC22_1852_PE-E16_2021_,PDC22|1852|VVF1.6-2C,PE-E16|2021|PF22");
            newList.Add("PF管_12_VVF1.6-2C +1.6-3C(PF28)_209_PDC22_1852_PDC30_1853_PE-E22_2022_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C,PE-E22|2022|PF28");
            newList.Add("PF管_12_VVF1.6-3C×2(PF28)_210_PDC30_1853_PDC30_1853_PE-E22_2022_,PDC30|1853|VVF1.6-3C,PE-E22|2022|PF28");
            newList.Add("PF管_12_VVF2.0-2C(PF22)_211_CV2-1C_53_PE-E16_2021_,CV2-1C|53|VVF2.0-2C,PE-E16|2021|PF22");
            newList.Add("PF管_12_VVF2.0-3C(PF22)_212_CV2-2C_54_PE-E16_2021_,CV2-2C|54|VVF2.0-3C,PE-E16|2021|PF22");
            newList.Add("PF管_12_VVF2.0-2C×2(PF28)_213_CV2-1C_53_CV2-1C_53_PE-E22_2022_,CV2-1C|53|VVF2.0-2C,PE-E22|2022|PF28");
            newList.Add("PF管_12_VVR5.5-2C(PF28)_214_CV3.5-4C_60_PE-E22_2022_,CV3.5-4C|60|VVR5.5-2C,PE-E22|2022|PF28");
            newList.Add("PF管_12_VVR5.5-3C(PF28)_215_CV5.5-1C_61_PE-E22_2022_,CV5.5-1C|61|VVR5.5-3C,PE-E22|2022|PF28");
            newList.Add("PF管_12_IV1.6(PF16)_216_IV1.6_4_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("PF管_12_IV1.6×2(PF16)_217_IV1.6_4_IV1.6_4_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("PF管_12_IV1.6×3(PF16)_218_IV1.6_4_IV1.6_4_IV1.6_4_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("PF管_12_IV2.0(PF16)_219_IV2.0_5_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("PF管_12_IV2.0×2(PF16)_220_IV2.0_5_IV2.0_5_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("PF管_12_IV5.5(PF16)_221_IV5.5_14_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("PF管_12_空配管(PF16)_222_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("PF管_12_空配管(PF22)_223_PE-E16_2021_,PE-E16|2021|PF22");
            newList.Add("PF管_12_空配管(PF28)_224_PE-E22_2022_,PE-E22|2022|PF28");
            // Category 13 starts here at running number 225. Its brackets hold bare numbers 19, 25
            // and 31, and its conduit pairs use names such as STP0.5-4P_1424 and 6.6kV FPT22_1425.
            // Those texts appear as labels or tail fields elsewhere, so again only position
            // decides a name's role.
            newList.Add("薄綱電線管(CP)_13_VVF1.6-2C(19)_225_PDC22_1852_STP0.5-4P_1424_,PDC22|1852|VVF1.6-2C,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_VVF1.6-3C(25)_226_PDC30_1853_6.6kV FPT22_1425_,PDC30|1853|VVF1.6-3C,6.6kV FPT22|1425|25");
            newList.Add("薄綱電線管(CP)_13_VVF1.6-2C×2(25)_227_PDC22_1852_PDC22_1852_6.6kV FPT22_1425_,PDC22|1852|VVF1.6-2C,6.6kV FPT22|1425|25");
            newList.Add("薄綱電線管(CP)_13_VVF1.6-2C +1.6-3C(31)_228_PDC22_1852_PDC30_1853_6.6kV FPT38_1426_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C,6.6kV FPT38|1426|31");
            newList.Add("薄綱電線管(CP)_13_VVF1.6-3C×2(31)_229_PDC30_1853_PDC30_1853_6.6kV FPT38_1426_,PDC30|1853|VVF1.6-3C,6.6kV FPT38|1426|31");
            newList.Add("薄綱電線管(CP)_13_VVF2.0-2C(25)_230_CV2-1C_53_6.6kV FPT22_1425_,CV2-1C|53|VVF2.0-2C,6.6kV FPT22|1425|25");
            newList.Add("薄綱電線管(CP)_13_VVF2.0-3C(25)_231_CV2-2C_54_6.6kV FPT22_1425_,CV2-2C|54|VVF2.0-3C,6.6kV FPT22|1425|25");
            newList.Add("薄綱電線管(CP)_13_VVF2.0-2C×2(31)_232_CV2-1C_53_CV2-1C_53_6.6kV FPT38_1426_,CV2-1C|53|VVF2.0-2C,6.6kV FPT38|1426|31");
            newList.Add("薄綱電線管(CP)_13_VVR5.5-2C(31)_233_CV3.5-4C_60_6.6kV FPT38_1426_,CV3.5-4C|60|VVR5.5-2C,6.6kV FPT38|1426|31");
            newList.Add("薄綱電線管(CP)_13_VVR5.5-3C(31)_234_CV5.5-1C_61_6.6kV FPT38_1426_,CV5.5-1C|61|VVR5.5-3C,6.6kV FPT38|1426|31");
            // An IV row in a bare-number conduit. The key has IV1.6_4 and STP0.5-4P_1424, and the
            // tail is just STP0.5-4P|1424|19, so the tail's last field can be all digits.
            newList.Add("薄綱電線管(CP)_13_IV1.6(19)_235_IV1.6_4_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_IV1.6×2(19)_236_IV1.6_4_IV1.6_4_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_IV1.6×3(19)_237_IV1.6_4_IV1.6_4_IV1.6_4_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_IV2.0(19)_238_IV2.0_5_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_IV2.0×2(19)_239_IV2.0_5_IV2.0_5_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_IV5.5(19)_240_IV5.5_14_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_空配管(19)_241_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("薄綱電線管(CP)_13_空配管(25)_242_6.6kV FPT22_1425_,6.6kV FPT22|1425|25");
            newList.Add("薄綱電線管(CP)_13_空配管(31)_243_6.6kV FPT38_1426_,6.6kV FPT38|1426|31");
            // Category 14 starts here at running number 244, with G16, G22 and G28 brackets. G16
            // maps to 6.6kV FPT200|1431, G22 to 6.6kV FPT250|1432 and G28 to 6.6kV CVT38|1433. Its
            // 19 labels follow category 11's order.
            newList.Add("厚綱電線管(GP)_14_VVF1.6-2C(G16)_244_PDC22_1852_6.6kV FPT200_1431_,PDC22|1852|VVF1.6-2C,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_VVF1.6-3C(G22)_245_PDC30_1853_6.6kV FPT250_1432_,PDC30|1853|VVF1.6-3C,6.6kV FPT250|1432|G22");
            newList.Add("厚綱電線管(GP)_14_VVF1.6-2C×2(G22)_246_PDC22_1852_PDC22_1852_6.6kV FPT250_1432_,PDC22|1852|VVF1.6-2C,6.6kV FPT250|1432|G22");
            newList.Add("厚綱電線管(GP)_14_VVF1.6-2C +1.6-3C(G28)_247_PDC22_1852_PDC30_1853_6.6kV CVT38_1433_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C,6.6kV CVT38|1433|G28");
            newList.Add("厚綱電線管(GP)_14_VVF1.6-3C×2(G28)_248_PDC30_1853_PDC30_1853_6.6kV CVT38_1433_,PDC30|1853|VVF1.6-3C,6.6kV CVT38|1433|G28");
            newList.Add("厚綱電線管(GP)_14_VVF2.0-2C(G22)_249_CV2-1C_53_6.6kV FPT250_1432_,CV2-1C|53|VVF2.0-2C,6.6kV FPT250|1432|G22");
            newList.Add("厚綱電線管(GP)_14_VVF2.0-3C(G22)_250_CV2-2C_54_6.6kV FPT250_1432_,CV2-2C|54|VVF2.0-3C,6.6kV FPT250|1432|G22");
            newList.Add("厚綱電線管(GP)_14_VVF2.0-2C×2(G28)_251_CV2-1C_53_CV2-1C_53_6.6kV CVT38_1433_,CV2-1C|53|VVF2.0-2C,6.6kV CVT38|1433|G28");
            newList.Add("厚綱電線管(GP)_14_VVR5.5-2C(G28)_252_CV3.5-4C_60_6.6kV CVT38_1433_,CV3.5-4C|60|VVR5.5-2C,6.6kV CVT38|1433|G28");
            newList.Add("厚綱電線管(GP)_14_VVR5.5-3C(G28)_253_CV5.5-1C_61_6.6kV CVT38_1433_,CV5.5-1C|61|VVR5.5-3C,6.6kV CVT38|1433|G28");
            newList.Add("厚綱電線管(GP)_14_IV1.6(G16)_254_IV1.6_4_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_IV1.6×2(G16)_255_IV1.6_4_IV1.6_4_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_IV1.6×3(G16)_256_IV1.6_4_IV1.6_4_IV1.6_4_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_IV2.0(G16)_257_IV2.0_5_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_IV2.0×2(G16)_258_IV2.0_5_IV2.0_5_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_IV5.5(G16)_259_IV5.5_14_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_空配管(G16)_260_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("厚綱電線管(GP)_14_空配管(G22)_261_6.6kV FPT250_1432_,6.6kV FPT250|1432|G22");
            newList.Add("厚綱電線管(GP)_14_空配管(G28)_262_6.6kV CVT38_1433_,6.6kV CVT38|1433|G28");
            // Category 15 starts here at running number 263, with E19, E25 and E31 brackets. Each
            // maps to the same PE-G pair that category 1 used for that size, for example E19 to
            // PE-G22|2012.
            newList.Add("ねじなし電線管(CPE)_15_VVF1.6-2C(E19)_263_PDC22_1852_PE-G22_2012_,PDC22|1852|VVF1.6-2C,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_VVF1.6-3C(E25)_264_PDC30_1853_PE-G28_2013_,PDC30|1853|VVF1.6-3C,PE-G28|2013|E25");
            newList.Add("ねじなし電線管(CPE)_15_VVF1.6-2C×2(E25)_265_PDC22_1852_PDC22_1852_PE-G28_2013_,PDC22|1852|VVF1.6-2C,PE-G28|2013|E25");
            newList.Add("ねじなし電線管(CPE)_15_VVF1.6-2C +1.6-3C(E31)_266_PDC22_1852_PDC30_1853_PE-G36_2014_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C,PE-G36|2014|E31");
            newList.Add("ねじなし電線管(CPE)_15_VVF1.6-3C×2(E31)_267_PDC30_1853_PDC30_1853_PE-G36_2014_,PDC30|1853|VVF1.6-3C,PE-G36|2014|E31");
            newList.Add("ねじなし電線管(CPE)_15_VVF2.0-2C(E25)_268_CV2-1C_53_PE-G28_2013_,CV2-1C|53|VVF2.0-2C,PE-G28|2013|E25");
            newList.Add("ねじなし電線管(CPE)_15_VVF2.0-3C(E25)_269_CV2-2C_54_PE-G28_2013_,CV2-2C|54|VVF2.0-3C,PE-G28|2013|E25");
            newList.Add("ねじなし電線管(CPE)_15_VVF2.0-2C×2(E31)_270_CV2-1C_53_CV2-1C_53_PE-G36_2014_,CV2-1C|53|VVF2.0-2C,PE-G36|2014|E31");
            newList.Add("ねじなし電線管(CPE)_15_VVR5.5-2C(E31)_271_CV3.5-4C_60_PE-G36_2014_,CV3.5-4C|60|VVR5.5-2C,PE-G36|2014|E31");
            newList.Add("ねじなし電線管(CPE)_15_VVR5.5-3C(E31)_272_CV5.5-1C_61_PE-G36_2014_,CV5.5-1C|61|VVR5.5-3C,PE-G36|2014|E31");
            newList.Add("ねじなし電線管(CPE)_15_IV1.6(E19)_273_IV1.6_4_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_IV1.6×2(E19)_274_IV1.6_4_IV1.6_4_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_IV1.6×3(E19)_275_IV1.6_4_IV1.6_4_IV1.6_4_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_IV2.0(E19)_276_IV2.0_5_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_IV2.0×2(E19)_277_IV2.0_5_IV2.0_5_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_IV5.5(E19)_278_IV5.5_14_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_空配管(E19)_279_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("ねじなし電線管(CPE)_15_空配管(E25)_280_PE-G28_2013_,PE-G28|2013|E25");
            newList.Add("ねじなし電線管(CPE)_15_空配管(E31)_281_PE-G36_2014_,PE-G36|2014|E31");
            // Category 16 has only six rows, running numbers 282 to 287. It holds two CV rows and
            // two VVF rows on FEP30 or FEP40, then two empty rows. FEP40 uses SGP(黒)32|2080 here,
            // as in category 7.
            newList.Add("波付硬質合成樹脂管(FEP)_16_CV3.5-3C(FEP40)_282_EM-FP325-1C_1537_SGP(黒)32_2080_,EM-FP325-1C|1537|CV3.5-3C,SGP(黒)32|2080|FEP40");
            newList.Add("波付硬質合成樹脂管(FEP)_16_CV5.5-3C(FEP40)_283_EM-FP1.2mm-2C_1541_SGP(黒)32_2080_,EM-FP1.2mm-2C|1541|CV5.5-3C,SGP(黒)32|2080|FEP40");
            newList.Add("波付硬質合成樹脂管(FEP)_16_VVF1.6-3C(FEP30)_284_PDC30_1853_SGP(黒)25_2079_,PDC30|1853|VVF1.6-3C,SGP(黒)25|2079|FEP30");
            newList.Add("波付硬質合成樹脂管(FEP)_16_VVF2.0-3C(FEP30)_285_CV2-2C_54_SGP(黒)25_2079_,CV2-2C|54|VVF2.0-3C,SGP(黒)25|2079|FEP30");
            newList.Add("波付硬質合成樹脂管(FEP)_16_空配管(FEP30)_286_SGP(黒)25_2079_,SGP(黒)25|2079|FEP30");
            newList.Add("波付硬質合成樹脂管(FEP)_16_空配管(FEP40)_287_SGP(黒)32_2080_,SGP(黒)32|2080|FEP40");
            // Category 17 starts here at running number 288. It follows category 11's 19 labels
            // with VE16, VE22 and VE28 brackets, which map to SGP(白)65|2059, SGP(白)80|2060 and
            // SGP(白)90|2061.
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-2C(VE16)_288_PDC22_1852_SGP(白)65_2059_,PDC22|1852|VVF1.6-2C,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-3C(VE16)_289_PDC30_1853_SGP(白)65_2059_,PDC30|1853|VVF1.6-3C,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-2C×2(VE22)_290_PDC22_1852_PDC22_1852_SGP(白)80_2060_,PDC22|1852|VVF1.6-2C,SGP(白)80|2060|VE22");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-2C +1.6-3C(VE28)_291_PDC22_1852_PDC30_1853_SGP(白)90_2061_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C,SGP(白)90|2061|VE28");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF1.6-3C×2(VE28)_292_PDC30_1853_PDC30_1853_SGP(白)90_2061_,PDC30|1853|VVF1.6-3C,SGP(白)90|2061|VE28");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF2.0-2C(VE22)_293_CV2-1C_53_SGP(白)80_2060_,CV2-1C|53|VVF2.0-2C,SGP(白)80|2060|VE22");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF2.0-3C(VE22)_294_CV2-2C_54_SGP(白)80_2060_,CV2-2C|54|VVF2.0-3C,SGP(白)80|2060|VE22");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVF2.0-2C×2(VE28)_295_CV2-1C_53_CV2-1C_53_SGP(白)90_2061_,CV2-1C|53|VVF2.0-2C,SGP(白)90|2061|VE28");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVR5.5-2C(VE28)_296_CV3.5-4C_60_SGP(白)90_2061_,CV3.5-4C|60|VVR5.5-2C,SGP(白)90|2061|VE28");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_VVR5.5-3C(VE28)_297_CV5.5-1C_61_SGP(白)90_2061_,CV5.5-1C|61|VVR5.5-3C,SGP(白)90|2061|VE28");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV1.6(VE16)_298_IV1.6_4_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV1.6×2(VE16)_299_IV1.6_4_IV1.6_4_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV1.6×3(VE16)_300_IV1.6_4_IV1.6_4_IV1.6_4_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV2.0(VE16)_301_IV2.0_5_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV2.0×2(VE16)_302_IV2.0_5_IV2.0_5_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_IV5.5(VE16)_303_IV5.5_14_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_空配管(VE16)_304_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_空配管(VE22)_305_SGP(白)80_2060_,SGP(白)80|2060|VE22");
            newList.Add("硬質塩化ビニルライニング電線管(VE)_17_空配管(VE28)_306_SGP(白)90_2061_,SGP(白)90|2061|VE28");
            // Category 18 starts here at running number 307. None of its rows has brackets, so
            // each key ends after its cable pairs and each tail holds only cable triples.
            newList.Add("転がし_18_VVF1.6-2C_307_PDC22_1852_,PDC22|1852|VVF1.6-2C");
            newList.Add("転がし_18_VVF1.6-3C_308_PDC30_1853_,PDC30|1853|VVF1.6-3C");
            // "×2" doubles PDC22_1852 in the key, but the tail holds a single PDC22|1852|VVF1.6-2C
            // triple. This row's tail is therefore identical to row 307's tail above.
            newList.Add("転がし_18_VVF1.6-2C×2_309_PDC22_1852_PDC22_1852_,PDC22|1852|VVF1.6-2C");
            newList.Add("転がし_18_VVF1.6-2C +1.6-3C_310_PDC22_1852_PDC30_1853_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C");
            newList.Add("転がし_18_VVF1.6-3C×2_311_PDC30_1853_PDC30_1853_,PDC30|1853|VVF1.6-3C");
            // Three cables of two kinds give three key pairs but two triples. Key order PDC22,
            // PDC22, PDC30 yields tail order PDC22 then PDC30.
            newList.Add("転がし_18_VVF1.6-2C×2 +1.6-3C_312_PDC22_1852_PDC22_1852_PDC30_1853_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C");
            // Triples follow the order in which pairs first appear, not a fixed sort. With the
            // label starting at 3C, PDC30 comes before PDC22 here, reversed from the row above.
            newList.Add("転がし_18_VVF1.6-3C×2 +1.6-2C_313_PDC30_1853_PDC30_1853_PDC22_1852_,PDC30|1853|VVF1.6-3C,PDC22|1852|VVF1.6-2C");
            newList.Add("転がし_18_VVF2.0-2C_314_CV2-1C_53_,CV2-1C|53|VVF2.0-2C");
            newList.Add("転がし_18_VVF2.0-2C×2_315_CV2-1C_53_CV2-1C_53_,CV2-1C|53|VVF2.0-2C");
            newList.Add("転がし_18_VVF2.0-3C_316_CV2-2C_54_,CV2-2C|54|VVF2.0-3C");
            newList.Add("転がし_18_VVR5.5-2C_317_CV3.5-4C_60_,CV3.5-4C|60|VVR5.5-2C");
            newList.Add("転がし_18_VVR5.5-2C×2_318_CV3.5-4C_60_CV3.5-4C_60_,CV3.5-4C|60|VVR5.5-2C");
            newList.Add("転がし_18_VVR5.5-3C_319_CV5.5-1C_61_,CV5.5-1C|61|VVR5.5-3C");
            // Category 19 starts here at running number 320. Its first three rows have no conduit,
            // and the rest give the same labels on CD22, CD28, PF22 and PF28. Row 322's CPEV1.2-5P
            // pairs with EM-FP2mm-4C|1575 wherever it appears.
            newList.Add("弱電用_19_CPEV1.2-1P_320_AE0.65-8P_333_,AE0.65-8P|333|CPEV1.2-1P");
            newList.Add("弱電用_19_CPEV1.2-3P_321_AE0.65-15P_335_,AE0.65-15P|335|CPEV1.2-3P");
            newList.Add("弱電用_19_CPEV1.2-5P_322_EM-FP2mm-4C_1575_,EM-FP2mm-4C|1575|CPEV1.2-5P");
            newList.Add("弱電用_19_CPEV1.2-1P(CD22)_323_AE0.65-8P_333_PE-E104_2030_,AE0.65-8P|333|CPEV1.2-1P,PE-E104|2030|CD22");
            newList.Add("弱電用_19_CPEV1.2-3P(CD22)_324_AE0.65-15P_335_PE-E104_2030_,AE0.65-15P|335|CPEV1.2-3P,PE-E104|2030|CD22");
            newList.Add("弱電用_19_CPEV1.2-5P(CD28)_325_EM-FP2mm-4C_1575_PE-C19_2031_,EM-FP2mm-4C|1575|CPEV1.2-5P,PE-C19|2031|CD28");
            newList.Add("弱電用_19_CPEV1.2-1P(PF22)_326_AE0.65-8P_333_PE-E16_2021_,AE0.65-8P|333|CPEV1.2-1P,PE-E16|2021|PF22");
            newList.Add("弱電用_19_CPEV1.2-3P(PF22)_327_AE0.65-15P_335_PE-E16_2021_,AE0.65-15P|335|CPEV1.2-3P,PE-E16|2021|PF22");
            newList.Add("弱電用_19_CPEV1.2-5P(PF28)_328_EM-FP2mm-4C_1575_PE-E22_2022_,EM-FP2mm-4C|1575|CPEV1.2-5P,PE-E22|2022|PF28");
            newList.Add("弱電用_19_空配管(CD22)_329_PE-E104_2030_,PE-E104|2030|CD22");
            newList.Add("弱電用_19_空配管(CD28)_330_PE-C19_2031_,PE-C19|2031|CD28");
            newList.Add("弱電用_19_空配管(PF22)_331_PE-E16_2021_,PE-E16|2021|PF22");
            newList.Add("弱電用_19_空配管(PF28)_332_PE-E22_2022_,PE-E22|2022|PF28");
            // Category 20 starts here at running number 333 and uses the レースウェイ bracket
            // throughout. Every row's last pair is EM-TKEE0.4-100P_1162, as in row 10's raceway
            // row.
            newList.Add("レースウェイ_20_VVF1.6-2C(レースウェイ)_333_PDC22_1852_EM-TKEE0.4-100P_1162_,PDC22|1852|VVF1.6-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVF1.6-3C(レースウェイ)_334_PDC30_1853_EM-TKEE0.4-100P_1162_,PDC30|1853|VVF1.6-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVF1.6-2C×2(レースウェイ)_335_PDC22_1852_PDC22_1852_EM-TKEE0.4-100P_1162_,PDC22|1852|VVF1.6-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVF1.6-2C +1.6-3C(レースウェイ)_336_PDC22_1852_PDC30_1853_EM-TKEE0.4-100P_1162_,PDC22|1852|VVF1.6-2C,PDC30|1853|VVF1.6-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVF1.6-3C×2(レースウェイ)_337_PDC30_1853_PDC30_1853_EM-TKEE0.4-100P_1162_,PDC30|1853|VVF1.6-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVF2.0-2C(レースウェイ)_338_CV2-1C_53_EM-TKEE0.4-100P_1162_,CV2-1C|53|VVF2.0-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVF2.0-3C(レースウェイ)_339_CV2-2C_54_EM-TKEE0.4-100P_1162_,CV2-2C|54|VVF2.0-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVF2.0-2C×2(レースウェイ)_340_CV2-1C_53_CV2-1C_53_EM-TKEE0.4-100P_1162_,CV2-1C|53|VVF2.0-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVR5.5-2C(レースウェイ)_341_CV3.5-4C_60_EM-TKEE0.4-100P_1162_,CV3.5-4C|60|VVR5.5-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_VVR5.5-3C(レースウェイ)_342_CV5.5-1C_61_EM-TKEE0.4-100P_1162_,CV5.5-1C|61|VVR5.5-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_IV1.6(レースウェイ)_343_IV1.6_4_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_IV1.6×2(レースウェイ)_344_IV1.6_4_IV1.6_4_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_IV1.6×3(レースウェイ)_345_IV1.6_4_IV1.6_4_IV1.6_4_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_IV2.0(レースウェイ)_346_IV2.0_5_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_IV2.0×2(レースウェイ)_347_IV2.0_5_IV2.0_5_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_IV5.5(レースウェイ)_348_IV5.5_14_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("レースウェイ_20_空配管(レースウェイ)_349_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            // Category 21 starts here at running number 350. Its name is category 11's name with a
            // prefix and a '/', so a category name may contain '/'. It follows category 11 label
            // by label, with EM-EEF, EM-EER and EM-IE labels and HP2.0 or other cable pairs, but
            // with the same CD conduit pairs.
            newList.Add("エコケーブル/CD管_21_EM-EEF1.6-2C(CD16)_350_HP2.0-4C_767_PE-E92_2029_,HP2.0-4C|767|EM-EEF1.6-2C,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_EM-EEF1.6-3C(CD22)_351_HP2.0-5C_768_PE-E104_2030_,HP2.0-5C|768|EM-EEF1.6-3C,PE-E104|2030|CD22");
            newList.Add("エコケーブル/CD管_21_EM-EEF1.6-2C×2(CD22)_352_HP2.0-4C_767_HP2.0-4C_767_PE-E104_2030_,HP2.0-4C|767|EM-EEF1.6-2C,PE-E104|2030|CD22");
            newList.Add("エコケーブル/CD管_21_EM-EEF1.6-2C +1.6-3C(CD28)_353_HP2.0-4C_767_HP2.0-5C_768_PE-C19_2031_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C,PE-C19|2031|CD28");
            newList.Add("エコケーブル/CD管_21_EM-EEF1.6-3C×2(CD28)_354_HP2.0-5C_768_HP2.0-5C_768_PE-C19_2031_,HP2.0-5C|768|EM-EEF1.6-3C,PE-C19|2031|CD28");
            newList.Add("エコケーブル/CD管_21_EM-EEF2.0-2C(CD22)_355_HP2.0-6C_769_PE-E104_2030_,HP2.0-6C|769|EM-EEF2.0-2C,PE-E104|2030|CD22");
            newList.Add("エコケーブル/CD管_21_EM-EEF2.0-3C(CD22)_356_HP2.0-7C_770_PE-E104_2030_,HP2.0-7C|770|EM-EEF2.0-3C,PE-E104|2030|CD22");
            newList.Add("エコケーブル/CD管_21_EM-EEF2.0-2C×2(CD28)_357_HP2.0-6C_769_HP2.0-6C_769_PE-C19_2031_,HP2.0-6C|769|EM-EEF2.0-2C,PE-C19|2031|CD28");
            newList.Add("エコケーブル/CD管_21_EM-EER5.5-2C(CD28)_358_HP2.0-5P_773_PE-C19_2031_,HP2.0-5P|773|EM-EER5.5-2C,PE-C19|2031|CD28");
            newList.Add("エコケーブル/CD管_21_EM-EER5.5-3C(CD28)_359_EM-IE1.2_1858_PE-C19_2031_,EM-IE1.2|1858|EM-EER5.5-3C,PE-C19|2031|CD28");
            // Unlike the IV rows of category 11, an EM-IE row keeps its wire as a tail triple,
            // here 10C-FB|1375|EM-IE1.6. Two rows below, three 10C-FB_1375 key pairs still
            // collapse to one triple.
            newList.Add("エコケーブル/CD管_21_EM-IE1.6(CD16)_360_10C-FB_1375_PE-E92_2029_,10C-FB|1375|EM-IE1.6,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_EM-IE1.6×2(CD16)_361_10C-FB_1375_10C-FB_1375_PE-E92_2029_,10C-FB|1375|EM-IE1.6,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_EM-IE1.6×3(CD16)_362_10C-FB_1375_10C-FB_1375_10C-FB_1375_PE-E92_2029_,10C-FB|1375|EM-IE1.6,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_EM-IE2.0(CD16)_363_S-4C-FB_1376_PE-E92_2029_,S-4C-FB|1376|EM-IE2.0,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_EM-IE2.0×2(CD16)_364_S-4C-FB_1376_S-4C-FB_1376_PE-E92_2029_,S-4C-FB|1376|EM-IE2.0,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_EM-IE5.5(CD16)_365_EM-10C-2E_1385_PE-E92_2029_,EM-10C-2E|1385|EM-IE5.5,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_空配管(CD16)_366_PE-E92_2029_,PE-E92|2029|CD16");
            newList.Add("エコケーブル/CD管_21_空配管(CD22)_367_PE-E104_2030_,PE-E104|2030|CD22");
            newList.Add("エコケーブル/CD管_21_空配管(CD28)_368_PE-C19_2031_,PE-C19|2031|CD28");
            // Category 22 starts here at running number 369. It mirrors category 12's PF rows the
            // way category 21 mirrors category 11, with the same PF16, PF22 and PF28 conduit
            // pairs.
            newList.Add("エコケーブル/PF管_22_EM-EEF1.6-2C(PF16)_369_HP2.0-4C_767_PE-G104_2020_,HP2.0-4C|767|EM-EEF1.6-2C,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_EM-EEF1.6-3C(PF22)_370_HP2.0-5C_768_PE-E16_2021_,HP2.0-5C|768|EM-EEF1.6-3C,PE-E16|2021|PF22");
            newList.Add("エコケーブル/PF管_22_EM-EEF1.6-2C×2(PF22)_371_HP2.0-4C_767_HP2.0-4C_767_PE-E16_2021_,HP2.0-4C|767|EM-EEF1.6-2C,PE-E16|2021|PF22");
            newList.Add("エコケーブル/PF管_22_EM-EEF1.6-2C +1.6-3C(PF28)_372_HP2.0-4C_767_HP2.0-5C_768_PE-E22_2022_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C,PE-E22|2022|PF28");
            newList.Add("エコケーブル/PF管_22_EM-EEF1.6-3C×2(PF28)_373_HP2.0-5C_768_HP2.0-5C_768_PE-E22_2022_,HP2.0-5C|768|EM-EEF1.6-3C,PE-E22|2022|PF28");
            newList.Add("エコケーブル/PF管_22_EM-EEF2.0-2C(PF22)_374_HP2.0-6C_769_PE-E16_2021_,HP2.0-6C|769|EM-EEF2.0-2C,PE-E16|2021|PF22");
            newList.Add("エコケーブル/PF管_22_EM-EEF2.0-3C(PF22)_375_HP2.0-7C_770_PE-E16_2021_,HP2.0-7C|770|EM-EEF2.0-3C,PE-E16|2021|PF22");
            newList.Add("エコケーブル/PF管_22_EM-EEF2.0-2C×2(PF28)_376_HP2.0-6C_769_HP2.0-6C_769_PE-E22_2022_,HP2.0-6C|769|EM-EEF2.0-2C,PE-E22|2022|PF28");
            newList.Add("エコケーブル/PF管_22_EM-EER5.5-2C(PF28)_377_HP2.0-5P_773_PE-E22_2022_,HP2.0-5P|773|EM-EER5.5-2C,PE-E22|2022|PF28");
            newList.Add("エコケーブル/PF管_22_EM-EER5.5-3C(PF28)_378_EM-IE1.2_1858_PE-E22_2022_,EM-IE1.2|1858|EM-EER5.5-3C,PE-E22|2022|PF28");
            newList.Add("エコケーブル/PF管_22_EM-IE1.6(PF16)_379_10C-FB_1375_PE-G104_2020_,10C-FB|1375|EM-IE1.6,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_EM-IE1.6×2(PF16)_380_10C-FB_1375_10C-FB_1375_PE-G104_2020_,10C-FB|1375|EM-IE1.6,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_EM-IE1.6×3(PF16)_381_10C-FB_1375_10C-FB_1375_10C-FB_1375_PE-G104_2020_,10C-FB|1375|EM-IE1.6,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_EM-IE2.0(PF16)_382_S-4C-FB_1376_PE-G104_2020_,S-4C-FB|1376|EM-IE2.0,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_EM-IE2.0×2(PF16)_383_S-4C-FB_1376_S-4C-FB_1376_PE-G104_2020_,S-4C-FB|1376|EM-IE2.0,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_EM-IE5.5(PF16)_384_EM-10C-2E_1385_PE-G104_2020_,EM-10C-2E|1385|EM-IE5.5,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_空配管(PF16)_385_PE-G104_2020_,PE-G104|2020|PF16");
            newList.Add("エコケーブル/PF管_22_空配管(PF22)_386_PE-E16_2021_,PE-E16|2021|PF22");
            newList.Add("エコケーブル/PF管_22_空配管(PF28)_387_PE-E22_2022_,PE-E22|2022|PF28");
            // Category 23 starts here at running number 388. It mirrors category 13 and keeps its
            // bare-number brackets 19, 25 and 31 with STP0.5-4P and 6.6kV FPT conduit pairs.
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-2C(19)_388_HP2.0-4C_767_STP0.5-4P_1424_,HP2.0-4C|767|EM-EEF1.6-2C,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-3C(25)_389_HP2.0-5C_768_6.6kV FPT22_1425_,HP2.0-5C|768|EM-EEF1.6-3C,6.6kV FPT22|1425|25");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-2C×2(25)_390_HP2.0-4C_767_HP2.0-4C_767_6.6kV FPT22_1425_,HP2.0-4C|767|EM-EEF1.6-2C,6.6kV FPT22|1425|25");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-2C +1.6-3C(31)_391_HP2.0-4C_767_HP2.0-5C_768_6.6kV FPT38_1426_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C,6.6kV FPT38|1426|31");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF1.6-3C×2(31)_392_HP2.0-5C_768_HP2.0-5C_768_6.6kV FPT38_1426_,HP2.0-5C|768|EM-EEF1.6-3C,6.6kV FPT38|1426|31");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF2.0-2C(25)_393_HP2.0-6C_769_6.6kV FPT22_1425_,HP2.0-6C|769|EM-EEF2.0-2C,6.6kV FPT22|1425|25");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF2.0-3C(25)_394_HP2.0-7C_770_6.6kV FPT22_1425_,HP2.0-7C|770|EM-EEF2.0-3C,6.6kV FPT22|1425|25");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EEF2.0-2C×2(31)_395_HP2.0-6C_769_HP2.0-6C_769_6.6kV FPT38_1426_,HP2.0-6C|769|EM-EEF2.0-2C,6.6kV FPT38|1426|31");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EER5.5-2C(31)_396_HP2.0-5P_773_6.6kV FPT38_1426_,HP2.0-5P|773|EM-EER5.5-2C,6.6kV FPT38|1426|31");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-EER5.5-3C(31)_397_EM-IE1.2_1858_6.6kV FPT38_1426_,EM-IE1.2|1858|EM-EER5.5-3C,6.6kV FPT38|1426|31");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE1.6(19)_398_10C-FB_1375_STP0.5-4P_1424_,10C-FB|1375|EM-IE1.6,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE1.6×2(19)_399_10C-FB_1375_10C-FB_1375_STP0.5-4P_1424_,10C-FB|1375|EM-IE1.6,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE1.6×3(19)_400_10C-FB_1375_10C-FB_1375_10C-FB_1375_STP0.5-4P_1424_,10C-FB|1375|EM-IE1.6,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE2.0(19)_401_S-4C-FB_1376_STP0.5-4P_1424_,S-4C-FB|1376|EM-IE2.0,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE2.0×2(19)_402_S-4C-FB_1376_S-4C-FB_1376_STP0.5-4P_1424_,S-4C-FB|1376|EM-IE2.0,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_EM-IE5.5(19)_403_EM-10C-2E_1385_STP0.5-4P_1424_,EM-10C-2E|1385|EM-IE5.5,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_空配管(19)_404_STP0.5-4P_1424_,STP0.5-4P|1424|19");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_空配管(25)_405_6.6kV FPT22_1425_,6.6kV FPT22|1425|25");
            newList.Add("エコケーブル/薄綱電線管(CP)_23_空配管(31)_406_6.6kV FPT38_1426_,6.6kV FPT38|1426|31");
            // Category 24 starts here at running number 407. It mirrors category 14 on G16, G22
            // and G28 with the same 6.6kV FPT200, FPT250 and CVT38 conduit pairs.
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-2C(G16)_407_HP2.0-4C_767_6.6kV FPT200_1431_,HP2.0-4C|767|EM-EEF1.6-2C,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-3C(G22)_408_HP2.0-5C_768_6.6kV FPT250_1432_,HP2.0-5C|768|EM-EEF1.6-3C,6.6kV FPT250|1432|G22");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-2C×2(G22)_409_HP2.0-4C_767_HP2.0-4C_767_6.6kV FPT250_1432_,HP2.0-4C|767|EM-EEF1.6-2C,6.6kV FPT250|1432|G22");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-2C +1.6-3C(G28)_410_HP2.0-4C_767_HP2.0-5C_768_6.6kV CVT38_1433_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C,6.6kV CVT38|1433|G28");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF1.6-3C×2(G28)_411_HP2.0-5C_768_HP2.0-5C_768_6.6kV CVT38_1433_,HP2.0-5C|768|EM-EEF1.6-3C,6.6kV CVT38|1433|G28");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF2.0-2C(G22)_412_HP2.0-6C_769_6.6kV FPT250_1432_,HP2.0-6C|769|EM-EEF2.0-2C,6.6kV FPT250|1432|G22");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF2.0-3C(G22)_413_HP2.0-7C_770_6.6kV FPT250_1432_,HP2.0-7C|770|EM-EEF2.0-3C,6.6kV FPT250|1432|G22");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EEF2.0-2C×2(G28)_414_HP2.0-6C_769_HP2.0-6C_769_6.6kV CVT38_1433_,HP2.0-6C|769|EM-EEF2.0-2C,6.6kV CVT38|1433|G28");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EER5.5-2C(G28)_415_HP2.0-5P_773_6.6kV CVT38_1433_,HP2.0-5P|773|EM-EER5.5-2C,6.6kV CVT38|1433|G28");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-EER5.5-3C(G28)_416_EM-IE1.2_1858_6.6kV CVT38_1433_,EM-IE1.2|1858|EM-EER5.5-3C,6.6kV CVT38|1433|G28");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE1.6(G16)_417_10C-FB_1375_6.6kV FPT200_1431_,10C-FB|1375|EM-IE1.6,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE1.6×2(G16)_418_10C-FB_1375_10C-FB_1375_6.6kV FPT200_1431_,10C-FB|1375|EM-IE1.6,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE1.6×3(G16)_419_10C-FB_1375_10C-FB_1375_10C-FB_1375_6.6kV FPT200_1431_,10C-FB|1375|EM-IE1.6,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE2.0(G16)_420_S-4C-FB_1376_6.6kV FPT200_1431_,S-4C-FB|1376|EM-IE2.0,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE2.0×2(G16)_421_S-4C-FB_1376_S-4C-FB_1376_6.6kV FPT200_1431_,S-4C-FB|1376|EM-IE2.0,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_EM-IE5.5(G16)_422_EM-10C-2E_1385_6.6kV FPT200_1431_,EM-10C-2E|1385|EM-IE5.5,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_空配管(G16)_423_6.6kV FPT200_1431_,6.6kV FPT200|1431|G16");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_空配管(G22)_424_6.6kV FPT250_1432_,6.6kV FPT250|1432|G22");
            newList.Add("エコケーブル/厚綱電線管(GP)_24_空配管(G28)_425_6.6kV CVT38_1433_,6.6kV CVT38|1433|G28");
            // Category 25 starts here at running number 426. It mirrors category 15 on E19, E25
            // and E31 with the PE-G22, PE-G28 and PE-G36 pairs.
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-2C(E19)_426_HP2.0-4C_767_PE-G22_2012_,HP2.0-4C|767|EM-EEF1.6-2C,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-3C(E25)_427_HP2.0-5C_768_PE-G28_2013_,HP2.0-5C|768|EM-EEF1.6-3C,PE-G28|2013|E25");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-2C×2(E25)_428_HP2.0-4C_767_HP2.0-4C_767_PE-G28_2013_,HP2.0-4C|767|EM-EEF1.6-2C,PE-G28|2013|E25");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-2C +1.6-3C(E31)_429_HP2.0-4C_767_HP2.0-5C_768_PE-G36_2014_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C,PE-G36|2014|E31");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF1.6-3C×2(E31)_430_HP2.0-5C_768_HP2.0-5C_768_PE-G36_2014_,HP2.0-5C|768|EM-EEF1.6-3C,PE-G36|2014|E31");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF2.0-2C(E25)_431_HP2.0-6C_769_PE-G28_2013_,HP2.0-6C|769|EM-EEF2.0-2C,PE-G28|2013|E25");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF2.0-3C(E25)_432_HP2.0-7C_770_PE-G28_2013_,HP2.0-7C|770|EM-EEF2.0-3C,PE-G28|2013|E25");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EEF2.0-2C×2(E31)_433_HP2.0-6C_769_HP2.0-6C_769_PE-G36_2014_,HP2.0-6C|769|EM-EEF2.0-2C,PE-G36|2014|E31");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EER5.5-2C(E31)_434_HP2.0-5P_773_PE-G36_2014_,HP2.0-5P|773|EM-EER5.5-2C,PE-G36|2014|E31");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-EER5.5-3C(E31)_435_EM-IE1.2_1858_PE-G36_2014_,EM-IE1.2|1858|EM-EER5.5-3C,PE-G36|2014|E31");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE1.6(E19)_436_10C-FB_1375_PE-G22_2012_,10C-FB|1375|EM-IE1.6,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE1.6×2(E19)_437_10C-FB_1375_10C-FB_1375_PE-G22_2012_,10C-FB|1375|EM-IE1.6,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE1.6×3(E19)_438_10C-FB_1375_10C-FB_1375_10C-FB_1375_PE-G22_2012_,10C-FB|1375|EM-IE1.6,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE2.0(E19)_439_S-4C-FB_1376_PE-G22_2012_,S-4C-FB|1376|EM-IE2.0,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE2.0×2(E19)_440_S-4C-FB_1376_S-4C-FB_1376_PE-G22_2012_,S-4C-FB|1376|EM-IE2.0,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_EM-IE5.5(E19)_441_EM-10C-2E_1385_PE-G22_2012_,EM-10C-2E|1385|EM-IE5.5,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_空配管(E19)_442_PE-G22_2012_,PE-G22|2012|E19");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_空配管(E25)_443_PE-G28_2013_,PE-G28|2013|E25");
            newList.Add("エコケーブル/ねじなし電線管(CPE)_25_空配管(E31)_444_PE-G36_2014_,PE-G36|2014|E31");
            // Category 26 starts here at running number 445. Its first two rows repeat category
            // 16's first two rows in every field but the category fields and running number. Only
            // its VVF rows change to EM-EEF rows.
            newList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_CV3.5-3C(FEP40)_445_EM-FP325-1C_1537_SGP(黒)32_2080_,EM-FP325-1C|1537|CV3.5-3C,SGP(黒)32|2080|FEP40");
            newList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_CV5.5-3C(FEP40)_446_EM-FP1.2mm-2C_1541_SGP(黒)32_2080_,EM-FP1.2mm-2C|1541|CV5.5-3C,SGP(黒)32|2080|FEP40");
            newList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_EM-EEF1.6-3C(FEP30)_447_HP2.0-5C_768_SGP(黒)25_2079_,HP2.0-5C|768|EM-EEF1.6-3C,SGP(黒)25|2079|FEP30");
            newList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_EM-EEF2.0-3C(FEP30)_448_HP2.0-7C_770_SGP(黒)25_2079_,HP2.0-7C|770|EM-EEF2.0-3C,SGP(黒)25|2079|FEP30");
            newList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_空配管(FEP30)_449_SGP(黒)25_2079_,SGP(黒)25|2079|FEP30");
            newList.Add("エコケーブル/波付硬質合成樹脂管(FEP)_26_空配管(FEP40)_450_SGP(黒)32_2080_,SGP(黒)32|2080|FEP40");
            // Category 27 starts here at running number 451. It mirrors category 17 with the
            // SGP(白)65, 80 and 90 conduit pairs on VE16, VE22 and VE28.
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-2C(VE16)_451_HP2.0-4C_767_SGP(白)65_2059_,HP2.0-4C|767|EM-EEF1.6-2C,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-3C(VE16)_452_HP2.0-5C_768_SGP(白)65_2059_,HP2.0-5C|768|EM-EEF1.6-3C,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-2C×2(VE22)_453_HP2.0-4C_767_HP2.0-4C_767_SGP(白)80_2060_,HP2.0-4C|767|EM-EEF1.6-2C,SGP(白)80|2060|VE22");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-2C +1.6-3C(VE28)_454_HP2.0-4C_767_HP2.0-5C_768_SGP(白)90_2061_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C,SGP(白)90|2061|VE28");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF1.6-3C×2(VE28)_455_HP2.0-5C_768_HP2.0-5C_768_SGP(白)90_2061_,HP2.0-5C|768|EM-EEF1.6-3C,SGP(白)90|2061|VE28");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF2.0-2C(VE22)_456_HP2.0-6C_769_SGP(白)80_2060_,HP2.0-6C|769|EM-EEF2.0-2C,SGP(白)80|2060|VE22");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF2.0-3C(VE22)_457_HP2.0-7C_770_SGP(白)80_2060_,HP2.0-7C|770|EM-EEF2.0-3C,SGP(白)80|2060|VE22");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EEF2.0-2C×2(VE28)_458_HP2.0-6C_769_HP2.0-6C_769_SGP(白)90_2061_,HP2.0-6C|769|EM-EEF2.0-2C,SGP(白)90|2061|VE28");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EER5.5-2C(VE28)_459_HP2.0-5P_773_SGP(白)90_2061_,HP2.0-5P|773|EM-EER5.5-2C,SGP(白)90|2061|VE28");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-EER5.5-3C(VE28)_460_EM-IE1.2_1858_SGP(白)90_2061_,EM-IE1.2|1858|EM-EER5.5-3C,SGP(白)90|2061|VE28");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE1.6(VE16)_461_10C-FB_1375_SGP(白)65_2059_,10C-FB|1375|EM-IE1.6,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE1.6×2(VE16)_462_10C-FB_1375_10C-FB_1375_SGP(白)65_2059_,10C-FB|1375|EM-IE1.6,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE1.6×3(VE16)_463_10C-FB_1375_10C-FB_1375_10C-FB_1375_SGP(白)65_2059_,10C-FB|1375|EM-IE1.6,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE2.0(VE16)_464_S-4C-FB_1376_SGP(白)65_2059_,S-4C-FB|1376|EM-IE2.0,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE2.0×2(VE16)_465_S-4C-FB_1376_S-4C-FB_1376_SGP(白)65_2059_,S-4C-FB|1376|EM-IE2.0,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_EM-IE5.5(VE16)_466_EM-10C-2E_1385_SGP(白)65_2059_,EM-10C-2E|1385|EM-IE5.5,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_空配管(VE16)_467_SGP(白)65_2059_,SGP(白)65|2059|VE16");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_空配管(VE22)_468_SGP(白)80_2060_,SGP(白)80|2060|VE22");
            newList.Add("エコケーブル/硬質塩化ビニルライニング電線管(VE)_27_空配管(VE28)_469_SGP(白)90_2061_,SGP(白)90|2061|VE28");
            // Category 28 starts here at running number 470. Like category 18 it has no brackets,
            // so each tail lists only the distinct cable triples.
            newList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C_470_HP2.0-4C_767_,HP2.0-4C|767|EM-EEF1.6-2C");
            newList.Add("エコケーブル/転がし_28_EM-EEF1.6-3C_471_HP2.0-5C_768_,HP2.0-5C|768|EM-EEF1.6-3C");
            newList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C×2_472_HP2.0-4C_767_HP2.0-4C_767_,HP2.0-4C|767|EM-EEF1.6-2C");
            newList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C +1.6-3C_473_HP2.0-4C_767_HP2.0-5C_768_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C");
            newList.Add("エコケーブル/転がし_28_EM-EEF1.6-3C×2_474_HP2.0-5C_768_HP2.0-5C_768_,HP2.0-5C|768|EM-EEF1.6-3C");
            newList.Add("エコケーブル/転がし_28_EM-EEF1.6-2C×2 +1.6-3C_475_HP2.0-4C_767_HP2.0-4C_767_HP2.0-5C_768_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C");
            // As at row 313, the label starts with the 3C cable. HP2.0-5C|768 is therefore listed
            // before HP2.0-4C|767, keeping first-appearance order.
            newList.Add("エコケーブル/転がし_28_EM-EEF1.6-3C×2 +1.6-2C_476_HP2.0-5C_768_HP2.0-5C_768_HP2.0-4C_767_,HP2.0-5C|768|EM-EEF1.6-3C,HP2.0-4C|767|EM-EEF1.6-2C");
            newList.Add("エコケーブル/転がし_28_EM-EEF2.0-2C_477_HP2.0-6C_769_,HP2.0-6C|769|EM-EEF2.0-2C");
            newList.Add("エコケーブル/転がし_28_EM-EEF2.0-2C×2_478_HP2.0-6C_769_HP2.0-6C_769_,HP2.0-6C|769|EM-EEF2.0-2C");
            newList.Add("エコケーブル/転がし_28_EM-EEF2.0-3C_479_HP2.0-7C_770_,HP2.0-7C|770|EM-EEF2.0-3C");
            newList.Add("エコケーブル/転がし_28_EM-EER5.5-2C_480_HP2.0-5P_773_,HP2.0-5P|773|EM-EER5.5-2C");
            newList.Add("エコケーブル/転がし_28_EM-EER5.5-2C×2_481_HP2.0-5P_773_HP2.0-5P_773_,HP2.0-5P|773|EM-EER5.5-2C");
            newList.Add("エコケーブル/転がし_28_EM-EER5.5-3C_482_EM-IE1.2_1858_,EM-IE1.2|1858|EM-EER5.5-3C");
            // Category 29 starts here at running number 483. It mirrors category 19 with EM-CPEE
            // labels mapped to EM-CEE-S pairs, first without a conduit and then on CD22, CD28,
            // PF22 and PF28.
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-1P_483_EM-CEE-S2-20C_1030_,EM-CEE-S2-20C|1030|EM-CPEE1.2-1P");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-3P_484_EM-CEE-S3.5-2C_1032_,EM-CEE-S3.5-2C|1032|EM-CPEE1.2-3P");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-5P_485_EM-CEE-S3.5-4C_1034_,EM-CEE-S3.5-4C|1034|EM-CPEE1.2-5P");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-1P(CD22)_486_EM-CEE-S2-20C_1030_PE-E104_2030_,EM-CEE-S2-20C|1030|EM-CPEE1.2-1P,PE-E104|2030|CD22");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-3P(CD22)_487_EM-CEE-S3.5-2C_1032_PE-E104_2030_,EM-CEE-S3.5-2C|1032|EM-CPEE1.2-3P,PE-E104|2030|CD22");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-5P(CD28)_488_EM-CEE-S3.5-4C_1034_PE-C19_2031_,EM-CEE-S3.5-4C|1034|EM-CPEE1.2-5P,PE-C19|2031|CD28");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-1P(PF22)_489_EM-CEE-S2-20C_1030_PE-E16_2021_,EM-CEE-S2-20C|1030|EM-CPEE1.2-1P,PE-E16|2021|PF22");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-3P(PF22)_490_EM-CEE-S3.5-2C_1032_PE-E16_2021_,EM-CEE-S3.5-2C|1032|EM-CPEE1.2-3P,PE-E16|2021|PF22");
            newList.Add("エコケーブル/弱電用_29_EM-CPEE1.2-5P(PF28)_491_EM-CEE-S3.5-4C_1034_PE-E22_2022_,EM-CEE-S3.5-4C|1034|EM-CPEE1.2-5P,PE-E22|2022|PF28");
            newList.Add("エコケーブル/弱電用_29_空配管(CD22)_492_PE-E104_2030_,PE-E104|2030|CD22");
            newList.Add("エコケーブル/弱電用_29_空配管(CD28)_493_PE-C19_2031_,PE-C19|2031|CD28");
            newList.Add("エコケーブル/弱電用_29_空配管(PF22)_494_PE-E16_2021_,PE-E16|2021|PF22");
            newList.Add("エコケーブル/弱電用_29_空配管(PF28)_495_PE-E22_2022_,PE-E22|2022|PF28");
            // Category 30 starts here at running number 496 and mirrors category 20's raceway
            // rows. Each row ends with the EM-TKEE0.4-100P_1162 pair and the レースウェイ triple.
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-2C(レースウェイ)_496_HP2.0-4C_767_EM-TKEE0.4-100P_1162_,HP2.0-4C|767|EM-EEF1.6-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-3C(レースウェイ)_497_HP2.0-5C_768_EM-TKEE0.4-100P_1162_,HP2.0-5C|768|EM-EEF1.6-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-2C×2(レースウェイ)_498_HP2.0-4C_767_HP2.0-4C_767_EM-TKEE0.4-100P_1162_,HP2.0-4C|767|EM-EEF1.6-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-2C +1.6-3C(レースウェイ)_499_HP2.0-4C_767_HP2.0-5C_768_EM-TKEE0.4-100P_1162_,HP2.0-4C|767|EM-EEF1.6-2C,HP2.0-5C|768|EM-EEF1.6-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF1.6-3C×2(レースウェイ)_500_HP2.0-5C_768_HP2.0-5C_768_EM-TKEE0.4-100P_1162_,HP2.0-5C|768|EM-EEF1.6-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF2.0-2C(レースウェイ)_501_HP2.0-6C_769_EM-TKEE0.4-100P_1162_,HP2.0-6C|769|EM-EEF2.0-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF2.0-3C(レースウェイ)_502_HP2.0-7C_770_EM-TKEE0.4-100P_1162_,HP2.0-7C|770|EM-EEF2.0-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EEF2.0-2C×2(レースウェイ)_503_HP2.0-6C_769_HP2.0-6C_769_EM-TKEE0.4-100P_1162_,HP2.0-6C|769|EM-EEF2.0-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EER5.5-2C(レースウェイ)_504_HP2.0-5P_773_EM-TKEE0.4-100P_1162_,HP2.0-5P|773|EM-EER5.5-2C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-EER5.5-3C(レースウェイ)_505_EM-IE1.2_1858_EM-TKEE0.4-100P_1162_,EM-IE1.2|1858|EM-EER5.5-3C,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-IE1.6(レースウェイ)_506_10C-FB_1375_EM-TKEE0.4-100P_1162_,10C-FB|1375|EM-IE1.6,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-IE1.6×2(レースウェイ)_507_10C-FB_1375_10C-FB_1375_EM-TKEE0.4-100P_1162_,10C-FB|1375|EM-IE1.6,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-IE1.6×3(レースウェイ)_508_10C-FB_1375_10C-FB_1375_10C-FB_1375_EM-TKEE0.4-100P_1162_,10C-FB|1375|EM-IE1.6,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-IE2.0(レースウェイ)_509_S-4C-FB_1376_EM-TKEE0.4-100P_1162_,S-4C-FB|1376|EM-IE2.0,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-IE2.0×2(レースウェイ)_510_S-4C-FB_1376_S-4C-FB_1376_EM-TKEE0.4-100P_1162_,S-4C-FB|1376|EM-IE2.0,EM-TKEE0.4-100P|1162|レースウェイ");
            newList.Add("エコケーブル/レースウェイ_30_EM-IE5.5(レースウェイ)_511_EM-10C-2E_1385_EM-TKEE0.4-100P_1162_,EM-10C-2E|1385|EM-IE5.5,EM-TKEE0.4-100P|1162|レースウェイ");
            // Last row: running number 512, equal to the list's Count, so running numbers 1 to 512
            // line up with indexes 0 to 511.
            newList.Add("エコケーブル/レースウェイ_30_空配管(レースウェイ)_512_EM-TKEE0.4-100P_1162_,EM-TKEE0.4-100P|1162|レースウェイ");
            // GC.KeepAlive keeps this instance reachable until this point of the method. The
            // method uses no other part of the instance, so this call is its only reference to
            // this.
            System.GC.KeepAlive(this);
            // Hands over the filled list. The caller owns it, and the method keeps no reference to
            // it.
            return newList;
        }
    }
}
