/*
 * Groups fixed Japanese display texts into nested classes of const string fields, one class per
 * screen, setting or feature area, so callers can name a constant such as
 * LanguageText.LayerInfos.Text01 instead of writing a literal. Nothing here holds state or needs a
 * call order. Every member is a compile-time constant, and C# copies its value into the calling
 * code, so an edited value reaches other assemblies only after they are rebuilt. Some fields are
 * string.Format patterns. Others are delimited lists or fragments whose backslashes, tabs, line
 * feeds, spaces or unmatched brackets are part of the value.
 */
namespace ValleLia.Tools
{


    /// <summary>
    /// Declares no instance fields or methods and serves only as an outer name scope; each nested
    /// class is reached as LanguageText.Name.Field. Values are plain literals, so different nested
    /// classes can hold the same text. For example, "未設定" appears in StemTable,
    /// CustomPropertySettings, SimulationSystemGroup, SmokeExhaustArea and ArticleMarkSetting, and
    /// comparing against any one of them gives the same result.
    /// </summary>
    public  class LanguageText
    {
        #region プロパティから画面表示のラベルに表示する文字

        /// <summary>
        /// Each value is a parenthesised suffix. The numbers in the field names skip 12 and 22.
        /// Text11, Text13 and Text21 are equal, so three different fields yield "(ガス)".
        /// </summary>
        public class RefrigerantSizeLabel
        {
            public const string Text11 = "(ガス)";
            public const string Text13 = "(ガス)";
            public const string Text14 = "(高低圧ガス)";

            public const string Text21 = "(ガス)";
            public const string Text23 = "(吸入ガス)";
            public const string Text24 = "(吹出ガス)";
        }

        /// <summary>
        /// Text01 to Text05 are category headings: piping, fittings, refrigerant-pipe rack and
        /// piping cover, electrical, and materials. The three LengthCategorize values stand outside
        /// that numbered series and label plane, section and extra length.
        /// </summary>
        public class AggregateFiles
        {
            public const string Text01 = "配管";
            public const string Text02 = "継手";
            public const string Text03 = "冷媒管ラック・配管化粧カバー";
            public const string Text04 = "電気";
            public const string Text05 = "材料";

            public const string LengthCategorizePlane = "平面";
            public const string LengthCategorizeHeight = "断面";
            public const string LengthCategorizeElExtraLength = "余長";
        }

        /// <summary>
        /// Text01 to Text14 are whole category names. Several of them reappear in
        /// PropertyExportPropertyInfo's except list, for example Text06 and Text07 equal
        /// ExceptCategoryName09 and ExceptCategoryName10.
        /// </summary>
        public class PropertyInfos
        {
            public const string Text01 = "部材情報";
            public const string Text02 = "ハイパーリンク";
            public const string Text03 = "部材パラメータ";
            public const string Text04 = "IFC情報";
            public const string Text05 = "カスタム";
            public const string Text06 = "物件情報";
            public const string Text07 = "図面情報";
            public const string Text08 = "スペース";
            public const string Text09 = "系統管理";
            public const string Text10 = "イメージ";            
            public const string Text11 = "部材情報(BLCJ標準 仕様属性項目)";
            public const string Text12 = "部材情報(BLCJ標準)";
            public const string Text13 = "部屋諸元";
            public const string Text14 = "設計用屋外条件";
            /// <summary>
            /// Text15 and Text16 hold "カスタム" followed by only an opening parenthesis or bracket,
            /// with no closing character. They can therefore equal only the start of a longer name:
            /// "カスタム(電気)".StartsWith(Text15) is true.
            /// </summary>
            public const string Text15 = "カスタム(";
            public const string Text16 = "カスタム[";

            /// <summary>
            /// The square brackets in Explanation01 are literal menu-path text, not placeholders.
            /// Only curly braces are special to string.Format, so passing this value through it
            /// leaves the text unchanged.
            /// </summary>
            public const string Explanation01 = "[ホーム]-[図面のプロパティの記入]でリンク文字を作図することができます。";
            public const string Explanation02 = "[盤の管理]の1次側項目";
            public const string Explanation03 = "[盤の管理]の親の盤の2次側項目";
            /// <summary>
            /// Joins many floor and height property names with "|" in one literal. Splitting on '|'
            /// gives one name per entry, and because the value neither starts nor ends with "|" the
            /// split yields no empty entry. Entries such as "天端高さ(保温含む)(上流側)" contain their own
            /// parentheses, so "|" is the only separator. The "[ｍ]" entries use a full-width ｍ,
            /// which ordinal comparison treats as different from ASCII "m".
            /// </summary>
            public const string Convert01 = "基準フロア|シャフト|高さ|天端高さ|天端高さ(上側)|天端高さ(下側)|下端高さ|天端高さ(保温含む)|下端高さ(保温含む)|下端高さ(耐火被覆含む)|基準フロア(上流側)|高さ(上流側)|天端高さ(上流側)|下端高さ(上流側)|天端高さ(保温含む)(上流側)|下端高さ(保温含む)(上流側)|基準フロア(下流側)|高さ(下流側)|天端高さ(下流側)|下端高さ(下流側)|天端高さ(保温含む)(下流側)|下端高さ(保温含む)(下流側)|梁下の高さ|梁下の高さ(上側)|梁下の高さ(下側)|梁下の最低高さ|梁下の最低高さ(上側)|梁下の最低高さ(下側)|高さ[ｍ]|天端高さ[ｍ]|下端高さ[ｍ]|天端高さ(保温含む)[ｍ]|下端高さ(保温含む)[ｍ]|下端高さ(耐火被覆含む)[ｍ]|ボックス天端高さ|ボックス下端高さ|FL高さ|FL天端高さ|FL下端高さ|FL天端高さ(保温含む)|FL下端高さ(保温含む)|基準フロア高さ|基準フロア天端高さ|基準フロア下端高さ|基準フロア天端高さ(保温含む)|基準フロア下端高さ(保温含む)";
            /// <summary>
            /// Convert02 and Convert03 contain no "|", so splitting either of them gives a single
            /// element.
            /// </summary>
            public const string Convert02 = "サイズとルート";
            public const string Convert03 = "フロアと高さ";
        }

