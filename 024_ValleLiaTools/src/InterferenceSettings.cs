/*
 * Holds the settings for interference checking and avoidance planning, and reads and writes them
 * as named keys through a SettingsProvider. Load first gives each field a default and then lets
 * the provider overwrite it. Save writes the same keys back, so a key renamed in one method must
 * be renamed in the other. Per-type values live in fixed-size arrays indexed by the integer value
 * of ClearanceType, AvoidingRangeObjectType or AvoidingMinimumLengthRouteType, and the accessor
 * methods range-check that index before using it. Setting DivideLevel refills the shared
 * DivideSetting instance through SetDivideSetting. The avoiding-route methods read a purpose set
 * and a priority list that Load fills and that callers can edit through the exposed collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 干渉チェックの設定情報クラス。
	/// </summary>
	public class InterferenceSettings
	{
		#region プロパティ
		/// <summary>
		/// 分割設定インスタンス。
		/// </summary>
		public DivideSetting DivideSetting { get { return this.divideSetting; } }
		#endregion

		#region フィールド
		/// <summary>
		/// 分割レベル。
		/// </summary>
		private int divideLevel = 4;
		/// <summary>
		/// 分割設定インスタンス。
		/// </summary>
		private DivideSetting divideSetting = new DivideSetting();
		#endregion
		#region プロパティ
		/// <summary>
		/// 分割レベルを返します。
		/// </summary>
		public int DivideLevel
		{
			// Returns the level exactly as stored, which may lie outside 1 to 5. SetDivideSetting
			// maps any such value to the level-1 parameters, but the number itself is kept here
			// and written by Save.
			get
			{
				return this.divideLevel;
			}
			set
			{
				// The field is written before SetDivideSetting runs, so the getter and
				// DivideSetting agree once the setter returns. The constructor never calls
				// SetDivideSetting, so divideSetting receives level parameters only after this
				// setter or Load has run.
				this.divideLevel = value;
				// Refills the existing divideSetting object in place instead of replacing it, so a
				// reference taken earlier from the DivideSetting property sees the new values.
				// Example: value 5 sets Epsilon 0.1 and Maximum 120, and value 9 gets the level-1
				// values.
				InterferenceSettings.SetDivideSetting(value, this.divideSetting);
				// GC.KeepAlive keeps this instance reachable at least until this point, after the
				// divide setting has been applied.
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region インデクサ
		/// <summary>
		/// 基準クリアランスを有効にするか否かを返します。
		/// </summary>
		/// <param name="type">クリアランスタイプ。</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool get_EnableClearanceBase(InterferenceSettings.ClearanceType type)
		{
			// Only indices 0 to 2 exist, because enableClearanceBase holds three flags, loaded
			// from the Base.Pipe, Base.Duct and Base.Electric keys. Equipment and later types,
			// Other (-1) and the caller-side values 13 to 15 all return false.
			if (0 <= (int)type && (int)type < this.enableClearanceBase.Length)
			{
				return this.enableClearanceBase[(int)type];
			}
			// Returning false instead of throwing lets callers pass Other or caller-side values
			// without a range check of their own.
			return false;
		}
		/// <summary>
		/// Writes only for Pipe, Duct or Electric and ignores any other type without error. Setting
		/// Beam as a base type has no effect, and the getter still returns false for it.
		/// </summary>
		public void set_EnableClearanceBase(InterferenceSettings.ClearanceType type, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			if (0 <= (int)type && (int)type < this.enableClearanceBase.Length)
			{
				this.enableClearanceBase[(int)type] = value;
			}
		}

		/// <summary>
		/// 対象クリアランスを有効にするか否かを返します。
		/// </summary>
		/// <param name="type">クリアランスタイプ。</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool get_EnableClearanceTarget(InterferenceSettings.ClearanceType type)
		{
			// enableClearanceTarget has 13 slots, one for each ClearanceType from Pipe (0) to
			// Footing (12). Other and the caller-side values Facility, FloorBase and RoofBase fall
			// outside that range and read as false.
			if (0 <= (int)type && (int)type < this.enableClearanceTarget.Length)
			{
				return this.enableClearanceTarget[(int)type];
			}
			return false;
		}

		/// <summary>
		/// Uses the same range as the getter, so a flag written here for Pipe to Footing can be
		/// read back. Out-of-range types are dropped without error.
		/// </summary>
		public void set_EnableClearanceTarget(InterferenceSettings.ClearanceType type, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			if (0 <= (int)type && (int)type < this.enableClearanceTarget.Length)
			{
				this.enableClearanceTarget[(int)type] = value;
			}
		}

		/// <summary>
		/// クリアランスを有効にするか否かを返します。
		/// </summary>
		/// <param name="baseType">基準クリアランスタイプ。</param>
		/// <param name="targetType">対象クリアランスタイプ。</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool get_EnableClearance(InterferenceSettings.ClearanceType baseType, InterferenceSettings.ClearanceType targetType)
		{
			// A clearance pair is active only when both its base flag and its target flag are set.
			// Example: base Duct enabled and target Beam enabled gives true. If either flag is
			// false, or the base is Equipment (index 3, past the three base slots), the result is
			// false.
			if (0 <= (int)baseType && (int)baseType < this.enableClearanceBase.Length)
			{
				if (0 <= (int)targetType && (int)targetType < this.enableClearanceTarget.Length)
				{
					return this.enableClearanceBase[(int)baseType] && this.enableClearanceTarget[(int)targetType];
				}
				// A valid base with an out-of-range target, such as Facility, also ends here with
				// false.
				return false;
			}
			return false;
		}

		/// <summary>
		/// クリアランスを返します。
		/// </summary>
		/// <param name="baseType">基準クリアランスタイプ。</param>
		/// <param name="targetType">対象クリアランスタイプ。</param>
		/// <returns>クリアランス。</returns>
		public double get_Clearance(InterferenceSettings.ClearanceType baseType, InterferenceSettings.ClearanceType targetType)
		{
			// clearances is a 3 by 13 jagged table: the row is the base type (Pipe, Duct,
			// Electric) and the column is the target type. Example: (Duct, Ceiling) reads
			// clearances[1][6], which Load defaults to 250.0. A pair outside the table returns
			// 0.0, the same value as a stored zero.
			if (0 <= (int)baseType && (int)baseType < this.clearances.Length)
			{
				if (0 <= (int)targetType && (int)targetType < this.clearances[(int)baseType].Length)
				{
					return this.clearances[(int)baseType][(int)targetType];
				}
				return 0.0;
			}
			return 0.0;
		}

		/// <summary>
		/// クリアランスを設定します。
		/// </summary>
		/// <param name="baseType">基準クリアランスタイプ。</param>
		/// <param name="targetType">対象クリアランスタイプ。</param>
		/// <param name="value">クリアランス。</param>
		public void set_Clearance(InterferenceSettings.ClearanceType baseType, InterferenceSettings.ClearanceType targetType, double value)
		{
			// The column bound is read from the selected row. The && chain evaluates left to right
			// and stops at the first false check, so the row checks must stay ahead of
			// clearances[(int)baseType].Length to keep that row access inside the table.
			if (0 <= (int)baseType && (int)baseType < this.clearances.Length && 0 <= (int)targetType && (int)targetType < this.clearances[(int)baseType].Length)
			{
				// Stores the result of Calc.Round(value, 1), not value itself. Load fills the
				// table by direct array assignment and does not go through this step.
				this.clearances[(int)baseType][(int)targetType] = Calc.Round(value, 1);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 回避範囲を返します。
		/// </summary>
		/// <param name="type">オブジェクト種。</param>
		public double get_AvoidingRange(InterferenceSettings.AvoidingRangeObjectType type)
		{
			// avoidingRange has 13 slots, matching AvoidingRangeObjectType from Machine (0) to
			// Route (12). Other and the caller-side values Beam (13) to Pillar (20) return 0.0.
			// Those caller-side Beam, Equipment and Pillar values are different enum members from
			// UnderBeam, Machine and Column, which do have slots.
			if (0 <= (int)type && (int)type < this.avoidingRange.Length)
			{
				return this.avoidingRange[(int)type];
			}
			return 0.0;
		}

		/// <summary>
		/// 回避範囲を設定します。
		/// </summary>
		/// <param name="type">オブジェクト種。</param>
		/// <param name="value">回避範囲。</param>
		public void set_AvoidingRange(InterferenceSettings.AvoidingRangeObjectType type, double value)
		{
			// Stored as given, with no Calc.Round step as in set_Clearance. Writes for types
			// outside 0 to 12 are ignored.
			if (0 <= (int)type && (int)type < this.avoidingRange.Length)
			{
				this.avoidingRange[(int)type] = value;
			}
		}
		/// <summary>
		/// 除外経路設定を行うか否かを返します。
		/// </summary>
		/// <param name="purposeName">経路用途名。</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEnabledAvoidingRoute(string purposeName)
		{
			// A purpose is enabled unless it appears in avoidingRouteUncheckPurposes. The set uses
			// the default string comparer, so matching is exact and case-sensitive. An empty set,
			// as after a Load with no count key, enables every purpose. A null name returns true
			// unless null was added through AvoidingRouteUncheckPurposes, because Load only adds
			// non-empty strings.
			bool enabled = !this.avoidingRouteUncheckPurposes.Contains(purposeName);
			GC.KeepAlive(this);
			return enabled;
		}
		/// <summary>
		/// 回避経路で除外経路1で除外覧される物性が
		/// 除外経路2の物性より優先されて本経路とみなされるか否かを返します。
		/// 除外経路1が本経路で除外経路2が除外対象経路とみなされ、除外経路1と交差している箇所を除外対象として回避計画対象となります。
		/// </summary>
		/// <param name="route1Material">除外経路1の物性。</param>
		/// <param name="route2Material">除外経路2の物性。</param>
		/// <remarks>
		/// 例：２個AvoidingRoute経路が重なっていて、片方はDucted・もう片方はFrreAirだった場合。
		/// </remarks>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsAvoidingTargetRoute1(string route1Material, string route2Material)
		{
			// Priorities are list positions, and a smaller index means a higher priority. IndexOf
			// returns -1 for a name that is not in the list. For a name listed more than once it
			// returns the first position, and Load allows such duplicates.
			int route1Priority = this.avoidingRouteMaterialPriorityOrder.IndexOf(route1Material);
			int route2Priority = this.avoidingRouteMaterialPriorityOrder.IndexOf(route2Material);
			// Unlisted materials rank below every listed one. Both unlisted gives true. Only route
			// 1 unlisted gives false. Only route 2 unlisted gives true. When both are listed, the
			// result is true if route 1's index is less than or equal to route 2's.
			if (route1Priority < 0)
			{
				if (route2Priority < 0)
				{
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			else
			{
				if (route2Priority < 0)
				{
					return true;
				}
				// Equal indices, for example the same material on both routes, resolve in favour
				// of route 1, so calling with the arguments swapped also returns true.
				if (route1Priority == route2Priority)
				{
					return true;
				}
				// Example with the list [A, B, C]: (A, C) compares 0 with 2 and returns true; (C,
				// A) compares 2 with 0 and falls through to false.
				if (route1Priority < route2Priority)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// インデクサ
		/// </summary>
		public double get_AvoidingMinimumLength(InterferenceSettings.AvoidingMinimumLengthRouteType type) { return this[type]; }
		/// <summary>
		/// Both wrapper methods go through the indexer below, so the range check for minimum
		/// lengths lives in one place.
		/// </summary>
		public void set_AvoidingMinimumLength(InterferenceSettings.AvoidingMinimumLengthRouteType type, double value) { this[type] = value; }

		/// <summary>
		/// avoidingMinimumLength has seven slots, Pipe (0) to Conduit (6), and Load defaults each
		/// of them to 500.0. Reads of Other or of the caller-side Duct, Duct3D, FirePiping and
		/// Route (7 to 10) return 0.0, and writes to them are ignored.
		/// </summary>
		public double this[InterferenceSettings.AvoidingMinimumLengthRouteType type]
		{
			get
			{
				if (0 <= (int)type && (int)type < this.avoidingMinimumLength.Length)
				{
					return this.avoidingMinimumLength[(int)type];
				}
				return 0.0;
			}
			set
			{
				if (0 <= (int)type && (int)type < this.avoidingMinimumLength.Length)
				{
					this.avoidingMinimumLength[(int)type] = value;
				}
			}
		}
		#endregion

		#region enum
		/// <summary>
		/// クリアランス種。
		/// </summary>
		public enum ClearanceType
		{
			/// <summary>
			/// 配管。
			/// </summary>
			Pipe,
			/// <summary>
			/// ダクト。
			/// </summary>
			Duct,
			/// <summary>
			/// 電線管。
			/// </summary>
			Electric,
			/// <summary>
			/// 機器。
			/// </summary>
			Equipment,
			/// <summary>
			/// 梁。
			/// </summary>
			Beam,
			/// <summary>
			/// 柱。
			/// </summary>
			Pillar,
			/// <summary>
			/// 天井。
			/// </summary>
			Ceiling,
			/// <summary>
			/// 床。
			/// </summary>
			Floor,
			/// <summary>
			/// 床上。
			/// </summary>
			FloorTop,
			/// <summary>
			/// 壁。
			/// </summary>
			Wall,
			/// <summary>
			/// 屋根。
			/// </summary>
			Roof,
			/// <summary>
			/// 屋根上。
			/// </summary>
			RoofTop,
			/// <summary>
			/// 基礎。
			/// </summary>
			Footing,
			/// <summary>
			/// 指定なし。
			/// </summary>
			Other = -1,
			// 呼び出し側が使う項目
			Facility = 13,
			/// <summary>
			/// The caller-side values from 13 up lie past the 13-slot target array and the three
			/// base rows. The accessors therefore treat Facility, FloorBase and RoofBase like
			/// Other: flags read false and clearances read 0.0.
			/// </summary>
			FloorBase = 14,
			RoofBase = 15,
		}

		/// <summary>
		/// 回避範囲オブジェクト種。
		/// </summary>
		public enum AvoidingRangeObjectType
		{
			/// <summary>
			/// 機器。
			/// </summary>
			Machine,
			/// <summary>
			/// メンテナンススペース。
			/// </summary>
			MaintenanceSpace,
			/// <summary>
			/// 柱。
			/// </summary>
			Column,
			/// <summary>
			/// 梁下。
			/// </summary>
			UnderBeam,
			/// <summary>
			/// 梁貫通部。
			/// </summary>
			BeamPenetration,
			/// <summary>
			/// 天井。
			/// </summary>
			Ceiling,
			/// <summary>
			/// 床。
			/// </summary>
			Floor,
			/// <summary>
			/// 床上。
			/// </summary>
			FloorTop,
			/// <summary>
			/// 壁。
			/// </summary>
			Wall,
			/// <summary>
			/// 屋根。
			/// </summary>
			Roof,
			/// <summary>
			/// 屋根上。
			/// </summary>
			RoofTop,
			/// <summary>
			/// 基礎。
			/// </summary>
			Footing,
			/// <summary>
			/// 経路。
			/// </summary>
			Route,
			/// <summary>
			/// 指定なし。
			/// </summary>
			Other = -1,
			// 呼び出し側が使う項目
			Beam = 13,
			/// <summary>
			/// BeamPenetrationArea (14) is a different value from BeamPenetration (4). Only
			/// BeamPenetration indexes avoidingRange and is loaded from the
			/// AvoidingRange.BeamPenetration key, so get_AvoidingRange returns 0.0 for this one.
			/// </summary>
			BeamPenetrationArea = 14,
			Equipment = 15,
			FloorDown = 16,
			FloorUp = 17,
			FootingDown = 18,
			FootingUp = 19,
			/// <summary>
			/// Pillar (20) and Column (2) are different values, and only Column has a stored
			/// avoiding range.
			/// </summary>
			Pillar = 20,
		}

		/// <summary>
		/// 回避計画で除外される経路の線長タイプ。
		/// </summary>
		public enum AvoidingMinimumLengthRouteType
		{
			/// <summary>
			/// 配管。
			/// </summary>
			Pipe,
			/// <summary>
			/// ダクト／角型。
			/// </summary>
			RectDuct,
			/// <summary>
			/// ダクト／スパイラル。
			/// </summary>
			SpiralDuct,
			/// <summary>
			/// フレキシブルダクト。
			/// </summary>
			FlexibleDuct,
			/// <summary>
			/// ケーブルラック。
			/// </summary>
			CableRack,
			/// <summary>
			/// ケーブルダクト。
			/// </summary>
			CableDuct,
			/// <summary>
			/// コンジット。
			/// </summary>
			Conduit,
			/// <summary>
			/// 指定なし。
			/// </summary>
			Other = -1,
			// 呼び出し側が使う項目
			Duct = 7,
			/// <summary>
			/// Duct3D and the other caller-side values from 7 up are beyond the seven-slot array.
			/// The indexer gives 0.0 for them, even though RectDuct, SpiralDuct and FlexibleDuct
			/// hold lengths.
			/// </summary>
			Duct3D = 8,
			FirePiping = 9,
			Route = 10,
		}
		#endregion

		/// <summary>
		/// 指定した分割レベルで分割設定を設定します。
		/// </summary>
		/// <param name="level">分割レベル。</param>
		/// <param name="setting">分割設定を受け取るインスタンス。</param>
		public static void SetDivideSetting(int level, DivideSetting setting)
		{
			// Higher levels lower Epsilon, and levels 4 and 5 also raise Maximum.
			// AnglePitchMaximum 45.0 and Minimum 3 are the same in every case. Any level other
			// than 1 to 5, including 0 or negative numbers, gets the level-1 values. A null
			// setting throws NullReferenceException at the first assignment, before any member is
			// written.
			switch (level)
			{
				// Levels 1 to 3 differ only in Epsilon: 0.5, 0.3 and 0.2.
				case 1:
					{
						setting.Epsilon = 0.5;
						setting.AnglePitchMaximum = 45.0;
						setting.Maximum = 60;
						setting.Minimum = 3;
						break;
					}
				case 2:
					{
						setting.Epsilon = 0.3;
						setting.AnglePitchMaximum = 45.0;
						setting.Maximum = 60;
						setting.Minimum = 3;
						break;
					}
				case 3:
					{
						setting.Epsilon = 0.2;
						setting.AnglePitchMaximum = 45.0;
						setting.Maximum = 60;
						setting.Minimum = 3;
						break;
					}
				// Level 4 is the level that both the field initialiser and Load start from. It is
				// the first level to raise Maximum above 60, to 64, and it lowers Epsilon to 0.1.
				case 4:
					{
						setting.Epsilon = 0.1;
						setting.AnglePitchMaximum = 45.0;
						setting.Maximum = 64;
						setting.Minimum = 3;
						break;
					}
				// Level 5 keeps level 4's Epsilon of 0.1 and raises Maximum to 120, so the two top
				// levels differ only in Maximum.
				case 5:
					{
						setting.Epsilon = 0.1;
						setting.AnglePitchMaximum = 45.0;
						setting.Maximum = 120;
						setting.Minimum = 3;
						break;
					}
				// Holds the same four values as case 1, so level 0 or 9 behaves exactly like level
				// 1. Changing only one of the two cases breaks that equality.
				default:
					{
						setting.Epsilon = 0.5;
						setting.AnglePitchMaximum = 45.0;
						setting.Maximum = 60;
						setting.Minimum = 3;
						break;
					}
			}
		}

		#region フィールド
		/// <summary>
		/// 全体か。
		/// </summary>
		public bool Group;
		/// <summary>
		/// 外部関連チェックをするか否か。
		/// </summary>
		public bool External;
		/// <summary>
		/// 外部相互チェックをするか否か。
		/// </summary>
		public bool ExternalEachOther;
		/// <summary>
		/// レイヤ全体か。
		/// </summary>
		public bool Layer;
		/// <summary>
		/// Load defaults this flag to false, unlike Layer, LayerGroup and SameLayer, which default
		/// to true.
		/// </summary>
		public bool ArchitectureLayer;
		/// <summary>
		/// レイヤグループ設定を有効にするか否か。
		/// </summary>
		public bool LayerGroup;
		/// <summary>
		/// 同レイヤ内か。
		/// </summary>
		public bool SameLayer;

		/// <summary>
		/// マーク表示タイプ。
		/// </summary>
		public MarkShowTypes MarkShowType;
		/// <summary>
		/// マーク引出線タイプ。
		/// </summary>
		public MarkBalloonTypes MarkBalloonType;
		/// <summary>
		/// マーク文字サイズ。
		/// </summary>
		public double MarkTextSize;
		/// <summary>
		/// マーク矢印幅。
		/// </summary>
		public double MarkArrowWidth;
		/// <summary>
		/// マーク矢印長さ。
		/// </summary>
		public double MarkArrowHeight;

		/// <summary>
		/// 配管と他か。
		/// </summary>
		public bool CheckPipe;
		/// <summary>
		/// 集合管と他か。
		/// </summary>
		public bool CheckCollectingPipe;
		/// <summary>
		/// セルと他か。
		/// </summary>
		public bool CheckCell;
		/// <summary>
		/// ダクトと他か。
		/// </summary>
		public bool CheckDuct;
		/// <summary>
		/// フレキシブルダクトと他か。
		/// </summary>
		public bool CheckFlexibleDuct;
		/// <summary>
		/// 電線管と他か。
		/// </summary>
		public bool CheckElectric;
		/// <summary>
		/// 冷媒管ラックと他か。
		/// </summary>
		public bool CheckRefrigerantPipeRack;
		/// <summary>
		/// 建築物と他か。
		/// </summary>
		public bool CheckArchitecture;
		/// <summary>
		/// 機器と他か。
		/// </summary>
		public bool CheckFixture;
		/// <summary>
		/// 屋根と他か。
		/// </summary>
		public bool CheckRoof;
		/// <summary>
		/// 天井と他か。
		/// </summary>
		public bool CheckCeiling;
		/// <summary>
		/// 基礎と他か。
		/// </summary>
		public bool CheckFooting;
		/// <summary>
		/// 梁と他か。
		/// </summary>
		public bool CheckBeam;
		/// <summary>
		/// 柱と他か。
		/// </summary>
		public bool CheckPillar;
		/// <summary>
		/// 床と他か。
		/// </summary>
		public bool CheckFloor;
		/// <summary>
		/// 壁と他か。
		/// </summary>
		public bool CheckWall;
		/// <summary>
		/// Steelと他か。
		/// </summary>
		public bool CheckSteel;
		/// <summary>
		/// LightGaugeSteelと他か。
		/// </summary>
		public bool CheckLightGaugeSteel;
		/// <summary>
		/// Generic3Dと他か。
		/// </summary>
		public bool CheckGeneral3D;
		/// <summary>
		/// 支持部材と他か。
		/// </summary>
		public bool CheckSupport;
		/// <summary>
		/// 機器と他か。
		/// </summary>
		public bool CheckMachine;
		/// <summary>
		/// ユーザ部品と他か。
		/// </summary>
		public bool CheckUserParts;

		/// <summary>
		/// 照明器具/VAVと他か。
		/// </summary>
		public bool CheckDiffuser;
		/// <summary>
		/// 継手類と他か。
		/// </summary>
		public bool CheckFitting;
		/// <summary>
		/// スプリンクラーと他か。
		/// </summary>
		public bool CheckSprinkler;
		/// <summary>
		/// MeterBoxと他か。
		/// </summary>
		public bool CheckMeterBox;
		/// <summary>
		/// 機器基礎と他か。
		/// </summary>
		public bool CheckMachineFoundation;
		/// <summary>
		/// MaintenanceSpaceと他か。
		/// </summary>
		public bool CheckMaintenanceSpace;

		/// <summary>
		/// 冷媒配管ラックの幹線のみと他か。
		/// </summary>
		public bool CheckEachRootRefrigerantPipeRack;
		/// <summary>
		/// 機器と他の機器。
		/// </summary>
		public bool CheckEachOtherMachine;
		/// <summary>
		/// メンテナンススペースと他のメンテナンススペース。
		/// </summary>
		public bool CheckEachOtherMaintenanceSpace;
		/// <summary>
		/// ユーザ部品と他のユーザ部品。
		/// </summary>
		public bool CheckEachOtherUserParts;
		/// <summary>
		/// 支持部材と他の支持部材。
		/// </summary>
		public bool CheckEachOtherSupport;

		/// <summary>
		/// 保温を考慮するか否か。
		/// </summary>
		public bool CheckIncludeInsulation;
		/// <summary>
		/// 耐火被覆を考慮するか否か。
		/// </summary>
		public bool CheckIncludeResistCover;

		/// <summary>
		/// 梁貫通部範囲.
		/// </summary>
		public bool CheckBeamPenetrationArea;

		/// <summary>
		/// 基準クリアランス設定を有効にするか否か。
		/// </summary>
		private bool[] enableClearanceBase = new bool[3];
		/// <summary>
		/// 対象クリアランス設定を有効にするか否か。
		/// </summary>
		private bool[] enableClearanceTarget = new bool[13];
		/// <summary>
		/// クリアランス設定。
		/// </summary>
		private double[][] clearances = new double[3][]
		{
			new double[13],
			new double[13],
			new double[13],
		};
		/// <summary>
		/// 回避範囲設定。
		/// </summary>
		private double[] avoidingRange = new double[13];
		/// <summary>
		/// 回避で除外される経路の最小線長設定。
		/// </summary>
		private double[] avoidingMinimumLength = new double[7];
		/// <summary>
		/// 回避計画する経路で除外する経路の用途設定。
		/// </summary>
		private HashSet<string> avoidingRouteUncheckPurposes = new HashSet<string>();
		/// <summary>
		/// 回避計画する経路で除外する経路の物性優先順位設定。
		/// </summary>
		private List<string> avoidingRouteMaterialPriorityOrder = new List<string>();
		#endregion
		#region メソッド
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public InterferenceSettings()
		{
		}

		/// <summary>
		/// 回避計画する経路で優先する除外経路の用途／物性の優先順位設定常。
		/// </summary>
		public List<string> AvoidingRouteMaterialPriorityOrder
		{
			// Returns the live list, not a copy. Edits made by callers change what
			// IsAvoidingTargetRoute1 reads and what Save writes, and Load clears and refills this
			// same instance.
			get
			{
				return this.avoidingRouteMaterialPriorityOrder;
			}
		}

		/// <summary>
		/// 回避計画する経路で除外する経路の用途のリストを返します。
		/// </summary>
		public HashSet<string> AvoidingRouteUncheckPurposes
		{
			// Returns the set itself, so additions made through it take effect in
			// IsEnabledAvoidingRoute at once. Load clears the set first, so entries added before a
			// Load are lost.
			get
			{
				return this.avoidingRouteUncheckPurposes;
			}
		}

		/// <summary>
		/// Reads every setting through settingsProvider. The value assigned just before each
		/// GetValue call acts as the fallback, since a ref argument keeps its value when the callee
		/// does not write it. The order is: divide level, scope and layer flags, mark display,
		/// check flags, clearance flags and distances, avoiding ranges, minimum lengths, then the
		/// two string collections. A null provider throws at the first GetValue call.
		/// </summary>
		public void Load(SettingsProvider settingsProvider)
		{
			// Resets both the level and DivideSetting to level 4 before reading, so a missing key
			// leaves both at level 4.
			this.DivideLevel = 4;
			// GetValue writes the field directly by reference and skips the property setter, so
			// this call does not update DivideSetting.
			settingsProvider.GetValue("Interference.DivideLevel", ref this.divideLevel);
			// Reassigning through the property applies the loaded level to divideSetting. Without
			// this line, DivideSetting would keep the level-4 values set above while DivideLevel
			// reported the stored level. Example: a stored 2 gives Epsilon 0.3.
			this.DivideLevel = this.divideLevel;

			this.Group = true;
			settingsProvider.GetValue("Interference.Group", ref this.Group);
			this.External = true;
			settingsProvider.GetValue("Interference.External", ref this.External);
			this.ExternalEachOther = true;
			settingsProvider.GetValue("Interference.ExternalEachOther", ref this.ExternalEachOther);
			this.Layer = true;
			settingsProvider.GetValue("Interference.Layer", ref this.Layer);
			this.ArchitectureLayer = false;
			settingsProvider.GetValue("Interference.ArchitectureLayer", ref this.ArchitectureLayer);
			this.LayerGroup = true;
			settingsProvider.GetValue("Interference.LayerGroup", ref this.LayerGroup);
			this.SameLayer = true;
			settingsProvider.GetValue("Interference.SameLayer", ref this.SameLayer);

			// The mark enums are read with GetEnum, which takes the fallback as an argument
			// instead of a ref value. Both default to Show.
			this.MarkShowType = settingsProvider.GetEnum<InterferenceSettings.MarkShowTypes>("Interference.MarkShowType", InterferenceSettings.MarkShowTypes.Show);
			this.MarkBalloonType = settingsProvider.GetEnum<InterferenceSettings.MarkBalloonTypes>("Interference.MarkBalloonType", InterferenceSettings.MarkBalloonTypes.Show);
			this.MarkTextSize = 3.0;
			settingsProvider.GetValue("Interference.MarkTextSize", ref this.MarkTextSize);
			this.MarkArrowWidth = 1.0;
			settingsProvider.GetValue("Interference.MarkArrowWidth", ref this.MarkArrowWidth);
			this.MarkArrowHeight = 2.0;
			settingsProvider.GetValue("Interference.MarkArrowHeight", ref this.MarkArrowHeight);

			// Every check flag in this block defaults to true except CheckMeterBox. CheckUserParts
			// instead copies CheckMachine. Further down, CheckBeamPenetrationArea,
			// CheckEachRootRefrigerantPipeRack and the each-other flags for machines, maintenance
			// spaces and user parts default to false.
			this.CheckPipe = true;
			settingsProvider.GetValue("Interference.CheckPipe", ref this.CheckPipe);
			this.CheckCollectingPipe = true;
			settingsProvider.GetValue("Interference.CheckCollectingPipe", ref this.CheckCollectingPipe);
			this.CheckCell = true;
			settingsProvider.GetValue("Interference.CheckCell", ref this.CheckCell);
			this.CheckDuct = true;
			settingsProvider.GetValue("Interference.CheckDuct", ref this.CheckDuct);
			this.CheckFlexibleDuct = true;
			settingsProvider.GetValue("Interference.CheckFlexibleDuct", ref this.CheckFlexibleDuct);
			this.CheckElectric = true;
			settingsProvider.GetValue("Interference.CheckElectric", ref this.CheckElectric);
			this.CheckRefrigerantPipeRack = true;
			settingsProvider.GetValue("Interference.CheckRefrigerantPipeRack", ref this.CheckRefrigerantPipeRack);
			this.CheckArchitecture = true;
			settingsProvider.GetValue("Interference.CheckArchitecture", ref this.CheckArchitecture);
			this.CheckFixture = true;
			settingsProvider.GetValue("Interference.CheckFixture", ref this.CheckFixture);
			this.CheckRoof = true;
			settingsProvider.GetValue("Interference.CheckRoof", ref this.CheckRoof);
			this.CheckCeiling = true;
			settingsProvider.GetValue("Interference.CheckCeiling", ref this.CheckCeiling);
			this.CheckFooting = true;
			settingsProvider.GetValue("Interference.CheckFooting", ref this.CheckFooting);
			this.CheckBeam = true;
			settingsProvider.GetValue("Interference.CheckBeam", ref this.CheckBeam);
			this.CheckPillar = true;
			settingsProvider.GetValue("Interference.CheckPillar", ref this.CheckPillar);
			this.CheckFloor = true;
			settingsProvider.GetValue("Interference.CheckFloor", ref this.CheckFloor);
			this.CheckWall = true;
			settingsProvider.GetValue("Interference.CheckWall", ref this.CheckWall);
			this.CheckSteel = true;
			settingsProvider.GetValue("Interference.CheckSteel", ref this.CheckSteel);
			this.CheckLightGaugeSteel = true;
			settingsProvider.GetValue("Interference.CheckLightGaugeSteel", ref this.CheckLightGaugeSteel);
			this.CheckGeneral3D = true;
			settingsProvider.GetValue("Interference.CheckGeneral3D", ref this.CheckGeneral3D);
			this.CheckSupport = true;
			settingsProvider.GetValue("Interference.CheckSupport", ref this.CheckSupport);
			this.CheckMachine = true;
			settingsProvider.GetValue("Interference.CheckMachine", ref this.CheckMachine);
			this.CheckMachineFoundation = true;
			settingsProvider.GetValue("Interference.CheckMachineFoundation", ref this.CheckMachineFoundation);
			this.CheckMaintenanceSpace = true;
			settingsProvider.GetValue("Interference.CheckMaintenanceSpace", ref this.CheckMaintenanceSpace);
			// CheckUserParts takes the already loaded CheckMachine as its fallback, so this line
			// must stay after CheckMachine is read. A stored CheckMachine of false with no
			// CheckUserParts key yields false here.
			this.CheckUserParts = this.CheckMachine;
			settingsProvider.GetValue("Interference.CheckUserParts", ref this.CheckUserParts);
			this.CheckDiffuser = true;
			settingsProvider.GetValue("Interference.CheckDiffuser", ref this.CheckDiffuser);
			this.CheckFitting = true;
			settingsProvider.GetValue("Interference.CheckFitting", ref this.CheckFitting);
			this.CheckSprinkler = true;
			settingsProvider.GetValue("Interference.CheckSprinkler", ref this.CheckSprinkler);
			this.CheckMeterBox = false;
			settingsProvider.GetValue("Interference.CheckMeterBox", ref this.CheckMeterBox);

			this.CheckEachRootRefrigerantPipeRack = false;
			settingsProvider.GetValue("Interference.CheckEachRootRefrigerantPipeRack", ref this.CheckEachRootRefrigerantPipeRack);
			this.CheckEachOtherMachine = false;
			settingsProvider.GetValue("Interference.CheckEachOtherMachine", ref this.CheckEachOtherMachine);
			this.CheckEachOtherMaintenanceSpace = false;
			settingsProvider.GetValue("Interference.CheckEachOtherMaintenanceSpace", ref this.CheckEachOtherMaintenanceSpace);
			this.CheckEachOtherUserParts = false;
			settingsProvider.GetValue("Interference.CheckEachOtherUserParts", ref this.CheckEachOtherUserParts);
			this.CheckEachOtherSupport = true;
			settingsProvider.GetValue("Interference.CheckEachOtherSupport", ref this.CheckEachOtherSupport);
			this.CheckIncludeInsulation = true;
			settingsProvider.GetValue("Interference.CheckIncludeInsulation", ref this.CheckIncludeInsulation);

			this.CheckIncludeResistCover = true;
			settingsProvider.GetValue("Interference.CheckIncludeResistCover", ref this.CheckIncludeResistCover);
			this.CheckBeamPenetrationArea = false;
			settingsProvider.GetValue("Interference.CheckBeamPenetrationArea", ref this.CheckBeamPenetrationArea);

			// Clearance flags are read into locals and copied into the arrays by position, and
			// every flag defaults to false. Until some base flag and some target flag are stored
			// as true, get_EnableClearance returns false for every pair.
			bool enableClearancePipe = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Base.Pipe", ref enableClearancePipe);
			this.enableClearanceBase[0] = enableClearancePipe;
			bool enableClearanceDuct = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Base.Duct", ref enableClearanceDuct);
			this.enableClearanceBase[1] = enableClearanceDuct;
			bool enableClearanceElectric = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Base.Electric", ref enableClearanceElectric);
			this.enableClearanceBase[2] = enableClearanceElectric;

			// Target slots 0 to 12 follow ClearanceType order from Pipe to Footing. Reordering
			// that enum would put these values in the wrong slots for the accessors.
			bool enableClearanceCheckPipe = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Pipe", ref enableClearanceCheckPipe);
			this.enableClearanceTarget[0] = enableClearanceCheckPipe;
			bool enableClearanceCheckDuct = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Duct", ref enableClearanceCheckDuct);
			this.enableClearanceTarget[1] = enableClearanceCheckDuct;
			bool enableClearanceCheckElectric = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Electric", ref enableClearanceCheckElectric);
			this.enableClearanceTarget[2] = enableClearanceCheckElectric;
			bool enableClearanceCheckEquipment = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Equipment", ref enableClearanceCheckEquipment);
			this.enableClearanceTarget[3] = enableClearanceCheckEquipment;
			bool enableClearanceCheckBeam = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Beam", ref enableClearanceCheckBeam);
			this.enableClearanceTarget[4] = enableClearanceCheckBeam;
			bool enableClearanceCheckPillar = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Pillar", ref enableClearanceCheckPillar);
			this.enableClearanceTarget[5] = enableClearanceCheckPillar;
			bool enableClearanceCheckCeiling = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Ceiling", ref enableClearanceCheckCeiling);
			this.enableClearanceTarget[6] = enableClearanceCheckCeiling;
			bool enableClearanceCheckFloor = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Floor", ref enableClearanceCheckFloor);
			this.enableClearanceTarget[7] = enableClearanceCheckFloor;
			bool enableClearanceCheckFloorTop = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.FloorTop", ref enableClearanceCheckFloorTop);
			this.enableClearanceTarget[8] = enableClearanceCheckFloorTop;
			bool enableClearanceCheckWall = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Wall", ref enableClearanceCheckWall);
			this.enableClearanceTarget[9] = enableClearanceCheckWall;
			bool enableClearanceCheckRoof = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Roof", ref enableClearanceCheckRoof);
			this.enableClearanceTarget[10] = enableClearanceCheckRoof;
			bool enableClearanceCheckRoofTop = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.RoofTop", ref enableClearanceCheckRoofTop);
			this.enableClearanceTarget[11] = enableClearanceCheckRoofTop;
			bool enableClearanceCheckFooting = false;
			settingsProvider.GetValue("Interference.Clearance.Enable.Target.Footing", ref enableClearanceCheckFooting);
			this.enableClearanceTarget[12] = enableClearanceCheckFooting;

			// Each base row uses the same defaults: 150.0 against Pipe, Duct, Electric and
			// Equipment, 250.0 against Ceiling, and 100.0 against the other targets. Values are
			// stored as read, without the Calc.Round step that set_Clearance applies.
			double clearancePipePipe = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Pipe", ref clearancePipePipe);
			this.clearances[0][0] = clearancePipePipe;
			double clearancePipeDuct = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Duct", ref clearancePipeDuct);
			this.clearances[0][1] = clearancePipeDuct;
			double clearancePipeElectric = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Electric", ref clearancePipeElectric);
			this.clearances[0][2] = clearancePipeElectric;
			double clearancePipeEquipment = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Equipment", ref clearancePipeEquipment);
			this.clearances[0][3] = clearancePipeEquipment;
			double clearancePipeBeam = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Beam", ref clearancePipeBeam);
			this.clearances[0][4] = clearancePipeBeam;
			double clearancePipePillar = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Pillar", ref clearancePipePillar);
			this.clearances[0][5] = clearancePipePillar;
			double clearancePipeCeiling = 250.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Ceiling", ref clearancePipeCeiling);
			this.clearances[0][6] = clearancePipeCeiling;
			double clearancePipeFloor = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Floor", ref clearancePipeFloor);
			this.clearances[0][7] = clearancePipeFloor;
			double clearancePipeFloorTop = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.FloorTop", ref clearancePipeFloorTop);
			this.clearances[0][8] = clearancePipeFloorTop;
			double clearancePipeWall = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Wall", ref clearancePipeWall);
			this.clearances[0][9] = clearancePipeWall;
			double clearancePipeRoof = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Roof", ref clearancePipeRoof);
			this.clearances[0][10] = clearancePipeRoof;
			double clearancePipeRoofTop = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.RoofTop", ref clearancePipeRoofTop);
			this.clearances[0][11] = clearancePipeRoofTop;
			double clearancePipeFooting = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Pipe.Footing", ref clearancePipeFooting);
			this.clearances[0][12] = clearancePipeFooting;
			// Row 1 is the Duct base. Its keys use the Duct prefix and fill clearances[1] in the
			// same column order as row 0.
			double clearanceDuctPipe = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Pipe", ref clearanceDuctPipe);
			this.clearances[1][0] = clearanceDuctPipe;
			double clearanceDuctDuct = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Duct", ref clearanceDuctDuct);
			this.clearances[1][1] = clearanceDuctDuct;
			double clearanceDuctElectric = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Electric", ref clearanceDuctElectric);
			this.clearances[1][2] = clearanceDuctElectric;
			double clearanceDuctEquipment = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Equipment", ref clearanceDuctEquipment);
			this.clearances[1][3] = clearanceDuctEquipment;
			double clearanceDuctBeam = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Beam", ref clearanceDuctBeam);
			this.clearances[1][4] = clearanceDuctBeam;
			double clearanceDuctPillar = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Pillar", ref clearanceDuctPillar);
			this.clearances[1][5] = clearanceDuctPillar;
			double clearanceDuctCeiling = 250.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Ceiling", ref clearanceDuctCeiling);
			this.clearances[1][6] = clearanceDuctCeiling;
			double clearanceDuctFloor = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Floor", ref clearanceDuctFloor);
			this.clearances[1][7] = clearanceDuctFloor;
			double clearanceDuctFloorTop = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.FloorTop", ref clearanceDuctFloorTop);
			this.clearances[1][8] = clearanceDuctFloorTop;
			double clearanceDuctWall = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Wall", ref clearanceDuctWall);
			this.clearances[1][9] = clearanceDuctWall;
			double clearanceDuctRoof = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Roof", ref clearanceDuctRoof);
			this.clearances[1][10] = clearanceDuctRoof;
			double clearanceDuctRoofTop = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.RoofTop", ref clearanceDuctRoofTop);
			this.clearances[1][11] = clearanceDuctRoofTop;
			double clearanceDuctFooting = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Duct.Footing", ref clearanceDuctFooting);
			this.clearances[1][12] = clearanceDuctFooting;
			// Row 2, the Electric base, completes the 3 by 13 table in the same column order.
			double clearanceElectricPipe = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Pipe", ref clearanceElectricPipe);
			this.clearances[2][0] = clearanceElectricPipe;
			double clearanceElectricDuct = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Duct", ref clearanceElectricDuct);
			this.clearances[2][1] = clearanceElectricDuct;
			double clearanceElectricElectric = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Electric", ref clearanceElectricElectric);
			this.clearances[2][2] = clearanceElectricElectric;
			double clearanceElectricEquipment = 150.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Equipment", ref clearanceElectricEquipment);
			this.clearances[2][3] = clearanceElectricEquipment;
			double clearanceElectricBeam = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Beam", ref clearanceElectricBeam);
			this.clearances[2][4] = clearanceElectricBeam;
			double clearanceElectricPillar = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Pillar", ref clearanceElectricPillar);
			this.clearances[2][5] = clearanceElectricPillar;
			double clearanceElectricCeiling = 250.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Ceiling", ref clearanceElectricCeiling);
			this.clearances[2][6] = clearanceElectricCeiling;
			double clearanceElectricFloor = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Floor", ref clearanceElectricFloor);
			this.clearances[2][7] = clearanceElectricFloor;
			double clearanceElectricFloorTop = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.FloorTop", ref clearanceElectricFloorTop);
			this.clearances[2][8] = clearanceElectricFloorTop;
			double clearanceElectricWall = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Wall", ref clearanceElectricWall);
			this.clearances[2][9] = clearanceElectricWall;
			double clearanceElectricRoof = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Roof", ref clearanceElectricRoof);
			this.clearances[2][10] = clearanceElectricRoof;
			double clearanceElectricRoofTop = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.RoofTop", ref clearanceElectricRoofTop);
			this.clearances[2][11] = clearanceElectricRoofTop;
			double clearanceElectricFooting = 100.0;
			settingsProvider.GetValue("Interference.Clearance.Distance.Electric.Footing", ref clearanceElectricFooting);
			this.clearances[2][12] = clearanceElectricFooting;

			// avoidingRange slots follow AvoidingRangeObjectType order from Machine (0) to Route
			// (12). Defaults are 100.0 except MaintenanceSpace at 0.0, BeamPenetration at 50.0 and
			// Floor at 250.0.
			double avoidingRangeMachine = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Machine", ref avoidingRangeMachine);
			this.avoidingRange[0] = avoidingRangeMachine;
			double avoidingRangeMaintenanceSpace = 0.0;
			settingsProvider.GetValue("Interference.AvoidingRange.MaintenanceSpace", ref avoidingRangeMaintenanceSpace);
			this.avoidingRange[1] = avoidingRangeMaintenanceSpace;
			double avoidingRangeColumn = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Column", ref avoidingRangeColumn);
			this.avoidingRange[2] = avoidingRangeColumn;
			double avoidingRangeUnderBeam = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.UnderBeam", ref avoidingRangeUnderBeam);
			this.avoidingRange[3] = avoidingRangeUnderBeam;
			double avoidingRangeBeamPenetration = 50.0;
			settingsProvider.GetValue("Interference.AvoidingRange.BeamPenetration", ref avoidingRangeBeamPenetration);
			this.avoidingRange[4] = avoidingRangeBeamPenetration;
			double avoidingRangeCeiling = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Ceiling", ref avoidingRangeCeiling);
			this.avoidingRange[5] = avoidingRangeCeiling;
			double avoidingRangeFloor = 250.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Floor", ref avoidingRangeFloor);
			this.avoidingRange[6] = avoidingRangeFloor;
			double avoidingRangeFloorTop = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.FloorTop", ref avoidingRangeFloorTop);
			this.avoidingRange[7] = avoidingRangeFloorTop;
			double avoidingRangeWall = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Wall", ref avoidingRangeWall);
			this.avoidingRange[8] = avoidingRangeWall;
			double avoidingRangeRoof = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Roof", ref avoidingRangeRoof);
			this.avoidingRange[9] = avoidingRangeRoof;
			double avoidingRangeRoofTop = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.RoofTop", ref avoidingRangeRoofTop);
			this.avoidingRange[10] = avoidingRangeRoofTop;
			double avoidingRangeFooting = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Footing", ref avoidingRangeFooting);
			this.avoidingRange[11] = avoidingRangeFooting;
			double avoidingRangeRoute = 100.0;
			settingsProvider.GetValue("Interference.AvoidingRange.Route", ref avoidingRangeRoute);
			this.avoidingRange[12] = avoidingRangeRoute;

			// The seven minimum lengths fill slots 0 to 6 in AvoidingMinimumLengthRouteType order.
			double avoidingMinimumLengthPipe = 500.0;
			settingsProvider.GetValue("Interference.AvoidingMinimumLength.Pipe", ref avoidingMinimumLengthPipe);
			this.avoidingMinimumLength[0] = avoidingMinimumLengthPipe;
			double avoidingMinimumLengthRectDuct = 500.0;
			settingsProvider.GetValue("Interference.AvoidingMinimumLength.RectDuct", ref avoidingMinimumLengthRectDuct);
			this.avoidingMinimumLength[1] = avoidingMinimumLengthRectDuct;
			double avoidingMinimumLengthSpiralDuct = 500.0;
			settingsProvider.GetValue("Interference.AvoidingMinimumLength.SpiralDuct", ref avoidingMinimumLengthSpiralDuct);
			this.avoidingMinimumLength[2] = avoidingMinimumLengthSpiralDuct;
			double avoidingMinimumLengthFlexibleDuct = 500.0;
			settingsProvider.GetValue("Interference.AvoidingMinimumLength.FlexibleDuct", ref avoidingMinimumLengthFlexibleDuct);
			this.avoidingMinimumLength[3] = avoidingMinimumLengthFlexibleDuct;
			double avoidingMinimumLengthCableRack = 500.0;
			settingsProvider.GetValue("Interference.AvoidingMinimumLength.CableRack", ref avoidingMinimumLengthCableRack);
			this.avoidingMinimumLength[4] = avoidingMinimumLengthCableRack;
			double avoidingMinimumLengthCableDuct = 500.0;
			settingsProvider.GetValue("Interference.AvoidingMinimumLength.CableDuct", ref avoidingMinimumLengthCableDuct);
			this.avoidingMinimumLength[5] = avoidingMinimumLengthCableDuct;
			double avoidingMinimumLengthConduit = 500.0;
			settingsProvider.GetValue("Interference.AvoidingMinimumLength.Conduit", ref avoidingMinimumLengthConduit);
			this.avoidingMinimumLength[6] = avoidingMinimumLengthConduit;

			// Cleared first so repeated Load calls do not add to earlier purposes. The count key
			// defaults to 0, which leaves the set empty, and a zero or negative count skips the
			// loop.
			this.avoidingRouteUncheckPurposes.Clear();
			int count = 0;
			settingsProvider.GetValue("Interference.AvoidingRouteUncheckPurposeCount", ref count);
			for (int i = 0; i < count; i++)
			{
				string preferenceNo = "";
				// Keys are numbered from 0, so a count of 3 reads PurposeName.0 to PurposeName.2,
				// the same numbering that Save writes.
				string key = "Interference.AvoidingRouteUncheckPurposeName." + i.ToString();
				settingsProvider.GetValue(key, ref preferenceNo);
				string value = preferenceNo;
				// Null or empty names are skipped, so a numbered key that the provider does not
				// supply adds nothing.
				if (!string.IsNullOrEmpty(value) && !this.avoidingRouteUncheckPurposes.Contains(value))
				{
					this.avoidingRouteUncheckPurposes.Add(value);
				}
			}

			// Cleared and refilled the same way, but duplicates are kept because the list's order
			// is what counts: a name's position is the priority that IsAvoidingTargetRoute1 reads.
			this.avoidingRouteMaterialPriorityOrder.Clear();
			int count2 = 0;
			// The count defaults to 0. With no stored entries the list starts empty, and the two
			// steps below append both names, giving [レースウェイ, 冷媒用アルミ管].
			settingsProvider.GetValue("Interference.AvoidingRouteMaterialPriorityOrderCount", ref count2);
			for (int j = 0; j < count2; j++)
			{
				string preferenceNo = "";
				string key = "Interference.AvoidingRouteMaterialPriorityOrder." + j.ToString();
				settingsProvider.GetValue(key, ref preferenceNo);
				string value = preferenceNo;
				if (!string.IsNullOrEmpty(value))
				{
					this.avoidingRouteMaterialPriorityOrder.Add(value);
				}
			}
			#region 回避経路優先順位テーブル　レースウェイ対応
			// Makes sure the raceway entry exists after every Load, even when the stored list
			// lacks it. It is inserted at the cable duct's index, which moves cable duct one place
			// lower. Example: [A, ケーブルダクト, B] becomes [A, レースウェイ, ケーブルダクト, B]. When cable duct is
			// not listed the entry is appended, giving it the lowest listed priority.
			if (!this.avoidingRouteMaterialPriorityOrder.Contains("レースウェイ"))
			{
				int cableDuctIdx = this.avoidingRouteMaterialPriorityOrder.IndexOf("ケーブルダクト");//ケーブルダクトに対して優先度高くする
				if (cableDuctIdx >= 0)
					this.avoidingRouteMaterialPriorityOrder.Insert(cableDuctIdx, "レースウェイ");
				else
					this.avoidingRouteMaterialPriorityOrder.Add("レースウェイ");
			}
			#endregion
			#region 回避経路優先順位テーブル　冷媒用アルミ管対応
			// Runs after the raceway step and looks up the copper tube index afresh, so a shift
			// caused by that insertion is accounted for. Inserting at index + 1 puts the aluminium
			// tube directly below copper. Example: [冷媒用銅管, X] becomes [冷媒用銅管, 冷媒用アルミ管, X]. Because
			// Save writes both added names, the next Load finds them and inserts nothing.
			if (!this.avoidingRouteMaterialPriorityOrder.Contains("冷媒用アルミ管"))
			{
				int copperTubeIdx = this.avoidingRouteMaterialPriorityOrder.IndexOf("冷媒用銅管");//冷媒用銅管の次の優先度にする
				if (copperTubeIdx >= 0)
					this.avoidingRouteMaterialPriorityOrder.Insert(copperTubeIdx + 1, "冷媒用アルミ管");
				else
					this.avoidingRouteMaterialPriorityOrder.Add("冷媒用アルミ管");
			}
			#endregion
			GC.KeepAlive(this);
		}
		/// <summary>
		/// プリファレンスを保存します。
		/// </summary>
		/// <param name="settingsProvider">Settings Provider <see cref="SettingsProvider"/>.</param>
		public void Save(SettingsProvider settingsProvider)
		{
			// Writes the same keys that Load reads, in the same grouping. divideLevel is saved as
			// stored, which may be outside 1 to 5. The mark enums are passed to SetValue as enum
			// values, and Load reads them back through GetEnum.
			settingsProvider.SetValue("Interference.DivideLevel", this.divideLevel);
			settingsProvider.SetValue("Interference.Group", this.Group);
			settingsProvider.SetValue("Interference.External", this.External);
			settingsProvider.SetValue("Interference.ExternalEachOther", this.ExternalEachOther);
			settingsProvider.SetValue("Interference.Layer", this.Layer);
			settingsProvider.SetValue("Interference.ArchitectureLayer", this.ArchitectureLayer);
			settingsProvider.SetValue("Interference.LayerGroup", this.LayerGroup);
			settingsProvider.SetValue("Interference.SameLayer", this.SameLayer);

			settingsProvider.SetValue("Interference.MarkShowType", this.MarkShowType);
			settingsProvider.SetValue("Interference.MarkBalloonType", this.MarkBalloonType);
			settingsProvider.SetValue("Interference.MarkTextSize", this.MarkTextSize);
			settingsProvider.SetValue("Interference.MarkArrowWidth", this.MarkArrowWidth);
			settingsProvider.SetValue("Interference.MarkArrowHeight", this.MarkArrowHeight);

			settingsProvider.SetValue("Interference.CheckPipe", this.CheckPipe);
			settingsProvider.SetValue("Interference.CheckCollectingPipe", this.CheckCollectingPipe);
			settingsProvider.SetValue("Interference.CheckCell", this.CheckCell);
			settingsProvider.SetValue("Interference.CheckDuct", this.CheckDuct);
			settingsProvider.SetValue("Interference.CheckFlexibleDuct", this.CheckFlexibleDuct);
			settingsProvider.SetValue("Interference.CheckElectric", this.CheckElectric);
			settingsProvider.SetValue("Interference.CheckRefrigerantPipeRack", this.CheckRefrigerantPipeRack);
			settingsProvider.SetValue("Interference.CheckArchitecture", this.CheckArchitecture);
			settingsProvider.SetValue("Interference.CheckFixture", this.CheckFixture);
			settingsProvider.SetValue("Interference.CheckRoof", this.CheckRoof);
			settingsProvider.SetValue("Interference.CheckCeiling", this.CheckCeiling);
			settingsProvider.SetValue("Interference.CheckFooting", this.CheckFooting);
			settingsProvider.SetValue("Interference.CheckBeam", this.CheckBeam);
			settingsProvider.SetValue("Interference.CheckPillar", this.CheckPillar);
			settingsProvider.SetValue("Interference.CheckFloor", this.CheckFloor);
			settingsProvider.SetValue("Interference.CheckWall", this.CheckWall);
			settingsProvider.SetValue("Interference.CheckSteel", this.CheckSteel);
			settingsProvider.SetValue("Interference.CheckLightGaugeSteel", this.CheckLightGaugeSteel);
			settingsProvider.SetValue("Interference.CheckGeneral3D", this.CheckGeneral3D);
			settingsProvider.SetValue("Interference.CheckSupport", this.CheckSupport);
			settingsProvider.SetValue("Interference.CheckMachine", this.CheckMachine);
			settingsProvider.SetValue("Interference.CheckMachineFoundation", this.CheckMachineFoundation);
			settingsProvider.SetValue("Interference.CheckMaintenanceSpace", this.CheckMaintenanceSpace);
			settingsProvider.SetValue("Interference.CheckUserParts", this.CheckUserParts);
			settingsProvider.SetValue("Interference.CheckDiffuser", this.CheckDiffuser);
			settingsProvider.SetValue("Interference.CheckFitting", this.CheckFitting);
			settingsProvider.SetValue("Interference.CheckSprinkler", this.CheckSprinkler);
			settingsProvider.SetValue("Interference.CheckMeterBox", this.CheckMeterBox);

			settingsProvider.SetValue("Interference.CheckEachRootRefrigerantPipeRack", this.CheckEachRootRefrigerantPipeRack);
			settingsProvider.SetValue("Interference.CheckEachOtherMachine", this.CheckEachOtherMachine);
			settingsProvider.SetValue("Interference.CheckEachOtherMaintenanceSpace", this.CheckEachOtherMaintenanceSpace);
			settingsProvider.SetValue("Interference.CheckEachOtherUserParts", this.CheckEachOtherUserParts);
			settingsProvider.SetValue("Interference.CheckEachOtherSupport", this.CheckEachOtherSupport);
			settingsProvider.SetValue("Interference.CheckIncludeInsulation", this.CheckIncludeInsulation);

			settingsProvider.SetValue("Interference.CheckIncludeResistCover", this.CheckIncludeResistCover);
			settingsProvider.SetValue("Interference.CheckBeamPenetrationArea", this.CheckBeamPenetrationArea);

			// The flag and distance arrays are written slot by slot with the same key-to-index
			// pairing as Load. The two methods must change together, or values land in the wrong
			// slots after a save and load.
			settingsProvider.SetValue("Interference.Clearance.Enable.Base.Pipe", this.enableClearanceBase[0]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Base.Duct", this.enableClearanceBase[1]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Base.Electric", this.enableClearanceBase[2]);

			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Pipe", this.enableClearanceTarget[0]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Duct", this.enableClearanceTarget[1]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Electric", this.enableClearanceTarget[2]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Equipment", this.enableClearanceTarget[3]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Beam", this.enableClearanceTarget[4]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Pillar", this.enableClearanceTarget[5]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Ceiling", this.enableClearanceTarget[6]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Floor", this.enableClearanceTarget[7]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.FloorTop", this.enableClearanceTarget[8]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Wall", this.enableClearanceTarget[9]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Roof", this.enableClearanceTarget[10]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.RoofTop", this.enableClearanceTarget[11]);
			settingsProvider.SetValue("Interference.Clearance.Enable.Target.Footing", this.enableClearanceTarget[12]);

			// Distances are written as currently held. Values set through set_Clearance carry its
			// Calc.Round result, and values that came from Load are written unchanged.
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Pipe", this.clearances[0][0]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Duct", this.clearances[0][1]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Electric", this.clearances[0][2]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Equipment", this.clearances[0][3]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Beam", this.clearances[0][4]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Pillar", this.clearances[0][5]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Ceiling", this.clearances[0][6]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Floor", this.clearances[0][7]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.FloorTop", this.clearances[0][8]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Wall", this.clearances[0][9]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Roof", this.clearances[0][10]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.RoofTop", this.clearances[0][11]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Pipe.Footing", this.clearances[0][12]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Pipe", this.clearances[1][0]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Duct", this.clearances[1][1]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Electric", this.clearances[1][2]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Equipment", this.clearances[1][3]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Beam", this.clearances[1][4]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Pillar", this.clearances[1][5]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Ceiling", this.clearances[1][6]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Floor", this.clearances[1][7]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.FloorTop", this.clearances[1][8]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Wall", this.clearances[1][9]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Roof", this.clearances[1][10]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.RoofTop", this.clearances[1][11]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Duct.Footing", this.clearances[1][12]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Pipe", this.clearances[2][0]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Duct", this.clearances[2][1]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Electric", this.clearances[2][2]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Equipment", this.clearances[2][3]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Beam", this.clearances[2][4]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Pillar", this.clearances[2][5]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Ceiling", this.clearances[2][6]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Floor", this.clearances[2][7]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.FloorTop", this.clearances[2][8]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Wall", this.clearances[2][9]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Roof", this.clearances[2][10]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.RoofTop", this.clearances[2][11]);
			settingsProvider.SetValue("Interference.Clearance.Distance.Electric.Footing", this.clearances[2][12]);
			// Avoiding ranges and minimum lengths are written for every slot, including slots not
			// changed since Load, so each save holds a full set of these keys.
			settingsProvider.SetValue("Interference.AvoidingRange.Machine", this.avoidingRange[0]);
			settingsProvider.SetValue("Interference.AvoidingRange.MaintenanceSpace", this.avoidingRange[1]);
			settingsProvider.SetValue("Interference.AvoidingRange.Column", this.avoidingRange[2]);
			settingsProvider.SetValue("Interference.AvoidingRange.UnderBeam", this.avoidingRange[3]);
			settingsProvider.SetValue("Interference.AvoidingRange.BeamPenetration", this.avoidingRange[4]);
			settingsProvider.SetValue("Interference.AvoidingRange.Ceiling", this.avoidingRange[5]);
			settingsProvider.SetValue("Interference.AvoidingRange.Floor", this.avoidingRange[6]);
			settingsProvider.SetValue("Interference.AvoidingRange.FloorTop", this.avoidingRange[7]);
			settingsProvider.SetValue("Interference.AvoidingRange.Wall", this.avoidingRange[8]);
			settingsProvider.SetValue("Interference.AvoidingRange.Roof", this.avoidingRange[9]);
			settingsProvider.SetValue("Interference.AvoidingRange.RoofTop", this.avoidingRange[10]);
			settingsProvider.SetValue("Interference.AvoidingRange.Footing", this.avoidingRange[11]);
			settingsProvider.SetValue("Interference.AvoidingRange.Route", this.avoidingRange[12]);
			settingsProvider.SetValue("Interference.AvoidingMinimumLength.Pipe", this.avoidingMinimumLength[0]);
			settingsProvider.SetValue("Interference.AvoidingMinimumLength.RectDuct", this.avoidingMinimumLength[1]);
			settingsProvider.SetValue("Interference.AvoidingMinimumLength.SpiralDuct", this.avoidingMinimumLength[2]);
			settingsProvider.SetValue("Interference.AvoidingMinimumLength.FlexibleDuct", this.avoidingMinimumLength[3]);
			settingsProvider.SetValue("Interference.AvoidingMinimumLength.CableRack", this.avoidingMinimumLength[4]);
			settingsProvider.SetValue("Interference.AvoidingMinimumLength.CableDuct", this.avoidingMinimumLength[5]);
			settingsProvider.SetValue("Interference.AvoidingMinimumLength.Conduit", this.avoidingMinimumLength[6]);

			// The count is written before the numbered names so that Load knows how many keys to
			// read. The names follow HashSet enumeration order, which is unspecified, so their
			// numbering can differ between saves. This does not matter, because the set is only
			// tested for membership.
			int purposeCount = this.avoidingRouteUncheckPurposes.Count;
			settingsProvider.SetValue("Interference.AvoidingRouteUncheckPurposeCount", purposeCount);
			int purposeIndex = 0;
			foreach (string current in this.avoidingRouteUncheckPurposes)
			{
				// Numbering starts at 0 to match Load's loop. Load reads only indices below the
				// count, so higher-numbered keys left by an earlier, larger save are not read
				// back.
				string key = "Interference.AvoidingRouteUncheckPurposeName." + purposeIndex.ToString();
				settingsProvider.SetValue(key, current);
				purposeIndex++;
			}

			// Unlike the purposes, the material list is written in list order, which is its
			// priority order. Duplicates are written too, and Load keeps them.
			int materialCount = this.avoidingRouteMaterialPriorityOrder.Count;
			settingsProvider.SetValue("Interference.AvoidingRouteMaterialPriorityOrderCount", materialCount);
			int materialIndex = 0;
			foreach (string current2 in this.avoidingRouteMaterialPriorityOrder)
			{
				string key = "Interference.AvoidingRouteMaterialPriorityOrder." + materialIndex.ToString();
				settingsProvider.SetValue(key, current2);
				materialIndex++;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// マーク表示タイプ。
		/// </summary>
		public enum MarkShowTypes
		{
			/// <summary>
			/// 表示する。
			/// </summary>
			Show,
			/// <summary>
			/// 選択する。
			/// </summary>
			Select,
			/// <summary>
			/// 表示しない。
			/// </summary>
			Hide,
			// 呼び出し側が使う項目
			Default = 3,
			/// <summary>
			/// The values from 3 up have no handling in this class. Load falls back to Show, and
			/// Save writes whatever value is currently set.
			/// </summary>
			Interference = 4,
			New = 5,
			None = 6,
			Plan = 7,
			ShowAlways = 8,
			ShowEveryWorking = 9,
		}

		/// <summary>
		/// マーク引出線タイプ。
		/// </summary>
		public enum MarkBalloonTypes
		{
			/// <summary>
			/// 表示する。
			/// </summary>
			Show,
			/// <summary>
			/// 図面印刷する。
			/// </summary>
			Print,
			// 呼び出し側が使う項目
			AutoCAD = 2,
			/// <summary>
			/// Values 2 to 7 are not interpreted in this class, and Load defaults MarkBalloonType
			/// to Show.
			/// </summary>
			None = 3,
			PrintBalloon = 4,
			ScreenBalloon = 5,
			Type0 = 6,
			Type1 = 7,
		}
		#endregion
	}
}
