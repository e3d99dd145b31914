/*
 * Holds the fixed Japanese user-interface texts for electric and facility commands as const
 * strings, grouped into nested classes named after each command or dialog. No class here has
 * methods or state: callers read the fields directly, and some pass them to string.Format, which
 * fills the {0} and {1} placeholders. Because the fields are const, each value is copied into
 * every calling assembly when that assembly is compiled, so a changed text reaches another
 * assembly only after that assembly is rebuilt. Many texts appear in more than one class as
 * separate constants, so an edit to one copy leaves the others unchanged.
 */
using ValleLia.Math;

namespace ValleLia {
    public partial class LanguageText {
        public partial class Commands {
            public partial class Electric {
                #region 条数記号の設定
                /// <summary>
                /// Nested types here are only containers for const strings. Callers reach each text
                /// through the full path
                /// LanguageText.Commands.Electric.&lt;Class&gt;.&lt;Field&gt;, so renaming or
                /// moving a class breaks every reference to it.
                /// </summary>
                public class ElectricCommand {
                    //コマンド呼び出しで表示されるコンテキスト名
                    public const string Text01 = "条数記号の設定";

                    //エラー表示
                    public const string Message01 = "敷設方法が設定されていないため条数記号の設定はできません。";
                }
                #endregion

                #region 設定:隠線範囲にする
                /// <summary>
                /// The colour number 10 is written inside the guidance text itself. Nothing in this
                /// class ties it to the colour a command actually applies, so the words must be
                /// kept in step with that value by hand.
                /// </summary>
                public class SetSymbolHideColor {
                    //マウス操作時のガイダンス
                    public const string Operation01 = "隠線範囲にする要素を選択します。(要素の色番号を10にします)";
                }
                #endregion

                #region 設定 敷設
                #region 選択削除
                /// <summary>
                /// Text01 is the caption of the material delete command, and WarningFormat01 is the
                /// refusal shown for a material that is in use. The two are read separately by
                /// their full path.
                /// </summary>
                public class WiringMaterialSelecting {
                    //コマンド呼び出しで表示されるコンテキスト名
                    public const string Text01 = "材料の削除";
                    /// <summary>
                    /// {0} is filled by string.Format with the name of the material being deleted.
                    /// Keep exactly one placeholder, because a stray or doubled brace throws
                    /// FormatException at run time, not at compile time.
                    /// </summary>
                    public const string WarningFormat01 = "{0}は使用されているため削除できません。";
                }
                #endregion
                #region 材料の追加or変更
                /// <summary>
                /// Holds the captions for adding and editing a material. ErrorFormat01 takes one
                /// argument in {0}, placed before の材料, and reports a material that has already been
                /// set, so exactly one value must be passed to string.Format.
                /// </summary>
                public class WiringMaterialAdd {
                    //リボンで表示されるパネル名
                    public const string PanelText01 = "材料の追加";
                    /// <summary>
                    /// This has the same wording as Text01 below, but the two are separate fields:
                    /// one is the ribbon panel caption and the other is the context name. Changing
                    /// one does not change the other.
                    /// </summary>
                    public const string PanelText02 = "材料の編集";
                    //コマンド呼び出しで表示されるコンテキスト名
                    public const string Text01 = "材料の編集";

                    //エラー表示
                    public const string ErrorFormat01 = "{0}の材料は、すでに設定されています。";
                }
                #endregion
                #endregion
            }

            public partial class Facility {
                #region 設定:配管
                #region 配管作図
                /// <summary>
                /// Holds most texts of the piping route drawing command: ribbon captions, option
                /// labels, mouse guidance, tool tips and connection errors. The numeric suffixes
                /// are names only and are not positions in any list, so a field can be added under
                /// a new number without shifting the others.
                /// </summary>
                public class PipingCreate {
                    //リボンで表示されるパネル名
                    public const string Panel_Text = "作図方法";
                    public const string HeightText = "メイン管と同じ";
                    /// <summary>
                    /// Text01 to Text07 are short captions for height, free angle, the angles of
                    /// vertical pipe, vertical route and vertical duct, slope value and inclination
                    /// angle. HeightText holds the same-as-main-pipe wording.
                    /// </summary>
                    public const string Text01 = "高さ";
                    public const string Text02 = "任意角";
                    public const string Text03 = "竪管の角度";
                    public const string Text04 = "竪ルートの角度";
                    public const string Text05 = "竪ダクトの角度";
                    public const string Text06 = "勾配値";
                    public const string Text07 = "傾斜角";
                    /// <summary>
                    /// Text08 is the caption for picking up attributes from an existing element.
                    /// Message01 describes this action and Text34 cancels it.
                    /// </summary>
                    public const string Text08 = "属性のスポイト";
                    /// <summary>
                    /// This differs from ToolTipText02 only by the bracketed key hint. Keep the two
                    /// in step if the wording of the setting changes.
                    /// </summary>
                    public const string ToolTipText01 = "「他のルートに接続しない」がオンになっています。（Shift+Spaceで切り替えます）";
                    public const string ToolTipText02 = "「他のルートに接続しない」がオンになっています。";
                    /// <summary>
                    /// Text09 captions the material setting, and Text10 and Text11 the two sizing
                    /// tools. Message02 to Message04 give the matching descriptions: adding
                    /// materials, finding pipe sizes and finding duct sizes.
                    /// </summary>
                    public const string Text09 = "材料の設定";
                    public const string Text10 = "フローメジャー";
                    public const string Text11 = "ダクチュレーター";
                    public const string Text12 = "フランジの表現";
                    public const string Text13 = "桁の表現";
                    public const string Text14 = "冷媒サイズの設定";
                    public const string Text15 = "矩形ダクト";
                    public const string Text16 = "動作条件";
                    public const string Text17 = "表示";
                    public const string Text18 = "サイズ・名称記入";

                    /// <summary>
                    /// Text19 has the same words as OptionSize.Text25, yet each class keeps its own
                    /// constant, so editing one leaves the other as it was.
                    /// </summary>
                    public const string Text19 = "ルート作図の仮表示";
                    public const string Text20 = "立上げ／立下げ";
                    public const string Text21 = "ダクト";
                    /// <summary>
                    /// Text22 to Text25 carry the same words as Connect.nameText01 to nameText04,
                    /// and Text29 and Text30 those of nameText05 and nameText06. They are separate
                    /// constants, so a rename must be made in both classes.
                    /// </summary>
                    public const string Text22 = "ケーブルラック";
                    /// <summary>
                    /// Operation01, Operation02 and Operation03 share the same guidance after the
                    /// first sentence. Only the object named at the start differs, so an edit to
                    /// the shared part should be made in all three.
                    /// </summary>
                    public const string Operation01 = "枝ダクトを取り出す位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                    public const string Text23 = "ケーブルダクト";
                    public const string Text24 = "レースウェイ";
                    public const string Text25 = "バスダクト";
                    public const string Text26 = "電線管";
                    public const string Text27 = "ケーブルラック等";
                    /// <summary>
                    /// The comma in Operation01 to Operation03 is the half-width ideographic comma,
                    /// not the full-width one used in other texts here, so a text search for one
                    /// form does not find the other.
                    /// </summary>
                    public const string Operation02 = "ケーブルラック等の枝を取り出す位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                    public const string Text28 = "配管";
                    public const string Text29 = "薄鋼電線管";
                    public const string Text30 = "厚鋼電線管";
                    public const string Operation03 = "枝管を取り出す位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                    public const string Text31 = "配線";
                    public const string Text32 = "器具";