        /// <summary>
        /// ValueNotFoundName has the same text as PropertyInfos.Text05, ExternalProperties.Text02
        /// and CustomPropertySettings.Text04.
        /// </summary>
        public class ValueList
        {
            public const string ValueNotFoundName = "カスタム";
        }

        public  class PrintPenWidth
        {
            public const string StandardSetName = "標準";
        }
        /// <summary>
        /// LayerName equals LayerInfos.Text01 without its leading backslash. DefaultSettingLabel1
        /// means "or more" and DefaultSettingLabel2 means "all"; the latter matches
        /// FabricateDuctMethodSettings.Text01.
        /// </summary>
        public class BeamPenetrationAreaSettings
        {
            public const string BeamName1 = "S梁";
            public const string BeamName2 = "RC梁";
            public const string BeamName3 = "SRC梁";
            /// <summary>
            /// Both area-kind values are wrapped in parentheses. Kbn1 names general plus
            /// small-diameter penetration, and Kbn2 names general penetration only.
            /// </summary>
            public const string PeneterationAreaKbn1 = "(一般貫通+小径貫通)";
            public const string PeneterationAreaKbn2= "(一般貫通のみ)";
            public const string LayerName = "梁貫通可能領域";
            public const string DefaultSettingLabel1 = "それ以上";
            public const string DefaultSettingLabel2 = "すべて";
            /// <summary>
            /// Text01 and Text02 carry their own surrounding spaces and slash, so plain
            /// concatenation needs no added spacing: Text01 + "A" + Text02 + "B" gives "[梁成] ／ A かつ
            /// B".
            /// </summary>
            public const string Text01 = "[梁成] ／ ";
            public const string Text02 = " かつ ";
        }


        /// <summary>
        /// RootType03, RootType04 and OldColumn10 each have a space before "(". The OldColumn
        /// series runs from 2 to 10 with no OldColumn1, and OldColumn5 has the same text as
        /// RootType02.
        /// </summary>
        public class ElectricBoardTypeSetting
        {
            public const string UnsetType = "タイプ未設定";            
            public const string RootType01 = "幹線No.";
            public const string RootType02 = "負荷名称";
            public const string RootType03 = "kA (定格)";
            public const string RootType04 = "kA (最大)";
            public const string OldColumn2 = "種類";
            public const string OldColumn3 = "回路番号";
            public const string OldColumn4 = "添字";
            public const string OldColumn5 = "負荷名称";
            public const string OldColumn6 = "電圧[V]";
            public const string OldColumn7 = "相";
            public const string OldColumn8 = "負荷容量[VA]";
            public const string OldColumn9 = "台数";
            public const string OldColumn10 = "負荷容量[VA] (個別)";
        }

        /// <summary>
        /// Defines only the text used for a circuit type that has no name.
        /// </summary>
        public class ElectricCircuitType
        {
            /// <summary>
            /// This is a single space, not an empty string. Its Length is 1, string.IsNullOrEmpty
            /// returns false for it, and string.IsNullOrWhiteSpace returns true, so those two tests
            /// disagree on this value.
            /// </summary>
            public const string EmptyName = " ";
        }
        /// <summary>
        /// In a regular C# literal, "\\" is one backslash. Each value therefore starts with a
        /// single backslash followed by a layer name, so Text01 has Length 8, and appending it to
        /// "X" gives "X\梁貫通可能領域". Text06 and Text13 without the backslash equal
        /// ZoneCategory.RoomDisplayName and ZoneCategory.BoardTerritoryDisplayName.
        /// </summary>
        public class LayerInfos
        {

            public const string Text01 = "\\梁貫通可能領域";
            public const string Text02 = "\\電力引込(電線管)";
            public const string Text03 = "\\配管化粧カバー";
            public const string Text04 = "\\冷媒管ラック";
            public const string Text05 = "\\電気(盤･受変電設備)";
            public const string Text06 = "\\部屋";
            public const string Text07 = "\\バイパス";
            public const string Text08 = "\\水位制御機器";
            public const string Text09 = "\\軽量鉄骨(壁)";
            public const string Text10 = "\\軽量鉄骨(天井)";
            public const string Text11 = "\\幹線(ケーブル)";
            public const string Text12 = "\\機械基礎";
            public const string Text13 = "\\盤の管理範囲";
            public const string Text14 = "\\支持鋼材";
            public const string Text15 = "\\アンカーボルト";
            public const string Text16 = "\\部分図";
            /// <summary>
            /// Text17 to Text22 use full-width parentheses （ ）, while the other layer names use
            /// ASCII ( ). An ordinal comparison treats the two kinds as different characters.
            /// </summary>
            public const string Text17 = "\\防火区画（面積）";
            public const string Text18 = "\\防火区画（114条）";
            public const string Text19 = "\\防火区画（竪穴）";
            public const string Text20 = "\\防火区画（延焼エリア）";
            public const string Text21 = "\\防火区画（異種用途）";
            public const string Text22 = "\\防火区画（その他）";
            public const string Text23 = "\\防火区画貫通";
            public const string Text24 = "\\干渉位置";
            public const string Text25 = "\\干渉位置(離隔距離)";
            public const string Text26 = "\\図面マーカー(ピン)";
            public const string Text27 = "\\図面マーカー(雲)";
            public const string Text28 = "\\図面マーカー(文字)";
            public const string Text29 = "\\図面マーカー(矢印)";
            public const string Text30 = "\\梁貫通断面図";
            public const string Text31 = "\\メンテナンススペース";
        }

