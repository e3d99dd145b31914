/*
 * Holds read-only Japanese labels for IFC export: names for element identity, header fields of an
 * equipment data exchange, placement and connection points, part classification codes, and pipe,
 * duct and conduit dimensions. Every member is a const string, so the C# compiler copies each
 * value into any assembly that reads it, and changing a value needs those assemblies rebuilt.
 * LanguageText, Commands and IFCdirect are partial, so other declarations can add sibling members
 * to the same classes.
 */
namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Commands
        {
            public partial class IFCdirect
            {
                /// <summary>
                /// Members run Text01 to Text69 with no gaps. The numbers carry no order at
                /// runtime, but references bind to the exact member names, so a rename or
                /// renumbering breaks them at compile time.
                /// </summary>
                public class IfcFileExport
                {
                    public const string Text01 = "開口";
                    public const string Text02 = "要素カテゴリ";
                    public const string Text03 = "要素";
                    public const string Text04 = "名称";
                    public const string Text05 = "要素タイプ";
                    public const string Text06 = "要素ID";
                    public const string Text07 = "外部参照ID";
                    public const string Text08 = "部材ID";
                    /// <summary>
                    /// Text09 to Text14 label header fields of the exchange: two standard versions,
                    /// a vendor version, the data kind, a sequence number and a company code.
                    /// </summary>
                    public const string Text09 = "BE-Bridgeのバージョン";
                    public const string Text10 = "設備IFCデータ利用標準のバージョン";
                    public const string Text11 = "ベンダーバージョン";
                    public const string Text12 = "データ種別";
                    public const string Text13 = "シーケンスNo.";
                    public const string Text14 = "会社コード";
                    /// <summary>
                    /// Text15 and Text16 spell out their layouts in the label itself: an
                    /// eight-digit date made of year, month and day, and a four-digit time made of
                    /// hour and minute. The label only describes the value and checks nothing.
                    /// </summary>
                    public const string Text15 = "データ作成日（西暦4桁+月2桁+日2桁）";
                    public const string Text16 = "データ作成開始時間（時2桁+分2桁）";
                    public const string Text17 = "出力時レイヤーＮｏ．";
                    public const string Text18 = "機器名";
                    public const string Text19 = "機器番号";
                    public const string Text20 = "配置基準点";
                    public const string Text21 = "接続点と接続情報";
                    /// <summary>
                    /// Text22 and Text23 are the main and sub axis. Text24 to Text27 split Text21's
                    /// generic connection-point label into duct, piping, electrical and other.
                    /// </summary>
                    public const string Text22 = "主軸";
                    public const string Text23 = "副軸";
                    public const string Text24 = "ダクト接続点と接続情報";
                    public const string Text25 = "配管接続点と接続情報";
                    public const string Text26 = "電気接続点と接続情報";
                    public const string Text27 = "その他接続点と接続情報";
                    /// <summary>
                    /// Text28 to Text30 are a three-level part code (major, middle and minor
                    /// class), and Text43 and Text44 are a two-level pattern number in the same
                    /// style.
                    /// </summary>
                    public const string Text28 = "部材コード（大分類）";
                    public const string Text29 = "部材コード（中分類）";
                    public const string Text30 = "部材コード（小分類）";
                    public const string Text31 = "メーカー";
                    public const string Text32 = "配管寸法データ";
                    public const string Text33 = "接続工法";
                    public const string Text34 = "質量";
                    public const string Text35 = "用途";
                    public const string Text36 = "流量";
                    public const string Text37 = "曲がり点の座標";
                    public const string Text38 = "横サイズ";
                    public const string Text39 = "縦サイズ";
                    public const string Text40 = "高さ";
                    public const string Text41 = "接続点情報";
                    public const string Text42 = "バタフライ弁のハンドル位置のフラグ";
                    public const string Text43 = "パターンＮｏ．（大分類）";
                    public const string Text44 = "パターンＮｏ．（小分類）";
                    public const string Text45 = "ダクト部材番号";
                    public const string Text46 = "風量";
                    public const string Text47 = "材質";
                    public const string Text48 = "メーカー型番";
                    public const string Text49 = "空調器具名称";
                    public const string Text50 = "空調器具記号";
                    public const string Text51 = "CI-NET 建設資機材コード";
                    public const string Text52 = "属性種別";
                    public const string Text53 = "形状寸法データ";
                    public const string Text54 = "機器属性";
                    public const string Text55 = "機器表属性";
                    public const string Text56 = "部材名称";
                    public const string Text57 = "幅";
                    public const string Text58 = "厚さ";
                    public const string Text59 = "長さ";
                    public const string Text60 = "板厚";
                    public const string Text61 = "ダクト形状寸法データ";
                    /// <summary>
                    /// Text62 to Text69 describe electrical conduit: nominal and outer diameter,
                    /// bend points with radius, bend centreline radius, straight neck length and
                    /// bend angle.
                    /// </summary>
                    public const string Text62 = "電設部材番号";
                    public const string Text63 = "工事項目（科目）";
                    public const string Text64 = "材質、外装";
                    public const string Text65 = "呼び径および外径";
                    public const string Text66 = "曲り点の座標と曲り半径";
                    public const string Text67 = "電線管曲り部の中心線半径";
                    public const string Text68 = "直部分（首部分）の長さ";
                    public const string Text69 = "曲り部の角度";
                }
            }
        }
    }
}
