namespace ValleLia.Tools.Key {
	/// <summary>
	/// ソートキーの定義
	/// </summary>
	public struct SortKey {
		#region メンバー
		/// <summary>分類キー</summary>
		public const string BunruiKey = "BunruiKey";
		/// <summary>グループキー</summary>
		public const string GroupKey = "GroupKey";
		/// <summary>組分け等番号</summary>
		public const string AssortGroup = "AssortGroup";
		/// <summary>レイヤ</summary>
		public const string Layer = "Layer";
		/// <summary />
		public const string LayerCategory = "LayerCategory";
		/// <summary>レイヤグループ</summary>
		public const string LayerGroups = "LayerGroups";
		/// <summary>フロア</summary>
		public const string Floor = "Floor";
		/// <summary>用途種別</summary>
		public const string PurposeKind = "PurposeKind";
		/// <summary>系統名</summary>
		public const string PurposeGroup = "PurposeGroup";
		/// <summary>系統等</summary>
		public const string SystemPurpose = "SystemPurpose";
		/// <summary>設備種別</summary>
		public const string Purpose = "Purpose";
		/// <summary>区分</summary>
		public const string PurposeKey = "PurposeKey";
		/// <summary>並び順</summary>
		public const string PurposeOrder = "PurposeOrder";
		/// <summary>サイズ</summary>
		public const string Size = "Size";
		/// <summary>総厚</summary>
		public const string Thickness = "Thickness";
		/// <summary>電気ｻｲｽﾞ</summary>
		public const string SizeElectric = "SizeElectric";
		/// <summary>板名称</summary>
		public const string BoardName = "BoardName";
		/// <summary>品番</summary>
		public const string PartsCode = "PartsCode";
		/// <summary>回路区分</summary>
		public const string CircuitNumber = "CircuitNumber";
		/// <summary>種別</summary>
		public const string BlinkPartition = "BlinkPartition";
		/// <summary>品記号</summary>
		public const string ArticleMark = "ArticleMark";
		/// <summary>電線区分</summary>
		public const string LengthCategorize = "LengthCategorize";
		/// <summary>区分</summary>
		public const string ConstructDivision = "ConstructDivision";
		/// <summary>線材料</summary>
		public const string WiringMaterial = "WiringMaterial";
		/// <summary>仕様種別</summary>
		public const string Specification = "Specification";
		/// <summary>ダクトサイズ</summary>
		public const string DuctSize = "DuctSize";
		/// <summary>工法等</summary>
		public const string Construction = "Construction";
		/// <summary>数値</summary>
		public const string Value = "Value";
		/// <summary>単位</summary>
		public const string Unit = "Unit";
		/// <summary>項目区分</summary>
		public const string ItemCategory = "ItemCategory";
		/// <summary>項目名</summary>
		public const string Item = "Item";
		/// <summary>配管材質</summary>
		public const string PipeMaterial = "PipeMaterial";
		/// <summary>電気材質</summary>
		public const string ElectricMaterial = "ElectricMaterial";
		/// <summary>分類1</summary>
		public const string Group1 = "Group1";
		/// <summary>分類2</summary>
		public const string Group2 = "Group2";
		/// <summary>分類3</summary>
		public const string Group3 = "Group3";
		/// <summary>機器名称</summary>
		public const string MachineName = "MachineName";
		/// <summary>機器番号</summary>
		public const string ModelNumber = "ModelNumber";
		/// <summary>長さ</summary>
		public const string Length = "Length";
		/// <summary>行き先</summary>
		public const string Destination = "Destination";
		/// <summary>機器ID</summary>
		public const string FullID = "FullID";
		/// <summary>単位重量</summary>
		public const string UnitWeight = "UnitWeight";
		/// <summary>保温</summary>
		public const string Insulation = "Insulation";
		/// <summary>支持</summary>
		public const string Support = "Support";
		/// <summary>汎用属性</summary>
		public const string CustomProperty = "CustomProperty";
		/// <summary>ゾーンプロパティ</summary>
		public const string ZoneProperty = "ZoneProperty";
		/// <summary>パーツ</summary>
		public const string Parts = "Parts";
		/// <summary>注記</summary>
		public const string Note = "Note";
		#endregion
	}
}