        /// <summary>
        /// Text01 names the temporary line itself. Text02 is the entry that deletes one temporary
        /// line, and Text03 the entry that deletes all of them.
        /// </summary>
        public class ContextMenuInfos
        {
            public const string Text01 = "仮線";
            public const string Text02 = "仮線の削除";
            public const string Text03 = "仮線をすべて削除";
        }
        /// <summary>
        /// Text04, Text05, Text06 and Text08 repeat RoomSpecificationSettings Text19, Text21,
        /// Text20 and Text22. Text04 also equals DataLink.Text01.
        /// </summary>
        public class PartsArrangementInfos
        {
            public const string Text01 = "部材";
            public const string Text02 = "レイヤー";
            public const string Text03 = "基準フロア";
            public const string Text04 = "機器番号";
            public const string Text05 = "名称";
            public const string Text06 = "型番";
            public const string Text07 = "部屋名";
            public const string Text08 = "台数";
            public const string Text09 = "配置高さ";
        }

        /// <summary>
        /// Text01 to Text04 equal SleeveSizeList Text09, Text11, Text10 and Text12 in that pairing.
        /// Text13 to Text17 hold the same five finish names as PartsSubsetCreateItem Text85 to
        /// Text89, in the same order.
        /// </summary>
        public class PartsSubSetOrder
        {
            public const string Text01 = "ケーブルラック";
            public const string Text02 = "ケーブルダクト";
            public const string Text03 = "レースウェイ";
            public const string Text04 = "バスダクト";
            public const string Text05 = "薄鋼電線管";
            public const string Text06 = "厚鋼電線管";
            public const string Text07 = "電気可とう管";
            public const string Text08 = "配線";
            public const string Text09 = "器具";
            /// <summary>
            /// The wire-count digits in Text10 to Text12 are half-width, for example "三相・3線式".
            /// PartsSubsetCreateItem and PurposeCreateItem write the same wording with full-width
            /// "３", so ordinal comparison does not match them.
            /// </summary>
            public const string Text10 = "三相・3線式";
            public const string Text11 = "単相・3線式";
            public const string Text12 = "三相・4線式";
            public const string Text13 = "塗装仕上げ(ZM)";
            public const string Text14 = "溶融亜鉛メッキ(Z35)";
            public const string Text15 = "高耐食性メッキ鋼板(ZA)";
            public const string Text16 = "アルミニウム製(AL)";
            public const string Text17 = "ステンレス製(SUS)";
            public const string Text18 = "その他";
            public const string Text19 = "直流・2線式";
            public const string Text20 = "直流・4線式";
        }

