/*
 * Reads a selection data archive of air-conditioning and ventilation equipment, matches each unit
 * to a part, and places that part as facility entities in the rooms of the current drawing. A run
 * starts at the panel's start button. The file is picked and unpacked to a temporary folder. Its
 * JSON is read into the data-contract classes and flattened into one PartsArrangementData row per
 * equipment entry. Each row gets a part from an exact model search, a generic system part or a
 * dummy part. A confirmation dialog returns the rows to place and the property options; parts
 * already carrying the same codes in those rooms are deleted, and each room's units are spread
 * over evenly spaced points at an installation height, with entity updates flushed only at the end
 * or cancelled on error.
 */
using Point = ValleLia.Math.Point;
using Text = ValleLia.Primitives.Text;
namespace ValleLia.Commands.Parts
{
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Entities.Drawing;
	using ValleLia.Entities.Facility;
	using ValleLia.Entities.General;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using System.Windows.Forms;
	using Zone = ValleLia.Entities.General.Zone;
	using Point = ValleLia.Math.Point;
	using Text = ValleLia.Primitives.Text;

	/// <summary>
	/// B-LOOP をもとに機器類を配置するコマンドクラスです。
	/// </summary>
	public class BLoopPartsArrangement : Command
	{
		#region data

		/// <summary>
		/// B-LOOP の系統の種類を表現する定数です。
		/// </summary>
		public enum ArrangementKind
		{
			/// <summary>
			/// 空調
			/// </summary>
			AirConditioner,
			/// <summary>
			/// 換気
			/// </summary>
			Ventilation,
		}

		/// <summary>
		/// B-LOOP の機器の設置場所を表現する定数です。
		/// </summary>
		public enum InstallationHeight
		{
			/// <summary>
			/// 不明
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// 天井裏
			/// </summary>
			AboveCeiling = 1,
			/// <summary>
			/// 天井面
			/// </summary>
			Ceiling = 2,
			/// <summary>
			/// 壁面
			/// </summary>
			Wall = 3,
			/// <summary>
			/// 床面
			/// </summary>
			Floor = 4,
		}

		/// <summary>
		/// B-LOOP の機器の設置方法を表現する定数です。
		/// </summary>
		public enum InstallationType
		{
			/// <summary>
			/// 不明
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// 天井埋込
			/// </summary>
			Ceiling = 1,
			/// <summary>
			/// 床置
			/// </summary>
			Floor = 2,
			/// <summary>
			/// 壁付
			/// </summary>
			Wall = 3,
			/// <summary>
			/// 天井吊下
			/// </summary>
			CeilingHanging = 4,
		}

		/// <summary>
		/// B-LOOP の機器設置パーツの種類を表現する定数です。
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// 不明
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// メーカー部材のローカル
			/// </summary>
			MakerLocal = 1,
			/// <summary>
			/// メーカー部材の共有
			/// </summary>
			MakerSharing = 2,
			/// <summary>
			/// ユーザー部材のローカル
			/// </summary>
			UserLocal = 3,
			/// <summary>
			/// ユーザー部材の共有
			/// </summary>
			UserSharing = 4,
			/// <summary>
			/// システム
			/// </summary>
			System = 5,
		}

		/// <summary>
		/// B-LOOP のユニットのタイプを表現する定数です。
		/// </summary>
		public enum UnitType
		{
			/// <summary>
			/// 不明
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// 室外機パッケージ
			/// </summary>
			OutdoorUnitPackage = 1000,
			/// <summary>
			/// 室外機マルチ
			/// </summary>
			OutdoorUnitMulti = 1010,
			/// <summary>
			/// 室外機横型GHP
			/// </summary>
			OutdoorUnitGHP = 1020,
			/// <summary>
			/// 室内機
			/// </summary>
			IndoorUnit = 1100,
			/// <summary>
			/// 室内機マルチ
			/// </summary>
			IndoorUnitMulti = 1110,
			/// <summary>
			/// 室内機パッケージ
			/// </summary>
			IndoorUnitPackage = 1120,
			/// <summary>
			/// OA型
			/// </summary>
			OutdoorAirHandlingUnit = 2000,
			/// <summary>
			/// OA全熱型
			/// </summary>
			OutdoorAirHandlingUnitWithTotalHeatExchanger = 2010,
			/// <summary>
			/// 全熱
			/// </summary>
			TotalHeatExchanger = 3000,
			/// <summary>
			/// 顕熱
			/// </summary>
			SensibleHeatExchanger = 3010,
			/// <summary>
			/// 送風機
			/// </summary>
			AirBlower = 4000,
			/// <summary>
			/// 給気
			/// </summary>
			AirBlowerSupply = 4010,
			/// <summary>
			/// 排気
			/// </summary>
			AirBlowerExhaust = 4020,
		}

		/// <summary>
		/// B-LOOP の換気方式の種類を表現する定数です。
		/// </summary>
		public enum VentilationType
		{
			/// <summary>
			/// 不明
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// 給気
			/// </summary>
			Supply = 1,
			/// <summary>
			/// 排気
			/// </summary>
			Exhaust = 2,
			/// <summary>
			/// 給気排気
			/// </summary>
			Both = 3,
		}

		/// <summary>
		/// 確認ダイアログのチェックボックスの状態を保持する構造体です。
		/// </summary>
		public struct checkBoxState
		{
			/// <summary>
			/// B-LOOP の機器データをプロパティに反映するかどうかです。
			/// </summary>
			public bool Road;
			/// <summary>
			/// 部材のプロパティの転送を取りやめるかどうかです。
			/// </summary>
			public bool Replace;
			/// <summary>
			/// 既存のプロパティを上書きするかどうかです。
			/// </summary>
			public bool Overwrite;
			/// <summary>
			/// プロパティ名に接尾辞を付けるかどうかです。
			/// </summary>
			public bool AddSuffix;
		}

		/// <summary>
		/// B-LOOP の配置に使用するファイルのデータ形式を表すクラスです。
		/// </summary>
		[DataContract]
		public class FileData
		{
			#region properties

			/// <summary>
			/// ファイルの種類を取得または設定します。
			/// </summary>
			[DataMember(Name = "file_type")]
			public string FileType { get; set; }

			/// <summary>
			/// 変換プログラムのバージョンを取得または設定します。
			/// </summary>
			[DataMember(Name = "output_data_version")]
			public string ConverterVersion { get; set; }

			/// <summary>
			/// ファイル形式のバージョンを取得または設定します。
			/// </summary>
			[DataMember(Name = "format_version")]
			public int FormatVersion { get; set; }

			/// <summary>
			/// UIDを取得または設定します。
			/// </summary>
			[DataMember(Name = "plan_uid")]
			public string PlanUID { get; set; }

			/// <summary>
			/// 図面名を取得または設定します。
			/// </summary>
			[DataMember(Name = "plan_name")]
			public string PlanName { get; set; }

			/// <summary>
			/// B-LOOPの階データの一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "floors")]
			public FloorData[] Floors { get; set; }

			/// <summary>
			/// B-LOOPの室データの一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "rooms")]
			public RoomData[] Rooms { get; set; }

			/// <summary>
			/// B-LOOPの空調系統データの一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "ac_systems")]
			public AirConditionerSystemData[] AirConditionerSystems { get; set; }

			/// <summary>
			/// B-LOOPの換気系統データの一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "ventilation_systems")]
			public VentilationSystemData[] VentilationSystems { get; set; }

			/// <summary>
			/// B-LOOPの空調機器データの一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "ac_appliance_specs")]
			public AirConditionerSpecData[] AirConditionerSpecs { get; set; }

