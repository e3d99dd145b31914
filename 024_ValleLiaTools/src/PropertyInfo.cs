using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// Stores the details of the Property.
    /// </summary>
    public class PropertyInfo : IComparable
    {
        /// <summary>
        /// Gets or sets sort order.
        /// </summary>
        public int SortNo;

        /// <summary>
        /// Gets or sets ID.
        /// </summary>
        public string ID;

        /// <summary>
        /// Gets or sets parameter name.
        /// </summary>
        public string ParameterName;

        /// <summary>
        /// Gets or sets category.
        /// </summary>
        public string Category;

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name;

        /// <summary>
        /// Gets or sets explanation.
        /// </summary>
        public string Explanation;

        /// <summary>
        /// Gets or sets sub-parameter.
        /// </summary>
        public string SubParameter;

        /// <summary>
        /// Gets or sets cell type.
        /// </summary>
        public PropertyCellType CellType;

        /// <summary>
        /// Gets or sets format ID.
        /// </summary>
        public string FormatID;

        /// <summary>
        /// Gets or sets value list ID.
        /// </summary>
        public string ValueListID;

        /// <summary>
        /// Gets or sets assembly name.
        /// </summary>
        public string AssemblyName;

        /// <summary>
        /// Gets or sets type name.
        /// </summary>
        public string TypeName;

        /// <summary>
        /// Gets or sets command.
        /// </summary>
        public string Command;

        /// <summary>
        /// Gets or sets base property ID.
        /// </summary>
        public string BaseID;

        /// <summary>
        /// Gets or sets whether text data link is enabled.
        /// </summary>
        public bool TextLink;

        /// <summary>
        /// Gets or sets whether data link is enabled.
        /// </summary>
        public bool DataLink;

        /// <summary>
        /// Gets or sets whether automatic envelope update is enabled.
        /// </summary>
        public bool UpdateAutoEnvelope;

        /// <summary>
        /// Gets or sets whether automatic wiring hidden line update is enabled.
        /// </summary>
        public bool UpdateAutoWiringHiddenLine;

        /// <summary>
        /// Gets or sets whether base floor is enabled.
        /// </summary>
        public bool EnabaleBaseFloor;

        /// <summary>
        /// Gets or sets whether parts search size is enabled.
        /// </summary>
        public bool PartsSearchSize;

        /// <summary>
        /// Gets or sets whether non-format property text is enabled.
        /// </summary>
        public bool NonFormatPropertyText;

        /// <summary>
        /// Gets or sets bar item type.
        /// </summary>
        public PropertyBarItemType BarItemType;

        /// <summary>
        /// Copies all values from the source object.
        /// </summary>
        public void Copy(PropertyInfo source)
        {
            // Every field is assigned here; a new field must be added to this list or Clone
            // silently leaves it at its default.
            this.SortNo = source.SortNo;
            // String fields share references with the source, which is harmless because strings
            // are immutable.
            this.ID = source.ID;
            this.ParameterName = source.ParameterName;
            this.Category = source.Category;
            this.Name = source.Name;
            this.Explanation = source.Explanation;
            this.SubParameter = source.SubParameter;
            this.CellType = source.CellType;
            this.FormatID = source.FormatID;
            this.ValueListID = source.ValueListID;
            this.AssemblyName = source.AssemblyName;
            this.TypeName = source.TypeName;
            this.Command = source.Command;
            this.BaseID = source.BaseID;
            this.TextLink = source.TextLink;
            this.DataLink = source.DataLink;
            this.UpdateAutoEnvelope = source.UpdateAutoEnvelope;
            this.UpdateAutoWiringHiddenLine = source.UpdateAutoWiringHiddenLine;
            this.EnabaleBaseFloor = source.EnabaleBaseFloor;
            this.PartsSearchSize = source.PartsSearchSize;
            this.NonFormatPropertyText = source.NonFormatPropertyText;
            this.BarItemType = source.BarItemType;
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        public PropertyInfo Clone()
        {
            // Always builds a plain PropertyInfo, so cloning a subclass instance loses its
            // subclass type and extra state.
            PropertyInfo info = new PropertyInfo();
            info.Copy(this);
            return info;
        }

        /// <summary>
        /// Compares sort order for sorting.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            // An exact type check, not "is": a subclass instance falls through to -1 even when its
            // SortNo could be compared.
            if (obj.GetType() == typeof(PropertyInfo))
            {
                PropertyInfo info = (PropertyInfo)obj;
                // Lower SortNo sorts first; equal SortNo returns 0, and their relative order then
                // depends on the sort algorithm.
                int sortNo = this.SortNo;
                return sortNo.CompareTo(info.SortNo);
            }
            // Returning -1 for other types means this instance always claims to come first, so
            // mixed lists may not sort consistently.
            return -1;
        }

        /// <summary>
        /// Gets the category ID from the ID.
        /// </summary>
        public string CategoryID
        {
            get
            {
                // Null or empty ID yields an empty string, never null.
                if (string.IsNullOrEmpty(this.ID))
                {
                    return "";
                }
                // Only the first valvavan counts: "A.B.C" gives "A", and an ID without a valvavan is
                // returned whole.
                int index = this.ID.IndexOf('.');
                if (index < 0)
                {
                    return this.ID;
                }
                // An ID starting with a valvavan, such as ".X", gives an empty category.
                return this.ID.Substring(0, index);
            }
        }
    }
}