        /// <summary>
        /// Numbering jumps from Text78 to Text80, so no Text79 field exists. Some values repeat
        /// within the class: Text17 equals Text74, Text36 equals Text70, and Text37 equals Text69.
        /// Text01 and Text02 equal PurposeCreateItem.Text01 and PurposeCreateItem.Text02.
        /// </summary>
        public class PartsSubsetCreateItem
        {
            public const string Text01 = "電気可とう管";
            public const string Text02 = "厚鋼電線管";
            public const string Text03 = "ねじなし電線管(E管)";
            public const string Text04 = "硬質塩化ビニル電線管(VE管)";
            public const string Text05 = "耐衝撃性硬質塩化ビニル電線管(HIVE管)";
            public const string Text06 = "ケーブル保護用合成樹脂被覆鋼管(PE管 G形)";
            public const string Text07 = "ケーブル保護用合成樹脂被覆鋼管(PE管 C形)";
            public const string Text08 = "ケーブル保護用合成樹脂被覆鋼管(PE管 E形)";
            public const string Text09 = "波付硬質合成樹脂管(FEP管)";
            public const string Text10 = "合成樹脂可とう電線管(CD管)";
            public const string Text11 = "合成樹脂可とう電線管(PF管)";
            public const string Text12 = "金属製可とう電線管";
            public const string Text13 = "ビニル被覆金属製可とう電線管";
            public const string Text14 = "配管用炭素鋼鋼管(白)";
            public const string Text15 = "配管用炭素鋼鋼管(黒)";
            /// <summary>
            /// Most entries join their two parts with the full-width plus sign "＋".
            /// </summary>
            public const string Text16 = "排水用ノンタールエポキシ塗装鋼管＋MD継手";
            public const string Text17 = "耐熱性塩ビライニング鋼管＋耐熱ねじ込み継手";
            public const string Text18 = "排水用ノンタールエポキシ塗装鋼管＋ドレネジ";
            public const string Text19 = "排水用塩ビライニング鋼管（DVLP）＋MD継手";
            public const string Text20 = "鋼管(黒)＋ねじ";
            public const string Text21 = "鋼管(黒)＋溶接";
            public const string Text22 = "鋼管(黒)＋ねじ/溶接";
            public const string Text23 = "鋼管(黒)＋ねじ/フランジ";
            public const string Text24 = "鋼管(黒Sch40)＋ねじ/溶接";
            public const string Text25 = "鋼管(黒Sch80)＋ねじ/溶接";
            public const string Text26 = "ダンボールダクト(矩形)";
            public const string Text27 = "ダンボールダクト(六角形)";
            public const string Text28 = "ダンボールダクト(八角形)";
            public const string Text29 = "ダンボールダクト(十二角形)";
            /// <summary>
            /// Text30 to Text33 use the ASCII "+" rather than the full-width "＋", as do Text57,
            /// Text81, Text82 and Text92 to Text113. Ordinal comparison does not treat the two
            /// signs as the same character.
            /// </summary>
            public const string Text30 = "音ナイン(VU)+VU継手";
            public const string Text31 = "音ナイン(VP)+DV継手";
            public const string Text32 = "耐火音ナイン(VU)+VU継手";
            public const string Text33 = "耐火音ナイン(VP)+DV継手";
            public const string Text34 = "厚鋼電線管(溶融亜鉛めっき)";
            public const string Text35 = "防爆形フレキシブルフィッチング";
            public const string Text36 = "ステンレス管＋SUSメイト";
            public const string Text37 = "ステンレス管＋コマ・サスフィット";
            public const string Text38 = "フネンパイプ(VU)＋フネン管継手";
            public const string Text39 = "フネンパイプ(VP)＋フネン管継手";
            public const string Text40 = "スパイラルダクト(高圧) ガルバリウム鋼板";
            /// <summary>
            /// Text41 to Text46 and Text49 to Text54 share their leading duct description with one
            /// another. They differ only in the text after " - ".
            /// </summary>
            public const string Text41 = "スパイラルダクト(低圧) 亜鉛鉄板 - 栗本鐵工所";
            public const string Text42 = "スパイラルダクト(低圧) ステンレス鋼板 - 栗本鐵工所";
            public const string Text43 = "スパイラルダクト(低圧) ガルバリウム鋼板 - 栗本鐵工所";
            public const string Text44 = "スパイラルダクト(高圧) 亜鉛鉄板 - 栗本鐵工所";
            public const string Text45 = "スパイラルダクト(高圧) ステンレス鋼板 - 栗本鐵工所";
            public const string Text46 = "スパイラルダクト(高圧) ガルバリウム鋼板 - 栗本鐵工所";
            public const string Text47 = "塩ビ管(VP)＋透明DV継手";
            public const string Text48 = "塩ビ管(VP)＋DV継手/TS継手";
            public const string Text49 = "スパイラルダクト(低圧) 亜鉛鉄板 - フカガワ";
            public const string Text50 = "スパイラルダクト(低圧) ステンレス鋼板 - フカガワ";
            public const string Text51 = "スパイラルダクト(低圧) ガルバリウム鋼板 - フカガワ";
            public const string Text52 = "スパイラルダクト(高圧) 亜鉛鉄板 - フカガワ";
            public const string Text53 = "スパイラルダクト(高圧) ステンレス鋼板 - フカガワ";
            public const string Text54 = "スパイラルダクト(高圧) ガルバリウム鋼板 - フカガワ";
            public const string Text55 = "鋼管(白)＋ねじ[防災用]";
            public const string Text56 = "断熱ドレンパイプ＋断熱ドレン継手";
            public const string Text57 = "ACドレンパイプ+ACドレン継手";
            public const string Text58 = "ステンレス管(Sch10S)＋溶接";
            public const string Text59 = "ステンレス管(Sch20S)＋溶接";
            public const string Text60 = "ステンレス管(Sch40)＋溶接";
            public const string Text61 = "大口径ステンレス管(Sch10S)＋溶接";
            public const string Text62 = "大口径ステンレス管(Sch20S)＋溶接";
            public const string Text63 = "大口径ステンレス管(Sch40)＋溶接";
            public const string Text64 = "ステンレス管＋SU継手";
            public const string Text65 = "ステンレス管＋ナイスジョイント";
            public const string Text66 = "ステンレス管＋モルコジョイント";
            public const string Text67 = "ステンレス管＋BKジョイント";
            public const string Text68 = "ステンレス管＋Zlok継手";
            public const string Text69 = "ステンレス管＋コマ・サスフィット";
            public const string Text70 = "ステンレス管＋SUSメイト";
            public const string Text71 = "ステンレス管＋ストロングジョイント";
            public const string Text72 = "ステンレス管＋パワフルジョイント";
            public const string Text73 = "耐熱性塩ビライニング鋼管(WHTLP)＋UXW継手";
            public const string Text74 = "耐熱性塩ビライニング鋼管＋耐熱ねじ込み継手";
            public const string Text75 = "バスダクト(シュナイダー)";
            public const string Text76 = "三相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)";
            public const string Text77 = "三相・４線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)";
            public const string Text78 = "単相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)";
            /// <summary>
            /// Text80 differs from Text67 only by its final "Ⅱ", which is one Roman-numeral
            /// character. "ステンレス管＋BKジョイントⅡ".StartsWith(Text67) is true, so a prefix test cannot
            /// tell the two apart.
            /// </summary>
            public const string Text80 = "ステンレス管＋BKジョイントⅡ";
            public const string Text81 = "水道配水用ポリエチレン管(EF受口付)+EF継手";
            public const string Text82 = "水道配水用ポリエチレン管(AW受口付)+EF継手";
            public const string Text83 = "三相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)";
            public const string Text84 = "単相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)";
            public const string Text85 = "塗装仕上げ(ZM)";
            public const string Text86 = "溶融亜鉛メッキ(Z35)";
            public const string Text87 = "高耐食性メッキ鋼板(ZA)";
            public const string Text88 = "アルミニウム製(AL)";
            public const string Text89 = "ステンレス製(SUS)";
            public const string Text90 = "ステンレス管＋KKベスト";
            public const string Text91 = "ガス用ポリエチレン管";
            public const string Text92 = "消火用ポリエチレンパイプ+EF継手";
            public const string Text93 = "建築設備用ポリエチレンパイプ+EF継手";
            public const string Text94 = "建築設備用ポリエチレンパイプ(受口付)+EF継手";
            public const string Text95 = "フランジダクト(低圧) ガルバリウム鋼板";
            public const string Text96 = "フランジダクト(低圧) 塩ビライニング鋼板";
            public const string Text97 = "フランジダクト(高圧) ガルバリウム鋼板";
            public const string Text98 = "フランジダクト(高圧) 塩ビライニング鋼板";
            public const string Text99 = "共板ダクト(低圧) ガルバリウム鋼板";
            public const string Text100 = "共板ダクト(低圧) 塩ビライニング鋼板";
            public const string Text101 = "共板ダクト(高圧) ガルバリウム鋼板";
            public const string Text102 = "共板ダクト(高圧) 塩ビライニング鋼板";
            public const string Text103 = "エスロハイパーAW+EF継手";
            public const string Text104 = "エスロハイパーAW(EF受口付)+EF継手";
            public const string Text105 = "エスロハイパーAW(AW受口付)+EF継手";
            public const string Text106 = "エスロハイパーAWHP+EF継手";
            public const string Text107 = "エスロハイパーAWHP(受口付)+EF継手";
            public const string Text108 = "クウチョウハイパーCH+EF継手";
            public const string Text109 = "クウチョウハイパーCH(受口付)+EF継手";
            public const string Text110 = "エスロハイパーAW消火管+EF継手";
            public const string Text111 = "エスロハイパーAW消火管(受口付)+EF継手";
            public const string Text112 = "エスロハイパーAW高圧消火管+EF継手";
            public const string Text113 = "雨水ハイパーRD+EF継手";
            public const string Text114 = "差込み接着接合(VP)";
        }