                    public const string Text33 = "フロア";
                    public const string Text34 = "スポイトのキャンセル";
                    public const string Text35 = "サイズ";
                    /// <summary>
                    /// {0} is replaced by a value placed before the words meaning "or less, single
                    /// line". The text after the placeholder is fixed, so the caller supplies only
                    /// the value.
                    /// </summary>
                    public const string Format01 = "{0}以下 単線";
                    /// <summary>
                    /// Format02 and Format03 each take one argument, the name of the thing to
                    /// create or reference. The surrounding sentence is fixed, so the inserted name
                    /// must read correctly in that position.
                    /// </summary>
                    public const string Format02 = "{0}を作成する位置を指定します";
                    public const string Format03 = "参照する{0}を選択します";
                    /// <summary>
                    /// Text37 to Text45 name duct fittings: a hopper and several elbow shapes. The
                    /// elbows differ by whether the inner and outer corners are round, straight or
                    /// angled, and two of them are silencing elbows.
                    /// </summary>
                    public const string Text37 = "ホッパー";
                    public const string Text38 = "エルボ";
                    public const string Text39 = "内直エルボ";
                    public const string Text40 = "内角エルボ";
                    public const string Text41 = "角エルボ";
                    public const string Text42 = "外角エルボ";
                    public const string Text43 = "内直外角エルボ";
                    /// <summary>
                    /// The Ｒ in Text44, and in Text46 below, is the full-width letter, so comparing
                    /// these texts against an ASCII capital R does not match.
                    /// </summary>
                    public const string Text44 = "内Ｒ消音エルボ";
                    public const string Text45 = "内直消音エルボ";
                    /// <summary>
                    /// {0} receives the angle, and the degree sign follows after a space. With no
                    /// format specifier the value prints with its default ToString, for example 45
                    /// gives "45 °" and 22.5 gives "22.5 °".
                    /// </summary>
                    public const string Format05 = "{0} °";

                    /// <summary>
                    /// Text46 to Text48, Text50 and Text52 wrap a corner shape in ASCII
                    /// parentheses. The same shape words appear without brackets in the elbow names
                    /// Text39 to Text43.
                    /// </summary>
                    public const string Text46 = "(内Ｒ)";
                    public const string Text47 = "(内直)";
                    public const string Text48 = "(内角)";
                    /// <summary>
                    /// The vertical bars in Text49, Text51 and Text53 are part of the literal text.
                    /// string.Format does not treat "|" specially, so these strings pass through
                    /// unchanged.
                    /// </summary>
                    public const string Text49 = "|分岐形状|RR";
                    public const string Text50 = "(外角)";
                    public const string Text51 = "|分岐形状|RL";
                    public const string Text52 = "(角)";
                    public const string Text53 = "|分岐形状|LL";
                    public const string Message01 = "選択した要素から、材料やサイズなどの属性を取得します。";
                    public const string Message02 = "材料の追加、変更を行います。";
                    public const string Message03 = "配管のサイズを求めます。";
                    public const string Message04 = "ダクトのサイズを求めます。";
                    /// <summary>
                    /// Message05 to Message07 and Message08 to Message10 are two sets of display
                    /// choices. The digits in Message05, Message06, Message08 and Message09 are
                    /// full-width characters, so they are not equal to their ASCII counterparts.
                    /// </summary>
                    public const string Message05 = "３本表示";
                    public const string Message06 = "１本表示";
                    public const string Message07 = "表示しない";
                    public const string Error01 = "材料の取得ができませんでした";
                    /// <summary>
                    /// Error02 and Error03 share the opening clause about failing to create a
                    /// vertical pipe. They differ only in the stated cause: a length of 0, or a
                    /// size that was not entered.
                    /// </summary>
                    public const string Error02 = "竪管を作成することができませんでした。長さが0になっています。";
                    public const string Error03 = "竪管を作成することができませんでした。サイズが入力されていません。";
                    public const string Error04 = "入力した高さではないため､その位置では座標指定できません。";
                    public const string Message08 = "２本線";
                    public const string Message09 = "１本線";
                    public const string Message10 = "なし";
                    public const string Error05 = "サイズが入力されていません";
                    /// <summary>
                    /// Error06 to Error15 all end with the same closing clause. Each one names a
                    /// single reason a connection was refused, such as direction, height, use, an
                    /// already connected port or the kind of material.
                    /// </summary>
                    public const string Error06 = "接続できない方向に作図された為、接続できませんでした";
                    public const string Error07 = "接続できない高さに作図された為、接続できませんでした";
                    public const string Error08 = "接続できない用途が指定された為、接続できませんでした";
                    public const string Error09 = "既に接続されている接続口が指定された為、接続できませんでした";
                    public const string Error10 = "接続できない有意点が指定された為、接続できませんでした";
                    public const string Error11 = "配管材料が指定された為、接続できませんでした";
                    public const string Error12 = "ダクト材料が指定された為、接続できませんでした";
                    public const string Error13 = "接続できない電気材料が指定された為、接続できませんでした";
                    public const string Error14 = "冷媒が指定された為、接続できませんでした";
                    public const string Error15 = "接続できない材料が指定された為、接続できませんでした";
                    /// <summary>
                    /// Message11 describes the refrigerant size command whose caption is Text14.
                    /// They are separate constants, so changing the caption does not change the
                    /// description.
                    /// </summary>
                    public const string Message11 = "冷媒サイズの追加、変更及び表示方法の設定を行います。";
                    /// <summary>
                    /// The values begin with a space so that they can be appended straight after a
                    /// size without a separator being added. Message12 and Message14 hold the same
                    /// text, but they are separate constants used in separate places.
                    /// </summary>
                    public const string Message12 = " ガス";
                    public const string Message13 = " 液";
                    public const string Message14 = " ガス";
                    public const string Message15 = " 高低圧ガス";
                    /// <summary>
                    /// Message16 to Message18 hold the width, thickness and nominal diameter words,
                    /// each also written with the leading space.
                    /// </summary>
                    public const string Message16 = " 幅";
                    public const string Message17 = " 厚み";
                    public const string Message18 = " 呼径";
                    /// <summary>
                    /// Error16 and Error17 repeat Error06 word for word and add a sentence saying
                    /// the port faces up or down, so a change to Error06 should be copied into
                    /// both.
                    /// </summary>
                    public const string Error16 = "接続できない方向に作図された為、接続できませんでした。接続口は、上向きです";
                    public const string Error17 = "接続できない方向に作図された為、接続できませんでした。接続口は、下向きです";
                    /// <summary>
                    /// Message19 and Message20 are the up and down labels, and Message21 is a
                    /// notice that the height changed. None of them takes a format argument.
                    /// </summary>
                    public const string Message19 = "アップ";
                    public const string Message20 = "ダウン";
                    public const string Message21 = "高さが変わりました";
                    public const string Text55 = "ケーブル";
                }
                #endregion
                #region 配管作図(ボタン)
                /// <summary>
                /// Holds the texts of the friction loss chart dialogs for pipes and ducts: chart
                /// titles, material names, axis labels, printing errors, and formatted labels for
                /// density, viscosity, roughness and results.
                /// </summary>
                public class PipingCreateSub {
                    //摩擦損失線図のタイトル
                    public const string Text01 = "配管の摩擦損失線図";
                    /// <summary>
                    /// Text02 to Text05 name the pipe materials offered for the pipe chart, and
                    /// Text10 to Text14 name the duct materials for the duct chart.
                    /// </summary>
                    public const string Text02 = "配管用炭素鋼鋼管";
                    public const string Text03 = "一般配管用ステンレス鋼鋼管";
                    public const string Text04 = "硬質塩化ビニルライニング鋼管";
                    public const string Text05 = "圧力配管用炭素鋼鋼管(Sch 40)";
                    /// <summary>
                    /// The axis units in Text06 and Text07 are written with full-width letters,
                    /// while Format01 and Format03 write kg/m³ and m²/s in ASCII. A search by unit
                    /// text must therefore try both forms.
                    /// </summary>
                    public const string Text06 = "摩擦損失[Ｐａ/ｍ]";
                    public const string Text07 = "流量[ｌ/ｍｉｎ]";
                    /// <summary>
                    /// {0} is the density. {1:f10} prints the kinematic viscosity as fixed point
                    /// with ten decimals, so 0.000001004 appears as 0.0000010040 rather than in
                    /// exponent form. The "\n" splits the label into two lines.
                    /// </summary>
                    public const string Format01 = "密度 {0}kg/m³\n動粘度 {1:f10}m²/s";
                    /// <summary>
                    /// {0:0.000} always shows three decimals, so 0.05 prints as 0.050. The duct
                    /// version, Format06, uses two decimals instead.
                    /// </summary>
                    public const string Format02 = "絶対粗度 {0:0.000}mm";
                    /// <summary>
                    /// Error01 is shown whole and tells the user to check the printer settings. It
                    /// has no placeholder, so no argument is needed.
                    /// </summary>
                    public const string Error01 = "印刷することができません。プリンタの設定を確認してください。";
                    /// <summary>
                    /// These texts end with an opening bracket. They are prefixes that the caller
                    /// completes, so they are not meant to be displayed on their own.
                    /// </summary>
                    public const string Error02 = "印刷することができません。(";
                    public const string Error03 = "摩擦損失線図の作成に失敗しました。(";
                    public const string Error04 = "摩擦損失線図の表示に失敗しました。(";

