/*
 * Collects floor and room names, sorts them and hands them out one pair at a time to the count
 * items of an Excel setting, along with the cell addresses and page counts used for the preview. A
 * cursor of two indexes (floor, room) is shared by every DataLinkFloorRooms method:
 * OverwriteRefineKeys advances it and rewinds it when nothing is left, while the preview methods
 * read from its current position without moving it. The marker address and value types define
 * equality for use as dictionary keys. The picture types own an Image and store it under a
 * path-derived key. The property library maps categories to property IDs and display names, with a
 * separate set of union IDs.
 */
using ValleLia.Math;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ValleLia.Tools
{
	/// <summary>
	/// クリックされたセルの情報や編集データが含まれます
	/// </summary>
	public class DataLinkFloorRoomCellAddress
	{
		/// <summary>フロアの編集データです</summary>
		public DataLinkCellAddress Floor;

		/// <summary>部屋の編集データです</summary>
		public DataLinkCellAddress Room;
	}

	//XMLシリアライズできない
	public class DataLinkFloorRooms
	{
		/// <summary>
		/// Floor names in the order they were first added, or the order set by Sort; each one is
		/// also a key of roomsOnFloorDict.
		/// </summary>
		List<string> floorOrder;
		/// <summary>
		/// Rooms of each floor, with no duplicates inside one floor; every floor gets at least one
		/// room, because it is created by the Add that adds that room.
		/// </summary>
		Dictionary<string, List<string>> roomsOnFloorDict;
		/// <summary>
		/// The cursor: nextFloorIndex points into floorOrder, and nextRoomIndex points into that
		/// floor's room list; nextRoomIndex never exceeds that list's count.
		/// </summary>
		int nextFloorIndex, nextRoomIndex;

		public DataLinkFloorRooms()
		{
			floorOrder = new List<string>();
			roomsOnFloorDict = new Dictionary<string, List<string>>();

			nextFloorIndex = 0;
			nextRoomIndex = 0;
		}

		/// <summary>
		/// True once the cursor has left the first room of the first floor; it becomes false again
		/// when OverwriteRefineKeys rewinds the cursor after the last name.
		/// </summary>
		public bool IsIndexProgressing
		{
			get
			{
				if (nextFloorIndex == 0 && nextRoomIndex == 0)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// 後でフォントサイズ自動調整に利用します。
		/// フロア名が空、部屋名が空、というケースもありうる。
		/// </summary>
		public void Add(
			string floorName,
			string roomName)
		{
			// A new floor is appended to floorOrder here, so floor order follows the first Add for
			// that floor; an empty floor name is a valid key, while a null one makes the
			// Dictionary throw.
			if (!roomsOnFloorDict.ContainsKey(floorName))
			{
				roomsOnFloorDict[floorName] = new List<string>();
				floorOrder.Add(floorName);
			}

			var dataList = roomsOnFloorDict[floorName];
			// The same room name is kept once per floor but may appear under several floors.
			if (!dataList.Contains(roomName))
				dataList.Add(roomName);
			GC.KeepAlive(this);
		}

		public void Add(string roomName)
		{
			// Rooms with no floor are grouped under the empty-string floor.
			Add(string.Empty, roomName);
		}

		/// <summary>
		/// 整列
		/// </summary>
		public void Sort(
			List<string> floorList,
			ZoneCategory zoneRoomCategory)
		{
			// Floors are reordered only when floorList is given; floors missing from it sort after
			// the listed ones.
			if (floorList != null)
			{
				var sc = new SortComparer();
				sc.FloorList = floorList;
				floorOrder.Sort(sc);
			}

			// This comparer has no FloorList, so it orders rooms by their ZoneRoomCategory
			// position; with a null category every pair compares equal. The cursor is not reset,
			// so sorting after names have been handed out changes which names come next.
			var sortComparer = new SortComparer();
			sortComparer.ZoneRoomCategory = zoneRoomCategory;
			foreach (var floorName in roomsOnFloorDict.Keys)
			{
				roomsOnFloorDict[floorName].Sort(sortComparer);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// attrItemのRefineKeysを上書き（フロア名、部屋名）
		/// </summary>
		public void OverwriteRefineKeys(
			DataLinkExcelSetting excelSetting,
			bool isOutputEmpty,

			ref bool isOverflow)
		{
			string floorName = null;
			string roomName = null;
			// When floors are used, finishing a floor produces one blank room slot that marks the
			// floor change.
			bool withBlankRoom = excelSetting.IsUseFloor ? true : false;

			foreach (DataLinkAttrItem attrItem in excelSetting.AttrItemList)
			{
				// Only count items with RefineKeys take a name, and each one consumes one pair
				// from the cursor in AttrItemList order.
				if (attrItem.PropertyID == "DataLink.Count")
				{
					DataLinkAttrItemRefineKeys rnkeys = attrItem.RefineKeys;
					if (rnkeys != null)
					{
						floorName = "";
						roomName = floorName;

						// With isOutputEmpty set, the cursor does not move and every count item
						// gets blank keys.
						if (!isOutputEmpty && TryGetNextFloorRoom(
							ref floorName,
							ref roomName,
							withBlankRoom))
						{
							if (excelSetting.IsUseFloor)
								rnkeys.FloorName = floorName;
							else
								rnkeys.FloorName = "";

							rnkeys.RoomName = roomName;
						}
						else
						{
							rnkeys.FloorName = "";
							rnkeys.RoomName = "";
						}

						attrItem.RefineKeys = rnkeys;
					}
				}
			}

			// Peeks without moving the cursor. Example: one floor with rooms r1, r2, r3 and two
			// count items. The first call writes r1 and r2, and r3 remains, so isOverflow is true.
			// The second call writes r3 and then either a blank (with floors) or empty keys;
			// nothing remains, so the cursor rewinds to the start.
			bool isOv = IsExistNextFloorRoom();
			isOverflow = isOv;

			if (!isOv)
				InitializeIndexes();	//リフレッシュ時に先頭に巻き戻す
		}

		/// <summary>
		/// Builds the label cells for each count item in the same order as OverwriteRefineKeys. The
		/// offsets are added to the row in vertical layout and to the column in left-right layout.
		/// Example: absRow 5 with floor offset 1 and room offset 2 gives rows 6 and 7 in the item's
		/// column.
		/// </summary>
		public DataLinkFloorRoomCellAddress[] GetFloorRoomCellAddresses(
			DataLinkExcelSetting excelSetting,
			DataLinkCellRange range)
		{
			var list = new List<DataLinkFloorRoomCellAddress>();
			foreach (var attrItem in excelSetting.AttrItemList)
			{
				if (attrItem.PropertyID == "DataLink.Count")
				{
					var rnkeys = attrItem.RefineKeys;
					if (rnkeys != null)
					{
						var floorAddr = new DataLinkCellAddress();
						floorAddr.SheetName = range.LeftTopCell.SheetName;
						floorAddr.DefinedSheetIndex = -1;

						var roomAddr = new DataLinkCellAddress();
						// The room address takes its sheet fields from floorAddr before its own
						// row and column are set.
						roomAddr.Copy(floorAddr);

						int absRow = attrItem.GetAbsoluteRow(range);
						int absColumn = attrItem.GetAbsoluteColumn(range);

						//方向が横並びの場合
						//　↑フロア　　　　　　　　　　↑部屋
						//　　0：自動ｘｘ　　　　　　　　0：自動ｘｘ
						//　　1：自動ｘｘ　　　　　　　　　：： 

						//方向が縦並びの場合
						//　　↑フロア　　↑部屋
						//　0：自動ｘｘ　　自動ｘｘ
						//　1：自動ｘｘ　　　：：

						if (!excelSetting.IsDirLeftRight)
						{
							floorAddr.Row = rnkeys.OffsetFloorName + absRow;
							floorAddr.Column = absColumn;

							roomAddr.Row = rnkeys.OffsetRoomName + absRow;
							roomAddr.Column = absColumn;
						}
						else
						{
							floorAddr.Row = absRow;
							floorAddr.Column = rnkeys.OffsetFloorName + absColumn;

							roomAddr.Row = absRow;
							roomAddr.Column = rnkeys.OffsetRoomName + absColumn;
						}

						var fra = new DataLinkFloorRoomCellAddress();
						fra.Room = roomAddr;
						// Floor stays null when floors are not used, so readers must check it
						// before use.
						if (excelSetting.IsUseFloor)
							fra.Floor = floorAddr;
						list.Add(fra);
					}
				}
			}

			var result = list.ToArray();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns the floor under the cursor and every floor after it; the array is empty when the
		/// cursor has passed the last floor.
		/// </summary>
		public string[] GetNextFloors()
		{
			int floorCount = this.floorOrder.Count;
			string[] floorNames = new string[floorCount - this.nextFloorIndex];
			this.floorOrder.CopyTo(this.nextFloorIndex, floorNames, 0, floorNames.Length);
			GC.KeepAlive(this);
			return floorNames;
		}

		/// <summary>
		/// どのフロアにどの部屋名が入るかはプレビュー上重要な情報ではないため、概略値で見せます。
		/// </summary>
		public Dictionary<string, string[]> GetNextFloorRooms()
		{
			// Only the first floor skips the rooms already handed out, and later floors are listed
			// in full. Then every floor except the last gets a trailing "". Example: floors F1 {a,
			// b} and F2 {c}, with the cursor at F1 room 1, give F1 [b, ""] and F2 [c].
			var floor_roomsArray = new Dictionary<string, string[]>();

			var floorNames = GetNextFloors();
			bool isFirst = true;
			for (int j = 0; j < floorNames.Length; j++)
			{
				string floorName = floorNames[j];
				var roomList = roomsOnFloorDict[floorName];

				if (isFirst)
				{
					string[] roomNames = new string[roomList.Count - nextRoomIndex];
					roomList.CopyTo(nextRoomIndex, roomNames, 0, roomNames.Length);

					floor_roomsArray[floorName] = roomNames;
					isFirst = false;
				}
				else
				{
					floor_roomsArray[floorName] = roomList.ToArray();
				}
			}

			//フロア切り替わりを表現するため、フロア末尾に空の部屋を作る
			for (int j = 0; j < floorNames.Length - 1; j++)
			{
				string floorName = floorNames[j];
				var workList = new List<string>(floor_roomsArray[floorName]);
				workList.Add("");

				floor_roomsArray[floorName] = workList.ToArray();
			}

			GC.KeepAlive(this);
			return floor_roomsArray;
		}

		/// <summary>
		/// プレビュー用のメッセージ表示に使うための、「全フロア下の全部屋名が、メッセージで使われている項目数にいくつ収まり切れないか」（何シート、ではない）の計算
		/// </summary>
		public int GetOverwriteCount(DataLinkExcelSetting excelSetting)
		{
			//{フロア名, 部屋名}の表示方式、最大数を数える
			int maxCount = 0;
			// Only non-static count items with RefineKeys count as slots, in the same way as the
			// items filled by OverwriteRefineKeys.
			foreach (var attrItem in excelSetting.AttrItemList)
			{
				if (!attrItem.IsValidStaticText)
				{
					if (attrItem.PropertyID == "DataLink.Count")
					{
						if (attrItem.RefineKeys != null)
							maxCount++;
					}
				}
			}

			//存在するフロアの部屋データの数を数える
			int floorRoomCount = 0;
			// This counts the whole data set, not the rest after the cursor.
			foreach (var floorName in roomsOnFloorDict.Keys)
			{
				floorRoomCount += roomsOnFloorDict[floorName].Count;
			}
			int floorCount = roomsOnFloorDict.Keys.Count;
			// Example: floors with 3 and 2 rooms give 5 + 1 = 6 slots; with 4 slots per pass, the
			// result is 6 / 4 = 1 with remainder 2, so 2 passes.
			if (floorCount >= 2)
				floorRoomCount += (floorCount - 1);     //フロア切り替わりを表現するため、フロアごとに1つの空の部屋が必要

			// A ceiling division. Example: 7 slots over 3 count items gives 7/3 = 2, plus 1 for
			// the remainder, so 3. With no count items (maxCount 0) nothing can be placed, so 0
			// is returned.
			if (maxCount == 0)
				return 0;
			if (floorRoomCount > maxCount)
			{
				int overwriteCount = floorRoomCount / maxCount;
				if (floorRoomCount % maxCount > 0)
					overwriteCount++;

				GC.KeepAlive(this);
				return overwriteCount;
			}
			else
			{
				// Everything fits in one pass, so the result is 1; it is 0 only when there are no
				// rooms at all.
				return floorRoomCount > 0 ? 1 : 0;
			}
		}

		// Private Methods

		/// <summary>
		/// フロアの中に部屋がひとつのみ、というケースが多いため「フロアが切り替わる」「全要素を尽くした」という終了条件のみを判定条件にはできない。
		/// </summary>
		bool TryGetNextFloorRoom(
			ref string floorName,
			ref string roomName,
			bool withBlankRoom
			)
		{
			// Returns the pair under the cursor and advances it. When the current floor is used
			// up, the cursor moves to the start of the next floor. With withBlankRoom set, that
			// step returns a blank room under the finished floor's name; otherwise it recurses.
			// Every floor holds at least one room, so the recursion goes at most one level deep.
			int floorIndex = this.nextFloorIndex;
			if (floorIndex < this.floorOrder.Count)
			{
				string name = this.floorOrder[floorIndex];
				floorName = name;
				List<string> roomOnFloorList = this.roomsOnFloorDict[name];
				int roomIndex = this.nextRoomIndex;
				if (roomIndex < roomOnFloorList.Count)
				{
					roomName = roomOnFloorList[roomIndex];
					this.nextRoomIndex++;
					return true;
				}
				else
				{
					this.nextRoomIndex = 0;
					this.nextFloorIndex++;

					if (withBlankRoom)
					{
						roomName = "";
						return true;
					}
					else
					{
						//フロアが切り替わって、何も出力されないというケースが発生するので、再帰的な呼び出しをします。
						return TryGetNextFloorRoom(ref floorName, ref roomName, false);
					}
				}
			}

			// Past the last floor the method returns false, and floorName and roomName are left as
			// they were given.
			return false;
		}

		/// <summary>
		/// The cursor is saved and restored, so this call only peeks. Blank rooms are not
		/// requested, so a pending floor-end blank after the last floor does not count as
		/// remaining.
		/// </summary>
		bool IsExistNextFloorRoom()
		{
			int firstFloorIndex = this.nextFloorIndex;
			int firstRoomIndex = this.nextRoomIndex;
			string floor, room;
			floor = null; room = null;
			var result = TryGetNextFloorRoom(
				ref floor,
				ref room,
				false
				);

			this.nextFloorIndex = firstFloorIndex;
			this.nextRoomIndex = firstRoomIndex;
			return result;
		}

		/// <summary>
		/// プレビュー用の情報をすべて初期状態に戻す
		/// </summary>
		void InitializeIndexes()
		{
			this.nextFloorIndex = 0;
			this.nextRoomIndex = 0;
		}

		/// <summary>
		/// An instance orders either floors (when FloorList is set, which takes priority) or rooms
		/// (ZoneRoomCategory). Example: with FloorList [B, A], Compare(A, B) = 1 - 0 = 1, so B
		/// comes first, and Compare(A, X) = -1 when X is not listed.
		/// </summary>
		class SortComparer : IComparer<string>
		{
			public List<string> FloorList;

			/// <summary>nullでもよい</summary>
			public ZoneCategory ZoneRoomCategory;

			public virtual int Compare(string x, string y)
			{
				//指定したカテゴリに合わせてソートする
				int xIndex, yIndex;
				if (this.FloorList != null)
				{
					xIndex = this.FloorList.IndexOf(x);
					yIndex = this.FloorList.IndexOf(y);
				}
				else
				{
					//部屋名
					if (this.ZoneRoomCategory != null)
					{
						xIndex = this.ZoneRoomCategory.IndexOf(x);
						yIndex = this.ZoneRoomCategory.IndexOf(y);
					}
					else
					{
						GC.KeepAlive(this);
						return 0;
					}
				}

				// Names found in the list sort by their list position, ahead of names not found.
				// Two unknown names compare as equal.
				if (xIndex >= 0)
				{
					if (yIndex >= 0)
						return (xIndex - yIndex);
					else
						return -1;
				}
				else
				{
					if (yIndex >= 0)
						return 1;
					else
						return 0;
				}
			}
		}
	}

	/// <summary>
	/// SearchTargetDict, TargetToKey のひな型
	/// </summary>
	public class DataLinkSearchWords
	{
		/// <summary>
		/// Both lists start empty, so callers can add to them without creating them.
		/// </summary>
		public DataLinkSearchWords()
		{
			this.WhereKeys = new List<string>();
			this.WhereTypes = new List<string>();
		}

		public List<string> WhereKeys;
		public List<string> WhereTypes;
	}

	/// <summary>
	/// Equal when the base cell address is equal and Item is equal. The hash XORs the two hashes,
	/// so Item must be set before the object is used as a key.
	/// </summary>
	public class DataLinkMarkerAddr : DataLinkCellAddress
	{
		public DataLinkMarkerComments.Item Item;

		public override int GetHashCode()
		{
			int hash = Item.GetHashCode()
				^ base.GetHashCode();
			GC.KeepAlive(this);
			return hash;
		}

		public override bool Equals(object obj)
		{
			var a = obj as DataLinkMarkerAddr;
			if (a == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// Uses the == operator below, which also handles the null-versus-null case.
			return (this == a);
		}

		public static bool operator ==(DataLinkMarkerAddr a, DataLinkMarkerAddr b)
		{
			bool aNull = object.ReferenceEquals(a, null);
			bool bNull = object.ReferenceEquals(b, null);
			if (aNull && bNull)
				return true;
			else if (!aNull && !bNull)
			{
				// The casts make C# pick DataLinkCellAddress's == operator for the address part,
				// instead of calling this operator again.
				return (((DataLinkCellAddress)a) == ((DataLinkCellAddress)b)
					&& a.Item == b.Item);
			}
			else
				return false;
		}

		public static bool operator !=(DataLinkMarkerAddr a, DataLinkMarkerAddr b)
		{
			return !(a == b);
		}

	}

	/// <summary>
	/// コメントに記載された値
	/// </summary>
	public class DataLinkMarkerValue
		: IEquatable<DataLinkMarkerValue>
	{
		private List<DateTime> dateTimeList;
		private List<string> valueList;

		public DataLinkMarkerValue()
		{
			this.dateTimeList = new List<DateTime>();
			this.valueList = new List<string>();
		}

		public List<DateTime> DateTimeList { get { return dateTimeList; } }
		public List<string> ValueList { get { return valueList; } }

		/// <summary>
		/// True with two or more dates; MultipleValues works the same way on the text values.
		/// </summary>
		public bool MultipleDateTimes
		{
			get
			{
				bool result;
				if (this.dateTimeList.Count < 2)
					result = false;
				else
					result = true;

				GC.KeepAlive(this);
				return result;
			}
		}

		public bool MultipleValues
		{
			get
			{
				bool result;
				if (this.valueList.Count < 2)
					result = false;
				else
					result = true;

				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Formats each date with numberFormat, joins them with ", " and passes the result through
		/// LimitTextLength.
		/// </summary>
		public string GetDateTimeValue(string numberFormat)
		{
			//(ex) [日時1, 日時2, 日時3]
			var textList = new List<string>();
			foreach (var dt in this.dateTimeList)
			{
				textList.Add(dt.ToString(numberFormat));
			}

			string value = DataLinkExcelSetting.LimitTextLength(string.Join(", ", textList));
			GC.KeepAlive(this);
			return value;
		}

		public string GetValue()
		{
			//(ex) [値1, 値2, 値3]
			string value = DataLinkExcelSetting.LimitTextLength(string.Join(", ", this.valueList));
			GC.KeepAlive(this);
			return value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DataLinkMarkerValue);
		}

		/// <summary>
		/// When both date lists are non-empty and match element by element, the result is true
		/// without looking at valueList. Text values are compared only when both date lists are
		/// empty.
		/// </summary>
		public virtual bool Equals(DataLinkMarkerValue other)
		{
			if (other == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			int otherCount = other.dateTimeList.Count;
			if (this.dateTimeList.Count != otherCount)
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				if (this.dateTimeList.Count > 0)
				{
					for (int j = 0; j < this.dateTimeList.Count; j++)
					{
						var dt = other.dateTimeList[j];
						if (this.dateTimeList[j] != dt)
						{
							GC.KeepAlive(this);
							return false;
						}
					}
					return true;
				}
			}

			otherCount = other.valueList.Count;
			if (this.valueList.Count != otherCount)
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				if (this.valueList.Count > 0)
				{
					var otherValueList = other.valueList;
					for (int j = 0; j < this.valueList.Count; j++)
					{
						if (!StringConvert.IsEqualString(this.valueList[j], otherValueList[j]))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
					return true;
				}
			}

			return true;
		}

		public static bool operator ==(DataLinkMarkerValue a, DataLinkMarkerValue b)
		{
			bool aNull = object.ReferenceEquals(a, null);
			bool bNull = object.ReferenceEquals(b, null);
			if (aNull && bNull)
				return true;
			else if (!aNull && !bNull)
				return a.Equals(b);
			else
				return false;
		}

		public static bool operator !=(DataLinkMarkerValue a, DataLinkMarkerValue b)
		{
			return !(a == b);
		}
	}

	/// <summary>
	/// Keyed by cell address, so key matching follows DataLinkCellAddress's Equals and GetHashCode.
	/// </summary>
	public class DataLinkMarkerValueDictionary : Dictionary<DataLinkCellAddress, DataLinkMarkerValue>
	{

	}

	/// <summary>
	/// Owns the Image passed in, and disposing this object disposes that Image. The Image getter
	/// returns a clone that the caller must dispose, and it requires a non-null image.
	/// </summary>
	public class DataLinkPicture : IDisposable
	{
		private Image image;

		public DataLinkPicture(Image image)
		{
			this.image = image;
		}

		// Private Methods

		void OnDispose()
		{
			this.DisposeImage();
		}

		void DisposeImage()
		{
			var temp = image;
			if (temp != null)
				((IDisposable)temp).Dispose();
			GC.KeepAlive(this);
		}

		// Properties

		public Image Image
		{
			get
			{
				var clone = this.image.Clone();
				GC.KeepAlive(this);
				return (Image)clone;
			}
		}

		// Public Methods

		public bool GetImageSizeInPoint(ref double width, ref double height)
		{
			var image = this.image;
			if (image != null)
			{
				// Pixels × 72 / dpi. Example: 960 px at 96 dpi gives 720 pt; the mm version gives
				// 960 × 25.4 / 96 = 254 mm.
				width = (double)image.Width * 72 / image.HorizontalResolution;
				height = (double)image.Height * 72 / image.VerticalResolution;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		public bool GetImageSizeInMM(ref double width, ref double height)
		{
			var image = this.image;
			if (image != null)
			{
				width = (double)image.Width * 25.4 / image.HorizontalResolution;
				height = (double)image.Height * 25.4 / image.VerticalResolution;
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Returns null for a null image or when ImageConverter throws, so callers must check for
		/// null.
		/// </summary>
		public static byte[] GetBytes(Image image)
		{
			byte[] bytes = null;
			if (image != null)
			{
				var converter = new ImageConverter();
				try
				{
					bytes = converter.ConvertTo(image, typeof(byte[])) as byte[];
				}
				catch (Exception) { }
			}
			return bytes;
		}

		public byte[] GetBytes()
		{
			byte[] bytes = GetBytes(this.image);
			GC.KeepAlive(this);
			return bytes;
		}

		/// <summary>
		/// The picture written to the file as png.
		/// </summary>
		public void Save(string fileName)
		{
			// Always writes PNG data, whatever extension fileName has.
			this.image.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposingIt)
		{
			// Both the disposing and the finalizing paths release the image.
			if (disposingIt)
				DisposeImage();
			else
			{
				DisposeImage();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Stores one picture per key; Add replaces any picture already stored under the same key.
	/// </summary>
	public class DataLinkPictureManager
	{
		private Dictionary<string, DataLinkPicture> dict;

		public DataLinkPictureManager()
		{
			this.dict = new Dictionary<string, DataLinkPicture>();
		}

		// Public Methods

		public DataLinkPicture this[string propertyID, string path]
		{
			get
			{
				// The indexer throws KeyNotFoundException for an unknown key, so check with
				// Contains first.
				var key = this.GetManipulatedPath(propertyID, path);
				var picture = dict[key];
				GC.KeepAlive(this);
				return picture;
			}
		}

		public bool Contains(string propertyID, string path)
		{
			var key = this.GetManipulatedPath(propertyID, path);
			var result = this.dict.ContainsKey(key);
			GC.KeepAlive(this);
			return result;
		}

		public void Add(string propertyID, string path, Image image)
		{
			// Empty IDs or paths and null images are ignored without notice.
			if (!string.IsNullOrEmpty(propertyID) && !string.IsNullOrEmpty(path) && image != null)
			{
				string key = GetManipulatedPath(propertyID, path);
				dict[key] = new DataLinkPicture(image);
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}

		// Private Methods

		string GetManipulatedPath(string propertyID, string path)
		{
			// Example: "a.png" under this ID becomes "a.png\nRemoveText", while any other ID keeps
			// "a.png", so the same file gets two separate entries.
			if (propertyID == "ImageProperty.FigureLuminousPlannerDrawing")
				path += "\nRemoveText";    //文字表示を表現するための加工

			GC.KeepAlive(this);
			return path;
		}
	}

	// シート上の検出したセル位置の長さ[mm]を記載
	public class DataLinkCellMeasure
	{
		public DataLinkCellAddress Address;

		/// <summary>[mm]</summary>
		public double Height;

		/// <summary>[mm]</summary>
		public double Width;

		public DataLinkCellMeasure()
		{
			this.Address = new DataLinkCellAddress();
		}
	}

	/// <summary>
	/// シート上の検出したセル位置の長さを記憶する
	/// </summary>
	public class DataLinkCellMeasureInfo
	{
		/// <summary>項目を横に並べて記載するモードかどうか</summary>
		public bool IsDirLeftRight;

		/// <summary>[mm]既定の行の高さ</summary>
		public double RowHeight;

		/// <summary>[mm]既定の列の幅</summary>
		public double ColumnWidth;

		public List<DataLinkCellMeasure> Rows;

		public List<DataLinkCellMeasure> Columns;

		public DataLinkCellMeasureInfo()
		{
			this.Rows = new List<DataLinkCellMeasure>();
			this.Columns = new List<DataLinkCellMeasure>();
		}
	}

	public class DataLinkProperty
	{
		public string CategoryName;		//ex)発電ユニット
		public string PropertyID;		//ex)DenPowerUnit.MaximumPower
		public string PropertyName;		//ex)最大出力
	}

	/// <summary>
	/// PropertyInfo[] と IdNameAutoPair[]の代わりクラス
	/// </summary>
	public class DataLinkPropertyLibrary
	{
		/// <summary>
		/// Category, then property ID, then display name. One ID may appear in several categories.
		/// The union ID set is kept separately and is not tied to categoryDict.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> categoryDict;
		private HashSet<string> propertyIDs; //結合データ区間で使う項目ID一覧

		public DataLinkPropertyLibrary()
		{
			this.categoryDict = new Dictionary<string, Dictionary<string, string>>();
			this.propertyIDs = new HashSet<string>();
		}

		public IEnumerable<string> Categories
		{
			get
			{
				// Returns the live key collection, so categories added later show up, and adding
				// during enumeration throws.
				var result = this.categoryDict.Keys;
				GC.KeepAlive(this);
				return result;
			}
		}

		public IEnumerable<string> UnionPropertyIDs
		{
			get
			{
				return this.propertyIDs;
			}
		}

		public Dictionary<string, Dictionary<string, string>> CategoryDict { get { return this.categoryDict; } }

		/// <summary>
		/// カテゴリーがない場合は作成して、データを登録する
		/// </summary>
		public void Add(
			string category,
			string propertyID,
			string propertyName)
		{
			if (!this.categoryDict.ContainsKey(category))
				this.categoryDict[category] = new Dictionary<string, string>();
			// Overwrites the name of an ID that already exists in the same category.
			this.categoryDict[category][propertyID] = propertyName;
			GC.KeepAlive(this);
		}

		public void AddCategory(
			string category)
		{
			if (!this.categoryDict.ContainsKey(category))
				this.categoryDict[category] = new Dictionary<string, string>();
			GC.KeepAlive(this);
		}

		public void AddRangeCategory(IEnumerable<string> categories)
		{
			foreach (var p in categories)
			{
				if (!this.categoryDict.ContainsKey(p))
					this.categoryDict[p] = new Dictionary<string, string>();
			}
			GC.KeepAlive(this);
		}

		public bool ContainsCategory(string category)
		{
			bool result = this.categoryDict.ContainsKey(category);
			GC.KeepAlive(this);
			return result;
		}

		public DataLinkProperty GetProperty(string propertyID)
		{
			// Returns the first category that holds the ID, in dictionary enumeration order, or
			// null if none does.
			foreach (var category in this.categoryDict.Keys)
			{
				if (this.categoryDict[category].ContainsKey(propertyID))
				{
					var dlProp = new DataLinkProperty();
					dlProp.CategoryName = category;
					dlProp.PropertyID = propertyID;
					dlProp.PropertyName = this.categoryDict[category][propertyID];
					GC.KeepAlive(this);
					return dlProp;
				}
			}

			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 指定したカテゴリにある項目名を列挙する。カテゴリから辿られることを想定。
		/// </summary>
		public IEnumerable<string> GetPropertyNames(string category)
		{
			// An unknown category yields an empty list rather than null.
			if (this.categoryDict.ContainsKey(category))
			{
				var result = (this.categoryDict[category].Values);
				GC.KeepAlive(this);
				return result;
			}
			else
			{
				GC.KeepAlive(this);
				return new List<string>();
			}
		}

		/// <summary>
		/// 一致するカテゴリ基準ではなく、項目IDの基準でループする。結合データ区間用途、プレビュー用途を想定。
		/// </summary>
		public IEnumerable<string> GetAllPropertyIDs(ValueList reservedProperties)
		{
			// Returns distinct IDs across all categories in first-seen order; reservedProperties
			// may be null, in which case nothing is skipped.
			var propertyIDs = new List<string>();

			foreach (var category in this.categoryDict.Keys)
			{
				var dict = this.categoryDict[category];
				foreach (var propertyID in dict.Keys)
				{
					//予約語はキャラクタキーに混ぜない
					if (reservedProperties != null && reservedProperties.ContainsName(propertyID))
						continue;

					if (!propertyIDs.Contains(propertyID))
						propertyIDs.Add(propertyID);
				}
			}

			GC.KeepAlive(this);
			return propertyIDs;
		}
		/// <summary>
		/// 予約語として使われることがある項目を抽出する
		/// </summary>
		public IEnumerable<PropertyInfo> GetReservedPropertyIDs(ValueList reservedProperties)
		{
			var pinfoList = new List<PropertyInfo>();

			foreach (var category in this.categoryDict.Keys)
			{
				var dict = this.categoryDict[category];
				foreach (var propertyID in dict.Keys)
				{
					// Here reservedProperties must not be null. An ID found in two categories
					// yields two entries.
					if (!reservedProperties.ContainsName(propertyID))
						continue;

					var pinfo = new PropertyInfo();
					pinfo.ID = propertyID;
					pinfo.Category = category;
					pinfo.Name = dict[propertyID];

					pinfoList.Add(pinfo);
				}
			}

			GC.KeepAlive(this);
			return pinfoList;
		}

		/// <summary>
		/// カテゴリに存在しない項目であれば、追加する
		/// </summary>
		public void AddToCategory(string category, string propertyID, string propertyName)
		{
			// Unknown categories are ignored, and an existing name is kept, unlike Add, which
			// overwrites it.
			if (this.categoryDict.ContainsKey(category))
			{
				var dict = this.categoryDict[category];
				if (!dict.ContainsKey(propertyID))
					dict[propertyID] = propertyName;
			}
			GC.KeepAlive(this);
		}

		public void RemoveFromCategory(string category, string propertyID)
		{
			if (this.categoryDict.ContainsKey(category))
			{
				this.categoryDict[category].Remove(propertyID);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 結合データ区間用途やプレビュー用途を想定
		/// </summary>
		public void SetUnionPropertyIDs(HashSet<string> propertyIDs)
		{
			// Copies the elements, so later changes to the argument set do not affect this
			// library.
			this.propertyIDs.Clear();
			this.propertyIDs.UnionWith(propertyIDs);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 結合データ区間用途やプレビュー用途を想定
		/// </summary>
		public void AddUnionPropertyID(string propertyID)
		{
			this.propertyIDs.Add(propertyID);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 項目を参照しなくなった時に削除
		/// </summary>
		public void RemoveUnionPropertyID(string propertyID)
		{
			this.propertyIDs.Remove(propertyID);
			GC.KeepAlive(this);
		}

		public void Union(DataLinkPropertyLibrary lib)
		{
			// Merges through Add, so names from lib overwrite the same ID in the same category;
			// lib's union IDs are not merged.
			foreach (var category in lib.categoryDict.Keys)
			{
				foreach (var item in lib.categoryDict[category])
				{
					this.Add(category, item.Key, item.Value);
				}
			}
			GC.KeepAlive(this);
		}
	}

	public class DataLinkExcelPropertySelectData
	{
		public bool AddMode;
		public string CategoryName;
		public string PropertyName;
	}

}