        /// <summary>
        /// Text03 and Text04 are the short forms that appear in parentheses inside
        /// PartsSubsetCreateItem Text10 and Text11. Text08 to Text10 contain full-width digits.
        /// </summary>
        public class PurposeCreateItem
        {
            public const string Text01 = "電気可とう管";
            public const string Text02 = "厚鋼電線管";
            public const string Text03 = "CD管";
            public const string Text04 = "PF管";
            public const string Text05 = "換気(還)";
            public const string Text06 = "バイパス";
            public const string Text07 = "バスダクト";
            public const string Text08 = "バスダクト(三相・３線式)";
            public const string Text09 = "バスダクト(単相・３線式)";
            public const string Text10 = "バスダクト(三相・４線式)";
        }

        public class StaticPressureResultSum
        {
            /// <summary>
            /// string.Format(FormatSizeWithCount, "A", "300×200", 2) returns "A 300×200 ×2". The
            /// "×" is the multiplication sign U+00D7, not the letter x.
            /// </summary>
            public const string FormatSizeWithCount = "{0} {1} ×{2}";
            /// <summary>
            /// string.Format(FormatRectSize, 300, 200) returns "300×200", using the same "×" as
            /// FormatSizeWithCount.
            /// </summary>
            public const string FormatRectSize = "{0}×{1}";
            /// <summary>
            /// Greek small letter phi.
            /// </summary>
            public const string TextPhi = "φ";
        }

        /// <summary>
        /// Text06 and ExceptCategoryName15 are the same string. ExceptCategoryName09, 10, 12, 17,
        /// 19, 20 and 22 equal PropertyInfos Text06, 07, 09, 13, 11, 12 and 14 respectively.
        /// </summary>
        public class PropertyExportPropertyInfo
        {
            public const string Text01 = "ゾーン";
            public const string Text02 = "スペース";
            public const string Text03 = "接続先の親の盤";
            public const string Text04 = "接続先";
            public const string Text05 = "盤の情報";
            /// <summary>
            /// Contains a space before "(2次側)", as do ExceptCategoryName15 and
            /// ExceptCategoryName16. Text without that space is a different string under ordinal
            /// comparison.
            /// </summary>
            public const string Text06 = "親の盤情報 (2次側)";

            public const string ExceptCategoryName01 = "拾い集計(デバッグ)";
            public const string ExceptCategoryName02 = "レイアウト";
            public const string ExceptCategoryName03 = "ビュー";
            public const string ExceptCategoryName04 = "配置";
            public const string ExceptCategoryName05 = "余白";
            public const string ExceptCategoryName06 = "クリップ";
            public const string ExceptCategoryName07 = "デバッグ";
            public const string ExceptCategoryName08 = "IFC出力情報";
            public const string ExceptCategoryName09 = "物件情報";
            public const string ExceptCategoryName10 = "図面情報";
            public const string ExceptCategoryName11 = "枠の印刷";
            public const string ExceptCategoryName12 = "系統管理";
            public const string ExceptCategoryName13 = "システム";
            public const string ExceptCategoryName14 = "外部参照";
            public const string ExceptCategoryName15 = "親の盤情報 (2次側)";
            public const string ExceptCategoryName16 = "盤情報 (1次側)";
            public const string ExceptCategoryName17 = "部屋諸元";
            public const string ExceptCategoryName18 = "CGの視点";
            public const string ExceptCategoryName19 = "部材情報(BLCJ標準 仕様属性項目)";
            public const string ExceptCategoryName20 = "部材情報(BLCJ標準)";
            public const string ExceptCategoryName21 = "S+BIM";
            public const string ExceptCategoryName22 = "設計用屋外条件";
        }

