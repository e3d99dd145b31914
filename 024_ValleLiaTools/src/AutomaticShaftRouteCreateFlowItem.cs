/*
 * Represents one flow in the shaft route setting: a flow attribute plus a map from cell location
 * to cell type. Read and Write store the attribute under the given key, then a cell count, then
 * each cell under an indexed sub-prefix. Equals compares the attribute and every cell entry, and
 * Copy deep-copies the attribute and each location key. The parent setting is fixed when the item
 * is built and is passed on by Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    public class AutomaticShaftRouteCreateFlowItem
    {
        private AutomaticShaftRouteCreateSetting parentSetting;
        private AutomaticShaftRouteCreateFlowAttribute flowAttribute;
        /// <summary>
        /// Keyed by location value, relying on the location's Equals and GetHashCode, so two
        /// separately built locations with the same floor and index reach the same entry.
        /// </summary>
        private Dictionary<AutomaticShaftRouteCreateFlowCellLocation, AutomaticShaftRouteCreateFlowCellType> flowCells;

        internal AutomaticShaftRouteCreateFlowItem(AutomaticShaftRouteCreateSetting parentSetting)
        {
            this.parentSetting = parentSetting;
            this.flowAttribute = new AutomaticShaftRouteCreateFlowAttribute();
            this.flowCells = new Dictionary<AutomaticShaftRouteCreateFlowCellLocation, AutomaticShaftRouteCreateFlowCellType>();
        }

        /// <summary>
        /// Name, PenColor and LayerID read through to the current flow attribute, which Copy
        /// replaces with a clone.
        /// </summary>
        public string Name
        {
            get { return this.flowAttribute.Name; }
        }
        public short PenColor
        {
            get { return this.flowAttribute.PenColor; }
        }
        public uint LayerID
        {
            get { return this.flowAttribute.LayerID; }
        }
        public AutomaticShaftRouteCreateFlowAttribute FlowAttribute
        {
            get { return this.flowAttribute; }
        }
        public Dictionary<AutomaticShaftRouteCreateFlowCellLocation, AutomaticShaftRouteCreateFlowCellType> FlowCells
        {
            get { return this.flowCells; }
        }

        /// <summary>
        /// Cells are added to whatever the dictionary already holds, and a location read twice
        /// keeps the type read last.
        /// </summary>
        internal void Read(DictionaryReader reader, string key)
        {
            this.flowAttribute.Read(reader, key);

            int flowCellCount = 0;
            // If the count key is missing the count stays zero and the loop reads no cells.
            reader.ReadInt32(key + "FlowCellCount", ref flowCellCount);
            for (int index = 0; index < flowCellCount; index++)
            {
                // With key "Flow.0." and index 2 the cell prefix is "Flow.0.FlowCell.2.", under
                // which the location fields and "CellType" are read.
                string itemKey = key + "FlowCell." + index + ".";
                AutomaticShaftRouteCreateFlowCellLocation cellLocation = new AutomaticShaftRouteCreateFlowCellLocation();
                cellLocation.Read(reader, itemKey);
                // Starts at None so a missing cell type entry keeps that value.
                AutomaticShaftRouteCreateFlowCellType cellType = AutomaticShaftRouteCreateFlowCellType.None;
                reader.ReadEnum<AutomaticShaftRouteCreateFlowCellType>(itemKey + "CellType", ref cellType);
                this.flowCells[cellLocation] = cellType;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Cells are numbered in dictionary enumeration order from zero, matching the indexed
        /// prefixes Read expects.
        /// </summary>
        internal void Write(DictionaryWriter writer, string key)
        {
            this.flowAttribute.Write(writer, key);

            writer.WriteInt32(key + "FlowCellCount", this.flowCells.Count);
            int flowCellIndex = 0;
            foreach (AutomaticShaftRouteCreateFlowCellLocation cellLocation in this.flowCells.Keys)
            {
                string itemKey = key + "FlowCell." + flowCellIndex + ".";
                cellLocation.Write(writer, itemKey);
                AutomaticShaftRouteCreateFlowCellType cellType = this.flowCells[cellLocation];
                writer.WriteEnum<AutomaticShaftRouteCreateFlowCellType>(itemKey + "CellType", cellType);
                flowCellIndex++;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes cellType on as the out argument of TryGetValue, so on a miss it is set to the
        /// enum default rather than left unchanged.
        /// </summary>
        public bool TryGetFlowCellType(AutomaticShaftRouteCreateFlowCellLocation location, ref AutomaticShaftRouteCreateFlowCellType cellType)
        {
            bool result = this.flowCells.TryGetValue(location, out cellType);
            GC.KeepAlive(this);
            return result;

        }
        public void SetFlowCellType(AutomaticShaftRouteCreateFlowCellLocation location, AutomaticShaftRouteCreateFlowCellType cellType)
        {
            this.flowCells[location] = cellType;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Removes the entry by location alone; the cellType argument plays no part.
        /// </summary>
        public void RemoveFlowCellType(AutomaticShaftRouteCreateFlowCellLocation location, AutomaticShaftRouteCreateFlowCellType cellType)
        {
            this.flowCells.Remove(location);
            GC.KeepAlive(this);
        }

        public override bool Equals(object obj)
        {
            AutomaticShaftRouteCreateFlowItem flowItem = obj as AutomaticShaftRouteCreateFlowItem;
            if (flowItem == null)
            {
                return false;
            }

            if (!this.flowAttribute.Equals(flowItem.flowAttribute))
            {
                GC.KeepAlive(this);
                return false;
            }

            // Equal counts plus every local key being found with the same type means both maps
            // hold the same entries.
            int flowCellCount = flowItem.flowCells.Count;
            if (this.flowCells.Count != flowCellCount)
            {
                GC.KeepAlive(this);
                return false;
            }
            foreach (AutomaticShaftRouteCreateFlowCellLocation cellLocation in this.flowCells.Keys)
            {
                if (!flowItem.flowCells.ContainsKey(cellLocation))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                AutomaticShaftRouteCreateFlowCellType cellType = flowItem.flowCells[cellLocation];
                if (this.flowCells[cellLocation] != cellType)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The parent setting of this item is left as it was; only the attribute and cells are
        /// replaced.
        /// </summary>
        public void Copy(AutomaticShaftRouteCreateFlowItem flowItem)
        {
            this.flowAttribute = flowItem.flowAttribute.Clone();
            this.flowCells.Clear();
            foreach (AutomaticShaftRouteCreateFlowCellLocation cell in flowItem.flowCells.Keys)
            {
                // Each location is copied into a new object so the two items never share key
                // objects.
                AutomaticShaftRouteCreateFlowCellLocation clone = new AutomaticShaftRouteCreateFlowCellLocation();
                clone.Copy(cell);
                this.flowCells[clone] = flowItem.flowCells[cell];
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets the owning setting attach the copy to a different parent, whereas the public Clone
        /// keeps this item's parent.
        /// </summary>
        internal AutomaticShaftRouteCreateFlowItem Clone(AutomaticShaftRouteCreateSetting parentSetting)
        {
            AutomaticShaftRouteCreateFlowItem clone = new AutomaticShaftRouteCreateFlowItem(parentSetting);
            clone.Copy(this);
            return clone;
        }
        public AutomaticShaftRouteCreateFlowItem Clone()
        {
            AutomaticShaftRouteCreateFlowItem clone = new AutomaticShaftRouteCreateFlowItem(this.parentSetting);
            clone.Copy(this);
            return clone;
        }

    }
}
