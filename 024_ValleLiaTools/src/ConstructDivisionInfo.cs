/*
 * Holds the settings of one division: ID, name, pattern number, line flag, width, height kind and
 * two height values. Clone builds a new instance with the same ID and then calls Copy for the
 * rest, because Copy leaves the ID alone and ID has no setter. EqualsInfo compares only the
 * drawing settings, and Equals checks ID and name first, then defers to EqualsInfo.
 */
using System;
using System.Runtime.InteropServices;
namespace ValleLia.Tools
{
	/// <summary>
	/// 下地分割情報クラス
	/// </summary>
	[Serializable]
	public class ConstructDivisionInfo
	{
		/// <summary>
		/// 高さリスト
		/// </summary>
		public enum HeightType
		{
			Room,
			Floor,
			Ceiling,
			// 呼び出し側が使う項目
			BasicFloor = 3,
			FLOOR = 4,
			FloorHeightType = 5,
			Manual = 6,
			RelativeHeight = 7,
		}

		/// <summary>
		/// Set only by the constructor and never by Copy, so copying into an existing instance
		/// keeps that instance's own ID.
		/// </summary>
		uint id;
		string name;
		short patternID;
		bool linesFlag;
		double width;
		HeightType type;
		double height;
		double floorHeight;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ConstructDivisionInfo(uint id)
		{
			this.id = id;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ConstructDivisionInfo()
		{
		}

		/// <summary>
		/// 番号
		/// </summary>
		public uint ID
		{
			get {
				return this.id;
			}
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string Name
		{
			get {
				return this.name;
			}
			set {
				this.name = value;
			}
		}

		/// <summary>
		/// パターン番号
		/// </summary>
		public short PatternID
		{
			get {
				return this.patternID;
			}
			set {
				this.patternID = value;
			}
		}

		/// <summary>
		/// 種類
		/// </summary>
		public HeightType Type
		{
			get {
				return this.type;
			}
			set {
				this.type = value;
			}
		}

		/// <summary>
		/// 高さ
		/// </summary>
		public double Height
		{
			get {
				return this.height;
			}
			set {
				this.height = value;
			}
		}

		/// <summary>
		/// F·高さ
		/// </summary>
		public double FloorHeight
		{
			get {
				return this.floorHeight;
			}
			set {
				this.floorHeight = value;
			}
		}

		/// <summary>
		/// 線種フラグ
		/// </summary>
		public bool LinesFlag
		{
			// U1 marshals the flag as a one-byte boolean for native callers, instead of the
			// default four-byte form.
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return this.linesFlag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				this.linesFlag = value;
			}
		}

		/// <summary>
		/// 太さ
		/// </summary>
		public double Width
		{
			get {
				return this.width;
			}
			set {
				this.width = value;
			}
		}

		/// <summary>
		/// コピー
		/// </summary>
		public void Copy(ValleLia.Tools.ConstructDivisionInfo source)
		{
			this.name = source.name;
			this.patternID = source.patternID;
			this.type = source.type;
			this.height = source.height;
			this.floorHeight = source.floorHeight;
			this.linesFlag = source.linesFlag;
			this.width = source.width;
		}

		/// <summary>
		/// クローン
		/// </summary>
		public ValleLia.Tools.ConstructDivisionInfo Clone()
		{
			ValleLia.Tools.ConstructDivisionInfo division = new ValleLia.Tools.ConstructDivisionInfo(this.id);
			division.Copy(this);
			return division;
		}

		/// <summary>
		/// 相当判断
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool EqualsInfo(ValleLia.Tools.ConstructDivisionInfo source)
		{
			// Name and ID are not part of this comparison, and doubles are compared exactly, so
			// widths of 0.1+0.2 and 0.3 count as different.
			if (this.patternID != source.patternID)
				return false;
			if (this.linesFlag != source.linesFlag)
				return false;
			if (this.width != source.width)
				return false;
			HeightType type = this.type;
			if (type != source.type)
				return false;
			// Which height matters depends on the shared type: Room compares Height only, Floor
			// compares FloorHeight only, and any other type compares neither; two Ceiling entries
			// with heights 2400 and 2600 are equal if pattern, flag and width match.
			if (type == HeightType.Room) {
				if (this.height != source.height)
					return false;
			} else if (type == HeightType.Floor && this.floorHeight != source.floorHeight)
				return false;
			return true;
		}

		/// <summary>
		/// Object
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			ValleLia.Tools.ConstructDivisionInfo division;
			if ((division = obj as ValleLia.Tools.ConstructDivisionInfo) == null)
				return false;
			// String inequality here is ordinal, and a null name equals only another null name.
			if (this.id != division.id)
				return false;
			if (this.name != division.name) {
				GC.KeepAlive(this);
				return false;
			}
			return EqualsInfo(division);
		}

		/// <summary>
		/// Object
		/// </summary>
		public override string ToString()
		{
			return this.name;
		}
	}
}