        /// <summary>
        /// Text04, ConvertText01 and ConvertText02 contain a "." between two names, so splitting on
        /// '.' yields two parts. ConvertText01 and ConvertText02 differ only in their last
        /// character, 綱 versus 網.
        /// </summary>
        public class PropertyExportSettings
        {
            public const string Text01 = "キュービクル";
            public const string Text02 = "受変電設備";
            public const string Text03 = "ゾーン";
            public const string Text04 = "スペース.ゾーン";
            public const string Text05 = "電気器具";
            public const string Text06 = "コンセント";
            public const string Text07 = "スイッチ";
            public const string Text08 = "その他";
            public const string Text09 = "制気口(丸)";
            public const string Text10 = "制気口(角)";
            public const string Text11 = "防振架台";
            public const string Text12 = "機械基礎";
            public const string Text13 = "消音エルボ";
            public const string Text14 = "消音器";
            public const string Text15 = "架台";

            public const string ConvertText01 = "配管.排水金具・防虫綱";
            public const string ConvertText02 = "配管.排水金具・防虫網";
        }

        /// <summary>
        /// PurposeListText17 and PurposeListText18 have a space before "(". PurposeListText08 to
        /// PurposeListText10 differ only by a trailing digit, which is absent from the first of
        /// them.
        /// </summary>
        public class PurposeList
        {
            public const string PurposeListText01 = "その他のダクト";
            public const string PurposeListText02 = "その他の配管";
            public const string PurposeListText03 = "ダクト1";
            public const string PurposeListText04 = "ダクト2";
            public const string PurposeListText05 = "ダクト3";
            public const string PurposeListText06 = "ダクト4";
            public const string PurposeListText07 = "一般";
            public const string PurposeListText08 = "排水";
            public const string PurposeListText09 = "排水2";
            public const string PurposeListText10 = "排水3";
            public const string PurposeListText11 = "汚水";
            public const string PurposeListText12 = "冷媒";
            public const string PurposeListText13 = "弁類";
            public const string PurposeListText14 = "ダンパー類";
            public const string PurposeListText15 = "VAV・CAV";
            public const string PurposeListText16 = "キャンバス";
            public const string PurposeListText17 = "フランジ止め・金網 (間隔)";
            public const string PurposeListText18 = "フランジ止め・金網 (サイズ)";
            public const string PurposeListText19 = "消音エルボ";
        }

        /// <summary>
        /// "\n" in these literals is a single line feed with no carriage return. MsgDocumentStart
        /// has three lines where MsgLibraryStart and MsgPartsStart have two; its extra line says
        /// that closing the dialog ends editing. Each Once message is one line, and each Reload
        /// message is two.
        /// </summary>
        public class SharingSettings
        {
            /// <summary>
            /// Two lines: the shared folder was not found, and a switch to local follows.
            /// </summary>
            public const string MsgNotFoundDir = "共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。";
            public const string MsgDocumentStart = "共有している設定(図面の初期値)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。\nダイアログを閉じると編集は終了します。";
            public const string MsgDocumentsOnce = "共有している設定(図面の初期値)の編集をします。";
            public const string MsgDocumentReload = "共有している設定(図面の初期値)が変更されています。\n最新の設定に更新します。";
            public const string MsgLibraryStart = "共有している設定(ライブラリ)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。";
            public const string MsgLibraryOnce = "共有している設定(ライブラリ)の編集をします。";
            public const string MsgLibraryReload = "共有している設定(ライブラリ)が変更されています。\n最新の設定に更新します。";
            public const string MsgPartsStart = "共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。";
            public const string MsgPartsOnce = "共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)の編集をします。";
            public const string MsgPartsReload = "共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)が変更されています。\n最新の設定に更新します。";
        }

        /// <summary>
        /// RoomDisplayName and BoardTerritoryDisplayName equal LayerInfos.Text06 and
        /// LayerInfos.Text13 without their leading backslash.
        /// </summary>
        public class ZoneCategory
        {
            public const string RoomDisplayName = "部屋";
            public const string BoardTerritoryDisplayName = "盤の管理範囲";
        }

        /// <summary>
        /// A parenthesised suffix, written with ASCII parentheses.
        /// </summary>
        public class ZoneSetting
        {
            public const string Text01 = "(天井裏)";
        }


        public class DataLink
        {
            public const string Text01 = "機器番号";
            public const string Text02 = "部材情報";
            public const string Text03 = "合計";
        }

        /// <summary>
        /// Text01 means unset and Text02 means other. Text02 equals PartsSubSetOrder.Text18 and
        /// PropertyExportSettings.Text08.
        /// </summary>
        public class StemTable
        {
            public const string Text01 = "未設定";
            public const string Text02 = "その他";
        }


        /// <summary>
        /// Text11 is a space followed by the opening bracket 【, and Text12 is only the closing 】.
        /// So Text01 + Text11 + "A" + Text12 gives "系統 【A】".
        /// </summary>
        public class EntityTreeSettings
        {
            public const string Text01 = "系統";

            public const string Text11 = " 【";
            public const string Text12 = "】";

            public const string NorleTiaName = "冷媒系統（NORLETIA）";
            public const string DradaVanName = "冷媒系統（DRADAVAN）";
        }

        public class AutomaticConnectionSettings
        {
            /// <summary>
            /// A complete sentence ending in "。", with no format placeholder.
            /// </summary>
            public const string ExceptionError01 = "Rebroの自動接続の設定でないファイルが指定されました。";

            public const string Text01 = "冷媒";
            public const string Text02 = "ドレン(空調)";
            public const string Text03 = "鋼管(白)＋ねじ/ドレネジ";
        }

