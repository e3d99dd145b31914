/*
 * Models one connection port of a facility part (pipe, duct, electrical or refrigerant): its
 * position, axis Vector, Normal, Size, connect/insert/material names, lengths, flow direction and
 * connect scope. Most geometry comes from a local frame of Vector (pipe axis), Normal and YVector
 * = Cross(Normal, Vector), and size queries choose width or height by which of Normal and YVector
 * is steeper (IsSizeSwap). Type predicates mostly forward ConnectTypeName to
 * Application.PartAttributeJudgeTable, and the shared static ForceNeedlessPacking changes the
 * packing decision. Comparison, overlap, hopper and S-curve checks read two ports, while
 * transform, alignment and conversion methods change Point, Vector, Normal and Size in place.
 * Read/Write store the fields under a caller-supplied key prefix, and
 * SetPartsChainedItem/GetPartsData convert to and from PartsChainedItem.
 */
using System;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Entities.FacilityItems
{
	/// <summary>
	/// 施設部品の接続点情報
	/// </summary>
	[Serializable]
	public class ChainedItem
	{
		#region Enum(方向・結合範囲

		/// <summary>
		/// 部品点チェーンの向き
		/// </summary>
		public enum FlowDirection
		{
			/// <summary>
			/// NONE, IN and OUT are the only values that SetPartsChainedItem and GetPartsData map
			/// to PartsChainedItem; Positive and Negative fall into GetPartsData's default branch
			/// and are written out as None.
			/// </summary>
			NONE,
			IN,
			OUT,
			/// <summary>流れの向きの側（計算書を記入する面：流れを逆向きに表示するとき）</summary>
			Positive,
			/// <summary>流れと逆の側（計算書を記入する面：通常）</summary>
			Negative,
		}

		/// <summary>
		/// 部品点チェーンの結合範囲
		/// </summary>
		public enum ConnectScope
		{
			/// <summary>
			/// The PlaneVector indexer returns Vector for ONEWAY, returns the candidate only when
			/// it is perpendicular to YVector for PLANE, and returns it unchanged for FREE;
			/// SetPartsChainedItem maps any unrecognised scope to ONEWAY.
			/// </summary>
			ONEWAY,
			PLANE,
			FREE,
		}

		#endregion
	
		#region 普通のフィールド

		/// <summary>
		/// SetSpiralInsertLength does not read this constant; it assigns 60, 80 or 100 from the
		/// diameter.
		/// </summary>
		public const double SpiralDuctInsertLength = 50;		// スパイラルダクトのオスのデフォルト挿し込み長さ

		/// <summary>
		/// Compared by IsEquals, kept by each item during Swap, and a negative value counts as
		/// expanded in IsExtend(true).
		/// </summary>
		public short No;										// 赤伝票品番
		public Point Point;
		/// <summary>
		/// With Vector it defines YVector = Cross(Normal, Vector); rectangular sizes treat it as
		/// the height axis unless IsSizeSwap says the axes are exchanged.
		/// </summary>
		public Point Normal;									// 法線ベクトル　ダクトの場合は上方向ベクトル
		/// <summary>
		/// CenterPoint steps back along this axis by Length and InsertPoint steps forward by
		/// InsertLength.
		/// </summary>
		public Point Vector;									// 管芯に対する垂直方向ベクトル
		/// <summary>
		/// The constructors create it, but SetPartsChainedItem replaces it with a new object, and
		/// several members still guard against null.
		/// </summary>
		public Size Size;										// 管サイズ
		public string ConnectTypeName;							// 接続部分名称
		public string InsertTypeName;							// 挿し込み部分名称
		public string PipeTypeName;								// 管材質部分名称(department.Nameでもよい)

		public double InsertLength;								// ダクトフランジ挿し込み長
		public double Length;									// 接続部品長
		/// <summary>
		/// Compared by IsEquals and cleared to 0 by CellConvert.
		/// </summary>
		public double SingleLength;								// 単管の場合の両側合算長さ

		public bool ConnectEnd;         						// 末端点接続指定
		/// <summary>
		/// Also serves as a flag: the literal "Extend" marks the item as expanded
		/// (SetExtendFlag/IsExtend), and GetDisplayPurposeName maps other values to display names.
		/// </summary>
		public string PurposeName;								// 用途名
		
		public FlowDirection Flow;								// 流方向
		public ConnectScope Scope;								// 結合範囲

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Size is allocated here because Copy and Read write into the existing Size object instead
		/// of replacing it.
		/// </summary>
		public ChainedItem()
		{
			Size = new Size();
		}

		/// <summary>
		/// 複製元と同じ内容の接続口を作る（new ChainedItem() に Copy したものと同じ）
		/// </summary>
		/// <param name="item">複製元</param>
		public ChainedItem(ChainedItem item) : this()
		{
			// this() runs first, so the source's size values go into the Size object created for
			// the new item.
			Copy(item);
		}

		/// <summary>接続口番号 1（始点側）</summary>
		public const short PortNo1 = 1;

		/// <summary>接続口番号 2（終点側）</summary>
		public const short PortNo2 = 2;

		/// <summary>
		/// 管材質部分名称（PipeTypeName）
		/// </summary>
		public string pType
		{
			get { return PipeTypeName; }
		}

		#endregion

		#region インデクサ

		// 平面に対するベクトルの取得
		[System.Runtime.CompilerServices.IndexerName("PlaneVector")]
		public Point this[Point value]
		{
			// Chooses the axis onto which a candidate direction is reduced, according to Scope;
			// Project(point, vector) and IsParallel_JunctionItem use it.
			get
			{
				switch (Scope)
				{
					case ConnectScope.FREE:		// フリーは平面関係なし
						return value;
					case ConnectScope.PLANE:	// 平面
					{
						Point yvector = YVector;
						// For PLANE, a candidate perpendicular to YVector lies in the
						// Vector–Normal plane and is kept; anything else falls back to the pipe
						// axis. Example: Vector (1,0,0), Normal (0,0,1) give YVector (0,1,0);
						// candidate (0,0,1) is returned, candidate (0,1,0) returns Vector.
						if (yvector.IsVertical(value))
						{
							return value;
						}
						return Vector;
					}
					default:					// 一方向
						return Vector;
				}
			}
		}

		#endregion

		#region プロパティ

		// センターポイント
		public Point CenterPoint
		{
			// Example: Point (1000,0,0), Vector (1,0,0), Length 150 gives (850,0,0).
			get { return Point - Vector * Length; }
		}

		// 挿し込み部位置
		public Point InsertPoint
		{
			// Moves forward along the axis by InsertLength; with InsertLength 0 this is Point
			// itself.
			get { return Point + Vector * InsertLength; }
		}

		// 法線に対する垂直方向ベクトル
		public Point YVector
		{
			// Computed on every access, so it follows any change to Normal or Vector. Rectangular
			// sizes use it as the width axis.
			get { return Point.Cross(Normal, Vector); }
		}

		// LR方向ベクトル取得
		public Point LRVector
		{
			get
			{
				// Round sizes (neither rectangular duct nor refrigerant pipe) use
				// Vector.Vertical(). Rectangular ones use YVector, or Normal when IsSizeSwap
				// reports exchanged axes. A null Size falls through to YVector.
				if (Size != null)
				{
					if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
					{
						return Vector.Vertical();
					}
					if (this.IsSizeSwap(this))
					{
						return Normal;
					}
				}
				return this.YVector;
			}
		}

		// LUベクトル取得
		public Point LUVector
		{
			get
			{
				// Mirrors LRVector: round sizes take PartsChainedItem.CreateNormal(Vector),
				// swapped rectangular sizes take YVector, and everything else including a null
				// Size takes Normal.
				if (Size != null)
				{
					if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
					{
						return PartsChainedItem.CreateNormal(Vector);
					}
					if (this.IsSizeSwap(this))
					{
						return this.YVector;
					}
				}
				return this.Normal;
			}
		}

		// LR方向のサイズ取得
		public double LRSize
		{
			get
			{
				// Rectangular ducts return W, or H when swapped; refrigerant pipes go through
				// LROutsideSize; other types return Value1; a null Size gives 0.
				if (Size != null)
				{
					if (Size.IsRectDuctType())
					{
						if (this.IsSizeSwap(this))
						{
							return Size.H;
						}
						return Size.W;
					}
					if (Size.IsRefrigerantPipeType())
					{
						return LROutsideSize;
					}
					return Size.Value1;
				}
				return 0.0;
			}
		}

		// LU方向のサイズ取得
		public double LUSize
		{
			get
			{
				// Counterpart of LRSize: H normally, W when swapped, LUOutsideSize for refrigerant
				// pipes, Value1 for others, 0 for null.
				if (Size != null)
				{
					if (Size.IsRectDuctType())
					{
						if (this.IsSizeSwap(this))
						{
							return Size.W;
						}
						return Size.H;
					}
					if (Size.IsRefrigerantPipeType())
					{
						return LUOutsideSize;
					}
					return Size.Value1;
				}
				return 0.0;
			}
		}

		// LR方向の外形サイズ取得
		public double LROutsideSize
		{
			get
			{
				// For round types Value2 holds the outside size, and Value1 is used only when
				// Value2 is near zero. Rectangular ducts and refrigerant pipes return Width, or
				// Height when swapped.
				if (Size != null)
				{
					if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
					{
						if (Calc.IsNearZero(Size.Value2))
						{
							return Size.Value1;
						}
						return Size.Value2;
					}
					if (this.IsSizeSwap(this))
					{
						return Size.Height;
					}
					return Size.Width;
				}
				return 0.0;
			}
		}

		// LU方向の外形サイズ取得
		public double LUOutsideSize
		{
			get
			{
				// Same rules as LROutsideSize with Width and Height exchanged, so a swapped
				// section reports Width here.
				if (Size != null)
				{
					if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
					{
						if (Calc.IsNearZero(Size.Value2))
						{
							return Size.Value1;
						}
						return Size.Value2;
					}
					if (this.IsSizeSwap(this))
					{
						return Size.Width;
					}
					return Size.Height;
				}
				return 0.0;
			}
		}

		// 上を向いた法線差分ベクトルの取得
		public Point UpwardNormal
		{
			get
			{
				// Negates LUVector when its Z is negative, so the result never points down; a
				// horizontal LUVector (Z = 0) is returned as it is.
				Point point = LUVector;
				if (point.Z < 0)
				{
					return (-LUVector);
				}
				return LUVector;
			}
		}

		// 標準出力文字
		public string DebugString
		{
			get
			{
				// Each coordinate is rounded with Calc.Round(…, 10) before printing; the lines are
				// labelled P, V, N for point, vector, normal, and T for the three type names.
				string value = "[" + No + "]";
				if (Size != null)
				{
					value += Size.ToString() + Size.Category;
				}
				value += "\n P = "; value += Calc.Round(Point.X, 10).ToString() + ","; value += Calc.Round(Point.Y, 10).ToString() + ","; value += Calc.Round(Point.Z, 10).ToString();
				value += "\n V = "; value += Calc.Round(Vector.X, 10).ToString() + ","; value += Calc.Round(Vector.Y, 10).ToString() + ","; value += Calc.Round(Vector.Z, 10).ToString();
				value += "\n N = "; value += Calc.Round(Normal.X, 10).ToString() + ","; value += Calc.Round(Normal.Y, 10).ToString() + ","; value += Calc.Round(Normal.Z, 10).ToString();
				value += "\n T = " + ConnectTypeName + ": " + InsertTypeName + " :" + PipeTypeName;
				return value;
			}
		}

		// パッキン含有文字列のストリップ済みの文字列
		public string ConnectTypeNameWithoutModify
		{
			get
			{
				// Strips the packing modifier first and then the canvas modifier; null or empty
				// names come back unchanged. canConnect, canBothConnect and CanConnectSubset
				// compare names through this, so modifier text does not block a match.
				string connectType = ConnectTypeName;
				if (String.IsNullOrEmpty(connectType))
				{
					return connectType;
				}
				connectType = Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutPackingModify(connectType);
				return Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutCanvasModify(connectType);
			}
		}

		// パッキン含有文字列のストリップ済みの文字列
		public string ConnectTypeNameWithoutPackingModify
		{
			get
			{
				// Null or empty names are returned unchanged without consulting the judge table.
				if (String.IsNullOrEmpty(ConnectTypeName))
				{
					return ConnectTypeName;
				}
				string connectType = ConnectTypeName;
				return Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutPackingModify(connectType);
			}
		}

		// パッキン含有文字列のストリップ済みの文字列
		public string ConnectTypeNameWithoutCanvasModify
		{
			get
			{
				// Like the packing variant, but removes only the canvas modifier.
				if (String.IsNullOrEmpty(ConnectTypeName))
				{
					return ConnectTypeName;
				}
				string connectType = ConnectTypeName;
				return Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutCanvasModify(connectType);
			}
		}

		// 凹凸フランジ接続かの判断
		public static bool IsNotchFlangeConnectType(string value)
		{
			// True for any flange type or duct notch-flange type; an empty value gives false
			// before the table is consulted.
			if (String.IsNullOrEmpty(value))
			{
				return false;
			}
			if (Application.PartAttributeJudgeTable.IsFlangeConnectType(value))
			{
				return true;
			}
			if (Application.PartAttributeJudgeTable.IsDuctNotchFlangeConnectType(value))
			{
				return true;
			}
			return false;
		}

		// 凹凸フランジ接続かの判断
		public bool IsNotchFlangeConnectType()
		{
			return IsNotchFlangeConnectType(ConnectTypeName);
		}

		// パッキン付きのフランジかの判断
		public static bool IsPackingConnectType(string value)
		{
			// Only flange types can carry packing. When the static ForceNeedlessPacking is set,
			// every flange counts as packed even if its name contains the "no packing needed"
			// marker; otherwise that marker (IsNonPackingConnectType) makes the result false.
			if (Application.PartAttributeJudgeTable.IsFlangeConnectType(value))
			{
				if (ForceNeedlessPacking)
				{
					return true;
				}
				if (IsNonPackingConnectType(value))
				{
					return false;
				}
				return true;
			}
			return false;
		}

		// パッキン付きのフランジかの判断
		public bool IsPackingConnectType()
		{
			return IsPackingConnectType(ConnectTypeName);
		}

		// フレアフランジ接続かの判断
		public static bool IsFlareConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsFlareConnectType(value);
		}

		// フレアフランジ接続かの判断
		public bool IsFlareConnectType()
		{
			return IsFlareConnectType(ConnectTypeName);
		}

		// フランジ接続かの判断
		public static bool IsFlangeConnectType(string value)
		{
			// Single-line predicates like this one forward to Application.PartAttributeJudgeTable,
			// and the instance overloads pass ConnectTypeName, so the results follow the table's
			// rules.
			return Application.PartAttributeJudgeTable.IsFlangeConnectType(value);
		}

		// フランジ接続かの判断
		public bool IsFlangeConnectType()
		{
			return IsFlangeConnectType(ConnectTypeName);
		}

		// 純水フランジかどうか
		public static bool IsFlangePureWaterConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsFlangePureWaterConnectType(value);
		}

		// 純水フランジかどうか
		public bool IsFlangePureWaterConnectType()
		{
			return IsFlangePureWaterConnectType(ConnectTypeName);
		}

		// ユニオン用フランジかどうか
		public static bool IsFlangeUnionConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsFlangeUnionConnectType(value);
		}

		// ユニオン用フランジかどうか
		public bool IsFlangeUnionConnectType()
		{
			return IsFlangeUnionConnectType(ConnectTypeName);
		}

		// CF用フランジかどうか
		public static bool IsFlangeCFConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsFlangeCFConnectType(value);
		}

		// CF用フランジかどうか
		public bool IsFlangeCFConnectType()
		{
			return IsFlangeCFConnectType(ConnectTypeName);
		}

		// フランジタイプの取得
		public static bool IsFlangeConnectType_JoiningMethod(string value)
		{
			return Application.PartAttributeJudgeTable.IsFlangeConnectType_JoiningMethod(value);
		}

		// 溶接かどうか
		public static bool IsWeldConnectType_JoiningMethod(string value)
		{
			return Application.PartAttributeJudgeTable.IsWeldConnectType_JoiningMethod(value);
		}

		// 根元おねじ継手かどうか
		public static bool IsNejiConnectType_JoiningMethod(string value)
		{
			return Application.PartAttributeJudgeTable.IsNejiConnectType_JoiningMethod(value);
		}

		// 内パッキン付きのフランジかの判断
		public static bool IsInnerPackingConnectType(string value)
		{
			// A plain substring test on the marker text, independent of the judge table; null or
			// empty gives false.
			if (!String.IsNullOrEmpty(value) && value.Contains("(内パッキン)"))
			{
				return true;
			}
			return false;
		}

		// 内パッキン付きのフランジかの判断
		public bool IsInnerPackingConnectType()
		{
			return IsInnerPackingConnectType(ConnectTypeName);
		}

		// パッキン不要のフランジかの判断
		public static bool IsNonPackingConnectType(string value)
		{
			// IsPackingConnectType reads this test, and GetPackingKiloName removes the same marker
			// text.
			if (!String.IsNullOrEmpty(value) && value.Contains("(パッキン不要)"))
			{
				return true;
			}
			return false;
		}

		// ガスケットの接続種別かどうか
		public static bool IsGasketConnectType(string value)
		{
			// Only round and rectangular duct flanges count here.
			if (Application.PartAttributeJudgeTable.IsCircleDuctFlangeConnectType(value) ||		// 丸ダクト用フランジ
				Application.PartAttributeJudgeTable.IsRectDuctFlangeConnectType(value))			// 矩形ダクト用フランジ
			{
				return true;
			}
			return false;
		}

		// ガスケットの接続種別かどうか
		public bool IsGasketConnectType()
		{
			// Besides the name check, a rectangular metal duct with no connect type name also
			// counts; a named non-flange type on such a duct does not.
			if (IsGasketConnectType(ConnectTypeName))
			{
				return true;
			}
			if (String.IsNullOrEmpty(ConnectTypeName))
			{
				if (Size != null && Size.IsRectMetalDuctCategory())
				{
					return true;
				}
			}
			return false;
		}

		// ラバー型フレキ接続かどうかの判断
		public bool IsRubberbandConnectType()
		{
			return Application.PartAttributeJudgeTable.IsRubberbandConnectType(ConnectTypeName);
		}

		// 機械式継ぎ手かどうかの判断
		public bool IsMechanicalConnectType()
		{
			return Application.PartAttributeJudgeTable.IsMechanicalConnectType(ConnectTypeName);
		}

		// GJ継手かどうかの判断
		public bool IsMechanicalGJConnectType()
		{
			return Application.PartAttributeJudgeTable.IsMechanicalGJConnectType(ConnectTypeName);
		}

		// 冊構接続かどうかの判断
		public bool IsDelWeldConnectType()
		{
			return Application.PartAttributeJudgeTable.IsDelWeldConnectType(ConnectTypeName);
		}

		// 溶接接続かどうかの判断
		public bool IsWeldConnectType()
		{
			return Application.PartAttributeJudgeTable.IsWeldConnectType(ConnectTypeName);
		}

		// 内面溶接タイプかどうかの判断
		public bool IsInnerWeldConnectType()
		{
			return Application.PartAttributeJudgeTable.IsInnerWeldConnectType(ConnectTypeName);
		}

		// ハウジング継手かどうかの判断
		public bool IsHousingConnectType()
		{
			return Application.PartAttributeJudgeTable.IsHousingConnectType(ConnectTypeName);
		}

		// GB規格クランプ継手かどうかの判断
		public bool IsGBStandardClampConnectType()
		{
			return Application.PartAttributeJudgeTable.IsGBStandardClampConnectType(ConnectTypeName);
		}

		// クランプ継手かどうかの判断
		public bool IsClampConnectType()
		{
			return Application.PartAttributeJudgeTable.IsClampConnectType(ConnectTypeName);
		}

		// ダクトフランジかの判断
		public bool IsDuctFlangeConnectType()
		{
			// Tries the round duct flange test first, then the rectangular one.
			if (IsCircleDuctFlangeConnectType())
			{
				return true;
			}
			if (IsRectDuctFlangeConnectType())
			{
				return true;
			}
			return false;
		}

		// ダクトフランジかの判断
		public static bool IsRectDuctFlangeConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsRectDuctFlangeConnectType(value);
		}

		// ダクトフランジかの判断
		public bool IsRectDuctFlangeConnectType()
		{
			return Application.PartAttributeJudgeTable.IsRectDuctFlangeConnectType(ConnectTypeName);
		}

		// 円ダクトフランジかの判断
		public static bool IsCircleDuctFlangeConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsCircleDuctFlangeConnectType(value);
		}

		// 円ダクトフランジかの判断
		public bool IsCircleDuctFlangeConnectType()
		{
			return Application.PartAttributeJudgeTable.IsCircleDuctFlangeConnectType(ConnectTypeName);
		}

		// 首無しフランジかの判断
		public bool IsNeckConnectType()
		{
			// Covers round and rectangular neck flanges; IsCheckSize rejects both.
			if (IsCircleNeckConnectType())
			{
				return true;
			}
			if (IsRectNeckConnectType())
			{
				return true;
			}
			return false;
		}

		// 円ダクト首無しフランジかの判断
		public bool IsCircleNeckConnectType()
		{
			return Application.PartAttributeJudgeTable.IsCircleNeckConnectType(ConnectTypeName);
		}

		// 矩形ダクト首無しフランジかの判断
		public bool IsRectNeckConnectType()
		{
			return Application.PartAttributeJudgeTable.IsRectNeckConnectType(ConnectTypeName);
		}

		// スパイラルダクト接続かの判断
		public bool IsSpiralDuctConnectType()
		{
			return Application.PartAttributeJudgeTable.IsSpiralDuctConnectType(ConnectTypeName);
		}

		// 絞り接続かどうかの判断
		public bool IsConstrictionConnectType()
		{
			return Application.PartAttributeJudgeTable.IsConstrictionConnectType(ConnectTypeName);
		}

		// 電気接続かどうかの判断
		public bool IsElRackFittingConnectType()
		{
			return Application.PartAttributeJudgeTable.IsElRackFittingConnectType(ConnectTypeName);
		}

		// 桝接続かどうかの判断
		public bool IsCellConnectType()
		{
			// Exact string comparison, so a name with added modifier text does not match.
			if (String.IsNullOrEmpty(ConnectTypeName))
			{
				return false;
			}
			if (ConnectTypeName == "桝接続")
			{
				return true;
			}
			return false;
		}

		// ベンド接続かどうかの判断
		public bool IsBendConnectType()
		{
			// Same exact-match rule as IsCellConnectType.
			if (String.IsNullOrEmpty(ConnectTypeName))
			{
				return false;
			}
			if (ConnectTypeName == "ベンド接続")
			{
				return true;
			}
			return false;
		}

		// 分割位置接続かどうかの判断
		public bool IsSeparatePointConnectType()
		{
			// Exact match against the split-position name; null or empty gives false.
			if (String.IsNullOrEmpty(ConnectTypeName))
			{
				return false;
			}
			if (ConnectTypeName == "分割位置")
			{
				return true;
			}
			return false;
		}

		// 管端表示接続かどうかの判断
		public bool IsShowEdgeConnectType()
		{
			// Exact match against the pipe-end display name; null or empty gives false.
			if (String.IsNullOrEmpty(ConnectTypeName))
			{
				return false;
			}
			if (ConnectTypeName == "管端表示")
			{
				return true;
			}
			return false;
		}

		// 移動に対して全体が追随しないポイントかどうかの判断
		public bool IsMoveStopSingleFollowConnectType()
		{
			// Returns true at the first hit among rubber-band flexible, mechanical, housing and GB
			// clamp joints; other joints, including a plain clamp (IsClampConnectType), give
			// false.
			if (IsRubberbandConnectType())             // ラバー型フレキ接続ポイント
			{
				return true;
			}
			if (IsMechanicalConnectType())             // 機械式継手接続ポイント
			{
				return true;
			}
			if (IsHousingConnectType())             // ハウジング継手
			{
				return true;
			}
			if (IsGBStandardClampConnectType())             // GB規格クランプ
			{
				return true;
			}
			return false;
		}

		// SUSメイトハウジングメス型のパーツであるかを判定
		public bool IsSUSmateHousingFemaleType()
		{
			// Both conditions must hold: the insert type is exactly the female name, and the
			// connect type is in the table's SUS housing group.
			if (String.IsNullOrEmpty(InsertTypeName))
			{
				return false;
			}
			if (InsertTypeName != "メス")
			{
				return false;
			}
			return Application.PartAttributeJudgeTable.IsSUSmateHousingType(ConnectTypeName);
		}

		// SUSメイトハウジングオス型のパーツであるかを判定
		public bool IsSUSmateHousingMaleType()
		{
			// Male counterpart of IsSUSmateHousingFemaleType with the same two conditions.
			if (String.IsNullOrEmpty(InsertTypeName))
			{
				return false;
			}
			if (InsertTypeName != "オス")
			{
				return false;
			}
			return Application.PartAttributeJudgeTable.IsSUSmateHousingType(ConnectTypeName);
		}

		// キャンバス関連のパーツであるかを判定
		public static bool IsDuctCanvasRelatedConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsDuctCanvasRelatedConnectType(value);
		}

		// キャンバス関連のパーツであるかを判定
		public bool IsDuctCanvasRelatedConnectType()
		{
			return IsDuctCanvasRelatedConnectType(ConnectTypeName);
		}

		// キャンバス合板付き寸法であるかを判定
		public static bool IsDuctCanvasNecessaryConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsDuctCanvasNecessaryConnectType(value);
		}

		// キャンバス合板付き寸法であるかを判定
		public bool IsDuctCanvasNecessaryConnectType()
		{
			return IsDuctCanvasNecessaryConnectType(ConnectTypeName);
		}

		// キャンバス合板が対象外であるかを判定
		public static bool IsDuctCanvasUnnecessaryConnectType(string value)
		{
			return Application.PartAttributeJudgeTable.IsDuctCanvasUnnecessaryConnectType(value);
		}

		// キャンバス合板が対象外であるかを判定
		public bool IsDuctCanvasUnnecessaryConnectType()
		{
			return IsDuctCanvasUnnecessaryConnectType(ConnectTypeName);
		}

		// バスダクトSSTエッジフランジタイプであるかを判定
		public bool IsBusDuctSSTEdgeFlangeType()
		{
			return Application.PartAttributeJudgeTable.IsBusDuctSSTEdgeFlangeType(ConnectTypeName);
		}

		// 一方向の設定かどうか
		public bool IsOneWayScope()
		{
			return (ConnectScope.ONEWAY == Scope);
		}

		// 流れ方向の設定かどうか
		public bool IsOutFlowDirection()
		{
			return (FlowDirection.OUT == Flow);
		}

		// フレキタイプかどうか
		public bool IsFlexible()
		{
			// Decided by size type alone: rectangular duct and refrigerant pipe sizes give true, a
			// null Size or any other type gives false; ConnectTypeName plays no part.
			if (Size == null)
			{
				return false;
			}
			if (Size.IsRectDuctType())
			{
				return true;
			}
			if (Size.IsRefrigerantPipeType())
			{
				return true;
			}
			return false;
		}

		// 法線ベクトルとキンクが発生しているかをYベクトルも含めて判定する
		public bool IsKink(Point vector)
		{
			// No kink when the direction is parallel to Normal or to YVector, i.e. it runs along
			// one face axis of the section; any other direction counts as a kink.
			if (Normal.IsParallel(vector))
			{
				return false;
			}
			Point yvector = YVector;
			if (yvector.IsParallel(vector))
			{
				return false;
			}
			return true;
		}

		// ベクトルに対して法線ベクトルが近い方向であるかを判定する
		public bool IsNearNormal(Point vector)
		{
			// Compares the absolute components of the direction along Normal and along YVector,
			// and a tie goes to YVector (false). Example: Normal (0,0,1), YVector (0,1,0),
			// direction (0,0.6,0.8) gives 0.8 > 0.6, so true.
			return (System.Math.Abs(Normal.ComponentsOfVector(vector)) > System.Math.Abs(this.YVector.ComponentsOfVector(vector)));
		}

		// Z軸サイズ変更
		public static bool IsSizeSwap(Point Normal, Point YVector)
		{
			// 垂直ダクトの場合はXとYの判定
			double normalZ = System.Math.Abs(Normal.Z);
			// Swap when YVector is steeper (larger |Z|) than Normal, so the width runs vertically.
			// When both are horizontal, as for a vertical duct, there is no swap. Example: Normal
			// (1,0,0), YVector (0,0,1) gives 0 < 1, so true.
			double zy = System.Math.Abs(YVector.Z);
			if (Calc.IsNearZero(normalZ) && Calc.IsNearZero(zy))
			{
				return false;
			}
			return (normalZ < zy);
		}

		// Z軸サイズ変更
		public bool IsSizeSwap(ChainedItem item)
		{
			// Only rectangular duct and refrigerant pipe sizes can swap; a null item or item.Size
			// gives false.
			if ((item != null)&&(item.Size != null))
			{
				if (Size.IsRectDuctType() || Size.IsRefrigerantPipeType())
				{
					return IsSizeSwap(item.Normal, item.YVector);
				}
			}
			return false;
		}

		// Z軸サイズ変更
		public bool IsSizeSwap()
		{
			return IsSizeSwap(this);
		}

		// サイズ反転が必要かどうか
		public bool IsReverseNormal()
		{
			// True when LUVector points downward; for round sizes this depends on the normal that
			// PartsChainedItem.CreateNormal produces.
			Point LU = LUVector;
			if(LU.Z < 0)
			{
				return true;
			}
			return false;
		}

		// ポイントがチェーンアイテム上にあるかを返す
		public bool IsOnLine(Point point)
		{
			// Projects onto the unbounded axis line through Point, so points beyond either end of
			// the part still count as on the line.
			Point a = Project(point);
			return a.IsNear(point);
		}

		// 部品同池が重なっているかどうか（異径の場合は挿し込んでいるかどうかの判断）
		public bool IsLapOver_Plan(ChainedItem item)
		{
			// For a rectangular duct the comparison point moves to the side opposite LU
			// (GetSidePoint side 2, half the size along LU). When neither item is rectangular, the
			// method goes straight to IsLapOver_Part with rate 0.
			Point spoint = Point;
			Point epoint = item.Point;
			bool sflag = false;

			if (Size.IsRectDuctType())
			{
				Point LU = LUVector;
				spoint = GetSidePoint(2, LU, 0);
				sflag = true;
				Point LR = LRVector;
			}
			if (item.Size.IsRectDuctType())
			{
				Point LU = item.LUVector;
				epoint = item.GetSidePoint(2, LU, 0);
				Point LR = LRVector;
			}
			else if (!sflag)
			{
				if (IsLapOver_Part(item, 0, true))
				{
					return true;	// やや面倒だが、丸×丸＞を重なりをすべて抽出する為
				}
				return false;
			}
			Point ZV = Point.ZVector;
			// When both axes are horizontal, the corrected points must sit at the same level.
			// Non-parallel axes at that level count as overlapping, and parallel ones are checked
			// on a copy lifted to this item's Z.
			if (ZV.IsVertical(Vector))
			{
				Point izv = Point.ZVector;
				if (izv.IsVertical(item.Vector))
				{
					if (!Calc.IsNearValue(spoint.Z, epoint.Z))
					{
						return false;
					}
					if (!Vector.IsParallel(item.Vector))
					{
						// 通常の平面図上の方向エルボからの接続
						return true;
					}
					// A copy is used so the caller's item keeps its own Z.
					ChainedItem replaceItem = new ChainedItem();
					replaceItem.Copy(item);
					replaceItem.Point.Z = Point.Z;  // チェーンアイテム側を合わせる
					return IsLapOver_Part(replaceItem, 0, true);
				}
			}
			return IsLapOver_Part(item, 0, true);
		}

		// チェーンアイテム同士が直線上で重なっているか
		public bool IsLapOver_Straight(ChainedItem item)
		{
			// Only parallel items can overlap in a straight line. For two non-rectangular sizes,
			// the distance from this port to the other axis must equal half the width difference;
			// e.g. widths 200 and 150 need an offset of 25. Rectangular cases use IsLapOver_Part
			// with rate 1.
			if (item.Vector.IsParallel(Vector))
			{
				if ((item.Size.IsRectDuctType() == false) && (Size.IsRectDuctType() == false))
				{
					Point direction = item.Project(Point) - Point;
					double length = System.Math.Abs((item.Size.Width - Size.Width) * 0.5);

					if (Calc.IsNearZero(direction.Length() - length))
					{
						return true;
					}
					return false;
				}
				return IsLapOver_Part(item, 1, true);
			}
			return false;
		}

		// 部品同池が重なっているかどうか
		public bool IsLapOver_Part(ChainedItem item, double rate, bool sameVectorflag, Point sameVector)
		{
			// Builds half-extent tolerances wrate and hrate, then checks whether the two axes lie
			// within them. rate sets how much of the other item's size counts: rate 1 adds its
			// half size (any touching), rate 0 subtracts it (must fit inside). Example: this round
			// 300, other round 200: rate 1 gives 250, rate 0 gives 50.
			ChainedItem baseItem = this;
			double wrate = Size.Value1 * 0.5;
			double hrate = Size.Value2 * 0.5;
			bool usewid = false;
			bool usehgt = false;
			ChainedItem checkItem = new ChainedItem();
			checkItem.Copy(item);

			// When this item is rectangular and the other is a plain round size, the roles change:
			// a square copy of this item, sized to the other's outside size (or Value1) and placed
			// on the other's axis, becomes checkItem.
			if (Size.IsRectDuctType() || Size.IsRefrigerantPipeType())
			{
				if (item.Size.IsRectDuctType())
				{
					// On the copy, Width/Height are refreshed from Value1/Value2, so the raw
					// values drive the comparison.
					checkItem.Size.Width = checkItem.Size.Value1;
					checkItem.Size.Height = checkItem.Size.Value2;
				}
				else
				{
					if (!item.Size.IsRefrigerantPipeType())
					{
						baseItem = new ChainedItem();
						baseItem.Copy(this);
						checkItem = baseItem;

						baseItem.Size.Width = item.Size.Value2;
						if (Calc.IsNearZero(item.Size.Value2))
						{
							baseItem.Size.Width = item.Size.Value1;
						}
						baseItem.Size.Height = baseItem.Size.Width;

						baseItem.Point = item.Point;
						baseItem.Vector = item.Vector;
						baseItem.CreateNormal();

						// 矩形チェーンと同方向　＝　矩形サイズに合わせる
						if(!baseItem.Normal.IsParallel(YVector) && !baseItem.Normal.IsParallel(Normal))
						{
							if(baseItem.Vector.IsVertical(YVector))
							{
								baseItem.Normal = YVector;
							}
							if(baseItem.Vector.IsVertical(Normal))
							{
								baseItem.Normal = Normal;
							}
						}
					}
				}
			}
			// For a round checkItem a single radial tolerance is used. If both this size and
			// checkItem have a Value2, the outside sizes are combined and used in both directions;
			// otherwise the Value1-based tolerance is used for both.
			if (!checkItem.Size.IsRectDuctType() && !checkItem.Size.IsRefrigerantPipeType())
			{
				double hval = checkItem.Size.Value1 * rate;
				wrate = hval - checkItem.Size.Value1 * 0.5 + wrate;
				if (!Calc.IsNearZero(hrate) && !Calc.IsNearZero(checkItem.Size.Value2))
				{
					double vval = checkItem.Size.Value2 * rate;
					hrate = vval - checkItem.Size.Value2 * 0.5 + hrate;
					wrate = hrate;
				}
				else
				{
					hrate = wrate;
				}
			}
			else
			{
				// For a rectangular or refrigerant checkItem, tolerances are taken per face axis
				// by matching checkItem's YVector/Normal to this item's YVector and Normal; usewid
				// and usehgt record which axes matched. An unmatched axis gets 0, unless neither
				// matched, in which case both of checkItem's sizes are applied.
				if (checkItem.Size.IsRefrigerantPipeType())
				{
					wrate = Size.Width * 0.5;
					hrate = Size.Height * 0.5;
				}
				if (checkItem.YVector.IsParallel(YVector))
				{
					usewid = true;
					double wval = checkItem.Size.Width * rate;
					wrate = wval - checkItem.Size.Width * 0.5 + wrate;
				}
				else if(checkItem.Normal.IsParallel(YVector))
				{
					usewid = true;
					double wval = checkItem.Size.Height * rate;
					wrate = wval - checkItem.Size.Height * 0.5 + wrate;
				}
				else
				{
					wrate = 0;
				}
				if (checkItem.YVector.IsParallel(Normal))
				{
					usehgt = true;
					double hval = checkItem.Size.Width * rate;
					hrate = hval - checkItem.Size.Width * 0.5 + hrate;
				}
				else if(checkItem.Normal.IsParallel(Normal))
				{
					usehgt = true;
					double hval = checkItem.Size.Height * rate;
					hrate = hval - checkItem.Size.Height * 0.5 + hrate;
				}
				else if (!usewid)
				{
					double wval = checkItem.Size.Width * rate;
					wrate = wval - checkItem.Size.Width * 0.5 + wrate;
					double hval = checkItem.Size.Height * rate;
					hrate = hval - checkItem.Size.Height * 0.5 + hrate;
				}
				else
				{
					hrate = 0;
				}
			}
			// Absolute values keep the rate 0 case usable when the other item is the larger one.
			wrate = System.Math.Abs(wrate);
			hrate = System.Math.Abs(hrate);

			// bPoint is this port dropped onto checkItem's axis, and CrossP is that point dropped
			// back onto this axis; their difference is the offset between the axes, perpendicular
			// to this axis.
			Point bPoint = checkItem.Project(Point);
			Point CrossP = this.Project(bPoint);
			// An empty sameVector (the default from the shorter overloads) checks every direction.
			// Each tolerance gets 0.001 added so that exact edge-to-edge fits pass.
			if (sameVector.IsNear())
			{
				if (checkItem.Size.IsRectDuctType())
				{
					Point YVec = YVector;
					if (System.Math.Abs((CrossP - bPoint).ComponentsOfVector(YVec)) > (wrate + 0.001))		// サイズギリ対策
					{
						if (sameVectorflag)
						{
							return false;
						}
						else
						{
							// With sameVectorflag false, an offset beyond the tolerance is
							// accepted only when the tolerance is about zero and that axis was not
							// matched.
							if (wrate > 0.001 || usewid)
							{
								return false;
							}
						}
					}
					if (System.Math.Abs((CrossP - bPoint).ComponentsOfVector(Normal)) > (hrate + 0.001))		// サイズギリ対策
					{
						if (sameVectorflag)
						{
							return false;
						}
						else
						{
							if(hrate > 0.001 || usehgt)
							{
								return false;
							}
						}
					}
				}
				else
				{
					if ((CrossP - bPoint).Length() > (hrate + 0.001))		// サイズギリ対策
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				// A given sameVector limits the test to one axis. For a rectangular checkItem that
				// axis must be YVector or Normal and have a matched size; for a round checkItem it
				// must be perpendicular to both pipe axes. Any other combination ends in false.
				if (checkItem.Size.IsRectDuctType())
				{
					Point YVec = YVector;
					if (sameVector.IsParallel(YVec) && usewid)
					{
						Point YV = YVector;
						if (System.Math.Abs((CrossP - bPoint).ComponentsOfVector(YV)) > (wrate + 0.001))		// サイズギリ対策
						{
							return false;
						}
						return true;
					}
					else if (sameVector.IsParallel(Normal) && usehgt)
					{
						if (System.Math.Abs((CrossP - bPoint).ComponentsOfVector(Normal)) > (hrate + 0.001))		// サイズギリ対策
						{
							return false;
						}
						return true;
					}
				}
				else
				{
					if (sameVector.IsParallel(Vector) || sameVector.IsParallel(checkItem.Vector))
					{
						// 方向が一致してるけど、別軸ならなし
					}
					else
					{
						if (sameVector.IsVertical(Vector) && sameVector.IsVertical(checkItem.Vector))
						{
							if ((CrossP - bPoint).Length() > (hrate + 0.001))		// サイズギリ対策
							{
								return false;
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		// 部品同池が重なっているかどうか
		public bool IsLapOver_Part(ChainedItem item, double rate, bool sameVectorflag)
		{
			// The overloads default to sameVectorflag true, rate 1 and an empty sameVector (all
			// directions).
			return IsLapOver_Part(item, rate, sameVectorflag, Point.Empty);
		}

		// 部品同池が重なっているかどうか
		public bool IsLapOver_Part(ChainedItem item, double rate)
		{
			return IsLapOver_Part(item, rate, true, Point.Empty);
		}

		// 部品同池が重なっているかどうか
		public bool IsLapOver_Part(ChainedItem item)
		{
			return IsLapOver_Part(item, 1, true, Point.Empty);
		}

		// 部品同池が重なっているかどうか(面取り、面詰め計算)
		public bool IsLapOver_Full(ChainedItem item, SizeTable sizetable)
		{
			// Different size types return true at once; the same type returns true only when
			// IsEqualsSize reports equal sizes.
			if (item.Size.Type != Size.Type)
			{
				return true;
			}
			return IsEqualsSize(item, sizetable);
		}

		// 部品同池が一致しているかどうか
		public bool IsEquals(ChainedItem item, SizeTable sizetable)
		{
			// Checks size, names, number and position first. It then requires Normal and Vector to
			// be parallel and not opposite before comparing lengths (within Calc.IsNearValue), end
			// flag, purpose, flow and scope.
			if (item == null)
			{
				return false;
			}
			if (!IsEqualsSize(item, sizetable))
			{
				return false;
			}
			if (!IsEqualsConnectType(item))             // サイズ以外の接続情報が一致しているか
			{
				return false;
			}
			if(No != item.No)							// 赤伝番号不一致
			{
				return false;
			}
			if (!Point.IsNear(item.Point))
			{
				return false;
			}
			bool isOpposite = false;
			if (Normal.IsParallel(item.Normal, ref isOpposite) &&
				!isOpposite)
			{
				if (Vector.IsParallel(item.Vector, ref isOpposite) &&
					!isOpposite)
				{
					if (!Calc.IsNearValue(this.InsertLength, item.InsertLength))
					{
						return false;
					}
					if (!Calc.IsNearValue(this.Length, item.Length))
					{
						return false;
					}
					if (!Calc.IsNearValue(this.SingleLength, item.SingleLength))
					{
						return false;
					}
					if (ConnectEnd != item.ConnectEnd)
					{
						return false;
					}
					// String.Compare treats two nulls as equal but orders null before "", so a
					// null and an empty purpose name differ.
					if (String.Compare(PurposeName, item.PurposeName) != 0)
					{
						return false;
					}
					if (this.Flow != item.Flow)
					{
						return false;
					}
					if (this.Scope != item.Scope)
					{
						return false;
					}
					// パッキン強制表示モードの比較
					if (ForceNeedlessPacking != ForceNeedlessPacking)
					{
						return false;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		// サイズが一致しているかどうか
		public bool IsEqualsSize(ChainedItem item, SizeTable sizetable)
		{
			// Rectangular ducts compare W/H directly when the YVectors are parallel and crosswise
			// when one YVector lies along the other's Normal. Frames that match neither way are
			// accepted without comparing sizes. Example: W300×H200 against W200×H300 turned a
			// quarter turn is equal.
			SizeType compType = item.Size.Type;
			if(compType != this.Size.Type)
			{
				return false;
			}
			if (item.Size.IsRectDuctType())
			{
				Point YVec = item.YVector;
				if (YVec.IsParallel(YVector))
				{
					if (this.Size.W != item.Size.W)
					{
						return false;
					}
					if (this.Size.H != item.Size.H)
					{
						return false;
					}
					return true;
				}
				else if (YVec.IsParallel(Normal))
				{
					if ((this.Size.W != item.Size.H) || (this.Size.H != item.Size.W))
					{
						// Sizes don't match
						return false;
					}
					return true;
				}
				return true;		
			}
			else if (item.Size.IsRefrigerantPipeType())
			{
				// 異なる時の合わせ（分岐等による省略）
				if ((this.Size.Width != 0) &&
					(item.Size.Width != 0))
				{
					if (this.Size.Width != item.Size.Width)
					{
						return false;
					}
				}
				if ((this.Size.Height != 0) &&
					(item.Size.Height != 0))
				{
					if (this.Size.Height != item.Size.Height)
					{
						return false;
					}
				}
				if (this.Size.GasInside != item.Size.GasInside)
				{
					return false;
				}
				if (this.Size.LiquidInside != item.Size.LiquidInside)
				{
					return false;
				}
				if (item.Size.IsRefrigerantPipe2Type())
				{
					return true;
				}
				if (this.Size.Gas2Inside != item.Size.Gas2Inside)
				{
					return false;
				}
				return true;
			}
			else
			{
				// All other types defer to Size.IsEquals with the size table.
				return this.Size.IsEquals(item.Size, sizetable);
			}
		}

		// 接続タイプ情報が一致しているかどうか
		public bool IsEqualsConnectType(ChainedItem item)
		{
			// Exact comparison of the three raw names, modifier text included; a null item gives
			// false.
			if(item == null)
			{
				return false;
			}
			if (this.ConnectTypeName != item.ConnectTypeName)
			{
				return false;
			}
			if (this.InsertTypeName != item.InsertTypeName)
			{
				return false;
			}
			if (this.PipeTypeName != item.PipeTypeName)
			{
				return false;
			}
			return true;
		}

		// ジョイントに置いて同一かどうか
		public bool IsEqualsJointItem(ChainedItem item)
		{
			// Stricter than IsEquals on frames: Vector must point the same way, and rectangular
			// ducts whose frames match neither way are rejected. Raw Value1/Value2 are compared
			// here instead of W/H.
			if (!IsEqualsConnectType(item))            // サイズ以外の接続情報が一致しているか
			{
				return false;
			}
			if (!Point.IsNear(item.Point))
			{
				return false;
			}
			if (!Vector.IsSameDirection(item.Vector))
			{
				return false;
			}
			SizeType compType = item.Size.Type;
			if (this.Size.Type != compType)
			{
				return false;
			}
			if (this.Size.IsRectDuctType())
			{
				Point YVec = item.YVector;
				if (YVector.IsParallel(YVec))
				{
					if (this.Size.Value1 != item.Size.Value1)
					{
						return false;
					}
					if (this.Size.Value2 != item.Size.Value2)
					{
						return false;
					}
					return true;
				}
				else if (YVector.IsParallel(item.Normal))
				{
					if (this.Size.Value1 != item.Size.Value2)
					{
						return false;
					}
					if (this.Size.Value2 != item.Size.Value1)
					{
						return false;
					}
					return true;
				}
				return false;
			}
			else if (this.Size.IsRefrigerantPipe2Type())
			{
				// Two-pipe refrigerant sizes compare gas and liquid inside sizes; three-pipe sizes
				// also compare Gas2Inside; other types compare only Value1.
				if (this.Size.GasInside != item.Size.GasInside)
				{
					return false;
				}
				if (this.Size.LiquidInside != item.Size.LiquidInside)
				{
					return false;
				}
				return true;
			}
			else if (this.Size.IsRefrigerantPipe3Type())
			{
				if (this.Size.GasInside != item.Size.GasInside)
				{
					return false;
				}
				if (this.Size.LiquidInside != item.Size.LiquidInside)
				{
					return false;
				}
				if (this.Size.Gas2Inside != item.Size.Gas2Inside)
				{
					return false;
				}
			}
			else
			{
				if (this.Size.Value1 != item.Size.Value1)
				{
					return false;
				}
			}
			return true;
		}

		// 電気しめだし部の重なりがあるかどうか
		public bool IsElKink(ChainedItem item)
		{
			// Rack, electrical duct and raceway categories kink unless Normal or YVector are
			// parallel between the items. For bus duct, each axis pairing compares which side is
			// longer on this item and on the item; a change of orientation is a kink, and no
			// matching pairing gives true. Other categories never kink.
			if (!this.Size.IsElRackCategory() && !this.Size.IsElDuctCategory() && !this.Size.IsElLacewayCategory())
			{
				if (this.Size.IsElBusductCategory())
				{
					if (Normal.IsParallel(item.Normal))
					{
						// Example: bus duct 100×300 with parallel Normals against 300×100 gives
						// (300 > 100) ≠ (100 > 300), so true.
						return ((this.Size.Value2 > this.Size.Value1) != (item.Size.Value2 > item.Size.Value1));
					}
					else if (this.YVector.IsParallel(item.YVector))
					{
						return ((this.Size.Value1 > this.Size.Value2) != (item.Size.Value1 > item.Size.Value2));
					}
					else if (Normal.IsParallel(item.YVector))
					{
						return ((this.Size.Value2 > this.Size.Value1) != (item.Size.Value1 > item.Size.Value2));
					}
					else if (this.YVector.IsParallel(item.Normal))
					{
						return ((this.Size.Value1 > this.Size.Value2) != (item.Size.Value2 > item.Size.Value1));
					}
					return true;
				}
				return false;
			}

			if (Normal.IsParallel(item.Normal))
			{
				return false;
			}
			
			Point compYVec = item.YVector;
			if (this.YVector.IsParallel(compYVec))
			{
				return false;
			}
			return true;
		}

		#region Scurve系・Hopper系のメソッド

		// Scurve接続が可能かを判定
		public bool IsShapeOk_Scurve(ChainedItem item, double length, double maxLength)
		{
			// Measures the offset of this port from item in item's frame and keeps the larger of
			// its YVector and Normal components. The available length must cover that offset plus
			// the larger size along the same axis.
			if (item == null)
			{
				return false;
			}
			if (item.Size == null)
			{
				return false;
			}
			if (this.Size == null)
			{
				return false;
			}
			double wlen;
			double cnt;
			Point TPoint = item.YVector;
			Point Z = (Point - item.Point);
			double wa = System.Math.Abs(Z.ComponentsOfVector(TPoint));
			Z = Point - item.Point;
			double ha = System.Math.Abs(Z.ComponentsOfVector(item.Normal));
			if (ha > wa)
			{
				cnt = ha;
				wlen = System.Math.Max(item.Size.Value2, this.Size.Value2);
			}
			else
			{
				cnt = wa;
				wlen = System.Math.Max(item.Size.Value1, this.Size.Value1);
			}

			double wnd = length;
			// A zero length means automatic: twice the larger size rounded up to the next 100,
			// capped at maxLength. Example: sizes 250 and 300 give wlen 300 and ceil(6.0)×100 =
			// 600; an offset of 200 needs 500 ≤ 600, so true.
			if (Calc.IsNearZero(length))
			{
				wnd = System.Math.Ceiling(wlen * 2 * 0.01) * 100;
				if (wnd > maxLength)
				{
					wnd = maxLength;
				}
			}
			if (wnd < wlen + cnt)
			{
				return false;
			}
			return true;
		}

		// Hopper接続が可能かを判定
		public bool IsShapeOk_Hopper(ChainedItem item, double maxLength)
		{
			if (item == null)
			{
				return false;
			}
			if (item.Size == null)
			{
				return false;
			}
			if (this.Size == null)
			{
				return false;
			}

			// Works on a copy of item moved onto this axis, so only the size change drives the
			// length; the caller's item is untouched.
			ChainedItem newitem = new ChainedItem();
			newitem.Copy(item);

			Point cent = Project(newitem.Point);
			newitem.Point = cent;

			double angle = Angle.ToRadian(15);
			// 縮小の場合は１５度、拡大の場合は３０度
			double wnd = GetHopperMaxLength(newitem, angle, 1.0);
			if (Calc.IsNearZero(wnd))
			{
				return false;
			}
			// The computed length is capped at maxLength before the angle is checked.
			if (wnd > maxLength)
			{
				wnd = maxLength;
			}

			// The angle is measured with the original item placed at distance wnd along this
			// Vector, and must stay below 30 minus a small tolerance.
			angle = GetHopperMaxAngle(item, wnd);
			if (angle > 30 - 0.001)
			{
				return false;
			}
			return true;
		}

		// Scurve接続の最大長さを出力
		public double GetScurveMaxLength(ChainedItem item, double length)
		{
			// Returns the caller's length unless both are rectangular duct category with parallel
			// axes. In that case the automatic length (twice the larger size along the dominant
			// offset axis, rounded up to 100) is returned when it exceeds length.
			if (item == null)
			{
				return length;
			}
			if ((item.Size != null) && (this.Size.IsRectDuctCategory()))
			{
				if ((this.Size != null) && (item.Size.IsRectDuctCategory()))
				{
					if (!Vector.IsParallel(item.Vector))
					{
						return length;
					}
					double wlen;
					Point TPoint = item.YVector;
					Point Z = this.Point - item.Point;
					double wa = System.Math.Abs(Z.ComponentsOfVector(TPoint));
					Z = (this.Point - item.Point);
					if (System.Math.Abs(Z.ComponentsOfVector(item.Normal)) > wa)
					{
						wlen = System.Math.Max(item.Size.Value2, this.Size.Value2);
					}
					else
					{
						wlen = System.Math.Max(item.Size.Value1, this.Size.Value1);
					}
					double wnd = System.Math.Ceiling(wlen * 2 * 0.01) * 100;
					if (length > wnd)
					{
						wnd = length;
					}
					return wnd;
				}
				return length;
			}
			return length;
		}

		// Hopper接続の最大長さを出力
		public double GetHopperMaxLength(ChainedItem item, double maxAngle, double minLength)
		{
			// For the four face midpoints of this port (±Normal, ±YVector), finds the matching
			// edge line of item and measures the displacement to it. The length is displacement /
			// tan(maxAngle), rounded up to the next 100, taken as the largest over the four sides,
			// with a floor of 100.
			if (item == null)
			{
				return minLength;
			}
			if ((this.Size != null) && (this.Size.IsDuctCategory()))
			{
				if ((item.Size != null) && (item.Size.IsDuctCategory()))
				{
					if (!Vector.IsParallel(item.Vector))
					{
						return minLength;
					}
					Point spos = this.Point;
					Point epos = item.Project(this.Point);
					double sw = this.Size.Value1;
					double sh = this.Size.Value2;
					double ew = item.Size.Value1;
					double eh = item.Size.Value2;
					// When this size is not RectDuct its height is taken from its width; otherwise
					// a non-RectDuct item gets the same treatment.
					if (this.Size.Type != SizeType.RectDuct)
					{
						sh = sw;
					}
					else if (item.Size.Type != SizeType.RectDuct)
					{
						eh = ew;
					}
					Point[] vector = new Point[4];
					Point Lst = (this.Normal * sh * 0.5) + spos;
					Point Lse = spos - (this.Normal * sh * 0.5);
					Point Lss = spos - (this.YVector * sw * 0.5);
					Point Let = spos + (this.YVector * sw * 0.5);
					Point Lct = (this.Normal * eh * 0.5) + epos;
					Point Lce = epos - (this.Normal * eh * 0.5);
					Point Lcs = epos - (this.YVector * ew * 0.5);
					Point Lcet = epos + (this.YVector * ew * 0.5);
					Point Tct = Lct + item.YVector;
					Point Tce = Lce + item.YVector;
					Point Tcs = Lcs + item.Normal;
					Point Tcet = Lcet + item.Normal;
					Point Pct = Line.Project(Lct, Tct, Lst);
					Point Pce = Line.Project(Lce, Tce, Lse);
					Point Pcs = Line.Project(Lcs, Tcs, Lss);
					Point Pcet = Line.Project(Lcet, Tcet, Let);
					vector[0] = Pct - Lst;
					vector[1] = Pce - Lse;
					vector[2] = Pcs - Lss;
					vector[3] = Pcet - Let;
					
					double length = minLength;
					int loop = 0;
					do
					{
						// Example: heights 400 and 200 on aligned axes give a step of 100; with
						// 15°, 100 / 0.2679 ≈ 373.2, scaled to 3.73 and rounded up to 4, so 400.
						double wn = System.Math.Abs(((double)vector[loop].Length() / System.Math.Tan(maxAngle)) * 0.01);
						wn = System.Math.Ceiling(wn) * 100;
						if (length < wn)
						{
							length = wn;
						}
						loop++;
					}
					while (loop < 4);

					if (length < 100)
					{
						length = 100;
					}
					return length;
				}
				return minLength;
			}
			return minLength;
		}

		// Hopper接続の最大長さを出力
		public double GetHopperMaxLength(ChainedItem item, double maxAngle, bool center, SizeTable sizetable)
		{
			// With center set and the sizes differing, the copy of item is first moved onto this
			// axis. minLength 0 means non-duct sizes give 0, while duct pairs still get the 100
			// floor.
			ChainedItem newitem = new ChainedItem();
			newitem.Copy(item);
			if (center)
			{
				if ((this.Size != null) && (!this.Size.IsEquals(item.Size, sizetable)))
				{
					Point data = Project(newitem.Point);
					newitem.Point = data;
				}
			}
			return GetHopperMaxLength(newitem, maxAngle, 0);
		}

		// Hopper接続の最大角度を出力
		public double GetHopperMaxAngle(ChainedItem item)
		{
			// Builds the same four side displacements as GetHopperMaxLength and returns the
			// largest angle between Vector and any of them, folded by Angle.ReviseHalf and made
			// absolute. Non-duct sizes or a null item give 0.
			if (item == null)
			{
				return 0;
			}
			if ((this.Size != null) && (this.Size.IsDuctCategory()))
			{
				if ((item.Size != null) && (item.Size.IsDuctCategory()))
				{
					Point spos = this.Point;
					Point epos = item.Point;
					double sw = this.Size.Value1;
					double sh = this.Size.Value2;
					double ew = item.Size.Value1;
					double eh = item.Size.Value2;
					if (this.Size.Type != SizeType.RectDuct)
					{
						sh = sw;
					}
					else if (item.Size.Type != SizeType.RectDuct)
					{
						eh = ew;
					}
					Point[] vector = new Point[4];

					Point Lst = (this.Normal * sh * 0.5) + spos;
					Point Lse = spos - (this.Normal * sh * 0.5);
					Point Lss = spos - (this.YVector * sw * 0.5);
					Point Let = spos + (this.YVector * sw * 0.5);
					Point Lct = (this.Normal * eh * 0.5) + epos;
					Point Lce = epos - (this.Normal * eh * 0.5);
					Point Lcs = epos - (this.YVector * ew * 0.5);
					Point Lcet = epos + (this.YVector * ew * 0.5);
					Point Tct = Lct + item.YVector;
					Point Tce = Lce + item.YVector;
					Point Tcs = Lcs + item.Normal;
					Point Tcet = Lcet + item.Normal;
					Point Pct = Line.Project(Lct, Tct, Lst);
					Point Pce = Line.Project(Lce, Tce, Lse);
					Point Pcs = Line.Project(Lcs, Tcs, Lss);
					Point Pcet = Line.Project(Lcet, Tcet, Let);
					vector[0] = Pct - Lst;
					vector[1] = Pce - Lse;
					vector[2] = Pcs - Lss;
					vector[3] = Pcet - Let;

					double Baseangle = System.Math.Abs(Angle.ReviseHalf(Point.Angle(Vector, vector[0])));
					int loop = 1;
					do
					{
						double newangle = System.Math.Abs(Angle.ReviseHalf(Point.Angle(Vector, vector[loop])));
						if (newangle > Baseangle)
						{
							Baseangle = newangle;
						}
						loop++;
					} while (loop < 4);
					
					return Baseangle;
				}
				return 0;
			}
			return 0;
		}

		// Hopper接続の最大角度を出力
		public double GetHopperMaxAngle(ChainedItem item, double length)
		{
			// Places a copy of item on its own axis opposite this port, then shifts it by length
			// along this Vector, so the angle is measured over that run.
			ChainedItem newitem = new ChainedItem();
			newitem.Copy(item);
			Point K = newitem.Project(this.Point);
			newitem.Point = K;
			Point x = Vector * length;
			newitem.Point += x;
			return GetHopperMaxAngle(newitem);
		}

		// Hopper接続の中心角度を出力
		public double GetHopperAngle(ChainedItem item)
		{
			// Returns the larger of two angles: between the top and bottom displacements, and
			// between the two side displacements.
			if (item == null)
			{
				return 0;
			}
			if ((this.Size != null) && (this.Size.IsDuctCategory()))
			{
				if ((item.Size != null) && (item.Size.IsDuctCategory()))
				{
					Point spos = this.Point;
					Point epos = item.Point;
					double sw = this.Size.Value1;
					double sh = this.Size.Value2;
					double ew = item.Size.Value1;
					double eh = item.Size.Value2;
					if (this.Size.Type != SizeType.RectDuct)
					{
						sh = sw;
					}
					else if (item.Size.Type != SizeType.RectDuct)
					{
						eh = ew;
					}
					Point[] vector = new Point[4];

					Point Lst = (this.Normal * sh * 0.5) + spos;
					Point Lse = spos - (this.Normal * sh * 0.5);
					Point Lss = spos - (this.YVector * sw * 0.5);
					Point Let = spos + (this.YVector * sw * 0.5);
					Point Lct = (this.Normal * eh * 0.5) + epos;
					Point Lce = epos - (this.Normal * eh * 0.5);
					Point Lcs = epos - (this.YVector * ew * 0.5);
					Point Lcet = epos + (this.YVector * ew * 0.5);
					Point Tct = Lct + item.YVector;
					Point Tce = Lce + item.YVector;
					Point Tcs = Lcs + item.Normal;
					Point Tcet = Lcet + item.Normal;
					Point Pct = Line.Project(Lct, Tct, Lst);
					Point Pce = Line.Project(Lce, Tce, Lse);
					Point Pcs = Line.Project(Lcs, Tcs, Lss);
					Point Pcet = Line.Project(Lcet, Tcet, Let);
					vector[0] = Pct - Lst;
					vector[1] = Pce - Lse;
					vector[2] = Pcs - Lss;
					vector[3] = Pcet - Let;

					double aAngle = System.Math.Abs(Angle.Revise(Point.Angle(vector[0], vector[1])));
					double bAngle = System.Math.Abs(Angle.Revise(Point.Angle(vector[2], vector[3])));
					if (aAngle > bAngle)
					{
						return aAngle;
					}
					return bAngle;
				}
				return 0;
			}
			return 0;
		}

		#endregion

		// 用途名の変換
		public string GetDisplayPurposeName()
		{
			// Searches the categories of Application.PurposeList in order and returns the first
			// match's DisplayName; with no match the raw PurposeName comes back, including
			// "Extend".
			foreach(PurposeCategory category in ValleLia.Application.PurposeList)
			{
				PurposeItem item = category[PurposeName];
				if(item != null)
				{
					return item.DisplayName;
				}
			}
			return PurposeName;
		}
		
		#region 部品点チェーン情報絡み

		// サイズ関連の情報を確認する
		public bool IsCheckSize(bool refrigerantPipeCheck)
		{
			// Rejects a null or empty size, a missing category, neck flanges, electrical sizes
			// without a connect type, and refrigerant pipes when refrigerantPipeCheck is true.
			if(Size == null) return false;
			if(Size.IsEmpty() == true) return false;
			if(string.IsNullOrEmpty(Size.Category)) return false;
			if(this.IsCircleNeckConnectType() || this.IsRectNeckConnectType()) return false;
			if(Size.IsElCategory() == true)
			{
				if(string.IsNullOrEmpty(ConnectTypeName)) return false;
			}
			if(refrigerantPipeCheck == true)
			{
				if(Size.IsRefrigerantPipeType() == true) return false;
			}
			return true;
		}

		#endregion
		
		#region 部品リビジョン

		// 部品リビジョン処理
		public void PartsRevise(PartsAlignmentInfo info)
		{
			// Applies in order: scale (position only), axis reversal, rotation by RotateMatrix,
			// then translation by info.Point; Vector and Normal are never scaled or moved. An
			// empty info.YVector means nothing is changed.
			Point YV = info.YVector;
			if(YV.IsNear() == true) return;

			Matrix mtx = info.RotateMatrix;
			double scale = info.Scale;
			if(scale != 0)
			{
				Point.op_MultiplicationAssignment(scale);
			}
			Point.Reverse(info.ReverseX, info.ReverseY, info.ReverseZ);
			Vector.Reverse(info.ReverseX, info.ReverseY, info.ReverseZ);
			Normal.Reverse(info.ReverseX, info.ReverseY, info.ReverseZ);
			Point.op_MultiplicationAssignment(mtx);
			Vector.op_MultiplicationAssignment(mtx);
			Normal.op_MultiplicationAssignment(mtx);

			Point.op_AdditionAssignment(info.Point);
		}

		// 部品リビジョン処理（戻し計算）
		public void PartsReRevise(PartsAlignmentInfo info)
		{
			// Undoes PartsRevise in reverse order: subtract the offset, apply the reverse
			// rotation, reverse the axes, then divide by the scale. A zero scale skips both the
			// multiplication and the division.
			Point YV = info.YVector;
			if(YV.IsNear() == true) return;

			Point.op_SubtractionAssignment(info.Point);

			Matrix mtx = info.RotateReverseMatrix;
			Point.op_MultiplicationAssignment(mtx);
			Vector.op_MultiplicationAssignment(mtx);
			Normal.op_MultiplicationAssignment(mtx);
			Point.Reverse(info.ReverseX, info.ReverseY, info.ReverseZ);
			Vector.Reverse(info.ReverseX, info.ReverseY, info.ReverseZ);
			Normal.Reverse(info.ReverseX, info.ReverseY, info.ReverseZ);
			double scale = info.Scale;
			if(scale != 0)
			{
				Point.op_DivisionAssignment(scale);
			}
		}
	
		#endregion
		#region 移動・回転

		// 移動
		public void Move(Point move)
		{
			// Only the position moves; Vector and Normal are unchanged.
			Point.op_AdditionAssignment(move);
		}

		// 回転
		public void Rotate(Matrix matrix)
		{
			// Rotates position and both direction vectors by the same matrix, so the frame stays
			// consistent.
			Point.op_MultiplicationAssignment(matrix);
			Vector.op_MultiplicationAssignment(matrix);
			Normal.op_MultiplicationAssignment(matrix);
		}

		// 拡縮
		public void Scale(double scale)
		{
			// Scales only the position; lengths and sizes are untouched.
			Point.op_MultiplicationAssignment(scale);
		}

		// 反転
		public void Reverse(bool x, bool y, bool z)
		{
			Point.Reverse(x, y, z);
			Vector.Reverse(x, y, z);
			Normal.Reverse(x, y, z);
		}

		// XY指定反転
		public void ReverseByXY(bool x, bool y, bool z)
		{
			// YVector is taken from the current frame before Vector changes, mirrored, and Normal
			// is rebuilt as Cross(Vector, YV), so that YVector = Cross(Normal, Vector) still holds
			// after the mirror.
			Point.Reverse(x, y, z);
			Point YV = YVector;
			YV.Reverse(x, y, z);
			Vector.Reverse(x, y, z);
			Point p = Point.Cross(Vector, YV);
			Normal = p;
		}

		// YZ指定反転
		public void ReverseByYZ(bool x, bool y, bool z)
		{
			// Like ReverseByXY, but Normal is mirrored and Vector is rebuilt as Cross(YV, Normal).
			Point.Reverse(x, y, z);
			Point YV = YVector;
			YV.Reverse(x, y, z);
			Normal.Reverse(x, y, z);
			Point p = Point.Cross(YV, Normal);
			Vector = p;
		}

		// ベクトルの回転
		public void VectorRotate(Matrix matrix)
		{
			// Rotates only the directions; Point stays where it is.
			Vector.op_MultiplicationAssignment(matrix);
			Normal.op_MultiplicationAssignment(matrix);
		}

		#endregion
		#region コピー・交換

		// チェーンアイテ厶のコピー
		public void Copy(ChainedItem item)
		{
			// A null source leaves everything unchanged. Size is copied into this item's existing
			// Size object with Size.Copy, so this.Size must not be null.
			if (item != null)
			{
				No = item.No;
				Point = item.Point;
				Vector = item.Vector;
				Normal = item.Normal;
				Size.Copy(item.Size);
				ConnectTypeName = item.ConnectTypeName;
				InsertTypeName = item.InsertTypeName;
				PipeTypeName = item.PipeTypeName;
				InsertLength = item.InsertLength;
				Length = item.Length;
				SingleLength = item.SingleLength;
				ConnectEnd = item.ConnectEnd;
				PurposeName = item.PurposeName;
				Flow = item.Flow;
				Scope = item.Scope;
			}
		}

		/// <summary>
		/// 部品データの接続口の内容を写す（番号、点、法線、ベクトル、サイズ、接続・挿し込み・管材質の名称、
		/// 長さ、用途名、流れの向き、結合範囲）。サイズは口径名と最初の２つの値（径、または幅×高さ）。
		/// 配置に合わせた点・法線・ベクトルは呼び出し側が後で上書きする。
		/// </summary>
		/// <param name="partsChainedItem">部品データの接続口</param>
		public void SetPartsChainedItem(PartsChainedItem partsChainedItem)
		{
			if (partsChainedItem == null)
			{
				return;
			}
			// Also unlike Copy, ConnectEnd is left as it was.
			No = (short)partsChainedItem.No;
			Point = partsChainedItem.Point;
			Normal = partsChainedItem.Normal;
			Vector = partsChainedItem.Vector;
			// Size is replaced by a new object, so a Size reference held elsewhere no longer
			// tracks this item; a missing or empty size list leaves Value1 and Value2 at their
			// defaults.
			Size = new Size();
			Size.Category = partsChainedItem.SizeCategory;
			var sizeList = partsChainedItem.SizeList;
			if (sizeList != null && sizeList.Count > 0)
			{
				Size.Value1 = sizeList[0];
				if (sizeList.Count > 1)
				{
					Size.Value2 = sizeList[1];
				}
			}
			ConnectTypeName = partsChainedItem.ConnectTypeName;
			InsertTypeName = partsChainedItem.InsertTypeName;
			PipeTypeName = partsChainedItem.PipeTypeName;
			InsertLength = partsChainedItem.InsertLength;
			Length = partsChainedItem.Length;
			SingleLength = partsChainedItem.SingleLength;
			PurposeName = partsChainedItem.PurposeName;
			switch (partsChainedItem.FlowDirection)
			{
				case PartsChainedItem.FlowDirections.In:
					Flow = FlowDirection.IN;
					break;
				case PartsChainedItem.FlowDirections.Out:
					Flow = FlowDirection.OUT;
					break;
				default:
					Flow = FlowDirection.NONE;
					break;
			}
			switch (partsChainedItem.ConnectScope)
			{
				case PartsChainedItem.ConnectScopes.Plane:
					Scope = ConnectScope.PLANE;
					break;
				case PartsChainedItem.ConnectScopes.Free:
					Scope = ConnectScope.FREE;
					break;
				default:
					Scope = ConnectScope.ONEWAY;
					break;
			}
		}

		/// <summary>
		/// この接続口を部品データの接続口にする（SetPartsChainedItem の逆：番号、点、法線、ベクトル、
		/// サイズの口径名と最初の２つの値、名称、長さ、用途名、流れの向き、結合範囲）。
		/// </summary>
		public PartsChainedItem GetPartsData()
		{
			PartsChainedItem partsChainedItem = new PartsChainedItem();
			partsChainedItem.No = No;
			partsChainedItem.Point = Point;
			partsChainedItem.Normal = Normal;
			partsChainedItem.Vector = Vector;
			if (Size != null)
			{
				partsChainedItem.SizeCategory = Size.Category;
				// The list gets two entries whenever Size exists, so a round size is written as
				// its Value1 and Value2; ConnectEnd is not carried over.
				partsChainedItem.SizeList = new System.Collections.Generic.List<double>() { Size.Value1, Size.Value2 };
			}
			partsChainedItem.ConnectTypeName = ConnectTypeName;
			partsChainedItem.InsertTypeName = InsertTypeName;
			partsChainedItem.PipeTypeName = PipeTypeName;
			partsChainedItem.InsertLength = InsertLength;
			partsChainedItem.Length = Length;
			partsChainedItem.SingleLength = SingleLength;
			partsChainedItem.PurposeName = PurposeName;
			switch (Flow)
			{
				case FlowDirection.IN:
					partsChainedItem.FlowDirection = PartsChainedItem.FlowDirections.In;
					break;
				case FlowDirection.OUT:
					partsChainedItem.FlowDirection = PartsChainedItem.FlowDirections.Out;
					break;
				default:
					partsChainedItem.FlowDirection = PartsChainedItem.FlowDirections.None;
					break;
			}
			switch (Scope)
			{
				case ConnectScope.PLANE:
					partsChainedItem.ConnectScope = PartsChainedItem.ConnectScopes.Plane;
					break;
				case ConnectScope.FREE:
					partsChainedItem.ConnectScope = PartsChainedItem.ConnectScopes.Free;
					break;
				default:
					partsChainedItem.ConnectScope = PartsChainedItem.ConnectScopes.OneWay;
					break;
			}
			return partsChainedItem;
		}

		// チェーンアイテム同士の交換
		public void Swap(ChainedItem item)
		{
			// Exchanges all contents but each item keeps its own No: tmp takes item's data with
			// this No, and this.No is set to item.No before item.Copy(this), so both numbers stay
			// in place.
			ChainedItem tmp = new ChainedItem();
			tmp.Copy(item);
			tmp.No = No;									// アイテム番号はそのままに
			No = item.No;
			item.Copy(this);
			Copy(tmp);
		}
	
		#endregion
	
		#region ポイント操作軸系

		// チェーンの結合範囲に合わせた軸への射影
		public Point Project(Point point, Point vector)
		{
			// Projects onto the line through Point along the scope-dependent axis from the
			// PlaneVector indexer; with FREE scope the given vector itself defines the line.
			Point TV = this[vector];
			Point End = Point + TV;
			Point a = Line.Project(Point, End, point);
			return a;
		}

		// 管芯への射影
		public Point Project(Point point)
		{
			Point End = Point + Vector;
			return Line.Project(Point, End, point);
		}

		// 管芯へのXY平面上の射影
		public Point ProjectXY(Point point)
		{
			// Uses Line.ProjectXY on the same axis line as Project.
			Point End = Point + Vector;
			return Line.ProjectXY(Point, End, point);
		}

		// 法線ベクトルに対する射影を返す
		public Point Plane(Point point, Point normal)
		{
			// Projects onto the plane through this port's Point with the given normal.
			Plane plane = new Plane();
			plane.Point = Point;
			plane.Normal = normal;
			return plane.Project(point);
		}
		
		// 法線ベクトルに対する射影を返す
		public Point Plane(Point point)
		{
			return Plane(point, Normal);
		}

		// センターポイントを上流側として実徑部分の高さを出力
		public double GetHeight(int UpDn)
		{
			// UpDn 0 returns the axis height. 1 returns the higher and any other value the lower
			// of the two extreme points across the section. An axis near +Z or an empty size
			// returns Point.Z.
			if (0 == UpDn)
			{
				return Point.Z;
			}
			Point ZV = Point.ZVector;
			if (!Vector.IsNear(ZV) && !Size.IsEmpty())
			{
				Point direction = new Point();
				double hval;
				// Round pipes use half the outside size and other round sizes half the diameter,
				// both offset along CreateNormal(Vector). Rectangular sizes use half the width
				// along YVector when Normal is horizontal, otherwise half the height along Normal.
				if (Size.IsRectDuctType() == false && !Size.IsRefrigerantPipeType())
				{
					if(Size.IsPipeType())
					{
						hval = Size.Outside * 0.5;
						direction = PartsChainedItem.CreateNormal(Vector);
					}
					else
					{
						hval = Size.Diameter * 0.5;
						direction = PartsChainedItem.CreateNormal(Vector);
					}
				}
				else
				{
					if(Calc.IsNearZero(Normal.Z))
					{
						hval = Size.Width * 0.5;
						direction = YVector;
					}
					else
					{
						hval = Size.Height * 0.5;
						direction = Normal;
					}
				}
				Point sideDirection = direction * (hval);
				Point SPoint = Point + sideDirection;
				double HPoint = SPoint.Z;
				Point EDirection = direction * (hval);
				Point EPoint = Point - EDirection;
				double TPoint = EPoint.Z;
				if (1 == UpDn)
				{
					if (HPoint < TPoint)
					{
						return TPoint;
					}
					return HPoint;
				}
				if (HPoint < TPoint)
				{
					return HPoint;
				}
				return TPoint;
			}
			return Point.Z;
		}

		// ベクトルに対して対応するサイド部分のポイントを出力
		public Point GetSidePoint(Point vector)
		{
			// Moves from Point to the edge of the section in the given direction. Round sizes keep
			// the direction as given, scaled by half of Value2 (Value1 when Value2 is 0).
			// Rectangular sizes snap to ±YVector or ±Normal, whichever is closer, with half the
			// width or height. An empty size or zero direction returns Point.
			if (!Size.IsEmpty() && !vector.IsNear())
			{
				double len;
				Point tvec = vector;
				if (Size.IsRectDuctType() == false && !Size.IsRefrigerantPipeType())
				{
					// 円ダクト
					if (Size.Value2 == 0)
					{
						len = Size.Value1 * 0.5;
					}
					else
					{
						len = Size.Value2 * 0.5;
					}
				}
				else
				{
					// 矩形（補正計算）
					Point YV = YVector;
					double clslen = vector.ComponentsOfVector(YV);
					double clwlen = vector.ComponentsOfVector(Normal);
					if(System.Math.Abs(clslen) > System.Math.Abs(clwlen))
					{
						len = Size.Width * 0.5;
						tvec = clslen < 0 ? -YVector : YVector;
					}
					else
					{
						len = Size.Height * 0.5;
						tvec = clwlen < 0 ? -Normal : Normal;
					}
				}
				if (Calc.IsNearZero(len))
				{
					return Point;
				}
				Point LenV = tvec * len;
				Point lastPoint = Point + LenV;
				return lastPoint;
			}
			return Point;
		}
		public Point GetSidePoint(int side, Point vector)
		{
			return GetSidePoint(side, vector, 0);
		}

		// ベクトルに対して対応するポイントを出力
		public Point GetSidePoint(int side, Point vector, double correctionDistance)
		{
			// side 1 moves along vector and any other non-zero side moves against it, by half the
			// size plus correctionDistance; side 0 returns Point. For rectangular sizes len is set
			// only when vector is parallel to YVector or Normal, so an oblique vector returns
			// Point.
			if (side != 0)
			{
				if (!Size.IsEmpty())
				{
					double len = 0;
					if (Size.IsRectDuctType() == false && !Size.IsRefrigerantPipeType())
					{
						// 円ダクト
						if (Size.IsCircleDuctType())
						{
							len = Size.Value1 * 0.5;
						}
						else
						{
							len = Size.Value2 * 0.5;
						}
					}
					else
					{
						// 矩形（補正計算）
						Point YV = YVector;
						if (YV.IsParallel(vector))
						{
							len = Size.Width * 0.5;
						}
						if (Normal.IsParallel(vector))
						{
							len = Size.Height * 0.5;
						}
					}
					if (Calc.IsNearZero(len))
					{
						return Point;
					}
					if (side == 1)
					{
						Point LenV = vector * (len + correctionDistance);
						Point lastPoint = Point + LenV;
						return lastPoint;
					}
					else
					{
						Point LenV = vector * (len + correctionDistance);
						Point lastPoint = Point - LenV;
						return lastPoint;
					}
				}
				return Point;
			}
			return Point;
		}

		// ベクトルに対して対応するエッジ部分のポイントを出力
		public Point GetEdgePoint(Point vector, Point yvector)
		{
			// Returns a corner: Point plus half the size along the snapped vector axis plus half
			// the other size along the remaining axis, using only the sign of yvector there. Round
			// sizes offset by the radius along both given directions.
			if (!Size.IsEmpty() && !vector.IsNear() && !yvector.IsNear())
			{
				double len;
				Point tvec = vector;
				double half;
				Point tyvec = yvector;
				if (Size.IsRectDuctType() == false && !Size.IsRefrigerantPipeType())
				{
					// 円ダクト
					if (Size.Value2 == 0)
					{
						len = Size.Value1 * 0.5;
					}
					else
					{
						len = Size.Value2 * 0.5;
					}
					half = len;
				}
				else
				{
					// 矩形（補正計算）
					Point YV = YVector;
					double clslen = vector.ComponentsOfVector(YV);
					double clwlen = vector.ComponentsOfVector(Normal);
					if (System.Math.Abs(clslen) > System.Math.Abs(clwlen))
					{
						len = Size.Width * 0.5;
						tvec = clslen < 0 ? -YVector : YVector;
						clwlen = yvector.ComponentsOfVector(Normal);
						half = Size.Height * 0.5;
						tyvec = clwlen < 0 ? -Normal : Normal;
					}
					else
					{
						len = Size.Height * 0.5;
						tvec = clwlen < 0 ? -Normal : Normal;
						YV = YVector;
						clslen = yvector.ComponentsOfVector(YV);
						half = Size.Width * 0.5;
						tyvec = clslen < 0 ? -YVector : YVector;
					}
				}
				if (Calc.IsNearZero(len) || Calc.IsNearZero(half))
				{
					return Point;
				}
				Point HalfV = tyvec * half;
				Point LenV = tvec * len;
				Point lastPoint = Point + LenV + HalfV;
				return lastPoint;
			}
			return Point;
		}

		// 形状のインデックスよりベクトルに対して対応するエッジ部分のポイントを出力
		public Point GetEdgePoint(int index)
		{
			// Index 0 is the +YVector/+Normal corner, 1 is +YVector/−Normal, 2 is
			// −YVector/−Normal, and any other index is −YVector/+Normal.
			Point YV = Point.Empty;

			if (index == 0)
			{
				Point LU = YVector;
				return (GetEdgePoint(LU, Normal));
			}
			else if (index == 1)
			{
				Point nLU = -(Normal);
				YV = YVector;
				return (GetEdgePoint(YV, nLU));
			}
			else if (index == 2)
			{
				Point nLU = -(Normal);
				Point nLR = -(YVector);
				return (GetEdgePoint(nLR, nLU));
			}
			Point nLU2 = -(YVector);
			return (GetEdgePoint(nLU2, Normal));
		}

		/// <summary>
		/// 回転角に応じて管芯方向にずらした射影点を出力
		/// </summary>
		public Point GetDividePoint(Point point, double rotateAngle)
		{
			// Shifts the projection of point back along Vector by tan(angle) × the point's
			// distance from the axis. Angles near 0 or 90, angles above 90, or a point on the axis
			// return the plain projection. Example: 45° at distance 100 shifts by 100.
			Point DP = Project(point);

			if (rotateAngle <= 90)
			{
				if (!Angle.IsNear(rotateAngle, 0) && !Angle.IsNear(rotateAngle, 90) && !DP.IsNear(point))
				{
					double ldata = System.Math.Tan(Angle.ToRadian(rotateAngle)) * DP.Distance(point);
					Point ldataP = Vector * ldata;
					DP -= ldataP;
					return DP;
				}
			}
			return DP;
		}

		/// <summary>
		/// サイズに対して対応するサイド部分の中心ポイントを出力
		/// </summary>
		public Point GetDividePoint(Point v)
		{
			// Returns Point moved along Vector by half the size across the section: the outside
			// size for round types, or the rectangular size along Normal or YVector depending on
			// IsNearNormal(v). A zero size or null Size returns Point.
			if (Size != null)
			{
				double cnt;
				if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
				{
					if (Size.Value2 == 0)
					{
						cnt = Size.Value1;
					}
					else
					{
						cnt = Size.Value2;
					}
				}
				else
				{
					// 矩形（補正計算）
					if (this.IsNearNormal(v))
					{
						cnt = GetRectDuctSize(Normal);
					}
					else
					{
						cnt = GetRectDuctSize(YVector);
					}
				}
				if (cnt != 0)
				{
					Point sdata = Vector * (cnt * 0.5);
					Point HPoint = Point + sdata;
					return HPoint;
				}
			}
			return this.Point;
		}

		// ユーザーによるベクトルに対して対応するサイド部分の中心ポイントを出力（近傍は渡したlineにベクトルが近い）
		public Point GetDividePoint(Line line, double rate)
		{
			// A degenerate line returns its start. The line is swapped when it runs against
			// Vector. Its midpoint is then replaced by hc, the point rate × half-size along Vector
			// projected onto the line, whenever the midpoint lies farther along Vector than hc.
			if (line.S.IsNear(line.E))
			{
				return line.S;
			}

			double cnt;
			Point middle;
			Point hc;
			Point tdata;
			Point lVec = line.Vector;
			if (this.Vector.ComponentsOfVector(lVec) < 0)  // 渡し側のラインはマイナスベクトル（どっちでもOKですが今回だけ使うので限定）
			{
				line.Swap();
			}
		
			// ラインの中点
			middle = line.Middle;

			if (Size != null)
			{
				if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
				{
					if (Size.Value2 == 0)
					{
						cnt = Size.Value1;
					}
					else
					{
						cnt = Size.Value2;
					}
				}
				else
				{
					// 矩形（補正計算）
					Point TestV = this.Project(line.S) - line.S;
					Point UnitVEC = TestV.UnitVector();
					if (this.IsNearNormal(UnitVEC))
					{
						cnt = GetRectDuctSize(Normal);
					}
					else
					{
						cnt = GetRectDuctSize(YVector);
					}
				}
				if (cnt != 0)
				{
					Point Hdata = Vector * (cnt * rate * 0.5);
					hc = Point + Hdata;
					hc = line.Project(hc);
					tdata = middle - hc;
					if (tdata.ComponentsOfVector(Vector) > 0)
					{
						middle = hc;
					}
				}
			}
			return middle;
		}

		// ユーザーによるベクトルに対して対応するサイド部分の中心ポイントを出力
		public Point GetDividePoint(Line line)
		{
			return GetDividePoint(line, 1);
		}

		// チェーンアイテムの矩形を求める
		public Rectangle GetRectangle(bool circleToZeroHeight)
		{
			// The rectangle faces along Vector with YVector as its width axis. Round sizes use the
			// outside size (Value1 when Value2 is near zero), with height 0 when
			// circleToZeroHeight is set.
			Rectangle rect = new Rectangle();
			rect.Center = Point;
			rect.Normal = Vector;
			Point YV = YVector;
			rect.Vector = YV;
			if (Size != null)
			{
				if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
				{
					rect.Width = Size.Value2;
					if (circleToZeroHeight)
					{
						rect.Height = 0;
					}
					else
					{
						rect.Height = Size.Value2;
					}
					if (Calc.IsNearZero(Size.Value2))
					{
						rect.Width = Size.Value1;
						if (circleToZeroHeight)
						{
							rect.Height = 0;
						}
						else
						{
							rect.Height = Size.Value1;
						}
					}
				}
				else
				{
					rect.Width = Size.Width;
					rect.Height = Size.Height;
				}
			}
			return rect;
		}

		// チェーンアイテムの矩形を求める
		public Rectangle GetRectangle()
		{
			return GetRectangle(false);
		}

		// ポートの円を求める
		public Circle GetCircle(bool outSize)
		{
			// Circle ducts use Value1. Other round sizes use Value2 when outSize is true and
			// Value2 is non-zero, otherwise Value1. Rectangular sizes give a radius of half the
			// larger side.
			Circle circle = new Circle();
			circle.Center = Point;
			circle.Normal = Vector;
			Point YV = YVector;
			circle.Vector = YV;
			if(Size != null)
			{
				if(!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
				{
					if(Size.IsCircleDuctType())
					{
						circle.Radius = Size.Value1 * 0.5;
					}
					else
					{
						circle.Radius = Size.Value2 * 0.5;
						if(Calc.IsNearZero(Size.Value2) || (!outSize))
						{
							circle.Radius = Size.Value1 * 0.5;
						}
					}
				}
				else
				{
					circle.Radius = System.Math.Max(Size.Value1, Size.Value2) * 0.5;
				}
			}
			return circle;
		}

		// ポートの円を求める
		public Circle GetCircle()
		{
			return GetCircle(true);
		}

		// 法線方向に対して対応するサイド部分のXYベクトルを出力
		public Point GetNearRectDuctVector(Point vector)
		{
			// Returns YVector for an empty direction, non-rectangular sizes, or a direction along
			// the axis. Otherwise it returns whichever face axis has the larger component, with
			// ties going to Normal.
			if (vector.IsEmpty())
			{
				return YVector;
			}
			if (!Size.IsRectDuctType() && !Size.IsRefrigerantPipeType())
			{
				return YVector;
			}
			if (vector.IsParallel(Vector))
			{
				return YVector;
			}
			if (System.Math.Abs(vector.ComponentsOfVector(YVector)) > System.Math.Abs(vector.ComponentsOfVector(Normal)))
			{
				return YVector;
			}
			return Normal;
		}
	
		#endregion
	
		#region 当たり判定等

		// サイドポイントが一致しているかどうか
		public bool IsEqualsSidePoint(ChainedItem item)
		{
			// Tries four faces in turn (±Normal, ±YVector). On each face the two side points are
			// compared after removing any offset along Vector, and a match within 0.02 on any face
			// is enough.
			Point P1;
			Point P2;
			Point T;
			Point LP;
			Point Vec;

			if (item == null)
			{
				return false;
			}

			P1 = GetSidePoint(1, Normal);
			P2 = item.GetSidePoint(1, Normal);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (T.IsNear(0.02))
			{
				return true;
			}

			P1 = GetSidePoint(2, Normal);
			P2 = item.GetSidePoint(2, Normal);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (T.IsNear(0.02))
			{
				return true;
			}

			P1 = GetSidePoint(1, YVector);
			P2 = item.GetSidePoint(1, YVector);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (T.IsNear(0.02))
			{
				return true;
			}

			P1 = GetSidePoint(2, YVector);
			P2 = item.GetSidePoint(2, YVector);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (T.IsNear(0.02))
			{
				return true;
			}

			return false;
		}

		// サイドポイントが一致しているかどうか
		public bool IsEqualsSidePointDuct(ChainedItem item)
		{
			// Same as IsEqualsSidePoint, but only the offset along the face's own axis must be
			// within 0.02, so sideways shifts along the face are ignored.
			Point P1;
			Point P2;
			Point T;
			Point LP;
			Point Vec;

			if (item == null)
			{
				return false;
			}

			P1 = GetSidePoint(1, Normal);
			P2 = item.GetSidePoint(1, Normal);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (Calc.IsNearZero(T.ComponentsOfVector(Normal), 0.02))
			{
				return true;
			}

			P1 = GetSidePoint(2, Normal);
			P2 = item.GetSidePoint(2, Normal);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (Calc.IsNearZero(T.ComponentsOfVector(Normal), 0.02))
			{
				return true;
			}

			P1 = GetSidePoint(1, YVector);
			P2 = item.GetSidePoint(1, YVector);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (Calc.IsNearZero(T.ComponentsOfVector(YVector), 0.02))
			{
				return true;
			}

			P1 = GetSidePoint(2, YVector);
			P2 = item.GetSidePoint(2, YVector);
			Vec = P1 + Vector;
			LP = Line.Project(P1, Vec, P2);
			T = P2 - LP;
			if (Calc.IsNearZero(T.ComponentsOfVector(YVector), 0.02))
			{
				return true;
			}

			return false;
		}

		// 矩形ダクトの裏表ポイント取得
		public void GetRectDuctSide(ChainedItem item, ref Point sidevector, ref double len)
		{
			// On input sidevector is the axis to test. On output it holds the chosen face
			// direction (±axis) and len the signed gap along it; both stay empty/zero for a null
			// item, for other size types, or when the centres already align within 0.02.
			Point basevector = sidevector;
			if (item == null)
			{
				sidevector = Point.Empty;
				len = 0;
				return;
			}
			sidevector = Point.Empty;
			len = 0;
			if (this.Size.IsRectDuctType() || item.Size.IsRectDuctType() ||
				this.Size.IsCircleDuctType() || item.Size.IsCircleDuctType() ||
				this.Size.IsRefrigerantPipeType() || item.Size.IsRefrigerantPipeType())
			{
				// 矩形面形状参照（同士ならば問題ないが、他形状とは結合してくる担当）
				Point position = Point;
				Point comppos = item.Point;
				Point position2 = position + basevector;
				comppos = Line.Project(position, position2, comppos);
				Point checkpos = position - comppos;
				if (checkpos.IsNear(0.02))                   // なんやかんや言って、重なりが結構な確立で居るので調整
				{
					return;
				}

				// 法線方向で相手の方向を確認（Xベクトルを台にして考えないと一致がとれない）
				position = GetSidePoint(basevector);
				comppos = item.GetSidePoint(basevector);
				position2 = position + basevector;
				comppos = Line.Project(position, position2, comppos);
				checkpos = position - comppos;
				if (checkpos.IsNear(0.02))                   // なんやかんや言って、重なりが結構な確立で居るので調整
				{
					sidevector = basevector;
					return;
				}

				// slen becomes negative when this side point lies farther out along basevector
				// than the other's; tlen follows the same rule for the opposite face, and the face
				// with the larger value is returned.
				double slen = checkpos.Length();
				checkpos = checkpos.UnitVector();
				if (checkpos.IsNear(basevector))
				{
					slen = -slen;
				}

				position = GetSidePoint(-basevector);
				comppos = item.GetSidePoint(-basevector);
				position2 = position + basevector;
				comppos = Line.Project(position, position2, comppos);
				checkpos = position - comppos;
				if (checkpos.IsNear(0.02))                   // なんやかんや言って、重なりが結構な確立で居るので調整
				{
					sidevector = -basevector;
					return;
				}
				double tlen = checkpos.Length();
				Point checkbase = -basevector;
				checkpos = checkpos.UnitVector();
				if (checkpos.IsNear(checkbase))
				{
					tlen = -tlen;
				}

				if (tlen > slen)
				{
					len = tlen;
					sidevector = -basevector;
				}
				else
				{
					len = slen;
					sidevector = basevector;
				}
			}
		}

		// 挿し込み種別を考慮した接続部品長
		public double GetLength()
		{
			// Male ports report a negative length; female and unnamed ports report it as is.
			if (InsertTypeName == "オス")
			{
				return -Length;
			}
			return Length;
		}

		// 挿し込み種別を反転した名称
		public string GetReviseInsertTypeName()
		{
			// Swaps male and female; any other value, including null, is returned unchanged.
			if (InsertTypeName == "オス")
			{
				return "メス";
			}
			if (InsertTypeName == "メス")
			{
				return "オス";
			}
			return InsertTypeName;
		}

		// 接続可能かどうか
		public bool canConnect(ChainedItem item)
		{
			// Three checks must all pass: connect types equal after stripping modifiers (an empty
			// name on either side matches anything), insert types male/female in either order or
			// both empty, and materials equal or either empty.
			if (String.IsNullOrEmpty(ConnectTypeName) || String.IsNullOrEmpty(item.ConnectTypeName) ||
				ConnectTypeNameWithoutModify == item.ConnectTypeNameWithoutModify)
			{
				if ((InsertTypeName == "メス" && item.InsertTypeName == "オス") ||
					(InsertTypeName == "オス" && item.InsertTypeName == "メス") ||
					(String.IsNullOrEmpty(InsertTypeName) && String.IsNullOrEmpty(item.InsertTypeName)))
				{
					if (String.IsNullOrEmpty(PipeTypeName) || String.IsNullOrEmpty(item.PipeTypeName) ||
						PipeTypeName == item.PipeTypeName)
					{
						return true;
					}
				}
			}
			return false;
		}

		// 伸縮管を含めて接続可能かどうか
		public bool canBothConnect(ChainedItem item)
		{
			// Differing connect types are allowed only through an expansion pipe: one side must be
			// a convex expansion type with a male insert, and both must belong to the same ductile
			// cast iron expansion family (T, GX or NS). The insert and material rules are then the
			// same as in canConnect.
			if (!String.IsNullOrEmpty(ConnectTypeName) && !String.IsNullOrEmpty(item.ConnectTypeName) &&
				ConnectTypeNameWithoutModify != item.ConnectTypeNameWithoutModify)
			{
				// 接続種別が異なる場合は伸縮管（凸）のオス側が必要
				bool convex = (Application.PartAttributeJudgeTable.IsExpansionPipeConvexConnectType(ConnectTypeName) && InsertTypeName == "オス") ||
							  (Application.PartAttributeJudgeTable.IsExpansionPipeConvexConnectType(item.ConnectTypeName) && item.InsertTypeName == "オス");
				if (!convex)
				{
					return false;
				}
				bool sameExpansion = false;
				if (Application.PartAttributeJudgeTable.IsDuctileCastIronPipeTExpansionType(ConnectTypeName) &&
					Application.PartAttributeJudgeTable.IsDuctileCastIronPipeTExpansionType(item.ConnectTypeName))
				{
					sameExpansion = true;
				}
				if (Application.PartAttributeJudgeTable.IsDuctileCastIronPipeGXExpansionType(ConnectTypeName) &&
					Application.PartAttributeJudgeTable.IsDuctileCastIronPipeGXExpansionType(item.ConnectTypeName))
				{
					sameExpansion = true;
				}
				if (Application.PartAttributeJudgeTable.IsDuctileCastIronPipeNSExpansionType(ConnectTypeName) &&
					Application.PartAttributeJudgeTable.IsDuctileCastIronPipeNSExpansionType(item.ConnectTypeName))
				{
					sameExpansion = true;
				}
				if (!sameExpansion)
				{
					return false;
				}
			}
			if ((InsertTypeName == "メス" && item.InsertTypeName == "オス") ||
				(InsertTypeName == "オス" && item.InsertTypeName == "メス") ||
				(String.IsNullOrEmpty(InsertTypeName) && String.IsNullOrEmpty(item.InsertTypeName)))
			{
				if (String.IsNullOrEmpty(PipeTypeName) || String.IsNullOrEmpty(item.PipeTypeName) ||
					PipeTypeName == item.PipeTypeName)
				{
					return true;
				}
			}
			return false;
		}

		// 溶接と内面溶接で接続可能かどうか
		public bool canWeldConnect(ChainedItem item)
		{
			// Pairs a weld with an inner weld in either order; the materials must match or one
			// must be empty.
			if ((IsInnerWeldConnectType() && item.IsWeldConnectType()) ||
				(IsWeldConnectType() && item.IsInnerWeldConnectType()))
			{
				if (String.IsNullOrEmpty(PipeTypeName) || String.IsNullOrEmpty(item.PipeTypeName) ||
					PipeTypeName == item.PipeTypeName)
				{
					return true;
				}
			}
			return false;
		}

		// 接続種別・挿し込み種別・材質の指定で接続可能かどうか
		public bool CanConnectSubset(string construction, string gender, string material)
		{
			// Compares against loose attributes. construction is stripped the same way as
			// ConnectTypeNameWithoutModify, and any two rectangular duct flanges count as the same
			// type. An empty connect name is not a wildcard here, but an empty gender or material
			// on either side is.
			string connectType = ConnectTypeNameWithoutModify;
			string compType = Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutPackingModify(construction);
			compType = Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutCanvasModify(compType);
			if (Application.PartAttributeJudgeTable.IsRectDuctFlangeConnectType(construction) && this.IsRectDuctFlangeConnectType())
			{
				connectType = "";
				compType = "";
			}
			if (connectType != compType)
			{
				return false;
			}
			if (!String.IsNullOrEmpty(InsertTypeName) && !String.IsNullOrEmpty(gender) &&
				!(InsertTypeName == "オス" && gender == "メス") &&
				!(InsertTypeName == "メス" && gender == "オス"))
			{
				return false;
			}
			if (PipeTypeName != material && !String.IsNullOrEmpty(PipeTypeName) && !String.IsNullOrEmpty(material))
			{
				return false;
			}
			return true;
		}

		// 接続種別からパッキンのK値名称を取得
		public static string GetPackingKiloName(string value)
		{
			// Removes the flange word and both packing markers; what remains is the rating name,
			// and the packing ID methods below replace an empty result with "10K".
			if (String.IsNullOrEmpty(value))
			{
				return value;
			}
			return value.Replace("フランジ", "").Replace("(パッキン不要)", "").Replace("(内パッキン)", "");
		}

		// 接続種別からパッキンのK値名称を取得
		public string GetPackingKiloName()
		{
			return GetPackingKiloName(ConnectTypeName);
		}

		// 接続種別の設定
		public void SetConnectType(string connectTypeName, string insertTypeName, string pipeTypeName)
		{
			ConnectTypeName = connectTypeName;
			InsertTypeName = insertTypeName;
			PipeTypeName = pipeTypeName;
		}

		// 接続種別の設定
		public void SetConnectType(ChainedItem item)
		{
			// Copies only the three names; size, geometry and lengths are untouched.
			ConnectTypeName = item.ConnectTypeName;
			InsertTypeName = item.InsertTypeName;
			PipeTypeName = item.PipeTypeName;
		}

		// 矩形ダクトの裏表ポイント設定
		public void SetRectDuctSide(ChainedItem item, Point checkvector ,Point sidevector, double len)
		{
			// Moves Point so this port lines up with item; offsets within 0.02 are ignored. When
			// both sides are unsupported size types or kinked against sidevector, Point moves onto
			// item's axis. Otherwise it shifts along checkvector (empty sidevector) or along
			// sidevector so the side faces sit len apart.
			if (item == null)
			{
				return;
			}
			Point comppos;
			Point position;
			Point checkpos;
			if ((!this.Size.IsRectDuctType() && !this.Size.IsCircleDuctType() && !this.Size.IsRefrigerantPipeType()) ||
				IsKink(sidevector))
			{
				if ((!item.Size.IsRectDuctType() && !item.Size.IsCircleDuctType() && !item.Size.IsRefrigerantPipeType()) ||
					item.IsKink(sidevector))
				{
					// 相手の管芯上に合わせる
					comppos = item.Point;
					position = Point;
					Point middle = comppos + item.Vector;
					comppos = Line.Project(comppos, middle, position);
					checkpos = comppos - position;
					if (checkpos.IsNear(0.02))                   // なんやかんや言って、重なりが結構な確立で居るので調整
					{
						return;
					}
					Point = Point + checkpos;
					return;
				}
			}
			// 矩形面形状参照（同士ならば問題ないが、他形状とは結合してくる担当）
			if (sidevector.IsEmpty())
			{
				comppos = item.Point;
				position = Point;
				Point middle = comppos + checkvector;
				position = Line.Project(comppos, middle, position);
			}
			else
			{
				Point spos = sidevector * len;
				comppos = item.GetSidePoint(sidevector) + spos;
				position = GetSidePoint(sidevector);
				Point position2 = comppos + sidevector;
				position = Line.Project(comppos, position2, position);
			}
			checkpos = comppos - position;
			if (checkpos.IsNear(0.02))                   // なんやかんや言って、重なりが結構な確立で居るので調整
			{
				return;
			}
			Point = Point + checkpos;
		}

		// 矩形ダクトの法線方向を相手パーツより近い方向で補正する
		public void SetRectDuctNormal(Point normal)
		{
			// Acts only when the given normal lies along YVector: Normal takes it and W/H are
			// swapped, so the physical section stays the same while the frame turns a quarter
			// turn. Otherwise nothing changes.
			if ((this.Size != null) && this.Size.IsRectDuctType())
			{
				Point YV = YVector;
				if (normal.IsParallel(YV))
				{
					Normal = normal;
					this.Size.SwapWHSize();
				}
			}
		}

		// 矩形ダクトの裏表を合わせて位置を補正する
		public void SetRectDuctSide(ChainedItem baseItem, ChainedItem checkbaseItem, ChainedItem checkItem)
		{
			// Measures and moves twice, first on checkbaseItem's YVector axis and then on its
			// Normal axis. The face and gap are measured between checkbaseItem and checkItem, and
			// this item is moved relative to baseItem.
			if (baseItem == null)
			{
				return;
			}
			if (checkbaseItem == null)
			{
				return;
			}
			if (checkItem == null)
			{
				return;
			}
			Point vec = checkbaseItem.YVector;
			double len = 0;
			checkbaseItem.GetRectDuctSide(checkItem, ref vec, ref len);
			SetRectDuctSide(baseItem, checkbaseItem.YVector, vec, len);
			vec = checkbaseItem.Normal;
			checkbaseItem.GetRectDuctSide(checkItem, ref vec, ref len);
			SetRectDuctSide(baseItem, checkbaseItem.Normal, vec, len);
		}

		// 矩形ダクトのサイズを入れ替える
		public Size SwapRectDuctSize()
		{
			// Returns a swapped copy for rectangular and refrigerant sizes; for other types the
			// item's own Size object is returned, so changes to the result affect this item.
			if (this.Size != null)
			{
				if(this.Size.IsRectDuctType() || this.Size.IsRefrigerantPipeType())
				{
					Size size = new Size();
					size.Copy(this.Size);
					size.SwapWHSize();
					return size;
				}
			}
			return this.Size;
		}

		// 矩形ダクトのサイズを入れ替える
		public void SwapRectDuctSize(Point normal, Point yVector)
		{
			// Swaps in place when the given frame is turned a quarter turn against this one.
			if (this.Size != null)
			{
				if (this.Size.IsRectDuctType() || this.Size.IsRefrigerantPipeType())
				{
					// 矩形ダクトのフランジは SIZE W と SIZE Hはベクトルが対象になるので補正を行う
					if (normal.IsParallel(this.YVector) ||
						yVector.IsParallel(this.Normal))
					{
						this.Size.SwapWHSize();
					}
				}
			}
		}

		// 近い矩形ダクトのサイズを判定して格納する
		public Size GetNearRectDuctSize(Point normal)
		{
			// This local Normal hides the field and holds the axis chosen by
			// GetNearRectDuctVector. The copy is swapped when that axis is YVector, so the size
			// along the given direction moves into the slot that normally lies along Normal.
			Point Normal = GetNearRectDuctVector(normal);
			Size size = new Size();
			size.Copy(this.Size);
			// 矩形ダクトのフランジは SIZE W と SIZE Hはベクトルが対象になるので補正を行う
			Point YV = this.YVector;
			if (Normal.IsParallel(YV))               // Normalは近い軸のベクトル
			{
				size.SwapWHSize();
			}
			return size;
		}

		// 法線ベクトル方向に対応する矩形ダクトのサイズを求める
		public double GetRectDuctSize(Point normal)
		{
			// Width along YVector and Height for any other direction; other size types give 0.
			if ((this.Size != null) && (this.Size.IsRectDuctType() || this.Size.IsRefrigerantPipeType()))
			{
				Point YV = this.YVector;
				if (YV.IsParallel(normal))
				{
					return this.Size.Width;
				}
				return this.Size.Height;
			}
			return 0;
		}

		// エルボフランジがオフセット時のサイズを入れ替える
		public Size GetKinkOffRectDuctSize(ChainedItem item)
		{
			// Clones this.Size, so this.Size must not be null; the clone is swapped when item is
			// rectangular and its frame is turned a quarter turn against this one.
			Size size = this.Size.Clone();

			if (item != null)
			{
				if (item.Size.IsRectDuctType())
				{
					Point YV = this.YVector;
					Point compYV = item.YVector;
					if (YV.IsParallel(item.Normal) || Normal.IsParallel(compYV))
					{
						size.SwapWHSize();
					}
				}
			}
			return size;
		}

		// ベクトルの変更
		public void SetVector(Point vector)
		{
			// Rectangular ducts keep the existing Normal when the new vector is parallel to the
			// old one. A vertical new vector rebuilds Normal from the old YVector when that was
			// horizontal. Any other vector takes CreateNormal's result.
			Size size = this.Size;
			if ((size != null) && size.IsRectDuctType())
			{
				Point Normal = this.Normal;
				Point compYVec = this.YVector;
				if (this.Vector.IsParallel(vector) == false)
				{
					this.Vector = vector;
					Point ZV = Point.ZVector;
					if (vector.IsParallel(ZV))
					{
						if (Calc.IsNearZero(compYVec.Z))
						{
							Point LU = Point.Cross(-vector, compYVec);
							Point normal = LU.UnitVector();
							this.Normal = normal;
						}
					}
					else
					{
						Point LU = PartsChainedItem.CreateNormal(vector);
						this.Normal = LU;
						// 消えそうなサイドを向いたら反転
						if (compYVec.IsParallel(this.Normal))
						{
							Point value = this.YVector;
							this.Normal = value;
						}
                        Point YV = this.YVector;
						if (Normal.IsParallel(YV))
						{
							Point value2 = this.YVector;
							this.Normal = value2;
						}
					}
				}
				else
				{
					this.Vector = vector;
				}
			}
			else
			{
				// Non-rectangular sizes always take the default normal for the new axis.
				this.Vector = vector;
				Point normal = PartsChainedItem.CreateNormal(vector);
				this.Normal = normal;
			}
		}

		// ベクトルから法線の作成
		public void CreateNormal()
		{
			// Replaces Normal with PartsChainedItem's default for the current Vector, dropping any
			// rectangular orientation.
			Point normal = PartsChainedItem.CreateNormal(Vector);
			Normal = normal;
		}

		#endregion
		#region クローン

		// クローン
		public ChainedItem Clone()
		{
			// Goes through Copy, so the clone gets its own Size object filled from this one.
			ChainedItem item = new ChainedItem();
			item.Copy(this);
			return item;
		}

		#endregion
		#region セーブ・ロード

		// ロード
		public void Read(DictionaryReader reader, string key)
		{
			// Keys are the prefix plus fixed suffixes and must match those used in Write; the size
			// is read under the nested prefix key + "Size.".
			reader.ReadInt16(key + "No", ref No);
			reader.ReadPoint(key + "P", ref Point);
			reader.ReadVector(key + "N", ref Normal);
			reader.ReadVector(key + "V", ref Vector);

			Size.Read(reader, key + "Size.");
	
			reader.ReadString(key + "CTN", ref ConnectTypeName);
			reader.ReadString(key + "ITN", ref InsertTypeName);
			reader.ReadString(key + "PTN", ref PipeTypeName);

			reader.ReadDouble(key + "ILen", ref InsertLength);
			reader.ReadDouble(key + "Len", ref Length);
			reader.ReadDouble(key + "SLen", ref SingleLength);
			reader.ReadBoolean(key + "End", ref ConnectEnd);
			reader.ReadString(key + "Purpose", ref PurposeName);
			reader.ReadEnum<FlowDirection>(key + "Flow", ref Flow);
			reader.ReadEnum<ConnectScope>(key + "Scope", ref Scope);
		}

		// セーブ
		public void Write(DictionaryWriter writer, string key)
		{
			// Writes the same keys in the same order that Read reads them.
			short no = No;
			writer.WriteInt16(key + "No", no);
			writer.WritePoint(key + "P", Point);
			writer.WriteVector(key + "N", Normal);
			writer.WriteVector(key + "V", Vector);

			Size.Write(writer, key + "Size.");

			string cname = ConnectTypeName;
			writer.WriteString(key + "CTN", cname);
			string iname = InsertTypeName;
			writer.WriteString(key + "ITN", iname);
			string pname = PipeTypeName;
			writer.WriteString(key + "PTN", pname);
			double iLen = InsertLength;
			writer.WriteDouble(key + "ILen", iLen);
			double len = Length;
			writer.WriteDouble(key + "Len", len);
			double slen = SingleLength;
			writer.WriteDouble(key + "SLen", slen);
			bool connectEnd = ConnectEnd;
			writer.WriteBoolean(key + "End", connectEnd);
			string purpose = PurposeName;
			writer.WriteString(key + "Purpose", purpose);
			FlowDirection flow = Flow;
			writer.WriteEnum<FlowDirection>(key + "Flow", flow);
			ConnectScope scope = Scope;
			writer.WriteEnum<ConnectScope>(key + "Scope", scope);
		}

		#endregion

		// 文字コード変換
		public override string ToString()
		{
			// The size line is included only when Size is present.
			if (Size != null)
			{
				return Size.ToString() +
						"\n Point = " + Point.ToString() + 
						"\n Vector = " + Vector.ToString() + 
						"\n Normal = " + Normal.ToString();
			}
			return "\n Point = " + Point.ToString() + 
					"\n Vector = " + Vector.ToString() + 
					"\n Normal = " + Normal.ToString();
		}

		#region セルからベントに変える事用の関数

		// セル方法を変える為のチェーンアイテム調整
		public void CellConvert(double diameter)
		{
			// Clears the three lengths and shifts Point so the side point below it along
			// UpwardNormal moves to where the point straight below it (along −Z) was; when
			// UpwardNormal is +Z the shift is zero.
			SingleLength = 0;
			InsertLength = 0;
			Length = 0;

			Point dTopPos = GetSidePoint(2, UpwardNormal);
			Point zAxis = Point.ZVector;
			Point dTransPosLamp = GetSidePoint(2, zAxis) - dTopPos;
			Point.op_AdditionAssignment(dTransPosLamp);
		}

		// セルの下部配管位置を取得
		public double GetCellBottomPipeHeight()
		{
			// Works on a converted copy. CellConvert zeroes Length, so CenterPoint equals the
			// shifted Point, and the result is its Z lowered by half the LU outside size along
			// UpwardNormal.
			ChainedItem newitem = new ChainedItem();
			newitem.Copy(this);
			newitem.CellConvert(0);
			Point nDirection = newitem.UpwardNormal;
			double radius = newitem.LUOutsideSize * 0.5;
			Point lengthOffset = nDirection * radius;
			return (newitem.CenterPoint - lengthOffset).Z;
		}

		// セルの上部配管位置を取得
		public double GetCellTopPipeHeight()
		{
			// Same as GetCellBottomPipeHeight but adds the half size, giving the top of the
			// section.
			ChainedItem newitem = new ChainedItem();
			newitem.Copy(this);
			newitem.CellConvert(0);
			Point nDirection = newitem.UpwardNormal;
			double radius = newitem.LUOutsideSize * 0.5;
			Point lengthOffset = nDirection * radius;
			return (newitem.CenterPoint + lengthOffset).Z;
		}

		#endregion
		#region 矩形ダクトポイント

		// 矩形ダクト外形の左上を求める
		public Point GetRectDuctLeftTopPoint()
		{
			// Left/right follow −/+YVector and top/bottom +/−Normal, with Value1 as width and
			// Value2 as height and no swap correction. Example: Point at the origin, YVector
			// (0,1,0), Normal (0,0,1), 400×200 gives (0,−200,100).
			Point sVec = YVector * (Size.Value1 * 0.5);
			Point nVec = Normal * (Size.Value2 * 0.5);
			Point l = Point + nVec - sVec;
			return l;
		}

		// 矩形ダクト外形の右上を求める
		public Point GetRectDuctRightTopPoint()
		{
			Point sVec = YVector * (Size.Value1 * 0.5);
			Point nVec = Normal * (Size.Value2 * 0.5);
			Point l = Point + nVec + sVec;
			return l;
		}

		// 矩形ダクト外形の左下を求める
		public Point GetRectDuctLeftBottomPoint()
		{
			Point sVec = YVector * (Size.Value1 * 0.5);
			Point nVec = Normal * (Size.Value2 * 0.5);
			Point l = Point - nVec - sVec;
			return l;
		}

		// 矩形ダクト外形の右下を求める
		public Point GetRectDuctRightBottomPoint()
		{
			Point sVec = YVector * (Size.Value1 * 0.5);
			Point nVec = Normal * (Size.Value2 * 0.5);
			Point l = Point - nVec + sVec;
			return l;
		}

		// ダンボールダクト外形の左上を求める
		public Point GetCardboardRectDuctLeftTopPoint()
		{
			// Cardboard corners use the outside sizes WOutside/HOutside instead of Value1/Value2.
			Point sVec = YVector * (Size.WOutside * 0.5);
			Point nVec = Normal * (Size.HOutside * 0.5);
			Point l = Point + nVec - sVec;
			return l;
		}

		// ダンボールダクト外形の右上を求める
		public Point GetCardboardRectDuctRightTopPoint()
		{
			Point sVec = YVector * (Size.WOutside * 0.5);
			Point nVec = Normal * (Size.HOutside * 0.5);
			Point l = Point + nVec + sVec;
			return l;
		}

		// ダンボールダクト外形の左下を求める
		public Point GetCardboardRectDuctLeftBottomPoint()
		{
			Point sVec = YVector * (Size.WOutside * 0.5);
			Point nVec = Normal * (Size.HOutside * 0.5);
			Point l = Point - nVec - sVec;
			return l;
		}

		// ダンボールダクト外形の右下を求める
		public Point GetCardboardRectDuctRightBottomPoint()
		{
			Point sVec = YVector * (Size.WOutside * 0.5);
			Point nVec = Normal * (Size.HOutside * 0.5);
			Point l = Point - nVec + sVec;
			return l;
		}
		
		// 矩形ダクト外形上ラインを求める
		public Line GetRectDuctTopLine()
		{
			// The four edge lines run around the rectangle: top right→left, left top→bottom,
			// bottom left→right, right bottom→top.
			Line line = new Line(GetRectDuctRightTopPoint(), GetRectDuctLeftTopPoint());
			return line;
		}

		// 矩形ダクト外形下ラインを求める
		public Line GetRectDuctBottomLine()
		{
			Line line = new Line(GetRectDuctLeftBottomPoint(), GetRectDuctRightBottomPoint());
			return line;
		}

		// 矩形ダクト外形左ラインを求める
		public Line GetRectDuctLeftLine()
		{
			Line line = new Line(GetRectDuctLeftTopPoint(), GetRectDuctLeftBottomPoint());
			return line;
		}

		// 矩形ダクト外形右ラインを求める
		public Line GetRectDuctRightLine()
		{
			Line line = new Line(GetRectDuctRightBottomPoint(), GetRectDuctRightTopPoint());
			return line;
		}

		// ダンボールダクト外形上ラインを求める
		public Line GetCardboardRectDuctTopLine()
		{
			// Cardboard edges follow the same direction around the rectangle, built on the outside
			// corners.
			Line line = new Line(GetCardboardRectDuctRightTopPoint(), GetCardboardRectDuctLeftTopPoint());
			return line;
		}

		// ダンボールダクト外形下ラインを求める
		public Line GetCardboardRectDuctBottomLine()
		{
			Line line = new Line(GetCardboardRectDuctLeftBottomPoint(), GetCardboardRectDuctRightBottomPoint());
			return line;
		}

		// ダンボールダクト外形左ラインを求める
		public Line GetCardboardRectDuctLeftLine()
		{
			Line line = new Line(GetCardboardRectDuctLeftTopPoint(), GetCardboardRectDuctLeftBottomPoint());
			return line;
		}

		// ダンボールダクト外形右ラインを求める
		public Line GetCardboardRectDuctRightLine()
		{
			Line line = new Line(GetCardboardRectDuctRightBottomPoint(), GetCardboardRectDuctRightTopPoint());
			return line;
		}

		#endregion

		#region 隠し対策

		// ２次元ダクト平面図用の隠し位置の取得
		public Point GetHideMarkPoint(Point viewNormal, Point markPoint, double busductSideCoverWidth, bool rev)
		{
			// Shifts a hidden-line mark along Vector to allow for a sloped duct seen in plan. Only
			// rectangular ducts (Value1, Value2) and refrigerant pipes (Width, Height) qualify; w
			// holds the width and angle holds the height value. The view must be perpendicular to
			// YVector or Normal and neither aligned with nor perpendicular to Vector.
			double angle;
			double w;
			if (Size == null) return markPoint;
			if (Size.IsRectDuctType())
			{
				w = Size.Value1;
				angle = Size.Value2;
			}
			else if (Size.IsRefrigerantPipeType())
			{
				w = Size.Width;
				angle = Size.Height;
			}
			else return markPoint;
            Point YV = YVector;
            if (viewNormal.IsVertical(YV))
			{
				if(!viewNormal.IsVertical(this.Vector) &&
					!viewNormal.IsParallel(this.Vector))               // 垂直方向は対象外（平面図対象のベクトルがあるかどうか）
				{
					// yang is the absolute tilt between the view and Normal. The shift is
					// tan(yang) × half the height, with its sign set by which way Vector faces the
					// view. Example: 30°, height 200, s > 0, no cover gives 57.7, negated, so the
					// mark moves 57.7 forward along Vector.
					double yang = viewNormal.Angle(Normal);
					yang = Angle.ReviseHalf(yang);
					yang = System.Math.Abs(yang);
					double s = viewNormal.ComponentsOfVector(this.Vector);
					// rev flips the sign when the height exceeds the width; the cover width is
					// dropped when the height is below the width.
					if(rev && angle > w && s > 0)
					{
						s = -s;
					}
					if(busductSideCoverWidth > 0 && angle < w)
					{
						busductSideCoverWidth = 0;
					}
					// A refrigerant pipe whose width dominates is left unchanged; otherwise its
					// height is reduced by 0.9 × MinOutsideSize before the shift.
					if (Size.IsRefrigerantPipeType())
					{
						if(angle < w)
						{
							return markPoint;
						}
						angle -= Size.MinOutsideSize * 0.45 * 2;		// 偏心径の対策
					}
					double ldata;
					if (s > 0)
					{
						ldata = System.Math.Tan(Angle.ToRadian(yang)) * (angle * 0.5 - busductSideCoverWidth);
						if(busductSideCoverWidth == 0)
						{
							ldata = -ldata;
						}
					}
					else
					{
						ldata = System.Math.Tan(Angle.ToRadian(yang)) * (angle * 0.5);
					}
					Point sdata = Vector * ldata;
					Point mdata = markPoint - sdata;
					return mdata;
				}
				return markPoint;
			}
			else if (viewNormal.IsVertical(Normal))
			{
				// Same calculation mirrored for a view perpendicular to Normal, using YVector for
				// the tilt and the width in place of the height.
				if (!viewNormal.IsVertical(this.Vector) &&
					!viewNormal.IsParallel(this.Vector))               // 垂直方向は対象外（平面図対象のベクトルがあるかどうか）
				{
					double xang = viewNormal.Angle(this.YVector);
					xang = Angle.ReviseHalf(xang);
					xang = System.Math.Abs(xang);
					double c = viewNormal.ComponentsOfVector(this.Vector);
					if (rev && w > angle && c > 0)
					{
						c = -c;
					}
					if (busductSideCoverWidth > 0 && w < angle)
					{
						busductSideCoverWidth = 0;
					}
					if (Size.IsRefrigerantPipeType())
					{
						if (w < angle)
						{
							return markPoint;
						}
						w -= Size.MinOutsideSize * 0.45 * 2;		// 偏心径の対策
					}
					double ldata;
					if (c > 0)
					{
						ldata = System.Math.Tan(Angle.ToRadian(xang)) * (w * 0.5 - busductSideCoverWidth);
						if (busductSideCoverWidth == 0)
						{
							ldata = -ldata;
						}
					}
					else
					{
						ldata = System.Math.Tan(Angle.ToRadian(xang)) * (w * 0.5);
					}
					Point sdata = Vector * ldata;
					Point mdata = markPoint - sdata;
					return mdata;
				}
				return markPoint;
			}
			return markPoint;
		}

		// 隠し位置の取得
		public Point GetHideMarkPoint(Point viewNormal, Point markPoint)
		{
			return GetHideMarkPoint(viewNormal, markPoint, 0, false);
		}

		// 隠しマークを表示できるかどうか
		public bool canDispHideMark(Point viewNormal)
		{
			// Non-rectangular sizes can always show the mark; rectangular ducts only when the view
			// is perpendicular to Vector, YVector or Normal.
			Size size = this.Size;
			if ((size != null) && size.IsRectDuctType())
			{
				if (viewNormal.IsVertical(this.Vector))
				{
					return true;
				}
				else if (viewNormal.IsVertical(this.YVector))
				{
					return true;
				}
				else if (viewNormal.IsVertical(this.Normal))
				{
					return true;
				}
				return false;
			}
			return true;
		}

		#endregion

		// 破線部の始点、終点を求める
		public bool GetSideCrossPoint(ChainedItem item, ref Point point, ref Line line)
		{
			// Only for two non-parallel rectangular ducts. ypoint, perpendicular to both axes,
			// must lie along a face axis of each item. This item's other face axis, turned toward
			// item's Vector, gives point. line.S and line.E are where the line through point along
			// Vector meets item's two side lines.
			if (item == null)
			{
				return false;
			}
			Size size = this.Size;
			if ((size != null) && (item.Size != null))
			{
				if (size.IsRectDuctType() && item.Size.IsRectDuctType())
				{
					if (this.Vector.IsParallel(item.Vector))
					{
						return false;
					}
					Point comp = Point.Cross(item.Vector, Vector);
					Point ypoint = comp.UnitVector();
					Point basepoint = this.YVector;
					if (YVector.IsParallel(ypoint))
					{
						basepoint = this.Normal;
					}
					else if (!this.Normal.IsParallel(ypoint))
					{
						return false;
					}
					Point compYvec = item.YVector;
					if (item.YVector.IsParallel(ypoint))
					{
						compYvec = item.Normal;
					}
					else if (!item.Normal.IsParallel(ypoint))
					{
						return false;
					}
					if (basepoint.ComponentsOfVector(item.Vector) < 0)
					{
						basepoint = -basepoint;
					}
					point = GetSidePoint(basepoint);
					Point compsppoint = item.GetSidePoint(compYvec);
					Point compeppoint = item.GetSidePoint(-compYvec);
					Line tmpline = new Line();
					comp = compsppoint + item.Vector;
					Point wpos = point + Vector;
					if (!Line.GetCrossPoint(point, wpos, compsppoint, comp, ref tmpline))
					{
						return false;
					}
					line.S = tmpline.S;
					comp = compeppoint + item.Vector;
					wpos = point + Vector;
					if (!Line.GetCrossPoint(point, wpos, compeppoint, comp, ref tmpline))
					{
						return false;
					}
					line.E = tmpline.S;
					return true;
				}
			}
			return false;
		}

		// 分岐箇所が垂直の矩形ダクトのポートとの部分が切り取られているかを判定する
		public bool IsSideCrossPointOver(ChainedItem item)
		{
			// Defaults to true, including when GetSideCrossPoint fails; it becomes false when
			// either crossing point is not behind point along Vector (component ≥ 0).
			bool isOver = true;
			Point cenPoint = Point.Empty;
			Line line = new Line();
			if (GetSideCrossPoint(item, ref cenPoint, ref line))
			{
				Point result = line.S - cenPoint;
				if(result.ComponentsOfVector(Vector) >= 0)
				{
					isOver = false;
				}
				else
				{
					result = line.E - cenPoint;
					if(result.ComponentsOfVector(Vector) >= 0)
					{
						isOver = false;
					}
				}
			}
			return isOver;
		}

		// チェーンアイテムの平面図が重なっているかどうかを返す
		public bool IsOverChainedItem(ChainedItem baseItem)
		{
			// Projects this rectangle's width span onto baseItem's width line; s and e are the
			// offsets of its two ends from that line's ends. A positive product means both ends
			// are displaced the same way, so the spans are offset rather than one containing the
			// other; an end matching within tolerance gives 0 and so false.
			bool isOpposite = false;
			Rectangle rectangle = baseItem.GetRectangle(false);
			Rectangle rectangle2 = this.GetRectangle(false);
			Line line = new Line();
			rectangle.Vector.IsParallel(rectangle2.Vector, ref isOpposite);
			Point tmp = rectangle.Vector * rectangle.Width * 0.5;
			Point point = rectangle.Center - tmp;
			tmp = rectangle.Vector * rectangle.Width * 0.5;
			Point point2 = rectangle.Center + tmp;
			Line line2 = new Line(point2, point);
			line = line2;
			if (isOpposite)
			{
				rectangle2.Vector.op_MultiplicationAssignment(-1);
			}
			tmp = rectangle2.Vector * (rectangle2.Width * 0.5);
			Point point3 = rectangle2.Center + tmp;
			Point sPoint = line.Project(point3);
			tmp = rectangle2.Vector * (rectangle2.Width * 0.5);
			Point point4 = rectangle2.Center - tmp;
			Point ePoint = line.Project(point4);
			double s = 0;
			double e = 0;
			if (!sPoint.IsNear(line.S))
			{
				Point data = sPoint - line.S;
				s = line.Vector.ComponentsOfVector(data);
			}
			if (!ePoint.IsNear(line.E))
			{
				Point data = ePoint - line.E;
				e = line.Vector.ComponentsOfVector(data);
			}
			return (0 < (s * e));
		}

		// スパイラルダクトの挿し込み長さ設定
		public void SetSpiralInsertLength()
		{
			// Only the spiral duct category is changed: the insert type becomes male and the
			// insert length follows the diameter, below 150 → 60, below 325 → 80, otherwise 100;
			// e.g. 300 gives 80.
			if (Size != null && Size.IsSpiralDuctCategory())
			{
				this.InsertTypeName = "オス";	// オスのみの為
				if (Size.Value1 < 150)
				{
					InsertLength = 60;
				}
				else if (Size.Value1 < 325)
				{
					InsertLength = 80;
				}
				else
				{
					InsertLength = 100;
				}
			}
		}

		// 展開フラグのセット
		public void SetExtendFlag()
		{
			// Overwrites any existing purpose name.
			PurposeName = "Extend";
		}

		// 展開フラグの判断
		public bool IsExtend(bool designSymbol)
		{
			// Also counts as expanded when designSymbol is set and No is negative.
			if (IsExtend())
			{
				return true;
			}
			if ((No < 0) && designSymbol)
			{
				return true;
			}
			return false;
		}
		public bool IsExtend()
		{
			return (PurposeName == "Extend");		// 展開フラグ
		}

		// ジョイントで用いる平行の確認
		public bool IsParallel_JunctionItem(Point vector, double maxTilt, bool isJunction, bool revAngleCheck)
		{
			// First tests the scope-adjusted axis (PlaneVector indexer) for strict parallelism. In
			// junction mode, an axis that is parallel in XY is also accepted when its angle to
			// vector is within maxTilt + 0.001, or near 180 when revAngleCheck is set; e.g.
			// maxTilt 2 and an angle of 1.5 give true.
			bool angleFlag = false;
			Point tmpPoint = this[vector];
			angleFlag = tmpPoint.IsParallel(vector);
			if(isJunction == true)
			{
				if(angleFlag == true)	return true;
				// XY平面上で平行な場合は許容傾きまで平行とみなす
				if(tmpPoint.IsParallelXY(vector) == true)
				{
					double wangle = tmpPoint.Angle(vector);
					double dev = maxTilt + 0.001;
					if(Calc.IsNearZero(wangle, dev) == true)
					{
						angleFlag = true;
					}
					else if(revAngleCheck == true)
					{
						if(Calc.IsNearValue(wangle, 180, dev) == true)
						{
							angleFlag = true;
						}
					}
				}
			}
			return angleFlag;
		}

		// ジョイントで用いる平行の確認
		public bool IsParallel_JunctionItem(Point vector, double maxTilt, bool isJunction)
		{
			return IsParallel_JunctionItem(vector, maxTilt, isJunction, true);
		}

		// ジョイントで用いる平行の確認
		public bool IsParallel_JunctionItem(Point vector, double maxTilt)
		{
			return IsParallel_JunctionItem(vector, maxTilt, true, true);
		}

		// YVectorの向き合わせの回転行列を取得
		public Matrix GetAgreementMatrixYVector(ChainedItem item)
		{
			// Expresses item's YVector in this item's plane frame (Vector, YVector), reads its XY
			// angle, and returns the rotation about Vector by minus that angle.
			Point YV = this.YVector;
			Matrix PlaneMat = Matrix.ToPlane(Vector, YV);
			Point compYV = item.YVector;
			YV = compYV * PlaneMat;
			double rangle = YV.AngleXY();
			Matrix RotMat = Matrix.RotationV(Vector, -rangle);
			return RotMat;
		}

		// パッキン付きのフランジに値いする部品番号を取得
		public PartsID GetPackingPartsID(SpotPartsTreeLanguage language, string strSize)
		{
			// Checks the special flanges in a fixed order (pure water, union, CF), each with an
			// empty rating name and its own flag. Other flanges pass the name from
			// GetPackingKiloName, or "10K" when nothing remains.
			if (this.IsFlangePureWaterConnectType())					// 純水用は別扱い
			{
				return PartsID.GetPackingPartsID(language, "", false, true, false, false, strSize);
			}
			if (this.IsFlangeUnionConnectType())					// ユニオン用フランジも
			{
				return PartsID.GetPackingPartsID(language, "", false, false, true, false, strSize);
			}
			if (this.IsFlangeCFConnectType())						// CFだけ違う
			{
				return PartsID.GetPackingPartsID(language, "", false, false, false, true, strSize);
			}
			string connecttype = GetPackingKiloName(this.ConnectTypeName);
			if (String.IsNullOrEmpty(connecttype))						// 空なら10K
			{
				connecttype = "10K";
			}
			return PartsID.GetPackingPartsID(language, connecttype, false, false, false, false, strSize);
		}

		// パッキン付きのフランジに値いする部品番号を取得
		public PartsID GetPackingPartsID(SpotPartsTreeLanguage language)
		{
			// Value1 is formatted with double.ToString under the current culture to form the size
			// string.
			double value = this.Size.Value1;
			return this.GetPackingPartsID(language, value.ToString());
		}

		// パッキン付きの内パッキンに値いする部品番号を取得
		public PartsID GetInnerPackingPartsID(SpotPartsTreeLanguage language, string strSize)
		{
			// Follows GetPackingPartsID, with the inner-packing flag set for the pure water, union
			// and rated flange calls.
			if (this.IsFlangePureWaterConnectType())					// 純水用は別扱い
			{
				return PartsID.GetPackingPartsID(language, "", true, true, false, false, strSize);
			}
			if (this.IsFlangeUnionConnectType())					// ユニオン用フランジも
			{
				return PartsID.GetPackingPartsID(language, "", true, false, true, false, strSize);
			}
			if (this.IsFlangeCFConnectType())						// CFだけ違う
			{
				return PartsID.GetPackingPartsID(language, "", false, false, false, true, strSize);
			}
			string connecttype = GetPackingKiloName(this.ConnectTypeName);
			if (String.IsNullOrEmpty(connecttype))			// 空なら10K
			{
				connecttype = "10K";
			}
			return PartsID.GetPackingPartsID(language, connecttype, true, false, false, false, strSize);
		}

		// パッキン付きの内パッキンに値いする部品番号を取得
		public PartsID GetInnerPackingPartsID(SpotPartsTreeLanguage language)
		{
			double value = this.Size.Value1;
			return this.GetInnerPackingPartsID(language, value.ToString());
		}

		// パッキン付きのフランジに値いする部品番号を取得
		public PartsID GetPackingFolderPartsID(SpotPartsTreeLanguage language)
		{
			// Same selection order and "10K" default as GetPackingPartsID, for the folder-level ID
			// without a size.
			if (this.IsFlangePureWaterConnectType())		// 純水用は別扱い
			{
				return PartsID.GetPackingFolderPartsID(language, "", false, true, false, false);
			}
			if (this.IsFlangeUnionConnectType())			// ユニオン用フランジも
			{
				return PartsID.GetPackingFolderPartsID(language, "", false, false, true, false);
			}
			if (this.IsFlangeCFConnectType())				// CFだけ違う
			{
				return PartsID.GetPackingFolderPartsID(language, "", false, false, false, true);
			}
			string connecttype = GetPackingKiloName(this.ConnectTypeName);
			if (String.IsNullOrEmpty(connecttype))						// 空なら10K
			{
				connecttype = "10K";
			}
			return PartsID.GetPackingFolderPartsID(language, connecttype, false, false, false, false);
		}

		// パッキン付き内パッキンのフランジに値いする部品番号を取得
		public PartsID GetInnerPackingFolderPartsID(SpotPartsTreeLanguage language)
		{
			// Folder-level counterpart of GetInnerPackingPartsID, with the inner flag set in every
			// branch.
			if (this.IsFlangePureWaterConnectType())		// 純水用は別扱い
			{
				return PartsID.GetPackingFolderPartsID(language, "", true, true, false, false);
			}
			if (this.IsFlangeUnionConnectType())			// ユニオン用フランジも
			{
				return PartsID.GetPackingFolderPartsID(language, "", true, false, true, false);
			}
			if (this.IsFlangeCFConnectType())				// CFだけ違う
			{
				return PartsID.GetPackingFolderPartsID(language, "", true, false, false, true);
			}
			string connecttype = GetPackingKiloName(this.ConnectTypeName);
			if (String.IsNullOrEmpty(connecttype))						// 空なら10K
			{
				connecttype = "10K";
			}
			return PartsID.GetPackingFolderPartsID(language, connecttype, true, false, false, false);
		}

		// 矩形金属ダクトを矩形ダンボールに変更する
		public void RectMetalDuctToRectCardboardDuct()
		{
			// A metal duct changes both category and connect type; a cardboard duct has only a
			// non-empty connect type normalised; other categories and an empty connect type are
			// left alone.
			if (this.Size.IsRectMetalDuctCategory())
			{
				this.Size.Category = "矩形ダンボールダクト系";
				this.ConnectTypeName = "ダンボールダクト(矩形)";
			}
			else if (this.Size.IsRectCardboardDuctCategory() && !String.IsNullOrEmpty(this.ConnectTypeName))
			{
				this.ConnectTypeName = "ダンボールダクト(矩形)";
			}
		}

		// 矩形ダンボールダクトを矩形金属ダクトに変更する
		public void RectCardboardDuctToRectMetalDuct()
		{
			// Reverse of the cardboard change; a metal duct keeps a rectangular duct flange
			// connect type and an empty name.
			if (this.Size.IsRectCardboardDuctCategory())
			{
				this.Size.Category = "矩形ダクト系";
				this.ConnectTypeName = "クリップ";
			}
			else if (this.Size.IsRectMetalDuctCategory() && 
						!String.IsNullOrEmpty(this.ConnectTypeName) &&
						!this.IsRectDuctFlangeConnectType())
			{
				this.ConnectTypeName = "クリップ";
			}
		}

		// 矩形ダンボールダクト用コネクトタイプにする
		public void SetRectCardboardDuctConnectTypeName()
		{
			this.ConnectTypeName = "ダンボールダクト(矩形)";
		}

		// 矩形標準ダクト用コネクトタイプにする
		public void SetRectMetalDuctConnectTypeName()
		{
			this.ConnectTypeName = "クリップ";
		}

		// 面増しに於ける逆面を返す
		public static short GetOtherSidePortNo(string shapeType, short portNo)
		{
			// Only the first character of shapeType matters: S, B, T and Z swap ports 1 and 2, and
			// X also swaps 3 and 4. Any other port, an unknown first character or an empty string
			// gives 0; e.g. a shape starting with T and port 3 gives 0.
			if (String.IsNullOrEmpty(shapeType))
			{
				return 0;
			}
			switch (shapeType[0])
			{
				case 'S':
				case 'B':
					{
						if (portNo == 1)
						{
							return 2;
						}
						if (portNo == 2)
						{
							return 1;
						}
						break;
					}
				case 'T':
				case 'Z':
					{
						if (portNo == 1)
						{
							return 2;
						}
						if (portNo == 2)
						{
							return 1;
						}
						break;
					}
				case 'X':
					{
						if (portNo == 1)
						{
							return 2;
						}
						if (portNo == 2)
						{
							return 1;
						}
						if (portNo == 3)
						{
							return 4;
						}
						if (portNo == 4)
						{
							return 3;
						}
						break;
					}
				default:
					{
						break;
					}
			}
			return 0;
		}

		// 逆転ルートを探索する為の上流主管ポイントの判定
		public bool IsInversionRoute(ChainedItem routeEdgeItem)
		{
			// True when routeEdgeItem lies ahead of this port along Vector, i.e. the direction
			// from the edge to this point has a negative component on Vector. Coincident points or
			// a null item give false.
			if (routeEdgeItem != null)
			{
				Point comparePoint = this.Point - routeEdgeItem.Point;

				// ポートと接続先の座標が同一であれば何もしない
				if (comparePoint.IsNear())
				{
					return false;
				}
				Point vecter = comparePoint.UnitVector();
				if (vecter.ComponentsOfVector(Vector) < 0)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		// ダクトパッキン強制常時表示モード　true = 強制  false = 判定によりパッキン表示を決定
		public static bool ForceNeedlessPacking = false;
	}
}
