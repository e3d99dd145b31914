/*
 * Holds the material specifications of support-selection parts. There is one subclass of
 * SupportSelectionPartsMaterialInfo for each kind of material: insert or anchor, bolt, and the L,
 * C, Lip, H and Dactor steel sections. Each class writes its dimensions to a key/value parameter
 * list in GetMaterialParameters. CompareTo reads the same keys back from a supplied list and
 * returns 0 for a match, 1 for a favourable size relation, or -1 with isUnknown set when the
 * answer cannot be decided. Copy always runs the base copy before the subtype fields. Clone builds
 * a fresh instance under the given parent and fills it through Copy.
 */
using System;
using System.Collections.Generic;

using SpreadsheetGear;

using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 支持品リストの材料情報クラスです。
	/// </summary>
	public class SupportSelectionPartsMaterialSteelOfInsertInfo : SupportSelectionPartsMaterialInfo
	{
		/// <summary>
		/// Compared for strict equality in CompareTo; a mismatch is reported as unknown instead of
		/// being ordered.
		/// </summary>
		public bool IsAnchorBolt;
		/// <summary>
		/// Checked together with Size: a favourable or unfavourable result needs both values to
		/// differ in the same direction.
		/// </summary>
		public int Count;
		/// <summary>
		/// Written under the "Type" key and compared through StringConvert.IsEqualString. It stays
		/// null until assigned or copied.
		/// </summary>
		public string Type;
		/// <summary>
		/// The second quantity of the paired Count/Size ordering test in CompareTo.
		/// </summary>
		public int Size;

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public
		SupportSelectionPartsMaterialSteelOfInsertInfo(SupportSelectionPartsInfo parent)
			: base(parent)
		{

		}

		/// <summary>
		/// マテリアルの仕様情報を取得する。
		/// </summary>
		/// <returns>パラメータリスト</returns>
		public override List<SupportSelectionParameter>
		GetMaterialParameters()
		{
			// パラメータリストを作成
			var list = new List<SupportSelectionParameter>();

			// These key strings are the exact ones CompareTo searches for, so renaming a key on
			// only one side stops the values from matching.
			list.Add(new SupportSelectionParameter("IsAnchorBolt", IsAnchorBolt));
			list.Add(new SupportSelectionParameter("Count", Count));
			// Unlike the steel-section classes, the "Type" entry here carries this field's own
			// value rather than a fixed class tag.
			list.Add(new SupportSelectionParameter("Type", Type));
			list.Add(new SupportSelectionParameter("Size", Size));

			GC.KeepAlive(this);
			// 作成内容を返す
			return list;
		}

		/// <summary>
		/// 指定の値が変換された内容に一致するか確認する。
		/// </summary>
		/// <param name="values">比較する値のリストを指定する。</param>
		/// <param name="isUnknown">不明な値が存在した時はtrueを返します。</param>
		/// <returns>0:一致、-1:不一致、1:肯定的一致</returns>
		public override int
		CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
		{
			// 基本クラスの処理
			if (base.CompareTo(values, ref isUnknown) < 0)
			{
				// A negative base result ends the comparison before any derived key is read, and
				// isUnknown is left as the base set it.
				return -1;
			}

			// 変数を初期化
			bool isIsAnchorBolt = false;
			// Each flag records that its key was seen, so a missing key can be told apart from a
			// real value of false, 0 or null.
			bool isCount = false;
			bool isType = false;
			bool isSize = false;
			bool isAnchorBolt = false;
			string type = null;
			int count = 0;
			int size = 0;

			// 指定リストを確認
			foreach (var item in values)
			{
				// アンカーボルトの種類か？
				if (item.Key == "IsAnchorBolt")
				{
					// 値を取り出す
					isAnchorBolt = item.ValueToBoolean;
					// If the list holds the same key more than once, the last occurrence wins,
					// because each match just overwrites the local value.
					isIsAnchorBolt = true;
					continue;
				}

				// Keys are matched with string ==, which is ordinal and case-sensitive, so "count"
				// would not be recognised.
				if (item.Key == "Count")
				{
					// 値を取り出す
					count = item.ValueToInt32;
					isCount = true;
					continue;
				}

				// 種類の文字列取り出す
				if (item.Key == "Type")
				{
					// Type is taken as the raw Value string without conversion, unlike the typed
					// accessors used for the other keys.
					type = item.Value;
					isType = true;
					continue;
				}
				// サイズの値を取り出す
				if (item.Key == "Size")
				{
					// Size is the last test in the loop, so it needs no continue.
					size = item.ValueToInt32;
					isSize = true;
				}
			}

			// 必要な情報か？
			if (isIsAnchorBolt && isCount && isType && isSize)
			{
				// アンカーボルトの種類が一致するか？
				if (IsAnchorBolt != isAnchorBolt)
				{
					// isUnknown is only ever set to true here and never cleared, so the caller
					// must start it at false and can gather it over several calls.
					isUnknown = true;
					return -1;
				}
				// 種類の文字列が一致するか？
				if (!(StringConvert.IsEqualString(Type, type)))
				{
					// 一致しない
					isUnknown = true;
					GC.KeepAlive(this);
					return -1;
				}
				// 数量が一致するか？
				if (this.Count != count || Size != size)
				{
					// 大小関係が一致するか？
					if (this.Count < count && Size < size)
					{
						// 肯定的
						return 1;
					}
					// 大小関係が一致するか？
					if (this.Count > count && Size > size)
					{
						// 否定的
						return -1;
					}
					// 数量が不一致
					isUnknown = true;
					// Reached when the two differences point different ways, or when one of them
					// is equal. For example, Count 2 vs 4 with Size 10 vs 12 returns 1 above, and
					// Count 5 vs 4 with Size 14 vs 12 returns -1. Count 2 vs 2 with Size 10 vs 12
					// ends up here as unknown.
					return -1;
				}

				// 一致
				return 0;
			}

			// 不明
			isUnknown = true;
			GC.KeepAlive(this);
			
			// Reached when any of the four keys is absent from the list. A partial specification
			// is never matched or ordered.
			return -1;
		}

		/// <summary>
		/// 指定された情報を複製する。
		/// </summary>
		/// <param name="source">複写元を指定する。</param>
		public override void
		Copy(SupportSelectionPartsMaterialInfo source)
		{
			// 基本クラスの処理
			base.Copy(source);

			// 鉄骨生成情報であるか？
			if (source is SupportSelectionPartsMaterialSteelOfInsertInfo info)
			{
				// Runs only when the source is this same concrete type. Any other material type
				// leaves these four fields as they were after the base copy.
				this.IsAnchorBolt = info.IsAnchorBolt;
				Count = info.Count;
				Type = info.Type;
				Size = info.Size;
			}
		}

		/// <summary>
		/// マテリアル情報を生成する。
		/// </summary>
		/// <returns>生成したマテリアル情報を返す。</returns>
		public override SupportSelectionPartsMaterialInfo
		Clone(SupportSelectionPartsInfo parent)
		{
			// 鋼材情報を生成
			var info = new SupportSelectionPartsMaterialSteelOfInsertInfo(parent);
			// 内容を複製
			info.Copy(this);
			// 生成した情報を返す
			return info;
		}
	}

	/// <summary>
	/// 支持品リストの材料情報クラスです。
	/// </summary>
	public class SupportSelectionPartsMaterialSteelOfBoltInfo : SupportSelectionPartsMaterialInfo
	{
		/// <summary>
		/// Equality uses Calc.IsNearValue. Ordering uses a fixed margin of 0.001 on the requested
		/// value.
		/// </summary>
		public double Diameter;

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public
		SupportSelectionPartsMaterialSteelOfBoltInfo(SupportSelectionPartsInfo parent)
			: base(parent)
		{

		}

		/// <summary>
		/// マテリアルの仕様情報を取得する。
		/// </summary>
		/// <returns>パラメータリスト</returns>
		public override List<SupportSelectionParameter>
		GetMaterialParameters()
		{
			// パラメータリストを作成
			var list = new List<SupportSelectionParameter>();

			// Fixed class tag under "Type". This class's CompareTo loop reads only the "Diameter"
			// key, so the tag is not checked by the derived code.
			list.Add(new SupportSelectionParameter("Type", "SteelOfBolt"));
			list.Add(new SupportSelectionParameter("Diameter", Diameter));

			GC.KeepAlive(this);

			// 作成内容を返す
			return list;
		}

		/// <summary>
		/// 指定の値が変換された内容に一致するか確認する。
		/// </summary>
		/// <param name="values">比較する値のリストを指定する。</param>
		/// <param name="isUnknown">不明な値が存在した時はtrueを返します。</param>
		/// <returns>0:一致、-1:不一致、1:肯定的一致</returns>
		public override int
			CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
		{
			// 基本クラスの処理
			if (base.CompareTo(values, ref isUnknown) < 0)
			{
				// A failing base comparison returns at once, before the diameter is looked for.
				return -1;
			}

			// 変数を初期化
			double diameter = 0.0;
			// Separates "no Diameter key given" from a requested diameter of 0.0.
			bool hasDiameter = false;

			// 指定リストを確認
			foreach (var item in values)
			{
				// アンカーボルトの径の文字列であるか？
				if (item.Key == "Diameter")
				{
					// 値を取り出す
					diameter = item.ValueDouble;
					// The loop has no break, so the whole list is scanned and a repeated Diameter
					// key keeps its last value.
					hasDiameter = true;
				}
			}

			// 必要な情報か？
			if (hasDiameter)
			{
				// 径が等しいか？
				if (Calc.IsNearValue(Diameter, diameter))
				{
					// 一致
					GC.KeepAlive(this);
					// When the values are not near each other, the margin tests below decide the
					// result. A stored 12 against a requested 16 gives 1 because 12 < 16.001, and
					// 20 against 16 gives -1 because 20 > 15.999.
					return 0;
				}
				// 小さい値であるか？
				if (Diameter < diameter + 0.001)
				{
					// 肯定的
					return 1;
				}
				// 大きい値であるか？
				if (Diameter > diameter - 0.001)
				{
					// 否定的
					return -1;
				}

				// 不明
				isUnknown = true;
				return -1;
			}

			// 不明
			isUnknown = true;
			GC.KeepAlive(this);
			// A list without a Diameter key cannot be judged, so it is flagged unknown.
			return -1;
		}

		/// <summary>
		/// 指定された情報を複製する。
		/// </summary>
		/// <param name="source">複写元を指定する。</param>
		public override void
		Copy(SupportSelectionPartsMaterialInfo source)
		{
			// 基本クラスの処理
			base.Copy(source);

			// 鉄骨生成情報であるか？
			if (source is SupportSelectionPartsMaterialSteelOfBoltInfo info)
			{
				// Copied only from another bolt material. Other source types keep this instance's
				// diameter.
				this.Diameter = info.Diameter;
			}
		}

		/// <summary>
		/// マテリアル情報を生成する。
		/// </summary>
		/// <returns>生成したマテリアル情報を返す。</returns>
		public override SupportSelectionPartsMaterialInfo
		Clone(SupportSelectionPartsInfo parent)
		{
			// 鋼材情報を生成
			var info = new SupportSelectionPartsMaterialSteelOfBoltInfo(parent);
			// 内容を複製
			info.Copy(this);
			// 生成した情報を返す
			return info;
		}
	}
	/// <summary>
	/// 支持品リストの材料情報クラスです。
	/// </summary>
	public class SupportSelectionPartsMaterialSteelOfLTypeInfo : SupportSelectionPartsMaterialInfo
	{
		/// <summary>
		/// SizeA, SizeB, SizeT1 and SizeT2 are always judged as a group in CompareTo; no single
		/// dimension decides the result by itself.
		/// </summary>
		public double SizeA;
		public double SizeB;
		public double SizeT1;
		public double SizeT2;

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public
		SupportSelectionPartsMaterialSteelOfLTypeInfo(SupportSelectionPartsInfo parent)
			: base(parent)
		{

		}

		/// <summary>
		/// マテリアルの仕様情報を取得する。
		/// </summary>
		/// <returns>パラメータリスト</returns>
		public override List<SupportSelectionParameter>
		GetMaterialParameters()
		{
			// パラメータリストを作成
			var list = new List<SupportSelectionParameter>();

			// Fixed class tag "SteelOfLType", followed by the four dimensions under the keys
			// CompareTo reads.
			list.Add(new SupportSelectionParameter("Type", "SteelOfLType"));
			list.Add(new SupportSelectionParameter("SizeA", SizeA));
			list.Add(new SupportSelectionParameter("SizeB", SizeB));
			list.Add(new SupportSelectionParameter("SizeT1", SizeT1));
			list.Add(new SupportSelectionParameter("SizeT2", SizeT2));

			GC.KeepAlive(this);

			// 作成内容を返す
			return list;
		}

		/// <summary>
		/// 指定の値が変換された内容に一致するか確認する。
		/// </summary>
		/// <param name="values">比較する値のリストを指定する。</param>
		/// <param name="isUnknown">不明な値が存在した時はtrueを返します。</param>
		/// <returns>0:一致、-1:不一致、1:肯定的一致</returns>
		public override int
		CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
		{
			// 基本クラスの処理
			if (base.CompareTo(values, ref isUnknown) < 0)
			{
				// A negative base result short-circuits the comparison of the section dimensions.
				return -1;
			}

			// 変数を初期化
			double sizeA = 0, sizeB = 0, sizeT1 = 0, sizeT2 = 0;
			// Presence flags, so that a requested dimension of 0 is not mistaken for a missing
			// key.
			bool hasSizeA = false, hasSizeB = false, hasSizeT1 = false, hasSizeT2 = false;

			// 指定リストを確認
			foreach (var item in values)
			{
				// サイズＡの文字列取り出す
				if (item.Key == "SizeA")
				{
					// 値を取り出す
					sizeA = item.ValueDouble;
					hasSizeA = true;
					// continue skips the remaining key tests once one has matched. Unrecognised
					// keys such as "Type" fall through every test and are ignored.
					continue;
				}
				
				// The key comparison is ordinal and case-sensitive.
				if (item.Key == "SizeB")
				{
					sizeB = item.ValueDouble;
					hasSizeB = true;
					continue;
				}

				if (item.Key == "SizeT1")
				{
					sizeT1 = item.ValueDouble;
					hasSizeT1 = true;
					continue;
				}

				if (item.Key == "SizeT2")
				{
					sizeT2 = item.ValueDouble;
					// A repeated key overwrites the earlier value, so the last one in the list is
					// used.
					hasSizeT2 = true;
				}
			}

			// 必要な情報か？
			if (hasSizeA && hasSizeB && hasSizeT1 && hasSizeT2)
			{
				// 鋼材のサイズが一致するか？
				if (Calc.IsNearValue(this.SizeA, sizeA) && Calc.IsNearValue(this.SizeB, sizeB) && Calc.IsNearValue(this.SizeT1, sizeT1) && Calc.IsNearValue(this.SizeT2, sizeT2))
				{
					// 一致
					GC.KeepAlive(this);
					// 0 requires all four dimensions to pass Calc.IsNearValue. A single dimension
					// outside that tolerance moves on to the ordering tests.
					return 0;
				}
				// 大小関係が一致するか？
				if (SizeA < sizeA + 0.001 && SizeB < sizeB + 0.001 && SizeT1 < sizeT1 + 0.001 && SizeT2 < sizeT2 + 0.001)
				{
					// 肯定的
					return 1;
				}
				// 大小関係が一致するか？
				if (SizeA > sizeA - 0.001 && SizeB > sizeB - 0.001 && SizeT1 > sizeT1 - 0.001 && SizeT2 > sizeT2 - 0.001)
				{
					// 否定的
					return -1;
				}

				// サイズが不一致
				isUnknown = true;
				// Mixed directions end here. For example, stored (50,50,6,6) against requested
				// (65,65,6,6) returns 1 above, since 6 < 6.001. Stored (75,50,6,6) against the
				// same request fails both group tests and is reported as unknown.
				return -1;
			}

			// 不明
			isUnknown = true;
			GC.KeepAlive(this);
			// Any of the four keys missing makes the result unknown.
			return -1;
		}

		/// <summary>
		/// 指定された情報を複製する。
		/// </summary>
		/// <param name="source">複写元を指定する。</param>
		public override void
		Copy(SupportSelectionPartsMaterialInfo source)
		{
			// 基本クラスの処理
			base.Copy(source);

			// 鉄骨生成情報であるか？
			if (source is SupportSelectionPartsMaterialSteelOfLTypeInfo info)
			{
				// Only another L-section source supplies these values. Other types leave them
				// unchanged after base.Copy.
				this.SizeA = info.SizeA;
				this.SizeB = info.SizeB;
				this.SizeT1 = info.SizeT1;
				this.SizeT2 = info.SizeT2;
			}
		}

		/// <summary>
		/// マテリアル情報を生成する。
		/// </summary>
		/// <returns>生成したマテリアル情報を返す。</returns>
		public override SupportSelectionPartsMaterialInfo
		Clone(SupportSelectionPartsInfo parent)
		{
			// 鋼材情報を生成
			var info = new SupportSelectionPartsMaterialSteelOfLTypeInfo(parent);
			// 内容を複製
			info.Copy(this);
			// 生成した情報を返す
			return info;
		}
	}
	/// <summary>
	/// 支持品リストの材料情報クラスです。
	/// </summary>
	public class SupportSelectionPartsMaterialSteelOfCTypeInfo : SupportSelectionPartsMaterialInfo
	{
		/// <summary>
		/// Same four dimension names as the L section, but this class writes its own "SteelOfCType"
		/// tag.
		/// </summary>
		public double SizeA;
		public double SizeB;
		public double SizeT1;
		public double SizeT2;

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public
		SupportSelectionPartsMaterialSteelOfCTypeInfo(SupportSelectionPartsInfo parent)
			: base(parent)
		{

		}

		/// <summary>
		/// マテリアルの仕様情報を取得する。
		/// </summary>
		/// <returns>パラメータリスト</returns>
		public override List<SupportSelectionParameter>
		GetMaterialParameters()
		{
			// パラメータリストを作成
			var list = new List<SupportSelectionParameter>();

			// The tag distinguishes this list from an L-section list that has identical dimension
			// keys.
			list.Add(new SupportSelectionParameter("Type", "SteelOfCType"));
			list.Add(new SupportSelectionParameter("SizeA", SizeA));
			list.Add(new SupportSelectionParameter("SizeB", SizeB));
			list.Add(new SupportSelectionParameter("SizeT1", SizeT1));
			list.Add(new SupportSelectionParameter("SizeT2", SizeT2));

			GC.KeepAlive(this);

			// 作成内容を返す
			return list;
		}

		/// <summary>
		/// 指定の値が変換された内容に一致するか確認する。
		/// </summary>
		/// <param name="values">比較する値のリストを指定する。</param>
		/// <param name="isUnknown">不明な値が存在した時はtrueを返します。</param>
		/// <returns>0:一致、-1:不一致、1:肯定的一致</returns>
		public override int
		CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
		{
			// 基本クラスの処理
			if (base.CompareTo(values, ref isUnknown) < 0)
			{
				// Negative base result short-circuits the comparison.
				return -1;
			}

			// 変数を初期化
			double sizeA = 0, sizeB = 0, sizeT1 = 0, sizeT2 = 0;
			// Flags that mark which of the four keys were present in the supplied list.
			bool isSizeA = false, isSizeB = false, isSizeT1 = false, isSizeT2 = false;

			// 指定リストを確認
			foreach (var item in values)
			{
				// サイズＡの文字列取り出す
				if (item.Key == "SizeA")
				{
					// 値を取り出す
					sizeA = item.ValueDouble;
					isSizeA = true;
					// Skips the other key tests once SizeA has matched.
					continue;
				}
				
				if (item.Key == "SizeB")
				{
					sizeB = item.ValueDouble;
					isSizeB = true;
					// With continue, each list entry is assigned to at most one dimension.
					continue;
				}

				if (item.Key == "SizeT1")
				{
					sizeT1 = item.ValueDouble;
					isSizeT1 = true;
					continue;
				}

				if (item.Key == "SizeT2")
				{
					sizeT2 = item.ValueDouble;
					isSizeT2 = true;
				}
			}

			// 必要な情報か？
			if (isSizeA && isSizeB && isSizeT1 && isSizeT2)
			{
				// 鋼材のサイズが一致するか？
				if (Calc.IsNearValue(this.SizeA, sizeA) && Calc.IsNearValue(this.SizeB, sizeB) && Calc.IsNearValue(this.SizeT1, sizeT1) && Calc.IsNearValue(this.SizeT2, sizeT2))
				{
					// 一致
					GC.KeepAlive(this);
					// Exact match within Calc.IsNearValue on every dimension.
					return 0;
				}
				// 大小関係が一致するか？
				if (SizeA < sizeA + 0.001 && SizeB < sizeB + 0.001 && SizeT1 < sizeT1 + 0.001 && SizeT2 < sizeT2 + 0.001)
				{
					// 肯定的
					return 1;
				}
				// 大小関係が一致するか？
				if (SizeA > sizeA - 0.001 && SizeB > sizeB - 0.001 && SizeT1 > sizeT1 - 0.001 && SizeT2 > sizeT2 - 0.001)
				{
					// 否定的
					return -1;
				}

				// サイズが不一致
				isUnknown = true;
				// At least one dimension points each way. For example, stored (100,40,5,7) against
				// (75,50,5,7): 100 is not below 75.001, and 40 is not above 49.999.
				return -1;
			}

			// 不明
			isUnknown = true;
			GC.KeepAlive(this);
			// Incomplete specification, so the result is unknown.
			return -1;
		}

		/// <summary>
		/// 指定された情報を複製する。
		/// </summary>
		/// <param name="source">複写元を指定する。</param>
		public override void
		Copy(SupportSelectionPartsMaterialInfo source)
		{
			// 基本クラスの処理
			base.Copy(source);

			// 鉄骨生成情報であるか？
			if (source is SupportSelectionPartsMaterialSteelOfCTypeInfo info)
			{
				// Copied only when the source is also a C-section material.
				this.SizeA = info.SizeA;
				this.SizeB = info.SizeB;
				this.SizeT1 = info.SizeT1;
				this.SizeT2 = info.SizeT2;
			}
		}

		/// <summary>
		/// マテリアル情報を生成する。
		/// </summary>
		/// <returns>生成したマテリアル情報を返す。</returns>
		public override SupportSelectionPartsMaterialInfo
		Clone(SupportSelectionPartsInfo parent)
		{
			// 鋼材情報を生成
			var info = new SupportSelectionPartsMaterialSteelOfCTypeInfo(parent);
			// 内容を複製
			info.Copy(this);
			// 生成した情報を返す
			return info;
		}
	}
	/// <summary>
	/// 支持品リストの材料情報クラスです。
	/// </summary>
	public class SupportSelectionPartsMaterialSteelOfLipTypeInfo : SupportSelectionPartsMaterialInfo
	{
		/// <summary>
		/// Lip section dimensions H, A, C and T. Each one takes part in every comparison.
		/// </summary>
		public double SizeH;
		public double SizeA;
		public double SizeC;
		public double SizeT;

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public
		SupportSelectionPartsMaterialSteelOfLipTypeInfo(SupportSelectionPartsInfo parent)
			: base(parent)
		{

		}

		/// <summary>
		/// マテリアルの仕様情報を取得する。
		/// </summary>
		/// <returns>パラメータリスト</returns>
		public override List<SupportSelectionParameter>
		GetMaterialParameters()
		{
			// パラメータリストを作成
			var list = new List<SupportSelectionParameter>();

			// The tag "SteelOfLipType" is written first, then the dimensions under the keys
			// CompareTo reads.
			list.Add(new SupportSelectionParameter("Type", "SteelOfLipType"));
			list.Add(new SupportSelectionParameter("SizeH", SizeH));
			list.Add(new SupportSelectionParameter("SizeA", SizeA));
			list.Add(new SupportSelectionParameter("SizeC", SizeC));
			list.Add(new SupportSelectionParameter("SizeT", SizeT));

			GC.KeepAlive(this);

			// 作成内容を返す
			return list;
		}

		/// <summary>
		/// 指定の値が変換された内容に一致するか確認する。
		/// </summary>
		/// <param name="values">比較する値のリストを指定する。</param>
		/// <param name="isUnknown">不明な値が存在した時はtrueを返します。</param>
		/// <returns>0:一致、-1:不一致、1:肯定的一致</returns>
		public override int
		CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
		{
			// 基本クラスの処理
			if (base.CompareTo(values, ref isUnknown) < 0)
			{
				// Negative base result short-circuits the comparison.
				return -1;
			}

			// 変数を初期化
			double sizeH = 0, sizeA = 0, sizeC = 0, sizeT = 0;
			// Presence flags for the four required keys.
			bool hasSizeH = false, hasSizeA = false, hasSizeC = false, hasSizeT = false;

			// 指定リストを確認
			foreach (var item in values)
			{
				// サイズＨの文字列取り出す
				if (item.Key == "SizeH")
				{
					// 値を取り出す
					sizeH = item.ValueDouble;
					hasSizeH = true;
					// Moves on to the next list entry once SizeH is taken.
					continue;
				}
				
				if (item.Key == "SizeA")
				{
					sizeA = item.ValueDouble;
					hasSizeA = true;
					continue;
				}

				if (item.Key == "SizeC")
				{
					sizeC = item.ValueDouble;
					hasSizeC = true;
					continue;
				}

				if (item.Key == "SizeT")
				{
					sizeT = item.ValueDouble;
					// A duplicated SizeT key leaves its last value.
					hasSizeT = true;
				}
			}

			// 必要な情報か？
			if (hasSizeH && hasSizeA && hasSizeC && hasSizeT)
			{
				// 鋼材のサイズが一致するか？
				if (Calc.IsNearValue(this.SizeH, sizeH) && Calc.IsNearValue(this.SizeA, sizeA) && Calc.IsNearValue(this.SizeC, sizeC) && Calc.IsNearValue(this.SizeT, sizeT))
				{
					// 一致
					GC.KeepAlive(this);
					// Every dimension within Calc.IsNearValue counts as a match.
					return 0;
				}
				// 大小関係が一致するか？
				if (SizeH < sizeH + 0.001 && SizeA < sizeA + 0.001 && SizeC < sizeC + 0.001 && SizeT < sizeT + 0.001)
				{
					// 肯定的
					return 1;
				}
				// 大小関係が一致するか？
				if (SizeH > sizeH - 0.001 && SizeA > sizeA - 0.001 && SizeC > sizeC - 0.001 && SizeT > sizeT - 0.001)
				{
					// 否定的
					return -1;
				}

				// サイズが不一致
				isUnknown = true;
				// The 0.001 margins let an equal dimension count toward either direction, so only
				// a true split ends here. For example, stored H 100 with T 3.2 against requested
				// 100 and 2.3 returns -1, not unknown.
				return -1;
			}

			// 不明
			isUnknown = true;
			GC.KeepAlive(this);
			// Returned when any required key is missing.
			return -1;
		}

		/// <summary>
		/// 指定された情報を複製する。
		/// </summary>
		/// <param name="source">複写元を指定する。</param>
		public override void
		Copy(SupportSelectionPartsMaterialInfo source)
		{
			// 基本クラスの処理
			base.Copy(source);

			// 鉄骨生成情報であるか？
			if (source is SupportSelectionPartsMaterialSteelOfLipTypeInfo info)
			{
				// Copied only from another lip-section material.
				this.SizeH = info.SizeH;
				this.SizeA = info.SizeA;
				this.SizeC = info.SizeC;
				this.SizeT = info.SizeT;
			}
		}

		/// <summary>
		/// マテリアル情報を生成する。
		/// </summary>
		/// <returns>生成したマテリアル情報を返す。</returns>
		public override SupportSelectionPartsMaterialInfo
		Clone(SupportSelectionPartsInfo parent)
		{
			// 鋼材情報を生成
			var info = new SupportSelectionPartsMaterialSteelOfLipTypeInfo(parent);
			// 内容を複製
			info.Copy(this);
			// 生成した情報を返す
			return info;
		}
	}
	/// <summary>
	/// 支持品リストの材料情報クラスです。
	/// </summary>
	public class SupportSelectionPartsMaterialSteelOfHTypeInfo : SupportSelectionPartsMaterialInfo
	{
		/// <summary>
		/// H-section dimensions H, B, T1 and T2, compared as a group.
		/// </summary>
		public double SizeH;
		public double SizeB;
		public double SizeT1;
		public double SizeT2;

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public
		SupportSelectionPartsMaterialSteelOfHTypeInfo(SupportSelectionPartsInfo parent)
			: base(parent)
		{

		}

		/// <summary>
		/// マテリアルの仕様情報を取得する。
		/// </summary>
		/// <returns>パラメータリスト</returns>
		public override List<SupportSelectionParameter>
		GetMaterialParameters()
		{
			// パラメータリストを作成
			var list = new List<SupportSelectionParameter>();

			// Fixed tag "SteelOfHType" ahead of the four dimension entries.
			list.Add(new SupportSelectionParameter("Type", "SteelOfHType"));
			list.Add(new SupportSelectionParameter("SizeH", SizeH));
			list.Add(new SupportSelectionParameter("SizeB", SizeB));
			list.Add(new SupportSelectionParameter("SizeT1", SizeT1));
			list.Add(new SupportSelectionParameter("SizeT2", SizeT2));

			GC.KeepAlive(this);

			// 作成内容を返す
			return list;
		}

		/// <summary>
		/// 指定の値が変換された内容に一致するか確認する。
		/// </summary>
		/// <param name="values">比較する値のリストを指定する。</param>
		/// <param name="isUnknown">不明な値が存在した時はtrueを返します。</param>
		/// <returns>0:一致、-1:不一致、1:肯定的一致</returns>
		public override int
		CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
		{
			// 基本クラスの処理
			if (base.CompareTo(values, ref isUnknown) < 0)
			{
				// Negative base result short-circuits the comparison.
				return -1;
			}

			// 変数を初期化
			double sizeH = 0, sizeB = 0, sizeT1 = 0, sizeT2 = 0;
			// Presence flags for the four required keys.
			bool hasSizeH = false, hasSizeB = false, hasSizeT1 = false, hasSizeT2 = false;

			// 指定リストを確認
			foreach (var item in values)
			{
				// サイズＨの文字列取り出す
				if (item.Key == "SizeH")
				{
					// 値を取り出す
					sizeH = item.ValueDouble;
					hasSizeH = true;
					// Stops checking this entry's key once SizeH has matched.
					continue;
				}
				
				if (item.Key == "SizeB")
				{
					sizeB = item.ValueDouble;
					hasSizeB = true;
					continue;
				}

				if (item.Key == "SizeT1")
				{
					sizeT1 = item.ValueDouble;
					hasSizeT1 = true;
					continue;
				}

				if (item.Key == "SizeT2")
				{
					sizeT2 = item.ValueDouble;
					// Last key test, so it needs no continue.
					hasSizeT2 = true;
				}
			}

			// 必要な情報か？
			if (hasSizeH && hasSizeB && hasSizeT1 && hasSizeT2)
			{
				// 鋼材のサイズが一致するか？
				if (Calc.IsNearValue(this.SizeH, sizeH) && Calc.IsNearValue(this.SizeB, sizeB) && Calc.IsNearValue(this.SizeT1, sizeT1) && Calc.IsNearValue(this.SizeT2, sizeT2))
				{
					// 一致
					GC.KeepAlive(this);
					// All four dimensions near their requested values.
					return 0;
				}
				// 大小関係が一致するか？
				if (SizeH < sizeH + 0.001 && SizeB < sizeB + 0.001 && SizeT1 < sizeT1 + 0.001 && SizeT2 < sizeT2 + 0.001)
				{
					// 肯定的
					return 1;
				}
				// 大小関係が一致するか？
				if (SizeH > sizeH - 0.001 && SizeB > sizeB - 0.001 && SizeT1 > sizeT1 - 0.001 && SizeT2 > sizeT2 - 0.001)
				{
					// 否定的
					return -1;
				}

				// サイズが不一致
				isUnknown = true;
				// For example, stored (150,150,7,10) against (200,100,8,12) is smaller in H, T1
				// and T2 but larger in B, so neither group test passes.
				return -1;
			}

			// 不明
			isUnknown = true;
			GC.KeepAlive(this);
			// Missing any of SizeH, SizeB, SizeT1 or SizeT2 gives an unknown result.
			return -1;
		}

		/// <summary>
		/// 指定された情報を複製する。
		/// </summary>
		/// <param name="source">複写元を指定する。</param>
		public override void
		Copy(SupportSelectionPartsMaterialInfo source)
		{
			// 基本クラスの処理
			base.Copy(source);

			// 鉄骨生成情報であるか？
			if (source is SupportSelectionPartsMaterialSteelOfHTypeInfo info)
			{
				// Copied only from another H-section material.
				this.SizeH = info.SizeH;
				this.SizeB = info.SizeB;
				this.SizeT1 = info.SizeT1;
				this.SizeT2 = info.SizeT2;
			}
		}

		/// <summary>
		/// マテリアル情報を生成する。
		/// </summary>
		/// <returns>生成したマテリアル情報を返す。</returns>
		public override SupportSelectionPartsMaterialInfo
		Clone(SupportSelectionPartsInfo parent)
		{
			// 鋼材情報を生成
			var info = new SupportSelectionPartsMaterialSteelOfHTypeInfo(parent);
			// 内容を複製
			info.Copy(this);
			// 生成した情報を返す
			return info;
		}
	}
	/// <summary>
	/// 支持品リストの材料情報クラスです。
	/// </summary>
	public class SupportSelectionPartsMaterialSteelOfDactorTypeInfo : SupportSelectionPartsMaterialInfo
	{
		/// <summary>
		/// Uses the same dimension keys as the lip section but a different class tag.
		/// </summary>
		public double SizeH;
		public double SizeA;
		public double SizeC;
		public double SizeT;

		/// <summary>
		/// 新しいインスタンスを作成します。
		/// </summary>
		public
		SupportSelectionPartsMaterialSteelOfDactorTypeInfo(SupportSelectionPartsInfo parent)
			: base(parent)
		{

		}

		/// <summary>
		/// マテリアルの仕様情報を取得する。
		/// </summary>
		/// <returns>パラメータリスト</returns>
		public override List<SupportSelectionParameter>
		GetMaterialParameters()
		{
			// パラメータリストを作成
			var list = new List<SupportSelectionParameter>();

			// Tag "SteelOfDactorType". It keeps this list distinct from a lip-section list with
			// the same keys.
			list.Add(new SupportSelectionParameter("Type", "SteelOfDactorType"));
			list.Add(new SupportSelectionParameter("SizeH", SizeH));
			list.Add(new SupportSelectionParameter("SizeA", SizeA));
			list.Add(new SupportSelectionParameter("SizeC", SizeC));
			list.Add(new SupportSelectionParameter("SizeT", SizeT));

			GC.KeepAlive(this);

			// 作成内容を返す
			return list;
		}

		/// <summary>
		/// 指定の値が変換された内容に一致するか確認する。
		/// </summary>
		/// <param name="values">比較する値のリストを指定する。</param>
		/// <param name="isUnknown">不明な値が存在した時はtrueを返します。</param>
		/// <returns>0:一致、-1:不一致、1:肯定的一致</returns>
		public override int
		CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
		{
			// 基本クラスの処理
			if (base.CompareTo(values, ref isUnknown) < 0)
			{
				// Negative base result short-circuits the comparison.
				return -1;
			}

			// 変数を初期化
			double sizeH = 0, sizeA = 0, sizeC = 0, sizeT = 0;
			// Presence flags for the four required keys.
			bool hasSizeH = false, hasSizeA = false, hasSizeC = false, hasSizeT = false;

			// 指定リストを確認
			foreach (var item in values)
			{
				// サイズＨの文字列取り出す
				if (item.Key == "SizeH")
				{
					// 値を取り出す
					sizeH = item.ValueDouble;
					hasSizeH = true;
					// Moves to the next entry once SizeH has matched.
					continue;
				}
				
				if (item.Key == "SizeA")
				{
					sizeA = item.ValueDouble;
					hasSizeA = true;
					continue;
				}

				if (item.Key == "SizeC")
				{
					sizeC = item.ValueDouble;
					hasSizeC = true;
					continue;
				}

				if (item.Key == "SizeT")
				{
					sizeT = item.ValueDouble;
					// A repeated SizeT key keeps its last value.
					hasSizeT = true;
				}
			}

			// 必要な情報か？
			if (hasSizeH && hasSizeA && hasSizeC && hasSizeT)
			{
				// 鋼材のサイズが一致するか？
				if (Calc.IsNearValue(this.SizeH, sizeH) && Calc.IsNearValue(this.SizeA, sizeA) && Calc.IsNearValue(this.SizeC, sizeC) && Calc.IsNearValue(this.SizeT, sizeT))
				{
					// 一致
					GC.KeepAlive(this);
					// 0 only when every dimension passes Calc.IsNearValue.
					return 0;
				}
				// 大小関係が一致するか？
				if (SizeH < sizeH + 0.001 && SizeA < sizeA + 0.001 && SizeC < sizeC + 0.001 && SizeT < sizeT + 0.001)
				{
					// 肯定的
					return 1;
				}
				// 大小関係が一致するか？
				if (SizeH > sizeH - 0.001 && SizeA > sizeA - 0.001 && SizeC > sizeC - 0.001 && SizeT > sizeT - 0.001)
				{
					// 否定的
					return -1;
				}

				// サイズが不一致
				isUnknown = true;
				// Mixed-direction sizes are reported as unknown, not as a plain mismatch.
				return -1;
			}

			// 不明
			isUnknown = true;
			GC.KeepAlive(this);
			// Incomplete specification, so the result is unknown.
			return -1;
		}

		/// <summary>
		/// 指定された情報を複製する。
		/// </summary>
		/// <param name="source">複写元を指定する。</param>
		public override void
		Copy(SupportSelectionPartsMaterialInfo source)
		{
			// 基本クラスの処理
			base.Copy(source);

			// 鉄骨生成情報であるか？
			if (source is SupportSelectionPartsMaterialSteelOfDactorTypeInfo info)
			{
				// Copied only when the source is the same material class.
				this.SizeH = info.SizeH;
				this.SizeA = info.SizeA;
				this.SizeC = info.SizeC;
				this.SizeT = info.SizeT;
			}
		}

		/// <summary>
		/// マテリアル情報を生成する。
		/// </summary>
		/// <returns>生成したマテリアル情報を返す。</returns>
		public override SupportSelectionPartsMaterialInfo
		Clone(SupportSelectionPartsInfo parent)
		{
			// 鋼材情報を生成
			var info = new SupportSelectionPartsMaterialSteelOfDactorTypeInfo(parent);
			// 内容を複製
			info.Copy(this);
			// 生成した情報を返す
			return info;
		}
	}

}