                    //ダクチュレータ―
                    public const string Text08 = "ダクトの摩擦損失線図";
                    /// <summary>
                    /// Text09 is the flow axis label of the duct chart, the counterpart of Text07
                    /// for pipes. It mixes the ASCII m³ with a full-width ｈ.
                    /// </summary>
                    public const string Text09 = "風量[m³/ｈ]";
                    /// <summary>
                    /// This is the duct counterpart of Format01. It uses two spaces where Format01
                    /// uses a line break, so the density and viscosity stay on one line.
                    /// </summary>
                    public const string Format03 = "密度 {0}kg/m³  動粘度 {1:f10}m²/s";
                    /// <summary>
                    /// Text10 to Text12 differ only in the bracketed note about seams, so each duct
                    /// material is told apart by its whole string.
                    /// </summary>
                    public const string Text10 = "亜鉛鉄板(連続巻き継目なしで新しい)";
                    public const string Text11 = "亜鉛鉄板(連続巻き継目なし)";
                    public const string Text12 = "亜鉛鉄板(板状で縦方向に継目)";
                    public const string Text13 = "フレキシブルダクト";
                    public const string Text14 = "PVCプラスチック管";
                    /// <summary>
                    /// "#,##0" adds thousands separators and rounds to a whole number. For example,
                    /// 1234.6 prints as "1,235A". Format05 applies the same rounding before "Su".
                    /// </summary>
                    public const string Format04 = "→ {0:#,##0}A";
                    public const string Format05 = "→ {0:#,##0}Su";
                    /// <summary>
                    /// With Format06, 0.1 prints as "絶対粗度 0.10mm" and 1.234 as "絶対粗度 1.23mm".
                    /// </summary>
                    public const string Format06 = "絶対粗度 {0:0.00}mm";
                }
                #endregion
                #region 冷媒サイズの設定
                /// <summary>
                /// Holds the refrigerant size setting dialog texts: the order labels, file load and
                /// save captions and filters, messages about the drawing defaults, and the two-pipe
                /// and three-pipe conversion labels.
                /// </summary>
                public class RefrigerantSizeSetting {
                    /// <summary>
                    /// Text01 and Text02 list the same two pipes in opposite order, gas then liquid
                    /// and liquid then gas, so each one is a distinct choice.
                    /// </summary>
                    public const string Text01 = "ガス管×液管";
                    public const string Text02 = "液管×ガス管";
                    /// <summary>
                    /// This is a file dialog filter, made of a description and a pattern separated
                    /// by "|". The number of "|"-separated parts must stay even, or assigning it to
                    /// the Filter property of a Windows Forms file dialog throws ArgumentException.
                    /// </summary>
                    public const string Text03 = "冷媒サイズファイル (*.RebroRefrigerantSizeSetting)|*.RebroRefrigerantSizeSetting";
                    public const string Text04 = "冷媒サイズの読み込み";
                    public const string Text05 = "ファイルの読み込み";
                    public const string Text06 = "ファイルに保存";
                    /// <summary>
                    /// This is identical to Text03 but is kept separate, one for loading and one
                    /// for saving. The extension in both must match the files that are written and
                    /// read.
                    /// </summary>
                    public const string Text07 = "冷媒サイズファイル (*.RebroRefrigerantSizeSetting)|*.RebroRefrigerantSizeSetting";
                    public const string Text08 = "冷媒サイズ";
                    public const string Text09 = "冷媒サイズの保存";
                    public const string Text10 = "ファイルに保存する";
                    /// <summary>
                    /// Error01 and Error03 report a failed read or save of the file, and Error02
                    /// reports that there is nothing to save. None of them carries a placeholder.
                    /// </summary>
                    public const string Error01 = "読み込みに失敗しました。";
                    public const string Error02 = "保存する冷媒サイズがありません。";
                    public const string Error03 = "保存に失敗しました。";
                    /// <summary>
                    /// Text11 and Text12 are action captions, and Message01 and Message02 are their
                    /// descriptions. All four quote the same setting name in 「」 brackets, as do
                    /// Error04 and Error05, so renaming that setting means editing all six.
                    /// </summary>
                    public const string Text11 = "「図面の初期値」から読み込む";
                    public const string Message01 = "冷媒サイズの設定を「図面の初期値」から読み込みます。";
                    public const string Text12 = "「図面の初期値」に保存する";
                    public const string Message02 = "冷媒サイズの設定を「図面の初期値」に保存します。";
                    public const string Error04 = "「図面の初期値」から読み込み中にエラーが発生しました。";
                    public const string Error05 = "「図面の初期値」に保存中にエラーが発生しました。";
                    /// <summary>
                    /// Text13 and Text14 use the full-width digits ２ and ３ and an arrow to show the
                    /// two conversion directions.
                    /// </summary>
                    public const string Text13 = "２管式→３管式";
                    public const string Text14 = "３管式→２管式";
                }
                #endregion

