/*
 * Describes one U-bolt size entry read from an XML element: its size, size type, optional
 * insulation thickness, and the folder and item IDs taken from the element text. Sheet IDs come
 * from the owning UBoltSizeGroup, so every path property needs the parent given at construction.
 * Copy moves only the item's own fields, and Clone attaches the copy to a group the caller
 * chooses.
 */
using System;
using System.Xml;

namespace ValleLia.Tools
{
    public class UBoltSizeItem
    {
        private UBoltSizeGroup parentGroup;
        public UBoltSizeItem(UBoltSizeGroup parentGroup)
        {
            this.parentGroup = parentGroup;
        }
        public UBoltSizeType SizeType;
        public double Size;
        public double InslationThickness;

        public string FolderID;
        public string ItemID;

        public string SheetID
        {
            get { return parentGroup.SheetID; }
        }

        /// <summary>
        /// Backslash-joined sheet, folder and item IDs. Example: SheetID "S", FolderID "F" and
        /// ItemID "I" give "S\F\I".
        /// </summary>
        public string ItemFullID
        {
            get { return FolderFullID + "\\" + ItemID; }
        }

        public string FolderFullID
        {
            get { return parentGroup.SheetID + "\\" + FolderID; }
        }

        public string FolderAndItemID
        {
            get { return FolderID + "\\" + ItemID; }
        }

        public PartsID PartsID
        {
            get { return new PartsID(parentGroup.SheetID, FolderID, ItemID); }
        }

        internal UBoltSizeGroup ParentGroup
        {
            get { return parentGroup; }
        }

        /// <summary>
        /// Size and SizeType are required, and the inner text must split on backslash into at least
        /// two parts; any further parts are ignored. Fields are assigned as parsing goes, so a
        /// false return can leave Size or SizeType already set. A missing InsulationThickness
        /// leaves the earlier value in place.
        /// </summary>
        public bool Load(XmlElement itemElement)
        {
            var sizeStr = itemElement.GetAttribute("Size");
            if (string.IsNullOrEmpty(sizeStr))
            {
                return false;
            }
            Size = ValleLia.Math.StringConvert.ToDouble(sizeStr);
            var sizeTypeStr = itemElement.GetAttribute("SizeType");
            if (string.IsNullOrEmpty(sizeTypeStr))
            {
                return false;
            }
            SizeType = ValleLia.Math.StringConvert.ToEnum<UBoltSizeType>(sizeTypeStr);
            var insulationStr = itemElement.GetAttribute("InsulationThickness");
            if (!string.IsNullOrEmpty(insulationStr))
            {
                InslationThickness = ValleLia.Math.StringConvert.ToDouble(insulationStr);
            }
            var path = itemElement.InnerText;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            char[] separator = { '\\' };
            var pathItems = path.Split(separator);
            if (pathItems.Length <= 1)
            {
                return false;
            }
            FolderID = pathItems[0];
            ItemID = pathItems[1];
            return true;
        }

        /// <summary>
        /// The parent group is not copied, so the IDs built from SheetID still follow this item's
        /// own group.
        /// </summary>
        public void Copy(UBoltSizeItem source)
        {
            this.SizeType = source.SizeType;
            this.Size = source.Size;
            this.InslationThickness = source.InslationThickness;
            this.FolderID = source.FolderID;
            this.ItemID = source.ItemID;
        }

        public UBoltSizeItem Clone(UBoltSizeGroup parentGroup)
        {
            var item = new UBoltSizeItem(parentGroup);
            item.Copy(this);
            return item;
        }
    }
}
