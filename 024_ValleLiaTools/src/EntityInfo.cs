/*
 * Holds the description of one entity kind: its ID, keys and names, category strings and
 * CategoryType, hidden-line category, flags for masking, numbering and interference checks,
 * context menu IDs, format arrays, and IFC class names per schema. Most of this data sits in
 * public fields that are filled directly. The IFC class names sit in two dictionaries, reached
 * either through properties that hand out the live dictionaries or through lookups that return
 * null when a schema has no entry. FullKey and DisplayFullName join a category and a name with a
 * dot, and each Is* property tests CategoryType against one member.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// 要素の種類ごとの情報（EntityInfos が EntityInfo.xml から読み込む１件分）
	/// </summary>
	[Serializable]
	public class EntityInfo
	{
		/// <summary>
		/// カテゴリの種類（EntityInfos.GetCategoryType がカテゴリキーから決める）
		/// </summary>
		public enum CategoryTypes
		{
			/// <summary>
			/// Members up to Ventilation take implicit values counted from None as 0, so
			/// Ventilation ends at 114 and External = 115 follows without a gap. Inserting a member
			/// among the implicit ones would push Ventilation to 115, the same value as External.
			/// </summary>
			None,
			System,
			Text,
			Measure,
			Interim,
			Image,
			General2D,
			General3D,
			Pipe,
			Electric,
			Duct,
			Symbol,
			Machine,
			Steel,
			SleeveInsert,
			Architecture,
			Interference,
			Chart,
			UnitChartShape,
			Zone,
			Marker,
			AirFaucet,
			AttachedConnectingPort,
			AttachedParts,
			AttachedSearchPoint,
			Bracket,
			CableBaseLine,
			CableBendBaseLine,
			CivilStructuralSystem,
			Column,
			ConnectedRegion,
			CoveringMember,
			Device,
			DiffuserBaseOrder,
			Door,
			DrainageBaseLine,
			DrainagePipeBendBaseLine,
			DrawingEntity,
			DuctBaseLine,
			DuctBendBaseLine,
			DuctCouplingBaseOrder,
			DuctJoiningBaseOrder,
			Electrical,
			Equipment,
			ExternalReference,
			Facility,
			FacilityBaseOrder,
			FacilityCoveringMember,
			FacilityDetail,
			FacilityDuct,
			FacilityInsulation,
			FacilityMachine,
			FacilityPipe,
			FacilitySingle,
			FireProtectWater,
			Fixture,
			Floor,
			GasOutsideBaseLine,
			GasPipeBendBaseLine,
			General,
			GroupEntity,
			Guide,
			GuideHandle,
			Line,
			MachineFacility,
			Mass,
			Member,
			ModelSpace,
			MovingObject,
			OpFloor,
			Parts,
			PartsEntity,
			Path,
			Plate,
			PointAndLine,
			RampWay,
			Region,
			Room,
			RouteBaseOrder,
			Sleeve,
			SleevePenetration,
			Solid,
			Space,
			Stair,
			Union,
			Unknown,
			Valve,
			Wall,
			WaterOutsideBaseLine,
			WaterPipeBendBaseLine,
			Window,
			Worksheet,
			AR,
			ArchitectureFixture,
			Attachment,
			CA,
			ColorBar,
			Einb,
			EL,
			EQ,
			Frame,
			HelpLine,
			LabelDrawable,
			LayerMap,
			NU,
			PI,
			Point,
			Polyline,
			PS,
			Rectangle,
			SH,
			Sprinkler,
			TC,
			UT,
			Ventilation,
			External = 115,
			MarkerShape = 116,
			MarkerText = 117,
			ConcreteSlabOpening = 118,
			WindowRailing = 119,
			BeamPenetration = 120,
			KariSymbol = 121,
			Other = 122,
			User = 123,
		}

		/// <summary>要素ID（例 "Facility.Pipe.Pipe"）</summary>
		public string ID;
		/// <summary>キー（無指定なら名称）</summary>
		public string Key;
		/// <summary>名称</summary>
		public string Name;
		/// <summary>カテゴリのキーを "." で繋いだもの</summary>
		public string CategoryKey;
		/// <summary>カテゴリの名称を "." で繋いだもの</summary>
		public string Category;
		/// <summary>表示用カテゴリの名称を "." で繋いだもの</summary>
		public string DisplayCategory;
		/// <summary>カテゴリの種類</summary>
		public CategoryTypes CategoryType;
		/// <summary>隠線処理のカテゴリの種類</summary>
		public HiddenStates.CategoryTypes HiddenCategoryType;
		/// <summary>ファイル内の並び順</summary>
		public int SortNo;
		/// <summary>使用しない</summary>
		public bool NotUse;
		/// <summary>種類マスクの対象外</summary>
		public bool NotTypeMask;
		/// <summary>隠線パターン２の対象外</summary>
		public bool NotHiddenLinePattern2Target;
		/// <summary>コンテキストメニューID</summary>
		public string ContextMenuID;
		/// <summary>平面モードのコンテキストメニューID</summary>
		public string ContextMenuID_PlanMode;
		/// <summary>電気オプションのコンテキストメニューID</summary>
		public string ContextMenuID_ElectricOption;
		/// <summary>幹コード</summary>
		public string StemCode;
		/// <summary>呼称の書式（[0]が書式、以降がプロパティキー）</summary>
		public string[] AppellationFormat;
		/// <summary>部材検索名１の書式</summary>
		public string[] PartsSearchName1;
		/// <summary>部材検索名２の書式</summary>
		public string[] PartsSearchName2;
		/// <summary>注記の書式</summary>
		public string[] AnnotationFormat;
		/// <summary>採番対象のダクト</summary>
		public bool IsNumberingDuct;
		/// <summary>干渉検査の実行対象</summary>
		public bool InterferenceBase;
		/// <summary>要素ツリーで覆われている（SetEntityTreeCoverdFlags が決める）</summary>
		public bool CovepelreBexTree;

		/// <summary>
		/// Both dictionaries are created with the instance and never replaced. The object returned
		/// by IfcEntityClassDic or IfcTypeClassDic is therefore the one these lookups read, and
		/// adding to it through the property changes what they return.
		/// </summary>
		Dictionary<IfcSchemaVersionInfo.Versions, string> ifcEntityClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();
		Dictionary<IfcSchemaVersionInfo.Versions, string> ifcTypeClassDic = new Dictionary<IfcSchemaVersionInfo.Versions, string>();

		/// <summary>IFCのスキーマごとのエンティティクラス</summary>
		public Dictionary<IfcSchemaVersionInfo.Versions, string> IfcEntityClassDic { get { return ifcEntityClassDic; } }
		/// <summary>IFCのスキーマごとのタイプクラス</summary>
		public Dictionary<IfcSchemaVersionInfo.Versions, string> IfcTypeClassDic { get { return ifcTypeClassDic; } }

		/// <summary>指定スキーマのIFCエンティティクラス（無ければ null）</summary>
		public string get_IfcEntityClass(IfcSchemaVersionInfo.Versions version)
		{
			string ret;
			// TryGetValue avoids the KeyNotFoundException that an indexer would throw for a schema
			// with no entry, and turns that case into null.
			return ifcEntityClassDic.TryGetValue(version, out ret) ? ret : null;
		}

		/// <summary>指定スキーマのIFCタイプクラス（無ければ null）</summary>
		public string get_IfcTypeClass(IfcSchemaVersionInfo.Versions version)
		{
			string ret;
			return ifcTypeClassDic.TryGetValue(version, out ret) ? ret : null;
		}

		/// <summary>カテゴリキーとキーを "." で繋いだもの</summary>
		public string FullKey { get { return Join(CategoryKey, Key); } }

		/// <summary>表示用カテゴリと名称を "." で繋いだもの</summary>
		public string DisplayFullName { get { return Join(DisplayCategory, Name); } }

		/// <summary>
		/// Each test matches exactly one member, so related members such as Electrical, EL or
		/// FacilityPipe make IsElectric or IsPipe false.
		/// </summary>
		public bool IsPipe { get { return CategoryType == CategoryTypes.Pipe; } }
		public bool IsDuct { get { return CategoryType == CategoryTypes.Duct; } }
		public bool IsElectric { get { return CategoryType == CategoryTypes.Electric; } }
		public bool IsMachine { get { return CategoryType == CategoryTypes.Machine; } }
		public bool IsSteel { get { return CategoryType == CategoryTypes.Steel; } }
		public bool IsArchitecture { get { return CategoryType == CategoryTypes.Architecture; } }

		static string Join(string category, string name)
		{
			// A null or empty category yields the name alone. Otherwise category "Facility.Pipe"
			// and name "Pipe" give "Facility.Pipe.Pipe", and a null name after that category gives
			// "Facility.Pipe." with a trailing dot.
			return string.IsNullOrEmpty(category) ? name : category + "." + name;
		}

		public override string ToString()
		{
			// Returns ID, so anything that displays these objects as text shows their IDs, or
			// nothing when ID is null.
			return ID;
		}
	}
}
