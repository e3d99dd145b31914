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
    }

}
