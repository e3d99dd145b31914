namespace ValleLia.Tools {
	/// <summary>
	/// 色の種別
	/// </summary>
	public enum SystemColorNo {
		/// <summary />
		None,

		/// <summary>X軸線色</summary>
		AxisX,

		/// <summary>Y軸線色</summary>
		AxisY,

		/// <summary>Z軸線色</summary>
		AxisZ,

		/// <summary>無軸線色</summary>
		AxisNone,

		/// <summary>登録済み対象色</summary>
		SelectedEntity,

		/// <summary>登録済み外部照会対象色</summary>
		SelectedExternalEntity,

		/// <summary>探索表示中の対象色</summary>
		SearchEntity,

		/// <summary>探索表示中の外部照会対象色</summary>
		SearchExternalEntity,

		/// <summary>編集中の対象色</summary>
		EditingEntity,

		/// <summary>無効な要素色</summary>
		DisableEntity,

		/// <summary>スナップ色</summary>
		SearchPoint,

		/// <summary>登録色</summary>
		Rubber,

		/// <summary>登録色</summary>
		Temporary,

		/// <summary>計算結果表示中の登録色</summary>
		CalcRubberBack,

		/// <summary>エラー計算結果表示中の登録色</summary>
		CalcRubberRedBack,

		/// <summary>計算結果表示中の登録枠色</summary>
		CalcRubberFrame,

		/// <summary>ビューポート枠色</summary>
		ViewportFrame,

		/// <summary>ビューポートのクリップ枠色</summary>
		ViewportClip,

		/// <summary>ビューポートグリッド線色</summary>
		ViewportGrid,

		/// <summary>階高アイコン色</summary>
		FloorHeightLine,

		/// <summary>階高文字色</summary>
		FloorHeightLineText,

		/// <summary>階高文字背景色</summary>
		FloorHeightLineTextBack,

		/// <summary>通り芯線アイコン色</summary>
		ArchiBaseLine,

		/// <summary>通り芯文字色</summary>
		ArchiBaseLineText,

		/// <summary>通り芯文字背景色</summary>
		ArchiBaseLineTextBack,

		/// <summary>ポインター十字色</summary>
		CrossCursor,

		/// <summary>寸法・詳細表示線色</summary>
		Measure,

		/// <summary>仮想紙全体色</summary>
		Paper,

		/// <summary>仮想紙シャドウ色</summary>
		PaperShadow,

		/// <summary>仮想紙背景色</summary>
		PaperBackground,

		/// <summary>仮想紙内の文字色</summary>
		PaperSizeText,

		/// <summary>影付き投影図背景色</summary>
		PDFBackground,

		/// <summary>影付き投影図の選択色</summary>
		ShadingSelectedEntity,

		/// <summary>影付き投影図の寸法線色</summary>
		ShadingMeasure,

		/// <summary>影付き投影図の外部照会線色</summary>
		ShadingLeader,

		/// <summary>影付き投影図の面塗り色</summary>
		ShadingSelectFace,

		/// <summary>影付き投影図の定規色</summary>
		ShadingRuler,

		/// <summary>影付き投影図の定規文字色</summary>
		ShadingRulerText,

		/// <summary>影付き投影図のグリッド線色</summary>
		ShadingGridLine,

		/// <summary>影付き投影図のグリッド線記号色</summary>
		ShadingGridLineMark,

		/// <summary>影付き投影図のグリッド線記号背景色</summary>
		ShadingGridLineMarkBackground,

		/// <summary>読み取り専用プロパティ色</summary>
		ReadOnlyProperty,

		/// <summary>図面対照の追加対象</summary>
		DrawingsComparisonAdd,

		/// <summary>図面対照の削除対象</summary>
		DrawingsComparisonDelete,

		/// <summary>干渉チェックの対象1</summary>
		InterferenceTargetEntity1,

		/// <summary>干渉チェックの対象2</summary>
		InterferenceTargetEntity2,

		/// <summary>ゾーンの頂点設定中の頂点間の線の色</summary>
		InfipointsImageRubber,

		/// <summary>ゾーンの頂点設定中の頂点間の線の内側の線色</summary>
		InfipointsImageInnerRubber,

		/// <summary>リボンボタンの枠線色</summary>
		RibonItemBorder,

		/// <summary>リボンボタンの文字色</summary>
		RibonItemText,

		/// <summary>編集モードでの未登録要素の色</summary>
		CheckModeUnsetEntity,

		/// <summary>連携部分で使われる線色 - シャフト部分</summary>
		AutoConnectionShaft,

		/// <summary>連携部分で使われる線色 - 主要配管等部分</summary>
		AutoConnectionMainRoute,

		/// <summary>連携部分で使われる線色 - 回避経路等部分</summary>
		AutoConnectionAvoidance,

		/// <summary>連携部分で使われる線色 - 機器の表示経路部分</summary>
		AutoConnectionOtherRoom,

		/// <summary>防火区画の色 - 耐火</summary>
		FireProof,

		/// <summary>防火区画の色 - 準耐火</summary>
		SemiFireProof,

		/// <summary>防火区画の色 - 非耐火</summary>
		NoFireProof,

		/// <summary>フォーカス枠の色</summary>
		TrackerFrame,

		/// <summary>フォーカス色 - 白</summary>
		TrackerWhite,

		/// <summary>フォーカス色 - 赤</summary>
		TrackerRed,

		/// <summary>フォーカス色 - 緑</summary>
		TrackerGreen,

		/// <summary>フォーカス色 - 青</summary>
		TrackerBlue,

		/// <summary>フォーカス色 - 黄</summary>
		TrackerYellow,

		/// <summary>フォーカス色 - マゼンタ</summary>
		TrackerMagenta,

		/// <summary>フォーカス色 - オレンジ</summary>
		TrackerOrange,

		/// <summary>フォーカス色 - 茶</summary>
		TrackerBrown,

		/// <summary>フォーカス色 - 紫</summary>
		TrackerPurple,

		/// <summary>フォーカス色 - グレイ</summary>
		TrackerGray,

		/// <summary>フォーカス色 - 水色</summary>
		TrackerAqua,

		/// <summary>ベリファイポイント表示色</summary>
		TrackerSpotPoint,

		/// <summary>色の最大数</summary>
		Count
	}
}
