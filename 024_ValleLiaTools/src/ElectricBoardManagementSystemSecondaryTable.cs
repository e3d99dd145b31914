/*
 * Models the cells of a secondary table: an abstract base with a board-type item ID and a link to
 * the shared ElectricBoardManagementInfo, and four cells that add text, a double, a board ID or a
 * main-line ID. CreateInstance picks the concrete class for a cell type by building its type name
 * and creating it through reflection. Each cell writes its type byte and base data before its own
 * value under a caller-supplied key prefix, and reads back the same values except the type byte.
 * The ID-based cells resolve their display names through the info in ToString.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace ValleLia.Tools
{
	//二次分表上のセル
	[Serializable]
	public abstract class ElectricBoardManagementSecondaryTableCell
	{
		/// <summary>
		/// Not serialized, so after binary deserialization it is null until SetBoardManagementInfo
		/// is called; the board-item and main-line cells need it in ToString.
		/// </summary>
		[NonSerialized]
		protected ElectricBoardManagementInfo boardManagementInfo;

		//基板種別項目ID
		public System.UInt32 BoardTypeItemID;

		//コンストラクタ
		public ElectricBoardManagementSecondaryTableCell(ElectricBoardManagementInfo boardManagementInfo)
		{
			this.boardManagementInfo = boardManagementInfo;
		}

		//インスタンス生成
		public static ElectricBoardManagementSecondaryTableCell CreateInstance(ElectricBoardManagementSecondaryTableCellType cellType, ElectricBoardManagementInfo boardManagementInfo)
		{
			// None yields no cell at all, so callers must handle null.
			if (cellType == ElectricBoardManagementSecondaryTableCellType.None) { return null; }

			// 型名と名前空間を指定してオブジェクトを生成
			string assemblyName = "ValleLia.Tools";
			// The enum member's name is inserted into the type name, so Text gives
			// "ValleLia.Tools.ElectricBoardManagementSecondaryTableTextCell"; renaming a member or
			// a cell class breaks this match.
			string typeName = assemblyName
				+ ".ElectricBoardManagementSecondaryTable" + cellType + "Cell";
			ElectricBoardManagementSecondaryTableCell result = null;
			try
			{
				// The type is looked up in the assembly named ValleLia.Tools and built with
				// boardManagementInfo as its only constructor argument; a missing type or
				// constructor is caught below, and like an object that is not a cell, ends as
				// null.
				result = System.AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, typeName, false, BindingFlags.Default, null, new object[] { boardManagementInfo }, null, null) as ElectricBoardManagementSecondaryTableCell;
			}
			catch (Exception e)
			{
				result = null;
				string message = e.Message;
			}

			return result;
		}
		/// <summary>
		/// Each concrete class returns a fixed value, which Write stores as a byte ahead of the
		/// cell's other values.
		/// </summary>
		public abstract ElectricBoardManagementSecondaryTableCellType CellType
		{
			get;
		}

		/// <summary>
		/// Rebinds the cell to an info object, for instance after deserialization has left the
		/// field null.
		/// </summary>
		public void SetBoardManagementInfo(ElectricBoardManagementInfo boardManagementInfo)
		{
			this.boardManagementInfo = boardManagementInfo;
		}

		//設定情報を読み込む
		public virtual void Read(DictionaryReader reader, string key)
		{
			// Reads only BoardTypeItemID; the CellType entry that Write stores is not consumed
			// here, so the matching class must already have been chosen, for example through
			// CreateInstance.
			reader.ReadUInt32(key + "BoardTypeItemID", ref BoardTypeItemID);

			GC.KeepAlive(this);
		}

		//設定情報を書き込む
		public virtual void Write(DictionaryWriter writer, string key)
		{
			// Cell type goes first, then BoardTypeItemID; subclasses call this before adding their
			// own value, matching the order their Read uses.
			writer.WriteByte(key + "CellType", (byte)CellType);
			uint valueBoardTypeItemID = BoardTypeItemID;
			writer.WriteUInt32(key + "BoardTypeItemID", valueBoardTypeItemID);

			GC.KeepAlive(this);
		}

		//コピー
		public virtual void Copy(ElectricBoardManagementSecondaryTableCell source)
		{
			BoardTypeItemID = source.BoardTypeItemID;
		}

		public abstract ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo);

		//等価かどうか
		public override bool Equals(object obj)
		{
			ElectricBoardManagementSecondaryTableCell cell = obj as ElectricBoardManagementSecondaryTableCell;
			if (cell == null) { return false; }

			// Compares BoardTypeItemID alone, whatever the concrete class of either cell.
			return (BoardTypeItemID == cell.BoardTypeItemID);
		}
	}

	//二次分表上のテキストセル
	[Serializable]
	public partial class ElectricBoardManagementSecondaryTableTextCell : ElectricBoardManagementSecondaryTableCell
	{
		public string Text;

		public override void Read(DictionaryReader reader, string key)
		{
			// Base values are read first under the same prefix, then the text under key + "Text".
			base.Read(reader, key);

			reader.ReadString(key + "Text", ref Text);

			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			string valueText = Text;
			writer.WriteString(key + "Text", valueText);

			GC.KeepAlive(this);
		}

		public override ElectricBoardManagementSecondaryTableCellType CellType
		{
			get
			{
				return ElectricBoardManagementSecondaryTableCellType.Text;
			}
		}

		public override void Copy(ElectricBoardManagementSecondaryTableCell source)
		{
			BoardTypeItemID = source.BoardTypeItemID;

			// Text is copied only from another text cell; from any other cell type,
			// BoardTypeItemID changes and Text keeps its value.
			ElectricBoardManagementSecondaryTableTextCell textCell = source as ElectricBoardManagementSecondaryTableTextCell;
			if (textCell != null)
			{
				Text = textCell.Text;
			}
		}

		public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
		{
			// The clone is bound to the info passed in, not to this cell's info.
			ElectricBoardManagementSecondaryTableTextCell result = new ElectricBoardManagementSecondaryTableTextCell(boardManagementInfo);
			result.Copy(this);

			return result;
		}

		public override bool Equals(object obj)
		{
			// The other object must be a text cell; then the IDs and Text must both match by
			// value, so two null texts count as equal.
			ElectricBoardManagementSecondaryTableTextCell textCell = obj as ElectricBoardManagementSecondaryTableTextCell;
			if (textCell == null) { return false; }

			ElectricBoardManagementSecondaryTableCell cell = obj as ElectricBoardManagementSecondaryTableCell;
			if (cell == null) { return false; }
			if (BoardTypeItemID != cell.BoardTypeItemID) { return false; }
			if (Text != textCell.Text) { GC.KeepAlive(this); return false; }

			return true;
		}

		public override string ToString()
		{
			// Returns null when Text was never set.
			return Text;
		}
	}

	//二次分表上の小数セル
	[Serializable]
	public partial class ElectricBoardManagementSecondaryTableDoubleCell : ElectricBoardManagementSecondaryTableCell
	{
		public double Value;

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			reader.ReadDouble(key + "Value", ref Value);

			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			double valueValue = Value;
			writer.WriteDouble(key + "Value", valueValue);

			GC.KeepAlive(this);
		}

		public override ElectricBoardManagementSecondaryTableCellType CellType
		{
			get
			{
				return ElectricBoardManagementSecondaryTableCellType.Double;
			}
		}

		public override void Copy(ElectricBoardManagementSecondaryTableCell source)
		{
			BoardTypeItemID = source.BoardTypeItemID;

			ElectricBoardManagementSecondaryTableDoubleCell doubleCell = source as ElectricBoardManagementSecondaryTableDoubleCell;
			// Value is copied only from another double cell; otherwise it keeps its value.
			if (doubleCell != null)
			{
				Value = doubleCell.Value;
			}
		}

		public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
		{
			ElectricBoardManagementSecondaryTableDoubleCell result = new ElectricBoardManagementSecondaryTableDoubleCell(boardManagementInfo);
			result.Copy(this);

			return result;
		}

		public override bool Equals(object obj)
		{
			ElectricBoardManagementSecondaryTableDoubleCell doubleCell = obj as ElectricBoardManagementSecondaryTableDoubleCell;
			if (doubleCell == null) { return false; }

			ElectricBoardManagementSecondaryTableCell cell = obj as ElectricBoardManagementSecondaryTableCell;
			if (cell == null) { return false; }
			if (BoardTypeItemID != cell.BoardTypeItemID) { return false; }
			// Compared with !=, so a NaN value makes a cell unequal even to itself.
			if (Value != doubleCell.Value) { return false; }

			return true;
		}

		public override string ToString()
		{
			double d = Value;
			// Formatted with the current culture, so 1.5 shows as "1,5" where the decimal
			// separator is a comma.
			string result = d.ToString();

			GC.KeepAlive(this);
			return result;
		}
	}

	//二次分表上の基板アイテムセル
	[Serializable]
	public partial class ElectricBoardManagementSecondaryTableBoardItemCell : ElectricBoardManagementSecondaryTableCell
	{
		public System.UInt32 BoardID;

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			reader.ReadUInt32(key + "BoardID", ref BoardID);

			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			uint valueBoardID = BoardID;
			writer.WriteUInt32(key + "BoardID", valueBoardID);

			GC.KeepAlive(this);
		}

		public override ElectricBoardManagementSecondaryTableCellType CellType
		{
			get
			{
				return ElectricBoardManagementSecondaryTableCellType.BoardItem;
			}
		}

		public override void Copy(ElectricBoardManagementSecondaryTableCell source)
		{
			BoardTypeItemID = source.BoardTypeItemID;

			ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell = source as ElectricBoardManagementSecondaryTableBoardItemCell;
			// BoardID is copied only from another board-item cell; otherwise it keeps its value.
			if (boardItemCell != null)
			{
				BoardID = boardItemCell.BoardID;
			}
		}

		public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
		{
			ElectricBoardManagementSecondaryTableBoardItemCell result = new ElectricBoardManagementSecondaryTableBoardItemCell(boardManagementInfo);
			result.Copy(this);

			return result;
		}

		public override bool Equals(object obj)
		{
			// The other object must be a board-item cell; it is equal when both BoardTypeItemID
			// and BoardID match.
			ElectricBoardManagementSecondaryTableBoardItemCell boardItemCell = obj as ElectricBoardManagementSecondaryTableBoardItemCell;
			if (boardItemCell == null) { return false; }

			ElectricBoardManagementSecondaryTableCell cell = obj as ElectricBoardManagementSecondaryTableCell;
			if (cell == null) { return false; }
			if (BoardTypeItemID != cell.BoardTypeItemID) { return false; }

			return (BoardID == boardItemCell.BoardID);
		}

		public override string ToString()
		{
			ElectricBoardManagementInfoBoardItem item = null;
			// A BoardID the info does not know yields an empty string; otherwise the board item's
			// Name is returned. The info must be set first.
			if (!boardManagementInfo.TryGetBoardItem(BoardID, ref item)) { GC.KeepAlive(this); return ""; }

			return item.Name;
		}
	}

	//二次分表上の幹線アイテムセル
	[Serializable]
	public partial class ElectricBoardManagementSecondaryTableMainLineItemCell : ElectricBoardManagementSecondaryTableCell
	{
		public System.UInt32 MainLineID;

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			reader.ReadUInt32(key + "MainLineID", ref MainLineID);

			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			uint valueMainLineID = MainLineID;
			writer.WriteUInt32(key + "MainLineID", valueMainLineID);

			GC.KeepAlive(this);
		}

		public override ElectricBoardManagementSecondaryTableCellType CellType
		{
			get
			{
				return ElectricBoardManagementSecondaryTableCellType.MainLineItem;
			}
		}

		public override void Copy(ElectricBoardManagementSecondaryTableCell source)
		{
			BoardTypeItemID = source.BoardTypeItemID;

			ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItemCell = source as ElectricBoardManagementSecondaryTableMainLineItemCell;
			// MainLineID is copied only from another main-line cell; otherwise it keeps its value.
			if (mainLineItemCell != null)
			{
				MainLineID = mainLineItemCell.MainLineID;
			}
		}

		public override ElectricBoardManagementSecondaryTableCell Clone(ElectricBoardManagementInfo boardManagementInfo)
		{
			ElectricBoardManagementSecondaryTableMainLineItemCell result = new ElectricBoardManagementSecondaryTableMainLineItemCell(boardManagementInfo);
			result.Copy(this);

			return result;
		}

		public override bool Equals(object obj)
		{
			ElectricBoardManagementSecondaryTableMainLineItemCell mainLineItemCell = obj as ElectricBoardManagementSecondaryTableMainLineItemCell;
			if (mainLineItemCell == null) { return false; }

			ElectricBoardManagementSecondaryTableCell cell = obj as ElectricBoardManagementSecondaryTableCell;
			if (cell == null) { return false; }
			if (BoardTypeItemID != cell.BoardTypeItemID) { return false; }

			return (MainLineID == mainLineItemCell.MainLineID);
		}

		public override string ToString()
		{
			ElectricBoardManagementInfoMainLineItem item = null;
			// The same lookup as the board-item cell, but against the main-line items: an unknown
			// MainLineID gives an empty string.
			if (!boardManagementInfo.TryGetMainLineItem(MainLineID, ref item)) { GC.KeepAlive(this); return ""; }

			return item.Name;
		}
	}
}