                #region 配管の摩擦損失線図から冷媒サイズの設定を作成
                /// <summary>
                /// Holds texts for creating a refrigerant size setting from the pipe friction
                /// chart. Text01 and Text03 hold the same word for the gas pipe, one for the
                /// context and one for the dialog, as separate constants.
                /// </summary>
                public class RefrigerantSizeSettingAdd {
                    //コンテキスト
                    public const string Text01 = "ガス管";
                    public const string Text02 = "液管";

                    //ダイアログ
                    public const string Text03 = "ガス管";
                    public const string Text04 = "高低圧ガス管";
                    public const string Text05 = "サイズ";

                    //ワーニング
                    public const string Warning01 = "サイズに0を指定できません。";
                    /// <summary>
                    /// Warning01 rejects a size of zero and Warning02 rejects a size already in the
                    /// list. The texts state these rules, but no check is made here.
                    /// </summary>
                    public const string Warning02 = "同じサイズがあります。";
                }
                #endregion
                #endregion

                #region 設定:サイズ関連
                /// <summary>
                /// Holds the size annotation options: the caption, the unset and separator values,
                /// the decimal place choices, the discipline names, and the prefixes and signs used
                /// to build size text.
                /// </summary>
                public class OptionSize {
                    public const string Text01 = "サイズ記入";
                    public const string Text02 = "未設定";
                    /// <summary>
                    /// This is a single ideographic comma, used as a separator between listed
                    /// items. It is not a sentence, so it must not be given extra surrounding text.
                    /// </summary>
                    public const string Text03 = "、";
                    public const string Text04 = "サイズ(書式付き)";
                    public const string Text05 = "サイズ";
                    /// <summary>
                    /// Text06 to Text10 read in order as whole number, then one, two, three and
                    /// four decimal places.
                    /// </summary>
                    public const string Text06 = "整数";
                    public const string Text07 = "小数一位";
                    public const string Text08 = "小数二位";
                    public const string Text09 = "小数三位";
                    public const string Text10 = "小数四位";
                    /// <summary>
                    /// Text12 to Text17 name the disciplines piping, duct, electric, equipment,
                    /// sleeve and building.
                    /// </summary>
                    public const string Text12 = "配管";
                    public const string Text13 = "ダクト";
                    public const string Text14 = "電気";
                    public const string Text15 = "機器器具";
                    public const string Text16 = "スリーブ";
                    public const string Text17 = "建築";
                    /// <summary>
                    /// This is a prefix that is combined with a size value. Text19 carries the
                    /// trailing "×" used for a two-part size, while Text20 is for a single
                    /// diameter.
                    /// </summary>
                    public const string Text19 = "φ×";
                    /// <summary>
                    /// Text20 holds the same φ as SetSize.Text07, kept as a separate constant.
                    /// </summary>
                    public const string Text20 = "φ";
                    public const string Text21 = "材料の略号";
                    public const string Text22 = "略号";
                    /// <summary>
                    /// These pieces are joined with size values. For example, Text23, a width,
                    /// Text24 and a height give "W×" + 300 + "×" + 200 → "W×300×200".
                    /// </summary>
                    public const string Text23 = "W×";
                    public const string Text24 = "×";
                    /// <summary>
                    /// Text25 has the same words as PipingCreate.Text19, and Text26 has the same
                    /// words as Text05 in this class. Each is its own constant.
                    /// </summary>
                    public const string Text25 = "ルート作図の仮表示";
                    public const string Text26 = "サイズ";
                    public const string Text27 = "天端高さ";
                }
                #endregion

                #region 設定:品番切り替え
                #region 品番切り替え一般
                /// <summary>
                /// Holds the part number switching texts: set management captions, the CSV file
                /// filter and header pieces, category captions, and errors for empty fields and for
                /// failed CSV reads and writes.
                /// </summary>
                public class OptionExchangeName {
                    public const string Text01 = "品番切り替え";
                    /// <summary>
                    /// Text02, Text04, Text06 and Text09 caption adding, copying, renaming and
                    /// deleting a set, and Text08 is the delete confirmation question.
                    /// OptionDestination repeats this pattern with its own set name.
                    /// </summary>
                    public const string Text02 = "品番セットの追加";
                    public const string Text03 = "セット名";
                    public const string Text04 = "品番セットの複写";
                    public const string Text06 = "品番セット名の変更";
                    public const string Text08 = "現在の品番セットを削除します。よろしいですか";
                    public const string Text09 = "品番セットの削除";
                    /// <summary>
                    /// This is a file dialog filter in description|pattern form. The parts must
                    /// stay paired.
                    /// </summary>
                    public const string Text10 = "CSVファイル (*.csv)|*.csv";
                    public const string Text12 = "備考";
                    /// <summary>
                    /// These start with a comma because they are appended as extra CSV header
                    /// columns after the existing ones. Removing the comma would merge them into
                    /// the previous column name.
                    /// </summary>
                    public const string Text13 = ",付属品の名称";
                    public const string Text14 = ",付属品の品番";
                    public const string Text15 = "付属品";
                    /// <summary>
                    /// Text16 to Text22 add a bracketed category to the Text01 caption. Their
                    /// categories appear in the same order as OptionExchangeNameSel.Text01 to
                    /// Text07, so keep both lists aligned if one changes.
                    /// </summary>
                    public const string Text16 = "品番切り替え(配管)";
                    public const string Text17 = "品番切り替え(継手)";
                    public const string Text18 = "品番切り替え(弁類)";
                    public const string Text19 = "品番切り替え(さや管)";
                    public const string Text20 = "品番切り替え(さや管部材)";
                    public const string Text21 = "品番切り替え(防火区画処理キット)";
                    public const string Text22 = "品番切り替え(UB貫通キット)";
                    /// <summary>
                    /// The message names the three fields that may not be left empty. It should
                    /// stay in step with the fields actually checked.
                    /// </summary>
                    public const string Error01 = "通称、名称、品番は、文字列を空にすることができません。";
                    /// <summary>
                    /// Error02 holds the same words as Text01 rather than a sentence. Error03 and
                    /// Error04 report a failed CSV read or save.
                    /// </summary>
                    public const string Error02 = "品番切り替え";
                    public const string Error03 = "CSVファイルを読み込むことができませんでした。";
                    public const string Error04 = "CSVの保存に失敗しました。";
                }
                #endregion
                #region 品番切り替え配管・継手選択
                /// <summary>
                /// Holds the captions for choosing the items to switch. Text01 to Text07 are
                /// selection captions, and Text08 to Text15 are group names such as fittings,
                /// valves and pipe protection parts.
                /// </summary>
                public class OptionExchangeNameSel {
                    public const string Text01 = "配管の選択";
                    public const string Text02 = "継手の選択";
                    public const string Text03 = "弁類の選択";
                    public const string Text04 = "さや管の選択";
                    public const string Text05 = "さや管部材の選択";
                    public const string Text06 = "防火区画処理キットの選択";
                    public const string Text07 = "UB貫通キットの選択";
                    public const string Text08 = "継手";
                    public const string Text09 = "弁類";
                    public const string Text10 = "配管材料";
                    public const string Text11 = "配管保護材料";
                    /// <summary>
                    /// Text10 to Text13 match SayaPipeSettingSelFolder.Text04 and Text07 to Text09
                    /// word for word, but they are separate constants.
                    /// </summary>
                    public const string Text12 = "保護管";
                    public const string Text13 = "配管保護継手";
                    public const string Text14 = "防火区画処理キット";
                    public const string Text15 = "UB貫通キット";
                }
                #endregion
                #endregion


