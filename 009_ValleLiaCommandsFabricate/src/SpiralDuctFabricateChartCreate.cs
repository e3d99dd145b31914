/*
 * Builds the spiral-duct fabrication chart and writes it as CSV lines. The block's Initialize
 * collects the route items of its numbering blocks. With the unit-number option it makes one chart
 * item per route, each with a consecutive part number. Without the option it makes a single item
 * for the first route, carrying the total count. Each chart item reads the duct entity's material,
 * size, lengths, thickness and individual numbering, then fills the parent and branch joint
 * attributes from the neighbouring items. The block's SaveToCsv then writes one line per item in a
 * fixed column order, followed by the requested extra properties.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;
using Math = ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// スパイラルダクト加工一覧作成オプションクラス
	/// </summary>
	public class SpiralDuctFabricateChartCreateOption : ChartCreateOption
	{
		/// <summary>
		/// 通し番号を使用するか
		/// </summary>
		public bool IsUseUnitNumber;

		/// <summary>
		/// (初期設定値の取得等で使用) オプション情報を複製設定する
		/// </summary>
		/// <param name="option">複製元</param>
		public override void Copy(ChartCreateOption option)
		{
			// Shared fields are copied by the base first. IsUseUnitNumber is copied only when the
			// source is the same option type; otherwise it keeps its current value.
			base.Copy(option);

			SpiralDuctFabricateChartCreateOption fabricateOption = option as SpiralDuctFabricateChartCreateOption;
			if (fabricateOption != null)
			{
				this.IsUseUnitNumber = fabricateOption.IsUseUnitNumber;
			}
		}
	}

	/// <summary>
	/// スパイラルダクト加工一覧作成情報クラス
	/// </summary>
	public class SpiralDuctFabricateChartCreateItem : ChartCreateItem
	{
		/// <summary>
		/// 採番対象
		/// </summary>
		private int partNumber;

		/// <summary>
		/// 流れ方向を逆向きにする指定か
		/// </summary>
		private bool isReverseFlowDirection;

		/// <summary>
		/// フレキ管かどうか
		/// </summary>
		private bool isFlexiblePipe;

		/// <summary>
		/// スパイラルダクトの材料名
		/// </summary>
		private string spiralDuctMaterialName;

		/// <summary>
		/// スパイラルダクトのサイズ
		/// </summary>
		private double spiralDuctSize;

		/// <summary>
		/// スパイラルダクトの長さの実線長(芯は除く)
		/// </summary>
		private double spiralDuctLengthRealLines;

		/// <summary>
		/// スパイラルダクトの長さの通芯長(芯同士。実線長+差し込み長がフレキ管)
		/// </summary>
		private double spiralDuctLengthCenterLines;

		/// <summary>
		/// 本数
		/// </summary>
		private int count;

		/// <summary>
		/// スパイラルダクトの短縮名
		/// </summary>
		private string spiralDuctAbbreviation;

		/// <summary>
		/// スパイラルダクトの板厚
		/// </summary>
		private double spiralDuctThickness;

		/// <summary>
		/// 親継手の名称
		/// </summary>
		private string parentJointName;

		/// <summary>
		/// 親継手の角度
		/// </summary>
		private double parentJointAngle;

		/// <summary>
		/// 親継手の板厚
		/// </summary>
		private double parentJointThickness;

		/// <summary>
		/// 枝継手の名称
		/// </summary>
		private string branchJointName;

		/// <summary>
		/// 枝継手の角度
		/// </summary>
		private double branchJointAngle;

		/// <summary>
		/// 枝継手の板厚
		/// </summary>
		private double branchJointThickness;

		/// <summary>
		/// 個別名称
		/// </summary>
		private string individualName;

		/// <summary>
		/// 個別採番
		/// </summary>
		private int individualNumber;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public SpiralDuctFabricateChartCreateItem(ChartCreateBlock parentChartCreateBlock) :
			base(parentChartCreateBlock)
		{
		}

		/// <summary>
		/// 採番対象を取得設定
		/// </summary>
		public int PartNumber
		{
			// Set by the block when unit numbering is on, starting at 1. Otherwise it stays 0, and
			// 0 is what SaveToCsv writes if called with isUseUnitNumber anyway.
			get
			{
				return this.partNumber;
			}
			set
			{
				this.partNumber = value;
			}
		}

		/// <summary>
		/// フレキ管かどうか
		/// </summary>
		public bool IsFlexiblePipe
		{
			// Set in Initialize when the route item is a NumberingFlexSpiralDuctRouteItem. For
			// such pipes, SaveToCsv leaves both angle cells empty.
			get
			{
				return this.isFlexiblePipe;
			}
		}

		/// <summary>
		/// スパイラルダクトの材料名を取得する
		/// </summary>
		public string SpiralDuctMaterialName
		{
			get
			{
				return this.spiralDuctMaterialName;
			}
		}

		/// <summary>
		/// スパイラルダクトのサイズを取得する
		/// </summary>
		public double SpiralDuctSize
		{
			get
			{
				return this.spiralDuctSize;
			}
		}

		/// <summary>
		/// スパイラルダクトの長さの実線長を取得する
		/// </summary>
		public double SpiralDuctLengthRealLines
		{
			get
			{
				return this.spiralDuctLengthRealLines;
			}
		}

		/// <summary>
		/// スパイラルダクトの長さの通芯長を取得する
		/// </summary>
		public double SpiralDuctLengthCenterLines
		{
			// Filled from the BendLengthCenterLines parameter if present, otherwise from
			// LengthCenterLines.
			get
			{
				return this.spiralDuctLengthCenterLines;
			}
		}

		/// <summary>
		/// 本数の取得設定
		/// </summary>
		public int Count
		{
			// The block sets this to 1 per item under unit numbering, or to the number of routes
			// in the block otherwise.
			get
			{
				return this.count;
			}
			set
			{
				this.count = value;
			}
		}

		/// <summary>
		/// スパイラルダクトの短縮名を取得する
		/// </summary>
		public string SpiralDuctAbbreviation
		{
			get
			{
				return this.spiralDuctAbbreviation;
			}
		}

		/// <summary>
		/// スパイラルダクトの板厚を取得する
		/// </summary>
		public double SpiralDuctThickness
		{
			get
			{
				return this.spiralDuctThickness;
			}
		}

		/// <summary>
		/// 親継手の名称を取得する
		/// </summary>
		public string PreviousJointName
		{
			// The Previous* properties expose the parent-joint fields, and the Next* properties
			// expose the branch-joint fields.
			get
			{
				return this.parentJointName;
			}
		}

		/// <summary>
		/// 親継手の角度を取得する
		/// </summary>
		public double PreviousJointAngle
		{
			get
			{
				return this.parentJointAngle;
			}
		}

		/// <summary>
		/// 親継手の板厚を取得する
		/// </summary>
		public double PreviousJointThickness
		{
			get
			{
				return this.parentJointThickness;
			}
		}
		
		/// <summary>
		/// 枝継手の名称を取得する
		/// </summary>
		public string NextJointName
		{
			get
			{
				return this.branchJointName;
			}
		}

		/// <summary>
		/// 枝継手の角度を取得する
		/// </summary>
		public double NextJointAngle
		{
			get
			{
				return this.branchJointAngle;
			}
		}

		/// <summary>
		/// 枝継手の板厚を取得する
		/// </summary>
		public double NextJointThickness
		{
			get
			{
				return this.branchJointThickness;
			}
		}

		/// <summary>
		/// 個別名称を取得する
		/// </summary>
		public string IndividualName
		{
			get
			{
				return this.individualName;
			}
		}

		/// <summary>
		/// 個別採番を取得する
		/// </summary>
		public int IndividualNumber
		{
			get
			{
				return this.individualNumber;
			}
		}

		/// <summary>
		/// Derives a short joint mark for one port of a fitting. It returns an empty string when
		/// the entity has no container node. Valves are classified first by their 加工タイプ property.
		/// Next come the fixed follow case, reducers, then the nipple, plug, L-45 shape, short
		/// coupler and union checks. Finally the first character of the shape type is used. The
		/// first matching check decides the result.
		/// </summary>
		public static string GetJointMarkKey(FacilityEntity facilityEntity, Int16 portNo)
		{
			ContainerNode containerNode = facilityEntity.GetContainerNode();
			if (containerNode == null)
			{
				return "";
			}
			string shapeType;
			//バルブかどうか
			if (typeof(Valve).IsInstanceOfType(facilityEntity))
			{
				// For the two named valve types, port 2 gets its own mark. Any other valve returns
				// the same mark for every port.
				string partsType = facilityEntity.GetPropertyValue("加工タイプ");
				if (partsType == "Yスト")
				{
					if (portNo == 2)
					{
						return "YS2";
					}
					else
					{
						return "YS";
					}
				}
				else if (partsType == "逆止め弁")
				{
					if (portNo == 2)
					{
						return "CV2";
					}
					else
					{
						return "CV";
					}
				}
				else
				{
					return "V";
				}
			}

			shapeType = containerNode.Movement.ShapeType;
			if (shapeType == "S")
			{
				// A plain S shape whose movement can follow returns at once. Otherwise the S shape
				// falls through to the reducer test below.
				if (containerNode.Movement.CanFollow())
				{
					//変向装置が固定された自在レジューサ
					return "F";
				}
			}
			//レジューサかどうか
			if (shapeType.StartsWith("S"))
			{
				// The entity counts as a reducer only when chained items 1 and 2 both exist and
				// their first size values differ. For example, sizes 200 and 150 give a reducer
				// mark, while 200 and 200 fall through to the later checks.
				if (facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(2) != null)
				{
					double bigSize = facilityEntity.get_ChainedItem(1).Size.Value1;
					double smallSize = facilityEntity.get_ChainedItem(2).Size.Value1;
					if (bigSize != smallSize)
					{
						//異径
						if (portNo == 2)
						{
							return "RS2";
						}
						else
						{
							return "RS";
						}
					}
				}
			}

			//ニップル
			if (facilityEntity.IsNipple())
			{
				return "Ni";
			}

			//プラグ
			if (facilityEntity.IsPlug())
			{
				return "P";
			}

			//45°エルボ
			if (shapeType == "L-45")
			{
				return "L45";
			}

			//ショートカプラ
			if (facilityEntity.IsZMS())
			{
				return "ZMS";
			}

			//ユニオン
			if (facilityEntity.IsUnion())
			{
				return "U";
			}

			//Tジョイント
			string name = shapeType.Substring(0, 1);
			if (name == "T")
			{
				if (portNo >= 3)
				{
					return "T2";
				}
				else
				{
					return "T";
				}
			}

			return name;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="database">対象のデータベース</param>
		/// <param name="numberingItems">実際に採番されているスパイラルダクト採番情報リスト</param>
		/// <param name="propertyKeys">追加するプロパティの属性名一覧</param>
		/// <param name="entityTreeNodes">採番ツリー</param>
		public override bool Initialize(
			Database database,
			List<NumberingItem> numberingItems,
			IList<string> propertyKeys,
			EntityTreeNodes entityTreeNodes)
		{
			// Base initialization has to succeed before any duct data is read.
			if (!base.Initialize(database, numberingItems, propertyKeys, entityTreeNodes))
			{
				return false;
			}

			// Only the first list entry is read; the block below always passes a one-element list.
			// A first entry that is not a spiral-duct item fails initialization.
			NumberingSpiralDuctItem numberingSpiralDuctItem = numberingItems[0] as NumberingSpiralDuctItem;
			if (numberingSpiralDuctItem == null)
			{
				return false;
			}
			// The route interface supplies the parent and branch connection infos used for the
			// size and for both joint sides.
			INumberingRoute iNumberingRoute = numberingSpiralDuctItem as INumberingRoute;
			if (iNumberingRoute == null)
			{
				return false;
			}

			EntityKey spiralDuctEntityKey = numberingSpiralDuctItem.ItemKey;
			//管の情報
			FacilityEntity spiralDuctEntity = database.FindEntity(spiralDuctEntityKey) as FacilityEntity;
			if (spiralDuctEntity == null)
			{
				return false;
			}

			// The duct entity needs a parts subset with at least one pipe. The subset is then
			// passed on to the joint initializers.
			PartsSubSet partsSubSetEntity = spiralDuctEntity.GetPartsSubSet();
			if (partsSubSetEntity == null)
			{
				return false;
			}
			if (partsSubSetEntity.Pipes.Count == 0)
			{
				return false;
			}

			// The duct entity must implement IFabricateNumbering, or initialization fails.
			IFabricateNumbering fabricateNumbering = spiralDuctEntity as IFabricateNumbering;
			if (fabricateNumbering == null)
			{
				return false;
			}

			//流れ方向を逆向きにする指定か
			this.isReverseFlowDirection = spiralDuctEntity.IsReverseFlowDirection();

			//フレキ管かどうか
			this.isFlexiblePipe = typeof(NumberingFlexSpiralDuctRouteItem).IsInstanceOfType(numberingSpiralDuctItem);

			//材料名
			spiralDuctEntity.GetPartsData("材料名", ref this.spiralDuctMaterialName);
			//サイズ
			this.spiralDuctSize = iNumberingRoute.ParentConnectInfo.ConnectSize.Value1;

			// Only route-base items supply a real-line length. Other duct items report 0 in the
			// chart.
			if (typeof(NumberingSpiralDuctRouteBaseItem).IsInstanceOfType(numberingSpiralDuctItem))
			{
				this.spiralDuctLengthRealLines = ((NumberingSpiralDuctRouteBaseItem)numberingSpiralDuctItem).LengthRealLines;
			}
			else
			{
				this.spiralDuctLengthRealLines = 0;
			}
			string parameterValue = null;
			// BendLengthCenterLines takes precedence. If neither parameter exists, the center
			// length keeps its current value, which is 0 on a new item.
			if (spiralDuctEntity.GetParameter("BendLengthCenterLines", ref parameterValue))
			{
				this.spiralDuctLengthCenterLines = StringConvert.ToDouble(parameterValue);
			}
			else if (spiralDuctEntity.GetParameter("LengthCenterLines", ref parameterValue))
			{
				this.spiralDuctLengthCenterLines = StringConvert.ToDouble(parameterValue);
			}
			//短縮名
			this.spiralDuctAbbreviation = numberingSpiralDuctItem.Abbreviation;
			//板厚
			if (typeof(NumberingSpiralDuctRouteItem).IsInstanceOfType(numberingSpiralDuctItem))
			{
				// Only NumberingSpiralDuctRouteItem supplies a thickness. Every other duct item
				// gets 0.0.
				NumberingSpiralDuctRouteItem numberingSpiralDuctRouteItem = (NumberingSpiralDuctRouteItem)numberingSpiralDuctItem;
				this.spiralDuctThickness = numberingSpiralDuctRouteItem.Thickness;
			}
			else
			{
				this.spiralDuctThickness = 0.0;
			}

			//個別名称
			this.individualName = numberingSpiralDuctItem.IndividualName;
			//個別採番
			this.individualNumber = numberingSpiralDuctItem.IndividualNumber;

			//親側継手の属性情報を初期化する
			this.Initialize_ParentJointAttributes(
				database,
				numberingSpiralDuctItem,
				iNumberingRoute,
				spiralDuctEntity,
				partsSubSetEntity);
			//枝側継手の属性情報を初期化する
			this.Initialize_BranchJointAttributes(
				database,
				numberingSpiralDuctItem,
				iNumberingRoute,
				spiralDuctEntity,
				partsSubSetEntity);

			// Both joint initializers return true on every path, so success depends only on the
			// checks above.
			return true;
		}

		/// <summary>
		/// Fills the parent joint's name, angle and thickness from whatever the route's parent
		/// connection points at. If no duct numbering item can be made for it, it is treated as an
		/// end, and the FacilityEntity's FormatedSize parameter and duct thickness are used
		/// instead. If that entity is missing too, the fields keep their values. The parent angle
		/// is set to 0.0 in both cases.
		/// </summary>
		public bool Initialize_ParentJointAttributes(
			Database database,
			NumberingSpiralDuctItem mainNumberingSpiralDuctItem,
			INumberingRoute iNumberingRoute,
			FacilityEntity spiralDuctEntity,
			PartsSubSet partsSubSetEntity)
		{
			EntityKey jointEntityKey;
			FacilityEntity jointEntity;
			NumberingSpiralDuctItem numberingSpiralDuctJointItem;

			//親側継手
			//親継手の採番要素
			jointEntityKey = iNumberingRoute.ParentConnectInfo.NextEntityKey;
			numberingSpiralDuctJointItem =
				NumberingUtility.CreateNumberingItem(database, jointEntityKey) as NumberingSpiralDuctItem;
			if (numberingSpiralDuctJointItem == null)
			{
				//末端の場合
				jointEntityKey = iNumberingRoute.ParentConnectInfo.NextEntityKey;
				jointEntity = database.FindEntity(jointEntityKey) as FacilityEntity;
				if (jointEntity != null)
				{
					this.parentJointName = jointEntity.GetParameter("FormatedSize");
					this.parentJointAngle = 0.0;
					this.parentJointThickness = jointEntity.GetDuctThickness();
				}
			}
			else
			{
				List<NumberingSpiralDuctItem> numberingSpiralDuctJointItems =
					new List<NumberingSpiralDuctItem>();
				numberingSpiralDuctJointItems.Add(mainNumberingSpiralDuctItem);

				NumberingSpiralDuctItem jointNumberingSpiralDuctItem = numberingSpiralDuctJointItem;
				// The list holds only the main item. A neighbour that is not a joint item is
				// therefore replaced by the main duct item itself, so a duct-to-duct connection
				// reports this duct's own name and thickness.
				if (!typeof(NumberingSpiralDuctJointBaseItem).IsInstanceOfType(numberingSpiralDuctJointItem))
				{
					//継手でない場合は、スパイラルダクト要素の最後の要素で置き換える
					jointNumberingSpiralDuctItem = numberingSpiralDuctJointItems[numberingSpiralDuctJointItems.Count - 1];
					numberingSpiralDuctJointItems.RemoveAt(numberingSpiralDuctJointItems.Count - 1);
				}

				this.parentJointName = jointNumberingSpiralDuctItem.Name;
				this.parentJointAngle = 0.0;
				this.parentJointThickness = jointNumberingSpiralDuctItem.Thickness;
			}

			return true;
		}

		/// <summary>
		/// Mirrors the parent-side logic through BranchConnectInfo, with one difference in the
		/// angle. When the neighbour yields a numbering item, the branch angle comes from
		/// GetBranchJointAngle using both connection infos. At an end the angle is 0.0.
		/// </summary>
		public bool Initialize_BranchJointAttributes(
			Database database,
			NumberingSpiralDuctItem mainNumberingSpiralDuctItem,
			INumberingRoute iNumberingRoute,
			FacilityEntity spiralDuctEntity,
			PartsSubSet partsSubSetEntity)
		{
			EntityKey jointEntityKey;
			FacilityEntity jointEntity;
			NumberingSpiralDuctItem numberingSpiralDuctJointItem;

			//枝側継手
			//枝継手の採番要素
			jointEntityKey = iNumberingRoute.BranchConnectInfo.NextEntityKey;
			numberingSpiralDuctJointItem =
				NumberingUtility.CreateNumberingItem(database, jointEntityKey) as NumberingSpiralDuctItem;
			if (numberingSpiralDuctJointItem == null)
			{
				//末端の場合
				jointEntityKey = iNumberingRoute.BranchConnectInfo.NextEntityKey;
				jointEntity = database.FindEntity(jointEntityKey) as FacilityEntity;
				if (jointEntity != null)
				{
					this.branchJointName = jointEntity.GetParameter("FormatedSize");
					this.branchJointAngle = 0.0;
					this.branchJointThickness = jointEntity.GetDuctThickness();
				}
			}
			else
			{
				List<NumberingSpiralDuctItem> numberingSpiralDuctJointItems =
					new List<NumberingSpiralDuctItem>();
				numberingSpiralDuctJointItems.Add(mainNumberingSpiralDuctItem);

				NumberingSpiralDuctItem jointNumberingSpiralDuctItem = numberingSpiralDuctJointItem;
				if (!typeof(NumberingSpiralDuctJointBaseItem).IsInstanceOfType(numberingSpiralDuctJointItem))
				{
					//継手でない場合は、スパイラルダクト要素の最後の要素で置き換える
					jointNumberingSpiralDuctItem = numberingSpiralDuctJointItems[numberingSpiralDuctJointItems.Count - 1];
					numberingSpiralDuctJointItems.RemoveAt(numberingSpiralDuctJointItems.Count - 1);
				}

				this.branchJointName = jointNumberingSpiralDuctItem.Name;
				this.branchJointAngle = NumberingItem.GetBranchJointAngle(database, iNumberingRoute.ParentConnectInfo, iNumberingRoute.BranchConnectInfo);
				this.branchJointThickness = jointNumberingSpiralDuctItem.Thickness;
			}

			return true;
		}
		/// <summary>
		/// CSVを出力する
		/// </summary>
		/// <param name="doc">CSVドキュメント</param>
		/// <param name="propertyKeys">追加するプロパティの属性名一覧</param>
		/// <param name="isUseUnitNumber">通し番号を使用するか</param>
		public void SaveToCsv(CSVDocument doc, IList<string> propertyKeys, bool isUseUnitNumber)
		{
			// Column order is block name and number, or name-and-number plus part number under
			// unit numbering. Then come material, size, rounded center length, rounded real length
			// and duct thickness. Next are parent name, angle and thickness, then branch name,
			// angle and thickness, then count, and finally one column per property key.
			List<string> strings = new List<string>();

			string propertyValue = null;

			// Both settings default to 0 when absent. The center and real lengths are rounded with
			// the same digits and round type.
			int digits = Settings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);
			int roundType = Settings.GetInt32("Fabricate.SpiralDuct.Length.RoundType", 0);

			if (isUseUnitNumber)
			{
				strings.Add(this.ParentChartCreateBlock.BlockKey.NameAndNumber);
				strings.Add(this.partNumber.ToString());
			}
			else
			{
				strings.Add(this.ParentChartCreateBlock.BlockKey.Name);
				strings.Add(this.ParentChartCreateBlock.BlockKey.Number.ToString());
			}
			strings.Add(this.spiralDuctMaterialName);
			strings.Add(this.spiralDuctSize.ToString());
			double centerLength = this.spiralDuctLengthCenterLines;
			centerLength = ChartCreateItem.RoundLength(centerLength, digits, roundType);
			strings.Add(centerLength.ToString());
			double realLength = this.spiralDuctLengthRealLines;
			realLength = ChartCreateItem.RoundLength(realLength, digits, roundType);
			strings.Add(realLength.ToString());
			strings.Add(this.spiralDuctThickness.ToString());
			strings.Add(this.parentJointName);
			// Flexible pipes get empty angle cells instead of dropped ones, so every line keeps
			// the same column positions.
			if (this.isFlexiblePipe)
			{
				strings.Add(string.Empty);
			}
			else
			{
				strings.Add(this.parentJointAngle.ToString());
			}
			strings.Add(this.parentJointThickness.ToString());
			strings.Add(this.branchJointName);
			if (this.isFlexiblePipe)
			{
				strings.Add(string.Empty);
			}
			else
			{
				strings.Add(this.branchJointAngle.ToString());
			}
			strings.Add(this.branchJointThickness.ToString());
			strings.Add(this.count.ToString());

			//web表追加属性
			foreach (string key in propertyKeys)
			{
				// A property that cannot be found still adds an empty cell, so the extra columns
				// stay aligned with propertyKeys.
				propertyValue = null;
				if (this.TryGetPropertyValue(key, ref propertyValue))
				{
					strings.Add(propertyValue);
				}
				else
				{
					strings.Add("");
				}
			}

			doc.AddLine(strings);
		}
	}

	/// <summary>
	/// スパイラルダクト加工一覧作成の採番ブロッククラス
	/// </summary>
	public class SpiralDuctFabricateChartCreateBlock : ChartCreateBlock
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public SpiralDuctFabricateChartCreateBlock(
			NumberingKey numberingKey) :
			base(numberingKey)
		{
		}

		/// <summary>
		/// スパイラルダクト加工一覧作成情報クラスのインスタンスを生成する
		/// </summary>
		/// <returns>スパイラルダクト加工一覧作成情報クラスのインスタンス</returns>
		public override ChartCreateItem NewChartCreateItem()
		{
			return new SpiralDuctFabricateChartCreateItem(this);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="database">対象のデータベース</param>
		/// <param name="numberingKeys">採番ブロックキーとなる採番装置リスト</param>
		/// <param name="numberingBlocks">採番ブロックの一連の採番ブロックリスト</param>
		/// <param name="propertyKeys">追加するプロパティの属性名一覧</param>
		/// <param name="entityTreeNodes">採番ツリー</param>
		/// <param name="option">オプション情報</param>
		public override bool Initialize(
			Database database,
			List<NumberingKey> numberingKeys,
			List<NumberingBlock> numberingBlocks,
			IList<string> propertyKeys,
			EntityTreeNodes entityTreeNodes,
			ChartCreateOption option)
		{
			if (!base.Initialize(database, numberingKeys, numberingBlocks, propertyKeys, entityTreeNodes, option))
			{
				return false;
			}

			// Routes from all blocks are gathered in block order, each block's items in sorted
			// order. Items that are not INumberingRoute, such as joints, are skipped.
			List<NumberingItem> numberingItems = new List<NumberingItem>();
			foreach (NumberingBlock numberingBlock in numberingBlocks)
			{
				foreach (NumberingItem numberingItem in numberingBlock.GetSortedNumberingItems())
				{
					if (!typeof(INumberingRoute).IsInstanceOfType(numberingItem))
					{
						continue;
					}
					numberingItems.Add(numberingItem);
				}
			}
			// A block without any route item produces no chart rows and fails.
			if (numberingItems.Count == 0)
			{
				return false;
			}


			SpiralDuctFabricateChartCreateOption fabricateOption = option as SpiralDuctFabricateChartCreateOption;
			//通し番号を使用するか
			if (fabricateOption != null && fabricateOption.IsUseUnitNumber)
			{
				SpiralDuctFabricateChartCreateItem chartCreateItem;
				// partNumber advances only when an item initializes successfully, so the numbers
				// stay consecutive. For example, routes A, B, C with B failing get 1 and 2, and
				// the failure does not fail the block.
				int partNumber = 1;
				foreach (NumberingItem numberingItem in numberingItems)
				{
					List<NumberingItem> numberingItems1 = new List<NumberingItem>();
					numberingItems1.Add(numberingItem);

					chartCreateItem = (SpiralDuctFabricateChartCreateItem)this.NewChartCreateItem();
					chartCreateItem.PartNumber = partNumber;
					chartCreateItem.Count = numberingItems1.Count;
					if (chartCreateItem.Initialize(database, numberingItems1, propertyKeys, entityTreeNodes))
					{
						this.chartCreateItems.Add(chartCreateItem);
						partNumber++;
					}
				}
			}
			else
			{
				// Without unit numbering, only the first route is initialized, and its Count is
				// the total route count. For example, five routes give one line with count 5. Here
				// a failed initialization fails the whole block.
				List<NumberingItem> numberingItems1 = new List<NumberingItem>();
				numberingItems1.Add(numberingItems[0]);

				SpiralDuctFabricateChartCreateItem chartCreateItem = (SpiralDuctFabricateChartCreateItem)this.NewChartCreateItem();
				chartCreateItem.Count = numberingItems.Count;
				if (!chartCreateItem.Initialize(database, numberingItems1, propertyKeys, entityTreeNodes))
				{
					return false;
				}
				this.chartCreateItems.Add(chartCreateItem);
			}
			return true;
		}

		/// <summary>
		/// CSVを出力する
		/// </summary>
		/// <param name="doc">CSVドキュメント</param>
		/// <param name="propertyKeys">追加するプロパティの属性名一覧</param>
		/// <param name="isUseUnitNumber">通し番号を使用するか</param>
		public void SaveToCsv(
			CSVDocument doc,
			IList<string> propertyKeys,
			bool isUseUnitNumber)
		{
			// Iterates the block's chart items and skips any that are not spiral-duct items,
			// writing one CSV line per remaining item.
			foreach (ChartCreateItem chartCreateItem in this)
			{
				SpiralDuctFabricateChartCreateItem spiralDuctFabricateChartCreateItem = chartCreateItem as SpiralDuctFabricateChartCreateItem;
				if (spiralDuctFabricateChartCreateItem == null)
				{
					continue;
				}

				spiralDuctFabricateChartCreateItem.SaveToCsv(
					doc,
					propertyKeys,
					isUseUnitNumber);
			}
		}
	}
}
