namespace ValleLia.Tools {
	/// <summary>
	/// Decides which editor a property grid cell uses. Members carry no explicit values, so
	/// inserting one shifts every later number; add new members at the end if the numbers are
	/// stored anywhere.
	/// </summary>
	public enum PropertyCellType {
		/// <summary>
		/// No editor; the cell is not typed.
		/// </summary>
		None,

		/// <summary> テキスト </summary>
		Text,

		/// <summary> 整数 </summary>
		Integer,

		/// <summary> 実数 </summary>
		Real,

		/// <summary> 日時 </summary>
		DateTime,

		/// <summary> リスト </summary>
		List,

		/// <summary> 座標 </summary>
		Point,

		/// <summary> レイヤ </summary>
		Layer,

		/// <summary> 色 </summary>
		Color,

		/// <summary> 線幅 </summary>
		Width,

		/// <summary> 線柄 </summary>
		Pattern,

		/// <summary> 塗り柄 </summary>
		HatchStyle,

		/// <summary> 色 </summary>
		CGColor,

		/// <summary> フォント </summary>
		Font,

		/// <summary>
		/// Edge mark cell.
		/// </summary>
		EdgeMark,

		/// <summary>
		/// Purpose mark cell.
		/// </summary>
		PurposeMark,

		/// <summary>
		/// Parts subset cell.
		/// </summary>
		PartsSubSet,

		/// <summary> 品記号 </summary>
		ArticleMark,

		/// <summary> 機器区分種別 </summary>
		ConstructDivision,

		/// <summary>
		/// Circuit type cell.
		/// </summary>
		CircuitType,

		/// <summary> 共有ビューポート名 </summary>
		SharedViewportName,

		/// <summary> リスト内要素の色として使用 </summary>
		SubColor,

		/// <summary> リスト内要素の線幅として使用 </summary>
		SubWidth,

		/// <summary> リスト内要素の線柄として使用 </summary>
		SubPattern,

		/// <summary> リスト内要素で使用 </summary>
		SubParameter,

		/// <summary> リスト内要素が指定している線幅 </summary>
		SingleWidth,

		/// <summary> リスト内要素が指定している線柄 </summary>
		SinglePattern,

		/// <summary> ベースとなった要素が指定している色 </summary>
		BaseColor,

		/// <summary> ベースとなった要素が指定している線幅 </summary>
		BaseWidth,

		/// <summary> ベースとなった要素が指定している線柄 </summary>
		BasePattern,

		/// <summary> 精度の切り捨てを行わない座標 </summary>
		PointNoRound,

		/// <summary> CG自由線分 - ゾーン名 </summary>
		ZoneName,

		/// <summary> CG自由線分 - ゾーン文字列ボタン </summary>
		ZoneProperty,

		/// <summary> CG自由線分 - 板の名称 </summary>
		BoardNameProperty,

		/// <summary> CG自由線分 - 板の名称w/ボタン </summary>
		BoardNameOfBoardProperty,

		/// <summary> CG自由線分 - 幹線番号名称 </summary>
		MainLineNumberNameProperty,

		/// <summary> CG自由線分 - システム用途種別 </summary>
		SystemPurposeKindProperty,

		/// <summary> CG自由線分 - システム用途グループ名 </summary>
		SystemPurposeGroupNameProperty,

		/// <summary> CG自由線分 - システム用途名 </summary>
		SystemPurposeNameProperty,

		/// <summary> 画像リスト </summary>
		ImageList,

		/// <summary> ハイパーリンク </summary>
		HyperLink,

		/// <summary> Ifc2x3EntityClass </summary>
		Ifc2x3EntityClass,

		/// <summary> Ifc4_0EntityClass </summary>
		Ifc4_0EntityClass,

		/// <summary> 線材料 </summary>
		WiringMaterial,

		/// <summary> 防火区画部品の区分 </summary>
		FireCompartmentPartsType,

		/// <summary> 画像パス </summary>
		ImageProperty,
		// 呼び出し側が使う項目
		Angle = 46,
		Attach = 47,
		BoardName = 48,
		BoardPurpose = 49,
		BooleanTextBox = 50,
		Drawing = 51,
		ElectricMaterial = 52,
		FacilityPurpose = 53,
		IfcDefaultClass = 54,
		IfcIFC4Class = 55,
		InfrastructureMaterial = 56,
		LegendPatternValue = 57,
		Number = 58,
		OppOrBoard = 59,
		ParentBoardName = 60,
		PipeMaterial = 61,
		SharedViewportNames = 62,
		Size = 63,
		String = 64,
		StringNoEdit = 65,
		SubSet = 66,
		SystemPurpose = 67,
		TreeListSpaceMaterialColor = 68,
		TreeListSpaceMaterialPattern = 69,
		TreeListSpaceMaterialWidth = 70,
		TreeListSpacePattern = 71,
		TreeListSpaceWidth = 72,
		VerticalWallHeight = 73,
	}
}