                #region 設定:さや管
                /// <summary>
                /// Text01 is the context caption for counting sleeve pipes and is the only text in
                /// this class.
                /// </summary>
                public class OptionSayaPipeSetting {
                    //コンテキスト
                    public const string Text01 = "さや管の計上";
                }
                #endregion

                #region 設定:さや管(フォルダ)
                /// <summary>
                /// SayaPipeSettingSelParts holds the same words under different numbers. For
                /// example, Text01 here equals SayaPipeSettingSelParts.Text03, so the two classes
                /// cannot share index-based code.
                /// </summary>
                public class SayaPipeSettingSelFolder {
                    //一覧
                    public const string Text01 = "配管の選択";
                    //コンテキスト
                    public const string Text02 = "さや管の選択";
                    public const string Text03 = "さや管部材の選択";
                    public const string Text04 = "配管材料";
                    /// <summary>
                    /// Text05 and Text06 name the pipe materials cross-linked polyethylene and
                    /// polybutene.
                    /// </summary>
                    public const string Text05 = "架橋ポリエチレン管";
                    public const string Text06 = "ポリブテン管";
                    public const string Text07 = "配管保護材料";
                    public const string Text08 = "保護管";
                    public const string Text09 = "配管保護継手";
                }
                #endregion

                #region 設定:さや管(部品)
                /// <summary>
                /// The words here match SayaPipeSettingSelFolder, but the numbers are shifted:
                /// Text04 to Text07 here match that class's Text04, Text07, Text08 and Text09, and
                /// Text03 here matches its Text01.
                /// </summary>
                public class SayaPipeSettingSelParts {
                    //一覧
                    public const string Text01 = "さや管の選択";
                    public const string Text02 = "さや管部材の選択";
                    //コンテキスト
                    public const string Text03 = "配管の選択";
                    public const string Text04 = "配管材料";
                    public const string Text05 = "配管保護材料";
                    public const string Text06 = "保護管";
                    public const string Text07 = "配管保護継手";
                }
                #endregion

                #region クイック結合オプション
                /// <summary>
                /// Text02 to Text05 each start with the words of Connect.subSetNameText01 and add
                /// the sprinkler type in brackets. They are full strings, not built from that
                /// constant.
                /// </summary>
                public class OptionConnect {
                    public const string Text01 = "クイック結合";
                    public const string Text02 = "スプリンクラーフレキ(乾式)";
                    public const string Text03 = "スプリンクラーフレキ(湿式)";
                    public const string Text04 = "スプリンクラーフレキ(感知)";
                    public const string Text05 = "スプリンクラーフレキ(泡)";
                }
                #endregion

                #region 設計形高さオプション
                /// <summary>
                /// Holds only the caption for the plan drawing height option.
                /// </summary>
                public class OptionPlanHeight {
                    public const string Text01 = "設計作図";
                }
                #endregion

                #region 行き先
                #region 行き先一般
                /// <summary>
                /// Holds the destination set texts. It follows the add, copy, rename and delete
                /// pattern of OptionExchangeName with its own wording, and adds a Text07 caption
                /// for a new setting.
                /// </summary>
                public class OptionDestination {
                    public const string Text01 = "行き先";
                    public const string Text02 = "行き先セットの追加";
                    public const string Text03 = "セット名";
                    public const string Text04 = "行き先セットの複写";
                    public const string Text05 = "行き先セット名の変更";
                    public const string Text06 = "行き先セットの削除";
                    public const string Text07 = "新規設定";

                    //行き先セットの削除の確認メッセージ
                    public const string Message01 = "現在の行き先セットを削除します。\nよろしいですか？";
                }
                #endregion
                #region 選択行き先-編集ダイアログ
                /// <summary>
                /// Holds the destination edit dialog texts. Error01 rejects invalid input and
                /// Error02 rejects a setting that already exists.
                /// </summary>
                public class DestinationEdit {
                    //ダイアログのタイトル
                    public const string Text01 = "行き先の編集";

                    //エラー
                    public const string Error01 = "不正な入力値が存在します。";
                    public const string Error02 = "既に同じ設定があります。";
                }
                #endregion
                #endregion

                #region ルート分割
                /// <summary>
                /// The prompts read in order: first choose the route to divide, then give the
                /// dividing point.
                /// </summary>
                public class Divide {
                    public const string Operation01 = "分割する配管、ダクト･ケーブルラック等を選択します";
                    public const string Operation02 = "分割位置を指定します";
                }
                #endregion

                #region 単線変換
                /// <summary>
                /// The slash in Operation01 and Text01 is an ordinary character between single line
                /// and double line. The caption uses an ASCII space before the word for conversion.
                /// </summary>
                public class SingleChange {
                    public const string Operation01 = "単線/複線の表現を変更する要素を選択します";
                    public const string Text01 = "単線/複線 変換";
                }
                #endregion

                #region サイズ変更
                /// <summary>
                /// Holds the size definition texts. SetSizeContext repeats Text01 to Text05 with
                /// the same names and words, so an edit to one class should be mirrored in the
                /// other.
                /// </summary>
                public class SetSize {
                    public const string Operation01 = "サイズを定義するダクトを選択します";
                    public const string Operation02 = "サイズを定義する配管を選択します";
                    public const string Text01 = "サイズ";
                    public const string Text02 = "矩形ダクト";
                    public const string Text03 = "スパイラル、フレキシブルダクト";
                    public const string Text04 = "配管";
                    public const string Text05 = "冷媒用銅管";
                    public const string Text06 = "サイズ未定";
                    /// <summary>
                    /// Text07 is the diameter sign, the same character as OptionSize.Text20, and
                    /// Text06 has the same words as AttributeCopy.Text01.
                    /// </summary>
                    public const string Text07 = "φ";
                    public const string PanelText01 = "サイズ";
                    public const string Error01 = "サイズが正しくありません。";
                }
                public class SetSizeContext {
                    public const string Text01 = "サイズ";
                    public const string Text02 = "矩形ダクト";
                    public const string Text03 = "スパイラル、フレキシブルダクト";
                    public const string Text04 = "配管";
                    public const string Text05 = "冷媒用銅管";
                }
                #endregion