			/// <summary>
			/// B-LOOPの換気機器データの一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "ventilation_appliance_specs")]
			public VentilationSpecData[] VentilationSpecs { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの階データを表すクラスです。
		/// </summary>
		[DataContract]
		public class FloorData
		{
			#region properties

			/// <summary>
			/// IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "id")]
			public int ID { get; set; }

			/// <summary>
			/// UIDを取得または設定します。
			/// </summary>
			[DataMember(Name = "revit_unique_id")]
			public string UID { get; set; }

			/// <summary>
			/// 名前を取得または設定します。
			/// </summary>
			[DataMember(Name = "name")]
			public string Name { get; set; }

			/// <summary>
			/// 室IDの配列を取得または設定します。
			/// </summary>
			[DataMember(Name = "room_ids")]
			public int[] Rooms { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの室データを表すクラスです。
		/// </summary>
		[DataContract]
		public class RoomData
		{
			#region properties

			/// <summary>
			/// IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "id")]
			public int ID { get; set; }

			/// <summary>
			/// UIDを取得または設定します。
			/// </summary>
			[DataMember(Name = "revit_unique_id")]
			public string UID { get; set; }

			/// <summary>
			/// 名前を取得または設定します。
			/// </summary>
			[DataMember(Name = "name")]
			public string Name { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの空調系統機器データを表すクラスです。
		/// </summary>
		[DataContract]
		public class AirConditionerEquipmentData
		{
			#region properties

			/// <summary>
			/// 階IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "floor_id")]
			public int Floor { get; set; }

			/// <summary>
			/// 室IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "room_id")]
			public int Room { get; set; }

			/// <summary>
			/// 仕様IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "ac_id")]
			public int Spec { get; set; }

			/// <summary>
			/// ユニットタイプを取得または設定します。
			/// </summary>
			[DataMember(Name = "unit_type")]
			public UnitType UnitType { get; set; }

			/// <summary>
			/// 設置型を取得または設定します。
			/// </summary>
			[DataMember(Name = "installation_type")]
			public InstallationType InstallationType { get; set; }

			/// <summary>
			/// 記号番号を取得または設定します。
			/// </summary>
			[DataMember(Name = "symbol_number")]
			public string PartsCode { get; set; }

			/// <summary>
			/// 台数を取得または設定します。
			/// </summary>
			[DataMember(Name = "count")]
			public int Count { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの換気系統機器データを表すクラスです。
		/// </summary>
		[DataContract]
		public class VentilationEquipmentData
		{
			#region properties

			/// <summary>
			/// 階IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "floor_id")]
			public int Floor { get; set; }

			/// <summary>
			/// 室IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "room_id")]
			public int Room { get; set; }

			/// <summary>
			/// 仕様IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "ventilation_id")]
			public int Spec { get; set; }

			/// <summary>
			/// ユニットタイプを取得または設定します。
			/// </summary>
			[DataMember(Name = "unit_type")]
			public UnitType UnitType { get; set; }

			/// <summary>
			/// 給排気の別を取得または設定します。
			/// </summary>
			[DataMember(Name = "supply_exhaust_type")]
			public VentilationType Type { get; set; }

			/// <summary>
			/// 設置型を取得または設定します。
			/// </summary>
			[DataMember(Name = "installation_type")]
			public InstallationType InstallationType { get; set; }

			/// <summary>
			/// 記号番号を取得または設定します。
			/// </summary>
			[DataMember(Name = "symbol_number")]
			public string PartsCode { get; set; }

			/// <summary>
			/// 台数を取得または設定します。
			/// </summary>
			[DataMember(Name = "count")]
			public int Count { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの空調系統データを表すクラスです。
		/// </summary>
		[DataContract]
		public class AirConditionerSystemData
		{
			#region properties

			/// <summary>
			/// IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "id")]
			public int ID { get; set; }

			/// <summary>
			/// 名前を取得または設定します。
			/// </summary>
			[DataMember(Name = "name")]
			public string Name { get; set; }

			/// <summary>
			/// 空調系統機器の一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "ac_appliances")]
			public AirConditionerEquipmentData[] Equipments { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの換気系統データを表すクラスです。
		/// </summary>
		[DataContract]
		public class VentilationSystemData
		{
			#region properties

			/// <summary>
			/// IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "id")]
			public int ID { get; set; }

			/// <summary>
			/// 名前を取得または設定します。
			/// </summary>
			[DataMember(Name = "name")]
			public string Name { get; set; }

			/// <summary>
			/// 換気系統機器の一覧を取得または設定します。
			/// </summary>
			[DataMember(Name = "ventilation_appliances")]
			public VentilationEquipmentData[] Equipments { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの機器データを表すクラスです。
		/// </summary>
		[DataContract]
		public class SpecData
		{
			#region properties
			/// <summary>
			/// IDを取得または設定します。
			/// </summary>
			[DataMember(Name = "id")]
			public int ID { get; set; }

			/// <summary>
			/// 型番を取得または設定します。
			/// </summary>
			[DataMember(Name = "model_number")]
			public string ModelNumber { get; set; }

			/// <summary>
			/// 名称を取得または設定します。
			/// </summary>
			[DataMember(Name = "model_name")]
			public string ModelName { get; set; }

			/// <summary>
			/// 周波数を取得または設定します。
			/// </summary>
			[DataMember(Name = "power_frequency")]
			public string PowerFrequency { get; set; }

			/// <summary>
			/// 相を取得または設定します。
			/// </summary>
			[DataMember(Name = "power_phase")]
			public int? PowerPhase { get; set; }

			/// <summary>
			/// 電圧を取得または設定します。
			/// </summary>
			[DataMember(Name = "power_voltage")]
			public int? PowerVoltage { get; set; }

			/// <summary>
			/// 幅を取得または設定します。
			/// </summary>
			[DataMember(Name = "width")]
			public double? Width { get; set; }

			/// <summary>
			/// 高さを取得または設定します。
			/// </summary>
			[DataMember(Name = "height")]
			public double? Height { get; set; }

			/// <summary>
			/// 奥行を取得または設定します。
			/// </summary>
			[DataMember(Name = "depth")]
			public double? Depth { get; set; }

			/// <summary>
			/// 重量を取得または設定します。
			/// </summary>
			[DataMember(Name = "weight")]
			public double? Weight { get; set; }

			/// <summary>
			/// B-LOOP上で手動入力かどうかを取得または設定します。
			/// </summary>
			[DataMember(Name = "is_user_input")]
			public bool UserInput { get; set; }
			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの空調機器データを表すクラスです。
		/// </summary>
		[DataContract]
		public class AirConditionerSpecData : SpecData
		{
			#region properties

			/// <summary>
			/// 室内室外を取得または設定します。
			/// </summary>
			[DataMember(Name = "in_out_type")]
			public string Type { get; set; }

			/// <summary>
			/// ユニットタイプを取得または設定します。
			/// </summary>
			[DataMember(Name = "unit_type")]
			public UnitType UnitType { get; set; }

			/// <summary>
			/// セット品番を取得または設定します。
			/// </summary>
			[DataMember(Name = "model_set_number")]
			public string ModelSetNumber { get; set; }

			/// <summary>
			/// 冷房能力を取得または設定します。
			/// </summary>
			[DataMember(Name = "cooling_capacity")]
			public double? CoolingCapacity { get; set; }

			/// <summary>
			/// 暖房能力を取得または設定します。
			/// </summary>
			[DataMember(Name = "heating_capacity")]
			public double? HeatingCapacity { get; set; }

			/// <summary>
			/// 冷房時消費電力を取得または設定します。
			/// </summary>
			[DataMember(Name = "cooling_power_consumption")]
			public double? CoolingPowerConsumption { get; set; }

			/// <summary>
			/// 暖房時消費電力を取得または設定します。
			/// </summary>
			[DataMember(Name = "heating_power_consumption")]
			public double? HeatingPowerConsumption { get; set; }

			/// <summary>
			/// 冷房時ガス消費量を取得または設定します。
			/// </summary>
			[DataMember(Name = "cooling_gas_consumption")]
			public double? CoolingGasConsumption { get; set; }

			/// <summary>
			/// 暖房時ガス消費量を取得または設定します。
			/// </summary>
			[DataMember(Name = "heating_gas_consumption")]
			public double? HeatingGasConsumption { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの換気機器データを表すクラスです。
		/// </summary>
		[DataContract]
		public class VentilationSpecData : SpecData
		{
			#region properties

			/// <summary>
			/// ユニットタイプを取得または設定します。
			/// </summary>
			[DataMember(Name = "unit_type")]
			public UnitType UnitType { get; set; }

			/// <summary>
			/// 定格風量を取得または設定します。
			/// </summary>
			[DataMember(Name = "air_volume")]
			public double? AirVolume { get; set; }

			/// <summary>
			/// 定格機外静圧を取得または設定します。
			/// </summary>
			[DataMember(Name = "static_pressure")]
			public double? StaticPressure { get; set; }

			/// <summary>
			/// 消費電力を取得または設定します。
			/// </summary>
			[DataMember(Name = "power_consumption")]
			public double? PowerConsumption { get; set; }

			#endregion
			#region methods

			#endregion
		}

		/// <summary>
		/// B-LOOPの機器設置パーツの一致検索用データを表すクラスです。
		/// </summary>
		public class SearchPartsData
		{
			#region properties

			/// <summary>
			/// 所属する検索用パーツシートのパーツの位置を取得または設定します。
			/// </summary>
			public PartsType Type { get; set; }
			/// <summary>
			/// 検索用パーツシートのパーツを取得または設定します。
			/// </summary>
			public PartsSearchItem SearchItem { get; set; }
			/// <summary>
			/// ツリー項目を取得または設定します。
			/// </summary>
			public SpotPartsTreeItem TreeItem { get; set; }
			/// <summary>
			/// パーツを取得または設定します。
			/// </summary>
			public PartsItem PartsItem { get; set; }

			#endregion
			#region methods

			#endregion
		}
		
		/// <summary>
		/// 機器設置パーツの配置データを保持するクラスです。
		/// </summary>
		public class PartsArrangementData
		{
			#region properties

			/// <summary>
			/// 系統の種類を取得または設定します。
			/// </summary>
			public ArrangementKind Kind { get; set; }
			/// <summary>
			/// 階のIDを取得または設定します。
			/// </summary>
			public int FloorID { get; set; }
			/// <summary>
			/// 階の名称を取得または設定します。
			/// </summary>
			public string Floor { get; set; }
			/// <summary>
			/// 室のIDを取得または設定します。
			/// </summary>
			public int RoomID { get; set; }
			/// <summary>
			/// 室の名称を取得または設定します。
			/// </summary>
			public string Room { get; set; }
			/// <summary>
			/// 系統名を取得または設定します。
			/// </summary>
			public string SystemName { get; set; }
			/// <summary>
			/// 記号を取得または設定します。
			/// </summary>
			public string PartsCode { get; set; }
			/// <summary>
			/// 型番、形名を取得または設定します。
			/// </summary>
			public string Model { get; set; }
			/// <summary>
			/// ツリーのタブを取得または設定します。
			/// </summary>
			public string TreeTabName { get; set; }
			/// <summary>
			/// ツリーのリストを取得または設定します。
			/// </summary>
			public string TreeListName { get; set; }
			/// <summary>
			/// 部材名を取得または設定します。
			/// </summary>
			public string PartsName { get; set; }
			/// <summary>
			/// 設置場所を取得または設定します。
			/// </summary>
			public InstallationHeight InstallationHeight { get; set; }
			/// <summary>
			/// 台数を取得または設定します。
			/// </summary>
			public int Count { get; set; }
			/// <summary>
			/// 型番に該当するB-LOOPの機器データを取得または設定します。
			/// </summary>
			public SpecData SpecData { get; set; }
			/// <summary>
			/// 型番に該当する検索パーツデータを取得または設定します。
			/// </summary>
			public SearchPartsData SearchPartsData { get; set; }
			#endregion
			#region methods

			/// <summary>
			/// 自身のコピーを作成します。
			/// </summary>
			/// <returns>コピーを返します。</returns>
			public PartsArrangementData Clone()
			{
				// Copies every property one by one. SpecData and SearchPartsData are class
				// references, so the copy shares those objects with the original rather than
				// holding its own; a change made through one copy's matched part shows in the
				// other.
				PartsArrangementData data = new PartsArrangementData();
				data.Kind = this.Kind;
				data.FloorID = this.FloorID;
				data.Floor = this.Floor;
				data.RoomID = this.RoomID;
				data.Room = this.Room;
				data.SystemName = this.SystemName;
				data.PartsCode = this.PartsCode;
				data.Model = this.Model;
				data.TreeTabName = this.TreeTabName;
				data.TreeListName = this.TreeListName;
				data.PartsName = this.PartsName;
				data.InstallationHeight = this.InstallationHeight;
				data.Count = this.Count;
				data.SpecData = this.SpecData;
				data.SearchPartsData = this.SearchPartsData;

				return data;
			}

			#endregion
		}
		#endregion

		#region private data
		#region constant
		#endregion
		#region variables

		/// <summary>
		/// Created in OnInitialize. Its start button is the only entry point of an arrangement run,
		/// through StartButtonClicked.
		/// </summary>
		private BLoopPartsArrangementPanel panel;

		// パーツシートと検索データベース
		private ValleLia.Databases.PartsSheets makerPartsSheetsLocal;
		/// <summary>
		/// The two sharing sheet sets and the two sharing search databases are created only when
		/// sharing parts is enabled at initialization and stay null otherwise. SearchParts reads
		/// them only under the same setting check, so it relies on that setting reading the same at
		/// both points.
		/// </summary>
		private ValleLia.Databases.PartsSheets makerPartsSheetsSharing;
		/// <summary>
		/// Local user sheets, searched third in SearchParts after the two maker stores.
		/// </summary>
		private ValleLia.Databases.PartsSheets userPartsSheetsLocal;
		private ValleLia.Databases.PartsSheets userPartsSheetsSharing;
		/// <summary>
		/// Sheets of the program's own parts. Generic parts and the dummy part both take their
		/// PartsItem from here.
		/// </summary>
		private ValleLia.Databases.PartsSheets systemPartsSheets;
		/// <summary>
		/// Each search database indexes the folders and items of one store. SearchParts adds search
		/// sheets to it on demand when a tree item's folder is not yet indexed.
		/// </summary>
		private PartsSearchDatabase makerPartsSearchDatabaseLocal;
		private PartsSearchDatabase makerPartsSearchDatabaseSharing;
		private PartsSearchDatabase userPartsSearchDatabaseLocal;
		private PartsSearchDatabase userPartsSearchDatabaseSharing;
		/// <summary>
		/// Used only by the generic part search, to find the search item for a fixed part ID.
		/// </summary>
		private PartsSearchDatabase systemPartsSearchDatabase;

		// 検索結果のキャッシュです。
		private Dictionary<string, SearchPartsData> partsCache;
		/// <summary>
		/// partsCache is keyed by GetKey (model number and frequency) and this cache by
		/// GetGenericKey (spec type, unit type and installation type). Both hold only successful
		/// lookups, so a miss is searched again on its next row, and both live as long as the
		/// command instance.
		/// </summary>
		private Dictionary<string, SearchPartsData> genericPartsCache;
		
		// 室の保存場所です。
		private EntityKeyDictionary<Zone> rooms;
		/// <summary>
		/// Filled once by CreateRoomCache alongside rooms. It maps a zone's BaseFloor name to its
		/// room zones in scan order, which GetRoom(floor, name) walks to find a room by name.
		/// </summary>
		private Dictionary<string, List<Zone>> roomFloorDictionary;

		#endregion
		#region methods

		#endregion
		#region event handlers

		#endregion
		#endregion

		#region constructor

		/// <summary>
		/// <see cref="BLoopPartsArrangement"/>
		/// クラスのインスタンスを構築します。
		/// </summary>
		public BLoopPartsArrangement() : base()
		{
		}

		#endregion

		#region Command メソッド

		/// <summary>
		/// コマンドの開始前に呼び出されます。
		/// </summary>
		/// <param name="cmd">
		/// 起動したコマンドの一覧が格納された配列です。
		/// </param>
		/// <param name="args">
		/// メニューやツール バーから渡された引数で上書きされる起動コマンドの一覧の配列です。
		/// </param>
		/// <param name="selectEntity">
		/// 必要な構成要素を選択するためにこのコマンドにより使用されるメソッド
		/// です。
		/// </param>
		/// <returns>
		/// 成功した時は true を返します。失敗した時は false を返します。
		/// </returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Without the add-in flag the command refuses to start, and the panel, sheets, search
			// databases and caches all stay unset.
			if (!ValleLia.Application.Info.BLoopAddin)
			{
				ValleLia.Application.Message.Error("アドインの追加を行ってください。");

				GC.KeepAlive(this);
				return false;
			}

			// パネル
			this.panel = new BLoopPartsArrangementPanel();
			// Nothing is read or placed until this button is clicked; the handler ends the command
			// only when the run succeeds.
			this.panel.StartButtonClicked += new EventHandler(this.StartButtonClicked);
			this.AddPanel(this.panel);

			// シート
			this.makerPartsSheetsLocal = new PartsSheets();
			// Each sheet set is tagged with the file type of the store it stands for. SearchParts
			// pairs each set with the search database and spot parts tree of that same store.
			this.makerPartsSheetsLocal.FileType = PartsSheetFileTypes.MakerLocal;
			this.userPartsSheetsLocal = new PartsSheets();
			this.userPartsSheetsLocal.FileType = PartsSheetFileTypes.UserLocal;
			this.systemPartsSheets = new PartsSheets();
			this.systemPartsSheets.FileType = PartsSheetFileTypes.System;

			// 検索データベース
			this.makerPartsSearchDatabaseLocal = new PartsSearchDatabase(
				ValleLia.Application.Directories.Parts.CommonMakerSearchSheets, false);
			this.userPartsSearchDatabaseLocal = new PartsSearchDatabase(
				ValleLia.Application.Directories.Parts.CommonUserSearchSheets, false);
			// The program's search sheets back SearchGenericParts. This is the only search
			// database here built with true as its second argument.
			this.systemPartsSearchDatabase = new PartsSearchDatabase(
				ValleLia.Application.Directories.Parts.ProgramSearchSheets, true);
			
			// キャッシュ
			this.partsCache = new Dictionary<string, SearchPartsData>();
			// Both caches start empty for each command instance, so results from an earlier use of
			// the command are not reused.
			this.genericPartsCache = new Dictionary<string, SearchPartsData>();

			// The sharing fields are non-null only if this setting was on at this point.
			// SearchParts checks the setting again before touching them.
			if (ValleLia.Application.SharingSettings.EnabledSharingParts)
			{
				// シート
				this.makerPartsSheetsSharing = new PartsSheets();
				this.makerPartsSheetsSharing.FileType = PartsSheetFileTypes.MakerSharing;
				this.userPartsSheetsSharing = new PartsSheets();
				this.userPartsSheetsSharing.FileType = PartsSheetFileTypes.UserSharing;

				// 検索データベース
				this.makerPartsSearchDatabaseSharing = new PartsSearchDatabase(
					ValleLia.Application.SharingSettings.FullPathMakerPartsSearchSheet, false);
				this.userPartsSearchDatabaseSharing = new PartsSearchDatabase(
					ValleLia.Application.SharingSettings.FullPathPartsSearchSheet, false);
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// コマンドの直前に呼び出されます。
		/// </summary>
		public override void OnStart()
		{
			// 入力メッセージ
			this.OperationMessage = "[開始する]ボタンを押します。";
		}

		/// <summary>
		/// コマンドの終了時に呼び出されます。
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// B-LOOPのデータから自動配置を行います。
		/// </summary>
		/// <param name="partsArrangementDataArray">配置するデータの配列です。</param>
		/// <returns>成功した時は true を返します。</returns>
		private bool ArrangementParts(PartsArrangementData[] partsArrangementDataArray)
		{
			// Any exception from the room cache, the dialog, deletion or placement lands in the
			// catch below. That catch shows the message and cancels the pending entity updates.
			try
			{
				// 室情報のキャッシュを作成
				this.CreateRoomCache();

				// 確認ダイアログ
				BLoopPartsArrangementDialog dialog = new BLoopPartsArrangementDialog(
					this.FloorHeightSetting, this.ZoneSettingWithExternal);
				// The dialog receives every cached room and the rows built from the file, together
				// with the floor height and zone settings.
				dialog.SetRoomEntities(this.rooms.Values);
				dialog.SetPartsArrangementData(partsArrangementDataArray);

				if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
				{
					// Cancelling the dialog returns before anything is deleted or created, so the
					// drawing is unchanged.
					return false;
				}

				// Deletion and placement both work on the array the dialog hands back, not on the
				// argument passed in.
				PartsArrangementData[] partsArrangementData = dialog.GetPartsArrangementData();

				// 既存の配置済み機器部材を削除します
				if (!this.DeleteParts(partsArrangementData))
				{
					// Pending updates are cancelled so that a failed delete leaves the drawing as
					// it was.
					this.CancelUpdateEntities();
					return false;
				}

				// 室ごとにデータをまとめます
				EntityKeyLookup<PartsArrangementData> lookup = new EntityKeyLookup<PartsArrangementData>();

				// Rows whose floor and room names don't resolve to a cached room are dropped here,
				// so they are neither placed nor counted. DeleteParts applies the same rule, so
				// the old parts of such rows stay as well.
				foreach (PartsArrangementData data in partsArrangementData)
				{
					Zone room = this.GetRoom(data.Floor, data.Room);

					if (room == null)
					{
						continue;
					}
					else
					{
						// Grouping by the room's EntityKey lets all units of one room share one
						// set of evenly spaced points, so units from different rows of the same
						// room don't land on each other.
						lookup.Add(room.EntityKey, data);
					}
				}

				// 室ごとに配置
				int count = 0;

				foreach (LookupGroup<EntityKey, PartsArrangementData> group in lookup)
				{
					// 室を取得
					Zone room = this.GetRoom(group.Key);

					if (room == null)
					{
						continue;
					}

					// 台数
					int groupCount = 0;

					// groupCount is the total number of units in the room. For example, rows with
					// counts 2 and 3 ask GetBasePoints for 5 points.
					foreach (PartsArrangementData newData in group)
					{
						groupCount += newData.Count;
					}

					// 座標リスト
					PointArray basePoints = this.GetBasePoints(room, groupCount);

					// If the room yields no points, or a different number than asked for, the
					// whole room is skipped. Its units are not placed and not added to the final
					// count.
					if (basePoints == null || basePoints.Count != groupCount)
					{
						continue;
					}

					// 室内に配置
					int baseGroupIndex = 0;

					// baseGroupIndex walks through the shared points. With counts 2 then 3, the
					// first row takes points 0 and 1, and the second row takes points 2, 3 and 4.
					foreach (PartsArrangementData data in group)
					{
						// 部材を取得
						PartsItem partsItem = data.SearchPartsData.PartsItem;

						// LPテーブル準備
						this.SetDrawingCache(partsItem, data.SearchPartsData.Type == PartsType.MakerSharing ||
							data.SearchPartsData.Type == PartsType.UserSharing);

						// レイヤー
						uint layerID = this.GetLayerID(data.SearchPartsData.TreeItem);

						// プロパティを取得
						var checkState = dialog.GetCheckBoxState();

						// Properties are built once per row and shared by every unit of that row.
						// The check box state is read from the dialog, which has already closed,
						// so it is the same for every row.
						PartsDatas properties = this.GetProperties(partsItem, data.SpecData, data.SearchPartsData.Type, data.Kind, data.SystemName, checkState);

						// 高さの補正
						double z = 0.0;

						// Installation height becomes a Z offset added to the floor-level point.
						// Above ceiling adds the plan's above-ceiling offset to the room's space
						// height; ceiling uses the space height; wall uses the plan's up-facility
						// offset; floor and any other value keep 0.
						if (data.InstallationHeight == InstallationHeight.AboveCeiling)
						{
							// 天井裏
							z = this.Database.PlanHeightSettings
								[ValleLia.Tools.PlanHeightSettings.HeightKeys.AboveCeilingHeightOffSet.ToString()] + room.SpaceHeight;
						}
						else if (data.InstallationHeight == InstallationHeight.Ceiling)
						{
							// 天井面
							z = room.SpaceHeight;
						}
						else if (data.InstallationHeight == InstallationHeight.Wall)
						{
							// 壁面
							z = this.Database.PlanHeightSettings
								[ValleLia.Tools.PlanHeightSettings.HeightKeys.UpFacilityHeightOffSet.ToString()];
						}

						// 台数分だけ配置
						for (int i = 0; i < data.Count; i++)
						{
							// Unit i of this row uses the point at i plus the number of points
							// already taken by earlier rows of the same room.
							Point point = basePoints[i + baseGroupIndex];
							point.Z += z;

							// Placement stops at the first unit that can't be created, and the run
							// reports failure.
							if (this.CreateEntity(partsItem, point, data.Floor, layerID, data.PartsCode, properties) == null)
							{
								return false;
							}
						}

						baseGroupIndex += data.Count;
					}

					// count only grows for rooms whose points matched, so the final message
					// reports the units actually placed.
					count += groupCount;
				}

				// 更新を確定する
				this.FlushUpdateEntities();

				// Called after the updates are flushed. It reads the ID and ExternalID of each
				// entity that CreateEntity recorded during this run.
				this.TryAddEntityTreeSetting();

				// メッセージ
				ValleLia.Application.MessageBox.ShowInformation(string.Format("{0}台の機器を自動配置しました。", count), this.Name);

				return true;
			}
			catch (Exception e)
			{
				// Error path: the exception message is shown under the command name, and the
				// pending entity updates are cancelled.
				ValleLia.Application.MessageBox.ShowError(string.Format("部材の配置中にエラーが発生しました。({0})", e.Message), this.Name);
				this.CancelUpdateEntities();
				return false;
			}
		}

		/// <summary>
		/// JSONファイルから自動配置を行います。
		/// </summary>
		/// <param name="path">JSONファイルのパスです。</param>
		/// <returns>成功した時は true を返します。</returns>
		private bool ArrangementParts(string path)
		{
			// テンポラリ
			string folder = ValleLia.Application.Temporary.CreateFolder();
			// The inner try reports load errors. The outer finally removes the temporary folder
			// however the call ends: after loading, after placing, or after reporting an error.
			try
			{
				try
				{
					// ファイルを解凍する
					ValleLia.Application.Zip.Decompress(path, folder, "ZIP_PASSWORD_PLACEHOLDER",
						null);

					// パーツ情報データ作成
					string appliancePath = Path.Combine(folder, "Appliance.json");
					// The unpacked archive must hold Appliance.json at its top level. A missing
					// file fails in LoadJson and is reported by the catch below.
					var partsArrangementDataArray = this.CreatePartsArrangementDataArray(appliancePath);

					GC.KeepAlive(this);
					// Placement runs while the temporary folder still exists, but it only uses
					// data already read into memory.
					return this.ArrangementParts(partsArrangementDataArray);
				}
				catch (Exception e)
				{
					// Placement catches its own exceptions, so this message covers unpacking the
					// archive and reading the selection data.
					ValleLia.Application.MessageBox.ShowError(string.Format("選定データの読み込み中にエラーが発生しました。({0})", e.Message), this.Name);
					GC.KeepAlive(this);
					return false;
				}
			}
			finally
			{
				// テンポラリを削除
				ValleLia.Application.Temporary.DeleteFolder(folder);
			}
		}

		/// <summary>
		/// B-LOOPのデータから自動配置を行います。
		/// </summary>
		/// <returns>成功した時は true を返します。</returns>
		private bool ArrangementParts()
		{
			// 選定データ読み込み
			// 前回選択したフォルダパスを取得する為のキー
			string folderKey = "BLoopPartsArrangement.Folder";
			// The last used folder is stored under a fixed parameter key and becomes the dialog's
			// start directory.
			string initDir = ValleLia.Application.Parameters.GetDirectory(folderKey);

			// 選択ダイアログ
			OpenFileDialog fileDialog = new OpenFileDialog();
			// Only files with the selection-data extension are offered. The path overload treats
			// the chosen file as an archive to unpack.
			fileDialog.Filter = string.Concat("選定データ", "(*.RebroLinkFromBLoop)|*.RebroLinkFromBLoop");
			fileDialog.InitialDirectory = initDir;
			fileDialog.RestoreDirectory = true;

			// Cancelling returns false, so the command stays open and the button can be pressed
			// again.
			if (ValleLia.Application.ModalDialog.Show(fileDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}

			// フォルダを記録しておく
			string path = fileDialog.FileName;
			folderKey = "BLoopPartsArrangement.Folder";
			// The folder is saved before loading starts, so it is remembered even when reading or
			// placement later fails.
			ValleLia.Application.Parameters.Dictionary[folderKey] = Path.GetDirectoryName(path);

			bool result = this.ArrangementParts(fileDialog.FileName);

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 配置済みの機器部材を削除します。
		/// </summary>
		/// <param name="partsArrangementDataArray">配置するデータの配列です。</param>
		/// <returns>成功した時はtrueを返します。</returns>
		private bool DeleteParts(PartsArrangementData[] partsArrangementDataArray)
		{
			// 記号ごとに既存の機器部材を集めます
			var partsCodes = new Dictionary<string, DbEntities>();

			// First pass: collect the distinct non-empty part codes of all rows. Each code gets an
			// empty bucket for the existing entities that carry it.
			for (int i = 0; i < partsArrangementDataArray.Length; i++)
			{
				var data = partsArrangementDataArray[i];

				if (!string.IsNullOrEmpty(data.PartsCode) && !partsCodes.ContainsKey(data.PartsCode))
				{
					partsCodes.Add(data.PartsCode, new DbEntities());
				}
			}

			DbEntities found = null, targets = null;

			// 本データベースから記号の一致する機器部材を洗い出す
			foreach (DbEntity entity in Database.get_Entities(typeof(FacilityEntity)))
			{
				FacilityEntity f = entity as FacilityEntity;

				if (f == null)
				{
					continue;
				}

				// Only facility entities with part codes enabled and a non-empty code are
				// candidates; every other entity is never deleted here.
				if (!f.EnablePartsCode)
				{
					continue;
				}

				if (string.IsNullOrEmpty(f.PartsCode))
				{
					continue;
				}
				found = null;
				// Entities whose code appears in none of the imported rows are left alone.
				if (!partsCodes.TryGetValue(f.PartsCode, out found))
				{
					continue;
				}

				// After this loop each bucket holds every matching entity of the main database,
				// whatever room it is in.
				found.Add(entity);
			}

			// 部屋ごとに削除対象を洗い出す
			DbEntities entities = new DbEntities();

			// Second pass: narrow each row's bucket to that row's room. Rows without a resolved
			// room, or without a code, delete nothing.
			foreach (var data in partsArrangementDataArray)
			{
				Zone room = this.GetRoom(data.Floor, data.Room);

				if (room == null)
				{
					continue;
				}

				// 削除対象データ
				targets = null;
				if (string.IsNullOrEmpty(data.PartsCode) || !partsCodes.TryGetValue(data.PartsCode, out targets))
				{
					continue;
				}

				// 室の範囲
				var drawingZone = room.Database.Zones.FindZone(room.ID);

				// 室内部
				foreach (DbEntity entity in targets)
				{
					FacilityEntity f = entity as FacilityEntity;

					if (f == null)
					{
						continue;
					}
					var basePoint = f.BasePoint;
					// The zone's simple range is a quick first test. Only points inside it are
					// checked against the room outline with IsInSidePoint.
					if (!drawingZone.SimpleRange.Contains(basePoint))
					{
						continue;
					}

					if (!room.IsInSidePoint(basePoint))
					{
						continue;
					}

					// An existing part is removed only if its base point lies in the room of a row
					// carrying the same code.
					entities.Add(entity);
				}
			}

			// 集約図形の子も削除対象に加えます
			foreach (var pair in Container.GetContainerEntities(entities))
			{
				// For each container holding some of the targets, the first-level nodes used for
				// replacement are resolved, and their entities are added to the delete set too.
				var owner = this.FindEntity(pair.Key) as Container;
				var containerNodes = pair.Value;

				if (owner == null)
				{
					continue;
				}

				// 置き換えで消す第一階層を取ってくる
				List<ContainerNode> children = owner.GetNodesPartsArrangementFirstLevel(containerNodes);

				// A container with no such first-level nodes adds nothing.
				if (children == null || children.Count == 0)
				{
					continue;
				}

				// 削除対象に追加
				owner.GetNodesEntities(children, ref entities);
			}

			// 本データベースから削除
			this.DeleteEntities(entities);

			// Returns true once deletion has been issued. Any error reaches the caller as an
			// exception instead.
			return true;
		}

		/// <summary>
		/// 機器のパーツ情報データを生成します。
		/// </summary>
		/// <param name="path">Appliance.json のパス</param>
		private BLoopPartsArrangement.PartsArrangementData[] CreatePartsArrangementDataArray(string path)
		{
			// 進捗
			ValleLia.Application.ProgressBar.Start(false, "選定データの読み込み", 0, 1000, 1, 100);

			// The finally ends the progress bar even when reading or matching throws.
			try
			{
				// B-LOOP情報
				FileData fileData = this.LoadJson(path);

				// Lookup tables by ID for floors, rooms, both spec kinds, and room to floor. The
				// sizes are only initial capacities. Dictionary.Add throws on a repeated key,
				// which the caller reports as a load error.
				var floorIDs = new Dictionary<int, FloorData>(fileData.Rooms.Length);
				var roomIDs = new Dictionary<int, RoomData>(fileData.Rooms.Length);
				var airConditionerSpecs = new Dictionary<ulong, AirConditionerSpecData>(fileData.AirConditionerSpecs.Length);
				var ventilationSpecs = new Dictionary<ulong, VentilationSpecData>(fileData.VentilationSpecs.Length);
				var floorRoomIDs = new Dictionary<int, int>(fileData.Rooms.Length);

				foreach (var floorData in fileData.Floors)
				{
					floorIDs.Add(floorData.ID, floorData);
				}

				foreach (var roomData in fileData.Rooms)
				{
					roomIDs.Add(roomData.ID, roomData);
				}

				// Spec IDs can repeat across unit types, so the key combines both. For example,
				// unit type IndoorUnit (1100) with ID 7 gives 1100 × 4294967296 + 7; for a
				// non-negative ID the two parts don't overlap.
				foreach (var acData in fileData.AirConditionerSpecs)
				{
					// 必ずuint.MaxValue + 1で桁上がりします
					ulong unitTypeField = (ulong)acData.UnitType * (ulong)4294967296;

					// 上位32ビットにunitType、下位32ビットにIDを入れて一意なキーとします
					airConditionerSpecs.Add((ulong)acData.ID + unitTypeField, acData);
				}

				foreach (var vData in fileData.VentilationSpecs)
				{
					// 必ずuint.MaxValue + 1で桁上がりします
					ulong unitTypeField = (ulong)vData.UnitType * (ulong)4294967296;

					// 上位32ビットにunitType、下位32ビットにIDを入れて一意なキーとします
					ventilationSpecs.Add((ulong)vData.ID + unitTypeField, vData);
				}

				// Maps every room ID listed under a floor to that floor's ID. A room listed under
				// two floors makes Add throw.
				foreach (var floor in fileData.Floors)
				{
					if (floor.Rooms != null && floor.Rooms.Length != 0)
					{
						foreach (var room in floor.Rooms)
						{
							floorRoomIDs.Add(room, floor.ID);
						}
					}
				}

				// 機器数をカウント
				int selectCount = 0;
				int index = 0;
				
				// selectCount is the number of equipment entries in both system lists. It is used
				// only to scale the progress bar.
				foreach (var system in fileData.AirConditionerSystems)
				{
					selectCount += system.Equipments.Length;
				}
				
				foreach (var system in fileData.VentilationSystems)
				{
					selectCount += system.Equipments.Length;
				}
				
				// 進捗
				ValleLia.Application.ProgressBar.Set(100);
				// One row is built per equipment entry, not per unit; Count carries the number of
				// units.
				List<PartsArrangementData> partsArrangementData = new List<PartsArrangementData>(selectCount);

				foreach (var system in fileData.AirConditionerSystems)
				{
					foreach(var equipment in system.Equipments)
					{
						// 階と室を取得
						int floorID = -1;
						string floor = null;
						string room = null;

						// A non-negative room ID finds the floor through the room's floor listing
						// and the room name through the room table. Either name stays null if its
						// lookup fails, and GetRoom later rejects that row.
						if (equipment.Room >= 0)
						{
							if (floorRoomIDs.TryGetValue(equipment.Room, out floorID))
							{
								if (floorIDs.TryGetValue(floorID, out var floorData))
								{
									floor = floorData.Name;
								}
							}
							
							if (roomIDs.TryGetValue(equipment.Room, out var roomData))
							{
								room = roomData.Name;
							}
						}
						else
						{
							// A negative room ID takes the floor from the entry's own floor ID and
							// uses a fixed room name. floorID stays -1 in this case, and placement
							// then needs a room zone with exactly that name on the floor.
							if (floorIDs.TryGetValue(equipment.Floor, out var floorData))
							{
								floor = floorData.Name;
							}
							
							room = "室外機置場";
						}

						// スペックを取得
						AirConditionerSpecData spec = null;
						SearchPartsData searchPartsData = null;

						// 必ずuint.MaxValue + 1で桁上がりします
						ulong unitTypeField = (ulong)equipment.UnitType * (ulong)4294967296;

						// 上位32ビットにunitType、下位32ビットにIDを入れた一意なキーで取得
						searchPartsData = null;
						// The spec is found with the same combined key as the table. On a miss,
						// spec stays null and the exact model search is skipped.
						if (airConditionerSpecs.TryGetValue((ulong)equipment.Spec + unitTypeField, out spec))
						{
							searchPartsData = this.SearchParts(spec);
						}

						// ファイルを検索
						if (searchPartsData == null)
						{
							// Fallbacks run in order: a generic system part chosen from the spec
							// and installation type, then the dummy part. With a null spec the
							// generic search matches neither spec type and returns null, so the
							// dummy part is used.
							searchPartsData = this.SearchGenericParts((SpecData)spec, equipment.InstallationType);
							if (searchPartsData == null)
							{
								searchPartsData = this.SearchDummyParts();
							}
						}
						
						// データを追加
						PartsArrangementData data = new PartsArrangementData();
						data.Kind = ArrangementKind.AirConditioner;
						data.FloorID = floorID;
						data.Floor = floor;
						data.RoomID = equipment.Room;
						data.Room = room;
						data.SystemName = system.Name;
						data.PartsCode = equipment.PartsCode;
						data.Model = spec != null ? spec.ModelNumber : null;
						// Tree tab and list names come from the tree item's parent. They stay null
						// when there is no tree item, as for the dummy part.
						data.TreeTabName = searchPartsData.TreeItem != null ? searchPartsData.TreeItem.Parent.ParentTreeTab.Name : null;
						data.TreeListName = searchPartsData.TreeItem != null ? searchPartsData.TreeItem.Parent.ParentTreeList.Name : null;
						// The name comes from the search item when there is one, and otherwise
						// from the parts item, as for the dummy part.
						data.PartsName = searchPartsData.SearchItem != null ? searchPartsData.SearchItem.Name : searchPartsData.PartsItem.ItemName;
						data.InstallationHeight = this.GetInstallationHeight(equipment.InstallationType);
						data.Count = equipment.Count;
						data.SpecData = spec;
						data.SearchPartsData = searchPartsData;

						partsArrangementData.Add(data);

						// 進捗
						index++;
						// Progress runs from 100 to 1000 over the entries. For example, with
						// selectCount 3 the first entry sets 1 × 900 / 3 + 100 = 400, and the last
						// sets 1000.
						ValleLia.Application.ProgressBar.Set((((index * 900) / selectCount) + 100));
					}
				}

				// Same steps as the air-conditioning loop; only the kind, the spec table and the
				// spec type differ.
				foreach (var system in fileData.VentilationSystems)
				{
					foreach (var equipment in system.Equipments)
					{
						// 階と室を取得
						int floorID = -1;
						string floor = null;
						string room = null;

						if (equipment.Room >= 0)
						{
							if (floorRoomIDs.TryGetValue(equipment.Room, out floorID))
							{
								if (floorIDs.TryGetValue(floorID, out var floorData))
								{
									floor = floorData.Name;
								}
							}

							if (roomIDs.TryGetValue(equipment.Room, out var roomData))
							{
								room = roomData.Name;
							}
						}
						else
						{
							if (floorIDs.TryGetValue(equipment.Floor, out var floorData))
							{
								floor = floorData.Name;
							}

							room = "室外機置場";
						}

						// スペックを取得
						VentilationSpecData spec = null;
						SearchPartsData searchPartsData = null;

						// 必ずuint.MaxValue + 1で桁上がりします
						ulong unitTypeField = (ulong)equipment.UnitType * (ulong)4294967296;

						// 上位32ビットにunitType、下位32ビットにIDを入れた一意なキーで取得
						searchPartsData = null;
						// Same combined key as for air conditioning, looked up in the ventilation
						// spec table.
						if (ventilationSpecs.TryGetValue((ulong)equipment.Spec + unitTypeField, out spec))
						{
							searchPartsData = this.SearchParts(spec);
						}

						// ファイルを検索
						if (searchPartsData == null)
						{
							// The ventilation spec also falls back to a generic part and then to
							// the dummy part.
							searchPartsData = this.SearchGenericParts((SpecData)spec, equipment.InstallationType);
							if (searchPartsData == null)
							{
								searchPartsData = this.SearchDummyParts();
							}
						}

						// データを追加
						PartsArrangementData data = new PartsArrangementData();
						data.Kind = ArrangementKind.Ventilation;
						data.FloorID = floorID;
						data.Floor = floor;
						data.RoomID = equipment.Room;
						data.Room = room;
						data.SystemName = system.Name;
						data.PartsCode = equipment.PartsCode;
						data.Model = spec != null ? spec.ModelNumber : null;
						data.TreeTabName = searchPartsData.TreeItem != null ? searchPartsData.TreeItem.Parent.ParentTreeTab.Name : null;
						data.TreeListName = searchPartsData.TreeItem != null ? searchPartsData.TreeItem.Parent.ParentTreeList.Name : null;
						data.PartsName = searchPartsData.SearchItem != null ? searchPartsData.SearchItem.Name : searchPartsData.PartsItem.ItemName;
						data.InstallationHeight = this.GetInstallationHeight(equipment.InstallationType);
						data.Count = equipment.Count;
						data.SpecData = spec;
						data.SearchPartsData = searchPartsData;

						partsArrangementData.Add(data);

						// 進捗
						index++;
						ValleLia.Application.ProgressBar.Set((((index * 900) / selectCount) + 100));
					}
				}

				GC.KeepAlive(this);

				// Rows come out air conditioning first, then ventilation, each in file order. The
				// dialog and the placement loops see them in this order.
				return partsArrangementData.ToArray();
			}
			finally
			{
				ValleLia.Application.ProgressBar.End();
			}
		}

		/// <summary>
		/// B-LOOPデータファイルを読み込みます。
		/// </summary>
		/// <param name="path">ファイルパスです。</param>
		private FileData LoadJson(string path)
		{
			// FileMode.Open throws when the file is missing. DataContractJsonSerializer matches
			// members by their DataMember names and reads enum fields such as unit_type from their
			// numeric values.
			using (FileStream file = new FileStream(path, FileMode.Open))
			{
				var serializer = new DataContractJsonSerializer(typeof(FileData));
				var result = (FileData)serializer.ReadObject(file);

				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// ツリー内のパーツを検索します。
		/// </summary>
		/// <param name="specData">機器データです。</param>
		/// <param name="partsSearchDatabase">検索データベースです。</param>
		/// <param name="partsSheets">パーツシートです。</param>
		/// <param name="tree">パーツツリーです。</param>
		private SearchPartsData SearchParts(SpecData specData, PartsSearchDatabase partsSearchDatabase,
			PartsSheets partsSheets, SpotPartsTree tree)
		{
			// ツリーを探索
			for (int i = 0; i < tree.TreeItemCount; i++)
			{
				// Each tree item names a sheet and a folder. The search database is asked for that
				// folder before anything is built.
				SpotPartsTreeItem item = tree.get_TreeItem(i);

				// シートの持つパーツの単位を取得
				PartsSearchFolder folder = partsSearchDatabase.FindFolder(item.SheetID, item.FolderID);

				// ローカルのパーツシートにしか登録されていない場合、検索用シートを作成してみる。
				if (folder == null)
				{
					// ローカルのパーツシートを取得
					PartsSheet partsSheet = partsSheets.GetPartsSheet(item.SheetID);

					// 取得失敗
					if (partsSheet == null)
					{
						// A sheet that is absent from this store can't be indexed, so the item is
						// skipped.
						continue;
					}
					// 検索用を作成
					PartsSearchSheet searchSheet = partsSheet.CreatePartsSearchSheet(ValleLia.Application.PropertyPartsOrder);

					// 失敗
					if (searchSheet == null)
					{
						// Building the search sheet uses the application's property order. If it
						// can't be built, the item is skipped.
						continue;
					}

					// 検索用シートを追加
					partsSearchDatabase.Add(searchSheet);

					// ローカルに保存可能ならキャッシュを作成
					if (!partsSearchDatabase.ReadOnly)
					{
						// The built sheet is added to the in-memory database in every case, and is
						// saved only when the database's ReadOnly is false.
						partsSearchDatabase.SaveSheet(searchSheet.ID);
					}

					// 検索
					folder = partsSearchDatabase.FindFolder(item.SheetID, item.FolderID);

					if (folder == null)
					{
						// If the folder is still missing after the built sheet was added, the item
						// is skipped.
						continue;
					}
				}

				// シートが非表示かを調べる
				if (folder.Hidden)
				{
					// Hidden folders and hidden items are never matched.
					continue;
				}

				// 探索
				foreach (PartsSearchItem searchItem in folder)
				{
					// 非表示になっているものは対象外
					if (searchItem.Hidden)
					{
						continue;
					}

					// 型番と周波数が一致するか
					if (this.IsMatch(item, searchItem, specData))
					{
						// The first match wins: tree items are tried in order, then the items of
						// each folder. The store Type is left for the calling overload to set.
						SearchPartsData data = new SearchPartsData();

						data.SearchItem = searchItem;
						data.TreeItem = item;
						data.PartsItem = partsSheets.GetPartsItem(item.SheetID, item.FolderID, searchItem.ID);
						return data;
					}
				}
			}

			// 再帰的に探す
			for (int i = 0; i < tree.Count; i++)
			{
				// Child trees are searched depth-first, and only after every item of this level
				// has been tried.
				var data = this.SearchParts(specData, partsSearchDatabase, partsSheets, tree[i]);

				if (data != null)
				{
					GC.KeepAlive(this);
					return data;
				}
			}

			return null;
		}

		/// <summary>
		/// 本アプリケーションの機器パーツを検索します。
		/// </summary>
		/// <param name="specData">機器データです。</param>
		private SearchPartsData SearchParts(SpecData specData)
		{
			// キャッシュが存在する場合はそれを利用
			SearchPartsData searchPartsData = null;
			// Two specs with the same model number and frequency share one cached result, whatever
			// their IDs or unit types.
			string partsJKey = this.GetKey(specData);
			searchPartsData = null;
			if (this.partsCache.TryGetValue(partsJKey, out searchPartsData))
			{
				GC.KeepAlive(this);
				return searchPartsData;
			}
			SpotPartsTree tree;
			PartsSheets partsSheets;
			string rootName;
			PartsSearchDatabase sdb;
			// ローカルメーカー
			rootName = "機器･器具[部材]";
			partsSheets = this.makerPartsSheetsLocal;
			sdb = this.makerPartsSearchDatabaseLocal;
			// Stores are tried in a fixed order: maker local, maker sharing, user local, user
			// sharing. Each uses the same root tree name, and the first store with a match decides
			// the part.
			tree = ValleLia.Application.SpotPartsTreeMakerLocal.FindTreeByName(rootName);
			searchPartsData = this.SearchParts(specData, sdb, partsSheets, tree);
			if (searchPartsData != null)
			{
				// Type records which store the match came from. For example, SetDrawingCache reads
				// light data from the sharing folder when the type is MakerSharing or UserSharing.
				searchPartsData.Type = PartsType.MakerLocal;
				this.partsCache.Add(partsJKey, searchPartsData);
				GC.KeepAlive(this);
				return searchPartsData;
			}

			// 共有メーカー
			if (ValleLia.Application.SharingSettings.EnabledSharingParts)
			{
				rootName = "機器･器具[部材]";
				partsSheets = this.makerPartsSheetsSharing;
				sdb = this.makerPartsSearchDatabaseSharing;
				tree = ValleLia.Application.SpotPartsTreeMakerSharing.FindTreeByName(rootName);
				searchPartsData = this.SearchParts(specData, sdb, partsSheets, tree);
				if (searchPartsData != null)
				{
					searchPartsData.Type = PartsType.MakerSharing;
					this.partsCache.Add(partsJKey, searchPartsData);
					GC.KeepAlive(this);
					return searchPartsData;
				}
			}
			
			// ローカルユーザー
			rootName = "機器･器具[部材]";
			partsSheets = this.userPartsSheetsLocal;
			sdb = this.userPartsSearchDatabaseLocal;
			tree = ValleLia.Application.SpotPartsTreeUserLocal.FindTreeByName(rootName);
			searchPartsData = this.SearchParts(specData, sdb, partsSheets, tree);
			if (searchPartsData != null)
			{
				searchPartsData.Type = PartsType.UserLocal;
				this.partsCache.Add(partsJKey, searchPartsData);
				GC.KeepAlive(this);
				return searchPartsData;
			}

			// 共有ユーザー
			if (ValleLia.Application.SharingSettings.EnabledSharingParts)
			{
				// パーツを取得
				rootName = "機器･器具[部材]";
				partsSheets = this.userPartsSheetsSharing;
				sdb = this.userPartsSearchDatabaseSharing;
				tree = ValleLia.Application.SpotPartsTreeUserSharing.FindTreeByName(rootName);
				searchPartsData = this.SearchParts(specData, sdb, partsSheets, tree);
				if (searchPartsData != null)
				{
					searchPartsData.Type = PartsType.UserSharing;
					this.partsCache.Add(partsJKey, searchPartsData);
					GC.KeepAlive(this);
					return searchPartsData;
				}
			}

			// Misses are not cached, so the same model is searched again on its next row.
			return null;
		}

		/// <summary>
		/// 一般なパーツを検索します。
		/// </summary>
		/// <param name="specData">機器データです。</param>
		/// <param name="installationType">設置タイプです。</param>
		private SearchPartsData SearchGenericParts(VentilationSpecData specData, InstallationType installationType)
		{
			// 分かるのをひとつだけ
			string id = null;
			// Unit types outside these three groups, and installation types that a group doesn't
			// handle, leave id null and get the final fallback.
			switch (specData.UnitType)
			{
				case UnitType.OutdoorAirHandlingUnit:
				case UnitType.OutdoorAirHandlingUnitWithTotalHeatExchanger:
					// OA型
					switch (installationType)
					{
						case InstallationType.Unknown:
						case InstallationType.Ceiling:
						case InstallationType.CeilingHanging:
							// 天井埋込
							id = "GUID\\2-03-03-03-001\\127\\140";
							break;
						case InstallationType.Floor:
							// 床置
							id = "GUID\\2-03-03-03-001\\128\\140";
							break;
						case InstallationType.Wall:
							// 壁付
							id = "GUID\\2-03-03-03-001\\128\\140";
							break;
						default: break;
					}
					break;
				case UnitType.TotalHeatExchanger:
				case UnitType.SensibleHeatExchanger:
					// 熱交換器
					switch (installationType)
					{
						case InstallationType.Unknown:
						case InstallationType.Ceiling:
						case InstallationType.CeilingHanging:
						case InstallationType.Wall:
							// 壁掛、吊下、天埋
							id = "GUID\\2-03-04-06-001\\100\\15型";
							break;
						case InstallationType.Floor:
							// 床置
							id = "GUID\\2-03-04-06-005\\100\\150";
							break;
						default: break;
					}
					break;
				case UnitType.AirBlower:
				case UnitType.AirBlowerSupply:
				case UnitType.AirBlowerExhaust:
					// 送風機
					switch (installationType)
					{
						case InstallationType.Unknown:
						case InstallationType.Ceiling:
						case InstallationType.CeilingHanging:
							id = "GUID\\2-03-04-04-002\\100\\φ200";
							break;
						case InstallationType.Floor:
							// 床置
							id = "GUID\\2-03-04-01-005\\100\\168-130×200";
							break;
						case InstallationType.Wall:
							// 壁付
							id = "GUID\\2-03-04-05-001\\100\\10型";
							break;
						default: break;
					}
					break;
				default: break;
			}

			// 無ければφ200
			if (id == null)
			{
				// Because of this fallback, a ventilation spec always gets a system part ID; only
				// the air-conditioning overload can return null.
				id = "GUID\\2-03-04-04-002\\100\\φ200";
			}

			// The fixed ID is converted for the current language before any lookup. The search
			// item, tree item and parts item are then looked up separately from it.
			var partsID = (new PartsID(id)).GetPartsIDByLanguage();
			SearchPartsData data = new SearchPartsData();
			data.Type = PartsType.System;
			data.SearchItem = this.systemPartsSearchDatabase.FindItem(partsID);
			data.TreeItem = ValleLia.Application.SpotPartsTreeItemsSystem.FindParts(partsID.FolderFullID);
			data.PartsItem = this.systemPartsSheets.GetPartsItem(partsID);

			GC.KeepAlive(this);
			return data;
		}

		/// <summary>
		/// 一般なパーツを検索します。
		/// </summary>
		/// <param name="specData">機器データです。</param>
		/// <param name="installationType">設置タイプです。</param>
		private SearchPartsData SearchGenericParts(AirConditionerSpecData specData, InstallationType installationType)
		{
			// 分かるのをひとつだけ
			string id = null;

			// 室内機
			if (specData.Type == "室内機")
			{
				// Indoor unit types with an Unknown installation type, and any unit type not
				// listed here, fall through to the ceiling default below.
				switch (specData.UnitType)
				{
					case UnitType.IndoorUnit:
					case UnitType.IndoorUnitMulti:
					case UnitType.IndoorUnitPackage:
						if (installationType == InstallationType.Ceiling)
						{
							// 天井面
							id = "GUID\\2-03-03-03-001\\100\\28形";
						}
						else if (installationType == InstallationType.Floor)
						{
							// 床置
							id = "GUID\\2-03-03-03-001\\124\\140形";
						}
						else if (installationType == InstallationType.Wall ||
							installationType == InstallationType.CeilingHanging)
						{
							// 壁面壁掛
							id = "GUID\\2-03-03-03-001\\121\\36形";
						}
						break;
					case UnitType.OutdoorAirHandlingUnit:
					case UnitType.OutdoorAirHandlingUnitWithTotalHeatExchanger:
						// 外気処理
						if (installationType == InstallationType.Ceiling)
						{
							// 天井面
							id = "GUID\\2-03-03-03-001\\127\\140";
						}
						else if (installationType == InstallationType.Floor ||
							installationType == InstallationType.Wall ||
							installationType == InstallationType.CeilingHanging)
						{
							// 床置、壁面壁掛
							id = "GUID\\2-03-03-03-001\\128\\140";
						}
						break;
					default: break;
				}

				// 無ければ天井面
				if (id == null)
				{
					id = "GUID\\2-03-03-03-001\\100\\28形";
				}
			}
			else
			{
				// 室外機
				string 室外機 = "室外機";
				// A Type that is neither of the two compared strings leaves id null.
				if (specData.Type == 室外機)
				{
					if (specData.UnitType == UnitType.OutdoorUnitPackage)
					{
						id = "GUID\\2-03-03-01-002\\103\\1連";
					}
					else if (specData.UnitType == UnitType.OutdoorUnitMulti)
					{
						id = "GUID\\2-03-03-01-002\\103\\1連";
					}
					else if (specData.UnitType == UnitType.OutdoorUnitGHP)
					{
						id = "GUID\\2-03-03-01-004\\100\\450";
					}

					// 無ければ1連
					if (id == null)
					{
						// An outdoor unit type other than the three listed here gets the same part
						// as the package and multi types.
						id = "GUID\\2-03-03-01-002\\103\\1連";
					}
				}
			}

			// 無い
			if (id == null)
			{
				// With no ID there is nothing to look up. The caller then falls back to the dummy
				// part, and nothing is cached.
				GC.KeepAlive(this);
				return null;
			}

			var partsID = (new PartsID(id)).GetPartsIDByLanguage();
			SearchPartsData data = new SearchPartsData();
			data.Type = PartsType.System;
			data.SearchItem = this.systemPartsSearchDatabase.FindItem(partsID);
			data.TreeItem = ValleLia.Application.SpotPartsTreeItemsSystem.FindParts(partsID.FolderFullID);
			data.PartsItem = this.systemPartsSheets.GetPartsItem(partsID);

			GC.KeepAlive(this);
			return data;
		}

		/// <summary>
		/// 一般なパーツを検索します。
		/// </summary>
		/// <param name="specData">機器データです。</param>
		/// <param name="installationType">設置タイプです。</param>
		private SearchPartsData SearchGenericParts(SpecData specData, InstallationType installationType)
		{
			// キャッシュが存在する場合はそれを利用
			SearchPartsData searchPartsData = null;
			// The cache key depends only on the spec type, unit type and installation type, so all
			// specs sharing those values get one generic part.
			string key = this.GetGenericKey(specData, installationType);
			searchPartsData = null;
			if (this.genericPartsCache.TryGetValue(key, out searchPartsData))
			{
				GC.KeepAlive(this);
				return searchPartsData;
			}
			// IsInstanceOfType is false for null, so a null or base-class spec passes both
			// branches and returns null without caching.
			if (typeof(AirConditionerSpecData).IsInstanceOfType(specData))
			{
				// 空調
				searchPartsData = this.SearchGenericParts((AirConditionerSpecData)specData, installationType);

				if (searchPartsData != null)
				{
					this.genericPartsCache.Add(key, searchPartsData);
				}
			}
			else if (typeof(VentilationSpecData).IsInstanceOfType(specData))
			{
				// 換気
				searchPartsData = this.SearchGenericParts((VentilationSpecData)specData, installationType);

				if (searchPartsData != null)
				{
					this.genericPartsCache.Add(key, searchPartsData);
				}
			}

			GC.KeepAlive(this);
			return searchPartsData;
		}

		/// <summary>
		/// ※を探します。
		/// </summary>
		private SearchPartsData SearchDummyParts()
		{
			// Only Type and PartsItem are set. SearchItem and TreeItem stay null, so the row name
			// comes from the parts item and GetLayerID falls back to the default layer.
			SearchPartsData data = new SearchPartsData();
			data.Type = PartsType.System;
			var partsSheets = this.systemPartsSheets;
			data.PartsItem = partsSheets.GetPartsItem(ValleLia.Tools.PartsID.GetDummyPartsID());

			GC.KeepAlive(this);
			return data;
		}

		/// <summary>
		/// 機器データのキーを取得します。
		/// </summary>
		/// <param name="specData">機器データです。</param>
		/// <returns>キー名を返します。</returns>
		private string GetKey(SpecData specData)
		{
			string mark = @"\";
			// For example, model "ABC-1" at frequency "50" gives the key "ABC-1\50".
			string key = string.Concat(specData.ModelNumber, mark, specData.PowerFrequency);
			GC.KeepAlive(this);
			return key;
		}

		/// <summary>
		/// 機器データのキーを取得します。
		/// </summary>
		/// <param name="specData">機器データです。</param>
		/// <param name="installationType">設置タイプです。</param>
		/// <returns>キー名を返します。</returns>
		private string GetGenericKey(SpecData specData, InstallationType installationType)
		{
			if (typeof(AirConditionerSpecData).IsInstanceOfType(specData))
			{
				AirConditionerSpecData s = (AirConditionerSpecData)specData;
				string target = @"\";
				// For example, Type "室内機", unit type IndoorUnit and installation type Ceiling give
				// "室内機\IndoorUnit\Ceiling".
				string key = string.Concat(string.Concat(string.Concat(string.Concat(s.Type,
					target), s.UnitType.ToString()), target), installationType.ToString());
				GC.KeepAlive(this);
				return key;
			}
			else if (typeof(VentilationSpecData).IsInstanceOfType(specData))
			{
				VentilationSpecData s = (VentilationSpecData)specData;
				string target = @"\";
				// Ventilation keys leave out the Type, for example "TotalHeatExchanger\Floor".
				string key = string.Concat(string.Concat(s.UnitType.ToString(), target), installationType.ToString());
				GC.KeepAlive(this);
				return key;
			}
			else
			{
				GC.KeepAlive(this);
				// A null spec, or one of neither derived type, always maps to this one key.
				return "[unknown]";
			}
		}

		/// <summary>
		/// ファイルに適合する部材なのかを判定します。
		/// </summary>
		/// <param name="treeItem">ツリー項目です。</param>
		/// <param name="searchItem">検索用パーツです。</param>
		/// <param name="specData">機器データです。</param>
		/// <returns>true の場合は適合しています。</returns>
		private bool IsMatch(SpotPartsTreeItem treeItem, PartsSearchItem searchItem, SpecData specData)
		{
			// 型番
			if (!string.Equals(searchItem.Model, specData.ModelNumber, StringComparison.OrdinalIgnoreCase))
			{
				// The model numbers must be equal ignoring case, so "abc-1" matches "ABC-1"; any
				// other difference rejects the item.
				GC.KeepAlive(this);
				return false;
			}

			// 三菱の場合は周波数も確認
			if (searchItem.ID.StartsWith(@"MITSUBISHI_", StringComparison.OrdinalIgnoreCase))
			{
				// For items with this ID prefix, a 50 spec rejects parts tagged 60 and not 50, and
				// a 60 spec does the reverse. Untagged items, and any other frequency, still
				// match.
				if (specData.PowerFrequency == @"50")
				{
					GC.KeepAlive(this);
					if (!this.Is50HzParts(treeItem, searchItem) && this.Is60HzParts(treeItem, searchItem))
					{
						return false;
					}
				}
				else if (specData.PowerFrequency == @"60")
				{
					GC.KeepAlive(this);
					if (!this.Is60HzParts(treeItem, searchItem) && this.Is50HzParts(treeItem, searchItem))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// 部材に50Hz対応のものかを判定します。
		/// </summary>
		/// <param name="treeItem">ツリー項目です。</param>
		/// <param name="searchItem">検索用パーツです。</param>
		/// <returns>true の場合は50Hz対応になっています。</returns>
		private bool Is50HzParts(SpotPartsTreeItem treeItem, PartsSearchItem searchItem)
		{
			// 50Hzか
			if (searchItem.IsUserParts)
			{
				// 機器･器具[部材]_50_シリーズ型番
				string directory = searchItem.Parent.Parent.ID;
				// The frequency is the text between the first run of underscores and the next
				// underscore in the grandparent ID.
				int i = directory.IndexOf('_');

				if (i >= 0)
				{
					// 連続する'_'を読み飛ばします
					if (i < directory.Length)
					{
						// Example: in "A__50_B" the first '_' is at index 1, skipping moves i to
						// 3, the next '_' is at index 5, and the text between is "50".
						while (directory[i] == '_')
						{
							i++;

							if (i >= directory.Length)
							{
								break;
							}
						}
					}

					// Without a second underscore there is no token to compare, and the result is
					// false. If the ID ends in underscores, i reaches the length and this search
					// finds nothing.
					int j = directory.IndexOf('_', i);

					if (j >= 0)
					{
						// Only user parts are checked, so maker and system parts are never treated
						// as tagged for 50 Hz.
						if (directory.Substring(i, j - i) == @"50")
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 部材に60Hz対応のものかを判定します。
		/// </summary>
		/// <param name="treeItem">ツリー項目です。</param>
		/// <param name="searchItem">検索用パーツです。</param>
		/// <returns>true の場合は60Hz対応になっています。</returns>
		private bool Is60HzParts(SpotPartsTreeItem treeItem, PartsSearchItem searchItem)
		{
			// 60Hzか
			if (searchItem.IsUserParts)
			{
				// 機器･器具[部材]_60_シリーズ型番
				string directory = searchItem.Parent.Parent.ID;
				// Same parsing as Is50HzParts, comparing the token with "60".
				int i = directory.IndexOf('_');

				if (i >= 0)
				{
					// 連続する'_'を読み飛ばします
					if (i < directory.Length)
					{
						while (directory[i] == '_')
						{
							i++;

							if (i >= directory.Length)
							{
								break;
							}
						}
					}

					int j = directory.IndexOf('_', i);

					if (j >= 0)
					{
						if (directory.Substring(i, j - i) == @"60")
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 設置場所の種類を取得します。
		/// </summary>
		/// <param name="type">ファイルにある設置型です。</param>
		/// <returns>設置場所を返します。</returns>
		private InstallationHeight GetInstallationHeight(InstallationType type)
		{
			// CeilingHanging is treated as wall height. Unknown falls through to floor.
			// AboveCeiling is never returned from here.
			switch (type)
			{
				case InstallationType.Ceiling:
					return InstallationHeight.Ceiling;
				case InstallationType.Floor:
					return InstallationHeight.Floor;
				case InstallationType.Wall:
				case InstallationType.CeilingHanging:
					return InstallationHeight.Wall;
			}

			// 副作用防止のため、該当しないものはすべて"床面"として処理する
			return InstallationHeight.Floor;
		}

		/// <summary>
		/// 室を取得します。
		/// </summary>
		private Zone GetRoom(EntityKey key)
		{
			Zone room = null;

			// Empty and invalid keys return null without touching the cache.
			if (key.IsEmpty)
			{
				GC.KeepAlive(this);
				return null;
			}
			else if (key.IsInvalid)
			{
				GC.KeepAlive(this);
				return null;
			}

			room = null;
			if (this.rooms.TryGetValue(key, out room))
			{
				GC.KeepAlive(this);
				return room;
			}

			return null;
		}

		/// <summary>
		/// 室を取得します。
		/// </summary>
		private Zone GetRoom(string floor, string name)
		{
			// A missing floor name or room name never matches, so such rows are skipped by both
			// deletion and placement.
			if (string.IsNullOrEmpty(floor))
			{
				GC.KeepAlive(this);
				return null;
			}
			else if (string.IsNullOrEmpty(name))
			{
				GC.KeepAlive(this);
				return null;
			}

			List<Zone> list = null;
			if (this.roomFloorDictionary.TryGetValue(floor, out list))
			{
				foreach (Zone zone in list)
				{
					// The first zone whose name equals the given name exactly, with case-sensitive
					// ordinal comparison, is returned; any later zone with the same name is never
					// used.
					if (zone.ZoneName == name)
					{
						GC.KeepAlive(this);
						return zone;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// プロパティを取得します。
		/// </summary>
		private PartsDatas GetProperties(PartsItem partsItem, SpecData specData,
			PartsType partsType, ArrangementKind kind, string systemName, checkBoxState flag)
		{
			PartsDatas properties = new PartsDatas();
			string suffix;
			if (flag.AddSuffix)
			{
				// With AddSuffix set, every imported property name gets a fixed suffix, so
				// imported values sit beside the part's own properties instead of colliding with
				// them.
				suffix = "(B-LOOP)";
			}
			else
			{
				suffix = null;
			}
			// 部材の情報を取得するための仮の図形
			FacilityEntity entity = this.CreateDummyPartsEntity(partsItem) as FacilityEntity;

			// 基本情報
			string notPrint = "";
			// Name and model number are always written, whatever the flags. The dummy entity built
			// from the part is read here for aggregate groups, stem code and light data.
			properties.SetData("名称", specData.ModelName, notPrint, PartsDataTypes.Setting);
			notPrint = "";
			properties.SetData("型番", specData.ModelNumber, notPrint, PartsDataTypes.Setting);
			notPrint = "";
			properties.SetData("AggregateGroupKey", entity.AggregateGroupKey, notPrint, PartsDataTypes.Normal);
			notPrint = "";
			properties.SetData("AggregateGroup1", entity.AggregateGroup1, notPrint, PartsDataTypes.Normal);
			notPrint = "";
			properties.SetData("AggregateGroup2", entity.AggregateGroup2, notPrint, PartsDataTypes.Normal);
			notPrint = "";
			properties.SetData("AggregateGroup3", entity.AggregateGroup3, notPrint, PartsDataTypes.Normal);
			string category = ValleLia.Application.StemTable.GetLastCategoryNameWithCode(entity.GetStemCodeNoDivide());
			// The stem category comes from the entity's stem code without division, looked up in
			// the application's stem table.
			properties.SetData("PartsStemCode", category, "", PartsDataTypes.StemInfoCode);
			// 照明の場合は配光データを設定する
			if (entity.AggregateGroupKey == "Luminaire")
			{
				// Luminaires get their light distribution fields gathered in a separate set, which
				// is merged into the properties at the end.
				var lpData = new PartsDatas();
				LightDistributionData lightDistributionData = entity.GetLightDistributionData();
				if (lightDistributionData != null)
				{
					notPrint = "";
					lpData.SetData("Lp_Key", lightDistributionData.UniqueKey, notPrint, PartsDataTypes.Normal);

					notPrint = "";
					lpData.SetData("Lp_H_Name", lightDistributionData.H_Name, notPrint, PartsDataTypes.Normal);

					notPrint = "";
					lpData.SetData("Lp_Name1", lightDistributionData.Name1, notPrint, PartsDataTypes.Normal);

					notPrint = "";
					lpData.SetData("Lp_Flux1", lightDistributionData.All_Lmp_Flux1.ToString(), notPrint, PartsDataTypes.Normal);

					notPrint = "";
					lpData.SetData("Lp_N1", lightDistributionData.All_Lmp_N1.ToString(), notPrint, PartsDataTypes.Normal);

					notPrint = "";
					lpData.SetData("Lp_Maint", lightDistributionData.All_Maint.ToString(), notPrint, PartsDataTypes.Normal);
					double lampColor = lightDistributionData.Lamp_Color;
					notPrint = "";
					lpData.SetData("Lp_Lamp_Color", lampColor.ToString(), notPrint, PartsDataTypes.Normal);

					notPrint = "";
					lpData.SetData("Lp_Wat", lightDistributionData.All_Wat.ToString(), notPrint, PartsDataTypes.Normal);

					double x = lightDistributionData.SizeX;
					notPrint = "";
					lpData.SetData("Lp_Sunpo_D", x.ToString(), notPrint, PartsDataTypes.Normal);

					double y = lightDistributionData.SizeY;
					notPrint = "";
					lpData.SetData("Lp_Sunpo_W", y.ToString(), notPrint, PartsDataTypes.Normal);

					double z = lightDistributionData.SizeZ;
					notPrint = "";
					lpData.SetData("Lp_Sunpo_H", z.ToString(), notPrint, PartsDataTypes.Normal);

					string propertyName = "Lp_Maker";
					notPrint = "";
					lpData.SetData(propertyName, entity.GetPropertyValue(propertyName, notPrint), notPrint, PartsDataTypes.Normal);

					propertyName = "Lp_ProtectData";
					notPrint = "";
					lpData.SetData(propertyName, entity.GetPropertyValue(propertyName, notPrint), notPrint,
						PartsDataTypes.Normal);

					// 照明率
					var property = lightDistributionData.GetUtilizationFactor();

					// The utilization factor is written only when the light data provides one.
					if (property != null)
					{
						notPrint = "";
						lpData.SetData("Lp_UtilFactor", property.ToString(), notPrint, PartsDataTypes.Normal);
					}
				}

				string attachmentAngle = "AttachmentAngle";
				notPrint = "";
				// AttachmentAngle is copied for every luminaire, even when there is no light
				// distribution data.
				lpData.SetData(attachmentAngle, entity.GetPropertyValue(attachmentAngle, notPrint), notPrint, PartsDataTypes.Normal);

				properties.SetDatas(lpData);
			}

			// 部材のプロパティを転送する(上書き時は取りやめ)
			if (!flag.Road || !flag.Replace)
			{
				// With Road and Replace both set, the part's own properties are not copied. In
				// every other case each non-empty key of type Setting is copied with its unit and
				// stem code.
				foreach (string key in partsItem.GetPropertyKeys())
				{
					if (string.IsNullOrEmpty(key))
					{
						continue;
					}
					if (partsItem.GetPropertyType(key) != PartsDataTypes.Setting)
					{
						continue;
					}
					var value = partsItem.GetPropertyValue(key);
					var unit = partsItem.GetPropertyUnit(key);
					var stemInfoCode = partsItem.GetPropertyStemInfoCode(key);
					properties.SetData(key, value, unit, PartsDataTypes.Setting, stemInfoCode);
				}
			}

			// B-LOOP の機器データ
			if (flag.Road)
			{
				// Each spec value is written only when present. Whether an existing key is kept or
				// replaced is decided by AddOrOverwriteOrIgnoreProperty using the Overwrite flag.
				if (specData is AirConditionerSpecData)
				{
					// 空調
					var spec = (AirConditionerSpecData)specData;

					// セット品番
					if (spec.ModelSetNumber != null)
					{
						string unit = "";
						// The set number has no unit and no stem code, so the same empty string is
						// passed for both.
						AddOrOverwriteOrIgnoreProperty(properties, flag.Overwrite, "セット品番" + suffix, spec.ModelSetNumber, unit, PartsDataTypes.Setting, unit);
					}

					// 冷房能力
					if (spec.CoolingCapacity.HasValue)
					{
						// For example, a cooling capacity of 5.6 becomes "5.6" with unit "kW".
						// ToString uses the current culture's number format.
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"冷房能力" + suffix,
							spec.CoolingCapacity.Value.ToString(),
							"kW",
							PartsDataTypes.Setting,
							"ACL_AB@QKW");
					}

					// 暖房能力
					if (spec.HeatingCapacity.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"暖房能力" + suffix,
							spec.HeatingCapacity.Value.ToString(),
							"kW",
							PartsDataTypes.Setting,
							"HTS_AB@QKW");
					}

					// 冷房消費電力
					if (spec.CoolingPowerConsumption.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"消費電力(冷房)" + suffix,
							spec.CoolingPowerConsumption.Value.ToString(),
							"kW",
							PartsDataTypes.Setting,
							"ELECONSUM&ACL@EKW");
					}

					// 暖房消費電力
					if (spec.HeatingPowerConsumption.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"消費電力(暖房)" + suffix,
							spec.HeatingPowerConsumption.Value.ToString(),
							"kW",
							PartsDataTypes.Setting,
							"ELECONSUM&HTS@EKW");
					}

					// 冷房ガス消費量
					if (spec.CoolingGasConsumption.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"ガス消費量(冷房)" + suffix,
							spec.CoolingGasConsumption.Value.ToString(),
							"kW",
							PartsDataTypes.Setting,
							"G_CONQ&ACL@QKW");
					}

					// 暖房ガス消費量
					if (spec.HeatingGasConsumption.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"ガス消費量(暖房)" + suffix,
							spec.HeatingGasConsumption.Value.ToString(),
							"kW",
							PartsDataTypes.Setting,
							"G_CONQ&HTS@QKW");
					}
				}

				// These are separate is-tests, but a spec is of only one derived type, so at most
				// one of the two blocks runs.
				if (specData is VentilationSpecData)
				{
					// 換気
					var vent = (VentilationSpecData)specData;

					// 風量
					if (vent.AirVolume.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"定格風量" + suffix,
							vent.AirVolume.Value.ToString(),
							"m³/h",
							PartsDataTypes.Setting,
							"");
					}

					// 静圧（機外）
					if (vent.StaticPressure.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"定格機外静圧" + suffix,
							vent.StaticPressure.Value.ToString(),
							"Pa",
							PartsDataTypes.Setting,
							"SP@PA");
					}

					// 消費電力
					if (vent.PowerConsumption.HasValue)
					{
						AddOrOverwriteOrIgnoreProperty(
							properties,
							flag.Overwrite,
							"消費電力" + suffix,
							vent.PowerConsumption.Value.ToString(),
							"kW",
							PartsDataTypes.Setting,
							"ELECONSUM@EKW");
					}
				}

				// 周波数
				if (specData.PowerFrequency != null)
				{
					// The frequency is copied as the string read from the file, not converted to a
					// number.
					AddOrOverwriteOrIgnoreProperty(
						properties,
						flag.Overwrite,
						"周波数" + suffix,
						specData.PowerFrequency,
						"Hz",
						PartsDataTypes.Setting,
						"ELECYCLE@HZ");
				}

				// 相
				if (specData.PowerPhase.HasValue)
				{
					AddOrOverwriteOrIgnoreProperty(
						properties,
						flag.Overwrite,
						"相" + suffix,
						specData.PowerPhase.Value.ToString(),
						"Φ",
						PartsDataTypes.Setting,
						"PHASE@ES");
				}

				// 電圧
				if (specData.PowerVoltage.HasValue)
				{
					AddOrOverwriteOrIgnoreProperty(
						properties,
						flag.Overwrite,
						"電圧" + suffix,
						specData.PowerVoltage.Value.ToString(),
						"V",
						PartsDataTypes.Setting,
						"VOLTAGE@EV");
				}

				// 幅
				if (specData.Width.HasValue)
				{
					AddOrOverwriteOrIgnoreProperty(
						properties,
						flag.Overwrite,
						"幅" + suffix,
						specData.Width.Value.ToString(),
						"mm",
						PartsDataTypes.Setting,
						"SIZE_W@MM");
				}

				// 奥行
				if (specData.Depth.HasValue)
				{
					AddOrOverwriteOrIgnoreProperty(
						properties,
						flag.Overwrite,
						"奥行" + suffix,
						specData.Depth.Value.ToString(),
						"mm",
						PartsDataTypes.Setting,
						"SIZE_D@MM");
				}

				// 高さ
				if (specData.Height.HasValue)
				{
					AddOrOverwriteOrIgnoreProperty(
						properties,
						flag.Overwrite,
						"高さ" + suffix,
						specData.Height.Value.ToString(),
						"mm",
						PartsDataTypes.Setting,
						"SIZE_H@MM");
				}

				// 重量
				if (specData.Weight.HasValue)
				{
					AddOrOverwriteOrIgnoreProperty(
						properties,
						flag.Overwrite,
						"重量" + suffix,
						specData.Weight.Value.ToString(),
						"kg",
						PartsDataTypes.Setting,
						"PRD_QA@WKG");
				}

				// 種別
				string type;
				// Any kind other than air conditioning is written as ventilation.
				if (kind == ArrangementKind.AirConditioner)
				{
					type = "空調";
				}
				else
				{
					type = "換気";
				}
				notPrint = "";
				AddOrOverwriteOrIgnoreProperty(
					properties,
					flag.Overwrite,
					"種別" + suffix,
					type,
					notPrint,
					PartsDataTypes.Setting,
					notPrint);

				// 系統名
				notPrint = "";
				// The system name is written even when it is null.
				AddOrOverwriteOrIgnoreProperty(
					properties,
					flag.Overwrite,
					"系統名" + suffix,
					systemName,
					notPrint,
					PartsDataTypes.Setting,
					notPrint);
			}

			GC.KeepAlive(this);
			return properties;
		}

		/// <summary>
		/// プロパティを追加、上書きします。
		/// </summary>
		/// <param name="properties">プロパティの一覧です。</param>
		/// <param name="overwrite">上書きするかどうかです。</param>
		/// <param name="key">キーです。</param>
		/// <param name="value">値です。</param>
		/// <param name="unit">単位です。</param>
		/// <param name="type">プロパティの種類です。</param>
		/// <param name="stemInfoCode">ステム情報のコードです。</param>
		private void AddOrOverwriteOrIgnoreProperty(PartsDatas properties, bool overwrite, string key,
			string value, string unit, PartsDataTypes type, string stemInfoCode)
		{
			// 無視
			if (properties.Contains(key) && !overwrite)
			{
				// An existing plain key is kept unless overwrite is set.
				GC.KeepAlive(this);
				return;
			}

			// 上書き
			string baseKey = string.Format("{0}[{1}]", key, unit);

			// Example: key "幅" with unit "mm" also checks "幅[mm]". If that entry is present it
			// blocks the value unless overwrite is set, in which case it is removed first.
			if (properties.Contains(baseKey))
			{
				if (!overwrite)
				{
					GC.KeepAlive(this);
					return;
				}

				properties.Remove(baseKey);
			}

			// The value is set under the plain key, with unit, type and stem code kept separately.
			properties.SetData(key, value, unit, type, stemInfoCode);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// レイヤーIDを取得します。
		/// </summary>
		/// <param name="treeItem">ツリー項目です。</param>
		/// <returns>レイヤーIDを返します。</returns>
		private uint GetLayerID(SpotPartsTreeItem treeItem)
		{
			// ツリーに設定されている既定のレイヤー名
			string layerName = null;
			if (treeItem != null)
			{
				// The default layer name is read from the tree item's parent. A null tree item, as
				// for the dummy part, skips straight to the fallback name.
				layerName = treeItem.Parent.GetDefaultLayerName();
			}

			if (string.IsNullOrEmpty(layerName))
			{
				// 設定がなければ、[部材]レイヤーとします
				layerName = "部材";
			}

			string defaultLayerSettingKey = "OptionLayersInitialSettingForSpotPartsDialog.";
			// For example, the name "部材" reads the setting
			// "OptionLayersInitialSettingForSpotPartsDialog.部材", with the name itself as default.
			// The string overload then turns that name into an ID.
			uint layerID = this.GetLayerID(this.Settings.GetString(defaultLayerSettingKey + layerName, layerName));

			GC.KeepAlive(this);
			return layerID;
		}

		/// <summary>
		/// 機器部材を生成します。
		/// </summary>
		private FacilityEntity CreateEntity(PartsItem partsItem, Point point, string floor, uint layerID, string partsCode, PartsDatas properties)
		{
			// 座標
			PartsAlignmentInfo info = new PartsAlignmentInfo();
			// Parts are placed at unit scale, facing up along Z, with X as the reference
			// direction; no rotation is taken from the room.
			info.Point = point;
			info.Scale = 1.0;
			info.Normal = Point.ZVector;
			info.Vector = Point.XVector;
			var folder = partsItem.ParentFolder;
			// The entity is created from the DLL and class names registered on the part's folder,
			// then cast. The code below assumes the result is a facility entity.
			var entity = this.CreateEntity(folder.DllName, folder.ClassName) as FacilityEntity;

			// プロパティ
			entity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
			entity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
			entity.BaseFloorName = floor;
			entity.PartsAlignmentInfo = info;
			entity.LayerID = layerID;
			entity.Single = false;
			entity.PartsCode = partsCode;

			// プロパティのキャッシュ
			entity.SetPropertiesCache(properties);

			// Subscript texts of the part's symbol are copied onto the entity.
			foreach (Text symbol in partsItem.GetSubscriptPrimitives(false))
			{
				entity.AddSymbolSubScript(symbol);
			}

			// 防災照明
			var data = entity.GetLightDistributionData();
			if (data != null)
			{
				// Emergency luminaires are flagged and given fixed range defaults: color 0, width
				// 1, no paint, and pattern 0 for all three brightness levels.
				if (data.EmergencyLighting)
				{
					entity.IsEmergencyLighting = true;
					entity.EmergencyLightingRangeColor = 0;
					entity.EmergencyLightingRangeWidth = 1;
					entity.EmergencyLightingRangePaint = PaintFlags.NoPaint;
					entity.EmergencyLightingBrightestPattern = 0;
					entity.EmergencyLightingMiddlePattern = 0;
					entity.EmergencyLightingDarkestPattern = 0;
				}
			}

			// Every created entity is recorded, including units of rows that later fail. The list
			// is never cleared, so it covers every run of this command instance.
			this.placedEntities.Add(entity);
			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		/// The units placed by this run: TryAddEntityTreeSetting lists them in the entity tree.
		/// </summary>
		private readonly List<FacilityEntity> placedEntities = new List<FacilityEntity>();

		/// <summary>
		/// Evenly spaced points for count units over the room's floor (the lower face of its
		/// bounding box, long side across), at floor height; the caller adds the installation
		/// height. Null for no units.
		/// </summary>
		private PointArray GetBasePoints(Zone room, int count)
		{
			if (room == null || count <= 0)
			{
				return null;
			}
			ValleLia.Math.Rectangle rectangle = room.GetBoundingBoxByLongSideReference().get_Plane(1);
			// Width is made the long side. For example, a 4 × 10 rectangle becomes 10 × 4 with its
			// direction turned to the Y vector, so the points spread along the room's longer
			// extent.
			if (rectangle.Width < rectangle.Height)
			{
				rectangle.Vector = rectangle.YVector;
				Calc.Swap(ref rectangle.Height, ref rectangle.Width);
			}
			return rectangle.GetEvenlySpacePointArray(count);
		}

		/// <summary>
		/// Lists the units placed by this run in the entity tree, one group under the facility
		/// kind, as the other arrangement commands do; nothing when none was placed or the
		/// document shows no entity tree.
		/// </summary>
		private void TryAddEntityTreeSetting()
		{
			if (this.placedEntities.Count == 0 || this.Document.EntityTreePanel == null)
			{
				return;
			}
			// IDs are grouped by each entity's ExternalID value, so entities with the same
			// ExternalID share one list.
			var ids = new Dictionary<uint, List<uint>>();
			foreach (FacilityEntity placed in this.placedEntities)
			{
				if (!ids.ContainsKey(placed.ExternalID))
				{
					ids[placed.ExternalID] = new List<uint>();
				}
				ids[placed.ExternalID].Add(placed.ID);
			}
			// All placed parts go into a single tree item with a fixed name.
			var item = new EntityTreeItem("B-LOOP", null);
			item.IDs = ids;
			var setting = new EntityTreeSetting();
			setting.Add(item);
			EntityTreeSettings settings = this.Document.EntityTreePanel.Settings;
			string kindName = settings.GetBIMKindName(EntityTreeSettings.BimType.Facility);
			settings.AddValueList(kindName, setting);
			// The settings are saved before the kind control is refreshed, so the refreshed
			// control shows the new item.
			this.Document.EntityTreeSettingsSave();
			this.Document.EntityTreePanel.UpdateKindNameControl(kindName);
		}

		/// <summary>
		/// 描画に必要なパーツシートと配光データを登録します。
		/// </summary>
		/// <param name="partsItem">パーツです。</param>
		/// <param name="sharing">共有かどうかです。</param>
		private void SetDrawingCache(ValleLia.Databases.PartsItem partsItem, bool sharing)
		{
			// リビジョン
			if (partsItem.IsNeedRevision() && !this.CachePartsSheets.ContainsSheet(
				partsItem.SheetID, partsItem.SheetRevisionID))
			{
				// A part that needs a revision is added to the command's cached sheets once per
				// sheet and revision pair, so repeated rows for the same sheet skip this step.
				partsItem.ParentSheet.SetCacheData(true);

				// The temporary entry is keyed by the part's full ID, a backslash and the sheet
				// revision ID.
				this.AddPartsItemToTemporary(partsItem.FullID + @"\" + partsItem.SheetRevisionID);
				this.CachePartsSheets.Add(partsItem.ParentSheet, true);
			}

			// LP
			string lpKey = partsItem.GetPropertyValue("Lp_Key");

			if (!string.IsNullOrEmpty(lpKey))
			{
				// Light data of sharing parts is read from the sharing folder, and light data of
				// other parts from the common folder.
				string lpPath = ValleLia.Application.Directories.Parts.CommonLuminousPlanner;
				if (sharing)
				{
					lpPath = ValleLia.Application.SharingSettings.FullPathLuminousPlanner;
				}

				// The light distribution entry is looked up by key in the program's standard
				// folder and the chosen folder, then stored for drawing the luminaire.
				LightDistributionData lightDistributionData = new LightDistributionDatas().
					GetLightDistributionDataFromFile(
					ValleLia.Application.Directories.Parts.ProgramLuminousPlannerStandard, lpPath, lpKey);
				this.LpLightDistributionDatas.SetLightDistributionDataToFile(lightDistributionData);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 室のキャッシュを作成します。
		/// </summary>
		private void CreateRoomCache()
		{
			// 室キャッシュがない
			List<Zone> list = null;
			// The room cache is built once per command instance and reused on later runs, so rooms
			// added to the drawing since then are not seen.
			if (this.rooms == null || this.roomFloorDictionary == null)
			{
				this.rooms = new ValleLia.Tools.EntityKeyDictionary<Zone>();
				this.roomFloorDictionary = new Dictionary<string, List<Zone>>();

				// 本テーブルから検索
				foreach (DbEntity entity in this.Database.get_Entities(typeof(Zone)))
				{
					Zone zone = entity as Zone;

					if (zone == null)
					{
						continue;
					}

					if (!zone.IsRoom)
					{
						continue;
					}

					EntityKey key = zone.EntityKey;
					// Only zones marked as rooms are cached, keyed by EntityKey and grouped by
					// BaseFloor name.
					this.rooms.Add(key, zone);

					// 階ごとに登録
					string baseFloor = zone.BaseFloor;
					list = null;
					if (!this.roomFloorDictionary.TryGetValue(baseFloor, out list))
					{
						list = new List<Zone>();
						this.roomFloorDictionary.Add(baseFloor, list);
					}
					list.Add(zone);
				}

				// 別テーブルから検索
				foreach (ExternalReferenceDatabases.Item gdb in this.Database.ExternalReferenceDatabases)
				{
					// Rooms of externally referenced databases are cached too. DeleteParts,
					// however, looks for existing parts only in the main database.
					foreach (DbEntity entity in gdb.Database.get_Entities(typeof(Zone)))
					{
						Zone zone = entity as Zone;

						if (zone == null)
						{
							continue;
						}

						if (!zone.IsRoom)
						{
							continue;
						}
						EntityKey key = zone.EntityKey;
						this.rooms.Add(key, zone);

						// 階ごとに登録
						string baseFloor = zone.BaseFloor;
						list = null;
						if (!this.roomFloorDictionary.TryGetValue(baseFloor, out list))
						{
							list = new List<Zone>();
							this.roomFloorDictionary.Add(baseFloor, list);
						}
						list.Add(zone);
					}
				}

				GC.KeepAlive(this);
			}
		}

		#region event handlers

		private void StartButtonClicked(object sender, EventArgs e)
		{
			// The command ends only on success. A cancel or failure leaves it open for another
			// attempt.
			if (this.ArrangementParts())
			{
				this.CommandEnd();
			}
		}
		#endregion
		#endregion
	}
}
