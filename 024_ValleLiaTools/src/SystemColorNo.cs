/*
 * Numbers the display colors the tools refer to. The documented members run from None at 0 to
 * TrackerSpotPoint at 71 in declaration order, and Count, at 72, equals how many of them there
 * are. Every member after Count has an explicit value, and these run one by one from 73 to 247
 * with no gaps or repeats, so each value belongs to exactly one member. The documented values
 * depend on their position: inserting or reordering one before Count shifts every later documented
 * value and Count itself, while the explicit members keep their numbers.
 */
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
		,
		// 呼び出し側が使う項目
		AddedTrackerColor = 73,
		/// <summary>
		/// The caller-used values begin directly after Count (72), with AddedTrackerColor at 73.
		/// Adding one documented member before Count therefore makes Count 73, equal to
		/// AddedTrackerColor, and a second addition reaches this member's 74. A loop that runs
		/// while a value is below Count never visits any member from 73 up.
		/// </summary>
		AltWireframe = 74,
		Animal77 = 75,
		Arc = 76,
		AssistLine = 77,
		AutomaticConectionTracker = 78,
		AUX2 = 79,
		AxisHighLight = 80,
		Base = 81,
		BaseLine = 82,
		BasePointCursor = 83,
		BasePointTracker = 84,
		Black = 85,
		BlinkCyanWhite = 86,
		BlinkWhiteMagenta = 87,
		/// <summary>
		/// Blue (88) is a different value from the documented TrackerBlue (63). Likewise Red 188
		/// differs from TrackerRed 61, Magenta 159 from TrackerMagenta 65, White 240 from
		/// TrackerWhite 60 and Yellow 242 from TrackerYellow 64. A switch case on one member of
		/// such a pair never matches the other.
		/// </summary>
		Blue = 88,
		CadHelperPolylines = 89,
		CadPipeChainExtend = 90,
		CadPipeCover = 91,
		ClientButton = 92,
		ClientColorNo1 = 93,
		ClipTrackerMove = 94,
		ClipTrackerRotation = 95,
		Color060 = 96,
		Color062 = 97,
		Color064 = 98,
		Color065 = 99,
		Color067 = 100,
		Color66 = 101,
		CommandComplepent = 102,
		Complepent = 103,
		Connect = 104,
		ConstructionLine = 105,
		Control = 106,
		ConveniencePartsAssistance = 107,
		CurrentLayerEntity = 108,
		CursorGreen = 109,
		CursorInactive = 110,
		CursorRed = 111,
		DeleteVectorTracker = 112,
		DiagonalTracker = 113,
		DrawingCursor1 = 114,
		DXFillinDoubtHatch = 115,
		EdgeCutTracker = 116,
		EditWall = 117,
		ElCircuit1 = 118,
		Electric = 119,
		ElectricWire = 120,
		End = 121,
		ErEdit = 122,
		ErEdit2 = 123,
		ErOthers = 124,
		ErrorPoint = 125,
		EV14LineLayerColor = 126,
		FirstTracker = 127,
		FormBack = 128,
		FPoint = 129,
		Gizmo_Tracker = 130,
		Gray0 = 131,
		GraySpace13 = 132,
		GreenPivot = 133,
		GridPaper = 134,
		GridSnap = 135,
		GripColorEnd = 136,
		GripGhost = 137,
		HaveStockAccepting = 138,
		HiddenLine = 139,
		Highlight = 140,
		HotPink = 141,
		HotSpot = 142,
		InactiveCaption = 143,
		Item62 = 144,
		Item63 = 145,
		Item64 = 146,
		ItemMoveMove = 147,
		ItemMoveRotate = 148,
		ItemSelectTrackerMoveBasePoint = 149,
		L_AddPoint = 150,
		L_DeletePoint = 151,
		L_MoveLine = 152,
		LightBlue = 153,
		LightCyan = 154,
		LightGreen = 155,
		/// <summary>
		/// LIGHTGREEN (156) and LightGreen (155) differ only in letter case but are separate
		/// values; C# names are case-sensitive, and a case-insensitive name lookup cannot tell the
		/// two apart.
		/// </summary>
		LIGHTGREEN = 156,
		LightRed = 157,
		LightYellow = 158,
		Magenta = 159,
		Magna = 160,
		MarkerA = 161,
		/// <summary>
		/// MaxColors holds 162 only because of its place in this run; it is not the number of
		/// colors, which is Count at 72.
		/// </summary>
		MaxColors = 162,
		Mechanical = 163,
		MenuOutlineSelect = 164,
		ModifyTracker = 165,
		ModifyTracker0 = 166,
		ModifyTracker2 = 167,
		ModifyTracker3 = 168,
		MoveBaseEntity = 169,
		MoveBasePointTracker = 170,
		MoveTracker = 171,
		Negative = 172,
		NoEntity = 173,
		ODJudgement = 174,
		ODPoint = 175,
		OpeningVectorTracker = 176,
		OrangeRed = 177,
		Origin = 178,
		OriginalEntityInput = 179,
		OriginalEntitySelect = 180,
		Outline = 181,
		PassPointCursor = 182,
		PipeCommandTrackerClient = 183,
		PlanAngleTracker = 184,
		PlanFloorTracker = 185,
		PlanSideTracker = 186,
		PreviousColor = 187,
		Red = 188,
		ReferenceMarker = 189,
		RefrectBox = 190,
		RefrectLine = 191,
		RefrectLine2 = 192,
		RefrectLine3 = 193,
		RefrectZone = 194,
		RotateTracker = 195,
		RouteSegment = 196,
		RubberBand = 197,
		SecondTracker = 198,
		/// <summary>
		/// Selected (199) is a separate value from the documented SelectedEntity (5).
		/// </summary>
		Selected = 199,
		SelectInactive = 200,
		Setting_DarkBlue = 201,
		Special1 = 202,
		SupportTrackerPoint = 203,
		SymbolSubScript = 204,
		SYSCLR_TRACKER_0 = 205,
		TemporaryTracker = 206,
		ThirdTracker = 207,
		/// <summary>
		/// Tracker (208) and TRACKER (209) differ only in case but are separate values, and
		/// Tracker_Purple (214) is likewise separate from the documented TrackerPurple (68).
		/// </summary>
		Tracker = 208,
		TRACKER = 209,
		Tracker_OpeningBasePoint = 210,
		Tracker_OpeningDelete = 211,
		Tracker_OpeningModifyOnAxis = 212,
		Tracker_OpeningMove = 213,
		Tracker_Purple = 214,
		Tracker1 = 215,
		Tracker2 = 216,
		Tracker3 = 217,
		Tracker4 = 218,
		Tracker5 = 219,
		TrackerAddPoint = 220,
		TrackerBalloon = 221,
		TrackerBasePoint = 222,
		TrackerBasePointMove = 223,
		TrackerClient = 224,
		TrackerDeletePoint = 225,
		TrackerEdge = 226,
		TrackerGreeRouteSelect = 227,
		TrackerGrip = 228,
		TrackerPipeCommon = 229,
		TrackerPipeDiameter = 230,
		TrackerPipeMain = 231,
		TrackerPointModify = 232,
		Traker = 233,
		TransientPointFirst = 234,
		Turquoise = 235,
		ValleLiaTrackerForCircuitNumberText = 236,
		Vertex = 237,
		VertexAndCenterAndMiddle = 238,
		Virtual = 239,
		White = 240,
		WiringSymbolTilt = 241,
		Yellow = 242,
		/// <summary>
		/// Non-ASCII identifiers such as this one and the next are valid C# names and must be
		/// referenced exactly as spelled.
		/// </summary>
		追加流量位置 = 243,
		追加流量端子Tracker = 244,
		/// <summary>
		/// The three LayerMask members are plain consecutive values, 245 to 247, not single bits,
		/// so they are compared for equality rather than tested or combined bitwise.
		/// </summary>
		LayerMaskLayout = 245,
		LayerMaskViewport = 246,
		LayerMaskAll = 247,
	}
}
