using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 防火区画の元データ。
    /// </summary>
    public class FireCompartment
    {
        /// <summary>
        /// 耐火要素の種類
        /// </summary>
        public enum FireRetardingType
        {
            /// <summary>
            /// Order gives the underlying values Wall = 0, ArcType = 1, Floor = 2; reordering
            /// changes any stored numeric value.
            /// </summary>
            Wall, ArcType, Floor
        };

        /// <summary>
        /// 耐火要素
        /// </summary>
        public ValueType EntityKey;

        /// <summary>
        /// 耐火要素の種類
        /// </summary>
        public FireRetardingType RetardingType;

        /// <summary>
        /// 防火区画のバウンディングボックス
        /// </summary>
        public Box BoundingBox;
    }

    /// <summary>
    /// 防火区画の元データ群。
    /// </summary>
    public class FireCompartments : List<FireCompartment>
    {
        /// <summary>
        /// The record of the entity (its EntityKey), null when there is none.
        /// </summary>
        public FireCompartment this[uint externalID, uint id]
        {
            get
            {
                int index = IndexOf(externalID, id);
                return index >= 0 ? this[index] : null;
            }
        }

        /// <summary>
        /// Removes the record of the entity, if there is one.
        /// </summary>
        public void RemoveFireCompartment(uint externalID, uint id)
        {
            int index = IndexOf(externalID, id);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        private int IndexOf(uint externalID, uint id)
        {
            return FindIndex(item => item.EntityKey is ValleLia.Tools.EntityKey key && key.ExternalID == externalID && key.EntityID == id);
        }
    }

}