                #region 機器番号作図
                /// <summary>
                /// Error01 to Error06 state that zero and negative values are refused for each
                /// dimension they name: diameter, vertical and horizontal diameter, vertical and
                /// horizontal length, and the diameter of the circumscribed circle.
                /// </summary>
                public class MachineNumberCreate {
                    public const string Text01 = "機器番号";
                    public const string Operation01 = "作図位置を指定します";
                    public const string Message01 = "書式を参照する文字を選択します";
                    public const string Error01 = "直径に0以下の数値は指定できません";
                    public const string Error02 = "縦直径に0以下の数値は指定できません";
                    public const string Error03 = "横直径に0以下の数値は指定できません";
                    public const string Error04 = "縦の長さに0以下の数値は指定できません";
                    public const string Error05 = "横の長さに0以下の数値は指定できません";
                    public const string Error06 = "外接円の直径に0以下の数値は指定できません";
                }
                /// <summary>
                /// MachineNumberCreateContext and MachineNumberCreatePanelFormat each hold one
                /// caption, the machine number label and the format label. These are constants
                /// separate from MachineNumberCreate.Text01.
                /// </summary>
                public class MachineNumberCreateContext {
                    public const string Text01 = "機器番号";
                }
                public class MachineNumberCreatePanelFormat {
                    public const string Text01 = "書式";
                }
                #endregion
                #region 非選択形機器番号作図
                /// <summary>
                /// Text02 to Text04 label one, two and three tiers with full-width digits.
                /// MachineNumberLinkedCreateContext repeats Text01 to Text04 under the same names.
                /// </summary>
                public class MachineNumberLinkedCreate {
                    public const string Text01 = "機器番号";
                    public const string Text02 = "１段";
                    public const string Text03 = "２段";
                    public const string Text04 = "３段";
                    /// <summary>
                    /// Operation01 to Operation03 guide the user through choosing equipment,
                    /// placing the number and linking equipment. Operation03 also says that
                    /// clearing the selection removes the link.
                    /// </summary>
                    public const string Operation01 = "機器を選択します。";
                    public const string Operation02 = "機器番号を作図する位置を指定します。";
                    public const string Operation03 = "機器番号にリンクする機器を選択します。選択解除するとリンクから外れます。";
                    public const string Message01 = "書式を参照する文字を選択します";
                }
                public class MachineNumberLinkedCreateContext {
                    public const string Text01 = "機器番号";
                    public const string Text02 = "１段";
                    public const string Text03 = "２段";
                    public const string Text04 = "３段";
                }
                #endregion

                #region 長さ変更
                /// <summary>
                /// Operation01 asks for the pipe or duct, and Operation02 asks for the new length.
                /// The prompt does not name a unit for the length.
                /// </summary>
                public class SetLength {
                    public const string Operation01 = "長さを変更する配管、ダクトを指定します";
                    public const string Operation02 = "長さを入力してください";
                }
                #endregion

                #region 結合
                /// <summary>
                /// The name fields start with a lower-case letter, unlike the other fields here.
                /// subSetNameText01 is the shared start of OptionConnect.Text02 to Text05.
                /// </summary>
                public class Connect {
                    public const string nameText01 = "ケーブルラック";
                    public const string nameText02 = "ケーブルダクト";
                    public const string nameText03 = "レースウェイ";
                    public const string nameText04 = "バスダクト";
                    public const string nameText05 = "薄鋼電線管";
                    public const string nameText06 = "厚鋼電線管";
                    public const string subSetNameText01 = "スプリンクラーフレキ";
                    /// <summary>
                    /// Operation01 writes the count with a full-width ２, while
                    /// RouteConnect.Operation01 uses an ASCII 2 in the same kind of prompt.
                    /// </summary>
                    public const string Operation01 = "結合する要素を２つ選択します";
                    /// <summary>
                    /// Error01 to Error06 give the reasons a join failed: a port offset that is too
                    /// narrow, a general failure, the head height, no usable port, and a use or
                    /// layer that was not found.
                    /// </summary>
                    public const string Error01 = "接続口のズレ幅が狭いため、結合できませんでした";
                    public const string Error02 = "結合できませんでした";
                    public const string Error03 = "現在のヘッド高さでは結合できません";
                    public const string Error04 = "接続可能な接続口を見つけることができませんでした";
                    public const string Error05 = "用途が見つからないため、結合できませんでした";
                    public const string Error06 = "レイヤーが見つからないため、結合できませんでした";
                }
                #endregion

                #region ルート結合
                /// <summary>
                /// Holds the route join texts. Text01 is the join caption, and Operation01 and
                /// Operation02 prompt first for the two routes and then for the join method.
                /// </summary>
                public class RouteConnect {
                    public const string Text01 = "結合";
                    /// <summary>
                    /// This is used as a joining sign between two parts. It is the same character
                    /// as OptionSize.Text24 but kept separately.
                    /// </summary>
                    public const string Text02 = "×";
                    public const string Operation01 = "2本の配管・ダクト･ケーブルラック等を選択してください";
                    public const string Operation02 = "結合方法を選択してください";
                    /// <summary>
                    /// Error02 says that area selection cannot be used for joining, which is
                    /// separate from the general Error01 failure.
                    /// </summary>
                    public const string Error01 = "結合に失敗しました。";
                    public const string Error02 = "結合で範囲選択は使用できません。";
                }
                public class RouteConnectPanel2 {
                    public const string Text01 = "設定";
                }
                #endregion

                #region ルートトリミング
                /// <summary>
                /// Operation01 asks for the route to trim, Operation02 for a coordinate and
                /// Operation03 for a reference line, whose caption is Text01.
                /// </summary>
                public class TrimRouteEdge {
                    public const string Text01 = "基準";
                    public const string Operation01 = "トリミングする配管・ダクト・ケーブルラック等を指定します";
                    public const string Operation02 = "座標を指定します";
                    public const string Operation03 = "基準とする直線を指定します";
                    public const string Error01 = "トリミングできません";
                }
                #endregion

