/*
 * Identifies a flow cell by a base floor name and a shaft index, and serves as the dictionary key
 * for flow cells. Read and Write store the two fields under the key prefix plus each field name.
 * Equals requires both fields to match, while GetHashCode uses only the floor name, so locations
 * on the same floor share a hash and are then told apart by Equals.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class AutomaticShaftRouteCreateFlowCellLocation
    {
        public string BaseFloorName;
        public int ShaftIndex;

        /// <summary>
        /// The parameterless constructor leaves the name null and the index zero until Read or Copy
        /// fills them.
        /// </summary>
        public AutomaticShaftRouteCreateFlowCellLocation(string baseFloorName, int shaftIndex)
        {
            BaseFloorName = baseFloorName;
            ShaftIndex = shaftIndex;
        }

        public AutomaticShaftRouteCreateFlowCellLocation()
        {
        }

        internal void Read(DictionaryReader reader, string key)
        {
            reader.ReadString(key + nameof(BaseFloorName), ref this.BaseFloorName);
            reader.ReadInt32(key + nameof(ShaftIndex), ref this.ShaftIndex);
            GC.KeepAlive(this);
        }
        internal void Write(DictionaryWriter writer, string key)
        {
            writer.WriteString(key + nameof(BaseFloorName), this.BaseFloorName);
            writer.WriteInt32(key + nameof(ShaftIndex), this.ShaftIndex);
            GC.KeepAlive(this);
        }

        internal void Copy(AutomaticShaftRouteCreateFlowCellLocation cellLocation)
        {
            BaseFloorName = cellLocation.BaseFloorName;
            ShaftIndex = cellLocation.ShaftIndex;
        }

        internal AutomaticShaftRouteCreateFlowCellLocation Clone()
        {
            AutomaticShaftRouteCreateFlowCellLocation clone = new AutomaticShaftRouteCreateFlowCellLocation();
            clone.Copy(this);
            return clone;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            AutomaticShaftRouteCreateFlowCellLocation cellLocation = obj as AutomaticShaftRouteCreateFlowCellLocation;
            if (cellLocation == null)
            {
                return false;
            }

            if (this.BaseFloorName != cellLocation.BaseFloorName)
            {
                GC.KeepAlive(this);
                return false;
            }

            return (this.ShaftIndex == cellLocation.ShaftIndex);
        }

        /// <summary>
        /// Hashing only the floor name keeps the rule that equal locations have equal hashes,
        /// because Equals also needs matching floor names.
        /// </summary>
        public override int GetHashCode()
        {
            // A null or empty name hashes to zero, so equal instances with such a name share a
            // hash.
            if (string.IsNullOrEmpty(this.BaseFloorName))
            {
                GC.KeepAlive(this);
                return 0;
            }

            int hashCode = this.BaseFloorName.GetHashCode();
            GC.KeepAlive(this);
            return hashCode;
        }
    }
}
