/*
 * Holds one piping, duct or electric purpose as a serializable database entity: its
 * classification, drawing pens, annotation code, linked display parts table, size, design height,
 * packing and insulation thickness tables. Most property setters call Backup only when the value
 * really changes, while SetPurposeInfo, Read and Copy write the fields directly after at most one
 * Backup. Classification helpers compare the category and purpose type strings, and for electric
 * purposes they also ask the PartsSubSet resolved from SubSetID on every call. Several getters
 * consult Application.PurposeList and Application.CEQPurposeList for design height, display names,
 * bridge codes and flow direction. PurposeInfo is the snapshot format: GetPurposeInfo exports it,
 * and SetPurposeInfo imports it and then takes the flow direction from the purpose list, as Read
 * does after loading.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配管設備用途のエンティティです。
	/// </summary>
	[Serializable()]
	public class Purpose : SystemEntity, IPurpose
	{
		#region Private Fields

		/// <summary>
		/// Drives IsDuct, IsElectric, IsHeightLookup and GetPurposeType by exact comparison with
		/// fixed category names; null or an unknown name counts as a general pipe.
		/// </summary>
		private string category;

		/// <summary>
		/// Compared exactly against fixed type names (外気, 排気, 冷媒 and others) and used together with
		/// category as the key into Application.PurposeList.
		/// </summary>
		private string purposeType;

		private string name;

		/// <summary>
		/// Numeric bridge code kept beside beBridgeCode5: it is read from storage, recalculated
		/// whenever BeBridgeCode5 is assigned, and reset to 0 by the BeBridgeCode5 getter when it
		/// exceeds the duct or pipe limit.
		/// </summary>
		private uint beBridgeCode;

		/// <summary>
		/// Cached bridge code string; null or empty means it has not been derived yet, and the
		/// BeBridgeCode5 getter then fills it from beBridgeCode.
		/// </summary>
		private string beBridgeCode5;

		private int sectionMarkType;

		/// <summary>
		/// -1 means none, 0 means return and 1 means forward, as used by SetFlowDirectionNoBackup
		/// and GetFlowDirectionText; any other value gives empty text and false from all three
		/// IsFlow checks.
		/// </summary>
		private int flowDirection;

		private short penColor;

		private short penWidth;

		private string manualCode;

		private bool quoteCode;

		private string codePartsPath;

		/// <summary>
		/// Entity ID of the linked PartsSubSet; 0 means no link, and the ID is resolved through
		/// FindEntity each time SubSet is read.
		/// </summary>
		private uint subSetID;

		private short singlePenPattern;

		private short singlePenWidth;

		/// <summary>
		/// Raw stored joint mark table name; the JointMarkSubSet getter may return a different
		/// value, so compare with care.
		/// </summary>
		private string jointMarkSubSet;

		/// <summary>
		/// Stays null until the Option getter creates one lazily, or until Read, Copy or
		/// SetPurposeInfo supply one.
		/// </summary>
		private SettingsProvider option;

		private string layerFolder;

		/// <summary>
		/// May be null after Read when no size was stored; the Size getter, Height, GetPurposeInfo
		/// and Write each handle the null case.
		/// </summary>
		private Size size;

		/// <summary>
		/// Only stored, copied, serialized and compared in this class; nothing here interprets its
		/// value.
		/// </summary>
		private int heightFlag;

		private double height;

		/// <summary>
		/// Highest stored numeric code kept for a pipe purpose before the BeBridgeCode5 getter
		/// falls back to code 0.
		/// </summary>
		private const uint BE_BridgeCodePipeMax = 29;

		/// <summary>
		/// Highest stored numeric code kept for a duct purpose before the BeBridgeCode5 getter
		/// falls back to code 0.
		/// </summary>
		private const uint BE_BridgeCodeDuctMax = 7;

		private double packingLength;

		private bool usePacking;

		/// <summary>
		/// 保温厚を付加するか
		/// </summary>
		private bool isAddThermalInsulationThickness;

		/// <summary>
		/// 配管サイズのキー値と保温厚の値が入ったコレクション
		/// </summary>
		private Dictionary<double, double> pipeThermalInsulationThicknessDic;

		/// <summary>
		/// ダクトサイズのキー値と保温厚の値が入ったコレクション
		/// </summary>
		private Dictionary<double, double> ductThermalInsulationThicknessDic;

		/// <summary>
		/// 配管の指定サイズ外の場合の保温の厚さ
		/// </summary>
		private double overSizePipeThermalInsulationThickness;

		/// <summary>
		/// ダクトの指定サイズ外の場合の保温の厚さ
		/// </summary>
		private double overSizeDuctThermalInsulationThickness;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Fields not set here keep their type defaults, so a new purpose has flowDirection 0 (text
		/// "還り"), both over-size thicknesses at 0 and no linked subset. The two dictionaries are
		/// created here because the thickness lookups, Read and Write use them without a null
		/// check.
		/// </summary>
		public Purpose()
		{
			penWidth = 9;
			singlePenPattern = 1;
			singlePenWidth = 11;
			packingLength = 3.0;
			jointMarkSubSet = "";
			pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
			ductThermalInsulationThicknessDic = new Dictionary<double, double>();
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// 用途の設計高さを取得または設定します。
		/// </summary>
		public double Height
		{
			get
			{
				// With no explicit size (null or empty), the design height registered in the
				// purpose list for this Category and PurposeType takes priority. The stored height
				// is returned only when a size is set or when the list has no entry; for example,
				// an entity with an empty size and a list entry reports the list's DesignHeight
				// even if height holds another value.
				Size size = this.size;
				if (size == null || size.IsEmpty())
				{
					Tools.PurposeItem purposeItem = Application.PurposeList[Category, PurposeType];
					if (purposeItem != null)
					{
						GC.KeepAlive(this);
						return purposeItem.DesignHeight;
					}
				}
				return height;
			}
			set
			{
				// Backup runs before the field changes and only when the new value differs; most
				// setters below follow the same pattern, so assigning an equal value records
				// nothing.
				if (height != value)
				{
					Backup();
					height = value;
				}
			}
		}

		/// <summary>
		/// 設計高さフラグを取得または設定します。
		/// </summary>
		public int HeightFlag
		{
			get
			{
				return heightFlag;
			}
			set
			{
				if (heightFlag != value)
				{
					Backup();
					heightFlag = value;
				}
			}
		}

		/// <summary>
		/// 流体方向を取得または設定します。
		/// </summary>
		public int FlowDirection
		{
			get
			{
				return flowDirection;
			}
			set
			{
				// Compares through the property, which returns the field unchanged, so it behaves
				// the same as the other int setters.
				if (FlowDirection != value)
				{
					Backup();
					flowDirection = value;
				}
			}
		}

		/// <summary>
		/// サイズを取得または設定します。
		/// </summary>
		public Size Size
		{
			get
			{
				Size size = this.size;
				// The stored size is passed through GetDefaultPlanSize with the linked subset, so
				// a caller gets a new Size object that may carry the subset's default plan size
				// instead of the stored one; the field itself is not changed.
				return GetDefaultPlanSize(size, SubSet);
			}
			set
			{
				// Compares by reference: assigning a different Size object with equal values still
				// calls Backup, while assigning the same object again after editing it in place
				// records nothing.
				if (!ReferenceEquals(size, value))
				{
					Backup();
					size = value;
				}
			}
		}

		/// <summary>
		/// 手書の線幅を取得または設定します。
		/// </summary>
		public short PenWidth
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
		/// 断面形表示タイプを取得または設定します。<br/>
		/// 0:断面形表示なし, 1:断面形表示を行う,
		/// </summary>
		public int SectionMarkType
		{
			get
			{
				return sectionMarkType;
			}
			set
			{
				if (sectionMarkType != value)
				{
					Backup();
					sectionMarkType = value;
				}
			}
		}

		/// <summary>
		/// 手動補記号符号を取得または設定します。
		/// </summary>
		public string ManualCode
		{
			get
			{
				return manualCode;
			}
			set
			{
				// Equality is decided by StringConvert.IsEqualString rather than the == operator.
				if (StringConvert.IsEqualString(manualCode, value))
				{
					// An equal value only calls GC.KeepAlive, which keeps this instance reachable
					// up to this point and changes no state.
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					manualCode = value;
				}
			}
		}

		/// <summary>
		/// 手動の補記号符号を生成する場合にダブルクォートでくくるかどうか取得または設定します。
		/// </summary>
		public bool QuoteCode
		{
			get
			{
				return quoteCode;
			}
			set
			{
				if (quoteCode != value)
				{
					Backup();
					quoteCode = value;
				}
			}
		}

		/// <summary>
		/// 記号部品パスを取得または設定します。
		/// </summary>
		public string CodePartsPath
		{
			get
			{
				return codePartsPath;
			}
			set
			{
				if (codePartsPath == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					codePartsPath = value;
				}
			}
		}

		/// <summary>
		/// 目地マークのテーブル名を取得または設定します。
		/// </summary>
		public string JointMarkSubSet
		{
			get
			{
				// Reads are normalized: a null or empty stored name returns "" for every purpose,
				// and a non-empty name returns "冷媒" whenever PurposeType is 冷媒, whatever name is
				// stored.
				if (string.IsNullOrEmpty(jointMarkSubSet))
				{
					GC.KeepAlive(this);
					return "";
				}
				else
				{
					if (IsRefrigerantPipe())
					{
						return "冷媒";
					}
					return jointMarkSubSet;
				}
			}
			set
			{
				if (jointMarkSubSet == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					// The given value is stored as passed; the getter's substitutions apply only
					// on read, so writing back what the getter returned can replace the stored
					// name.
					Backup();
					if (IsDuct())
					{
						jointMarkSubSet = "一般";
					}
					jointMarkSubSet = value;
				}
			}
		}

		/// <summary>
		/// 大分類を取得または設定します。
		/// </summary>
		public string Category
		{
			get
			{
				return category;
			}
			set
			{
				// Backup is skipped only when the current category is non-empty and equal, so
				// assigning null or "" over a null or empty category still calls Backup;
				// PurposeType and Name use the same rule.
				if (!string.IsNullOrEmpty(category) && category == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					category = value;
				}
			}
		}

		/// <summary>
		/// 小分類を取得または設定します。
		/// </summary>
		public virtual string PurposeType
		{
			get
			{
				return purposeType;
			}
			set
			{
				if (!string.IsNullOrEmpty(purposeType) && purposeType == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					purposeType = value;
				}
			}
		}

		/// <summary>
		/// 用途名称の取得.
		/// XMLテーブルに記載された表示名称を取得する
		/// </summary>
		public string DisplayPurposeType
		{
			get
			{
				// The display name is looked up by PurposeType alone; Category plays no part in
				// this lookup.
				string displayNameOfPurposeType = Application.PurposeList.GetDisplayNameOfPurposeType(PurposeType);
				GC.KeepAlive(this);
				return displayNameOfPurposeType;
			}
		}

		/// <summary>
		/// 用途の名称を取得または設定します。
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (!string.IsNullOrEmpty(name) && name == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					name = value;
				}
			}
		}

		/// <summary>
		/// 手書の線色を取得または設定します。
		/// </summary>
		public short PenColor
		{
			get
			{
				return penColor;
			}
			set
			{
				if (penColor != value)
				{
					Backup();
					penColor = value;
				}
			}
		}

		/// <summary>
		/// 表示部品テーブルのIDを取得または設定します。
		/// </summary>
		public uint SubSetID
		{
			get
			{
				return subSetID;
			}
			set
			{
				if (subSetID != value)
				{
					Backup();
					subSetID = value;
				}
			}
		}

		/// <summary>
		/// 表示部品テーブルのインスタンスを取得または設定します。
		/// </summary>
		public PartsSubSet SubSet
		{
			get
			{
				uint subsetId = subSetID;
				// An ID of 0 returns null without any lookup; otherwise the `as` cast also yields
				// null when the entity is missing or is not a PartsSubSet. Nothing is cached, so
				// each read repeats the lookup.
				if (subsetId > 0)
				{
					return FindEntity(subsetId) as PartsSubSet;
				}
				return null;
			}
			set
			{
				// Goes through SubSetID so the Backup-on-change rule applies; null clears the link
				// to 0.
				if (value == null)
				{
					SubSetID = 0;
				}
				else
				{
					SubSetID = value.ID;
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 単線詳細の模様番号を取得または設定します。
		/// </summary>
		public short SinglePenPattern
		{
			get
			{
				return singlePenPattern;
			}
			set
			{
				if (singlePenPattern != value)
				{
					Backup();
					singlePenPattern = value;
				}
			}
		}

		/// <summary>
		/// 単線詳細の線幅を取得または設定します。
		/// </summary>
		public short SinglePenWidth
		{
			get
			{
				return singlePenWidth;
			}
			set
			{
				if (singlePenWidth != value)
				{
					Backup();
					singlePenWidth = value;
				}
			}
		}

		/// <summary>
		/// オプションパラメータを取得または設定します。
		/// </summary>
		public SettingsProvider Option
		{
			get
			{
				// Created without Backup, so simply reading Option on an entity without one adds
				// an empty provider, and a later Write then records the Option flag as true.
				if (option == null)
				{
					option = new SettingsProvider();
				}
				return option;
			}
			set
			{
				var old_option = option;
				// With no current option, Backup runs even when the new value is also null;
				// otherwise only a different object triggers it.
				if (old_option == null || !ReferenceEquals(old_option, value))
				{
					Backup();
					option = value;
				}
			}
		}

		/// <summary>
		/// レイヤフォルダを取得または設定します。
		/// </summary>
		public string LayerFolder
		{
			get
			{
				return layerFolder;
			}
			set
			{
				if (LayerFolder == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					layerFolder = value;
				}
			}
		}

		/// <summary>
		/// 目地・スパイラルリング部品の親フォルダを取得する。
		/// </summary>
		public string JointMarkSubSetFolderFullID
		{
			get
			{
				// Maps each known joint mark name to its parts folder by exact string equality,
				// reading the normalized getter each time. For example "排水2" gives the Joint2
				// folder and "スパイラル1" gives the duct Joint1 folder.
				string value = "排水";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetJoint1SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				value = "排水2";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetJoint2SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				value = "排水3";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetJoint3SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				value = "汚水";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetJoint4SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				value = "スパイラル2";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetDuctJoint2SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				value = "スパイラル";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetDuctJointSymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				value = "スパイラル1";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetDuctJoint1SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				value = "スパイラル3";
				if (JointMarkSubSet == value)
				{
					string folderFullID = PartsID.GetDuctJoint3SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
				// "冷媒" yields no folder; any other name, including "" and names not listed above,
				// falls through to the Joint0 folder.
				value = "冷媒";
				if (JointMarkSubSet == value)
				{
					GC.KeepAlive(this);
					return "";
				}
				else
				{
					string folderFullID = PartsID.GetJoint0SymbolFolderPartsID().FolderFullID;
					GC.KeepAlive(this);
					return folderFullID;
				}
			}
		}

		/// <summary>
		/// 胴詰め長さを取得または設定します。
		/// </summary>
		public double PackingLength
		{
			get
			{
				return packingLength;
			}
			set
			{
				if (packingLength != value)
				{
					Backup();
					packingLength = value;
				}
			}
		}

		/// <summary>
		/// 胴詰めをする/しないを取得または設定します。
		/// </summary>
		public bool UsePacking
		{
			get
			{
				return usePacking;
			}
			set
			{
				if (usePacking != value)
				{
					Backup();
					usePacking = value;
				}
			}
		}

		/// <summary>
		/// 指定した文字列のBEブリッジコードを取得します。
		/// </summary>
		/// <param name="version">BEブリッジバージョン（3.5、4、5）</param>
		/// <returns>BEブリッジコード</returns>
		[System.Runtime.CompilerServices.IndexerName("BeBridgeCode")]
		public string this[double version]
		{
			get
			{
				// A version argument of 4 or less (for example 3.5 or 4) returns the numeric
				// BeBridgeCode4 as decimal text; anything above 4, such as 5, returns the
				// BeBridgeCode5 string.
				if (version <= 4)
				{
					string value = BeBridgeCode4.ToString();
					GC.KeepAlive(this);
					return value;
				}
				else
				{
					GC.KeepAlive(this);
					return BeBridgeCode5;
				}
			}
		}

		/// <summary>
		/// BEブリッジコード5を取得または設定します。整数の番号で取得・設定できない部品あり。
		/// </summary>
		public string BeBridgeCode5
		{
			get
			{
				// Derived lazily on the first read: an out-of-range numeric code is reset to 0 (a
				// duct with code 9 exceeds 7, so code 0 is used; a pipe keeps codes up to 29), and
				// the result is then looked up by Kind. These writes bypass Backup, and electric
				// purposes are never clamped. An empty lookup result is not cached and is derived
				// again next time.
				if (string.IsNullOrEmpty(beBridgeCode5))
				{
					if (IsDuct() && beBridgeCode > BE_BridgeCodeDuctMax)
					{
						beBridgeCode = 0;
					}
					else if (IsPipe() && beBridgeCode > BE_BridgeCodePipeMax)
					{
						beBridgeCode = 0;
					}
					uint value = beBridgeCode;
					beBridgeCode5 = Application.CEQPurposeList.GetBeBridgeCode5(Kind, value);
				}
				GC.KeepAlive(this);
				return beBridgeCode5;
			}
			set
			{
				// The numeric code is kept in step through GetBeBridgeCode4 using the current
				// Kind, so category must already hold its final value before this setter runs, as
				// both SetPurposeInfo overloads ensure.
				if (beBridgeCode5 == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					beBridgeCode5 = value;
					beBridgeCode = Application.CEQPurposeList.GetBeBridgeCode4(Kind, value);
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// BEブリッジコードを取得する。
		/// 対応外の部品の場合戻り値は0。
		/// 4以下のバージョンの設定。
		/// </summary>
		public uint BeBridgeCode4
		{
			get
			{
				// Always recalculated from BeBridgeCode5 rather than read from the beBridgeCode
				// field, so reading it can trigger the lazy derivation above.
				string beBridgeCode5 = BeBridgeCode5;
				uint beBridgeCode4 = Application.CEQPurposeList.GetBeBridgeCode4(Kind, beBridgeCode5);
				GC.KeepAlive(this);
				return beBridgeCode4;
			}
		}

		/// <summary>
		/// 配管種類.配管かダクトか電気か
		/// </summary>
		public string Kind
		{
			get
			{
				// Ducts are tested first, then general pipes, then electric; the resulting string
				// is the kind key passed to CEQPurposeList for bridge code lookups.
				string kind = "";
				if (IsDuct())
				{
					kind = "ダクト";
				}
				else if (IsPipe())
				{
					kind = "配管";
				}
				else if (IsElectric())
				{
					kind = "電気";
				}
				return kind;
			}
		}

		/// <summary>
		/// 保温厚を付加するかを取得または設定する。
		/// </summary>
		public bool IsAddThermalInsulationThickness
		{
			get
			{
				return isAddThermalInsulationThickness;
			}
			set
			{
				if (isAddThermalInsulationThickness != value)
				{
					Backup();
					isAddThermalInsulationThickness = value;
				}
			}
		}

		/// <summary>
		/// 配管サイズのキー値と保温厚の値が入ったコレクションを取得/設定する
		/// </summary>
		public Dictionary<double, double> PipeThermalInsulationThicknessDic
		{
			get
			{
				// Returns the live dictionary itself, so a caller that edits the returned object
				// changes this entity without a Backup; a new empty dictionary is returned only if
				// the field is null.
				var dic = pipeThermalInsulationThicknessDic;

				if (dic == null)
				{
					return new Dictionary<double, double>();
				}

				return dic;
			}
			set
			{
				// A null assignment is ignored without Backup. Otherwise Backup always runs, even
				// for identical contents, and the entries are copied into a fresh dictionary in
				// ascending key order; for example, {100:50, 20:25} is inserted as 20 and then
				// 100. The caller's dictionary object is not kept.
				if (value == null)
				{
					return;
				}

				Backup();
				pipeThermalInsulationThicknessDic = new Dictionary<double, double>();

				var keyList = new List<double>(value.Keys);
				keyList.Sort();

				for (int i = 0; i < keyList.Count; i++)
				{
					pipeThermalInsulationThicknessDic[keyList[i]] = value[keyList[i]];
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 配管の指定サイズ外の場合の保温の厚さを取得/設定する
		/// </summary>
		public double OverSizePipeThermalInsulationThickness
		{
			get
			{
				return overSizePipeThermalInsulationThickness;
			}
			set
			{
				// Values within Calc.IsNearValue's tolerance of the current value count as
				// unchanged and record nothing.
				if (Calc.IsNearValue(overSizePipeThermalInsulationThickness, value))
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					overSizePipeThermalInsulationThickness = value;
				}
			}
		}

		/// <summary>
		/// ダクトサイズのキー値と保温厚の値が入ったコレクションを取得または設定する
		/// </summary>
		public Dictionary<double, double> DuctThermalInsulationThicknessDic
		{
			get
			{
				// Same behaviour as the pipe table getter: the live dictionary is returned, or a
				// new empty one if the field is null.
				var dic = ductThermalInsulationThicknessDic;

				if (dic == null)
				{
					return new Dictionary<double, double>();
				}

				return dic;
			}
			set
			{
				// Same rebuild as the pipe table setter: null is ignored, and otherwise the
				// entries are copied in ascending key order after an unconditional Backup.
				if (value == null)
				{
					return;
				}

				Backup();
				ductThermalInsulationThicknessDic = new Dictionary<double, double>();

				var keyList = new List<double>(value.Keys);
				keyList.Sort();

				for (int i = 0; i < keyList.Count; i++)
				{
					ductThermalInsulationThicknessDic[keyList[i]] = value[keyList[i]];
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ダクトの指定サイズ外の場合の保温の厚さを取得または設定する
		/// </summary>
		public double OverSizeDuctThermalInsulationThickness
		{
			get
			{
				return overSizeDuctThermalInsulationThickness;
			}
			set
			{
				// Same tolerance rule as the pipe over-size thickness.
				if (Calc.IsNearValue(overSizeDuctThermalInsulationThickness, value))
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					overSizeDuctThermalInsulationThickness = value;
				}
			}
		}

		public override string EntityType
		{
			get
			{
				// Fixed type key string returned for every Purpose instance.
				return "Facility.Purpose.Purpose";
			}
		}

		public override bool IsNeedForEntityTreeRecreate
		{
			get
			{
				return true;
			}
		}

		public virtual bool UseSingle
		{
			get
			{
				// Non-electric purposes always report true; an electric purpose reports true only
				// when its linked subset is a conduit or a cable pipe.
				if (IsElectric())
				{
					return IsElPipe() || IsElCablePipe();
				}
				return true;
			}
		}

		public virtual PurposeCategory PurposeCategory
		{
			get
			{
				// The category alone selects the PurposeCategory; PurposeType is not involved.
				PurposeCategory purposeCategory = Application.PurposeList[Category];
				GC.KeepAlive(this);
				return purposeCategory;
			}
		}

		public virtual string PurposeName
		{
			get
			{
				return Name;
			}
		}

		#endregion Public Properties

		#region Public Methods
		/// <summary>
		/// 用途の配管がダクトかどうかを返します。
		/// </summary>
		/// <returns></returns>
		public bool IsDuct()
		{
			// Only these four category names count as ducts; null, empty or any other category
			// returns false.
			if (!(category == "空調ダクト") && !(category == "排煙ダクト") && !(category == "煙導") && !(category == "その他のダクト"))
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 用途の配管が一般配管かどうかを返します。
		/// </summary>
		/// <returns></returns>
		public bool IsPipe()
		{
			// Everything that is neither a duct nor electric counts as a pipe, including a null,
			// empty or unrecognized category.
			if (!IsDuct() && !IsElectric())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks a type string rather than this instance; it matches the "El..." identifiers
		/// returned by GetPurposeType, and null or empty gives false.
		/// </summary>
		public static bool IsElectric(string purposeType)
		{
			if (string.IsNullOrEmpty(purposeType))
			{
				return false;
			}
			return purposeType.StartsWith("El");
		}

		public bool IsElectric()
		{
			// Only the exact category 電気 counts as electric.
			if (category == "電気")
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElRack()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			// Every IsEl* check follows the same rule: the category must be 電気, and the linked
			// subset must exist and report that kind. Because SubSet is resolved on each call, a
			// changed SubSetID takes effect immediately.
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElRack())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElDuct()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElDuct())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElLaceway()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElLaceway())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElBusduct()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElBusduct())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElCablePipe()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElCablePipe())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElPipe()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElPipe())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElPipeThin()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElPipeThin())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElPipeThick()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElPipeThick())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElFlexibleFreeSizePipe()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElFlexibleFreeSizePipe())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElFlexibleFixSizePipe()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElFlexibleFixSizePipe())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool IsElWire()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElWire())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 電気の3次元部品かを判断する.
		/// 例えばIsElRack()など
		/// </summary>
		/// <returns>結果　true：3次元部品　false：それ以外の部品</returns>
		public bool IsEl3D()
		{
			// Evaluation stops at the first true check, but each check resolves SubSet again.
			// Thin, thick, flexible pipes, wires and machines are not tested here as separate
			// checks.
			return IsElRack() || IsElDuct() || IsElLaceway() || IsElBusduct() || IsElCablePipe() || IsElPipe();
		}

		public bool IsElMachine()
		{
			if (category != "電気")
			{
				GC.KeepAlive(this);
				return false;
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null && subSet.IsElMachine())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 外気ダクトかどうかを返す。
		/// </summary>
		/// <returns>チェック結果　true：外気ダクト　false：外気ではない空調ダクト</returns>
		public bool IsOutAir()
		{
			// Looks at PurposeType only; the category is not checked, so any category with type 外気
			// matches. IsExhaustAir and IsNotSetDuct work the same way.
			bool result = purposeType == "外気";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 排気ダクトかどうかを返す。
		/// </summary>
		/// <returns>チェック結果　true：排気ダクト　false：排気ではない空調ダクト</returns>
		public bool IsExhaustAir()
		{
			bool result = purposeType == "排気";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 排煙ダクトかどうかを返す。
		/// </summary>
		/// <returns></returns>
		public bool IsSmokeExhaust()
		{
			// Unlike the neighbouring checks, this one tests the category rather than the purpose
			// type.
			bool result = category == "排煙ダクト";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 未設定のダクトかどうかを返す
		/// </summary>
		/// <returns></returns>
		public bool IsNotSetDuct()
		{
			bool result = purposeType == "未設定のダクト";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 用途が冷媒配管かどうかを返す。
		/// </summary>
		/// <returns></returns>
		public bool IsRefrigerantPipe()
		{
			bool isRefrigerant = false;
			string value = "冷媒";
			// Reads through the PurposeType property, which a derived class can override.
			isRefrigerant = (PurposeType == value);
			GC.KeepAlive(this);
			return isRefrigerant;
		}

		/// <summary>
		/// 指定した部品テーブルインスタンスから識別名称を取得します。
		/// </summary>
		/// <param name="subset">部品テーブル</param>
		public string GetPurposeType(PartsSubSet subset)
		{
			// Non-electric categories ignore the subset argument and return "Duct" or "Pipe",
			// using the same four duct names as IsDuct. For electric purposes the checks run in a
			// fixed order and the first match wins; a null subset or no match returns "".
			if (category != "電気")
			{
				if (category == "空調ダクト" || category == "排煙ダクト" || category == "煙導" || category == "その他のダクト")
				{
					GC.KeepAlive(this);
					return "Duct";
				}
				return "Pipe";
			}
			if (subset != null)
			{
				if (subset.IsElRack())
				{
					GC.KeepAlive(this);
					return "ElRack";
				}
				if (subset.IsElDuct())
				{
					GC.KeepAlive(this);
					return "ElDuct";
				}
				if (subset.IsElLaceway())
				{
					GC.KeepAlive(this);
					return "ElLaceway";
				}
				if (subset.IsElBusduct())
				{
					GC.KeepAlive(this);
					return "ElBusduct";
				}
				if (subset.IsElCablePipe())
				{
					GC.KeepAlive(this);
					return "ElCablePipe";
				}
				if (subset.IsElPipe())
				{
					GC.KeepAlive(this);
					return "ElPipe";
				}
			}
			return "";
		}
		/// <summary>
		/// 識別名称を取得する
		/// </summary>
		/// <returns></returns>
		public string GetPurposeType()
		{
			// Same decision as the overload above, but it uses this entity's own linked SubSet.
			if (category != "電気")
			{
				if (category == "空調ダクト" || category == "排煙ダクト" || category == "煙導" || category == "その他のダクト")
				{
					GC.KeepAlive(this);
					return "Duct";
				}
				return "Pipe";
			}
			PartsSubSet subSet = SubSet;
			if (subSet != null)
			{
				if (subSet.IsElRack())
				{
					GC.KeepAlive(this);
					return "ElRack";
				}
				if (subSet.IsElDuct())
				{
					GC.KeepAlive(this);
					return "ElDuct";
				}
				if (subSet.IsElLaceway())
				{
					GC.KeepAlive(this);
					return "ElLaceway";
				}
				if (subSet.IsElBusduct())
				{
					GC.KeepAlive(this);
					return "ElBusduct";
				}
				if (subSet.IsElCablePipe())
				{
					GC.KeepAlive(this);
					return "ElCablePipe";
				}
				if (subSet.IsElPipe())
				{
					GC.KeepAlive(this);
					return "ElPipe";
				}
			}
			return "";
		}

		/// <summary>
		/// 標高の検索を行うかを返す。
		/// </summary>
		/// <returns>true : 行う / false : 行わない</returns>
		public bool IsHeightLookup()
		{
			// Returns false only for the five listed pipe categories; ducts, electric, and empty
			// or unknown categories all return true.
			if (!(category == "衛生配管") && !(category == "消火配管") && !(category == "ガス配管") && !(category == "ユーティリティ配管") && !(category == "その他の配管"))
			{
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 目地マークのテーブル名から汚水かどうか判断する。
		/// Noteの表示レベル判断で使用する。
		/// </summary>
		/// <returns></returns>
		public bool IsJointMarkSewage()
		{
			bool isSewage = false;
			string value = "汚水";
			// Uses the normalized getter, so a purpose of type 冷媒 with a non-empty joint mark name
			// is never treated as sewage.
			isSewage = (JointMarkSubSet == value);
			GC.KeepAlive(this);
			return isSewage;
		}

		/// <summary>
		/// 流体方向が往きかどうかを返す。
		/// </summary>
		/// <returns></returns>
		public bool IsFlowForward()
		{
			// Compares with the raw field values 1, 0 and -1 set by SetFlowDirectionNoBackup.
			return flowDirection == 1;
		}

		/// <summary>
		/// 流体方向が還りかどうかを返す
		/// </summary>
		/// <returns></returns>
		public bool IsFlowReverse()
		{
			return flowDirection == 0;
		}

		/// <summary>
		/// 流体方向がなしかどうかを返す
		/// </summary>
		/// <returns></returns>
		public bool IsFlowNone()
		{
			return flowDirection == -1;
		}

		/// <summary>
		/// 用途が未設定の配管かどうかを返す
		/// </summary>
		/// <returns></returns>
		public bool IsNoSetting()
		{
			// True for either unset type string, whether the category is a pipe or a duct.
			if (!(purposeType == "未設定の配管") && !(purposeType == "未設定のダクト"))
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// 汚水または雑排水またはドレンであるかを判定します
		/// </summary>
		/// <returns>判定結果(True:汚水または雑排水またはドレン False:その他)</returns>
		public bool IsChangeCapParts()
		{
			string sewage = "汚水";
			string wasteWater = "雑排水";
			string drain = "ドレン";
			// 汚水 and 雑排水 must match exactly, while any purpose type that starts with ドレン also
			// qualifies.
			bool result = PurposeType == sewage || PurposeType == wasteWater || PurposeType.StartsWith(drain);
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// 配管、ダクト、電気それぞれにデフォルトのデータを返す用図サイズを得る。
		/// </summary>
		/// <param name="inputSize"></param>
		/// <param name="subset"></param>
		/// <returns></returns>
		public Size GetDefaultPlanSize(Size inputSize, PartsSubSet subset)
		{
			// The input is copied into a new Size so the caller's object is not the one returned.
			// The subset default is used only when the subset has at least one pipe and provides a
			// default; otherwise the copy of the input is returned as is.
			var size = new Size();
			size.Copy(inputSize);

			if (subset != null)
			{
				if (subset.Pipes != null && subset.Pipes.Count > 0)
				{
					var defaultsize = subset.GetDefaultPlanSize();
					if (defaultsize == null)
					{
						GC.KeepAlive(this);
						return size;
					}
					else
					{
						// The default replaces the input when the input is empty or of a different
						// Type. For example, an input of one Type with a default of another gives
						// the default, while a non-empty input of the same Type is kept.
						if (size == null || size.IsEmpty() || size.Type != defaultsize.Type)
						{
							size.Copy(defaultsize);
						}
						GC.KeepAlive(this);
						return size;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return size;
				}
			}

			GC.KeepAlive(this);
			return size;
		}

		/// <summary>
		/// 配管、ダクト、電気それぞれにデフォルトのデータを返す用図サイズを得る。
		/// </summary>
		/// <param name="subset"></param>
		/// <returns></returns>
		public Size GetDefaultPlanSize(PartsSubSet subset)
		{
			// Starts from the Size property, which has already applied this entity's own SubSet
			// default, and then applies the given subset's default on top.
			return GetDefaultPlanSize(Size, subset);
		}
		/// <summary>
		/// 流体方向を文字列で設定する。
		/// </summary>
		/// <param name="value">流体方向（"なし"、"往き"、"還り"）</param>
		public void SetFlowDirection(string value)
		{
			// Backup runs even when the text is not recognized and nothing changes.
			Backup();
			SetFlowDirectionNoBackup(value);
		}

		#region 流体方向を文字列で取得する.
		/// <summary>
		/// 流体方向を文字列で取得する
		/// XMLテーブルに記入された記号の数値に対応
		/// </summary>
		/// <returns>文字列で流体方向が返る</returns>
		public string GetFlowDirectionText()
		{
			// Exact inverse of SetFlowDirectionNoBackup; any other stored value gives "".
			int fd = flowDirection;
			if (fd == -1)
			{
				return "なし";
			}
			if (fd == 0)
			{
				return "還り";
			}
			if (fd == 1)
			{
				return "往き";
			}
			return "";
		}
		#endregion

		/// <summary>
		/// 配管サイズのキー値を元に保温厚を取得する
		/// </summary>
		/// <param name="sizeKey"></param>
		/// <returns></returns>
		public double GetPipeThermalInsulationThickness(double sizeKey)
		{
			// キー値がニアゼロ以下なら保温厚として0を返す
			if (Calc.IsNearZero(sizeKey) || sizeKey < 0)
			{
				GC.KeepAlive(this);
				return 0;
			}

			// 指定されたサイズ値のキーが見つかったらでその値を返す
			foreach (var key in pipeThermalInsulationThicknessDic.Keys)
			{
				// Returns the value of the first key, in the dictionary's enumeration order, that
				// is near sizeKey or larger than it; with keys inserted in ascending order, as the
				// property setter does, this is the next size up. For example, with {20:25, 50:40,
				// 100:50}, sizeKey 30 skips 20 and returns 40 for key 50; sizeKey 50 returns 40 as
				// a near match; sizeKey 150 matches no key and falls through to the over-size
				// thickness.
				if (Calc.IsNearValue(sizeKey, key))
				{
					var result = pipeThermalInsulationThicknessDic[key];
					GC.KeepAlive(this);
					return result;
				}

				if (sizeKey < key)
				{
					var result = pipeThermalInsulationThicknessDic[key];
					GC.KeepAlive(this);
					return result;
				}
			}

			// 該当するキーがない場合、指定された配管サイズ外の場合の保温の厚さを返す
			var valueResult = overSizePipeThermalInsulationThickness;
			GC.KeepAlive(this);
			return valueResult;
		}

		/// <summary>
		/// ダクトサイズのキー値を元に保温厚を取得する
		/// </summary>
		/// <param name="sizeKey"></param>
		/// <returns></returns>
		public double GetDuctThermalInsulationThickness(double sizeKey)
		{
			// キー値がニアゼロ以下なら保温厚として0を返す
			if (Calc.IsNearZero(sizeKey) || sizeKey < 0)
			{
				GC.KeepAlive(this);
				return 0;
			}

			// 指定されたサイズ値のキーが見つかったらでその値を返す
			foreach (var key in ductThermalInsulationThicknessDic.Keys)
			{
				// Same walk as the pipe lookup, applied to the duct table; for example, with
				// {300:25, 600:50}, sizeKey 450 returns 50.
				if (Calc.IsNearValue(sizeKey, key))
				{
					var result = ductThermalInsulationThicknessDic[key];
					GC.KeepAlive(this);
					return result;
				}

				if (sizeKey < key)
				{
					var result = ductThermalInsulationThicknessDic[key];
					GC.KeepAlive(this);
					return result;
				}
			}

			// 該当するキーがない場合、指定されたダクトサイズ外の場合の保温の厚さを返す
			var valueResult = overSizeDuctThermalInsulationThickness;
			GC.KeepAlive(this);
			return valueResult;
		}

		/// <summary>
		/// Noteの符号に記載する文字列を取得する.
		/// 電気の場合は空文字を返す。
		/// ManualCodeに文字が入っていたらそれを返す。
		/// 入っていなかったらPurposeTypeからXMLの該当する用途名称を返す。
		/// </summary>
		/// <returns>Noteの符号に記載する文字列</returns>
		public string GetNoteTextCode()
		{
			// Electric purposes always return "". Otherwise a non-empty ManualCode wins over the
			// purpose list's display name, and QuoteCode is not applied here.
			if (IsElectric())
			{
				return "";
			}
			if (!string.IsNullOrEmpty(ManualCode))
			{
				GC.KeepAlive(this);
				return ManualCode;
			}
			string displayNameOfPurposeType = Application.PurposeList.GetDisplayNameOfPurposeType(PurposeType);
			GC.KeepAlive(this);
			return displayNameOfPurposeType;
		}

		/// <summary>
		/// このインスタンスに設定されている情報の集合を取得します。
		/// </summary>
		/// <returns></returns>
		public PurposeInfo GetPurposeInfo()
		{
			// Most fields are read directly, but BeBridgeCode5 goes through its getter and may be
			// derived lazily. The subset is recorded by name, which the one-argument
			// SetPurposeInfo resolves back to an ID.
			var info = new PurposeInfo();
			info.Category = category;
			info.PurposeType = purposeType;
			info.Name = name;
			info.SetBeBridgeCode5(Application.CEQPurposeList, BeBridgeCode5);
			info.SectionMarkType = sectionMarkType;
			info.FlowDirection = flowDirection;
			var subset = SubSet;
			if (subset != null)
			{
				info.SubSetName = subset.Name;
			}
			info.PenColor = penColor;
			info.PenWidth = penWidth;
			info.ManualCode = manualCode;
			info.QuoteCode = quoteCode;
			info.CodePartsPath = codePartsPath;
			info.SinglePenPattern = singlePenPattern;
			info.SinglePenWidth = singlePenWidth;
			// The raw field is exported, not the normalized getter value that Copy and Write use.
			info.JointMarkSubSet = jointMarkSubSet;

			var optionSource = option;
			if (optionSource != null)
			{
				// Without an option, info.Option keeps whatever PurposeInfo starts with.
				info.Option = optionSource.Clone();
			}

			info.LayerFolder = layerFolder;

			var sizeSource = size;
			// An empty or missing size is exported as an empty category with three zeros, which
			// SetPurposeInfo reads back as no size.
			if (sizeSource != null && !sizeSource.IsEmpty())
			{
				info.SizeCategory = size.Category;
				size.Get(ref info.Size1, ref info.Size2, ref info.Size3);
			}
			else
			{
				info.SizeCategory = "";
				info.Size1 = info.Size2 = info.Size3 = 0;
			}
			info.HeightFlag = heightFlag;
			info.Height = height;
			info.PackingLength = packingLength;
			info.UsePacking = usePacking;
			info.IsAddThermalInsulationThickness = isAddThermalInsulationThickness;

			//配管の保温厚コレクションをコピーする
			info.PipeThermalInsulationThicknessDic = new Dictionary<double, double>();
			// Entries are copied one by one into a new dictionary, so the info and this entity
			// never share a table.
			foreach (var key in pipeThermalInsulationThicknessDic.Keys)
			{
				info.PipeThermalInsulationThicknessDic[key] = pipeThermalInsulationThicknessDic[key];
			}
			info.OverSizePipeThermalInsulationThickness = overSizePipeThermalInsulationThickness;

			//ダクトの保温厚コレクションをコピーする
			info.DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
			foreach (var key in ductThermalInsulationThicknessDic.Keys)
			{
				info.DuctThermalInsulationThicknessDic[key] = ductThermalInsulationThicknessDic[key];
			}
			info.OverSizeDuctThermalInsulationThickness = overSizeDuctThermalInsulationThickness;
			return info;
		}

		/// <summary>
		/// 指定した表示部品テーブルのIDを適用して、PurposeInfoからこのインスタンスへ
		/// プロパティの値を設定する。
		/// </summary>
		/// <param name="info"></param>
		/// <param name="subsetID"></param>
		/// <returns>true:適用できた/false:適用できなかった</returns>
		public bool SetPurposeInfo(PurposeInfo info, uint subsetID)
		{
			if (info == null)
			{
				return false;
			}

			// One Backup covers the whole import; the fields below are written directly, without
			// the per-property Backup checks.
			Backup();

			category = info.Category;
			purposeType = info.PurposeType;
			name = info.Name;
			// Assigned through the property after category, so Kind already reflects the new
			// category when the numeric code is recalculated; this setter may call Backup a second
			// time.
			BeBridgeCode5 = info.GetBeBridgeCode5(Application.CEQPurposeList);
			sectionMarkType = info.SectionMarkType;
			flowDirection = info.FlowDirection;
			// The ID comes from the argument; info.SubSetName is ignored by this overload.
			subSetID = subsetID;
			penColor = info.PenColor;
			penWidth = info.PenWidth;
			manualCode = info.ManualCode;
			quoteCode = info.QuoteCode;
			codePartsPath = info.CodePartsPath;
			singlePenPattern = info.SinglePenPattern;
			singlePenWidth = info.SinglePenWidth;
			jointMarkSubSet = info.JointMarkSubSet;
			var optionSource = info.Option;
			// When info carries no option, the current option is kept rather than cleared.
			if (optionSource != null)
			{
				option = optionSource.Clone();
			}
			layerFolder = info.LayerFolder;

			// The size is always replaced. It is filled only when the category is non-empty and
			// Size1 is nonzero; for example, Size1 = 0 leaves an empty size, and Height then falls
			// back to the purpose list's design height.
			size = new Size();
			if (!string.IsNullOrEmpty(info.SizeCategory) && info.Size1 != 0)
			{
				size.Category = info.SizeCategory;
				size.Set(new double[] { info.Size1, info.Size2, info.Size3 });
			}

			heightFlag = info.HeightFlag;
			height = info.Height;
			packingLength = info.PackingLength;
			usePacking = info.UsePacking;
			isAddThermalInsulationThickness = info.IsAddThermalInsulationThickness;

			//配管の保温厚コレクションをコピーする
			pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
			foreach (var key in info.PipeThermalInsulationThicknessDic.Keys)
			{
				pipeThermalInsulationThicknessDic[key] = info.PipeThermalInsulationThicknessDic[key];
			}
			overSizePipeThermalInsulationThickness = info.OverSizePipeThermalInsulationThickness;

			//ダクトの保温厚コレクションをコピーする
			ductThermalInsulationThicknessDic = new Dictionary<double, double>();
			foreach (var key in info.DuctThermalInsulationThicknessDic.Keys)
			{
				ductThermalInsulationThicknessDic[key] = info.DuctThermalInsulationThicknessDic[key];
			}
			overSizeDuctThermalInsulationThickness = info.OverSizeDuctThermalInsulationThickness;

			//用途リストに従って流体方向を更新する
			UpdateFlowDirectionByPurposeList();

			// Returns true for any non-null info. By this point UpdateFlowDirectionByPurposeList
			// has replaced info.FlowDirection with the list's direction whenever the list has an
			// entry for the new category and type.
			return true;
		}

		/// <summary>
		/// このインスタンスにPurposeInfoの情報を設定する。
		/// </summary>
		/// <param name="info"></param>
		/// <returns>存在する部品テーブル名と一致した場合はそのパーツを設定してTrueを返す</returns>
		public bool SetPurposeInfo(PurposeInfo info)
		{
			if (info == null)
			{
				return false;
			}

			Backup();

			category = info.Category;
			purposeType = info.PurposeType;
			name = info.Name;
			BeBridgeCode5 = info.GetBeBridgeCode5(Application.CEQPurposeList);
			sectionMarkType = info.SectionMarkType;
			flowDirection = info.FlowDirection;

			// Takes the first PartsSubSet, in FindEntities order, whose name matches exactly. With
			// no name or no match, the previous subSetID is kept rather than reset to 0.
			if (!string.IsNullOrEmpty(info.SubSetName))
			{
				foreach (PartsSubSet subset in FindEntities(typeof(PartsSubSet)).Values)
				{
					if (subset.Name == info.SubSetName)
					{
						subSetID = subset.ID;
						break;
					}
				}
			}

			penColor = info.PenColor;
			penWidth = info.PenWidth;
			manualCode = info.ManualCode;
			quoteCode = info.QuoteCode;
			codePartsPath = info.CodePartsPath;
			singlePenPattern = info.SinglePenPattern;
			singlePenWidth = info.SinglePenWidth;
			jointMarkSubSet = info.JointMarkSubSet;
			var optionSource = info.Option;
			if (optionSource != null)
			{
				option = optionSource.Clone();
			}
			layerFolder = info.LayerFolder;

			size = new Size();
			if (!string.IsNullOrEmpty(info.SizeCategory) && info.Size1 != 0)
			{
				size.Category = info.SizeCategory;
				size.Set(new double[] { info.Size1, info.Size2, info.Size3 });
			}

			heightFlag = info.HeightFlag;
			height = info.Height;
			packingLength = info.PackingLength;
			usePacking = info.UsePacking;
			isAddThermalInsulationThickness = info.IsAddThermalInsulationThickness;

			//配管の保温厚コレクションをコピーする
			pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
			foreach (var key in info.PipeThermalInsulationThicknessDic.Keys)
			{
				pipeThermalInsulationThicknessDic[key] = info.PipeThermalInsulationThicknessDic[key];
			}
			overSizePipeThermalInsulationThickness = info.OverSizePipeThermalInsulationThickness;

			//ダクトの保温厚コレクションをコピーする
			ductThermalInsulationThicknessDic = new Dictionary<double, double>();
			foreach (var key in info.DuctThermalInsulationThicknessDic.Keys)
			{
				ductThermalInsulationThicknessDic[key] = info.DuctThermalInsulationThicknessDic[key];
			}
			overSizeDuctThermalInsulationThickness = info.OverSizeDuctThermalInsulationThickness;

			//用途リストに従って流体方向を更新する
			UpdateFlowDirectionByPurposeList();

			return true;
		}

		/// <summary>
		/// エンティティ変換を行う
		/// PurposeTypeを変換後の用途名に置き換える
		/// </summary>
		public void EntityConvert()
		{
			Backup();
			// Backup runs first, and the PurposeType setter may call Backup again if ChainedItems
			// maps the type to a new name.
			PurposeType = ChainedItems.GetConvertPurposeType(PurposeType);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// エンティティ変換を行う
		/// 配管以外の用途では胴詰めを無効にする。
		/// </summary>
		public void EntityConvert0800000E()
		{
			// Goes through the UsePacking property, so only an actual change records a Backup.
			if (!IsPipe())
			{
				UsePacking = false;
			}
		}

		/// <summary>
		/// エンティティ変換を行う
		/// 手動補記号がある場合はダブルクォートでくくるように設定する
		/// </summary>
		public void EntityConvert0A010000()
		{
			// QuoteCode ends up true exactly when ManualCode is non-empty.
			if (!string.IsNullOrEmpty(ManualCode))
			{
				QuoteCode = true;
			}
			else
			{
				QuoteCode = false;
			}
		}

		/// <summary>
		/// ダウンコンバート
		/// スパイラル3,スパイラル1をスパイラルに直す
		/// </summary>
		public void EntityDownConvert2015To2013()
		{
			string value = "スパイラル3";
			// Reads the normalized getter, so a purpose of type 冷媒 reads as 冷媒 and is left alone;
			// names other than the two listed return without a Backup.
			if (!(JointMarkSubSet == value))
			{
				value = "スパイラル1";
				if (!(JointMarkSubSet == value))
				{
					return;
				}
			}
			Backup();
			JointMarkSubSet = "スパイラル";
		}

		/// <summary>
		/// ダウンコンバート時に、追加記号ありで手動記号が空の場合は
		/// XMLに登録されている用途名称を手動記号に入れる
		/// </summary>
		public void EntityDownConvertKeepPurposeMark2025To2024()
		{
			// A quoted purpose with an empty manual code receives the purpose list's display name;
			// an unquoted purpose has its manual code cleared, each through the ManualCode
			// property.
			if (QuoteCode)
			{
				// 追加記号ありの場合
				if (string.IsNullOrEmpty(ManualCode))
				{
					// 手動記号が空だったらマスデータの用途名称を入れる
					ManualCode = Application.PurposeList.GetDisplayNameOfPurposeType(PurposeType);
				}
			}
			else
			{
				// 追加記号なしの場合
				ManualCode = "";
			}
		}
		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// バックアップを取らずに流体方向を文字列で設定する。
		/// </summary>
		/// <param name="value">流体方向（"なし"、"往き"、"還り"）</param>
		private void SetFlowDirectionNoBackup(string value)
		{
			// Any text other than the three recognized values leaves flowDirection unchanged, and
			// no Backup is made here.
			if (value == "なし")
			{
				flowDirection = -1;
			}
			else if (value == "往き")
			{
				flowDirection = 1;
			}
			else if (value == "還り")
			{
				flowDirection = 0;
			}
		}

		/// <summary>
		/// 用途リストに登録された流体方向でこのインスタンスの流体方向を更新する。
		/// </summary>
		private void UpdateFlowDirectionByPurposeList()
		{
			// The lookup uses the raw fields; with no matching entry, or an unrecognized direction
			// text, flowDirection keeps its current value. Because it runs after SetPurposeInfo
			// and Read, the list's direction takes priority over imported or stored values.
			Tools.PurposeItem purposeItem = Application.PurposeList[category, purposeType];
			if (purposeItem != null)
			{
				SetFlowDirectionNoBackup(purposeItem.FlowDirection);
			}
		}

		#endregion Private Methods

		#region Public Override Methods

		public override DbEntity Clone()
		{
			// The clone is a new Purpose filled through Copy, so it starts with constructor
			// defaults before the copy overwrites them.
			var clone = new Purpose();
			clone.Copy(this);
			return clone;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			// The base part is copied first; a source that is not a Purpose gets only that base
			// part copied.
			base.Copy(sourceEntity);
			var entity = sourceEntity as Purpose;
			if (entity != null)
			{
				category = entity.category;
				purposeType = entity.purposeType;
				name = entity.name;
				beBridgeCode = entity.beBridgeCode;
				beBridgeCode5 = entity.beBridgeCode5;
				sectionMarkType = entity.sectionMarkType;
				flowDirection = entity.flowDirection;
				penColor = entity.penColor;
				penWidth = entity.penWidth;
				manualCode = entity.manualCode;
				quoteCode = entity.quoteCode;
				codePartsPath = entity.codePartsPath;
				subSetID = entity.subSetID;
				singlePenPattern = entity.singlePenPattern;
				singlePenWidth = entity.singlePenWidth;
				// Copied through the normalized getter, so the clone stores "冷媒" or "" where the
				// source getter would return them.
				jointMarkSubSet = entity.JointMarkSubSet;
				var option_with_source = entity.option;
				if (option_with_source != null)
				{
					// The option is cloned, and a source with no option clears this one to null.
					option = option_with_source.Clone();
				}
				else
				{
					option = null;
				}
				layerFolder = entity.layerFolder;
				// An existing Size object is reused and filled by Copy; a new one is created only
				// when none exists.
				if (size == null)
				{
					size = new Size();
				}
				size.Copy(entity.size);
				heightFlag = entity.heightFlag;
				height = entity.height;
				packingLength = entity.packingLength;
				usePacking = entity.usePacking;
				isAddThermalInsulationThickness = entity.IsAddThermalInsulationThickness;

				// Fresh dictionaries are built so that the clone and the source do not share
				// thickness tables.
				pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
				foreach (var key in entity.pipeThermalInsulationThicknessDic.Keys)
				{
					pipeThermalInsulationThicknessDic[key] = entity.pipeThermalInsulationThicknessDic[key];
				}
				overSizePipeThermalInsulationThickness = entity.overSizePipeThermalInsulationThickness;
				ductThermalInsulationThicknessDic = new Dictionary<double, double>();
				foreach (var key in entity.ductThermalInsulationThicknessDic.Keys)
				{
					ductThermalInsulationThicknessDic[key] = entity.ductThermalInsulationThicknessDic[key];
				}
				overSizeDuctThermalInsulationThickness = entity.overSizeDuctThermalInsulationThickness;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// Keys must match those used by Write; note that manualCode is stored under "Code".
			reader.ReadString("Category", ref category);
			reader.ReadString("PurposeType", ref purposeType);
			reader.ReadString("Name", ref name);
			reader.ReadUInt32("BeBridgeCode", ref beBridgeCode);
			reader.ReadString("BeBridgeCode5", ref beBridgeCode5);
			reader.ReadInt32("SectionMarkType", ref sectionMarkType);
			reader.ReadInt32("FlowDirection", ref flowDirection);
			reader.ReadInt16("PenColor", ref penColor);
			reader.ReadInt16("PenWidth", ref penWidth);
			reader.ReadString("Code", ref manualCode);
			reader.ReadBoolean("QuoteCode", ref quoteCode);
			reader.ReadString("CodePartsPath", ref codePartsPath);
			reader.ReadID("SubSetID", ref subSetID);
			reader.ReadInt16("SinglePenPattern", ref singlePenPattern);
			reader.ReadInt16("SinglePenWidth", ref singlePenWidth);
			reader.ReadString("JointMarkSubSet", ref jointMarkSubSet);
			bool exist = false;
			int i;
			// A boolean flag says whether option values follow under the "Option." prefix. When it
			// is absent the option becomes null, and the next Option read creates an empty one.
			reader.ReadBoolean("Option", ref exist);
			if (exist)
			{
				option = new SettingsProvider();
				option.Read(reader, "Option.");
			}
			else
			{
				option = null;
			}
			reader.ReadString("LayerFolder", ref layerFolder);
			exist = false;
			// Same presence-flag scheme for the size, using the "Size." prefix; an absent size
			// leaves the field null.
			reader.ReadBoolean("Size", ref exist);
			if (exist)
			{
				size = new Size();
				size.Read(reader, "Size.");
			}
			else
			{
				size = null;
			}
			reader.ReadInt32("HeightFlag", ref heightFlag);
			reader.ReadDouble("Height", ref height);
			reader.ReadDouble("PackingLength", ref packingLength);
			reader.ReadBoolean("UsePacking", ref usePacking);
			reader.ReadBoolean("IsAddThermalInsulationThickness", ref isAddThermalInsulationThickness);

			//配管の保温厚コレクションをシリアライズから復元する
			int count = 0;
			// The count is followed by Key{i}/Value{i} pairs for i from 0; entries are added to
			// the existing dictionary, and a repeated key overwrites the earlier value.
			reader.ReadInt32("PipeThermalInsulationThicknessCount", ref count);
			for (i = 0; i < count; i++)
			{
				double key = 0;
				double value = 0;
				string keyName = "PipeThermalInsulationThicknessKey";
				reader.ReadDouble(keyName + i.ToString(), ref key);
				string thicknessName = "PipeThermalInsulationThicknessValue";
				reader.ReadDouble(thicknessName + i.ToString(), ref value);
				pipeThermalInsulationThicknessDic[key] = value;
			}
			reader.ReadDouble("OverSizePipeThermalInsulationThickness", ref overSizePipeThermalInsulationThickness);

			//ダクトの保温厚コレクションをシリアライズから復元する
			reader.ReadInt32("DuctThermalInsulationThicknessCount", ref count);
			// The duct table is read the same way, under its own count and key names.
			for (i = 0; i < count; i++)
			{
				double key = 0;
				double value = 0;
				string keyName = "DuctThermalInsulationThicknessKey";
				reader.ReadDouble(keyName + i.ToString(), ref key);
				string thicknessName = "DuctThermalInsulationThicknessValue";
				reader.ReadDouble(thicknessName + i.ToString(), ref value);
				ductThermalInsulationThicknessDic[key] = value;
			}
			reader.ReadDouble("OverSizeDuctThermalInsulationThickness", ref overSizeDuctThermalInsulationThickness);

			//用途リストに従って流体方向を更新する
			UpdateFlowDirectionByPurposeList();
		}

		public override void Write(DictionaryWriter writer)
		{
			// Key names and order mirror Read, including the presence flags for Option and Size
			// and the numbered thickness pairs.
			base.Write(writer);
			writer.WriteString("Category", category);
			writer.WriteString("PurposeType", purposeType);
			writer.WriteString("Name", name);
			writer.WriteUInt32("BeBridgeCode", beBridgeCode);
			writer.WriteString("BeBridgeCode5", beBridgeCode5);
			writer.WriteInt32("SectionMarkType", sectionMarkType);
			writer.WriteInt32("FlowDirection", flowDirection);
			writer.WriteInt16("PenColor", penColor);
			writer.WriteInt16("PenWidth", penWidth);
			writer.WriteString("Code", manualCode);
			writer.WriteBoolean("QuoteCode", quoteCode);
			writer.WriteString("CodePartsPath", codePartsPath);
			writer.WriteID("SubSetID", subSetID);
			writer.WriteInt16("SinglePenPattern", singlePenPattern);
			writer.WriteInt16("SinglePenWidth", singlePenWidth);
			// Written through the normalized getter, unlike GetPurposeInfo, which exports the raw
			// field.
			writer.WriteString("JointMarkSubSet", JointMarkSubSet);
			if (option != null)
			{
				writer.WriteBoolean("Option", true);
				option.Write(writer, "Option.");
			}
			else
			{
				writer.WriteBoolean("Option", false);
			}
			writer.WriteString("LayerFolder", layerFolder);
			if (size != null)
			{
				writer.WriteBoolean("Size", true);
				size.Write(writer, "Size.");
			}
			else
			{
				writer.WriteBoolean("Size", false);
			}
			writer.WriteInt32("HeightFlag", heightFlag);
			writer.WriteDouble("Height", height);
			writer.WriteDouble("PackingLength", packingLength);
			writer.WriteBoolean("UsePacking", usePacking);
			writer.WriteBoolean("IsAddThermalInsulationThickness", isAddThermalInsulationThickness);

			//配管の保温厚コレクションをシリアライズする
			int count = pipeThermalInsulationThicknessDic.Count;
			// The count is written first, then each pair is numbered from 0 in enumeration order,
			// which is exactly what Read consumes.
			writer.WriteInt32("PipeThermalInsulationThicknessCount", count);
			int i = 0;
			foreach (var key in pipeThermalInsulationThicknessDic.Keys)
			{
				string keyName = "PipeThermalInsulationThicknessKey";
				writer.WriteDouble(keyName + i.ToString(), key);
				string thicknessName = "PipeThermalInsulationThicknessValue";
				writer.WriteDouble(thicknessName + i.ToString(), pipeThermalInsulationThicknessDic[key]);
				i = i + 1;
			}
			writer.WriteDouble("OverSizePipeThermalInsulationThickness", overSizePipeThermalInsulationThickness);

			//ダクトの保温厚コレクションをシリアライズする
			count = ductThermalInsulationThicknessDic.Count;
			writer.WriteInt32("DuctThermalInsulationThicknessCount", count);
			i = 0;
			foreach (var key in ductThermalInsulationThicknessDic.Keys)
			{
				string keyName = "DuctThermalInsulationThicknessKey";
				writer.WriteDouble(keyName + i.ToString(), key);
				string thicknessName = "DuctThermalInsulationThicknessValue";
				writer.WriteDouble(thicknessName + i.ToString(), ductThermalInsulationThicknessDic[key]);
				i = i + 1;
			}
			writer.WriteDouble("OverSizeDuctThermalInsulationThickness", overSizeDuctThermalInsulationThickness);
			GC.KeepAlive(this);
		}

		public override bool GetParameter(string name, ref string value)
		{
			// Base parameters come first; "Name" is the only one added here, and any other unknown
			// name returns false.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			bool result = false;
			if (name == "Name")
			{
				value = Name;
				result = true;
			}
			return result;
		}

		public override bool SetParameter(string name, string value)
		{
			// No parameters of its own are settable; everything is left to the base class.
			return base.SetParameter(name, value);
		}

		public override bool CheckParameters(StringCollection errs)
		{
			// Always reports success and adds nothing to errs.
			return true;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			return base.GetPropertyIDs(arg);
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			return base.GetPropertyState(propertyID);
		}

		public override void ReplacedPatternNo(Int16Dictionary patternNoDictionary)
		{
			// A mapped pattern number is replaced by its new number; an unmapped number that is
			// not a valid pattern index becomes 1, the constructor default; a valid unmapped
			// number stays. Both go through the property, so Backup runs on change.
			if (patternNoDictionary.ContainsKey(SinglePenPattern))
			{
				SinglePenPattern = patternNoDictionary[SinglePenPattern];
			}
			else if (!Patterns.Patterns.IsEnableIndex(SinglePenPattern))
			{
				SinglePenPattern = 1;
			}
		}

		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);
			// Remaps the subset link when the replacement dictionary contains its ID; the field is
			// written directly, without Backup, and unmapped IDs stay as they are.
			uint key = subSetID;
			if (info.Dictionary.ContainsKey(key))
			{
				key = subSetID;
				subSetID = info.Dictionary[key];
			}
			GC.KeepAlive(this);
		}

		public override string ToString()
		{
			// Returns Name, which is null for a purpose that has never been named.
			return Name;
		}

		#endregion Public Override Methods

		#region Public Operator

		/// <summary>
		/// Two nulls are equal, and one null is not. A non-Purpose objA returns false even when
		/// objB is a Purpose; otherwise the instance Equals decides, so calls written as
		/// Purpose.Equals(a, b) bind here.
		/// </summary>
		public static bool Equals(object objA, object objB)
		{
			if (objA == null)
			{
				return objB == null;
			}
			if (objB == null)
			{
				return false;
			}
			if (object.ReferenceEquals(objA, objB))
			{
				return true;
			}
			var a = objA as Purpose;
			if (a != null)
			{
				return a.Equals(objB);
			}
			return false;
		}
		/// <summary>
		/// 表示部品テーブルのIDも含めて等しいかを判断する
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>true:等しい / false:等しくない</returns>
		public override bool Equals(object obj)
		{
			// Requires every compared value to match, plus an identical SubSetID.
			if (!EqualsWithoutSubset(obj))
			{
				return false;
			}
			var target = obj as Purpose;
			if (target == null)
			{
				return false;
			}
			if (SubSetID != target.SubSetID)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// ダイアログで用途が変更されているかのを判断する際に表示部品テーブルのIDは含めたくないため、
		/// 表示部品テーブルのIDを無視してまったく同じ値になっているかを判断する
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>true:等しい / false:等しくない</returns>
		public bool EqualsWithoutSubset(object obj)
		{
			// Compares through properties, so derived values take part: BeBridgeCode5 may be
			// filled lazily on both sides, JointMarkSubSet is normalized, Size includes subset
			// defaults, Height may come from the purpose list, and the Option getter creates a
			// provider on either side that has none.
			var target = obj as Purpose;
			if (target == null)
			{
				return false;
			}
			if (Category != target.Category)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (PurposeType != target.PurposeType)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Name != target.Name)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (BeBridgeCode5 != target.BeBridgeCode5)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (SectionMarkType != target.SectionMarkType)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (FlowDirection != target.FlowDirection)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (PenColor != target.PenColor)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (PenWidth != target.PenWidth)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (ManualCode != target.ManualCode)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (QuoteCode != target.QuoteCode)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (CodePartsPath != target.CodePartsPath)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (SinglePenPattern != target.SinglePenPattern)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (SinglePenWidth != target.SinglePenWidth)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (JointMarkSubSet != target.JointMarkSubSet)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!SettingsProvider.Equal(Option, target.Option))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (LayerFolder != target.LayerFolder)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Size != null)
			{
				// Sizes are compared using the size table obtained from this entity's
				// DocumentSettings.
				if (!Size.IsEquals(target.Size, Size.GetSizeTable(DocumentSettings)))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (target.Size != null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (HeightFlag != target.HeightFlag)
			{
				GC.KeepAlive(this);
				return false;
			}
			// Design heights must match exactly, with no tolerance, unlike the over-size thickness
			// setters.
			if (Height != target.Height)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (PackingLength != target.PackingLength)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (UsePacking != target.UsePacking)
			{
				GC.KeepAlive(this);
				return false;
			}
			// Over-size thicknesses are compared exactly here, even though their setters treat
			// near values as equal.
			if (overSizePipeThermalInsulationThickness != target.overSizePipeThermalInsulationThickness)
			{
				return false;
			}

			bool temp;
			temp = isAddThermalInsulationThickness;

			if (temp != target.IsAddThermalInsulationThickness)
			{
				GC.KeepAlive(this);
				return false;
			}

			// The tables must have the same number of entries, and every key of the target must be
			// present here. Values are compared exactly, without
			// the tolerance used elsewhere.
			if (pipeThermalInsulationThicknessDic.Count != target.pipeThermalInsulationThicknessDic.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (var key in target.pipeThermalInsulationThicknessDic.Keys)
			{
				if (pipeThermalInsulationThicknessDic.ContainsKey(key))
				{
					var v = pipeThermalInsulationThicknessDic[key];
					if (v != target.pipeThermalInsulationThicknessDic[key])
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// The duct over-size thickness is checked before the duct table, in the same order as
			// the pipe checks.
			if (overSizeDuctThermalInsulationThickness != target.overSizeDuctThermalInsulationThickness)
			{
				return false;
			}
			if (ductThermalInsulationThicknessDic.Count != target.ductThermalInsulationThicknessDic.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (var key in target.ductThermalInsulationThicknessDic.Keys)
			{
				if (ductThermalInsulationThicknessDic.ContainsKey(key))
				{
					var v = ductThermalInsulationThicknessDic[key];
					if (v != target.ductThermalInsulationThicknessDic[key])
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		#endregion Public Operator
	}
}
