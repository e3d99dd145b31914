/*
 * Keeps an ordered list of refrigerant pipe size entries, each either a two-pipe pair (gas,
 * liquid) or a three-pipe triple (in-gas, out-gas, liquid), together with the options for naming,
 * ordering and displaying them. Changing a sort option, or adding, inserting or editing through
 * the sized overloads, calls Sort, which reorders the list through InfoComparer only in auto mode;
 * in manual mode the list keeps insertion order and each entry's stored SizeSymbol is shown. In
 * auto mode get_NameText derives display names from list position, so names change whenever the
 * order changes. The same state is saved to and loaded from a SettingsProvider, a
 * DictionaryWriter/DictionaryReader or a file stream, and loading goes through AddInfo, so
 * duplicate sizes collapse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Tools
{
	/// <summary>
	/// Holds the entry list plus the naming, order and persistence flags; Copy and Clone duplicate
	/// the entries one by one, and Equals compares them position by position.
	/// </summary>
	[Serializable]
	public class RefrigerantSizeSetting
	{
		/// <summary>
		/// Decides whether gas sizes or the liquid size come first in size text, tooltips and
		/// sorting. The extra members are aliases with the same underlying values, so comparisons
		/// against Gas or Liquid also match them; code here tests only for Gas, so any value other
		/// than Gas takes the liquid-first branches.
		/// </summary>
		public enum SizeViewTypeFlags
		{
			Gas = 0,
			Liquid = 1
			,
			// 呼び出し側が使う項目
			// (ガス管が先: Gas、液管が先: Liquid)
			GasFirst = Gas,
			GasLiquid = Gas,
			In = Gas,
			Default = Gas,
			Global = Gas,
			LiquidPipeGasPipe = Liquid,
			Inverse = Liquid,
		};

		/// <summary>
		/// Orders entries in two stages: it first groups them by pipe kind according to pipeOrder,
		/// then compares sizes field by field in the order that sizeViewType shows on screen,
		/// flipping the sign for descending order.
		/// </summary>
		private class InfoComparer : IComparer<RefrigerantSizeInfo>
		{
			public SizeViewTypeFlags sizeViewType;
			public RefrigerantSizeSetting.SortMethodFlags sortMethod;
			public PipeOrders pipeOrder;

			public InfoComparer
				(SizeViewTypeFlags sizeViewType,
				 RefrigerantSizeSetting.SortMethodFlags sortMethod,
				 PipeOrders pipeOrder)
			{
				this.sizeViewType = sizeViewType;
				this.sortMethod = sortMethod;
				this.pipeOrder = pipeOrder;
			}

			/// <summary>
			/// With Order23 a triple compared with a non-triple returns 1, so pairs come before
			/// triples; with Order32 a pair compared with a non-pair returns 1, so pairs go last.
			/// The grouping check returns before any size is compared, and the kind of infoA alone
			/// then picks which fields are compared.
			/// </summary>
			public int Compare(RefrigerantSizeInfo infoA, RefrigerantSizeInfo infoB)
			{
				int rt = 0;
				int gt = 0;

				switch (pipeOrder)
				{
					case PipeOrders.Order23:
						if (infoA.IsTriple)
						{
							if (!(infoB.IsTriple))
							{
								return 1;
							}
						}
						else
						{
							if (infoB.IsTriple)
							{
								return -1;
							}
						}
						break;

					case PipeOrders.Order32:
						if (infoA.IsPair)
						{
							if (!(infoB.IsPair))
							{
								return 1;
							}
						}
						else
						{
							if (infoB.IsPair)
							{
								return -1;
							}
						}
						break;
				}

				// rt is returned when infoA's field is larger and gt when it is smaller; ascending
				// gives 1 and -1, so larger values sort later.
				if (sortMethod == SortMethodFlags.Ascending)
				{
					rt = 1;
					gt = -1;
				}
				else
				{
					rt = -1;
					gt = 1;
				}

				// Gas-first compares triples by in-gas, then out-gas, then liquid, and pairs by
				// gas, then liquid. Example, ascending: pairs (22.2, 12.7) and (22.2, 9.5) tie on
				// gas, then 12.7 > 9.5 returns 1, so the 9.5 entry sorts first.
				if(sizeViewType == SizeViewTypeFlags.Gas)
				{
					if (infoA.IsTriple)
					{
						if (infoA.InGasSize > infoB.InGasSize)
						{
							return rt;
						}
						else
						{
							if (infoA.InGasSize < infoB.InGasSize)
							{
								return gt;
							}
						}

						if (infoA.OutGasSize > infoB.OutGasSize)
						{
							return rt;
						}
						else
						{
							if (infoA.OutGasSize < infoB.OutGasSize)
							{
								return gt;
							}
						}

						if (infoA.LiquidSize > infoB.LiquidSize)
						{
							return rt;
						}
						else
						{
							if (infoA.LiquidSize < infoB.LiquidSize)
							{
								return gt;
							}
						}
					}
					else
					{
						if (infoA.GasSize > infoB.GasSize)
						{
							return rt;
						}
						else
						{
							if (infoA.GasSize < infoB.GasSize)
							{
								return gt;
							}
						}

						if (infoA.LiquidSize > infoB.LiquidSize)
						{
							return rt;
						}
						else
						{
							if (infoA.LiquidSize < infoB.LiquidSize)
							{
								return gt;
							}
						}
					}
				}
				else
				{
					// Liquid-first compares liquid before the gas sizes, for triples and pairs
					// alike.
					if (infoA.IsTriple)
					{
						if (infoA.LiquidSize > infoB.LiquidSize)
						{
							return rt;
						}
						else
						{
							if (infoA.LiquidSize < infoB.LiquidSize)
							{
								return gt;
							}
						}

						if (infoA.InGasSize > infoB.InGasSize)
						{
							return rt;
						}
						else
						{
							if (infoA.InGasSize < infoB.InGasSize)
							{
								return gt;
							}
						}

						if (infoA.OutGasSize > infoB.OutGasSize)
						{
							return rt;
						}
						else
						{
							if (infoA.OutGasSize < infoB.OutGasSize)
							{
								return gt;
							}
						}
					}
					else
					{
						if (infoA.LiquidSize > infoB.LiquidSize)
						{
							return rt;
						}
						else
						{
							if (infoA.LiquidSize < infoB.LiquidSize)
							{
								return gt;
							}
						}

						if (infoA.GasSize > infoB.GasSize)
						{
							return rt;
						}
						else
						{
							if (infoA.GasSize < infoB.GasSize)
							{
								return gt;
							}
						}
					}
				}

				// Every compared field is equal. List.Sort is not a stable sort, so the relative
				// order of such entries is not kept.
				return 0;
			}
		}

		/// <summary>
		/// Number has no character list in GetNameTypeList, so auto names for it fall back to
		/// decimal position numbers.
		/// </summary>
		public enum NameTypeFlags
		{
			Alphabet = 0,
			Number = 1,
			LowerCaseAlphabet = 2,
			AiueoK = 3,
			IrohaK = 4
		};

		public enum SortMethodFlags
		{
			Ascending = 0,
			Descending = 1
		};

		/// <summary>
		/// In InfoComparer, Order23 puts pairs before triples and Order32 puts them after;
		/// GetSeparateIndex and get_NameText also branch on this value.
		/// </summary>
		public enum PipeOrders {
			Order23 = 0,
			Order32 = 1,
			// 呼び出し側が使う名前（２管式→３管式 / ３管式→２管式）
			OutToIn = Order23,
			InToOut = Order32,
		};

		/// <summary>
		/// Column labels that the ToolTipText indexers join; they are set only in the constructor
		/// and Copy does not copy them.
		/// </summary>
		private string gas;
		private string inGas;
		private string outGas;
		private string liquid;

		/// <summary>
		/// Written on every save; loadVersion records the value read back.
		/// </summary>
		public const int Version = 3;

		private List<RefrigerantSizeInfo> infoList;
		private bool isAutoSort;

		/// <summary>
		/// Used only as the fallback default for the two- and three-pipe name types while loading;
		/// saving always writes Alphabet for it.
		/// </summary>
		private NameTypeFlags nameType;
		private NameTypeFlags twoTubeNameType;
		private NameTypeFlags threeTubeNameType;
		private SizeViewTypeFlags sizeViewType;
		private SortMethodFlags sortMethod;
		private PipeOrders pipeOrder;

		/// <summary>
		/// Saved, loaded, copied and compared, but no property returns it; Convert2024 copies it
		/// into isUsedRouteInformationLocalSettingFormat.
		/// </summary>
		private bool isUsedRefrigerantSizeForDesignMode;

		private bool isUsedRouteInformationLocalSettingFormat;

		/// <summary>
		/// Starts at Version in the constructor and after Convert2025; otherwise it holds what the
		/// last Load or Read stored.
		/// </summary>
		private int loadVersion;

		/// <summary>
		/// Defaults: Order23, auto sort on, and Japanese tooltip labels; the other enums keep their
		/// zero values, which are Alphabet, Gas and Ascending.
		/// </summary>
		public RefrigerantSizeSetting():base()
		{
			infoList = new List<RefrigerantSizeInfo>();
			pipeOrder = PipeOrders.Order23;

			gas = "ガス";
			
			inGas = "ガス";

			outGas = "高低圧ガス";

			liquid = "液";

			isUsedRefrigerantSizeForDesignMode = false;

			isUsedRouteInformationLocalSettingFormat = true;

			isAutoSort = true;
			loadVersion = Version;
		}

		/// <summary>
		/// No bounds check here, so List indexing throws on a bad index; set_Item does not call
		/// Sort, so the new entry keeps this index until the next sorting call.
		/// </summary>
		public RefrigerantSizeInfo get_Item(int index)
		{
			return infoList[index];
		}

		public void set_Item(int index, RefrigerantSizeInfo info)
		{
			infoList[index] = info;
		}

		/// <summary>
		/// In auto mode the name comes from the entry's position: the index becomes a letter
		/// sequence in bijective base N over the chosen character list, so with 26 letters index 0
		/// gives A, 25 gives Z and 26 gives AA. In manual mode the stored SizeSymbol is returned.
		/// An out-of-range index gives an empty string.
		/// </summary>
		public string get_NameText(int index)
		{
			if (index < 0 || index >= Count)
			{
				return "";
			}

			string listName;

			if (isAutoSort)
			{
				int searchIndex = index;

				// 2管式と3管式に登録された名前が同じ場合、2管式または3管式の名前が同じにならないように文字を取り除く。（例　ＡＢＣを含む場合、ＤＥＦを使用するなど）
				// 開始

				if (twoTubeNameType == threeTubeNameType)
				{
					// With one shared list the numbering runs on across pairs and triples, because
					// searchIndex stays equal to index.
					listName = GetNameTypeList(twoTubeNameType);
				}
				else if(pipeOrder == PipeOrders.Order23)
				{
					// The group that sorts first (pairs under Order23) is numbered from its own
					// list at its own positions; only the second group needs the separation step.
					if (infoList[index].IsPair)
					{
						listName = GetNameTypeList(twoTubeNameType);
					}
					else
					{
						// 分離インデックス
						int separateIndex = GetSeparateIndex();
						// separateIndex is the position of the second group's first entry.
						// GetContainsList may return the characters the first group used, so they
						// can be removed from this list, or switch checkType to the first group's
						// type and zero separateIndex, so numbering continues in that list.
						NameTypeFlags checkType = threeTubeNameType;
						string containsList = GetContainsList(ref checkType, twoTubeNameType, ref separateIndex);
						// Positions restart at zero for the second group; with three pairs, the
						// first triple has searchIndex 0.
						searchIndex = index - separateIndex;

						listName = GetNameTypeList(checkType);

						// Deletes from this group's list each character the first group already
						// used; containsList is empty unless both types are kana lists.
						foreach (char c in containsList)
						{
							string s = "";
							listName = listName.Replace(c.ToString(), s);
						}
					}
				}
				else
				{
					// Mirror of the branch above for Order32, where triples come first and pairs
					// form the second group.
					if (infoList[index].IsTriple)
					{
						listName = GetNameTypeList(threeTubeNameType);
					}
					else
					{
						int separateIndex = GetSeparateIndex();
						NameTypeFlags checkType = twoTubeNameType;
						string containsList = GetContainsList(ref checkType, threeTubeNameType, ref separateIndex);

						searchIndex = index - separateIndex;

						listName = GetNameTypeList(checkType);

						foreach (char c in containsList)
						{
							string s = "";
							listName = listName.Replace(c.ToString(), s);
						}
					}
				}
				// 終了

				if (!String.IsNullOrEmpty(listName))
				{
					string resultText = "";

					// Trace for searchIndex 26 with 26 letters: workIndex 27 drops to 26, giving A
					// and leaving 1; 1 drops to 0, giving A again, so the result is AA.
					// Subtracting one before each digit is what lets A stand alone instead of
					// acting as a zero.
					int workIndex = searchIndex + 1;

					while (workIndex != 0)
					{
						workIndex--;

						int mod = workIndex % listName.Length;

						resultText = listName[mod] + resultText;

						workIndex = workIndex / listName.Length;
					}

					return resultText;
				}

				// Reached when the character list is empty, as for Number; names are then 1-based
				// position numbers.
				return (searchIndex + 1).ToString();
			}

			// Manual mode: a null entry gives an empty string.
			var info = infoList[index];
			if (info == null)
			{
				return "";
			}

			return info.SizeSymbol;
		}

		/// <summary>
		/// Wraps the name in parentheses, e.g. (A); an out-of-range index gives ().
		/// </summary>
		public string get_NameTextWithParenthesis(int index)
		{
			string closeStr = ")";
			return "(" + this.get_NameText(index) + closeStr;
		}

		public string get_SizeText(RefrigerantSizeInfo info, bool isTriple)
		{
			return GetSizeText(info, isTriple);
		}

		public string get_SizeText(RefrigerantSizeInfo info)
		{
			return this.GetSizeText(info, info.IsTriple);
		}

		/// <summary>
		/// Out-of-range gives an empty string; the entry's own IsTriple picks the triple or pair
		/// format.
		/// </summary>
		public string get_SizeText(int index)
		{
			if (index < 0 || index >= Count)
			{
				return "";
			}

			RefrigerantSizeInfo info = infoList[index];
			return this.GetSizeText(info, info.IsTriple);
		}

		/// <summary>
		/// Plain comma-separated numbers without symbols, always in stored order (in-gas, out-gas,
		/// liquid or gas, liquid) whatever sizeViewType is.
		/// </summary>
		public string get_SizeTextOfProperty(int index)
		{
			if (index < 0 || index >= Count)
			{
				return "";
			}

			RefrigerantSizeInfo info = infoList[index];

			if (info.IsTriple)
			{
				string comma = ",";
				return info.InGasSize.ToString() + comma + info.OutGasSize.ToString() + comma + info.LiquidSize.ToString();
			}

			return info.GasSize.ToString() + "," + info.LiquidSize.ToString();
		}

		/// <summary>
		/// Tooltip header naming the columns of GetSizeText in the same order; only isTriple and
		/// sizeViewType matter, and info itself is not read.
		/// </summary>
		[IndexerName("ToolTipText")]
		public string this[RefrigerantSizeInfo info, bool isTriple]
		{
			get
			{
				string times = "×";

				if (this.sizeViewType == SizeViewTypeFlags.Gas)
				{
					if (isTriple)
					{
						return inGas + times + outGas + times + liquid;
					}

					return gas + times + liquid;
				}

				if (isTriple)
				{
					return liquid + times + inGas + times + outGas;
				}

				return liquid + times + gas;
			}
		}

		[IndexerName("ToolTipText")]
		public string this[RefrigerantSizeInfo info]
		{
			get
			{
				return this[info, info.IsTriple];
			}
		}

		/// <summary>
		/// An out-of-range index returns an empty string rather than throwing.
		/// </summary>
		[IndexerName("ToolTipText")]
		public string this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
				{
					return "";
				}

				RefrigerantSizeInfo info = infoList[index];
				return this[info, info.IsTriple];
			}
		}

		/// <summary>
		/// Each value is followed by φ, and values are joined by ×. Example: 15.9, 12.7, 9.5 gives
		/// 15.9φ×12.7φ×9.5φ gas-first and 9.5φ×15.9φ×12.7φ liquid-first. double.ToString follows
		/// the current culture.
		/// </summary>
		public string GetSizeTextTriple(double inGasSize, double outGasSize, double liquidSize)
		{
			if (this.sizeViewType == SizeViewTypeFlags.Gas)
			{
				string phi = "\u03c6";
				string halfAngle = "\u00d7";
				string dimensionSymbol = phi + halfAngle;

				return inGasSize.ToString() + dimensionSymbol + outGasSize.ToString() + dimensionSymbol + liquidSize.ToString() + phi;
			}

			string phi2 = "\u03c6";
			string halfAngle2 = "\u00d7";
			string dimensionSymbol2 = phi2 + halfAngle2;

			return liquidSize.ToString() + dimensionSymbol2 + inGasSize.ToString() + dimensionSymbol2 + outGasSize.ToString() + phi2;
		}

		/// <summary>
		/// Same format for pairs: 22.2 and 12.7 give 22.2φ×12.7φ gas-first and 12.7φ×22.2φ
		/// liquid-first.
		/// </summary>
		public string GetSizeTextPair(double gasSize, double liquidSize)
		{
			if (this.sizeViewType == SizeViewTypeFlags.Gas)
			{
				string phi = "\u03c6";
				string halfAngle = "\u00d7";
				string dimensionSymbol = phi + halfAngle;

				return gasSize.ToString() + dimensionSymbol + liquidSize.ToString() + phi;
			}

			string phi2 = "\u03c6";
			string halfAngle2 = "\u00d7";
			string dimensionSymbol2 = phi2 + halfAngle2;

			return liquidSize.ToString() + dimensionSymbol2 + gasSize.ToString() + phi2;
		}

		public bool IsGasSizeFirst()
		{
			return this.sizeViewType == SizeViewTypeFlags.Gas;
		}

		/// <summary>
		/// Clears every stored symbol before turning auto mode on, since auto names are computed
		/// from position, then sorts.
		/// </summary>
		public void ToAutoSort()
		{
			for (int index = 0; index < infoList.Count; ++index)
			{
				string newSizeSymbol = "";

				infoList[index].SizeSymbol = newSizeSymbol;
			}

			isAutoSort = true;
			Sort();
		}

		/// <summary>
		/// Stores the current generated names in SizeSymbol. The loop must run while isAutoSort is
		/// still true, because get_NameText generates names only in auto mode; switching first
		/// would copy the old symbols back. The list order is kept.
		/// </summary>
		public void ToManual()
		{
			for (int index = 0; index < infoList.Count; ++index)
			{
				string newSizeSymbol = this.get_NameText(index);

				infoList[index].SizeSymbol = newSizeSymbol;
			}

			isAutoSort = false;
		}

		/// <summary>
		/// Changing a name type does not sort; names are computed afresh on each get_NameText call.
		/// </summary>
		public RefrigerantSizeSetting.NameTypeFlags TwoTubeNameType
		{
			get
			{
				return twoTubeNameType;
			}
			set
			{
				this.twoTubeNameType = value;
			}
		}

		public RefrigerantSizeSetting.NameTypeFlags ThreeTubeNameType
		{
			get
			{
				return threeTubeNameType;
			}
			set
			{
				this.threeTubeNameType = value;
			}
		}

		/// <summary>
		/// SizeViewType, SortMethod and PipeOrder are comparer inputs, so their setters re-sort at
		/// once in auto mode.
		/// </summary>
		public SizeViewTypeFlags SizeViewType
		{
			get
			{
				return sizeViewType;
			}
			set
			{
				this.sizeViewType = value;
				Sort();
			}
		}

		public SortMethodFlags SortMethod
		{
			get
			{
				return sortMethod;
			}
			set
			{
				this.sortMethod = value;
				Sort();
			}
		}

		public PipeOrders PipeOrder
		{
			get
			{
				return pipeOrder;
			}
			set
			{
				this.pipeOrder = value;
				Sort();
			}
		}

		public int Count
		{
			get
			{
				return infoList.Count;
			}
		}

		public bool IsUsedRouteInformationLocalSettingFormat
		{
			get
			{
				return isUsedRouteInformationLocalSettingFormat;
			}
			set
			{
				isUsedRouteInformationLocalSettingFormat = value;
			}
		}

		/// <summary>
		/// Changed only through ToAutoSort, ToManual, Load, Read and Copy.
		/// </summary>
		public bool IsAutoSort
		{
			get
			{
				return isAutoSort;
			}
		}

		public int LoadVersion
		{
			get
			{
				return loadVersion;
			}
		}

		/// <summary>
		/// A new comparer is built on each call from the current three options; in manual mode the
		/// list is left untouched.
		/// </summary>
		private void Sort()
		{
			if (isAutoSort)
			{
				infoList.Sort(new InfoComparer(sizeViewType, sortMethod, pipeOrder));
			}
		}

		// NameTypeFlags
		private string GetNameTypeList(NameTypeFlags nameTypeFlags)
		{
			// Number, and any other value, gives an empty string, which callers take as a cue to
			// use decimal numbers.
			if (nameTypeFlags == NameTypeFlags.Alphabet)
			{
				return "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			}

			if (nameTypeFlags == NameTypeFlags.LowerCaseAlphabet)
			{
				return "abcdefghijklmnopqrstuvwxyz";
			}

			// ｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜｦﾝ
			// 半角カタカナ「アイウエオ…」の五十音表の順。
			if (nameTypeFlags == NameTypeFlags.AiueoK)
			{
				return "ｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜｦﾝ";
			}

			// ｲﾛﾊﾆﾎﾍﾄﾁﾘﾇﾙｦﾜｶﾖﾀﾚｿﾂﾈﾅﾗﾑｳﾉｵｸﾔﾏｹﾌｺｴﾃｱｻｷﾕﾒﾐｼﾋﾓｾｽﾝ
			// 半角カタカナ「イロハ…」の順

			if (nameTypeFlags == NameTypeFlags.IrohaK)
			{
				return "ｲﾛﾊﾆﾎﾍﾄﾁﾘﾇﾙｦﾜｶﾖﾀﾚｿﾂﾈﾅﾗﾑｳﾉｵｸﾔﾏｹﾌｺｴﾃｱｻｷﾕﾒﾐｼﾋﾓｾｽﾝ";
			}
			return "";
		}


		/// <summary>
		/// Index of the first entry of the group that sorts second (first triple under Order23,
		/// first pair under Order32), or -1 when there is none; it equals the first group's size
		/// only while the list is sorted.
		/// </summary>
		private int GetSeparateIndex()
		{
			if (pipeOrder == PipeOrders.Order23)
			{
				for (int i = 0; i < infoList.Count; ++i)
				{
					if(infoList[i].IsTriple == true)
					{
						return i;
					}
				}
			}
			else
			{
				for (int i = 0; i < infoList.Count; ++i)
				{
					if (infoList[i].IsPair == true)
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Acts only when both name types are kana lists. If separateIndex is below the other
		/// list's length, it returns the first separateIndex characters of that list. If
		/// separateIndex is at least that length, it switches checkNameType to that list and sets
		/// separateIndex to 0, so the second group continues the same sequence. In every other case
		/// it returns an empty string and leaves both refs unchanged.
		/// </summary>
		private string GetContainsList(
			ref NameTypeFlags checkNameType,
			NameTypeFlags separateNameType,
			ref int separateIndex)
		{
			if (checkNameType == NameTypeFlags.AiueoK ||
				checkNameType == NameTypeFlags.IrohaK)
			{

				if (separateNameType == NameTypeFlags.AiueoK ||
					separateNameType == NameTypeFlags.IrohaK)
				{

					string separateList = GetNameTypeList(separateNameType);

					if (separateIndex >= 0 && separateIndex < separateList.Length)
					{
						return separateList.Substring(0, separateIndex);
					}

					if (separateIndex >= separateList.Length)
					{
						checkNameType = separateNameType;
						separateIndex = 0;
					}
				}
			}

			return "";
		}


		/// <summary>
		/// The isTriple argument, not the entry's own flag, picks the format.
		/// </summary>
		public string GetSizeText(RefrigerantSizeInfo info, bool isTriple)
		{
			if (isTriple)
			{
				return GetSizeTextTriple(info.InGasSize, info.OutGasSize, info.LiquidSize);
			}

			return GetSizeTextPair(info.GasSize, info.LiquidSize);
		}

		/// <summary>
		/// Pairs display text with enum names; GetNameType maps the names back.
		/// </summary>
		public ValueList GetNameTypeValueList()
		{
			ValueList valueList = new ValueList();

			valueList.Add("A,B,C", NameTypeFlags.Alphabet.ToString());
			valueList.Add("a,b,c", NameTypeFlags.LowerCaseAlphabet.ToString());
			valueList.Add("1,2,3", NameTypeFlags.Number.ToString());
			// アイウエオ…
			valueList.Add("ｱ,ｲ,ｳ", NameTypeFlags.AiueoK.ToString());

			// 半角カタカナ「イロハ…」の順
			valueList.Add("ｲ,ﾛ,ﾊ", NameTypeFlags.IrohaK.ToString());

			return valueList;
		}

		/// <summary>
		/// Any unmatched string, including null and "Number", maps to Number.
		/// </summary>
		public NameTypeFlags GetNameType(string strNameType)
		{
			if (strNameType == NameTypeFlags.Alphabet.ToString())
			{
				return NameTypeFlags.Alphabet;
			}
			if (strNameType == NameTypeFlags.LowerCaseAlphabet.ToString())
			{
				return NameTypeFlags.LowerCaseAlphabet;
			}
			if (strNameType == NameTypeFlags.AiueoK.ToString())
			{
				return NameTypeFlags.AiueoK;
			}
			if (strNameType == NameTypeFlags.IrohaK.ToString())
			{
				return NameTypeFlags.IrohaK;
			}

			return NameTypeFlags.Number;
		}


		/// <summary>
		/// Removal keeps the order, so no sort runs; in auto mode the names of later entries shift
		/// by one.
		/// </summary>
		public void RemoveAt(int index)
		{
			infoList.RemoveAt(index);
		}

		/// <summary>
		/// In auto mode Sort runs right after, so the given index only holds in manual mode.
		/// </summary>
		public void InsertInfo(int index, RefrigerantSizeInfo info)
		{
			infoList.Insert(index, info);
			Sort();
		}

		/// <summary>
		/// Returns -1 without adding when an identical triple exists; otherwise it returns the new
		/// entry's index after sorting, which need not be the last index.
		/// </summary>
		public int AddInfo(double inGasSize, double outGasSize, double liquidSize, string sizeSymbol)
		{
			RefrigerantSizeInfo info = FindInfo(inGasSize, outGasSize, liquidSize);

			if (info != null)
			{
				return -1;
			}

			RefrigerantSizeInfo newInfo = new RefrigerantSizeInfo(inGasSize, outGasSize, liquidSize, sizeSymbol);
			infoList.Add(newInfo);
			Sort();

			return infoList.IndexOf(newInfo);
		}

		/// <summary>
		/// Pair version; duplicates are checked against pairs only.
		/// </summary>
		public int AddInfo(double gasSize, double liquidSize, string sizeSymbol)
		{
			RefrigerantSizeInfo info = FindInfo(gasSize, liquidSize);

			if (info != null)
			{
				return -1;
			}

			RefrigerantSizeInfo newInfo = new RefrigerantSizeInfo(gasSize, liquidSize, sizeSymbol);
			infoList.Add(newInfo);
			Sort();

			return infoList.IndexOf(newInfo);
		}

		/// <summary>
		/// Adds the entry as given, with no duplicate check and no sort, and returns the last
		/// index.
		/// </summary>
		public int AddInfo(RefrigerantSizeInfo info)
		{
			infoList.Add(info);

			return infoList.Count - 1;
		}

		/// <summary>
		/// Puts a new object in the slot instead of changing the old one, so references to the old
		/// entry no longer reflect the list; an out-of-range index is ignored.
		/// </summary>
		public void EditInfo(int index, double inGasSize, double outGasSize, double liquidSize, string sizeSymbol)
		{
			if (index < 0 || index >= infoList.Count)
			{
				return;
			}

			RefrigerantSizeInfo newInfo = new RefrigerantSizeInfo(inGasSize, outGasSize, liquidSize, sizeSymbol);
			infoList[index] = newInfo;

			Sort();
		}

		public void EditInfo(int index, double gasSize, double liquidSize, string sizeSymbol)
		{
			if (index < 0 || index >= infoList.Count)
			{
				return;
			}

			RefrigerantSizeInfo newInfo = new RefrigerantSizeInfo(gasSize, liquidSize, sizeSymbol);
			infoList[index] = newInfo;

			Sort();
		}

		/// <summary>
		/// Uses exact double equality, so only bit-identical sizes match.
		/// </summary>
		public RefrigerantSizeInfo FindInfo(double inGasSize, double outGasSize, double liquidSize)
		{
			foreach (RefrigerantSizeInfo info in infoList)
			{
				if (info.IsTriple == false)
				{
					continue;
				}

				if (info.InGasSize != inGasSize)
				{
					continue;
				}

				if (info.OutGasSize != outGasSize)
				{
					continue;
				}

				if (info.LiquidSize != liquidSize)
				{
					continue;
				}

				return info;
			}

			return null;
		}

		public RefrigerantSizeInfo FindInfo(double gasSize, double liquidSize)
		{
			foreach (RefrigerantSizeInfo info in infoList)
			{
				if (info.IsPair == false)
				{
					continue;
				}

				if (info.GasSize != gasSize)
				{
					continue;
				}

				if (info.LiquidSize != liquidSize)
				{
					continue;
				}

				return info;
			}

			return null;
		}

		/// <summary>
		/// Returns the first entry whose symbol equals the string; after ToAutoSort all symbols are
		/// empty.
		/// </summary>
		public int IndexOf(string sizeSymbol)
		{
			for (int i = 0; i < infoList.Count; ++i)
			{
				if (infoList[i].SizeSymbol == sizeSymbol)
				{
					return i;
				}
			}

			return -1;
		}

		public int IndexOf(double inGasSize, double outGasSize, double liquidSize)
		{
			for (int i = 0; i < infoList.Count; ++i)
			{
				if (infoList[i].IsTriple == false)
				{
					continue;
				}

				if (infoList[i].OutGasSize != outGasSize)
				{
					continue;
				}

				if (infoList[i].InGasSize != inGasSize)
				{
					continue;
				}

				if (infoList[i].LiquidSize != liquidSize)
				{
					continue;
				}

				return i;
			}

			return -1;
		}

		public int IndexOf(double gasSize, double liquidSize)
		{
			for (int i = 0; i < infoList.Count; ++i)
			{
				if (infoList[i].IsPair == false)
				{
					continue;
				}

				if (infoList[i].GasSize != gasSize)
				{
					continue;
				}

				if (infoList[i].LiquidSize != liquidSize)
				{
					continue;
				}

				return i;
			}

			return -1;
		}

		/// <summary>
		/// Matches only single-size entries, by SingleSize.
		/// </summary>
		public int IndexOf(double singleSize)
		{
			for (int i = 0; i < infoList.Count; ++i)
			{
				if (infoList[i].IsSingle == false)
				{
					continue;
				}

				if (infoList[i].SingleSize != singleSize)
				{
					continue;
				}

				return i;
			}

			return -1;
		}

		public int IndexOf(RefrigerantSizeInfo info)
		{
			return infoList.IndexOf(info);
		}

		public void ClearInfos()
		{
			infoList.Clear();
		}

		/// <summary>
		/// Copies through the sized AddInfo overloads, so sizes already present are skipped and
		/// every non-triple enters as a pair.
		/// </summary>
		public void AddRange(RefrigerantSizeSetting setting)
		{
			foreach (RefrigerantSizeInfo info in setting.infoList)
			{
				if (info.IsTriple)
				{
					AddInfo(info.InGasSize, info.OutGasSize, info.LiquidSize, info.SizeSymbol);
				}
				else
				{
					AddInfo(info.GasSize, info.LiquidSize, info.SizeSymbol);
				}
			}

			Sort();
		}

		/// <summary>
		/// Clears the list even when setting is null, then returns false. Both name types fall back
		/// to the stored NameType, which itself falls back to Alphabet. The flags, isAutoSort among
		/// them, are read before the entries, so each AddInfo sorts under the loaded options, and
		/// duplicate sizes are dropped. The version comes from the unprefixed Version key, as Save
		/// writes it.
		/// </summary>
		public bool Load(SettingsProvider setting, string key)
		{
			infoList.Clear();

			if (setting == null)
			{
				return false;
			}

			nameType = NameTypeFlags.Alphabet;
			setting.GetValue(key + "NameType", ref nameType);

			twoTubeNameType = nameType;
			setting.GetValue(key + "TwoTubeNameType", ref twoTubeNameType);

			threeTubeNameType = nameType;
			setting.GetValue(key + "ThreeTubeNameType", ref threeTubeNameType);

			setting.GetValue(key + "SizeViewType", ref sizeViewType);

			setting.GetValue(key + "SortMethod", ref sortMethod);

			setting.GetValue(key + "PipeOrder", ref pipeOrder);

			bool tempIsUsedRefrigerantSizeForDesignMode = false;
			setting.GetValue(key + "IsUsedRefrigerantSizeForDesignMode", ref tempIsUsedRefrigerantSizeForDesignMode);
			isUsedRefrigerantSizeForDesignMode = tempIsUsedRefrigerantSizeForDesignMode;

			bool tempIsUsedRouteInformationLocalSettingFormat = true;
			setting.GetValue(key + "IsUsedRouteInformationLocalSettingFormat", ref tempIsUsedRouteInformationLocalSettingFormat);
			isUsedRouteInformationLocalSettingFormat = tempIsUsedRouteInformationLocalSettingFormat;

			bool tempIsAutoSort = true;
			setting.GetValue(key + "IsAutoSort", ref tempIsAutoSort);
			isAutoSort = tempIsAutoSort;

			int count = 0;
			setting.GetValue(key + "Count", ref count);

			// Entry keys are key + "Info" + position + "."; IsPair is seeded with the opposite of
			// IsTriple before it is read.
			for(int i = 0; i < count; ++i)
			{
				string prefix = key + "Info" + i + ".";
				bool isTriple = false;
				setting.GetValue(prefix + "IsTriple", ref isTriple);
				bool isPair = !isTriple;
				setting.GetValue(prefix + "IsPair", ref isPair);

				string strSizeSymbol = "";
				setting.GetValue(prefix + "SizeSymbol", ref strSizeSymbol);

				if (isTriple)
				{
					double inGasSize = 0.0;
					setting.GetValue(prefix + "InGasSize", ref inGasSize);

					double outGasSize = 0.0;
					setting.GetValue(prefix + "OutGasSize", ref outGasSize);

					double liquidSize = 0.0;
					setting.GetValue(prefix + "LiquidSize", ref liquidSize);

					AddInfo(inGasSize, outGasSize, liquidSize, strSizeSymbol);
				}
				else
				{
					double gasSize = 0.0;
					setting.GetValue(prefix + "GasSize", ref gasSize);

					double liquidSize = 0.0;
					setting.GetValue(prefix + "LiquidSize", ref liquidSize);

					AddInfo(gasSize, liquidSize, strSizeSymbol);
				}
			}

			Sort();

			int tempLoadVersion = 0;
			setting.GetValue("Version", ref tempLoadVersion);
			loadVersion = tempLoadVersion;

			return true;
		}

		/// <summary>
		/// Any exception from opening or reading the file is swallowed and reported as false.
		/// </summary>
		public bool Load(string filename)
		{
			FileStream stream = null;
			bool result = false;

			try
			{
				stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
				Read(stream);
				stream.Close();
				result = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Writes the keys Load reads, with NameType always written as Alphabet; it always returns
		/// true.
		/// </summary>
		public bool Save(SettingsProvider setting, string key)
		{
			setting.SetValue(key + "NameType", NameTypeFlags.Alphabet);
			setting.SetValue(key + "TwoTubeNameType", twoTubeNameType);
			setting.SetValue(key + "ThreeTubeNameType", threeTubeNameType);
			setting.SetValue(key + "SizeViewType", sizeViewType);
			setting.SetValue(key + "SortMethod", sortMethod);
			setting.SetValue(key + "PipeOrder", pipeOrder);
			setting.SetValue(key + "IsUsedRefrigerantSizeForDesignMode", isUsedRefrigerantSizeForDesignMode);
			setting.SetValue(key + "IsUsedRouteInformationLocalSettingFormat", isUsedRouteInformationLocalSettingFormat);
			setting.SetValue(key + "IsAutoSort", isAutoSort);
			setting.SetValue(key + "Count", Count);

			int index = 0;
			foreach (RefrigerantSizeInfo info in infoList)
			{
				string prefix = key + "Info" + index + ".";
				setting.SetValue(prefix + "IsTriple", info.IsTriple);
				setting.SetValue(prefix + "IsPair", info.IsPair);
				setting.SetValue(prefix + "SizeSymbol", info.SizeSymbol);

				if (info.IsTriple)
				{
					setting.SetValue(prefix + "InGasSize", info.InGasSize);
					setting.SetValue(prefix + "OutGasSize", info.OutGasSize);
					setting.SetValue(prefix + "LiquidSize", info.LiquidSize);
				}
				else if (info.IsPair)
				{
					setting.SetValue(prefix + "GasSize", info.GasSize);
					setting.SetValue(prefix + "LiquidSize", info.LiquidSize);
				}
				else
				{
					setting.SetValue(prefix + "SingleSize", info.SingleSize);
				}

				++index;
			}

			setting.SetValue("Version", Version);

			return true;
		}

		/// <summary>
		/// FileMode.Create truncates an existing file; any failure is swallowed and gives false.
		/// </summary>
		public bool Save(string filename)
		{
			FileStream stream = null;
			bool result = false;

			try
			{
				stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
				Write(stream);
				stream.Close();
				result = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Counterpart of Write(DictionaryWriter): entry keys are key + position + "." with no Info
		/// part, unlike Load, and Version is read under key. Entries still go through AddInfo, so
		/// duplicates are dropped.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			infoList.Clear();

			nameType = NameTypeFlags.Alphabet;
			reader.ReadEnum(key + "NameType", ref nameType);

			twoTubeNameType = nameType;
			reader.ReadEnum(key + "TwoTubeNameType", ref twoTubeNameType);

			threeTubeNameType = nameType;
			reader.ReadEnum(key + "ThreeTubeNameType", ref threeTubeNameType);

			reader.ReadEnum(key + "SizeViewType", ref sizeViewType);

			reader.ReadEnum(key + "SortMethod", ref sortMethod);

			reader.ReadEnum(key + "PipeOrder", ref pipeOrder);

			reader.ReadBoolean(key + "IsUsedRefrigerantSizeForDesignMode", ref isUsedRefrigerantSizeForDesignMode);

			reader.ReadBoolean(key + "IsUsedRouteInformationLocalSettingFormat", ref isUsedRouteInformationLocalSettingFormat);

			isAutoSort = true;
			reader.ReadBoolean(key + "IsAutoSort", ref isAutoSort);

			bool isTriple = false;

			int count = 0;
			reader.ReadInt32(key + "Count", ref count);

			double inGasSize = 0.0;
			double outGasSize = 0.0;
			double gasSize = 0.0;
			double liquidSize = 0.0;
			double pairLiquidSize = 0.0;

			for(int i = 0; i < count; ++i)
			{
				string prefix = key + i + ".";
				reader.ReadBoolean(prefix + "IsTriple", ref isTriple);
				bool isPair = !isTriple;
				reader.ReadBoolean(prefix + "IsPair", ref isPair);

				string strSizeSymbol = "";
				reader.ReadString(prefix + "SizeSymbol", ref strSizeSymbol);

				if (isTriple)
				{
					reader.ReadDouble(prefix + "InGasSize", ref inGasSize);

					reader.ReadDouble(prefix + "OutGasSize", ref outGasSize);

					reader.ReadDouble(prefix + "LiquidSize", ref liquidSize);

					AddInfo(inGasSize, outGasSize, liquidSize, strSizeSymbol);
				}
				else
				{
					reader.ReadDouble(prefix + "GasSize", ref gasSize);

					reader.ReadDouble(prefix + "LiquidSize", ref pairLiquidSize);

					AddInfo(gasSize, pairLiquidSize, strSizeSymbol);
				}
			}

			Sort();

			int tempLoadVersion = 0;
			reader.ReadInt32(key + "Version", ref tempLoadVersion);
			loadVersion = tempLoadVersion;

		}

		/// <summary>
		/// Parses the stream into a SettingsProvider and loads it with an empty key.
		/// </summary>
		public bool Read(Stream stream)
		{
			SettingsProvider setting = new SettingsProvider();
			setting.Read(stream);
			return Load(setting, "");
		}

		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteEnum(key + "NameType", NameTypeFlags.Alphabet);
			writer.WriteEnum(key + "TwoTubeNameType", twoTubeNameType);
			writer.WriteEnum(key + "ThreeTubeNameType", threeTubeNameType);
			writer.WriteEnum(key + "SizeViewType", sizeViewType);
			writer.WriteEnum(key + "SortMethod", sortMethod);
			writer.WriteEnum(key + "PipeOrder", pipeOrder);
			writer.WriteBoolean(key + "IsUsedRefrigerantSizeForDesignMode", isUsedRefrigerantSizeForDesignMode);
			writer.WriteBoolean(key + "IsUsedRouteInformationLocalSettingFormat", isUsedRouteInformationLocalSettingFormat);
			writer.WriteBoolean(key + "IsAutoSort", isAutoSort);
			writer.WriteInt32(key + "Count", infoList.Count);

			int index = 0;
			foreach (RefrigerantSizeInfo info in infoList)
			{
				string prefix = key + index + ".";
				writer.WriteBoolean(prefix + "IsTriple", info.IsTriple);
				writer.WriteBoolean(prefix + "IsPair", info.IsPair);
				writer.WriteString(prefix + "SizeSymbol", info.SizeSymbol);

				if (info.IsTriple)
				{
					writer.WriteDouble(prefix + "InGasSize", info.InGasSize);
					writer.WriteDouble(prefix + "OutGasSize", info.OutGasSize);
					writer.WriteDouble(prefix + "LiquidSize", info.LiquidSize);
				}
				else if (info.IsPair)
				{
					writer.WriteDouble(prefix + "GasSize", info.GasSize);
					writer.WriteDouble(prefix + "LiquidSize", info.LiquidSize);
				}
				else
				{
					writer.WriteDouble(prefix + "SingleSize", info.SingleSize);
				}

				++index;
			}

			writer.WriteInt32(key + "Version", Version);
		}

		/// <summary>
		/// Fills a provider through Save with an empty key, then writes it to the stream.
		/// </summary>
		public bool Write(Stream stream)
		{
			SettingsProvider setting = new SettingsProvider();
			bool result = Save(setting, "");
			setting.Write(stream);
			return result;
		}

		/// <summary>
		/// Entries are copied through RefrigerantSizeInfo.Copy into new objects, so the two
		/// settings share no entries.
		/// </summary>
		public void Copy(RefrigerantSizeSetting source)
		{
			infoList.Clear();
			for (int i = 0; i < source.infoList.Count; ++i)
			{
				RefrigerantSizeInfo info = source.infoList[i];
				RefrigerantSizeInfo newInfo = new RefrigerantSizeInfo();

				newInfo.Copy(info);

				infoList.Add(newInfo);
			}

			nameType = source.nameType;
			twoTubeNameType = source.twoTubeNameType;
			threeTubeNameType = source.threeTubeNameType;
			sizeViewType = source.sizeViewType;
			sortMethod = source.sortMethod;
			pipeOrder = source.pipeOrder;
			isUsedRefrigerantSizeForDesignMode = source.isUsedRefrigerantSizeForDesignMode;
			isUsedRouteInformationLocalSettingFormat = source.isUsedRouteInformationLocalSettingFormat;
			isAutoSort = source.isAutoSort;
			loadVersion = source.loadVersion;
		}

		public RefrigerantSizeSetting Clone()
		{
			RefrigerantSizeSetting setting = new RefrigerantSizeSetting();
			setting.Copy(this);
			return setting;
		}

		/// <summary>
		/// Order-sensitive, so the same entries in another order are unequal; nameType and
		/// loadVersion are not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			RefrigerantSizeSetting source = obj as RefrigerantSizeSetting;

			if (source == null)
			{
				return false;
			}

			if (infoList.Count != source.infoList.Count)
			{
				return false;
			}

			for (int i = 0; i < source.infoList.Count; ++i)
			{
				if (infoList[i].Equals(source.infoList[i]) == false)
				{
					return false;
				}
			}

			if (twoTubeNameType != source.twoTubeNameType)
			{
				return false;
			}

			if (threeTubeNameType != source.threeTubeNameType)
			{
				return false;
			}

			if (sizeViewType != source.sizeViewType)
			{
				return false;
			}

			if (sortMethod != source.sortMethod)
			{
				return false;
			}

			if (pipeOrder != source.pipeOrder)
			{
				return false;
			}

			if (isUsedRefrigerantSizeForDesignMode != source.isUsedRefrigerantSizeForDesignMode)
			{
				return false;
			}

			if (isUsedRouteInformationLocalSettingFormat != source.isUsedRouteInformationLocalSettingFormat)
			{
				return false;
			}

			if (isAutoSort != source.isAutoSort)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Copies the design-mode flag over the route-information flag.
		/// </summary>
		public void Convert2024()
		{
			this.isUsedRouteInformationLocalSettingFormat = this.isUsedRefrigerantSizeForDesignMode;
		}

		/// <summary>
		/// Adds eight fixed size entries, skipping any already present, then sets loadVersion to
		/// Version. In auto mode names follow from position, so nothing more is needed; in manual
		/// mode each entry actually added gets a free symbol.
		/// </summary>
		public void Convert2025()
		{
			if (isAutoSort)
			{
				AddInfo(9.5, 6.4, "");
				AddInfo(22.2, 12.7, "");
				AddInfo(31.8, 15.9, "");
				AddInfo(15.9, 12.7, 9.5, "");
				AddInfo(22.2, 15.9, 9.5, "");
				AddInfo(22.2, 19.1, 12.7, "");
				AddInfo(31.8, 25.4, 15.9, "");
				AddInfo(31.8, 28.6, 15.9, "");
			}
			else
			{
				string sizeSymbol;
				List<int> indexList = new List<int>();

				// AddInfo returns -1 for a size already present; the loop below skips those.
				indexList.Add(AddInfo(9.5, 6.4, ""));
				indexList.Add(AddInfo(22.2, 12.7, ""));
				indexList.Add(AddInfo(31.8, 15.9, ""));
				indexList.Add(AddInfo(15.9, 12.7, 9.5, ""));
				indexList.Add(AddInfo(22.2, 15.9, 9.5, ""));
				indexList.Add(AddInfo(22.2, 19.1, 12.7, ""));
				indexList.Add(AddInfo(31.8, 25.4, 15.9, ""));
				indexList.Add(AddInfo(31.8, 28.6, 15.9, ""));

				foreach (int index in indexList) {
					if (index != -1) {
						string listName;

						if (infoList[index].IsPair) {
							listName = GetNameTypeList(twoTubeNameType);
						} else {
							listName = GetNameTypeList(threeTubeNameType);
						}

						sizeSymbol = string.Empty;
						bool isDecided = false;

						// Tries the first character, then later ones, until no entry holds that
						// symbol. Past the list's end two characters are used: with 26 letters
						// workIndex 26 gives AA, 27 gives AB and 52 gives BA; from 702 on, a
						// decimal string is used.
						if (!String.IsNullOrEmpty(listName))
						{
							int workIndex = 0;
							sizeSymbol += listName[0];

							while (true) {
								bool isUsed = false;
								foreach (RefrigerantSizeInfo info in infoList) {
									if (info.SizeSymbol.Equals(sizeSymbol)) {
										isUsed = true;
										break;
									}
								}

								if (!isUsed) {
									break;
								}

								workIndex++;

								sizeSymbol = "";
								int mod1 = workIndex / listName.Length;

								if ((workIndex / listName.Length) == 0) {
									sizeSymbol += listName[workIndex];
								} else if (mod1 <= listName.Length) {
									sizeSymbol += listName[mod1 - 1];

									int mod2 = workIndex % listName.Length;
									sizeSymbol += listName[mod2];
								} else {
									sizeSymbol = workIndex.ToString();
								}
							}

							isDecided = true;
						}

						// Number type: the smallest positive integer not yet used as a symbol.
						if (!isDecided) {
							int i = 1;
							while (true) {
								bool isUsed = false;
								foreach (RefrigerantSizeInfo info in infoList) {
									int work = i;
									if (info.SizeSymbol.Equals(work.ToString())) {
										isUsed = true;
										break;
									}
								}

								if (!isUsed) {
									break;
								}

								i++;
							}

							sizeSymbol = i.ToString();
						}

						// Rewrites the entry with its own sizes in the in-gas, out-gas and liquid
						// slots; a pair has OutGasSize 0, so it stays a pair. EditInfo also
						// re-sorts, but sorting only happens in auto mode, which this branch is
						// not, so the stored indexes stay valid between iterations.
						EditInfo(index, infoList[index].GasSize, infoList[index].OutGasSize, infoList[index].LiquidSize, sizeSymbol);
					}
				}
			}

			// Marks the instance as being at the current Version.
			loadVersion = Version;
		}

	}

}