                #region 高さ調整
                public class AdjustHeight {
                    public const string Text01 = "編集方法";
                    /// <summary>
                    /// ToolTipText01 explains how to change the reference position.
                    /// AdjustHeightContext names its up and down tips ToolTipText01 and
                    /// ToolTipText02, one number lower than ToolTipText02 and ToolTipText03 here,
                    /// so the same number does not mean the same text.
                    /// </summary>
                    public const string ToolTipText01 = "高さを変更する基準位置を変更します";
                    /// <summary>
                    /// ComboBoxText01 to ComboBoxText06 are repeated in AdjustHeightContext,
                    /// AdjustHeight2Points and AdjustHeight2PointsContext. If the lists feed combo
                    /// boxes by index, their order must stay the same in every class.
                    /// </summary>
                    public const string ToolTipText02 = "上がる";
                    public const string ToolTipText03 = "下がる";
                    public const string ComboBoxText01 = "自動";
                    public const string ComboBoxText02 = "天端";
                    public const string ComboBoxText03 = "中心";
                    public const string ComboBoxText04 = "下端";
                    public const string ComboBoxText05 = "天端(保温含む)";
                    public const string ComboBoxText06 = "下端(保温含む)";
                    public const string Operation01 = "高さを変更するルートを選択します";
                    public const string Operation02 = "高さを変更する基準位置を選択します";
                }
                public class AdjustHeightContext {
                    public const string ToolTipText01 = "上がる";
                    public const string ToolTipText02 = "下がる";
                    public const string ComboBoxText01 = "自動";
                    public const string ComboBoxText02 = "天端";
                    public const string ComboBoxText03 = "中心";
                    public const string ComboBoxText04 = "下端";
                    public const string ComboBoxText05 = "天端(保温含む)";
                    public const string ComboBoxText06 = "下端(保温含む)";
                }
                #endregion

                #region 高さ調整(2点指定)
                /// <summary>
                /// Operation01 picks the route. Operation02 and Operation03 then ask for the
                /// dividing point and for the point whose height changes.
                /// </summary>
                public class AdjustHeight2Points {
                    public const string Text01 = "編集方法";
                    public const string ComboBoxText01 = "自動";
                    public const string ComboBoxText02 = "天端";
                    public const string ComboBoxText03 = "中心";
                    public const string ComboBoxText04 = "下端";
                    public const string ComboBoxText05 = "天端(保温含む)";
                    public const string ComboBoxText06 = "下端(保温含む)";
                    public const string Operation01 = "ルートを選択します";
                    public const string Operation02 = "分割するルート上の位置を指定します。";
                    public const string Operation03 = "高さを変更するルート上の位置を指定します。";
                }
                public class AdjustHeight2PointsContext {
                    public const string ComboBoxText01 = "自動";
                    public const string ComboBoxText02 = "天端";
                    public const string ComboBoxText03 = "中心";
                    public const string ComboBoxText04 = "下端";
                    public const string ComboBoxText05 = "天端(保温含む)";
                    public const string ComboBoxText06 = "下端(保温含む)";
                }
                #endregion

                #region 属性コピー
                /// <summary>
                /// Text01 has the same words as SetSize.Text06. Operation01 picks the reference
                /// element and Operation02 picks the element whose attributes change.
                /// </summary>
                public class AttributeCopy {
                    public const string Text01 = "サイズ未定";
                    public const string Operation01 = "参照する配管･ダクト･ケーブルラック等を指定します";
                    public const string Operation02 = "属性を変更する配管･ダクト･ケーブルラック等を指定します";
                }
                #endregion

                #region 隠線の省略記号
                #region 省略記号の設定
                /// <summary>
                /// ComboBoxText01 and ComboBoxText02 are the show and hide choices, and Operation03
                /// asks for the hidden range as two points.
                /// </summary>
                public class HideAreaSet {
                    public const string Text01 = "省略記号の設定";
                    public const string ComboBoxText01 = "表示";
                    public const string ComboBoxText02 = "非表示";
                    public const string Operation01 = "配管､ダクト･ケーブルラック等を選択します";
                    public const string Operation02 = "端部を省略記号に変更する配管・ダクト･ケーブルラック等を選択します";
                    public const string Operation03 = "非表示にする範囲を２点で指定します";
                    /// <summary>
                    /// Error01 says that fittings and local duct parts cannot take an abbreviation
                    /// mark.
                    /// </summary>
                    public const string Error01 = "継手やダクト局部には省略記号を作図することができません。";
                }
                #endregion
                #region 省略記号の削除
                public class HideAreaDelete {
                    public const string Operation01 = "範囲の省略を解除する配管・ダクト･ケーブルラック等を選択します";
                }
                #endregion
                #endregion

                #region ダクト継手変更
                /// <summary>
                /// Operation01 is the generic prompt, and Operation02 to Operation23 each name one
                /// joint kind inside the same sentence frame. A wording change to that frame
                /// therefore touches all twenty-two of them.
                /// </summary>
                public class DuctJointChange {
                    public const string Operation01 = "変更する要素を選択します";
                    public const string Operation02 = "変更するS管を選択します";
                    public const string Operation03 = "変更するタイコを選択します";
                    public const string Operation04 = "変更するホッパーを選択します";
                    public const string Operation05 = "変更するエルボを選択します";
                    public const string Operation06 = "変更する消音エルボを選択します";
                    public const string Operation07 = "変更する直付けホッパーを選択します";
                    public const string Operation08 = "変更する割込みを選択します";
                    public const string Operation09 = "変更する二方分岐を選択します";
                    public const string Operation10 = "変更する二方分岐(立上り)を選択します";
                    public const string Operation11 = "変更する三方分岐を選択します";
                    public const string Operation12 = "変更する三方分岐(立上り)を選択します";
                    public const string Operation13 = "変更するドン付けを選択します";
                    public const string Operation14 = "変更するドン付け(角丸ホッパー)を選択します";
                    public const string Operation15 = "変更するカラーを選択します";
                    public const string Operation16 = "変更するベンドラックを選択します";
                    public const string Operation17 = "変更する自在継ぎ金具を選択します";
                    public const string Operation18 = "変更する自在接続金具を選択します";
                    public const string Operation19 = "変更する特殊T形分岐ラックを選択します";
                    public const string Operation20 = "変更するT形分岐ラックを選択します";
                    public const string Operation21 = "変更するX形分岐ラックを選択します";
                    public const string Operation22 = "変更するジャンクションボックスを選択します";
                    public const string Operation23 = "変更するX形分岐を選択します";
                }
                #endregion

                #region 再取得
                /// <summary>
                /// Text01 captions the list of items to refresh, and Error01 asks for at least one
                /// item to be checked.
                /// </summary>
                public class Reset {
                    public const string Text01 = "更新内容";
                    public const string Operation01 = "設定内容を参照して更新する配管・ダクトを指定します";
                    public const string Error01 = "ひとつ以上の更新内容にチェックを入れてください";
                }
                #endregion

                #region 用途記号編集
                /// <summary>
                /// Operation01 to Operation05 cover selecting the single line and adding, moving
                /// and deleting a purpose mark. Operation03 has the same words as
                /// PurposeMarkMove.Operation01 and CoverPipeEdit.Operation02.
                /// </summary>
                public class PurposeMarkEdit {
                    public const string Text01 = "編集方法";
                    public const string ToolTipText01 = "用途記号を削除します";
                    public const string ToolTipText02 = "用途記号を移動します";
                    public const string Operation01 = "単線を選択します。";
                    public const string Operation02 = "用途記号を追加する位置を指定します。";
                    public const string Operation03 = "移動先の位置を指定します。";
                    public const string Operation04 = "移動する用途記号のハンドルをクリックします。";
                    public const string Operation05 = "削除する用途記号のハンドルをクリックします。";
                }
                #endregion

