/*
 * Defines the common base of the management table cells. Each cell carries a board-type item ID
 * and a reference to the board management info that the item cells use to turn IDs into names.
 * CreateInstance maps a cell type to its subclass by building the class name from the enum member
 * and constructing it by reflection. Write emits the cell type byte before the shared ID, and each
 * subclass extends Read, Write, Copy, Clone and Equals with its own field.
 */
namespace ValleLia.Tools
{
    using System;

    [Serializable]
    public abstract class ElectricBoardManagementTableCell
    {
        /// <summary>
        /// This field is skipped by runtime serialization, so a deserialized cell has no info until
        /// SetBoardManagementInfo attaches one.
        /// </summary>
        [NonSerialized]
        protected ElectricBoardManagementInfo boardManagementInfo;

        public uint BoardTypeItemID;

        public abstract ElectricBoardManagementTableCellType CellType { get; }

        public static ElectricBoardManagementTableCell CreateInstance(ElectricBoardManagementTableCellType cellType, ElectricBoardManagementInfo boardManagementInfo)
        {
            if (cellType == ElectricBoardManagementTableCellType.None)
            {
                return null;
            }
            string text = "ValleLia.Tools";
            // For Text this builds "ValleLia.Tools.ElectricBoardManagementTableTextCell", so each
            // enum member name must match its class name.
            string typeName = text + ".ElectricBoardManagementTable" + cellType.ToString() + "Cell";
            ElectricBoardManagementTableCell electricBoardManagementTableCell = null;
            try
            {
                object[] args = new object[1] { boardManagementInfo };
                // The one-element args array selects the constructor that takes the management
                // info. Any failure, such as no matching type in the ValleLia.Tools assembly,
                // returns null.
                return AppDomain.CurrentDomain.CreateInstanceAndUnwrap(text, typeName, false, System.Reflection.BindingFlags.Default, null, args, null, null) as ElectricBoardManagementTableCell;
            }
            catch (Exception ex)
            {
                _ = ex.Message;
                return null;
            }
        }

        public ElectricBoardManagementTableCell(ElectricBoardManagementInfo boardManagementInfo)
        {
            this.boardManagementInfo = boardManagementInfo;
        }

        public void SetBoardManagementInfo(ElectricBoardManagementInfo boardManagementInfo)
        {
            this.boardManagementInfo = boardManagementInfo;
        }

        public virtual void Read(DictionaryReader reader, string key)
        {
            string key2 = key + "BoardTypeItemID";
            // Only the shared ID is read here. Subclasses call this first and then read their own
            // entry.
            reader.ReadUInt32(key2, ref this.BoardTypeItemID);
        }

        public virtual void Write(DictionaryWriter writer, string key)
        {
            // The cell type goes out as one byte, but Read never reads it back. Whoever loads a
            // cell must pick the subclass from it first, as CreateInstance can.
            ElectricBoardManagementTableCellType value = this.CellType;
            string key2 = key + "CellType";
            writer.WriteByte(key2, (byte)value);
            uint value2 = this.BoardTypeItemID;
            string key3 = key + "BoardTypeItemID";
            writer.WriteUInt32(key3, value2);
        }

        public abstract ElectricBoardManagementTableCell Clone(ElectricBoardManagementInfo boardManagementInfo);

        public virtual void Copy(ElectricBoardManagementTableCell source)
        {
            this.BoardTypeItemID = source.BoardTypeItemID;
        }

        public override bool Equals(object obj)
        {
            if (obj is ElectricBoardManagementTableCell electricBoardManagementTableCell)
            {
                if (this.BoardTypeItemID != electricBoardManagementTableCell.BoardTypeItemID)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