        /// <summary>
        /// PhaseType01 and PhaseType02 equal the fields of the same names in
        /// ElectricBoardManagementInfo_Old. ParentBoardPhaseAndVoltagePropertyName joins the
        /// separate phase and voltage names into the single text "相電圧".
        /// </summary>
        public class ElectricBoardManagementInfo
        {
            // 系統の分類種別の先頭
            public const string RootBoardClassificationName = "未分類";
            public const string ParentBoardClassification = "親の盤の分類";
            public const string PhaseType01 = "単相";
            public const string PhaseType02 = "三相";
            public const string ParentBoardPhaseAndVoltagePropertyName = "相電圧";
            public const string ParentBoardPowerSupplyTypePropertyName = "電源種類";
            public const string ParentBoardPhasePropertyName = "相";
            public const string ParentBoardVoltagePropertyName = "電圧";
            public const string CombinedSystemDiagramPropertyName = "系統(結合)";
        }

        public class ElectricBoardManagementSecondaryTable
        {
            /// <summary>
            /// Both messages are complete sentences without placeholders, so they need no
            /// formatting before display.
            /// </summary>
            public const string ErrorMessage01 = "幹線に盤が繋がる状態が維持できないため、移動できません。";
            public const string ErrorMessage02 = "幹線番号が設定された盤表と回路番号が設定された盤表の間で行の移動はできません。";
        }

        public class ElectricBoardManagementInfo_Old
        {
            public const string PhaseType01 = "単相";
            public const string PhaseType02 = "三相";

            /// <summary>
            /// CircuitType00 means "none". CircuitType01 to CircuitType13 are shape names numbered
            /// within each shape: circle 1 to 5, then ellipse, rectangle, diamond and triangle 1 to
            /// 2 each.
            /// </summary>
            public const string CircuitType00 = "なし";
            public const string CircuitType01 = "円1";
            public const string CircuitType02 = "円2";
            public const string CircuitType03 = "円3";
            public const string CircuitType04 = "円4";
            public const string CircuitType05 = "円5";
            public const string CircuitType06 = "楕円1";
            public const string CircuitType07 = "楕円2";
            public const string CircuitType08 = "矩形1";
            public const string CircuitType09 = "矩形2";
            public const string CircuitType10 = "菱形1";
            public const string CircuitType11 = "菱形2";
            public const string CircuitType12 = "三角1";
            public const string CircuitType13 = "三角2";
        }

        public class ElectricWireManagementInfos
        {
            /// <summary>
            /// The "0000" custom format pads an integer to at least four digits:
            /// string.Format(Format01, 7) gives "未0007". Longer numbers are not cut, so 12345 gives
            /// "未12345".
            /// </summary>
            public const string Format01 = "未{0:0000}";
        }


        public class CustomPropertySettings
        {
            /// <summary>
            /// string.Format(Format01, 3) returns "区分3". The argument is inserted with no padding.
            /// </summary>
            public const string Format01 = "区分{0}";
            /// <summary>
            /// "\t" is one tab character, so splitting this value on '\t' gives "カスタムプロパティ" and
            /// "1.1".
            /// </summary>
            public const string Text01 = "カスタムプロパティ\t1.1";
            public const string Text02 = "電気";
            public const string Text03 = "分類";
            public const string Text04 = "カスタム";
            /// <summary>
            /// Text05, Text06 and Text07 are the same word, "unset", in Japanese, Chinese and
            /// English. Because they are three different strings, an exact comparison against one
            /// of them does not match the other two.
            /// </summary>
            public const string Text05 = "未設定";
            public const string Text06 = "未设置";
            public const string Text07 = "Unset";
        }

        /// <summary>
        /// Text05 equals SupportIntervalSettings.Text01, and Text07 equals
        /// PartsSubsetCreateItem.Text26.
        /// </summary>
        public class SleeveSizeList
        {
            public const string Text01 = "保温なし";
            public const string Text02 = "一般配管";
            public const string Text03 = "冷温水";
            public const string Text04 = "冷媒";
            public const string Text05 = "耐火二層管";
            public const string Text06 = "保温あり";
            public const string Text07 = "ダンボールダクト(矩形)";
            public const string Text08 = "ダンボールダクト(多角形)";
            public const string Text09 = "ケーブルラック";
            public const string Text10 = "レースウェイ";
            public const string Text11 = "ケーブルダクト";
            public const string Text12 = "バスダクト";
            public const string Text13 = "電線管";
            public const string Text14 = "ケーブル";
        }

        /// <summary>
        /// The two edition names differ only in their edition number, so ordinal comparison tells
        /// them apart on that number alone.
        /// </summary>
        public class CalculationTables
        {
            public const string Text01 = "建築設備設計基準 平成27年版";
            public const string Text02 = "建築設備設計基準 平成30年版";
        }

        public class ExternalReference
        {
            public const string Absolute = "絶対";
            public const string Relative = "相対";
            public const string FileID = "ファイルID";
            public const string SameFolder = "(同じフォルダ)";
        }

        /// <summary>
        /// GroupEmpty equals SimulationSystemGroup.GroupNotSet and SmokeExhaustArea.GroupNotSet.
        /// </summary>
        public class ExternalReferenceSetting
        {
            public const string GroupEmpty = "グループ未設定";
            public const string AllExternal = "一覧";
        }

        public class SupportIntervalSettings
        {
            public const string Text01 = "耐火二層管";
            public const string Text02 = "耐火性硬質塩化ビニル管";
            /// <summary>
            /// Same text as InterferenceSettings.Text03.
            /// </summary>
            public const string AddMaterial01 = "冷媒用アルミ管";
        }

