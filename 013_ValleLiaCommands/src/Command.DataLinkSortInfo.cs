using System.Collections.Generic;

using ValleLia.Tools;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// A property has a setting-defined value order when its property info names a choice
        /// list (custom text choices, board names, circuit types, ...). The order is the list's
        /// display names, circuit types taken from the document's circuit type names. Without an
        /// orderList only the existence is answered (uint.MaxValue is that check's ID).
        /// </summary>
        public bool GetDataLinkSortInfo(bool isExternal, uint externalID, string propertyID, List<string> orderList, ElectricCircuitTypeSetting circuitTypeSetting)
        {
            PropertyInfo info = Application.PropertyInfos[propertyID];
            if (info == null || string.IsNullOrEmpty(info.ValueListID)) return false;
            if (circuitTypeSetting != null && info.ValueListID.StartsWith("Command.Electric.CircuitType"))
            {
                if (orderList != null) orderList.AddRange(circuitTypeSetting.GetElectricCircuitTypeNames());
                return true;
            }
            ValueList valueList = PropertyCommand.CreateValueList(database, info.ValueListID, null);
            if (valueList == null || valueList.Count == 0) return false;
            if (orderList != null) orderList.AddRange(valueList.GetNameArray());
            return true;
        }
    }
}
