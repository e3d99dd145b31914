/*
 * Works out, for a facility entity, which properties can be edited, how its pen width and pattern
 * are resolved, and the aggregate classification and value strings that reports read. It also
 * builds chained-item and neighbour GUID lists from the container node graph, and keeps the
 * per-viewport hide and insulation-display lists. Every setter that changes stored state calls
 * Backup() before the write and skips it when the value is unchanged. Aggregate getters read a
 * named property first and fall back to an "Aggregate"-prefixed key or to parts data.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility;

/// <summary>
/// 設備モジュールの共通基底クラスです。
/// </summary>
public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange,
	IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove,
	IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
{
	/// <summary>
	/// 座標配管親盤プロパティを設定可能か判定します。
	/// </summary>
	public virtual bool EnablePropertyElParentBoard
	{
		get
		{
			// Electric wire symbols and electric boxes are always allowed. Any other entity is
			// allowed only if it is a machine aggregate whose group key is not one of the excluded
			// accessory keys below.
			if (!IsElectricWireSymbol() && !IsElBox())
			{
				if (IsMachineAggregate())
				{
					switch (AggregateGroupKey)
					{
					case "Mount":
						return false;
					case "CollectingPipe":
						return false;
					case "Header":
						return false;
					case "MachineFoundation":
						return false;
					case "Support":
						return false;
					case "HangerBolt":
						return false;
					case "RefrigerantPipeRack":
						return false;
					case "PipeCover":
						return false;
					case "PipeTrap":
						return false;
					case MaintenanceSpaceLinkageName:
						return false;
					}
					// A machine aggregate with any other key, including an empty one, is allowed.
					return true;
				}
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// 座標配管親盤（表計算出力用）プロパティを設定可能か判定します。
	/// </summary>
	public bool EnablePropertyElBoardManagementTable
	{
		get
		{
			if (!IsMachineAggregate())
			{
				// Outside machine aggregates, only electric wire symbols qualify.
				return IsElectricWireSymbol();
			}
			return true;
		}
	}

	/// <summary>
	/// 配線管名（表計算出力用）プロパティを設定可能か判定します。
	/// </summary>
	public bool EnablePropertyCableName
	{
		get
		{
			if (!IsElPipe())
			{
				return IsElRack();
			}
			return true;
		}
	}

	/// <summary>
	/// 電気型番関連プロパティを設定可能か判定します。
	/// </summary>
	public virtual bool EnabledPropertyElectricAttribute => EnablePropertyElBoardManagementTable;

	/// <summary>
	/// 単／複プロパティを設定可能か判定します。
	/// </summary>
	public virtual bool EnablePropertyDesignDoubleSingle
	{
		get
		{
			// Only electric entities that are not electric pipes are restricted, and among those
			// only cable pipes are allowed.
			if (IsElectric() && !IsElPipe())
			{
				return IsElCablePipe();
			}
			return true;
		}
	}

	/// <summary>
	/// 差込プロパティを設定可能か判定します。
	/// </summary>
	public bool EnablePropertyChained
	{
		get
		{
			// A SingleLine qualifies only through its paired double route, whatever its own
			// ChainedItems hold.
			SingleLine singleLine = this as SingleLine;
			if (singleLine != null)
			{
				return singleLine.GetDoubleRoute() != null;
			}
			if (ChainedItems != null && ChainedItems.Count > 0)
			{
				// The check uses exact type equality, so subclasses of Machine or UserPart fall
				// through to the pipe or duct test.
				if (GetType() != typeof(Machine) && GetType() != typeof(UserPart))
				{
					if (!IsPipe())
					{
						return IsDuct();
					}
					return true;
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 指定した階を考慮するか判定します。
	/// </summary>
	public override bool CheckFloorRange
	{
		get
		{
			// True only when shaft handling is enabled and the entity is itself a shaft.
			if (EnabledShaft)
			{
				return IsShaft;
			}
			return false;
		}
	}

	/// <summary>
	/// 線の色（0=Layerに従う）を取得／設定します。
	/// </summary>
	public override short PenColor
	{
		get
		{
			return penColor;
		}
		set
		{
			// The equality check keeps a no-op assignment from calling Backup().
			if (penColor != value)
			{
				Backup();
				penColor = value;
			}
		}
	}

	/// <summary>
	/// 線の太さ（0=Layerに従う）を取得／設定します。
	/// </summary>
	public override short PenWidth
	{
		get
		{
			return penWidth;
		}
		set
		{
			if (penWidth != value)
			{
				Backup();
				penWidth = value;
			}
		}
	}

	/// <summary>
	/// 線の種別（0=Layerに従う）を取得／設定します。
	/// </summary>
	public override short PenPattern
	{
		get
		{
			return penPattern;
		}
		set
		{
			if (penPattern != value)
			{
				Backup();
				penPattern = value;
			}
		}
	}

	/// <summary>
	/// CGの色（0=Layerに従う）を取得／設定します。
	/// </summary>
	public override uint CGColor
	{
		get
		{
			return cgColor;
		}
		set
		{
			if (cgColor != value)
			{
				Backup();
				cgColor = value;
			}
		}
	}

	/// <summary>
	/// 自身及びレイヤ情報より線の太さを取得します。
	/// </summary>
	public override short EntityPenWidth
	{
		get
		{
			short resolvedWidth;
			// In single mode the chain is own single width, then layer single width, then layer
			// width, with zero meaning "not set" at each step. For example SinglePenWidth 0,
			// LayerSinglePenWidth 0 and LayerPenWidth 3 resolve to 3. Outside single mode only
			// PenWidth and LayerPenWidth are consulted.
			if (IsSingle(CurrentViewportID))
			{
				resolvedWidth = SinglePenWidth;
				if (resolvedWidth == 0)
				{
					resolvedWidth = LayerSinglePenWidth;
					if (resolvedWidth == 0)
					{
						resolvedWidth = LayerPenWidth;
					}
				}
			}
			else
			{
				resolvedWidth = PenWidth;
				if (resolvedWidth == 0)
				{
					resolvedWidth = LayerPenWidth;
				}
			}
			return resolvedWidth;
		}
	}

	/// <summary>
	/// 自身及びレイヤ情報より線の種別を取得します
	/// </summary>
	public override short EntityPenPattern
	{
		get
		{
			short resolvedPattern;
			// Same three-step fallback as EntityPenWidth, applied to patterns.
			if (IsSingle(CurrentViewportID))
			{
				resolvedPattern = SinglePenPattern;
				if (resolvedPattern == 0)
				{
					resolvedPattern = LayerSinglePenPattern;
					if (resolvedPattern == 0)
					{
						resolvedPattern = LayerPenPattern;
					}
				}
			}
			else
			{
				resolvedPattern = PenPattern;
				if (resolvedPattern == 0)
				{
					resolvedPattern = LayerPenPattern;
				}
			}
			return resolvedPattern;
		}
	}

	/// <summary>
	/// Returns the message for the source that EntityPenWidth takes its value from, following the
	/// same zero checks in the same order.
	/// </summary>
	public override string PrintDesignMsgOfEntityPenWidth
	{
		get
		{
			// If both single values are zero in single mode, control drops to the layer-width
			// message, matching the last fallback of EntityPenWidth.
			if (IsSingle(CurrentViewportID))
			{
				if (SinglePenWidth != 0)
				{
					return PrintDesignMsgOfOverrideSinglePenWidth;
				}
				if (LayerSinglePenWidth != 0)
				{
					return PrintDesignMsgOfLayerSinglePenWidth;
				}
			}
			else if (PenWidth != 0)
			{
				return PrintDesignMsgOfOverridePenWidth;
			}
			return PrintDesignMsgOfLayerPenWidth;
		}
	}

	/// <summary>
	/// Mirrors PrintDesignMsgOfEntityPenWidth for patterns, so the message names the source that
	/// EntityPenPattern uses.
	/// </summary>
	public override string PrintDesignMsgOfEntityPenPattern
	{
		get
		{
			if (IsSingle(CurrentViewportID))
			{
				if (SinglePenPattern != 0)
				{
					return PrintDesignMsgOfOverrideSinglePenPattern;
				}
				if (LayerSinglePenPattern != 0)
				{
					return PrintDesignMsgOfLayerSinglePenPattern;
				}
			}
			else if (PenPattern != 0)
			{
				return PrintDesignMsgOfOverridePenPattern;
			}
			return PrintDesignMsgOfLayerPenPattern;
		}
	}

	/// <summary>
	/// 単体モードの線種と太さは常に Layer から取得する場合の判定です。
	/// </summary>
	public override bool UseSingleByLayer => IsSymbol;

	/// <summary>
	/// 名称を EXCEL 等のビューワーから変更する場合のバックアップメソッドです。
	/// </summary>
	public virtual string AppellationBackup
	{
		get
		{
			// Entities that are not unit charts always report an empty backup name.
			if (!IsUnitChart())
			{
				return "";
			}
			// A stored OriginAppellation wins, and the property value is read only when it is null
			// or empty.
			if (!string.IsNullOrEmpty(OriginAppellation))
			{
				return OriginAppellation;
			}
			return GetPropertyValue("AppellationBackup");
		}
		set
		{
			OriginAppellation = value;
		}
	}

	/// <summary>
	/// 単体モードの表示位置オフセットの初期値です。
	/// </summary>
	public virtual Point DefaultSingleOffset
	{
		get
		{
			// The base implementation has no offset and ignores writes; derived types that support
			// single-mode offsets override these members.
			return Point.Empty;
		}
		set
		{
		}
	}

	public virtual Point get_SingleOffset(uint viewportID)
	{
		return Point.Empty;
	}

	public virtual void set_SingleOffset(uint viewportID, Point value)
	{
	}

	public virtual bool get_IsDefaultSingleOffset(uint viewportID)
	{
		return false;
	}

	/// <summary>
	/// 単体モードの表示位置が現在対象としているビューポートの初期値であり、かつ、Architecture かどうか。
	/// </summary>
	public virtual bool IsDefaultSingleOffsetSimplePaperScale
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	/// <summary>
	/// 単体モードの縮尺初期値です。
	/// </summary>
	public virtual double SingleBaseScale => 1.0;

	/// <summary>
	/// 名称を取得します。
	/// </summary>
	public override string Appellation
	{
		get
		{
			if (IsDesignSymbol())
			{
				return DesignSymbolName;
			}
			return base.Appellation;
		}
	}

	public override int SearchPointRank => 2;

	/// <summary>
	/// チェックモード設定で設定するかどうか。
	/// </summary>
	public virtual bool EnableSetCheckModeColor => true;

	/// <summary>
	/// 板厚t1.6：在庫品同等項目に変更，プロパティの値を取得／設定します。
	/// </summary>
	public bool T16
	{
		get
		{
			if (IsUseT16())
			{
				// The property is read only when IsUseT16() holds. A missing or empty value gives
				// false.
				string value = null;
				if (TryGetPropertyValue("板厚t1.6", ref value) && !string.IsNullOrEmpty(value))
				{
					return StringConvert.ToBoolean(value);
				}
			}
			return false;
		}
		set
		{
			if (IsUseT16())
			{
				// Writes are dropped silently when IsUseT16() is false.
				SetPropertyValue("板厚t1.6", value.ToString());
			}
		}
	}

	/// <summary>
	/// 単位重さを取得します。
	/// </summary>
	public virtual double UnitWeight => 0.0;

	/// <summary>
	/// 属性一時間類プレビューの単体フラグで使用。
	/// </summary>
	protected virtual bool EnablePropertySingleScaleEntity
	{
		get
		{
			// Machines always qualify. Junctions, found by shape type "J" or by the "動作タイプ" parts
			// data, follow SinglePaperMode. Anything else qualifies unless it is electric.
			if (IsMachine())
			{
				return true;
			}
			if (!(PartsShapeType == "J") && !IsEqualsPartsData("動作タイプ", "Junction"))
			{
				return !IsElectric();
			}
			return SinglePaperMode;
		}
	}

	/// <summary>
	/// 属性の集計時に使われる区分を取得します。
	/// </summary>
	public virtual string AggregateBunruiKey
	{
		get
		{
			// Pipe and duct are tested first, so an entity that is both pipe and electric reports
			// "PipeOrDuct". The remaining checks run in order architecture, electric, steel, and
			// anything else falls to "Machine".
			if (!IsPipe() && !IsDuct())
			{
				if (IsArchitecture())
				{
					return "Architecture";
				}
				if (IsElectric())
				{
					return "Electric";
				}
				if (IsSteel())
				{
					return "Steel";
				}
				return "Machine";
			}
			return "PipeOrDuct";
		}
	}

	/// <summary>
	/// 本体・附属集計の分類キーを取得します。
	/// </summary>
	public virtual string AggregateGroupKey
	{
		get
		{
			// An explicit AggregateGroupKey property wins. Otherwise the name of the parts item's
			// parent folder is used, and "" is returned when there is no parts item.
			string value = GetPropertyValue("AggregateGroupKey", "");
			if (string.IsNullOrEmpty(value))
			{
				PartsItem partsItem = GetPartsItem();
				if (partsItem == null)
				{
					return "";
				}
				return partsItem.ParentFolder.EntityName;
			}
			return value;
		}
	}

	/// <summary>
	/// 大分類を取得します。
	/// </summary>
	public virtual string AggregateGroup1
	{
		get
		{
			// An empty group name skips the property-name lookup, so the "AggregateGroup1" key is
			// tried first and the Japanese-named property is the fallback.
			string aggregateValue = GetAggregateValue("", "Group1");
			if (string.IsNullOrEmpty(aggregateValue))
			{
				aggregateValue = GetPropertyValue("大分類", "");
			}
			return aggregateValue;
		}
	}

	/// <summary>
	/// 中分類を取得します。
	/// </summary>
	public virtual string AggregateGroup2
	{
		get
		{
			string aggregateValue = GetAggregateValue("", "Group2");
			if (string.IsNullOrEmpty(aggregateValue))
			{
				aggregateValue = GetPropertyValue("中分類", "");
			}
			return aggregateValue;
		}
	}

	/// <summary>
	/// 小分類を取得します。
	/// </summary>
	public virtual string AggregateGroup3
	{
		get
		{
			string aggregateValue = GetAggregateValue("", "Group3");
			if (string.IsNullOrEmpty(aggregateValue))
			{
				aggregateValue = GetPropertyValue("小分類", "");
			}
			return aggregateValue;
		}
	}

	/// <summary>
	/// 機器名称を取得します。
	/// </summary>
	public virtual string AggregateMachineName => GetAggregateMachineName(ignoreExternalProperty: false);

	/// <summary>
	/// 型番を取得します。
	/// </summary>
	public virtual string AggregateModelNumber => GetAggregateModelNumber(ignoreExternalProperty: false);

	/// <summary>
	/// 品目を取得します。
	/// </summary>
	public virtual string AggregateItem
	{
		get
		{
			// Design symbols report their symbol name instead of any stored item value.
			if (IsDesignSymbol())
			{
				return DesignSymbolName;
			}
			// Falls back to the "通称" property when neither "品目材料" nor "AggregateItem" gives a
			// value.
			string aggregateValue = GetAggregateValue("品目材料", "Item");
			if (string.IsNullOrEmpty(aggregateValue))
			{
				aggregateValue = GetPropertyValue("通称");
			}
			return aggregateValue;
		}
	}

	/// <summary>
	/// サイズを取得します。
	/// </summary>
	public virtual string AggregateSize
	{
		get
		{
			if (IsDesignSymbol())
			{
				return "";
			}
			// When no size value is found, the parts item name is used. For example, with no
			// "サイズ・板厚" property and an empty "AggregateSize", the result is PartsItemName.
			string aggregateValue = GetAggregateValue("サイズ・板厚", "Size");
			if (string.IsNullOrEmpty(aggregateValue))
			{
				aggregateValue = PartsItemName;
			}
			return aggregateValue;
		}
	}

	/// <summary>
	/// オプション名リストを取得します。
	/// </summary>
	public virtual string OptionNames => "";

	/// <summary>
	/// オプションリストを取得します。
	/// </summary>
	public virtual string Options => "";

	public string GetAggregateMachineName(bool ignoreExternalProperty)
	{
		if (IsDesignSymbol())
		{
			return DesignSymbolName;
		}
		return GetAggregateValue("名称", "MachineName", ignoreExternalProperty);
	}

	public virtual string GetAggregateModelNumber(bool ignoreExternalProperty)
	{
		// The empty group key means only the "型番" property is consulted; there is no
		// "Aggregate"-prefixed fallback.
		return GetAggregateValue("型番", "", ignoreExternalProperty);
	}

	/// <summary>
	/// The named property is preferred only when it exists. If it exists but is empty, the result
	/// is empty and the key fallback is not tried, which leaves any further fallback to the
	/// callers. Otherwise "Aggregate" plus groupKey is read, so groupKey "Size" reads
	/// "AggregateSize".
	/// </summary>
	public string GetAggregateValue(string groupName, string groupKey, bool ignoreExternalProperty)
	{
		string result = "";
		if (!string.IsNullOrEmpty(groupName) && ContainsProperty(groupName, ignoreExternalProperty))
		{
			result = GetPropertyValue(groupName, ignoreExternalProperty);
		}
		else if (!string.IsNullOrEmpty(groupKey))
		{
			result = GetPropertyValue("Aggregate" + groupKey, ignoreExternalProperty);
		}
		return result;
	}

	public string GetAggregateValue(string groupName, string groupKey)
	{
		return GetAggregateValue(groupName, groupKey, ignoreExternalProperty: false);
	}

	/// <summary>
	/// 大分類を取得します。
	/// </summary>
	public virtual string LargeClassification => AggregateGroup1;

	/// <summary>
	/// 中分類を取得します。
	/// </summary>
	public virtual string MiddleClassification => AggregateGroup2;

	/// <summary>
	/// 小分類を取得します。
	/// </summary>
	public virtual string SmallClassification => AggregateGroup3;

	/// <summary>
	/// 機器名称を取得します。
	/// </summary>
	public string PartsName => AggregateMachineName;

	/// <summary>
	/// 重量を取得します。
	/// </summary>
	protected double? GetWeight()
	{
		// Returns null rather than 0 when the weight parameter is absent, so callers can tell "no
		// weight" from a weight of zero.
		string parmValue = "0";
		if (GetParameter("ParameterWithUnit_重量", ref parmValue))
		{
			return StringConvert.ToDouble(parmValue);
		}
		return null;
	}

	/// <summary>
	/// 保温の集計時に使う属性を取得します。
	/// </summary>
	protected string GetAggregateInsulation()
	{
		// Null means insulation does not apply to this entity. Otherwise any positive thickness
		// counts as insulated.
		if (EnablePropertyInsulation)
		{
			if (InsulationThickness > 0.0)
			{
				return "保温あり";
			}
			return "保温なし";
		}
		return null;
	}

	/// <summary>
	/// Genuine かどうかを判定します。
	/// </summary>
	public override bool RebroGenuine
	{
		get
		{
			// Non-display primitives are always genuine, and a false result from the base
			// overrides the remaining checks.
			if (!IsDisplayPrimitive())
			{
				return true;
			}
			if (!base.RebroGenuine)
			{
				return false;
			}
			if (!IsExternal)
			{
				return true;
			}
			string key = "Application.Version";
			// Only external entities reach this test, and they fail only when both the version
			// condition and the import-type condition hold.
			if (StringConvert.GetVersion(base.Settings.get_String(key)) < 67109127 && IsImportFileTypeOfOldFactIFCorCEQ())
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// 部品IDを設定します。
	/// </summary>
	public override PartsID PartsID
	{
		set
		{
			// Fabrication data is cleared only for a non-null id that differs from the current
			// one. Assigning the same id, or null, keeps it.
			if (value != null && !base.PartsID.IsEqual(value))
			{
				ClearFabricate();
			}
			base.PartsID = value;
			// This check runs after the new id is stored, and speaker settings are cleared
			// whenever it is false.
			if (!IsSpeaker())
			{
				ClearSpeakerSetting();
			}
		}
	}

	/// <summary>
	/// ビューポート名が共通平面以外で設定されている場合に true。
	/// </summary>
	public virtual bool EnabledSharedViewportNames
	{
		get
		{
			// The common top plane name and a null name both disable shared viewport names.
			return ViewportName != "#####_CommonTopPlane_$$$$$" && ViewportName != null;
		}
	}

	/// <summary>
	/// 共通配置図ビューポートの名称リスト
	/// </summary>
	public virtual string[] SharedViewportNames
	{
		get
		{
			// Returns a copy so callers cannot change the stored array. A null field is reported
			// as an empty array, never as null.
			string[] array = sharedViewportNames;
			if (array == null)
			{
				return Array.Empty<string>();
			}
			return (string[])array.Clone();
		}
		set
		{
			// The comparison prevents a Backup() when the same names are assigned again. The
			// incoming array is cloned so later changes by the caller do not reach the entity.
			if (!StringConvert.IsEqualStringArray(sharedViewportNames, value))
			{
				Backup();
				if (value == null)
				{
					sharedViewportNames = null;
				}
				else
				{
					sharedViewportNames = (string[])value.Clone();
				}
			}
		}
	}

	/// <summary>
	/// 共通配置図ビューポートの名称リストをカンマ区切りした文字列
	/// </summary>
	public virtual string SharedViewportNamesText
	{
		get
		{
			// Three results: "" when shared names are disabled, "なし" when the list is null or
			// empty, and a comma-joined list otherwise.
			if (!EnabledSharedViewportNames)
			{
				return "";
			}
			string[] array = sharedViewportNames;
			if (array != null && array.Length != 0)
			{
				return string.Join(",", array);
			}
			return "なし";
		}
	}

	/// <summary>
	/// 行き先属性を持つか判定します。
	/// </summary>
	private bool HaveDestination()
	{
		return ContainsProperty("行き先");
	}

	/// <summary>
	/// 替りオプション情報に追加する時の番号を作成します。
	/// </summary>
	private short GetNewChainedItemNo()
	{
		// Picks the smallest positive number not yet used as a key. With keys {1, 2, 4}, maxKey is
		// 4, the loop checks 1 to 5 and returns 3. With keys {1, 2} it returns 3, one past the
		// end.
		short result = 1;
		if (ChainedItems != null && ChainedItems.Count > 0)
		{
			short maxKey = 0;
			foreach (short key in ChainedItems.Keys)
			{
				if (maxKey < key)
				{
					maxKey = key;
				}
			}
			// Computed as int so that maxKey + 2 cannot overflow short when the largest key is near
			// short.MaxValue; the loop counter itself is still short.
			int end = maxKey + 2;
			for (short no = 1; no < end; no++)
			{
				if (!ChainedItems.ContainsKey(no))
				{
					result = no;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// プロパティの替りオプション情報から替りオプション情報に変換
	/// </summary>
	private List<ChainedItem> GetPropertyChainedItems()
	{
		List<ChainedItem> list = new List<ChainedItem>();
		FacilityEntity facilityEntity = this;
		// A SingleLine reads the chained items of its double route. If there is none, the list
		// stays empty.
		if (this is SingleLine singleLine)
		{
			facilityEntity = singleLine.GetDoubleRoute();
			if (facilityEntity == null)
			{
				return list;
			}
		}
		// Exact type checks: plain Duct and Chamber decide a swap per item, while other DuctParts
		// apply one entity-wide swap flag.
		bool isPlainDuct = typeof(Duct) == facilityEntity.GetType() || typeof(Chamber) == facilityEntity.GetType();
		bool isSizeSwapped = false;
		if (facilityEntity is DuctParts ductParts)
		{
			isSizeSwapped = ductParts.IsSizeSwap();
		}
		// Items with non-negative numbers are added before negative ones, so the output order
		// depends on the number's sign first and then on dictionary order. Null items and items
		// without a size are skipped.
		foreach (ChainedItem value in facilityEntity.ChainedItems.Dictionary.Values)
		{
			if (value != null && value.Size != null && value.No >= 0)
			{
				ChainedItem chainedItem = new ChainedItem();
				// Each item is copied before the width and height swap, so the entity's own
				// ChainedItems are not changed.
				chainedItem.Copy(value);
				if (chainedItem.Size.IsRectDuctType())
				{
					if (isPlainDuct)
					{
						if (chainedItem.IsSizeSwap(chainedItem))
						{
							chainedItem.Size.SwapWHSize();
						}
					}
					else if (isSizeSwapped)
					{
						chainedItem.Size.SwapWHSize();
					}
				}
				list.Add(chainedItem);
			}
		}
		foreach (ChainedItem value2 in facilityEntity.ChainedItems.Dictionary.Values)
		{
			if (value2 != null && value2.Size != null && value2.No < 0)
			{
				ChainedItem chainedItem2 = new ChainedItem();
				chainedItem2.Copy(value2);
				if (chainedItem2.Size.IsRectDuctType())
				{
					if (isPlainDuct)
					{
						if (chainedItem2.IsSizeSwap(chainedItem2))
						{
							chainedItem2.Size.SwapWHSize();
						}
					}
					else if (isSizeSwapped)
					{
						chainedItem2.Size.SwapWHSize();
					}
				}
				list.Add(chainedItem2);
			}
		}
		return list;
	}

	/// <summary>
	/// 差込情報から該当するフィールドを作成して返します。
	/// </summary>
	private List<string> GetPropertyChainedGUID()
	{
		List<string> list = new List<string>();
		Container owner = null;
		// Collects the property GUIDs of entities next to this one in the container graph. When
		// the owner or node is missing the result is empty.
		ContainerNode containerNode = GetContainerNode(ref owner);
		if (containerNode != null && owner != null)
		{
			List<ContainerNode> containerNodes = owner.GetBendRouteNodes(this);
			// If no bend route is found, the entity's own node is the only group member.
			if (containerNodes == null || containerNodes.Count == 0)
			{
				containerNodes = new List<ContainerNode>();
				containerNodes.Add(containerNode);
			}
			List<ContainerNode> nodeList = new List<ContainerNode>();
			// Only a single node that is not a route looks at chained-item ports. Items marked
			// ConnectEnd are skipped.
			if (containerNodes.Count == 1 && !containerNodes[0].IsRoute())
			{
				ContainerNode n = containerNodes[0];
				List<ChainedItem> propertyChainedItems = GetPropertyChainedItems();
				for (int i = 0; i < propertyChainedItems.Count; i++)
				{
					ChainedItem chainedItem = propertyChainedItems[i];
					if (chainedItem.ConnectEnd)
					{
						continue;
					}
					ContainerNode containerNode2 = n.GetNodeOfPortNoSide(chainedItem.No);
					if (containerNode2 == null)
					{
						continue;
					}
					// A node with ID 0 has no entity of its own. It is recorded as visited and
					// then passed through to the branching node on its far side.
					if (containerNode2.ID == 0)
					{
						if (!nodeList.Contains(containerNode2))
						{
							nodeList.Add(containerNode2);
						}
						containerNode2 = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(n);
					}
					// nodeList keeps any node from being reported twice, and only nodes that
					// resolve to a FacilityEntity add a GUID.
					if (containerNode2 != null && !nodeList.Contains(containerNode2))
					{
						nodeList.Add(containerNode2);
						if (FindEntity(containerNode2.ID) is FacilityEntity facilityEntity)
						{
							list.Add(facilityEntity.GUIDForProperty);
						}
					}
				}
			}
			// For each group node, the parent and every branch are checked. Nodes that belong to
			// the group itself are set to null so links inside the group are never reported.
			foreach (ContainerNode item in containerNodes)
			{
				ContainerNode parent = item.Parent;
				if (parent != null)
				{
					if (containerNodes.Contains(parent))
					{
						parent = null;
					}
					else if (parent.ID == 0)
					{
						if (!nodeList.Contains(parent))
						{
							nodeList.Add(parent);
						}
						parent = parent.GetNodeToBranchingNodeOfOtherNodeSide(item);
					}
					if (parent != null && !nodeList.Contains(parent))
					{
						nodeList.Add(parent);
						if (FindEntity(parent.ID) is FacilityEntity facilityEntity2)
						{
							list.Add(facilityEntity2.GUIDForProperty);
						}
					}
				}
				for (int j = 0; j < item.BranchNodeCount; j++)
				{
					ContainerNode containerNode3 = item.get_Branch(j);
					if (containerNode3 != null)
					{
						if (containerNodes.Contains(containerNode3))
						{
							containerNode3 = null;
						}
						else if (containerNode3.ID == 0)
						{
							if (!nodeList.Contains(containerNode3))
							{
								nodeList.Add(containerNode3);
							}
							containerNode3 = containerNode3.GetNodeToBranchingNodeOfOtherNodeSide(item);
						}
						if (containerNode3 != null && !nodeList.Contains(containerNode3))
						{
							nodeList.Add(containerNode3);
							if (FindEntity(containerNode3.ID) is FacilityEntity facilityEntity3)
							{
								list.Add(facilityEntity3.GUIDForProperty);
							}
						}
					}
				}
			}
			return list;
		}
		return list;
	}

	/// <summary>
	/// 非表示とするビューポートを追加します。
	/// </summary>
	public void HideViewportIDAdd(uint viewportID)
	{
		// The list is created lazily. Backup() runs before creation and again before the add, so
		// both changes are recorded.
		if (hideViewportIDs == null)
		{
			Backup();
			hideViewportIDs = new List<uint>();
		}
		// An ID that is already listed returns without a Backup(), so the list never holds
		// duplicates.
		foreach (uint hideViewportID in hideViewportIDs)
		{
			if (hideViewportID == viewportID)
			{
				return;
			}
		}
		Backup();
		hideViewportIDs.Add(viewportID);
	}

	/// <summary>
	/// 非表示とするビューポートを追加します。
	/// </summary>
	public void HideViewportIDAdd(List<uint> ids)
	{
		// A null or empty list does nothing. Each ID goes through the single-ID overload, so
		// duplicates are skipped.
		if (ids != null && ids.Count != 0)
		{
			for (int i = 0; i < ids.Count; i++)
			{
				HideViewportIDAdd(ids[i]);
			}
		}
	}

	/// <summary>
	/// 非表示とするビューポートを削除します。
	/// </summary>
	public void HideViewportIDRemove(uint viewportID)
	{
		// Backup() runs even if the ID is not present, as long as the list exists.
		if (hideViewportIDs != null)
		{
			Backup();
			hideViewportIDs.Remove(viewportID);
		}
	}

	/// <summary>
	/// 非表示とするビューポートのリストをクリアします。
	/// </summary>
	public void HideViewportIDClear()
	{
		if (hideViewportIDs != null)
		{
			Backup();
			hideViewportIDs.Clear();
		}
	}

	/// <summary>
	/// 指定されたビューポートが登録されているかどうか
	/// </summary>
	public int HideViewportIDFind(uint viewportID)
	{
		// Returns the zero-based position of the ID, or -1 when it is absent or the list has never
		// been created.
		List<uint> list = hideViewportIDs;
		if (list == null)
		{
			return -1;
		}
		int listIndex = 0;
		foreach (uint item in list)
		{
			if (item == viewportID)
			{
				return listIndex;
			}
			listIndex++;
		}
		return -1;
	}

	/// <summary>
	/// 非表示とするビューポートIDリスト数を返します。
	/// </summary>
	public int HideViewportIDCount()
	{
		return HideViewportIDs.Count;
	}

	/// <summary>
	/// 指定したビューポートに保温をを表示する状態にします。
	/// </summary>
	public void SetInsulationDisp(uint viewportID)
	{
		// insulationDispViewportIDs holds exceptions to the basic state. When insulation is shown
		// by default, listed viewports hide it; when hidden by default, listed viewports show it.
		// Showing therefore removes the ID in the first case and adds it in the second.
		if (!InsulationBasicNotDisp)
		{
			InsulationDispViewportIDRemove(viewportID);
		}
		else
		{
			InsulationDispViewportIDAdd(viewportID);
		}
	}

	/// <summary>
	/// 指定したビューポートでは保温を表示しないようにします。
	/// </summary>
	public void SetInsulationNotDisp(uint viewportID)
	{
		// The reverse of SetInsulationDisp: hiding adds an exception when the default is shown and
		// removes one when the default is hidden.
		if (!InsulationBasicNotDisp)
		{
			InsulationDispViewportIDAdd(viewportID);
		}
		else
		{
			InsulationDispViewportIDRemove(viewportID);
		}
	}

	/// <summary>
	/// 保温厚・保温の状態に指定の状態を設定します。
	/// </summary>
	public void SetDefInsulation(bool defInsulation)
	{
		// Clearing the exception list makes the new default the only rule in every viewport.
		IsAutoInsulation = defInsulation;
		InsulationBasicNotDisp = defInsulation;
		InsulationDispViewportIDClear();
	}

	/// <summary>
	/// 標準的な保温状態を返します。（19201：保温の表示は、保温の有無の最適値になるようにします。）
	/// </summary>
	public void SetDefInsulation()
	{
		// Entities that fail IsDefInsulationEnt() are left unchanged.
		if (IsDefInsulationEnt())
		{
			SetDefInsulation(defInsulation: true);
		}
	}

	/// <summary>
	/// 保温が非表示の場合に、保温を「基本表示する」に変更して、指定のビューポートを、非表示とするビューポートに加えられる設備かどうかを返します。
	/// </summary>
	public bool IsDefInsulationEnt()
	{
		// Duct boxes, chambers, silent elbows, diffusers, connecting ducts, silencers and machines
		// are excluded before the insulation property check.
		if (this.IsDuctBox() || this.IsChamber() || this.IsSilentElbow() || IsDiffuser() || this.IsConnectingDuct() || this.IsSilencer())
		{
			return false;
		}
		if (IsMachine())
		{
			return false;
		}
		return EnablePropertyInsulation;
	}

	/// <summary>
	/// 指定したビューポートで保温を表示する（保温[基本表示]時）。
	/// </summary>
	public void InsulationDispViewportIDAdd(uint viewportID)
	{
		// Same lazy creation and duplicate skip as HideViewportIDAdd, applied to the insulation
		// exception list.
		if (insulationDispViewportIDs == null)
		{
			Backup();
			insulationDispViewportIDs = new List<uint>();
		}
		foreach (uint insulationDispViewportID in insulationDispViewportIDs)
		{
			if (insulationDispViewportID == viewportID)
			{
				return;
			}
		}
		Backup();
		insulationDispViewportIDs.Add(viewportID);
	}

	/// <summary>
	/// 指定したビューポートで保温を表示する（保温[基本非表示]時）。
	/// </summary>
	public void InsulationDispViewportIDRemove(uint viewportID)
	{
		if (insulationDispViewportIDs != null)
		{
			Backup();
			insulationDispViewportIDs.Remove(viewportID);
		}
	}

	/// <summary>
	/// 保温を表示するビューポートのリストをクリアします。
	/// </summary>
	public void InsulationDispViewportIDClear()
	{
		if (insulationDispViewportIDs != null)
		{
			Backup();
			insulationDispViewportIDs.Clear();
		}
	}

	/// <summary>
	/// 保温を表示するビューポートIDリスト数を返します。
	/// </summary>
	public int InsulationDispViewportIDCount()
	{
		// Reads the field directly, so a list that was never created counts as 0 instead of being
		// created.
		List<uint> list = insulationDispViewportIDs;
		if (list == null)
		{
			return 0;
		}
		return list.Count;
	}
}