                #region 用途記号移動
                public class PurposeMarkMove {
                    public const string Operation01 = "移動先の位置を指定します。";
                }
                #endregion

                #region ジョイント変更:L字形分岐→T形分岐
                /// <summary>
                /// JointChangeLToT.Operation01 and JointChangeTToL.Operation01 are identical and
                /// also match DuctJointChange.Operation01, yet each is a separate constant.
                /// </summary>
                public class JointChangeLToT {
                    public const string Operation01 = "変更する要素を選択します";
                }
                #endregion
                #region ジョイント変更:T形分岐→L字形分岐
                public class JointChangeTToL {
                    public const string Operation01 = "変更する要素を選択します";
                }
                #endregion

                #region 要素を削除
                public class ChangeTentative {
                    public const string Operation01 = "削除する要素を指定します";
                }
                #endregion

                #region 保温
                public class InsulationWrap {
                    public const string Text01 = "保温";
                    public const string Operation01 = "保温を設定する配管､ダクトを選択します";
                }
                #endregion

                #region 桝番号
                /// <summary>
                /// Text01 to Text04 are the numbering styles: digits, upper-case letters,
                /// lower-case letters and none. They appear under the PanelText01 caption.
                /// </summary>
                public class CellNumber {
                    public const string Text01 = "数字";
                    public const string Text02 = "英大文字";
                    public const string Text03 = "英小文字";
                    public const string Text04 = "なし";
                    public const string PanelText01 = "ナンバリング";
                    public const string Operation01 = "桝番号を設定する桝を選択してください";
                }
                #endregion

                #region 作図規則の値(仮)
                /// <summary>
                /// Text02 reads as "or more", and Message01 rejects a size that is already defined.
                /// </summary>
                public class OptionDrawingPipe {
                    public const string Text01 = "作図規則";
                    public const string Text02 = "それ以上";
                    public const string Text03 = "サイズリスト";
                    public const string Message01 = "そのサイズはすでに定義されています。";
                }
                #endregion
                #region 作図規則の値ダクト(仮)
                /// <summary>
                /// OptionDrawingDuct.Text01 has the same words as OptionDrawingPipe.Text01 but is
                /// kept as a separate constant.
                /// </summary>
                public class OptionDrawingDuct {
                    public const string Text01 = "作図規則";
                }
                #endregion
                #region 定尺オプション
                public class OptionCutLength {
                    public const string Text01 = "定尺";
                }
                #endregion
                #region パッキンオプション
                public class OptionPacking {
                    public const string Text01 = "パッキン";
                }
                #endregion
                #region ケーブルラックの桁表現
                public class ElBeamDispType {
                    public const string Text01 = "表現";
                    public const string Operation01 = "ケーブルラックの桁表現を変更する要素を選択します";
                }
                #endregion

                #region 汎用図形に分割
                public class DivideFacilityToGeneral {
                    public const string Operation01 = "汎用図形に変換する部材を指定します。";
                }
                #endregion

                #region さや管編集
                #region さや菅挿入(配管に)ダイアログ
                /// <summary>
                /// Text01 to Text07 are part names. PanelText01 to PanelText04 caption the four
                /// insertion kinds: partial sleeve pipe, fire compartment kit, sleeve parts and UB
                /// penetration kit.
                /// </summary>
                public class CoverPipeEdit {
                    public const string Text01 = "さや管";
                    public const string Text02 = "シーリングキャップ";
                    public const string Text03 = "防火区画処理キット";
                    public const string Text04 = "UB貫通キット";
                    public const string Text05 = "配管保護材料";
                    public const string Text06 = "保護管";
                    public const string Text07 = "配管保護継手";
                    public const string PanelText01 = "部分さや管挿入";
                    public const string PanelText02 = "防火区画処理キット挿入";
                    public const string PanelText03 = "さや管部材挿入";
                    public const string PanelText04 = "UB貫通キット挿入";
                    /// <summary>
                    /// Operation01 and Operation02 are plain prompts without placeholders, so they
                    /// are shown as they stand.
                    /// </summary>
                    public const string Operation01 = "配管を選択します。";
                    public const string Operation02 = "移動先の位置を指定します。";
                    /// <summary>
                    /// Each OperationFormat takes the name of the part being edited as {0}, for
                    /// example one of Text01 to Text07. The name is placed inside a fixed sentence.
                    /// </summary>
                    public const string OperationFormat01 = "{0}を追加する位置を指定します。";
                    public const string OperationFormat02 = "移動する{0}のハンドルをクリックします。";
                    public const string OperationFormat03 = "変更する{0}のハンドルをクリックします。";
                    public const string OperationFormat04 = "削除する{0}のハンドルをクリックします。";
                    /// <summary>
                    /// Format01 to Format03 also take one part name each and form the tool tip or
                    /// action label for delete, move and change.
                    /// </summary>
                    public const string Format01 = "{0}を削除します";
                    public const string Format02 = "{0}を移動します";
                    public const string Format03 = "{0}を変更します";
                }
                #endregion
                #endregion

                #region プロパティ 
                public class OptionPartsSubSetProperty {
                    // リボン上に表示されているパネル名
                    public const string Text01 = "材料のプロパティ";
                    //作図規則
                    public const string Text02 = @"\配管材料";
                    public const string Text03 = @"\継手";
                    public const string Text04 = @"\ダクト材料";
                    public const string Text06 = "ネック";
                }
                #endregion

                #region 行き先(フリー)
                /// <summary>
                /// PanelText01 is the destination panel caption. Error01 appears when no
                /// destination is set, and Operation01 asks for the pipe whose end is raised.
                /// </summary>
                public class RouteEdgeStartUp {
                    public const string PanelText01 = "行き先";
                    /// <summary>
                    /// The message points the user to a settings menu path. The bracketed names
                    /// must match the actual menu captions for the guidance to be correct.
                    /// </summary>
                    public const string Error01 = "行き先設定がありません。端部の立ち上げコマンドを使用するには､[設定]-[ポリ管]-[行き先]に情報を追加してください。";
                    public const string Operation01 = "端部を立ち上げる配管を選択します";
                }
                #endregion

                #region 入れ寸
                /// <summary>
                /// PanelText01 captions the set dimension panel, and Operation01 and Operation02
                /// ask for the pipe on which to set or clear it.
                /// </summary>
                public class SetFakedLength {
                    public const string PanelText01 = "入れ寸";
                    public const string Operation01 = "入れ寸を設定する、配管を指定します。";
                    public const string Operation02 = "入れ寸を解除する、配管を指定します。";
                }
                #endregion
            }
        }
    }
}