        /// <summary>
        /// Column labels for rated current, width and height. Text03 "高さ" also appears inside
        /// several Convert01 entries.
        /// </summary>
        public class BusductSizeSetting
        {
            public const string Text01 = "定格電流";
            public const string Text02 = "幅";
            public const string Text03 = "高さ";
        }
        public class WiringMaterialInfo
        {
            public const string GroupName01 = "高圧ケーブル";
        }

        public class MarkerManagementInfos
        {
            public const string Text01 = "変更履歴";
            /// <summary>
            /// Text02 is the white circle U+25CB, and Text03 is the multiplication sign U+00D7.
            /// Text04 is the full-width "！" U+FF01, not the ASCII "!".
            /// </summary>
            public const string Text02 = "○";
            public const string Text03 = "×";
            public const string Text04 = "！";
        }

        public class FireProofStructure
        {
            /// <summary>
            /// Text01 means "no". Text02 and Text03 are fire-resistant and quasi-fire-resistant.
            /// </summary>
            public const string Text01 = "いいえ";
            public const string Text02 = "耐火";
            public const string Text03 = "準耐火";

        }

        public class CheckProgressManagementColorSettings
        {
            public const string Text01 = "施工日";
        }

        public class ExternalProperties
        {
            public const string Text01 = "カスタムプロパティ";
            public const string Text02 = "カスタム";
        }

        public class SupportSelectionTable
        {
            public const string Text01 = "躯体取付アンカー";
            public const string Text02 = "スラブ固定";
        }

        public class FabricateDuctMethodSettings
        {
            public const string Text01 = "すべて";
        }

        public class PropertyImportSetting
        {
            public const string Category01 = "識別情報";
        }

        /// <summary>
        /// Each message names the columns that were expected in the data being read, so it is
        /// complete without arguments.
        /// </summary>
        public class ExternalDocumentPropertyData
        {
            public const string Error01 = "物件情報にファイル名の列が見つかりません。";
            public const string Error02 = "図面情報にファイル名、レイアウトグループ名、レイアウト名の列が見つかりません。";
            public const string Error03 = "設計用屋外条件にファイル名の列が見つかりません。";
        }

        /// <summary>
        /// Text01 and Text02 equal PartsSubSetOrder.Text03 and PartsSubSetOrder.Text02.
        /// </summary>
        public class InterferenceSettings
        {
            public const string Text01 = "レースウェイ";
            public const string Text02 = "ケーブルダクト";
            public const string Text03 = "冷媒用アルミ管";
            public const string Text04 = "冷媒用銅管";
        }

        public class SimulationSystemGroup
        {
            public const string TextNotSet = "未設定";
            public const string GroupNotSet = "グループ未設定";
        }
        /// <summary>
        /// TextUnlink is a separate label, "unnamed area", distinct from TextNotSet.
        /// </summary>
        public class SmokeExhaustArea
        {
            public const string TextNotSet = "未設定";
            public const string TextUnlink = "無名エリア";
            public const string GroupNotSet = "グループ未設定";
        }
        public class RouteInformationLocalSettings
        {
            public const string Text01 = "系統名";
            public const string Text02 = "系統番号";
            public const string Text03 = "加工名";
            public const string Text04 = "加工番号";
        }

        /// <summary>
        /// Text01 equals PropertyInfos.Text13. Error01 names three required columns inside Japanese
        /// corner brackets and has no placeholder.
        /// </summary>
        public class RoomSpecificationProperties
        {
            public const string Text01 = "部屋諸元";
            public const string Error01 = "「グループ」「フロア名」「部屋名」が存在しないため読み込みできません。";
        }
        public class RoomSpecificationSortSetting
        {
            public const string Text01 = "なし";
            public const string Text02 = "フロア名";
            public const string Text03 = "部屋名";

        }
        public class RoomSpecificationSettings
        {
            public const string Text01 = "エアバランス";
            public const string Text02 = "グループ";
            public const string Text03 = "フロア名";
            public const string Text04 = "部屋名";
            /// <summary>
            /// The superscript ³ is U+00B3, not a digit, so "m3" does not match this text. Text08
            /// to Text14 use the same character.
            /// </summary>
            public const string Text05 = "容積[m³]";
            public const string Text06 = "系統";
            public const string Text07 = "空調-機器番号";
            public const string Text08 = "空調-SA[m³/h]";
            public const string Text09 = "空調-RA[m³/h]";
            public const string Text10 = "空調-OA[m³/h]";
            public const string Text11 = "換気-OA-機器番号";
            public const string Text12 = "換気-OA[m³/h]";
            public const string Text13 = "換気-EA-機器番号";
            public const string Text14 = "換気-EA[m³/h]";
            public const string Text15 = "機器器具一覧";
            public const string Text16 = "部屋の天井高さ";
            public const string Text17 = "部屋の面積";
            public const string Text18 = "部屋の体積";
            public const string Text19 = "機器番号";
            public const string Text20 = "型番";
            public const string Text21 = "名称";
            public const string Text22 = "台数";
        }

        public class NumericalExpressions
        {
            /// <summary>
            /// Each error puts the offending text in {0} inside square brackets:
            /// string.Format(Error03, "1/0") gives "0で割ることはできません [1/0]".
            /// </summary>
            public const string Error01 = "不正な計算式です [{0}]";
            public const string Error02 = "括弧の対応が不正です [{0}]";
            public const string Error03 = "0で割ることはできません [{0}]";
            public const string Error04 = "不正な値が入力されています [{0}]";
        }

        public class LocalFileSaveDirectorySetting
        {
            public const string ErroMessage = "設定ファイルが作成できませんでした";
        }

        public class ArticleMarkSetting
        {
            public const string Unset = "未設定";
        }
        #endregion
    }
}
