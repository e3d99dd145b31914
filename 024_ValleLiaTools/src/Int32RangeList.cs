using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// Provides a list of int32 ranges.
    /// </summary>
    [Serializable()]
    public class Int32RangeList: List<Int32Range>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Int32RangeList"/> class that is empty and has the 
        /// default initial capacity.
        /// </summary>
        public Int32RangeList()
        {
        }
        
        /// <summary>
        /// Adds the specified start and end to <see cref="Int32RangeList"/>.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        public void Add(int start, int end)
        {
            // Builds an Int32Range from the two bounds and appends it; no ordering, overlap or
            // start-not-after-end check is made here.
            this.Add(new Int32Range(start, end));
        }
    }
}
