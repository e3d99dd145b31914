namespace ValleLia.Commands.General
{
    /// <summary>
    /// ValleLia Commands.General Language
    /// </summary>
    public class LanguageText
    {
        #region Sample

        /// <summary>
        /// サンプル言語のテキストクラス
        /// </summary>
        public class Sample
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 空文字は設定できません/
            /// </summary>
            public const string Message01 = "空文字は設定できません/";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 網掛けの編集

        /// <summary>
        /// ハッチング編集のテキストクラス
        /// </summary>
        public class HatchEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 編集方法
            /// </summary>
            public const string PanelText01 = "編集方法";

            /// <summary>
            /// 文字列 = 作図方法
            /// </summary>
            public const string PanelText02 = "作図方法";

            /// <summary>
            /// 文字列 = 指定方法
            /// </summary>
            public const string PanelText03 = "指定方法";

            /// <summary>
            /// 文字列 = 辺の移動
            /// </summary>
            public const string ContextPanelText01 = "辺の移動";

            /// <summary>
            /// 文字列 = 辺の分割
            /// </summary>
            public const string ContextPanelText02 = "辺の分割";

            /// <summary>
            /// 文字列 = 頂点の追加
            /// </summary>
            public const string ContextPanelText03 = "頂点の追加";

            /// <summary>
            /// 文字列 = 頂点の移動
            /// </summary>
            public const string ContextPanelText04 = "頂点の移動";

            /// <summary>
            /// 文字列 = 頂点の削除
            /// </summary>
            public const string ContextPanelText05 = "頂点の削除";

            /// <summary>
            /// 文字列 = 曲線の編集
            /// </summary>
            public const string ContextPanelText06 = "曲線の編集";

            /// <summary>
            /// 文字列 = 移動する辺を指定します
            /// </summary>
            public const string Operation01 = "移動する辺を指定します";

            /// <summary>
            /// 文字列 = 分割する辺を指定します
            /// </summary>
            public const string Operation02 = "分割する辺を指定します";

            /// <summary>
            /// 文字列 = 頂点を追加する辺を指定します
            /// </summary>
            public const string Operation03 = "頂点を追加する辺を指定します";

            /// <summary>
            /// 文字列 = 移動する頂点を指定します
            /// </summary>
            public const string Operation04 = "移動する頂点を指定します";

            /// <summary>
            /// 文字列 = 削除する頂点を指定します
            /// </summary>
            public const string Operation05 = "削除する頂点を指定します";

            /// <summary>
            /// 文字列 = 円弧と角を切り替える頂点を指定します
            /// </summary>
            public const string Operation06 = "円弧と角を切り替える頂点を指定します";

            /// <summary>
            /// 文字列 = 移動先を指定します
            /// </summary>
            public const string Operation07 = "移動先を指定します";

            /// <summary>
            /// 文字列 = 分割する位置を指定して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation08 = "分割する位置を指定して、右クリックの「確定(Enter)」を選択します。";

            /// <summary>
            /// 文字列 = 追加する位置を指定して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation09 = "追加する位置を指定して、右クリックの「確定(Enter)」を選択します。";

            /// <summary>
            /// 文字列 = 追加する線または、領域が閉じられていないポリラインを選択します
            /// </summary>
            public const string Operation10 = "追加する線または、領域が閉じられていないポリラインを選択します";

            /// <summary>
            /// 文字列 = 辺を移動します
            /// </summary>
            public const string ToolTipText01 = "辺を移動します";

            /// <summary>
            /// 文字列 = 辺を分割します
            /// </summary>
            public const string ToolTipText02 = "辺を分割します";

            /// <summary>
            /// 文字列 = 頂点を追加します
            /// </summary>
            public const string ToolTipText03 = "頂点を追加します";

            /// <summary>
            /// 文字列 = 頂点を移動します
            /// </summary>
            public const string ToolTipText04 = "頂点を移動します";

            /// <summary>
            /// 文字列 = 頂点を削除します
            /// </summary>
            public const string ToolTipText05 = "頂点を削除します";

            /// <summary>
            /// 文字列 = 頂点を円弧にします
            /// </summary>
            public const string ToolTipText06 = "頂点を円弧にします";

            /// <summary>
            /// 文字列 = 頂点を角にします
            /// </summary>
            public const string ToolTipText07 = "頂点を角にします";

            /// <summary>
            /// 文字列 = 曲がりの半径を変更します
            /// </summary>
            public const string ToolTipText08 = "曲がりの半径を変更します";

            /// <summary>
            /// 文字列 = 網掛けの頂点数を３点より少なくすることはできません
            /// </summary>
            public const string Message01 = "網掛けの頂点数を３点より少なくすることはできません";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region ハッチングパターン編集クラス

        /// <summary>
        /// ハッチングパターン編集クラスのテキストクラス
        /// </summary>
        public class HatchPatternEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 作図方法
            /// </summary>
            public const string PanelText01 = "作図方法";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 網掛けの作成

        /// <summary>
        /// タイル作成のテキストクラス
        /// </summary>
        public class TileCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 線が多すぎるため網掛けを表現できません。枠線のみが表示されます。\n表示するためには網掛けの間隔を広くするか、領域を分割してください。
            /// </summary>
            public const string Error01 = "線が多すぎるため網掛けを表現できません。枠線のみが表示されます。\n表示するためには網掛けの間隔を広くするか、領域を分割してください。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region スペースの作図

        /// <summary>
        /// ３D図形作成クラスのテキストクラス
        /// </summary>
        public class Figure3DCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 直方体
            /// </summary>
            public const string Text01 = "直方体";

            /// <summary>
            /// 文字列 = 面取り角柱
            /// </summary>
            public const string Text02 = "面取り角柱";

            /// <summary>
            /// 文字列 = 台形体
            /// </summary>
            public const string Text03 = "台形体";

            /// <summary>
            /// 文字列 = 曲折体
            /// </summary>
            public const string Text04 = "曲折体";

            /// <summary>
            /// 文字列 = 任意曲折体\n[内側]角 [外側]角
            /// </summary>
            public const string Text05 = "任意曲折体\n[内側]角 [外側]角";

            /// <summary>
            /// 文字列 = 任意曲折体\n[内側]Ｒ [外側]Ｒ
            /// </summary>
            public const string Text06 = "任意曲折体\n[内側]Ｒ [外側]Ｒ";

            /// <summary>
            /// 文字列 = 任意曲折体\n[内側]直 [外側]直
            /// </summary>
            public const string Text07 = "任意曲折体\n[内側]直 [外側]直";

            /// <summary>
            /// 文字列 = 任意曲折体\n[内側]直 [外側]角
            /// </summary>
            public const string Text08 = "任意曲折体\n[内側]直 [外側]角";

            /// <summary>
            /// 文字列 = 任意曲折体\n[内側]直 [外側]Ｒ
            /// </summary>
            public const string Text09 = "任意曲折体\n[内側]直 [外側]Ｒ";

            /// <summary>
            /// 文字列 = 任意曲折体\n[内側]角 [外側]Ｒ
            /// </summary>
            public const string Text10 = "任意曲折体\n[内側]角 [外側]Ｒ";

            /// <summary>
            /// 文字列 = 任意曲折体\n[内側]Ｒ [外側]角
            /// </summary>
            public const string Text11 = "任意曲折体\n[内側]Ｒ [外側]角";

            /// <summary>
            /// 文字列 = 三角柱
            /// </summary>
            public const string Text12 = "三角柱";

            /// <summary>
            /// 文字列 = 正三角柱
            /// </summary>
            public const string Text13 = "正三角柱";

            /// <summary>
            /// 文字列 = 正六角柱
            /// </summary>
            public const string Text14 = "正六角柱";

            /// <summary>
            /// 文字列 = 正多角形柱
            /// </summary>
            public const string Text15 = "正多角形柱";

            /// <summary>
            /// 文字列 = 多角形柱
            /// </summary>
            public const string Text16 = "多角形柱";

            /// <summary>
            /// 文字列 = 角丸体
            /// </summary>
            public const string Text17 = "角丸体";

            /// <summary>
            /// 文字列 = 円柱
            /// </summary>
            public const string Text18 = "円柱";

            /// <summary>
            /// 文字列 = 台形円柱
            /// </summary>
            public const string Text19 = "台形円柱";

            /// <summary>
            /// 文字列 = 樽形円柱
            /// </summary>
            public const string Text20 = "樽形円柱";

            /// <summary>
            /// 文字列 = 膨形円柱
            /// </summary>
            public const string Text21 = "膨形円柱";

            /// <summary>
            /// 文字列 = ペン先円柱
            /// </summary>
            public const string Text22 = "ペン先円柱";

            /// <summary>
            /// 文字列 = 楕円柱
            /// </summary>
            public const string Text23 = "楕円柱";

            /// <summary>
            /// 文字列 = 半円柱
            /// </summary>
            public const string Text24 = "半円柱";

            /// <summary>
            /// 文字列 = 曲折円柱
            /// </summary>
            public const string Text25 = "曲折円柱";

            /// <summary>
            /// 文字列 = 任意曲折円柱\n[内側]角 [外側]角
            /// </summary>
            public const string Text26 = "任意曲折円柱\n[内側]角 [外側]角";

            /// <summary>
            /// 文字列 = 任意曲折円柱\n[内側]Ｒ [外側]Ｒ
            /// </summary>
            public const string Text27 = "任意曲折円柱\n[内側]Ｒ [外側]Ｒ";

            /// <summary>
            /// 文字列 = 任意曲折円柱\n[内側]直 [外側]直
            /// </summary>
            public const string Text28 = "任意曲折円柱\n[内側]直 [外側]直";

            /// <summary>
            /// 文字列 = 任意曲折円柱\n[内側]直 [外側]角
            /// </summary>
            public const string Text29 = "任意曲折円柱\n[内側]直 [外側]角";

            /// <summary>
            /// 文字列 = 任意曲折円柱\n[内側]直 [外側]Ｒ
            /// </summary>
            public const string Text30 = "任意曲折円柱\n[内側]直 [外側]Ｒ";

            /// <summary>
            /// 文字列 = 任意曲折円柱\n[内側]角 [外側]Ｒ
            /// </summary>
            public const string Text31 = "任意曲折円柱\n[内側]角 [外側]Ｒ";

            /// <summary>
            /// 文字列 = 任意曲折円柱\n[内側]Ｒ [外側]角
            /// </summary>
            public const string Text32 = "任意曲折円柱\n[内側]Ｒ [外側]角";

            /// <summary>
            /// 文字列 = 球
            /// </summary>
            public const string Text33 = "球";

            /// <summary>
            /// 文字列 = レンズ
            /// </summary>
            public const string Text34 = "レンズ";

            /// <summary>
            /// 文字列 = 半楕円体
            /// </summary>
            public const string Text35 = "半楕円体";

            /// <summary>
            /// 文字列 = 画面上にある水色の四角点は図形の配置基準点です。画面上の円点をクリックする事で配置基準点を変更できます。
            /// </summary>
            public const string Text36 = "画面上にある水色の四角点は図形の配置基準点です。画面上の円点をクリックする事で配置基準点を変更できます。";

            /// <summary>
            /// 文字列 = 画面上にある水色の四角点は図形の配置基準点です。
            /// </summary>
            public const string Text37 = "画面上にある水色の四角点は図形の配置基準点です。";

            /// <summary>
            /// 文字列 = 図形の変更
            /// </summary>
            public const string Text38 = "図形の変更";

            /// <summary>
            /// 文字列 = 基準点の変更
            /// </summary>
            public const string Text39 = "基準点の変更";

            /// <summary>
            /// 文字列 = 基準点のリセット
            /// </summary>
            public const string Text40 = "基準点のリセット";

            /// <summary>
            /// 文字列 = 対角にあたる､もう一方の頂点を指定します
            /// </summary>
            public const string Operation01 = "対角にあたる､もう一方の頂点を指定します";

            /// <summary>
            /// 文字列 = 矩形(直方体の下面)の頂点を指定します
            /// </summary>
            public const string Operation02 = "矩形(直方体の下面)の頂点を指定します";

            /// <summary>
            /// 文字列 = 矩形(直方体の下面)の中心点を指定します
            /// </summary>
            public const string Operation03 = "矩形(直方体の下面)の中心点を指定します";

            /// <summary>
            /// 文字列 = 直方体を配置する位置を指定します
            /// </summary>
            public const string Operation04 = "直方体を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 台形体を配置する位置を指定します
            /// </summary>
            public const string Operation05 = "台形体を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 折れ曲がった立方体を配置する位置を指定します
            /// </summary>
            public const string Operation06 = "折れ曲がった立方体を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 任意曲折体を配置する位置を指定します
            /// </summary>
            public const string Operation07 = "任意曲折体を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 三角形(三角柱の下面)の頂点を３ヶ所､指定します
            /// </summary>
            public const string Operation08 = "三角形(三角柱の下面)の頂点を３ヶ所､指定します";

            /// <summary>
            /// 文字列 = 三角形を配置する位置を指定します
            /// </summary>
            public const string Operation09 = "三角形を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 正多角形柱の下面の頂点を指定します
            /// </summary>
            public const string Operation10 = "正多角形柱の下面の頂点を指定します";

            /// <summary>
            /// 文字列 = 正多角形柱の下面の中心点を指定します
            /// </summary>
            public const string Operation11 = "正多角形柱の下面の中心点を指定します";

            /// <summary>
            /// 文字列 = 正多角形柱を配置する位置を指定します
            /// </summary>
            public const string Operation12 = "正多角形柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 正多角形柱の下面の辺の位置を指定します
            /// </summary>
            public const string Operation13 = "正多角形柱の下面の辺の位置を指定します";

            /// <summary>
            /// 文字列 = 多角形柱の頂点の位置を指定します
            /// </summary>
            public const string Operation14 = "多角形柱の頂点の位置を指定します";

            /// <summary>
            /// 文字列 = 角丸体を配置する位置を指定します
            /// </summary>
            public const string Operation15 = "角丸体を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 円周上の位置を指定します
            /// </summary>
            public const string Operation16 = "円周上の位置を指定します";

            /// <summary>
            /// 文字列 = 円(円柱の下面)の中心点を指定します
            /// </summary>
            public const string Operation17 = "円(円柱の下面)の中心点を指定します";

            /// <summary>
            /// 文字列 = 円柱を配置する位置を指定します
            /// </summary>
            public const string Operation18 = "円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 円周上(円柱の下面)の位置を２ヶ所､指定します。もう一方の位置を指定します
            /// </summary>
            public const string Operation19 = "円周上(円柱の下面)の位置を２ヶ所､指定します。もう一方の位置を指定します";

            /// <summary>
            /// 文字列 = 円周上(円柱の下面)の位置を２ヶ所､指定します。最初の位置を指定します
            /// </summary>
            public const string Operation20 = "円周上(円柱の下面)の位置を２ヶ所､指定します。最初の位置を指定します";

            /// <summary>
            /// 文字列 = 下面の中心点を指定します
            /// </summary>
            public const string Operation21 = "下面の中心点を指定します";

            /// <summary>
            /// 文字列 = 上面の中心点を指定します
            /// </summary>
            public const string Operation22 = "上面の中心点を指定します";

            /// <summary>
            /// 文字列 = 樽形円柱を配置する位置を指定します
            /// </summary>
            public const string Operation23 = "樽形円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 膨形円柱を配置する位置を指定します
            /// </summary>
            public const string Operation24 = "膨形円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = ペン先円柱を配置する位置を指定します
            /// </summary>
            public const string Operation25 = "ペン先円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 楕円の円周上の位置を指定します。これは横半径になります
            /// </summary>
            public const string Operation26 = "楕円の円周上の位置を指定します。これは横半径になります";

            /// <summary>
            /// 文字列 = 90ﾟ直交する方向で､楕円の円周上の位置をもう１ヶ所､指定します。これは縦半径になります
            /// </summary>
            public const string Operation27 = "90ﾟ直交する方向で､楕円の円周上の位置をもう１ヶ所､指定します。これは縦半径になります";

            /// <summary>
            /// 文字列 = 楕円の中心点を指定します
            /// </summary>
            public const string Operation28 = "楕円の中心点を指定します";

            /// <summary>
            /// 文字列 = 楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します
            /// </summary>
            public const string Operation29 = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";

            /// <summary>
            /// 文字列 = 楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します
            /// </summary>
            public const string Operation30 = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";

            /// <summary>
            /// 文字列 = 楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します
            /// </summary>
            public const string Operation31 = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";

            /// <summary>
            /// 文字列 = 楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します
            /// </summary>
            public const string Operation32 = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";

            /// <summary>
            /// 文字列 = 折れ曲がった円柱を配置する位置を指定します
            /// </summary>
            public const string Operation33 = "折れ曲がった円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 任意曲折円柱を配置する位置を指定します
            /// </summary>
            public const string Operation34 = "任意曲折円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 半円柱の下面の頂点を指定します
            /// </summary>
            public const string Operation35 = "半円柱の下面の頂点を指定します";

            /// <summary>
            /// 文字列 = 半円柱の下面の中心点を指定します
            /// </summary>
            public const string Operation36 = "半円柱の下面の中心点を指定します";

            /// <summary>
            /// 文字列 = 半円柱を配置する位置を指定します
            /// </summary>
            public const string Operation37 = "半円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 球の中心点を指定します
            /// </summary>
            public const string Operation38 = "球の中心点を指定します";

            /// <summary>
            /// 文字列 = 球の円周上の位置を指定します
            /// </summary>
            public const string Operation39 = "球の円周上の位置を指定します";

            /// <summary>
            /// 文字列 = 球を配置する位置を指定します
            /// </summary>
            public const string Operation40 = "球を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 球の円周上の位置を２ヶ所､指定します。最初の位置を指定します
            /// </summary>
            public const string Operation41 = "球の円周上の位置を２ヶ所､指定します。最初の位置を指定します";

            /// <summary>
            /// 文字列 = 球の円周上の位置を２ヶ所､指定します。もう一方の位置を指定します
            /// </summary>
            public const string Operation42 = "球の円周上の位置を２ヶ所､指定します。もう一方の位置を指定します";

            /// <summary>
            /// 文字列 = レンズ形を配置する位置を指定します
            /// </summary>
            public const string Operation43 = "レンズ形を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 半楕円体を配置する位置を指定します
            /// </summary>
            public const string Operation44 = "半楕円体を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 台形円柱を配置する位置を指定します
            /// </summary>
            public const string Operation45 = "台形円柱を配置する位置を指定します";

            /// <summary>
            /// 文字列 = 直方体の四辺になる位置を４ヶ所､指定します。１点目は､直方体を描き出す位置を指定します。
            /// </summary>
            public const string Operation46 = "直方体の四辺になる位置を４ヶ所､指定します。１点目は､直方体を描き出す位置を指定します。";

            /// <summary>
            /// 文字列 = ２点目は､横のサイズを指定します
            /// </summary>
            public const string Operation47 = "２点目は､横のサイズを指定します";

            /// <summary>
            /// 文字列 = ３点目は､縦のサイズを指定します
            /// </summary>
            public const string Operation48 = "３点目は､縦のサイズを指定します";

            /// <summary>
            /// 文字列 = ４点目で､縦のサイズを決定します。(この描き方は１､２点目で縦のサイズを､３､４点目で横のサイズを指定してもかまいません)
            /// </summary>
            public const string Operation49 = "４点目で､縦のサイズを決定します。(この描き方は１､２点目で縦のサイズを､３､４点目で横のサイズを指定してもかまいません)";

            /// <summary>
            /// 文字列 = 球の向きを指定します
            /// </summary>
            public const string Operation50 = "球の向きを指定します";

            /// <summary>
            /// 文字列 = 通過する２点を指定します
            /// </summary>
            public const string Operation51 = "通過する２点を指定します";

            /// <summary>
            /// 文字列 = 要素の線を選択して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation52 = "要素の線を選択して、右クリックの「確定(Enter)」を選択します。";

            /// <summary>
            /// 文字列 = 不正な入力値が存在します。
            /// </summary>
            public const string Error01 = "不正な入力値が存在します。";

            /// <summary>
            /// 文字列 = ２点の距離が直径を超えています
            /// </summary>
            public const string Error02 = "２点の距離が直径を超えています";

            /// <summary>
            /// 文字列 = 作図方法
            /// </summary>
            public const string PanelText01 = "作図方法";

            /// <summary>
            /// 文字列 = 座標指定
            /// </summary>
            public const string ContextPanelText01 = "座標指定";

            /// <summary>
            /// 文字列 = 要素選択
            /// </summary>
            public const string ContextPanelText02 = "要素選択";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 図形を読込

        /// <summary>
        /// ３D図形読込のテキストクラス
        /// </summary>
        public class Figure3DImport
        {
            #region フィールド


            /// <summary>
            /// 文字列 = Rebro3D汎用図形専用ファイル
            /// </summary>
            public const string Filter01 = "Rebro3D汎用図形専用ファイル";

            /// <summary>
            /// 文字列 = 3D図形データの読み込み中にエラーが発生しました。({0})
            /// </summary>
            public const string Error01 = "3D図形データの読み込み中にエラーが発生しました。({0})";

            /// <summary>
            /// 文字列 = Zベクトルは単位ベクトルを設定してください。
            /// </summary>
            public const string Error02 = "Zベクトルは単位ベクトルを設定してください。";

            /// <summary>
            /// 文字列 = Xベクトルは単位ベクトルを設定してください。
            /// </summary>
            public const string Error03 = "Xベクトルは単位ベクトルを設定してください。";

            /// <summary>
            /// 文字列 = 非表示のレイヤーに作図しました。
            /// </summary>
            public const string Error04 = "非表示のレイヤーに作図しました。";

            /// <summary>
            /// 文字列 = 読み込み可能な種類が指定されていません。
            /// </summary>
            public const string Error05 = "読み込み可能な種類が指定されていません。";

            /// <summary>
            /// 文字列 = XベクトルとZベクトルは直交する値を設定してください。
            /// </summary>
            public const string Error06 = "XベクトルとZベクトルは直交する値を設定してください。";

            /// <summary>
            /// 文字列 = {0}件の3D図形を読み込みました。
            /// </summary>
            public const string Format01 = "{0}件の3D図形を読み込みました。";

            /// <summary>
            /// 文字列 = {0}件の3D図形の読み込みをスキップしました。
            /// </summary>
            public const string Format02 = "{0}件の3D図形の読み込みをスキップしました。";

            /// <summary>
            /// 文字列 = 図形
            /// </summary>
            public const string LayerName01 = "図形";

            /// <summary>
            /// 文字列 = 汎用
            /// </summary>
            public const string LayerGroup01 = "汎用";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 多角形柱を編集クラスのテキストクラス

        /// <summary>
        /// 多角形柱を編集クラスのテキストクラス
        /// </summary>
        public class PolyfaceSolidEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 編集方法
            /// </summary>
            public const string PanelText01 = "編集方法";

            /// <summary>
            /// 文字列 = 辺の移動
            /// </summary>
            public const string Text01 = "辺の移動";

            /// <summary>
            /// 文字列 = 頂点の移動
            /// </summary>
            public const string Text02 = "頂点の移動";

            /// <summary>
            /// 文字列 = 頂点の追加
            /// </summary>
            public const string Text03 = "頂点の追加";

            /// <summary>
            /// 文字列 = 頂点の削除
            /// </summary>
            public const string Text04 = "頂点の削除";

            /// <summary>
            /// 文字列 = 分割
            /// </summary>
            public const string Text05 = "分割";

            /// <summary>
            /// 文字列 = 結合
            /// </summary>
            public const string Text06 = "結合";

            /// <summary>
            /// 文字列 = 円弧の切替
            /// </summary>
            public const string Text07 = "円弧の切替";

            /// <summary>
            /// 文字列 = 辺を移動します。
            /// </summary>
            public const string ToolTipText01 = "辺を移動します。";

            /// <summary>
            /// 文字列 = 頂点を移動します。
            /// </summary>
            public const string ToolTipText02 = "頂点を移動します。";

            /// <summary>
            /// 文字列 = 頂点を追加します。
            /// </summary>
            public const string ToolTipText03 = "頂点を追加します。";

            /// <summary>
            /// 文字列 = 頂点を削除します。
            /// </summary>
            public const string ToolTipText04 = "頂点を削除します。";

            /// <summary>
            /// 文字列 = 頂点を分割します。
            /// </summary>
            public const string ToolTipText05 = "頂点を分割します。";

            /// <summary>
            /// 文字列 = 直線を円弧に切り替えます。
            /// </summary>
            public const string ToolTipText06 = "直線を円弧に切り替えます。";

            /// <summary>
            /// 文字列 = 円弧を直線に切り替えます。
            /// </summary>
            public const string ToolTipText07 = "円弧を直線に切り替えます。";

            /// <summary>
            /// 文字列 = 変更先の位置を指定します
            /// </summary>
            public const string Operation01 = "変更先の位置を指定します";

            /// <summary>
            /// 文字列 = 移動する辺を指定します
            /// </summary>
            public const string Operation02 = "移動する辺を指定します";

            /// <summary>
            /// 文字列 = 移動する位置を指定します
            /// </summary>
            public const string Operation03 = "移動する位置を指定します";

            /// <summary>
            /// 文字列 = 移動する頂点をクリックもしくは矩形範囲で指定します
            /// </summary>
            public const string Operation04 = "移動する頂点をクリックもしくは矩形範囲で指定します";

            /// <summary>
            /// 文字列 = 通過する位置を指定します
            /// </summary>
            public const string Operation05 = "通過する位置を指定します";

            /// <summary>
            /// 文字列 = 追加する頂点を指定します
            /// </summary>
            public const string Operation06 = "追加する頂点を指定します";

            /// <summary>
            /// 文字列 = 削除する頂点をクリックもしくは矩形範囲で指定します
            /// </summary>
            public const string Operation07 = "削除する頂点をクリックもしくは矩形範囲で指定します";

            /// <summary>
            /// 文字列 = 分割する２点の頂点を指定します
            /// </summary>
            public const string Operation08 = "分割する２点の頂点を指定します";

            /// <summary>
            /// 文字列 = 分割する頂点を指定します
            /// </summary>
            public const string Operation09 = "分割する頂点を指定します";

            /// <summary>
            /// 文字列 = 結合する多角形柱を選択します
            /// </summary>
            public const string Operation10 = "結合する多角形柱を選択します";

            /// <summary>
            /// 文字列 = 直線または円弧に切り替える辺を指定します
            /// </summary>
            public const string Operation11 = "直線または円弧に切り替える辺を指定します";

            /// <summary>
            /// 文字列 = 多角形柱の形状を維持できなくなるため、削除することはできません。
            /// </summary>
            public const string Error01 = "多角形柱の形状を維持できなくなるため、削除することはできません。";

            /// <summary>
            /// 文字列 = 1点目と隣接する点で分割することはできません。
            /// </summary>
            public const string Error02 = "1点目と隣接する点で分割することはできません。";

            /// <summary>
            /// 文字列 = 多角形柱の形状を維持できなくなるため、分割することはできません。
            /// </summary>
            public const string Error03 = "多角形柱の形状を維持できなくなるため、分割することはできません。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 開口編集

        /// <summary>
        /// 開口編集クラスのテキストクラス
        /// </summary>
        public class OpeningEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = くり抜きの作図
            /// </summary>
            public const string Text01 = "くり抜きの作図";

            /// <summary>
            /// 文字列 = くり抜きの移動
            /// </summary>
            public const string Text02 = "くり抜きの移動";

            /// <summary>
            /// 文字列 = くり抜きの削除
            /// </summary>
            public const string Text03 = "くり抜きの削除";

            /// <summary>
            /// 文字列 = 編集方法
            /// </summary>
            public const string PanelText01 = "編集方法";

            /// <summary>
            /// 文字列 = 多角形柱
            /// </summary>
            public const string entityTypeNameText01 = "多角形柱";

            /// <summary>
            /// 文字列 = くり抜きのサイズを変更します。
            /// </summary>
            public const string ToolTipText01 = "くり抜きのサイズを変更します。";

            /// <summary>
            /// 文字列 = くり抜きを移動します。
            /// </summary>
            public const string ToolTipText02 = "くり抜きを移動します。";

            /// <summary>
            /// 文字列 = くり抜きを削除します。
            /// </summary>
            public const string ToolTipText03 = "くり抜きを削除します。";

            /// <summary>
            /// 文字列 = 移動元となる基準点を変更します。
            /// </summary>
            public const string ToolTipText04 = "移動元となる基準点を変更します。";

            /// <summary>
            /// 文字列 = 対角にあたる､もう一方の頂点を指定します
            /// </summary>
            public const string Operation01 = "対角にあたる､もう一方の頂点を指定します";

            /// <summary>
            /// 文字列 = くり抜きの頂点を指定します
            /// </summary>
            public const string Operation02 = "くり抜きの頂点を指定します";

            /// <summary>
            /// 文字列 = くり抜きを配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります
            /// </summary>
            public const string Operation03 = "くり抜きを配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります";

            /// <summary>
            /// 文字列 = 変更先の位置を指定します
            /// </summary>
            public const string Operation04 = "変更先の位置を指定します";

            /// <summary>
            /// 文字列 = 移動先を指定します
            /// </summary>
            public const string Operation05 = "移動先を指定します";

            /// <summary>
            /// 文字列 = 移動元となる基準点を指定します
            /// </summary>
            public const string Operation06 = "移動元となる基準点を指定します";

            /// <summary>
            /// 文字列 = 移動やサイズ変更をするくり抜きを指定します
            /// </summary>
            public const string Operation07 = "移動やサイズ変更をするくり抜きを指定します";

            /// <summary>
            /// 文字列 = 削除するくり抜きを指定します
            /// </summary>
            public const string Operation08 = "削除するくり抜きを指定します";

            /// <summary>
            /// 文字列 = {0}の範囲外、または{0}を分割する場所にくり抜きを作成する事はできません
            /// </summary>
            public const string Format01 = "{0}の範囲外、または{0}を分割する場所にくり抜きを作成する事はできません";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 角落とし

        /// <summary>
        /// 角落しクラスのテキストクラス
        /// </summary>
        public class TrimmingRadius
        {
            #region フィールド


            /// <summary>
            /// 文字列 = {0}個の直方体をフィレットできませんでした。
            /// </summary>
            public const string Format01 = "{0}個の直方体をフィレットできませんでした。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 移動処理

        /// <summary>
        /// 移動処理の基底クラスのテキストクラス
        /// </summary>
        public class MoveLine
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 変更先の位置を指定します
            /// </summary>
            public const string Operation01 = "変更先の位置を指定します";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 指定の仮線を削除

        /// <summary>
        /// 指定の仮線を削除クラスのテキストクラス
        /// </summary>
        public class DeleteInterimLineOfDesignation
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 削除する仮線を指定します。
            /// </summary>
            public const string Operation01 = "削除する仮線を指定します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 仮線を削除

        /// <summary>
        /// 仮線を削除クラスのテキストクラス
        /// </summary>
        public class DeleteInterimLine
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 仮線を削除します。
            /// </summary>
            public const string Operation01 = "仮線を削除します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region １点指定を分割クラスのテキストクラス

        /// <summary>
        /// １点指定を分割クラスのテキストクラス
        /// </summary>
        public class DivideOnePointPanel
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 基準
            /// </summary>
            public const string Text01 = "基準";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region １点指定分割クラスのテキストクラス

        /// <summary>
        /// １点指定分割クラスのテキストクラス
        /// </summary>
        public class DivideOnePoint
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 分割する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します
            /// </summary>
            public const string Operation01 = "分割する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";

            /// <summary>
            /// 文字列 = 分割する位置を指定します
            /// </summary>
            public const string Operation02 = "分割する位置を指定します";

            /// <summary>
            /// 文字列 = 基準とする直線を選択します。
            /// </summary>
            public const string Operation03 = "基準とする直線を選択します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 画像インポート

        /// <summary>
        /// 画像読込みのテキストクラス
        /// </summary>
        public class ImageCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 貼り付け方法
            /// </summary>
            public const string Text01 = "貼り付け方法";

            /// <summary>
            /// 文字列 = クリップボード
            /// </summary>
            public const string Text02 = "クリップボード";

            /// <summary>
            /// 文字列 = ファイル (*.pdf;*.bmp;*.jpg;*.gif;*.tif;*.png)|*.pdf;*.bmp;*.jpg;*.gif;*.tif;*.png|PDFファイル (*.pdf)|*.pdf|画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)|*.bmp;*.jpg;*.gif;*.tif;*.png
            /// </summary>
            public const string Text03 = "ファイル (*.pdf;*.bmp;*.jpg;*.gif;*.tif;*.png)|*.pdf;*.bmp;*.jpg;*.gif;*.tif;*.png|PDFファイル (*.pdf)|*.pdf|画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)|*.bmp;*.jpg;*.gif;*.tif;*.png";

            /// <summary>
            /// 文字列 = 読み込み
            /// </summary>
            public const string Text04 = "読み込み";

            /// <summary>
            /// 文字列 = PDFファイル (*.pdf)|*.pdf
            /// </summary>
            public const string Text05 = "PDFファイル (*.pdf)|*.pdf";

            /// <summary>
            /// 文字列 = パスワードが正しくありません。Caps Lock がオンでないことを確認した上で、入力し直してください。
            /// </summary>
            public const string Message01 = "パスワードが正しくありません。Caps Lock がオンでないことを確認した上で、入力し直してください。";

            /// <summary>
            /// 文字列 = PDFファイルが開けません。
            /// </summary>
            public const string Message02 = "PDFファイルが開けません。";

            /// <summary>
            /// 文字列 = 対角にあたる､もう一方の頂点を指定します
            /// </summary>
            public const string Operation01 = "対角にあたる､もう一方の頂点を指定します";

            /// <summary>
            /// 文字列 = 矩形の頂点を指定します
            /// </summary>
            public const string Operation02 = "矩形の頂点を指定します";

            /// <summary>
            /// 文字列 = 矩形の中心点を指定します
            /// </summary>
            public const string Operation03 = "矩形の中心点を指定します";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 寸法線の作成

        /// <summary>
        /// 寸法線作成のテキストクラス
        /// </summary>
        public class MeasureCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 距離
            /// </summary>
            public const string Text01 = "距離";

            /// <summary>
            /// 文字列 = 矢印
            /// </summary>
            public const string Text02 = "矢印";

            /// <summary>
            /// 文字列 = 矢印の幅 = {0}mm
            /// </summary>
            public const string Text03 = "矢印の幅 = {0}mm";

            /// <summary>
            /// 文字列 = 指定方法
            /// </summary>
            public const string Text04 = "指定方法";

            /// <summary>
            /// 文字列 = (引出し方向：Space=次候補, Ctrl+Space=前候補)
            /// </summary>
            public const string Text05 = "(引出し方向：Space=次候補, Ctrl+Space=前候補)";

            /// <summary>
            /// 文字列 = 引出し位置を２点以上指定し、右クリックの｢確定（Enter）｣を選択します
            /// </summary>
            public const string Message01 = "引出し位置を２点以上指定し、右クリックの｢確定（Enter）｣を選択します";

            /// <summary>
            /// 文字列 = 寸法線の位置を指定するか、右クリックの｢確定（Enter）｣を選択します。
            /// </summary>
            public const string Message02 = "寸法線の位置を指定するか、右クリックの｢確定（Enter）｣を選択します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 寸法線スタイル設定パネルのテキストクラス

        /// <summary>
        /// 寸法線スタイル設定パネルのテキストクラス
        /// </summary>
        public class MeasureStyleSettingPanel
        {
            #region フィールド


            /// <summary>
            /// 文字列 = , 基準位置 = 
            /// </summary>
            public const string BasePointTitle = ", 基準位置 = ";

            /// <summary>
            /// 文字列 = 上
            /// </summary>
            public const string BasePointValue1 = "上";

            /// <summary>
            /// 文字列 = 中
            /// </summary>
            public const string BasePointValue2 = "中";

            /// <summary>
            /// 文字列 = 下
            /// </summary>
            public const string BasePointValue3 = "下";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 寸法線を作成する画面右側のパネル-接頭語・接尾語クラスのテキストクラス

        /// <summary>
        /// 寸法線を作成する画面右側のパネル-接頭語・接尾語クラスのテキストクラス
        /// </summary>
        public class MeasureCreatePanelAffix
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 接頭語・接尾語
            /// </summary>
            public const string Title = "接頭語・接尾語";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region スペースの編集

        /// <summary>
        /// スペース編集クラスのテキストクラス
        /// </summary>
        public class ZoneEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 編集方法
            /// </summary>
            public const string PanelText01 = "編集方法";

            /// <summary>
            /// 文字列 = 辺を移動します。
            /// </summary>
            public const string ToolTipText01 = "辺を移動します。";

            /// <summary>
            /// 文字列 = 角を変形します。
            /// </summary>
            public const string ToolTipText02 = "角を変形します。";

            /// <summary>
            /// 文字列 = 頂点を角にします。
            /// </summary>
            public const string ToolTipText03 = "頂点を角にします。";

            /// <summary>
            /// 文字列 = 頂点を円弧にします。
            /// </summary>
            public const string ToolTipText04 = "頂点を円弧にします。";

            /// <summary>
            /// 文字列 = 曲がりの半径を変更します。
            /// </summary>
            public const string ToolTipText05 = "曲がりの半径を変更します。";

            /// <summary>
            /// 文字列 = 辺を分割します。
            /// </summary>
            public const string ToolTipText06 = "辺を分割します。";

            /// <summary>
            /// 文字列 = 頂点を追加します。
            /// </summary>
            public const string ToolTipText07 = "頂点を追加します。";

            /// <summary>
            /// 文字列 = 頂点を削除します。
            /// </summary>
            public const string ToolTipText08 = "頂点を削除します。";

            /// <summary>
            /// 文字列 = 頂点を移動します。
            /// </summary>
            public const string ToolTipText09 = "頂点を移動します。";

            /// <summary>
            /// 文字列 = 頂点を分割します。
            /// </summary>
            public const string ToolTipText10 = "頂点を分割します。";

            /// <summary>
            /// 文字列 = 辺の移動
            /// </summary>
            public const string ContextPanelText01 = "辺の移動";

            /// <summary>
            /// 文字列 = 辺の分割
            /// </summary>
            public const string ContextPanelText02 = "辺の分割";

            /// <summary>
            /// 文字列 = 角の変形
            /// </summary>
            public const string ContextPanelText03 = "角の変形";

            /// <summary>
            /// 文字列 = 頂点の追加
            /// </summary>
            public const string ContextPanelText04 = "頂点の追加";

            /// <summary>
            /// 文字列 = 頂点の移動
            /// </summary>
            public const string ContextPanelText05 = "頂点の移動";

            /// <summary>
            /// 文字列 = 頂点の削除
            /// </summary>
            public const string ContextPanelText06 = "頂点の削除";

            /// <summary>
            /// 文字列 = 曲線の編集
            /// </summary>
            public const string ContextPanelText07 = "曲線の編集";

            /// <summary>
            /// 文字列 = 分割
            /// </summary>
            public const string ContextPanelText08 = "分割";

            /// <summary>
            /// 文字列 = 結合
            /// </summary>
            public const string ContextPanelText09 = "結合";

            /// <summary>
            /// 文字列 = 移動する辺、頂点を指定します
            /// </summary>
            public const string Operation01 = "移動する辺、頂点を指定します";

            /// <summary>
            /// 文字列 = 分割する辺を指定します
            /// </summary>
            public const string Operation02 = "分割する辺を指定します";

            /// <summary>
            /// 文字列 = 変形する頂点を指定します
            /// </summary>
            public const string Operation03 = "変形する頂点を指定します";

            /// <summary>
            /// 文字列 = 頂点を追加する辺を指定します
            /// </summary>
            public const string Operation04 = "頂点を追加する辺を指定します";

            /// <summary>
            /// 文字列 = 移動する頂点を指定します
            /// </summary>
            public const string Operation05 = "移動する頂点を指定します";

            /// <summary>
            /// 文字列 = 削除する頂点を指定します
            /// </summary>
            public const string Operation06 = "削除する頂点を指定します";

            /// <summary>
            /// 文字列 = 円弧と角を切り替える頂点を指定します
            /// </summary>
            public const string Operation07 = "円弧と角を切り替える頂点を指定します";

            /// <summary>
            /// 文字列 = 移動先を指定します
            /// </summary>
            public const string Operation08 = "移動先を指定します";

            /// <summary>
            /// 文字列 = 分割する位置を指定して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation09 = "分割する位置を指定して、右クリックの「確定(Enter)」を選択します。";

            /// <summary>
            /// 文字列 = 頂点の位置を指定します
            /// </summary>
            public const string Operation10 = "頂点の位置を指定します";

            /// <summary>
            /// 文字列 = へこませる辺上の２点を指定します。
            /// </summary>
            public const string Operation11 = "へこませる辺上の２点を指定します。";

            /// <summary>
            /// 文字列 = 辺の移動先を指定します。
            /// </summary>
            public const string Operation12 = "辺の移動先を指定します。";

            /// <summary>
            /// 文字列 = 分割する2点の頂点を指定します。
            /// </summary>
            public const string Operation13 = "分割する2点の頂点を指定します。";

            /// <summary>
            /// 文字列 = 結合するスペースを選択します。
            /// </summary>
            public const string Operation14 = "結合するスペースを選択します。";

            /// <summary>
            /// 文字列 = スペースの頂点数を３点より少なくすることはできません。
            /// </summary>
            public const string Error01 = "スペースの頂点数を３点より少なくすることはできません。";

            /// <summary>
            /// 文字列 = スペースの辺の一部が他の辺と交差するため、移動させることはできません。
            /// </summary>
            public const string Error02 = "スペースの辺の一部が他の辺と交差するため、移動させることはできません。";

            /// <summary>
            /// 文字列 = スペースの一部が反転するため、移動させることはできません。
            /// </summary>
            public const string Error03 = "スペースの一部が反転するため、移動させることはできません。";

            /// <summary>
            /// 文字列 = スペースの辺の一部が他の辺と交差するため、分割することはできません。
            /// </summary>
            public const string Error04 = "スペースの辺の一部が他の辺と交差するため、分割することはできません。";

            /// <summary>
            /// 文字列 = スペースの一部が反転するため、分割することはできません。
            /// </summary>
            public const string Error05 = "スペースの一部が反転するため、分割することはできません。";

            /// <summary>
            /// 文字列 = スペースの辺の一部が他の辺と交差するため、結合することはできません。
            /// </summary>
            public const string Error06 = "スペースの辺の一部が他の辺と交差するため、結合することはできません。";

            /// <summary>
            /// 文字列 = スペースの一部が反転するため、結合することはできません。
            /// </summary>
            public const string Error07 = "スペースの一部が反転するため、結合することはできません。";

            /// <summary>
            /// 文字列 = スペースの外側を分割することはできません。
            /// </summary>
            public const string Error08 = "スペースの外側を分割することはできません。";

            /// <summary>
            /// 文字列 = スペースを分割することはできません。
            /// </summary>
            public const string Error09 = "スペースを分割することはできません。";

            /// <summary>
            /// 文字列 = 高さが異なるスペースを結合してもよろしいですか？\r\n{0}~{1}\r\n{2}~{3}
            /// </summary>
            public const string Question01 = "高さが異なるスペースを結合してもよろしいですか？\r\n{0}~{1}\r\n{2}~{3}";

            /// <summary>
            /// 文字列 = 確認
            /// </summary>
            public const string Question02 = "確認";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 部屋の作図

        /// <summary>
        /// 部屋作成のテキストクラス
        /// </summary>
        public class RoomCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 部屋の対角点になる位置を２ヶ所、指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)
            /// </summary>
            public const string Operation01 = "部屋の対角点になる位置を２ヶ所、指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";

            /// <summary>
            /// 文字列 = 部屋の頂点を指定します。(断面ビューからの指定はできません)
            /// </summary>
            public const string Operation02 = "部屋の頂点を指定します。(断面ビューからの指定はできません)";

            /// <summary>
            /// 文字列 = 参照する部屋を選択します。
            /// </summary>
            public const string Operation03 = "参照する部屋を選択します。";

            /// <summary>
            /// 文字列 = 他の辺と交差した部屋を作成することはできません。
            /// </summary>
            public const string Error01 = "他の辺と交差した部屋を作成することはできません。";

            /// <summary>
            /// 文字列 = 部屋名を指定してください。
            /// </summary>
            public const string Error02 = "部屋名を指定してください。";

            /// <summary>
            /// 文字列 = 天井高さ（天端高さ - 下端高さ）に０以下の数値は指定できません。
            /// </summary>
            public const string Error03 = "天井高さ（天端高さ - 下端高さ）に０以下の数値は指定できません。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region スペース属性

        /// <summary>
        /// スペース属性クラスのテキストクラス
        /// </summary>
        public class SpaceAttributeCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 属性記入
            /// </summary>
            public const string PanelText01 = "属性記入";

            /// <summary>
            /// 文字列 = サイズ・名称記入
            /// </summary>
            public const string Text01 = "サイズ・名称記入";

            /// <summary>
            /// 文字列 = 記入内容
            /// </summary>
            public const string Text02 = "記入内容";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 工業化鋼材の作図

        /// <summary>
        /// 鋼材作図のテキストクラス
        /// </summary>
        public class SteelCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 鋼材
            /// </summary>
            public const string Text01 = "鋼材";

            /// <summary>
            /// 文字列 = H 形鋼
            /// </summary>
            public const string Name01 = "H 形鋼";

            /// <summary>
            /// 文字列 = 山形鋼
            /// </summary>
            public const string Name02 = "山形鋼";

            /// <summary>
            /// 文字列 = 溝形鋼
            /// </summary>
            public const string Name03 = "溝形鋼";

            /// <summary>
            /// 文字列 = リップ溝形鋼
            /// </summary>
            public const string Name04 = "リップ溝形鋼";

            /// <summary>
            /// 文字列 = T 形鋼
            /// </summary>
            public const string Name05 = "T 形鋼";

            /// <summary>
            /// 文字列 = I 形鋼
            /// </summary>
            public const string Name06 = "I 形鋼";

            /// <summary>
            /// 文字列 = 角パイプ
            /// </summary>
            public const string Name07 = "角パイプ";

            /// <summary>
            /// 文字列 = 角鋼
            /// </summary>
            public const string Name08 = "角鋼";

            /// <summary>
            /// 文字列 = 丸鋼
            /// </summary>
            public const string Name09 = "丸鋼";

            /// <summary>
            /// 文字列 = 平鋼
            /// </summary>
            public const string Name10 = "平鋼";

            /// <summary>
            /// 文字列 = ダクター
            /// </summary>
            public const string Name11 = "ダクター";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 工業化鋼材種類・サイズ変更クラスのテキストクラス

        /// <summary>
        /// 工業化鋼材種類・サイズ変更クラスのテキストクラス
        /// </summary>
        public class SteelTypeChange
        {
            #region フィールド


            /// <summary>
            /// 文字列 = {0}({1})が編集できませんでした。\r\n
            /// </summary>
            public const string ErrorMessages = "{0}({1})が編集できませんでした。\r\n";

            /// <summary>
            /// 文字列 = 鋼材の種類、サイズを変更して、右クリックの「確定(Enter)」を選択します
            /// </summary>
            public const string OperationMessage = "鋼材の種類、サイズを変更して、右クリックの「確定(Enter)」を選択します";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region グラフ・表を保存(データリンク)

        /// <summary>
        /// グラフ・表を保存(データリンク)クラスのテキストクラス
        /// </summary>
        public class ChartSaveWorkBook
        {
            #region フィールド


            /// <summary>
            /// 文字列 = Excelブックの保存に失敗しました({0})
            /// </summary>
            public const string Error01 = "Excelブックの保存に失敗しました({0})";

            /// <summary>
            /// 文字列 = 対象要素が増えたため、シートが追加されました。追加で貼り付ける場合は、「別シートを追加」で追加してください。
            /// </summary>
            public const string Error02 = "対象要素が増えたため、シートが追加されました。追加で貼り付ける場合は、「別シートを追加」で追加してください。";

            /// <summary>
            /// 文字列 = 保存するデータリンクの表を指定します。
            /// </summary>
            public const string Operation01 = "保存するデータリンクの表を指定します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 線を作図

        /// <summary>
        /// ポリラインクラスのテキストクラス
        /// </summary>
        public class Polyline
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 通過する位置を指定して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation01 = "通過する位置を指定して、右クリックの「確定(Enter)」を選択します。";

            /// <summary>
            /// 文字列 = 追加する頂点を指定して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation02 = "追加する頂点を指定して、右クリックの「確定(Enter)」を選択します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region エリア(矩形)を作成

        /// <summary>
        /// エリア(矩形)編集クラスのテキストクラス
        /// </summary>
        public class PaintArea
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 追加する位置を指定して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation01 = "追加する位置を指定して、右クリックの「確定(Enter)」を選択します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 仮線を作図

        /// <summary>
        /// 仮線を作図のテキストクラス
        /// </summary>
        public class InterimLineCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = ２点指定
            /// </summary>
            public const string Text01 = "２点指定";

            /// <summary>
            /// 文字列 = 水平
            /// </summary>
            public const string Text02 = "水平";

            /// <summary>
            /// 文字列 = 垂直
            /// </summary>
            public const string Text03 = "垂直";

            /// <summary>
            /// 文字列 = 十字
            /// </summary>
            public const string Text04 = "十字";

            /// <summary>
            /// 文字列 = 平行
            /// </summary>
            public const string Text05 = "平行";

            /// <summary>
            /// 文字列 = 直交
            /// </summary>
            public const string Text06 = "直交";

            /// <summary>
            /// 文字列 = 等分線
            /// </summary>
            public const string Text07 = "等分線";

            /// <summary>
            /// 文字列 = 作図方法
            /// </summary>
            public const string Text08 = "作図方法";

            /// <summary>
            /// 文字列 = 長さに負の値が指定されました 
            /// </summary>
            public const string Error01 = "長さに負の値が指定されました ";

            /// <summary>
            /// 文字列 = 1点目と2点目を同じ位置にする事は出来ません。
            /// </summary>
            public const string Error02 = "1点目と2点目を同じ位置にする事は出来ません。";

            /// <summary>
            /// 文字列 = 中心線の本数に0以下の値が指定されました 
            /// </summary>
            public const string Error03 = "中心線の本数に0以下の値が指定されました ";

            /// <summary>
            /// 文字列 = 仮線の方向を決定する為の線を指定します
            /// </summary>
            public const string Operation01 = "仮線の方向を決定する為の線を指定します";

            /// <summary>
            /// 文字列 = 仮線が通過する位置を指定します
            /// </summary>
            public const string Operation02 = "仮線が通過する位置を指定します";

            /// <summary>
            /// 文字列 = 仮線が通過する位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします
            /// </summary>
            public const string Operation03 = "仮線が通過する位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";

            /// <summary>
            /// 文字列 = 中心に仮線を作図する位置を指定します
            /// </summary>
            public const string Operation04 = "中心に仮線を作図する位置を指定します";

            /// <summary>
            /// 文字列 = 中心に仮線を作図する位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします
            /// </summary>
            public const string Operation05 = "中心に仮線を作図する位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";

            /// <summary>
            /// 文字列 = 仮線を作図する位置を指定します
            /// </summary>
            public const string Operation06 = "仮線を作図する位置を指定します";

            /// <summary>
            /// 文字列 = 等分点2点を指定します。
            /// </summary>
            public const string Operation07 = "等分点2点を指定します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 文字を記入

        /// <summary>
        /// 文字を記入クラスのテキストクラス
        /// </summary>
        public class TextPlacement
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 配置方法
            /// </summary>
            public const string PanelText01 = "配置方法";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 文字の参照情報を更新

        /// <summary>
        /// 文字の参照情報を更新クラスのテキストクラス
        /// </summary>
        public class TextUpdate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 内容を更新する文字を指定します。
            /// </summary>
            public const string Operation01 = "内容を更新する文字を指定します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 引出し線変更ダイアログ

        /// <summary>
        /// 引出し線変更ダイアログのテキストクラス
        /// </summary>
        public class DrawoutLineChangeDialog
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 引出し線の変更
            /// </summary>
            public const string Text01 = "引出し線の変更";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region メンテナンススペース作成

        /// <summary>
        /// メンテナンススペースのテキストクラス
        /// </summary>
        public class MaintenanceSpaceCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = メンテナンススペース
            /// </summary>
            public const string Text01 = "メンテナンススペース";

            /// <summary>
            /// 文字列 = メンテナンススペースの横幅
            /// </summary>
            public const string Text02 = "メンテナンススペースの横幅";

            /// <summary>
            /// 文字列 = メンテナンススペースの縦幅
            /// </summary>
            public const string Text03 = "メンテナンススペースの縦幅";

            /// <summary>
            /// 文字列 = {0}の四辺になる位置を４ヶ所､指定します。１点目は{0}を描き出す位置を指定します。(断面ビューからの指定はできません)
            /// </summary>
            public const string Text04 = "{0}の四辺になる位置を４ヶ所､指定します。１点目は{0}を描き出す位置を指定します。(断面ビューからの指定はできません)";

            /// <summary>
            /// 文字列 = ２点目は､{0}を指定します
            /// </summary>
            public const string Text05 = "２点目は､{0}を指定します";

            /// <summary>
            /// 文字列 = ３点目は､{0}を指定します
            /// </summary>
            public const string Text06 = "３点目は､{0}を指定します";

            /// <summary>
            /// 文字列 = ４点目で､{0}を決定します。(この描き方は１､２点目で{0}を､３､４点目で{1}を指定してもかまいません)
            /// </summary>
            public const string Text07 = "４点目で､{0}を決定します。(この描き方は１､２点目で{0}を､３､４点目で{1}を指定してもかまいません)";

            /// <summary>
            /// 文字列 = {0}の対角点になる位置を２ヶ所､指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)
            /// </summary>
            public const string Text08 = "{0}の対角点になる位置を２ヶ所､指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";

            /// <summary>
            /// 文字列 = 対角にあたる､もう一方の頂点を指定します
            /// </summary>
            public const string Text09 = "対角にあたる､もう一方の頂点を指定します";

            /// <summary>
            /// 文字列 = {0}の端点になる位置を指定します。
            /// </summary>
            public const string Text11 = "{0}の端点になる位置を指定します。";

            /// <summary>
            /// 文字列 = {0}の頂点を指定します。
            /// </summary>
            public const string Text12 = "{0}の頂点を指定します。";

            /// <summary>
            /// 文字列 = {0}の中心点を指定します。
            /// </summary>
            public const string Text13 = "{0}の中心点を指定します。";

            /// <summary>
            /// 文字列 = 円周上の位置を指定します。
            /// </summary>
            public const string Text14 = "円周上の位置を指定します。";

            /// <summary>
            /// 文字列 = 始点を指定します。
            /// </summary>
            public const string Text15 = "始点を指定します。";

            /// <summary>
            /// 文字列 = 終点を指定します。
            /// </summary>
            public const string Text16 = "終点を指定します。";

            /// <summary>
            /// 文字列 = リンクする機器を選択します。
            /// </summary>
            public const string Text17 = "リンクする機器を選択します。";

            /// <summary>
            /// 文字列 = リンクの編集
            /// </summary>
            public const string Text18 = "リンクの編集";

            /// <summary>
            /// 文字列 = リンクの解除
            /// </summary>
            public const string Text19 = "リンクの解除";

            /// <summary>
            /// 文字列 = 他の辺と交差したメンテナンススペースを作成することはできません。
            /// </summary>
            public const string Error01 = "他の辺と交差したメンテナンススペースを作成することはできません。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region メンテナンススペース作図パネルのテキストクラス

        /// <summary>
        /// メンテナンススペース作図パネルのテキストクラス
        /// </summary>
        public class MaintenanceSpaceCreateDrawingPanel
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 作図方法
            /// </summary>
            public const string Text01 = "作図方法";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region メンテナンス作成費高さパネルのテキストクラス

        /// <summary>
        /// メンテナンス作成費高さパネルのテキストクラス
        /// </summary>
        public class MaintenanceSpaceCreateHeightPanel
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 高さ
            /// </summary>
            public const string Text01 = "高さ";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region メンテナンススペースの編集

        /// <summary>
        /// メンテナンススペース編集クラスのテキストクラス
        /// </summary>
        public class MaintenanceSpaceEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 編集方法
            /// </summary>
            public const string PanelText01 = "編集方法";

            /// <summary>
            /// 文字列 = 辺の移動
            /// </summary>
            public const string Text01 = "辺の移動";

            /// <summary>
            /// 文字列 = 頂点の追加
            /// </summary>
            public const string Text02 = "頂点の追加";

            /// <summary>
            /// 文字列 = 頂点の移動
            /// </summary>
            public const string Text03 = "頂点の移動";

            /// <summary>
            /// 文字列 = 頂点の削除
            /// </summary>
            public const string Text04 = "頂点の削除";

            /// <summary>
            /// 文字列 = 辺を移動します。
            /// </summary>
            public const string ToolTipText01 = "辺を移動します。";

            /// <summary>
            /// 文字列 = 頂点を追加します。
            /// </summary>
            public const string ToolTipText02 = "頂点を追加します。";

            /// <summary>
            /// 文字列 = 頂点を削除します。
            /// </summary>
            public const string ToolTipText03 = "頂点を削除します。";

            /// <summary>
            /// 文字列 = 頂点を移動します。
            /// </summary>
            public const string ToolTipText04 = "頂点を移動します。";

            /// <summary>
            /// 文字列 = 移動する辺を指定します
            /// </summary>
            public const string Operation01 = "移動する辺を指定します";

            /// <summary>
            /// 文字列 = 追加する辺上の頂点を指定します
            /// </summary>
            public const string Operation02 = "追加する辺上の頂点を指定します";

            /// <summary>
            /// 文字列 = 移動する頂点を指定します
            /// </summary>
            public const string Operation03 = "移動する頂点を指定します";

            /// <summary>
            /// 文字列 = 削除する頂点を指定します
            /// </summary>
            public const string Operation04 = "削除する頂点を指定します";

            /// <summary>
            /// 文字列 = メンテナンススペースの頂点数を２個以下にすることは出来ません。
            /// </summary>
            public const string Error01 = "メンテナンススペースの頂点数を２個以下にすることは出来ません。";

            /// <summary>
            /// 文字列 = メンテナンススペースの辺の一部が他の辺と交差するため、移動させることはできません。
            /// </summary>
            public const string Error02 = "メンテナンススペースの辺の一部が他の辺と交差するため、移動させることはできません。";

            /// <summary>
            /// 文字列 = メンテナンススペースの一部が反転するため、移動させることはできません。
            /// </summary>
            public const string Error03 = "メンテナンススペースの一部が反転するため、移動させることはできません。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region ピン作成クラスのテキストクラス

        /// <summary>
        /// ピン作成クラスのテキストクラス
        /// </summary>
        public class PinCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = ピンの位置を指定します。
            /// </summary>
            public const string Operation01 = "ピンの位置を指定します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 図面マーカーを作成する画面右側のパネルクラスのテキストクラス

        /// <summary>
        /// 図面マーカーを作成する画面右側のパネルクラスのテキストクラス
        /// </summary>
        public class MarkerShapeCreatePanel
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 図面マーカー
            /// </summary>
            public const string Text01 = "図面マーカー";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region ピンの編集クラスのテキストクラス

        /// <summary>
        /// ピンの編集クラスのテキストクラス
        /// </summary>
        public class PinEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 図面マーカー(ピン)
            /// </summary>
            public const string Text01 = "図面マーカー(ピン)";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 対象要素を選択してくださいのテキストクラス

        /// <summary>
        /// 対象要素を選択してくださいのテキストクラス
        /// </summary>
        public class MarkerTargetEntitySelect
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 追加する対象要素を選択し、右クリックの｢確定(Enter)｣を選択します。
            /// </summary>
            public const string Operation01 = "追加する対象要素を選択し、右クリックの｢確定(Enter)｣を選択します。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 文字記入

        /// <summary>
        /// 文字記入のテキストクラス
        /// </summary>
        public class TextCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = カスタムプロパティを記入する要素を選択します
            /// </summary>
            public const string Message01 = "カスタムプロパティを記入する要素を選択します";

            /// <summary>
            /// 文字列 = 選択するプロパティを参照する要素を選択します
            /// </summary>
            public const string Message02 = "選択するプロパティを参照する要素を選択します";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 文字記入編集

        /// <summary>
        /// 文字記入編集のテキストクラス
        /// </summary>
        public class TextEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 部屋諸元のリンクは変更できません。
            /// </summary>
            public const string Message01 = "部屋諸元のリンクは変更できません。";

            /// <summary>
            /// 文字列 = 複数の要素に対してリンクされている文字は一括編集できません。
            /// </summary>
            public const string Message02 = "複数の要素に対してリンクされている文字は一括編集できません。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 部屋諸元記入クラスのテキストクラス

        /// <summary>
        /// 部屋諸元記入クラスのテキストクラス
        /// </summary>
        public class RoomSpecificationTextCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 記入内容
            /// </summary>
            public const string PanelText01 = "記入内容";

            /// <summary>
            /// 文字列 = フロア・部屋
            /// </summary>
            public const string PanelText02 = "フロア・部屋";

            /// <summary>
            /// 文字列 = 作図
            /// </summary>
            public const string PanelText03 = "作図";

            /// <summary>
            /// 文字列 = 記入
            /// </summary>
            public const string Text01 = "記入";

            /// <summary>
            /// 文字列 = タイトル表示名
            /// </summary>
            public const string Text02 = "タイトル表示名";

            /// <summary>
            /// 文字列 = 単位
            /// </summary>
            public const string Text03 = "単位";

            /// <summary>
            /// 文字列 = 自動
            /// </summary>
            public const string Text04 = "自動";

            /// <summary>
            /// 文字列 = 矩形を作図
            /// </summary>
            public const string Text05 = "矩形を作図";

            /// <summary>
            /// 文字列 = 記入する部屋諸元を選択し、位置を指定します
            /// </summary>
            public const string Message01 = "記入する部屋諸元を選択し、位置を指定します";

            /// <summary>
            /// 文字列 = 書式を参照する文字を選択します
            /// </summary>
            public const string Message02 = "書式を参照する文字を選択します";

            /// <summary>
            /// 文字列 = 参照する文字を選択します
            /// </summary>
            public const string Message03 = "参照する文字を選択します";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 部屋諸元文字編集クラスのテキストクラス

        /// <summary>
        /// 部屋諸元文字編集クラスのテキストクラス
        /// </summary>
        public class RoomSpecificationTextEdit
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 部屋諸元の値を編集します
            /// </summary>
            public const string Text01 = "部屋諸元の値を編集します";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
        #region 全天球カメラで視点画像（InfiPointsBas）作成クラス

        /// <summary>
        /// 全天球カメラで視点画像DFバリデーションクラスのテキストクラス
        /// </summary>
        public class InfiPointsImageCreate
        {
            #region フィールド


            /// <summary>
            /// 文字列 = 視点
            /// </summary>
            public const string PanelText01 = "視点";

            /// <summary>
            /// 文字列 = 画像の作成
            /// </summary>
            public const string Text01 = "画像の作成";

            /// <summary>
            /// 文字列 = ＣＧウィンドウが表示されていないため、画像の更新ができません。
            /// </summary>
            public const string Text02 = "ＣＧウィンドウが表示されていないため、画像の更新ができません。";

            /// <summary>
            /// 文字列 = ハンドルで範囲を変更して、右クリックの「確定(Enter)」を選択します。
            /// </summary>
            public const string Operation01 = "ハンドルで範囲を変更して、右クリックの「確定(Enter)」を選択します。";

            /// <summary>
            /// 文字列 = 変更する位置を指定します。
            /// </summary>
            public const string Operation02 = "変更する位置を指定します。";

            /// <summary>
            /// 文字列 = 辺を移動します。
            /// </summary>
            public const string ToolTipText01 = "辺を移動します。";

            /// <summary>
            /// 文字列 = 高さを変更します。
            /// </summary>
            public const string ToolTipText02 = "高さを変更します。";

            /// <summary>
            /// 文字列 = 範囲を移動します。
            /// </summary>
            public const string ToolTipText03 = "範囲を移動します。";

            /// <summary>
            /// 文字列 = 範囲を回転します。
            /// </summary>
            public const string ToolTipText04 = "範囲を回転します。";

            /// <summary>
            /// 文字列 = アドインの追加を行ってください。
            /// </summary>
            public const string Error01 = "アドインの追加を行ってください。";

            #endregion

            #region コンストラクタ

            #endregion
        }
        #endregion
    }
}
