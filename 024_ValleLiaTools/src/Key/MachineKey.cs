namespace ValleLia.Tools.Key {
	/// <summary>
	/// 機械の項目のキー
	/// </summary>
	public struct MachineKey {
		/// <summary>発電装置</summary>
		public const string Generator = "Generator";
		/// <summary>冷却塔</summary>
		public const string CoolingTower = "CoolingTower";
		/// <summary>送風機</summary>
		public const string Fan = "Fan";
		/// <summary>ポンプ</summary>
		public const string Pump = "Pump";
		/// <summary>架台</summary>
		public const string Mount = "Mount";
		/// <summary>ＡＨＵ</summary>
		public const string AHU = "AHU";
		/// <summary>ＦＣＵ</summary>
		public const string FCU = "FCU";
		/// <summary>ＰＡＣ</summary>
		public const string PAC = "PAC";
		/// <summary>タンク</summary>
		public const string Tank = "Tank";
		/// <summary>衛生機器</summary>
		public const string Sanitary = "Sanitary";
		/// <summary>集合配管部品</summary>
		public const string CollectingPipe = "CollectingPipe";
		/// <summary>給排水器具</summary>
		public const string WaterParts = "WaterParts";
		/// <summary>給湯</summary>
		public const string HotWaterHeater = "HotWaterHeater";
		/// <summary>ドレンパン部品</summary>
		public const string DrainParts = "DrainParts";
		/// <summary>都市ガス配管用部品</summary>
		public const string GasParts = "GasParts";
		/// <summary>ガスメータ</summary>
		public const string GasMeter = "GasMeter";
		/// <summary>消火配管部品</summary>
		public const string FireParts = "FireParts";
		/// <summary>淨化槽</summary>
		public const string Filtration = "Filtration";
		/// <summary>ヘッダ</summary>
		public const string Header = "Header";
		/// <summary>照明器具</summary>
		public const string Luminaire = "Luminaire";
		/// <summary>コンセント類</summary>
		public const string Outlet = "Outlet";
		/// <summary>スイッチ類</summary>
		public const string Switch = "Switch";
		/// <summary>配電用機器</summary>
		public const string ElectricalAppliances = "ElectricalAppliances";
		/// <summary>配電盤</summary>
		public const string Switchboard = "Switchboard";
		/// <summary>変圧器</summary>
		public const string Transformer = "Transformer";
		/// <summary>発電機（電気）</summary>
		public const string ElectricGenerator = "ElectricGenerator";
		/// <summary>機器基礎</summary>
		public const string MachineFoundation = "MachineFoundation";
		/// <summary>支持材</summary>
		public const string Support = "Support";
		/// <summary>吊りボルト</summary>
		public const string HangerBolt = "HangerBolt";
		/// <summary>ガスメータユニット</summary>
		public const string MeterUnit = "MeterUnit";
		/// <summary>自火報設備</summary>
		public const string FireAlarmSystem = "FireAlarmSystem";
		/// <summary>スピーカー</summary>
		public const string Speaker = "Speaker";
		/// <summary>利用不可器具</summary>
		public const string EndOfUse = "EndOfUse";
		/// <summary>冷媒配管架台</summary>
		public const string RefrigerantPipeRack = "RefrigerantPipeRack";
		/// <summary>保温材カバー</summary>
		public const string PipeCover = "PipeCover";
		/// <summary>トラップ容器</summary>
		public const string PipeTrap = "PipeTrap";
		/// <summary>放散口（丸）</summary>
		public const string DiffuserCircle = "DiffuserCircle";
		/// <summary>放散口（角）</summary>
		public const string DiffuserSquare = "DiffuserSquare";
		/// <summary>その他</summary>
		public const string Etc = "Etc";
		/// <summary>メンテナンススペース</summary>
		public const string MaintenanceSpace = "MaintenanceSpace";


	}
}
